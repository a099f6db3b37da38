/*
 * Runs the scripted-event system end to end. Each test loads a campaign level through Harness,
 * builds elements the way the editor does, appends them to game.events as new events and steps
 * frames so the Level scene evaluates them. Triggers are checked directly through
 * Events.CheckTriggerCompletion via Holds; actions go through Run, which clears the profiler's
 * event log first and returns what one pass wrote. The fields g and es are set by Level, so every
 * helper except Level and Clean needs Level called first. Each test ends with Clean, which fails
 * on any exception the engine host recorded.
 */
using System.IO;
using System.Xml;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Scripted events: campaign level 1 is loaded as the campaign menu does it, events are
/// added to game.events as the editor builds them, and the Level scene runs them.
/// </summary>
public class EventsTests {

	/// <summary>
	/// Controller of the level loaded by the last Level call. After a test leaves the level it
	/// refers to the old controller, which is why the campaign test fetches the new one through
	/// Harness.
	/// </summary>
	GameController g;
	Events es;

	/// <summary>
	/// Loads campaign level n, 1 by default, and caches its controller and events script for the
	/// helpers below.
	/// </summary>
	void Level(int n = 1){
		g = Harness.Campaign(n);
		es = g.eventsScript;
	}

	/// <summary>An element as the editor makes it: added by type, then given its ID.</summary>
	Element E(int id, int[] i = null, float[] f = null, string[] s = null, bool[] b = null, Vector2[] v = null){
		// The element is created through Event.AddElement and taken back out of a throwaway holder
		// that is then dropped. AddElement only receives the element type, so the ID and name are
		// set afterwards.
		Event holder = new Event();
		holder.ResetEvent();
		holder.AddElement(g.elementType[id]);
		Element e = holder.elements[0];
		e.elementID = id;
		e.elementName = g.elementName[id];
		// Each value array is optional and null skips it. Given values fill slots from index 0,
		// slots not given keep what AddElement left, and passing more values than the element has
		// slots throws.
		for (int k = 0; i != null && k < i.Length; k++) e.vInt[k] = i[k];
		for (int k = 0; f != null && k < f.Length; k++) e.vFloat[k] = f[k];
		for (int k = 0; s != null && k < s.Length; k++) e.vString[k] = s[k];
		for (int k = 0; b != null && k < b.Length; k++) e.vBool[k] = b[k];
		for (int k = 0; v != null && k < v.Length; k++) e.vVector2[k] = v[k];
		return e;
	}

	/// <summary>A new event holding the elements, as the editor's Add event makes it.</summary>
	Event Ev(params Element[] elements){
		// AddEvent appends to g.events, so the new event is read back as the last item; the
		// elements then go after anything AddEvent put in it.
		es.AddEvent();
		Event ev = g.events[g.events.Count - 1];
		ev.elements.AddRange(elements);
		return ev;
	}

	/// <summary>Runs the actions in one event pass and returns the event log it wrote.</summary>
	string Run(params Element[] actions){
		// Cleared first so the returned log holds only messages written during this one frame.
		g.codeProfiler.eventText = string.Empty;
		Ev(actions);
		Harness.Frames(1);
		return g.codeProfiler.eventText;
	}

	/// <summary>
	/// Evaluates one trigger at once, with no event added and no frame stepped. The result can
	/// depend on earlier checks, as trigger 21 in the destruction test shows.
	/// </summary>
	bool Holds(int id, int[] i = null, float[] f = null, string[] s = null, bool[] b = null){
		return es.CheckTriggerCompletion(E(id, i, f, s, b));
	}

	/// <summary>A ship made as a factory makes one.</summary>
	Unit Ship(int player, int type, int star, float x, float y){
		// Spawns the prefab of the given unit type at (x, y) with the prefab's own rotation; game,
		// player and star are assigned before StartUnit runs.
		GameObject o = (GameObject)Object.Instantiate(g.prefabUnit[type], new Vector3(x, y, 0), g.prefabUnit[type].transform.rotation);
		Unit u = o.GetComponent<Unit>();
		u.game = g;
		u.player = player;
		u.starNumber = star;
		u.StartUnit();
		return u;
	}

	static void Clean(){
		// Exceptions caught by the engine host would not fail a test by themselves; this turns any
		// of them into a failure, with the last one as the message.
		Assert.True(EngineHost.ExceptionCount == 0, EngineHost.LastException?.ToString());
	}

	// ---- the campaign mission ----

