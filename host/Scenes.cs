/*
 * Builds the Menu and Level scenes and their prefabs in code and wires them as an inspector would.
 * Register sets the invariant culture, drops cached prefabs and hands BuildMenu and BuildLevel to
 * EngineHost. Each build clears the scene list, creates objects through Make, which records the
 * game's own scripts, and then calls WireScene. Wire fills every unset engine-type public field
 * through Fill, which makes a child control, reuses a scene script or asks Prefab for a cached
 * prefab. Settle then applies the option, range and text tables to the controls just made.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Unity's part, built in code: the Menu and Level scenes and the prefabs they instantiate. Objects
/// get the real components; one reflection pass then fills every unset public field of an engine
/// type as a scene's inspector would hold it (a new child object with that component, arrays to
/// the sizes the code indexes). Art is blank.
/// </summary>
public static class Scenes {

	/// <summary>
	/// The game's assembly. A component whose type comes from it counts as one of the game's own
	/// scripts: it joins the scene list, is searched for rather than created when a field needs
	/// one, and is wired inside prefabs.
	/// </summary>
	static readonly Assembly game = typeof(GameController).Assembly;
	/// <summary>
	/// Game scripts of the scene being built, in creation order. Get, Fill and Settle search it,
	/// and each build clears it first.
	/// </summary>
	static readonly List<MonoBehaviour> scene = new List<MonoBehaviour>();
	/// <summary>
	/// Prefabs keyed by owner class, field and index, so every fill of the same field and index
	/// gets one shared object.
	/// </summary>
	static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();

	// Arrays whose length only the scene gives, or longer than the code's default ("Class.field").
	static readonly Dictionary<string, int> sizes = new Dictionary<string, int> {
		{ "GameController.prefabIcon", 7 }, { "GameController.prefabPlanet", 7 }, { "GameController.prefabUnit", 11 },
		{ "GameController.prefabModule", 21 }, { "GameController.prefabDebris", 3 }, { "GameController.prefabProjectile", 11 },
		{ "GameController.prefabProjectileLaunch", 11 }, { "GameController.prefabProjectileHit", 11 },
		{ "GameController.prefabExplosion", 6 }, { "GameController.prefabShieldImpact", 5 },
		{ "MenuCampaign.mapBoxColor", 6 }, { "MenuEditor.mapBoxColor", 6 }, { "MenuSharedMaps.mapBoxColor", 6 },
		{ "MenuBattleSimulator.playerDifficulty", 7 }, { "MenuBattleSimulator.playerColor", 7 },
		{ "MenuBattleSimulator.playerTeam", 7 }, { "MenuBattleSimulator.labelplayer", 7 },
		{ "PanelMainMenu.fileButtons", 0 }, { "PanelMenu.fileButtons", 0 }, { "Music.tracks", 3 },
		{ "PanelEditor.pages", 110 }, { "PanelEditor.navigationButtons", 110 }, { "PanelEditor.pageNames", 110 },
		{ "PanelEditor.helpText", 11 }, { "PanelUnit.oFormation", 4 }, { "PanelEditor.editorTab", 11 }, { "PanelEditor.editorHelpPage", 11 },
		{ "PanelEditor.playerLabel", 8 }, { "PanelEditor.playerEdit", 8 }, { "PanelEditor.playerActive", 8 }, { "PanelEditor.playerTeam", 8 },
		{ "PanelEditor.playerUpgradeLevel", 16 }, { "PanelEditor.playerUpgradeMax", 16 },
		{ "PanelEditor.playerLabelUnit", 20 }, { "PanelEditor.playerUnit", 20 }, { "PanelEditor.elementVariableLabel", 10 },
		{ "PanelEditor.varInt", 5 }, { "PanelEditor.varFloat", 5 }, { "PanelEditor.varString", 5 }, { "PanelEditor.varBool", 5 },
		{ "PanelEditor.varVector2", 5 }, { "PanelEditor.varVector2X", 5 }, { "PanelEditor.varVector2Y", 5 },
	};

	// Engine-type fields of prefab scripts that the prefab itself holds (the rest stay unset).
	static readonly HashSet<string> prefabHolds = new HashSet<string> {
		"Music.sound", "Music.tracks", "PlanetPoint.planetLight", "AlertButton.top", "FileButton.textName", "FileButton.textTime",
		"LevelButton.textName", "ElementButton.text", "ElementButton.foreground", "Unit.thruster",
	};

	// Object names the code looks for.
	static readonly Dictionary<string, string> names = new Dictionary<string, string> {
		{ "MenuEditor.levelListContainer", "ContentContainer" }, { "MenuSharedMaps.levelListContainer", "ContentContainer" },
	};

	/// <summary>Invariant numbers, the two scenes registered, the prefabs made anew.</summary>
	public static void Register(){
		// Invariant culture both for this thread and as the default for new threads, so numbers
		// format and parse with a point as the decimal separator on any machine.
		CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
		CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
		// Cleared so that a new registration builds every prefab afresh.
		prefabs.Clear();
		EngineHost.RegisterScene("Menu", BuildMenu);
		EngineHost.RegisterScene("Level", BuildLevel);
	}

	static void BuildMenu(){
		scene.Clear();
		// MainCamera is the tag the engine uses to find the main camera.
		Make("Main Camera", null, typeof(Camera)).tag = "MainCamera";
		Make("EventSystem", null, typeof(EventSystem));
		Make("Steam", null, typeof(SteamManager), typeof(SteamScript));
		GameObject canvas = Make("Canvas", null, typeof(RectTransform));
		Make("MenuMain", canvas, typeof(MenuMain), typeof(PanelMainMenu));
		Make("MenuCampaign", canvas, typeof(MenuCampaign));
		Make("MenuSharedMaps", canvas, typeof(MenuSharedMaps));
		Make("MenuBattleSimulator", canvas, typeof(MenuBattleSimulator));
		Make("MenuEditor", canvas, typeof(MenuEditor));
		// Wiring must come before the line below, because wiring is what gives MenuBattleSimulator
		// the colorPicker object that the child is added to.
		WireScene();
		// The colour picker's one child in the scene, which MenuBattleSimulator.Initiate keeps.
		Make("Background", Get<MenuBattleSimulator>().colorPicker, typeof(RectTransform), typeof(Image));
	}

	static void BuildLevel(){
		scene.Clear();
		GameObject camera = Make("Main Camera", null, typeof(Camera), typeof(CameraController));
		camera.tag = "MainCamera";
		camera.GetComponent<Camera>().orthographic = true;
		Make("EventSystem", null, typeof(EventSystem));
		// The panels start before GameController, which opens the editor that PanelEditor.Start hides.
		GameObject canvas = Make("Canvas", null, typeof(RectTransform));
		foreach (Type t in new[] { typeof(PanelMenu), typeof(PanelEditor), typeof(PanelModule), typeof(PanelSolarModule), typeof(PanelUnit), typeof(PanelAutobuild), typeof(PanelUpgrade) }) {
			Make(t.Name, canvas, t);
		}
		// One object carries GameController and its helper scripts. Fill gives any field of one of
		// these types the single instance made here, since it is the first match in the scene
		// list.
		Make("GameController", null, typeof(GameController), typeof(MapLoader), typeof(MapSaver), typeof(MapRestarter), typeof(MapGenerator),
			typeof(MapFinalizer), typeof(GameAI), typeof(Events), typeof(CodeProfiler)).tag = "GameController";
		// Wired only after every script exists, because Fill links scripts to each other by
		// searching the scene list.
		WireScene();
		// Hidden in the scene until the code shows them.
		Get<Events>().dialogPanel.gameObject.SetActive(false);
		Get<GameController>().panelGameOver.SetActive(false);
	}

	/// <summary>A new object with the given components; own scripts join the scene being built.</summary>
	public static GameObject Make(string name, GameObject parent, params Type[] types){
		GameObject g = new GameObject(name);
		// A null parent leaves the object at the root.
		if (parent != null) {
			g.transform.SetParent(parent.transform);
		}
		foreach (Type t in types) {
			Component c = g.AddComponent(t);
			// Engine components never join the scene list, and neither do game scripts inside
			// prefabs. IsPrefab keeps prefab children out because their root carries the prefab:
			// prefix, and it is false for a null parent.
			if (c is MonoBehaviour b && t.Assembly == game && !parent.IsPrefab()) {
				scene.Add(b);
			}
		}
		return g;
	}

	static bool IsPrefab(this GameObject g){
		// Checks the root rather than the object itself, so a child at any depth under a prefab
		// counts. A null object is not a prefab.
		return g != null && g.transform.root.gameObject.name.StartsWith("prefab:");
	}

	static void WireScene(){
		// Loops over a copy, so the loop still works if the list changes while Wire runs Fill and
		// Make.
		foreach (MonoBehaviour b in scene.ToArray()) {
			Wire(b, false);
		}
		// Settle runs only after all wiring, when the dropdowns and sliders it sets exist.
		Settle();
	}

	/// <summary>Fills the unset public fields of one script, as its inspector would.</summary>
	static void Wire(MonoBehaviour c, bool prefab){
		// Keys are the runtime class name plus the field name, e.g. PanelEditor.pages, and are
		// matched against the sizes, names, prefabHolds and Settle tables. A subclass is keyed by
		// its own name, not its base's.
		Type type = c.GetType();
		foreach (FieldInfo f in type.GetFields(BindingFlags.Public | BindingFlags.Instance)) {
			string key = type.Name + "." + f.Name;
			Type t = f.FieldType;
			// Only one-dimensional arrays are sized and filled; multi-dimensional arrays are left
			// alone.
			if (t.IsArray && t.GetArrayRank() == 1) {
				Array a = (Array)f.GetValue(c);
				// A listed size replaces the array when it is missing or has another length,
				// keeping the old entries that fit. A 3-entry array sized 7 keeps those 3 and
				// gains 4 null entries. A size of 0 gives an empty array, so nothing is made for
				// it.
				if (sizes.TryGetValue(key, out int n) && (a == null || a.Length != n)) {
					Array b = Array.CreateInstance(t.GetElementType(), n);
					if (a != null) {
						Array.Copy(a, b, Math.Min(a.Length, n));
					}
					f.SetValue(c, a = b);
				}
				// Arrays of non-engine elements, such as numbers or strings, are only sized.
				// Arrays with no listed size and no value stay null.
				if (a == null || !typeof(UnityEngine.Object).IsAssignableFrom(t.GetElementType())) {
					continue;
				}
				for (int i = 0; i < a.Length; i++) {
					// The cast makes the comparison use the engine object's null check. Only empty
					// entries are filled, each with its own index, so entry 3 of pages is named
					// pages3.
					if ((UnityEngine.Object)a.GetValue(i) == null) {
						a.SetValue(Fill(c, key, t.GetElementType(), i, prefab), i);
					}
				}
			}
			else if (typeof(UnityEngine.Object).IsAssignableFrom(t) && (UnityEngine.Object)f.GetValue(c) == null) {
				// Non-array engine references are filled only when unset. They get index -1, which
				// leaves the index off the object's name.
				f.SetValue(c, Fill(c, key, t, -1, prefab));
			}
		}
	}

	static UnityEngine.Object Fill(MonoBehaviour owner, string key, Type t, int index, bool prefab){
		// The field name after the class, e.g. pages from PanelEditor.pages.
		string field = key.Substring(key.IndexOf('.') + 1);
		// The name comes from the names table if listed, otherwise from the field and index:
		// PanelEditor.pages entry 3 becomes pages3, and a plain field keeps its own name.
		string name = names.TryGetValue(key, out string n) ? n : field + (index >= 0 ? index.ToString() : "");
		// Three kinds of field get prefab references: any field whose name contains prefab in any
		// case, GameObject fields starting with effect, and mapBoxColor. They point at the shared
		// prefab and never at a new scene object.
		if (field.ToLower().Contains("prefab") || (field.StartsWith("effect") && t == typeof(GameObject)) || field == "mapBoxColor") {
			GameObject p = Prefab(key, index);
			// A component field gets that component from the prefab, or null if Prefabs.Build gave
			// the prefab none.
			return t == typeof(GameObject) ? (UnityEngine.Object)p : p.GetComponent(t);
		}
		// Game script references are never created. The first script of a matching type,
		// subclasses included, is taken from the prefab's own hierarchy when wiring a prefab, and
		// from the scene list otherwise. If none matches, the field stays null.
		if (t.Assembly == game) {
			GameObject root = owner.transform.root.gameObject;
			foreach (MonoBehaviour b in prefab ? root.GetComponentsInChildren<MonoBehaviour>() : scene.ToArray()) {
				if (t.IsInstanceOfType(b)) {
					return b;
				}
			}
			return null;
		}
		// Inside prefabs, engine references are made only for the keys listed in prefabHolds; the
		// rest stay null.
		if (prefab && !prefabHolds.Contains(key)) {
			return null;
		}
		if (t == typeof(AudioClip)) {
			// A sound clip needs no object, so it is returned before any holder is made.
			return new AudioClip();
		}
		// Each control sits on its own object under a holder, so its parent is its own (a button's
		// label, a swatch group) and hiding it hides nothing else.
		GameObject holder = Make(name + " holder", owner.gameObject, typeof(RectTransform));
		if (t == typeof(GameObject)) {
			return Make(name, holder, typeof(RectTransform), typeof(Image), typeof(MeshRenderer));
		}
		// Every object already has a Transform, so these fields get the transform of a new
		// RectTransform object instead of an added component.
		if (t == typeof(Transform) || t == typeof(RectTransform)) {
			return Make(name, holder, typeof(RectTransform)).transform;
		}
		// A Renderer field gets a MeshRenderer; any other type is added as itself beside a
		// RectTransform.
		GameObject g = Make(name, holder, typeof(RectTransform), t == typeof(Renderer) ? typeof(MeshRenderer) : t);
		// Buttons, toggles and dropdowns also get an Image and a child label with a Text.
		if (t == typeof(Button) || t == typeof(Toggle) || t == typeof(Dropdown)) {
			g.AddComponent<Image>();
			Make(name + " label", g, typeof(Text));
		}
		if (t == typeof(InputField)) {
			// The input field's text component is a child Text, made and assigned here.
			g.GetComponent<InputField>().textComponent = Make(name + " text", g, typeof(Text)).GetComponent<Text>();
		}
		return g.GetComponent(t);
	}

	/// <summary>A prefab, made once and kept outside the scenes, as an asset is.</summary>
	static GameObject Prefab(string key, int index){
		// The id is the key plus the index in brackets, e.g. GameController.prefabUnit[3]. The
		// same field name under two classes, such as MenuCampaign.mapBoxColor and
		// MenuEditor.mapBoxColor, gives separate prefabs.
		string id = key + (index >= 0 ? "[" + index + "]" : "");
		// A cached prefab is reused unless the engine's null check reports it gone, in which case
		// it is built again.
		if (prefabs.TryGetValue(id, out GameObject p) && p != null) {
			return p;
		}
		// The prefab: prefix is what IsPrefab looks for, so the prefab's scripts and children stay
		// out of the scene list.
		p = new GameObject("prefab:" + id);
		EngineHost.MarkAsPrefab(p);
		// Build gets only the field name and the index; the owning class plays no part in what is
		// built.
		Prefabs.Build(p, key.Substring(key.IndexOf('.') + 1), index);
		// Wires every game script on the prefab and its children with prefab set. They then find
		// other scripts only within the prefab and get only the engine references listed in
		// prefabHolds.
		foreach (MonoBehaviour b in p.GetComponentsInChildren<MonoBehaviour>()) {
			if (b.GetType().Assembly == game) {
				Wire(b, true);
			}
		}
		// Stored only after building and wiring have finished.
		prefabs[id] = p;
		return p;
	}

	/// <summary>The first script of that type in the scene last built (for the tests).</summary>
	public static T Get<T>() where T : MonoBehaviour {
		// Returns the first match in creation order. The null check is the engine's, so destroyed
		// scripts are skipped.
		foreach (MonoBehaviour b in scene) {
			if (b is T t && t != null) {
				return t;
			}
		}
		return null;
	}

	// Dropdown options and slider ranges a scene's inspector gives ("Class.field"; arrays: every entry).
	static readonly string[] playerOptions = { "Neutral", "Player", "AI 1", "AI 2", "AI 3", "AI 4", "AI 5", "AI 6" };
	/// <summary>
	/// Dropdown options per field. Every dropdown of an array field gets the full list, so all
	/// seven MenuBattleSimulator.playerTeam dropdowns get the six teams.
	/// </summary>
	static readonly Dictionary<string, string[]> options = new Dictionary<string, string[]> {
		{ "PanelEditor.starPlayer", playerOptions }, { "PanelEditor.starOwnershipPlayer", playerOptions }, { "PanelEditor.unitPlayer", playerOptions },
		{ "PanelEditor.planetBonusType", new[] { "None", "Command", "Metal", "Build Speed", "Research", "Attack Speed", "Health" } },
		{ "PanelEditor.unitBehavior", new[] { "Aggressive", "On the Move", "Defensive" } },
		{ "PanelEditor.unitFormation", new[] { "None", "Line", "Wedge", "Ring" } },
		{ "PanelEditor.playerTeam", new[] { "Team 1", "Team 2", "Team 3", "Team 4", "Team 5", "Team 6", "Team 7" } },
		{ "PanelEditor.gameBackground", new[] { "Background 1", "Background 2", "Background 3" } },
		{ "MenuBattleSimulator.playerTeam", new[] { "Team 1", "Team 2", "Team 3", "Team 4", "Team 5", "Team 6" } },
		{ "MenuBattleSimulator.playerDifficulty", new[] { "Easiest", "Easy", "Normal", "Hard", "Harder", "Hardest" } },
		{ "MenuSharedMaps.levelMyRatingText", new[] { "", "1", "2", "3", "4", "5" } },
	};
	/// <summary>
	/// Fixed strings copied into a string array field, entry by entry from the start.
	/// </summary>
	static readonly Dictionary<string, string[]> texts = new Dictionary<string, string[]> {
		{ "PanelEditor.pageNames", new[] { "Map", "Star", "Planet", "Module", "Ships", "Moon", "Asteroid", "Ring", "Debris", "Player", "Tech Capsule" } },
	};
	/// <summary>
	/// Slider limits per field, the minimum first and the maximum second.
	/// </summary>
	static readonly Dictionary<string, float[]> ranges = new Dictionary<string, float[]> {
		{ "PanelEditor.gameWidth", new[] { 500f, 10000 } }, { "PanelEditor.gameHeight", new[] { 500f, 10000 } },
		{ "PanelEditor.settingSystemSize", new[] { 50f, 500 } }, { "PanelEditor.settingPlanets", new[] { 0f, 10 } },
		{ "PanelEditor.starRadius", new[] { 5f, 100 } }, { "PanelEditor.starSystemSize", new[] { 50f, 1000 } }, { "PanelEditor.starOwnershipLevelMax", new[] { 1f, 200000 } },
		{ "PanelEditor.planetRadius", new[] { 1f, 15 } }, { "PanelEditor.planetRotation", new[] { 0f, 360 } }, { "PanelEditor.planetRotationSpeed", new[] { -1f, 1 } },
		{ "PanelEditor.moduleLevel", new[] { 1f, 3 } },
		{ "PanelEditor.unitHealth", new[] { 0f, 100 } }, { "PanelEditor.unitShield", new[] { 0f, 100 } }, { "PanelEditor.unitRotation", new[] { 0f, 360 } },
		{ "PanelEditor.moonOrbitDistance", new[] { 0f, 100 } }, { "PanelEditor.moonOrbitSpeed", new[] { -0.1f, 0.1f } }, { "PanelEditor.moonRotationSpeed", new[] { -1f, 1 } },
		{ "PanelEditor.moonMetal", new[] { 0f, 5000000 } },
		{ "PanelEditor.asteroidOrbitSpeed", new[] { -0.2f, 0.2f } }, { "PanelEditor.asteroidRotationSpeed", new[] { -1f, 1 } }, { "PanelEditor.asteroidMetal", new[] { 0f, 5000 } },
		{ "PanelEditor.ringOrbitSpeed", new[] { 0f, 0.2f } }, { "PanelEditor.ringRotationSpeed", new[] { 0f, 1 } }, { "PanelEditor.ringThickness", new[] { 0f, 20 } },
		{ "PanelEditor.ringAsteroids", new[] { 1f, 1000 } },
		{ "PanelEditor.debrisVelocityX", new[] { -10f, 10 } }, { "PanelEditor.debrisVelocityY", new[] { -10f, 10 } }, { "PanelEditor.debrisRotationSpeed", new[] { -1f, 1 } },
		{ "PanelEditor.debrisMetal", new[] { 0f, 5000 } },
		{ "PanelEditor.playerBaseMetalStorage", new[] { 0f, 200 } }, { "PanelEditor.playerBaseResearchStorage", new[] { 0f, 400 } }, { "PanelEditor.playerBaseCommand", new[] { 0f, 1000 } },
		{ "PanelEditor.playerRelayModules", new[] { 0f, 100 } }, { "PanelEditor.playerRefineryModules", new[] { 0f, 100 } }, { "PanelEditor.playerFactoryModules", new[] { 0f, 100 } },
		{ "PanelEditor.playerResearchModules", new[] { 0f, 100 } }, { "PanelEditor.playerTurretModules", new[] { 0f, 100 } },
		{ "PanelEditor.playerProcessingFrequency", new[] { 0f, 60 } }, { "PanelEditor.playerAggressiveness", new[] { 0f, 100 } }, { "PanelEditor.playerSystemAttackDistance", new[] { 0f, 20 } },
		{ "PanelEditor.playerStrengthRatio", new[] { 0f, 5 } }, { "PanelEditor.playerAbilityCheckChance", new[] { 0f, 100 } }, { "PanelEditor.playerAbilityUsageChance", new[] { 0f, 100 } },
		{ "PanelEditor.playerColorR", new[] { 0f, 255 } }, { "PanelEditor.playerColorG", new[] { 0f, 255 } }, { "PanelEditor.playerColorB", new[] { 0f, 255 } },
		{ "MenuBattleSimulator.stars", new[] { 2f, 40 } }, { "MenuBattleSimulator.systemSize", new[] { 100f, 300 } },
		{ "MenuBattleSimulator.planets", new[] { 0f, 8 } }, { "MenuBattleSimulator.mapSize", new[] { 4f, 40 } },
		{ "MenuBattleSimulator.lanes", new[] { 0f, 10 } }, { "MenuBattleSimulator.enemies", new[] { 1f, 5 } },
		{ "MenuBattleSimulator.metalStart", new[] { 0f, 20 } }, { "MenuBattleSimulator.metalStorage", new[] { 1f, 20 } },
		{ "MenuBattleSimulator.researchStart", new[] { 0f, 20 } }, { "MenuBattleSimulator.researchStorage", new[] { 1f, 40 } },
		{ "MenuBattleSimulator.command", new[] { 1f, 40 } }, { "MenuBattleSimulator.upgradeModules", new[] { 1f, 5 } },
		{ "MenuBattleSimulator.upgradeEconomy", new[] { 0f, 10 } }, { "MenuBattleSimulator.upgradeMilitary", new[] { 0f, 10 } },
		{ "MenuEditor.mapWidth", new[] { 1000f, 10000 } }, { "MenuEditor.mapHeight", new[] { 1000f, 10000 } },
		{ "PanelAutobuild.sliders", new[] { 0f, 100 } },
	};
	// Ranged sliders that hold whole numbers: those the code reads as a count or a step.
	static readonly HashSet<string> whole = new HashSet<string> {
		"MenuBattleSimulator.stars", "MenuBattleSimulator.systemSize", "MenuBattleSimulator.planets", "MenuBattleSimulator.mapSize",
		"MenuBattleSimulator.lanes", "MenuBattleSimulator.enemies", "MenuBattleSimulator.metalStart", "MenuBattleSimulator.metalStorage",
		"MenuBattleSimulator.researchStart", "MenuBattleSimulator.researchStorage", "MenuBattleSimulator.command",
		"MenuBattleSimulator.upgradeModules", "MenuBattleSimulator.upgradeEconomy", "MenuBattleSimulator.upgradeMilitary",
		"PanelEditor.settingPlanets", "PanelEditor.starOwnershipLevelMax", "PanelEditor.moduleLevel", "PanelEditor.ringAsteroids",
		"PanelEditor.playerBaseMetalStorage", "PanelEditor.playerBaseResearchStorage", "PanelEditor.playerBaseCommand",
		"PanelEditor.playerAggressiveness", "PanelEditor.playerSystemAttackDistance", "PanelEditor.playerAbilityCheckChance",
		"PanelEditor.playerAbilityUsageChance",
	};

	/// <summary>The options, ranges and whole numbers of the tables above, set on the scene's controls.</summary>
	static void Settle(){
		foreach (MonoBehaviour b in scene) {
			foreach (FieldInfo f in b.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance)) {
				string key = b.GetType().Name + "." + f.Name;
				object v = f.GetValue(b);
				// Copies as many strings as both arrays hold. pageNames is sized 110, so its first
				// 11 entries get these names and the rest are left as they were.
				if (v is string[] t && texts.TryGetValue(key, out string[] x)) {
					Array.Copy(x, t, Math.Min(x.Length, t.Length));
				}
				// A single value is wrapped as a one-entry sequence so that arrays and plain
				// fields share this loop. A null field gives one null entry, which matches neither
				// control.
				foreach (object c in v is Array a ? (IEnumerable<object>)a.Cast<object>() : new[] { v }) {
					if (c is Dropdown d && options.TryGetValue(key, out string[] o)) {
						// Existing options are cleared first, so settling replaces them rather
						// than appending to them.
						d.ClearOptions();
						d.AddOptions(new List<string>(o));
					}
					if (c is Slider s && ranges.TryGetValue(key, out float[] r)) {
						// Sliders whose key is in the whole set move in whole steps; the rest take
						// fractions.
						s.wholeNumbers = whole.Contains(key);
						s.maxValue = r[1];
						s.minValue = r[0];
					}
				}
			}
		}
	}
}
