/*
 * Drives one module on a star. It reads its stats from the controller's per-type tables and grows
 * in health while under construction. Once built it adds supply, storage and research to its
 * player, and depending on type it may produce units, fire a turret, run a regenerating shield or
 * harvest debris with a beam. Update handles the turret and harvester. LateUpdate advances
 * construction, unit production, shield and repair. Each metal-usage rate the module adds through
 * UpdateModuleMetalUsage is later subtracted with the same amount.
 */
using UnityEngine;
using UnityEngine.UI;

public class SolarModule : MonoBehaviour {
	/// <summary>
	/// Index into every per-type stat table read by UpdateStats; it also selects special behaviour,
	/// since 17 harvests debris and 19 spins its components.
	/// </summary>
	public int moduleType;
	public int moduleLevel;

	public float health;
	public float healthMax;
	public float buildTime;
	public float buildTimeRemaining;
	/// <summary>
	/// Remaining time on the current unit. It is counted down by the player's metal-limited time
	/// slice and topped up by one unit build time per finished unit, so overshoot carries over.
	/// </summary>
	public float buildTimeRemainingUnit;
	public float buildCost;
	/// <summary>
	/// Unit type being produced, or -1 for none. Change it through UpdateUnitProduction so the
	/// metal drain stays consistent.
	/// </summary>
	public int buildUnit;
	/// <summary>
	/// True while the unit's production metal drain is registered with the controller.
	/// </summary>
	public bool buildingUnit;
    public int supplyMax;
	public float metalStorage;
	public float metal;
	public float researchProduction;
	public float researchStorage;
	public int unitSupply;

    public float shieldRadius;
    public float shieldHealthMax;
    public float shieldHealth;
    public bool shieldActive;

	/// <summary>
	/// Vector3.zero means no rally point, and new units then head to a random star lane start.
	/// </summary>
	public Vector3 rallyPoint;
	public int rallyStar;

    public float colorShade;
    public int starNumber;
    public int player;
    public bool built;
	public bool building = true;
    public GameController game;
    public Renderer[] renderers;
    public StarPoint star;
	public GameObject healthBar;
	public GameObject shieldBar;
	public GameObject progressBar;
    public GameObject shield;
	public GameObject Component1;
	public GameObject Component2;
	public GameObject beam;

	// weapon stats
	public float weaponDamage;
	public float weaponRange;
	public float weaponCooldown;
	public float weaponCooldownRemaining;
	public int weaponType;
	public float stunDuration;
	public float splashUnits;
	public float stunTime;

	public Transform[] weapons;
	/// <summary>
	/// Turret heading in radians, built up from the clamped per-frame turns so it tracks
	/// Component1's rotation.
	/// </summary>
	public float weaponRotation;
	public float weaponAngleRange;
	public float weaponRecoil;
	public float weaponRotationSpeed = 2f;

	/// <summary>
	/// For the harvester, 5 means a debris target held in targetID and 0 means none.
	/// </summary>
	public int targetType;
	public int targetID;
	public Vector3 targetCoords;

	void Start () { 
		// Collected once here; UpdateColor tints only this list, so the bars and shield created
		// below are not tinted.
		renderers = gameObject.GetComponentsInChildren<Renderer>();
		UpdateStats();
        UpdateColor();

		// The harvester keeps one beam object for its whole life, hidden until it fires and
		// destroyed in DestroyModule.
		if(moduleType == 17){
			beam = Instantiate(game.prefabProjectile[weaponType]);
			beam.SetActive(false);
			beam.transform.SetParent(game.folderShips.transform);
		}

		healthBar = Instantiate(game.prefabHealthBar);
		healthBar.transform.SetParent(transform);
		// Offsets are divided by the star's radius, so the bars sit closer to the module on larger
		// stars.
		healthBar.transform.localPosition = new Vector3(0f,-0.5f - 3f/star.starRadius,0f);

		progressBar = Instantiate(game.prefabProgressBar);
		progressBar.transform.SetParent(transform);
		progressBar.transform.localPosition = new Vector3(0f,-0.5f - 4f/star.starRadius,0f);
		if(shieldRadius > 0){
			shieldBar = Instantiate(game.prefabShieldBar);
			shieldBar.transform.SetParent(transform);
			shieldBar.transform.localPosition = new Vector3(0f,-0.5f - 4f/star.starRadius,0f);

			shield = Instantiate(game.prefabShield,transform.position,transform.rotation);
			shield.SetActive(shieldActive);
			shield.transform.SetParent(transform);
            shield.transform.localScale = new Vector3(2f*shieldRadius/transform.localScale.x/star.transform.localScale.x, 2f*shieldRadius/transform.localScale.y/star.transform.localScale.y, 1);
            // Dividing out the module's own local scale makes the shield disc span 2*shieldRadius
            // in the module's parent space.
            shield.transform.localScale = new Vector3(2f*shieldRadius/transform.localScale.x, 2f*shieldRadius/transform.localScale.y, 1);
			shield.GetComponent<Renderer>().material.color = game.color[player];
		}

		if(Component2 != null){
			// Index 0 is Component2 itself, which is why ManageWeapon starts at 1 and fires one
			// projectile per child muzzle.
			weapons = Component2.GetComponentsInChildren<Transform>();
		}

        // In edit mode the shield starts full and is shown at once, with no regeneration wait.
        if (game.editMode)
        {
            shieldHealth = shieldHealthMax;
            ManageShield();
        }
	}

