/*
 * Drives the map editor panel the way its buttons and the mouse would, then checks the game state
 * it changes. Each fact builds a fresh map through NewMap or PlainMap and adds objects with
 * helpers that aim the mouse at a world point first, because the add methods place things under
 * the mouse. Harness.Frames advances the engine between steps so that selection, creation and
 * destruction take effect before they are read. The Debris helper filters the game's debris table
 * so assertions can count moons, rings and belts by their orbit. NoExceptions ends most facts, so
 * an exception raised inside any frame fails the fact even when its assertions hold.
 */
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using UnityEngine;
using Xunit;

/// <summary>
/// The map editor (PanelEditor) on an editor map opened as the editor menu opens one; the panel's
/// handlers are called as its buttons call them, with the mouse set where the code reads it.
/// </summary>
public class EditorTests {

	// A new editor map, as the editor menu's New Map button starts it.
	static GameController NewMap(bool generate, float size = 2000){
		// Two frames let the menu scene finish starting before the persist data, which the level
		// scene reads when it loads, is filled in.
		Harness.Start();
		Harness.Frames(2);
		PersistData persist = Harness.Persist;
		persist.level = 0;
		persist.saveName = "Test Map";
		// The level type is the only switch between a generated and a blank editor map; the map is
		// square, using size for both axes.
		persist.levelType = generate ? "Editor-Generate" : "Editor-Blank";
		persist.mapSizeX = size;
		persist.mapSizeY = size;
		persist.levelEdit = true;
		UnityEngine.SceneManagement.SceneManager.LoadScene("Level");
		// Two frames after LoadScene give the level scene time to build its GameController before
		// Harness.Get looks for it.
		Harness.Frames(2);
		return Harness.Get<GameController>();
	}

	// A blank map whose new systems come without planets or belts, and no confirmation dialogs.
	static GameController PlainMap(){
		GameController game = NewMap(false);
		PanelEditor e = game.panelEditor;
		// The planets slider at 0 and the three toggles off mean a later AddStar makes a bare
		// star, so counts of planets and debris come only from what each fact adds. Turning off
		// verification lets every Destroy call act at once instead of opening a confirmation
		// dialog.
		e.settingPlanets.value = 0;
		e.settingAsteroidBelts.isOn = false;
		e.settingMoons.isOn = false;
		e.settingRings.isOn = false;
		e.settingVerifyActions.isOn = false;
		// UpdateGame reads all these controls together; without it the settings above would stay
		// on the panel only.
		e.UpdateGame();
		return game;
	}

	static void NoExceptions(){
		Assert.True(EngineHost.ExceptionCount == 0, EngineHost.LastException?.ToString());
	}

	static void Mouse(GameController game, float x, float y){
		// The add and drag handlers read Input.mousePosition in screen space, so the world point
		// is projected through the game camera; z is 0 because the map lies in that plane.
		Input.mousePosition = game.cameraController.WorldToScreenPoint(new Vector3(x, y, 0));
	}

	static int AddStar(GameController game, float x, float y){
		Mouse(game, x, y);
		game.panelEditor.AddStar();
		Harness.Frames(1);
		// The returned index is the newest star only when the add was accepted; a refused add
		// leaves starCount unchanged, so the value then names the star added before it.
		return game.starCount - 1;
	}

	static int AddPlanet(GameController game, float x, float y){
		Mouse(game, x, y);
		game.panelEditor.AddPlanet();
		Harness.Frames(1);
		// As with AddStar, a refused planet leaves planetCount as it was and the index points at
		// the previous planet.
		return game.planetCount - 1;
	}

	static List<int> Debris(GameController game, int type, int orbitType, int orbitObject){
		List<int> list = new List<int>();
		for (int k = 0; k < game.maxDebris; k++) {
			// A slot counts only while debriActive is true, so destroyed debris left in the array
			// is skipped; the three fields must all match.
			if (game.debriActive[k] && game.debris[k].debriType == type && game.debris[k].orbitType == orbitType && game.debris[k].orbitObjectID == orbitObject) {
				list.Add(k);
			}
		}
		return list;
	}

	// A star owned by the player at (1000, 1000) with one planet 70 east of it.
	static GameController StarWithPlanet(int owner){
		GameController game = PlainMap();
		AddStar(game, 1000, 1000);
		// AddStar leaves the new star selected, so setting starPlayer and calling UpdateStar gives
		// that star its owner before the planet is placed.
		game.panelEditor.starPlayer.value = owner;
		game.panelEditor.UpdateStar();
		AddPlanet(game, 1070, 1000);
		return game;
	}

	static void Select(GameController game, int type, int id, int player = 0){
		// Clearing first makes the selection exactly one object; the type codes passed here match
		// the editor sections the facts assert (1 star, 2 planet, 3 module, 4 unit, 5 debris, 11
		// tech capsule).
		game.ClearUnitSelection();
		game.AddUnitToSelection(type, id, player);
		Harness.Frames(1);
	}

	// A Ctrl drag with the left button from one world point to another.
	static void CtrlDrag(GameController game, Vector2 from, Vector2 to){
		// Control is pressed before the button goes down and released only after it comes up, so
		// the whole drag is read as a Ctrl drag.
		Input.SetKey(KeyCode.LeftControl, true);
		Mouse(game, from.x, from.y);
		Input.SetMouseButton(0, true);
		Harness.Frames(1);
		// Ten frames walk the mouse in equal steps; with from (400, 400) and to (600, 400), step 5
		// is at 5/10 of the way, (500, 400), and step 10 lands exactly on the target.
		for (int k = 1; k <= 10; k++) {
			Vector2 at = from + (to - from) * (k / 10f);
			Mouse(game, at.x, at.y);
			Harness.Frames(1);
		}
		// The extra frame at the end lets the last position be read while the button is still
		// held.
		Harness.Frames(1);
		Input.SetMouseButton(0, false);
		Harness.Frames(1);
		Input.SetKey(KeyCode.LeftControl, false);
		Harness.Frames(1);
	}

