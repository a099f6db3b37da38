/*
 * Turns the live game state held by a GameController into a single XML document and writes it to
 * disk. Save rebuilds the document from scratch under one Data root. It first adds a Level block
 * of scalar settings, then one section per kind of object in a fixed order: build lists, events,
 * stars, lanes, upgrades, players, planets, modules, units, projectiles, debris, groups, capsules
 * and kill bonuses. Last, it picks a folder from the level type and saves the file. The XMLAdd
 * helpers build text elements with optional Index1/Index2 attributes, and all of them create their
 * nodes from the shared doc field. Several sections skip empty or inactive slots, so those records
 * carry their own identifying numbers rather than their array position.
 */
using System;
using System.Xml;
using UnityEngine;


/// <summary>
/// Unity component whose Save call reads fields from the attached controller and writes the
/// resulting XML to a path chosen by level type.
/// </summary>
public class MapSaver : MonoBehaviour
{
	/// <summary>
	/// Every value written by Save is read from this controller, so it must be assigned before Save
	/// runs.
	/// </summary>
	public GameController game;
	/// <summary>
	/// Replaced by a new document on each Save call. The helper methods below create their nodes
	/// from this field, so the node passed to them must belong to this same document.
	/// </summary>
	public XmlDocument doc;
	public string fileRoot = "BFO2";
	public string fileFolder = "data";
	public string fileExtension = "bfo2";
	/// <summary>
	/// Overwritten by each Save call with its argument and then passed to BuildLevelFilePath to
	/// form the output path.
	/// </summary>
	public string fileName = string.Empty;

