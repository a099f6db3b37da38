using UnityEngine;
using System.Collections.Generic;

public class MapRestarter : MonoBehaviour {

	public MapRestarter () {
	
	}
	

	public void Restart (GameController game) {
		
		// Only restart the base level
		if (game.level != 0) {
			// Any level other than 0 returns here, so nothing is reset.
			return;
		}
	
		// Set camera
		game.cameraController.cameraX = game.sizeX / 2f;
		game.cameraController.cameraY = game.sizeY / 2f;
		game.cameraController.zoom = game.cameraController.maxZoom;
		game.cameraController.UpdateCameraPosition ();
		game.cameraController.UpdateCameraZoom ();

		// Reset timer text
		game.elapsedTime = 0f;
		
		// Clear drag box
		game.ClearDragBox();
		game.ClearUnitSelection();
		
		// Clear unit groups
		for (int p = 0; p <= game.players; p++) {
			for (int n = 0; n < 10; n++) {
				game.unitGroups[p,n] = new HashSet<int>();
			}
		}
		
		// Start game
		game.gameStart = true;

		// Reset star data
		for (int i = 0; i < game.starCount; i++) {
		
			// Destroy star module object
			if (game.stars[i].modules > 0) {
				// The star module object is destroyed only while modules is above 0, so this must
				// run before modules is set to 0 below.
				Object.DestroyImmediate(game.stars[i].solarModule.gameObject);
			}
			
			// Core modules
			game.systemModules[i] = 0;
			
			// Star target and lanes
			game.starTarget[i] = -1;
			game.starTargetLane[i] = -1;
			
			// Player star starting states
			if (i < game.playerCount) {
				// Stars 0 to playerCount-1 become home stars of players 1 to playerCount. For
				// example, star 0 goes to player 1, and every later star goes to player 0.
				game.stars[i].player = i + 1;
			} else {
				game.stars[i].player = 0;
			}
			
			// Star ownership
			game.stars[i].ownershipPlayer = game.stars[i].player;
			// The ownership owner follows the player just assigned, and the ownership level starts
			// full.
			game.stars[i].ownershipLevel = game.stars[i].ownershipLevelMax;
			
			// Ownership ring image
			game.stars[i].ownershipRingImage.fillAmount = 0;
			
			// Update owner and change border color
			game.stars[i].UpdateOwner ();
			
			// Data
			game.stars[i].modules = 0;
			game.stars[i].moduleType = 0;
			
			// Render new star circle
			game.stars[i].starCircle.RenderCircle ();				
		}

		// Remove all planet modules (AI or player starting modules added after new game init with rebuild)
		for (int p = 0; p < game.planetCount; p++) {
		
			// Lose planet data
			game.planets[p].moduleCount = 0;
			game.planets[p].destroyed = false;
			game.planets[p].gameObject.SetActive(true);
			
			// Zero module types
			for (int m = 0; m < (game.planets[p].modules); m++) {
				// The loop is bounded by modules, not moduleCount, because moduleCount was just
				// set to 0 and would skip every slot.
				game.planets[p].moduleType[m] = 0;
			}
		}

		// Reset upgrade levels
		SetUpgradeLevel (game, 1, 4, 1);
		SetUpgradeLevel (game, 2, 4, 1);
		SetUpgradeLevel (game, 3, 4, 1);
		SetUpgradeLevel (game, 4, 4, 1);
		SetUpgradeLevel (game, 5, 4, 1);
		SetUpgradeLevel (game, 6, 10, 0);
		SetUpgradeLevel (game, 7, 10, 0);
		SetUpgradeLevel (game, 8, 10, 0);
		SetUpgradeLevel (game, 9, 10, 0);
		SetUpgradeLevel (game, 10, 10, 1);
		SetUpgradeLevel (game, 11, 10, 0);
		SetUpgradeLevel (game, 12, 10, 0);
		SetUpgradeLevel (game, 13, 10, 0);
		SetUpgradeLevel (game, 14, 10, 0);
		SetUpgradeLevel (game, 15, 10, 0);
		
		// Reset events
		foreach (Event e in game.events) {
			e.complete = false;
		}
		for (int p = 0; p < 10; p++) {
			game.eventTimer[p] = 0;
		}
		
		// Delete modules
		for (int n = 0; n < game.planetCount * game.moduleMax; n++) {
			if (game.moduleActive[n]) {
				// Every active module is destroyed before the array is replaced, since the new
				// array loses those references.
				Object.DestroyImmediate(game.modules[n].gameObject);
			}
		}
		game.modules = new Module[game.planetCount * game.moduleMax];
		
		// Modules
		for (int n = 0; n < game.planetCount * game.moduleMax; n++) {
			game.moduleActive[n] = false;
		}
		
		// Starting values for resources, excluding available supply which is calculated after star and planet modules are set
		for (int p = 0; p < game.players + 1; p++) {
			game.playerSupplyMax[p] = game.playerSupplyMaxStart[p];
			game.playerSupply[p] = 0;
			game.playerMetalStorage[p] = game.playerMetalStorageStart[p];
			game.playerMetal[p] = 1000f;
			game.playerMetalUsage[p] = 0f;
			game.playerResearchStorage[p] = game.playerResearchStorageStart[p];
			game.playerResearch[p] = 0f;
			game.playerResearchProduction[p] = 0f;
			game.playerResearchUsage[p] = 0f;
			
			// Timers
			game.playerAITime[p] = 0;
		
		}
		
		// Bot AI timer
		game.playerAITimeMax[1] = 5f;
		game.playerAITime[1] = 0;
		

		// Bot construction priority (out of 100)
		game.playerBuildPriority[1,1] = 50f;
		game.playerBuildPriority[1,2] = 50f;
		game.playerBuildPriority[1,3] = 50f;
		game.playerBuildPriority[1,4] = 50f;
		game.playerBuildPriority[1,5] = 50f;
		
		// Destroy and remake units
		for (int p = 0; p < game.players + 1; p++) {
			for (int n = 0; n < game.unitMax; n++) {
				if (game.playerUnitActive[p,n]) {
					Object.DestroyImmediate(game.playerUnits[p,n].unitIconImage.gameObject);
					Object.DestroyImmediate(game.playerUnits[p,n].healthBar);
					// Destroy shieldbar
					if (game.playerUnits[p,n].shieldRadius > 0) {
						// A shield bar is destroyed only for units whose shieldRadius is above 0.
						Object.DestroyImmediate(game.playerUnits[p,n].shieldBar);
					}
					Object.DestroyImmediate(game.playerUnits[p,n].gameObject);
				}
				game.playerUnitActive[p,n] = false;
			}		
		}
		game.playerUnits = new Unit[game.players + 1, game.unitMax];

		for (int p = 0; p < game.players + 1; p++) {
			game.lastUnitAdded[p] = -1;
			game.playerUnitCount[p] = 0;
		}		
		
		// Star defense values
		for (int i = 0; i < game.starCount; i++) {
			game.starHarvesters[i] = 0;
			for (int p = 0; p < game.players + 1; p++) {
				game.starPlayerEnemies[i,p] = 0;
				game.starPlayerEnemiesInbound[i,p] = 0;
				game.starPlayerTeamEnemies[i,p] = 0;
				game.starPlayerTeamEnemiesInbound[i,p] = 0;
				game.starPlayerCommand[i,p] = 0;
				game.starPlayerUnits[i,p] = new HashSet<int>();
				game.starPlayerUnitsInbound[i,p] = new HashSet<int>();
			}
		}

		// Debris
		GameObject[] debrisObjects = GameObject.FindGameObjectsWithTag ("Debri");
		foreach ( GameObject go in debrisObjects ) {
	          Object.DestroyImmediate(go);
	    }
	    
		// Effects
		GameObject[] effectObjects = GameObject.FindGameObjectsWithTag ("Effect");
		foreach ( GameObject go in effectObjects ) {
	          Object.DestroyImmediate(go);
	    }
	    
		// Units
		GameObject[] UnitObjects = GameObject.FindGameObjectsWithTag ("Unit");
		foreach ( GameObject go in UnitObjects ) {
	          Object.DestroyImmediate(go);
	    }
	    
		// Modules
		GameObject[] ModuleObjects = GameObject.FindGameObjectsWithTag ("Module");
		foreach ( GameObject go in ModuleObjects ) {
	          Object.DestroyImmediate(go);
	    }
	    
  		// Projectiles
		GameObject[] ProjectileObjects = GameObject.FindGameObjectsWithTag ("Projectile");
		foreach ( GameObject go in ProjectileObjects ) {
	          Object.DestroyImmediate(go);
	    }
	    
		// Reset debris data
		game.debris = new Debris[game.maxDebris];
		game.debriActive = new bool[game.maxDebris];
		for (int n = 0; n < game.maxDebris; n++) {
			game.debriActive[n] = false;
		}
				
		// Star debris
		game.starDebri = new HashSet<int>[game.starCount];
		for (int n = 0; n < game.starCount; n++) {
			game.starDebri[n] = new HashSet<int>();
		}
		
		// Create Debris Objects
		for (int n = 0; n < game.pDebriType.Length; n++) {
			int type = game.pDebriType[n];
			int star = game.pDebriStarNumber[n];
			
			// Create instance of debris and store in debris array
			GameObject instance = Object.Instantiate<GameObject>(game.prefabDebris[type]);
			instance.transform.SetParent(game.folderDebris.transform);
			
			// Store Debris component of (prefab) GameObject instance in array 
			game.debris[n] = instance.GetComponent<Debris>();
			
			// Data
			game.debris[n].debriID = n;
			game.debris[n].starNumber = star;
			game.debris[n].debriType = type;
			game.debris[n].orbitType = game.pDebriOrbitType[n];
			game.debris[n].orbitObjectID = game.pDebriOrbitObjectID[n];
			game.debris[n].orbitDistance = game.pDebriOrbitDistance[n];
			game.debris[n].orbitSpeed = game.pDebriOrbitSpeed[n];
			game.debris[n].orbitRotation = game.pDebriOrbitRotation[n];
			game.debris[n].rotationSpeed = game.pDebriRotationSpeed[n];
			game.debris[n].transform.position = game.pDebriPosition[n];
			game.debris[n].driftX = game.pDebriDriftX[n];
			game.debris[n].driftY = game.pDebriDriftY[n];
			game.debris[n].metal = game.pDebriMetal[n];
			game.debris[n].time = game.pDebriTime[n];
			game.debris[n].ring = game.pDebriRing[n];
			game.debris[n].color = game.pDebriColor[n];
			game.debris[n].game = game;
			
			// Set active
			game.debriActive[n] = true;
			
			// Star debris set
			game.starDebri[star].Add(n);
		}
		
		// Starting modules are added only after modules, units and resources are cleared, so they
		// land on a blank map.
		game.mapGenerator.AddStartingModules ();
		
		// Unpause just in case it's still paused after a loss
		game.paused = false;
		game.panelGameOver.gameObject.SetActive(false);
		
		game.autobuildActive = false;
		game.autobuildAvailable = true;
		game.gameOver = false;
		
		foreach (TechCapsule tc in game.techCapsules) {
			tc.collected = false;
			// This always leaves every capsule active, because collected was just set to false.
			tc.gameObject.SetActive(!tc.collected);
		}
		
		// Clear alert text
		game.alertText.text = string.Empty;
		game.alertText.gameObject.SetActive(false);
		
		game.persistData.music.PickTrack ();
	}
	
	/// <summary>
	/// Only players 1 to players are set; index 0 is never touched. For example, (game, 6, 10, 0)
	/// gives every player upgrade 6 at level 0 of 10.
	/// </summary>
	private void SetUpgradeLevel (GameController game, int u, int maxlevel, int level) {
		for (int p = 1; p < game.players + 1; p++) {
			game.upgradeMaxLevel[u, p] = maxlevel;
			game.upgradeLevel[u, p] = level;
		}		
	}
}