	/// <summary>
	/// Registers the module with the controller and starts a metal drain of buildCost/buildTime,
	/// which LateUpdate removes when construction ends. For example, cost 300 over time 60 gives a
	/// drain of 5.
	/// </summary>
	public void StartBuilding(){
		rallyPoint = Vector3.zero;
		rallyStar = starNumber;
		UpdateStats();
		buildTimeRemaining = buildTime;
		game.UpdateSolarModule(starNumber, true, this);
		game.UpdateModuleMetalUsage(player, buildCost/buildTime);
	}

	/// <summary>
	/// Copies this type's stats from the controller tables. StartBuilding calls it again, so a
	/// changed moduleType picks up its new values.
	/// </summary>
	public void UpdateStats(){
		healthMax = game.moduleHealthMax[moduleType];
		buildTime = game.moduleBuildTime[moduleType];
		buildCost = game.moduleBuildCost[moduleType];
		supplyMax = game.moduleSupplyMax[moduleType];
		metalStorage = game.moduleMetalStorage[moduleType];
		researchProduction = game.moduleResearchProduction[moduleType];
		researchStorage = game.moduleResearchStorage[moduleType];

		weaponType = game.moduleWeaponType[moduleType];
		weaponCooldown = game.moduleWeaponCooldown[moduleType];
		weaponRange = game.moduleWeaponRange[moduleType];
		weaponDamage = game.moduleWeaponDamage[moduleType];
        shieldRadius = game.moduleShieldRadius[moduleType];
        shieldHealthMax = game.moduleShieldHealthMax[moduleType];

		stunDuration = game.moduleStunDuration[moduleType];
		splashUnits = game.moduleSplashUnits[moduleType];

		// Firing tolerance in radians, used by both ManageWeapon and ManageHarvester.
		weaponAngleRange = 0.17453294f;
	}

	public void Update () {
		if(game.paused){return;}

		if(game.debugMode == 1){CodeProfiler.Begin("SolarModule");}

		// Type 19 counter-rotates its two components at 90 degrees per second once built.
		if(moduleType == 19 && built){
			Component1.transform.Rotate(new Vector3(0f,0f,90f*Time.deltaTime));
			Component2.transform.Rotate(new Vector3(0f,0f,-90f*Time.deltaTime));
		}

		if(weaponType > 0 || building){ManageWeapon();}

		if(moduleType == 17 && built){ManageHarvester();}

		if(game.debugMode == 1){CodeProfiler.End("SolarModule");}
	}

