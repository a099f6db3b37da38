/*
 * Editor actions that add and remove stars, planets, units and debris on the map, and keep every
 * star and planet index consistent afterwards. Per-star and per-planet data live in parallel
 * arrays on game; each add or remove builds new arrays one entry larger or smaller, copies the old
 * entries across (indices above a removed entry move down by one) and attaches them back to game.
 * After that come AI stats, resource and display refreshes and the map finalizer. The shared field
 * i is both the selected object's index and the argument read by the Destroy helpers, so callers
 * set i before each helper call and restore or clear it afterwards. Destroying a star or planet
 * removes dependent objects first and only then renumbers and shrinks the arrays.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using System.Xml.Serialization;

public partial class PanelEditor : MonoBehaviour {

	/// <summary>
	/// Two-step action: with verified false it only opens a confirmation dialog; with true it
	/// deletes the star whose index is in i, together with everything inside it.
	/// </summary>
	public void DestroyStar(bool verified){
		// If last defining star, prevent destruction.
		if (game.starCount == 1) {
			AddMessage ("You must have at least 1 star");
			return;
		}

		game.PreventSelection ();

		if (verified) {

			// Kept in a local because every helper call below overwrites i with the index of the
			// object it should destroy.
			int starNumber = i;
			
			// Destroy all debris in the same star
			for (int j = 0; j < game.maxDebris; j++) {
				// DestroyDebris reads the debris slot from i, so i is pointed at each matching
				// active slot before the call.
				if (game.debriActive [j] && game.debris [j].starNumber == starNumber) {
					i = j;
					DestroyDebris (true);
				}
			}
			
			// Destroy all units in the same star
			for (int j = 0; j <= game.players; j++) {
				for (int k = 0; k < game.unitMax; k++) {
					// Players run from 0 to game.players inclusive, and ip carries the player
					// index that DestroyUnit reads alongside i.
					if (game.playerUnitActive [j, k] && game.playerUnits [j, k].starNumber == starNumber) {
						i = k;
						ip = j;
						DestroyUnit (true);
					}
				}
			}
			
			// Destroy all modules around planets (modules have to be destroyed from the end of the list going backwards, or the planet 
			// module counting will jumble everything up.
			for (int j = game.planetCount-1; j >= 0; j--) {
				// Each planet owns the module slots moduleIndexStart..moduleIndexEnd, and only
				// active slots in the removed star are passed to DestroyModule.
				for (int k = game.planets[j].moduleIndexStart; k <= game.planets[j].moduleIndexEnd; k++) {
					if (game.moduleActive [k] && game.modules [k].starNumber == starNumber) {
						i = k;
						DestroyModule (true);
					}
				}
			}

			// Destroy all the planets
			for (int j = game.planetCount-1; j >= 0; j--) {
				// Walking downward matters because DestroyPlanet shifts every later planet down
				// one index. Indices below j are untouched, so no planet is skipped; an upward
				// walk would skip the planet that slides into slot j.
				if (game.planets [j].starNumber == starNumber) {
					i = j;
					DestroyPlanet (true);
				}
			}

			// Destroy the solar module
			i = starNumber;
			// The star's own solar module is removed only after its planets and their modules are
			// gone.
			DestroySolarModule (true);

			// Destroy all projectiles in star
			DestroyProjectilesInStar (true);

			// Relocate all other projectiles
			i = starNumber;
			// Stars after the removed one each move down one index, so a projectile in star 5
			// becomes star 4 when star 3 is removed.
			GameObject[] projectileObjects = GameObject.FindGameObjectsWithTag("Projectile");
			foreach(GameObject projectileObject in projectileObjects){
				Projectile projectile = projectileObject.GetComponent<Projectile>();
				if(projectile != null && projectile.starNumber > starNumber){
					projectile.starNumber--;
				}
			}
			
			// Also change all star numbers and targets in units
			GameObject[] units = GameObject.FindGameObjectsWithTag ("Unit");
			foreach (GameObject unitObject in units) {
				Unit unitC = unitObject.GetComponent<Unit> ();

				// Units whose current target was in the removed star are given a new target at
				// their own centre point.
				if(unitC.targetCoords.z == starNumber){
					// SetTarget receives unitC.starNumber before it is shifted below, so the
					// fallback target is in the old numbering and is shifted with the others.
					unitC.SetTarget (1, new Vector3 (unitC.centerPoint.x, unitC.centerPoint.y, unitC.starNumber), unitC.starNumber);
				}
				// The remembered last-move target is reset the same way, without issuing a new
				// order.
				if(unitC.targetCoordsLastMove.z == starNumber){
					unitC.targetCoordsLastMove = new Vector3 (unitC.centerPoint.x, unitC.centerPoint.y, unitC.starNumber);
				}
				// Renumbering example: with star 2 removed, a target in star 4 becomes star 3, and
				// a target in star 1 stays as it is.
				if(unitC.targetCoords.z > starNumber){
					unitC.targetCoords.z --;
				}
				if(unitC.targetCoordsLastMove.z > starNumber){
					unitC.targetCoordsLastMove.z --;
				}
				if(unitC.starNumber > starNumber){
					unitC.starNumber --;
				}
				// If any waypoint lay in the removed star, the whole order is replaced by a hold
				// at the unit's own position. The waypoints are renumbered first, so the hold,
				// made in the new numbering, is not shifted again.
				bool doNewOrder = false;
				// If any of the targets are from the destroyed star, then regenerate the path
				for(int n = 0; n < unitC.targetList.Count; n++){
					// This first pass only detects whether any waypoint lay in the removed star;
					// renumbering happens in the next pass.
					Vector3 tempV = unitC.targetList[n];
					if(tempV.z == starNumber){
						doNewOrder = true;
					}
				}
				// Vector3 is a value type, so the list entry has to be written back with the
				// adjusted z. Reading it and changing tempV alone would leave the list unchanged.
				for(int m = 0; m < unitC.targetList.Count; m++){
					Vector3 tempV = unitC.targetList[m];
					if(tempV.z > starNumber){
						unitC.targetList[m] = tempV + new Vector3 (0, 0, -1);
					}
				}
				if(doNewOrder){
					unitC.SetTarget (1, new Vector3 (unitC.centerPoint.x, unitC.centerPoint.y, unitC.starNumber), unitC.starNumber);
				}
			}
			
			// Also change all star numbers and targets in debri
			for (int j = 0; j < game.maxDebris; j++) {
				// For debris with orbitType 1, orbitObjectID holds a star index and is renumbered
				// like starNumber. Other orbit types are left alone here.
				if (game.debriActive [j]) {
					if(game.debris[j].starNumber > starNumber){
						game.debris[j].starNumber --;
					}
					if (game.debris [j].orbitObjectID > starNumber && game.debris [j].orbitType == 1) {
						game.debris [j].orbitObjectID--;
					}
				}
			}
			
			// Also ensure targets are retained for all modules
			for (int j = 0; j < game.planetCount*game.moduleMax; j++) {
				// planetCount already reflects the planets removed above, so this covers exactly
				// the module slots that remain.
				if (game.moduleActive [j]) {
					if (game.modules [j].starNumber > starNumber) {
						game.modules [j].starNumber--;
					}
					if (game.modules [j].rallyPoint.z > starNumber) {
						game.modules [j].rallyPoint.z--;
					}
				}
			}
			
			// Also ensure targets are retained for solar modules
			for (int j = 0; j < game.starCount; j++) {
				// Only stars whose modules count is above zero are treated as having a solar
				// module whose star number and rally point need shifting.
				if (game.stars [j].modules > 0) {
					if (game.stars [j].solarModule.starNumber > starNumber) {
						game.stars [j].solarModule.starNumber--;
					}
					if (game.stars [j].solarModule.rallyPoint.z > starNumber) {
						game.stars [j].solarModule.rallyPoint.z--;
					}
				}
			}

			// Also ensure targets are retained for planets
			for (int j = 0; j < game.planetCount; j++) {
				if (game.planets [j].starNumber > starNumber) {
					game.planets [j].starNumber--;
				}
			}
			
			// Relocate all starNumbers and targets
			for (int j = 0; j < game.starCount; j++) {
				// i was reset to the removed star's number above, so the remaining StarPoint
				// objects get their own numbers shifted. Any star whose target was the removed
				// star loses it (-1).
				if (game.stars [j].starNumber > i) {
					game.stars [j].starNumber--;
				}
				if (game.starTarget [j] == i) {
					game.starTarget [j] = -1;
				}
			}
			// Create smaller temporary arrays to hold star spawn info
			StarPoint[] stars = new StarPoint[game.starCount-1];
			int[] starTarget = new int[game.starCount-1];
			float[] starTargetDelay = new float[game.starCount-1];
			int[] starTargetLane = new int[game.starCount-1];
			int[,] starLanePaths = new int[game.starCount-1, 10];
			HashSet<int>[] starDebri = new HashSet<int>[game.starCount-1];
			int[] systemModules = new int[game.starCount-1];
			HashSet<int>[,] starPlayerUnits = new HashSet<int>[game.starCount-1, game.players+1];
			HashSet<int>[,] starPlayerUnitsInbound = new HashSet<int>[game.starCount-1, game.players+1];
			int[,] starPlayerEnemies = new int[game.starCount-1, game.players+1];
			int[,] starPlayerEnemiesInbound = new int[game.starCount-1, game.players+1];
			int[,] starPlayerTeamEnemies = new int[game.starCount-1, game.players+1];
			int[,] starPlayerTeamEnemiesInbound = new int[game.starCount-1, game.players+1];
			int[,] starPlayerCommand = new int[game.starCount-1, game.players+1];
			int[] starHarvesters = new int[game.starCount-1];
			int[] starPlanets = new int[game.starCount-1];
			int[] starOpenModules = new int[game.starCount-1];
			int[] starEconomy = new int[game.starCount-1];
			int[] starFactory = new int[game.starCount-1];
			int[] starDefense = new int[game.starCount-1];
			for (int j = 0; j < game.starCount; j++) {
				int k = j;
				if(j > i){
					k --;
				}
				if (j != i) {
					stars[k] = game.stars[j];
					// Targets pointing past the removed star are shifted down. Targets that
					// pointed at it were already set to -1 above and stay -1.
					starTarget[k] = game.starTarget [j] > i ? game.starTarget [j] - 1 : game.starTarget [j];
					starTargetDelay[k] = game.starTargetDelay[j];
					starTargetLane[k] = game.starTargetLane[j];
					for(int m = 0; m < 10; m++){
						// Each star holds up to 10 lane neighbours. An entry equal to the removed
						// star is deleted by shifting the rest left and padding with -1, then the
						// survivors are renumbered. Example with i = 2: [3, 2, 5, -1, ...] becomes
						// [3, 5, -1, ...] and then [2, 4, -1, ...].
						if(game.starLanePaths[j,m] == i){
							for(int n = m; n < 10; n++){
								if(n < 9){
									game.starLanePaths[j,n] = game.starLanePaths[j,n+1];
								}else{
									game.starLanePaths[j,n] = -1;
								}
							}
						}
						starLanePaths[k,m] = game.starLanePaths[j,m] > i ? game.starLanePaths[j,m] - 1 : game.starLanePaths[j,m];
					}
					// The debris set is reused by reference, while the per-player unit sets below
					// are copied into fresh HashSets.
					starDebri[k] = game.starDebri[j];
					systemModules[k] = game.systemModules[j];
					for (int m = 0; m <= game.players; m++) {
						starPlayerUnits [k, m] = new HashSet<int> ();
						foreach (int s in game.starPlayerUnits[j, m]) {
							starPlayerUnits [k, m].Add (s);
						}
						starPlayerUnitsInbound [k, m] = new HashSet<int> ();
						foreach (int s in game.starPlayerUnitsInbound[j, m]) {
							starPlayerUnitsInbound [k, m].Add (s);
						}
						starPlayerEnemies[k, m] = game.starPlayerEnemies[j, m];
						starPlayerEnemiesInbound[k, m] = game.starPlayerEnemiesInbound[j, m];
						starPlayerTeamEnemies[k, m] = game.starPlayerTeamEnemies[j, m];
						starPlayerTeamEnemiesInbound[k, m] = game.starPlayerTeamEnemiesInbound[j, m];
						starPlayerCommand[k, m] = game.starPlayerCommand[j, m];
					}
					starHarvesters[k] = game.starHarvesters[j];
					starPlanets[k] = game.starPlanets[j];
					starOpenModules[k] = game.starOpenModules[j];
					starEconomy[k] = game.starEconomy[j];
					starFactory[k] = game.starFactory[j];
					starDefense[k] = game.starDefense[j];
				}
			}
			// Delete star
			Destroy (game.stars [i].starCircle.gameObject);
			// The star's ring, name label and seven icons are separate objects, so each is
			// destroyed on its own, as is the star itself.
			Destroy (game.stars [i].ownershipRingTransform.gameObject);
			Destroy (game.stars [i].starNameTextRectTransform.gameObject);
			for(int j = 0; j < 7; j++){
				Destroy (game.stars [i].icon [j]);
			}
			Destroy (game.stars [i].gameObject);
			// Lanes touching the removed star are destroyed together with both wormholes. Unity's
			// Destroy takes effect at the end of the frame, so the renumbering checks below can
			// still read the component.
			GameObject[] starLanes = GameObject.FindGameObjectsWithTag ("StarLane");
			foreach(GameObject starLane in starLanes){
				StarLane starLaneC = starLane.GetComponent<StarLane>();
				if(starLaneC.star1 == i || starLaneC.star2 == i){
					Destroy (starLaneC.wormhole1);
					Destroy (starLaneC.wormhole2);
					Destroy (starLane);
				}
				if(starLaneC.star1 > i){
					starLaneC.star1 --;
				}
				if(starLaneC.star2 > i){
					starLaneC.star2 --;
				}
			}
			// Attach the smaller arrays to game.
			game.stars = stars;
			game.starTarget = starTarget;
			game.starTargetDelay = starTargetDelay;
			game.starTargetLane = starTargetLane;
			game.starLanePaths = starLanePaths;
			game.starDebri = starDebri;
			game.systemModules = systemModules;
			game.starPlayerUnits = starPlayerUnits;
			game.starPlayerUnitsInbound = starPlayerUnitsInbound;
			game.starPlayerEnemies = starPlayerEnemies;
			game.starPlayerEnemiesInbound = starPlayerEnemiesInbound;
			game.starPlayerTeamEnemies = starPlayerTeamEnemies;
			game.starPlayerTeamEnemiesInbound = starPlayerTeamEnemiesInbound;
			game.starPlayerCommand = starPlayerCommand;
			game.starHarvesters = starHarvesters;
			game.starPlanets = starPlanets;
			game.starOpenModules = starOpenModules;
			game.starEconomy = starEconomy;
			game.starFactory = starFactory;
			game.starDefense = starDefense;
			// The count drops only after all arrays are replaced, so loops bounded by starCount
			// above still ran over the old, larger arrays.
			game.starCount--;
			
			game.gameAI.UpdateStats ();
			game.UpdateResourceDisplay ();
			game.UpdateDisplay ();
			
			// Finalize map, to ensure no missing star information
			game.mapFinalizer.Finalizer();
			
			// Clear any selections
			i = -1;
			// i is set to -1 so that no stale index stays selected once the star is gone.
			game.ClearUnitSelection ();
			
		} else {
			// Confirming the dialog is expected to call this method again with verified true, with
			// i still set.
			ShowVerification ("Destroy Star", "Are you sure you want to delete this star system and all objects in it?", "Yes", "Cancel");
		}
	}

	/// <summary>
	/// Adds a star system at the mouse position, then fills it with random planets and, optionally,
	/// asteroid belts. The previous selection is kept in o so that i can be restored on rejection.
	/// </summary>
	public void AddStar(){

		if (game.starCount >= 1000) {
			AddMessage ("You can not have more than 100 stars");
			return;
		}
		
		game.PreventSelection ();
		
		// c is the index the new star will take, the old count; i is pointed at it during the
		// checks.
		int c = game.starCount;
		int o = i;
		i = c;
		float originalStarSize = game.editorSystemSize;
		bool tryNewPosition = true;
		// Mouse pixels are converted to world units by scaling with gameUnitToPixel and offsetting
		// by the visible area's lower-left corner.
		float x = Input.mousePosition.x * game.cameraController.gameUnitToPixel + game.cameraController.screenWorldBounds.x;
		float y = Input.mousePosition.y * game.cameraController.gameUnitToPixel + game.cameraController.screenWorldBounds.y;
		Vector2 position2 = new Vector2 (x, y);
		while(tryNewPosition){
			tryNewPosition = false;
			// The whole system circle must fit inside the map. Example: with size 200 and sizeX
			// 1000, x must lie between 200 and 800.
			if (x + (originalStarSize) > game.sizeX || x - (originalStarSize) < 0 ||
				y + (originalStarSize) > game.sizeY || y - (originalStarSize) < 0) {
				tryNewPosition = true;
				AddMessage ("Cannot add star: star system would be outside the map boundary");
			}
			if (!tryNewPosition) {
				for (int j = 0; j < game.starCount; j++) {
					// Compares squared distances to avoid a square root. The centres must be
					// farther apart than both system sizes plus systemSpacing.
					if (Vector2.SqrMagnitude (position2 - game.stars [j].centerPoint2) < Mathf.Pow ((originalStarSize) + game.stars [j].systemSize + systemSpacing, 2)) {
						tryNewPosition = true;
						AddMessage ("Cannot add star: star system would be too close to star system " + game.stars [j].starName);
					}
				}
			}
			if (!tryNewPosition) {
				for (int j = 0; j < game.starCount; j++) {
					for(int k = 0; k < 10; k++){
						// Each stored lane runs from star j to star l, with -1 marking an empty
						// slot. The new centre must not lie within the system size plus 50 of any
						// lane segment.
						int l = game.starLanePaths[j,k];
						if(l != -1){
							float x1 = game.stars[j].centerPoint.x;
							float x2 = game.stars[l].centerPoint.x;
							float y1 = game.stars[j].centerPoint.y;
							float y2 = game.stars[l].centerPoint.y;
							float systemSize;
							float starGradient;
							float starConstant;
							float perpendicularGradient;
							systemSize = game.stars[l].systemSize+50;
							// A vertical or horizontal lane has no usable slope, so zero
							// placeholders are stored and the axis-aligned checks below handle it.
							if(x1 != x2 && y1 != y2){
								starGradient = (y2-y1)/(x2-x1);
								starConstant = y1-starGradient*x1;
								perpendicularGradient = (-1f)/starGradient;
							}else{
								starGradient = 0;
								starConstant = 0;
								perpendicularGradient = 0;
							}
							if(j != c && l != c){
								systemSize = (originalStarSize)+50;
								float testIntercept;
								// A vertical lane blocks any point whose x lies within the margin
								// of the lane's x, whatever its y; horizontal lanes work the same
								// way on y.
								if(x1 == x2 && x1 >= x - systemSize && x1 <= x + systemSize){
									tryNewPosition = true;
								}else if(y1 == y2 && y1 >= y - systemSize && y1 <= y + systemSize){
									tryNewPosition = true;
								}else{
									// Intersects the lane's line with the perpendicular through
									// the new centre to find the closest point (tx, ty) on the
									// line.
									testIntercept = y - (perpendicularGradient * x);
									float tx,ty;
									tx = (testIntercept - starConstant) / (starGradient - perpendicularGradient);
									ty = testIntercept + (perpendicularGradient * tx);
									// Too close to the line only counts if the point also falls
									// inside the lane's bounding box grown by the margin. The four
									// branches cover each ordering of the endpoints' x and y
									// values.
									if ((((tx - x)*(tx - x)) + ((ty - y)*(ty - y))) <= (systemSize * systemSize)){
										if(x1-systemSize <= x && x2+systemSize >= x && y1-systemSize <= y && y2+systemSize >= y){
											tryNewPosition = true;
										}else if(x1-systemSize <= x && x2+systemSize >= x && y2-systemSize <= y && y1+systemSize >= y){
											tryNewPosition = true;
										}else if(x2-systemSize <= x && x1+systemSize >= x && y1-systemSize <= y && y2+systemSize >= y){
											tryNewPosition = true;
										}else if(x2-systemSize <= x && x1+systemSize >= x && y2-systemSize <= y && y1+systemSize >= y){
											tryNewPosition = true;
										}
									}
								}
							}
						}
					}
				}
				if(tryNewPosition){
					AddMessage ("Cannot add star: star system would be too close to a star lane");
				}
			}
			if(tryNewPosition){
				// The size starts at editorSystemSize, so one failed check brings it below that
				// value and the next test gives up. Example: 200 becomes 175, which is less than
				// 200, so the method returns.
				originalStarSize -= 25f;
			}
			if(originalStarSize < game.editorSystemSize){
				tryNewPosition = false;
				// Restores the selection that was active before the attempt, because i was pointed
				// at the new index.
				i = o;
				return;
			}
		}
		
		// Create bigger temporary arrays to hold star spawn info
		StarPoint[] stars = new StarPoint[game.starCount+1];
		int[] starTarget = new int[game.starCount+1];
		float[] starTargetDelay = new float[game.starCount+1];
		int[] starTargetLane = new int[game.starCount+1];
		int[,] starLanePaths = new int[game.starCount+1,10];
		HashSet<int>[] starDebri = new HashSet<int>[game.starCount+1];
		int[] systemModules = new int[game.starCount+1];
		HashSet<int>[,] starPlayerUnits = new HashSet<int>[game.starCount+1, game.players+1];
		HashSet<int>[,] starPlayerUnitsInbound = new HashSet<int>[game.starCount+1, game.players+1];
		int[,] starPlayerEnemies = new int[game.starCount+1, game.players+1];
		int[,] starPlayerEnemiesInbound = new int[game.starCount+1, game.players+1];
		int[,] starPlayerTeamEnemies = new int[game.starCount+1, game.players+1];
		int[,] starPlayerTeamEnemiesInbound = new int[game.starCount+1, game.players+1];
		int[,] starPlayerCommand = new int[game.starCount+1, game.players+1];
		int[] starHarvesters = new int[game.starCount+1];
		int[] starPlanets = new int[game.starCount+1];
		int[] starOpenModules = new int[game.starCount+1];
		int[] starEconomy = new int[game.starCount+1];
		int[] starFactory = new int[game.starCount+1];
		int[] starDefense = new int[game.starCount+1];
		for (int j = 0; j < game.starCount; j++) {
			stars[j] = game.stars[j];
			starTarget[j] = game.starTarget [j] > i ? game.starTarget [j] - 1 : game.starTarget [j];
			starTargetDelay[j] = game.starTargetDelay[j];
			starTargetLane[j] = game.starTargetLane[j];
			for(int k = 0; k < 10; k++){
				if(game.starLanePaths[j,k] == i){
					for(int m = k; m < 10; m++){
						if(m < 9){
							game.starLanePaths[j,m] = game.starLanePaths[j,m+1];
						}else{
							game.starLanePaths[j,m] = -1;
						}
					}
				}
				starLanePaths[j,k] = game.starLanePaths[j,k] > i ? game.starLanePaths[j,k] - 1 : game.starLanePaths[j,k];
			}
			starDebri[j] = game.starDebri[j];
			systemModules[j] = game.systemModules[j];
			for (int k = 0; k <= game.players; k++) {
				starPlayerUnits [j, k] = new HashSet<int> ();
				foreach (int s in game.starPlayerUnits[j, k]) {
					starPlayerUnits [j, k].Add (s);
				}
				starPlayerUnitsInbound [j, k] = new HashSet<int> ();
				foreach (int s in game.starPlayerUnitsInbound[j, k]) {
					starPlayerUnitsInbound [j, k].Add (s);
				}
				starPlayerEnemies[j, k] = game.starPlayerEnemies[j, k];
				starPlayerEnemiesInbound[j, k] = game.starPlayerEnemiesInbound[j, k];
				starPlayerTeamEnemies[j, k] = game.starPlayerTeamEnemies[j, k];
				starPlayerTeamEnemiesInbound[j, k] = game.starPlayerTeamEnemiesInbound[j, k];
				starPlayerCommand[j, k] = game.starPlayerCommand[j, k];
			}
			starHarvesters[j] = game.starHarvesters[j];
			starPlanets[j] = game.starPlanets[j];
			starOpenModules[j] = game.starOpenModules[j];
			starEconomy[j] = game.starEconomy[j];
			starFactory[j] = game.starFactory[j];
			starDefense[j] = game.starDefense[j];
		}
		// The new star starts with no target (-1), no lanes (-1 in all ten slots), empty unit and
		// debris sets, and zero counters.
		int starE = game.starCount;
		starTarget [starE] = -1;
		starTargetDelay[starE] = 0;
		starTargetLane[starE] = -1;
		for (int k = 0; k < 10; k++) {
			starLanePaths [starE, k] = -1;
		}
		starDebri[starE] = new HashSet<int> ();
		systemModules[starE] = 0;
		for (int k = 0; k <= game.players; k++) {
			starPlayerUnits [starE, k] = new HashSet<int> ();
			starPlayerUnitsInbound [starE, k] = new HashSet<int> ();
			starPlayerEnemies[starE, k] = 0;
			starPlayerEnemiesInbound[starE, k] = 0;
			starPlayerTeamEnemies[starE, k] = 0;
			starPlayerTeamEnemiesInbound[starE, k] = 0;
			starPlayerCommand[starE, k] = 0;
		}
		starHarvesters[starE] = 0;
		starPlanets[starE] = 0;
		starOpenModules[starE] = 0;
		starEconomy[starE] = 0;
		starFactory[starE] = 0;
		starDefense[starE] = 0;

		// Attach the bigger arrays to game.
		game.stars = stars;
		game.starTarget = starTarget;
		game.starTargetDelay = starTargetDelay;
		game.starTargetLane = starTargetLane;
		game.starLanePaths = starLanePaths;
		game.starDebri = starDebri;
		game.systemModules = systemModules;
		game.starPlayerUnits = starPlayerUnits;
		game.starPlayerUnitsInbound = starPlayerUnitsInbound;
		game.starPlayerEnemies = starPlayerEnemies;
		game.starPlayerEnemiesInbound = starPlayerEnemiesInbound;
		game.starPlayerTeamEnemies = starPlayerTeamEnemies;
		game.starPlayerTeamEnemiesInbound = starPlayerTeamEnemiesInbound;
		game.starPlayerCommand = starPlayerCommand;
		game.starHarvesters = starHarvesters;
		game.starPlanets = starPlanets;
		game.starOpenModules = starOpenModules;
		game.starEconomy = starEconomy;
		game.starFactory = starFactory;
		game.starDefense = starDefense;
		game.starCount++;
		// This set array is reallocated at the new star count before the star is created and the
		// map is finalized.
		game.starPlanetsList = new HashSet<int>[game.starCount];
		
		game.mapGenerator.CreateStar (starE, 0, new Vector3 (x, y, 0), 20, (originalStarSize));
		
		game.gameAI.UpdateStats ();
		game.UpdateResourceDisplay ();
		game.UpdateDisplay ();
		
		// Finalize map, to ensure no missing star information
		game.mapFinalizer.Finalizer();
		
		int numberTries = 0;
		// The planet count is random around editorPlanets. Example: with editorPlanets 4 the range
		// is 2 to 6 before flooring.
		int numberPlanets = Mathf.FloorToInt (Random.Range (game.editorPlanets * 0.5f, game.editorPlanets * 1.5f));

		while(numberPlanets > 0){
			float planetSize = Random.Range (game.mapGenerator.planetSizeMin, game.mapGenerator.planetSizeMax);
			// The orbit is chosen so the planet clears the star by two spacings on the inside and
			// the system edge by two spacings on the outside.
			float orbitDistance = Random.Range (game.stars [starE].starRadius + (planetSpacing*2) + planetSize, game.stars [starE].systemSize - (planetSpacing*2) - planetSize);
			bool doNewLocation = true;
			for (int j = 0; j < game.planetCount; j++) {
				float oPlanetRadius = game.planets [j].planetRadius;
				float oOrbitDistance = game.planets [j].orbitDistance;
				int oStarNumber = game.planets [j].starNumber;
				// doNewLocation stays true only if this orbit band, padded by planetSpacing, does
				// not overlap any existing planet's band in the new star.
				if(oStarNumber == starE){
					if(orbitDistance + planetSize >= oOrbitDistance - oPlanetRadius - planetSpacing &&
					   orbitDistance - planetSize <= oOrbitDistance + oPlanetRadius + planetSpacing){
						doNewLocation = false;
					}
				}
			}
			if(doNewLocation){
				float angle = Random.Range(0,Mathf.PI*2);
				// The planet is placed at a random angle on the chosen orbit. AddPlanet then runs
				// its own distance checks against that point.
				AddPlanet (new Vector2(Mathf.Cos(angle)*orbitDistance, Mathf.Sin(angle)*orbitDistance) + game.stars[starE].centerPoint2);
				numberPlanets --;
			}
			numberTries ++;
			// A cap of 1000 attempts stops the loop when the system cannot fit the requested
			// number of planets.
			if(numberTries >= 1000){
				numberPlanets = -1;
			}
		}
		
		// Add asteroid belts
		if (game.editorAsteroidBelts) {
			// The integer Random.Range excludes its upper bound, so this makes 1 to 3 belt
			// attempts, each with its own 1000-try budget.
			for (int k = Random.Range (1, 4); k > 0; k--) {
				numberTries = 0;
				while(numberTries < 1000){
					float orbitDistance = Random.Range (game.stars [starE].starRadius + (planetSpacing*2), game.stars [starE].systemSize - (planetSpacing));
					bool doNewLocation = true;
					for (int j = 0; j < game.planetCount; j++) {
						float oPlanetRadius = game.planets [j].planetRadius;
						float oOrbitDistance = game.planets [j].orbitDistance;
						int oStarNumber = game.planets [j].starNumber;
						if(oStarNumber == starE){
							// A belt is a single orbit radius, so only the radius itself, not a
							// band, is tested against the planets' padded bands.
							if(orbitDistance >= oOrbitDistance - oPlanetRadius - planetSpacing &&
							   orbitDistance <= oOrbitDistance + oPlanetRadius + planetSpacing){
								doNewLocation = false;
							}
						}
					}
					if(doNewLocation){
						// AddStarAsteroids reads the target star from i. Setting numberTries to
						// 1000 ends the search once one belt is placed.
						i = starE;
						AddStarAsteroids (orbitDistance);
						i = o;
						numberTries = 1000;
					}
					numberTries ++;
				}
			}
		}
		
		selectLastObject = 1;
	}

	/// <summary>
	/// Adds a planet at a world position inside the nearest star system. On success i is left at
	/// the new planet's index; on any rejection it is restored.
	/// </summary>
	public void AddPlanet(Vector2 position2){

		if (game.planetCount >= 500) {
			AddMessage ("You can not have more than 500 planets");
			return;
		}

		game.PreventSelection ();

		int c = game.planetCount;
		int o = i;
		i = c;
		float planetSize = Random.Range (game.mapGenerator.planetSizeMin, game.mapGenerator.planetSizeMax);
		Vector3 position = new Vector3 (position2.x, position2.y, 0);
		
		// Find the nearest star system
		StarPoint nearestStarSystem = game.stars [0];
		float nearestStarSystemDistance = 9999999;
		for (int j = 0; j < game.starCount; j++) {
			float distance = Vector3.Distance (position, game.stars [j].centerPoint) - game.stars [j].systemSize;
			if(distance < nearestStarSystemDistance){
				nearestStarSystem = game.stars[j];
				nearestStarSystemDistance = distance;
			}
		}
		
		float newOrbitDistance = Vector2.Distance(position2,nearestStarSystem.centerPoint2);
		// The planet must clear the star's surface by at least planetSpacing.
		if (newOrbitDistance - nearestStarSystem.starRadius - planetSize < planetSpacing) {
			AddMessage ("Planet would be too close to star");
			i = o;
			return;
		}
		// It must also clear the system border by at least planetSpacing.
		if (nearestStarSystem.systemSize - newOrbitDistance - planetSize < planetSpacing) {
			AddMessage ("Planet would be too close to the system border");
			i = o;
			return;
		}
		foreach(int p in game.starPlanetsList[nearestStarSystem.starNumber]){
			float planetDistance = Vector2.Distance(position2,game.planets[p].centerPoint2);
			// Other planets in the same system need a surface-to-surface gap of at least twice
			// planetSpacing.
			if(planetDistance - planetSize - game.planets[p].planetRadius < planetSpacing * 2 && p != c){
				AddMessage ("Planet would be too close to another planet");
				i = o;
				return;
			}
		}
		// Create bigger temporary arrays to hold planet spawn info
		PlanetPoint[] planets = new PlanetPoint[game.planetCount+1];
		for (int j = 0; j < game.planetCount; j++) {
			planets [j] = game.planets [j];
		}
		// Modules are stored in blocks of moduleMax slots per planet, so the new planet's block
		// starts at c * moduleMax. Its slots start empty and inactive.
		Module[] modules = new Module[(game.planetCount+1)*game.moduleMax];
		bool[] moduleActive = new bool[(game.planetCount+1)*game.moduleMax];
		for (int j = 0; j < game.planetCount; j++) {
			for (int k = 0; k < game.planetCount*game.moduleMax; k++) {
				modules [k] = game.modules [k];
				moduleActive [k] = game.moduleActive [k];
			}
		}
		// Re-attach the now bigger arrays
		game.planets = planets;
		game.modules = modules;
		game.moduleActive = moduleActive;

		// The random planet type is floored and clamped to a valid index. The start angle is
		// measured from the star's centre, so the planet begins its orbit at the clicked point.
		game.mapGenerator.CreatePlanet (c, nearestStarSystem.starNumber, nearestStarSystem.player, (int)Mathf.Clamp (Mathf.Floor (Random.Range (0, game.mapGenerator.planetTypes)), 0, game.mapGenerator.planetTypes - 1), 
		                                newOrbitDistance, Random.Range (game.mapGenerator.planetOrbitSpeedMin, game.mapGenerator.planetOrbitSpeedMax), 
		                                Mathf.Atan2 (position2.y - nearestStarSystem.centerPoint.y, position2.x - nearestStarSystem.centerPoint.x),
		                                Random.Range (game.mapGenerator.planetRotationSpeedMin, game.mapGenerator.planetRotationSpeedMax), planetSize);
		
		game.planetCount ++;

		game.gameAI.UpdateStats ();

		// Only a star owned by a player (player not 0) has its ownership refreshed.
		if (nearestStarSystem.player != 0) {
			nearestStarSystem.UpdateOwner();
		}

		game.UpdateResourceDisplay ();
		game.UpdateDisplay ();
		
		// Finalize map, to ensure no missing star information
		game.mapFinalizer.Finalizer();

		// Random.Range(0, 4) gives 0 to 3. Values 0 to 2 add that many moons when moons are
		// enabled, and 3 adds a ring when rings are enabled.
		int moons = Random.Range (0, 4);
		if (moons < 3 && game.editorMoons) {
			for (; moons > 0; moons--) {
				// The loop counts down, so with two moons the orbits are radius + 3.5 and radius +
				// 2.5 module distances.
				float orbit = game.planets [c].planetRadius + (game.planets [c].moduleDistance * (1.5f + moons));
				CreateDebri (1, game.planets [c].starNumber, 2, c, orbit, Random.Range (-1f, 1f) * 0.025f, Random.Range (0, Mathf.PI*2), 
				             Random.Range (game.mapGenerator.planetRotationSpeedMin, game.mapGenerator.planetRotationSpeedMax), Random.Range (100000, 2000000), moons);
			}
		} else if (moons >= 3 && game.editorRings) {
			// A ring is 30 to 49 pieces of debris scattered within 2 units of radius + 2 module
			// distances.
			for (int j = Random.Range(30,50); j > 0; j--) {
				float d = Random.Range (-2f, 2f);
				CreateDebri (0, game.planets [c].starNumber, 2, c,
				             game.planets [c].planetRadius + (game.planets [c].moduleDistance * 2) + d, Random.Range (-0.1f, 0.1f), Random.Range (0, Mathf.PI*2),
				             Random.Range (game.mapGenerator.planetRotationSpeedMin, game.mapGenerator.planetRotationSpeedMax) * 2, Random.Range (200, 500), 2);
			}
		}
		
		selectLastObject = 2;
	}

	public void AddPlanet(){
		// Same mouse-to-world conversion as AddStar, applied to the whole vector.
		Vector3 position = (Input.mousePosition * game.cameraController.gameUnitToPixel + new Vector3 (game.cameraController.screenWorldBounds.x, game.cameraController.screenWorldBounds.y, 0));
		AddPlanet (new Vector2 (position.x, position.y));
	}

	/// <summary>
	/// Spawns a unit of the editor's selected type at the mouse. It belongs to the owner of the
	/// nearest star system and must lie inside that system's border.
	/// </summary>
	public void AddUnit(){
		Vector3 position = (Input.mousePosition * game.cameraController.gameUnitToPixel + new Vector3 (game.cameraController.screenWorldBounds.x, game.cameraController.screenWorldBounds.y, 0));
		// z is set to -50 here, where planets and debris use 0.
		position.z = -50;
		Vector2 position2 = new Vector2 (position.x, position.y);
		// Find the nearest star system
		StarPoint nearestStarSystem = game.stars [0];
		float nearestStarSystemDistance = 9999999;
		for (int j = 0; j < game.starCount; j++) {
			float distance = Vector3.Distance (position, game.stars [j].centerPoint) - game.stars [j].systemSize;
			if(distance < nearestStarSystemDistance){
				nearestStarSystem = game.stars[j];
				nearestStarSystemDistance = distance;
			}
		}
		
		float newOrbitDistance = Vector2.Distance(position2,nearestStarSystem.centerPoint2);
		if (nearestStarSystem.systemSize - newOrbitDistance < 0) {
			AddMessage("Unit would be outside of a star system");
			return;
		}
		// The new unit belongs to the system's owner, and that player's unit cap is checked.
		int p = nearestStarSystem.player;
		if (game.playerUnitCount [p] >= game.unitMax) {
			AddMessage ("You can not have more than " + game.unitMax.ToString () + " units for a single player");
			return;
		}

		// The unit type's supply value is passed to UpdateModuleResources for the owning player
		// before the unit exists.
		game.UpdateModuleResources (p, game.unitSupply [game.editorNewUnitType], 0, 0, 0, 0);

		GameObject newUnit = Instantiate (game.prefabUnit[game.editorNewUnitType], position, transform.rotation);
		Unit newUnitC = newUnit.GetComponent<Unit> ();
		// game, player and starNumber are assigned before StartUnit runs, so StartUnit can read
		// them.
		newUnitC.game = game;
		newUnitC.player = p;
		newUnitC.starNumber = nearestStarSystem.starNumber;
		newUnitC.StartUnit ();

		// Update AI stats
		game.gameAI.UpdateStats ();

		// Shields are filled after StartUnit and the stats update.
		newUnitC.shieldHealth = newUnitC.shieldHealthMax;
		
		game.UpdateResourceDisplay ();
		game.UpdateDisplay ();
	}
	
	/// <summary>
	/// Places debris at the mouse in the nearest system and selects it through lastDebriAdded.
	/// </summary>
	public void AddDebris(){
		game.PreventSelection ();

		Vector3 position = (Input.mousePosition * game.cameraController.gameUnitToPixel + new Vector3 (game.cameraController.screenWorldBounds.x, game.cameraController.screenWorldBounds.y, 0));
		position.z = 0;
		Vector2 position2 = new Vector2(position.x, position.y);
		// Find the nearest star system
		StarPoint nearestStarSystem = game.stars [0];
		float nearestStarSystemDistance = 9999999;
		for (int j = 0; j < game.starCount; j++) {
			float distance = Vector3.Distance (position, game.stars [j].centerPoint) - game.stars [j].systemSize;
			if(distance < nearestStarSystemDistance){
				nearestStarSystem = game.stars[j];
				nearestStarSystemDistance = distance;
			}
		}

		float newOrbitDistance = Vector2.Distance(position2,nearestStarSystem.centerPoint2);
		// The debris must sit at least 1 unit inside the system border.
		if (nearestStarSystem.systemSize - newOrbitDistance < 1) {
			AddMessage ("Debris would be too close to the system border");
			return;
		}

		// Create debris
		game.CreateDebri(2, nearestStarSystem.starNumber, Random.Range(100, 2000), position, 3, 0);
		i = game.lastDebriAdded;
		selectLastObject = 5;
	}

	/// <summary>
	/// Like DestroyStar: without verification it asks first, and with it the planet at index i is
	/// removed along with its modules and orbiting debris.
	/// </summary>
	public void DestroyPlanet(bool verified){
		// Prevent drag & drop or click for buildings underneath the GUI
		game.PreventSelection ();
		if (verified) {
			// Destroy all modules around the planet
			int temp = i;
			
			// Module slots are read from the planet before any shifting, while the planet's block
			// is still in place.
			for (int j = game.planets[temp].moduleIndexStart; j <= game.planets[temp].moduleIndexEnd; j++) {
				if (game.moduleActive [j]) {
					i = j;
					DestroyModule (true);
				}
			}

			// Destroy all debris in the same planet
			for (int j = 0; j < game.maxDebris; j++) {
				if (game.debriActive [j]) {
					// For orbitType 2 debris, orbitObjectID is a planet index. Debris on this
					// planet is destroyed, and debris on later planets is renumbered down by one.
					if(game.debris[j].orbitObjectID == temp && game.debris[j].orbitType == 2){
						i = j;
						DestroyDebris(true);
					}else if(game.debris[j].orbitObjectID > temp && game.debris[j].orbitType == 2){
						game.debris[j].orbitObjectID--;
					}
				}
			}
			
			// i is restored because DestroyModule and DestroyDebris were each handed their own
			// index through it.
			i = temp;

			// Move everything up in planet and module arrays
			for (int j = i+1; j < game.planetCount; j++) {
				game.planets[j].planetNumber --;
				for (int k = game.planets[j].moduleIndexStart; k <= game.planets[j].moduleIndexEnd; k++) {
					if(game.moduleActive[k]){
						// Every later planet's module block moves down by exactly moduleMax slots.
						// Harvester refinery IDs shift by the same amount; with moduleMax 8,
						// refinery 27 becomes 19.
						game.modules[k].planetNumber = j - 1;
						if(game.modules [k].harvesters.Count > 0){
							foreach (int h in game.modules [k].harvesters) {
								if (game.playerUnitActive [game.modules [k].player, h]) {
									game.playerUnits [game.modules [k].player, h].refineryID -= game.moduleMax;
								}
							}
						}
					}
				}
				// The stored block bounds move with the modules, so they keep matching the
				// compacted module array.
				game.planets[j].moduleIndexStart -= game.moduleMax;
				game.planets[j].moduleIndexEnd -= game.moduleMax;
			}

			// Create smaller temporary arrays to hold planet spawn info
			PlanetPoint[] planets = new PlanetPoint[game.planetCount-1];
			// The planet array skips index i and moves later planets down one slot.
			for (int j = 0; j < game.planetCount; j++) {
				if (j > i) {
					planets [j-1] = game.planets [j];
				} else if (j != i) {
					planets [j] = game.planets [j];
				}
			}
			Module[] modules = new Module[(game.planetCount-1)*game.moduleMax];
			bool[] moduleActive = new bool[(game.planetCount-1)*game.moduleMax];
			for (int j = 0; j < game.planetCount; j++) {
				// Module slots are copied block by block. The removed planet's block is dropped,
				// and later blocks move down by moduleMax.
				for (int k = j*game.moduleMax; k < (j+1)*game.moduleMax; k++) {
					if (j > i) {
						modules [k-game.moduleMax] = game.modules [k];
						moduleActive [k-game.moduleMax] = game.moduleActive [k];
					} else if (j != i) {
						modules [k] = game.modules [k];
						moduleActive [k] = game.moduleActive [k];
					}
				}
			}
			// The planet's GameObject is destroyed through the old array before the smaller arrays
			// replace it.
			Destroy (game.planets [i].gameObject);

			game.planets = planets;
			game.modules = modules;
			game.moduleActive = moduleActive;
			// The count drops last, so the copy loops above still ran over the old planetCount.
			game.planetCount--;
			
			game.gameAI.UpdateStats ();

			game.UpdateResourceDisplay ();
			game.UpdateDisplay ();
			
			// Finalize map, to ensure no missing star information
			game.mapFinalizer.Finalizer();
			
			// Clear any selections
			game.ClearUnitSelection ();
		} else {
			ShowVerification ("Destroy Planet", "Are you sure you want to delete this planet and all objects orbiting it?", "Yes", "Cancel");
		}
	}
}
