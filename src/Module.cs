/*
 * Runs one building in a planet slot. It reads its stats from the GameController tables, builds up
 * over time, then produces units, fires at enemy ships, regenerates a shield and at last breaks
 * apart into debris. Update handles the weapon and the death animation. LateUpdate advances
 * construction, unit production and repair, paced by the owner's playerMetalResourceTime, and also
 * manages the shield. What the module adds to the player's totals in GameController is taken back
 * in matching amounts by completion, UpgradeModule, DestroyModule and RemoveModuleStats. game,
 * planetNumber, moduleNumber and player must be set before Start runs.
 */
using UnityEngine;
using System.Collections.Generic;

public class Module : MonoBehaviour {

    /// <summary>
    /// Types above 5 are the upgraded form of the type 5 lower. UpgradeModule adds 5, and
    /// UpdateStats reads the base tier's values from index moduleType - 5.
    /// </summary>
    public int moduleType;
    public int moduleLevel;

    public float health;
    public float healthMax;
    public float buildTime;
    public float buildTimeRemaining;
    /// <summary>
    /// Time left on the current unit. It counts down by playerMetalResourceTime, and any overshoot
    /// carries into the next unit.
    /// </summary>
    public float buildTimeRemainingUnit;
    public float buildCost;
    /// <summary>
    /// -1 means no unit is selected for production.
    /// </summary>
    public int buildUnit;
    /// <summary>
    /// While true, the selected unit's metal rate is counted in the player's metal usage.
    /// </summary>
    public bool buildingUnit;
    public int supplyMax;
    /// <summary>
    /// Base-tier amounts, zero for types 0 to 5. They stay counted while an upgrade is under
    /// construction, and completion adds only the difference to the full values.
    /// </summary>
    public int supplyMaxBuilding;
    public float metalStorage;
    public float metalStorageBuilding;
    public float researchProduction;
    public float researchStorage;
    public float researchStorageBuilding;
    public int unitSupply;
    public float shieldRadius;
    public float shieldHealthMax;
    public float shieldHealth;
    public bool shieldActive;

    /// <summary>
    /// Vector3.zero means no rally point; new units then head to a random star lane start.
    /// </summary>
    public Vector3 rallyPoint;
    public int rallyStar;
	public Color shade;
    public float colorShade = 1f;
    public float healthBarDistance;
    public bool building = true;

    public int starNumber;
    public int planetNumber;
    public int moduleNumber;
    public int player;
    public bool built;

    public GameController game;
    public Renderer rendererComponent;
    public PlanetPoint planet;

    public GameObject healthBar;
    public GameObject shieldBar;
    public GameObject progressBar;
    public GameObject shield;

    public float weaponDamage;
    public float weaponRange;
    public float weaponCooldown;
    public float weaponCooldownRemaining;
    public int weaponType;
    public float stunDuration;
    public float splashUnits;
    /// <summary>
    /// While positive, the weapon, construction, unit production, shield and repair are all paused.
    /// </summary>
    public float stunTime;

    public GameObject selectionBox;
    public float selectionBoxPadding = 9f;
    public float selectionLastClick;
    public float selectionDoubleClickTime = 0.5f;
    public int selectionClickNumber;
    public Circle firingRange;

    public int maxHarvesters;
    /// <summary>
    /// Unit IDs of the type 0 units this module produced. Their count is held to maxHarvesters.
    /// </summary>
    public HashSet<int> harvesters = new HashSet<int> { };

    public bool dead;
    /// <summary>
    /// DestroyModule sets these three to random values, and Update uses them to drift and spin the
    /// wreck.
    /// </summary>
    public float deadTime = 1f;
    public float deadRotation = 2f;
    public Vector2 velocity;

	void Awake() {

        // Cached in Awake so it is set before Start calls UpdateColor.
        rendererComponent = GetComponent<Renderer>();

    }
		
