/*
 * Checks ship routing along star lanes, combat, mining, computer orders, star capture, tech
 * capsules and weapon range on edited copies of campaign level 1. Map loads the level's XML,
 * empties its objectives and usually its modules, and applies the test's edit, such as Ship adding
 * idle units or Player changing a player attribute. It then saves the map and opens it through the
 * editor menu. Click presses a mouse button for one frame, and RunUntil steps 0.1 s frames while
 * polling a condition.
 */
using System;
using System.IO;
using System.Xml;
using UnityEngine;
using Xunit;

/// <summary>
/// Routes, placement, targets and formations on campaign level 1: star 0 (300,500) is
/// player 1's, star 1 (700,650) neutral with a tech capsule at (700,610), star 2 (1100,500) player
/// 2's; lanes 0-1 and 1-2. Maps of a test are that level rewritten, saved in the editor's levels
/// folder and opened as the editor menu opens a map.
/// </summary>
public class PathTests {

	static GameController Campaign(){
		// Plays campaign level 1 as shipped, modules kept, for the harvester test, which needs the
		// level's refinery.
		return Harness.Campaign(1);
	}

	// Level 1 without its objectives (and without modules unless kept), edited, then played.
	static GameController Map(Action<XmlDocument> edit, bool modules = false){
		Harness.Start();
		XmlDocument doc = new XmlDocument();
		doc.Load(Path.Combine(EngineHost.ResourcesRoot, "Campaign0", "Level 1.xml"));
		// Only the first Event is taken; its children are removed from the last back until none is
		// left, so an empty event element remains.
		XmlNode objectives = doc.SelectSingleNode("/Data/Events/Event");
		while (objectives.LastChild != null) {
			objectives.RemoveChild(objectives.LastChild);
		}
		if (!modules) {
			doc.SelectSingleNode("/Data/Modules").RemoveAll();
		}
		// The edit runs after the stripping, so what it adds is kept.
		edit(doc);
		// Every Map call saves under the one name "Paths", so each test overwrites the previous
		// test's map.
		doc.Save(FileManager.BuildLevelFilePath(FileManager.GetFolderEditorLevels(), "Paths"));
		Harness.Frames(2);
		Harness.Get<MenuMain>().ShowMenu(3);
		Harness.Frames(1);
		MenuEditor editor = Harness.Get<MenuEditor>();
		editor.levelShown = editor.levelName.IndexOf("Paths");
		editor.LoadFile();
		Harness.Frames(2);
		return Harness.Get<GameController>();
	}

	// A ship in the map file, idle, as a saved game holds it.
	static void Ship(XmlDocument doc, int player, int id, int star, float x, float y, int behavior = 0){
		XmlElement u = doc.CreateElement("Unit");
		// Name and value pairs for a type 1 ship with health 60, no target, outside any lane,
		// RefineryID -1, no velocity and no stun.
		string[] a = { "UnitType", "1", "StarNumber", star.ToString(), "Player", player.ToString(), "UnitID", id.ToString(),
			"InStarLane", "False", "Alive", "True", "CenterPointX", x.ToString(), "CenterPointY", y.ToString(), "CenterPointZ", "-50",
			"Rotation", "0", "Health", "60", "WeaponCooldownRemaining", "0", "TargetType", "0", "TargetID", "0", "TargetPlayer", "0",
			"TargetCoordsX", "0", "TargetCoordsY", "0", "TargetCoordsZ", "0", "TargetCoordsLastMoveX", "0", "TargetCoordsLastMoveY", "0",
			"TargetCoordsLastMoveZ", "0", "TargetProximity", "0.9", "RefineryID", "-1", "Metal", "0", "ShieldActive", "False",
			"ShieldHealth", "0", "VelocityX", "0", "VelocityY", "0", "StunTime", "0", "Behavior", behavior.ToString(), "Formation", "0" };
		// Even entries are attribute names and odd entries are their values, so the array needs an
		// even length.
		for (int i = 0; i < a.Length; i += 2) {
			u.SetAttribute(a[i], a[i + 1]);
		}
		doc.SelectSingleNode("/Data/Units").AppendChild(u);
	}

	/// <summary>
	/// If no Player element has that number, the cast gives null and SetAttribute throws.
	/// </summary>
	static void Player(XmlDocument doc, int player, string attribute, string value){
		((XmlElement)doc.SelectSingleNode("/Data/Players/Player[@Player='" + player + "']")).SetAttribute(attribute, value);
	}

	// A mouse click at a world point, as the player makes it.
	static void Click(int button, Vector2 world){
		// The button is down for one frame and up the next; the tests use button 0 to select a
		// ship and button 1 to order it.
		Input.mousePosition = Harness.Px(world);
		Input.SetMouseButton(button, true);
		Harness.Frames(1);
		Input.SetMouseButton(button, false);
		Harness.Frames(1);
	}

