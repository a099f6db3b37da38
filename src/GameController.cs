using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

/// <summary>
/// The centre of the Level scene. It holds the map's state, starts the level (loaded or made),
/// runs the mission clock, the economy and the orbits each frame, and keeps the lists of units,
/// modules and debris that the rest of the game reads. Paths and targets are in
/// GameController.Paths.cs, the player's input and orders in GameController.Input.cs, the inspector
/// tables in GameController.Tables.cs, the event elements and editor help in
/// GameController.EventElements.cs.
/// </summary>
public partial class GameController : MonoBehaviour {

	/// <summary>
	/// Upgrade indices of upgradeLevel, upgradeMaxLevel and upgradeBenefit. 1-5 are the tech levels
	/// of module kinds 1-5, 8 research production, 9 research storage, 10 the command cap.
	/// </summary>
	public enum upgradeName { harvest = 6, storage = 7, armor = 11, weaponryDamage = 12, moveSpeed = 13, weaponrySpeed = 14, weaponryRange = 15 }

	public static PersistData persistDataStatic;
	public PersistData persistData;

	// Level
	public int level;
	public string saveName = string.Empty;
	public int starCount;
	public int planetCount;
	public float sizeX;
	public float sizeY;
	public int players;
	public int playerCount;
	public int moduleMax;
	public int background;
	public bool autobuildActive;
	public bool autobuildAvailable;
	public float elapsedTime;
	public float gameSpeed = 1f;
	public bool paused;
	public bool gameStart;
	public bool gameOver;
	public bool editMode;
	public int debugMode = -1;
	public float[] eventTimer = new float[10];
	public Vector3 lastTransportDestroyedCoords;
	public List<Event> events = new List<Event>();
	public List<TechCapsule> techCapsules = new List<TechCapsule>();
	public float[,] killBonus = new float[4, 5];

	// Editor settings
	public bool editorVerifyActions = true;
	public int editorNewUnitType = 1;
	public float editorSystemSize = 150;
	public float editorPlanets = 3;
	public bool editorAsteroidBelts = true;
	public bool editorRings = true;
	public bool editorMoons = true;

	// Selection and input (handled in GameController.Input.cs)
	public int selectionType;
	public int selectionPlayer;
	public HashSet<int> selectionList = new HashSet<int>();
	public HashSet<Projectile> selectedProjectiles = new HashSet<Projectile>();
	public int selectionFrameDelay;
	public bool ctrl;
	public bool checkInput = true;
	public bool dragBoxActive;
	public Vector3 dragBoxEnd;
	public bool settingRallyPoint;
	public int settingAbility;
	public bool panelMenuShown;
	public bool panelResearchShown;
	public bool panelAutobuildShown;

	// Stars
	public StarPoint[] stars;
	public int[] systemModules;
	public int[,] starLanePaths;
	public Vector3[,] starLaneStart;
	public Vector3[,] starLaneStartB;
	public int[] starTarget;
	public float[] starTargetDelay;
	public int[] starTargetLane;
	public HashSet<int>[] starPlanetsList;
	public int[] starPlanets;
	public int[] starOpenModules;
	public int[] starEconomy;
	public int[] starFactory;
	public int[] starDefense;
	public int[] starHarvesters;
	public HashSet<int>[,] starPlayerUnits;
	public HashSet<int>[,] starPlayerUnitsInbound;
	public int[,] starPlayerEnemies;
	public int[,] starPlayerEnemiesInbound;
	public int[,] starPlayerTeamEnemies;
	public int[,] starPlayerTeamEnemiesInbound;
	public int[,] starPlayerCommand;

	// Planets and modules
	public PlanetPoint[] planets;
	public Module[] modules;
	public bool[] moduleActive;
	public int[,] moduleBuildUnits;
	public bool[,] unitBuildable;

	// Debris
	public Debris[] debris;
	public bool[] debriActive;
	public HashSet<int>[] starDebri;
	public int lastDebriAdded = -1;
	public int pDebriCount;
	public int[] pDebriType, pDebriStarNumber, pDebriOrbitType, pDebriOrbitObjectID, pDebriRing;
	public float[] pDebriOrbitDistance, pDebriOrbitSpeed, pDebriOrbitRotation, pDebriRotationSpeed, pDebriDriftX, pDebriDriftY, pDebriMetal, pDebriTime;
	public Vector3[] pDebriPosition;
	public Color[] pDebriColor;