	[Fact]
	public void CampaignMissionObjectivesWinProgressAndNextLevel(){
		Level();
		// Inserts a second objective, element 8 with 1, after the element at index 0 of event 0;
		// the menu lists it as "Survive 1 second".
		g.events[0].elements.Insert(1, E(8, f: new[] { 1f }));
		// Forty frames are enough for the one-second objective to be met (its toggle is on), while
		// "Destroy all enemies" is still off.
		Harness.Frames(40);
		g.panelMenu.ShowMenu();
		g.panelMenu.ShowPage(1);
		Toggle[] t = g.panelMenu.objectiveToggles;
		Assert.Equal(2, t.Length);
		Assert.Equal("Destroy all enemies", t[0].GetComponentInChildren<Text>().text);
		Assert.Equal("Survive 1 second", t[1].GetComponentInChildren<Text>().text);
		Assert.False(t[0].isOn);
		Assert.True(t[1].isOn);
		g.panelMenu.ShowMenu();

		// Player 2's planets fall and player 1's ships take its star.
		g.DestroyPlanet(3);
		g.DestroyPlanet(4);
		// Six type-3 ships for player 1 on star 2, at x 1100, 1110, …, 1150 and y 560.
		for (int k = 0; k < 6; k++) {
			Ship(1, 3, 2, 1100 + 10 * k, 560);
		}
		// The loop stops at game over, so the 400 cap only bounds how long a failing run takes.
		for (int k = 0; k < 400 && !g.gameOver; k++) {
			Harness.Frames(1, 0.1f);
		}
		Assert.True(g.gameOver);
		Assert.Equal("Mission Complete!", g.panelMenu.gameoverText.text);
		Assert.True(g.panelGameOver.activeSelf);
		XmlDocument doc = new XmlDocument();
		// Winning writes the progress file: level 1's node records completion, a best time equal
		// to elapsedTime to one decimal place, and the tech collected.
		doc.Load(FileManager.GetFileProgress());
		XmlElement node = (XmlElement)doc.SelectSingleNode("/Data/Level[@ID='1']");
		Assert.Equal("True", node.GetAttribute("Complete"));
		Assert.Equal(g.elapsedTime, float.Parse(node.GetAttribute("BestTime")), 1);
		Assert.Equal("15", ((XmlElement)node.SelectSingleNode("Tech[@ID='0']")).GetAttribute("Type"));

		g.panelMenu.QuitGame(true);
		Harness.Frames(2);
		MenuCampaign mc = Harness.Get<MenuCampaign>();
		// lastX 1, lastY 0 picks the map spot whose popup shows level 2, which LoadFile then
		// opens.
		mc.lastX = 1;
		mc.lastY = 0;
		mc.ShowLevelPopup();
		Assert.Equal(2, mc.levelShown);
		mc.LoadFile();
		Harness.Frames(2);
		// Fetched again because g still refers to level 1's controller.
		Assert.Equal(2, Harness.Get<GameController>().level);
		Clean();
	}

	[Fact]
	public void LostMissionSaysMissionFailed(){
		Level();
		Run(E(203));
		Assert.True(g.gameOver);
		Assert.Equal("Mission Failed", g.panelMenu.gameoverText.text);
		Assert.True(g.panelGameOver.activeSelf);
		// Unlike the win above, a lost mission leaves no progress file.
		Assert.False(File.Exists(FileManager.GetFileProgress()));
		Clean();
	}

	// ---- triggers ----

	[Fact]
	public void TriggersTimeAndTimers(){
		Level();
		// Sets timer 3 to 1. Trigger 18 then fails and 19 holds against 0.5; after thirty frames
		// stepped with 0.1, trigger 18 holds against 0, so the timer has run down.
		Run(E(207, new[] { 3 }, new[] { 1f }));
		Assert.False(Holds(18, new[] { 3 }, new[] { 0.5f }));
		Assert.True(Holds(19, new[] { 3 }, new[] { 0.5f }));
		Assert.False(Holds(8, f: new[] { 2f }));
		Harness.Frames(30, 0.1f);
		Assert.True(Holds(18, new[] { 3 }, new[] { 0f }));
		Assert.True(Holds(8, f: new[] { 2f }));
		Clean();
	}

	[Fact]
	public void TriggersKeysAndCamera(){
		Level();
		// The element-237 action only gives the event something to do once key trigger 20 for "k"
		// is met; the "j" frame must leave it incomplete.
		Event keyed = Ev(E(20, s: new[] { "k" }), E(237, new[] { 1 }, new[] { 5f }));
		Input.inputString = "j";
		Harness.Frames(1);
		Assert.False(keyed.complete);
		Input.inputString = "k";
		Harness.Frames(1);
		// Cleared so the key does not stay pressed for the events that follow.
		Input.inputString = "";
		Assert.True(keyed.complete);

		Event moved = Ev(E(10));
		// One frame with the horizontal axis at 1 meets camera-move trigger 10; the axis is reset
		// so later frames are still.
		Input.SetAxis("Horizontal", 1);
		Harness.Frames(1);
		Input.SetAxis("Horizontal", 0);
		Assert.True(moved.complete);

		Event zoomed = Ev(E(9));
		Harness.Frames(1);
		Assert.False(zoomed.complete);
		// Trigger 9 stays unmet on a still frame and holds only after a frame with Z held and the
		// mouse at the screen point 960, 540.
		Input.mousePosition = new Vector3(960, 540, 0);
		Input.SetKey(KeyCode.Z, true);
		Harness.Frames(1);
		Input.SetKey(KeyCode.Z, false);
		Assert.True(zoomed.complete);
		Clean();
	}