	[Fact]
	public void EditModeIsEnteredAndLeft(){
		GameController game = NewMap(false);
		PanelEditor e = game.panelEditor;
		// A new editor map opens in edit mode and paused, with the editor panel shown and a map
		// border drawn.
		Assert.True(game.editMode && game.paused);
		Assert.True(e.gameObject.activeSelf);
		Assert.NotNull(e.mapBorder);
		Assert.Equal("Play", game.panelEditButtonText.text);
		Assert.Equal("Map", e.editorTitle.text);

		// With no star on the map, leaving edit mode is refused with a Warning dialog and edit
		// mode stays on; Ok closes that dialog.
		e.ExitEditMode();
		Assert.True(game.editMode);
		Assert.True(e.verificationPanel.activeSelf);
		Assert.Equal("Warning", e.verificationType);
		e.SetVerification("Ok");

		// One star is enough for ToggleEditMode to leave edit mode, which hides the panel, removes
		// the border and unpauses.
		AddStar(game, 1000, 1000);
		game.panelMenu.ToggleEditMode();
		Harness.Frames(1);
		Assert.False(game.editMode);
		Assert.False(e.gameObject.activeSelf);
		Assert.True(e.mapBorder == null);
		Assert.Equal("Edit", game.panelEditButtonText.text);
		Assert.False(game.paused);

		// Entering edit mode again while the research panel is open is expected to close that
		// panel.
		game.panelMenu.ShowResearch();
		Assert.True(game.panelResearchShown);
		game.panelMenu.ToggleEditMode();
		Harness.Frames(1);
		Assert.True(game.editMode && game.paused && e.gameObject.activeSelf);
		Assert.False(game.panelResearchShown);
		NoExceptions();
	}

	[Fact]
	public void MapSettingsAreApplied(){
		GameController game = NewMap(true);
		PanelEditor e = game.panelEditor;
		// A generated map opens on the map section, number 0.
		Assert.Equal(0, e.editorSection);
		// The assertion below expects the width to stay 2000 after asking for 600, so the smaller
		// width is not applied; the slider itself clamps to its own range before UpdateGame reads
		// it.
		e.gameWidth.value = 600;
		e.gameBackground.value = 2;
		e.gameAutobuildAvailable.isOn = false;
		e.settingVerifyActions.isOn = false;
		e.UpdateGame();
		Assert.Equal(2000, game.sizeX);
		Assert.Equal(2, game.background);
		Assert.False(game.autobuildAvailable);
		Assert.False(game.buttonAutobuild.activeSelf);
		Assert.False(game.editorVerifyActions);

		e.gameWidth.value = 2500;
		e.UpdateGame();
		Assert.Equal(2500, game.sizeX);

		// The toggle is set to the opposite of the game's current state, so TogglePlayerActive
		// must copy the toggle's value rather than just flip a flag for the check to pass.
		e.playerActive[3].isOn = !game.playerActive[3];
		e.TogglePlayerActive(3);
		Assert.Equal(e.playerActive[3].isOn, game.playerActive[3]);
		// Team dropdown index 4 is stored as team 5, one more than the index.
		e.playerTeam[2].value = 4;
		e.SetPlayerTeam(2);
		Assert.Equal(5, game.playerTeam[2]);
		NoExceptions();
	}

	[Fact]
	public void StarsAreAddedChangedMovedAndDeleted(){
		GameController game = PlainMap();
		PanelEditor e = game.panelEditor;
		// The first star switches the panel to the star section, number 1.
		int a = AddStar(game, 400, 400);
		Assert.Equal(1, game.starCount);
		Assert.Equal(1, e.editorSection);
		Assert.Equal("Star", e.editorTitle.text);
		// Neither of these two stars is added: the count stays 1 after both, one being near the
		// map edge and the other 100 from star a on each axis.
		AddStar(game, 50, 1000);
		AddStar(game, 500, 500);
		Assert.Equal(1, game.starCount);
		int b = AddStar(game, 1400, 1400);
		Assert.Equal(2, game.starCount);

		Select(game, 1, a);
		float ownershipMax = game.stars[a].ownershipLevelMax;
		e.starName.text = "Alpha";
		e.starPlayer.value = 2;
		e.UpdateStar();
		Assert.Equal("Alpha", game.stars[a].starName);
		Assert.Equal(2, game.stars[a].player);
		Assert.Equal(2, game.stars[a].ownershipPlayer);
		// Giving a star an owner also sets its ownership player and fills its ownership level to
		// the maximum read before the change.
		Assert.Equal(ownershipMax, game.stars[a].ownershipLevel);
		e.starSystemSize.value = 200;
		e.UpdateStar();
		Assert.Equal(200, game.stars[a].systemSize);
		// A system size of 450 is not applied and the size stays 200; it is then brought down to
		// 150 before a planet is placed 60 east of the star.
		e.starSystemSize.value = 450;
		e.UpdateStar();
		Assert.Equal(200, game.stars[a].systemSize);
		e.starSystemSize.value = 150;
		e.UpdateStar();

		int p = AddPlanet(game, 400 + 60, 400);
		Select(game, 1, a);
		// Dragging the selected star 200 east carries its planet with it: the star ends at (600,
		// 400) and the planet keeps its 60 offset at (660, 400).
		CtrlDrag(game, new Vector2(400, 400), new Vector2(600, 400));
		Assert.True(Vector2.Distance(new Vector2(600, 400), game.stars[a].centerPoint2) < 0.01f);
		Assert.True(Vector2.Distance(new Vector2(660, 400), game.planets[p].centerPoint2) < 0.01f);

		Select(game, 1, b);
		// Deleting star b takes the count from 2 to 1; the second delete, of star a, leaves the
		// count at 1.
		e.DestroyStar(false);
		Assert.Equal(1, game.starCount);
		Select(game, 1, a);
		e.DestroyStar(false);
		Assert.Equal(1, game.starCount);
		NoExceptions();
	}

	[Fact]
	public void LanesAreAddedAndRemovedByDragging(){
		GameController game = PlainMap();
		PanelEditor e = game.panelEditor;
		// A system size of 50 keeps every new star small enough that the ring of eleven at radius
		// 700 fits without overlap.
		e.settingSystemSize.value = 50;
		e.UpdateGame();
		// A hub with eleven systems around it, and one system between the hub and the first.
		int hub = AddStar(game, 1000, 1000);
		List<Vector2> ring = new List<Vector2>();
		for (int k = 0; k < 11; k++) {
			// Star k sits at angle 2πk/11 on a circle of radius 700 around the hub; ring[0] is at
			// (1700, 1000), due east, so the star at (1350, 1000) lies on the straight line from
			// the hub to it.
			ring.Add(new Vector2(1000 + 700 * Mathf.Cos(k * 2 * Mathf.PI / 11), 1000 + 700 * Mathf.Sin(k * 2 * Mathf.PI / 11)));
			AddStar(game, ring[k].x, ring[k].y);
		}
		int between = AddStar(game, 1350, 1000);
		Assert.Equal(13, game.starCount);
		game.ClearUnitSelection();
		Harness.Frames(1);

		// The hub to ring[0] lane is refused because it would cross the star in between, so the
		// hub's first lane slot stays -1.
		CtrlDrag(game, new Vector2(1000, 1000), ring[0]);
		Assert.Equal(-1, game.starLanePaths[hub, 0]);
		Assert.Equal("Placing a star lane here would overlap another star system", e.errorText.text);
		// Lanes to ring[1] through ring[10] give the hub ten lanes; ring[k] has star index k + 1,
		// so the hub's first lane goes to star 2 and star 2 records the hub back.
		for (int k = 1; k < 11; k++) {
			CtrlDrag(game, new Vector2(1000, 1000), ring[k]);
		}
		Assert.Equal(10, GameObject.FindGameObjectsWithTag("StarLane").Length);
		Assert.Equal(2, game.starLanePaths[hub, 0]);
		Assert.Equal(hub, game.starLanePaths[2, 0]);
		// An eleventh lane, to the star in between, is refused by the ten lane cap, with its own
		// message.
		CtrlDrag(game, new Vector2(1000, 1000), new Vector2(1350, 1000));
		Assert.Equal(-1, game.starLanePaths[between, 0]);
		Assert.Contains("cannot have more than 10 star lanes", e.errorText.text);

		// Dragging along an existing lane removes it: nine lanes remain, star 2 loses its entry,
		// and the hub's tenth slot becomes -1, so the remaining lanes fill the first nine slots.
		CtrlDrag(game, new Vector2(1000, 1000), ring[1]);
		Assert.Equal(9, GameObject.FindGameObjectsWithTag("StarLane").Length);
		Assert.Equal(-1, game.starLanePaths[2, 0]);
		Assert.Equal(-1, game.starLanePaths[hub, 9]);
		NoExceptions();
	}

