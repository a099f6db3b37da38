/*
 * Runs levels through menus and direct GameController calls and checks what follows. The checks
 * cover building, saving and loading, restart, quit, pause and speed, orbits, and shots with their
 * damage, stun, shields and splash, plus the planet killer and star capture. Campaign seeds
 * Unity's random generator and loads a campaign level, and BattleSim sets PersistData fields and
 * loads the Level scene. Ship adds a unit to a running game, and NoExceptions reports the
 * harness's last exception.
 */
using UnityEngine;
using Xunit;

/// <summary>
/// The level as the menus start it: a campaign level runs, the in-game menu saves, loads,
/// restarts, quits, pauses and sets the speed; planets orbit; ships fire and their shots hit.
/// </summary>
public class WorldTests {

	// Campaign level 1: player 1 at star 0 (planets 0, 1), neutral star 1 (planet 2), player 2,
	// the top player, at star 2 (planets 3, 4; modules 45 relay, 46 refinery, 47 factory).
	static GameController Campaign(int level){
		// Seeding with the level number makes each run of a level take the same random choices.
		Random.InitState(level);
		return Harness.Campaign(level);
	}

	// A new battle simulator map, started as MenuBattleSimulator.GenerateMap starts it.
	static GameController BattleSim(){
		PersistData pd = Harness.Persist;
		pd.level = 0;
		pd.levelType = "BattleSim";
		pd.levelEdit = false;
		pd.saveName = string.Empty;
		// The Level scene starts from these PersistData fields; the empty save name means no save
		// is loaded.
		UnityEngine.SceneManagement.SceneManager.LoadScene("Level");
		Harness.Frames(2);
		return Harness.Get<GameController>();
	}

	// A ship placed as the editor places one (PanelEditor.AddUnit), full shield.
	static Unit Ship(GameController g, int type, int player, int star, float x, float y){
		// The type's supply goes through UpdateModuleResources for the player before the unit is
		// made.
		g.UpdateModuleResources(player, g.unitSupply[type], 0, 0, 0, 0);
		GameObject o = Object.Instantiate(g.prefabUnit[type], new Vector3(x, y, -50), Quaternion.identity);
		Unit u = o.GetComponent<Unit>();
		u.game = g;
		// game, player and star are set before StartUnit so it runs with them.
		u.player = player;
		u.starNumber = star;
		u.StartUnit();
		// Set after StartUnit, so the unit begins with a full shield whatever StartUnit left.
		u.shieldHealth = u.shieldHealthMax;
		return u;
	}

	static void NoExceptions(){
		Assert.True(EngineHost.ExceptionCount == 0, "" + EngineHost.LastException);
	}

	// ---- the level ----

	[Fact]
	public void ACampaignLevelLoadsAndRuns(){
		GameController g = Campaign(1);
		Assert.Equal(1, g.level);
		Assert.Equal(5, g.planetCount);
		float research = g.playerResearch[1];

		// The module panel's research button on a selected planet of player 1.
		g.AddUnitToSelection(2, 1, 1);
		Harness.Get<PanelModule>().BuildModule(4);
		// Modules are indexed planet × moduleMax + slot with 15 slots a planet (45 to 59 are
		// planet 3's), so index 15 is planet 1's first slot.
		Module lab = g.modules[15];
		Assert.True(lab.building);
		Harness.Frames(5, 0.1f);
		float metal = g.playerMetal[1];
		// Metal usage is above 0 while the lab is being built.
		Assert.True(g.playerMetalUsage[1] > 0);

		Harness.Frames(300, 0.1f);
		Assert.True(lab.built && !lab.building);
		Assert.Equal(2f, g.playerResearchProduction[1]);
		Assert.True(g.playerMetal[1] < metal);
		// Research must grow by more than 30 over the 30.5 s.
		Assert.True(g.playerResearch[1] > research + 30);
		Assert.True(g.playerUnitCount[1] > 0 && g.playerUnitCount[2] > 0);
		// The metal text starts with the whole part of the metal.
		Assert.StartsWith(Mathf.FloorToInt(g.playerMetal[1]) + " / ", g.metalText.text);
		NoExceptions();
	}

