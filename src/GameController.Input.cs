using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

/// <summary>
/// The player's input: selection by click and drag box, control groups, move and attack orders,
/// rally points, ability targets, and the building of modules. Selection types: 1 stars, 2
/// planets, 3 modules, 4 ships, 5 debris; in the editor also 10 a player, 11 tech capsules and 12
/// projectiles (kept in selectedProjectiles).
/// </summary>
public partial class GameController {

	public MoveCursor prefabMoveCursor;
	public Image dragBox;

	static readonly KeyCode[] groupKeys = { KeyCode.Alpha0, KeyCode.Alpha1, KeyCode.Alpha2, KeyCode.Alpha3, KeyCode.Alpha4, KeyCode.Alpha5, KeyCode.Alpha6, KeyCode.Alpha7, KeyCode.Alpha8, KeyCode.Alpha9 };

	private bool leftPressed, rightPressed, rightDragged;
	private Vector3 dragBoxStart, dragBoxStartScreen, rightStartScreen, rightLastScreen;
	// The object found by PickObject: its owner, its id and, for type 12, the projectile.
	private int pickPlayer, pickID;
	private Projectile pickProjectile;
	private Dictionary<Unit, int> attacksOnArrival = new Dictionary<Unit, int>();

	/// <summary>
	/// Called every frame by Update. Presses are ignored while selectionFrameDelay counts down. The
	/// left release selects, or sets the rally point or ability target that is armed; a right
	/// click gives an order or disarms them; a right drag pans when the setting allows it.
	/// </summary>
	void UpdateInput() {

		ctrl = Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl);
		checkInput = !panelEditor.IgnoreInput();
		bool shift = Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift);

		rallyPointIcon.gameObject.SetActive(settingRallyPoint);
		if (settingRallyPoint) {
			rallyPointIcon.rectTransform.position = Input.mousePosition;
		}

		if (panelMenuShown) {
			PreventSelection();
			return;
		}

		bool blocked = selectionFrameDelay > 0;
		if (blocked) {
			selectionFrameDelay--;
		}

		if (checkInput) {
			UpdateGroupKeys(shift);
		}

		Vector3 world = Camera.main.ScreenToWorldPoint(Input.mousePosition);
		world.z = 0;

		if (Input.GetMouseButtonDown(0) && !blocked) {
			leftPressed = true;
			dragBoxStart = world;
			dragBoxStartScreen = Input.mousePosition;
			dragBoxEnd = world;
		}
		if (leftPressed) {
			if (Input.GetMouseButton(0)) {
				dragBoxEnd = world;
				if (Vector3.Distance(Input.mousePosition, dragBoxStartScreen) > 4) {
					dragBoxActive = true;
				}
				// The editor moves objects with a Ctrl drag, so no box is drawn then.
				if (dragBoxActive && !(editMode && ctrl)) {
					dragBox.gameObject.SetActive(true);
					dragBox.rectTransform.position = (dragBoxStartScreen + Input.mousePosition) / 2;
					dragBox.rectTransform.sizeDelta = new Vector2(Mathf.Abs(Input.mousePosition.x - dragBoxStartScreen.x), Mathf.Abs(Input.mousePosition.y - dragBoxStartScreen.y));
				}
			}
			else {
				LeftRelease(world, shift);
				ClearDragBox();
			}
		}

		if (Input.GetMouseButtonDown(1) && !blocked) {
			rightPressed = true;
			rightDragged = false;
			rightStartScreen = Input.mousePosition;
			rightLastScreen = Input.mousePosition;
		}
		if (rightPressed) {
			if (Input.GetMouseButton(1)) {
				if (persistData.panRightClickDrag && (rightDragged || Vector3.Distance(Input.mousePosition, rightStartScreen) > 4)) {
					rightDragged = true;
					// The map follows the pointer: pixels times world units per pixel.
					cameraController.cameraX -= (Input.mousePosition.x - rightLastScreen.x) * cameraController.gameUnitToPixel;
					cameraController.cameraY -= (Input.mousePosition.y - rightLastScreen.y) * cameraController.gameUnitToPixel;
					cameraController.positionChanged = true;
					cameraController.cameraChanged = true;
					cameraController.UpdateCameraPosition();
				}
				rightLastScreen = Input.mousePosition;
			}
			else {
				rightPressed = false;
				if (!rightDragged) {
					RightClick(world);
				}
			}
		}

	}

	/// <summary>
	/// Ctrl + digit stores player 1's selected ships as group 0-9; the digit alone selects the
	/// group again (Shift adds it to the selection).
	/// </summary>
	void UpdateGroupKeys(bool shift) {
		for (int g = 0; g < 10; g++) {
			if (Input.GetKeyDown(groupKeys[g])) {
				if (ctrl) {
					if (selectionType == 4 && selectionPlayer == 1) {
						UpdateUnitGroup("clear", 1, g, 0);
						foreach (int u in selectionList) {
							UpdateUnitGroup("add", 1, g, u);
						}
					}
				}
				else if (unitGroups[1, g].Count > 0) {
					if (!shift) {
						ClearUnitSelection();
					}
					foreach (int u in unitGroups[1, g]) {
						if (playerUnitActive[1, u]) {
							AddUnitToSelectionB(4, u, 1);
						}
					}
				}
			}
		}
	}

	void LeftRelease(Vector3 world, bool shift) {
		if (settingAbility > 0) {
			AbilityAt(world);
			settingAbility = 0;
		}
		else if (settingRallyPoint) {
			RallyPointAt(world);
		}
		else if (editMode && ctrl) {
			// A Ctrl drag in the editor moves objects or lays star lanes; PanelEditor handles it.
		}
		else if (dragBoxActive) {
			BoxSelect(shift);
		}
		else {
			ClickSelect(world, shift);
		}
	}

	/// <summary>
	/// Selects what is under the pointer. Shift adds it, or takes it out when it is already
	/// selected. A second click within selectionDoubleClickTime selects the ships (or modules) of
	/// the same type on screen, or the planets of a star.
	/// </summary>
	void ClickSelect(Vector3 world, bool shift) {
		int t = PickObject(world);
		if (t == 0) {
			if (!shift) {
				ClearUnitSelection();
			}
			return;
		}
		bool doubleClick = false;
		if (t == 4) {
			Unit u = playerUnits[pickPlayer, pickID];
			doubleClick = SecondClick(ref u.selectionLastClick, u.selectionDoubleClickTime);
		}
		else if (t == 3) {
			doubleClick = SecondClick(ref modules[pickID].selectionLastClick, modules[pickID].selectionDoubleClickTime);
		}
		else if (t == 1) {
			doubleClick = SecondClick(ref stars[pickID].selectionLastClick, stars[pickID].selectionDoubleClickTime);
		}

		if (shift && !doubleClick && selectionType == t && selectionPlayer == pickPlayer && selectionList.Contains(pickID)) {
			RemoveFromSelection(pickID);
			return;
		}
		if (!shift) {
			ClearUnitSelection();
		}
		if (t == 12) {
			if (selectionType != 12) {
				ClearUnitSelection();
			}
			selectionType = 12;
			selectedProjectiles.Add(pickProjectile);
			return;
		}
		AddUnitToSelectionB(t, pickID, pickPlayer);

		if (doubleClick) {
			Rect view = cameraController.screenWorldBounds;
			if (t == 4) {
				int unitType = playerUnits[pickPlayer, pickID].unitType;
				for (int k = 0; k < unitMax; k++) {
					if (playerUnitActive[pickPlayer, k] && playerUnits[pickPlayer, k].unitType == unitType && view.Contains(playerUnits[pickPlayer, k].centerPoint2)) {
						AddUnitToSelectionB(4, k, pickPlayer);
					}
				}
			}
			else if (t == 3) {
				int moduleType = modules[pickID].moduleType;
				for (int i = 0; i < planetCount * moduleMax; i++) {
					if (moduleActive[i] && modules[i].player == pickPlayer && modules[i].moduleType == moduleType && view.Contains(modules[i].transform.position)) {
						AddUnitToSelectionB(3, i, pickPlayer);
					}
				}
			}
			else if (t == 1) {
				for (int p = 0; p < planetCount; p++) {
					if (planets[p].starNumber == pickID && (!planets[p].destroyed || editMode)) {
						AddUnitToSelectionB(2, p, stars[pickID].player);
					}
				}
			}
		}
	}

	// Records this click in lastClick; true when it follows the last within time. A last click of
	// 0 is none: clicks in the level's first half second are single.
	bool SecondClick(ref float lastClick, float time) {
		float now = Time.timeSinceLevelLoad;
		bool second = lastClick > 0 && now - lastClick < time;
		lastClick = now;
		return second;
	}

	/// <summary>
	/// The drag box takes player 1's ships inside it (in the editor any player's, player 1
	/// first); without ships the editor's projectiles, then planets, then in the editor debris.
	/// </summary>
	void BoxSelect(bool shift) {
		Rect box = new Rect(Mathf.Min(dragBoxStart.x, dragBoxEnd.x), Mathf.Min(dragBoxStart.y, dragBoxEnd.y), Mathf.Abs(dragBoxEnd.x - dragBoxStart.x), Mathf.Abs(dragBoxEnd.y - dragBoxStart.y));
		List<int> found = new List<int>();
		int owner = -1;
		for (int q = 0; q <= players && owner == -1; q++) {
			// Player 1 is looked at first, then the others from 0 up in the editor.
			int p = q == 0 ? 1 : (q == 1 ? 0 : q);
			if (p == 1 || editMode) {
				for (int k = 0; k < unitMax; k++) {
					if (playerUnitActive[p, k] && !playerUnits[p, k].dead && box.Contains(playerUnits[p, k].centerPoint2)) {
						found.Add(k);
						owner = p;
					}
				}
			}
		}
		int t = 4;
		if (owner == -1 && editMode) {
			List<Projectile> shots = new List<Projectile>();
			foreach (GameObject g in GameObject.FindGameObjectsWithTag("Projectile")) {
				Projectile pr = g.GetComponent<Projectile>();
				if (box.Contains(pr.centerPoint2)) {
					shots.Add(pr);
				}
			}
			if (shots.Count > 0) {
				if (selectionType != 12 || !shift) {
					ClearUnitSelection();
				}
				selectionType = 12;
				selectedProjectiles.UnionWith(shots);
				return;
			}
		}
		if (owner == -1) {
			t = 2;
			for (int i = 0; i < planetCount; i++) {
				PlanetPoint pl = planets[i];
				if ((pl.player == 1 || editMode) && (owner == -1 || pl.player == owner) && (!pl.destroyed || editMode) && box.Contains(pl.centerPoint2)) {
					found.Add(i);
					owner = pl.player;
				}
			}
		}
		if (owner == -1 && editMode) {
			t = 5;
			for (int i = 0; i < maxDebris; i++) {
				if (debriActive[i] && box.Contains(debris[i].centerPoint2)) {
					found.Add(i);
					owner = 0;
				}
			}
		}
		if (!shift) {
			ClearUnitSelection();
		}
		foreach (int i in found) {
			AddUnitToSelectionB(t, i, owner);
		}
	}

	/// <summary>
	/// What lies under the point, as a selection type (0 nothing): ships before modules, tech
	/// capsules and projectiles (editor only), debris, planets and stars. Sets pickPlayer, pickID
	/// and for projectiles pickProjectile.
	/// </summary>
	int PickObject(Vector2 w) {
		float best = float.MaxValue;
		for (int p = 0; p <= players; p++) {
			for (int k = 0; k < unitMax; k++) {
				if (playerUnitActive[p, k] && !playerUnits[p, k].dead) {
					float d = (w - playerUnits[p, k].centerPoint2).sqrMagnitude;
					if (d < playerUnits[p, k].selectionMagnitude && d < best) {
						best = d;
						pickPlayer = p;
						pickID = k;
					}
				}
			}
		}
		if (best < float.MaxValue) {
			return 4;
		}
		for (int i = 0; i < planetCount * moduleMax; i++) {
			if (moduleActive[i] && Near(w, modules[i].transform.position, modules[i].selectionBoxPadding / 2, ref best)) {
				pickPlayer = modules[i].player;
				pickID = i;
			}
		}
		if (best < float.MaxValue) {
			return 3;
		}
		if (editMode) {
			foreach (TechCapsule tc in techCapsules) {
				if (Near(w, tc.centerPoint2, tc.selectionBoxPadding / 2, ref best)) {
					pickPlayer = 0;
					pickID = tc.techID;
				}
			}
			if (best < float.MaxValue) {
				return 11;
			}
			foreach (GameObject g in GameObject.FindGameObjectsWithTag("Projectile")) {
				Projectile pr = g.GetComponent<Projectile>();
				if (Near(w, pr.centerPoint2, 3, ref best)) {
					pickProjectile = pr;
				}
			}
			if (best < float.MaxValue) {
				return 12;
			}
		}
		for (int i = 0; i < maxDebris; i++) {
			if (debriActive[i] && Near(w, debris[i].centerPoint2, debris[i].selectionBoxPadding / 2, ref best)) {
				pickPlayer = 0;
				pickID = i;
			}
		}
		if (best < float.MaxValue) {
			return 5;
		}
		for (int i = 0; i < planetCount; i++) {
			if ((!planets[i].destroyed || editMode) && Near(w, planets[i].centerPoint2, planets[i].planetRadius, ref best)) {
				pickPlayer = planets[i].player;
				pickID = i;
			}
		}
		if (best < float.MaxValue) {
			return 2;
		}
		for (int i = 0; i < starCount; i++) {
			if (Near(w, stars[i].centerPoint2, stars[i].starRadius, ref best)) {
				pickPlayer = stars[i].player;
				pickID = i;
			}
		}
		return best < float.MaxValue ? 1 : 0;
	}

	// True when c lies within r of w and nearer than best, which it then becomes.
	bool Near(Vector2 w, Vector2 c, float r, ref float best) {
		float d = (w - c).sqrMagnitude;
		if (d < r * r && d < best) {
			best = d;
			return true;
		}
		return false;
	}

	// The star whose system holds the point, or -1.
	int StarAt(Vector2 w) {
		if (starCount == 0) {
			return -1;
		}
		int s = GetClosestStar(w);
		return (w - stars[s].centerPoint2).sqrMagnitude <= stars[s].systemSizeMagnitude ? s : -1;
	}

	/// <summary>
	/// Player 1's selected ships (any player's in the editor) attack the enemy ship, module or star
	/// module under the pointer, or else move in formation to the point.
	/// </summary>
	void RightClick(Vector3 world) {
		if (settingAbility > 0 || settingRallyPoint) {
			settingAbility = 0;
			settingRallyPoint = false;
			return;
		}
		if (selectionType != 4 || selectionList.Count == 0 || (selectionPlayer != 1 && !editMode)) {
			return;
		}
		int p = selectionPlayer;
		int t = PickObject(world);
		int targetType = 0, targetStar = 0;
		Vector3 target = world;
		if (t == 4 && IsEnemy(p, pickPlayer)) {
			Unit u = playerUnits[pickPlayer, pickID];
			targetType = 3;
			target = u.centerPoint;
			targetStar = u.starNumber;
		}
		else if (t == 3 && IsEnemy(p, pickPlayer)) {
			targetType = 2;
			target = modules[pickID].transform.position;
			targetStar = modules[pickID].starNumber;
		}
		else if (t == 1 && stars[pickID].modules > 0 && IsEnemy(p, pickPlayer)) {
			targetType = 6;
			target = stars[pickID].centerPoint;
			targetStar = pickID;
		}
		if (targetType > 0) {
			foreach (int i in selectionList) {
				OrderUnit(playerUnits[p, i], targetType, target, targetStar, pickID, pickPlayer, true);
			}
			ShowMoveCursor(target, 1);
			return;
		}
		int s = StarAt(world);
		if (s != -1) {
			MoveUnitsInFormation(selectionList, p, world, s);
			ShowMoveCursor(world, 0);
		}
	}

	/// <summary>
	/// Gives one ship a target of type t (2 module, 3 unit, 6 star, 7 planet, 8 bomb, 9
	/// bombardment) with its id and owner; specific orders keep the ship on that target. Ships with
	/// no route keep their orders.
	/// </summary>
	void OrderUnit(Unit u, int t, Vector3 c, int s, int id, int owner, bool specific) {
		if (GetWaypoints(u.starNumber, s, c) == null) {
			return;
		}
		attacksOnArrival.Remove(u);
		if (t < 7 && s != u.starNumber) {
			attacksOnArrival[u] = t;
			t = 1;
		}
		u.SetTarget(t, c, s);
		u.targetType = t;
		u.targetID = id;
		u.targetPlayer = owner;
		u.targetSpecific = specific;
	}

	/// <summary>
	/// A ship under an attack order stops short of its next waypoint, so one sent to attack in
	/// another system moves there and takes its attack (type kept here) on the lane into the
	/// target's system. A ship given another order since is dropped.
	/// </summary>
	void GiveAttacksOnArrival() {
		foreach (KeyValuePair<Unit, int> a in new List<KeyValuePair<Unit, int>>(attacksOnArrival)) {
			Unit u = a.Key;
			if (u == null || u.targetType != 1 || !u.targetSpecific) {
				attacksOnArrival.Remove(u);
			}
			else if (u.starNumber == (int)u.targetList[u.targetList.Count - 1].z) {
				OrderUnit(u, a.Value, u.targetList[u.targetList.Count - 1], u.starNumber, u.targetID, u.targetPlayer, true);
			}
		}
	}

	// The order marker: 0 green for a move, 1 red for an attack.
	void ShowMoveCursor(Vector3 c, int color) {
		MoveCursor cursor = Instantiate(prefabMoveCursor);
		cursor.transform.SetParent(canvasUnitIcons.transform);
		cursor.centerPoint = c;
		cursor.size = 40;
		cursor.duration = 0.5f;
		cursor.UpdateColor(color);
	}

	/// <summary>
	/// The selected factories (3, 8, 13 and star module 18) send new ships to the point.
	/// </summary>
	void RallyPointAt(Vector3 world) {
		int s = StarAt(world);
		if (s == -1) {
			return;
		}
		settingRallyPoint = false;
		if (selectionType == 1) {
			foreach (int i in selectionList) {
				if (stars[i].modules > 0 && stars[i].moduleType == 18) {
					stars[i].solarModule.rallyPoint = world;
					stars[i].solarModule.rallyStar = s;
				}
			}
		}
		else if (selectionType == 2 || selectionType == 3) {
			foreach (int i in SelectedModules()) {
				int m = modules[i].moduleType;
				if (m == 3 || m == 8 || m == 13) {
					modules[i].rallyPoint = world;
					modules[i].rallyStar = s;
				}
			}
		}
		ShowMoveCursor(world, 0);
	}

	/// <summary>
	/// The armed ability (settingAbility) is used by the selected ship nearest the target that has
	/// it ready: 1 and 2 aim at a point in a system, 3 at the planet under the pointer.
	/// </summary>
	void AbilityAt(Vector3 world) {
		if (selectionType != 4) {
			return;
		}
		int p = selectionPlayer, a = settingAbility;
		int s = StarAt(world), planet = -1;
		if (a == 3) {
			if (PickObject(world) != 2) {
				return;
			}
			planet = pickID;
			s = planets[planet].starNumber;
			world = planets[planet].transform.position;
		}
		if (s == -1) {
			return;
		}
		int best = -1;
		float bestDistance = float.MaxValue;
		foreach (int i in selectionList) {
			Unit u = playerUnits[p, i];
			float d = ((Vector2)world - u.centerPoint2).sqrMagnitude;
			if (u.ability == a && u.abilityCooldownRemaining <= 0 && u.targetType < 7 && d < bestDistance) {
				best = i;
				bestDistance = d;
			}
		}
		if (best == -1) {
			return;
		}
		if (a == 1) {
			TargetAbility1(p, best, world, s);
		}
		else if (a == 2) {
			TargetAbility2(p, best, world, s);
		}
		else if (a == 3) {
			TargetAbility3(p, best, world, s, planet);
		}
		ShowMoveCursor(world, 1);
	}

	/// <summary>
	/// Ability 1: the ship goes to star and drops its bomb at target.
	/// </summary>
	public void TargetAbility1(int player, int unit, Vector3 target, int star) {
		OrderUnit(playerUnits[player, unit], 8, target, star, star, player, false);
	}

	/// <summary>
	/// Ability 2: the ship goes to target in star and bombards around it.
	/// </summary>
	public void TargetAbility2(int player, int unit, Vector3 target, int star) {
		OrderUnit(playerUnits[player, unit], 9, target, star, star, player, false);
	}

	/// <summary>
	/// Ability 3: the ship flies into the planet at target and destroys it.
	/// </summary>
	public void TargetAbility3(int player, int unit, Vector3 target, int star, int planet) {
		OrderUnit(playerUnits[player, unit], 7, target, star, planet, player, false);
	}

	/// <summary>
	/// Keeps this click (a UI button) from also selecting or ordering in the world: the press in
	/// progress is dropped. selectionFrameDelay blocks new presses for longer (Events sets it).
	/// </summary>
	public void PreventSelection() {
		ClearDragBox();
		rightPressed = false;
	}

	public void ClearDragBox() {
		leftPressed = false;
		dragBoxActive = false;
		dragBox.gameObject.SetActive(false);
	}

	/// <summary>
	/// Empties the selection, removes its selection boxes and disarms rally point and ability.
	/// </summary>
	public void ClearUnitSelection() {
		List<int> list = new List<int>(selectionList);
		foreach (int i in list) {
			RemoveFromSelection(i);
		}
		selectedProjectiles.Clear();
		selectionType = 0;
		selectionPlayer = 0;
		settingRallyPoint = false;
		settingAbility = 0;
	}

	void RemoveFromSelection(int i) {
		selectionList.Remove(i);
		GameObject box = null;
		// A deleted star or planet has left its table already.
		if (selectionType == 1 && i < starCount) {
			box = stars[i].selectionBox;
			stars[i].selectionBox = null;
		}
		else if (selectionType == 2 && i < planetCount) {
			box = planets[i].selectionBox;
			planets[i].selectionBox = null;
		}
		else if (selectionType == 3 && moduleActive[i]) {
			box = modules[i].selectionBox;
			modules[i].selectionBox = null;
		}
		else if (selectionType == 4 && playerUnitActive[selectionPlayer, i]) {
			box = playerUnits[selectionPlayer, i].selectionBox;
			playerUnits[selectionPlayer, i].selectionBox = null;
		}
		else if (selectionType == 5 && debriActive[i]) {
			box = debris[i].selectionBox;
			debris[i].selectionBox = null;
		}
		else if (selectionType == 11) {
			box = techCapsules[i].selectionBox;
			techCapsules[i].selectionBox = null;
		}
		if (box != null) {
			Destroy(box);
		}
	}

	/// <summary>
	/// Selects one object of the given selection type and owner and gives it a selection box.
	/// </summary>
	public void AddUnitToSelection(int type, int id, int player) {
		selectionType = type;
		selectionPlayer = player;
		if (!selectionList.Add(id)) {
			return;
		}
		if (type == 1) {
			stars[id].AddSelectionBox();
		}
		else if (type == 2) {
			planets[id].AddSelectionBox();
		}
		else if (type == 3) {
			modules[id].AddSelectionBox();
		}
		else if (type == 4) {
			playerUnits[player, id].AddSelectionBox();
		}
		else if (type == 5) {
			debris[id].AddSelectionBox();
		}
		else if (type == 11) {
			techCapsules[id].AddSelectionBox();
		}
	}

	/// <summary>
	/// As AddUnitToSelection, but a selection of another type or owner is cleared first, so the
	/// selection never mixes them.
	/// </summary>
	public void AddUnitToSelectionB(int type, int id, int player) {
		if (selectionType != type || selectionPlayer != player) {
			ClearUnitSelection();
		}
		AddUnitToSelection(type, id, player);
	}

	/// <summary>
	/// Rebuilds the range circles of the selected ships or modules, after the showWeaponRange
	/// setting (false) or a range upgrade (true) changed them.
	/// </summary>
	public void UpdateWeaponRanges(bool upgraded) {
		if (selectionType == 4) {
			foreach (int i in selectionList) {
				Unit u = playerUnits[selectionPlayer, i];
				if (u.firingRange != null) {
					Destroy(u.firingRange.gameObject);
					u.firingRange = null;
				}
				if (u.selectionBox != null) {
					u.AddFiringRange();
				}
			}
		}
		else if (selectionType == 3) {
			foreach (int i in selectionList) {
				Module m = modules[i];
				if (m.firingRange != null) {
					Destroy(m.firingRange.gameObject);
					m.firingRange = null;
				}
				if (m.selectionBox != null) {
					m.AddFiringRange();
				}
			}
		}
	}

	// The module ids of the selection: the modules themselves (3) or those on the planets (2).
	List<int> SelectedModules() {
		List<int> list = new List<int>();
		foreach (int i in selectionList) {
			if (selectionType == 3) {
				list.Add(i);
			}
			else if (selectionType == 2) {
				for (int m = i * moduleMax; m < i * moduleMax + planets[i].modules; m++) {
					if (moduleActive[m]) {
						list.Add(m);
					}
				}
			}
		}
		return list;
	}

	/// <summary>
	/// The module panel's buttons. Type m 1-5 builds a new module on the selected planet with the
	/// most free slots (a planet selection only); 6-15 upgrade a selected module of type m - 5.
	/// Shift does it five times. Player 1 needs upgradeLevel of the kind at the module's level;
	/// the editor builds for any owner. The cost is drained while it builds.
	/// </summary>
	public void BuildModule(int m) {
		int p = selectionPlayer, kind = (m - 1) % 5 + 1;
		if (m < 1 || m > 15 || (!editMode && (p != 1 || upgradeLevel[kind, p] < (m - 1) / 5 + 1))) {
			return;
		}
		int count = Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift) ? 5 : 1;
		if (m <= 5) {
			if (selectionType != 2) {
				return;
			}
			for (int c = 0; c < count; c++) {
				int best = -1;
				foreach (int i in selectionList) {
					PlanetPoint pl = planets[i];
					if (!pl.destroyed && pl.player == p && pl.moduleCount < pl.modules && (best == -1 || pl.modules - pl.moduleCount > planets[best].modules - planets[best].moduleCount)) {
						best = i;
					}
				}
				if (best == -1) {
					return;
				}
				AddModuleToPlanet(planets[best], m);
			}
		}
		else {
			foreach (int i in SelectedModules()) {
				if (count > 0 && modules[i].moduleType == m - 5 && modules[i].player == p) {
					modules[i].UpgradeModule();
					count--;
				}
			}
		}
	}

	// Puts a new module of the type in the planet's first free slot.
	void AddModuleToPlanet(PlanetPoint pl, int type) {
		for (int slot = 0; slot < pl.modules; slot++) {
			if (pl.moduleType[slot] == 0) {
				pl.AddModule(type, slot, true);
				pl.module[slot].GetComponent<Module>().StartBuilding();
				return;
			}
		}
	}

	/// <summary>
	/// The star module panel's buttons: builds star module type m (16-20; a row 1-5 is taken as
	/// type m + 15) on every selected star that has none. Player 1 needs upgradeLevel 4 of the kind.
	/// </summary>
	public void BuildSolarModule(int m) {
		int type = m > 15 ? m : m + 15, p = selectionPlayer;
		if (selectionType != 1 || type > 20 || (!editMode && (p != 1 || upgradeLevel[type - 15, p] < 4))) {
			return;
		}
		foreach (int s in selectionList) {
			if (stars[s].modules == 0 && stars[s].player == p) {
				stars[s].AddModule(type, true);
			}
		}
	}

	/// <summary>
	/// Builds for GameAI and autobuild: type 1-5 a new module on a random planet of the player
	/// with a free slot, 6-15 the upgrade of a random module of type - 5. Nothing when the kind is
	/// not researched to that level or nothing fits.
	/// </summary>
	public void BuildModuleAI(int player, int type) {
		if (type < 1 || type > 15 || upgradeLevel[(type - 1) % 5 + 1, player] < (type - 1) / 5 + 1) {
			return;
		}
		List<int> list = new List<int>();
		if (type <= 5) {
			for (int i = 0; i < planetCount; i++) {
				if (!planets[i].destroyed && planets[i].player == player && planets[i].moduleCount < planets[i].modules) {
					list.Add(i);
				}
			}
			if (list.Count > 0) {
				AddModuleToPlanet(planets[list[Random.Range(0, list.Count)]], type);
			}
		}
		else {
			for (int i = 0; i < planetCount * moduleMax; i++) {
				if (moduleActive[i] && modules[i].player == player && modules[i].moduleType == type - 5) {
					list.Add(i);
				}
			}
			if (list.Count > 0) {
				modules[list[Random.Range(0, list.Count)]].UpgradeModule();
			}
		}
	}

}