	[Fact]
	public void PlanetsMoonsRingsAndBeltsAreEdited(){
		GameController game = StarWithPlanet(0);
		PanelEditor e = game.panelEditor;
		Assert.Equal(1, game.planetCount);
		// A planet 25 from the star centre is refused and the count stays 1.
		AddPlanet(game, 1025, 1000);
		Assert.Equal(1, game.planetCount);
		Select(game, 2, 0);
		Assert.Equal(2, e.editorSection);
		// The next planet type wraps to the first at the end of the list: with 5 options and value
		// 4 it becomes (4 + 1) % 5 = 0. The Dropdown ignores a value equal to the current one, so
		// this relies on there being more than one type.
		e.planetType.value = (e.planetType.value + 1) % e.planetType.options.Count;
		// planetIndexType maps a dropdown position to the stored planet type, which is what the
		// planet is expected to carry after UpdatePlanet.
		int type = e.planetIndexType[e.planetType.value];
		e.UpdatePlanet();
		e.planetName.text = "Terra";
		// Each field is applied with its own UpdatePlanet call; a radius of 9 is expected to give
		// 9 module slots, and bonus amount 3 a metal bonus of 0.3.
		e.planetRadius.value = 9;
		e.UpdatePlanet();
		e.planetBonusType.value = 2;
		e.UpdatePlanet();
		e.planetBonusAmount.value = 3;
		e.UpdatePlanet();
		PlanetPoint planet = game.planets[0];
		Assert.Equal("Terra", planet.planetName);
		Assert.Equal(type, planet.planetType);
		Assert.Equal(9, planet.planetRadius);
		Assert.Equal(9, planet.modules);
		Assert.Equal(2, planet.bonusType);
		Assert.Equal(0.3f, planet.bonusMetal, 3);

		// A planet can be dragged to any point; it ends exactly at (1000, 1080).
		CtrlDrag(game, new Vector2(1070, 1000), new Vector2(1000, 1080));
		Assert.True(Vector2.Distance(new Vector2(1000, 1080), planet.centerPoint2) < 0.01f);

		e.AddMoon();
		e.AddPlanetAsteroids();
		Select(game, 1, 0);
		e.AddStarAsteroids();
		// One moon on planet 0 (type 1 on orbit type 2), an asteroid ring of 30 to 49 around the
		// planet (type 0 on orbit type 2) and a belt of 50 to 99 around star 0 (type 0 on orbit
		// type 1).
		Assert.Single(Debris(game, 1, 2, 0));
		int ring = Debris(game, 0, 2, 0).Count;
		Assert.InRange(ring, 30, 49);
		Assert.InRange(Debris(game, 0, 1, 0).Count, 50, 99);

		// A moon opens the moon section, 5, whose orbit speed slider writes straight to the debris
		// entry.
		Select(game, 5, Debris(game, 1, 2, 0)[0]);
		Assert.Equal(5, e.editorSection);
		e.moonOrbitSpeed.value = 0.05f;
		e.UpdateMoon();
		Assert.Equal(0.05f, game.debris[Debris(game, 1, 2, 0)[0]].orbitSpeed);
		e.DestroyDebris(false);
		Harness.Frames(1);
		Assert.Empty(Debris(game, 1, 2, 0));
		Select(game, 2, 0);
		// A new moon is added here so that DestroyPlanet later has a moon to take with it.
		e.AddMoon();

		// A ring asteroid opens the asteroid section, 6; SelectAsteroidRing switches to the whole
		// ring, section 7.
		Select(game, 5, Debris(game, 0, 2, 0)[0]);
		Assert.Equal(6, e.editorSection);
		e.SelectAsteroidRing();
		Harness.Frames(1);
		Assert.Equal(7, e.editorSection);
		// The ring count slider sets the exact size of the ring, here five fewer than it had.
		e.ringAsteroids.value = ring - 5;
		e.UpdateRing();
		Assert.Equal(ring - 5, Debris(game, 0, 2, 0).Count);
		e.DestroyRing(false);
		Harness.Frames(1);
		Assert.Empty(Debris(game, 0, 2, 0));

		Select(game, 2, 0);
		// Marking the planet destroyed is a flag on the planet; DestroyPlanet then removes it
		// along with its moon.
		e.planetDestroyed.isOn = true;
		e.UpdatePlanet();
		Assert.True(planet.destroyed);
		e.DestroyPlanet(false);
		Harness.Frames(1);
		Assert.Equal(0, game.planetCount);
		Assert.Empty(Debris(game, 1, 2, 0));
		NoExceptions();
	}