	[Fact]
	public void TheMenuSavesTheGameAndLoadsItBack(){
		GameController g = Campaign(1);
		Harness.Frames(150, 0.1f);
		PanelMenu menu = Harness.Get<PanelMenu>();
		menu.ShowMenu();
		// The slash and colon are dropped, so this saves as "MySave1".
		menu.saveGameName.text = "My/Save:1";
		menu.SaveGame(false);
		// Saving closes the menu but leaves the game paused.
		Assert.False(g.panelMenuShown);
		Assert.True(g.paused);
		float time = g.elapsedTime, metal1 = g.playerMetal[1], metal2 = g.playerMetal[2];
		int units1 = g.playerUnitCount[1], units2 = g.playerUnitCount[2];
		Unit unit = null;
		// Takes the last live unit of a nonzero type in array order.
		foreach (Unit u in g.playerUnits) {
			if (u != null && u.alive && u.unitType != 0) {
				unit = u;
			}
		}
		Vector3 unitAt = unit.centerPoint;
		// A copy of the refinery's harvester IDs, to compare with the loaded game's list.
		int[] harvesters = new int[g.modules[46].harvesters.Count];
		g.modules[46].harvesters.CopyTo(harvesters);
		Assert.NotEmpty(harvesters);

		menu.ShowMenu();
		Assert.Single(menu.files);
		menu.SelectFile(0);
		Assert.Equal("MySave1", menu.saveGameName.text);
		menu.LoadFile();
		Harness.Frames(2);
		GameController loaded = Harness.Get<GameController>();
		Assert.NotSame(g, loaded);

		// Right after loading, before the ships start: the top player's harvesters are back with
		// their refinery.
		Assert.Equal(harvesters, loaded.modules[46].harvesters);
		Assert.Equal(1, loaded.level);
		Assert.Equal(time, loaded.elapsedTime, 0.1f);
		Assert.Equal(metal1, loaded.playerMetal[1], 1f);
		Assert.Equal(metal2, loaded.playerMetal[2], 1f);
		Assert.Equal(units1, loaded.playerUnitCount[1]);
		Assert.Equal(units2, loaded.playerUnitCount[2]);
		Unit back = loaded.playerUnits[unit.player, unit.unitID];
		Assert.Equal(unit.unitType, back.unitType);
		Assert.True(Vector2.Distance(unitAt, back.centerPoint) < 1);
		// Every module slot, planetCount × moduleMax of them, must match in use, type and built
		// state.
		for (int m = 0; m < g.planetCount * g.moduleMax; m++) {
			Assert.Equal(g.moduleActive[m], loaded.moduleActive[m]);
			if (g.moduleActive[m]) {
				Assert.Equal(g.modules[m].moduleType, loaded.modules[m].moduleType);
				Assert.Equal(g.modules[m].built, loaded.modules[m].built);
			}
		}
		// The top player's buildable units are saved and loaded.
		for (int p = 0; p <= g.players; p++) {
			for (int u = 0; u < g.units; u++) {
				Assert.Equal(g.unitBuildable[p, u], loaded.unitBuildable[p, u]);
			}
		}
		Assert.True(loaded.unitBuildable[2, 1]);
		Harness.Frames(30, 0.1f);
		NoExceptions();
	}

	[Fact]
	public void SavingOverASaveAsksFirstAndABlankNameSavesNothing(){
		GameController g = Campaign(1);
		PanelMenu menu = Harness.Get<PanelMenu>();
		string path = FileManager.BuildLevelFilePath(FileManager.GetFolderDataSaves(), "A");
		menu.ShowMenu();
		// A name of only "?!" leaves nothing to save under, and no file is written.
		menu.saveGameName.text = "?!";
		menu.SaveGame(false);
		Assert.Empty(System.IO.Directory.GetFiles(FileManager.GetFolderDataSaves()));
		menu.saveGameName.text = "A";
		menu.SaveGame(false);
		System.DateTime first = System.IO.File.GetLastWriteTimeUtc(path);
		menu.ShowMenu();
		// The 20 ms pause gives a rewrite a later write time than the first save.
		System.Threading.Thread.Sleep(20);
		// A second save to the same name asks first and leaves the file untouched until Yes.
		menu.SaveGame(false);
		Assert.Equal("Save", menu.verificationType);
		Assert.True(menu.verificationPanel.activeSelf);
		Assert.Equal(first, System.IO.File.GetLastWriteTimeUtc(path));
		menu.SetVerification("Yes");
		Assert.NotEqual(first, System.IO.File.GetLastWriteTimeUtc(path));
		Assert.False(g.panelMenuShown);
		NoExceptions();
	}