	void Start () {

		// Grey tint multiplied into the player color once built; a colorShade of 1 leaves the
		// color unchanged.
		shade = new Color(colorShade, colorShade, colorShade, 1);
		// UpdateStats must run before the bar setup below, since maxHarvesters and shieldRadius
		// decide which bars exist.
		UpdateStats ();
		UpdateColor ();
		planet = game.planets [planetNumber];

        // Angle of this slot around the planet: the planet's current rotation plus moduleAngle for
        // each slot index.
        float angle = planet.planet.transform.eulerAngles.z * Mathf.Deg2Rad + planet.moduleAngle * moduleNumber;

        healthBar = Instantiate (game.prefabHealthBar);
		// Placed outward along that angle, healthBarDistance beyond the module ring, and turned 90
		// degrees so it lies along the planet's edge.
		healthBar.transform.position = planet.transform.position + new Vector3 (Mathf.Cos(angle) * (planet.planetRadius + planet.moduleDistance + healthBarDistance), Mathf.Sin(angle) * (planet.planetRadius + planet.moduleDistance + healthBarDistance), 0);
		healthBar.transform.eulerAngles = new Vector3 (0, 0, angle * Mathf.Rad2Deg + 90);
		healthBar.transform.SetParent(transform);

        if (game.moduleBuildUnits [moduleType, 0] != -1 || maxHarvesters > 0) {//if this module builds units

			// The progress bar sits one unit farther out than the health bar and starts hidden;
			// ManageBuildUnit shows it.
			progressBar = Instantiate (game.prefabProgressBar);
			progressBar.transform.position = planet.transform.position + new Vector3 (Mathf.Cos(angle) * (planet.planetRadius + planet.moduleDistance + healthBarDistance + 1f), Mathf.Sin(angle) * (planet.planetRadius + planet.moduleDistance + healthBarDistance + 1f), 0);
			progressBar.transform.eulerAngles = new Vector3 (0, 0, angle * Mathf.Rad2Deg + 90);
			progressBar.transform.SetParent(transform);
			progressBar.SetActive (false);

	    }
			
	    if (shieldRadius > 0) {//if this module has a shield

			shieldBar = Instantiate (game.prefabShieldBar);
			// Same spot as the progress bar, one unit beyond the health bar.
			shieldBar.transform.position = planet.transform.position + new Vector3 (Mathf.Cos(angle) * (planet.planetRadius + planet.moduleDistance + healthBarDistance + 1f), Mathf.Sin(angle) * (planet.planetRadius + planet.moduleDistance + healthBarDistance + 1f), 0);
			shieldBar.transform.eulerAngles = new Vector3 (0, 0, angle * Mathf.Rad2Deg + 90);
			shieldBar.transform.SetParent(transform);

			shield = Instantiate (game.prefabShield, transform.position, transform.rotation);
			shield.SetActive (shieldActive);
			shield.transform.SetParent (transform);
			// Dividing by the module's and planet's scales cancels them, so the shield's size
			// follows shieldRadius alone. For example, radius 20, module scale 2 and planet scale
			// 1 give a local scale of 20.
			shield.transform.localScale = new Vector3 (2f * shieldRadius / transform.localScale.x / planet.transform.localScale.x, 2f * shieldRadius / transform.localScale.y / planet.transform.localScale.y, 1f);
			shield.GetComponent<Renderer> ().material.color = game.color [player];

		}

		// In edit mode, types 2, 7 and 12 are given their harvesters, but only when placed more
		// than 0.5 seconds after the level loaded.
		if (game.editMode) {
			if (moduleType == 2 || moduleType == 7 || moduleType == 12) {

				if (Time.timeSinceLevelLoad > 0.5f) {
					game.panelEditor.AddAllHarvesters (moduleNumber + planet.moduleIndexStart);
				}

			}
		}


		// Edit-mode modules start with a full shield, and ManageShield applies it at once.
		if (game.editMode) {
			shieldHealth = shieldHealthMax;
			ManageShield();
		}

    }

    public void StartBuilding() {

        // Types 0 to 5 get their rally point cleared to their own star. Upgraded types keep the
        // one UpgradeModule copied.
        if (moduleType <= 5) {
            rallyPoint = Vector3.zero;
            rallyStar = starNumber;
        }

        UpdateStats();

        buildTimeRemaining = buildTime;

        game.UpdateModule(planetNumber, moduleNumber, true, this, true);

        // The build's metal rate, buildCost / buildTime, stays in metal usage until completion or
        // destruction removes it. For example, a cost of 120 over 60 adds 2.
        game.UpdateModuleMetalUsage(player, buildCost / buildTime);

	}

	/// <summary>
	/// Copies this type's values from the GameController tables and applies the planet bonuses.
	/// bonusBuildSpeed and bonusAttackSpeed shorten times, so a build time of 60 with bonus 0.25
	/// gives 45. bonusSupply and bonusResearch raise output. Types above 5 also load the base
	/// type's supply and storage into the *Building fields.
	/// </summary>
	public void UpdateStats() {

		healthMax = game.moduleHealthMax [moduleType];
		buildTime = game.moduleBuildTime [moduleType] * (1f - game.planets [planetNumber].bonusBuildSpeed);
		buildCost = game.moduleBuildCost [moduleType];
        supplyMax = (int)(game.moduleSupplyMax[moduleType] * (1f + game.planets[planetNumber].bonusSupply));
        supplyMaxBuilding = moduleType > 5 ? (int) (game.moduleSupplyMax[moduleType - 5] * (1f + game.planets[planetNumber].bonusSupply)) : 0;
        metalStorage = game.moduleMetalStorage[moduleType];
        metalStorageBuilding = moduleType > 5 ? game.moduleMetalStorage[moduleType - 5] : 0;
        researchProduction = game.moduleResearchProduction[moduleType] * (1f + game.planets[planetNumber].bonusResearch);
        researchStorage = game.moduleResearchStorage[moduleType];
        researchStorageBuilding = moduleType > 5 ? game.moduleResearchStorage[moduleType - 5] : 0;
        weaponType = game.moduleWeaponType [moduleType];
		weaponCooldown = game.moduleWeaponCooldown[moduleType] * (1f - game.planets [planetNumber].bonusAttackSpeed);
        weaponRange = game.moduleWeaponRange [moduleType];
		weaponDamage = game.moduleWeaponDamage [moduleType];
		maxHarvesters = game.moduleMaxHarvesters [moduleType];
		shieldRadius = game.moduleShieldRadius [moduleType];
		shieldHealthMax = game.moduleShieldHealthMax [moduleType];
		stunDuration = game.moduleStunDuration [moduleType];
		splashUnits = game.moduleSplashUnits [moduleType];

	}