	[Fact]
	public void ModulesAndStarModulesAreEdited(){
		GameController game = StarWithPlanet(1);
		PanelEditor e = game.panelEditor;
		Select(game, 2, 0);
		// A planet owned by player 1 gets module type 1 in its first slot, and module 0 becomes
		// active.
		e.AddModule();
		PlanetPoint planet = game.planets[0];
		Assert.True(game.moduleActive[0]);
		Assert.Equal(1, planet.moduleType[0]);

		Select(game, 3, 0, 1);
		Assert.Equal(3, e.editorSection);
		// Module dropdown index 1 is stored as module type 2.
		e.moduleType.value = 1;
		e.UpdateModule();
		Assert.Equal(2, game.modules[0].moduleType);
		e.AddHarvester();
		Assert.Single(game.modules[0].harvesters);

		// MoveModule(1) moves the module to slot 1: the old slot is freed, a new module index 1 is
		// used, and the planet's slot types become 0 and 2.
		e.MoveModule(1);
		Harness.Frames(1);
		Assert.False(game.moduleActive[0]);
		Assert.True(game.moduleActive[1]);
		Assert.Equal(1, game.modules[1].moduleNumber);
		Assert.Equal(new[] { 0, 2 }, new[] { planet.moduleType[0], planet.moduleType[1] });

		Select(game, 3, 1, 1);
		// Level 2 with dropdown index 2 is stored as module type 8, on both the module and the
		// planet slot.
		e.moduleLevel.value = 2;
		e.moduleType.value = 2;
		e.UpdateModule();
		Assert.Equal(8, game.modules[1].moduleType);
		Assert.Equal(8, planet.moduleType[1]);
		e.DestroyModule(false);
		Harness.Frames(1);
		Assert.False(game.moduleActive[1]);
		Assert.Equal(0, planet.moduleType[1]);

		// The star module: built from the star module panel, then changed on the star page.
		Select(game, 1, 0, 1);
		// The star module is built through the game's build call, not the editor; selecting the
		// planet and then the star again makes the star page show the new module.
		game.BuildSolarModule(16);
		Select(game, 2, 0);
		Select(game, 1, 0, 1);
		Assert.Equal(1, game.stars[0].modules);
		// Star module dropdown index 2 is stored as type 18.
		e.smoduleType.value = 2;
		e.UpdateStar();
		Assert.Equal(18, game.stars[0].solarModule.moduleType);
		// Health is a fraction of its maximum, and build unit option 1 takes the first build unit
		// listed for type 18.
		e.smoduleHealth.value = 0.5f;
		e.smoduleBuildUnit.value = 1;
		e.UpdateStar();
		SolarModule solar = game.stars[0].solarModule;
		Assert.Equal(solar.healthMax / 2, solar.health, 3);
		Assert.Equal(game.moduleBuildUnits[18, 0], solar.buildUnit);
		e.DestroySolarModule(false);
		Harness.Frames(1);
		Assert.Equal(0, game.stars[0].modules);
		NoExceptions();
	}

	[Fact]
	public void UnitsAreEdited(){
		GameController game = StarWithPlanet(1);
		PanelEditor e = game.panelEditor;
		Mouse(game, 940, 940);
		// The unit is placed at the mouse for the star's owner, player 1, as that player's first
		// unit.
		e.AddUnit();
		Harness.Frames(1);
		Assert.Equal(1, game.playerUnitCount[1]);
		Assert.True(game.playerUnitActive[1, 0]);
		Select(game, 4, 0, 1);
		Assert.Equal(4, e.editorSection);
		// Unit dropdown indices are stored one higher: index 2 gives type 3 and index 5 gives type
		// 6.
		e.unitType.value = 2;
		e.UpdateUnit();
		Harness.Frames(1);
		Assert.Equal(3, game.playerUnits[1, 0].unitType);
		// A changed unit gets its new type's full shield.
		e.unitType.value = 5;
		e.UpdateUnit();
		Harness.Frames(1);
		Assert.Equal(game.unitShieldHealthMax[6], game.playerUnits[1, 0].shieldHealth);
		// Moving a unit to player 2 may give it a new index in that player's list, so it is found
		// again through the selection rather than by its old index.
		e.unitPlayer.value = 2;
		e.UpdateUnit();
		Assert.True(game.playerUnitActive[2, 0] || game.selectionPlayer == 2);
		int p = game.selectionPlayer;
		Unit unit = null;
		foreach (int u in game.selectionList) {
			unit = game.playerUnits[p, u];
		}
		Assert.Equal(2, unit.player);
		// Health 50 on the slider is a percentage: half of healthMax.
		e.unitHealth.value = 50;
		e.UpdateUnit();
		Assert.Equal(unit.healthMax / 2, unit.health, 3);
		e.unitBehavior.value = 2;
		e.UpdateUnit();
		e.unitFormation.value = 1;
		e.UpdateUnit();
		Assert.Equal(2, unit.behavior);
		Assert.Equal(1, unit.formation);

		// The unit is dragged to (960, 1060) within 1; ClearCommands then empties its targets and
		// resets its target type to 0.
		CtrlDrag(game, new Vector2(940, 940), new Vector2(960, 1060));
		Assert.True(Vector2.Distance(new Vector2(960, 1060), unit.centerPoint2) < 1f);
		e.ClearCommands();
		Assert.Empty(unit.targetList);
		Assert.Equal(0, unit.targetType);
		e.DestroyUnits(false);
		Harness.Frames(1);
		Assert.Equal(0, game.playerUnitCount[2]);
		NoExceptions();
	}

	[Fact]
	public void DebrisMinesAndTechCapsulesAreEdited(){
		GameController game = StarWithPlanet(1);
		PanelEditor e = game.panelEditor;
		// New debris is placed at the mouse and is expected to be of type 2.
		Mouse(game, 940, 1060);
		e.AddDebris();
		int d = e.i;
		Harness.Frames(1);
		Assert.True(game.debriActive[d] && game.debris[d].debriType == 2);
		Select(game, 5, d);
		// Debris of type 2 opens section 8, where the drift sliders write to driftX and driftY.
		Assert.Equal(8, e.editorSection);
		e.debrisVelocityX.value = 2;
		e.UpdateDebris();
		Assert.Equal(2, game.debris[d].driftX);
		// The drag starts at the debris's current centre, since debris placed by the editor need
		// not sit exactly under the mouse.
		CtrlDrag(game, game.debris[d].centerPoint2, new Vector2(1060, 940));
		Assert.True(Vector2.Distance(new Vector2(1060, 940), game.debris[d].centerPoint2) < 1f);
		e.DestroyDebris(false);
		Harness.Frames(1);
		Assert.False(game.debriActive[d]);

		Mouse(game, 940, 940);
		e.AddMine();
		Harness.Frames(1);
		GameObject[] mines = GameObject.FindGameObjectsWithTag("Projectile");
		Assert.Single(mines);
		// A mine is a Projectile with weapon type 10; ClearMines removes every one while a star is
		// selected.
		Assert.Equal(10, mines[0].GetComponent<Projectile>().weaponType);
		Select(game, 1, 0);
		e.ClearMines(false);
		Harness.Frames(1);
		Assert.Empty(GameObject.FindGameObjectsWithTag("Projectile"));

		Mouse(game, 1040, 940);
		e.AddTech();
		Harness.Frames(1);
		Assert.Single(game.techCapsules);
		// Tech capsules are selected with type 11 and open section 10; dropdown index 4 is stored
		// as tech type 5.
		Select(game, 11, 0);
		Assert.Equal(10, e.editorSection);
		e.techTechType.value = 4;
		e.techCollected.isOn = true;
		e.UpdateTech();
		Assert.Equal(5, game.techCapsules[0].techType);
		Assert.True(game.techCapsules[0].collected);
		CtrlDrag(game, new Vector2(1040, 940), new Vector2(1050, 1050));
		Assert.True(Vector2.Distance(new Vector2(1050, 1050), game.techCapsules[0].centerPoint2) < 1f);
		e.DestroyTech(false);
		Harness.Frames(1);
		Assert.Empty(game.techCapsules);
		NoExceptions();
	}