	[Fact]
	public void TheTopPlayersFinishedModulePicksAUnitToBuild(){
		// unitBuildable holds the top player too, not only players 0..players-1.
		GameController g = Campaign(1);
		// The loop takes the last module still building among 45 to 74, the slots of planets 3 and
		// 4.
		g.BuildModuleAI(2, 3);
		Module factory = null;
		for (int m = 45; m < 75; m++) {
			if (g.moduleActive[m] && g.modules[m].building) {
				factory = g.modules[m];
			}
		}
		// After 40 s the module must be built and have chosen unit 1 or 2.
		Harness.Frames(400, 0.1f);
		Assert.True(factory.built);
		Assert.True(factory.buildUnit == 1 || factory.buildUnit == 2);
		NoExceptions();
	}

	[Fact]
	public void ABattleSimulatorMapRestarts(){
		Harness.Start();
		// Seeding before the map is generated gives the same battle map on every run.
		Random.InitState(7);
		Harness.Frames(2);
		GameController g = BattleSim();
		Assert.Equal(0, g.level);
		Assert.True(g.starCount > 1);
		Harness.Frames(600, 0.1f);
		Assert.True(g.playerUnitCount[1] + g.playerUnitCount[2] > 0);

		PanelMenu menu = Harness.Get<PanelMenu>();
		// Without true the restart asks first; Yes restarts in place with the same GameController.
		menu.RestartGame(false);
		Assert.Equal("Restart", menu.verificationType);
		menu.SetVerification("Yes");
		Assert.Same(g, Harness.Get<GameController>());
		Assert.Equal(0f, g.elapsedTime);
		for (int p = 0; p <= g.players; p++) {
			Assert.Equal(0, g.playerUnitCount[p]);
			// Every player, 0 included, is back to 1000 metal.
			Assert.Equal(1000f, g.playerMetal[p]);
		}
		Assert.Equal(1, g.stars[0].player);
		Assert.Empty(GameObject.FindGameObjectsWithTag("Unit"));
		Harness.Frames(100, 0.1f);
		Assert.Equal(10f, g.elapsedTime, 0.5f);
		NoExceptions();
	}