	//save game
	public void Save(string name)
	{
		// The name is stored before any XML is built, so fileName changes even if a later step
		// throws.
		this.fileName = name;

		string ns = string.Empty;

		XmlElement node;

		// A fresh document per call means nothing from an earlier save carries over into this one.
		doc = new XmlDocument();

		XmlDeclaration xmldecl;
		xmldecl = doc.CreateXmlDeclaration("1.0", "UTF-8", null);

		XmlElement root = doc.DocumentElement;
		// The new document has no root yet, so DocumentElement is null here, and InsertBefore with
		// a null reference node appends. The declaration therefore becomes the first child, ahead
		// of the Data element added next.
		doc.InsertBefore(xmldecl, root);

		// Single root that every section below is appended to, in the order they appear in this
		// method.
		XmlElement dataNode = doc.CreateElement(ns, "Data", ns);
		doc.AppendChild(dataNode);

		// Each call below adds one child element whose text is the value's ToString output, for
		// example <StarCount>12</StarCount>.
		XmlElement levelNode = doc.CreateElement(ns, "Level", ns);
		dataNode.AppendChild(levelNode);
		XMLAddElement0(levelNode, "StarCount", game.starCount.ToString());
		XMLAddElement0(levelNode, "PlanetCount", game.planetCount.ToString());
		XMLAddElement0(levelNode, "SizeX", game.sizeX.ToString());
		XMLAddElement0(levelNode, "SizeY", game.sizeY.ToString());
		// Players is written as stored; the later loops treat it as the highest player index,
		// inclusive, so players = 4 covers indices 0 to 4.
		XMLAddElement0(levelNode, "Players", game.players.ToString());
		XMLAddElement0(levelNode, "PlayerCount", game.playerCount.ToString());
		XMLAddElement0(levelNode, "ModuleMax", game.moduleMax.ToString());
		XMLAddElement0(levelNode, "Level", game.level.ToString());
		XMLAddElement0(levelNode, "Background", game.background.ToString());

		XMLAddElement0(levelNode, "AutobuildActive", game.autobuildActive.ToString());
		XMLAddElement0(levelNode, "AutobuildAvailable", game.autobuildAvailable.ToString());

		// Only the length of the persisted debris arrays is stored here; the records themselves
		// are written further down, and only for BattleSim levels.
		XMLAddElement0(levelNode, "PersistDebris", game.pDebriType.Length.ToString());

		XMLAddElement0(levelNode, "ElapsedTime", game.elapsedTime.ToString());

		XMLAddElement0(levelNode, "EditorVerifyActions", game.editorVerifyActions.ToString());
		XMLAddElement0(levelNode, "EditorNewUnitType", game.editorNewUnitType.ToString());
		XMLAddElement0(levelNode, "EditorSystemSize", game.editorSystemSize.ToString());
		XMLAddElement0(levelNode, "EditorPlanets", game.editorPlanets.ToString());
		XMLAddElement0(levelNode, "EditorAsteroidBelts", game.editorAsteroidBelts.ToString());
		XMLAddElement0(levelNode, "EditorRings", game.editorRings.ToString());
		XMLAddElement0(levelNode, "EditorMoons", game.editorMoons.ToString());

		// The vector is split into three scalar elements, one per axis.
		XMLAddElement0(levelNode, "LastTransportDestroyedCoordsX", game.lastTransportDestroyedCoords.x.ToString());
		XMLAddElement0(levelNode, "LastTransportDestroyedCoordsY", game.lastTransportDestroyedCoords.y.ToString());
		XMLAddElement0(levelNode, "LastTransportDestroyedCoordsZ", game.lastTransportDestroyedCoords.z.ToString());

		// Exactly ten timers are written, so eventTimer must have at least ten entries; each is
		// named EventTimer0 to EventTimer9.
		for (int i = 0; i < 10; i++)
		{
			XMLAddElement0(levelNode, "EventTimer" + i.ToString(), game.eventTimer[i].ToString());
		}

		// Already a string, so it is written without conversion.
		XMLAddElement0(levelNode, "GameVersion", game.persistData.gameVersion);

		//module build list
		node = doc.CreateElement(ns, "BuildUnits", ns);
		dataNode.AppendChild(node);
		// Module index starts at 1 and runs through 20 inclusive, so index 0 is never written and
		// the first dimension must be at least 21. Each module has five slots.
		for (int m = 1; m <= 20; m++)
		{
			for (int i = 0; i < 5; i++)
			{
				// Only entries of zero or more are saved. A slot holding -1 yields no BuildUnit
				// element, and its absence is the only record of it.
				if (game.moduleBuildUnits[m, i] > -1)
				{
					XmlElement newNode = doc.CreateElement("BuildUnit");
					newNode.SetAttribute("Module", m.ToString());
					newNode.SetAttribute("Index", i.ToString());
					newNode.SetAttribute("Unit", game.moduleBuildUnits[m, i].ToString());
					node.AppendChild(newNode);
				}
			}
		}

		//units buildable
		node = doc.CreateElement(ns, "UnitsBuildable", ns);
		dataNode.AppendChild(node);
		// Players run 0 to players inclusive, units 0 to units minus one; only true flags produce
		// an element, so an all-false row writes nothing.
		for (int p = 0; p <= game.players; p++)
		{
			for (int u = 0; u < game.units; u++)
			{
				if (game.unitBuildable[p, u])
				{
					XmlElement newNode = doc.CreateElement("UnitBuildable");
					newNode.SetAttribute("Player", p.ToString());
					newNode.SetAttribute("Unit", u.ToString());
					node.AppendChild(newNode);
				}
			}
		}

		//Events
		node = doc.CreateElement(ns, "Events", ns);
		dataNode.AppendChild(node);
		int eventIndex = 0;
		// Events are written in the order the collection enumerates them, and each Element child
		// carries its five value slots as attributes.
		foreach (Event evt in game.events)
		{
			XmlElement newEventNode = doc.CreateElement("Event");
			newEventNode.SetAttribute("Name", evt.eventName);
			newEventNode.SetAttribute("Complete", evt.complete.ToString());
			newEventNode.SetAttribute("Log", evt.log.ToString());
			node.AppendChild(newEventNode);
			foreach (Element element in evt.elements)
			{
				XmlElement newElementNode = doc.CreateElement("Element");
				newElementNode.SetAttribute("ElementID", element.elementID.ToString());
				// eventIndex counts events in enumeration order, so only the elements of the first event
				// in game.events carry an Objective attribute. Elements of later events omit it.
				if (eventIndex == 0)
				{
					//only save the text to display in objectives list for the elements of the first event
					newElementNode.SetAttribute("Objective", element.GetObjectiveDescription());
				}
				// Every element always gets all five slots of each value kind, giving thirty
				// attributes named Int0..Int4, Float0..Float4 and so on. The vBool, vInt and
				// similar arrays must each hold at least five entries.
				for (int v = 0; v < 5; v++)
				{
					newElementNode.SetAttribute("Int" + v.ToString(), element.vInt[v].ToString());
					newElementNode.SetAttribute("Float" + v.ToString(), element.vFloat[v].ToString());
					newElementNode.SetAttribute("String" + v.ToString(), element.vString[v]);
					newElementNode.SetAttribute("VectorX" + v.ToString(), element.vVector2[v].x.ToString());
					newElementNode.SetAttribute("VectorY" + v.ToString(), element.vVector2[v].y.ToString());
					newElementNode.SetAttribute("Bool" + v.ToString(), element.vBool[v].ToString());
				}
				newEventNode.AppendChild(newElementNode);
			}
			// Incremented after the inner loop, so only the first event's elements see eventIndex
			// 0.
			eventIndex++;
		}

		//Stars 
		node = doc.CreateElement(ns, "Stars", ns);
		dataNode.AppendChild(node);
		// One Star element per star, 0 to starCount minus one. starTarget and starTargetDelay are
		// parallel arrays indexed by the same star number.
		for (int i = 0; i < game.starCount; i++)
		{
			XmlElement newNode = doc.CreateElement("Star");
			newNode.SetAttribute("StarNumber", i.ToString());
			newNode.SetAttribute("StarName", game.stars[i].starName);
			newNode.SetAttribute("Target", game.starTarget[i].ToString());
			newNode.SetAttribute("TargetDelay", game.starTargetDelay[i].ToString());
			newNode.SetAttribute("CenterPointX", game.stars[i].centerPoint.x.ToString());
			newNode.SetAttribute("CenterPointY", game.stars[i].centerPoint.y.ToString());
			newNode.SetAttribute("CenterPointZ", game.stars[i].centerPoint.z.ToString());
			newNode.SetAttribute("StarRadius", game.stars[i].starRadius.ToString());
			newNode.SetAttribute("SystemSize", game.stars[i].systemSize.ToString());
			newNode.SetAttribute("OwnershipLevelMax", game.stars[i].ownershipLevelMax.ToString());
			newNode.SetAttribute("OwnershipLevel", game.stars[i].ownershipLevel.ToString());
			newNode.SetAttribute("OwnershipPlayer", game.stars[i].ownershipPlayer.ToString());
			newNode.SetAttribute("Player", game.stars[i].player.ToString());
			node.AppendChild(newNode);
		}

		//Star Lanes 
		node = doc.CreateElement(ns, "Lanes", ns);
		dataNode.AppendChild(node);
		// Each star has up to ten lane slots. Only values of zero or more are saved, as text with
		// Index1 set to the star. For example, starLanePaths[3,0] = 7 becomes <StarLanePath
		// Index1="3">7</StarLanePath>. The slot number j is not written, so slot order survives
		// only through document order.
		for (int i = 0; i < game.starCount; i++)
		{
			for (int j = 0; j < 10; j++)
			{
				if (game.starLanePaths[i, j] > -1)
				{
					XMLAddElement1(node, "StarLanePath", game.starLanePaths[i, j].ToString(), i);
				}
			}
		}

		//Upgrades
		node = doc.CreateElement(ns, "UpgradeMaxLevels", ns);
		dataNode.AppendChild(node);
		// Upgrades 0 to 15 and players 0 to players, both inclusive, so with players = 2 this
		// writes 16 × 3 = 48 UpgradeMaxLevel elements, each tagged with Index1 (upgrade) and
		// Index2 (player).
		XMLAddElementArray2Int(node, "UpgradeMaxLevel", game.upgradeMaxLevel, 0, 15, 0, game.players);
		node = doc.CreateElement(ns, "UpgradeLevels", ns);
		dataNode.AppendChild(node);
		// Same shape as the max levels above, so the two sections always have equal element
		// counts.
		XMLAddElementArray2Int(node, "UpgradeLevel", game.upgradeLevel, 0, 15, 0, game.players);

		//Players 
		node = doc.CreateElement(ns, "Players", ns);
		dataNode.AppendChild(node);
		// Per-player arrays are read for indices 0 through players inclusive, so each must hold
		// players + 1 entries; with players = 4, five entries are read.
		for (int p = 0; p <= game.players; p++)
		{
            // All per-player values go on one Player element as attributes, one element per player
            // index.
            XmlElement newNode = doc.CreateElement("Player");
            
                newNode.SetAttribute("Player", p.ToString());
                newNode.SetAttribute("LastUnitAdded", game.lastUnitAdded[p].ToString());
                newNode.SetAttribute("PlayerSupplyMax", game.playerSupplyMax[p].ToString());
                newNode.SetAttribute("PlayerSupplyMaxStart", game.playerSupplyMaxStart[p].ToString());
                newNode.SetAttribute("PlayerSupply", game.playerSupply[p].ToString());
                newNode.SetAttribute("PlayerMetalStorage", game.playerMetalStorage[p].ToString());
                newNode.SetAttribute("PlayerMetalStorageStart", game.playerMetalStorageStart[p].ToString());
                newNode.SetAttribute("PlayerMetal", game.playerMetal[p].ToString());
                newNode.SetAttribute("PlayerMetalUsage", game.playerMetalUsage[p].ToString());
                newNode.SetAttribute("PlayerResearchStorage", game.playerResearchStorage[p].ToString());
                newNode.SetAttribute("PlayerResearchStorageStart", game.playerResearchStorageStart[p].ToString());
                newNode.SetAttribute("PlayerResearch", game.playerResearch[p].ToString());
                newNode.SetAttribute("PlayerResearchProduction", game.playerResearchProduction[p].ToString());
                newNode.SetAttribute("PlayerResearchUsage", game.playerResearchUsage[p].ToString());
                newNode.SetAttribute("PlayerMetalResourceTime", game.playerMetalResourceTime[p].ToString());
                newNode.SetAttribute("PlayerResearchResourceTime", game.playerResearchResourceTime[p].ToString());
                newNode.SetAttribute("PlayerActive", game.playerActive[p].ToString());
                newNode.SetAttribute("PlayerTeam", game.playerTeam[p].ToString());
                newNode.SetAttribute("PlayerAITimeMax", game.playerAITimeMax[p].ToString());
                newNode.SetAttribute("PlayerAITime", game.playerAITime[p].ToString());
                newNode.SetAttribute("PlayerAIAggressiveness", game.playerAIAggressiveness[p].ToString());
                newNode.SetAttribute("PlayerAIMaxSystemDistance", game.playerAIMaxSystemDistance[p].ToString());
                newNode.SetAttribute("PlayerAIStrengthRatio", game.playerAIStrengthRatio[p].ToString());
                newNode.SetAttribute("PlayerAIRetreatRatio", game.playerAIRetreatRatio[p].ToString());
                newNode.SetAttribute("PlayerAIAbilityCheck", game.playerAIAbilityCheck[p].ToString());
                newNode.SetAttribute("PlayerAIAbilityChance", game.playerAIAbilityChance[p].ToString());
                newNode.SetAttribute("PlayerAITactical", game.playerAITactical[p].ToString());
                // Six build priorities, columns 0 to 5, so the second dimension of
                // playerBuildPriority must be at least six.
                newNode.SetAttribute("PlayerBuildPriority0", game.playerBuildPriority[p, 0].ToString());
                newNode.SetAttribute("PlayerBuildPriority1", game.playerBuildPriority[p, 1].ToString());
                newNode.SetAttribute("PlayerBuildPriority2", game.playerBuildPriority[p, 2].ToString());
                newNode.SetAttribute("PlayerBuildPriority3", game.playerBuildPriority[p, 3].ToString());
                newNode.SetAttribute("PlayerBuildPriority4", game.playerBuildPriority[p, 4].ToString());
                newNode.SetAttribute("PlayerBuildPriority5", game.playerBuildPriority[p, 5].ToString());
            
			newNode.SetAttribute("LastUnitAdded", game.lastUnitAdded[p].ToString());
			
			// Only red, green and blue are stored; the alpha channel is not written.
			newNode.SetAttribute("ColorR", game.color[p].r.ToString());
			newNode.SetAttribute("ColorG", game.color[p].g.ToString());
			newNode.SetAttribute("ColorB", game.color[p].b.ToString());
			
			node.AppendChild(newNode);
		}

		//Planets 
		node = doc.CreateElement(ns, "Planets", ns);
		dataNode.AppendChild(node);
		// Every planet is written, destroyed ones included, with the Destroyed flag carrying that
		// state.
		for (int i = 0; i < game.planetCount; i++)
		{
			XmlElement newNode = doc.CreateElement("Planet");
			newNode.SetAttribute("PlanetNumber", i.ToString());
			newNode.SetAttribute("StarNumber", game.planets[i].starNumber.ToString());
			newNode.SetAttribute("Player", game.planets[i].player.ToString());
			newNode.SetAttribute("PlanetType", game.planets[i].planetType.ToString());
			newNode.SetAttribute("OrbitDistance", game.planets[i].orbitDistance.ToString());
			newNode.SetAttribute("OrbitSpeed", game.planets[i].orbitSpeed.ToString());
			newNode.SetAttribute("OrbitRotation", game.planets[i].orbitRotation.ToString());
			newNode.SetAttribute("RotationSpeed", game.planets[i].rotationSpeed.ToString());
			newNode.SetAttribute("PlanetRadius", game.planets[i].planetRadius.ToString());
			newNode.SetAttribute("Name", game.planets[i].planetName);
			newNode.SetAttribute("BonusType", game.planets[i].bonusType.ToString());
			newNode.SetAttribute("BonusSupply", game.planets[i].bonusSupply.ToString());
			newNode.SetAttribute("BonusMetal", game.planets[i].bonusMetal.ToString());
			newNode.SetAttribute("BonusBuildSpeed", game.planets[i].bonusBuildSpeed.ToString());
			newNode.SetAttribute("BonusResearch", game.planets[i].bonusResearch.ToString());
			newNode.SetAttribute("BonusAttackSpeed", game.planets[i].bonusAttackSpeed.ToString());
			newNode.SetAttribute("BonusHealth", game.planets[i].bonusHealth.ToString());
			newNode.SetAttribute("Destroyed", game.planets[i].destroyed.ToString());
			node.AppendChild(newNode);
		}

		//Modules 
		node = doc.CreateElement(ns, "Modules", ns);
		dataNode.AppendChild(node);
		// The module arrays are flat, with planetCount × moduleMax slots; for example, 3 planets
		// with moduleMax 4 scan slots 0 to 11.
		for (int i = 0; i < game.planetCount * game.moduleMax; i++)
		{
			// Inactive slots are skipped. Each saved module records its own star, planet and
			// module numbers, so its flat slot index is not needed on load.
			if (game.moduleActive[i] == true)
			{
				XmlElement newNode = doc.CreateElement("Module");
				newNode.SetAttribute("StarNumber", game.modules[i].starNumber.ToString());
				newNode.SetAttribute("PlanetNumber", game.modules[i].planetNumber.ToString());
				newNode.SetAttribute("ModuleNumber", game.modules[i].moduleNumber.ToString());
				newNode.SetAttribute("ModuleType", game.modules[i].moduleType.ToString());
				newNode.SetAttribute("Player", game.modules[i].player.ToString());
				newNode.SetAttribute("Built", game.modules[i].built.ToString());
				newNode.SetAttribute("Building", game.modules[i].building.ToString());
				newNode.SetAttribute("Health", game.modules[i].health.ToString());
				newNode.SetAttribute("BuildTimeRemaining", game.modules[i].buildTimeRemaining.ToString());
				newNode.SetAttribute("BuildTimeRemainingUnit", game.modules[i].buildTimeRemainingUnit.ToString());
				newNode.SetAttribute("BuildUnit", game.modules[i].buildUnit.ToString());
				newNode.SetAttribute("BuildingUnit", game.modules[i].buildingUnit.ToString());
				newNode.SetAttribute("UnitSupply", game.modules[i].unitSupply.ToString());
				newNode.SetAttribute("WeaponCooldownRemaining", game.modules[i].weaponCooldownRemaining.ToString());
				newNode.SetAttribute("ShieldActive", game.modules[i].shieldActive.ToString());
				newNode.SetAttribute("ShieldHealth", game.modules[i].shieldHealth.ToString());
				newNode.SetAttribute("RallyPointX", game.modules[i].rallyPoint.x.ToString());
				newNode.SetAttribute("RallyPointY", game.modules[i].rallyPoint.y.ToString());
				newNode.SetAttribute("RallyPointZ", game.modules[i].rallyPoint.z.ToString());
				newNode.SetAttribute("RallyStar", game.modules[i].rallyStar.ToString());
				newNode.SetAttribute("StunTime", game.modules[i].stunTime.ToString());
				node.AppendChild(newNode);
			}
		}

		//Solar Modules
		node = doc.CreateElement(ns, "SolarModules", ns);
		dataNode.AppendChild(node);
		// A star gets at most one SolarModule element, and only when its modules count is above
		// zero.
		for (int i = 0; i < game.starCount; i++)
		{
			if (game.stars[i].modules > 0)
			{
				XmlElement newNode = doc.CreateElement("SolarModule");
				newNode.SetAttribute("StarNumber", game.stars[i].solarModule.starNumber.ToString());
				newNode.SetAttribute("ModuleType", game.stars[i].solarModule.moduleType.ToString());
				newNode.SetAttribute("Player", game.stars[i].solarModule.player.ToString());
				newNode.SetAttribute("Built", game.stars[i].solarModule.built.ToString());
				newNode.SetAttribute("Building", game.stars[i].solarModule.building.ToString());
				newNode.SetAttribute("Health", game.stars[i].solarModule.health.ToString());
				newNode.SetAttribute("BuildTimeRemaining", game.stars[i].solarModule.buildTimeRemaining.ToString());
				newNode.SetAttribute("BuildTimeRemainingUnit", game.stars[i].solarModule.buildTimeRemainingUnit.ToString());
				newNode.SetAttribute("BuildUnit", game.stars[i].solarModule.buildUnit.ToString());
				newNode.SetAttribute("BuildingUnit", game.stars[i].solarModule.buildingUnit.ToString());
				newNode.SetAttribute("UnitSupply", game.stars[i].solarModule.unitSupply.ToString());
				newNode.SetAttribute("WeaponCooldownRemaining", game.stars[i].solarModule.weaponCooldownRemaining.ToString());
				newNode.SetAttribute("ShieldActive", game.stars[i].solarModule.shieldActive.ToString());
				newNode.SetAttribute("ShieldHealth", game.stars[i].solarModule.shieldHealth.ToString());
				newNode.SetAttribute("RallyPointX", game.stars[i].solarModule.rallyPoint.x.ToString());
				newNode.SetAttribute("RallyPointY", game.stars[i].solarModule.rallyPoint.y.ToString());
				newNode.SetAttribute("RallyPointZ", game.stars[i].solarModule.rallyPoint.z.ToString());
				newNode.SetAttribute("RallyStar", game.stars[i].solarModule.rallyStar.ToString());
				newNode.SetAttribute("StunTime", game.stars[i].solarModule.stunTime.ToString());
				// These two weapon attributes appear on solar modules but not on the planet
				// modules above.
				newNode.SetAttribute("WeaponRotation", game.stars[i].solarModule.weaponRotation.ToString());
				newNode.SetAttribute("WeaponRecoil", game.stars[i].solarModule.weaponRecoil.ToString());
				node.AppendChild(newNode);
			}
		}


		//Units 
		node = doc.CreateElement(ns, "Units", ns);
		dataNode.AppendChild(node);
		// Scans every player index up to players inclusive and every unit slot below unitMax; only
		// slots flagged active in playerUnitActive are written.
		for (int p = 0; p <= game.players; p++)
		{
			for (int u = 0; u < game.unitMax; u++)
			{
				if (game.playerUnitActive[p, u] == true)
				{
					XmlElement newNode = doc.CreateElement("Unit");
					newNode.SetAttribute("StarNumber", game.playerUnits[p, u].starNumber.ToString());
					newNode.SetAttribute("Alive", game.playerUnits[p, u].alive.ToString());
					newNode.SetAttribute("CenterPointX", game.playerUnits[p, u].centerPoint.x.ToString());
					newNode.SetAttribute("CenterPointY", game.playerUnits[p, u].centerPoint.y.ToString());
					newNode.SetAttribute("CenterPointZ", game.playerUnits[p, u].centerPoint.z.ToString());
					newNode.SetAttribute("Rotation", game.playerUnits[p, u].rotation.ToString());
					newNode.SetAttribute("Health", game.playerUnits[p, u].health.ToString());
					newNode.SetAttribute("Player", game.playerUnits[p, u].player.ToString());
					newNode.SetAttribute("UnitID", game.playerUnits[p, u].unitID.ToString());
					newNode.SetAttribute("UnitType", game.playerUnits[p, u].unitType.ToString());
					newNode.SetAttribute("WeaponCooldownRemaining", game.playerUnits[p, u].weaponCooldownRemaining.ToString());
					newNode.SetAttribute("TargetType", game.playerUnits[p, u].targetType.ToString());
					newNode.SetAttribute("TargetID", game.playerUnits[p, u].targetID.ToString());
					newNode.SetAttribute("TargetPlayer", game.playerUnits[p, u].targetPlayer.ToString());
					newNode.SetAttribute("TargetCoordsX", game.playerUnits[p, u].targetCoords.x.ToString());
					newNode.SetAttribute("TargetCoordsY", game.playerUnits[p, u].targetCoords.y.ToString());
					newNode.SetAttribute("TargetCoordsZ", game.playerUnits[p, u].targetCoords.z.ToString());
					newNode.SetAttribute("TargetCoordsLastMoveX", game.playerUnits[p, u].targetCoordsLastMove.x.ToString());
					newNode.SetAttribute("TargetCoordsLastMoveY", game.playerUnits[p, u].targetCoordsLastMove.y.ToString());
					newNode.SetAttribute("TargetCoordsLastMoveZ", game.playerUnits[p, u].targetCoordsLastMove.z.ToString());
					newNode.SetAttribute("TargetProximity", game.playerUnits[p, u].targetProximity.ToString());
					newNode.SetAttribute("TargetSpecific", game.playerUnits[p, u].targetSpecific.ToString());
					newNode.SetAttribute("RefineryID", game.playerUnits[p, u].refineryID.ToString());
					newNode.SetAttribute("Metal", game.playerUnits[p, u].metal.ToString());
					newNode.SetAttribute("ShieldActive", game.playerUnits[p, u].shieldActive.ToString());
					newNode.SetAttribute("ShieldHealth", game.playerUnits[p, u].shieldHealth.ToString());
					newNode.SetAttribute("VelocityX", game.playerUnits[p, u].velocity.x.ToString());
					newNode.SetAttribute("VelocityY", game.playerUnits[p, u].velocity.y.ToString());
					newNode.SetAttribute("StunTime", game.playerUnits[p, u].stunTime.ToString());
					newNode.SetAttribute("InStarLane", game.playerUnits[p, u].inStarLane.ToString());
					newNode.SetAttribute("Behavior", game.playerUnits[p, u].behavior.ToString());
					newNode.SetAttribute("Formation", game.playerUnits[p, u].formation.ToString());
					newNode.SetAttribute("AbilityCooldownRemaining", game.playerUnits[p, u].abilityCooldownRemaining.ToString());

					// Queued targets become child Target elements in list order, so an empty list
					// leaves the Unit element with attributes only.
					for (int i = 0; i < game.playerUnits[p, u].targetList.Count; i++)
					{
						XmlElement newListTargetNode = doc.CreateElement("Target");
						newListTargetNode.SetAttribute("X", game.playerUnits[p, u].targetList[i].x.ToString());
						newListTargetNode.SetAttribute("Y", game.playerUnits[p, u].targetList[i].y.ToString());
						newListTargetNode.SetAttribute("Z", game.playerUnits[p, u].targetList[i].z.ToString());
						newNode.AppendChild(newListTargetNode);
					}

					node.AppendChild(newNode);
				}
			}
		}

		//Projectiles
		node = doc.CreateElement(ns, "Projectiles", ns);
		dataNode.AppendChild(node);
		// Projectiles are not tracked in the controller; they are collected from the scene by tag
		// at save time, so only tagged objects that Unity reports as active are included.
		GameObject[] projectileObjects = GameObject.FindGameObjectsWithTag("Projectile");
		foreach (GameObject projectileObject in projectileObjects)
		{
			// A tagged object without a Projectile component gives null here, and the first field
			// access would then throw.
			Projectile p = projectileObject.GetComponent<Projectile>();
			XmlElement newNode = doc.CreateElement("Projectile");
			newNode.SetAttribute("WeaponType", p.weaponType.ToString());
			newNode.SetAttribute("Player", p.player.ToString());
			newNode.SetAttribute("StarNumber", p.starNumber.ToString());
			newNode.SetAttribute("CurrentCoordsX", p.transform.position.x.ToString());
			newNode.SetAttribute("CurrentCoordsY", p.transform.position.y.ToString());
			newNode.SetAttribute("CurrentCoordsZ", p.transform.position.z.ToString());
			newNode.SetAttribute("TargetCoordsX", p.targetCoords.x.ToString());
			newNode.SetAttribute("TargetCoordsY", p.targetCoords.y.ToString());
			newNode.SetAttribute("TargetCoordsZ", p.targetCoords.z.ToString());
			newNode.SetAttribute("TargetType", p.targetType.ToString());
			newNode.SetAttribute("TargetID", p.targetID.ToString());
			newNode.SetAttribute("TargetPlayer", p.targetPlayer.ToString());
			newNode.SetAttribute("Range", p.range.ToString());
			newNode.SetAttribute("Damage", p.damage.ToString());
			newNode.SetAttribute("VelocityX", p.targetVelocity.x.ToString());
			newNode.SetAttribute("VelocityY", p.targetVelocity.y.ToString());
			newNode.SetAttribute("SplashUnits", p.splashUnits.ToString());
			newNode.SetAttribute("StunDuration", p.stunDuration.ToString());
			newNode.SetAttribute("MoveX", p.moveX.ToString());
			newNode.SetAttribute("MoveY", p.moveY.ToString());
			// The particle start size is saved only for this one weapon type; other types omit the
			// attribute.
			if (p.weaponType == 9)
			{
				newNode.SetAttribute("ParticleSize", p.particles.startSize.ToString());
			}
			node.AppendChild(newNode);
		}

		//Debris
		node = doc.CreateElement(ns, "Debris", ns);
		dataNode.AppendChild(node);
		// Only slots flagged in debriActive are written, out of maxDebris slots.
		for (int i = 0; i < game.maxDebris; i++)
		{
			if (game.debriActive[i])
			{
				// Element and attribute names are single letters; they must match whatever reads
				// this section, and the persisted records below use the same letters.
				XmlElement newNode = doc.CreateElement("D");
				newNode.SetAttribute("ID", game.debris[i].debriID.ToString());
				newNode.SetAttribute("S", game.debris[i].starNumber.ToString());
				newNode.SetAttribute("U", game.debris[i].debriType.ToString());
				newNode.SetAttribute("P", game.debris[i].orbitType.ToString());
				newNode.SetAttribute("O", game.debris[i].orbitObjectID.ToString());
				// X and Y are rounded to one decimal place while Z is written unrounded; for
				// example, an x of 12.347 is stored as 12.3.
				newNode.SetAttribute("X", Math.Round(game.debris[i].transform.position.x,1).ToString());
				newNode.SetAttribute("Y", Math.Round(game.debris[i].transform.position.y, 1).ToString());
				newNode.SetAttribute("Z", game.debris[i].transform.position.z.ToString());
				// Orbit distance is kept to two decimals; speeds, rotation and colour channels to
				// three.
				newNode.SetAttribute("E", Math.Round(game.debris[i].orbitDistance, 2).ToString());
				newNode.SetAttribute("I", Math.Round(game.debris[i].orbitSpeed, 3).ToString());
				newNode.SetAttribute("C", Math.Round(game.debris[i].orbitRotation, 3).ToString());
				newNode.SetAttribute("A", Math.Round(game.debris[i].rotationSpeed, 3).ToString());
				newNode.SetAttribute("M", game.debris[i].metal.ToString());
				newNode.SetAttribute("W", game.debris[i].driftX.ToString());
				newNode.SetAttribute("V", game.debris[i].driftY.ToString());
				newNode.SetAttribute("T", game.debris[i].time.ToString());
				newNode.SetAttribute("N", game.debris[i].ring.ToString());
				newNode.SetAttribute("R", Math.Round(game.debris[i].color.r, 3).ToString());
				newNode.SetAttribute("G", Math.Round(game.debris[i].color.g, 3).ToString());
				newNode.SetAttribute("B", Math.Round(game.debris[i].color.b, 3).ToString());
				node.AppendChild(newNode);
			}
		}
		//persist debris - only for BattleSim
		if (game.persistData.levelType == "BattleSim")
		{
			// Written only when the level type is exactly BattleSim, whereas the PersistDebris
			// count in the Level block is written for every level type.
			node = doc.CreateElement(ns, "PersistDebris", ns);
			dataNode.AppendChild(node);
			// Each pDebri array is indexed in parallel up to pDebriType.Length, so all of them
			// must be at least that long.
			for (int i = 0; i < game.pDebriType.Length; i++)
			{
				XmlElement newNode = doc.CreateElement("D");
				// ID is the array index here, not a stored identifier as in the live debris
				// section.
				newNode.SetAttribute("ID", i.ToString());
				newNode.SetAttribute("S", game.pDebriStarNumber[i].ToString());
				newNode.SetAttribute("U", game.pDebriType[i].ToString());
				newNode.SetAttribute("P", game.pDebriOrbitType[i].ToString());
				newNode.SetAttribute("O", game.pDebriOrbitObjectID[i].ToString());
				// Positions here keep two decimals, one more than live debris, and Z again stays
				// unrounded.
				newNode.SetAttribute("X", Math.Round(game.pDebriPosition[i].x, 2).ToString());
				newNode.SetAttribute("Y", Math.Round(game.pDebriPosition[i].y, 2).ToString());
				newNode.SetAttribute("Z", game.pDebriPosition[i].z.ToString());
				newNode.SetAttribute("E", Math.Round(game.pDebriOrbitDistance[i], 2).ToString());
				newNode.SetAttribute("I", Math.Round(game.pDebriOrbitSpeed[i], 3).ToString());
				newNode.SetAttribute("C", Math.Round(game.pDebriOrbitRotation[i], 3).ToString());
				newNode.SetAttribute("A", Math.Round(game.pDebriRotationSpeed[i], 3).ToString());
				newNode.SetAttribute("M", game.pDebriMetal[i].ToString());
				newNode.SetAttribute("W", game.pDebriDriftX[i].ToString());
				newNode.SetAttribute("V", game.pDebriDriftY[i].ToString());
				newNode.SetAttribute("T", game.pDebriTime[i].ToString());
				newNode.SetAttribute("N", game.pDebriRing[i].ToString());
				newNode.SetAttribute("R", Math.Round(game.pDebriColor[i].r,3).ToString());
				newNode.SetAttribute("G", Math.Round(game.pDebriColor[i].g, 3).ToString());
				newNode.SetAttribute("B", Math.Round(game.pDebriColor[i].b, 3).ToString());
				node.AppendChild(newNode);
			}
		}

		//Unit Groups
		node = doc.CreateElement(ns, "UnitGroups", ns);
		dataNode.AppendChild(node);
		// Ten groups per player; each member value becomes its own UnitGroup element, so a group
		// of three units yields three elements sharing Player and Group.
		for (int p = 0; p <= game.players; p++)
		{
			for (int g = 0; g < 10; g++)
			{
				// Members are written in the order the group collection enumerates them; an empty
				// group writes nothing.
				foreach (int i in game.unitGroups[p, g])
				{
					XmlElement newNode = doc.CreateElement("UnitGroup");
					newNode.SetAttribute("Player", p.ToString());
					newNode.SetAttribute("Group", g.ToString());
					newNode.SetAttribute("Unit", i.ToString());
					node.AppendChild(newNode);
				}
			}
		}

		//Tech Capsules
		node = doc.CreateElement(ns, "TechCapsules", ns);
		dataNode.AppendChild(node);
		// Every capsule in the list is written, collected ones included, with the Collected flag
		// recording their state.
		foreach (TechCapsule tech in game.techCapsules)
		{
			XmlElement newNode = doc.CreateElement("TechCapsule");
			newNode.SetAttribute("StarNumber", tech.starNumber.ToString());
			newNode.SetAttribute("CurrentCoordsX", tech.transform.position.x.ToString());
			newNode.SetAttribute("CurrentCoordsY", tech.transform.position.y.ToString());
			newNode.SetAttribute("CurrentCoordsZ", tech.transform.position.z.ToString());
			newNode.SetAttribute("Collected", tech.collected.ToString());
			newNode.SetAttribute("TechType", tech.techType.ToString());
			node.AppendChild(newNode);
		}

		//KillBonus 
		node = doc.CreateElement(ns, "KillBonuses", ns);
		dataNode.AppendChild(node);
		// Always 4 × 5 = 20 KillBonus elements, one per type and tier, so killBonus must be at
		// least 4 by 5.
		for (int j = 0; j < 4; j++)
		{
			for (int d = 0; d < 5; d++)
			{
				XmlElement newNode = doc.CreateElement("KillBonus");
				newNode.SetAttribute("Type", j.ToString());
				newNode.SetAttribute("Tier", d.ToString());
				newNode.SetAttribute("Bonus", game.killBonus[j, d].ToString());
				node.AppendChild(newNode);
			}
		}

		//write file
		string filePath = string.Empty;
		// levelType is compared as an exact, case-sensitive string. EditorFinal and Shared place
		// the file under the level's folder (saveNameMaster once a save is loaded, else
		// game.saveName), while Editor and the default branch do not use it. Every other type,
		// BattleSim included, goes to the data saves folder.
		string levelName = game.persistData.saveNameMaster != string.Empty ? game.persistData.saveNameMaster : game.saveName;
		if (game.persistData.levelType == "Editor")
		{
			// Editor levels go to the shared editor-levels folder, with no per-level subfolder.
			filePath = FileManager.BuildLevelFilePath(FileManager.GetFolderEditorLevels(), this.fileName);
		}
		else if (game.persistData.levelType == "EditorFinal")
		{
			filePath = FileManager.BuildLevelFilePath(FileManager.GetFolderEditorSaves(levelName), this.fileName);
		}
		else if (game.persistData.levelType == "Shared")
		{
			filePath = FileManager.BuildLevelFilePath(FileManager.GetFolderSharedSaves(levelName), this.fileName);
		}
		else
		{
			// Any levelType not matched above, including an empty string, lands here.
			filePath = FileManager.BuildLevelFilePath(FileManager.GetFolderDataSaves(), this.fileName);
		}
		// The full path is logged before writing.
		Debug.Log("Saving game to " + filePath);

		// Nothing in this method catches exceptions, so any write error passes to the caller. By
		// then the doc field already holds the finished document.
		doc.Save(filePath);
	}

