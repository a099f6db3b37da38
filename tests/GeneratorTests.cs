/*
 * Drives map generation through the game's own menus and checks the maps and matches that result.
 * Each helper starts a fresh Harness run, sets a menu's sliders or fields, and calls that menu's
 * handler. It then runs two frames so the Level scene loads, and returns that scene's
 * GameController. StartBattle and ExtremeBattle both end in Battle, while NewEditorMap takes the
 * editor's new-map path instead. AssertWhole checks a generated map by walking its lane table
 * breadth-first from star 0, then runs fifteen seconds of play to catch exceptions.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class GeneratorTests {

	// The battle simulator menu with the given map settings, as its sliders' listeners store
	// them; its start button then loads the Level scene.
	static GameController StartBattle(float stars, float systemSize, float planets, float mapSize, float lanes, float enemies){
		Harness.Start();
		// The menus are looked up only after two frames have run on the newly loaded Menu scene.
		Harness.Frames(2);
		// ShowMenu(2) is the step taken before MenuBattleSimulator is fetched; NewEditorMap uses 3
		// for the editor.
		Harness.Get<MenuMain>().ShowMenu(2);
		MenuBattleSimulator bs = Harness.Get<MenuBattleSimulator>();
		bs.stars.value = stars;
		bs.systemSize.value = systemSize;
		bs.planets.value = planets;
		bs.mapSize.value = mapSize;
		bs.lanes.value = lanes;
		bs.enemies.value = enemies;
		// Slider.value is written directly here, so SetSettings must follow to store the values;
		// MenuTests shows it writing them to PersistData and the settings file.
		bs.SetSettings();
		return Battle(bs);
	}

	/// <summary>
	/// Common tail of the battle helpers: GenerateMap, then two frames before the new scene's
	/// GameController is fetched, the same wait the campaign and editor paths use.
	/// </summary>
	static GameController Battle(MenuBattleSimulator bs){
		bs.GenerateMap();
		Harness.Frames(2);
		return Harness.Get<GameController>();
	}

	/// <summary>
	/// A 12-star map with two enemies gives three players, each on the star indexed one below its
	/// number, and the match must still be running after a minute of play.
	/// </summary>
	[Fact]
	public void TheBattleSimulatorMakesTheChosenMapAndPlays(){
		Harness.Start();
		Harness.Frames(2);
		Harness.Get<MenuMain>().ShowMenu(2);
		MenuBattleSimulator bs = Harness.Get<MenuBattleSimulator>();
		bs.stars.value = 12;
		bs.enemies.value = 2;
		bs.metalStart.value = 3;
		// Team sliders store the team minus one: slider value 0 becomes game team 1 here, so teams
		// read 1, 2, 1, and MenuTests sets 1 and reads team 2.
		bs.playerTeam[3].value = 0;
		bs.SetSettings();
		// The picker is opened for player 2 first, which is why the white from SetPlayerColor is
		// expected in color[2].
		bs.ShowColorPicker(2);
		bs.SetPlayerColor(Color.white);
		GameController game = Battle(bs);

		Assert.Null(EngineHost.LastException);
		Assert.Equal(12, game.starCount);
		Assert.Equal(3, game.playerCount);
		// Start metal setting 3 is checked as about 1500 for player 1, tolerating a drop of up to
		// 10 by the time of the check.
		Assert.InRange(game.playerMetal[1], 1490f, 1500f);
		Assert.Equal(Color.white, game.color[2]);
		Assert.Equal(new[] { 1, 2, 1 }, new[] { game.playerTeam[1], game.playerTeam[2], game.playerTeam[3] });
		for (int p = 1; p <= 3; p++) {
			Assert.Equal(p, game.stars[p - 1].player);
		}
		// 300 frames of 0.2 s allow up to 60 s of play; the checks after ask only for more than 15
		// s elapsed and at least one player-2 unit.
		Harness.Frames(300, 0.2f);
		Assert.Equal(0, EngineHost.ExceptionCount);
		Assert.True(game.elapsedTime > 15f && game.playerUnitCount[2] > 0);
	}

	// The editor menu's new-map panel on cell (0, 0), as a click on a free cell opens it.
	static GameController NewEditorMap(float width, float height, bool generate){
		Harness.Start();
		Harness.Frames(2);
		Harness.Get<MenuMain>().ShowMenu(3);
		MenuEditor me = Harness.Get<MenuEditor>();
		// Cell (0, 0) is the one the new map is created on; the fresh Home folder from
		// Harness.Start holds no editor maps to occupy it.
		me.levelShownX = 0;
		me.levelShownY = 0;
		me.mapName.text = "New map";
		me.mapWidth.value = width;
		me.mapHeight.value = height;
		me.UpdateNewMapDisplay();
		me.mapRandomlyGenerate.isOn = generate;
		me.CreateNewMap();
		Harness.Frames(2);
		return Harness.Get<GameController>();
	}

	/// <summary>
	/// A generated map keeps every star at least its own systemSize inside each edge, and a blank
	/// map has no stars at all.
	/// </summary>
	[Fact]
	public void TheEditorOpensANewMapGeneratedOrBlankAtTheChosenSize(){
		// 3100 is asked for but a width of 3000 is expected, so the requested width is not kept
		// exactly; the 2000 height stays as given.
		GameController game = NewEditorMap(3100, 2000, true);
		Assert.True(game.editMode);
		Assert.Equal(new Vector2(3000, 2000), new Vector2(game.sizeX, game.sizeY));
		Assert.True(game.starCount > 1);
		foreach (StarPoint star in game.stars) {
			Assert.InRange(star.centerPoint.x, star.systemSize, 3000 - star.systemSize);
			Assert.InRange(star.centerPoint.y, star.systemSize, 2000 - star.systemSize);
		}
		Assert.Equal(0, EngineHost.ExceptionCount);

		// The second call restarts the harness, so the blank map is made in a new Home folder,
		// independent of the generated one.
		game = NewEditorMap(1000, 1500, false);
		Assert.True(game.editMode);
		Assert.Equal(new Vector2(1000, 1500), new Vector2(game.sizeX, game.sizeY));
		Assert.Equal(0, game.starCount);
		// Five frames on an empty map check that an edit session with zero stars runs without
		// error.
		Harness.Frames(5);
		Assert.Equal(0, EngineHost.ExceptionCount);
	}

	/// <summary>
	/// After a minute of play the restart confirmed with "Yes" must bring back the fresh map's
	/// owners, modules and debris, and the upgrade clicked earlier must not rise afterwards.
	/// </summary>
	[Fact]
	public void RestartingABattleRebuildsItsStartingState(){
		GameController game = StartBattle(8, 150, 3, 8, 5, 1);
		// The debris count is read before play so the restarted map can be compared with it.
		int debris = game.pDebriCount;
		game.panelUpgrade.ClickUpgrade(6);
		Harness.Frames(300, 0.2f);
		Assert.True(game.playerUnitCount[1] > 0);
		Assert.Equal(0, game.upgradeLevel[6, 1]);

		PanelMenu menu = Harness.Get<PanelMenu>();
		menu.RestartGame(false);
		// No frame runs between "Yes" and the checks, so the rebuild happens inside
		// SetVerification itself.
		menu.SetVerification("Yes");
		Assert.Equal(0f, game.elapsedTime);
		Assert.Equal(new[] { 0, 0, 0 }, game.playerUnitCount);
		// Star 7 unowned (0) and stars 0 and 1 back with players 1 and 2, as on the freshly
		// generated map.
		Assert.Equal(new[] { 0, 1, 2 }, new[] { game.stars[7].player, game.stars[0].player, game.stars[1].player });
		// Six active modules, matching the three starting modules per home star that AssertWhole
		// checks, for two players.
		Assert.Equal(6, System.Linq.Enumerable.Count(game.moduleActive, a => a));
		Assert.Equal(debris, System.Linq.Enumerable.Count(game.debriActive, a => a));
		// Even with 500 research and another minute of play, level 6 for player 1 stays at 0, so
		// nothing from the earlier ClickUpgrade carries over.
		game.playerResearch[1] = 500;
		Harness.Frames(300, 0.2f);
		Assert.Equal(0, game.upgradeLevel[6, 1]);
		Assert.Equal(0, EngineHost.ExceptionCount);
	}

	/// <summary>
	/// Three stars in a row at y 500 on a blank map: the outer pair is refused because the middle
	/// system lies between them, a star cannot join itself, and a lane already made is refused
	/// unless the last argument is true.
	/// </summary>
	[Fact]
	public void StarsWithASystemBetweenThemCannotConnect(){
		GameController game = NewEditorMap(3000, 1000, false);
		CameraController cam = game.cameraController;
		foreach (float x in new[] { 500f, 1500f, 2500f }) {
			// World to screen: gameUnitToPixel is world units per pixel, so a world offset from
			// screenWorldBounds divided by it gives pixels; x = 1500 lands at (1500 -
			// screenWorldBounds.x) / gameUnitToPixel.
			Input.mousePosition = new Vector3((x - cam.screenWorldBounds.x) / cam.gameUnitToPixel, (500 - cam.screenWorldBounds.y) / cam.gameUnitToPixel, 0);
			game.panelEditor.AddStar();
		}
		Assert.Equal(3, game.starCount);
		MapGenerator generator = game.mapGenerator;
		Assert.False(generator.StarsCanConnect(0, 2, false));
		Assert.False(generator.StarsCanConnect(1, 1, false));
		Assert.True(generator.StarsCanConnect(0, 1, false));
		// Once 0-1 exists, the reverse pair 1-0 is refused in the default call.
		generator.AddStarLane(0, 1);
		Assert.False(generator.StarsCanConnect(1, 0, false));
		Assert.True(generator.StarsCanConnect(1, 0, true));
	}

	// Every star inside the map and reachable from star 0 along the lanes; each player on its
	// own home star with its three starting modules.
	static void AssertWhole(GameController game, int stars, int players){
		Assert.Equal(stars, game.starCount);
		// Breadth-first walk over starLanePaths; reached marks a star when it is queued, so no
		// star is queued twice.
		bool[] reached = new bool[stars];
		System.Collections.Generic.Queue<int> next = new System.Collections.Generic.Queue<int>();
		next.Enqueue(0);
		reached[0] = true;
		while (next.Count > 0) {
			int s = next.Dequeue();
			StarPoint star = game.stars[s];
			Assert.InRange(star.centerPoint.x, star.systemSize, game.sizeX - star.systemSize);
			Assert.InRange(star.centerPoint.y, star.systemSize, game.sizeY - star.systemSize);
			// Each star has ten lane slots, where -1 marks an empty slot and any other value is
			// the index of the star at the lane's far end.
			for (int j = 0; j < 10; j++) {
				int b = game.starLanePaths[s, j];
				if (b != -1 && !reached[b]) {
					reached[b] = true;
					next.Enqueue(b);
				}
			}
		}
		// A star the walk never reached means the lanes leave part of the map cut off.
		Assert.DoesNotContain(false, reached);
		for (int p = 1; p <= players; p++) {
			Assert.Equal(p, game.stars[p - 1].player);
			Assert.Equal(3, game.systemModules[p - 1]);
		}
		// 60 frames of 0.25 s are fifteen seconds of play on the finished map.
		Harness.Frames(60, 0.25f);
		Assert.Equal(0, EngineHost.ExceptionCount);
	}

	// Every slider of the battle simulator at its end, on the smallest map.
	static GameController ExtremeBattle(bool largest){
		Harness.Start();
		Harness.Frames(2);
		Harness.Get<MenuMain>().ShowMenu(2);
		MenuBattleSimulator bs = Harness.Get<MenuBattleSimulator>();
		// Reflection pushes every public Slider field to one end, including sliders not named in
		// these tests.
		foreach (System.Reflection.FieldInfo f in typeof(MenuBattleSimulator).GetFields()) {
			if (f.GetValue(bs) is Slider slider) {
				slider.value = largest ? slider.maxValue : slider.minValue;
			}
		}
		// Map size is then forced to its minimum in both cases, so the largest settings must make
		// the map grow.
		bs.mapSize.value = bs.mapSize.minValue;
		bs.SetSettings();
		return Battle(bs);
	}

	[Fact]
	public void TheLargestAndSmallestSettingsMakeWholeMaps(){
		// 40 large systems do not fit on the smallest map: it grows.
		GameController game = ExtremeBattle(true);
		Assert.True(game.sizeX > 1000);
		// The largest settings give 40 stars and six players; the smallest give two stars and two
		// players.
		AssertWhole(game, 40, 6);

		game = ExtremeBattle(false);
		AssertWhole(game, 2, 2);
	}

	[Fact]
	public void AFactoryIIAndAFactoryIIIAreSwitchedToAnotherShipAndStopped(){
		// Each ship is on one planet factory level's list, so the production panel
		// changes the factory whose row shows it.
		GameController game = StartBattle(8, 150, 3, 8, 5, 1);
		PanelModule panel = Harness.Get<PanelModule>();
		int planet = -1;
		// Module index i sits on planet i / moduleMax; the last player-1 module of type 3 found
		// decides which planet is used.
		for (int i = 0; i < game.planetCount * game.moduleMax; i++) {
			if (game.moduleActive[i] && game.modules[i].player == 1 && game.modules[i].moduleType == 3) planet = i / game.moduleMax;
		}
		// Raised to 3 before building, after which BuildModule(13) is expected to produce a
		// type-13 factory.
		game.upgradeLevel[3, 1] = 3;
		// Selects the planet as a click would (selection type 2), so BuildModule acts on it.
		game.AddUnitToSelection(2, planet, 1);
		panel.BuildModule(3);
		// Both factories to level II (Shift), then one to III; 0 builds nothing, so the last pass waits.
		foreach (int m in new[] { 8, 13, 0 }) {
			// Metal is refilled to storage before each 100 s wait (200 frames of 0.5 s), so no
			// build stalls for lack of metal.
			game.playerMetal[1] = game.playerMetalStorage[1];
			Harness.Frames(200, 0.5f);
			// Shift is held only in the pass that builds type 8 and released in the other passes.
			Input.SetKey(KeyCode.LeftShift, m == 8);
			panel.BuildModule(m);
		}
		Input.SetKey(KeyCode.LeftShift, false);
		// The two factories end up in slots 3 and 1 of the planet, in that order for types 8 and
		// 13.
		Module[] factories = { game.modules[planet * game.moduleMax + 3], game.modules[planet * game.moduleMax + 1] };
		Assert.Equal(new[] { 8, 13 }, new[] { factories[0].moduleType, factories[1].moduleType });
		foreach (Module f in factories) {
			Assert.True(f.built && f.buildUnit != -1);
			// Each type lists build units in moduleBuildUnits; if the current unit is entry 0 the
			// other is entry 1, otherwise entry 0.
			int other = game.moduleBuildUnits[f.moduleType, f.buildUnit == game.moduleBuildUnits[f.moduleType, 0] ? 1 : 0];
			// Remove, add the other and remove again: each step must change the factory whose row
			// is shown, ending with -1 for no ship.
			panel.BuildUnitRemove(f.buildUnit);
			panel.BuildUnitAdd(other);
			Assert.Equal(other, f.buildUnit);
			panel.BuildUnitRemove(other);
			Assert.Equal(-1, f.buildUnit);
		}
		Assert.Equal(0, EngineHost.ExceptionCount);
	}
}
