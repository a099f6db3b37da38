/*
 * Runs the editor's edit actions for the panel. Destructive actions go through a yes/no prompt:
 * each Destroy method first calls ShowVerification with a type string, and SetVerification later
 * matches that exact string and calls the method again with verified true. Entering edit mode
 * reveals hidden planets and capsules and adds a map border. Leaving edit mode hides them again
 * and copies every active debris into the game's p-prefixed parallel arrays. Other methods change
 * star ownership, place moons and asteroid rings, move modules between planet slots, spawn
 * harvesters and modules, shift selected units, and fill the event dropdown.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public partial class PanelEditor : MonoBehaviour
{
    public void DestroyModule(bool verified)
    {
        game.PreventSelection();
        if (verified)
        {
            // The index is read from i when the confirmed call arrives, not when the prompt was
            // shown, so i must still hold the intended value between the two calls.
            int moduleChosen = i;
            // An inactive slot is skipped, but the stats and display refresh below still run
            // either way.
            if (game.moduleActive[moduleChosen])
                game.modules[moduleChosen].DestroyModule(true, false);
            game.gameAI.UpdateStats();
            game.UpdateResourceDisplay();
            game.UpdateDisplay();
        }
        else
        {
            ShowVerification("Destroy Module", "Are you sure you want to delete this module?", "Yes", "Cancel");
        }
    }

    public void DestroySolarModule(bool verified)
    {
        game.PreventSelection();
        if (verified)
        {
            int starChosen = i;
            // The star's modules value is compared with zero as a count; at zero there is no solar
            // module to remove. Unlike DestroyModule, nothing is refreshed afterwards.
            if (game.stars[starChosen].modules > 0)
                game.stars[starChosen].solarModule.DestroyModule(true, false);
        }
        else
        {
            ShowVerification("Destroy Solar Module", "Are you sure you want to delete this module?", "Yes", "Cancel");
        }
    }

    public void DestroyUnit(bool verified)
    {
        game.PreventSelection();
        if (verified)
        {
            // Both indices are taken from i and ip at confirm time; unit arrays are indexed
            // [player, unit].
            int unitChosen = i, p = ip;
            if (game.playerUnitActive[p, unitChosen])
                game.playerUnits[p, unitChosen].DestroyUnit(true, false);
            game.gameAI.UpdateStats();
            game.UpdateResourceDisplay();
            game.UpdateDisplay();
        }
        else
        {
            ShowVerification("Destroy Unit", "Are you sure you want to delete this unit?", "Yes", "Cancel");
        }
    }

    public void DestroyUnits(bool verified)
    {
        game.PreventSelection();
        if (verified)
        {
            int p = game.selectionPlayer;
            HashSet<int> selectionList = new HashSet<int>(); // quick safeguard to make sure each selection only occurs once
            foreach (int u in game.selectionList)
                selectionList.Add(u);
            // Iterating the copy means changes to game.selectionList during the destroys cannot
            // affect this loop. There is no playerUnitActive check here, unlike DestroyUnit.
            foreach (int unitChosen in selectionList)
                game.playerUnits[p, unitChosen].DestroyUnit(true, false);    
            game.gameAI.UpdateStats();
            game.UpdateResourceDisplay();
            game.UpdateDisplay();
        }
        else
        {
            ShowVerification("Destroy Units", "Are you sure you want to delete selected units?", "Yes", "Cancel");
        }
    }

    /// <summary>
    /// Runs at once with no prompt. Units in a star lane keep their orders; each one calls
    /// AddMessage, which overwrites the text, so only one message shows however many are skipped.
    /// </summary>
    public void ClearCommands()
    {
        foreach (int u in game.selectionList)
        {
            Unit unit = game.playerUnits[game.selectionPlayer, u];
            if (unit.inStarLane)
                AddMessage("Cannot remove commands for units in a star lane");
            else
            {
                unit.targetType = 0;
                unit.targetList.Clear();
                // The new target is the unit's own current center, with z carrying its star
                // number, so the unit has nowhere left to go.
                unit.targetCoordsLastMove = new Vector3(unit.centerPoint.x, unit.centerPoint.y, unit.starNumber);
                unit.targetCoords = unit.targetCoordsLastMove;
                unit.targetSpecific = false;
            }
        }
    }

    public void DestroyDebris(bool verified)
    {
        game.PreventSelection();
        if (verified)
        {
            int debriChosen = i;
            if (game.debriActive[debriChosen])
                game.debris[debriChosen].DestroyDebri();
        }
        else
        {
            // The prompt names the object by debriType: 0 gives "Asteroid", 1 gives "Moon", any
            // other value gives "Debris".
            ShowVerification("Destroy Debris", "Are you sure you want to delete this " + (game.debris[i].debriType == 0 ? "Asteroid" : game.debris[i].debriType == 1 ? "Moon" : "Debris") + "?", "Yes", "Cancel");
        }
    }

    public void DestroyTech(bool verified)
    {
        game.PreventSelection();
        if (verified)
        {
            // Destroy on the GameObject is deferred by Unity to the end of the frame, while the
            // list entry is removed at once.
            Destroy(game.techCapsules[i].gameObject);
            game.techCapsules.RemoveAt(i);
            // Decrements every capsule whose techID is at or above the removed index, which keeps
            // techIDs equal to list positions if they matched before. Example: removing index 2 of
            // five capsules turns ids 3 and 4 into 2 and 3.
            foreach (TechCapsule tc in game.techCapsules)
                if (tc.techID >= i)
                    tc.techID--;
        }
        else
        {
            ShowVerification("Destroy Tech", "Are you sure you want to delete this tech capsule?", "Yes", "Cancel");
        }
    }

    public void DestroyProjectiles(bool verified)
    {
        game.PreventSelection();
        if (verified)
        {
            // The set drops duplicate entries so each projectile is destroyed once, and the loop
            // no longer enumerates game.selectedProjectiles itself.
            HashSet<Projectile> projectiles = new HashSet<Projectile>();
            foreach (Projectile p in game.selectedProjectiles)
                projectiles.Add(p);
            foreach (Projectile p in projectiles)
                p.DestroyProjectile(false);
        }
        else
        {
            ShowVerification("Destroy Projectiles", "Are you sure you want to delete the selected projectiles?", "Yes", "Cancel");
        }
    }

    public void DestroyRing(bool verified)
    {
        game.PreventSelection();
        if (verified)
        {
            // Same copy-then-iterate pattern as DestroyUnits, but each entry is checked against
            // debriActive before DestroyDebri.
            HashSet<int> selectionList = new HashSet<int>();
            foreach (int u in game.selectionList)
                selectionList.Add(u);
            foreach (int debriChosen in selectionList)
                if (game.debriActive[debriChosen])
                    game.debris[debriChosen].DestroyDebri();
        }
        else
        {
            ShowVerification("Destroy Ring", "Are you sure you want to delete this asteroid ring?", "Yes", "Cancel");
        }
    }

    /// <summary>
    /// Ignores the selection: it scans the scene by tag and filters on starNumber equal to i.
    /// Unity's FindGameObjectsWithTag returns active objects only.
    /// </summary>
    public void DestroyProjectilesInStar(bool verified)
    {
        game.PreventSelection();
        if (verified)
        {
            int s = i;
            GameObject[] ps = GameObject.FindGameObjectsWithTag("Projectile");
            foreach (GameObject p in ps)
            {
                Projectile pc = p.GetComponent<Projectile>();
                if (pc != null && pc.starNumber == s)
                    pc.DestroyProjectile(false);
            }
            GameObject[] us = GameObject.FindGameObjectsWithTag("Unit");
            foreach (GameObject u in us)
            {
                Unit uc = u.GetComponent<Unit>();
                // Only units already flagged dead in this star are removed, using a plain Destroy
                // on the object rather than DestroyUnit.
                if (uc.starNumber == s && uc.dead)
                    Destroy(uc.gameObject);
            }
        }
        else
        {
            ShowVerification("Destroy Projectiles In Star", "Are you sure you want to all projectiles in this star system?", "Yes", "Cancel");
        }
    }

    /// <summary>
    /// The destroy methods re-enter through here with verified true. verificationType is set first
    /// because SetVerification dispatches on it, even when editorVerifyActions is off and the panel
    /// of a Yes prompt is skipped so the action runs at once. Warnings and errors are still shown.
    /// </summary>
    public void ShowVerification(string type, string text, string yesText, string noText)
    {
        verificationType = type;
        // The yes text must be exactly "Yes" to skip the panel; ExitEditMode's warning passes
        // "Ok", so it is always shown.
        if (!game.editorVerifyActions && yesText == "Yes")
        {
            SetVerification("Yes");
            return;
        }
        // The panel stays up until a button calls SetVerification with the response string.
        verificationPanel.SetActive(true);
        verificationText.text = text;
        verificationYes.text = yesText;
        verificationNo.text = noText;
    }

    /// <summary>
    /// The panel is hidden for any answer, but only "Yes" runs an action. Matching on
    /// verificationType is exact and case-sensitive; a type not listed here, such as "Warning",
    /// just closes the panel.
    /// </summary>
    public void SetVerification(string response)
    {
        verificationPanel.SetActive(false);
        if (response == "Yes")
        {
            if (verificationType == "Destroy Star")
                DestroyStar(true);
            if (verificationType == "Destroy Planet")
                DestroyPlanet(true);
            if (verificationType == "Destroy Module")
                DestroyModule(true);
            if (verificationType == "Destroy Solar Module")
                DestroySolarModule(true);
            if (verificationType == "Destroy Debris")
                DestroyDebris(true);
            if (verificationType == "Destroy Tech")
                DestroyTech(true);
            if (verificationType == "Destroy Projectiles")
                DestroyProjectiles(true);
            if (verificationType == "Destroy Projectiles In Star")
                DestroyProjectilesInStar(true);
            if (verificationType == "Destroy Ring")
                DestroyRing(true);
            if (verificationType == "Destroy Unit")
                DestroyUnit(true);
            if (verificationType == "Destroy Units")
                DestroyUnits(true);

            if (verificationType == "Remove Event")
                RemoveEvent(true);
            // "Remove Trigger" and "Remove Action" both lead to RemoveElement.
            if (verificationType == "Remove Trigger")
                RemoveElement(true);
            if (verificationType == "Remove Action")
                RemoveElement(true);
            if (verificationType == "Reset Events")
                ResetEvents(true);
            if (verificationType == "Reset Objectives")
                ResetObjectives(true);

            if (verificationType == "Delete All Asteroids")
                DeleteAllAsteroids(true);
            if (verificationType == "Delete All Moons")
                DeleteAllMoons(true);
            if (verificationType == "Delete All Debris")
                DeleteAllDebris(true);
            if (verificationType == "Clear Mines")
                ClearMines(true);
        }
    }

    public void UpdateStarLanes()
    {
        // Rebuilds every star lane in the scene. zoomChanged is raised first so the camera side
        // treats the view as changed.
        game.cameraController.zoomChanged = true;
        GameObject[] lanes = GameObject.FindGameObjectsWithTag("StarLane");
        foreach (GameObject l in lanes)
        {
            StarLane s = l.GetComponent<StarLane>();
            s.transform.rotation = Quaternion.Euler(Vector3.zero); // sets to 0 because Wormhole update actions are different in editor
            // DestroyImmediate removes the old wormholes before Start runs again in this same
            // call; a deferred Destroy would leave them alive until the end of the frame.
            DestroyImmediate(s.wormhole1);
            DestroyImmediate(s.wormhole2);
            s.Start();
            s.UpdateDisplay();
        }
    }

    public void AddMessage(string text)
    {
        // A later call before the timer runs out replaces the text and restarts the five-second
        // timer.
        errorTimer = 5.0f;
        errorText.text = text;
    }

    public void StartEditMode()
    {
        game.panelEditButtonText.text = "Play";
        // Calls Show on each of the research, autobuild and menu panels that is currently shown,
        // then pauses the game before editMode is set.
        if (game.panelResearchShown)
            game.panelMenu.ShowResearch();
        if (game.panelAutobuildShown)
            game.panelMenu.ShowAutobuild();
        if (game.panelMenuShown)
            game.panelMenu.ShowMenu();
        game.panelMenu.SetPause(true);
        game.editMode = true;
        gameObject.SetActive(true);
        editorPage = -1;

        game.gameOver = false;
        game.panelGameOver.gameObject.SetActive(false);

        // Destroyed planets and all tech capsules, collected ones included, are made visible so
        // they can be edited; ExitEditMode hides them again.
        for (int g = 0; g < game.planetCount; g++)
            if (game.planets[g].destroyed)
                game.planets[g].gameObject.SetActive(true);
        foreach (TechCapsule tc in game.techCapsules)
            tc.gameObject.SetActive(true);

        // A new border is instantiated on every entry and destroyed in ExitEditMode. It is
        // centered on the map's midpoint, and its size is the map size divided by gameUnitToPixel:
        // a 1000 x 800 map with gameUnitToPixel 2 gives 500 x 400.
        mapBorder = Instantiate(mapBorderPrefab);
        mapBorder.transform.SetParent(game.canvasStarNames.transform);
        mapBorderRectTransform = mapBorder.GetComponent<RectTransform>();
        mapBorderRectTransform.transform.position = game.cameraController.WorldToScreenPoint(new Vector3(game.sizeX, game.sizeY, 0) / 2);
        mapBorderRectTransform.sizeDelta = new Vector2(game.sizeX, game.sizeY) / game.cameraController.gameUnitToPixel;
    }

    public void ExitEditMode()
    {
        // With no stars the method stops here and the editor stays open.
        if (game.starCount == 0)
        {
            ShowVerification("Warning", "This function is not available in a map with no stars", "Ok", "Cancel");
            return;
        }

        game.panelEditButtonText.text = "Edit";
        game.editMode = false;
        // Play resumes paused or running according to persistData.pauseAtStart.
        game.panelMenu.SetPause(game.persistData.pauseAtStart);
        panelEvents.SetActive(false);

        for (int g = 0; g < game.planetCount; g++)
        {
            if (game.planets[g].destroyed)
                game.planets[g].gameObject.SetActive(false);
            // A destroyed planet in a type-2 selection is dropped from the list and its selection
            // box destroyed, because the planet is about to be hidden.
            if (game.selectionType == 2 && game.selectionList.Contains(g) && game.planets[g].destroyed)
            {
                game.selectionList.Remove(g);
                Destroy(game.planets[g].selectionBox.gameObject);
            }
        }
        foreach (TechCapsule tc in game.techCapsules)
        {
            // Equivalent to SetActive(!tc.collected); collected capsules in a type-11 selection
            // are also deselected.
            tc.gameObject.SetActive(tc.collected ? false : true);
            if (game.selectionType == 11 && game.selectionList.Contains(tc.techID) && tc.collected)
            {
                game.selectionList.Remove(tc.techID);
                Destroy(tc.selectionBox.gameObject);
            }
        }

        // create new debri lists
        int maxDebri = 0;
        // The loop counter is the field i, not a local, so after this method returns i equals
        // game.maxDebris.
        for (i = 0; i < game.maxDebris; i++)
            if (game.debriActive[i])
                maxDebri++;

        // end game
        game.gameOver = false;
        game.panelGameOver.gameObject.SetActive(false);

        // Each array is sized to the active debris count and filled densely in slot order, so slot
        // numbers are not kept. Example: active slots 0, 3 and 7 give arrays of length 3 holding
        // them at 0, 1 and 2.
        game.pDebriType = new int[maxDebri];
        game.pDebriStarNumber = new int[maxDebri];
        game.pDebriOrbitType = new int[maxDebri];
        game.pDebriOrbitObjectID = new int[maxDebri];
        game.pDebriOrbitDistance = new float[maxDebri];
        game.pDebriOrbitSpeed = new float[maxDebri];
        game.pDebriOrbitRotation = new float[maxDebri];
        game.pDebriRotationSpeed = new float[maxDebri];
        game.pDebriPosition = new Vector3[maxDebri];
        game.pDebriDriftX = new float[maxDebri];
        game.pDebriDriftY = new float[maxDebri];
        game.pDebriMetal = new float[maxDebri];
        game.pDebriTime = new float[maxDebri];
        game.pDebriRing = new int[maxDebri];
        game.pDebriColor = new Color[maxDebri];

        int p = 0;
        for (i = 0; i < game.maxDebris; i++)
            if (game.debriActive[i])
            {
                game.pDebriType[p] = game.debris[i].debriType;
                game.pDebriStarNumber[p] = game.debris[i].starNumber;
                game.pDebriOrbitType[p] = game.debris[i].orbitType;
                game.pDebriOrbitObjectID[p] = game.debris[i].orbitObjectID;
                game.pDebriOrbitDistance[p] = game.debris[i].orbitDistance;
                game.pDebriOrbitSpeed[p] = game.debris[i].orbitSpeed;
                game.pDebriOrbitRotation[p] = game.debris[i].orbitRotation;
                game.pDebriRotationSpeed[p] = game.debris[i].rotationSpeed;
                game.pDebriPosition[p] = game.debris[i].transform.position;
                game.pDebriDriftX[p] = game.debris[i].driftX;
                game.pDebriDriftY[p] = game.debris[i].driftY;
                // metal is cast to float for storage.
                game.pDebriMetal[p] = (float)game.debris[i].metal;
                game.pDebriTime[p] = game.debris[i].time;
                game.pDebriRing[p] = game.debris[i].ring;
                game.pDebriColor[p] = game.debris[i].color;
                p++;
            }

        gameObject.SetActive(false);
        if (mapBorder != null)
            Destroy(mapBorder);
    }

    /// <summary>
    /// Applies a new owner already written to stars[s].player; oldP is the previous owner, whose
    /// units at this star are handed over.
    /// </summary>
    public void UpdateStarPlayer(int s, int oldP)
    {
        // set player
        int p = game.stars[s].player;
        game.selectionPlayer = p;
        // alertRingTime is set to -1 before UpdateOwner runs.
        game.stars[s].alertRingTime = -1;
        game.stars[s].UpdateOwner();

        // update buildings
        foreach (int o in game.starPlanetsList[s])
            for (int g = game.planets[o].moduleIndexStart; g <= game.planets[o].moduleIndexEnd; g++)
                if (game.moduleActive[g])
                {
                    // Stats are removed while the old player is still set and added back after the
                    // change, so the totals move from oldP to p.
                    game.modules[g].RemoveModuleStats();
                    game.modules[g].player = p;
                    game.modules[g].UpdateColor();
                    game.modules[g].AddModuleStats();
                    // Shields exist only when shieldRadius is above zero, and only then are they
                    // recolored.
                    if (game.modules[g].shieldRadius > 0)
                        game.modules[g].shield.GetComponent<Renderer>().material.color = game.color[p];
                }

        if (game.stars[s].modules > 0)
        {
            game.stars[s].solarModule.RemoveModuleStats();
            game.stars[s].solarModule.player = p;
            game.stars[s].solarModule.UpdateColor();
            game.stars[s].solarModule.AddModuleStats();
            if (game.stars[s].solarModule.shieldRadius > 0)
                game.stars[s].solarModule.shield.GetComponent<Renderer>().material.color = game.color[p];
        }

        // update units
        HashSet<int> units = new HashSet<int>();
        foreach (int u in game.starPlayerUnits[s, oldP])
            if (game.playerUnitActive[oldP, u])
            {
                Unit unit = game.playerUnits[oldP, u];
                if (unit.unitType == 0)
                    units.Add(u);
            }
        foreach (int u in units)
            game.playerUnits[oldP, u].UpdatePlayer(p);

        game.gameAI.UpdateStats();
        game.UpdateResourceDisplay();
        game.UpdateDisplay();
    }

    public void SetPage(int p)
    {
        // The tab slot is the page number divided by ten and rounded down, and it stores the full
        // page number: page 23 is stored in editorTab[2].
        editorTab[Mathf.FloorToInt(p / 10.0f)] = p;
    }

    public void AddMoon()
    {
        // Orbit band for the moon is from half a spacing to two spacings beyond the planet
        // surface.
        float distMin = game.planets[i].planetRadius + planetSpacing * 0.5f;
        float distMax = game.planets[i].planetRadius + planetSpacing * 2;

        float planetDistCenter = Vector2.Distance(game.stars[game.planets[i].starNumber].centerPoint2, game.planets[i].centerPoint2);

        // The upper bound is clamped to stay half a spacing clear of the star surface and of the
        // system edge. Example: planetRadius 10, spacing 20, planet 60 from a star of radius 30
        // gives min 20, max 50 clamped to 20, which still passes because only min > max fails.
        distMax = Mathf.Clamp(distMax, 0, planetDistCenter - game.stars[game.planets[i].starNumber].starRadius - planetSpacing * 0.5f);
        distMax = Mathf.Clamp(distMax, 0, game.stars[game.planets[i].starNumber].systemSize - planetDistCenter - planetSpacing * 0.5f);

        if (distMin > distMax)
        {
            AddMessage("Valid placement location not found: adding a moon would place it to close to the planet, star, or system border");
            return;
        }

        float distRand = UnityEngine.Random.Range(distMin, distMax);
        // Creates debri type 1 with orbit type 2 around planet i, a random phase in 0 to 2π and
        // ring -1.
        CreateDebri(1, game.planets[i].starNumber, 2, i, distRand, UnityEngine.Random.Range(-1f, 1f) * 0.025f, UnityEngine.Random.Range(0, 2 * Mathf.PI), UnityEngine.Random.Range(game.mapGenerator.planetRotationSpeedMin, game.mapGenerator.planetRotationSpeedMax), UnityEngine.Random.Range(100000, 2000000), -1);
    }

    public void AddPlanetAsteroids()
    {
        float distMin = game.planets[i].planetRadius + planetSpacing * 0.5f;
        // Unlike AddMoon, the upper bound does not include planetRadius. With a spacing of 20, any
        // radius above 30 pushes min above max and always fails.
        float distMax = planetSpacing * 2;

        float planetDistCenter = Vector2.Distance(game.stars[game.planets[i].starNumber].centerPoint2, game.planets[i].centerPoint2);

        distMax = Mathf.Clamp(distMax, 0, planetDistCenter - game.stars[game.planets[i].starNumber].starRadius - planetSpacing * 0.5f);
        distMax = Mathf.Clamp(distMax, 0, game.stars[game.planets[i].starNumber].systemSize - planetDistCenter - planetSpacing * 0.5f);

        if (distMin > distMax)
        {
            AddMessage("Valid placement location not found: adding asteroids would place them to close to the planet, star, or system border");
            return;
        }

        // q is one past the highest ring among asteroids orbiting this planet, or 0 if there are
        // none; existing rings 0 and 2 give q = 3.
        int q = 0;
        foreach (int d in game.starDebri[game.planets[i].starNumber])
            if (game.debris[d].debriType == 0 && game.debris[d].orbitType == 2 && game.debris[d].orbitObjectID == i)
                if (game.debris[d].ring >= q)
                    q = game.debris[d].ring + 1;

        float distRand = UnityEngine.Random.Range(distMin, distMax);
        // Integer Random.Range excludes its maximum, so this makes 30 to 49 asteroids. Each sits
        // within ±2 of one shared distance, which forms a thin band under ring q.
        for (int g = UnityEngine.Random.Range(30, 50); g > 0; g--)
        {
            float r = UnityEngine.Random.Range(-2f, 2f);
            CreateDebri(0, game.planets[i].starNumber, 2, i, distRand + r, UnityEngine.Random.Range(-0.1f, 0.1f), UnityEngine.Random.Range(0, 2 * Mathf.PI), UnityEngine.Random.Range(game.mapGenerator.planetRotationSpeedMin, game.mapGenerator.planetRotationSpeedMax) * 2, UnityEngine.Random.Range(200, 500), q);
        }
    }

    /// <summary>
    /// Uses i as the star index for both starDebri and orbitObjectID. d is the ring's center
    /// distance; q is found as in AddPlanetAsteroids, but for orbit type 1 around the star.
    /// </summary>
    public void AddStarAsteroids(float d)
    {
        int q = 0;
        foreach (int debri in game.starDebri[i])
            if (game.debris[debri].debriType == 0 && game.debris[debri].orbitType == 1 && game.debris[debri].orbitObjectID == i)
                if (game.debris[debri].ring >= q)
                    q = game.debris[debri].ring + 1;

        // Makes 50 to 99 asteroids, each placed within ±2 of d.
        for (int g = UnityEngine.Random.Range(50, 100); g > 0; g--)
        {
            float r = UnityEngine.Random.Range(-2f, 2f);
            CreateDebri(0, i, 1, i, d + r, UnityEngine.Random.Range(-1f, 1f) * 0.02f, UnityEngine.Random.Range(0, 2 * Mathf.PI), UnityEngine.Random.Range(game.mapGenerator.planetRotationSpeedMin, game.mapGenerator.planetRotationSpeedMax) * 2, UnityEngine.Random.Range(500, 2500), q);
        }
    }

    public void AddStarAsteroids()
    {
        // The band runs from half a spacing outside the star to half a spacing inside the system
        // edge. Example: starRadius 50, systemSize 300 and spacing 20 give 60 to 290.
        float distMin = game.stars[i].starRadius + planetSpacing * 0.5f;
        float distMax = game.stars[i].systemSize - planetSpacing * 0.5f;

        if (distMin > distMax)
        {
            AddMessage("Valid placement location not found: adding asteroids would place them too close to the star or system border");
            return;
        }

        float distRand = UnityEngine.Random.Range(distMin, distMax);

        AddStarAsteroids(distRand);
    }

    public void SelectAsteroidRing()
    {
        // The ring is identified by star, orbitType, orbitObjectID and ring number together. Moons
        // use ring -1, so all moons of one planet match each other.
        int s = game.debris[i].starNumber;
        int orbitType = game.debris[i].orbitType;
        int orbitObjectID = game.debris[i].orbitObjectID;
        int ring = game.debris[i].ring;

        game.ClearUnitSelection();
        game.selectionType = 5;
        foreach (int d in game.starDebri[s])
        {
            Debris debri = game.debris[d];
            if (debri.orbitType == orbitType && debri.orbitObjectID == orbitObjectID && debri.ring == ring)
            {
                game.selectionList.Add(d);
                debri.AddSelectionBox();
            }
        }
        // The clicked debris always matches itself, so a count of 1 means it is alone in its ring.
        if (game.selectionList.Count == 1)
            AddMessage("There is only 1 asteroid in this ring");
    }

    public void SelectPlayer(int p)
    {
        game.ClearUnitSelection();
        game.selectionType = 10;
        // Selection type 10 carries the player index as its only entry.
        game.selectionList.Add(p);
    }

    public void TogglePlayerActive(int p)
    {
        game.playerActive[p] = !game.playerActive[p];
        UpdateEditorDisplay();
    }

    public void SetPlayerTeam(int p)
    {
        // The dropdown is zero-based and teams start at 1: option 0 sets team 1.
        game.playerTeam[p] = playerTeam[p].value + 1;
        UpdateEditorDisplay();
    }

    /// <summary>
    /// Moves module i to the nearest free slot in direction d, wrapping within the planet's global
    /// slot range start to start + modules - 1. Example: range 40–45, i 45, d 1: 46 wraps to 40,
    /// then 41 and so on are tried; reaching i again ends with the no-slots message.
    /// </summary>
    public void MoveModule(int d) // d direction 1 or -1
    {
        int m = i + d;
        int minIndex = game.planets[game.modules[i].planetNumber].moduleIndexStart, maxIndex = minIndex + game.planets[game.modules[i].planetNumber].modules - 1;

        while (d != 0)
        {
            if (m < minIndex)
                m = maxIndex;
            if (m > maxIndex)
                m = minIndex;
            if (m == i)
                break;

            if (!game.moduleActive[m])
            {
                d = 0;
                game.moduleActive[m] = true;
                game.moduleActive[i] = false;
                // The old global entry keeps its reference; moduleActive[i] = false is what marks
                // it unused.
                game.modules[m] = game.modules[i];
                Module module = game.modules[m];

                // Per-planet arrays are indexed by global index minus planetNumber * moduleMax:
                // moduleMax 8, planet 5 and global 43 give local slot 3.
                int p0 = m - module.planetNumber * game.moduleMax;
                int p1 = i - module.planetNumber * game.moduleMax;
                PlanetPoint planet = game.planets[module.planetNumber];
                planet.module[p0] = planet.module[p1];
                planet.module[p1] = null;
                planet.moduleType[p0] = planet.moduleType[p1];
                planet.moduleType[p1] = 0;
                module.moduleNumber = p0;
                // The connector references are copied into the new slot and then repositioned
                // below.
                planet.moduleConnectorLeft[p0] = planet.moduleConnectorLeft[p1];
                planet.moduleConnectorRight[p0] = planet.moduleConnectorRight[p1];
                planet.moduleConnectorCenter[p0] = planet.moduleConnectorCenter[p1];

                int player = module.player;
                // Harvesters find their refinery by global module index, so each one is pointed at
                // m.
                foreach (int h in module.harvesters)
                    game.playerUnits[player, h].refineryID = m;

                // The slot's angle is the planet's rotation in radians plus moduleAngle per slot.
                // The side connectors sit a quarter slot either side of it, and the center
                // connector sits at half the module distance.
                float angle = planet.planet.transform.eulerAngles.z * Mathf.Deg2Rad + planet.moduleAngle * p0;
                float angle0 = angle + planet.moduleAngle * 0.25f;
                float angle1 = angle - planet.moduleAngle * 0.25f;

                module.gameObject.transform.position = planet.transform.position + new Vector3(Mathf.Cos(angle) * (planet.planetRadius + planet.moduleDistance), Mathf.Sin(angle) * (planet.planetRadius + planet.moduleDistance), -10);
                module.gameObject.transform.eulerAngles = new Vector3(0, 0, angle * Mathf.Rad2Deg + 90);

                planet.moduleConnectorLeft[p0].transform.position = planet.transform.position + new Vector3(Mathf.Cos(angle0) * (planet.planetRadius + planet.moduleDistance), Mathf.Sin(angle0) * (planet.planetRadius + planet.moduleDistance), 0);
                planet.moduleConnectorLeft[p0].transform.eulerAngles = new Vector3(0, 0, angle0 * Mathf.Rad2Deg + 90);

                planet.moduleConnectorRight[p0].transform.position = planet.transform.position + new Vector3(Mathf.Cos(angle1) * (planet.planetRadius + planet.moduleDistance), Mathf.Sin(angle1) * (planet.planetRadius + planet.moduleDistance), 0);
                planet.moduleConnectorRight[p0].transform.eulerAngles = new Vector3(0, 0, angle1 * Mathf.Rad2Deg + 90);

                planet.moduleConnectorCenter[p0].transform.position = planet.transform.position + new Vector3(Mathf.Cos(angle) * (planet.planetRadius + planet.moduleDistance * 0.5f), Mathf.Sin(angle) * (planet.planetRadius + planet.moduleDistance * 0.5f), 0);
                planet.moduleConnectorCenter[p0].transform.eulerAngles = new Vector3(0, 0, angle * Mathf.Rad2Deg); // notice no +90

                // i follows the module, so later edits and further moves act on its new slot.
                game.selectionList.Remove(i);
                game.selectionList.Add(m);
                i = m;

                UpdateModuleDisplay();
                return;
            }
            else
                m += d;
        }
        if (m == i)
            AddMessage("No free module slots are available");
    }

    public void SelectHarvesters()
    {
        if (game.modules[i].harvesters.Count > 0)
        {
            // selectionPlayer is saved and restored around ClearUnitSelection so the harvesters
            // are read from the refinery owner's unit array.
            int p = game.selectionPlayer;
            game.ClearUnitSelection();
            game.selectionPlayer = p;
            game.selectionType = 4;
            foreach (int d in game.modules[i].harvesters)
            {
                game.selectionList.Add(d);
                game.playerUnits[p, d].AddSelectionBox();
            }
        }
        else
            AddMessage("This refinery has no harvesters");
    }

    public void AddAllHarvesters(int moduleID)
    {
        // hack for harvest panel module browsing list for all the add button on it..
        int temp = i;
        // i is borrowed for the loop because the refinery id written into each unit comes from it;
        // it is restored at the end.
        i = moduleID;
        while (game.modules[i].harvesters.Count < game.modules[i].maxHarvesters)
        {
            Module module = game.modules[i];
            // Resources are updated with the module's unitSupply before each harvester spawns.
            game.UpdateModuleResources(module.player, module.unitSupply, 0, 0f, 0f, 0f);

            // x and y come from two separate insideUnitCircle samples, so the offset lies in a 20
            // x 20 square around the module, with z lowered by 10.
            GameObject unitObject = Instantiate(game.prefabUnit[0], module.transform.position + new Vector3(UnityEngine.Random.insideUnitCircle.x, UnityEngine.Random.insideUnitCircle.y, -1) * 10, Quaternion.Euler(new Vector3(0, 0, UnityEngine.Random.Range(0, 360))));
            Unit u = unitObject.GetComponent<Unit>();
            u.game = module.game;
            u.player = module.player;
            u.starNumber = module.starNumber;
            u.refineryID = i;
            u.StartUnit();
            // A unitID of -1 after StartUnit means the unit got no id; the harvester count would
            // not grow and the loop could never finish, so it stops here.
            if (u.unitID == -1)
                break;
            module.harvesters.Add(u.unitID);
        }
        i = temp;
    }

    public void AddHarvester()
    {
        if (game.modules[i].harvesters.Count < game.modules[i].maxHarvesters)
        {
            Module module = game.modules[i];
            game.UpdateModuleResources(module.player, module.unitSupply, 0, 0f, 0f, 0f);

            GameObject unitObject = Instantiate(game.prefabUnit[0], module.transform.position + new Vector3(UnityEngine.Random.insideUnitCircle.x, UnityEngine.Random.insideUnitCircle.y, -1) * 10, Quaternion.Euler(new Vector3(0, 0, UnityEngine.Random.Range(0, 360))));
            Unit u = unitObject.GetComponent<Unit>();
            u.game = module.game;
            u.player = module.player;
            u.starNumber = module.starNumber;
            u.refineryID = i;
            u.StartUnit();
            // On a -1 id the harvester list is left unchanged.
            if (u.unitID != -1)
                module.harvesters.Add(u.unitID);
        }
        else
            AddMessage("This refinery already has the maximum number of harvesters");
    }

    public void AddModule()
    {
        PlanetPoint planet = game.planets[i];
        int slot = -1;
        // Takes the lowest slot with moduleType 0; setting g to planet.modules ends the loop.
        for (int g = 0; g < planet.modules; g++)
            if (planet.moduleType[g] == 0)
            {
                slot = g;
                g = planet.modules;
            }
        if (slot != -1)
        {
            planet.AddModule(1, slot, true);
            game.UpdateModule(i, slot, true, planet.module[slot].GetComponent<Module>(), false);
            // Global module index is planetNumber * moduleMax + slot.
            Module m = game.modules[planet.planetNumber * game.moduleMax + slot];
            // module update start
            m.StartBuilding();
            m.UpdateStats();
            m.player = game.planets[i].player;
            m.health = m.healthMax;
            m.built = false;
            m.building = true;
            m.buildTimeRemaining = 0;
            m.buildTimeRemainingUnit = 0;
            m.weaponCooldownRemaining = 0;
            m.shieldActive = false;
            m.shieldHealth = m.shieldHealthMax;
            m.rallyPoint = Vector3.zero;
            m.rallyStar = -1;
            m.stunTime = 0;
            // paused is lifted so one Update and LateUpdate step runs on the new module, then set
            // to true, not to its earlier value.
            game.paused = false;
            m.Update();
            m.LateUpdate();
            game.paused = true;
            m.UpdateColor();
        }
        else
            AddMessage("No more modules can be placed around this planet");
    }

    /// <summary>
    /// Shifts the selected units so their average center moves to position3's x and y. All three
    /// checks finish before any unit moves, so the move happens for all units or none. Example:
    /// units at (0,0) and (10,0) moved to (20,5) get diff (15,5) and end at (15,5) and (25,5).
    /// </summary>
    public void UpdateUnitPosition(Vector3 position3)
    {
        int unitCount = 0;
        Vector2 unitCenterPoint2 = Vector2.zero;
        int s = -1;

        int p = game.selectionPlayer;
        foreach (int u in game.selectionList)
        {
            Unit unit = game.playerUnits[p, u];
            if (unit.inStarLane)
            {
                AddMessage("Cannot move selected units because at least one unit is in a star lane");
                return;
            }
            else if (s == -1)
                s = unit.starNumber;
            else if (s > -1 && unit.starNumber != s)
            {
                AddMessage("Cannot move selected units because they are not all in the same star system");
                return;
            }
            unitCenterPoint2 += unit.centerPoint2;
            unitCount++;
        }
        unitCenterPoint2 /= unitCount;

        Vector2 position2 = new Vector2(position3.x, position3.y);
        Vector2 diff = position2 - unitCenterPoint2;
        Vector3 diff3 = new Vector3(diff.x, diff.y, 0);

        Vector2 starCenterPoint2 = game.stars[s].centerPoint2;
        float starSystemSize = game.stars[s].systemSize;

        foreach (int u in game.selectionList)
        {
            Unit unit = game.playerUnits[p, u];
            // Each unit's new center must stay within systemSize of the star center.
            if (starSystemSize < Vector2.Distance(starCenterPoint2, unit.centerPoint2 + diff))
            {
                AddMessage("Cannot move selected unit because one or more would be moved outside the star system");
                return;
            }
        }

        foreach (int u in game.selectionList)
        {
            Unit unit = game.playerUnits[p, u];
            // The transform and both cached center points are shifted together so they stay
            // consistent.
            unit.transform.position += diff3;
            unit.centerPoint += diff3;
            unit.centerPoint2 += diff;
        }
    }

    public void ShowEventEditor()
    {
        // Opening the panel enters edit mode first if needed; closing it changes nothing else.
        panelEvents.SetActive(!panelEvents.activeSelf);
        if (panelEvents.activeSelf)
        {
            if (!game.editMode)
                StartEditMode();
            UpdateEventEditor(currentEvent);
        }
    }

    /// <summary>
    /// The parameter i shadows the field of the same name.
    /// </summary>
    public void UpdateEventEditor(int i)
    {
        eventDropdown.ClearOptions();
        // At least one event is created when the list is empty, so the dropdown and ShowEvent
        // always have an entry.
        if (game.events.Count == 0)
            game.eventsScript.AddEvent();
        int t = 0;
        List<string> eventOptions = new List<string>();
        foreach (Event e in game.events)
        {
            // Labels are index, name and an optional complete tag, for example "0 - Start
            // [Complete]".
            eventOptions.Add(t.ToString() + " - " + e.eventName + (e.complete ? " [Complete]" : string.Empty));
            t++;
        }
        eventDropdown.AddOptions(eventOptions);
        eventDropdown.Hide();
        ShowEvent(i);
    }
}