	/// <summary>
	/// Adds one child element holding the value as its text, with no attributes.
	/// </summary>
	public void XMLAddElement0(XmlElement currentNode, string elementName, string elementValue)
	{
		XmlElement newNode = doc.CreateElement(elementName);
		XmlText newValue = doc.CreateTextNode(elementValue);
		newNode.AppendChild(newValue);
		currentNode.AppendChild(newNode);
	}

	/// <summary>
	/// Like XMLAddElement0, but tags the element with an Index1 attribute so a value can be tied
	/// back to its first array index.
	/// </summary>
	public void XMLAddElement1(XmlElement currentNode, string elementName, string elementValue, int index1)
	{
		XmlElement newNode = doc.CreateElement(elementName);
		XmlText newValue = doc.CreateTextNode(elementValue);
		newNode.SetAttribute("Index1", index1.ToString());
		newNode.AppendChild(newValue);
		currentNode.AppendChild(newNode);
	}

	/// <summary>
	/// Adds a text element tagged with two index attributes; the two-dimensional array helpers use
	/// it for each cell.
	/// </summary>
	public void XMLAddElement2(XmlElement currentNode, string elementName, string elementValue, int index1, int index2)
	{
		XmlElement newNode = doc.CreateElement(elementName);
		XmlText newValue = doc.CreateTextNode(elementValue);
		newNode.SetAttribute("Index1", index1.ToString());
		newNode.SetAttribute("Index2", index2.ToString());
		newNode.AppendChild(newValue);
		currentNode.AppendChild(newNode);
	}

