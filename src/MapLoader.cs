/*
 * Rebuilds a saved or authored game state from one XML document into the shared GameController, in
 * two passes. Load picks the source from the level type, the master save name, the save name and
 * the level number, then parses it into the doc field. It then fills level settings, stars, lanes,
 * planets, debris, players, units, projectiles, groups, tech capsules and kill bonuses, allocating
 * each controller array before the nodes that index into it. LoadFinal must run after Load on the
 * same instance: it reuses doc and game to attach planet and solar modules and scripted events,
 * and it repairs unit links into the module table. Missing required nodes or attributes throw from
 * the indexers or Parse calls.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using System.Xml; 

/// <summary>
/// Holds the parsed document between Load and LoadFinal; every loaded value is written into the
/// GameController, not kept here.
/// </summary>
public class MapLoader : MonoBehaviour{
	/// <summary>
	/// Set by Load; LoadFinal and the private helpers dereference it, so they need Load to have run
	/// first.
	/// </summary>
	private GameController game;

	/// <summary>
	/// Replaced with a fresh document at the start of each Load, so nodes from an earlier map never
	/// mix with the new one; LoadFinal reads whatever Load left here.
	/// </summary>
	XmlDocument doc = new XmlDocument();

	/// <summary>
	/// Order matters throughout: stars before lanes, lanes before target-lane lookup, per-star and
	/// per-player tables before units, and the flat module table before LoadFinal uses it.
	/// </summary>
	public void Load(GameController g){
		game = g;
		doc = new XmlDocument();
		// Editor levels come from the editor level folder, and an EditorFinal level with an empty
		// master save name is treated the same way. With a master save name, EditorFinal and
		// Shared both read from that master's save folder instead.
		if(game.persistData.levelType == "Editor" || (game.persistData.levelType == "EditorFinal" && game.persistData.saveNameMaster == string.Empty)){
			string filePath = FileManager.BuildLevelFilePath(FileManager.GetFolderEditorLevels(), game.saveName);
			doc.Load(filePath);
		}else if(game.persistData.levelType == "EditorFinal" && game.persistData.saveNameMaster != string.Empty){
			string filePath = FileManager.BuildLevelFilePath(FileManager.GetFolderEditorSaves(game.persistData.saveNameMaster), game.saveName);
			doc.Load(filePath);
		}else if(game.persistData.levelType == "Shared" && game.persistData.saveNameMaster == string.Empty){
			string filePath = FileManager.BuildLevelFilePath(FileManager.GetFolderSharedLevels(), game.saveName);
			doc.Load(filePath);
		}else if(game.persistData.levelType == "Shared" && game.persistData.saveNameMaster != string.Empty){
			string filePath = FileManager.BuildLevelFilePath(FileManager.GetFolderSharedSaves(game.persistData.saveNameMaster), game.saveName);
			doc.Load(filePath);
		}else if(game.level == 0 || game.saveName != string.Empty)
		{
			// Reached for any other level type when the level is 0 or a save name is set, so level
			// 0 always reads from the data save folder, even with an empty save name.
			string filePath = FileManager.BuildLevelFilePath(FileManager.GetFolderDataSaves(), game.saveName);
			Debug.Log("Loading file: " + filePath);
			// A missing save sends the player back to the Menu scene. The return is needed because
			// the scene change does not stop this method, and parsing would otherwise continue on
			// an empty document.
			if (File.Exists(filePath) == false) {
				Debug.Log("Save file not found");
				UnityEngine.SceneManagement.SceneManager.LoadScene("Menu");
				return;
			}
			doc.Load(filePath);
		}else if(game.level < 1000){
			TextAsset t = Resources.Load("Campaign0/Level " + game.level.ToString()) as TextAsset;
			doc.LoadXml(t.text);
		}
		// Allocated before the level node is read so that slots for absent EventTimer entries can
		// be set to 0; the loop below fills exactly these ten slots.
		game.eventTimer = new float[10]; 
		// Normally one Level node; if several exist, later ones overwrite the earlier values.
		XmlNodeList nodeList = doc.SelectNodes("/Data/Level");
		foreach (XmlNode node in nodeList) {
			game.starCount = int.Parse(node["StarCount"].InnerText);
			game.planetCount = int.Parse(node["PlanetCount"].InnerText);
			game.sizeX = float.Parse(node["SizeX"].InnerText);
			game.sizeY = float.Parse(node["SizeY"].InnerText);
			game.players = int.Parse(node["Players"].InnerText);
			game.playerCount = int.Parse(node["PlayerCount"].InnerText);
			game.moduleMax = int.Parse(node["ModuleMax"].InnerText);
			// The level number stored in the file replaces the value that was used to choose the
			// source above.
			game.level = int.Parse(node["Level"].InnerText);
			game.background = int.Parse(node["Background"].InnerText);
			game.autobuildActive = bool.Parse(node["AutobuildActive"].InnerText);
			game.autobuildAvailable = bool.Parse(node["AutobuildAvailable"].InnerText);
			// Optional elements keep the controller's existing value when absent, so files without
			// them still load.
			if(node["PersistDebris"] != null){
				// This count sizes the persistent-debris arrays further down; when the element is
				// absent, the previous pDebriCount is reused.
				game.pDebriCount = int.Parse(node["PersistDebris"].InnerText);
			}
			if(node["ElapsedTime"] != null){
				game.elapsedTime = float.Parse (node["ElapsedTime"].InnerText);
			}
			if(node["EditorVerifyActions"] != null){
				game.editorVerifyActions = bool.Parse (node["EditorVerifyActions"].InnerText);
			}
			if(node["EditorNewUnitType"] != null){
				game.editorNewUnitType = int.Parse (node["EditorNewUnitType"].InnerText);
			}
			if(node["EditorSystemSize"] != null){
				game.editorSystemSize = float.Parse (node["EditorSystemSize"].InnerText);
			}
			if(node["EditorPlanets"] != null){
				game.editorPlanets = float.Parse (node["EditorPlanets"].InnerText);
			}
			if(node["EditorAsteroidBelts"] != null){
				game.editorAsteroidBelts = bool.Parse (node["EditorAsteroidBelts"].InnerText);
			}
			if(node["EditorRings"] != null){
				game.editorRings = bool.Parse (node["EditorRings"].InnerText);
			}
			if(node["EditorMoons"] != null){
				game.editorMoons = bool.Parse (node["EditorMoons"].InnerText);
			}
			// Only the X element is checked; once it exists, Y and Z must exist too or the
			// InnerText access throws.
			if(node["LastTransportDestroyedCoordsX"] != null){
				game.lastTransportDestroyedCoords = new Vector3(
					float.Parse (node["LastTransportDestroyedCoordsX"].InnerText),
					float.Parse (node["LastTransportDestroyedCoordsY"].InnerText),
					float.Parse (node["LastTransportDestroyedCoordsZ"].InnerText));
			}
			// Missing timers are reset to 0 rather than keeping a value left over from a previous
			// map.
			for(int i = 0; i < 10; i++){
				if(node["EventTimer" + i] != null){
					game.eventTimer[i] = float.Parse(node["EventTimer" + i].InnerText);
				}else{
					game.eventTimer[i] = 0;
				}
			}
		}
		// Each module type has five slots. Rows 1 to 20 start at -1 until a BuildUnit node assigns
		// a unit type, while row 0 is never touched by the loop and stays 0.
		game.moduleBuildUnits = new int[21, 5];
		for(int i = 1; i <= 20; i++){//Indexes are from 1 to 20
			for(int j = 0; j < 5; j++){
				game.moduleBuildUnits[i, j] = -1;
			}
		}
		nodeList = doc.SelectNodes("/Data/BuildUnits/BuildUnit");
		foreach (XmlNode node in nodeList) {
			// Module must be 0 to 20 and Index 0 to 4, or the array write throws.
			int moduleType = int.Parse(node.Attributes["Module"].Value);
			int slot = int.Parse(node.Attributes["Index"].Value);
			int unitType = int.Parse(node.Attributes["Unit"].Value);
			game.moduleBuildUnits[moduleType, slot] = unitType;
		}
		// game.units is not read from the file; it must already be set on the controller. The
		// first dimension is players + 1 so player numbers, slot 0 included, index it directly.
		game.unitBuildable = new bool[game.players + 1, game.units];
		for(int i = 0; i <= game.players; i++){
			for(int j = 0; j < game.units; j++){
				game.unitBuildable[i, j] = false;
			}
		}
		// Only buildable pairs are stored, one node per player/unit pair; every pair not listed
		// stays false.
		nodeList = doc.SelectNodes("/Data/UnitsBuildable/UnitBuildable");
		foreach (XmlNode node in nodeList) {
			game.unitBuildable[int.Parse(node.Attributes["Player"].Value), int.Parse(node.Attributes["Unit"].Value)] = true;
		}
		// All per-star arrays share starCount as their length, so every StarNumber in the file
		// must be 0 to starCount - 1.
		game.stars = new StarPoint[game.starCount];
		game.systemModules = new int[game.starCount];
		game.planets = new PlanetPoint[game.planetCount];
		// Each star keeps up to ten neighbour star numbers in its row, with -1 marking a free
		// slot.
		game.starLanePaths = new int[game.starCount, 10];
		game.starTarget = new int[game.starCount];
		game.starTargetDelay = new float[game.starCount];
		game.starTargetLane = new int[game.starCount];
		nodeList = doc.SelectNodes("/Data/Stars/Star");
		foreach (XmlNode node in nodeList) {
			int index = int.Parse(node.Attributes["StarNumber"].Value);
			float systemSize = float.Parse(node.Attributes["SystemSize"].Value);
			// When OwnershipLevelMax is absent it is derived from the system size: SystemSize 10
			// gives RoundToInt(10 * 10 / 5) - 1 = 19, and SystemSize 5 gives 4.
			CreateStar(
				index,
				int.Parse(node.Attributes["Player"].Value),
				new Vector3(
					float.Parse (node.Attributes["CenterPointX"].Value),
					float.Parse (node.Attributes["CenterPointY"].Value),
					float.Parse (node.Attributes["CenterPointZ"].Value)),
				float.Parse(node.Attributes["StarRadius"].Value),
				systemSize,
				node.Attributes["OwnershipLevelMax"] == null ? Mathf.RoundToInt(systemSize * systemSize / 5f) - 1 : int.Parse(node.Attributes["OwnershipLevelMax"].Value));
			game.stars[index].ownershipLevel = float.Parse(node.Attributes["OwnershipLevel"].Value);
			game.stars[index].ownershipPlayer = int.Parse(node.Attributes["OwnershipPlayer"].Value);
			game.stars[index].starName = node.Attributes["StarName"].Value;
			// Target is the star this one points at; its lane slot is resolved only after all
			// lanes have been added.
			game.starTarget[index] = int.Parse(node.Attributes["Target"].Value);
			if(node.Attributes["TargetDelay"] != null){
				game.starTargetDelay[index] = float.Parse(node.Attributes["TargetDelay"].Value);
			}else{
				game.starTargetDelay[index] = 0;
			}
			// Lane rows are reset here, per star, before any lane node is read, which is why lanes
			// are loaded only after the whole star list.
			game.systemModules[index] = 0;
			for(int i  = 0; i < 10; i++){
				game.starLanePaths[index, i] = -1;
			}
		}
		// Each StarLanePath names one end in Index1 and the other in its text. AddStarLane records
		// both directions and drops duplicates, so a lane listed from both ends is stored once.
		nodeList = doc.SelectNodes("/Data/Lanes/StarLanePath");
		foreach (XmlNode node in nodeList) {
			AddStarLane(int.Parse(node.Attributes["Index1"].Value), int.Parse(node.InnerText));
		}
		// Converts each star's target star number into the slot of its lane row that holds it,
		// stopping at the first match. For example, target 4 with row [2, 4, -1, ...] gives lane
		// 1, and a target that is not a neighbour leaves -1.
		for(int i = 0; i < game.starCount; i++){
			game.starTargetLane[i] = -1;
			for(int j = 0; j < 10; j++){
				if(game.starTarget[i] == game.starLanePaths[i, j]){
					game.starTargetLane[i] = j;
					// Setting j to 10 ends the inner loop so the first matching slot wins.
					j = 10;
				}
			}
		}
		// PlanetNumber indexes game.planets and must be below planetCount.
		nodeList = doc.SelectNodes("/Data/Planets/Planet");
		foreach (XmlNode node in nodeList) {
			int index = int.Parse(node.Attributes["PlanetNumber"].Value);
			CreatePlanet(index,
				int.Parse(node.Attributes["StarNumber"].Value),
				int.Parse(node.Attributes["Player"].Value),
				int.Parse(node.Attributes["PlanetType"].Value),
				float.Parse(node.Attributes["OrbitDistance"].Value),
				float.Parse(node.Attributes["OrbitSpeed"].Value),
				float.Parse(node.Attributes["OrbitRotation"].Value),
				float.Parse(node.Attributes["RotationSpeed"].Value),
				float.Parse(node.Attributes["PlanetRadius"].Value));
			// Without a Name attribute the planet takes the default name for its PlanetType from
			// prefabPlanetName.
			if(node.Attributes["Name"] == null){
				game.planets[index].planetName = game.prefabPlanetName[int.Parse(node.Attributes["PlanetType"].Value)];
			}else{
				game.planets[index].planetName = node.Attributes["Name"].Value;
			}
			game.planets[index].bonusType = int.Parse(node.Attributes["BonusType"].Value);
			game.planets[index].bonusSupply = float.Parse(node.Attributes["BonusSupply"].Value);
			game.planets[index].bonusMetal = float.Parse(node.Attributes["BonusMetal"].Value);
			game.planets[index].bonusBuildSpeed = float.Parse(node.Attributes["BonusBuildSpeed"].Value);
			game.planets[index].bonusResearch = float.Parse(node.Attributes["BonusResearch"].Value);
			game.planets[index].bonusAttackSpeed = float.Parse(node.Attributes["BonusAttackSpeed"].Value);
			// BonusHealth and Destroyed are optional and keep the component's own value when
			// missing.
			if(node.Attributes["BonusHealth"] != null){
				game.planets[index].bonusHealth = float.Parse(node.Attributes["BonusHealth"].Value);
			}
			if(node.Attributes["Destroyed"] != null){
				game.planets[index].destroyed = bool.Parse(node.Attributes["Destroyed"].Value);
			}
		}
		// Debris lives in a fixed pool of maxDebris slots. debriActive marks which slots hold a
		// live object, and starDebri keeps each star's set of debris IDs so debris can be found by
		// star.
		game.debris = new Debris[game.maxDebris];
		game.debriActive = new bool[game.maxDebris];
		for(int i = 0; i < game.maxDebris; i++){
			game.debriActive[i] = false;
		}
		game.starDebri = new HashSet<int>[game.starCount];
		for(int i = 0; i < game.starCount; i++){
			game.starDebri[i] = new HashSet<int>();
		}
		// Long-name format: each node creates one Debris object under folderDebris at the slot
		// given by DebriID, which must be below maxDebris.
		nodeList = doc.SelectNodes("/Data/Debris/Debri");
		foreach (XmlNode node in nodeList) {
			int index = int.Parse(node.Attributes["DebriID"].Value);
			int debriType = int.Parse(node.Attributes["DebriType"].Value);
			int starNumber = int.Parse(node.Attributes["StarNumber"].Value);
			GameObject newObject = Instantiate(game.prefabDebris[debriType]);
			newObject.transform.SetParent(game.folderDebris.transform);
			game.debris[index] = newObject.GetComponent<Debris>();
			game.debris[index].debriID = index;
			game.debris[index].starNumber = starNumber;
			game.debris[index].debriType = debriType;
			game.debris[index].orbitType = int.Parse (node.Attributes["OrbitType"].Value);
			game.debris[index].orbitObjectID = int.Parse (node.Attributes["OrbitObjectID"].Value);
			game.debris[index].orbitDistance = float.Parse(node.Attributes["OrbitDistance"].Value);
			game.debris[index].orbitSpeed = float.Parse(node.Attributes["OrbitSpeed"].Value);
			game.debris[index].orbitRotation = float.Parse(node.Attributes["OrbitRotation"].Value);
			game.debris[index].rotationSpeed = float.Parse(node.Attributes["RotationSpeed"].Value);
			game.debris[index].transform.position = new Vector3(
				float.Parse(node.Attributes["PositionX"].Value),
				float.Parse(node.Attributes["PositionY"].Value),
				float.Parse(node.Attributes["PositionZ"].Value));
			game.debris[index].driftX = float.Parse(node.Attributes["DriftX"].Value);
			game.debris[index].driftY = float.Parse(node.Attributes["DriftY"].Value);
			game.debris[index].metal = float.Parse(node.Attributes["Metal"].Value);
			game.debris[index].time = float.Parse(node.Attributes["Time"].Value);
			// Ring and colour are optional here and keep the prefab's values when absent.
			if(node.Attributes["Ring"] != null){
				game.debris[index].ring = int.Parse (node.Attributes["Ring"].Value);
			}
			if(node.Attributes["ColorR"] != null){
				game.debris[index].color = new Color(
					float.Parse(node.Attributes["ColorR"].Value),
					float.Parse(node.Attributes["ColorG"].Value),
					float.Parse(node.Attributes["ColorB"].Value));
			}
			game.debris[index].game = game;
			// Marks the slot as used and files it under its star so star-level queries find it.
			game.debriActive[index] = true;
			game.starDebri[starNumber].Add(index);//index is debriID
		}
		// Same fields as the long form above under single-letter attribute names, mapped one to
		// one as the lines below show; unlike the long form, N (ring) and R, G, B (colour) are
		// required.
		nodeList = doc.SelectNodes("/Data/Debris/D");//Compressed debris
		foreach (XmlNode node in nodeList) {
			int index = int.Parse(node.Attributes["ID"].Value);
			int debriType = int.Parse(node.Attributes["U"].Value);
			int starNumber = int.Parse(node.Attributes["S"].Value);
			GameObject newObject = Instantiate(game.prefabDebris[debriType]);
			newObject.transform.SetParent(game.folderDebris.transform);
			game.debris[index] = newObject.GetComponent<Debris>();
			game.debris[index].debriID = index;
			game.debris[index].starNumber = starNumber;
			game.debris[index].debriType = debriType;
			game.debris[index].orbitType = int.Parse (node.Attributes["P"].Value);
			game.debris[index].orbitObjectID = int.Parse (node.Attributes["O"].Value);
			game.debris[index].orbitDistance = float.Parse(node.Attributes["E"].Value);
			game.debris[index].orbitSpeed = float.Parse(node.Attributes["I"].Value);
			game.debris[index].orbitRotation = float.Parse(node.Attributes["C"].Value);
			game.debris[index].rotationSpeed = float.Parse(node.Attributes["A"].Value);
			game.debris[index].transform.position = new Vector3(
				float.Parse(node.Attributes["X"].Value),
				float.Parse(node.Attributes["Y"].Value),
				float.Parse(node.Attributes["Z"].Value));
			game.debris[index].driftX = float.Parse(node.Attributes["W"].Value);
			game.debris[index].driftY = float.Parse(node.Attributes["V"].Value);
			game.debris[index].metal = float.Parse(node.Attributes["M"].Value);
			game.debris[index].time = float.Parse(node.Attributes["T"].Value);
			game.debris[index].ring = int.Parse (node.Attributes["N"].Value);
			game.debris[index].color = new Color(
				float.Parse(node.Attributes["R"].Value),
				float.Parse(node.Attributes["G"].Value),
				float.Parse(node.Attributes["B"].Value));
			game.debris[index].game = game;
			game.debriActive[index] = true;
			game.starDebri[starNumber].Add(index);//index is debriID
		}
		// Persistent debris is kept only as data in parallel arrays, one entry per index below
		// pDebriCount, and no objects are instantiated for it here; each DebriID must be below
		// that count.
		int tempInt = game.pDebriCount;
		game.pDebriType = new int[tempInt];
		game.pDebriStarNumber = new int[tempInt];
		game.pDebriOrbitType = new int[tempInt];
		game.pDebriOrbitObjectID = new int[tempInt];
		game.pDebriOrbitDistance = new float[tempInt];
		game.pDebriOrbitSpeed = new float[tempInt];
		game.pDebriOrbitRotation = new float[tempInt];
		game.pDebriRotationSpeed = new float[tempInt];
		game.pDebriPosition = new Vector3[tempInt];
		game.pDebriDriftX = new float[tempInt];
		game.pDebriDriftY = new float[tempInt];
		game.pDebriMetal = new float[tempInt];
		game.pDebriTime = new float[tempInt];
		game.pDebriRing = new int[tempInt];
		game.pDebriColor = new Color[tempInt];
		nodeList = doc.SelectNodes("/Data/PersistDebris/Debri");
		foreach (XmlNode node in nodeList) {
			int index = int.Parse(node.Attributes["DebriID"].Value);
			game.pDebriType[index] = int.Parse(node.Attributes["DebriType"].Value);
			game.pDebriStarNumber[index] = int.Parse(node.Attributes["StarNumber"].Value);
			game.pDebriOrbitType[index] = int.Parse(node.Attributes["OrbitType"].Value);
			game.pDebriOrbitObjectID[index] = int.Parse (node.Attributes["OrbitObjectID"].Value);
			game.pDebriOrbitDistance[index] = float.Parse(node.Attributes["OrbitDistance"].Value);
			game.pDebriOrbitSpeed[index] = float.Parse(node.Attributes["OrbitSpeed"].Value);
			game.pDebriOrbitRotation[index] = float.Parse(node.Attributes["OrbitRotation"].Value);
			game.pDebriRotationSpeed[index] = float.Parse(node.Attributes["RotationSpeed"].Value);
			game.pDebriPosition[index] = new Vector3(
				float.Parse(node.Attributes["PositionX"].Value),
				float.Parse(node.Attributes["PositionY"].Value),
				float.Parse(node.Attributes["PositionZ"].Value));
			game.pDebriDriftX[index] = float.Parse(node.Attributes["DriftX"].Value);
			game.pDebriDriftY[index] = float.Parse(node.Attributes["DriftY"].Value);
			game.pDebriMetal[index] = float.Parse(node.Attributes["Metal"].Value);
			game.pDebriTime[index] = float.Parse(node.Attributes["Time"].Value);
			// The parsed Time is overwritten with 0, so every persistent entry starts at time 0,
			// although the attribute must still be present and parseable.
			game.pDebriTime[index] = 0;
			if(node.Attributes["Ring"] != null){
				game.pDebriRing[index] = int.Parse(node.Attributes["Ring"].Value);
			}
			if(node.Attributes["ColorR"] != null){
				game.pDebriColor[index] = new Color(
					float.Parse(node.Attributes["ColorR"].Value),
					float.Parse(node.Attributes["ColorG"].Value),
					float.Parse(node.Attributes["ColorB"].Value));
			}
		}
		// Compact counterpart of the list above, using the same letter mapping as the compact live
		// debris; here Ring and colour are required.
		nodeList = doc.SelectNodes("/Data/PersistDebris/D");
		foreach (XmlNode node in nodeList) {
			int index = int.Parse(node.Attributes["ID"].Value);
			game.pDebriType[index] = int.Parse(node.Attributes["U"].Value);
			game.pDebriStarNumber[index] = int.Parse(node.Attributes["S"].Value);
			game.pDebriOrbitType[index] = int.Parse(node.Attributes["P"].Value);
			game.pDebriOrbitObjectID[index] = int.Parse(node.Attributes["O"].Value);
			game.pDebriOrbitDistance[index] = float.Parse(node.Attributes["E"].Value);
			game.pDebriOrbitSpeed[index] = float.Parse(node.Attributes["I"].Value);
			game.pDebriOrbitRotation[index] = float.Parse(node.Attributes["C"].Value);
			game.pDebriRotationSpeed[index] = float.Parse(node.Attributes["A"].Value);
			game.pDebriPosition[index] = new Vector3(
				float.Parse(node.Attributes["X"].Value),
				float.Parse(node.Attributes["Y"].Value),
				float.Parse(node.Attributes["Z"].Value));
			game.pDebriDriftX[index] = float.Parse(node.Attributes["W"].Value);
			game.pDebriDriftY[index] = float.Parse(node.Attributes["V"].Value);
			game.pDebriMetal[index] = float.Parse(node.Attributes["M"].Value);
			game.pDebriTime[index] = float.Parse(node.Attributes["T"].Value);
			game.pDebriTime[index] = 0;
			game.pDebriRing[index] = int.Parse(node.Attributes["N"].Value);
			game.pDebriColor[index] = new Color(
				float.Parse(node.Attributes["R"].Value),
				float.Parse(node.Attributes["G"].Value),
				float.Parse(node.Attributes["B"].Value));
		}
		// Sixteen upgrade kinds per player slot: Index1 ranges over the upgrade kinds and Index2
		// over players, and any entry not listed stays 0.
		game.upgradeMaxLevel = new int[16, game.players + 1];
		nodeList = doc.SelectNodes("/Data/UpgradeMaxLevels/UpgradeMaxLevel");
		foreach (XmlNode node in nodeList) {
			game.upgradeMaxLevel[int.Parse(node.Attributes["Index1"].Value), int.Parse(node.Attributes["Index2"].Value)] = int.Parse(node.InnerText);
		}
		// Current upgrade levels use the same layout and defaults as the maximum levels above.
		game.upgradeLevel = new int[16, game.players + 1];
		nodeList = doc.SelectNodes("/Data/UpgradeLevels/UpgradeLevel");
		foreach (XmlNode node in nodeList) {
			game.upgradeLevel[int.Parse(node.Attributes["Index1"].Value), int.Parse(node.Attributes["Index2"].Value)] = int.Parse(node.InnerText);
		}
		// The module table is flat, with one slot per planet and module index at planet *
		// moduleMax + index. It is only sized and cleared here, and LoadFinal fills it.
		game.modules = new Module[game.planetCount * game.moduleMax];
		game.moduleActive = new bool[game.planetCount * game.moduleMax];
		for(int i  = 0; i < game.planetCount * game.moduleMax; i++){
			game.moduleActive[i] = false;
		}
		// Every per-player array has players + 1 entries so player numbers, slot 0 included, can
		// be used directly as indices.
		game.playerSupplyMax = new int[game.players + 1];
		game.playerSupplyMaxStart = new int[game.players + 1];
		game.playerSupply = new int[game.players + 1];
		game.playerMetalStorage = new float[game.players + 1];
		game.playerMetalStorageStart = new float[game.players + 1];
		game.playerMetal = new float[game.players + 1];
		game.playerMetalUsage = new float[game.players + 1];
		game.playerResearchStorage = new float[game.players + 1];
		game.playerResearchStorageStart = new float[game.players + 1];
		game.playerResearch = new float[game.players + 1];
		game.playerResearchProduction = new float[game.players + 1];
		game.playerResearchUsage = new float[game.players + 1];
		game.playerMetalResourceTime = new float[game.players + 1];
		game.playerResearchResourceTime = new float[game.players + 1];
		game.playerActive = new bool[game.players + 1];
		game.playerTeam = new int[game.players + 1];
		game.playerAITimeMax = new float[game.players + 1];
		game.playerAITime = new float[game.players + 1];
		game.playerAIAggressiveness = new int[game.players + 1];
		game.playerAIMaxSystemDistance = new int[game.players + 1];
		game.playerAIStrengthRatio = new float[game.players + 1];
		game.playerAIRetreatRatio = new float[game.players + 1];
		game.playerAIAbilityCheck = new int[game.players + 1];
		game.playerAIAbilityChance = new int[game.players + 1];
		game.playerAITactical = new int[game.players + 1];
		game.playerBuildPriority = new float[game.players + 1, 6];
		game.lastUnitAdded = new int[game.players + 1];
		// Default palette for seven slots; a player's ColorR, ColorG and ColorB attributes replace
		// its entry below.
		game.color = new Color[7];//game.color[0] is neutral
		game.color[0] = Color.grey;
		game.color[1] = Color.cyan;
		game.color[2] = Color.red;
		game.color[3] = Color.green;
		game.color[4] = Color.yellow;
		game.color[5] = Color.magenta;
		game.color[6] = Color.blue;
		nodeList = doc.SelectNodes("/Data/Players/Player");
		foreach (XmlNode node in nodeList) {
			int index = int.Parse(node.Attributes["Player"].Value);
			game.lastUnitAdded[index] = int.Parse(node.Attributes["LastUnitAdded"].Value);
			game.playerSupplyMax[index] = int.Parse(node.Attributes["PlayerSupplyMax"].Value);
			game.playerSupplyMaxStart[index] = int.Parse(node.Attributes["PlayerSupplyMaxStart"].Value);
			game.playerSupply[index] = int.Parse(node.Attributes["PlayerSupply"].Value);
			game.playerMetalStorage[index] = float.Parse(node.Attributes["PlayerMetalStorage"].Value);
			game.playerMetalStorageStart[index] = float.Parse(node.Attributes["PlayerMetalStorageStart"].Value);
			game.playerMetal[index] = float.Parse(node.Attributes["PlayerMetal"].Value);
			game.playerMetalUsage[index] = float.Parse(node.Attributes["PlayerMetalUsage"].Value);
			game.playerResearchStorage[index] = float.Parse(node.Attributes["PlayerResearchStorage"].Value);
			game.playerResearchStorageStart[index] = float.Parse(node.Attributes["PlayerResearchStorageStart"].Value);
			game.playerResearch[index] = float.Parse(node.Attributes["PlayerResearch"].Value);
			game.playerResearchProduction[index] = float.Parse(node.Attributes["PlayerResearchProduction"].Value);
			game.playerResearchUsage[index] = float.Parse(node.Attributes["PlayerResearchUsage"].Value);
			game.playerMetalResourceTime[index] = float.Parse(node.Attributes["PlayerMetalResourceTime"].Value);
			game.playerResearchResourceTime[index] = float.Parse(node.Attributes["PlayerResearchResourceTime"].Value);
			game.playerActive[index] = bool.Parse(node.Attributes["PlayerActive"].Value);
			if(node.Attributes["PlayerTeam"] != null){
				game.playerTeam[index] = int.Parse(node.Attributes["PlayerTeam"].Value);
			}else{
				// Without a PlayerTeam attribute each player forms its own team; for example,
				// player 3 gets team 3.
				game.playerTeam[index] = index;
			}
			game.playerAITimeMax[index] = float.Parse(node.Attributes["PlayerAITimeMax"].Value);
			game.playerAITime[index] = float.Parse(node.Attributes["PlayerAITime"].Value);
			// AI tuning values are optional and stay 0 when missing, because the arrays were just
			// allocated.
			if(node.Attributes["PlayerAIAggressiveness"] != null){		
				game.playerAIAggressiveness[index] = int.Parse(node.Attributes["PlayerAIAggressiveness"].Value);
			}
			if(node.Attributes["PlayerAIMaxSystemDistance"] != null){	
				game.playerAIMaxSystemDistance[index] = int.Parse(node.Attributes["PlayerAIMaxSystemDistance"].Value);
			}
			if(node.Attributes["PlayerAIStrengthRatio"] != null){
				game.playerAIStrengthRatio[index] = float.Parse(node.Attributes["PlayerAIStrengthRatio"].Value);
			}
			if(node.Attributes["PlayerAIRetreatRatio"] != null){
				game.playerAIRetreatRatio[index] = float.Parse(node.Attributes["PlayerAIRetreatRatio"].Value);
			}
			if(node.Attributes["PlayerAIAbilityCheck"] != null){
				game.playerAIAbilityCheck[index] = int.Parse(node.Attributes["PlayerAIAbilityCheck"].Value);
			}
			if(node.Attributes["PlayerAIAbilityChance"] != null){
				game.playerAIAbilityChance[index] = int.Parse(node.Attributes["PlayerAIAbilityChance"].Value);
			}
			if(node.Attributes["PlayerAITactical"] != null){
				game.playerAITactical[index] = int.Parse(node.Attributes["PlayerAITactical"].Value);
			}
			if(node.Attributes["ColorR"] != null){
				game.color[index] = new Color(
					float.Parse(node.Attributes["ColorR"].Value),
					float.Parse(node.Attributes["ColorG"].Value),
					float.Parse(node.Attributes["ColorB"].Value));
			}
			// All six build priorities are required for every player node.
			game.playerBuildPriority[index, 0] = float.Parse(node.Attributes["PlayerBuildPriority0"].Value);
			game.playerBuildPriority[index, 1] = float.Parse(node.Attributes["PlayerBuildPriority1"].Value);
			game.playerBuildPriority[index, 2] = float.Parse(node.Attributes["PlayerBuildPriority2"].Value);
			game.playerBuildPriority[index, 3] = float.Parse(node.Attributes["PlayerBuildPriority3"].Value);
			game.playerBuildPriority[index, 4] = float.Parse(node.Attributes["PlayerBuildPriority4"].Value);
			game.playerBuildPriority[index, 5] = float.Parse(node.Attributes["PlayerBuildPriority5"].Value);
		}
		// Each player owns unitMax unit slots addressed by UnitID; playerUnitActive marks the used
		// slots and playerUnitCount counts them.
		game.playerUnits = new Unit[game.players + 1, game.unitMax];
		game.playerUnitActive = new bool[game.players + 1, game.unitMax];
		game.playerUnitCount = new int[game.players + 1];
		for(int i  = 0; i < game.players + 1; i++){
			game.playerUnitCount[i] = 0;
			for(int j = 0; j < game.unitMax; j++){
				game.playerUnitActive[i, j] = false;
			}
		}
		// Per-star, per-player tables: sets of unit IDs present and inbound, enemy counts, team
		// enemy counts and command totals. The unit loop below fills every table except the team
		// enemy counts, which stay 0 in this method.
		game.starPlayerUnits = new HashSet<int>[game.starCount, game.players + 1];
		game.starPlayerUnitsInbound = new HashSet<int>[game.starCount, game.players + 1];
		game.starPlayerEnemies = new int[game.starCount, game.players + 1];
		game.starPlayerEnemiesInbound = new int[game.starCount, game.players + 1];
		game.starPlayerTeamEnemies = new int[game.starCount, game.players + 1];
		game.starPlayerTeamEnemiesInbound = new int[game.starCount, game.players + 1];
		game.starPlayerCommand = new int[game.starCount, game.players + 1];
		game.starHarvesters = new int[game.starCount];
		for(int i = 0; i < game.starCount; i++){
			game.starHarvesters[i] = 0;
			for(int j = 0; j < game.players + 1; j++){
				game.starPlayerEnemies[i, j] = 0;
				game.starPlayerEnemiesInbound[i, j] = 0;
				game.starPlayerTeamEnemies[i, j] = 0;
				game.starPlayerTeamEnemiesInbound[i, j] = 0;
				game.starPlayerCommand[i, j] = 0;
				game.starPlayerUnits[i, j] = new HashSet<int>();
				game.starPlayerUnitsInbound[i, j] = new HashSet<int>();
			}
		}
		// Called once the star, player and per-star tables exist and before any unit is created.
		game.mapFinalizer.UpdateStats();
		nodeList = doc.SelectNodes("/Data/Units/Unit");
		foreach (XmlNode node in nodeList) {
			// The prefab is chosen by UnitType and spawned at this loader's transform, then moved
			// to its saved centre further down.
			GameObject newUnit = Instantiate(game.prefabUnit[int.Parse(node.Attributes["UnitType"].Value)], transform.position, transform.rotation);
			Unit newUnitCode = newUnit.GetComponent<Unit>();
			int starNumber = int.Parse(node.Attributes["StarNumber"].Value);
			int p = int.Parse(node.Attributes["Player"].Value);
			int unitID = int.Parse(node.Attributes["UnitID"].Value);
			bool inStarLane = bool.Parse(node.Attributes["InStarLane"].Value);
			newUnitCode.game = game;
			newUnitCode.player = p;
			newUnitCode.starNumber = starNumber;
			newUnitCode.unitID = unitID;
			newUnitCode.alive = bool.Parse(node.Attributes["Alive"].Value);
			newUnitCode.centerPoint = new Vector3(
				float.Parse(node.Attributes["CenterPointX"].Value),
				float.Parse(node.Attributes["CenterPointY"].Value),
				float.Parse(node.Attributes["CenterPointZ"].Value));
			newUnitCode.rotation = float.Parse(node.Attributes["Rotation"].Value);
			newUnitCode.health = float.Parse(node.Attributes["Health"].Value);
			newUnitCode.weaponCooldownRemaining = float.Parse(node.Attributes["WeaponCooldownRemaining"].Value);
			newUnitCode.targetType = int.Parse(node.Attributes["TargetType"].Value);
			newUnitCode.targetID = int.Parse(node.Attributes["TargetID"].Value);
			newUnitCode.targetPlayer = int.Parse(node.Attributes["TargetPlayer"].Value);
			newUnitCode.targetCoords = new Vector3(
				float.Parse(node.Attributes["TargetCoordsX"].Value),
				float.Parse(node.Attributes["TargetCoordsY"].Value),
				float.Parse(node.Attributes["TargetCoordsZ"].Value));
			newUnitCode.targetCoordsLastMove = new Vector3(
				float.Parse(node.Attributes["TargetCoordsLastMoveX"].Value),
				float.Parse(node.Attributes["TargetCoordsLastMoveY"].Value),
				float.Parse(node.Attributes["TargetCoordsLastMoveZ"].Value));
			newUnitCode.inStarLane = inStarLane;
			newUnitCode.targetProximity = float.Parse(node.Attributes["TargetProximity"].Value);
			if(node.Attributes["TargetSpecific"] != null){
				newUnitCode.targetSpecific = bool.Parse (node.Attributes["TargetSpecific"].Value);
			}
			newUnitCode.refineryID = int.Parse(node.Attributes["RefineryID"].Value);
			newUnitCode.metal = float.Parse(node.Attributes["Metal"].Value);
			newUnitCode.shieldActive = bool.Parse(node.Attributes["ShieldActive"].Value);
			// unitType is not assigned in this loop, so the clamp uses the value the spawned Unit
			// already holds; saved shield health is bounded to between 0 and that type's maximum.
			newUnitCode.shieldHealth = Mathf.Clamp(float.Parse(node.Attributes["ShieldHealth"].Value), 0, game.unitShieldHealthMax[newUnitCode.unitType]);
			newUnitCode.velocity = new Vector2(
				float.Parse(node.Attributes["VelocityX"].Value),
				float.Parse(node.Attributes["VelocityY"].Value));
			newUnitCode.stunTime = float.Parse(node.Attributes["StunTime"].Value);
			// Child Target elements are appended to the unit's target list in document order.
			foreach(XmlNode n in node.SelectNodes("Target")) {
				newUnitCode.targetList.Add(new Vector3(
					float.Parse(n.Attributes["X"].Value),
					float.Parse(n.Attributes["Y"].Value),
					float.Parse(n.Attributes["Z"].Value)));
			}	
			newUnitCode.transform.position = newUnitCode.centerPoint;
			// Rotation is stored in radians and applied in degrees about Z with a -90 offset; for
			// example, rotation π/2 gives 90 - 90 = 0 degrees.
			newUnitCode.transform.eulerAngles = new Vector3(0f, 0f, newUnitCode.rotation * Mathf.Rad2Deg - 90f);
			if(node.Attributes["Behavior"] != null){
				newUnitCode.behavior = int.Parse(node.Attributes["Behavior"].Value);
			}
			if(node.Attributes["Formation"] != null){	
				newUnitCode.formation = int.Parse(node.Attributes["Formation"].Value);
			}
			if(node.Attributes["AbilityCooldownRemaining"] != null){	
				newUnitCode.abilityCooldownRemaining = float.Parse(node.Attributes["AbilityCooldownRemaining"].Value);
			}
			// The UnitID becomes the unit's slot in its player's table, and the count rises by one
			// per node read.
			game.playerUnitActive[p, unitID] = true;
			game.playerUnits[p, unitID] = newUnitCode;
			game.playerUnitCount[p]++;
			// A unit travelling a lane is counted as inbound to starNumber rather than present
			// there.
			if(inStarLane){
				game.starPlayerUnitsInbound[starNumber, p].Add(unitID);
			}else{
				game.starPlayerUnits[starNumber, p].Add(unitID);
			}
			// Every other player slot, neutral slot 0 included, gains one enemy at this star. For
			// example, with 3 players a player-2 unit raises the counts of players 0, 1 and 3.
			for(int j = 0; j <= game.players; j++){
				if(p != j){
					if(inStarLane){
						game.starPlayerEnemiesInbound[starNumber, j]++;
					}else{
						game.starPlayerEnemies[starNumber, j]++;
					}
				}
			}
			if(!inStarLane){
				// Only units present at the star add command, each by its type's unitSupply; type
				// 0 adds nothing.
				game.starPlayerCommand[starNumber, p] += newUnitCode.unitType == 0 ? 0 : game.unitSupply[newUnitCode.unitType];
			}
		}
		nodeList = doc.SelectNodes("/Data/Projectiles/Projectile");
		foreach (XmlNode node in nodeList) {
			// Projectile nodes without WeaponType are skipped entirely.
			if(node.Attributes["WeaponType"] != null){
				int weaponType = int.Parse(node.Attributes["WeaponType"].Value);
				GameObject newObject = Instantiate(game.prefabProjectile[weaponType]);
				Projectile newShotCode = newObject.GetComponent<Projectile>();
				newShotCode.CreateProjectile(game,
					int.Parse(node.Attributes["Player"].Value),
					int.Parse(node.Attributes["StarNumber"].Value),
					new Vector3(
						float.Parse(node.Attributes["CurrentCoordsX"].Value),
						float.Parse(node.Attributes["CurrentCoordsY"].Value),
						float.Parse(node.Attributes["CurrentCoordsZ"].Value)),
					new Vector3(
						float.Parse(node.Attributes["TargetCoordsX"].Value),
						float.Parse(node.Attributes["TargetCoordsY"].Value),
						float.Parse(node.Attributes["TargetCoordsZ"].Value)),
					int.Parse(node.Attributes["TargetType"].Value),
					int.Parse(node.Attributes["TargetID"].Value),
					int.Parse(node.Attributes["TargetPlayer"].Value),
					float.Parse(node.Attributes["Range"].Value),
					float.Parse(node.Attributes["Damage"].Value),
					new Vector2(
						float.Parse (node.Attributes["VelocityX"].Value),
						float.Parse (node.Attributes["VelocityY"].Value)),
					int.Parse(node.Attributes["SplashUnits"].Value),
					int.Parse(node.Attributes["StunDuration"].Value));
				if(node.Attributes["MoveX"] != null){
					newShotCode.moveX = float.Parse(node.Attributes["MoveX"].Value);
				}
				if(node.Attributes["MoveY"] != null){
					newShotCode.moveY = float.Parse(node.Attributes["MoveY"].Value);
				}
				// Checks the projectile's own weaponType after CreateProjectile; type 9 also
				// restores its particle size, which must then be present.
				if(newShotCode.weaponType == 9){
					newShotCode.GetComponent<ParticleSystem>().startSize = float.Parse (node.Attributes["ParticleSize"].Value);
				}
			}
		}
		// Twenty selection groups per player slot, each a set of unit IDs, so a unit listed twice
		// in one group is kept once.
		game.unitGroups = new HashSet<int>[game.players + 1, 20];
		for(int i = 0; i <= game.players; i++){
			for(int j = 0; j < 20; j++){
				game.unitGroups[i, j] = new HashSet<int>();
			}
		}
		nodeList = doc.SelectNodes("/Data/UnitGroups/UnitGroup");
		foreach (XmlNode node in nodeList) {
			game.unitGroups[int.Parse(node.Attributes["Player"].Value), int.Parse(node.Attributes["Group"].Value)].Add(int.Parse(node.Attributes["Unit"].Value));
		}	
		game.techCapsules = new List<TechCapsule>();
		nodeList = doc.SelectNodes("/Data/TechCapsules/TechCapsule");
		foreach (XmlNode node in nodeList) {
			// Capsules are numbered by list position: techID is the index the capsule was just
			// added at.
			GameObject newObject = Instantiate(game.prefabTechCapsule);
			TechCapsule newShotCode = newObject.GetComponent<TechCapsule>();
			game.techCapsules.Add(newShotCode);
			newObject.transform.position = new Vector3(
				float.Parse(node.Attributes["CurrentCoordsX"].Value),
				float.Parse(node.Attributes["CurrentCoordsY"].Value),
				float.Parse(node.Attributes["CurrentCoordsZ"].Value));
			// Both centre points start at the saved position.
			newShotCode.centerPoint = newObject.transform.position;
			newShotCode.centerPoint2 = newObject.transform.position;
			newShotCode.collected = bool.Parse(node.Attributes["Collected"].Value);
			newShotCode.techType = int.Parse(node.Attributes["TechType"].Value);
			newShotCode.game = game;
			newShotCode.starNumber = int.Parse(node.Attributes["StarNumber"].Value);
			newShotCode.techID = game.techCapsules.Count - 1;
		}
		// Four types by five tiers; any pair not listed keeps 0.
		game.killBonus = new float[4, 5];
		for(int i = 0; i < 4; i++){
			for(int j = 0; j < 5; j++){
				game.killBonus[i, j] = 0;
			}
		}
		nodeList = doc.SelectNodes("/Data/KillBonuses/KillBonus");
		foreach (XmlNode node in nodeList) {
			game.killBonus[int.Parse(node.Attributes["Type"].Value), int.Parse(node.Attributes["Tier"].Value)] = float.Parse(node.Attributes["Bonus"].Value);
		}
	}
	
	/// <summary>
	/// Second pass over the document Load parsed. It needs game.planets, game.stars, game.modules
	/// and the unit tables built by Load, so it must follow Load. Modules are attached first so
	/// that harvester and target links into the module table can then be checked.
	/// </summary>
	public void LoadFinal(){
		XmlNodeList nodeList = doc.SelectNodes("/Data/Modules/Module");
		foreach (XmlNode node in nodeList) {
			int index = int.Parse(node.Attributes["ModuleNumber"].Value);
			int planetNumber = int.Parse(node.Attributes["PlanetNumber"].Value);
			int moduleType = int.Parse(node.Attributes["ModuleType"].Value);
			// AddModule creates the module on the planet, and UpdateModule registers that
			// component. The lines below read game.modules[moduleID], so they depend on that
			// registration. moduleID follows the flat layout: planet 3, slot 2 with moduleMax 6
			// gives 20.
			game.planets[planetNumber].AddModule(moduleType, index, false);
			int moduleID = planetNumber * game.moduleMax + index;
			game.UpdateModule(planetNumber, index, true, game.planets[planetNumber].module[index].GetComponent<Module>(), false);
			game.modules[moduleID].player = int.Parse(node.Attributes["Player"].Value);
			game.modules[moduleID].health = float.Parse(node.Attributes["Health"].Value);
			// Convert.ToBoolean on a string accepts the same True/False text as bool.Parse.
			game.modules[moduleID].built = System.Convert.ToBoolean(node.Attributes["Built"].Value);
			game.modules[moduleID].building = System.Convert.ToBoolean(node.Attributes["Building"].Value);
			game.modules[moduleID].buildTimeRemaining = float.Parse(node.Attributes["BuildTimeRemaining"].Value);
			game.modules[moduleID].buildTimeRemainingUnit = float.Parse(node.Attributes["BuildTimeRemainingUnit"].Value);
			game.modules[moduleID].buildUnit = int.Parse(node.Attributes["BuildUnit"].Value);
			game.modules[moduleID].buildingUnit = bool.Parse(node.Attributes["BuildingUnit"].Value);
			game.modules[moduleID].unitSupply = int.Parse(node.Attributes["UnitSupply"].Value);
			game.modules[moduleID].weaponCooldownRemaining = float.Parse(node.Attributes["WeaponCooldownRemaining"].Value);
			game.modules[moduleID].shieldActive = bool.Parse(node.Attributes["ShieldActive"].Value);
			game.modules[moduleID].shieldHealth = float.Parse(node.Attributes["ShieldHealth"].Value);
			game.modules[moduleID].rallyPoint = new Vector3(
				float.Parse(node.Attributes["RallyPointX"].Value),
				float.Parse(node.Attributes["RallyPointY"].Value),
				float.Parse(node.Attributes["RallyPointZ"].Value));
			game.modules[moduleID].rallyStar = int.Parse(node.Attributes["RallyStar"].Value);
			game.modules[moduleID].stunTime = float.Parse(node.Attributes["StunTime"].Value);
			// Runs last so it sees the loaded owner and state.
			game.modules[moduleID].UpdateColor();
		}
		// Links harvesters to modules now that the modules exist. A type 0 unit whose refineryID
		// is outside the module table is destroyed; otherwise its unit index is added to that
		// module's harvesters. A refineryID of -1 is skipped.
		for(int p = 0; p <= game.players; p++){
			for(int i = 0; i < game.unitMax; i++){
				if(game.playerUnitActive[p, i]){
					if(game.playerUnits[p, i].refineryID != -1 && game.playerUnits[p, i].unitType == 0){
						if(game.playerUnits[p, i].refineryID >= game.planetCount * game.moduleMax || game.playerUnits[p, i].refineryID < 0){
							game.playerUnits[p, i].DestroyUnit(true, false);
						}else{
							game.modules[game.playerUnits[p, i].refineryID].harvesters.Add(i);
						}
					}
					// For target type 4, the targetID is checked against the module table size,
					// and an out-of-range ID drops the target type to 0.
					if(game.playerUnits[p, i].targetType == 4){
						if(game.playerUnits[p, i].targetID >= game.planetCount * game.moduleMax || game.playerUnits[p, i].targetID < 0){
							game.playerUnits[p, i].targetType = 0;
						}
					}
				}
			}
		}
		// One solar module per star, attached and registered the same way as planet modules and
		// then given its saved state.
		nodeList = doc.SelectNodes("/Data/SolarModules/SolarModule");
		foreach (XmlNode node in nodeList) {
			int starNumber = int.Parse(node.Attributes["StarNumber"].Value);
			int moduleType = int.Parse(node.Attributes["ModuleType"].Value);
			game.stars[starNumber].AddModule(moduleType, false);
			game.UpdateSolarModule(starNumber, true, game.stars[starNumber].solarModule);
			game.stars[starNumber].solarModule.player = int.Parse(node.Attributes["Player"].Value);
			game.stars[starNumber].solarModule.health = float.Parse(node.Attributes["Health"].Value);
			game.stars[starNumber].solarModule.built = System.Convert.ToBoolean(node.Attributes["Built"].Value);
			game.stars[starNumber].solarModule.building = System.Convert.ToBoolean(node.Attributes["Building"].Value);
			game.stars[starNumber].solarModule.buildTimeRemaining = float.Parse(node.Attributes["BuildTimeRemaining"].Value);
			game.stars[starNumber].solarModule.buildTimeRemainingUnit = float.Parse(node.Attributes["BuildTimeRemainingUnit"].Value);
			game.stars[starNumber].solarModule.buildUnit = int.Parse(node.Attributes["BuildUnit"].Value);
			game.stars[starNumber].solarModule.buildingUnit = bool.Parse(node.Attributes["BuildingUnit"].Value);
			game.stars[starNumber].solarModule.unitSupply = int.Parse(node.Attributes["UnitSupply"].Value);
			game.stars[starNumber].solarModule.weaponCooldownRemaining = float.Parse(node.Attributes["WeaponCooldownRemaining"].Value);
			game.stars[starNumber].solarModule.shieldActive = bool.Parse(node.Attributes["ShieldActive"].Value);
			game.stars[starNumber].solarModule.shieldHealth = float.Parse(node.Attributes["ShieldHealth"].Value);
			game.stars[starNumber].solarModule.rallyPoint = new Vector3(
				float.Parse(node.Attributes["RallyPointX"].Value),
				float.Parse(node.Attributes["RallyPointY"].Value),
				float.Parse(node.Attributes["RallyPointZ"].Value));
			game.stars[starNumber].solarModule.rallyStar = int.Parse(node.Attributes["RallyStar"].Value);
			game.stars[starNumber].solarModule.stunTime = float.Parse(node.Attributes["StunTime"].Value);
			game.stars[starNumber].solarModule.weaponRotation = float.Parse(node.Attributes["WeaponRotation"].Value);
			// The stored rotation is in radians; Component1 is turned by the same angle in degrees
			// about Z to match the loaded weaponRotation.
			game.stars[starNumber].solarModule.Component1.transform.Rotate(new Vector3(0f, 0f, game.stars[starNumber].solarModule.weaponRotation * Mathf.Rad2Deg));
			game.stars[starNumber].solarModule.weaponRecoil = float.Parse(node.Attributes["WeaponRecoil"].Value);
			game.stars[starNumber].solarModule.UpdateColor();
		}
		// The event list is rebuilt from scratch, one Event per node in document order.
		game.events = new List<Event>();
		nodeList = doc.SelectNodes("/Data/Events/Event");
		foreach (XmlNode node in nodeList) {
			game.events.Add(new Event());
			Event e = game.events[game.events.Count - 1];
			// Reset before the saved fields are applied, so only the name, completion, log flag
			// and elements come from the file.
			e.ResetEvent();
			e.eventName = node.Attributes["Name"].Value;
			e.complete = bool.Parse(node.Attributes["Complete"].Value);
			if(node.Attributes["Log"] != null){
				e.log = bool.Parse(node.Attributes["Log"].Value);
			}
			foreach(XmlNode n in node.SelectNodes("Element")) {
				e.elements.Add(new Element());
				Element ele = e.elements[e.elements.Count - 1];
				ele.elementID = int.Parse(n.Attributes["ElementID"].Value);
				// The type is looked up with the saved ID before the remapping below, while the
				// name uses the remapped ID. For example, a saved 23 gets elementType[23] but
				// elementName[9] and ID 9.
				ele.type = game.elementType[ele.elementID];
				if(ele.elementID == 23){//Change because of Debris_World_Clear
					ele.elementID = 9;
				}
				if(ele.elementID == 22){//Change because of Debris_System_Clear
					ele.elementID = 10;
				}
				ele.elementName = game.elementName[ele.elementID];
				ele.game = game;
				// Every element stores exactly five values of each kind (int, float, string,
				// Vector2, bool), and all of them are required.
				ele.vInt[0] = int.Parse(n.Attributes["Int0"].Value);
				ele.vInt[1] = int.Parse(n.Attributes["Int1"].Value);
				ele.vInt[2] = int.Parse(n.Attributes["Int2"].Value);
				ele.vInt[3] = int.Parse(n.Attributes["Int3"].Value);
				ele.vInt[4] = int.Parse(n.Attributes["Int4"].Value);
				ele.vFloat[0] = float.Parse(n.Attributes["Float0"].Value);
				ele.vFloat[1] = float.Parse(n.Attributes["Float1"].Value);
				ele.vFloat[2] = float.Parse(n.Attributes["Float2"].Value);
				ele.vFloat[3] = float.Parse(n.Attributes["Float3"].Value);
				ele.vFloat[4] = float.Parse(n.Attributes["Float4"].Value);
				ele.vString[0] = n.Attributes["String0"].Value;
				ele.vString[1] = n.Attributes["String1"].Value;
				ele.vString[2] = n.Attributes["String2"].Value;
				ele.vString[3] = n.Attributes["String3"].Value;
				ele.vString[4] = n.Attributes["String4"].Value;
				ele.vVector2[0] = new Vector2(
					float.Parse(n.Attributes["VectorX0"].Value),
					float.Parse(n.Attributes["VectorY0"].Value));
				ele.vVector2[1] = new Vector2(
					float.Parse(n.Attributes["VectorX1"].Value),
					float.Parse(n.Attributes["VectorY1"].Value));
				ele.vVector2[2] = new Vector2(
					float.Parse(n.Attributes["VectorX2"].Value),
					float.Parse(n.Attributes["VectorY2"].Value));
				ele.vVector2[3] = new Vector2(
					float.Parse(n.Attributes["VectorX3"].Value),
					float.Parse(n.Attributes["VectorY3"].Value));
				ele.vVector2[4] = new Vector2(
					float.Parse(n.Attributes["VectorX4"].Value),
					float.Parse(n.Attributes["VectorY4"].Value));
				ele.vBool[0] = bool.Parse(n.Attributes["Bool0"].Value);
				ele.vBool[1] = bool.Parse(n.Attributes["Bool1"].Value);
				ele.vBool[2] = bool.Parse(n.Attributes["Bool2"].Value);
				ele.vBool[3] = bool.Parse(n.Attributes["Bool3"].Value);
				ele.vBool[4] = bool.Parse(n.Attributes["Bool4"].Value);
			}
		}
	}
	
	/// <summary>
	/// Spawns a star prefab, stores its component at the given index and lets SetStarPoint
	/// initialise it; game.stars must already be allocated.
	/// </summary>
	private void CreateStar(int index, int player, Vector3 centerPoint, float starRadius, float systemSize, int ownershipLevelMax){
		GameObject newObject = Instantiate(game.prefabStarPoint);
		game.stars[index] = newObject.GetComponent<StarPoint>();
		game.stars[index].SetStarPoint(game, index, player, centerPoint, starRadius, systemSize, ownershipLevelMax);
	}
	
	/// <summary>
	/// Spawns a planet prefab into its slot. game is set before SetPlanetPoint runs, and
	/// game.planets must already be allocated.
	/// </summary>
	private void CreatePlanet(int index, int star, int player, int planetType, float orbitDistance, float orbitSpeed, float orbitRotation, float rotationSpeed, float planetRadius){
		GameObject newObject = Instantiate(game.prefabPlanetPoint);
		game.planets[index] = newObject.GetComponent<PlanetPoint>();
		game.planets[index].game = game;
		game.planets[index].SetPlanetPoint(star, index, player, planetType, orbitDistance, orbitSpeed, orbitRotation, rotationSpeed, planetRadius);
	}
	
	/// <summary>
	/// Records a two-way lane between two stars in starLanePaths and spawns a StarLane object for
	/// it.
	/// </summary>
	private void AddStarLane(int star1, int star2){

		// A -1 on either end ignores the node.
		if(star1 == -1 || star2 == -1){
			return;
		}
		// Checks both rows so that a lane already recorded from either end is not added twice.
		for(int i = 0; i < 10; i++){
			if(game.starLanePaths[star1, i] == star2){
				return;
			}
			if(game.starLanePaths[star2, i] == star1){
				return;
			}
		}
		// The lane object is created before free slots are looked up.
		GameObject newObject = Instantiate(game.prefabStarLane);
		StarLane newLaneCode = newObject.GetComponent<StarLane>();
		newLaneCode.game = game;
		newLaneCode.star1 = star1;
		newLaneCode.star2 = star2;
		// Takes the first free slot in each star's row, and i = 10 ends the loop; a star whose ten
		// slots are all used gets no new entry.
		for(int i = 0; i < 10; i++){
			if(game.starLanePaths[star1, i] == -1){
				game.starLanePaths[star1, i] = star2;
				i = 10;
			}
		}
		for(int i = 0; i < 10; i++){
			if(game.starLanePaths[star2, i] == -1){
				game.starLanePaths[star2, i] = star1;
				i = 10;
			}
		}
	}
}