	[Fact]
	public void TriggersSelection(){
		Level();
		// The first argument of AddUnitToSelectionB tags a category, and triggers 11–15 each read
		// their own. Two adds under 1 meet trigger 11 for 2 but not 3, and trigger 12 only holds
		// after an add under 2.
		g.AddUnitToSelectionB(1, 0, 0);
		g.AddUnitToSelectionB(1, 2, 0);
		Assert.True(Holds(11, new[] { 2 }));
		Assert.False(Holds(11, new[] { 3 }));
		Assert.False(Holds(12, new[] { 1 }));
		g.AddUnitToSelectionB(2, 1, 0);
		Assert.True(Holds(12, new[] { 1 }));
		g.AddUnitToSelectionB(3, 1, 0);
		Assert.True(Holds(13, new[] { 1 }));
		Unit u = Ship(1, 1, 0, 300, 560);
		// Uses the new ship's own unitID with a last argument of 1, where the planet selections
		// pass 0.
		g.AddUnitToSelectionB(4, u.unitID, 1);
		Assert.True(Holds(14, new[] { 1 }));
		g.AddUnitToSelectionB(5, 3, 0);
		g.AddUnitToSelectionB(5, 8, 0);
		// Two adds under category 5 meet trigger 15 for [2, 0] but not for [2, 1].
		Assert.True(Holds(15, new[] { 2, 0 }));
		Assert.False(Holds(15, new[] { 2, 1 }));
		Clean();
	}

	[Fact]
	public void TriggersCountsOfUnitsModulesSystemsMetalResearch(){
		Level();
		Ship(0, 1, 1, 700, 600);
		Ship(0, 1, 1, 710, 600);
		Ship(0, 2, 1, 720, 600);
		// Sets player 2's AI time max to 1, the field ActionPlayers checks for element 241.
		Run(E(241, new[] { 2 }, new[] { 1f }));
		Harness.Frames(40);
		// Player 0's counts come from the three ships spawned above: 39 holds for two of type 1
		// but not three, and 41 holds for [0, 3] but not [0, 2].
		Assert.True(Holds(38, new[] { 0, 3 }));
		Assert.True(Holds(39, new[] { 0, 2, 1 }));
		Assert.False(Holds(39, new[] { 0, 3, 1 }));
		Assert.True(Holds(41, new[] { 0, 3 }));
		Assert.False(Holds(41, new[] { 0, 2 }));
		Assert.True(Holds(42, new[] { 0, 0, 3 }));
		Assert.True(Holds(24, new[] { 0, 1, 3 }));
		Assert.True(Holds(25, new[] { 0, 1, 1, 2 }));
		Assert.True(Holds(26, new[] { 0, 0, 0 }));
		Assert.False(Holds(27, new[] { 0, 1, 1, 1 }));
		Assert.True(Holds(2, new[] { 0, 4 }));
		Assert.False(Holds(3, new[] { 0, 3 }));

		// Level 1 has one finished module of each of types 1-4 for player 1.
		Assert.True(Holds(34, new[] { 1, 3, 1 }));
		Assert.False(Holds(34, new[] { 1, 3, 2 }));
		Assert.False(Holds(33, new[] { 1, 5, 1 }));
		// Element 218 with -1 in the middle slot adds a type-5 module for player 1, as in
		// ActionModules. Trigger 33 for type 5 fails before and holds after.
		Run(E(218, new[] { 1, -1, 5 }));
		Assert.True(Holds(33, new[] { 1, 5, 1 }));

		Assert.True(Holds(5, new[] { 1, 1 }));
		Assert.False(Holds(5, new[] { 0, 0 }));
		Assert.True(Holds(6, new[] { 2, 2 }));

		// With metal exactly 100, trigger 28 holds at 100 and fails at 101, so the boundary amount
		// counts as met.
		g.playerMetal[1] = 100;
		g.playerResearch[1] = 30;
		Assert.True(Holds(28, new[] { 1, 100 }));
		Assert.False(Holds(28, new[] { 1, 101 }));
		Assert.True(Holds(29, new[] { 1, 100 }));
		Assert.True(Holds(30, new[] { 1, 30 }));
		Assert.False(Holds(31, new[] { 1, 29 }));
		Clean();
	}

	[Fact]
	public void TriggersGroups(){
		Level();
		Ship(2, 1, 1, 700, 600);
		Ship(2, 1, 1, 710, 600);
		// After action 226 with [2, 4, 1], triggers 44–46 hold for [2, 4, 2]; a middle value of 3
		// fails 46 and a last value of 3 fails 44.
		Run(E(226, new[] { 2, 4, 1 }));
		Assert.True(Holds(44, new[] { 2, 4, 2 }));
		Assert.True(Holds(45, new[] { 2, 4, 2 }));
		Assert.True(Holds(46, new[] { 2, 4, 2 }));
		Assert.False(Holds(46, new[] { 2, 3, 2 }));
		Assert.False(Holds(44, new[] { 2, 4, 3 }));
		Clean();
	}

