using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Makes the maps that are not read from a file: a battle from the battle simulator's settings, and
/// a new editor map, generated or blank. It also makes single stars, planets and lanes for the
/// editor, and places the players' starting modules (new maps and restarts).
/// </summary>
public class MapGenerator : MonoBehaviour {

	public GameController game;

	public float planetSizeMin = 3f;
	public float planetSizeMax = 8f;
	public int planetTypes = 7;
	public float planetOrbitSpeedMin = 0.005f;
	public float planetOrbitSpeedMax = 0.02f;
	public float planetRotationSpeedMin = 0.05f;
	public float planetRotationSpeedMax = 0.2f;

	// The editor's spacings: between systems, and around planets.
	private float systemSpacing = 50f;
	private float planetSpacing = 10f;
	private float starRadius = 20f;
	// Refinery, factory and relay, in slots 0-2 of the home star's largest planet.
	private int[] startingModules = { 2, 3, 1 };
	// First unit each factory tier (types 3, 8, 13; star factory 18 as 13) can build; a tier's units
	// end where the next tier's begin, so each ship has one planet factory level.
	private int[] factoryUnits = { 1, 4, 7 };
	private string[] namePrefix = { "Al", "Bel", "Cor", "Dra", "Er", "Fal", "Gor", "Hel", "Ix", "Jor", "Kel", "Lyr", "Mor", "Nov", "Or", "Pol", "Quin", "Ras", "Sol", "Tar", "Ul", "Vel", "Wex", "Xan", "Yor", "Zen" };
	private string[] nameSuffix = { "a", "is", "on", "ar", "us", "ia", "ex", "or", "ion", "ara" };

