/*
 * Pushes the editor panel's control values into the object being edited. That object is a planet,
 * a module, a moon, an asteroid, an asteroid ring or a free piece of debris. Each handler first
 * reads the object's current values. It then compares them with the controls, applies only what
 * differs and refreshes the displays. The target comes from the shared index this.i, or from
 * game.selectionList for rings. Several handlers set game.paused to false to run one update step
 * (module Update/LateUpdate or game.DebrisUpdate) and then set it back to true. Moon, asteroid and
 * ring edits check distances first, and a failed check leaves the object as it was.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public partial class PanelEditor : MonoBehaviour {
	
	/// <summary>
	/// Applies the planet panel in a fixed order: name, rotation and the destroyed flag; then a
	/// planet type swap; then a radius change with module re-layout; then bonus edits wrapped in
	/// removal and re-adding of module stats; and finally the destruction cascade. It ends by
	/// refreshing AI stats and the displays.
	/// </summary>
	public void	UpdatePlanet () {
		
		errorTimer = 0;
		
		// this.i is saved because the DestroyModule and DestroyDebris calls below take their
		// target from this.i. It is set back after those calls so the panel still points at this
		// planet.
		int iTemp = this.i;
		// Every previous value is captured before any field is written, so each later comparison
		// sees the state from before the edit.
		PlanetPoint pTemp = this.game.planets[this.i];
		string namePrevious = pTemp.planetName;
		int typePrevious = pTemp.planetType;
		float radiusPrevious = pTemp.planetRadius;
		int modulesPrevious = pTemp.modules;
		bool destroyedPrevious = pTemp.destroyed;
		
		// The stored bonus is turned into slider units so it can be compared with the slider.
		// Supply is x5 and the others x10, e.g. bonusMetal 0.3 gives 3. The divisions further down
		// reverse this.
		int bonusTypePrevious = pTemp.bonusType;
		// Stays 0 when bonusType is outside 1 to 6, so any nonzero slider value counts as an
		// amount change.
		float bonusAmountPrevious = 0;
		if (pTemp.bonusType == 1) {
			bonusAmountPrevious = pTemp.bonusSupply * 5;
		}
		if (pTemp.bonusType == 2) {
			bonusAmountPrevious = pTemp.bonusMetal * 10;
		}
		if (pTemp.bonusType == 3) {
			bonusAmountPrevious = pTemp.bonusBuildSpeed * 10;
		}
		if (pTemp.bonusType == 4) {
			bonusAmountPrevious = pTemp.bonusResearch * 10;
		}
		if (pTemp.bonusType == 5) {
			bonusAmountPrevious = pTemp.bonusAttackSpeed * 10;
		}
		if (pTemp.bonusType == 6) {
			bonusAmountPrevious = pTemp.bonusHealth * 10;
		}
		
		pTemp.planetName = this.planetName.text;
		pTemp.planet.transform.rotation = Quaternion.Euler( new Vector3( 0, 0, this.planetRotation.value));
		pTemp.rotationSpeed = this.planetRotationSpeed.value;
		pTemp.destroyed = this.planetDestroyed.isOn;
		
		// planetIndexType maps a dropdown position to a planet type index.
		if (typePrevious != this.planetIndexType[this.planetType.value]) {
			
			int typeNew = this.planetIndexType[this.planetType.value];
			
			// The name follows the new type only while it still equals the old type's prefab name;
			// a custom name is kept.
			if (namePrevious == this.game.prefabPlanetName[typePrevious]) {
				pTemp.planetName = this.game.prefabPlanetName[typeNew];
			}
			// The bonus steps below read planetBonusType.value after this call, so a bonus type
			// set here is handled in this same call.
			SetDropdownValue( this.planetBonusType, this.game.prefabPlanetBonusType[typeNew]);
			pTemp.planetType = typeNew;
			
			GameObject oldPlanet = pTemp.planet;
			// The new visual comes from the prefab for the new type. It sits under the planet
			// point at local scale 1, so it inherits the point's scale of twice the radius.
			pTemp.planet = Instantiate( this.game.prefabPlanet[pTemp.planetType]);
			pTemp.planetTransform = pTemp.planet.transform;
			pTemp.planetTransform.SetParent( pTemp.gameObject.transform);
			pTemp.planetTransform.position = pTemp.transform.position;
			pTemp.planetTransform.localScale = new Vector3( 1, 1, 1);
			pTemp.planet.transform.rotation = Quaternion.Euler( new Vector3( 0, 0, this.planetRotation.value));
			
			// Active modules are moved onto the new visual before the old one is destroyed;
			// Unity's Destroy also removes child objects, so they would otherwise be lost with it.
			for (int iModuleGlobal = this.game.planets[iTemp].moduleIndexStart; iModuleGlobal <= this.game.planets[iTemp].moduleIndexEnd; iModuleGlobal++) {
				
				if (this.game.moduleActive[iModuleGlobal] == true) {
					
					this.game.modules[iModuleGlobal].gameObject.transform.SetParent( pTemp.planet.transform);
				}
			}
			
			Destroy( oldPlanet);
		}
		
		if (radiusPrevious != this.planetRadius.value) {
			
			pTemp.planetRadius = this.planetRadius.value;
			
			bool checkHits = true;
			
			// Only growth is checked. If UpdatePlanetPosition returns false, the old radius is
			// restored and module pruning is skipped. The slot count and layout below then use the
			// restored radius.
			if (this.planetRadius.value > radiusPrevious) {
			
				if (this.UpdatePlanetPosition( pTemp.transform.position) == false) {
					
					pTemp.planetRadius = radiusPrevious;
					checkHits = false;
				}
			}
			
			// The slot count is the floor of the radius. For example, radius 3.7 gives 3 slots and
			// a moduleAngle of 2π/3.
			int modulesNew = Mathf.FloorToInt( pTemp.planetRadius);
			
			if (checkHits == true) {
				
				// Shrinking destroys every active module from local slot modulesNew up to
				// moduleIndexEnd. For example, going from 5 slots to 3 removes slots 3 and 4.
				// this.i is overwritten here and restored before the re-layout.
				if (modulesNew < modulesPrevious) {
					
					for (int iModuleGlobal = pTemp.moduleIndexStart + modulesNew; iModuleGlobal <= pTemp.moduleIndexEnd; iModuleGlobal++) {
						
						if (this.game.moduleActive[iModuleGlobal] == true) {
							
							this.i = iModuleGlobal;
							this.DestroyModule( true);
						}
					}
				}
			}
			
			// Modules and connectors are moved to folderPlanets before the planet is rescaled, so
			// the scale change does not stretch them. They are parented again below once they
			// are placed.
			for (int iModule = pTemp.moduleIndexStart; iModule <= pTemp.moduleIndexEnd; iModule++) {
				
				// This local slot is found as global index minus planetNumber × moduleMax, while
				// the re-layout loop uses global index minus moduleIndexStart. Both pick the same
				// slot only while moduleIndexStart equals planetNumber × moduleMax.
				int iModuleLocal = iModule - pTemp.planetNumber * this.game.moduleMax;
				
				if (this.game.moduleActive[iModule] == true) {
					
					pTemp.module[iModuleLocal].transform.SetParent( this.game.folderPlanets.transform);
					pTemp.moduleConnectorLeft[iModuleLocal].transform.SetParent( this.game.folderPlanets.transform);
					pTemp.moduleConnectorRight[iModuleLocal].transform.SetParent( this.game.folderPlanets.transform);
					pTemp.moduleConnectorCenter[iModuleLocal].transform.SetParent( this.game.folderPlanets.transform);
				}
			}
			
			pTemp.modules = modulesNew;
			pTemp.moduleAngle = 2 * Mathf.PI / modulesNew;
			
			pTemp.transform.localScale = new Vector3( pTemp.planetRadius * 2, pTemp.planetRadius * 2, pTemp.planetRadius * 2);
			// The light values are worked back from the current light and the old radius. For
			// example, range 10 with old radius 3 passes (10 − 6) × 10 = 40.
			pTemp.UpdateOwner( pTemp.player, (pTemp.planetLight.range - radiusPrevious * 2) * 10, pTemp.planetLight.intensity * 16);
			
			// The selection box is rebuilt so that it matches the new scale.
			if (pTemp.selectionBox != null) {
			
				Destroy( pTemp.selectionBox);
				pTemp.AddSelectionBox();
			}
			
			this.i = iTemp;
			
			// Puts each active module and its three connectors back on a circle of radius
			// planetRadius + moduleDistance, starting from the visual's current z rotation. Each
			// is then parented back, the module under the planet visual and the connectors under
			// their module.
			for (int iModule = pTemp.moduleIndexStart; iModule <= pTemp.moduleIndexEnd; iModule++) {
				
				if (this.game.moduleActive[iModule] == true) {
					
					int k = iModule - pTemp.moduleIndexStart;
					// Slot k sits at moduleAngle × k from the visual's rotation. The side
					// connectors sit a quarter slot either side. For example, with 4 slots,
					// rotation 0 and k 1: the module is at π/2, the left connector at π/2 + π/8
					// and the right one at π/2 − π/8.
					float iRadians = pTemp.planet.transform.eulerAngles.z * Mathf.Deg2Rad + pTemp.moduleAngle * k;
					float iRadiansPreviousHalf = iRadians + pTemp.moduleAngle / 4;
					float iRadiansNextHalf = iRadians - pTemp.moduleAngle / 4;
					// This is half the arc length per slot plus 0.25 of overlap. For example,
					// radius 3, moduleDistance 1 and 3 slots give 4π/3 + 0.25 ≈ 4.44.
					float connectorWidth = (pTemp.planetRadius + pTemp.moduleDistance) * Mathf.PI / pTemp.modules + 0.25f;
					
					pTemp.module[k].transform.position = pTemp.transform.position + new Vector3( Mathf.Cos( iRadians) * (pTemp.planetRadius + pTemp.moduleDistance), Mathf.Sin( iRadians) * (pTemp.planetRadius + pTemp.moduleDistance), -10);
					// The angle is the radial angle plus 90 degrees, so the module's local x axis
					// lies along the tangent; the side connectors use the same rule.
					pTemp.module[k].transform.eulerAngles = new Vector3( 0, 0, iRadians * Mathf.Rad2Deg + 90);
					pTemp.module[k].transform.SetParent( pTemp.planet.transform);
					
					pTemp.moduleConnectorLeft[k].transform.position = pTemp.transform.position + new Vector3( Mathf.Cos( iRadiansPreviousHalf) * (pTemp.planetRadius + pTemp.moduleDistance), Mathf.Sin( iRadiansPreviousHalf) * (pTemp.planetRadius + pTemp.moduleDistance), 0);
					pTemp.moduleConnectorLeft[k].transform.localScale = new Vector3( connectorWidth, 0.5f, 1);
					pTemp.moduleConnectorLeft[k].transform.eulerAngles = new Vector3( 0, 0, iRadiansPreviousHalf * Mathf.Rad2Deg + 90);
					pTemp.moduleConnectorLeft[k].transform.SetParent( pTemp.module[k].transform);
					
					pTemp.moduleConnectorRight[k].transform.position = pTemp.transform.position + new Vector3( Mathf.Cos( iRadiansNextHalf) * (pTemp.planetRadius + pTemp.moduleDistance), Mathf.Sin( iRadiansNextHalf) * (pTemp.planetRadius + pTemp.moduleDistance), 0);
					pTemp.moduleConnectorRight[k].transform.localScale = new Vector3( connectorWidth, 0.5f, 1);
					pTemp.moduleConnectorRight[k].transform.eulerAngles = new Vector3( 0, 0, iRadiansNextHalf * Mathf.Rad2Deg + 90);
					pTemp.moduleConnectorRight[k].transform.SetParent( pTemp.module[k].transform);
					
					// The centre connector sits halfway between the surface and the module. It has
					// no 90-degree offset, so its x scale of moduleDistance spans that gap
					// radially.
					pTemp.moduleConnectorCenter[k].transform.position = pTemp.transform.position + new Vector3( Mathf.Cos( iRadians) * (pTemp.planetRadius + pTemp.moduleDistance * 0.5f), Mathf.Sin( iRadians) * (pTemp.planetRadius + pTemp.moduleDistance * 0.5f), 0);
					pTemp.moduleConnectorCenter[k].transform.localScale = new Vector3( pTemp.moduleDistance, 0.5f, 1);
					pTemp.moduleConnectorCenter[k].transform.eulerAngles = new Vector3( 0, 0, iRadians * Mathf.Rad2Deg);
					pTemp.moduleConnectorCenter[k].transform.SetParent( pTemp.module[k].transform);
				}
			}
		}
		
		// Module contributions to player totals are taken off here using the old bonus, and put
		// back below after UpdateStats, so the totals follow the new bonus. Both loops must cover
		// the same cases, or the totals drift on every bonus edit.
		if (bonusTypePrevious != this.planetBonusType.value || bonusAmountPrevious != this.planetBonusAmount.value) {
			
			// Remove modules stats
			
			for (int iModule = this.game.planets[iTemp].moduleIndexStart; iModule <= this.game.planets[iTemp].moduleIndexEnd; iModule++){
				
				if (this.game.moduleActive[iModule] == true) {
					
					// UpdateUnitProduction(-1) takes the current unit production away. buildUnit
					// is saved and written back so the apply loop can restart the same unit.
					if (this.game.modules[iModule].buildingUnit == true) {
						
						int buildUnitIndex = this.game.modules[iModule].buildUnit;
						this.game.modules[iModule].UpdateUnitProduction( -1);
						this.game.modules[iModule].buildUnit = buildUnitIndex;
					}
					
					// Which supply value counts depends on the building flag: supplyMaxBuilding
					// while building and supplyMax otherwise, so a module adds at most one of
					// them.
					if (this.game.modules[iModule].building == true && this.game.modules[iModule].supplyMaxBuilding > 0) {
					
						this.game.playerSupplyMax[this.game.modules[iModule].player] -= this.game.modules[iModule].supplyMaxBuilding;
					}
					
					if (this.game.modules[iModule].building == false && this.game.modules[iModule].supplyMax > 0) {
					
						this.game.playerSupplyMax[this.game.modules[iModule].player] -= this.game.modules[iModule].supplyMax;
					}
					
					if (this.game.modules[iModule].building == true) {
					
						// A module under construction counts as metal use of buildCost /
						// buildTime. For example, cost 100 over time 20 removes 5.
						this.game.UpdateModuleMetalUsage( this.game.modules[iModule].player, -this.game.modules[iModule].buildCost / this.game.modules[iModule].buildTime);
					}
				
					// Research production counts only for modules whose built flag is set.
					if (this.game.modules[iModule].built == true && this.game.modules[iModule].researchProduction > 0) {
					
						this.game.playerResearchProduction[this.game.modules[iModule].player] -= this.game.modules[iModule].researchProduction;
					}
				}
			}
		}
		
		// On a type change, the sum of all six bonus fields moves into the new type's field, and
		// the other fields are set to 0. A type outside 1 to 6 keeps no bonus at all.
		if (this.planetBonusType.value != bonusTypePrevious) {
			
			pTemp.bonusType = this.planetBonusType.value;
			
			float bonusAmount = pTemp.bonusSupply + pTemp.bonusMetal + pTemp.bonusBuildSpeed + pTemp.bonusResearch + pTemp.bonusAttackSpeed + pTemp.bonusHealth;
			
			pTemp.bonusSupply = 0;
			pTemp.bonusMetal = 0;
			pTemp.bonusBuildSpeed = 0;
			pTemp.bonusResearch = 0;
			pTemp.bonusAttackSpeed = 0;
			pTemp.bonusHealth = 0;
			
			if (pTemp.bonusType == 1) {
				
				if (bonusAmount > 3) {
					
					bonusAmount = 3;
				}
				
				// Supply is capped at 3 and rounded to steps of 0.2 to match its x5 slider units.
				// For example, 1.3 becomes 1.2.
				bonusAmount = Mathf.Round( bonusAmount * 5) / 5;
				pTemp.bonusSupply = bonusAmount;
				
			} else if (pTemp.bonusType == 2) {
				
				if (bonusAmount > 3) {
					
					bonusAmount = 3;
				}
				
				pTemp.bonusMetal = bonusAmount;
				
			} else if (pTemp.bonusType == 3) {
				
				// Each type has its own cap. For example, a previous health bonus of 4 moved to
				// build speed becomes 0.9.
				if (bonusAmount > 0.9f) {
					
					bonusAmount = 0.9f;
				}
				
				pTemp.bonusBuildSpeed = bonusAmount;
				
			} else if (pTemp.bonusType == 4) {
				
				if (bonusAmount > 3) {
					
					bonusAmount = 3;
				}
				
				pTemp.bonusResearch = bonusAmount;
				
			} else if (pTemp.bonusType == 5) {
				
				if (bonusAmount > 1.5f) {
					
					bonusAmount = 1.5f;
				}
				
				pTemp.bonusAttackSpeed = bonusAmount;
				
			} else if (pTemp.bonusType == 6) {
				
				if (bonusAmount > 5) {
					
					bonusAmount = 5;
				}
				
				pTemp.bonusHealth = bonusAmount;
			}
		}
		
		// The slider value is divided back into the stored bonus. For example, supply slider 7
		// gives 1.4. When the type changed too, this replaces the converted amount from the step
		// above.
		if (bonusAmountPrevious != this.planetBonusAmount.value) {
			
			if (pTemp.bonusType == 1) {
				
				pTemp.bonusSupply = this.planetBonusAmount.value / 5;
			}
			
			if (pTemp.bonusType == 2) {
				
				pTemp.bonusMetal = this.planetBonusAmount.value / 10;
			}
			
			if (pTemp.bonusType == 3) {
				
				pTemp.bonusBuildSpeed = this.planetBonusAmount.value / 10;
			}
			
			if (pTemp.bonusType == 4) {
				
				pTemp.bonusResearch = this.planetBonusAmount.value / 10;
			}
			
			if (pTemp.bonusType == 5) {
				
				pTemp.bonusAttackSpeed = this.planetBonusAmount.value / 10;
			}
			
			if (pTemp.bonusType == 6) {
				
				pTemp.bonusHealth = this.planetBonusAmount.value / 10;
			}
		}
		
		if (this.planetBonusType.value != bonusTypePrevious || bonusAmountPrevious != this.planetBonusAmount.value) {
			
			// Apply modules stats
			
			for (int iModule = this.game.planets[iTemp].moduleIndexStart; iModule <= this.game.planets[iTemp].moduleIndexEnd; iModule++) {
				
				if (this.game.moduleActive[iModule] == true) {
					
					this.game.modules[iModule].UpdateStats();
					
					if (this.game.modules[iModule].buildingUnit == true) {
					
						// buildUnit is cleared before the call, so production starts from the same
						// empty state that the removal loop left.
						int buildUnitIndex = this.game.modules[iModule].buildUnit;
						this.game.modules[iModule].buildUnit = -1;
						this.game.modules[iModule].UpdateUnitProduction( buildUnitIndex);
					}
					
					if (this.game.modules[iModule].building == true && this.game.modules[iModule].supplyMaxBuilding > 0) {
					
						this.game.playerSupplyMax[this.game.modules[iModule].player] += this.game.modules[iModule].supplyMaxBuilding;
					}
					
					if (this.game.modules[iModule].building == false && this.game.modules[iModule].supplyMax > 0) {
					
						this.game.playerSupplyMax[this.game.modules[iModule].player] += this.game.modules[iModule].supplyMax;
					}
					
					if (this.game.modules[iModule].building == true) {
					
						this.game.UpdateModuleMetalUsage( this.game.modules[iModule].player, this.game.modules[iModule].buildCost / this.game.modules[iModule].buildTime);
					}
				
					if (this.game.modules[iModule].built == true && this.game.modules[iModule].researchProduction > 0) {
					
						this.game.playerResearchProduction[this.game.modules[iModule].player] += this.game.modules[iModule].researchProduction;
					}
				}
			}
		}
		
		// Runs only on the change from not destroyed to destroyed. It destroys every active
		// module, then every active debris slot whose orbitType is 2 and whose orbitObjectID is
		// this planet.
		if (pTemp.destroyed == true && destroyedPrevious == false) {
			
			for (int iModule = this.game.planets[iTemp].moduleIndexStart; iModule <= this.game.planets[iTemp].moduleIndexEnd; iModule++) {
				
				if (this.game.moduleActive[iModule] == true) {
					
					this.i = iModule;
					this.DestroyModule( true);
				}
			}
			
			for (int iDebris = 0; iDebris < this.game.maxDebris; iDebris++) {
				
				if (this.game.debriActive[iDebris] == true && this.game.debris[iDebris].orbitObjectID == iTemp && this.game.debris[iDebris].orbitType == 2) {
				
					this.i = iDebris;
					this.DestroyDebris( true);
				}
			}
		}
		
		// Restored after the destroy loops, which moved this.i onto module and debris indices.
		this.i = iTemp;
		
		this.game.gameAI.UpdateStats();
		this.game.UpdateResourceDisplay();
		this.game.UpdateDisplay();
		this.UpdatePlanetDisplay();
	}
	
	/// <summary>
	/// Applies health and shield as slider fractions of their maxima. A changed type or level
	/// rebuilds the module in the same slot; otherwise the slider edits the unit production and its
	/// progress.
	/// </summary>
	public void UpdateModule () {
		
		errorTimer = 0;
		
		Module mTemp = this.game.modules[this.i];
		string moduleTypeName = this.game.moduleName[mTemp.moduleType];
		float moduleLevelPrevious = mTemp.moduleLevel;
		
		mTemp.health = mTemp.healthMax * this.moduleHealth.value;
		mTemp.shieldHealth = mTemp.shieldHealthMax * this.moduleShield.value;
		
		// The type is compared by the dropdown's option text, so those options must match
		// game.moduleName for an unchanged type to be seen as unchanged.
		if (string.Equals( moduleTypeName, this.moduleType.options[this.moduleType.value].text) == false || moduleLevelPrevious != this.moduleLevel.value) {
			
			int level = (int)this.moduleLevel.value;
			// Five types per level. For example, dropdown entry 2 at level 3 gives 2 + 1 + 10 =
			// 13.
			int moduleIndex = this.moduleType.value + 1 + (level - 1) * 5;
			int planetNumber = mTemp.planetNumber;
			int moduleNumber = mTemp.moduleNumber;
		
			mTemp.DestroyModule( false, false);
			
			this.game.planets[planetNumber].AddModule( moduleIndex, moduleNumber, false);
			
			this.game.UpdateModule( planetNumber, moduleNumber, true, this.game.planets[planetNumber].module[moduleNumber].GetComponent<Module>(), false);
			
			// The module is read again from modules[this.i], so the rebuilt module is expected at
			// the same global index.
			mTemp = this.game.modules[this.i];
			mTemp.StartBuilding();
			mTemp.moduleNumber = moduleNumber;
			
			mTemp.UpdateStats();
			
			mTemp.player = this.game.planets[planetNumber].player;
			// The rebuilt module starts as a fresh construction at full health, which replaces the
			// health set from the slider above.
			mTemp.health = mTemp.healthMax;
			mTemp.built = false;
			mTemp.building = true;
			mTemp.buildTimeRemaining = 0;
			mTemp.buildTimeRemainingUnit = 0;
			mTemp.weaponCooldownRemaining = 0;
			mTemp.shieldActive = false;
			mTemp.shieldHealth = mTemp.shieldHealthMax;
			mTemp.rallyPoint = Vector3.zero;
			mTemp.rallyStar = -1;
			mTemp.stunTime = 0;
			
			// The game is unpaused for exactly one Update and LateUpdate of the new module, then
			// paused again.
			this.game.paused = false;
			mTemp.Update();
			mTemp.LateUpdate();
			this.game.paused = true;
			
			mTemp.UpdateColor();
			
			// Only modules above level 1 add their building-time supply, metal storage and
			// research storage through UpdateModuleResources.
			if (mTemp.moduleLevel > 1) {
				
				this.game.UpdateModuleResources( mTemp.player, 0, mTemp.supplyMaxBuilding, mTemp.metalStorageBuilding, 0, mTemp.researchStorageBuilding);
			}
			
			this.game.ClearUnitSelection( );
			
			// Selection is replaced by the rebuilt module alone.
			this.game.selectionType = 3;
			this.game.selectionPlayer = mTemp.player;
			
			this.game.selectionList.Add( this.i);
			
			this.game.modules[this.i].AddSelectionBox();
		
		} else {
			
			// 3, 8 and 13 are the indices the formula above gives for dropdown entry 2 at levels
			// 1, 2 and 3; only these edit unit production.
			if (mTemp.moduleType == 3 || mTemp.moduleType == 8 || mTemp.moduleType == 13) {
				
				int unitIndex = -1;
				
				// Entry 0 means no unit (-1). Entry n picks column n − 1 of moduleBuildUnits for
				// this module type.
				if (this.moduleBuildUnit.value > 0) {
					
					unitIndex = this.game.moduleBuildUnits[mTemp.moduleType,this.moduleBuildUnit.value - 1];
				}
				
				if (unitIndex != mTemp.buildUnit) {
					
					mTemp.UpdateUnitProduction( unitIndex);
				}
			}
			
			if (mTemp.buildUnit != -1) {
				
				// The remaining time is the base time, less the planet build-speed bonus, times
				// the unfinished share. For example, 20 × (1 − 0.5) × (1 − 0.25) = 7.5.
				mTemp.buildTimeRemainingUnit = this.game.unitBuildTime[mTemp.buildUnit] * (1f - this.game.planets[mTemp.planetNumber].bonusBuildSpeed) * (1 - this.moduleBuildUnitProgress.value);
				
				if (mTemp.progressBar != null) {
				
					// The fill works out to the progress slider value, clamped to 0..1. The height
					// is divided by the world y scale to keep a constant on-screen thickness.
					mTemp.progressBar.transform.localScale = new Vector3( Mathf.Clamp( 1f - mTemp.buildTimeRemainingUnit / (this.game.unitBuildTime[mTemp.buildUnit] * (1f - this.game.planets[mTemp.planetNumber].bonusBuildSpeed)), 0, 1), 0.6f / mTemp.transform.lossyScale.y, 1);
				}
			}
		}
		
		if (mTemp.healthBar != null) {
			
			if (mTemp.health == mTemp.healthMax) {
				
				// A full-health bar is hidden by scaling it to zero.
				mTemp.healthBar.transform.localScale = new Vector3( 0, 0, 1);
				
			} else {
				
				mTemp.healthBar.transform.localScale = new Vector3( mTemp.health / mTemp.healthMax, 0.6f / mTemp.transform.lossyScale.y, 1);
			}
		}
		
		if (mTemp.shieldRadius > 0 && mTemp.shieldBar != null) {
				
			mTemp.ManageShield();
		}
		
		this.UpdateModuleDisplay();
		this.game.UpdateDisplay();
		this.game.UpdateResourceDisplay();
	}
	
	/// <summary>
	/// Applies metal and orbit distance, then checks the new position. Any failed check restores
	/// the old metal and distance and returns before speeds and color are applied. Each failed
	/// check adds its own message.
	/// </summary>
	public void UpdateMoon () {
		
		errorTimer = 0;
		
		Debris dTemp = this.game.debris[this.i];
		float previousOrbit = dTemp.orbitDistance;
		float previousMetal = (float)dTemp.metal;
		
		dTemp.metal = this.moonMetal.value;
		dTemp.orbitDistance = this.moonOrbitDistance.value;
		dTemp.UpdateScale();
		
		// The position is orbitPoint plus a vector of length orbitDistance at angle orbitRotation.
		dTemp.centerPoint2 = new Vector2 ( dTemp.orbitPoint.x + Mathf.Cos( dTemp.orbitRotation) * dTemp.orbitDistance, dTemp.orbitPoint.y + Mathf.Sin( dTemp.orbitRotation) * dTemp.orbitDistance);
		dTemp.transform.position = new Vector3 ( dTemp.centerPoint2.x, dTemp.centerPoint2.y, dTemp.transform.position.z);
		
		bool error = false;
		
		float distancePlanet = Vector2.Distance( dTemp.centerPoint2, this.game.planets[dTemp.orbitObjectID].centerPoint2);
		float distanceStar = Vector2.Distance( this.game.stars[dTemp.starNumber].centerPoint2, this.game.planets[dTemp.orbitObjectID].centerPoint2);
		// The moon's radius is read after UpdateScale, so a metal change affects the size being
		// checked.
		float sizeMoon = dTemp.transform.localScale.x / 2;
		float sizePlanet = this.game.planets[dTemp.orbitObjectID].planetRadius;
		float sizeStar = this.game.stars[dTemp.starNumber].systemSize;
		
		// Each check needs a margin of at least 1. The star check assumes the moon lies on the
		// star's side of the planet. For example, planet 20 from the star, moon 3 out, moon radius
		// 0.5 and star radius 5 gives 20 − 3 − 0.5 − 5 = 11.5.
		if (distancePlanet - sizeMoon - sizePlanet < 1) {
				
			this.AddMessage( "Moon would be too close to the planet");
			error = true;
		}
		
		if (distanceStar - distancePlanet - sizeMoon - this.game.stars[dTemp.starNumber].starRadius < 1) {
				
			this.AddMessage( "Moon would be too close to the star");
			error = true;
		}
		
		// System size 25 in that example leaves 25 − 20 − 3 − 0.5 = 1.5, which passes.
		if (sizeStar - distanceStar - distancePlanet - sizeMoon < 1) {
				
			this.AddMessage( "Moon would be too close to the system border");
			error = true;
		}
		
		if (error == true) {
			
			dTemp.metal = previousMetal;
			dTemp.orbitDistance = previousOrbit;
			dTemp.UpdateScale();
		
			dTemp.centerPoint2 = new Vector2 ( dTemp.orbitPoint.x + Mathf.Cos( dTemp.orbitRotation) * dTemp.orbitDistance, dTemp.orbitPoint.y + Mathf.Sin( dTemp.orbitRotation) * dTemp.orbitDistance);
			dTemp.transform.position = new Vector3 ( dTemp.centerPoint2.x, dTemp.centerPoint2.y, dTemp.transform.position.z);
		
			this.UpdateMoonDisplay();
		
			return;
		}
		
		dTemp.orbitSpeed = this.moonOrbitSpeed.value;
		dTemp.rotationSpeed = this.moonRotationSpeed.value;
		
		dTemp.color = new Color ( this.moonColorR.value, this.moonColorG.value, this.moonColorB.value);
		dTemp.debriRenderer.material.color = dTemp.color;
		
		this.UpdateMoonDisplay();
		// The game is unpaused for one DebrisUpdate so the change is processed, then paused again.
		this.game.paused = false;
		this.game.cameraController.cameraChanged = true;
		this.game.DebrisUpdate();
		this.game.paused = true;
	}
	
	/// <summary>
	/// Same flow as UpdateMoon, but the checks depend on orbitType. Type 1 measures from the
	/// asteroid to the star; type 2 repeats the moon checks around its planet; any other type skips
	/// checking.
	/// </summary>
	public void UpdateAsteroid () {
		
		errorTimer = 0;
		
		Debris dTemp = this.game.debris[this.i];
		float previousOrbit = dTemp.orbitDistance;
		float previousMetal = (float)dTemp.metal;
		
		dTemp.metal = this.asteroidMetal.value;
		dTemp.orbitDistance = this.asteroidOrbitDistance.value;
		dTemp.UpdateScale();
		
		dTemp.centerPoint2 = new Vector2 ( dTemp.orbitPoint.x + Mathf.Cos( dTemp.orbitRotation) * dTemp.orbitDistance, dTemp.orbitPoint.y + Mathf.Sin( dTemp.orbitRotation) * dTemp.orbitDistance);
		dTemp.transform.position = new Vector3 ( dTemp.centerPoint2.x, dTemp.centerPoint2.y, dTemp.transform.position.z);
		
		bool error = false;
		
		float distanceStar = Vector2.Distance( this.game.stars[dTemp.starNumber].centerPoint2, dTemp.orbitType == 1 ? dTemp.centerPoint2 : this.game.planets[dTemp.orbitObjectID].centerPoint2);
		float sizeObject = dTemp.transform.localScale.x / 2;
		float sizeStar = this.game.stars[dTemp.starNumber].systemSize;
		
		if (dTemp.orbitType == 1) {
			
			if (distanceStar - sizeObject - this.game.stars[dTemp.starNumber].starRadius < 1) {
					
				this.AddMessage( "Asteroid would be too close to the star");
				error = true;
			}
			
			if (sizeStar - distanceStar - sizeObject < 1) {
					
				this.AddMessage( "Asteroid would be too close to the system border");
				error = true;
			}
			
		} else if (dTemp.orbitType == 2) {
			
			float distancePlanet = Vector2.Distance( dTemp.centerPoint2, this.game.planets[dTemp.orbitObjectID].centerPoint2);
			float sizePlanet = this.game.planets[dTemp.orbitObjectID].planetRadius;
			
			if (distancePlanet - sizeObject - sizePlanet < 1) {
					
				this.AddMessage( "Asteroid would be too close to the planet");
				error = true;
			}
			
			if (distanceStar - distancePlanet - sizeObject - this.game.stars[dTemp.starNumber].starRadius < 1) {
					
				this.AddMessage( "Asteroid would be too close to the star");
				error = true;
			}
			
			if (sizeStar - distanceStar - distancePlanet - sizeObject < 1) {
					
				this.AddMessage( "Asteroid would be too close to the system border");
				error = true;
			}
		}
		
		if (error == true) {
			
			dTemp.metal = previousMetal;
			dTemp.orbitDistance = previousOrbit;
			dTemp.UpdateScale();
		
			dTemp.centerPoint2 = new Vector2 ( dTemp.orbitPoint.x + Mathf.Cos( dTemp.orbitRotation) * dTemp.orbitDistance, dTemp.orbitPoint.y + Mathf.Sin( dTemp.orbitRotation) * dTemp.orbitDistance);
			dTemp.transform.position = new Vector3 ( dTemp.centerPoint2.x, dTemp.centerPoint2.y, dTemp.transform.position.z);
		
			this.UpdateAsteroidDisplay();
		
			return;
		}
		
		dTemp.orbitSpeed = this.asteroidOrbitSpeed.value;
		dTemp.rotationSpeed = this.asteroidRotationSpeed.value;
		
		this.UpdateAsteroidDisplay();
		this.game.paused = false;
		this.game.cameraController.cameraChanged = true;
		this.game.DebrisUpdate();
		this.game.paused = true;
	}
	
	/// <summary>
	/// Gathers ring statistics over the whole selection. It then applies only the first control
	/// that differs, in this order: orbit speed, rotation speed, removing asteroids, adding
	/// asteroids, thickness, distance, metal. ring, orbitType, orbitObjectID and lastDebriID come
	/// from the last selected entry.
	/// </summary>
	public void UpdateRing () {
		
		errorTimer = 0;
		
		int lastDebriID = -1;
		int ring = 0;
		int objectType = 0;
		int objectID = 0;
		
		float orbitSpeedMax = 0;
		float rotationSpeedMax = 0;
		float orbitDistanceAverage = 0;
		float metalAverage = 0;
		int count = 0;
		
		float orbitDistanceMin = 100000000000;
		float orbitDistanceMax = 0;
		float metalMax = 0;
		
		foreach (int debriIndex in this.game.selectionList) {
			
			Debris dTemp = this.game.debris[debriIndex];
			
			lastDebriID = dTemp.debriID;
			ring = dTemp.ring;
			objectType = dTemp.orbitType;
			objectID = dTemp.orbitObjectID;
			
			if (Mathf.Abs( dTemp.orbitSpeed) > orbitSpeedMax) {
				
				orbitSpeedMax = Mathf.Abs( dTemp.orbitSpeed);
			}
			
			if (Mathf.Abs( dTemp.rotationSpeed) > rotationSpeedMax) {
				
				rotationSpeedMax = Mathf.Abs( dTemp.rotationSpeed);
			}
			
			if (dTemp.metal > metalMax) {
				
				metalMax = (float)dTemp.metal;
			}
			
			metalAverage += (float)dTemp.metal;
						
			count ++;
			
			if (dTemp.orbitDistance < orbitDistanceMin) {
				
				orbitDistanceMin = dTemp.orbitDistance;
			}
			if (dTemp.orbitDistance > orbitDistanceMax) {
				
				orbitDistanceMax = dTemp.orbitDistance;
			}
		}
		
		// This is the midpoint of the range, not the mean. For example, distances 8, 10 and 14
		// give 11 and a thickness of 3.
		orbitDistanceAverage = (orbitDistanceMax + orbitDistanceMin) / 2;
		metalAverage /= count;
		
		float thickness = 0;
		
		if ((orbitDistanceAverage - orbitDistanceMin) > thickness) {
			
			thickness = (orbitDistanceAverage - orbitDistanceMin);
		}
		
		if ((orbitDistanceMax - orbitDistanceAverage) > thickness) {
			
			thickness = (orbitDistanceMax - orbitDistanceAverage);
		}
		
		// The spawn bounds are at least ±1 around the midpoint. For example, thickness 0.4 still
		// gives 10 to 12 around 11.
		orbitDistanceMin = orbitDistanceAverage - (thickness < 1 ? 1 : thickness);
		orbitDistanceMax = orbitDistanceAverage + (thickness < 1 ? 1 : thickness);
		
		if (orbitSpeedMax != this.ringOrbitSpeed.value) {
			
			foreach (int debriIndex in this.game.selectionList) {
			
				// Each member gets a fresh random speed in [−v, v], with v the slider value.
				this.game.debris[debriIndex].orbitSpeed = Random.Range( -this.ringOrbitSpeed.value, this.ringOrbitSpeed.value);
			}
			
		} else if (rotationSpeedMax != this.ringRotationSpeed.value) {
			
			foreach (int debriIndex in this.game.selectionList) {
			
				this.game.debris[debriIndex].rotationSpeed = Random.Range( -this.ringRotationSpeed.value, this.ringRotationSpeed.value);
			}
			
		} else if (this.ringAsteroids.value < count) {
			
			// Random members are destroyed until the slider count is reached. SelectAsteroidRing
			// is then called with this.i set to the first surviving index.
			int asteroidsToRemove = count - (int)this.ringAsteroids.value;
			List <int> debriList = new List<int>();
			
			foreach (int debriIndex in this.game.selectionList) {
			
				debriList.Add( debriIndex);
			}
			
			while (asteroidsToRemove > 0) {
				
				int debriIndex = Random.Range( 0, debriList.Count);
				
				this.game.debris[debriList[debriIndex]].DestroyDebri();
				debriList.RemoveAt( debriIndex);
				 
				asteroidsToRemove --;
			}
			
			this.i = debriList[0];
			this.SelectAsteroidRing();
			
		} else if (this.ringAsteroids.value > count) {
			
			int asteroidsToAdd = (int)this.ringAsteroids.value - count;
			int innerLoops = 0;
			
			// Each pass creates one asteroid, around the planet's star for orbitType 2 or around
			// objectID as the star for type 1. Distance is random within the bounds and metal is
			// between a quarter of the ring maximum and that maximum. innerLoops caps the loop at
			// 10000 passes.
			while (asteroidsToAdd > 0 && innerLoops < 10000) {
				
				innerLoops ++;
				
				if (objectType == 2) {
					
					float orbitDistance = Random.Range( orbitDistanceMin, orbitDistanceMax);
					
					this.CreateDebri( 0, this.game.planets[objectID].starNumber, 2, objectID, orbitDistance, Random.Range( -this.ringOrbitSpeed.value, this.ringOrbitSpeed.value), Random.Range( 0, 2 * Mathf.PI), Random.Range( -this.ringRotationSpeed.value, this.ringRotationSpeed.value), Random.Range( metalMax * 0.25f, metalMax), ring);
					count --;
				}
				
				if (objectType == 1) {
					
					float orbitDistance = Random.Range( orbitDistanceMin, orbitDistanceMax);
					
					this.CreateDebri( 0, objectID, 1, objectID, orbitDistance, Random.Range( -this.ringOrbitSpeed.value, this.ringOrbitSpeed.value), Random.Range( 0, 2 * Mathf.PI), Random.Range( -this.ringRotationSpeed.value, this.ringRotationSpeed.value), Random.Range( metalMax * 0.25f, metalMax), ring);
					count --;
				}
				
				asteroidsToAdd --;
			}
			
			this.i = lastDebriID;
			this.SelectAsteroidRing();
			
		} else if (thickness != this.ringThickness.value) {
			
			bool error = false;
			
			foreach (int debriIndex in this.game.selectionList) {
			
				Debris dTemp = this.game.debris[debriIndex];
				// Offsets from the midpoint are scaled. For example, midpoint 11, distance 14,
				// thickness 3 and slider 6 give 17. Every member is validated first, and a single
				// failure applies no change.
				float orbitDistance = orbitDistanceAverage + (dTemp.orbitDistance - orbitDistanceAverage) * (this.ringThickness.value / thickness);
				
				if (this.ValidateAsteroidChange( objectType, dTemp.orbitObjectID, dTemp.transform.localScale.x / 2, orbitDistance) == false) {
						
					error = true;
				}
			}
			
			if (error == false) {
				
				foreach (int debriIndex in this.game.selectionList) {
				
					Debris dTemp = this.game.debris[debriIndex];
					
					dTemp.orbitDistance = orbitDistanceAverage + (dTemp.orbitDistance - orbitDistanceAverage) * (this.ringThickness.value / thickness);
					
					dTemp.centerPoint2 = new Vector2 ( dTemp.orbitPoint.x + Mathf.Cos( dTemp.orbitRotation) * dTemp.orbitDistance, dTemp.orbitPoint.y + Mathf.Sin( dTemp.orbitRotation) * dTemp.orbitDistance);
					dTemp.transform.position = new Vector3 ( dTemp.centerPoint2.x, dTemp.centerPoint2.y, dTemp.transform.position.z);
				}
			}
			
		} else if (orbitDistanceAverage != this.ringOrbitDistance.value) {
			
			bool error = false;
			
			foreach (int debriIndex in this.game.selectionList) {
			
				Debris dTemp = this.game.debris[debriIndex];
				// The whole ring is shifted. For example, 14 − 11 + 20 = 23 for a new midpoint of
				// 20.
				float orbitDistance = dTemp.orbitDistance - orbitDistanceAverage + this.ringOrbitDistance.value;
				
				if (this.ValidateAsteroidChange( objectType, dTemp.orbitObjectID, dTemp.transform.localScale.x / 2, orbitDistance) == false) {
						
					error = true;
				}
			}
			
			if (error == false) {
				
				foreach (int debriIndex in this.game.selectionList) {
				
					Debris dTemp = this.game.debris[debriIndex];
					
					dTemp.orbitDistance = dTemp.orbitDistance - orbitDistanceAverage + this.ringOrbitDistance.value;
					
					dTemp.centerPoint2 = new Vector2 ( dTemp.orbitPoint.x + Mathf.Cos( dTemp.orbitRotation) * dTemp.orbitDistance, dTemp.orbitPoint.y + Mathf.Sin( dTemp.orbitRotation) * dTemp.orbitDistance);
					dTemp.transform.position = new Vector3 ( dTemp.centerPoint2.x, dTemp.centerPoint2.y, dTemp.transform.position.z);
				}
			}
			
		} else if (metalAverage != this.ringMetal.value) {
			
			bool error = false;
			
			foreach (int debriIndex in this.game.selectionList) {
			
				Debris dTemp = this.game.debris[debriIndex];
				float metal = (float)dTemp.metal * (this.ringMetal.value / metalAverage);
				
				// The scaled metal is turned into the size passed to ValidateAsteroidChange. For
				// example, metal 900 gives 30 / 15 × 0.5 = 1.
				metal = Mathf.Pow( metal, 0.5f) / 15 * 0.5f;
				
				if (this.ValidateAsteroidChange( objectType, dTemp.orbitObjectID, metal, dTemp.orbitDistance) == false) {
						
					error = true;
				}
			}
			
			if (error == false) {
				
				foreach (int debriIndex in this.game.selectionList) {
				
					Debris dTemp = this.game.debris[debriIndex];
					
					dTemp.metal *= (this.ringMetal.value / metalAverage);
					dTemp.UpdateScale ();
				}
			}
		}
		
		// This runs after any branch, including when nothing changed.
		this.game.paused = false;
		this.game.cameraController.cameraChanged = true;
		this.game.DebrisUpdate();
		this.game.paused = true;
		
		this.UpdateRingDisplay();
	}
	
	/// <summary>
	/// Applies metal, drift velocity and rotation to a free debris piece with no distance checks,
	/// then runs one DebrisUpdate.
	/// </summary>
	public void UpdateDebris () {
		
		errorTimer = 0;
		
		Debris dTemp = this.game.debris[this.i];
		dTemp.metal = this.debrisMetal.value;
		dTemp.UpdateScale();
		
		dTemp.driftX = this.debrisVelocityX.value;
		dTemp.driftY = this.debrisVelocityY.value;
		
		dTemp.rotationSpeed = this.debrisRotationSpeed.value;
		
		this.game.paused = false;
		this.game.cameraController.cameraChanged = true;
		this.game.DebrisUpdate();
		this.game.paused = true;
		
		this.UpdateDebrisDisplay();
	}
}