    public void Update() {

		// Runs before the pause check, so the range circle is redrawn after zooming even while
		// paused.
		if (game.cameraController.zoomChanged) {
			if (firingRange != null) {
				firingRange.RenderCircle ();
			}
		}

        if (game.paused) {
            return;
        }

		if (game.debugMode == 1) {
			CodeProfiler.Begin ("Module");
		}

		if (dead) {

			if (game.paused) {
				if (game.debugMode == 1) {
					CodeProfiler.End ("Module");
				}
				return;
			}

            deadTime -= Time.deltaTime;

            transform.position += new Vector3(velocity.x, velocity.y, 0) * Time.deltaTime;
			transform.Rotate(0, 0, deadRotation * Time.deltaTime);

            // Each frame has about a moduleLevel × 2 percent chance to spawn a small explosion,
            // for example 6 percent at level 3. It is scattered within a third of
            // selectionBoxPadding and drawn at z -10.
            if (Random.Range(0f, 100f) + moduleLevel * 2 > 100f) {

				Vector2 randomPoint = Random.insideUnitCircle * selectionBoxPadding / 3;

                GameObject newExplosion = Instantiate(game.prefabExplosion[0], transform.position + new Vector3(randomPoint.x, randomPoint.y, -10), game.prefabExplosion[0].transform.rotation);
                newExplosion.transform.SetParent(game.folderSFX.transform);

            }

            if (deadTime < 0) {

                // The final explosion uses the prefab indexed by moduleLevel.
                GameObject newExplosion = Instantiate(game.prefabExplosion[moduleLevel], transform.position, game.prefabExplosion[moduleLevel].transform.rotation);
                newExplosion.transform.SetParent(game.folderSFX.transform);

                // Debris is worth 25 to 75 percent of buildCost, scaled by the built fraction when
                // unfinished. A cost of 100 with half the build time left gives 12.5 to 37.5.
                if (built) {
                    game.CreateDebri(2, starNumber, Random.Range(buildCost * 0.25f, buildCost * 0.75f), transform.position, moduleLevel, 0);
                }
                else {
                    game.CreateDebri(2, starNumber, Random.Range((1f - buildTimeRemaining / buildTime) * buildCost * 0.25f, (1f - buildTimeRemaining / buildTime) * buildCost * 0.75f), transform.position, moduleLevel, 0);
                }

                DestroyImmediate(gameObject);

            }

			if (game.debugMode == 1) {
				CodeProfiler.End ("Module");
			}

            return;

		}

        // Stunned modules and those with weaponType 0 do not fire.
        if (stunTime <= 0 && weaponType > 0) {
            ManageWeapon();
        }

		if (game.debugMode == 1) {
			CodeProfiler.End ("Module");
		}

	}
		