    public void LateUpdate(){
		if(game.paused){return;}
        if (game.debugMode == 1) { CodeProfiler.Begin("SolarModule"); }

        // Time slice the player's metal income allows this frame. Construction, repair and unit
        // production all use it instead of Time.deltaTime, so a metal shortage slows them.
        float r = game.playerMetalResourceTime[player];

		if(building){
			buildTimeRemaining -= r;
			// Health rises by healthMax*r/buildTime each frame, so it reaches healthMax as
			// buildTimeRemaining reaches zero.
			health = Mathf.Clamp(health+healthMax*(r/buildTime), 0, healthMax);
			if(buildTimeRemaining <= 0){
				building = false;
				built = true;
				UpdateColor();

				// The finished module now adds its supply, storage and research and stops the
				// construction drain.
				game.UpdateModuleResources(player,0,supplyMax,metalStorage,researchProduction,researchStorage);
				game.UpdateModuleMetalUsage(player, -buildCost/buildTime);
				if(game.moduleBuildUnit[moduleType] != -1){
					float randLimit = 100f;
						// Tries up to 100 random picks among four unit slots for one the player
						// can build. A success sets randLimit to 0 and the decrement then makes it
						// -1. One hundred failures leave it at exactly 0, which selects the type's
						// default unit.
						while(randLimit > 0){
							int rand = Random.Range(0,4);
							if(game.moduleBuildUnits[moduleType, rand] != -1 && game.unitBuildable[player, game.moduleBuildUnits[moduleType, rand]]){
								UpdateUnitProduction(game.moduleBuildUnits[moduleType,rand]);
								randLimit = 0;
							}
							randLimit--;
						}
						if(randLimit == 0){
							UpdateUnitProduction(game.moduleBuildUnit[moduleType]);
						}
                }
			}
		}

		ManageBuildUnit();
        ManageShield();

		// Repair runs at one hundredth of the build rate. With buildTime 60, a full repair takes
		// 6000 time units.
		if(built == true && health < healthMax){
			health = Mathf.Clamp(health+healthMax*((r/10f)/buildTime/10f), 0, healthMax);
        }

		if(healthBar != null){
			// A zero scale hides the bar at full health or when bars are turned off. The y scale
			// divides out the module's world scale to keep the bar's thickness fixed.
			if(health == healthMax || game.persistData.hideHealthBars){
				healthBar.transform.localScale = new Vector3(0f, 0f, 1f);
			}else{
				healthBar.transform.localScale = new Vector3(health/healthMax, 0.6f/transform.lossyScale.y, 1f);
			}
		}
        if(game.debugMode == 1){CodeProfiler.End("SolarModule");}
    }

	/// <summary>
	/// Undoes what the module currently contributes: the construction drain if it is building, or
	/// its resources if it is built. It then clears unit production and frees the star's module
	/// slot. When animate is set it also spawns debris and an explosion before destroying the
	/// object.
	/// </summary>
	public void DestroyModule(bool updateSelection, bool animate){
		if(building){
			game.UpdateModuleMetalUsage(player, -buildCost/buildTime);
		}else if(built){
            game.UpdateModuleResources(player, 0, -supplyMax, -metalStorage, -researchProduction, -researchStorage);
		}

		if(moduleType == 17){
			Destroy(beam);
		}

		UpdateUnitProduction(-1);
		if(animate){
			if(built){
				// Debris holds 25 to 75 percent of buildCost once built. Otherwise that share is
				// scaled by construction progress, so cost 100 half built gives 12.5 to 37.5.
				game.CreateDebri(2, starNumber, Random.Range(buildCost*0.25f,buildCost*0.75f), transform.position, game.stars[starNumber].starRadius, 0f);
			}else{
				game.CreateDebri(2, starNumber, Random.Range((1-buildTimeRemaining/buildTime)*buildCost*0.25f,(1-buildTimeRemaining/buildTime)*buildCost*0.75f), transform.position, game.stars[starNumber].starRadius, 0f);
			}
		}
		game.stars[starNumber].moduleType = 0;
		game.stars[starNumber].modules--;
		game.UpdateSolarModule(starNumber,false,this);
		if(shieldRadius > 0){DestroyImmediate(shieldBar, true);}

		if(animate){
			game.playerModuleDestroyedCoordinate[player,moduleType] = new Vector2(transform.position.x,transform.position.y);
			GameObject explosion = Instantiate(game.prefabExplosion[moduleLevel],transform.position,game.prefabExplosion[moduleLevel].transform.rotation);
			explosion.transform.SetParent(game.folderSFX.transform);
		}

		// Player 1 receives the level's kill bonus whenever the module belongs to another team and
		// is not player 1's.
		if(player != 1 && game.playerTeam[player] != game.playerTeam[1]){
			game.playerMetal[1] += game.killBonus[0,moduleLevel];
			game.playerResearch[1] += game.killBonus[1,moduleLevel];
		}

		Destroy(gameObject);
	}