	[Fact]
	public void TriggersTechCapsules(){
		Level();
		Assert.False(Holds(35, new[] { 0 }));
		Assert.False(Holds(35, new[] { 5 }));
		// A player 1 ship placed at (700, 610) collects capsule 0 within two frames, and trigger
		// 35 for capsule 0 changes from false to true.
		Ship(1, 1, 1, 700, 610);
		Harness.Frames(2);
		Assert.True(g.techCapsules[0].collected);
		Assert.True(Holds(35, new[] { 0 }));
		Assert.True(Holds(36, new[] { 1, 1, 1 }));
		Assert.False(Holds(36, new[] { 1, 1, 2 }));
		Clean();
	}

	[Fact]
	public void TriggersPanelsPauseAndGameState(){
		Level();
		Assert.True(Holds(7, b: new[] { false }));
		Assert.True(Holds(40, b: new[] { false }));
		g.panelMenu.ShowResearch();
		Assert.True(Holds(40, b: new[] { true }));
		g.panelMenu.ShowResearch();
		g.panelMenu.ShowAutobuild();
		Assert.True(Holds(49, b: new[] { true }));
		Assert.False(Holds(1, b: new[] { true }));
		// Pause is on only after FlipPause, so trigger 1 for true fails before and holds after.
		g.panelMenu.FlipPause();
		Assert.True(Holds(1, b: new[] { true }));
		Assert.False(Holds(32));
		Assert.False(Holds(4, new[] { 3 }, b: new[] { true }));
		// Trigger 4 for planet 3 with true holds only once that planet is destroyed.
		g.DestroyPlanet(3);
		Assert.True(Holds(4, new[] { 3 }, b: new[] { true }));
		Assert.True(Holds(37, new[] { 0 }));
		Assert.False(Holds(0, new[] { 0 }));
		Clean();
	}

	[Fact]
	public void TriggersPromptAnswerLastsOnePass(){
		Level();
		// The prompt is opened in its own event and given a frame before the answer events are
		// added.
		Ev(E(259, s: new[] { "Which way?", "Left", "Right", "", "" }));
		Harness.Frames(1);
		// right waits on answer 2 and left on answer 1, each with a filler action so completion
		// shows the trigger fired.
		Event right = Ev(E(50, new[] { 2 }), E(237, new[] { 1 }, new[] { 1f }));
		Event left = Ev(E(50, new[] { 1 }), E(237, new[] { 1 }, new[] { 1f }));
		Harness.Frames(1);
		Assert.False(right.complete);
		// The answer completes right in the next pass only. promptResult is then back to 0 and the
		// panel closed, so the answer lasts a single pass; selectionFrameDelay is left above zero.
		es.PromptSelection(2);
		Harness.Frames(1);
		Assert.True(right.complete);
		Assert.False(left.complete);
		Assert.False(es.promptPanel.gameObject.activeSelf);
		Assert.Equal(0, es.promptResult);
		Assert.True(g.selectionFrameDelay > 0);
		Clean();
	}

	[Fact]
	public void TriggersDestructionsGameStartAndAllyVictory(){
		Level();
		Assert.False(Holds(43));
		// Trigger 21 holds on its first check and fails on the next, so it reports true only once.
		Assert.True(Holds(21));
		Assert.False(Holds(21));
		Unit u = Ship(2, 2, 1, 700, 600);
		Harness.Frames(1);
		Event lost = Ev(E(48, new[] { 2, 2 }), E(256, new[] { 2, -1 }, new[] { 100f, 0f }));
		Event lostModule = Ev(E(47, new[] { 2, -1 }));
		u.DestroyUnit(true, true);
		// Module IDs run in blocks of moduleMax per planet, up to planetCount * moduleMax, so this
		// is slot 1 of planet 3's block.
		g.modules[3 * g.moduleMax + 1].DestroyModule(true, true);
		Harness.Frames(1);
		Assert.True(lost.complete);
		Assert.True(lostModule.complete);
		Clean();
	}

	// ---- actions ----