	public void LateUpdate () {

        if (game.paused || dead) {
            return;
        }

		if (game.debugMode == 1) {
			CodeProfiler.Begin ("Module");
		}

        // The stun only counts down here; while it lasts, the rest of the step is skipped.
        if (stunTime > 0) {

            stunTime -= Time.deltaTime;

        }
        else {

            // The owner's construction progress for this frame. The build step, unit production
            // and repair all use it instead of Time.deltaTime.
            float metalResourceTime = game.playerMetalResourceTime[player];

            if (building) {

                buildTimeRemaining -= metalResourceTime;
				// Health rises by the same fraction as the build. A module started at 0 health
				// reaches healthMax as it completes; 10 of 50 seconds adds 20 percent.
				health = Mathf.Clamp(health + healthMax * (metalResourceTime / buildTime), 0, healthMax);

                if (buildTimeRemaining <= 0) {

                    building = false;
                    built = true;

                    UpdateColor();

                    // Adds the full output minus the base-tier amounts still counted from before
                    // an upgrade. For example, supplyMax 20 with supplyMaxBuilding 10 adds 10. It
                    // also removes the build's metal rate added in StartBuilding.
                    game.UpdateModuleResources(player, 0, supplyMax - supplyMaxBuilding, metalStorage - metalStorageBuilding, researchProduction, researchStorage - researchStorageBuilding);
                    game.UpdateModuleMetalUsage(player, -buildCost / buildTime);

                    if (game.moduleBuildUnit[moduleType] != -1) {

                        // Up to 100 random draws among the four slots look for a unit this player
                        // can build. A hit sets attempts to 0, and the loop's decrement then takes
                        // it to -1. So attempts is 0 afterwards only when every draw missed, and
                        // production falls back to unit 0 if that is this type's default,
                        // otherwise to none.
                        float attempts = 100f;

                        for (; attempts > 0; attempts--) {

                            int slot = Random.Range(0, 4);

                            if (game.moduleBuildUnits[moduleType, slot] != -1 && game.unitBuildable[player, game.moduleBuildUnits[moduleType, slot]]) {
                                UpdateUnitProduction(game.moduleBuildUnits[moduleType, slot]);
                                attempts = 0;
                            }

                        }

                        if (attempts == 0) {
                            UpdateUnitProduction(game.moduleBuildUnit[moduleType] == 0 ? 0 : -1);
                        }

                    }

                }

            }

            // These run on every unstunned frame, also during construction; ManageShield keeps the
            // shield off until the build is done.
            ManageBuildUnit();
            ManageShield();

			if (built && health < healthMax) {

				// Repair runs at a hundredth of the build rate: healthMax × t / buildTime / 100.
				health = Mathf.Clamp(health + healthMax * (metalResourceTime / 10 / buildTime / 10), 0, healthMax);

			}

        }

        if (healthBar != null) {
			// A full or hidden health bar is collapsed to zero scale. Otherwise its width is the
			// health fraction, and its height is 0.6 divided by the module's world y scale.
			if (health == healthMax || game.persistData.hideHealthBars) {
                healthBar.transform.localScale = new Vector3(0, 0, 1);
            }
            else {
                healthBar.transform.localScale = new Vector3(health / healthMax, 0.6f / transform.lossyScale.y, 1);
            }
		}

		if (game.debugMode == 1) {
			CodeProfiler.End ("Module");
		}

	}
		
	/// <summary>
	/// The box is scaled by selectionBoxPadding and parented to the module so it moves with it.
	/// AddFiringRange attaches its circle to this box, so the box must exist first.
	/// </summary>
	public void AddSelectionBox() {

        //add selection box
        selectionBox = Instantiate(game.prefabSelectionBox, transform.position, game.prefabSelectionBox.transform.rotation);
        selectionBox.transform.localScale = new Vector3(selectionBoxPadding,selectionBoxPadding,selectionBoxPadding);
        selectionBox.transform.SetParent(gameObject.transform);
        selectionBox.transform.rotation = transform.rotation;

		AddFiringRange ();

	}

	public void AddFiringRange() {
		
		// Drawn only for armed modules when the setting is on. It is sized with the weaponryRange
		// upgrade and colored by weaponType.
		if (weaponRange > 0 && game.persistData.showWeaponRange) {

			GameObject newCircle = Instantiate (game.prefabCircle, transform.position, transform.rotation);
			newCircle.transform.localScale = new Vector3 (1f, 1f, 1f);
			newCircle.transform.SetParent (selectionBox.transform);
			firingRange = newCircle.GetComponent<Circle> ();
			// e.g. range 50 with the weaponryRange upgrade at level 2 and benefit 0.1 gives 60.
			firingRange.size = weaponRange * (1f + game.upgradeLevel[(int)GameController.upgradeName.weaponryRange, player] * game.upgradeBenefit[(int)GameController.upgradeName.weaponryRange]);
			firingRange.game = game;
			firingRange.lineThickness = 0.5f;

			// Weapon types not listed leave lineColor as the Circle component has it.
			if (weaponType == 0 || weaponType == 3) {
				firingRange.lineColor = Color.cyan;
			}
			else if (weaponType == 1) {
				firingRange.lineColor = Color.red;
			}
			else if (weaponType == 2) {
				firingRange.lineColor = new Color (1f, 0.6f, 0f);
			}
			else if (weaponType == 4 || weaponType == 5 || weaponType == 7) {
				firingRange.lineColor = Color.yellow;
			}
			else if (weaponType == 6 || weaponType == 8) {
				firingRange.lineColor = Color.magenta;
			}

		}

	}