	// Runs frames of 0.1 s until done or the seconds are up.
	static bool RunUntil(Func<bool> done, float seconds){
		// done is checked before each frame, so 120 seconds allows up to 1200 frames of 0.1 s and
		// one last check.
		for (int i = 0; i < seconds * 10; i++) {
			if (done()) {
				return true;
			}
			Harness.Frames(1, 0.1f);
		}
		return done();
	}

	[Fact]
	public void AShipOrderedToAnotherStarTravelsTheLanesAndArrives(){
		// The ship starts 40 right of star 0; the target is 60 above star 2, reached only over
		// lanes 0-1 and 1-2.
		GameController g = Map(d => Ship(d, 1, 0, 0, 340, 500));
		Unit u = g.playerUnits[1, 0];
		Click(0, u.centerPoint);
		Vector2 target = new Vector2(1100, 560);
		Click(1, target);
		bool lane = false, viaStar1 = false;
		Assert.True(RunUntil(() => {
			// The flags are ORed on every poll, so they still hold after the ship has left the
			// lane and star 1.
			lane |= u.inStarLane;
			viaStar1 |= u.starNumber == 1;
			return u.starNumber == 2 && u.targetType == 0;
		}, 120));
		Assert.True(lane && viaStar1);
		Assert.False(u.inStarLane);
		Assert.True(Vector2.Distance(u.centerPoint2, target) < 4);
		// starPlayerUnits is indexed [star, player] and holds unit IDs; 0 is this ship's ID.
		Assert.Contains(0, g.starPlayerUnits[2, 1]);
		Assert.Empty(g.starPlayerUnits[0, 1]);
		Assert.Equal(0, EngineHost.ExceptionCount);
	}

	[Fact]
	public void ShipsOfTwoHostilePlayersMeetAndFightUntilOneSideIsGone(){
		GameController g = Map(d => {
			Ship(d, 1, 0, 1, 640, 640);
			Ship(d, 1, 1, 1, 640, 660);
			Ship(d, 1, 2, 1, 630, 650);
			Ship(d, 2, 0, 1, 760, 650);
		});
		Assert.True(RunUntil(() => g.starPlayerUnits[1, 2].Count == 0, 60));
		Assert.False(g.playerUnitActive[2, 0]);
		Assert.True(g.starPlayerUnits[1, 1].Count > 0);
		// Three more seconds, then star 1's debris must include one of type 2.
		Harness.Frames(30, 0.1f);
		Assert.Contains(g.starDebri[1], d => g.debris[d].debriType == 2);
		Assert.Equal(0, EngineHost.ExceptionCount);
	}

	[Fact]
	public void AHarvesterMinesAnAsteroidAndUnloadsAtItsRefinery(){
		GameController g = Campaign();
		Module refinery = g.modules[1];
		Unit h = null;
		Assert.True(RunUntil(() => refinery.harvesters.Count > 0, 30));
		// h ends as the last harvester the refinery lists.
		foreach (int i in refinery.harvesters) {
			h = g.playerUnits[1, i];
		}
		Assert.True(RunUntil(() => h.targetType == 5, 10));
		Debris rock = g.debris[h.targetID];
		double rockMetal = rock.metal;
		Assert.True(RunUntil(() => h.metal >= h.metalStorage, 40));
		// The metal taken from the rock equals the harvester's load, to two decimals.
		Assert.Equal(rockMetal - h.metal, rock.metal, 2);
		Assert.Equal(4, h.targetType);
		float metal = 0, before = 0;
		// While the load is above 0, it and the player's metal are noted every frame, so once it
		// reaches 0 both hold their values from just before unloading.
		Assert.True(RunUntil(() => {
			if (h.metal > 0) {
				metal = h.metal;
				before = g.playerMetal[1];
			}
			return h.metal == 0;
		}, 40));
		Assert.True(Vector2.Distance(h.centerPoint2, refinery.transform.position) <= 3.5f);
		// The planet bonus scales the load: a load of 10 with bonusMetal 0.2 pays 12.
		float paid = metal * (1 + g.planets[refinery.planetNumber].bonusMetal);
		// The lower bound allows for one 0.1 s frame of the player's metal usage spent during the
		// payment.
		Assert.InRange(g.playerMetal[1] - before, paid - g.playerMetalUsage[1] * 0.1f - 0.01f, paid + 0.01f);
		Assert.Equal(0, EngineHost.ExceptionCount);
	}

	[Fact]
	public void AComputerPlayerSendsItsFleetAgainstAWeakerNeighbour(){
		GameController g = Map(d => {
			Player(d, 2, "PlayerAIAggressiveness", "100");
			for (int i = 0; i < 3; i++) {
				Ship(d, 1, i, 0, 340, 480 + 20 * i);
				Ship(d, 2, i, 2, 1060, 480 + 20 * i);
			}
		}, true);
		// A nonzero target delay on star 2 is taken as the sign that its fleet has been sent.
		Assert.True(RunUntil(() => g.starTargetDelay[2] > 0, 15));
		for (int i = 0; i < 3; i++) {
			Unit u = g.playerUnits[2, i];
			// Each player 2 ship's last waypoint carries star number 1 in its z.
			Assert.Equal(1, (int)u.targetList[u.targetList.Count - 1].z);
		}
		Assert.True(RunUntil(() => g.starPlayerUnits[1, 2].Count == 3, 60));
		Assert.Equal(0, g.starPlayerUnits[0, 2].Count + g.starPlayerUnitsInbound[0, 2].Count);
		Assert.Equal(0, EngineHost.ExceptionCount);
	}