	// Upgrades [upgrade, player]
	public int[,] upgradeLevel;
	public int[,] upgradeMaxLevel;

	// Players (0 is neutral)
	public int[] playerSupplyMax, playerSupplyMaxStart, playerSupply;
	public float[] playerMetalStorage, playerMetalStorageStart, playerMetal, playerMetalUsage;
	public float[] playerResearchStorage, playerResearchStorageStart, playerResearch, playerResearchProduction, playerResearchUsage;
	public float[] playerMetalResourceTime, playerResearchResourceTime;
	public bool[] playerActive;
	public int[] playerTeam;
	public float[] playerAITimeMax, playerAITime, playerAIStrengthRatio, playerAIRetreatRatio;
	public int[] playerAIAggressiveness, playerAIMaxSystemDistance, playerAIAbilityCheck, playerAIAbilityChance, playerAITactical;
	public float[,] playerBuildPriority;
	public int[] lastUnitAdded;
	public Unit[,] playerUnits;
	public bool[,] playerUnitActive;
	public int[] playerUnitCount;
	public HashSet<int>[,] unitGroups;
	public Vector2[,] playerUnitDestroyedCoordinate;
	public Vector2[,] playerModuleDestroyedCoordinate;

	// Scene scripts
	public CameraController cameraController;
	public MapLoader mapLoader;
	public MapSaver mapSaver;
	public MapRestarter mapRestarter;
	public MapGenerator mapGenerator;
	public MapFinalizer mapFinalizer;
	public GameAI gameAI;
	public Events eventsScript;
	public CodeProfiler codeProfiler;

	// Panels and HUD
	public PanelMenu panelMenu;
	public PanelEditor panelEditor;
	public PanelUpgrade panelUpgrade;
	public PanelAutobuild panelAutobuild;
	public GameObject panelGameOver;
	public GameObject panelPlanetInfo;
	public GameObject panelStarIconPopup;
	public GameObject panelResources;
	public GameObject panelMenuButtons;
	public GameObject buttonAutobuild;
	public Text panelEditButtonText;
	public Text metalText;
	public Text researchText;
	public Text supplyText;
	public Text alertText;
	public Text eventText;
	public Image rallyPointIcon;
	private float alertTime;

	// Folders and canvases
	public GameObject folderStars, folderPlanets, folderShips, folderDebris, folderAsteroids, folderMoons, folderSFX;
	public GameObject canvasOwnershipRings, canvasStarIcons, canvasStarNames, canvasUnitIcons;

	// Prefabs
	public GameObject prefabStarPoint, prefabPlanetPoint, prefabStarLane, prefabTechCapsule, prefabWormhole;
	public GameObject prefabStar, prefabGlow, prefabOwnershipRing, prefabStarName, prefabBattleAlert;
	public GameObject prefabHealthBar, prefabProgressBar, prefabShieldBar, prefabShield, prefabSelectionBox, prefabCircle, prefabBeamParticles, prefabUnitIcon;
	public GameObject[] prefabIcon;
	public GameObject[] prefabPlanet;
	public GameObject[] prefabUnit;
	public GameObject[] prefabModule;
	public GameObject[] prefabDebris;
	public GameObject[] prefabProjectile;
	public GameObject[] prefabProjectileLaunch;
	public GameObject[] prefabProjectileHit;
	public GameObject[] prefabExplosion;
	public GameObject[] prefabShieldImpact;

	/// <summary>
	/// Takes the level to play from PersistData. A new battle or editor map is made by the
	/// MapGenerator, every other level is read by the MapLoader.
	/// </summary>
	void Start () {

		persistData = GameObject.FindGameObjectsWithTag("PersistData")[0].GetComponent<PersistData>();
		persistDataStatic = persistData;

		level = persistData.level;
		saveName = persistData.saveName;
		string levelType = persistData.levelType;

		if ((levelType == "BattleSim" && saveName == string.Empty) || levelType == "Editor-Generate" || levelType == "Editor-Blank") {
			mapGenerator.GenerateMap();
			// A made editor map is saved and reloaded as an editor level from now on.
			if (levelType != "BattleSim") {
				persistData.levelType = "Editor";
			}
		}
		else {
			mapLoader.Load(this);
			mapLoader.LoadFinal();
		}
		// MapLoader counts the loaded units as enemies but not as team enemies.
		for (int i = 0; i < starCount; i++) {
			CountStarEnemies(i);
		}

		// The level starts centred and zoomed out to the whole map.
		cameraController.cameraX = sizeX / 2f;
		cameraController.cameraY = sizeY / 2f;
		cameraController.zoom = cameraController.maxZoom;
		mapFinalizer.UpdateCamera();

		panelMenu.SetGameSpeed(gameSpeed);
		panelMenu.UpdateGameDisplay();
		gameStart = true;
		alertText.gameObject.SetActive(false);

		if (persistData.levelEdit) {
			panelEditor.StartEditMode();
		}
		else {
			panelMenu.SetPause(persistData.pauseAtStart);
		}

		UpdateResourceDisplay();
		UpdateDisplay();

	}