    /// <summary>
    /// Takes back this module's contributions according to its state: the metal rate and base-tier
    /// amounts during construction, or the full output once built. updateSelection is passed on to
    /// GameController.UpdateModule.
    /// </summary>
    public void DestroyModule(bool updateSelection, bool animate) {

        if (building) {
            game.UpdateModuleMetalUsage(player, -buildCost / buildTime);
            game.UpdateModuleResources(player, 0, -supplyMaxBuilding, -metalStorageBuilding, 0, -researchStorageBuilding);
        }
        else if (built) {
            game.UpdateModuleResources(player, 0, -supplyMax, -metalStorage, -researchProduction, -researchStorage);
        }

        // Switching to no unit releases any production metal rate.
        UpdateUnitProduction(-1);

        if (maxHarvesters > 0) {

			// A copy is iterated, so harvesters can change while its units are destroyed without
			// breaking the enumeration.
			List<int> newList = new List<int> ();

			foreach (int i in harvesters) {
				newList.Add (i);
			}

            foreach(int i in newList) {
                if (game.playerUnitActive[player, i]) {
                    game.playerUnits[player, i].DestroyUnit(true, animate);
                }
            }

        }

        // Frees the planet slot: its type becomes 0 and the planet counts one fewer module.
        game.planets[planetNumber].moduleType[moduleNumber] = 0;
        game.planets[planetNumber].moduleCount--;

        game.UpdateModule(planetNumber, moduleNumber, false, this, updateSelection);

        if (shieldRadius > 0) {
            DestroyImmediate(shieldBar, true);
        }

        if (progressBar != null) {
            DestroyImmediate(progressBar, true);
        }

        // The health bar is hidden by zero scale rather than destroyed.
        if (healthBar != null) {
            healthBar.transform.localScale = new Vector3(0, 0, 1);
        }

		// With the default deadRotation of 2, this gives a spin of -72 to 72 degrees per second.
		// velocity and deadTime set how the wreck drifts and how long Update animates it before
		// the final explosion.
		deadRotation = Random.Range (-180f, 180f) * deadRotation * 0.2f;
        velocity = new Vector2(Random.Range(-2f, 2f), Random.Range(-2f, 2f));
        deadTime = Random.Range(0.5f, 2f);
        dead = true;

        // Without animation, the object is removed through Destroy. With it, Update plays the
        // death sequence and the wreck's position is recorded for its player and type. Player 1
        // also gets the kill bonus for a module that is neither theirs nor their team's.
        if (!animate) {
            Destroy(gameObject);
        }

        else {

            game.playerModuleDestroyedCoordinate[player, moduleType] = new Vector2(transform.position.x, transform.position.y);

            if (player != 1 && game.playerTeam[player] != game.playerTeam[1]) {
                game.playerMetal[1] += game.killBonus[0, moduleLevel];
                game.playerResearch[1] += game.killBonus[1, moduleLevel];
            }

        }

    }

    public void Damage(float amount) {

        if (shieldActive) {

            // The impact prefab is chosen by radius in tens, using integer division: radius 25
            // selects index 2.
            GameObject newImpact = Instantiate(game.prefabShieldImpact[(int) shieldRadius / 10], transform.position, transform.rotation);
            newImpact.transform.SetParent(transform);

            // The armor upgrade reduces shield damage, e.g. level 2 with benefit 0.1 takes 80%.
            shieldHealth -= amount * (1f - game.upgradeLevel[(int)GameController.upgradeName.armor, player] * game.upgradeBenefit[(int)GameController.upgradeName.armor]);

            // Damage beyond the shield carries into health. With 30 shield left and 50 effective
            // damage, health drops by 20. The shield then stays off until ManageShield recharges
            // it to 20 percent.
            if (shieldHealth <= 0) {
                health += shieldHealth;
                shieldActive = false;
                shield.SetActive(shieldActive);
                shieldHealth = 0;
            }

        }

        else {

			// Scaling health up by the armor and planet factor, subtracting, then scaling back
			// divides the damage by that factor. With factor 1.2, 100 health and 60 damage: 120 -
			// 60 = 60, which scales back to 50, so 50 is lost.
			health *= (1 + game.upgradeLevel [(int)GameController.upgradeName.armor, player] * game.upgradeBenefit [(int)GameController.upgradeName.armor]) * (1 + planet.bonusHealth);
			health -= amount;
			health /= (1 + game.upgradeLevel [(int)GameController.upgradeName.armor, player] * game.upgradeBenefit [(int)GameController.upgradeName.armor]) * (1 + planet.bonusHealth);

        }

        if (health <= 0) {
            DestroyModule(true, true);
        }

    }