	[Fact]
	public void ThePlayerPageSetsResourcesAISettingsUpgradesColourAndUnits(){
		GameController game = StarWithPlanet(1);
		PanelEditor e = game.panelEditor;
		// SelectPlayer opens the player section, 9, for player 2.
		e.SelectPlayer(2);
		Harness.Frames(1);
		Assert.Equal(9, e.editorSection);
		// The base storage sliders are applied first so the metal and research sliders have room
		// for 100 and 50 before the second UpdatePlayer.
		e.playerBaseMetalStorage.value = 10;
		e.playerBaseResearchStorage.value = 4;
		e.UpdatePlayer();
		e.playerMetal.value = 100;
		e.playerResearch.value = 50;
		e.playerBaseCommand.value = 150;
		e.playerAggressiveness.value = 80;
		e.playerUpgradeMax[6].text = "5";
		e.playerUpgradeLevel[6].text = "3";
		e.playerColorR.value = 255;
		e.playerUnit[2].isOn = false;
		e.UpdatePlayer();
		// Storage slider step 10 gives 5000 metal storage and step 4 gives 100 research storage.
		Assert.Equal(5000, game.playerMetalStorageStart[2]);
		Assert.Equal(100, game.playerMetal[2]);
		Assert.Equal(100, game.playerResearchStorageStart[2]);
		Assert.Equal(50, game.playerResearch[2]);
		Assert.Equal(150, game.playerSupplyMaxStart[2]);
		Assert.Equal(80, game.playerAIAggressiveness[2]);
		Assert.Equal(5, game.upgradeMaxLevel[6, 2]);
		Assert.Equal(3, game.upgradeLevel[6, 2]);
		// A red channel of 255 maps to 1 in the stored colour.
		Assert.Equal(1f, game.color[2].r);
		Assert.False(game.unitBuildable[2, 2]);

		// A level above its maximum (9 over 5) is not applied and the level stays 3; a maximum of
		// 7 for upgrade 1 is not applied either.
		e.playerUpgradeLevel[6].text = "9";
		e.playerUpgradeMax[1].text = "7";
		e.UpdatePlayer();
		Assert.Equal(3, game.upgradeLevel[6, 2]);
		Assert.NotEqual(7, game.upgradeMaxLevel[1, 2]);
		NoExceptions();
	}

	// The research slider's cap grows with the research storage upgrade (9), not 7.
	[Fact]
	public void TheResearchCapFollowsTheResearchStorageUpgrade(){
		GameController game = StarWithPlanet(1);
		PanelEditor e = game.panelEditor;
		e.SelectPlayer(1);
		Harness.Frames(1);
		e.playerUpgradeMax[9].text = "5";
		e.playerUpgradeLevel[9].text = "2";
		e.playerUpgradeLevel[7].text = "0";
		e.UpdatePlayer();
		// With research storage S and upgrade 9 at level 2 the cap is S * (1 + 2 *
		// upgradeBenefit[9]); level 0 of upgrade 7 makes sure that upgrade adds nothing.
		Assert.Equal(game.playerResearchStorage[1] * (1 + 2 * game.upgradeBenefit[9]), e.playerResearch.maxValue, 3);
	}

	[Fact]
	public void TheEventsEditorAddsChangesCopiesMovesAndRemoves(){
		GameController game = StarWithPlanet(1);
		PanelEditor e = game.panelEditor;
		e.ShowEventEditor();
		Assert.True(e.panelEvents.activeSelf);
		int events = game.events.Count;
		e.AddEvent();
		Assert.Equal(events + 1, game.events.Count);
		// AddEvent appends the event and makes it current, so its index is the old count.
		Assert.Equal(events, e.currentEvent);
		e.eventName.text = "Ambush";
		e.UpdateEvent();
		Event ev = game.events[events];
		Assert.Equal("Ambush", ev.eventName);

		// One element of every kind the tables hold, added and then given its type in the list.
		int kinds = 0;
		// Every element of type Trigger or Action in the game's tables is added once, triggers
		// first, in table order.
		foreach (string type in new[] { "Trigger", "Action" }) {
			for (int id = 0; id < game.elementName.Length; id++) {
				if (game.elementType[id] != type) {
					continue;
				}
				e.AddElement(type);
				// The new element's type is picked by name; a name missing from the list gives
				// FindIndex -1, which the Dropdown clamps to 0, and the name check below then
				// fails.
				e.elementDropdown.value = e.elementDropdown.options.FindIndex(o => o.text == game.elementName[id]);
				e.ChangeElementType();
				Assert.Equal(game.elementName[id], ev.elements[kinds].elementName);
				kinds++;
			}
		}
		Assert.Equal(kinds, ev.elements.Count);
		// The editor keeps one button per element, so both counts match.
		Assert.Equal(kinds, e.buttons.Length);

		// Each kind of field is read back into the element.
		foreach (string kind in new[] { "I", "F", "S", "V", "B" }) {
			// For each field kind the first element whose type string holds that letter is used;
			// the slot is taken from elementVarIndex at the position of that letter in the type
			// string.
			int k = ev.elements.FindIndex(el => game.elementVarType[el.elementID].Contains(kind));
			int slot = game.elementVarIndex[ev.elements[k].elementID][game.elementVarType[ev.elements[k].elementID].IndexOf(kind)];
			e.SelectElement(k);
			// All field inputs of the slot are filled, but only the one of the chosen kind is
			// checked; the bool is flipped from its stored value so a read back is visible.
			e.varInt[slot].text = "7";
			e.varFloat[slot].text = "2.5";
			e.varString[slot].text = "Hello";
			e.varVector2X[slot].text = "3";
			e.varVector2Y[slot].text = "4";
			e.varBool[slot].isOn = !ev.elements[k].vBool[slot];
			bool flipped = e.varBool[slot].isOn;
			e.UpdateElement();
			Element el = ev.elements[k];
			Assert.True(kind == "I" ? el.vInt[slot] == 7 : kind == "F" ? el.vFloat[slot] == 2.5f : kind == "S" ? el.vString[slot] == "Hello"
				: kind == "V" ? el.vVector2[slot] == new Vector2(3, 4) : el.vBool[slot] == flipped, kind);
		}

		e.SelectElement(1);
		Element second = ev.elements[1];
		// Moving element 1 up one place puts the same object at index 0 and keeps it selected.
		e.MoveElement(-1);
		Assert.Same(second, ev.elements[0]);
		Assert.Equal(0, e.currentElement);
		// CopyElement appends a copy of the selected element at the end; RemoveElement then
		// removes one, bringing the count back.
		e.CopyElement();
		Assert.Equal(kinds + 1, ev.elements.Count);
		Assert.Equal(second.elementID, ev.elements[kinds].elementID);
		e.RemoveElement(false);
		Assert.Equal(kinds, ev.elements.Count);

		// CopyEvent keeps the name and every element of the current event and adds it after it;
		// RemoveEvent deletes that copy.
		e.CopyEvent();
		Assert.Equal(events + 2, game.events.Count);
		Assert.Equal("Ambush", game.events[events + 1].eventName);
		Assert.Equal(kinds, game.events[events + 1].elements.Count);
		e.RemoveEvent(false);
		Assert.Equal(events + 1, game.events.Count);

		// Removing event 0 is refused and the count stays the same.
		e.UpdateEventEditor(0);
		e.RemoveEvent(false);
		Assert.Equal(events + 1, game.events.Count);
		e.UpdateEventEditor(1);
		ev.complete = true;
		// ResetEvents clears the complete flag of every event; ResetObjectives leaves event 0 with
		// the two elements listed in the assertion.
		e.ResetEvents(false);
		Assert.False(ev.complete);
		e.ResetObjectives(false);
		Assert.Equal(new[] { 43, 202 }, game.events[0].elements.ConvertAll(el => el.elementID).ToArray());
		Harness.Frames(1);
		NoExceptions();
	}