	public void Damage(float amount){
        // The shield absorbs first, and damage beyond its remaining health carries into hull
        // health as the negative leftover. For example, with 30 shield and 50 reduced damage, the
        // shield ends at -20, health drops by 20 and the shield goes down.
        if(shieldActive){
            // Impact effect chosen by shieldRadius/10 with integer division, so radius 25 uses
            // entry 2.
            GameObject shieldImpact = Instantiate(game.prefabShieldImpact[(int)shieldRadius/10],transform.position,transform.rotation);
            shieldImpact.transform.SetParent(transform);
            // The armor upgrade reduces all damage by level*benefit.
            shieldHealth -= amount * (1 - game.upgradeLevel[(int)GameController.upgradeName.armor,player] * game.upgradeBenefit[(int)GameController.upgradeName.armor]);
            if(shieldHealth <= 0){
                health += shieldHealth;
                shieldActive = false;
                shield.SetActive(shieldActive);
                shieldHealth = 0;
            }
        }else{
            health -= amount * (1 - game.upgradeLevel[(int)GameController.upgradeName.armor,player] * game.upgradeBenefit[(int)GameController.upgradeName.armor]);
        }

        if(health <= 0f){
            DestroyModule(true,true);
        }
	}

	/// <summary>
	/// Turns the turret toward the closest enemy within upgraded range by at most
	/// weaponRotationSpeed radians per second. It fires only once the leftover error is within
	/// weaponAngleRange and the cooldown has run out. Unbuilt modules and player 0 never fire.
	/// </summary>
	public void ManageWeapon(){

		if(built == false || player == 0){return;}

		weaponCooldownRemaining -= Time.deltaTime;

		// Recoil decays at the cooldown scaled by the speed upgrade factor f. The barrel offset
		// below therefore starts at -0.25/f after a shot and returns to 0 after 1/f seconds.
		weaponRecoil -= Time.deltaTime*(weaponCooldown*(1 - game.upgradeLevel[(int)GameController.upgradeName.weaponrySpeed,player]*game.upgradeBenefit[(int)GameController.upgradeName.weaponrySpeed]));
		if(weaponRecoil < 0){weaponRecoil = 0;}

		Component2.transform.localPosition = new Vector3(-0.25f*weaponRecoil/(weaponCooldown*(1 - game.upgradeLevel[(int)GameController.upgradeName.weaponrySpeed,player]*game.upgradeBenefit[(int)GameController.upgradeName.weaponrySpeed])), 0, -0.01f);

		// The result packs the target: x is 0 for none, 1 for the module at index z, or 2 for
		// player y's unit at index z.
		Vector3 closestEnemy = game.GetClosestEnemyUnit(transform.position, weaponRange*(1 + game.upgradeLevel[(int)GameController.upgradeName.weaponryRange,player]*game.upgradeBenefit[(int)GameController.upgradeName.weaponryRange]), starNumber, player, "ship");
		Vector3 targetPosition = closestEnemy;
		if(closestEnemy.x > 0){
			Vector2 targetVelocity = Vector2.zero;
			if((int)closestEnemy.x == 1){
				targetPosition = game.modules[(int)closestEnemy.z].transform.position;
			}
			if((int)closestEnemy.x == 2){
				targetPosition = game.playerUnits[(int)closestEnemy.y, (int)closestEnemy.z].centerPoint;
				targetVelocity = game.playerUnits[(int)closestEnemy.y, (int)closestEnemy.z].velocity;
			}
			float targetRotation = Mathf.Atan2(targetPosition.y-transform.position.y,targetPosition.x-transform.position.x);

			// Signed shortest turn from the current heading to the target, in radians between -π
			// and π.
			float difference = Mathf.DeltaAngle(weaponRotation*(180/Mathf.PI), targetRotation*(180/Mathf.PI)) * Mathf.Deg2Rad;

			float clamp = difference;
			float rotationLimit = weaponRotationSpeed*Time.deltaTime;
			if(clamp < -rotationLimit){clamp = -rotationLimit;}
			if(clamp > rotationLimit){clamp = rotationLimit;}

			Component1.transform.Rotate(new Vector3(0f,0f,clamp*Mathf.Rad2Deg));

			weaponRotation += clamp;
			difference -= clamp;

			// While still turning, no shot is fired until the remaining error is within tolerance.
			if(difference < -weaponAngleRange || difference > weaponAngleRange){return;}

			if(weaponCooldownRemaining <= 0){
				weaponCooldownRemaining = weaponCooldown*(1 - game.upgradeLevel[(int)GameController.upgradeName.weaponrySpeed,player]*game.upgradeBenefit[(int)GameController.upgradeName.weaponrySpeed]);
				weaponRecoil = weaponCooldown;

				for(int i=1;i<weapons.Length;i++){
					GameObject projectile = Instantiate(game.prefabProjectile[weaponType]);
					Projectile p = projectile.GetComponent<Projectile>();
					// Each projectile gets 1.2 times the upgraded range, the upgraded damage and
					// the target's velocity.
					p.CreateProjectile(game, player, starNumber, weapons[i].position, targetPosition, (int)closestEnemy.x+1, (int)closestEnemy.z, (int)closestEnemy.y, weaponRange*(1 + game.upgradeLevel[(int)GameController.upgradeName.weaponryRange,player]*game.upgradeBenefit[(int)GameController.upgradeName.weaponryRange])*1.2f, weaponDamage*(1 + game.upgradeLevel[(int)GameController.upgradeName.weaponryDamage,player]*game.upgradeBenefit[(int)GameController.upgradeName.weaponryDamage]), targetVelocity, splashUnits, stunDuration);
					GameObject launch = Instantiate(game.prefabProjectileLaunch[weaponType],transform.position,transform.rotation);
					launch.transform.SetParent(game.folderSFX.transform);
				}
			}
		}
	}