    public void ManageWeapon() {

        // Only finished modules fire, and never for player 0.
        if (!built || player == 0) return;

        weaponCooldownRemaining -= Time.deltaTime;
        if (weaponCooldownRemaining <= 0) {

            // The weaponrySpeed upgrade shortens the cooldown.
            weaponCooldownRemaining = weaponCooldown * (1f - game.upgradeLevel[(int)GameController.upgradeName.weaponrySpeed, player] * game.upgradeBenefit[(int)GameController.upgradeName.weaponrySpeed]);

            // GetClosestEnemyUnit returns an encoded Vector3. x above 0 means a target was found:
            // x 1 is a module at index z, and x 2 is a unit of player y at index z.
            Vector3 target = game.GetClosestEnemyUnit(transform.position, weaponRange * (1f + game.upgradeLevel[(int)GameController.upgradeName.weaponryRange, player] * game.upgradeBenefit[(int)GameController.upgradeName.weaponryRange]), starNumber, player, "ship");
            Vector3 targetPosition = target;

            if (target.x > 0) {

				Vector2 targetVelocity = Vector2.zero;

                if ((int)target.x == 1) {
                    targetPosition = game.modules[(int)target.z].transform.position;
                }
                if ((int)target.x == 2) {
                    // For units, the center point and velocity are taken and passed on to
                    // CreateProjectile.
                    targetPosition = game.playerUnits[(int)target.y,(int)target.z].centerPoint;
					targetVelocity = game.playerUnits[(int)target.y,(int)target.z].velocity;
                }

                GameObject newProjectile = Instantiate(game.prefabProjectile[weaponType]);
                Projectile newProjectileComponent = newProjectile.GetComponent<Projectile>();

                // The projectile's range is 1.2 times the upgraded weapon range, and its damage
                // includes the weaponryDamage upgrade. The target kind is passed as x + 1.
                newProjectileComponent.CreateProjectile(game, player, starNumber, transform.position, targetPosition, (int)target.x + 1, (int)target.z, (int)target.y, weaponRange * (1f + game.upgradeLevel[(int)GameController.upgradeName.weaponryRange, player] * game.upgradeBenefit[(int)GameController.upgradeName.weaponryRange]) * 1.2f, weaponDamage * (1f + game.upgradeLevel[(int)GameController.upgradeName.weaponryDamage, player] * game.upgradeBenefit[(int)GameController.upgradeName.weaponryDamage]), targetVelocity, splashUnits, stunDuration);

                if (game.prefabProjectileLaunch[weaponType] != null) {
                    GameObject newLaunchSound = GameObject.Instantiate(game.prefabProjectileLaunch[weaponType], transform.position, transform.rotation);
                    newLaunchSound.transform.SetParent(game.folderSFX.transform);
                }
            }
            else {
				// With no target, the fresh cooldown is cut by three quarters so the next search
				// comes sooner; 4 seconds becomes 1.
				weaponCooldownRemaining -= weaponCooldown * (1f - game.upgradeLevel[(int)GameController.upgradeName.weaponrySpeed, player] * game.upgradeBenefit[(int)GameController.upgradeName.weaponrySpeed]) * 0.75f;
            }

        }

    }

    public void UpgradeModule() {

        // Replaces this module with the prefab for moduleType + 5 in the same slot. The new
        // component receives its identity and rally settings, takes over the connectors and
        // selection box, and starts building. This one withdraws its build metal rate or research
        // production and its unit production, then is destroyed. Its supply and storage stay
        // counted as the new module's base-tier amounts.
        planet.moduleType[moduleNumber] += 5;

        GameObject newModule;

        newModule = Instantiate(game.prefabModule[moduleType + 5]);

        Module newModuleComponent;

        newModuleComponent = newModule.GetComponent<Module>();

        planet.module[moduleNumber] = newModule;

        newModuleComponent.transform.position = transform.position;
        newModuleComponent.transform.eulerAngles = transform.eulerAngles;
        newModuleComponent.transform.SetParent(planet.planet.transform);

        newModuleComponent.player = player;
        newModuleComponent.game = game;
        newModuleComponent.planet = planet;
        newModuleComponent.planetNumber = planetNumber;
        newModuleComponent.starNumber = starNumber;
        newModuleComponent.moduleNumber = moduleNumber;
        newModuleComponent.rallyStar = rallyStar;
        newModuleComponent.rallyPoint = rallyPoint;

        planet.moduleConnectorLeft[moduleNumber].transform.SetParent(newModuleComponent.transform);
        planet.moduleConnectorCenter[moduleNumber].transform.SetParent(newModuleComponent.transform);
        planet.moduleConnectorRight[moduleNumber].transform.SetParent(newModuleComponent.transform);

        if (game.selectionType == 3 && selectionBox != null) {

            selectionBox.transform.SetParent(newModuleComponent.transform);

            newModuleComponent.selectionBox = selectionBox;

			newModuleComponent.firingRange = firingRange;

			if (newModuleComponent.firingRange != null) {
				Destroy (newModuleComponent.firingRange.gameObject);
				// UpdateStats is called here because the new component's Start has not run yet, so
				// its weaponRange would otherwise be unset for the new circle.
				newModuleComponent.UpdateStats ();
				newModuleComponent.AddFiringRange ();
			}

        }

        if (building) {
            game.UpdateModuleMetalUsage(player, -buildCost / buildTime);
        }
        else if (built) {
            game.UpdateModuleResources(player, 0, 0, 0, -researchProduction, 0);
        }

		// Harvester IDs move to the new module, so its harvester cap still counts them.
		foreach(int id in harvesters) {
			newModuleComponent.harvesters.Add (id);
		}
		UpdateUnitProduction (-1);

        // The old module is passed to UpdateModule before the new one starts building.
        game.UpdateModule(planetNumber, moduleNumber, false, this, false);

        newModuleComponent.StartBuilding();
        
        Destroy(gameObject);

    }