	[Fact]
	public void ASavedMapOpensAgainWithEverythingInPlace(){
		GameController game = StarWithPlanet(1);
		PanelEditor e = game.panelEditor;
		AddStar(game, 400, 400);
		Select(game, 2, 0);
		e.AddModule();
		e.AddMoon();
		Mouse(game, 940, 940);
		e.AddUnit();
		Mouse(game, 1040, 940);
		e.AddTech();
		e.ShowEventEditor();
		e.AddEvent();
		e.eventName.text = "Ambush";
		e.UpdateEvent();
		e.AddElement("Action");
		Harness.Frames(1);
		// SaveGame writes the map under its save name into the editor levels folder.
		game.panelMenu.SaveGame(false);
		Assert.True(File.Exists(FileManager.BuildLevelFilePath(FileManager.GetFolderEditorLevels(), "Test Map")));

		PersistData persist = Harness.Persist;
		// Level -1 with type Editor loads the saved map by name instead of making a new one, and
		// levelEdit reopens it in edit mode.
		persist.level = -1;
		persist.saveName = "Test Map";
		persist.levelType = "Editor";
		persist.levelEdit = true;
		UnityEngine.SceneManagement.SceneManager.LoadScene("Level");
		Harness.Frames(2);
		GameController again = Harness.Get<GameController>();
		// A new GameController shows the scene was loaded again, so every count below comes from
		// the file.
		Assert.NotSame(game, again);
		Assert.True(again.editMode && again.panelEditor.gameObject.activeSelf);
		Assert.Equal(2, again.starCount);
		Assert.Equal(1, again.planetCount);
		Assert.Equal(1, again.stars[0].player);
		Assert.True(again.moduleActive[0]);
		Assert.Single(Debris(again, 1, 2, 0));
		Assert.Equal(1, again.playerUnitCount[1]);
		Assert.Single(again.techCapsules);
		Assert.Equal("Ambush", again.events[again.events.Count - 1].eventName);
		Assert.Single(again.events[again.events.Count - 1].elements);
		NoExceptions();
	}

	[Fact]
	public void HelpPagesTurnAndWrap(){
		GameController game = NewMap(false);
		PanelEditor e = game.panelEditor;
		Assert.Equal(game.editorHelp[0][0], e.helpText[0].text);
		// Help pages wrap both ways: back one from page 0 reaches the last page and forward one
		// from the last reaches page 0.
		e.SetHelpPage(1);
		Assert.Equal(game.editorHelp[0][1], e.helpText[0].text);
		e.SetHelpPage(-1);
		e.SetHelpPage(-1);
		Assert.Equal(game.editorHelp[0][game.editorHelp[0].Count - 1], e.helpText[0].text);
		e.SetHelpPage(1);
		Assert.Equal(game.editorHelp[0][0], e.helpText[0].text);
		// The editor help has eleven sections, each with at least one page.
		for (int s = 0; s < 11; s++) {
			Assert.NotEmpty(game.editorHelp[s]);
		}
	}

	[Fact]
	public void TheVerificationDialogAsksBeforeDeleting(){
		GameController game = NewMap(false);
		PanelEditor e = game.panelEditor;
		AddStar(game, 400, 400);
		AddStar(game, 1400, 1400);
		// NewMap, unlike PlainMap, leaves verification on, so DestroyStar opens a dialog named for
		// the action instead of deleting.
		Assert.True(game.editorVerifyActions);
		e.DestroyStar(false);
		Assert.True(e.verificationPanel.activeSelf);
		Assert.Equal("Destroy Star", e.verificationType);
		e.SetVerification("Cancel");
		Assert.False(e.verificationPanel.activeSelf);
		Assert.Equal(2, game.starCount);
		Select(game, 1, 0);
		e.DestroyStar(false);
		// Pressing Return over two frames confirms the open dialog, so the selected star is
		// deleted.
		Input.SetKey(KeyCode.Return, true);
		Harness.Frames(1);
		Input.SetKey(KeyCode.Return, false);
		Harness.Frames(1);
		Assert.False(e.verificationPanel.activeSelf);
		Assert.Equal(1, game.starCount);
		NoExceptions();
	}

	// The last tech option (unit 0, the harvester) is stored as tech type 0.
	[Fact]
	public void TheLastTechOptionStoresUnitZero(){
		GameController game = StarWithPlanet(1);
		PanelEditor e = game.panelEditor;
		Mouse(game, 1040, 940);
		e.AddTech();
		Select(game, 11, 0);
		// Option 15 is stored as tech type 0, and the dropdown keeps showing 15; the Dropdown
		// clamps to its options, so the list has at least 16 entries.
		e.techTechType.value = 15;
		e.UpdateTech();
		Assert.Equal(0, game.techCapsules[0].techType);
		Assert.Equal(15, e.techTechType.value);
	}