	/// <summary>
	/// Built modules take the owner's colour and unfinished ones player 0's, darkened by colorShade
	/// with alpha kept at 1.
	/// </summary>
	public void UpdateColor(){
		if(built){
			foreach(Renderer r in renderers){
				r.material.color = game.color[player]*new Vector4(colorShade, colorShade, colorShade, 1);
			}
		}else{
			foreach(Renderer r in renderers){
				r.material.color = game.color[0]*new Vector4(colorShade, colorShade, colorShade, 1);
			}
		}
	}

	/// <summary>
	/// If production is running, moves the production drain from the old unit to the new one, then
	/// restarts the timer at the new unit's full build time. Passing -1 stops production and leaves
	/// the timer unchanged.
	/// </summary>
	public void UpdateUnitProduction(int unitid){
		if(buildUnit != -1 && buildingUnit){
			game.UpdateModuleMetalUsage(player, -game.unitBuildCost[buildUnit]/game.unitBuildTime[buildUnit]);
		}

		buildUnit = unitid;

		if(buildUnit != -1 && buildingUnit){
			game.UpdateModuleMetalUsage(player, game.unitBuildCost[buildUnit]/game.unitBuildTime[buildUnit]);
		}

		if(buildUnit != -1){
			buildTimeRemainingUnit = game.unitBuildTime[buildUnit];
			unitSupply = game.unitSupply[buildUnit];
		}
	}