	public void UpdateColor() {

		// Finished modules show the player color darkened by shade; unfinished ones use color
		// entry 0.
		if (built) {
			rendererComponent.material.color = game.color [player] * shade;
		} 
		else {
			rendererComponent.material.color = game.color [0];
		}

	}

	public void RemoveHarvester(int i) {

		harvesters.Remove (i);

	}

	/// <summary>
	/// Switches production to unitid, where -1 means none. While a unit is in production, the old
	/// unit's metal rate is swapped for the new one's. The rate is cost / (time × (1 −
	/// bonusBuildSpeed)), so cost 50 and time 10 with no bonus give 5. The countdown restarts at
	/// the new unit's full time, so progress is lost on a switch.
	/// </summary>
	public void UpdateUnitProduction(int unitid) {

		if (buildUnit != -1 && buildingUnit) {
			game.UpdateModuleMetalUsage (player, -game.unitBuildCost [buildUnit] / (game.unitBuildTime[buildUnit] * (1f - game.planets [planetNumber].bonusBuildSpeed)));
		}

		buildUnit = unitid;

		if (buildUnit != -1 && buildingUnit) {
			game.UpdateModuleMetalUsage (player, game.unitBuildCost [buildUnit] / (game.unitBuildTime[buildUnit] * (1f - game.planets [planetNumber].bonusBuildSpeed)));
		}

		if (buildUnit != -1) {
			buildTimeRemainingUnit = game.unitBuildTime [buildUnit] * (1f - game.planets[planetNumber].bonusBuildSpeed);
			unitSupply = game.unitSupply[buildUnit];
		}

	}

	public void ManageBuildUnit() {

		if (progressBar == null) {
			return;
		}

        // Visible only while producing, for player 1 or in edit mode, unless bars are hidden.
        progressBar.SetActive(buildingUnit && (player == 1 || game.editMode) && !game.persistData.hideHealthBars);

        if (buildUnit == -1) {
            return;
        }

        bool buildUnitPossible = false;
        // Supply after adding this unit must fit both the player's supplyMax and the cap from
        // upgrade index 10. For example, level 2 with benefit 50 allows 100.
        int supply = game.playerSupply[player] + unitSupply;
        int supplyMax = game.playerSupplyMax[player];
        float supplyCap = game.upgradeLevel[10, player] * game.upgradeBenefit[10];

        if (supply <= supplyMax && supply <= supplyCap) {//if currently have enough supply

			if (maxHarvesters == 0 || harvesters.Count < maxHarvesters) {

				buildUnitPossible = true;

			}

		}

		// Production starts when a unit fits. It also keeps going for a unit already under way
		// (time above 0) while harvester room is left, so supply limits only hold back the final
		// spawn.
		if (buildUnitPossible || (buildTimeRemainingUnit > 0 && (maxHarvesters == 0 || harvesters.Count < maxHarvesters))) { 

			if (!buildingUnit) {
				
				buildingUnit = true;

				game.UpdateModuleMetalUsage (player, game.unitBuildCost [buildUnit] / (game.unitBuildTime [buildUnit] * (1f - game.planets [planetNumber].bonusBuildSpeed)));
			
			}

		}

		// Production stops only when blocked and either the countdown is finished or the harvester
		// limit is reached. Its rate is then removed from metal usage.
		if (!buildUnitPossible) {//don't have enough supply or shuttle capacity

			if (buildTimeRemainingUnit <= 0 || (maxHarvesters != 0 && harvesters.Count == maxHarvesters)) {

				if (buildingUnit) {

					buildingUnit = false;

					game.UpdateModuleMetalUsage (player, -game.unitBuildCost [buildUnit] / (game.unitBuildTime [buildUnit] * (1f - game.planets [planetNumber].bonusBuildSpeed)));

				}

			}

		}

        if (!buildingUnit) {
            return;
        }

		buildTimeRemainingUnit -= game.playerMetalResourceTime [player];

        progressBar.transform.localScale = new Vector3(Mathf.Clamp(1f - (buildTimeRemainingUnit / (game.unitBuildTime[buildUnit] * (1f - game.planets[planetNumber].bonusBuildSpeed))), 0, 1), 0.6f / transform.lossyScale.y, 1);

		// A finished countdown waits here until supply allows the spawn.
		if (buildTimeRemainingUnit > 0 || !buildUnitPossible) {
			return;
		}

        // Adding the full time back keeps any overshoot: -0.2 becomes 9.8 for a 10-second unit.
        buildTimeRemainingUnit += game.unitBuildTime[buildUnit] * (1f - game.planets[planetNumber].bonusBuildSpeed);

        game.UpdateModuleResources(player, unitSupply, 0, 0, 0, 0);

		GameObject newUnit = Instantiate (game.prefabUnit [buildUnit], transform.position, transform.rotation);
		Unit newUnitComponent = newUnit.GetComponent<Unit>(); 

		newUnitComponent.game = game;
		newUnitComponent.player = player;
		newUnitComponent.starNumber = starNumber;

        // Units other than 0 go to the rally point or a random lane start, placed through
        // GetValidUnitPlacement with 15. Unit 0 is tied to this module by refineryID =
        // moduleNumber + planetNumber × moduleMax.
        if (buildUnit != 0) {

            if (rallyPoint == Vector3.zero) {

                Vector3 randomLaneStart = game.GetRandomStarLaneStart(starNumber);

                randomLaneStart = game.GetValidUnitPlacement(randomLaneStart, 15, starNumber);

                newUnitComponent.SetTarget(1, randomLaneStart, starNumber);
            }
            else {

                newUnitComponent.SetTarget(1, game.GetValidUnitPlacement(rallyPoint, 15, rallyStar), rallyStar);

            }

        }
        else {
			newUnitComponent.refineryID = moduleNumber + planetNumber * game.moduleMax;
        }

		newUnitComponent.StartUnit ();

		if (buildUnit == 0) {
			harvesters.Add (newUnitComponent.unitID);
		}

    }

