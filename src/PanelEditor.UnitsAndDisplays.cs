/*
 * Mirrors the current editor selection into the unit, moon, asteroid, ring, debris and player
 * controls, and writes edits from those controls back into the game state. UpdateUnitDisplay and
 * UpdateUnit run the same aggregation pass over game.selectionList: each field ends at -1 when no
 * selected unit contributed, -2 when the contributing units disagree, and otherwise holds their
 * shared value. UpdateUnit compares those aggregates with the controls and applies only the first
 * field it finds changed. It then calls UpdateUnitDisplay and the game's resource and display
 * refreshes. CheckValidity scans stars, planets, units, debris and tech capsules for placement
 * rules and returns the last violation found, or an empty string.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
public partial class PanelEditor : MonoBehaviour
{
    /// <summary>
    /// Fills the unit panel from every selected unit of game.selectionPlayer, so mixed selections
    /// show "--" or "None" instead of one unit's value.
    /// </summary>
    public void UpdateUnitDisplay()
    {
        // -1 means no unit has set the field yet and -2 means two units differed; any value above
        // -1 is the value all contributing units share. player is fixed to the selection's owner,
        // so every ID is looked up in that player's row.
        int type = -1, player = game.selectionPlayer;
        float health = -1, shield = -1, rotation = -1;
        int behavior = -1, formation = -1;
        float abilityCooldown = -1;
        foreach (int unitID in game.selectionList)
        {
            Unit unit = game.playerUnits[player, unitID];
            // Slots whose unitType is 0 are skipped, so they affect no field and the display stays
            // at its fallback when only such slots are selected.
            if (unit.unitType != 0)
            {
                if (type == -1) { type = unit.unitType; }
                else if (type > -1 && type != unit.unitType) { type = -2; }
                // Health is compared as a floored percentage, so close values merge: 50/100 and
                // 75/150 both give 50 and stay 50, while 30/100 then 40/100 give 30 then 40 and
                // turn the field into -2.
                if (health == -1) { health = Mathf.FloorToInt(100 * unit.health / unit.healthMax); }
                else if (health > -1 && Mathf.FloorToInt(health) != Mathf.FloorToInt(100 * unit.health / unit.healthMax)) { health = -2; }
                // Only units with a shield radius take part, so a selection with no shielded unit
                // leaves shield at -1 and the label reads "Shield: None".
                if (unit.shieldRadius > 0)
                {
                    if (shield == -1) { shield = Mathf.FloorToInt(100 * unit.shieldHealth / unit.shieldHealthMax); }
                    else if (shield > -1 && Mathf.FloorToInt(shield) != Mathf.FloorToInt(100 * unit.shieldHealth / unit.shieldHealthMax)) { shield = -2; }
                }
                // Units travelling a star lane are left out of rotation. The Euler z angle is
                // compared exactly, not floored, so any fractional difference marks the rotation
                // as mixed.
                if (!unit.inStarLane)
                {
                    if (rotation == -1) { rotation = unit.transform.rotation.eulerAngles.z; }
                    else if (rotation > -1) { if (rotation != unit.transform.rotation.eulerAngles.z) { rotation = -2; } }
                }
                if (behavior == -1) { behavior = unit.behavior; }
                else if (behavior > -1 && behavior != unit.behavior) { behavior = -2; }
                if (formation == -1) { formation = unit.formation; }
                else if (formation > -1 && formation != unit.formation) { formation = -2; }
                // The cooldown is kept as the fraction still remaining, clamped to 0..1, and only
                // units whose ability value is above 0 count.
                if (unit.ability > 0)
                {
                    if (abilityCooldown == -1) { abilityCooldown = Mathf.Clamp(unit.abilityCooldownRemaining / unit.abilityCooldown, 0, 1); }
                    else if (abilityCooldown > -1 && abilityCooldown != Mathf.Clamp(unit.abilityCooldownRemaining / unit.abilityCooldown, 0, 1)) { abilityCooldown = -2; }
                }
            }
        }
        // The options are rebuilt from unitName starting at index 1, so dropdown index n stands
        // for unit type n + 1 and type 0 has no entry.
        unitType.ClearOptions();
        List<string> options = new List<string> { };
        for (int i = 1; i < game.unitName.Length; i++) { options.Add(game.unitName[i]); }
        unitType.AddOptions(options);
        unitType.Hide();
        // A mixed or empty type shows the first option; UpdateUnit treats the same case as type 1,
        // so leaving the dropdown alone does not count as a change.
        SetDropdownValue(unitType, type > -1 ? type - 1 : 0);
        SetDropdownValue(unitPlayer, player);
        unitPlayer.Hide();
        unitLabelHealth.text = "Health: " + (health > -1 ? Mathf.FloorToInt(health).ToString() + "%" : "--");
        // The slider falls back to 1 for mixed or empty health; UpdateUnit compares against the
        // same fallback, so an untouched slider does not rewrite every unit's health.
        unitHealth.value = health > -1 ? health : 1;
        if (shield == -1) { unitLabelShield.text = "Shield: None"; }
        else { unitLabelShield.text = "Shield: " + (shield > -1 ? Mathf.FloorToInt(shield).ToString() + "%" : "--"); }
        unitShield.value = shield > -1 ? shield : 0;
        // The label shows the angle floored to whole degrees, while the slider below keeps the
        // exact angle.
        unitLabelRotation.text = "Rotation: " + (rotation > -1 ? Mathf.FloorToInt(rotation).ToString() : "--");
        unitRotation.value = rotation > -1 ? rotation : 0;
        SetDropdownValue(unitBehavior, behavior > -1 ? behavior : 0);
        SetDropdownValue(unitFormation, formation > -1 ? formation : 0);
        if (abilityCooldown == -1) { unitLabelAbilityCooldown.text = "Ability Cooldown: None"; }
        else { unitLabelAbilityCooldown.text = "Ability Cooldown: " + (abilityCooldown > -1 ? Mathf.FloorToInt(100 - (abilityCooldown * 100)).ToString() + "%" : "--"); }
        unitAbilityCooldown.value = abilityCooldown > -1 ? (1 - abilityCooldown) : 0;
        // Collapses any dropdown list left open, now that its value has been reset from code.
        unitBehavior.Hide();
        unitFormation.Hide();
    }
    /// <summary>
    /// Called when a unit control changes. It re-aggregates the selection, finds the first control
    /// in the order type, owner, health, shield, rotation, behavior, formation, cooldown whose
    /// value differs from the selection, and applies only that one. The chosen edit goes to the
    /// whole selection.
    /// </summary>
    public void UpdateUnit()
    {
        // This aggregation matches UpdateUnitDisplay, so each comparison below sees the same
        // fallbacks the display wrote into the controls.
        int type = -1, player = game.selectionPlayer;
        float health = -1, shield = -1, rotation = -1;
        int behavior = -1, formation = -1;
        float abilityCooldown = -1;
        foreach (int unitID in game.selectionList)
        {
            Unit unit = game.playerUnits[player, unitID];
            if (unit.unitType != 0)
            {
                if (type == -1) { type = unit.unitType; }
                else if (type > -1 && type != unit.unitType) { type = -2; }
                if (health == -1) { health = Mathf.FloorToInt(100 * unit.health / unit.healthMax); }
                else if (health > -1 && Mathf.FloorToInt(health) != Mathf.FloorToInt(100 * unit.health / unit.healthMax)) { health = -2; }
                if (unit.shieldRadius > 0)
                {
                    if (shield == -1) { shield = Mathf.FloorToInt(100 * unit.shieldHealth / unit.shieldHealthMax); }
                    else if (shield > -1 && Mathf.FloorToInt(shield) != Mathf.FloorToInt(100 * unit.shieldHealth / unit.shieldHealthMax)) { shield = -2; }
                }
                if (!unit.inStarLane)
                {
                    if (rotation == -1) { rotation = unit.transform.rotation.eulerAngles.z; }
                    else if (rotation > -1) { if (rotation != unit.transform.rotation.eulerAngles.z) { rotation = -2; } }
                }
                if (behavior == -1) { behavior = unit.behavior; }
                else if (behavior > -1 && behavior != unit.behavior) { behavior = -2; }
                if (formation == -1) { formation = unit.formation; }
                else if (formation > -1 && formation != unit.formation) { formation = -2; }
                if (unit.ability > 0)
                {
                    if (abilityCooldown == -1) { abilityCooldown = Mathf.Clamp(unit.abilityCooldownRemaining / unit.abilityCooldown, 0, 1); }
                    else if (abilityCooldown > -1 && abilityCooldown != Mathf.Clamp(unit.abilityCooldownRemaining / unit.abilityCooldown, 0, 1)) { abilityCooldown = -2; }
                }
            }
        }
        // Compares on the type scale. A mixed selection counts as type 1, which matches the first
        // option, so only choosing another entry triggers the rebuild.
        if ((type > -1 ? type : 1) != unitType.value + 1)
        {
            // The loop iterates a copy of the selected IDs, so any change to game.selectionList
            // while units are destroyed and replaced does not alter which IDs get processed.
            HashSet<int> changedUnits = new HashSet<int> { };
            foreach (int unitID in game.selectionList)
            {
                changedUnits.Add(unitID);
            }
            foreach (int unitID in changedUnits)
            {
                Unit unit = game.playerUnits[player, unitID];
                // Every field kept across the type change is read out first, because the unit is
                // destroyed below and its values can no longer be read afterwards.
                Vector3 centerPoint = unit.transform.position;
                Quaternion oldRotation = unit.transform.rotation;
                int starNum = unit.starNumber;
                int unitNum = unit.unitID;
                bool isInStarLane = unit.inStarLane;
                Vector3 centerPoint2 = unit.centerPoint;
                float oldHeading = unit.rotation;
                // Health is carried as a fraction, so the new type starts at the same share of its
                // own maximum.
                float healthFraction = unit.health / unit.healthMax;
                float weaponCooldown = unit.weaponCooldownRemaining;
                int targetType = unit.targetType;
                int targetUnit = unit.targetID;
                int targetOwner = unit.targetPlayer;
                Vector3 targetCoords = unit.targetCoords;
                Vector3 lastTargetPosition = unit.targetCoordsLastMove;
                float targetProximity = unit.targetProximity;
                bool targetSpecific = unit.targetSpecific;
                int refineryNumber = unit.refineryID;
                float oldMetal = unit.metal;
                bool shieldActive = unit.shieldActive;
                Vector2 velocity = unit.velocity;
                float stunTime = unit.stunTime;
                int oldBehavior = unit.behavior;
                int oldFormation = unit.formation;
                float abilityCooldownRemaining = unit.abilityCooldownRemaining;
                // The waypoints are copied into a separate list before the destroy step.
                List<Vector3> moveTargets = new List<Vector3> { };
                foreach (Vector3 target in unit.targetList)
                {
                    moveTargets.Add(target);
                }
                // The old unit is removed before its replacement is created in the same player
                // slot and unit ID.
                unit.DestroyUnit(false, false);
                // The dropdown index plus one gives the unit type, matching the option list built
                // in UpdateUnitDisplay.
                GameObject clone = Instantiate(game.prefabUnit[unitType.value + 1], centerPoint, oldRotation);
                Unit newUnit = clone.GetComponent<Unit>();
                newUnit.game = game;
                newUnit.player = player;
                newUnit.starNumber = starNum;
                newUnit.unitID = unitNum;
                newUnit.alive = true;
                newUnit.centerPoint = centerPoint2;
                newUnit.rotation = oldHeading;
                // For example, 30 of 60 health is 0.5; if the new type's maximum is 200, the
                // replacement starts at 100.
                newUnit.health = healthFraction * game.unitHealthMax[unitType.value + 1];
                newUnit.weaponCooldownRemaining = weaponCooldown;
                newUnit.targetType = targetType;
                newUnit.targetID = targetUnit;
                newUnit.targetPlayer = targetOwner;
                newUnit.targetCoords = targetCoords;
                newUnit.targetCoordsLastMove = lastTargetPosition;
                newUnit.inStarLane = isInStarLane;
                newUnit.targetProximity = targetProximity;
                newUnit.targetSpecific = targetSpecific;
                newUnit.refineryID = refineryNumber;
                newUnit.metal = oldMetal;
                newUnit.shieldActive = shieldActive;
                // Shields do not keep their fraction; the replacement always starts with the full
                // shield of its new type.
                newUnit.shieldHealth = game.unitShieldHealthMax[unitType.value + 1];
                newUnit.velocity = velocity;
                newUnit.stunTime = stunTime;
                foreach (Vector3 target in moveTargets)
                {
                    newUnit.targetList.Add(target);
                }
                // The transform is placed from the restored centerPoint and heading, overriding
                // the spawn position and rotation passed to Instantiate.
                newUnit.transform.position = newUnit.centerPoint;
                // The heading is in radians and is converted to degrees, then shifted by -90 for
                // the sprite's z angle: a heading of π/2 gives 90 − 90 = 0 degrees.
                newUnit.transform.eulerAngles = new Vector3(0, 0, (newUnit.rotation * 57.29578f) - 90);
                newUnit.behavior = oldBehavior;
                newUnit.formation = oldFormation;
                newUnit.abilityCooldownRemaining = abilityCooldownRemaining;
                // The new unit is entered into the shared tables under the old ID. It goes into
                // the star's inbound list if it was travelling a star lane, and into the star's
                // present list otherwise.
                game.playerUnitActive[player, unitNum] = true;
                game.playerUnits[player, unitNum] = newUnit;
                game.playerUnitCount[player]++;
                if (isInStarLane)
                {
                    game.starPlayerUnitsInbound[starNum, player].Add(unitNum);
                }
                else { game.starPlayerUnits[starNum, player].Add(unitNum); }
                // The loop runs to game.players inclusive, and every player other than the owner
                // gets one more enemy counted at that star.
                for (int i = 0; i <= game.players; i++)
                {
                    if (player != i)
                    {
                        if (isInStarLane) { game.starPlayerEnemiesInbound[starNum, i]++; }
                        else { game.starPlayerEnemies[starNum, i]++; }
                    }
                }
                // Command supply is charged at the star only for units inside the system, and uses
                // the new type's supply value.
                if (!isInStarLane) { game.starPlayerCommand[starNum, player] += game.unitSupply[newUnit.unitType]; }
                // The table slot now holds the new unit, so this line reads back the replacement,
                // not the destroyed original.
                unit = game.playerUnits[player, unitID];
                unit.AddSelectionBox();
                unit.UpdateStats();
                unit.unitSupply = game.unitSupply[newUnit.unitType];
            }
            // AI statistics are refreshed once, after all the replacements are done.
            game.gameAI.UpdateStats();
        }
        else if (player != unitPlayer.value)
        {
            // Ownership change: units with type 0 are skipped, and the IDs are collected so the
            // selection can follow the moved units.
            HashSet<int> changedUnits = new HashSet<int> { };
            foreach (int unitID in game.selectionList)
            {
                Unit unit = game.playerUnits[player, unitID];
                if (unit.unitType != 0)
                {
                    unit.UpdatePlayer(unitPlayer.value);
                    // The ID is read after UpdatePlayer, so the set records whatever ID each unit
                    // holds under its new owner.
                    changedUnits.Add(unit.unitID);
                }
            }
            if (changedUnits.Count > 0)
            {
                // The selection switches to the new owner and is refilled, because its IDs index
                // that player's row of game.playerUnits.
                game.selectionPlayer = unitPlayer.value;
                game.selectionList.Clear();
                foreach (int unitID in changedUnits) { game.selectionList.Add(unitID); }
            }

        }
        else if ((health > -1 ? health : 1) != unitHealth.value)
        {
            // The slider is read as a percentage and applied to each unit's own maximum; 40 on a
            // unit with a 250 maximum gives 100.
            foreach (int unitID in game.selectionList)
            {
                Unit unit = game.playerUnits[player, unitID];
                if (unit.unitType != 0)
                {
                    unit.health = (unitHealth.value / 100) * unit.healthMax;
                    if (unit.healthBar != null)
                    {
                        // At full health the bar is scaled to zero width. Otherwise its width is
                        // the health fraction, and its height is divided by the unit's world scale
                        // so it keeps the same on-screen height on larger units.
                        if (unit.health == unit.healthMax) { unit.healthBar.transform.localScale = new Vector3(0, 0, 1); }
                        else { unit.healthBar.transform.localScale = new Vector3(unit.health / unit.healthMax, 0.6f / unit.transform.lossyScale.y, 1); }
                    }
                }
            }
        }
        else if ((shield > -1 ? shield : 0) != unitShield.value)
        {
            foreach (int unitID in game.selectionList)
            {
                Unit unit = game.playerUnits[player, unitID];
                if (unit.shieldRadius > 0)
                {
                    // Only shielded units take the new percentage, and ManageShield runs right
                    // after so the shield's state follows the new health.
                    unit.shieldHealth = (unitShield.value / 100) * unit.shieldHealthMax;
                    unit.ManageShield();
                }
            }
        }
        else if ((rotation > -1 ? rotation : 0) != unitRotation.value)
        {
            foreach (int unitID in game.selectionList)
            {
                Unit unit = game.playerUnits[player, unitID];
                if (unit.unitType != 0)
                {
                    // Units in a star lane keep their heading, and one message is posted for each
                    // such unit.
                    if (unit.inStarLane)
                    {
                        AddMessage("Cannot change unit rotation when in star lane");
                    }
                    else
                    {
                        unit.transform.rotation = Quaternion.Euler(new Vector3(0, 0, unitRotation.value));
                        // The stored heading is derived from the new transform angle plus 90
                        // degrees, in radians, the inverse of the conversion used when units are
                        // rebuilt.
                        unit.rotation = ((unit.transform.eulerAngles.z + 90) * Mathf.Deg2Rad);
                        // The heading is wrapped into [-π, π); a slider value of 270 gives 360
                        // degrees, that is 2π, which wraps to 0.
                        if (unit.rotation < -Mathf.PI) { unit.rotation += (Mathf.PI * 2); }
                        else if (unit.rotation >= Mathf.PI) { unit.rotation -= (Mathf.PI * 2); }
                    }
                }
            }
        }
        else if ((behavior > -1 ? behavior : 0) != unitBehavior.value)
        {
            foreach (int unitID in game.selectionList)
            {
                Unit unit = game.playerUnits[player, unitID];
                if (unit.unitType != 0) { unit.behavior = unitBehavior.value; }
            }
        }
        else if ((formation > -1 ? formation : 0) != unitFormation.value)
        {
            foreach (int unitID in game.selectionList)
            {
                Unit unit = game.playerUnits[player, unitID];
                if (unit.unitType != 0) { unit.formation = unitFormation.value; }
            }
        }
        else if ((abilityCooldown > -1 ? 1 - abilityCooldown : 0) != unitAbilityCooldown.value)
        {
            foreach (int unitID in game.selectionList)
            {
                Unit unit = game.playerUnits[player, unitID];
                // The slider shows readiness, so it is turned back into remaining time: 0.75 on a
                // 12 s cooldown leaves 3 s. Units without an ability are skipped.
                if (unit.unitType != 0 && unit.ability > 0) { unit.abilityCooldownRemaining = (1 - unitAbilityCooldown.value) * unit.abilityCooldown; }
            }
        }
        // The panel is redrawn from the edited units, and the game's resource and display state is
        // refreshed.
        UpdateUnitDisplay();
        game.UpdateResourceDisplay();
        game.UpdateResources();
        game.UpdateDisplay();
    }
    /// <summary>
    /// Copies the debris entry at index i into the moon labels and sliders. Metal is rounded only
    /// in the label, and the slider gets the exact value.
    /// </summary>
    public void UpdateMoonDisplay()
    {
        Debris moon = game.debris[i];
        moonLabelID.text = "ID: " + moon.debriID;
        moonLabelOrbitDistance.text = "Orbit Distance: " + moon.orbitDistance;
        moonLabelOrbitSpeed.text = "Orbit Speed: " + moon.orbitSpeed;
        moonLabelRotationSpeed.text = "Rotation Speed: " + moon.rotationSpeed;
        moonLabelMetal.text = "Metal: " + Mathf.RoundToInt((float)moon.metal);
        moonLabelColorR.text = "Color R: " + moon.color.r;
        moonLabelColorG.text = "Color G: " + moon.color.g;
        moonLabelColorB.text = "Color B: " + moon.color.b;
        moonOrbitDistance.value = moon.orbitDistance;
        moonOrbitSpeed.value = moon.orbitSpeed;
        moonRotationSpeed.value = moon.rotationSpeed;
        moonMetal.value = (float)moon.metal;
        moonColorR.value = moon.color.r;
        moonColorG.value = moon.color.g;
        moonColorB.value = moon.color.b;
    }
    public void UpdateAsteroidDisplay()
    {
        // Copies the debris entry at index i into the asteroid controls.
        Debris asteroid = game.debris[i];
        asteroidLabelID.text = "ID: " + asteroid.debriID;
        asteroidLabelOrbitDistance.text = "Orbit Distance: " + asteroid.orbitDistance;
        asteroidLabelOrbitSpeed.text = "Orbit Speed: " + asteroid.orbitSpeed;
        asteroidLabelRotationSpeed.text = "Rotation Speed: " + asteroid.rotationSpeed;
        asteroidLabelMetal.text = "Metal: " + Mathf.RoundToInt((float)asteroid.metal);
        // When orbitType is 1, the distance slider's limit is the owning star's system size; for
        // any other orbitType it is 40. The limit is set before the value so the value is not
        // clamped to a stale maximum.
        asteroidOrbitDistance.maxValue = asteroid.orbitType == 1 ? game.stars[asteroid.starNumber].systemSize : 40;
        asteroidOrbitDistance.value = asteroid.orbitDistance;
        asteroidOrbitSpeed.value = asteroid.orbitSpeed;
        asteroidRotationSpeed.value = asteroid.rotationSpeed;
        asteroidMetal.value = (float)asteroid.metal;
    }
    /// <summary>
    /// Treats every selected debris index as one ring and summarises the ring. Ring ID, orbit type
    /// and star are taken from the last entry; speeds are the largest absolute values; metal is the
    /// average; distance and thickness come from the spread of orbit distances.
    /// </summary>
    public void UpdateRingDisplay()
    {
        int ring = 0, orbitType = 0, starNumber = -1;
        float orbitDistance = 0, orbitSpeed = 0, rotationSpeed = 0, metal = 0;
        int asteroids = 0;
        // distanceMin starts very large so the first entry replaces it. With an empty selection,
        // asteroids stays 0, so metal becomes 0/0, which is NaN in float arithmetic. orbitType
        // also stays 0 there, so the star table is never indexed with -1.
        float distanceMin = 100000000000, distanceMax = 0;
        foreach (int debriIndex in game.selectionList)
        {
            Debris asteroid = game.debris[debriIndex];
            ring = asteroid.ring;
            orbitType = asteroid.orbitType;
            starNumber = asteroid.starNumber;
            // This running sum is overwritten below by the midpoint of the closest and farthest
            // orbits, so it never reaches the display.
            orbitDistance += asteroid.orbitDistance;
            if (Mathf.Abs(asteroid.orbitSpeed) > orbitSpeed) { orbitSpeed = Mathf.Abs(asteroid.orbitSpeed); }
            if (Mathf.Abs(asteroid.rotationSpeed) > rotationSpeed) { rotationSpeed = Mathf.Abs(asteroid.rotationSpeed); }
            metal += (float)asteroid.metal;
            asteroids++;
            if (asteroid.orbitDistance < distanceMin) { distanceMin = asteroid.orbitDistance; }
            if (asteroid.orbitDistance > distanceMax) { distanceMax = asteroid.orbitDistance; }
        }
        // For orbit distances 10, 12 and 14, the midpoint is 12 and the thickness works out to 2,
        // half the span.
        orbitDistance = (distanceMax + distanceMin) / 2;
        metal /= asteroids;
        float thickness = 0;
        // Both sides of the midpoint are equal by construction, so the thickness is half of max
        // minus min, and 0 for a single asteroid.
        if (orbitDistance - distanceMin > thickness) { thickness = orbitDistance - distanceMin; }
        if (distanceMax - orbitDistance > thickness) { thickness = distanceMax - orbitDistance; }
        ringLabelID.text = "Ring ID: " + ring;
        ringLabelOrbitDistance.text = "Orbit Distance: " + orbitDistance;
        ringLabelOrbitSpeed.text = "Orbit Speed: " + orbitSpeed;
        ringLabelRotationSpeed.text = "Rotation Speed: " + rotationSpeed;
        ringLabelMetal.text = "Metal: " + Mathf.RoundToInt(metal);
        ringLabelAsteroids.text = "Asteroids: " + asteroids;
        ringLabelThickness.text = "Thickness: " + thickness;
        // The orbit distance limit follows the same rule as for a single asteroid.
        ringOrbitDistance.maxValue = orbitType == 1 ? game.stars[starNumber].systemSize : 40;
        ringOrbitDistance.value = orbitDistance;
        ringOrbitSpeed.value = orbitSpeed;
        ringRotationSpeed.value = rotationSpeed;
        // Each maximum is set before its value, so the value is not clamped to the last ring's.
        ringMetal.maxValue = orbitType == 1 ? 25000 : 5000;
        ringMetal.value = metal;
        ringAsteroids.maxValue = orbitType == 1 ? 1000 : 200;
        ringAsteroids.value = asteroids;
        ringThickness.value = thickness;
    }
    /// <summary>
    /// Copies the debris entry at index i into the drift velocity, rotation and metal controls.
    /// </summary>
    public void UpdateDebrisDisplay()
    {
        Debris debris = game.debris[i];
        debrisLabelID.text = "ID: " + debris.debriID;
        debrisLabelVelocityX.text = "Velocity X: " + debris.driftX;
        debrisLabelVelocityY.text = "Velocity Y: " + debris.driftY;
        debrisLabelRotationSpeed.text = "Rotation Speed: " + debris.rotationSpeed;
        debrisLabelMetal.text = "Metal: " + Mathf.RoundToInt((float)debris.metal);
        debrisVelocityX.value = debris.driftX;
        debrisVelocityY.value = debris.driftY;
        debrisRotationSpeed.value = debris.rotationSpeed;
        debrisMetal.value = (float)debris.metal;
    }
    public void UpdatePlayerDisplay()
    {
        // The player index is captured here because the loops below declare their own local i.
        int playerSelect = i;
        // Index 1 is labelled as the human player, and each later index n as AI n − 1, so index 3
        // reads "AI 2".
        playerLabelDisplay.text = playerSelect == 1 ? "Player" : "AI " + (playerSelect - 1).ToString();
        playerLabelBaseMetalStorage.text = "Base Metal Storage: " + game.playerMetalStorageStart[playerSelect].ToString();
        playerLabelMetal.text = "Metal: " + Mathf.FloorToInt(game.playerMetal[playerSelect]).ToString();
        playerLabelBaseResearchStorage.text = "Base Research Storage: " + game.playerResearchStorageStart[playerSelect].ToString();
        playerLabelResearch.text = "Research: " + Mathf.FloorToInt(game.playerResearch[playerSelect]).ToString();
        playerLabelBaseCommand.text = "Base Command: " + game.playerSupplyMaxStart[playerSelect].ToString();
        // This writes to game state: the AI timer is capped at its frequency before display, so
        // the remaining-time slider never starts above its maximum.
        if (game.playerAITime[playerSelect] > game.playerAITimeMax[playerSelect]) { game.playerAITime[playerSelect] = game.playerAITimeMax[playerSelect]; }
        playerLabelProcessingFrequency.text = "Processing Frequency: " + Mathf.FloorToInt(game.playerAITimeMax[playerSelect]).ToString() + "s";
        playerLabelProcessingTimeRemaining.text = "Time Remaining: " + Mathf.FloorToInt(game.playerAITime[playerSelect]).ToString() + "s";
        playerLabelAggressiveness.text = "Aggressiveness: " + game.playerAIAggressiveness[playerSelect].ToString() + "%";
        playerLabelSystemAttackDistance.text = "System Attack Distance: " + game.playerAIMaxSystemDistance[playerSelect].ToString();
        playerLabelStrengthRatio.text = "Strength Ratio: " + Mathf.FloorToInt(game.playerAIStrengthRatio[playerSelect] * 100).ToString() + "%";
        playerLabelAbilityCheckChance.text = "Ability Check Chance: " + game.playerAIAbilityCheck[playerSelect].ToString() + "%";
        playerLabelAbilityUsageChance.text = "Ability Usage Chance: " + game.playerAIAbilityChance[playerSelect].ToString() + "%";
        playerLabelColorR.text = "Color R: " + Mathf.FloorToInt(game.color[playerSelect].r * 255).ToString();
        playerLabelColorG.text = "Color G: " + Mathf.FloorToInt(game.color[playerSelect].g * 255).ToString();
        playerLabelColorB.text = "Color B: " + Mathf.FloorToInt(game.color[playerSelect].b * 255).ToString();
        // The base storage sliders count in steps: a metal base of 2500 shows as 5 (units of 500),
        // and a research base of 100 shows as 4 (units of 25).
        playerBaseMetalStorage.value = game.playerMetalStorageStart[playerSelect] / 500;
        // The cap grows with upgrade 7: 1000 × (1 + 2 × 0.1) = 1200. Each cap is set before its
        // value, so the value is not clamped to the last player's cap.
        playerMetal.maxValue = game.playerMetalStorage[playerSelect] * (1 + game.upgradeLevel[(int)GameController.upgradeName.storage, playerSelect] * game.upgradeBenefit[(int)GameController.upgradeName.storage]);
        playerMetal.value = game.playerMetal[playerSelect];
        playerBaseResearchStorage.value = game.playerResearchStorageStart[playerSelect] / 25;
        // The research cap grows with upgrade 9 in the same way that the metal cap grows with the
        // storage upgrade above.
        playerResearch.maxValue = game.playerResearchStorage[playerSelect] * (1 + game.upgradeLevel[9, playerSelect] * game.upgradeBenefit[9]);
        playerResearch.value = game.playerResearch[playerSelect];
        playerBaseCommand.value = game.playerSupplyMaxStart[playerSelect];
        // Build priorities are read from columns 1 to 5 of the player's row; column 0 is not
        // shown.
        playerRelayModules.value = game.playerBuildPriority[playerSelect, 1];
        playerRefineryModules.value = game.playerBuildPriority[playerSelect, 2];
        playerFactoryModules.value = game.playerBuildPriority[playerSelect, 3];
        playerResearchModules.value = game.playerBuildPriority[playerSelect, 4];
        playerTurretModules.value = game.playerBuildPriority[playerSelect, 5];
        playerProcessingFrequency.value = game.playerAITimeMax[playerSelect];
        playerProcessingTimeRemaining.maxValue = game.playerAITimeMax[playerSelect];
        playerProcessingTimeRemaining.value = game.playerAITime[playerSelect];
        playerAggressiveness.value = game.playerAIAggressiveness[playerSelect];
        playerSystemAttackDistance.value = game.playerAIMaxSystemDistance[playerSelect];
        playerStrengthRatio.value = game.playerAIStrengthRatio[playerSelect];
        playerAbilityCheckChance.value = game.playerAIAbilityCheck[playerSelect];
        playerAbilityUsageChance.value = game.playerAIAbilityChance[playerSelect];
        // Upgrade rows 1 to 15 show the current and maximum level for this player.
        for (int i = 1; i <= 15; i++)
        {
            playerUpgradeLevel[i].text = game.upgradeLevel[i, playerSelect].ToString();
            playerUpgradeMax[i].text = game.upgradeMaxLevel[i, playerSelect].ToString();
        }
        // Colors are stored as 0..1 and shown as 0..255, so 0.5 shows as 127.5 on the slider and
        // 127 in the label.
        playerColorR.value = game.color[playerSelect].r * 255;
        playerColorG.value = game.color[playerSelect].g * 255;
        playerColorB.value = game.color[playerSelect].b * 255;
        // There are twenty unit toggle rows. The first game.units rows show each unit type's
        // plural name and whether this player may build it, and the rest are hidden.
        for (int i = 0; i < 20; i++)
        {
            if (i < game.units)
            {
                playerLabelUnit[i].text = game.unitName[i] + "s";
                playerUnit[i].isOn = game.unitBuildable[playerSelect, i];
                playerLabelUnit[i].gameObject.SetActive(true);
                playerUnit[i].gameObject.SetActive(true);
            }
            else
            {
                playerLabelUnit[i].gameObject.SetActive(false);
                playerUnit[i].gameObject.SetActive(false);
            }
        }
    }
    /// <summary>
    /// Runs every check to the end without stopping at the first failure. Each failure overwrites
    /// the message, so only the last one found is returned and posted, and an empty string means no
    /// rule was broken.
    /// </summary>
    public string CheckValidity()
    {
        string message = string.Empty;
        for (int i = 0; i < game.starCount; i++)
        {
            // check if star systems are too close
            for (int j = 0; j < game.starCount; j++)
            {
                if (i != j)
                {
                    // Squared lengths are compared so no square root is needed. Systems of size 20
                    // and 30 with a spacing of 10 need their centres at least 60 apart, that is
                    // 3600 squared. Each pair is tested in both orders.
                    if ((game.stars[i].centerPoint2 - game.stars[j].centerPoint2).sqrMagnitude < Mathf.Pow((game.stars[i].systemSize + game.stars[j].systemSize + systemSpacing), 2))
                    {
                        message = "Star system '" + game.stars[i].starName + "' is too close to star system '" + game.stars[j].starName + "'";
                    }
                }
            }
            //check if star system is inside valid boundary
            if (game.stars[i].centerPoint.x + game.stars[i].systemSize > game.sizeX || game.stars[i].centerPoint.x - game.stars[i].systemSize < 0 || game.stars[i].centerPoint.y + game.stars[i].systemSize > game.sizeY || game.stars[i].centerPoint.y - game.stars[i].systemSize < 0)
            {
                // Reached when the square of side twice the system size, centred on the star,
                // sticks out past any edge of the map rectangle from 0 to sizeX by 0 to sizeY.
                message = "Star system '" + game.stars[i].starName + "' would be outside the map boundary";
            }
            //check if changing star system position would put a star lane inside a system
            for (int j = 0; j < 10; j++)
            {
                // Each star has up to ten lane slots. Slot value -1 marks an empty slot, and a
                // lane pointing back to the star itself is ignored.
                int targetStar = game.starLanePaths[i, j];
                if (targetStar != -1 && i != targetStar)
                {
                    if (!game.mapGenerator.StarsCanConnect(i, targetStar, true))
                    {
                        message = "Changing Star system would cause a star lane to go through a star system";
                    }
                }
            }
        }
        for (int i = 0; i < game.planetCount; i++)
        {
            // check that all planets are within a star system and not near a boundary
            if (Vector2.Distance(game.stars[game.planets[i].starNumber].centerPoint2, game.planets[i].centerPoint2) + game.planets[i].planetRadius + planetSpacing > game.stars[game.planets[i].starNumber].systemSize)
            {
                // Reached when the planet's distance from its star, plus its radius and
                // planetSpacing, exceeds the system size, meaning the planet sits too near the
                // border.
                message = "Planet " + i + " would be too close to the system border of '" + game.stars[game.planets[i].starNumber].starName + "'";
            }
        }
        // check that all player ships are within a star system and not near a boundary
        for (int i = 0; i <= game.players; i++)
        {
            for (int j = 0; j < game.unitMax; j++)
            {
                // Only active units that are inside a system are checked; units travelling a star
                // lane have no border to break.
                if (game.playerUnitActive[i, j] && !game.playerUnits[i, j].inStarLane)
                {
                    // A unit's allowed margin is a third of its selection box padding minus 1, so
                    // a padding of 9 lets the unit sit up to 2 units closer to the border.
                    if (Vector2.Distance(game.stars[game.playerUnits[i, j].starNumber].centerPoint2, game.playerUnits[i, j].centerPoint2) + game.playerUnits[i, j].selectionBoxPadding / 3 - 1 > game.stars[game.playerUnits[i, j].starNumber].systemSize)
                    {
                        message = "Player " + i + " " + game.unitName[game.playerUnits[i, j].unitType] + " ship would be to close to the system border of '" + game.stars[game.playerUnits[i, j].starNumber].starName + "'";
                    }
                }
            }
        }
        //check that all debris is within the system boundary
        for (int i = 0; i < game.maxDebris; i++)
        {
            if (game.debriActive[i])
            {
                // Debris and tech capsules get a tolerance of 1, so they may sit up to 1 unit
                // outside the system size before failing.
                if (Vector2.Distance(game.stars[game.debris[i].starNumber].centerPoint2, game.debris[i].centerPoint2) - 1 > game.stars[game.debris[i].starNumber].systemSize)
                {
                    message = game.debrisName[game.debris[i].debriType] + " would be to close to the system border of '" + game.stars[game.debris[i].starNumber].starName + "'";
                }
            }
        }
        //check that all tech capsules are within the system boundary
        foreach (TechCapsule capsule in game.techCapsules)
        {
            if (Vector2.Distance(game.stars[capsule.starNumber].centerPoint2, capsule.centerPoint2) - 1 > game.stars[capsule.starNumber].systemSize)
            {
                message = "Tech Capsule would be to close to the system border of '" + game.stars[capsule.starNumber].starName + "'";
            }
        }
        // A failure is also posted through AddMessage, so callers get both the message and the
        // returned text.
        if (message != string.Empty) { AddMessage(message); }
        return message;
    }
}