	// On a full planet the search for a free slot ends.
	[Fact]
	public void MovingAModuleOnAFullPlanetEnds(){
		GameController game = StarWithPlanet(1);
		PanelEditor e = game.panelEditor;
		Select(game, 2, 0);
		// One AddModule per slot fills the planet, leaving MoveModule no free slot.
		for (int k = 0; k < game.planets[0].modules; k++) {
			e.AddModule();
		}
		Select(game, 3, 0, 1);
		// Wait returns false after five seconds if MoveModule never returns, which fails the
		// assertion; the module then stays in slot 0.
		Assert.True(Task.Run(() => e.MoveModule(1)).Wait(5000));
		Assert.Equal("No free module slots are available", e.errorText.text);
		Assert.Equal(0, game.modules[0].moduleNumber);
	}

	// At the unit cap no harvester is added, and filling a refinery ends.
	[Fact]
	public void HarvestersAtTheUnitCapAreNotAdded(){
		GameController game = StarWithPlanet(1);
		PanelEditor e = game.panelEditor;
		Select(game, 2, 0);
		e.AddModule();
		Select(game, 3, 0, 1);
		e.moduleType.value = 1;
		e.UpdateModule();
		Mouse(game, 940, 940);
		// Units are added until the player reaches unitMax; AddUnit is expected to grow the count
		// each time or this loop would not end.
		while (game.playerUnitCount[1] < game.unitMax) {
			e.AddUnit();
		}
		e.AddHarvester();
		Assert.Empty(game.modules[0].harvesters);
		// The five second wait catches an AddAllHarvesters call that never returns at the cap.
		Assert.True(Task.Run(() => e.AddAllHarvesters(0)).Wait(5000));
		Assert.Empty(game.modules[0].harvesters);
	}

	// Moving a star moves only the tech capsules in it.
	[Fact]
	public void MovingAStarMovesOnlyItsCapsules(){
		GameController game = PlainMap();
		PanelEditor e = game.panelEditor;
		int a = AddStar(game, 400, 400);
		AddStar(game, 1400, 1400);
		Mouse(game, 450, 400);
		e.AddTech();
		Mouse(game, 1450, 1400);
		e.AddTech();
		Select(game, 1, a);
		CtrlDrag(game, new Vector2(400, 400), new Vector2(600, 400));
		// The capsule 50 east of star a follows it to (650, 400); the one at the other star stays
		// where it was.
		Assert.True(Vector2.Distance(new Vector2(650, 400), game.techCapsules[0].centerPoint2) < 0.01f);
		Assert.True(Vector2.Distance(new Vector2(1450, 1400), game.techCapsules[1].centerPoint2) < 0.01f);
	}

	// An asteroid orbiting a star is measured from that star, not from a planet.
	[Fact]
	public void AnAsteroidOrbitingAStarIsCheckedAgainstTheStar(){
		GameController game = StarWithPlanet(1);
		PanelEditor e = game.panelEditor;
		Select(game, 1, 0);
		e.AddStarAsteroids();
		int d = Debris(game, 0, 1, 0)[0];
		Select(game, 5, d);
		Assert.Equal(6, e.editorSection);
		float orbit = game.debris[d].orbitDistance;
		// An orbit just 0.5 outside the star's radius is refused: the distance stays as it was and
		// the error names the star.
		e.asteroidOrbitDistance.value = game.stars[0].starRadius + 0.5f;
		e.UpdateAsteroid();
		Assert.Equal(orbit, game.debris[d].orbitDistance);
		Assert.Equal("Asteroid would be too close to the star", e.errorText.text);
	}

	// Leaving edit mode keeps a planet that is not destroyed selected.
	[Fact]
	public void LeavingEditModeKeepsASelectedPlanet(){
		GameController game = StarWithPlanet(1);
		Select(game, 2, 0);
		game.panelMenu.ToggleEditMode();
		Harness.Frames(1);
		Assert.False(game.editMode);
		Assert.Contains(0, game.selectionList);
		// The planet stays in the selection after leaving edit mode and keeps its selection box.
		Assert.NotNull(game.planets[0].selectionBox);
		NoExceptions();
	}

	// Thinning a ring can remove the last listed asteroid too.
	[Fact]
	public void ThinningARingCanRemoveItsLastAsteroid(){
		GameController game = StarWithPlanet(1);
		PanelEditor e = game.panelEditor;
		Select(game, 2, 0);
		e.AddPlanetAsteroids();
		Select(game, 5, Debris(game, 0, 2, 0)[0]);
		e.SelectAsteroidRing();
		Harness.Frames(1);
		int last = -1;
		// The loop keeps the last entry of the ring's selection, the asteroid listed last.
		foreach (int k in game.selectionList) {
			last = k;
		}
		// A fixed random seed makes the same asteroids go each run, so the last one is removed
		// when the ring shrinks to one.
		Random.InitState(1);
		e.ringAsteroids.value = 1;
		e.UpdateRing();
		Assert.Single(Debris(game, 0, 2, 0));
		Assert.False(game.debriActive[last]);
		NoExceptions();
	}

	// After a removal, or once another event is shown, no element is selected: copy and remove
	// refuse until one is picked again.
	[Fact]
	public void CopyAndRemoveNeedASelectedElement(){
		GameController game = PlainMap();
		PanelEditor e = game.panelEditor;
		e.ShowEventEditor();
		e.AddEvent();
		int empty = e.currentEvent;
		e.AddEvent();
		e.AddElement("Trigger");
		e.AddElement("Action");
		// The first removal clears the selection, so the second is refused and one element
		// remains.
		e.RemoveElement(false);
		e.RemoveElement(false);
		Assert.Single(game.events[e.currentEvent].elements);
		e.SelectElement(0);
		// Showing another event clears the selected element, so CopyElement and RemoveElement do
		// nothing on the empty event and the dialog shows an Error.
		e.ShowEvent(empty);
		e.CopyElement();
		e.RemoveElement(false);
		Assert.Empty(game.events[empty].elements);
		Assert.Equal("Error", e.verificationType);
		NoExceptions();
	}

	// Removing a star renumbers a ship two stars above it once: its order to the removed star
	// becomes a hold in its own star.
	[Fact]
	public void RemovingAStarLeavesAHigherShipHoldingInItsOwnStar(){
		GameController game = PlainMap();
		PanelEditor e = game.panelEditor;
		int a = AddStar(game, 400, 1000);
		AddStar(game, 1000, 1000);
		AddStar(game, 1600, 1000);
		// The third star is still selected from AddStar, so player 1 owns it; lanes then join it
		// to the middle star and the middle star to star a.
		e.starPlayer.value = 1;
		e.UpdateStar();
		game.ClearUnitSelection();
		Harness.Frames(1);
		CtrlDrag(game, new Vector2(1600, 1000), new Vector2(1000, 1000));
		CtrlDrag(game, new Vector2(1000, 1000), new Vector2(400, 1000));
		Mouse(game, 1630, 1000);
		e.AddUnit();
		Harness.Frames(1);
		// lastUnitAdded gives the index of the unit just placed at (1630, 1000), inside the third
		// star.
		Unit unit = game.playerUnits[1, game.lastUnitAdded[1]];
		Select(game, 4, unit.unitID, 1);
		Mouse(game, 420, 1000);
		// A right click at (420, 1000) orders the selected unit to star a, which
		// targetCoordsLastMove.z then records.
		Input.SetMouseButton(1, true);
		Harness.Frames(1);
		Input.SetMouseButton(1, false);
		Harness.Frames(1);
		Assert.Equal(a, (int)unit.targetCoordsLastMove.z);
		Select(game, 1, a);
		e.DestroyStar(false);
		Harness.Frames(1);
		// Removing star 0 shifts the unit's star from 2 to 1; its orders to the removed star
		// become orders to star 1.
		Assert.Equal(1, unit.starNumber);
		Assert.Equal(new[] { 1f, 1f, 1f }, new[] { unit.targetCoords.z, unit.targetCoordsLastMove.z, unit.targetList[0].z });
		NoExceptions();
	}