    public void ManageShield() {

        // With no shield, or while still building, the shield stays off and nothing else runs.
        if (shieldRadius == 0 || building) {

            shieldActive = false;

            return;

        }

        if (shieldHealth < shieldHealthMax) {
            // Recharges from empty to full in 60 seconds of game time.
            shieldHealth = Mathf.Clamp(shieldHealth + (shieldHealthMax / 60) * Time.deltaTime, 0, shieldHealthMax);
        }

        // Reactivates once 20 percent charged, for example 40 of 200.
        if (!shieldActive && shieldHealth >= shieldHealthMax * 0.2f) {
            shieldActive = true;
            shield.SetActive(shieldActive);
        }

        if (shieldActive && shieldHealth <= 0) {
            shieldActive = false;
            shield.SetActive(shieldActive);
        }

        if (shieldBar != null)
			shieldBar.transform.localScale = game.persistData.hideHealthBars ? Vector3.zero : new Vector3(shieldHealth / shieldHealthMax, 0.6f / transform.lossyScale.y, 1);

    }

    public void Stun(float s) {

        // Only a longer stun replaces the current one, and an active shield blocks stuns entirely.
        if (s > stunTime && !shieldActive) {
            stunTime = s;
        }

    }

    /// <summary>
    /// Withdraws everything this module adds to the player's totals for its current state,
    /// including the unit production rate.
    /// </summary>
    public void RemoveModuleStats() {

        if (building) {
            game.UpdateModuleMetalUsage(player, -buildCost / buildTime);
            game.UpdateModuleResources(player, 0, -supplyMaxBuilding, -metalStorageBuilding, 0, -researchStorageBuilding);
        }
        else if (built) {
            game.UpdateModuleResources(player, 0, -supplyMax, -metalStorage, -researchProduction, -researchStorage);
        }

        if (buildUnit != -1 && buildingUnit) {
            game.UpdateModuleMetalUsage(player, -game.unitBuildCost[buildUnit] / (game.unitBuildTime[buildUnit] * (1f - game.planets[planetNumber].bonusBuildSpeed)));
        }

    }

    /// <summary>
    /// Adds back exactly the amounts RemoveModuleStats withdraws, so the two must stay mirror
    /// images.
    /// </summary>
    public void AddModuleStats() {

        if (building) {
            game.UpdateModuleMetalUsage(player, buildCost / buildTime);
            game.UpdateModuleResources(player, 0, supplyMaxBuilding, metalStorageBuilding, 0, researchStorageBuilding);
        }
        else if (built) {
            game.UpdateModuleResources(player, 0, supplyMax, metalStorage, researchProduction, researchStorage);
        }

        if (buildUnit != -1 && buildingUnit) {
            game.UpdateModuleMetalUsage(player, game.unitBuildCost[buildUnit] / (game.unitBuildTime[buildUnit] * (1f - game.planets[planetNumber].bonusBuildSpeed)));
        }

    }

}