	[Fact]
	public void ActionDialoguesQueuePauseAndClose(){
		Level();
		g.persistData.playerName = "Ana";
		g.persistData.playerAvatar = 4;
		// Three dialogues are queued in one pass. "<name>" is replaced by persistData.playerName
		// in speaker and text; avatar 4 shows portrait 4, and the TITUS line shows portrait 26.
		Run(E(204, new[] { 0 }, s: new[] { "<name>", "Hello <name>." }), E(204, new[] { 0 }, s: new[] { "TITUS", "Second" }), E(204, new[] { 3 }, s: new[] { "Ops", "Third" }));
		Assert.True(g.paused);
		Assert.True(es.dialogPanel.gameObject.activeSelf);
		Assert.Equal("Ana", es.dialogPanelSpeaker.text);
		Assert.Equal("Hello Ana.", es.dialogPanelText.text);
		Assert.True(es.dialoguePortrait[4].activeSelf);
		Assert.False(es.dialoguePortrait[26].activeSelf);
		// NextDialog(false) moves to the next line and keeps the game paused. NextDialog(true)
		// closes the panel and empties the queue, so "Third" is never shown, and unpauses.
		es.NextDialog(false);
		Assert.Equal("TITUS", es.dialogPanelSpeaker.text);
		Assert.True(es.dialoguePortrait[26].activeSelf);
		Assert.False(es.dialoguePortrait[4].activeSelf);
		Assert.True(g.paused);
		es.NextDialog(true);
		Assert.False(es.dialogPanel.gameObject.activeSelf);
		Assert.Empty(es.dialogList);
		Assert.False(g.paused);
		Clean();
	}

	[Fact]
	public void ActionPromptShowsItsChoices(){
		Level();
		// Button indexes follow the string indexes: button 2 shows "No", button 3 is hidden
		// because its answer is blank, and button 4 for "Later" stays visible.
		Run(E(259, s: new[] { "Go?", "Yes", "No", "", "Later" }));
		Assert.True(es.promptPanel.gameObject.activeSelf);
		Assert.Equal("Go?", es.promptPanelText.text);
		Assert.Equal("No", es.promptButton[2].GetComponentInChildren<Text>().text);
		Assert.False(es.promptButton[3].gameObject.activeSelf);
		Assert.True(es.promptButton[4].gameObject.activeSelf);
		Clean();
	}

	[Fact]
	public void ActionCameraMoves(){
		Level();
		CameraController cam = g.cameraController;
		Run(E(223, v: new[] { new Vector2(400, 300) }));
		Assert.Equal(400, cam.cameraX);
		Run(E(224, f: new[] { 200f }));
		Assert.Equal(200, cam.zoom);
		Run(E(222, f: new[] { 300f }, v: new[] { new Vector2(700, 650) }));
		Assert.Equal(700, cam.cameraX);
		Assert.Equal(300, cam.zoom);
		// Element 205 does not arrive in one pass, so thirty frames are stepped before the
		// position and zoom are compared to whole numbers.
		Run(E(205, f: new[] { 100f, 0.5f }, v: new[] { new Vector2(1100, 500) }));
		Harness.Frames(30);
		Assert.Equal(1100, cam.cameraX, 0);
		Assert.Equal(100, cam.zoom, 0);
		// An off-map point is logged and ignored; the camera stays at 1100.
		Assert.Contains("Not a valid map coordinate", Run(E(223, v: new[] { new Vector2(-1, 5) })));
		Assert.Equal(1100, cam.cameraX, 0);
		Clean();
	}

	[Fact]
	public void ActionTimersPauseAndSpeed(){
		Level();
		// Timer 2 set to 10 and then changed by -4 in the same pass reads 6, so actions within an
		// event run in order.
		Run(E(207, new[] { 2 }, new[] { 10f }), E(208, new[] { 2 }, new[] { -4f }));
		Assert.Equal(6, g.eventTimer[2], 1);
		Run(E(209, b: new[] { true }));
		Assert.True(g.paused);
		// Ten paused frames leave timer 2 at 6.
		Harness.Frames(10);
		Assert.Equal(6, g.eventTimer[2], 1);
		Run(E(209, b: new[] { false }), E(231, new[] { 4 }));
		Assert.False(g.paused);
		Assert.Equal(4, Time.timeScale);
		// Speed setting 4 gives timeScale 4 and -1 gives 0.5; setting 3 is rejected and leaves
		// 0.5.
		Run(E(231, new[] { -1 }));
		Assert.Equal(0.5f, Time.timeScale);
		Assert.Contains("Not a valid speed setting", Run(E(231, new[] { 3 })));
		Assert.Equal(0.5f, Time.timeScale);
		Clean();
	}