	/// <summary>
	/// Makes the level that persistData.levelType names ("BattleSim", "Editor-Generate" or
	/// "Editor-Blank") with everything MapLoader.Load and LoadFinal would have set. A battle has
	/// players 1..enemies+1; an editor map has six player slots, of which 1 and 2 take part. A
	/// battle map grows when its stars do not fit; an editor map keeps its size and gets the stars
	/// that fit.
	/// </summary>
	public void GenerateMap () {
		PersistData settings = game.persistData;
		bool battle = settings.levelType == "BattleSim";
		game.playerCount = battle ? settings.enemies + 1 : 2;
		game.players = battle ? game.playerCount : 6;
		game.sizeX = battle ? settings.mapSize : settings.mapSizeX;
		game.sizeY = battle ? settings.mapSize : settings.mapSizeY;
		game.moduleMax = 15;
		game.autobuildAvailable = true;
		// A system holds at least one planet of the largest size, so every home star has one.
		float systemSize = Mathf.Max(battle ? settings.systemSize : game.editorSystemSize, starRadius + planetSpacing * 4 + planetSizeMax * 2);
		float planetsPerStar = battle ? settings.planets : game.editorPlanets;
		int starCount = 0;
		if (battle) {
			starCount = Mathf.Max(settings.stars, game.playerCount);
		} else if (settings.levelType == "Editor-Generate") {
			starCount = Mathf.Max(2, Mathf.FloorToInt(game.sizeX * game.sizeY / Mathf.Pow(systemSize * 2 + systemSpacing * 3, 2)));
		}

		// Stars: the home stars, as far from each other as the layout allows, come first.
		List<Vector2> centers = PlaceStars(starCount, systemSize, battle);
		starCount = centers.Count;
		int homes = game.playerCount < starCount ? game.playerCount : starCount;
		for (int h = 0; h < homes; h++) {
			int best = h == 0 ? Random.Range(0, starCount) : h;
			float bestDistance = -1;
			for (int i = h; i < starCount && h > 0; i++) {
				float distance = float.MaxValue;
				for (int j = 0; j < h; j++) {
					float d = Vector2.Distance(centers[i], centers[j]);
					if (d < distance) distance = d;
				}
				if (distance > bestDistance) {
					bestDistance = distance;
					best = i;
				}
			}
			Vector2 swap = centers[h];
			centers[h] = centers[best];
			centers[best] = swap;
		}
		game.starCount = starCount;
		game.stars = new StarPoint[starCount];
		game.systemModules = new int[starCount];
		game.starLanePaths = new int[starCount, 10];
		game.starTarget = new int[starCount];
		game.starTargetDelay = new float[starCount];
		game.starTargetLane = new int[starCount];
		for (int i = 0; i < starCount; i++) {
			game.starTarget[i] = -1;
			game.starTargetLane[i] = -1;
			for (int j = 0; j < 10; j++) {
				game.starLanePaths[i, j] = -1;
			}
			CreateStar(i, i < homes ? i + 1 : 0, new Vector3(centers[i].x, centers[i].y, 0), starRadius, systemSize);
		}

		// Lanes: the shortest lanes that join all stars (through other systems only where nothing
		// else joins them), then lanes × stars more of the shortest that pass no system.
		List<Vector3> pairs = new List<Vector3>();
		for (int a = 0; a < starCount; a++) {
			for (int b = a + 1; b < starCount; b++) {
				pairs.Add(new Vector3(a, b, Vector2.Distance(centers[a], centers[b])));
			}
		}
		pairs.Sort((p, q) => p.z.CompareTo(q.z));
		int[] group = new int[starCount];
		for (int i = 0; i < starCount; i++) {
			group[i] = i;
		}
		for (int pass = 0; pass < 2; pass++) {
			foreach (Vector3 pair in pairs) {
				int a = (int)pair.x, b = (int)pair.y;
				int groupA = Root(group, a), groupB = Root(group, b);
				if (groupA != groupB && (pass == 0 ? StarsCanConnect(a, b, false) : game.starLanePaths[a, 9] == -1 && game.starLanePaths[b, 9] == -1)) {
					AddStarLane(a, b);
					group[groupA] = groupB;
				}
			}
		}
		int extraLanes = Mathf.RoundToInt(settings.lanes * starCount);
		foreach (Vector3 pair in pairs) {
			if (extraLanes > 0 && StarsCanConnect((int)pair.x, (int)pair.y, false)) {
				AddStarLane((int)pair.x, (int)pair.y);
				extraLanes--;
			}
		}

		// Planets on separate orbits, as the editor's AddStar places them (x star, y radius, z orbit
		// distance, w angle). Every home star gets at least one.
		List<Vector4> orbits = new List<Vector4>();
		for (int s = 0; s < starCount; s++) {
			int count = Mathf.FloorToInt(Random.Range(planetsPerStar * 0.5f, planetsPerStar * 1.5f));
			if (s < homes && count < 1) count = 1;
			for (int tries = 0; count > 0 && tries < 1000; tries++) {
				float size = Random.Range(planetSizeMin, planetSizeMax);
				float orbit = Random.Range(starRadius + planetSpacing * 2 + size, systemSize - planetSpacing * 2 - size);
				if (OrbitFree(orbits, s, orbit, size)) {
					orbits.Add(new Vector4(s, size, orbit, Random.Range(0, Mathf.PI * 2)));
					count--;
				}
			}
		}
		game.planetCount = orbits.Count;
		game.planets = new PlanetPoint[orbits.Count];
		for (int p = 0; p < orbits.Count; p++) {
			int s = (int)orbits[p].x;
			CreatePlanet(p, s, game.stars[s].player, Random.Range(0, planetTypes), orbits[p].z, Random.Range(planetOrbitSpeedMin, planetOrbitSpeedMax), orbits[p].w, Random.Range(planetRotationSpeedMin, planetRotationSpeedMax), orbits[p].y);
		}

		// The map's tables, as MapLoader.Load allocates them.
		game.moduleBuildUnits = new int[21, 5];
		for (int t = 1; t <= 20; t++) {
			for (int j = 0; j < 5; j++) {
				game.moduleBuildUnits[t, j] = j == 0 ? game.moduleBuildUnit[t] : -1;
				if (game.moduleBuildUnit[t] > 0) {
					int tier = (t - 3) / 5 < 2 ? (t - 3) / 5 : 2;
					game.moduleBuildUnits[t, j] = factoryUnits[tier] + j < (tier < 2 ? factoryUnits[tier + 1] : game.units) ? factoryUnits[tier] + j : -1;
				}
			}
		}
		game.unitBuildable = new bool[game.players + 1, game.units];
		for (int p = 0; p <= game.players; p++) {
			for (int u = 0; u < game.units; u++) {
				game.unitBuildable[p, u] = true;
			}
		}
		game.debris = new Debris[game.maxDebris];
		game.debriActive = new bool[game.maxDebris];
		game.starDebri = new HashSet<int>[starCount];
		for (int i = 0; i < starCount; i++) {
			game.starDebri[i] = new HashSet<int>();
		}
		game.upgradeMaxLevel = new int[16, game.players + 1];
		game.upgradeLevel = new int[16, game.players + 1];
		for (int p = 1; p <= game.players; p++) {
			for (int u = 1; u <= 15; u++) {
				// 1-5 module tech, 6-9 economy, 10-15 military. Tech 1-5 and the command cap (10)
				// start at level 1, which the caps never take away.
				int level = u <= 5 || u == 10 ? 1 : 0;
				int cap = u <= 5 ? settings.upgradeModules : u <= 9 ? settings.upgradeEconomy : settings.upgradeMilitary;
				game.upgradeLevel[u, p] = level;
				game.upgradeMaxLevel[u, p] = Mathf.Max(cap, level);
			}
		}
		game.modules = new Module[game.planetCount * game.moduleMax];
		game.moduleActive = new bool[game.planetCount * game.moduleMax];
		int players = game.players + 1;
		game.playerSupplyMax = new int[players];
		game.playerSupplyMaxStart = new int[players];
		game.playerSupply = new int[players];
		game.playerMetalStorage = new float[players];
		game.playerMetalStorageStart = new float[players];
		game.playerMetal = new float[players];
		game.playerMetalUsage = new float[players];
		game.playerResearchStorage = new float[players];
		game.playerResearchStorageStart = new float[players];
		game.playerResearch = new float[players];
		game.playerResearchProduction = new float[players];
		game.playerResearchUsage = new float[players];
		game.playerMetalResourceTime = new float[players];
		game.playerResearchResourceTime = new float[players];
		game.playerActive = new bool[players];
		game.playerTeam = new int[players];
		game.playerAITimeMax = new float[players];
		game.playerAITime = new float[players];
		game.playerAIAggressiveness = new int[players];
		game.playerAIMaxSystemDistance = new int[players];
		game.playerAIStrengthRatio = new float[players];
		game.playerAIRetreatRatio = new float[players];
		game.playerAIAbilityCheck = new int[players];
		game.playerAIAbilityChance = new int[players];
		game.playerAITactical = new int[players];
		game.playerBuildPriority = new float[players, 6];
		game.lastUnitAdded = new int[players];
		for (int p = 0; p < players; p++) {
			game.playerSupplyMaxStart[p] = (int)settings.command;
			game.playerSupplyMax[p] = game.playerSupplyMaxStart[p];
			game.playerMetalStorageStart[p] = settings.metalStorage;
			game.playerMetalStorage[p] = settings.metalStorage;
			game.playerMetal[p] = settings.metalStart;
			game.playerResearchStorageStart[p] = settings.researchStorage;
			game.playerResearchStorage[p] = settings.researchStorage;
			game.playerResearch[p] = settings.researchStart;
			game.playerActive[p] = p >= 1 && p <= game.playerCount;
			game.playerTeam[p] = p;
			if (p >= 1) {
				game.playerTeam[p] = settings.playerTeam[p];
				game.color[p] = settings.playerColor[p];
			}
			// The difficulty is the AI's thinking interval in seconds: 37 (easiest) to 2.
			game.playerAITimeMax[p] = p >= 2 ? settings.playerDifficulty[p] : 5f;
			game.playerAIAggressiveness[p] = 50;
			game.playerAIMaxSystemDistance[p] = 5;
			game.playerAIStrengthRatio[p] = 1f;
			game.playerAIRetreatRatio[p] = 0.5f;
			game.playerAIAbilityCheck[p] = 50;
			game.playerAIAbilityChance[p] = 50;
			for (int j = 1; j <= 5; j++) {
				game.playerBuildPriority[p, j] = 50f;
			}
			game.lastUnitAdded[p] = -1;
		}
		game.playerUnits = new Unit[players, game.unitMax];
		game.playerUnitActive = new bool[players, game.unitMax];
		game.playerUnitCount = new int[players];
		game.starPlayerUnits = new HashSet<int>[starCount, players];
		game.starPlayerUnitsInbound = new HashSet<int>[starCount, players];
		game.starPlayerEnemies = new int[starCount, players];
		game.starPlayerEnemiesInbound = new int[starCount, players];
		game.starPlayerTeamEnemies = new int[starCount, players];
		game.starPlayerTeamEnemiesInbound = new int[starCount, players];
		game.starPlayerCommand = new int[starCount, players];
		game.starHarvesters = new int[starCount];
		for (int i = 0; i < starCount; i++) {
			for (int j = 0; j < players; j++) {
				game.starPlayerUnits[i, j] = new HashSet<int>();
				game.starPlayerUnitsInbound[i, j] = new HashSet<int>();
			}
		}
		game.mapFinalizer.UpdateStats();
		game.unitGroups = new HashSet<int>[players, 20];
		for (int i = 0; i < players; i++) {
			for (int j = 0; j < 20; j++) {
				game.unitGroups[i, j] = new HashSet<int>();
			}
		}

		AddDebris(orbits, systemSize, battle || game.editorAsteroidBelts, battle || game.editorRings, battle || game.editorMoons);
		AddStartingModules();

		// The objectives: victory when no other team has ships or stars (trigger 43, action 202),
		// made by the editor's ResetObjectives.
		game.events = new List<Event> { new Event() };
		game.panelEditor.ResetObjectives(true);
	}