	void Update () {

		UpdateInput();

		if (!paused) {
			elapsedTime += Time.deltaTime;
			UpdateResources();
			panelUpgrade.UpdateResearch();
			DebrisUpdate();
			GiveAttacksOnArrival();
		}

		// Alerts count down in real time, whatever the game speed or pause.
		if (alertTime > 0) {
			alertTime -= Time.deltaTime / Time.timeScale;
			if (alertTime <= 0) {
				alertText.gameObject.SetActive(false);
			}
		}

		UpdateResourceDisplay();
		UpdateDisplay();

	}

	/// <summary>
	/// One frame of the economy. Metal is drained at playerMetalUsage per second; when a player
	/// cannot pay the whole frame, building and production get only the paid share of the frame as
	/// playerMetalResourceTime. Research is produced up to storage, then drained the same way into
	/// playerResearchResourceTime.
	/// </summary>
	public void UpdateResources() {

		if (paused) {
			return;
		}

		float dt = Time.deltaTime;

		for (int p = 0; p <= players; p++) {

			playerMetalResourceTime[p] = Drain(ref playerMetal[p], playerMetalUsage[p], dt);

			float researchMax = playerResearchStorage[p] * (1 + upgradeLevel[9, p] * upgradeBenefit[9]);
			if (playerResearch[p] < researchMax) {
				playerResearch[p] = Mathf.Clamp(playerResearch[p] + playerResearchProduction[p] * (1 + upgradeLevel[8, p] * upgradeBenefit[8]) * dt, 0, researchMax);
			}

			playerResearchResourceTime[p] = Drain(ref playerResearch[p], playerResearchUsage[p], dt);

		}

	}

	// Takes usage * dt from stock and returns the part of dt that was paid for.
	float Drain(ref float stock, float usage, float dt) {

		float need = usage * dt;
		if (need <= 0 || stock >= need) {
			stock -= Mathf.Max(need, 0);
			return dt;
		}
		float paid = dt * Mathf.Max(stock, 0) / need;
		stock = 0;
		return paid;

	}

	/// <summary>
	/// Moves the planets along their orbits and spins them, then does the same for the moons and
	/// asteroids (orbit types 1 and 2) and lets wreckage drift (orbit type 0). Speeds are radians
	/// per second.
	/// </summary>
	public void DebrisUpdate() {

		if (paused) {
			return;
		}

		float dt = Time.deltaTime;

		for (int i = 0; i < planetCount; i++) {
			PlanetPoint p = planets[i];
			p.orbitRotation += p.orbitSpeed * dt;
			p.planet.transform.Rotate(0, 0, p.rotationSpeed * Mathf.Rad2Deg * dt);
			p.UpdatePosition();
		}

		for (int i = 0; i < maxDebris; i++) {
			if (debriActive[i]) {
				Debris d = debris[i];
				if (d.orbitType > 0) {
					d.orbitRotation += d.orbitSpeed * dt;
				}
				d.transform.Rotate(0, 0, d.rotationSpeed * Mathf.Rad2Deg * dt);
				d.UpdatePosition();
			}
		}

	}

	public void AddAlert(string text, Color color, float seconds) {

		alertText.text = text;
		alertText.color = color;
		alertText.gameObject.SetActive(true);
		alertTime = seconds;

	}

	/// <summary>
	/// Player 1's metal and research against their upgraded storage.
	/// </summary>
	public void UpdateResourceDisplay() {

		metalText.text = Mathf.FloorToInt(playerMetal[1]).ToString() + " / " + Mathf.FloorToInt(playerMetalStorage[1] * (1 + upgradeLevel[(int)upgradeName.storage, 1] * upgradeBenefit[(int)upgradeName.storage])).ToString();
		researchText.text = Mathf.FloorToInt(playerResearch[1]).ToString() + " / " + Mathf.FloorToInt(playerResearchStorage[1] * (1 + upgradeLevel[9, 1] * upgradeBenefit[9])).ToString();

	}