	[Fact]
	public void ActionExplosionsPlanetsAndDebris(){
		Level();
		int before = GameObject.FindGameObjectsWithTag("Effect").Length;
		Run(E(206, new[] { 5 }, v: new[] { new Vector2(500, 500) }));
		Assert.Equal(before + 1, GameObject.FindGameObjectsWithTag("Effect").Length);
		// Planet 1 is set to π/2 radians, read back as 90 degrees about z.
		Run(E(211, new[] { 1 }, new[] { Mathf.PI / 2 }), E(212, new[] { 1 }, new[] { 0.5f }));
		Assert.Equal(90, g.planets[1].planet.transform.rotation.eulerAngles.z, 1);
		Assert.Equal(0.5f, g.planets[1].rotationSpeed);
		Run(E(201, new[] { 4 }));
		Assert.True(g.planets[4].destroyed);
		// A second destroy of planet 4 is logged rather than repeated.
		Assert.Contains("already destroyed", Run(E(201, new[] { 4 })));

		Run(E(213, new[] { 0 }, new[] { Mathf.PI }), E(214, new[] { 0 }, new[] { 2f }), E(215, new[] { 0 }, new[] { 100f }), E(216, new[] { 0 }, new[] { Mathf.PI / 2 }));
		Debris d = g.debris[0];
		Assert.Equal(2f, d.rotationSpeed);
		Assert.Equal(100, d.orbitDistance, 0);
		Assert.Equal(300, d.transform.position.x, 0);
		Assert.Equal(600, d.transform.position.y, 0);
		// Element 210 with 30 leaves the orbit distance at 101, not 130, so the value is not
		// simply added.
		Run(E(210, new[] { 0 }, new[] { 30f }));
		Assert.Equal(101, d.orbitDistance, 0);
		Clean();
	}

	[Fact]
	public void ActionModules(){
		Level();
		Run(E(218, new[] { 1, -1, 3 }, b: new[] { true }));
		Module m = g.modules[1 * g.moduleMax];
		Assert.True(g.moduleActive[1 * g.moduleMax]);
		Assert.Equal(3, m.moduleType);
		Assert.Equal(1, m.player);
		Run(E(219, new[] { 1 * g.moduleMax, 2 }));
		Assert.Equal(2, m.buildUnit);
		// Unit type 9 is rejected for this module and buildUnit stays 2.
		Assert.Contains("Not a valid unit type for this module", Run(E(219, new[] { 1 * g.moduleMax, 9 })));
		Run(E(217, new[] { 1 * g.moduleMax }, b: new[] { true }));
		Assert.False(g.moduleActive[1 * g.moduleMax]);
		// Element 221 with radius 200 at (1100, 500) clears module 3 * moduleMax while module 0
		// stays active.
		Run(E(221, new[] { 0 }, new[] { 200f }, v: new[] { new Vector2(1100, 500) }));
		Assert.False(g.moduleActive[3 * g.moduleMax]);
		Assert.True(g.moduleActive[0]);
		Clean();
	}

	[Fact]
	public void ActionUnitsAndGroups(){
		Level();
		Unit a = Ship(1, 1, 0, 300, 560);
		Unit b = Ship(1, 2, 0, 310, 560);
		Unit far = Ship(1, 1, 1, 700, 600);
		// Action groups map to unitGroups columns offset by 10: group 0 gets a and b within 50 of
		// (300, 560), group 1 gets b as the type-2 unit, and group 2 gets far.
		Run(E(227, new[] { 1, 0 }, new[] { 50f }, v: new[] { new Vector2(300, 560) }), E(236, new[] { 1, 1, 2 }, new[] { 50f }, v: new[] { new Vector2(300, 560) }), E(235, new[] { 1, 2, 1, 1 }));
		Assert.Equal(2, g.unitGroups[1, 10].Count);
		Assert.Equal(new[] { b.unitID }, g.unitGroups[1, 11]);
		Assert.Equal(new[] { far.unitID }, g.unitGroups[1, 12]);
		Assert.Contains("group 0  |  <color=purple>2 units", Run(E(229, new[] { 1, 0 })));
		Run(E(233, new[] { 1, 0, 3 }), E(234, new[] { 1, 0, 2 }));
		Assert.Equal(3, a.formation);
		Assert.Equal(2, b.behavior);
		Assert.False(Holds(16, new[] { 1, 1 }));
		Run(E(232, new[] { 1, 0 }, v: new[] { new Vector2(300, 400) }));
		Assert.True(Holds(16, new[] { 1, 2 }));
		Assert.Equal(1, a.targetType);
		// The last waypoint only needs to lie within 40 of the ordered point.
		Assert.True(Vector2.Distance(a.targetList[a.targetList.Count - 1], new Vector2(300, 400)) < 40);
		Run(E(230, new[] { 1, 2 }, new[] { 20f }, v: new[] { new Vector2(700, 560) }));
		Assert.True(Vector2.Distance(far.targetList[far.targetList.Count - 1], new Vector2(700, 560)) < 25);
		Run(E(228, new[] { 1, 0 }));
		Assert.Empty(g.unitGroups[1, 10]);
		// Removes units within 30 of (300, 560): a goes inactive, while far at (700, 600) stays.
		Run(E(220, f: new[] { 30f }, v: new[] { new Vector2(300, 560) }));
		Assert.False(g.playerUnitActive[1, a.unitID]);
		Assert.True(g.playerUnitActive[1, far.unitID]);

		Run(E(225, new[] { 1, 2 }, v: new[] { new Vector2(300, 500) }));
		// Sending group 2 to star 2 puts far's last waypoint inside that system's size plus 11.
		// Trigger 17 holds once far is in a star lane.
		Assert.True(Vector2.Distance(far.targetList[far.targetList.Count - 1], g.stars[2].centerPoint2) < g.stars[2].systemSize + 11);
		Assert.False(Holds(17, new[] { 1, 1 }));
		for (int k = 0; k < 300 && !far.inStarLane; k++) {
			Harness.Frames(1, 0.1f);
		}
		Assert.True(Holds(17, new[] { 1, 1 }));
		Clean();
	}