	/// <summary>
	/// Moons and rings around planets and asteroid belts around stars, as the editor's AddPlanet
	/// and AddStar add them, within half of maxDebris; then the copy of them that MapRestarter
	/// rebuilds on a restart (the pDebri tables, as the editor's ExitEditMode takes it).
	/// </summary>
	private void AddDebris (List<Vector4> orbits, float systemSize, bool belts, bool rings, bool moons) {
		int share = game.maxDebris / 2 / Mathf.Max(game.starCount, 1) / 4;
		for (int p = 0; p < game.planetCount; p++) {
			PlanetPoint planet = game.planets[p];
			int count = Random.Range(0, 4);
			if (count < 3 && moons) {
				for (; count > 0; count--) {
					game.panelEditor.CreateDebri(1, planet.starNumber, 2, p, planet.planetRadius + planet.moduleDistance * (1.5f + count), Random.Range(-1f, 1f) * 0.025f, Random.Range(0, Mathf.PI * 2), Random.Range(planetRotationSpeedMin, planetRotationSpeedMax), Random.Range(100000, 2000000), count);
				}
			} else if (count >= 3 && rings) {
				int pieces = Random.Range(30, 50);
				for (int j = pieces < share ? pieces : share; j > 0; j--) {
					game.panelEditor.CreateDebri(0, planet.starNumber, 2, p, planet.planetRadius + planet.moduleDistance * 2 + Random.Range(-2f, 2f), Random.Range(-0.1f, 0.1f), Random.Range(0, Mathf.PI * 2), Random.Range(planetRotationSpeedMin, planetRotationSpeedMax) * 2, Random.Range(200, 500), 2);
				}
			}
		}
		for (int s = 0; s < game.starCount && belts; s++) {
			int ring = 0;
			for (int k = Random.Range(1, 4); k > 0; k--) {
				for (int tries = 0; tries < 1000; tries++) {
					float orbit = Random.Range(starRadius + planetSpacing * 2, systemSize - planetSpacing);
					if (OrbitFree(orbits, s, orbit, 0)) {
						int pieces = Random.Range(50, 100);
						for (int j = pieces < share ? pieces : share; j > 0; j--) {
							game.panelEditor.CreateDebri(0, s, 1, s, orbit + Random.Range(-2f, 2f), Random.Range(-1f, 1f) * 0.02f, Random.Range(0, Mathf.PI * 2), Random.Range(planetRotationSpeedMin, planetRotationSpeedMax) * 2, Random.Range(500, 2500), ring);
						}
						ring++;
						tries = 1000;
					}
				}
			}
		}

		int n = 0;
		for (int i = 0; i < game.maxDebris; i++) {
			if (game.debriActive[i]) n++;
		}
		game.pDebriCount = n;
		game.pDebriType = new int[n];
		game.pDebriStarNumber = new int[n];
		game.pDebriOrbitType = new int[n];
		game.pDebriOrbitObjectID = new int[n];
		game.pDebriOrbitDistance = new float[n];
		game.pDebriOrbitSpeed = new float[n];
		game.pDebriOrbitRotation = new float[n];
		game.pDebriRotationSpeed = new float[n];
		game.pDebriPosition = new Vector3[n];
		game.pDebriDriftX = new float[n];
		game.pDebriDriftY = new float[n];
		game.pDebriMetal = new float[n];
		game.pDebriTime = new float[n];
		game.pDebriRing = new int[n];
		game.pDebriColor = new Color[n];
		n = 0;
		for (int i = 0; i < game.maxDebris; i++) {
			if (game.debriActive[i]) {
				Debris d = game.debris[i];
				game.pDebriType[n] = d.debriType;
				game.pDebriStarNumber[n] = d.starNumber;
				game.pDebriOrbitType[n] = d.orbitType;
				game.pDebriOrbitObjectID[n] = d.orbitObjectID;
				game.pDebriOrbitDistance[n] = d.orbitDistance;
				game.pDebriOrbitSpeed[n] = d.orbitSpeed;
				game.pDebriOrbitRotation[n] = d.orbitRotation;
				game.pDebriRotationSpeed[n] = d.rotationSpeed;
				game.pDebriPosition[n] = d.transform.position;
				game.pDebriDriftX[n] = d.driftX;
				game.pDebriDriftY[n] = d.driftY;
				game.pDebriMetal[n] = (float)d.metal;
				game.pDebriTime[n] = d.time;
				game.pDebriRing[n] = d.ring;
				game.pDebriColor[n] = d.color;
				n++;
			}
		}
	}