	[Fact]
	public void AStarWithoutModulesIsCapturedByThePlayerWhoseShipsHoldIt(){
		GameController g = Map(d => {
			for (int i = 0; i < 3; i++) {
				Ship(d, 1, i, 2, 1060, 480 + 20 * i);
			}
		});
		StarPoint star = g.stars[2];
		// With its modules stripped, star 2 goes neutral within a second, and then passes to
		// player 1.
		Assert.True(RunUntil(() => star.player == 0, 1));
		Assert.True(RunUntil(() => star.player == 1, 60));
		Assert.Equal(1, star.ownershipPlayer);
		Assert.Equal(star.ownershipLevelMax, star.ownershipLevel);
		Assert.Equal(0, EngineHost.ExceptionCount);
	}

	[Fact]
	public void APlayerShipThatReachesATechCapsuleCollectsIt(){
		GameController g = Map(d => Ship(d, 1, 0, 1, 700, 700));
		TechCapsule capsule = g.techCapsules[0];
		// Player 1's level cap for the capsule's tech, noted before collection.
		int cap = g.upgradeMaxLevel[capsule.techType, 1];
		Click(0, g.playerUnits[1, 0].centerPoint);
		Click(1, capsule.centerPoint2);
		Assert.True(RunUntil(() => capsule.collected, 20));
		Assert.Equal(cap + 1, g.upgradeMaxLevel[capsule.techType, 1]);
		Assert.False(capsule.gameObject.activeSelf);
		Assert.True(g.alertText.gameObject.activeSelf);
		Assert.EndsWith(" Collected!", g.alertText.text);
		Assert.Equal(0, EngineHost.ExceptionCount);
	}

	[Fact]
	public void NoShipGoesToAStarThatNoLaneReaches(){
		GameController g = Map(d => {
			// Matches lane entries whose Index1 is 1 and text is 2, or the reverse, so lane 1-2 is
			// removed in both directions.
			foreach (XmlNode n in d.SelectNodes("/Data/Lanes/StarLanePath[(@Index1='1' and .='2') or (@Index1='2' and .='1')]")) {
				n.ParentNode.RemoveChild(n);
			}
			Ship(d, 1, 0, 0, 340, 500);
		});
		Unit u = g.playerUnits[1, 0];
		Vector3 start = u.centerPoint;
		Click(0, start);
		Click(1, new Vector2(1100, 560));
		Harness.Frames(50, 0.1f);
		Assert.Equal(start, u.centerPoint);
		Assert.Equal(0, u.targetType);
		Assert.Empty(u.targetList);
		Assert.Equal(0, EngineHost.ExceptionCount);
	}

	[Fact]
	public void AShipJustOutOfRangeIsNotShotAndOneJustInRangeIs(){
		GameController g = Map(d => {
			// At star 1 the two ships are 31 apart, one past the range of 30; at star 0 they are
			// 29 apart, one inside it.
			Ship(d, 1, 0, 1, 680, 650, 2);
			Ship(d, 2, 0, 1, 711, 650, 2);
			Ship(d, 1, 1, 0, 300, 560, 2);
			Ship(d, 2, 1, 0, 329, 560, 2);
		});
		Assert.Equal(30, g.unitWeaponRange[1]);
		Harness.Frames(100, 0.1f);
		Assert.Equal(60, g.playerUnits[1, 0].health);
		Assert.Equal(60, g.playerUnits[2, 0].health);
		Assert.True(g.playerUnits[1, 1].health < 60);
		Assert.True(g.playerUnits[2, 1].health < 60);
		Assert.Equal(0, EngineHost.ExceptionCount);
	}

	[Fact]
	public void AlliesDoNotShootEachOther(){
		GameController g = Map(d => {
			// Player 2 joins team 1, which the test expects to make it player 1's ally; its ship
			// is 20 from player 1's ship, inside range 30.
			Player(d, 2, "PlayerTeam", "1");
			Ship(d, 1, 0, 1, 690, 650);
			Ship(d, 2, 0, 1, 710, 650);
		});
		Harness.Frames(100, 0.1f);
		Assert.Empty(GameObject.FindGameObjectsWithTag("Projectile"));
		Assert.Equal(60, g.playerUnits[1, 0].health);
		Assert.Equal(60, g.playerUnits[2, 0].health);
		Assert.Equal(0, EngineHost.ExceptionCount);
	}
}
