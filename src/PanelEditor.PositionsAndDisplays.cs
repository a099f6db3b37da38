/*
 * Keeps the editor panel and the shared game state in step for whichever player, star, planet,
 * debris piece or module the index in i selects. The Update methods that take panel values or a
 * dragged position check them against spacing, range and map-boundary rules. Each failure is
 * reported through AddMessage, and the change is then either refused or applied together with
 * everything that depends on the moved object. The Display methods go the other way: they rebuild
 * dropdown option lists and set slider and label values from game. UpdatePlayer and UpdateGame end
 * by redrawing the panel, so widgets holding rejected input snap back to the stored values.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public partial class PanelEditor : MonoBehaviour
{
	/// <summary>
	/// Copies the player panel into game's per-player arrays at index i, then recolours every
	/// object the player's colour can touch. Finally it refreshes the AI stats, the resource and
	/// main displays, and this panel, in that order.
	/// </summary>
	public void UpdatePlayer()
	{
		int player = this.i;
		// The slider is scaled by 500 for metal (and 25 for research below). Only a change in the
		// base value shifts current storage, by the difference. This keeps any amount earned above
		// the base. For example, start 1000 and storage 1300, with the slider moved to 3: start
		// becomes 1500 and storage becomes 1800.
		float metalStorageStart = this.playerBaseMetalStorage.value * 500f;
		if (metalStorageStart != game.playerMetalStorageStart[player])
		{
			game.playerMetalStorage[player] += metalStorageStart - game.playerMetalStorageStart[player];
			game.playerMetalStorageStart[player] = metalStorageStart;
		}
		game.playerMetal[player] = this.playerMetal.value;
		float researchStorageStart = this.playerBaseResearchStorage.value * 25f;
		if (researchStorageStart != game.playerResearchStorageStart[player])
		{
			game.playerResearchStorage[player] += researchStorageStart - game.playerResearchStorageStart[player];
			game.playerResearchStorageStart[player] = researchStorageStart;
		}
		game.playerResearch[player] = this.playerResearch.value;
		// The slider float is compared to the int start and then truncated by the cast. A
		// fractional slider value therefore counts as changed on every call, but the stored values
		// stay the same.
		if (this.playerBaseCommand.value != game.playerSupplyMaxStart[player])
		{
			game.playerSupplyMax[player] += (int)this.playerBaseCommand.value - game.playerSupplyMaxStart[player];
			game.playerSupplyMaxStart[player] = (int)this.playerBaseCommand.value;
		}
		// Only priority slots 1 to 5 are written here; slot 0 of the second dimension is left as
		// it is.
		game.playerBuildPriority[player, 1] = this.playerRelayModules.value;
		game.playerBuildPriority[player, 2] = this.playerRefineryModules.value;
		game.playerBuildPriority[player, 3] = this.playerFactoryModules.value;
		game.playerBuildPriority[player, 4] = this.playerResearchModules.value;
		game.playerBuildPriority[player, 5] = this.playerTurretModules.value;
		game.playerAITimeMax[player] = this.playerProcessingFrequency.value;
		game.playerAITime[player] = this.playerProcessingTimeRemaining.value;
		game.playerAIAggressiveness[player] = (int)this.playerAggressiveness.value;
		game.playerAIMaxSystemDistance[player] = (int)this.playerSystemAttackDistance.value;
		game.playerAIStrengthRatio[player] = this.playerStrengthRatio.value;
		game.playerAIAbilityCheck[player] = (int)this.playerAbilityCheckChance.value;
		game.playerAIAbilityChance[player] = (int)this.playerAbilityUsageChance.value;
		// Clamps the remaining AI time to the new frequency, so lowering the frequency cannot
		// leave a countdown longer than one period.
		if (game.playerAITime[player] > game.playerAITimeMax[player])
		{
			game.playerAITime[player] = game.playerAITimeMax[player];
		}
		// Upgrades 1 to 15 are each read from two text fields. The max level is applied before the
		// current level is parsed, so the level is checked against the max that is now stored. An
		// existing level above a newly lowered max is clamped down to it.
		for (int i = 1; i <= 15; i++)
		{
			int level = 0;
			if (int.TryParse(this.playerUpgradeMax[i].text, out level))
			{
				// The first five upgrades allow 0 to 4 and the rest allow 0 to 10. For example, 7
				// is rejected for upgrade 3 but accepted for upgrade 8. A rejected or non-numeric
				// max leaves the previous max in place.
				if (i <= 5 && (level < 0 || level > 4))
				{
					this.AddMessage("Upgrade max level must be between 0 and 4");
				}
				else if (level >= 0 && level <= 10)
				{
					game.upgradeMaxLevel[i, player] = level;
					if (game.upgradeLevel[i, player] > game.upgradeMaxLevel[i, player])
					{
						game.upgradeLevel[i, player] = game.upgradeMaxLevel[i, player];
					}
				}
				else
				{
					this.AddMessage("Upgrade max level must be between 0 and 10");
				}
			}
			else
			{
				this.AddMessage("Must be a number");
			}
			// The level is parsed even when the max was rejected, and is then validated against
			// whichever max is stored at that point.
			if (int.TryParse(this.playerUpgradeLevel[i].text, out level))
			{
				if (level >= 0 && level <= game.upgradeMaxLevel[i, player])
				{
					game.upgradeLevel[i, player] = level;
				}
				else
				{
					this.AddMessage("Upgrade level must be between 0 and " + game.upgradeMaxLevel[i, player].ToString());
				}
			}
			else
			{
				this.AddMessage("Must be a number");
			}
		}
		// The sliders run on a 0 to 255 scale, while Unity's Color takes 0 to 1. For example, 128
		// becomes about 0.502.
		game.color[player] = new Color(this.playerColorR.value / 255f, this.playerColorG.value / 255f, this.playerColorB.value / 255f);
		for (int j = 0; j < game.starCount; j++)
		{
			game.stars[j].UpdateOwner();
			if (game.stars[j].modules > 0)
			{
				game.stars[j].solarModule.UpdateColor();
			}
		}
		// Module slots are laid out flat, planetCount times moduleMax. Shields are tinted with
		// each module's own owner colour, so every active module is refreshed, not only those of
		// the edited player.
		for (int k = 0; k < game.planetCount * game.moduleMax; k++)
		{
			if (game.moduleActive[k])
			{
				game.modules[k].UpdateColor();
				if (game.modules[k].shieldRadius > 0f)
				{
					game.modules[k].shield.GetComponent<Renderer>().material.color = game.color[game.modules[k].player];
				}
			}
		}
		// Units are stored per player, so only this player's active units need recolouring.
		for (int l = 0; l < game.unitMax; l++)
		{
			if (game.playerUnitActive[player, l])
			{
				game.playerUnits[player, l].UpdateColor();
				if (game.playerUnits[player, l].shieldRadius > 0f)
				{
					game.playerUnits[player, l].shield.GetComponent<Renderer>().material.color = game.color[player];
				}
			}
		}
		// There are 20 toggles, but only the first game.units of them are written into the
		// buildable table.
		for (int m = 0; m < 20; m++)
		{
			if (m < game.units)
			{
				game.unitBuildable[this.i, m] = this.playerUnit[m].isOn;
			}
		}
		game.gameAI.UpdateStats();
		game.UpdateResourceDisplay();
		game.UpdateDisplay();
		this.UpdatePlayerDisplay();
	}

	/// <summary>
	/// Returns whether a body of radius r can orbit at orbitDistance around a star (orbitType 1) or
	/// a planet (orbitType 2). Any other type returns false without a message. Every check demands
	/// at least 1 unit of clear gap. For a star of radius 5, orbitDistance 10 and r 3, the gap is
	/// 10 − 3 − 5 = 2, which passes. With systemSize 40 the border gap is 40 − 10 − 3 = 27, which
	/// also passes.
	/// </summary>
	public bool ValidateAsteroidChange(int orbitType, int orbitObjectID, float r, float orbitDistance)
	{
		int starNumber = -1;
		if (orbitType == 1)
		{
			starNumber = orbitObjectID;
		}
		else
		{
			// For any type other than 1, the star is looked up through the planet before orbitType
			// is checked. orbitObjectID must therefore index a planet even for types that are then
			// refused.
			starNumber = game.planets[orbitObjectID].starNumber;
		}
		float systemSize = game.stars[starNumber].systemSize;
		if (orbitType == 1)
		{
			if (orbitDistance - r - game.stars[starNumber].starRadius < 1f)
			{
				this.AddMessage("Asteroid would be too close to the star");
				return false;
			}
			if (systemSize - orbitDistance - r < 1f)
			{
				this.AddMessage("Asteroid would be too close to the system border");
				return false;
			}
		}
		else
		{
			if (orbitType != 2)
			{
				return false;
			}
			// Around a planet the body swings between planetDistance − orbitDistance and
			// planetDistance + orbitDistance from the star. The star check uses the near extreme
			// and the border check uses the far one.
			float planetDistance = Vector2.Distance(game.stars[starNumber].centerPoint2, game.planets[orbitObjectID].centerPoint2);
			float planetRadius = game.planets[orbitObjectID].planetRadius;
			if (orbitDistance - r - planetRadius < 1f)
			{
				this.AddMessage("Asteroid would be too close to the planet");
				return false;
			}
			if (planetDistance - orbitDistance - r - game.stars[starNumber].starRadius < 1f)
			{
				this.AddMessage("Asteroid would be too close to the star");
				return false;
			}
			if (systemSize - planetDistance - orbitDistance - r < 1f)
			{
				this.AddMessage("Asteroid would be too close to the system border");
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// Moves planet i to a dragged position if it passes four rules: a planetSpacing gap to the
	/// star, a planetSpacing gap to the system border, 2 × planetSpacing to other planets, and a
	/// 1-unit clearance for debris orbiting this planet. On success the orbiting debris moves by
	/// the same offset. The planet's orbit distance and angle are then recomputed from the new
	/// position. z is forced to 0 so the 2D and 3D positions agree.
	/// </summary>
	public bool UpdatePlanetPosition(Vector3 position3)
	{
		int planetNumber = this.i;
		this.errorTimer = 0f;
		position3.z = 0f;
		Vector2 position2 = new Vector2(position3.x, position3.y);
		PlanetPoint planetPoint = game.planets[planetNumber];
		StarPoint starPoint = game.stars[planetPoint.starNumber];
		Vector2 offset2 = position2 - planetPoint.centerPoint2;
		Vector3 offset3 = position3 - planetPoint.transform.position;
		float starDistance = Vector2.Distance(position2, starPoint.centerPoint2);
		if (starDistance - starPoint.starRadius - planetPoint.planetRadius < this.planetSpacing)
		{
			this.AddMessage("Planet would be too close to star");
			return false;
		}
		if (starPoint.systemSize - starDistance - planetPoint.planetRadius < this.planetSpacing)
		{
			this.AddMessage("Planet would be too close to the system border");
			return false;
		}
		foreach (int otherPlanet in game.starPlanetsList[starPoint.starNumber])
		{
			float planetDistance = Vector2.Distance(position2, game.planets[otherPlanet].centerPoint2);
			// The star's planet list includes this planet. It is excluded by the otherPlanet test,
			// because its distance to its own new position would otherwise fail the check.
			if (planetDistance - planetPoint.planetRadius - game.planets[otherPlanet].planetRadius < this.planetSpacing * 2f && otherPlanet != planetNumber)
			{
				this.AddMessage("Planet would be too close to another planet");
				return false;
			}
		}
		// The debris is checked in a full pass before the second loop moves anything. A failure
		// therefore returns with neither the planet nor its debris moved.
		for (int i = 0; i < game.maxDebris; i++)
		{
			if (game.debriActive[i] && game.debris[i].orbitType == 2 && game.debris[i].orbitObjectID == planetNumber)
			{
				Debris debris = game.debris[i];
				// Adding offset2 gives where the debris would sit after the move. Its radius is
				// taken as half its x scale.
				float debrisDistance = Vector2.Distance(position2, debris.centerPoint2 + offset2);
				float debrisRadius = debris.transform.localScale.x / 2f;
				if (debrisDistance - planetPoint.planetRadius - debrisRadius < 1f)
				{
					this.AddMessage("Planet would be too close to an asteroid or moon orbiting the planet");
					return false;
				}
				// These use the orbit distance in the same way as ValidateAsteroidChange, applied
				// to the planet's new distance from the star.
				if (starDistance - starPoint.starRadius - debris.orbitDistance - debrisRadius < 1f)
				{
					this.AddMessage("Moving the planet would cause orbiting asteroids or moons to orbit too close to the star");
					return false;
				}
				if (starPoint.systemSize - starDistance - debris.orbitDistance - debrisRadius < 1f)
				{
					this.AddMessage("Moving the planet would cause orbiting asteroids or moons to orbit too close to the system border");
					return false;
				}
			}
		}
		for (int j = 0; j < game.maxDebris; j++)
		{
			if (game.debriActive[j] && game.debris[j].orbitType == 2 && game.debris[j].orbitObjectID == planetNumber)
			{
				Debris orbitingDebris = game.debris[j];
				orbitingDebris.centerPoint2 += offset2;
				orbitingDebris.transform.position += offset3;
			}
		}
		this.errorTimer = 0f;
		planetPoint.centerPoint2 = position2;
		planetPoint.transform.position = position3;
		planetPoint.orbitDistance = starDistance;
		// Atan2 returns radians in (−π, π]. For example, a planet straight above the star gets
		// π/2.
		planetPoint.orbitRotation = Mathf.Atan2(position2.y - starPoint.centerPoint2.y, position2.x - starPoint.centerPoint2.x);
		return true;
	}

	/// <summary>
	/// Moves debris i within its star's system. The squared distance from the star centre is
	/// compared with systemSizeMagnitude − 1. Unlike planet moves, there is no check against the
	/// star, planets or other debris. The current z of the transform is kept.
	/// </summary>
	public bool UpdateDebrisPosition(Vector3 position3)
	{
		this.errorTimer = 0f;
		Vector2 position2 = new Vector2(position3.x, position3.y);
		if ((position2 - game.stars[game.debris[this.i].starNumber].centerPoint2).sqrMagnitude > game.stars[game.debris[this.i].starNumber].systemSizeMagnitude - 1f)
		{
			this.AddMessage("Debris would be outside the system border");
			return false;
		}
		this.errorTimer = 0f;
		game.debris[this.i].centerPoint2 = position2;
		game.debris[this.i].transform.position = new Vector3(position2.x, position2.y, game.debris[this.i].transform.position.z);
		return true;
	}

	/// <summary>
	/// Moves star i by applying the move first, validating the whole map, and reverting if anything
	/// failed. Applying the move first lets the pairwise distance checks and StarsCanConnect see
	/// the new position. Every problem is reported, not only the first.
	/// </summary>
	public void UpdateStarPosition(Vector3 position3)
	{
		this.errorTimer = 0f;
		position3.z = 0f;
		Vector2 position2 = new Vector2(position3.x, position3.y);
		Vector3 oldCenterPoint = game.stars[this.i].centerPoint;
		Vector2 oldCenterPoint2 = game.stars[this.i].centerPoint2;
		Vector2 offset2 = position2 - oldCenterPoint2;
		Vector3 offset3 = position3 - oldCenterPoint;
		StarPoint starPoint = game.stars[this.i];
		starPoint.centerPoint += offset3;
		starPoint.centerPoint2 += offset2;
		starPoint.transform.position += offset3;
		bool invalid = false;
		for (int i = 0; i < game.starCount; i++)
		{
			for (int j = 0; j < game.starCount; j++)
			{
				// Systems must be at least sizeA + sizeB + systemSpacing apart, compared in
				// squared form. For sizes 30 and 40 with spacing 10, the centres need 80 units,
				// which is 6400 squared. Each pair is visited in both orders, so one conflict
				// produces two messages.
				if (i != j && Vector2.SqrMagnitude(game.stars[i].centerPoint2 - game.stars[j].centerPoint2) < Mathf.Pow(game.stars[i].systemSize + game.stars[j].systemSize + this.systemSpacing, 2f))
				{
					invalid = true;
					this.AddMessage("Star system " + game.stars[i].starName + " is too close to star system '" + game.stars[j].starName + "'");
				}
			}
		}
		if (starPoint.centerPoint.x + starPoint.systemSize > game.sizeX || starPoint.centerPoint.x - starPoint.systemSize < 0f || starPoint.centerPoint.y + starPoint.systemSize > game.sizeY || starPoint.centerPoint.y - starPoint.systemSize < 0f)
		{
			invalid = true;
			this.AddMessage("Star system " + starPoint.starName + " would be outside the map boundary");
		}
		// Each star has up to 10 lane targets, with −1 meaning none. Every lane on the map is
		// rechecked, because any lane might now pass through the moved system.
		for (int k = 0; k < game.starCount; k++)
		{
			for (int l = 0; l < 10; l++)
			{
				int targetStar = game.starLanePaths[k, l];
				if (targetStar != -1 && k != targetStar && !game.mapGenerator.StarsCanConnect(k, targetStar, true))
				{
					invalid = true;
					this.AddMessage("Moving Star system " + starPoint.starName + " would cause a star lane to go through a star system");
				}
			}
		}
		// Only the three position fields changed above need restoring. Nothing else has been moved
		// yet.
		if (invalid)
		{
			starPoint.centerPoint = oldCenterPoint;
			starPoint.centerPoint2 = oldCenterPoint2;
			starPoint.transform.position = oldCenterPoint;
		}
		else
		{
			// The valid branch shifts everything tied to the star by the same offset: the circle,
			// lanes, the 7 icon points, the solar module and its beam, planets (through orbitPoint
			// and UpdatePosition) and module rally points. Rally points equal to Vector3.zero are
			// left unchanged.
			starPoint.starCircle.transform.position += offset3;
			starPoint.starCircle.RenderCircle();
			game.mapFinalizer.Finalizer();
			this.UpdateStarLanes();
			for (int m = 0; m < 7; m++)
			{
				starPoint.iconCenterPoint[m] += offset3;
			}
			if (starPoint.modules > 0)
			{
				starPoint.solarModule.transform.position += offset3;
				if (starPoint.solarModule.beam != null)
				{
					starPoint.solarModule.beam.transform.position += offset3;
				}
			}
			foreach (int planetNumber in game.starPlanetsList[this.i])
			{
				game.planets[planetNumber].orbitPoint += offset3;
				game.planets[planetNumber].UpdatePosition();
				for (int n = game.planets[planetNumber].moduleIndexStart; n <= game.planets[planetNumber].moduleIndexEnd; n++)
				{
					if (game.moduleActive[n] && game.modules[n].rallyPoint != Vector3.zero)
					{
						game.modules[n].rallyPoint += offset3;
					}
				}
			}
			// Matches on starNumber, so this covers debris orbiting the star and debris orbiting
			// its planets.
			for (int debrisIndex = 0; debrisIndex < game.maxDebris; debrisIndex++)
			{
				if (game.debriActive[debrisIndex] && game.debris[debrisIndex].starNumber == this.i)
				{
					game.debris[debrisIndex].transform.position += offset3;
					game.debris[debrisIndex].centerPoint2 += offset2;
				}
			}
			foreach (TechCapsule techCapsule in game.techCapsules)
			{
				if (techCapsule.starNumber != this.i)
					continue;
				techCapsule.transform.position += offset3;
				techCapsule.centerPoint += offset3;
				techCapsule.centerPoint2 += offset2;
			}
			// Units are found by tag. The z component of targetCoordsLastMove and of targetList
			// entries is compared with the star index. This shifts only waypoints inside this
			// system, even for units located in other systems.
			GameObject[] units = GameObject.FindGameObjectsWithTag("Unit");
			foreach (GameObject unitObject in units)
			{
				Unit unit = unitObject.GetComponent<Unit>();
				if (unit.starNumber == this.i)
				{
					unit.transform.position += offset3;
					unit.centerPoint += offset3;
					unit.centerPoint2 += offset2;
					if (unit.alive)
					{
						if (unit.shieldRadius > 0f)
						{
							unit.shieldBar.transform.position += offset3;
						}
						// Shield bars and movement targets are shifted only for living units; type
						// 0 units also carry a beam and particles that must follow.
						unit.targetCoords += offset3;
					}
					if (unit.unitType == 0)
					{
						unit.beam.transform.position += offset3;
						unit.beamParticles.transform.position += offset3;
					}
				}
				if (unit.targetCoordsLastMove.z == this.i)
				{
					unit.targetCoordsLastMove += offset3;
				}
				for (int target = 0; target < unit.targetList.Count; target++)
				{
					Vector3 targetPoint = unit.targetList[target];
					if (targetPoint.z == this.i)
					{
						unit.targetList[target] += offset3;
					}
				}
			}
			GameObject[] projectiles = GameObject.FindGameObjectsWithTag("Projectile");
			foreach (GameObject projectileObject in projectiles)
			{
				Projectile projectile = projectileObject.GetComponent<Projectile>();
				if (projectile != null && projectile.starNumber == this.i)
				{
					projectile.transform.position += offset3;
					projectile.targetCoords += offset3;
					projectile.centerPoint += offset3;
					projectile.centerPoint2 += offset2;
				}
			}
		}
		// Runs whether or not the move was kept, so a reverted star shows its restored values.
		this.UpdateStarDisplay();
	}

	/// <summary>
	/// Fills the settings panel from game. Seven player slots are shown only up to game.players.
	/// Slot 1 never shows or changes its active toggle. Teams are stored 1-based while the dropdown
	/// is 0-based, hence the − 1.
	/// </summary>
	public void UpdateEditorDisplay()
	{
		for (int i = 1; i <= 7; i++)
		{
			this.playerLabel[i].gameObject.SetActive(i <= game.players);
			this.playerEdit[i].gameObject.SetActive(i <= game.players);
			if (i > 1)
			{
				this.playerActive[i].gameObject.SetActive(i <= game.players);
				if (i <= game.players)
				{
					this.playerActive[i].isOn = game.playerActive[i];
				}
			}
			this.playerTeam[i].gameObject.SetActive(i <= game.players);
			if (i <= game.players)
			{
				this.SetDropdownValue(this.playerTeam[i], game.playerTeam[i] - 1);
			}
			this.playerTeam[i].Hide();
		}
		this.gameLabelWidth.text = "Map Width: " + Mathf.FloorToInt(game.sizeX).ToString();
		this.gameLabelHeight.text = "Map Height: " + Mathf.FloorToInt(game.sizeY).ToString();
		this.gameWidth.value = game.sizeX;
		this.gameHeight.value = game.sizeY;
		this.SetDropdownValue(this.gameBackground, game.background);
		this.gameBackground.Hide();
		this.gameAutobuildAvailable.isOn = game.autobuildAvailable;
		this.settingVerifyActions.isOn = game.editorVerifyActions;
		this.settingNewUnitType.ClearOptions();
		// Every entry except "Harvester" becomes a new-unit choice. The options are added after
		// ClearOptions and before SetDropdownValue, so the stored type minus one is applied to the
		// new list.
		List<string> unitNames = new List<string>();
		foreach (string name in game.unitName)
		{
			if (name != "Harvester")
			{
				unitNames.Add(name);
			}
		}
		this.settingLabelSystemSize.text = "System Size: " + Mathf.FloorToInt(game.editorSystemSize).ToString();
		this.settingLabelPlanets.text = "Planets: " + Mathf.FloorToInt(game.editorPlanets).ToString();
		this.settingSystemSize.value = game.editorSystemSize;
		this.settingPlanets.value = game.editorPlanets;
		this.settingAsteroidBelts.isOn = game.editorAsteroidBelts;
		this.settingRings.isOn = game.editorRings;
		this.settingMoons.isOn = game.editorMoons;
		this.settingNewUnitType.AddOptions(unitNames);
		this.settingNewUnitType.Hide();
		this.SetDropdownValue(this.settingNewUnitType, game.editorNewUnitType - 1);
	}

	/// <summary>
	/// Applies the settings panel to game. Every star system is checked against the proposed width
	/// and height first. If any would fall outside, the map size is not changed, but the remaining
	/// settings are still saved. The closing UpdateEditorDisplay then resets the size sliders to
	/// the stored size.
	/// </summary>
	public void UpdateGame()
	{
		bool outOfBounds = false;
		for (int i = 0; i < game.starCount; i++)
		{
			StarPoint starPoint = game.stars[i];
			if (starPoint.centerPoint.x + starPoint.systemSize > this.gameWidth.value || starPoint.centerPoint.x - starPoint.systemSize < 0f || starPoint.centerPoint.y + starPoint.systemSize > this.gameHeight.value || starPoint.centerPoint.y - starPoint.systemSize < 0f)
			{
				outOfBounds = true;
				this.AddMessage("Star system " + starPoint.starName + " would be outside the map boundary");
			}
		}
		game.background = this.gameBackground.value;
		game.autobuildAvailable = this.gameAutobuildAvailable.isOn;
		// Autobuild cannot stay active once it is made unavailable. If its panel is showing,
		// ShowAutobuild is called.
		game.autobuildActive = (game.autobuildAvailable && game.autobuildActive);
		game.buttonAutobuild.SetActive(game.autobuildAvailable);
		if (!game.autobuildAvailable && game.panelAutobuildShown)
		{
			game.panelMenu.ShowAutobuild();
		}
		if (!outOfBounds)
		{
			game.sizeX = this.gameWidth.value;
			game.sizeY = this.gameHeight.value;
			game.mapFinalizer.UpdateCamera();
			// The border UI is centred on the map's midpoint in screen space, and its size is the
			// map size divided by gameUnitToPixel.
			this.mapBorder.GetComponent<RectTransform>().transform.position = game.cameraController.WorldToScreenPoint(new Vector3(game.sizeX, game.sizeY, 0f) / 2f);
			this.mapBorder.GetComponent<RectTransform>().sizeDelta = new Vector2(game.sizeX, game.sizeY) / game.cameraController.gameUnitToPixel;
		}
		game.editorSystemSize = this.settingSystemSize.value;
		game.editorPlanets = this.settingPlanets.value;
		game.editorAsteroidBelts = this.settingAsteroidBelts.isOn;
		game.editorRings = this.settingRings.isOn;
		game.editorMoons = this.settingMoons.isOn;
		game.editorVerifyActions = this.settingVerifyActions.isOn;
		game.editorNewUnitType = this.settingNewUnitType.value + 1;
		this.UpdateEditorDisplay();
	}

	/// <summary>
	/// Loads star i and its solar module, if any, into the star panel. Ownership is shown as a
	/// percentage and sent to the slider as a 0 to 1 fraction. For example, 30 of a max of 120
	/// shows 25% and sets the slider to 0.25.
	/// </summary>
	public void UpdateStarDisplay()
	{
		this.starID.text = "ID: " + this.i.ToString();
		this.starLabelRadius.text = "Radius: " + Mathf.FloorToInt(game.stars[this.i].starRadius).ToString();
		this.starLabelSystemSize.text = "System Size: " + Mathf.FloorToInt(game.stars[this.i].systemSize).ToString();
		this.starLabelOwnershipLevelMax.text = "Ownership Max: " + Mathf.FloorToInt(game.stars[this.i].ownershipLevelMax).ToString();
		this.starLabelOwnershipLevel.text = "Ownership Level: " + Mathf.FloorToInt(game.stars[this.i].ownershipLevel / game.stars[this.i].ownershipLevelMax * 100f).ToString() + "%";
		this.starName.text = game.stars[this.i].starName;
		this.SetDropdownValue(this.starPlayer, game.stars[this.i].player);
		this.starRadius.value = game.stars[this.i].starRadius;
		this.starSystemSize.value = game.stars[this.i].systemSize;
		this.starOwnershipLevelMax.value = game.stars[this.i].ownershipLevelMax;
		this.starOwnershipLevel.value = game.stars[this.i].ownershipLevel / game.stars[this.i].ownershipLevelMax;
		this.SetDropdownValue(this.starOwnershipPlayer, game.stars[this.i].ownershipPlayer);
		this.starPlayer.Hide();
		this.starOwnershipPlayer.Hide();
		this.smoduleBuildUnit.Hide();
		this.smoduleType.Hide();
		this.starOwnershipPlayer.Hide();
		if (game.stars[this.i].modules > 0)
		{
			SolarModule solarModule = game.stars[this.i].solarModule;
			this.smoduleLabelHealth.text = "Health: " + Mathf.FloorToInt(100f * (solarModule.health / solarModule.healthMax)).ToString() + "%";
			if (solarModule.shieldRadius > 0f)
			{
				this.smoduleLabelShield.text = "Shield: " + Mathf.FloorToInt(100f * (solarModule.shieldHealth / solarModule.shieldHealthMax)).ToString() + "%";
			}
			else
			{
				this.smoduleLabelShield.text = "Shield: None";
			}
			this.smoduleType.ClearOptions();
			List<string> options = new List<string>();
			// Solar module types are 16 to 20, so the dropdown index is moduleType − 16.
			for (int i = 16; i <= 20; i++)
			{
				options.Add(game.moduleName[i]);
			}
			this.smoduleType.AddOptions(options);
			this.SetDropdownValue(this.smoduleType, solarModule.moduleType - 16);
			this.smoduleHealth.value = solarModule.health / solarModule.healthMax;
			if (solarModule.shieldRadius > 0f)
			{
				this.smoduleShield.value = solarModule.shieldHealth / solarModule.shieldHealthMax;
			}
			else
			{
				this.smoduleShield.value = 0f;
			}
			this.smoduleLabelBuildUnitProgress.text = "Build Unit Progress: ";
			if (solarModule.buildUnit != -1 && solarModule.built)
			{
				// Progress is 1 − remaining/total build time. For example, 20 left of 80 gives
				// 75%.
				this.smoduleLabelBuildUnitProgress.text = "Build Unit Progress: " + Mathf.FloorToInt(100f - solarModule.buildTimeRemainingUnit / game.unitBuildTime[solarModule.buildUnit] * 100f).ToString() + "%";
			}
			// buildUnitIndex is the slot (0 to 4) in the module type's build row that holds the
			// current unit, or −1. The + 1 below skips the leading "None" option, so −1 selects
			// "None".
			int buildUnitIndex = -1;
			for (int i = 0; i < 5; i++)
			{
				if (game.moduleBuildUnits[solarModule.moduleType, i] != -1)
				{
					if (game.moduleBuildUnits[solarModule.moduleType, i] == solarModule.buildUnit)
					{
						buildUnitIndex = i;
					}
				}
			}
			this.smoduleBuildUnit.ClearOptions();
			options = new List<string>();
			options.Add("None");
			for (int i = 0; i < 5; i++)
			{
				if (game.moduleBuildUnits[solarModule.moduleType, i] != -1)
				{
					options.Add(game.unitName[game.moduleBuildUnits[solarModule.moduleType, i]]);
				}
			}
			this.smoduleBuildUnit.AddOptions(options);
			this.SetDropdownValue(this.smoduleBuildUnit, buildUnitIndex + 1);
			if (solarModule.built && solarModule.buildUnit != -1)
			{
				this.smoduleBuildUnitProgress.value = 1f - solarModule.buildTimeRemainingUnit / game.unitBuildTime[solarModule.buildUnit];
			}
			else
			{
				this.smoduleBuildUnitProgress.value = 0f;
			}
		}
		else
		{
			// With no solar module, every module widget is blanked so no values carry over from
			// the previously shown star.
			this.smoduleLabelHealth.text = "Health: ";
			this.smoduleLabelShield.text = "Shield: ";
			this.smoduleLabelBuildUnitProgress.text = "Build Unit Progress: ";
			this.smoduleType.ClearOptions();
			this.SetDropdownValue(this.smoduleType, -1);
			this.smoduleHealth.value = 0f;
			this.smoduleShield.value = 0f;
			this.smoduleBuildUnit.ClearOptions();
			this.SetDropdownValue(this.smoduleBuildUnit, 0);
			this.smoduleBuildUnitProgress.value = 0f;
		}
	}

	/// <summary>
	/// Loads planet i into the planet panel. Each bonus type 1 to 6 has its own slider maximum and
	/// scale. Supply is shown times 5 and the others times 10. For example, bonusMetal 0.5 shows
	/// "50%" and sets the slider to 5 of a max of 30. Any other bonusType leaves max 0, value 0 and
	/// empty text.
	/// </summary>
	public void UpdatePlanetDisplay()
	{
		PlanetPoint planetPoint = game.planets[this.i];
		int bonusMax = 0;
		string bonusText = string.Empty;
		float bonusValue = 0f;
		if (planetPoint.bonusType == 1)
		{
			bonusMax = 15;
			bonusText = (planetPoint.bonusSupply * 100f).ToString() + "%";
			bonusValue = planetPoint.bonusSupply * 5f;
		}
		else if (planetPoint.bonusType == 2)
		{
			bonusMax = 30;
			bonusText = (planetPoint.bonusMetal * 100f).ToString() + "%";
			bonusValue = planetPoint.bonusMetal * 10f;
		}
		else if (planetPoint.bonusType == 3)
		{
			bonusMax = 9;
			bonusText = (planetPoint.bonusBuildSpeed * 100f).ToString() + "%";
			bonusValue = planetPoint.bonusBuildSpeed * 10f;
		}
		else if (planetPoint.bonusType == 4)
		{
			bonusMax = 30;
			bonusText = (planetPoint.bonusResearch * 100f).ToString() + "%";
			bonusValue = planetPoint.bonusResearch * 10f;
		}
		else if (planetPoint.bonusType == 5)
		{
			bonusMax = 15;
			bonusText = (planetPoint.bonusAttackSpeed * 100f).ToString() + "%";
			bonusValue = planetPoint.bonusAttackSpeed * 10f;
		}
		else if (planetPoint.bonusType == 6)
		{
			bonusMax = 50;
			bonusText = (planetPoint.bonusHealth * 100f).ToString() + "%";
			bonusValue = planetPoint.bonusHealth * 10f;
		}
		// Builds two lookup tables, skipping prefab names equal to string.Empty. planetTypeIndex
		// maps a prefab index to a dropdown index, or −1. planetIndexType maps back. If prefabs 0
		// and 2 are named and 1 is not, planetTypeIndex is [0, −1, 1] and planetIndexType is [0,
		// 2].
		this.planetTypeIndex = new int[game.prefabPlanetName.Length];
		int typeCount = 0;
		for (int i = 0; i < game.prefabPlanetName.Length; i++)
		{
			if (game.prefabPlanetName[i] != string.Empty)
			{
				this.planetTypeIndex[i] = typeCount;
				typeCount++;
			}
			else
			{
				this.planetTypeIndex[i] = -1;
			}
		}
		this.planetIndexType = new int[typeCount];
		for (int j = 0; j < this.planetTypeIndex.Length; j++)
		{
			if (this.planetTypeIndex[j] != -1)
			{
				this.planetIndexType[this.planetTypeIndex[j]] = j;
			}
		}
		this.planetLabelID.text = "ID: " + planetPoint.planetNumber.ToString();
		this.planetLabelRadius.text = "Radius: " + planetPoint.planetRadius.ToString();
		this.planetLabelRotation.text = "Rotation: " + planetPoint.planet.transform.rotation.eulerAngles.z.ToString();
		this.planetLabelRotationSpeed.text = "Rotation Speed: " + planetPoint.rotationSpeed.ToString();
		this.planetLabelBonusAmount.text = "Bonus Amount: " + bonusText;
		this.planetName.text = planetPoint.planetName;
		this.planetType.ClearOptions();
		List<string> typeNames = new List<string>();
		foreach (int index in this.planetIndexType)
		{
			typeNames.Add(game.prefabPlanetName[index]);
		}
		this.planetType.AddOptions(typeNames);
		this.planetType.Hide();
		this.SetDropdownValue(this.planetType, this.planetTypeIndex[planetPoint.planetType]);
		this.planetRadius.value = planetPoint.planetRadius;
		this.planetRotation.value = planetPoint.planet.transform.rotation.eulerAngles.z;
		this.planetRotationSpeed.value = planetPoint.rotationSpeed;
		this.SetDropdownValue(this.planetBonusType, planetPoint.bonusType);
		this.planetBonusType.Hide();
		this.planetBonusAmount.maxValue = bonusMax;
		this.planetBonusAmount.value = bonusValue;
		this.planetDestroyed.isOn = planetPoint.destroyed;
	}

	/// <summary>
	/// Loads module i into the module panel. Module types come in blocks of five per level: level L
	/// covers types 5L − 4 to 5L. At level 2 that is types 6 to 10, and type 8 maps to dropdown
	/// index 8 − 5 − 1 = 2.
	/// </summary>
	public void UpdateModuleDisplay()
	{
		Module module = game.modules[this.i];
		this.moduleLabelID.text = "ID: " + this.i.ToString();
		this.moduleLabelLevel.text = "Level: " + module.moduleLevel.ToString();
		this.moduleLabelHealth.text = "Health: " + Mathf.FloorToInt(100f * (module.health / module.healthMax)).ToString() + "%";
		if (module.shieldRadius > 0f)
		{
			this.moduleLabelShield.text = "Shield: " + Mathf.FloorToInt(100f * (module.shieldHealth / module.shieldHealthMax)).ToString() + "%";
		}
		else
		{
			this.moduleLabelShield.text = "Shield: None";
		}
		this.moduleType.ClearOptions();
		List<string> options = new List<string>();
		for (int i = module.moduleLevel * 5 - 4; i <= module.moduleLevel * 5; i++)
		{
			options.Add(game.moduleName[i]);
		}
		this.moduleType.AddOptions(options);
		this.moduleType.Hide();
		this.SetDropdownValue(this.moduleType, module.moduleType - (module.moduleLevel - 1) * 5 - 1);
		this.moduleLevel.value = module.moduleLevel;
		this.moduleHealth.value = module.health / module.healthMax;
		if (module.shieldRadius > 0f)
		{
			this.moduleShield.value = module.shieldHealth / module.shieldHealthMax;
		}
		else
		{
			this.moduleShield.value = 0f;
		}
		this.moduleLabelBuildUnitProgress.text = "Build Unit Progress: ";
		if (module.buildUnit != -1 && module.built)
		{
			// The planet's build speed bonus shortens the total build time to unitBuildTime × (1 −
			// bonus). With 100 and a 0.2 bonus the total is 80, so 20 remaining shows 75%. The
			// slider below uses the same formula.
			this.moduleLabelBuildUnitProgress.text = "Build Unit Progress: " + Mathf.FloorToInt(100f - module.buildTimeRemainingUnit / (game.unitBuildTime[module.buildUnit] * (1f - game.planets[module.planetNumber].bonusBuildSpeed)) * 100f).ToString() + "%";
		}
		int buildUnitIndex = -1;
		// This finds the unit's slot in the five-slot build row in the same way as
		// UpdateStarDisplay. The dropdown then adds 1 to account for "None".
		for (int i = 0; i < 5; i++)
		{
			if (game.moduleBuildUnits[module.moduleType, i] != -1)
			{
				if (game.moduleBuildUnits[module.moduleType, i] == module.buildUnit)
				{
					buildUnitIndex = i;
				}
			}
		}
		this.moduleBuildUnit.ClearOptions();
		this.moduleBuildUnit.Hide();
		options = new List<string>();
		options.Add("None");
		for (int i = 0; i < 5; i++)
		{
			if (game.moduleBuildUnits[module.moduleType, i] != -1)
			{
				options.Add(game.unitName[game.moduleBuildUnits[module.moduleType, i]]);
			}
		}
		this.moduleBuildUnit.AddOptions(options);
		this.SetDropdownValue(this.moduleBuildUnit, buildUnitIndex + 1);
		if (module.built && module.buildUnit != -1)
		{
			this.moduleBuildUnitProgress.value = 1f - module.buildTimeRemainingUnit / (game.unitBuildTime[module.buildUnit] * (1f - game.planets[module.planetNumber].bonusBuildSpeed));
		}
		else
		{
			this.moduleBuildUnitProgress.value = 0f;
		}
	}
}