	// A new planet or new debris becomes the selection and its page opens, as a new star does.
	[Fact]
	public void ANewPlanetOrDebrisIsSelected(){
		GameController game = StarWithPlanet(1);
		PanelEditor e = game.panelEditor;
		// StarWithPlanet leaves the new planet selected with the planet section open.
		Assert.Equal(2, e.editorSection);
		Assert.Contains(0, game.selectionList);
		Mouse(game, 940, 1060);
		e.AddDebris();
		Harness.Frames(1);
		Assert.Equal(8, e.editorSection);
		Assert.Contains(game.lastDebriAdded, game.selectionList);
	}

	// A refused growth keeps the planet's radius, and its slots follow that radius.
	[Fact]
	public void ARefusedGrowthKeepsThePlanetsSlots(){
		GameController game = StarWithPlanet(1);
		PanelEditor e = game.panelEditor;
		e.planetRadius.value = 3;
		e.UpdatePlanet();
		Random.InitState(1);
		e.AddMoon();
		Harness.Frames(1);
		// Setting the radius to the moon's orbit distance is refused; the module count stays at 3
		// from the radius set earlier.
		e.planetRadius.value = game.debris[Debris(game, 1, 2, 0)[0]].orbitDistance;
		e.UpdatePlanet();
		Assert.Equal("Planet would be too close to an asteroid or moon orbiting the planet", e.errorText.text);
		Assert.Equal(3, game.planets[0].modules);
	}

	// A star ring shown after a planet ring keeps its asteroid count above 200 and its
	// metal above 5000, and an untouched update leaves the ring as it is.
	[Fact]
	public void AStarRingShownAfterAPlanetRingKeepsItsValues(){
		GameController game = StarWithPlanet(1);
		PanelEditor e = game.panelEditor;
		Random.InitState(1);
		Select(game, 2, 0);
		e.AddPlanetAsteroids();
		Select(game, 1, 0);
		e.AddStarAsteroids();
		Select(game, 5, Debris(game, 0, 1, 0)[0]);
		e.SelectAsteroidRing();
		Harness.Frames(1);
		// The Slider clamps its value whenever maxValue changes, so if the planet ring page set a
		// lower maximum, showing the star ring again would cut 300 asteroids and 8000 metal; the
		// assertions check both survive.
		e.ringAsteroids.value = 300;
		e.UpdateRing();
		e.ringMetal.value = 8000;
		e.UpdateRing();
		Harness.Frames(1);
		Assert.Equal(300, Debris(game, 0, 1, 0).Count);
		Select(game, 5, Debris(game, 0, 2, 0)[0]);
		e.SelectAsteroidRing();
		Harness.Frames(1);
		Select(game, 5, Debris(game, 0, 1, 0)[0]);
		e.SelectAsteroidRing();
		Harness.Frames(1);
		Assert.Equal(300, e.ringAsteroids.value);
		Assert.Equal(8000, e.ringMetal.value, 0);
		// Updating with untouched controls keeps the ring at 300.
		e.UpdateRing();
		Harness.Frames(1);
		Assert.Equal(300, Debris(game, 0, 1, 0).Count);
		NoExceptions();
	}

	// A player's metal, research and AI time are shown in full after a player with
	// smaller maxima was shown.
	[Fact]
	public void APlayerShownAfterAnotherKeepsItsMetalResearchAndAITime(){
		GameController game = StarWithPlanet(1);
		PanelEditor e = game.panelEditor;
		e.SelectPlayer(2);
		Harness.Frames(1);
		e.playerBaseMetalStorage.value = 10;
		e.playerBaseResearchStorage.value = 8;
		e.playerProcessingFrequency.value = 40;
		e.UpdatePlayer();
		Harness.Frames(1);
		// Player 2's larger storage and frequency allow these values; player 1 is then given
		// smaller limits.
		e.playerMetal.value = 4000;
		e.playerResearch.value = 150;
		e.playerProcessingTimeRemaining.value = 30;
		e.UpdatePlayer();
		e.SelectPlayer(1);
		Harness.Frames(1);
		e.playerBaseResearchStorage.value = 4;
		e.playerProcessingFrequency.value = 10;
		e.UpdatePlayer();
		Harness.Frames(1);
		e.SelectPlayer(2);
		Harness.Frames(1);
		// A Slider lowered to player 1's maximum would clamp a larger value, so player 2's values
		// are checked after its page is shown again.
		Assert.Equal(4000, e.playerMetal.value);
		Assert.Equal(150, e.playerResearch.value);
		Assert.Equal(30, e.playerProcessingTimeRemaining.value);
		NoExceptions();
	}

	// More maps in the folder than the editor grid has cells (49). The one left over
	// gets no cell and is kept out of the grid and the list; the others show.
	[Fact]
	public void MapsBeyondTheGridsCellsAreLeftOut(){
		Harness.Start();
		// A campaign level file is copied fifty times into the editor levels folder, one more than
		// the grid's 49 cells.
		string level = File.ReadAllText(Path.Combine(EngineHost.ResourcesRoot, "Campaign0", "Level 1.xml"));
		for (int k = 0; k < 50; k++) {
			File.WriteAllText(FileManager.BuildLevelFilePath(FileManager.GetFolderEditorLevels(), "Map " + k), level);
		}
		Harness.Frames(2);
		Harness.Get<MenuMain>().ShowMenu(3);
		Harness.Frames(1);
		MenuEditor me = Harness.Get<MenuEditor>();
		// Names and positions are listed in step, and exactly 49 entries are valid and get a
		// button.
		Assert.Equal(me.levelName.Count, me.levelX.Count);
		Assert.Equal(49, me.levelValid.FindAll(v => v).Count);
		Assert.Equal(49, me.levelListContainer.GetComponentsInChildren<LevelButton>().Length);
		NoExceptions();
	}
}