	/// <summary>
	/// Places count systems of radius size inside the map, systemSpacing apart. When one does not
	/// fit in 1000 tries, grow makes the map a tenth larger and tries again; otherwise the stars
	/// placed so far are all.
	/// </summary>
	private List<Vector2> PlaceStars (int count, float size, bool grow) {
		List<Vector2> centers = new List<Vector2>();
		while (centers.Count < count) {
			bool placed = false;
			for (int tries = 0; tries < 1000 && !placed; tries++) {
				Vector2 c = new Vector2(Random.Range(size, game.sizeX - size), Random.Range(size, game.sizeY - size));
				placed = c.x - size >= 0 && c.x + size <= game.sizeX && c.y - size >= 0 && c.y + size <= game.sizeY;
				foreach (Vector2 other in centers) {
					if (Vector2.Distance(c, other) < size * 2 + systemSpacing) placed = false;
				}
				if (placed) centers.Add(c);
			}
			if (!placed) {
				if (!grow) break;
				game.sizeX *= 1.1f;
				game.sizeY *= 1.1f;
			}
		}
		return centers;
	}

	/// <summary>
	/// True when an orbit of the given half width around star s keeps planetSpacing from the
	/// orbits of that star's planets (x star, y radius, z orbit distance).
	/// </summary>
	private bool OrbitFree (List<Vector4> orbits, int s, float orbit, float halfWidth) {
		foreach (Vector4 o in orbits) {
			if ((int)o.x == s && orbit + halfWidth >= o.z - o.y - planetSpacing && orbit - halfWidth <= o.z + o.y + planetSpacing) {
				return false;
			}
		}
		return true;
	}