	[Fact]
	public void ActionPlayers(){
		Level();
		g.playerMetal[1] = 30;
		float research = g.playerResearch[2];
		// Metal 30 changed by -50 ends at 0, not -20.
		Run(E(237, new[] { 1 }, new[] { -50f }), E(238, new[] { 2 }, new[] { 25f }));
		Assert.Equal(0, g.playerMetal[1]);
		Assert.Equal(research + 25, g.playerResearch[2], 0);
		// Aggressiveness 42.9 is stored as 42.
		Run(E(239, new[] { 2 }, b: new[] { false }), E(240, new[] { 2 }, new[] { 42.9f }), E(241, new[] { 2 }, new[] { 3f }), E(260, new[] { 2, 3 }));
		Assert.False(g.playerActive[2]);
		Assert.Equal(42, g.playerAIAggressiveness[2]);
		Assert.Equal(3, g.playerAITimeMax[2]);
		Assert.Equal(3, g.playerTeam[2]);
		// Player 1 cannot be deactivated; only players 2–6 can.
		Assert.Contains("Can only set active players 2-6", Run(E(239, new[] { 1 }, b: new[] { false })));
		Assert.True(g.playerActive[1]);

		// Upgrade 1: level 1 of max 2.
		Run(E(248, new[] { 1, 1, 5 }));
		Assert.Equal(2, g.upgradeLevel[1, 1]);
		Run(E(257, new[] { 1, 1, -1 }));
		Assert.Equal(1, g.upgradeMaxLevel[1, 1]);
		Assert.Equal(1, g.upgradeLevel[1, 1]);
		Run(E(257, new[] { 1, 1, 9 }));
		Assert.Equal(4, g.upgradeMaxLevel[1, 1]);

		// Unlocks come from the capsules of earlier levels.
		g.persistData.SetMissionComplete(1, 60, new System.Collections.Generic.HashSet<Vector2> { new Vector2(0, 4), new Vector2(1, -5) });
		g.level = 2;
		Run(E(247));
		Assert.Equal(1, g.upgradeMaxLevel[4, 1]);
		Assert.Equal(0, g.upgradeMaxLevel[1, 1]);
		Assert.True(g.unitBuildable[1, 5]);
		Assert.False(g.unitBuildable[1, 2]);

		Run(E(250, b: new[] { true, false, false, true }, f: new[] { 1f, 2f, 3f, 4f, 5f }));
		Assert.Equal(5, g.killBonus[1, 4]);
		Assert.NotEqual(5, g.killBonus[0, 4]);

		// Element 200 marks event 0 complete and element 242 with false clears it again.
		Run(E(200, new[] { 0 }, b: new[] { true }));
		Assert.True(g.events[0].complete);
		Run(E(242, new[] { 0, 1 }, b: new[] { false }));
		Assert.False(g.events[0].complete);
		Clean();
	}

	[Fact]
	public void ActionTechCapsuleAtTheLastTransport(){
		Level();
		Assert.Contains("No transports have been destroyed yet", Run(E(252, f: new[] { 100f, 0f })));
		// Transports (unit type 14) are not among this build's ships: the spot is the map's.
		g.lastTransportDestroyedCoords = new Vector3(720, 640, 0);
		// Element 251 sets tech type -3, and 252 places it at the stored spot on star 1 as capsule
		// 1, after the level's capsule 0.
		Run(E(251, new[] { -3 }), E(252, f: new[] { 100f, 0f }));
		TechCapsule c = g.techCapsules[1];
		Assert.Equal(1, c.techID);
		Assert.Equal(1, c.starNumber);
		Assert.Equal(-3, c.techType);
		Assert.Equal(720, c.transform.position.x, 0);
		Harness.Frames(2);
		Assert.Equal(720, g.cameraController.cameraX, 0);
		// Collecting the type -3 capsule makes unit 3 buildable for player 1.
		Ship(1, 1, 1, 720, 640);
		Harness.Frames(2);
		Assert.True(c.collected);
		Assert.True(g.unitBuildable[1, 3]);
		Clean();
	}

	[Fact]
	public void ActionOnScreenTexts(){
		Level();
		Run(E(207, new[] { 1 }, new[] { 65f }));
		// Both elements write the on-screen text; with both present, 254's output "x 0 y" is what
		// shows.
		Event shown = Ev(E(253, new[] { 1 }, s: new[] { "Reinforcements in", "!" }), E(254, s: new[] { "x", "y" }));
		Harness.Frames(1);
		Assert.Equal("x 0 y", g.eventText.text);
		// With 254 removed and the event reopened, 253 shows timer 1 as minutes and seconds: 65
		// less the frames already run reads 1:04.
		shown.elements.RemoveAt(1);
		shown.complete = false;
		Harness.Frames(1);
		Assert.Equal("Reinforcements in 1:04 !", g.eventText.text);
		Harness.Frames(1);
		Assert.Equal(string.Empty, g.eventText.text);
		Clean();
	}