	[Fact]
	public void QuitOpensTheMenuOfTheLevelsKind(){
		// mainMenuLoad is set to 3 first; quitting a campaign level sets it to 0 and a battle
		// simulator map sets it to 2, and the matching menu opens.
		Campaign(1).persistData.mainMenuLoad = 3;
		PanelMenu menu = Harness.Get<PanelMenu>();
		menu.QuitGame(false);
		Assert.Equal("Quit", menu.verificationType);
		menu.SetVerification("Yes");
		Harness.Frames(2);
		Assert.Equal("Menu", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
		Assert.Equal(0, Harness.Persist.mainMenuLoad);
		Assert.True(Harness.Get<MenuCampaign>().gameObject.activeSelf);
		NoExceptions();

		BattleSim();
		Harness.Get<PanelMenu>().QuitGame(true);
		Harness.Frames(2);
		Assert.Equal(2, Harness.Persist.mainMenuLoad);
		Assert.True(Harness.Get<MenuBattleSimulator>().gameObject.activeSelf);
		Assert.False(Harness.Get<MenuCampaign>().gameObject.activeSelf);
	}

	[Fact]
	public void PauseStopsTheGameAndTheSpeedStepsBetweenOneAndFour(){
		GameController g = Campaign(1);
		PanelMenu menu = Harness.Get<PanelMenu>();
		menu.FlipPause();
		Assert.True(g.paused);
		Assert.Equal("Paused", menu.pauseButtonText.text);
		float time = g.elapsedTime, metal = g.playerMetal[2], orbit = g.planets[0].orbitRotation;
		// 30 frames while paused change neither time, metal nor orbit.
		Harness.Frames(30);
		Assert.Equal(time, g.elapsedTime);
		Assert.Equal(metal, g.playerMetal[2]);
		Assert.Equal(orbit, g.planets[0].orbitRotation);

		menu.FlipPause();
		Assert.False(g.paused);
		for (int i = 0; i < 3; i++) {
			menu.ChangeGameSpeed(true);
		}
		Assert.Equal(4f, g.gameSpeed);
		Assert.Equal(4f, Time.timeScale);
		Assert.Equal(Color.green, menu.speedButtonForeground[2].color);
		Harness.Frames(30);
		// 30 frames at speed 4 add 4 s of game time, so each of these frames counts 1/30 s.
		Assert.Equal(time + 4f, g.elapsedTime, 0.01f);
		for (int i = 0; i < 3; i++) {
			menu.ChangeGameSpeed(false);
		}
		Assert.Equal(1f, g.gameSpeed);
		Assert.Equal(1f, Time.timeScale);

		// The open menu pauses; the pause button does nothing then; closing it goes back to the
		// pause-at-start setting.
		menu.ShowMenu();
		Assert.True(g.paused);
		// While the menu is open, SetPause(false) leaves the game paused; the second ShowMenu
		// closes the menu.
		menu.SetPause(false);
		Assert.True(g.paused);
		menu.ShowMenu();
		Assert.False(g.paused);

		// With the setting on, the restarted level starts paused.
		menu.TogglePauseAtStart();
		menu.RestartGame(true);
		Harness.Frames(2);
		GameController again = Harness.Get<GameController>();
		Assert.NotSame(g, again);
		Assert.True(again.paused);
		Assert.Equal(0f, again.elapsedTime);
		NoExceptions();
	}

	[Fact]
	public void WithOneLevelTrackTheRestartPlaysItAgain(){
		Harness.Start();
		Harness.Frames(2);
		Music music = Harness.Persist.music;
		// Two tracks are kept; the test expects track 1 to be the only level track.
		music.tracks = new[] { music.tracks[0], music.tracks[1] };
		BattleSim();
		Harness.Frames(1);
		Assert.Equal(1, music.track);
		// A restart picks a new level track; the only one is played again (it hung before).
		System.Threading.Tasks.Task restart = System.Threading.Tasks.Task.Run(() => Harness.Get<PanelMenu>().RestartGame(true));
		Assert.True(restart.Wait(10000));
		Assert.Equal(1, music.track);
		NoExceptions();
	}

	// ---- planets and shots ----

	[Fact]
	public void PlanetsOrbitTheirStarAndCarryTheirModules(){
		GameController g = Campaign(1);
		PlanetPoint planet = g.planets[0];
		Vector2 star = g.stars[0].centerPoint2;
		Vector2 from = planet.centerPoint2;
		Transform module = g.modules[0].transform;
		Vector2 arm = (Vector2)module.position - from;
		// The module sits planetRadius + moduleDistance from the planet's centre.
		Assert.Equal(planet.planetRadius + planet.moduleDistance, Vector2.Distance(arm, Vector2.zero), 0.01f);

		Harness.Frames(100, 0.1f);
		Assert.Equal(planet.orbitDistance, Vector2.Distance(planet.centerPoint2, star), 0.01f);
		// In 10 s the planet turns 10 × orbitSpeed radians about the star, and the module's arm
		// turns 10 × rotationSpeed about the planet.
		Assert.Equal(10 * planet.orbitSpeed, Turn(from - star, planet.centerPoint2 - star), 0.01f);
		Vector2 armNow = (Vector2)module.position - planet.centerPoint2;
		Assert.Equal(Vector2.Distance(arm, Vector2.zero), Vector2.Distance(armNow, Vector2.zero), 0.01f);
		Assert.Equal(10 * planet.rotationSpeed, Turn(arm, armNow), 0.01f);
		NoExceptions();
	}

	// The angle in radians from a to b, counterclockwise.
	static float Turn(Vector2 a, Vector2 b){
		double t = System.Math.Atan2(b.y, b.x) - System.Math.Atan2(a.y, a.x);
		// IEEERemainder brings the difference into -π to π: from 3.0 to -3.0 rad the difference is
		// -6.0, which becomes about 0.283.
		return (float)System.Math.IEEERemainder(t, 2 * System.Math.PI);
	}

	[Fact]
	public void AShipsShotDamagesAndStunsItsTarget(){
		GameController g = Campaign(1);
		// A type 1 target of player 2, and 40 units away a type 7 ship of player 1, both at star
		// 1.
		Unit target = Ship(g, 1, 2, 1, 700, 650);
		target.behavior = 2;
		Unit ion = Ship(g, 7, 1, 1, 740, 650);
		ion.behavior = 2;
		// Up to 200 frames of 0.05 s, stopping at the first damage, so exactly one shot has hit.
		for (int i = 0; i < 200 && target.health == target.healthMax; i++) {
			Harness.Frames(1, 0.05f);
		}
		Assert.Equal(target.healthMax - ion.weaponDamage, target.health);
		Assert.True(target.stunTime > 1.5f);
		NoExceptions();
	}

	[Fact]
	public void AShieldTakesTheShotFirstThenTheHullAndTheShotSplashes(){
		GameController g = Campaign(1);
		Unit frigate = Ship(g, 3, 2, 1, 700, 650);
		Unit gunship = Ship(g, 2, 2, 1, 700, 652);
		Unit battleship = Ship(g, 6, 1, 1, 760, 650);
		frigate.behavior = gunship.behavior = battleship.behavior = 2;
		// One frame runs first, then the frigate's shield is cut to 50.
		Harness.Frames(1);
		frigate.shieldHealth = 50;
		float shield = 0;
		// shield holds the value from before each frame, so when the shield drops it holds what
		// was left before the hit.
		for (int i = 0; i < 200 && frigate.shieldActive; i++) {
			shield = frigate.shieldHealth;
			Harness.Frames(1, 0.05f);
		}
		Assert.False(frigate.shieldActive);
		// The hull takes the damage the shield did not absorb: a damage of 100 against 50 of
		// shield left costs 50 of hull.
		Assert.Equal(frigate.healthMax - (battleship.weaponDamage - shield), frigate.health, 0.5f);
		// The gunship 2 units away takes 80 from the splash.
		Assert.Equal(gunship.healthMax - 80, gunship.health);
		NoExceptions();
	}

	[Fact]
	public void ThePlanetKillerDestroysAPlanetAndItsModules(){
		GameController g = Campaign(1);
		// A type 10 ship of player 1, 80 units from star 2's centre.
		Unit cracker = Ship(g, 10, 1, 2, 1100, 420);
		PlanetPoint planet = g.planets[3];
		g.TargetAbility3(1, cracker.unitID, planet.transform.position, 2, 3);
		for (int i = 0; i < 600 && !planet.destroyed; i++) {
			Harness.Frames(1, 0.05f);
		}
		Assert.True(planet.destroyed);
		Assert.False(planet.gameObject.activeSelf);
		// Planet 3's module slots, 45 to 59, are all gone.
		for (int m = 45; m < 60; m++) {
			Assert.False(g.moduleActive[m]);
		}
		Assert.False(g.playerUnitActive[1, cracker.unitID]);
		// Star 2 keeps one planet, planet 4.
		Assert.Equal(1, g.starPlanets[2]);
		Harness.Frames(30, 0.1f);
		NoExceptions();
	}

	// The first shot in flight of that weapon.
	static Projectile Shot(int weapon){
		// Returns null if no shot of that weapon is in flight.
		foreach (GameObject o in GameObject.FindGameObjectsWithTag("Projectile")) {
			if (o.GetComponent<Projectile>().weaponType == weapon) {
				return o.GetComponent<Projectile>();
			}
		}
		return null;
	}

	[Fact]
	public void ShotsInFlightAreSavedAndLoadedBack(){
		GameController g = Campaign(1);
		Unit target = Ship(g, 6, 2, 1, 700, 650);
		Unit cruiser = Ship(g, 5, 1, 1, 765, 650);
		Unit disruptor = Ship(g, 8, 1, 1, 765, 640);
		target.behavior = cruiser.behavior = disruptor.behavior = 2;
		// The cooldown is cleared so the disruptor can use its ability at once.
		disruptor.abilityCooldownRemaining = 0;
		Projectile shot = null;
		for (int i = 0; i < 200 && shot == null; i++) {
			Harness.Frames(1, 0.05f);
			shot = Shot(5);
		}
		// The disruptor drops its system bomb, which swells as it flies.
		g.TargetAbility1(1, disruptor.unitID, new Vector3(700, 540, 0), 1);
		Harness.Frames(2, 0.05f);
		Projectile bomb = Shot(9);
		Assert.True(bomb.particles.startSize > 1);

		// Saved while both projectiles fly; their state is then noted for comparison.
		g.mapSaver.Save("Shots");
		float shield = target.shieldHealth, range = shot.range, size = bomb.particles.startSize;
		Vector3 shotAt = shot.transform.position, bombAt = bomb.transform.position;
		g.persistData.saveName = "Shots";
		// With a save name set and an empty level type, the Level scene loads the save.
		g.persistData.levelType = string.Empty;
		UnityEngine.SceneManagement.SceneManager.LoadScene("Level");
		Harness.Frames(2);
		Projectile back = Shot(5), bombBack = Shot(9);
		Assert.Equal(shotAt, back.transform.position);
		Assert.Equal(shot.targetType, back.targetType);
		Assert.Equal(shot.targetID, back.targetID);
		Assert.Equal(shot.damage, back.damage);
		Assert.Equal(range, back.range);
		Assert.Equal(shot.moveX, back.moveX, 0.01f);
		Assert.Equal(shot.moveY, back.moveY, 0.01f);
		Assert.Equal(bombAt, bombBack.transform.position);
		Assert.Equal(0, bombBack.targetType);
		Assert.Equal(bomb.splashUnits, bombBack.splashUnits);
		Assert.Equal(bomb.stunDuration, bombBack.stunDuration);
		Assert.Equal(size, bombBack.particles.startSize);

		// The loaded shot flies on and hits.
		Unit hit = Harness.Get<GameController>().playerUnits[2, target.unitID];
		// A destroyed projectile compares equal to null, which ends the loop when the shot hits.
		for (int i = 0; i < 100 && back != null; i++) {
			Harness.Frames(1, 0.05f);
		}
		Assert.Equal(shield - shot.damage, hit.shieldHealth, 1f);
		NoExceptions();
	}

	[Fact]
	public void AShotWhoseTargetDiedFliesOnAndIsSpentAtTheEndOfItsRange(){
		GameController g = Campaign(1);
		Unit target = Ship(g, 1, 2, 1, 700, 650);
		target.behavior = 2;
		Unit shooter = Ship(g, 4, 1, 1, 755, 650);
		shooter.behavior = 2;
		Projectile shot = null;
		for (int i = 0; i < 200 && shot == null; i++) {
			Harness.Frames(1, 0.05f);
			GameObject[] shots = GameObject.FindGameObjectsWithTag("Projectile");
			shot = shots.Length > 0 ? shots[0].GetComponent<Projectile>() : null;
		}
		shooter.DestroyUnit(true, false);
		target.DestroyUnit(true, false);
		Vector2 from = shot.transform.position, last = from;
		// step, the distance the shot moves in one 0.05 s frame, is the tolerance of the range
		// check.
		float range = shot.range, step = shot.speed * 0.05f;
		for (int i = 0; i < 100 && shot != null; i++) {
			last = shot.transform.position;
			Harness.Frames(1, 0.05f);
		}
		Assert.True(shot == null);
		// The shot is spent within one frame's travel of its full range, measured from where it
		// was when its target died.
		Assert.Equal(range, Vector2.Distance(from, last), step);
		NoExceptions();
	}

	// ---- a captured star ----

	[Fact]
	public void ACapturedNeutralStarsShieldsTakeTheNewOwnersColour(){
		GameController g = Campaign(1);
		// A shielded defence module on the neutral planet 2 and a shielded star module at star 1,
		// both built, as MapLoader places them.
		g.planets[2].AddModule(10, 0, false);
		// UpdateModule registers the new module as planet 2's slot 0, index 2 × moduleMax.
		g.UpdateModule(2, 0, true, g.planets[2].module[0].GetComponent<Module>(), false);
		Module defence = g.modules[2 * g.moduleMax];
		defence.built = true;
		g.stars[1].AddModule(20, false);
		g.UpdateSolarModule(1, true, g.stars[1].solarModule);
		g.stars[1].solarModule.built = true;
		Harness.Frames(2);
		for (int i = 0; i < 3; i++) {
			// Three type 6 ships of player 1 at star 1 to take it.
			Ship(g, 6, 1, 1, 690 + 10 * i, 640);
		}
		// Up to 60 s for star 1 to change hands.
		for (int i = 0; i < 600 && g.stars[1].player == 0; i++) {
			Harness.Frames(1, 0.1f);
		}
		Assert.Equal(1, g.stars[1].player);
		Assert.Equal(g.color[1], defence.shield.GetComponent<Renderer>().material.color);
		Assert.Equal(g.color[1], g.stars[1].solarModule.shield.GetComponent<Renderer>().material.color);
		NoExceptions();
	}
}