	private int Root (int[] group, int i) {
		while (group[i] != i) i = group[i];
		return i;
	}

	/// <summary>
	/// Refinery, factory and relay for every starting player, on the planet with the most slots
	/// of home star player - 1, under construction from the start.
	/// </summary>
	public void AddStartingModules () {
		for (int p = 1; p <= game.playerCount && p <= game.starCount; p++) {
			int best = -1;
			foreach (int i in game.starPlanetsList[p - 1]) {
				if (!game.planets[i].destroyed && (best == -1 || game.planets[i].modules > game.planets[best].modules)) {
					best = i;
				}
			}
			for (int slot = 0; best != -1 && slot < startingModules.Length && slot < game.planets[best].modules; slot++) {
				game.planets[best].AddModule(startingModules[slot], slot, true);
				game.planets[best].module[slot].GetComponent<Module>().StartBuilding();
			}
		}
	}

	/// <summary>
	/// True when the straight lane from star a to star b keeps systemSpacing from every other
	/// system. A new lane (existingLane false) also needs a and b to be two stars not joined yet,
	/// each with a free lane slot.
	/// </summary>
	public bool StarsCanConnect (int a, int b, bool existingLane) {
		if (!existingLane) {
			if (a == b || game.starLanePaths[a, 9] != -1 || game.starLanePaths[b, 9] != -1) {
				return false;
			}
			for (int i = 0; i < 10; i++) {
				if (game.starLanePaths[a, i] == b) return false;
			}
		}
		Vector2 p1 = game.stars[a].centerPoint2;
		Vector2 line = game.stars[b].centerPoint2 - p1;
		float lengthSquared = Vector2.SqrMagnitude(line);
		for (int k = 0; k < game.starCount; k++) {
			if (k == a || k == b) continue;
			// The nearest point of the lane to star k, as a fraction t along it.
			Vector2 c = game.stars[k].centerPoint2;
			float t = lengthSquared == 0 ? 0 : Mathf.Clamp(((c.x - p1.x) * line.x + (c.y - p1.y) * line.y) / lengthSquared, 0, 1);
			if (Vector2.Distance(c, p1 + line * t) < game.stars[k].systemSize + systemSpacing) {
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// Adds the lane object and the lane to both stars' rows of starLanePaths, as MapLoader does;
	/// a lane that is already there is left alone.
	/// </summary>
	public void AddStarLane (int star1, int star2) {
		for (int i = 0; i < 10; i++) {
			if (game.starLanePaths[star1, i] == star2 || game.starLanePaths[star2, i] == star1) {
				return;
			}
		}
		GameObject newObject = Instantiate(game.prefabStarLane);
		StarLane newLaneCode = newObject.GetComponent<StarLane>();
		newLaneCode.game = game;
		newLaneCode.star1 = star1;
		newLaneCode.star2 = star2;
		for (int i = 0; i < 10; i++) {
			if (game.starLanePaths[star1, i] == -1) {
				game.starLanePaths[star1, i] = star2;
				i = 10;
			}
		}
		for (int i = 0; i < 10; i++) {
			if (game.starLanePaths[star2, i] == -1) {
				game.starLanePaths[star2, i] = star1;
				i = 10;
			}
		}
	}

	/// <summary>
	/// As MapLoader's CreateStar, with the default ownership maximum and a new name.
	/// </summary>
	public void CreateStar (int index, int player, Vector3 centerPoint, float starRadius, float systemSize) {
		GameObject newObject = Instantiate(game.prefabStarPoint);
		game.stars[index] = newObject.GetComponent<StarPoint>();
		game.stars[index].SetStarPoint(game, index, player, centerPoint, starRadius, systemSize, Mathf.RoundToInt(systemSize * systemSize / 5f) - 1);
		game.stars[index].starName = StarName();
	}

	/// <summary>
	/// As MapLoader's CreatePlanet, named after its planet type.
	/// </summary>
	public void CreatePlanet (int index, int star, int player, int planetType, float orbitDistance, float orbitSpeed, float orbitRotation, float rotationSpeed, float planetRadius) {
		GameObject newObject = Instantiate(game.prefabPlanetPoint);
		game.planets[index] = newObject.GetComponent<PlanetPoint>();
		game.planets[index].game = game;
		game.planets[index].SetPlanetPoint(star, index, player, planetType, orbitDistance, orbitSpeed, orbitRotation, rotationSpeed, planetRadius);
		game.planets[index].planetName = game.prefabPlanetName[planetType];
	}

	/// <summary>
	/// A two-part name no other star has; after 100 tries a number is added.
	/// </summary>
	private string StarName () {
		string name = string.Empty;
		for (int tries = 0; tries < 101; tries++) {
			name = namePrefix[Random.Range(0, namePrefix.Length)] + nameSuffix[Random.Range(0, nameSuffix.Length)] + (tries == 100 ? " " + Random.Range(2, 10000) : string.Empty);
			bool used = false;
			foreach (StarPoint s in game.stars) {
				if (s != null && s.starName == name) used = true;
			}
			if (!used) break;
		}
		return name;
	}
}