	[Fact]
	public void ActionEventLogFileAndAchievement(){
		Level();
		Run(E(249, s: new[] { "run1" }));
		// Element 249 wrote "Event Data - run1.txt" in the logs folder, describing the level's
		// events.
		string file = FileManager.BuildFilePath(FileManager.GetFolderDataLogs(), "Event Data - run1.txt");
		string data = File.ReadAllText(file);
		Assert.Contains("Event 0 - Objectives", data);
		Assert.Contains("Player ally victory", data);
		Assert.Contains("FileName: run1", data);
		Assert.Contains("No triggers", data);
		Run(E(258, s: new[] { "WIN_1" }));
		Assert.DoesNotContain("Action Error", g.codeProfiler.eventText);
		Run(E(246, b: new[] { true }));
		Assert.True(Harness.Persist.hideGameDisplay);
		Assert.False(g.panelResources.activeSelf);
		Clean();
	}

	// ---- the error path ----

	[Fact]
	public void BadActionsLogTheirErrorAndDoNothing(){
		Level();
		float metal = g.playerMetal[1];
		// All three bad elements run in one pass; each logs its own error and the ones after it
		// still run.
		string log = Run(E(237, new[] { 9 }, new[] { 50f }), E(249, s: new[] { "" }), E(259, s: new[] { "Q", "", "B" }));
		Assert.Equal(metal, g.playerMetal[1]);
		Assert.Contains("Not a valid Player", log);
		Assert.Contains("File name cannot be blank", log);
		Assert.Contains("Text cannot be blank", log);
		Assert.False(Directory.Exists(FileManager.GetFolderDataLogs()) && Directory.GetFiles(FileManager.GetFolderDataLogs()).Length > 0);
		Assert.False(es.promptPanel.gameObject.activeSelf);
		// Achievement element 258 works only on campaign levels, so a "Shared" level type is
		// rejected.
		g.persistData.levelType = "Shared";
		Assert.Contains("only works with campaign missions", Run(E(258, s: new[] { "X" })));
		Clean();
	}

	// ---- bounds and blank values ----

	[Fact]
	public void UnitCountBelowPassDoesNotThrow(){
		Level();
		// Trigger 41 with a count of 0 for player 2 is evaluated without throwing, and the event
		// completes.
		Event ev = Ev(E(41, new[] { 2, 0 }), E(237, new[] { 1 }, new[] { 1f }));
		Harness.Frames(1);
		Assert.True(ev.complete);
		Clean();
	}

	[Fact]
	public void IdsEqualToTheArrayLengthLogAnError(){
		Level();
		// maxDebris and planetCount * moduleMax are each one past the last valid ID. Every element
		// logs instead of throwing: five debris errors and two module errors.
		int end = g.planetCount * g.moduleMax;
		string log = Run(E(210, new[] { g.maxDebris }), E(213, new[] { g.maxDebris }), E(214, new[] { g.maxDebris }), E(215, new[] { g.maxDebris }), E(216, new[] { g.maxDebris }), E(217, new[] { end }), E(219, new[] { end }));
		Assert.Equal(5, log.Split("Not a valid DebrisID").Length - 1);
		Assert.Equal(2, log.Split("Not a valid ModuleID").Length - 1);
		Clean();
	}

	[Fact]
	public void TechTypeMinusUnitsIsRejected(){
		Level();
		g.lastTransportDestroyedCoords = new Vector3(720, 640, 0);
		// Tech type -g.units is rejected and no capsule beyond the level's own is added.
		Assert.Contains("Not a valid Tech Type", Run(E(251, new[] { -g.units })));
		Assert.Single(g.techCapsules);
		Clean();
	}

	[Fact]
	public void BlankPromptTextDoesNotOpenThePrompt(){
		Level();
		Assert.Contains("Text cannot be blank", Run(E(259, s: new[] { "", "Yes", "No" })));
		Assert.False(es.promptPanel.gameObject.activeSelf);
		Clean();
	}

	[Fact]
	public void ModuleType20IsAccepted(){
		Level();
		es.loggingOn = true;
		// With logging on, checking trigger 47 for module type 20 writes nothing; action 255 with
		// type 20 passes the type check and fails only on location.
		Assert.False(Holds(47, new[] { 2, 20 }));
		Assert.Equal(string.Empty, g.codeProfiler.eventText);
		string log = Run(E(255, new[] { 2, 20 }, new[] { 100f, 0f }));
		Assert.DoesNotContain("Not a valid Module Type", log);
		Assert.Contains("Valid location not found", log);
		Clean();
	}
}