	/// <summary>
	/// The production drain stays on while the next unit fits the supply limits or build time
	/// remains. Once time is up but supply blocks the unit, the drain stops and the finished unit
	/// waits.
	/// </summary>
	public void ManageBuildUnit(){

		if(progressBar != null){
			progressBar.SetActive(buildingUnit && player == 1 && !game.persistData.hideHealthBars);
		}

		if(buildUnit == -1){return;}

		bool payForUnit = false;
		int withUnitSupply = game.playerSupply[player]+unitSupply;
		int playerSupplyMax = game.playerSupplyMax[player];
		// Upgrade 10's level times its benefit acts as a second supply cap alongside
		// playerSupplyMax.
		float playerUnitSupplyMaxCap = game.upgradeLevel[10,player]*game.upgradeBenefit[10];
		if(withUnitSupply <= playerSupplyMax && withUnitSupply <= playerUnitSupplyMaxCap){
			payForUnit = true;
		}

		if(payForUnit || buildTimeRemainingUnit > 0){
			if(!buildingUnit){
				buildingUnit = true;
				game.UpdateModuleMetalUsage(player, game.unitBuildCost[buildUnit]/game.unitBuildTime[buildUnit]);
			}
		}
		if(!payForUnit && buildTimeRemainingUnit <= 0 && buildingUnit){
			buildingUnit = false;
			game.UpdateModuleMetalUsage(player, -game.unitBuildCost[buildUnit]/game.unitBuildTime[buildUnit]);
		}

		if(!buildingUnit){return;}

		buildTimeRemainingUnit -= game.playerMetalResourceTime[player];

		if(progressBar != null){
			progressBar.transform.localScale = new Vector3(Mathf.Clamp(1-buildTimeRemainingUnit/game.unitBuildTime[buildUnit],0,1), 0.6f/transform.lossyScale.y, 1f);
		}

		if(buildTimeRemainingUnit <= 0 && payForUnit){
			// Adding the build time, not resetting to it, keeps this frame's overshoot.
			buildTimeRemainingUnit += game.unitBuildTime[buildUnit];
			game.UpdateModuleResources(player,unitSupply, 0, 0, 0, 0);

			GameObject unit = Instantiate(game.prefabUnit[buildUnit],transform.position,transform.rotation);
			Unit u = unit.GetComponent<Unit>();
			u.game = game;
			u.player = player;
			u.starNumber = starNumber;

			// With no rally point the unit heads to a random star lane start, placed clear of
			// other units within 15.
			if(rallyPoint == Vector3.zero){
				Vector3 target = game.GetRandomStarLaneStart(starNumber);
				target = game.GetValidUnitPlacement(target, 15f, starNumber);
				u.SetTarget(1, target, starNumber);
			}else{
				Vector3 rally = game.GetValidUnitPlacement(rallyPoint, 15f, rallyStar);
				u.SetTarget(1, rally, rallyStar);
			}
			u.StartUnit();

			// Computer players choose a new random unit after each spawn, with the same 100-try
			// fallback used on completion.
			if(player != 1){
				float randLimit = 100f;
				while(randLimit > 0){
					int rand = Random.Range(0,4);
					if(game.moduleBuildUnits[moduleType, rand] != -1 && game.unitBuildable[player, game.moduleBuildUnits[moduleType, rand]]){
						UpdateUnitProduction(game.moduleBuildUnits[moduleType,rand]);
						randLimit = 0;
					}
					randLimit--;
				}
				if(randLimit == 0){
					UpdateUnitProduction(game.moduleBuildUnit[moduleType]);
				}
			}
		}
	}

	/// <summary>
	/// The shield regenerates shieldHealthMax/300 per second and comes back up at 20 percent. With
	/// max 500, it reactivates 60 seconds after emptying.
	/// </summary>
	public void ManageShield(){

        if(shieldRadius == 0){return;}

        // During construction the bar is hidden and nothing regenerates.
        if (building) {
			shieldBar.transform.localScale = new Vector3(0f, 0f, 1f);
            return;
        }

		if(shieldHealth < shieldHealthMax){
			shieldHealth = Mathf.Clamp(shieldHealth + (shieldHealthMax/300f)*Time.deltaTime, 0, shieldHealthMax);
		}

		if(!shieldActive && shieldHealth >= shieldHealthMax*0.2f){
			shieldActive = true;
            if(shield != null){
				shield.SetActive(shieldActive);
            }
		}
		if(shieldActive && shieldHealth <= 0){
			shieldActive = false;
            if(shield != null){
				shield.SetActive(shieldActive);
            }
		}

		if(shieldBar != null){
			shieldBar.transform.localScale = game.persistData.hideHealthBars ? Vector3.zero : new Vector3(shieldHealth/shieldHealthMax, 0.6f/transform.lossyScale.y, 1f);
		}
	}

	/// <summary>
	/// Keeps the longest stun requested; an active shield blocks stuns.
	/// </summary>
	public void Stun(float s){
		if(s > stunTime && !shieldActive){
			stunTime = s;
		}
	}
	
