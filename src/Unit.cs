/*
 * Drives one ship in a Unity scene. It registers the ship with the shared GameController and
 * copies per-type stats from that controller's tables. Each frame it either plays a death drift or
 * runs harvesting, firing, movement and shield regeneration, in that order. The targeting fields
 * (targetType, targetID, targetPlayer, targetCoords and targetList) are shared state:
 * ManageHarvester, ManageWeapon, FindNewTarget and SetTarget write them, and UpdatePosition reads
 * them to steer. Start adds unitID to a refinery's harvester list, so it relies on unitID already
 * holding the value that StartUnit got from game.UpdateUnit. DestroyUnit unregisters the ship and
 * sets dead, and from then on Update only animates the wreck.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One ship, with public fields that the GameController and other code read and write directly;
/// upgrade bonuses are not stored here but multiplied in wherever a stat is used.
/// </summary>
public class Unit : MonoBehaviour {

    // Identifiers

    public int starNumber;
    public bool alive;

    // Displacement control

    public Vector3 centerPoint;
    /// <summary>
    /// A 2D copy of centerPoint, refreshed at the end of Start and of UpdatePosition, used when
    /// recording where a unit was destroyed.
    /// </summary>
    public Vector2 centerPoint2;

    /// <summary>
    /// Per-second velocity from this frame's step. It is zeroed while stopped or stunned, is read
    /// by other units' ManageWeapon as a lead for their shots, and carries the wreck's drift after
    /// death.
    /// </summary>
    public Vector2 velocity = new Vector2(0, 0);
    public Vector2 displacement = Vector2.zero;

    /// <summary>
    /// Heading in radians, kept in [-PI, PI); the sprite's z angle is this value in degrees minus
    /// 90.
    /// </summary>
    public float rotation;
    public float moveSpeed;
    public float rotationSpeed;

    // Attributes

    public float healthMax;
    public float health;

    public int player;
    public int unitID;
    public int unitType;
    /// <summary>
    /// -1 means the unit is not a harvester. Otherwise it is the module index the unit harvests
    /// for, and ManageWeapon never fires.
    /// </summary>
    public int refineryID = -1;

    public float weaponDamage;
    public float weaponRange;
    public float weaponCooldown;
    /// <summary>
    /// Seconds until the next volley; ManageWeapon resets it with jitter after each check.
    /// </summary>
    public float weaponCooldownRemaining;
    public int weaponType; // 0: Laser, 1: Cannon, 2: Plasma, 3: Ion, 4: Torpedo, 5: Swarmer, 6: Cluster, 7: Missile, 8: Bomb

    public float buildTime;
    public int unit;
    public float metalStorage;
    public float metal;

    public float shieldRadius;
    public float shieldHealthMax;
    public float shieldHealth;
    public bool shieldActive;
    public float stunDuration;

    /// <summary>
    /// Passed to every projectile this unit fires.
    /// </summary>
    public float splashUnits;

    /// <summary>
    /// Seconds of stun left; while positive, Update skips ability cooldown, harvesting, firing,
    /// movement and shield regeneration.
    /// </summary>
    public float stunTime;

    public int behavior; // 0: aggressive, 1: on the move, 2: defensive
    public int formation; // 0: none
    public int tier; // 0: low-tech, 1: combat, 2: advanced, 3: tech, 4: platform
    public int unitSupply;

    public int ability;
    public float abilityCooldown;
    public float abilityCooldownRemaining;
    public float abilityDamage;

    // Targeting

    public int targetType; // 0: none, 1: location, 4: refinery, ally

    /// <summary>
    /// Index into modules, debris, stars, planets or playerUnits, chosen by targetType: 1 location,
    /// 2 module, 3 unit, 4 refinery module, 5 debris, 6 star, 7 planet, 8 and 9 ability strikes on
    /// a star. targetPlayer picks the playerUnits row.
    /// </summary>
    public int targetID;
    public int targetPlayer;

    public Vector3 targetCoords;
    public Vector3 targetCoordsLastMove;
    /// <summary>
    /// Waypoints from GetWaypoints. The z component of each holds a star number rather than depth,
    /// the front entry is the current stop, and more than one entry means a route through star
    /// lanes is still in progress.
    /// </summary>
    public List<Vector3> targetList;

    public float distance;
    public float targetRotation;
    public float rotateAmount;
    public float moveDistance;

    /// <summary>
    /// Fraction of upgraded weapon range at which the unit stops short of its target; the random
    /// value in StartUnit spreads stopping distances.
    /// </summary>
    public float targetProximity;
    /// <summary>
    /// Child transforms tagged "Weapon"; each fires one projectile per volley.
    /// </summary>
    public Transform[] weapons;

    /// <summary>
    /// True while travelling between stars. It sets depth to -20 instead of -50, hides the shield
    /// and stops firing.
    /// </summary>
    public bool inStarLane;
    public float inStarLaneSpeed;
    /// <summary>
    /// Cleared by SetTarget and FindNewTarget. When true and only one waypoint remains,
    /// ManageWeapon fires at the stored target instead of the nearest enemy.
    /// </summary>
    public bool targetSpecific = false;

    // Visuals

    public GameController game;

    public GameObject selectionBox;
    public GameObject healthBar;
    public GameObject shieldBar;
    public Image unitIconImage;

    public GameObject beam;
    public GameObject beamParticles;
    public GameObject shield;
    public GameObject thruster;

    public float selectionLastClick;
    public int selectionClickNumber;

    /// <summary>
    /// World size used to scale the selection box and bar widths and to offset the bars below the
    /// unit.
    /// </summary>
    public float selectionBoxPadding = 7;
    public float selectionMagnitude;
    public float selectionDoubleClickTime = 0.5f;

    public bool dead;

    /// <summary>
    /// Both are re-randomized by DestroyUnit before the death animation reads them.
    /// </summary>
    public float deadTime = 1;
    public float deadRotation = 2;

    public Circle firingRange;

    // Use this for initialization
    void Start() {
        // Set initial color
        gameObject.GetComponent<Renderer>().material.color = game.color[player];
        // Ships are grouped under one scene folder.
        transform.SetParent(game.folderShips.transform);

        // Thruster is off by default
        if (thruster != null) {
            thruster.SetActive(false);
        }

        // Seeds the 2D copy before the first movement update.
        centerPoint2 = new Vector2(centerPoint.x, centerPoint.y);

        // Icon

        GameObject iconObj = Instantiate(game.prefabUnitIcon);
        // The screen-space icon lives on a separate canvas and is positioned every frame by
        // UpdateIconPosition.
        unitIconImage = iconObj.GetComponent<Image>();
        unitIconImage.transform.SetParent(game.canvasUnitIcons.transform);
        unitIconImage.color = game.color[player];
        UpdateIconPosition();

        // Update stats from current upgrade levels and unit attributes
        UpdateStats();

        // If refinery, add beam and beam particles
        if (refineryID != -1) {
            // For harvesters, the projectile prefab of weaponType is reused as a hidden beam,
            // along with a particle effect. Both are toggled each frame by ManageHarvester, and
            // the unit is added to its refinery module's harvester list.
            beam = Instantiate(game.prefabProjectile[weaponType]);
            beam.transform.SetParent(game.folderShips.transform);
            beam.SetActive(false);
            beamParticles = Instantiate(game.prefabBeamParticles);
            beamParticles.transform.SetParent(game.folderShips.transform);
            beamParticles.SetActive(false);

            // Add to harvester list
            game.modules[refineryID].harvesters.Add(unitID);
        }
        
        // Set up visuals
            // Health bar
        healthBar = Instantiate(game.prefabHealthBar);
        healthBar.transform.SetParent(game.folderShips.transform);
        // Caps any health above the refreshed maximum.
        if (health >= healthMax) {
            health = healthMax;
        }

            // Shield bar
        if (shieldRadius > 0) {
            shieldBar = Instantiate(game.prefabShieldBar);
            shieldBar.transform.SetParent(game.folderShips.transform);

            shield = Instantiate(game.prefabShield, transform.position, transform.rotation);
            shield.SetActive(shieldActive);
            shield.transform.SetParent(transform);
            // The shield is a child, so its local scale is divided by the unit's scale to give a
            // world diameter of 2 × shieldRadius; radius 10 on a unit scaled 5 gives local scale
            // 4.
            shield.transform.localScale = new Vector3(2 * shieldRadius / transform.localScale.x, 2 * shieldRadius / transform.localScale.y, 1);
            shield.GetComponent<Renderer>().material.color = game.color[player];
        }

        // GetComponentsInChildren also returns this object's own transform. The first pass counts
        // tagged transforms so the array can be sized exactly, and the second fills it.
        Transform[] weaponList = gameObject.GetComponentsInChildren<Transform>();
        int weaponCount = 0;
        foreach (Transform w in weaponList) {
            if (w.gameObject.CompareTag("Weapon")) {
                weaponCount++;
            }
        }

        int whichWeapon = 0;
        weapons = new Transform[weaponCount];
        foreach (Transform w in weaponList) {
            if (w.gameObject.CompareTag("Weapon")) {
                weapons[whichWeapon] = w.transform;
                whichWeapon++;
            }
        }

        // Harvester counts per star are decremented again in DestroyUnit and in the failure path
        // of UpdatePlayer.
        if (unitType == 0) {
            game.starHarvesters[starNumber]++;
        }
        // (padding / 2) squared; the default padding of 7 gives 12.25.
        selectionMagnitude = selectionBoxPadding * selectionBoxPadding / 4;

        // When shieldRadius is 0 this only clears shieldActive. Otherwise it needs the shield and
        // shieldBar created above.
        ManageShield();
    }

    /// <summary>
    /// Spawns the unit into play: stats refreshed, full health, and a heading-based sprite angle.
    /// The unit then registers with the controller and records its grid location, with supply 0 for
    /// harvesters.
    /// </summary>
    public void StartUnit() {
        UpdateStats();
        health = healthMax;
        // Places the logic point 40 units toward the camera on z.
        centerPoint = transform.position + new Vector3(0, 0, -40);
        // The sprite faces +y, hence the 90° offset from the math angle.
        transform.eulerAngles = new Vector3(0, 0, rotation * Mathf.Rad2Deg - 90);

        // Assign a unit ID and add unit to master list
        unitID = game.UpdateUnit(player, this, -1, true);
        // UpdateUnit returns -1 when the unit cannot be registered; the object is then discarded
        // before any grid record is made.
        if (unitID == -1) {
            // Unit will be removed at end of frame
            Destroy(gameObject);
            return;
        }
        // alive tells DestroyUnit whether there is a registration to undo.
        alive = true;

        // Store unit location in grid for collision detection
        game.SetUnitLocation(unitID, player, -1, starNumber, false, inStarLane, (unitType == 0 ? 0 : unitSupply));

        // The first volley waits a full base cooldown.
        weaponCooldownRemaining = weaponCooldown;

        // Harvesters stop closer, at 0.7 of range, so the harvest check in ManageHarvester, which
        // uses the full range, succeeds.
        targetProximity = Random.Range(0.85f, 0.95f);
        if (refineryID != -1) {
            targetProximity = 0.7f;
        }

        behavior = 0;
        formation = 0;
        if (ability > 0) {
            abilityCooldownRemaining = abilityCooldown;
        }
    }

    /// <summary>
    /// Copies the base values for unitType from the controller's tables. Health, shield health and
    /// metal are left as they are, so callers set those separately, as StartUnit does with health.
    /// </summary>
    public void UpdateStats() {
        healthMax = game.unitHealthMax[unitType];
        weaponType = game.unitWeaponType[unitType];
        weaponCooldown = game.unitWeaponCooldown[unitType];
        weaponRange = game.unitWeaponRange[unitType];
        weaponDamage = game.unitWeaponDamage[unitType];
        moveSpeed = game.unitMoveSpeed[unitType];
        metalStorage = game.unitMetalStorage[unitType];
        shieldRadius = game.unitShieldRadius[unitType];
        shieldHealthMax = game.unitShieldHealthMax[unitType];
        stunDuration = game.unitStunDuration[unitType];
        splashUnits = game.unitSplashUnits[unitType];
        unitSupply = game.unitSupply[unitType];

        ability = game.unitAbility[unitType];
        abilityCooldown = game.unitAbilityCooldown[unitType];

        abilityDamage = game.unitAbilityDamage[unitType];
    }

    // Update is called once per frame
    void Update() {

        // Every return path below must close the profiler section opened here.
        if (game.debugMode == 1) {
            CodeProfiler.Begin("Unit");
        }

        // Dead units drift with their last velocity and spin. Each frame the chance of a small
        // explosion is about tier × 2 %, which gives 8 % for tier 4 and none for tier 0.
        if (dead) {
            if (game.paused) {
                if (game.debugMode == 1) {
                    CodeProfiler.End("Unit");
                }
                return;
            }
            deadTime -= Time.deltaTime;
            transform.position += new Vector3(velocity.x, velocity.y, 0) * Time.deltaTime;
            transform.Rotate(0, 0, deadRotation * Time.deltaTime);

            if (Random.Range(0f, 100f) + tier * 2 > 100) {
                Vector2 explosionPos = Random.insideUnitCircle * selectionBoxPadding / 3;
                GameObject boomOb = Instantiate(game.prefabExplosion[0], transform.position + new Vector3(explosionPos.x, explosionPos.y, -10), game.prefabExplosion[0].transform.rotation);
                boomOb.transform.SetParent(game.folderSFX.transform);
            }

            if (deadTime < 0) {

                // Final blast sized by tier, plus debris holding 25–75 % of build cost, so a cost
                // of 100 gives 25 to 75 metal.
                GameObject boomOb = Instantiate(game.prefabExplosion[tier], transform.position, game.prefabExplosion[tier].transform.rotation);
                boomOb.transform.SetParent(game.folderSFX.transform);

                game.CreateDebri(2, starNumber, Random.Range(game.unitBuildCost[unitType] * 0.25f, game.unitBuildCost[unitType] * 0.75f), transform.position, tier, 0);
                DestroyImmediate(gameObject);
            }
            if (game.debugMode == 1) {
                CodeProfiler.End("Unit");
            }
            return;
        }

        // Runs before the pause check so icons stay aligned when the camera moves during a pause.
        UpdateIconPosition();
        if (game.cameraController.zoomChanged && firingRange != null) {
            firingRange.RenderCircle();
        }

        if (game.paused) {
            if (game.debugMode == 1) {
                CodeProfiler.End("Unit");
            }
            return;
        }

        // Lerp health bar, set to grow
        healthBar.transform.position = centerPoint - Vector3.down * -selectionBoxPadding / 2;
        // The bar is only rescaled while damaged and is hidden in the frame health reaches
        // maximum.
        if (health < healthMax) {

            if (stunTime <= 0) {
                // Regenerates healthMax / (10 × buildTime) per second, so a full heal takes 10 ×
                // buildTime; buildTime 6 gives 60 seconds. Stunned units don't heal.
                health = Mathf.Clamp(health + healthMax * (Time.deltaTime / buildTime) / 10, 0, healthMax);
            }

            if (health >= healthMax || game.persistData.hideHealthBars) {
                healthBar.transform.localScale = new Vector3(0f, 0, 1);
            }
            else {
                healthBar.transform.localScale = new Vector3(health / healthMax * selectionBoxPadding, 0.6f, 1);
            }
        }

        // A stun freezes everything after this point, including velocity, which is zeroed so
        // shooters don't lead a frozen target.
        if (stunTime > 0) {
            stunTime -= Time.deltaTime;
            velocity = Vector2.zero;
            if (game.debugMode == 1) {
                CodeProfiler.End("Unit");
            }
            return;
        }

        if (ability > 0) {
            abilityCooldownRemaining -= Time.deltaTime;
        }

        // Order matters: harvesting can pick a new target and firing can retarget before movement
        // reads targetType, and the shield is updated with the final inStarLane.
        ManageHarvester();
        ManageWeapon();
        UpdatePosition();
        ManageShield();

        if (game.debugMode == 1) {
            CodeProfiler.End("Unit");
        }

    }

    void UpdateIconPosition() {
        // Icons show only when zoomed out past 250.
        unitIconImage.gameObject.SetActive(game.cameraController.zoom > 250f);
        unitIconImage.rectTransform.position = game.cameraController.WorldToScreenPoint(centerPoint);
    }

    /// <summary>
    /// Refreshes the target position for the current targetType and dropping targets that vanished.
    /// It then advances waypoints on arrival and fires ability strikes. Last, it turns toward the
    /// target at a capped rate and moves, clamping the unit inside its star system.
    /// </summary>
    void UpdatePosition() {

        bool thrustersOn = false;

        // Reset so velocity only reflects movement made this frame.
        velocity = Vector2.zero;

        // Turn rate in radians per second is the upgraded move speed divided by 5; moveSpeed 10
        // with no upgrade gives 2 rad/s.
        rotationSpeed = (moveSpeed * (1 + game.upgradeLevel[(int)GameController.upgradeName.moveSpeed, player] * game.upgradeBenefit[(int)GameController.upgradeName.moveSpeed]) / 5);

        if (targetType == 2) { // Friendly module
            // A pending multi-step specific route is left alone, and in-lane units resolve their
            // target at the lane end.
            if (targetList.Count == 1 || !targetSpecific) { // Don't update when we have a path to follow
                if (!inStarLane) { // Will determine new target in starlane / end of starlane
                    if (game.moduleActive[targetID]) {
                        targetCoords = game.modules[targetID].transform.position;
                    }
                    else {
                        targetType = 0;
                        FindNewTarget();
                    }
                }
            }
        }

        if (targetType == 3) { // Friendly unit
            if (targetList.Count == 1 || !targetSpecific) {
                if (!inStarLane) { // Will determine new target in starlane / end of starlane
                    if (game.playerUnitActive[targetPlayer, targetID]) {
                        Unit un = game.playerUnits[targetPlayer, targetID];
                        // A unit target is only followed while it is in the same star and not in a
                        // lane.
                        if (un.starNumber == starNumber && !un.inStarLane) {
                            targetCoords = un.centerPoint;
                        }
                        else {
                            targetType = 0;
                            FindNewTarget();
                        }
                    }
                    else {
                        targetType = 0;
                        FindNewTarget();
                    }
                }
            }
        }

        if (targetType == 4) { // Friendly module for refinery (harvester)
            if (game.moduleActive[targetID]) {
                targetCoords = game.modules[targetID].transform.position;
            }
            else {
                targetType = 0;
            }
        }

        if (targetType == 5) { // Debris (harvester)
            if (game.debriActive[targetID]) {
                // Debris with negative metal is dropped without FindNewTarget, so ManageHarvester
                // picks the next piece.
                if (game.debris[targetID].metal >= 0) {
                    targetCoords = game.debris[targetID].transform.position;
                }
                else {
                    targetType = 0;
                }
            }
            else {
                targetType = 0;
                FindNewTarget();
            }
        }

        if (targetType == 6) { // Star (leader unit home system update)
            if (targetList.Count == 1 || !targetSpecific) {
                if (!inStarLane) { // Will determine new target in starlane / end of starlane
                    // A star target stays valid only while it has modules.
                    if (game.stars[targetID].modules > 0) {
                        targetCoords = game.stars[targetID].centerPoint;
                    }
                    else {
                        targetType = 0;
                        FindNewTarget();
                    }
                }
            }
        }

        if (targetType == 7) { // Planet (destroy)
            if (targetList.Count <= 1 && !inStarLane && !game.planets[targetID].destroyed) {
                targetCoords = game.planets[targetID].transform.position;
            }
        }

        if (targetType == 0) { // No target
            // With no target, non-harvesters in a star this player owns go to starTarget's star,
            // when that entry is set. They are sent to a free spot within 25 of
            // starLaneStartB[metalStar, starNumber].
            int metalStar = game.starTarget[starNumber];
            if (metalStar > -1 && game.stars[starNumber].player == player && refineryID == -1) { // Return to metal star
                SetTarget(1, game.GetValidUnitPlacement(game.starLaneStartB[metalStar, starNumber], 25, metalStar), metalStar); // Return to original starting point, but accounting for radius
            }
            else {
                // Idle units switch thrusters off, keep their layer depth and skip all movement.
                if (thruster != null) {
                    thruster.SetActive(thrustersOn);
                }
                if (inStarLane) {
                    centerPoint.z = -20;
                }
                else {
                    centerPoint.z = -50;
                }
                return;
            }
        }

        // targetList entries carry a star number in z, so depth is matched before measuring
        // distance.
        targetCoords.z = transform.position.z;
        distance = Vector3.Distance(centerPoint, targetCoords);

        // Bearing to the target relative to the current heading, wrapped below.
        targetRotation = Mathf.Atan2(targetCoords.y - centerPoint.y, targetCoords.x - centerPoint.x) - rotation;
        rotateAmount = rotationSpeed * Time.deltaTime;

        // Within 3 units, location and refinery targets and multi-step routes advance to the next
        // waypoint. Other targets keep being approached.
        if (distance <= 3) {
            if (targetType == 1 || targetType == 4 || targetList.Count > 1) { // Transition to next location, will find new target at end
                bool lastLocationStarLane = inStarLane;
                inStarLane = false;

                int lastStarNumber = starNumber;

                targetList.RemoveAt(0);

                // Unloading happens only while stored metal is at least 0.5 below capacity × (1 +
                // storage upgrade). Otherwise the cargo stays aboard but the waypoint is still
                // consumed.
                if (targetType == 4 && game.playerMetal[player] < game.playerMetalStorage[player] * (1 + game.upgradeLevel[(int)GameController.upgradeName.storage, player] * game.upgradeBenefit[(int)GameController.upgradeName.storage]) - 0.5f) { // Unload
                    float unloadAmount = metal * (1 + game.planets[game.modules[refineryID].planetNumber].bonusMetal) * (1 + game.upgradeLevel[(int)GameController.upgradeName.harvest, player] * game.upgradeBenefit[(int)GameController.upgradeName.harvest]);
                    // Player 1 receives the bonus-adjusted load once; every other player receives
                    // it twice.
                    if (player == 1) {
                        game.playerMetal[player] += unloadAmount;
                    }
                    else {
                        game.playerMetal[player] += 2 * unloadAmount;
                    }
                    metal = 0;
                }

                if (targetList.Count == 0) {
                    targetType = 0;
                }
                else {
                    targetCoords = targetList[0];
                    // The next waypoint's z is its star; a change of star means the unit is now in
                    // a lane.
                    starNumber = (int)targetList[0].z;
                    if (starNumber != lastStarNumber) {
                        inStarLane = true;
                    }
                }

                // Moves the collision-grid record from the old star or lane to the new one.
                game.SetUnitLocation(unitID, player, lastStarNumber, starNumber, lastLocationStarLane, inStarLane, (unitType == 0 ? 0 : unitSupply)); // Update unit location for collision detection

                if (inStarLane) {
                    centerPoint.z = -20;
                }
                else {
                    centerPoint.z = -50;
                }
                return;
            }
        }

        if (targetType > 6) { // Planet destruction
            // Within 5 units, a planet target destroys the planet and the unit itself, without a
            // death animation.
            if (distance <= 5 && targetType == 7 && targetList.Count <= 1 && !game.planets[targetID].destroyed) { // Destroy the planet
                game.DestroyPlanet(targetID);

                DestroyUnit(true, false); // Remove unit
                return;
            } else if (distance <= 5 && targetType == 9 && targetList.Count <= 1 && !inStarLane && starNumber == targetID) {
                // Scatters 25 bombs from prefab 10 to free spots within 50 of the unit. Each has
                // 1.2 × upgraded range 75 and upgraded abilityDamage, and the ability cooldown
                // restarts.
                for (int i = 25; i > 0; i--) {
                    GameObject shotBomb = Instantiate(game.prefabProjectile[10]);
                    Projectile boom = shotBomb.GetComponent<Projectile>();
                    boom.CreateProjectile(game, player, starNumber, transform.position, game.GetValidUnitPlacement(transform.position, 50f, starNumber), -1, 0, 0, 75 * (1 + game.upgradeLevel[(int)GameController.upgradeName.weaponryRange, player] * game.upgradeBenefit[(int)GameController.upgradeName.weaponryRange]) * 1.2f, abilityDamage * (1 + game.upgradeLevel[(int)GameController.upgradeName.weaponryDamage, player] * game.upgradeBenefit[(int)GameController.upgradeName.weaponryDamage]), Vector2.zero, 5, 0);
                    if (game.prefabProjectileLaunch[10] != null) {
                        GameObject launch = Instantiate(game.prefabProjectileLaunch[10], transform.position, transform.rotation);
                        launch.transform.SetParent(game.folderSFX.transform);
                    }
                }
                abilityCooldownRemaining = abilityCooldown;
                targetType = 0;
            } else if (targetType == 8 && targetList.Count <= 1 && !inStarLane && starNumber == targetID) {
                GameObject shotBomb = Instantiate(game.prefabProjectile[9]);
                Projectile boom = shotBomb.GetComponent<Projectile>();
                boom.CreateProjectile(game, player, starNumber, centerPoint, targetCoords, 0, 0, 0, 0, abilityDamage * (1 + game.upgradeLevel[(int)GameController.upgradeName.weaponryDamage, player] * game.upgradeBenefit[(int)GameController.upgradeName.weaponryDamage]), Vector2.zero, 999, 10);
                if (game.prefabProjectileLaunch[9] != null) {
                        GameObject launch = Instantiate(game.prefabProjectileLaunch[9], transform.position, transform.rotation);
                        launch.transform.SetParent(game.folderSFX.transform);
                    }

                abilityCooldownRemaining = abilityCooldown;
                targetType = 0;
                if (inStarLane) {
                    centerPoint.z = -20;
                }
                else {
                    centerPoint.z = -50;
                }

                float dist = Vector3.Distance(centerPoint, game.stars[starNumber].centerPoint);

                if (dist > game.stars[starNumber].systemSize - selectionBoxPadding / 3) {
                    // Projects the unit onto a circle of radius systemSize − padding/3 around the
                    // star.
                    SetTarget(1, game.stars[starNumber].centerPoint + (centerPoint - game.stars[starNumber].centerPoint) / dist * (game.stars[starNumber].systemSize - selectionBoxPadding / 3), starNumber);
                }
            }
        }

        // Wraps the bearing into [-PI, PI] so the unit turns the short way; 3PI/2 becomes -PI/2.
        if (targetRotation > Mathf.PI) {
            targetRotation -= Mathf.PI * 2;
        }
        else if (targetRotation < -Mathf.PI) {
            targetRotation += Mathf.PI * 2;
        }

        // Caps the turn at ±rotateAmount. With a step of 0.1, a bearing of 0.05 turns 0.05, -0.3
        // turns -0.1, and 0.3 keeps 0.1.
        if (targetRotation < -rotateAmount) {
            rotateAmount = -rotateAmount;
        }
        else if (targetRotation <= rotateAmount) {
            rotateAmount = targetRotation;
        }

        rotation += rotateAmount;

        if (rotation < -Mathf.PI) {
            rotation += Mathf.PI * 2;
        }
        else if (rotation >= Mathf.PI) {
            rotation -= Mathf.PI * 2;
        }

        // Never steps past the target. The slowdown below scales the step by how far the unit
        // faces away: aligned gives 1, a 90° offset gives 0.5, and anything past 135° gives the
        // 0.25 floor.
        moveDistance = Mathf.Clamp(moveSpeed * (1 + game.upgradeLevel[(int)GameController.upgradeName.moveSpeed, player] * game.upgradeBenefit[(int)GameController.upgradeName.moveSpeed]) * Time.deltaTime, 0, distance); // Max move distance, don't overshoot

        // Linear slowdown
        moveDistance *= Mathf.Clamp((Mathf.PI - Mathf.Abs(targetRotation)) / Mathf.PI, 0.25f, 1);

        if (velocity == Vector2.zero) {
            moveDistance /= 2;
        }

        // && binds tighter than ||. The unit moves for location, harvester-to-refinery, planet and
        // ability targets, and always in lanes. Otherwise it moves only while outside its stop
        // range, and then only if it has a specific multi-step route or isn't in defensive
        // behavior 2.
        if (targetType == 1 || (targetType == 4 && unitType == 0) || (targetType == 7 || targetType == 8 || targetType == 9) || inStarLane || distance > weaponRange * (1 + game.upgradeLevel[(int)GameController.upgradeName.weaponryRange, player] * game.upgradeBenefit[(int)GameController.upgradeName.weaponryRange]) * targetProximity && //Stop just within weapon range
            (targetList.Count > 1 && targetSpecific || behavior != 2)) { // Don't move if locked on a target within range
            float moveX = Mathf.Cos(rotation) * moveDistance;
            float moveY = Mathf.Sin(rotation) * moveDistance;

            centerPoint.x += moveX;
            centerPoint.y += moveY;
            // Converted to per-second speed for projectile leading and the death drift.
            velocity = new Vector2(moveX / Time.deltaTime, moveY / Time.deltaTime);

            thrustersOn = true;
        }
        else {
            velocity = Vector2.zero;
        }

        if (inStarLane) {
            centerPoint.z = -20;
        }
        else {
            centerPoint.z = 0;
            // Inside a system the unit is clamped to a radius of systemSize − 1 around the star; z
            // is zeroed first so depth doesn't inflate the distance.
            float dist = Vector3.Distance(centerPoint, game.stars[starNumber].centerPoint);

            if (dist > game.stars[starNumber].systemSize - 1) {
                centerPoint = game.stars[starNumber].centerPoint + (centerPoint - game.stars[starNumber].centerPoint) / dist * (game.stars[starNumber].systemSize - 1);
            }
            centerPoint.z = -50;
        }

        // The transform always follows centerPoint; nothing else moves the live unit.
        transform.position = centerPoint;
        transform.eulerAngles = new Vector3(0, 0, rotation * Mathf.Rad2Deg - 90);

        if (thruster != null) {
            thruster.SetActive(thrustersOn);
        }

        centerPoint2 = new Vector2(centerPoint.x, centerPoint.y);
    }

    /// <summary>
    /// Orders a move of type t to point c in star s, routed from the current star. A null route
    /// leaves everything unchanged. targetID and targetPlayer are not touched here, so callers set
    /// them.
    /// </summary>
    public void SetTarget(int t, Vector3 c, int s) {

        List<Vector3> starPath = game.GetWaypoints(starNumber, s, c);

        if (starPath == null) { // No valid route
            return;
        }

        targetSpecific = false;

        // In a lane the current waypoint, the lane exit, is kept and the new route is queued after
        // it. The type changes only for module, unit or star orders.
        if (!inStarLane) { // Override current target
            targetType = t;
            targetList = starPath;

            targetCoords = targetList[0];
        }
        else { // Queue new targets
            if (t == 2 || t == 3 || t == 6) {
                targetType = t;
            }
            if (targetList.Count > 1) {
                targetList.RemoveRange(1, targetList.Count - 1);
            }
            targetList.AddRange(starPath);
        }

        // FindNewTarget returns the unit to this point when it runs out of enemies.
        if (t == 1) {
            targetCoordsLastMove = c;
        }
    }

    public void AddSelectionBox() {
        // Parented to the unit and pushed one unit toward the camera so it draws in front.
        selectionBox = Instantiate(game.prefabSelectionBox, transform.position, game.prefabSelectionBox.transform.rotation);
        selectionBox.transform.position -= new Vector3(0, 0, 1);
        selectionBox.transform.localScale = new Vector3(selectionBoxPadding, selectionBoxPadding, selectionBoxPadding);
        selectionBox.transform.SetParent(gameObject.transform);
        selectionBox.transform.rotation = transform.rotation;

        AddFiringRange();
    }

    public void AddFiringRange() {
        // The range circle uses upgraded range and is parented to the selection box, so it goes
        // away with it. Its colour groups weapon types.
        if (weaponRange > 0 && game.persistData.showWeaponRange) { // Stationary circle to indicate firing range
            GameObject firingRangeObj = Instantiate(game.prefabCircle, transform.position, transform.rotation);
            firingRangeObj.transform.localScale = new Vector3(1, 1, 1);
            firingRangeObj.transform.SetParent(selectionBox.transform);
            firingRange = firingRangeObj.GetComponent<Circle>();
            firingRange.size = weaponRange * (1 + game.upgradeLevel[(int)GameController.upgradeName.weaponryRange, player] * game.upgradeBenefit[(int)GameController.upgradeName.weaponryRange]);
            firingRange.game = game;
            firingRange.lineThickness = 0.5f;
            if (weaponType == 0 || weaponType == 3) {
                firingRange.lineColor = Color.cyan;
            } else if (weaponType == 1) {
                firingRange.lineColor = Color.red;
            } else if (weaponType == 2) {
                firingRange.lineColor = new Color(1, 0.6f, 0);
            } else if (weaponType == 4 || weaponType == 5 || weaponType == 7) {
                firingRange.lineColor = Color.yellow;
            } else if (weaponType == 6 || weaponType == 8) {
                firingRange.lineColor = Color.magenta;
            }
        }
    }

    // Destroy
    public void DestroyUnit(bool updateSelection, bool animate) {
        // Removes the unit from every controller list: star harvester count, refinery list,
        // supply, collision grid, unit registry and unit groups. It also frees its visuals. With
        // animate false the object is destroyed at frame end; otherwise dead drives the wreck
        // animation in Update.
        if (unitType == 0) {
            game.starHarvesters[starNumber]--;
        }
        if (refineryID != -1) { // Remove from harvester list of its module
            // Refinery indexes at or above planetCount × moduleMax are skipped when removing from
            // the module's harvester list.
            if (refineryID < game.planetCount * game.moduleMax) {
                game.modules[refineryID].RemoveHarvester(unitID);
            }
            if (beam != null) {
                Destroy(beam);
            }
            if (beamParticles != null) {
                Destroy(beamParticles);
            }
        }
        game.UpdateModuleResources(player, -unitSupply, 0, 0, 0, 0);

        // Only registered units have grid and registry entries to remove.
        if (alive) {
            game.SetUnitLocation(unitID, player, starNumber, -1, inStarLane, false, (unitType == 0 ? 0 : unitSupply));
            game.UpdateUnit(player, this, unitID, updateSelection);
        }
        DestroyImmediate(healthBar);
        if (shieldRadius > 0) {
            DestroyImmediate(shieldBar, true);
            DestroyImmediate(shield, true);
        }
        if (unitIconImage != null) {
            DestroyImmediate(unitIconImage.gameObject);
        }
        game.UpdateUnitGroup("remove", player, 0, unitID);
        if (selectionBox != null) { // Unit might not be selected
            DestroyImmediate(selectionBox);
        }

        // Spin is a random ±180 times the previous deadRotation, damped more for stationary units.
        // Stationary with a roll of 90 and the default of 2 gives 90 × 2 × 0.2 = 36 °/s.
        deadRotation = Random.Range(-180f, 180f) * deadRotation * (velocity == Vector2.zero ? 0.2f : 0.5f);
        velocity += new Vector2(Random.Range(-2f, 2f), Random.Range(-2f, 2f));
        deadTime = Random.Range(0.5f, 2);

        if (thruster != null) {
            thruster.SetActive(false);
        }
        dead = true;

        // Animated deaths record where the unit fell. Killing a unit not owned by player 1 and on
        // a different team pays player 1 metal and research by tier.
        if (!animate) {
            Destroy(gameObject);
        } else {
            game.playerUnitDestroyedCoordinate[player, unitType] = centerPoint2;

            if (player != 1 && game.playerTeam[player] != game.playerTeam[1]) { // Player kill bonus
                game.playerMetal[1] += game.killBonus[2, tier];
                game.playerResearch[1] += game.killBonus[3, tier];
            }
            if (unitType == 14) {
                game.lastTransportDestroyedCoords = centerPoint2;
            }
        }
    }

    /// <summary>
    /// Harvesters and player 0 never fire.
    /// </summary>
    public void ManageWeapon() {
        if (refineryID >= 0 || player == 0) {
            return;
        }

        weaponCooldownRemaining -= Time.deltaTime;
        if (weaponCooldownRemaining < 0) {
            weaponCooldownRemaining = 0;
        }
        if (weaponCooldownRemaining <= 0) {
            // New cooldown is the base scaled down by the speed upgrade plus jitter. The integer
            // Random.Range(-1, 1) yields -1 or 0, so cooldown 2 gives 1.75 or 2.
            weaponCooldownRemaining = weaponCooldown * (1 - game.upgradeLevel[(int)GameController.upgradeName.weaponrySpeed, player] * game.upgradeBenefit[(int)GameController.upgradeName.weaponrySpeed]) + Random.Range(-1, 1) / 4f;

            if (!inStarLane) {
                Vector3 closest;

                // Targets are encoded as (kind, player, id), where kind is 1 module, 2 unit or 3
                // star, so targetType 2, 3 and 6 map to kinds 1, 2 and 3. Positive kinds are fired
                // on, and negative kinds from the search are never shot but can become a movement
                // target below.
                if (targetSpecific && targetList.Count <= 1 && distance <= weaponRange * (1 + game.upgradeLevel[(int)GameController.upgradeName.weaponryRange, player] * game.upgradeBenefit[(int)GameController.upgradeName.weaponryRange]) * targetProximity) {
                    closest = new Vector3(targetType == 6 ? 3 : targetType - 1, targetPlayer, targetID);
                } else {
                    closest = game.GetClosestEnemyUnit(centerPoint, weaponRange * (1 + game.upgradeLevel[(int)GameController.upgradeName.weaponryRange, player] * game.upgradeBenefit[(int)GameController.upgradeName.weaponryRange]), starNumber, player, "ship");
                }

                Vector3 targetCo = closest;

                if (closest.x > 0) {
                    Vector2 targetPredict = Vector2.zero;
                    if ((int)closest.x == 1) {
                        targetCo = game.modules[(int)closest.z].transform.position;
                    } else if ((int)closest.x == 2) {
                        targetCo = game.playerUnits[(int)closest.y, (int)closest.z].centerPoint;
                        targetPredict = game.playerUnits[(int)closest.y, (int)closest.z].velocity;
                    } else if ((int)closest.x == 3) {
                        targetCo = game.stars[(int)closest.z].centerPoint;
                        targetPredict = Vector2.zero;
                    }

                    // One projectile per weapon mount, aimed with the target's velocity as lead.
                    // Each is told the target's kind + 1, id and player and gets 1.2 × upgraded
                    // range.
                    for (int i = 0; i < weapons.Length; i++) {

                        GameObject shotObject = Instantiate(game.prefabProjectile[weaponType]);
                        Projectile shot = shotObject.GetComponent<Projectile>();
                        shot.CreateProjectile(game, player, starNumber, weapons[i].transform.position, targetCo, (int)closest.x + 1, (int)closest.z, (int)closest.y, weaponRange * (1 + game.upgradeLevel[(int)GameController.upgradeName.weaponryRange, player] * game.upgradeBenefit[(int)GameController.upgradeName.weaponryRange]) * 1.2f, weaponDamage * (1 + game.upgradeLevel[(int)GameController.upgradeName.weaponryDamage, player] * game.upgradeBenefit[(int)GameController.upgradeName.weaponryDamage]), targetPredict, splashUnits, stunDuration);

                        if (game.prefabProjectileLaunch[weaponType] != null) {
                            GameObject launch = Instantiate(game.prefabProjectileLaunch[weaponType], transform.position, transform.rotation);
                            launch.transform.SetParent(game.folderSFX.transform);
                        }

                    }

                    // With behavior 1, firing also makes the shot target the unit's target and
                    // appends its position, with the star number in z, to targetList.
                    if (behavior == 1 && targetType != 1) { // Aggressive
                        targetType = ((int)closest.x) + 1;
                        if (closest.x == 3) {
                            targetType = 6;
                        }
                        targetID = (int) closest.z;
                        targetPlayer = (int) closest.y;

                        if ((int)closest.x == 1) {
                            targetCo = game.modules[targetID].transform.position;
                        } else if ((int)closest.x == 2) {
                            targetCo = game.playerUnits[targetPlayer, targetID].centerPoint;
                        } else if ((int)closest.x == 3) {
                            targetCo = game.stars[targetID].centerPoint;
                        }
                        targetCoords = targetCo;
                        targetCoords.z = starNumber;
                        targetList.Add(targetCoords);
                    }
                }
                else {
                    // When nothing was shot, 75 % of the cooldown is taken back so the next scan
                    // comes sooner; cooldown 2 leaves about 0.5 or 0.25 seconds.
                    weaponCooldownRemaining -= weaponCooldown * (1 - game.upgradeLevel[(int)GameController.upgradeName.weaponrySpeed, player] * game.upgradeBenefit[(int)GameController.upgradeName.weaponrySpeed]) * 0.75f; // Compensate for wait time when nothing to shoot
                }

                // Behavior 0 units that are fully idle, with no location order, no specific target
                // and no waypoints, head toward a target the search found but did not fire on.
                if (closest.x < 0 && targetType != 1 && behavior == 0 && !targetSpecific && targetList.Count == 0) { // Offensive
                    targetType = -((int)closest.x) + 1;
                    if (closest.x == -3) {
                        targetType = 6;
                    }
                    targetID = (int)closest.z;
                    targetPlayer = (int)closest.y;
                    if ((int)closest.x == -1) {
                        targetCo = game.modules[targetID].transform.position;
                    } else if ((int)closest.x == -2) {
                        targetCo = game.playerUnits[targetPlayer, targetID].centerPoint;
                    } else if ((int)closest.x == -3) {
                        targetCo = game.stars[targetID].centerPoint;
                    }
                    targetCoords = targetCo;
                    targetCoords.z = starNumber;
                    targetList.Add(targetCoords);
                }
            }
        }
    }

    /// <summary>
    /// Runs only for harvesters. The unit dies, with the animation, once its refinery module is
    /// gone. Otherwise it harvests debris in range and then chooses between debris, unloading and
    /// parking at the refinery.
    /// </summary>
    public void ManageHarvester() {
        if (refineryID < 0) {
            return;
        }
        if (!game.moduleActive[refineryID]) {
            DestroyUnit(true, true);
            return;
        }

        // Determine target
        bool harvesting = false;
        if (targetType == 5 && metal < metalStorage) {
            // Inactive debris maps to star -1, so only active debris in this star is harvested.
            if ((game.debriActive[targetID] ? game.debris[targetID].starNumber : -1) == starNumber) {
                // Track target movement
                targetCoords.z = transform.position.z;

                // This local shadows the distance field and measures from the transform.
                float distance = Vector3.Distance(transform.position, targetCoords);
                if (distance < weaponRange * (1 + game.upgradeLevel[(int)GameController.upgradeName.weaponryRange, player] * game.upgradeBenefit[(int)GameController.upgradeName.weaponryRange])) {

                    Vector3 tc = game.debris[targetID].transform.position;
                    // The debris is asked for at most the remaining cargo space, at a rate given
                    // by weaponDamage, and returns what it gave.
                    metal += game.debris[targetID].HarvestDebri(metalStorage - metal, weaponDamage);
                    harvesting = true;

                    Vector3 pos = transform.position;
                    pos.z = -20;
                    tc.z = -20;

                    Vector3 centerPos = (pos + tc) / 2;
                    float distB = Vector3.Distance(pos, tc);
                    // Atan rather than Atan2 is enough for the beam because its orientation
                    // repeats every 180°.
                    float anglecoords = Mathf.Atan((pos.y - tc.y) / (pos.x - tc.x));
                    anglecoords *= Mathf.Rad2Deg;

                    beam.transform.position = centerPos;
                    beam.transform.localScale = new Vector3(distB, 0.25f, 1);
                    beam.transform.rotation = new Quaternion();
                    beam.transform.Rotate(new Vector3(0, 0, anglecoords));

                    beamParticles.transform.position = tc;

                    // This harvest may have emptied the debris.
                    if (!game.debriActive[targetID]) {
                        targetType = 0;
                    }
                }
            }
            else if (!game.debriActive[targetID]) {
                targetType = 0;
            }
        }

        beam.SetActive(harvesting);
        beamParticles.SetActive(harvesting);

        // Empty-handed units with no target look for the nearest debris in this star. Failing
        // that, they head to the refinery with type 4 if carrying metal, or move there with type 0
        // if empty.
        if (targetType == 0 && metal < metalStorage) { // No target
            targetList.Clear();
            int debriNum = game.GetNearestDebri(starNumber, transform.position);
            if (debriNum == -1 && metal > 0) { // Return unit to refinery
                targetType = 4;
                targetID = refineryID;
                targetPlayer = player;
                targetCoords = game.modules[refineryID].transform.position;
                targetCoords.z = starNumber;
                targetList.Add(targetCoords);
            }
            else if (debriNum == -1 && metal <= 0) // Stop at refinery
            {
                targetType = 0;
                targetID = refineryID;
                targetPlayer = player;
                targetCoords = game.modules[refineryID].transform.position;
                targetCoords.z = starNumber;
                targetList.Add(targetCoords);
            }
            else {
                targetType = 5;
                targetID = debriNum;
                targetPlayer = 0;
                targetCoords = game.debris[debriNum].transform.position;
                targetCoords.z = starNumber;
                targetList.Add(targetCoords);
            }
        }
        else if (targetType == 5 || targetType == 0) { // Full, return unit to refinery
            // A full hold sends the unit back to its refinery module to unload.
            if (metal >= metalStorage) {
                targetType = 4;
                targetID = refineryID;
                targetPlayer = player;
                targetCoords = game.modules[refineryID].transform.position;
                targetCoords.z = starNumber;
                targetList.Add(targetCoords);
            }
        }
    }

    /// <summary>
    /// Picks a new target after the old one became invalid. The search radius is 999 for behavior 0
    /// and the base weapon range otherwise. A result is taken if it is in range, if behavior is 0,
    /// or if the unit is type 0.
    /// </summary>
    public void FindNewTarget() {
        if (player == 0) {
            return;
        }

        targetSpecific = false;

        Vector3 closest = game.GetClosestEnemyUnit(centerPoint, behavior == 0 ? 999 : weaponRange, starNumber, player, "ship");
        Vector3 targetCo = closest;

        // Load up whichever closest target exists
        if (closest.x != 0) {
            if (closest.x > 0 || behavior == 0 || unitType == 0) { // Aggressive behavior or offensive target
                // Kinds 1 and 2 give target types 2 and 3; kind 3 gives 6.
                targetType = ((int)Mathf.Abs(closest.x) + 1); // Target type is 2, 3, or 6
                if ((int)Mathf.Abs(closest.x) == 3) {
                    targetType = ((int)Mathf.Abs(closest.x) + 3); // Target type is 6
                }
                targetID = (int)closest.z;
                targetPlayer = (int)closest.y;
                if ((int)closest.x == -1) {
                    targetCo = game.modules[targetID].transform.position;
                }
                else if ((int)closest.x == -2) {
                    targetCo = game.playerUnits[targetPlayer, targetID].centerPoint;
                }
                else if ((int)closest.x == -3) {
                    targetCo = game.stars[targetID].centerPoint;
                }

                targetCoords = targetCo;
                targetCoords.z = starNumber;
                targetList.Add(targetCoords);
            }
        }
        // If nothing was chosen, the unit returns to its last move order, or to where it stands if
        // none was recorded, but only if that point lies within the current system's radius.
        if (targetType == 0) { // Return to move to move-to coordinates
            if (targetCoordsLastMove == Vector3.zero) { // Give current target as return target if there is none
                targetCoordsLastMove = new Vector3(centerPoint.x, centerPoint.y, starNumber);
            }

            if (Vector2.SqrMagnitude(game.stars[starNumber].centerPoint2 - new Vector2(targetCoordsLastMove.x, targetCoordsLastMove.y)) <= game.stars[starNumber].systemSizeMagnitude) {
                targetType = 1;
                targetCoords = targetCoordsLastMove;
                targetList.Clear();
                targetList.Add(targetCoordsLastMove);
            }
        }
    }

    /// <summary>
    /// Damage is reduced by the armor upgrade. An active shield takes the hit first, and any
    /// overflow goes to health without a second armor reduction. With shield 5, a hit of 8 and no
    /// armor, health drops by 3 and the shield goes down.
    /// </summary>
    public void Damage(float amount) {
        if (shieldActive) {

            // The impact effect is chosen by shieldRadius / 10, so radius 25 uses index 2.
            GameObject pow = Instantiate(game.prefabShieldImpact[(int)shieldRadius / 10], transform.position, transform.rotation);
            pow.transform.SetParent(transform);

            shieldHealth -= amount * (1 - game.upgradeLevel[(int)GameController.upgradeName.armor, player] * game.upgradeBenefit[(int)GameController.upgradeName.armor]);
            if (shieldHealth <= 0) {
                health += shieldHealth;
                shieldActive = false;
                shieldHealth = 0;
            }
        }
        else {
            health -= amount * (1 - game.upgradeLevel[(int)GameController.upgradeName.armor, player] * game.upgradeBenefit[(int)GameController.upgradeName.armor]);
        }

        if (health <= 0) { // Destroy unit
            DestroyUnit(true, true);
        }
    }

    /// <summary>
    /// Shields recharge at a full charge per 60 seconds and come back once at 20 %. Max 100 regains
    /// 1.67 per second and reactivates 12 seconds after emptying. The visual is hidden in lanes.
    /// </summary>
    public void ManageShield() {
        if (shieldRadius == 0) {
            shieldActive = false;
            return;
        }

        if (shieldHealth < shieldHealthMax) {
            shieldHealth = Mathf.Clamp(shieldHealth + shieldHealthMax / 60 * Time.deltaTime, 0, shieldHealthMax);
        }

        if (shieldHealth >= shieldHealthMax * 0.2f && !inStarLane) {
            shieldActive = true;
        }

        shield.SetActive(shieldActive && !inStarLane);

        // The shield bar sits one unit below the health bar.
        shieldBar.transform.position = centerPoint - Vector3.down * (-selectionBoxPadding / 2 - 1);
        shieldBar.transform.localScale = game.persistData.hideHealthBars ? Vector3.zero : new Vector3(shieldHealth / shieldHealthMax * selectionBoxPadding, 0.6f, 1);
    }

    /// <summary>
    /// A stun only replaces a shorter one; active shields block it and tier 4 units are immune.
    /// </summary>
    public void Stun(float s) {

        if (s > stunTime && !shieldActive && tier != 4) {
            stunTime = s;
        }
    }

    /// <summary>
    /// Changes owner by fully unregistering under the old player, then re-registering under p and
    /// re-adding the unit to its refinery and grid. If re-registration fails, the object and its
    /// beam visuals are discarded and the harvester count is lowered.
    /// </summary>
    public void UpdatePlayer(int p) {
        if (refineryID != -1) { // Remove from harvester list of its module
            game.modules[refineryID].RemoveHarvester(unitID);
        }
        game.UpdateModuleResources(player, -unitSupply, 0, 0, 0, 0); // Update resources
        game.SetUnitLocation(unitID, player, starNumber, -1, inStarLane, false, (unitType == 0 ? 0 : unitSupply));
        game.UpdateUnit(player, this, unitID, false);
        game.UpdateUnitGroup("remove", player, 0, unitID);

        player = p;

        unitID = game.UpdateUnit(player, this, -1, true);
        if (unitID == -1) {
            // Unit will be removed at end of frame
            Destroy(gameObject);
            if (unitType == 0) {
                game.starHarvesters[starNumber]--;
            }
            if (beam != null) {
                Destroy(beam);
            }
            if (beamParticles != null) {
                Destroy(beamParticles);
            }

            return;
        }
        alive = true;

        // Store unit location in grid for collision detection
        game.SetUnitLocation(unitID, player, -1, starNumber, false, inStarLane, (unitType == 0 ? 0 : unitSupply));

        if (refineryID != -1) { // Add to harvester list of its module
            game.modules[refineryID].harvesters.Add(unitID);
        }

        UpdateColor();
    }

    /// <summary>
    /// Recolours hull, shield and icon to the current player's colour.
    /// </summary>
    public void UpdateColor() {
        gameObject.GetComponent<Renderer>().material.color = game.color[player];

        if (shield != null) {
            shield.GetComponent<Renderer>().material.color = game.color[player];
        }

        unitIconImage.color = game.color[player];
    }

}