	/// <summary>
	/// Player 1's command in use against the lower of the module cap and the upgrade 10 cap.
	/// </summary>
	public void UpdateDisplay() {

		supplyText.text = playerSupply[1].ToString() + " / " + Mathf.Clamp(playerSupplyMax[1], 0, upgradeLevel[10, 1] * upgradeBenefit[10]).ToString();

	}

	/// <summary>
	/// unitID -1 hands the unit the next free slot after the last one handed out and returns it,
	/// or -1 when the player has no free slot. Any other unitID frees that slot.
	/// </summary>
	public int UpdateUnit(int player, Unit unit, int unitID, bool updateSelection) {

		if (unitID == -1) {
			for (int i = 1; i <= unitMax; i++) {
				int id = (lastUnitAdded[player] + i) % unitMax;
				if (!playerUnitActive[player, id]) {
					playerUnitActive[player, id] = true;
					playerUnits[player, id] = unit;
					playerUnitCount[player]++;
					lastUnitAdded[player] = id;
					return id;
				}
			}
			return -1;
		}

		playerUnitActive[player, unitID] = false;
		playerUnitCount[player]--;
		if (updateSelection && selectionType == 4 && selectionPlayer == player) {
			selectionList.Remove(unitID);
		}
		return unitID;

	}

	/// <summary>
	/// Moves a unit in the per-star lists from (fromStar, fromInLane) to (toStar, toInLane); -1 is
	/// nowhere. Units in a lane are inbound to their star. command is added to the star only
	/// while the unit is in the system.
	/// </summary>
	public void SetUnitLocation(int unitID, int player, int fromStar, int toStar, bool fromInLane, bool toInLane, int command) {

		if (fromStar != -1) {
			if (fromInLane) {
				starPlayerUnitsInbound[fromStar, player].Remove(unitID);
			}
			else {
				starPlayerUnits[fromStar, player].Remove(unitID);
				starPlayerCommand[fromStar, player] -= command;
			}
			CountStarEnemies(fromStar);
		}

		if (toStar != -1) {
			if (toInLane) {
				starPlayerUnitsInbound[toStar, player].Add(unitID);
			}
			else {
				starPlayerUnits[toStar, player].Add(unitID);
				starPlayerCommand[toStar, player] += command;
			}
			CountStarEnemies(toStar);
		}

	}

	/// <summary>
	/// For each player, the units of every other player (Enemies) and of every other team
	/// (TeamEnemies) at the star and inbound to it.
	/// </summary>
	private void CountStarEnemies(int star) {

		for (int j = 0; j <= players; j++) {
			starPlayerEnemies[star, j] = 0;
			starPlayerEnemiesInbound[star, j] = 0;
			starPlayerTeamEnemies[star, j] = 0;
			starPlayerTeamEnemiesInbound[star, j] = 0;
			for (int p = 0; p <= players; p++) {
				if (p != j) {
					starPlayerEnemies[star, j] += starPlayerUnits[star, p].Count;
					starPlayerEnemiesInbound[star, j] += starPlayerUnitsInbound[star, p].Count;
					if (playerTeam[p] != playerTeam[j]) {
						starPlayerTeamEnemies[star, j] += starPlayerUnits[star, p].Count;
						starPlayerTeamEnemiesInbound[star, j] += starPlayerUnitsInbound[star, p].Count;
					}
				}
			}
		}

	}

	/// <summary>
	/// "add" puts the unit in the group, "clear" empties the group, "remove" takes the unit out of
	/// all of the player's groups.
	/// </summary>
	public void UpdateUnitGroup(string action, int player, int group, int unitID) {

		if (action == "add") {
			unitGroups[player, group].Add(unitID);
		}
		else if (action == "clear") {
			unitGroups[player, group].Clear();
		}
		else if (action == "remove") {
			for (int g = 0; g < 20; g++) {
				unitGroups[player, g].Remove(unitID);
			}
		}

	}