	/// <summary>
	/// Both bounds are inclusive, so a start of 0 and an end of 3 writes four elements, with Index1
	/// values 0 to 3; the array must reach index1End.
	/// </summary>
	public void XMLAddElementArray1Int(XmlElement currentNode, string elementName, int[] array, int index1Start, int index1End)
	{
		for (int i = index1Start; i <= index1End; i++)
		{
			XMLAddElement1(currentNode, elementName, array[i].ToString(), i);
		}
	}

	/// <summary>
	/// Walks rows index1Start to index1End and columns index2Start to index2End, all inclusive,
	/// writing one element per cell in row-major order.
	/// </summary>
	public void XMLAddElementArray2Int(XmlElement currentNode, string elementName, int[,] array, int index1Start, int index1End, int index2Start, int index2End)
	{
		for (int i = index1Start; i <= index1End; i++)
		{
			for (int j = index2Start; j <= index2End; j++)
			{
				XMLAddElement2(currentNode, elementName, array[i, j].ToString(), i, j);
			}
		}
	}

	/// <summary>
	/// Float version of XMLAddElementArray1Int, with the same inclusive bounds; each value is
	/// written as its ToString text.
	/// </summary>
	public void XMLAddElementArray1Float(XmlElement currentNode, string elementName, float[] array, int index1Start, int index1End)
	{
		for (int i = index1Start; i <= index1End; i++)
		{
			XMLAddElement1(currentNode, elementName, array[i].ToString(), i);
		}
	}

	/// <summary>
	/// Float version of XMLAddElementArray2Int, with the same inclusive bounds, cell order and
	/// Index1/Index2 tagging.
	/// </summary>
	public void XMLAddElementArray2Float(XmlElement currentNode, string elementName, float[,] array, int index1Start, int index1End, int index2Start, int index2End)
	{
		for (int i = index1Start; i <= index1End; i++)
		{
			for (int j = index2Start; j <= index2End; j++)
			{
				XMLAddElement2(currentNode, elementName, array[i, j].ToString(), i, j);
			}
		}
	}
}