	/// <summary>
	/// Keeps a debris target and turns toward it like the turret. While aligned, in range and below
	/// the storage cap, it pulls metal from the debris each frame and stretches the beam between
	/// them. With no target it picks the nearest debris by angle.
	/// </summary>
	public void ManageHarvester(){

		if(moduleType != 17){return;}

		bool firingBeam = false;

		// The cap is upgraded storage less 0.5, and only the room left below it is requested from
		// the debris.
		float maxMetal = (game.playerMetalStorage[player] * (1 + game.upgradeLevel[(int)GameController.upgradeName.storage,player]*game.upgradeBenefit[(int)GameController.upgradeName.storage])) - 0.5f;
		metal = game.playerMetal[player];

		if(targetType == 5 && metal < maxMetal && game.debriActive[targetID]){
			targetCoords = game.debris[targetID].transform.position;

			float targetRotation = Mathf.Atan2(targetCoords.y-transform.position.y,targetCoords.x-transform.position.x);

			float difference = Mathf.DeltaAngle(weaponRotation*(180/Mathf.PI), targetRotation*(180/Mathf.PI)) * Mathf.Deg2Rad;

			float clamp = difference;
			float rotationLimit = weaponRotationSpeed*Time.deltaTime;
			if(clamp < -rotationLimit){clamp = -rotationLimit;}
			if(clamp > rotationLimit){clamp = rotationLimit;}

			Component1.transform.Rotate(new Vector3(0f,0f,clamp*Mathf.Rad2Deg));

			weaponRotation += clamp;
			difference -= clamp;

			if(difference < -weaponAngleRange || difference > weaponAngleRange){
				return;
			}

			targetCoords.z = transform.position.z;
			float distance = Vector3.Distance(transform.position, targetCoords);
			if(distance < weaponRange*(1 + game.upgradeLevel[(int)GameController.upgradeName.weaponryRange,player]*game.upgradeBenefit[(int)GameController.upgradeName.weaponryRange])){
				// The debris yield is doubled, then scaled by the harvest upgrade.
				game.playerMetal[player] += game.debris[targetID].HarvestDebri(maxMetal - metal, weaponDamage)*2 * (1 + game.upgradeLevel[(int)GameController.upgradeName.harvest,player]*game.upgradeBenefit[(int)GameController.upgradeName.harvest]);
				firingBeam = true;
				
				Vector3 pos = transform.position;
				pos.z = -20;

				Vector3 tPos = game.debris[targetID].transform.position;
				tPos.z = -20;

				Vector3 centerPos = (pos + tPos) / 2;
				
				float distanceB = Vector3.Distance(pos,tPos);
				// Atan of the slope is enough here because the beam is centred on the midpoint, so
				// either direction gives the same line.
				float angleB = (180/Mathf.PI)*Mathf.Atan((pos.y-tPos.y)/(pos.x-tPos.x));
				
				beam.transform.position = centerPos + new Vector3(0,0,-20.5f);
				beam.transform.localScale = new Vector3(distanceB,1,1);
				beam.transform.rotation = new Quaternion();
				beam.transform.Rotate(new Vector3(0,0,angleB));

				GameObject impact = Instantiate(game.prefabProjectileHit[weaponType], tPos, transform.rotation);
				impact.transform.SetParent(game.folderShips.transform);

				// Drops the target once the harvest has used up the debris.
				if(!game.debriActive[targetID]){
					targetType = 0;
				}
			}
		}else if(targetType == 5 && metal < maxMetal && !game.debriActive[targetID]){
			// The debris vanished before the beam reached it, so a new target is sought below.
			targetType = 0;
		}

		if(beam != null){
			beam.SetActive(firingBeam);
		}
		
		if(targetType == 0 && metal < maxMetal){
			int d = game.GetNearestDebriByAngle(starNumber, transform.position, weaponRotation, weaponRange*(1 + game.upgradeLevel[(int)GameController.upgradeName.weaponryRange,player]*game.upgradeBenefit[(int)GameController.upgradeName.weaponryRange]));
			
			if(d != -1){
				targetType = 5;
				targetID = d;
				targetCoords = game.debris[d].transform.position;
				targetCoords.z = starNumber;
			}
		}
	}

	/// <summary>
	/// Lifts all of the module's current contributions, including any unit drain, off its player.
	/// AddModuleStats puts back the same amounts while building, built and buildingUnit are
	/// unchanged, so the two should be called in pairs.
	/// </summary>
	public void RemoveModuleStats(){
		if(building){
			game.UpdateModuleMetalUsage(player, -buildCost/buildTime);
		}else if(built){
            game.UpdateModuleResources(player, 0, -supplyMax, -metalStorage, -researchProduction, -researchStorage);
		}
		if(buildUnit != -1 && buildingUnit){
			game.UpdateModuleMetalUsage(player, -game.unitBuildCost[buildUnit]/game.unitBuildTime[buildUnit]);
		}
	}

	public void AddModuleStats(){
		if(building){
			game.UpdateModuleMetalUsage(player, buildCost/buildTime);
		}else if(built){
            game.UpdateModuleResources(player, 0, supplyMax, metalStorage, researchProduction, researchStorage);
		}
		if(buildUnit != -1 && buildingUnit){
			game.UpdateModuleMetalUsage(player, game.unitBuildCost[buildUnit]/game.unitBuildTime[buildUnit]);
		}
	}
}