	/// <summary>
	/// Registers or unregisters the module of a planet slot at planetNumber * moduleMax + slot.
	/// </summary>
	public void UpdateModule(int planetNumber, int moduleNumber, bool add, Module module, bool updateSelection) {

		int id = planetNumber * moduleMax + moduleNumber;

		if (add) {
			modules[id] = module;
			moduleActive[id] = true;
		}
		else {
			moduleActive[id] = false;
			if (updateSelection && selectionType == 3) {
				selectionList.Remove(id);
			}
		}

		UpdateStarModules(planets[planetNumber].starNumber);

	}

	public void UpdateSolarModule(int starNumber, bool add, SolarModule module) {

		UpdateStarModules(starNumber);

	}

	/// <summary>
	/// Recounts a star's modules (systemModules, counting its star module), its planets and the
	/// module kinds and free slots the star icons show.
	/// </summary>
	public void UpdateStarModules(int star) {

		int count = stars[star].modules;
		starPlanets[star] = 0;
		starOpenModules[star] = 0;
		starEconomy[star] = 0;
		starFactory[star] = 0;
		starDefense[star] = 0;

		for (int p = 0; p < planetCount; p++) {
			if (planets[p].starNumber == star && !planets[p].destroyed) {
				starPlanets[star]++;
				starOpenModules[star] += planets[p].modules - planets[p].moduleCount;
				for (int m = p * moduleMax; m < p * moduleMax + planets[p].modules; m++) {
					if (moduleActive[m]) {
						count++;
						int kind = (modules[m].moduleType - 1) % 5 + 1;
						if (kind == 3) {
							starFactory[star]++;
						}
						else if (kind == 5) {
							starDefense[star]++;
						}
						else {
							starEconomy[star]++;
						}
					}
				}
			}
		}

		systemModules[star] = count;

	}

	public void UpdateModuleResources(int player, int supply, int supplyMax, float metalStorage, float researchProduction, float researchStorage) {

		playerSupply[player] += supply;
		playerSupplyMax[player] += supplyMax;
		playerMetalStorage[player] += metalStorage;
		playerResearchProduction[player] += researchProduction;
		playerResearchStorage[player] += researchStorage;

	}

	public void UpdateModuleMetalUsage(int player, float metalPerSecond) {

		playerMetalUsage[player] += metalPerSecond;

	}

	/// <summary>
	/// Puts debris in the next free slot after the last one added, within spread of position.
	/// Wreckage (type 2) drifts; Debris.Start gives it a random drift.
	/// </summary>
	public void CreateDebri(int debriType, int starNumber, float metal, Vector3 position, float spread, float rotationSpeed) {

		for (int i = 1; i <= maxDebris; i++) {
			int id = (lastDebriAdded + i) % maxDebris;
			if (!debriActive[id]) {
				Vector2 offset = Random.insideUnitCircle * spread;
				GameObject newObject = Instantiate(prefabDebris[debriType], position + new Vector3(offset.x, offset.y, 0), prefabDebris[debriType].transform.rotation);
				newObject.transform.SetParent(folderDebris.transform);
				Debris d = newObject.GetComponent<Debris>();
				d.debriID = id;
				d.starNumber = starNumber;
				d.debriType = debriType;
				d.orbitType = 0;
				d.metal = metal;
				d.rotationSpeed = rotationSpeed;
				d.game = this;
				debris[id] = d;
				debriActive[id] = true;
				starDebri[starNumber].Add(id);
				lastDebriAdded = id;
				return;
			}
		}

	}

	public void RemoveDebri(int debriID, int starNumber) {

		debriActive[debriID] = false;
		starDebri[starNumber].Remove(debriID);
		if (selectionType == 5) {
			selectionList.Remove(debriID);
		}

	}

	/// <summary>
	/// The planet explodes with every module on it and is hidden.
	/// </summary>
	public void DestroyPlanet(int planetID) {

		PlanetPoint planet = planets[planetID];
		planet.destroyed = true;

		for (int m = planetID * moduleMax; m < planetID * moduleMax + planet.modules; m++) {
			if (moduleActive[m]) {
				modules[m].DestroyModule(true, true);
			}
		}

		if (selectionType == 2) {
			RemoveFromSelection(planetID);
		}

		GameObject explosion = Instantiate(prefabExplosion[5], planet.transform.position, prefabExplosion[5].transform.rotation);
		explosion.transform.SetParent(folderSFX.transform);
		planet.gameObject.SetActive(false);

		UpdateStarModules(planet.starNumber);

	}

}
