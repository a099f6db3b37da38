/*
 * Plays campaign level 1 through simulated mouse, keyboard and panel calls and checks the state
 * GameController is left in. World points are turned into screen points with Harness.Px before
 * Input's mouse state is set. Press runs one frame with a button down and Release two with it up,
 * so a click takes three frames. Ship places units through the editor's AddUnit at the pointer and
 * finds them through lastUnitAdded for the nearest star's owner. The asserts read selectionType as
 * 2 for planets, 3 for modules, 4 for ships and 0 for none.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The player's input on campaign level 1: selection, orders, control groups, rally
/// points, abilities, building from the panels, the star icons, the battle alert and the camera.
/// Star 0 (at 300,500) and its planets 0 and 1 are player 1's; star 2 is player 2's.
/// </summary>
public class InputTests {

	static GameController Level(){
		// Each test loads level 1 anew, with a fresh Home folder and engine state.
		return Harness.Campaign(1);
	}

	static Vector3 Px(Vector3 world){
		return Harness.Px(world);
	}

	static void Press(int button, Vector3 screen){
		Input.mousePosition = screen;
		Input.SetMouseButton(button, true);
		// One frame with the button down lets the press be seen before any release.
		Harness.Frames(1);
	}

	static void Release(int button, Vector3 screen){
		Input.mousePosition = screen;
		Input.SetMouseButton(button, false);
		// The panels update before GameController, so they show a selection a frame later.
		Harness.Frames(2);
	}

	static void Click(int button, Vector3 world){
		Press(button, Px(world));
		Release(button, Px(world));
	}

	/// <summary>
	/// The extra frame at the target with the button still held lets the drag box form before
	/// Release ends it.
	/// </summary>
	static void Drag(Vector3 fromWorld, Vector3 toWorld){
		Press(0, Px(fromWorld));
		Input.mousePosition = Px(toWorld);
		Harness.Frames(1);
		Release(0, Px(toWorld));
	}

	/// <summary>
	/// The key is down for exactly one frame; its release is seen only in the next frame the caller
	/// runs.
	/// </summary>
	static void Key(KeyCode key){
		Input.SetKey(key, true);
		Harness.Frames(1);
		Input.SetKey(key, false);
	}

	// A ship of the type added where the editor adds one: at the pointer, for the star's owner.
	static Unit Ship(GameController g, int type, float x, float y){
		// AddUnit places at the pointer, so the mouse is moved first; the owner is then found from
		// the nearest star.
		Input.mousePosition = Px(new Vector3(x, y, 0));
		g.editorNewUnitType = type;
		g.panelEditor.AddUnit();
		Harness.Frames(1);
		int p = g.stars[g.GetClosestStar(new Vector2(x, y))].player;
		// lastUnitAdded[p] indexes playerUnits for that owner, giving the Unit just made.
		return g.playerUnits[p, g.lastUnitAdded[p]];
	}

	/// <summary>
	/// Building a type-2 module on a selected planet raises metal usage at once and spends metal,
	/// finishes after 24 to 26 s, and adds its first harvester within 12 s after that.
	/// </summary>
	[Fact]
	public void APlanetSelectedBuildsAModuleThatPaysAsItBuildsAndMakesShips(){
		GameController g = Level();
		PanelModule panel = Harness.Get<PanelModule>();
		PlanetPoint planet = g.planets[1];
		Click(0, planet.centerPoint2);
		Assert.Equal(2, g.selectionType);
		Assert.Equal(new[] { 1 }, g.selectionList);
		Assert.NotNull(planet.selectionBox);
		Assert.True(panel.unitUpgrade1[2].gameObject.activeSelf);

		float usage = g.playerMetalUsage[1], metal = g.playerMetal[1];
		panel.BuildModule(2);
		Module refinery = planet.module[0].GetComponent<Module>();
		Assert.Equal(2, refinery.moduleType);
		Assert.Equal(1, planet.moduleCount);
		// Usage rises by 150 / 25 = 6 as soon as the module is placed.
		Assert.Equal(usage + 150f / 25f, g.playerMetalUsage[1], 3);
		Harness.Frames(1);
		Assert.True(g.playerMetal[1] < metal);

		// 48 frames of 0.5 s are 24 s, still unbuilt; 4 more reach 26 s and it is built; 24 more
		// (12 s) bring one harvester.
		Harness.Frames(48, 0.5f);
		Assert.False(refinery.built);
		Assert.Empty(refinery.harvesters);
		Harness.Frames(4, 0.5f);
		Assert.True(refinery.built);
		Harness.Frames(24, 0.5f);
		Assert.Single(refinery.harvesters);
		Assert.Equal(0, EngineHost.ExceptionCount);
	}

	/// <summary>
	/// Ships are picked by click and by drag box, move near a right-clicked empty point, and a
	/// right click on an enemy module sends them lane by lane to attack it.
	/// </summary>
	[Fact]
	public void ShipsSelectedByClickAndByBoxMoveToTheRightClickedPoint(){
		GameController g = Level();
		Unit a = Ship(g, 1, 290, 600), b = Ship(g, 1, 300, 600), c = Ship(g, 2, 310, 600);
		Click(0, a.centerPoint2);
		Assert.Equal(4, g.selectionType);
		Assert.Equal(new[] { a.unitID }, g.selectionList);
		Assert.NotNull(a.selectionBox);

		// The box from (280, 590) to (320, 610) covers all three ships at y 600 with x 290 to 310.
		Drag(new Vector3(280, 590, 0), new Vector3(320, 610, 0));
		Assert.Equal(new[] { a.unitID, b.unitID, c.unitID }.OrderBy(i => i), g.selectionList.OrderBy(i => i));
		Assert.False(g.dragBoxActive);

		Vector3 point = new Vector3(300, 420, 0);
		// A right click on open space shows a single green move cursor; 40 frames of 0.5 s give 20
		// s to arrive within 20 units.
		Click(1, point);
		MoveCursor cursor = g.canvasUnitIcons.GetComponentsInChildren<MoveCursor>().Single();
		Assert.Equal(Color.green, cursor.image.color);
		Harness.Frames(40, 0.5f);
		foreach (Unit u in new[] { a, b, c }) {
			Assert.True(Vector2.Distance(u.centerPoint2, point) < 20, u.centerPoint2.ToString());
		}

		// An enemy module two lanes away: the ships travel the lanes and attack it there. The first
		// is made to last the way.
		a.healthMax = a.health = 1e6f;
		Module module = g.modules.First(m => m != null && m.starNumber == 2);
		Click(1, module.transform.position);
		Assert.Contains(g.canvasUnitIcons.GetComponentsInChildren<MoveCursor>(), m => m.image.color == Color.red);
		Harness.Frames(140, 0.5f);
		// targetID uses the same flat index as the modules array: moduleNumber + planetNumber *
		// moduleMax.
		Assert.True(a.starNumber == 2 && a.targetType == 2 && a.targetID == module.moduleNumber + module.planetNumber * g.moduleMax && a.targetPlayer == 2 && a.targetSpecific);
		Assert.True(module.health < module.healthMax);
		Assert.Equal(0, EngineHost.ExceptionCount);
	}

	/// <summary>
	/// Ctrl with a digit stores the selected ships in unitGroups; clicking empty space clears the
	/// selection and the digit alone brings the group back.
	/// </summary>
	[Fact]
	public void AControlGroupIsStoredWithCtrlAndRecalledWithItsDigit(){
		GameController g = Level();
		Unit a = Ship(g, 1, 290, 600), b = Ship(g, 1, 310, 600);
		Drag(new Vector3(280, 590, 0), new Vector3(320, 610, 0));
		Input.SetKey(KeyCode.LeftControl, true);
		Key(KeyCode.Alpha1);
		Input.SetKey(KeyCode.LeftControl, false);
		Assert.Equal(new[] { a.unitID, b.unitID }.OrderBy(i => i), g.unitGroups[1, 1].OrderBy(i => i));

		Click(0, new Vector3(300, 650, 0));
		Assert.Equal(0, g.selectionType);
		Assert.Empty(g.selectionList);
		Key(KeyCode.Alpha1);
		Assert.Equal(4, g.selectionType);
		Assert.Equal(g.unitGroups[1, 1].OrderBy(i => i), g.selectionList.OrderBy(i => i));
		Assert.NotNull(b.selectionBox);
	}

	/// <summary>
	/// With the factory selected, SetRallyPoint arms placement and the next left click sets the
	/// point and its star instead of selecting.
	/// </summary>
	[Fact]
	public void ARallyPointSendsTheFactorysNewShipsThere(){
		GameController g = Level();
		Module factory = g.modules[2];
		Click(0, factory.transform.position);
		Assert.Equal(3, g.selectionType);
		Assert.Equal(new[] { 2 }, g.selectionList);
		Harness.Get<PanelModule>().SetRallyPoint();
		Harness.Frames(1);
		Assert.True(g.rallyPointIcon.gameObject.activeSelf);

		Vector3 point = new Vector3(250, 420, 0);
		Click(0, point);
		Assert.False(g.settingRallyPoint);
		Assert.Equal(point, factory.rallyPoint);
		Assert.Equal(0, factory.rallyStar);
		Harness.Frames(20, 0.5f);
		Unit ship = Enumerable.Range(0, g.unitMax).Where(k => g.playerUnitActive[1, k] && g.playerUnits[1, k].unitType == 1).Select(k => g.playerUnits[1, k]).First();
		// The first type-1 ship of player 1 must head within 15 units of the rally point after 10
		// s.
		Assert.True(Vector2.Distance(ship.targetCoordsLastMove, point) <= 15);
		Assert.Equal(0, EngineHost.ExceptionCount);
	}

	/// <summary>
	/// The cooldown is cleared so the ability button is enabled; once armed, a left click fires it,
	/// sets settingAbility back to 0, restarts the cooldown and leaves one projectile.
	/// </summary>
	[Fact]
	public void AShipsAbilityIsArmedOnTheUnitPanelAndUsedWhereClicked(){
		GameController g = Level();
		PanelUnit panel = Harness.Get<PanelUnit>();
		Unit bomber = Ship(g, 8, 300, 600);
		bomber.abilityCooldownRemaining = 0;
		Click(0, bomber.centerPoint2);
		Assert.True(panel.aButton[1].interactable);
		panel.UseAbility(1);
		Assert.Equal(1, g.settingAbility);

		Click(0, new Vector3(340, 620, 0));
		Assert.Equal(0, g.settingAbility);
		Assert.True(bomber.abilityCooldownRemaining > bomber.abilityCooldown - 1);
		Assert.Single(GameObject.FindGameObjectsWithTag("Projectile"));
		Assert.Equal(0, EngineHost.ExceptionCount);
	}

	/// <summary>
	/// Behaviour and formation change on the ships at once, while the panel's toggles show the
	/// change only after a frame.
	/// </summary>
	[Fact]
	public void TheUnitPanelSetsTheBehaviourAndFormationOfTheSelectedShips(){
		GameController g = Level();
		PanelUnit panel = Harness.Get<PanelUnit>();
		Unit a = Ship(g, 1, 290, 600), b = Ship(g, 2, 310, 600);
		Drag(new Vector3(280, 590, 0), new Vector3(320, 610, 0));
		panel.SetBehavior(2);
		panel.SetFormation(1);
		Assert.True(a.behavior == 2 && b.behavior == 2 && a.formation == 1 && b.formation == 1);
		Harness.Frames(1);
		Assert.True(panel.oBehavior[2].isOn && !panel.oBehavior[0].isOn && panel.oFormation[1].isOn);
		// The background holds the two types' rows, one column.
		Assert.Equal(new Vector2(65, 130), panel.panel.rectTransform.sizeDelta);
		// The ring, which the computer players also give their fleets, is shown too.
		panel.SetFormation(3);
		Harness.Frames(1);
		Assert.True(panel.oFormation[3].isOn && !panel.oFormation[1].isOn);
		Assert.Equal(0, EngineHost.ExceptionCount);
	}

	/// <summary>
	/// Opening autobuild shows sliders at 50; turning it on and setting only factories to 100 makes
	/// player 1's modules become types 1, 2, 3, 3 and 4 within 6 s.
	/// </summary>
	[Fact]
	public void AutobuildBuildsModulesForPlayerOneByItsPriorities(){
		GameController g = Level();
		PanelAutobuild panel = Harness.Get<PanelAutobuild>();
		Harness.Get<PanelMenu>().ShowAutobuild();
		Assert.True(panel.gameObject.activeSelf);
		Assert.Equal(50, panel.sliders[3].value);
		panel.ToggleAutobuild();
		Assert.True(g.autobuildActive);
		// Only factories wanted; with the map's even priorities the missing turret would come first.
		for (int i = 1; i <= 5; i++) {
			panel.sliders[i].value = i == 3 ? 100 : 0;
			// UpdateSettings(i) copies slider i into playerBuildPriority for player 1; setting
			// value alone is checked only through this call.
			panel.UpdateSettings(i);
		}
		Assert.Equal(100, g.playerBuildPriority[1, 3]);
		Assert.Equal(0, g.playerBuildPriority[1, 5]);

		Harness.Frames(12, 0.5f);
		int[] types = Enumerable.Range(0, g.planetCount * g.moduleMax).Where(m => g.moduleActive[m] && g.modules[m].player == 1).Select(m => g.modules[m].moduleType).ToArray();
		Assert.Equal(new[] { 1, 2, 3, 3, 4 }, types.OrderBy(t => t));
		Assert.Equal(0, EngineHost.ExceptionCount);
	}

	/// <summary>
	/// Icons 0, 6 and 3 of star 0 select its two planets, its ships and its factory (module 2);
	/// choosing ships drops the planets' selection boxes.
	/// </summary>
	[Fact]
	public void AStarsIconsSelectItsPlanetsShipsAndFactories(){
		GameController g = Level();
		StarPoint star = g.stars[0];
		Unit ship = Ship(g, 1, 300, 600);
		Assert.True(star.icon[0].activeSelf);
		star.icon[0].GetComponent<StarIcon>().ClickIcon();
		Assert.Equal(2, g.selectionType);
		Assert.Equal(new[] { 0, 1 }, g.selectionList.OrderBy(i => i));
		star.icon[6].GetComponent<StarIcon>().ClickIcon();
		Assert.Equal(4, g.selectionType);
		Assert.Equal(new[] { ship.unitID }, g.selectionList);
		Assert.Null(g.planets[0].selectionBox);
		star.icon[3].GetComponent<StarIcon>().ClickIcon();
		Assert.Equal(3, g.selectionType);
		Assert.Equal(new[] { 2 }, g.selectionList);
	}

	/// <summary>
	/// GoToStar between press and release on a planet keeps the release from selecting; after 20
	/// frames the camera sits on star 2 at (1100, 500) with zoom 175.
	/// </summary>
	[Fact]
	public void ABattleAlertTakesTheCameraToItsStarWithoutSelecting(){
		GameController g = Level();
		CameraController cam = g.cameraController;
		Press(0, Px(g.planets[0].centerPoint2));
		g.stars[2].battleAlertScript.GoToStar();
		Release(0, Px(g.planets[0].centerPoint2));
		Assert.Equal(0, g.selectionType);
		Harness.Frames(20);
		Assert.Equal(new Vector3(1100, 500, 175), new Vector3(cam.cameraX, cam.cameraY, cam.zoom));
		Assert.Equal(175, Camera.main.orthographicSize);
	}

	/// <summary>
	/// Keys, screen edge and right drag pan the camera by exact amounts, and the wheel and Z and C
	/// zoom it, with orthographicSize following zoom.
	/// </summary>
	[Fact]
	public void TheCameraPansWithKeysScreenEdgeAndRightDragAndZoomsWithWheelAndKeys(){
		GameController g = Level();
		CameraController cam = g.cameraController;
		Vector3 centre = new Vector3(960, 540, 0);
		Input.mousePosition = centre;
		// One frame of 1/30 s with the axis at 1 moves 3 * 550 / 30 = 55 units.
		float x = cam.cameraX, step = 3 * 550 / 30f;
		Input.SetAxis("Horizontal", 1);
		Harness.Frames(1);
		Input.SetAxis("Horizontal", 0);
		Assert.Equal(x + step, cam.cameraX, 2);

		Harness.Get<PanelMenu>().TogglePanScreenEdge();
		Input.mousePosition = new Vector3(0, 540, 0);
		Harness.Frames(1);
		// With edge panning on, one frame at the left edge moves back the same 55 units, to the
		// start.
		Assert.Equal(x, cam.cameraX, 2);

		float perPixel = cam.gameUnitToPixel;
		Press(1, centre);
		Input.mousePosition = centre + new Vector3(100, 0, 0);
		Harness.Frames(1);
		Release(1, centre + new Vector3(100, 0, 0));
		// A 100-pixel right drag moves the camera 100 * gameUnitToPixel units the other way and
		// gives no move order.
		Assert.Equal(x - 100 * perPixel, cam.cameraX, 2);
		Assert.Empty(g.canvasUnitIcons.GetComponentsInChildren<MoveCursor>());

		Input.mousePosition = centre;
		Input.SetAxis("Mouse ScrollWheel", 1);
		Harness.Frames(1);
		Assert.Equal(440, cam.zoom, 2);
		Key(KeyCode.Z);
		// Z gives 440 * 0.8 = 352 and C gives 352 * 1.25 = 440.
		Assert.Equal(352, cam.zoom, 2);
		Key(KeyCode.C);
		Assert.Equal(440, cam.zoom, 2);
		Assert.Equal(440, Camera.main.orthographicSize, 2);
	}

	/// <summary>
	/// With zero metal a relay is placed, but after 5 s its remaining build time is unchanged and
	/// no metal is spent.
	/// </summary>
	[Fact]
	public void WithoutMetalAModuleIsPlacedButDoesNotBuild(){
		GameController g = Level();
		g.playerMetal[1] = 0;
		Click(0, g.planets[1].centerPoint2);
		Harness.Get<PanelModule>().BuildModule(1);
		Module relay = g.planets[1].module[0].GetComponent<Module>();
		Harness.Frames(10, 0.5f);
		Assert.False(relay.built);
		Assert.Equal(relay.buildTime, relay.buildTimeRemaining);
		Assert.Equal(0, g.playerMetal[1]);
	}

	/// <summary>
	/// Two relays with Shift held fill the planet to its modules capacity; a third changes nothing,
	/// not even usage; an upgrade to type 6 leaves module 0 at type 1; an enemy planet takes none.
	/// </summary>
	[Fact]
	public void BuildingIsRefusedOnAFullOrEnemyPlanetAndAboveTheResearchedLevel(){
		GameController g = Level();
		PanelModule panel = Harness.Get<PanelModule>();
		PlanetPoint planet = g.planets[1];
		Click(0, planet.centerPoint2);
		Input.SetKey(KeyCode.LeftShift, true);
		panel.BuildModule(1);
		panel.BuildModule(1);
		Input.SetKey(KeyCode.LeftShift, false);
		Assert.Equal(planet.modules, planet.moduleCount);
		float usage = g.playerMetalUsage[1];
		panel.BuildModule(1);
		Assert.Equal(planet.modules, planet.moduleCount);
		Assert.Equal(usage, g.playerMetalUsage[1]);

		Click(0, g.modules[0].transform.position);
		panel.BuildModule(6);
		Assert.Equal(1, g.modules[0].moduleType);

		Click(0, g.planets[4].centerPoint2);
		Assert.Equal(2, g.selectionPlayer);
		panel.BuildModule(1);
		Assert.Equal(0, g.planets[4].moduleCount);
		Assert.Equal(0, EngineHost.ExceptionCount);
	}

	/// <summary>
	/// A ship still cooling down leaves the button disabled and UseAbility does nothing; with a
	/// ready ship in the same box, only the ready one fires and the cooling one keeps targetType 0.
	/// </summary>
	[Fact]
	public void AnAbilityOnCooldownCannotBeArmedAndTheReadyShipIsUsed(){
		GameController g = Level();
		PanelUnit panel = Harness.Get<PanelUnit>();
		Unit cooling = Ship(g, 8, 300, 610);
		Click(0, cooling.centerPoint2);
		Assert.False(panel.aButton[1].interactable);
		panel.UseAbility(1);
		Assert.Equal(0, g.settingAbility);

		Unit ready = Ship(g, 8, 300, 560);
		ready.abilityCooldownRemaining = 0;
		Drag(new Vector3(290, 550, 0), new Vector3(310, 620, 0));
		panel.UseAbility(1);
		Click(0, new Vector3(300, 620, 0));
		Assert.Equal(0, cooling.targetType);
		Assert.True(ready.abilityCooldownRemaining > ready.abilityCooldown - 1);
	}
}
