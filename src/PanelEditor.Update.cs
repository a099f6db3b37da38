/*
 * Runs the map editor panel once per frame. It reads the game's current selection to pick an
 * editor section and page, and it swaps pages and refreshes the matching display only when the
 * page or the selected index changes. It then fades the message text and handles the keyboard and
 * mouse input: Ctrl shortcuts with timed key repeat, dragging star lanes between stars, Tab
 * movement between input fields, copying and pasting a map coordinate, scrolling the event element
 * list, delete keys, and dragging the events panel. UpdateStar writes the star editor's fields
 * into the selected star, restores the old values when validation or an ownership rule fails, and
 * then applies the solar module edits. The shared state is editorSection, editorPage, i (the
 * selected index) and errorTimer, and the placingStarLane fields carry a lane drag from one frame
 * to the next.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public partial class PanelEditor : MonoBehaviour
{
    /// <summary>
    /// Each frame starts from the defaults of section 0, that section's remembered tab and index 0.
    /// The selection chain below may override them, and the later input code reads the resulting
    /// editorSection.
    /// </summary>
    void Update()
    {
        editorSection = 0;
        int newPage = editorTab[0];
        int newI = 0;
        // Clearing the selection on every frame of a lane drag stops the count-checked branches
        // below from matching.
        if (placingStarLane)
        {
            game.ClearUnitSelection();
        }
        // Selects the newest star (1), planet (2) or debris (5), and resets the flag so this runs
        // only once per request. The flag is also the selection type, so the object's page opens
        // on this same frame.
        if (selectLastObject != 0)
        {
            game.ClearUnitSelection();
            // The flag value picks both the selection type and the index. For example,
            // selectLastObject 2 with 7 planets selects planet 6, and 5 selects
            // game.lastDebriAdded.
            game.AddUnitToSelection(selectLastObject, selectLastObject == 1 ? game.starCount - 1 : selectLastObject == 2 ? game.planetCount - 1 : game.lastDebriAdded, 0);
            selectLastObject = 0;
        }
        // Each branch maps a selection type to an editor section and takes that section's
        // remembered tab from editorTab. The foreach loop only extracts the single selected index
        // from the collection.
        if (game.selectionType == 1 && game.selectionList.Count == 1)
        {
            editorSection = 1;
            newPage = editorTab[1];
            foreach (int x in game.selectionList)
            {
                newI = x;
            }
        }
        else if (game.selectionType == 2 && game.selectionList.Count == 1)
        {
            editorSection = 2;
            newPage = editorTab[2];
            foreach (int x in game.selectionList)
            {
                newI = x;
            }
        }
        else if (game.selectionType == 3 && game.selectionList.Count == 1)
        {
            editorSection = 3;
            newPage = editorTab[3];
            foreach (int x in game.selectionList)
            {
                newI = x;
            }
        }
        else if (game.selectionType == 4)
        {
            editorSection = 4;
            newPage = editorTab[4];
            foreach (int x in game.selectionList)
            {
                newI = x;
            }
        }
        else if (game.selectionType == 5 && game.selectionList.Count == 1)
        {
            foreach (int x in game.selectionList)
            {
                newI = x;
            }
            if (game.debris[newI].debriType == 1 && game.selectionList.Count == 1)//Moon
            {
                editorSection = 5;
                newPage = editorTab[5];
            }
            else if (game.debris[newI].debriType == 0 && game.selectionList.Count == 1)//Asteroid
            {
                editorSection = 6;
                newPage = editorTab[6];
            }
            else if (game.debris[newI].debriType == 2 && game.selectionList.Count == 1)//Mine
            {
                editorSection = 8;
                newPage = editorTab[8];
            }
        }
        else if (game.selectionType == 5 && game.selectionList.Count > 1)//Ring
        {
            // Several debris objects open the ring page only when they all share the same star,
            // orbit type, orbit object and ring. d is 0 before the first object, 1 once the first
            // object's values are recorded, and 2 after any mismatch.
            int starComparison = 0;
            int orbitTypeComparison = 0;
            int orbitObjectIDComparison = 0;
            int ringComparison = 0;
            int d = 0;
            foreach (int x in game.selectionList)
            {
                if (d == 0)
                {
                    starComparison = game.debris[x].starNumber;
                    orbitTypeComparison = game.debris[x].orbitType;
                    orbitObjectIDComparison = game.debris[x].orbitObjectID;
                    ringComparison = game.debris[x].ring;
                    d = 1;
                }
                else if (starComparison != game.debris[x].starNumber || orbitTypeComparison != game.debris[x].orbitType || orbitObjectIDComparison != game.debris[x].orbitObjectID || ringComparison != game.debris[x].ring)
                {
                    d = 2;
                }
            }
            if (d != 2)
            {
                editorSection = 7;
                newPage = editorTab[7];
                // In the ring section, i holds the ring number rather than a debris index.
                newI = ringComparison;
            }
        }
        else if (game.selectionType == 10 && game.selectionList.Count == 1)
        {
            editorSection = 9;
            newPage = editorTab[9];
            foreach (int x in game.selectionList)
            {
                newI = x;
            }
        }
        else if (game.selectionType == 11 && game.selectionList.Count == 1)
        {
            editorSection = 10;
            newPage = editorTab[10];
            foreach (int x in game.selectionList)
            {
                newI = x;
            }
        }
        else if (game.selectionType == 12)
        {
            // Selection type 12 stays in section 0. The Delete handler below uses this pair to
            // remove projectiles.
            editorSection = 0;
            newPage = editorTab[0];
        }
        // Pages are rebuilt only when the page or the selected index changes. This keeps the
        // display methods from overwriting fields the user is typing in on every frame.
        if (editorPage != newPage || i != newI)
        {
            for (int x = 0; x < pages.Length; x++)
            {
                if (pages[x] != null)
                {
                    pages[x].SetActive(false);
                }
                if (navigationButtons[x] != null)
                {
                    // The button for the new page turns green and every other navigation button
                    // turns white.
                    navigationButtons[x].color = newPage == x ? new Color(0, 1, 0) : new Color(1, 1, 1);
                }
            }
            foreach (GameObject x in pages)
            {
                if (x != null)
                {
                    x.SetActive(false);
                }
            }
            // Tab pages are numbered section times ten plus a tab. For example, section 9 on tab
            // 94 activates both its base page 90 and page 94.
            pages[editorSection*10].SetActive(true);
            pages[newPage].SetActive(true);
            editorPage = newPage;
            editorTitle.text = pageNames[editorSection];
            i = newI;
            // Zeroing the timer clears any pending message on this frame's fade check, because the
            // timer drops below zero.
            errorTimer = 0;
            if (editorSection == 0)
            {
                UpdateEditorDisplay();
            }
            else if (editorSection == 1)
            {
                UpdateStarDisplay();
            }
            else if (editorSection == 2)
            {
                UpdatePlanetDisplay();
            }
            else if (editorSection == 3)
            {
                UpdateModuleDisplay();
            }
            else if (editorSection == 4)
            {
                UpdateUnitDisplay();
            }
            else if (editorSection == 5)
            {
                UpdateMoonDisplay();
            }
            else if (editorSection == 6)
            {
                UpdateAsteroidDisplay();
            }
            else if (editorSection == 7)
            {
                UpdateRingDisplay();
            }
            else if (editorSection == 8)
            {
                UpdateDebrisDisplay();
            }
            else if (editorSection == 9)
            {
                UpdatePlayerDisplay();
            }
            else if (editorSection == 10)
            {
                UpdateTechDisplay();
            }
            UpdateHelp();
        }
        // Dividing the scaled frame time by timeScale gives real seconds, so the fade and key
        // repeat keep the same pace at any game speed.
        errorTimer -= Time.deltaTime / Time.timeScale;
        // Above 2 seconds the text is fully opaque. Between 2 and 0 its alpha falls in a straight
        // line, so a timer of 1 gives alpha 0.5. At 0 or below the text is emptied.
        if (errorTimer > 2f)
        {
            errorText.color = new Color(0, 1, 1, 1);
        }
        else if (errorTimer > 0f)
        {
            errorText.color = new Color(0, 1, 1, errorTimer / 2f);
        }
        else
        {
            errorText.text = string.Empty;
        }
        // The Ctrl shortcuts share this timer. A key press adds one object and zeros the timer,
        // and holding the key repeats the add once the timer passes a threshold. The empty
        // held-key branches swallow the key, so the branches further down the chain, such as Enter
        // and lane dragging, do not run while a shortcut key is held.
        buttonPressTime += Time.deltaTime / Time.timeScale;
        //Shortcuts
        if (Input.GetKeyDown(KeyCode.E) && game.ctrl)
        {
            ShowEventEditor();
        }
        else if (Input.GetKeyDown(KeyCode.S) && game.ctrl)
        {
            AddStar();
            buttonPressTime = 0;
        }
        else if (Input.GetKey(KeyCode.S) && game.ctrl && buttonPressTime > 0.5f)
        {
            // Holding S adds another star every 0.5 seconds.
            AddStar();
            buttonPressTime = 0f;
        }
        else if (Input.GetKey(KeyCode.S) && game.ctrl)
        {
        }
        else if (Input.GetKeyDown(KeyCode.P) && game.ctrl)
        {
            AddPlanet();
            buttonPressTime = 0;
        }
        else if (Input.GetKey(KeyCode.P) && game.ctrl && buttonPressTime > 0.5f)
        {
            AddPlanet();
            buttonPressTime = 0f;
        }
        else if (Input.GetKey(KeyCode.P) && game.ctrl)
        {
        }
        else if (Input.GetKeyDown(KeyCode.D) && game.ctrl)
        {
            AddDebris();
            buttonPressTime = 0f;
        }
        else if (Input.GetKey(KeyCode.D) && game.ctrl && buttonPressTime > 0.1f)
        {
            // Debris repeats faster than the other shortcuts, every 0.1 seconds.
            AddDebris();
            buttonPressTime = 0f;
        }
        else if (Input.GetKey(KeyCode.D) && game.ctrl)
        {
        }
        else if (Input.GetKeyDown(KeyCode.A) && game.ctrl)
        {
            AddUnit();
            buttonPressTime = 0;
        }
        else if (Input.GetKey(KeyCode.A) && game.ctrl && buttonPressTime > 0.5f)
        {
            AddUnit();
            // Resetting to 0.4 instead of 0 makes the first unit repeat come after 0.5 seconds and
            // each later repeat about 0.1 seconds apart.
            buttonPressTime = 0.4f;
        }
        else if (Input.GetKey(KeyCode.A) && game.ctrl)
        {
        }
        else if (Input.GetKeyDown(KeyCode.M) && game.ctrl)
        {
            AddMine();
            buttonPressTime = 0;
        }
        else if (Input.GetKey(KeyCode.M) && game.ctrl && buttonPressTime > 0.5f)
        {
            AddMine();
            // Mines repeat on the same schedule as units: first after 0.5 seconds, then about
            // every 0.1 seconds.
            buttonPressTime = 0.4f;
        }
        else if (Input.GetKey(KeyCode.M) && game.ctrl)
        {
        }
        else if (Input.GetKeyDown(KeyCode.T) && game.ctrl)
        {
            AddTech();
            buttonPressTime = 0;
        }
        else if ((Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter)) && verificationPanel.activeSelf)
        {
            // Enter confirms the verification panel, but only when no shortcut branch above has
            // matched.
            SetVerification("Yes");
        }
        else if (game.ctrl && game.dragBoxActive && Input.GetMouseButton(0))
        {
            // The lane drag runs only in section 0. The nearest star is measured to its system
            // edge, so the centre distance minus systemSize is used, and a point inside a system
            // scores negative. For example, a mouse 120 units from a centre with systemSize 100
            // scores 20.
            if (editorSection == 0 && game.starCount > 0)
            {
                Vector3 mousePosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);
                mousePosition = new Vector3(mousePosition.x, mousePosition.y, 0);
                int targetStar = -1;
                float lowestDistance = 1000000000f;
                for (int x = 0; x < game.starCount; x++)
                {
                    float d = Vector3.Distance(mousePosition, game.stars[x].centerPoint);
                    d -= game.stars[x].systemSize;
                    if (d < lowestDistance)
                    {
                        targetStar = x;
                        lowestDistance = d;
                    }
                }
                // The start star is fixed on the first frame of the drag. Later frames only move
                // the end.
                if (!placingStarLane)
                {
                    placingStarLaneStart = targetStar;
                }
                // When no system edge is within 50 units, the target falls back to the start star.
                // The free end then follows the mouse, as set just below.
                if (lowestDistance > 50)
                {
                    targetStar = placingStarLaneStart;
                }
                Vector3 a = game.stars[placingStarLaneStart].centerPoint;
                Vector3 b = game.stars[targetStar].centerPoint;
                if (placingStarLaneStart == targetStar)
                {
                    b = mousePosition;
                }
                float distance = Vector3.Distance(a, b);
                // Forcing a zero distance to 1 keeps the divisions below finite when the mouse
                // sits on the start centre.
                if (distance == 0)
                {
                    distance = 1;
                }
                float radius = game.stars[placingStarLaneStart].systemSize;
                // Moves a from the start centre to the edge of its system, along the line towards
                // b. For example, with radius 100 and distance 400, a lands a quarter of the way
                // to b.
                a = a + (radius / distance) * (b - a);
                // When the end is within radius plus 50 of the start centre, b is pushed out to
                // exactly that distance along the same direction. A short drag therefore still
                // shows a lane that reaches 50 units past the edge.
                if (distance < radius + 50)
                {
                    b = game.stars[placingStarLaneStart].centerPoint + ((radius + 50) / distance) * (b - game.stars[placingStarLaneStart].centerPoint);
                }
                // With a real target, b is pulled back from the target centre by the target's
                // systemSize, measured from a. For example, if a is 300 from the target centre and
                // the radius is 80, b sits at 220/300 of the way.
                if (placingStarLaneStart != targetStar)
                {
                    distance = Vector3.Distance(a, game.stars[targetStar].centerPoint);
                    radius = game.stars[targetStar].systemSize;
                    b = a + ((distance - radius) / distance) * (b - a);
                }
                placingStarLaneEnd = targetStar;
                // On the first frame targetStar equals the start star, because the start was just
                // taken from it. The temporary lane is created with both ends on that star, and
                // later frames only update its end.
                if (!placingStarLane)
                {
                    placingStarLane = true;
                    GameObject clone = Instantiate(game.prefabStarLane);
                    placingStarLaneObject = clone.GetComponent<StarLane>();
                    placingStarLaneObject.star1 = targetStar;
                    placingStarLaneObject.star2 = targetStar;
                    placingStarLaneObject.entrance1Position = a;
                    placingStarLaneObject.entrance2Position = b;
                    placingStarLaneObject.game = game;
                    game.cameraController.zoomChanged = true;
                }
                else
                {
                    placingStarLaneObject.star2 = targetStar;
                    placingStarLaneObject.UpdateTempStarLane(a, b);
                }
                // Pale blue means no target yet or a new lane, and red means an existing lane that
                // releasing will remove. The message previews what the release will do.
                if (placingStarLaneStart == placingStarLaneEnd)
                {
                    placingStarLaneObject.GetComponent<Renderer>().material.color = new Color(0.5f, 0.84f, 1, 0.31f);
                    AddMessage("Drag the star lane near another star to add a new star lane");
                }
                else
                {
                    bool exists = false;
                    // Each row of starLanePaths holds up to 10 connected star indices, with -1 in
                    // the unused slots. This loop only tests whether the end star is already in
                    // the start star's row.
                    for (int i = 0; i < 10; i++)
                    {
                        if (game.starLanePaths[placingStarLaneStart, i] == placingStarLaneEnd)
                        {
                            exists = true;
                        }
                    }
                    if (exists)
                    {
                        placingStarLaneObject.GetComponent<Renderer>().material.color = new Color(1, 0, 0, 1);
                        AddMessage("Remove star lane between " + game.stars[placingStarLaneStart].starName + " and " + game.stars[placingStarLaneEnd].starName + "?");
                    }
                    else
                    {
                        placingStarLaneObject.GetComponent<Renderer>().material.color = new Color(0.5f, 0.84f, 1, 0.31f);
                        AddMessage("Add star lane between " + game.stars[placingStarLaneStart].starName + " and " + game.stars[placingStarLaneEnd].starName + "?");
                    }
                }
            }
            if (editorSection == 1)
            {
                UpdateStarPosition(game.dragBoxEnd);
            }
            if (editorSection == 2)
            {
                UpdatePlanetPosition(game.dragBoxEnd);
            }
            if (editorSection == 4)
            {
                UpdateUnitPosition(game.dragBoxEnd);
            }
            if (editorSection == 8)
            {
                UpdateDebrisPosition(game.dragBoxEnd);
            }
            if (editorSection == 10)
            {
                UpdateTechPosition(game.dragBoxEnd);
            }
        }
        else if (placingStarLane)
        {
            placingStarLane = false;
            if (placingStarLaneObject != null)
            {
                Destroy(placingStarLaneObject.wormhole1);
                Destroy(placingStarLaneObject.wormhole2);
                Destroy(placingStarLaneObject.gameObject);
            }
            game.ClearDragBox();
            game.ClearUnitSelection();
            if (placingStarLaneStart != placingStarLaneEnd)
            {
                int star1 = placingStarLaneStart;
                int star2 = placingStarLaneEnd;
                bool exists = false;
                for (int i = 0; i < 10; i++)
                {
                    if (game.starLanePaths[star1, i] == star2)
                    {
                        exists = true;
                    }
                }
                if (exists)
                {
                    // Removes each star from the other's row by shifting the later entries left
                    // and writing -1 into the last slot. This keeps the entries packed at the
                    // front. For example, removing 5 from [3,5,8,-1,…] gives [3,8,-1,…].
                    for (int i = 0; i < 10; i++)
                    {
                        if (game.starLanePaths[star1, i] == star2)
                        {
                            for (int j = i; j < 9; j++)
                            {
                                game.starLanePaths[star1, j] = game.starLanePaths[star1, j + 1];
                            }
                            game.starLanePaths[star1, 9] = -1;
                        }
                        if (game.starLanePaths[star2, i] == star1)
                        {
                            for (int j = i; j < 9; j++)
                            {
                                game.starLanePaths[star2, j] = game.starLanePaths[star2, j + 1];
                            }
                            game.starLanePaths[star2, 9] = -1;
                        }
                    }
                    // Any starTarget entry that pointed across the removed lane is reset to -1.
                    if (game.starTarget[star1] == star2)
                    {
                        game.starTarget[star1] = -1;
                    }
                    if (game.starTarget[star2] == star1)
                    {
                        game.starTarget[star2] = -1;
                    }
                    // The scene lane object is matched in either direction and destroyed together
                    // with its two wormholes.
                    GameObject[] starLaneObjects = GameObject.FindGameObjectsWithTag("StarLane");
                    foreach (GameObject x in starLaneObjects)
                    {
                        StarLane lane = x.GetComponent<StarLane>();
                        if (lane.star1 == star1 && lane.star2 == star2 || lane.star1 == star2 && lane.star2 == star1)
                        {
                            Destroy(lane.wormhole1);
                            Destroy(lane.wormhole2);
                            Destroy(x);
                        }
                    }
                    game.mapFinalizer.Finalizer();
                    AddMessage("Star lane removed between " + game.stars[placingStarLaneStart].starName + " and " + game.stars[placingStarLaneEnd].starName);
                }
                else if (game.starLanePaths[star1, 9] != -1)
                {
                    AddMessage("Star system " + game.stars[star1].starName + " cannot have more than 10 star lanes connected");
                }
                else if (game.starLanePaths[star2, 9] != -1)
                {
                    AddMessage("Star system " + game.stars[star2].starName + " cannot have more than 10 star lanes connected");
                }
                else if (!game.mapGenerator.StarsCanConnect(star1, star2, false))
                {
                    AddMessage("Placing a star lane here would overlap another star system");
                }
                else
                {
                    // The new lane is added only after both stars have a free slot and
                    // StarsCanConnect accepts the pair. Finalizer then runs again over the changed
                    // map.
                    game.mapGenerator.AddStarLane(star1, star2);
                    game.mapFinalizer.Finalizer();
                    game.cameraController.zoomChanged = true;
                    AddMessage("Star lane added between " + game.stars[placingStarLaneStart].starName + " and " + game.stars[placingStarLaneEnd].starName);
                }
            }
            else
            {
                // Releasing without a second star clears the drag hint message straight away.
                errorTimer = 0;
            }
        }
        // On player page 94, Tab steps through the paired level and max fields for indices 1 to
        // 15: level[x], then max[x], then level[x+1], with max[15] wrapping to level[1]. Shift
        // reverses the order, so level[1] wraps to max[15]. Setting x to 15 ends the loop after
        // one move.
        if (editorSection == 9 && editorPage == 94 && Input.GetKeyDown(KeyCode.Tab))
        {
            if (Input.GetKey(KeyCode.RightShift) || Input.GetKey(KeyCode.LeftShift))
            {
                for (int x = 1; x <= 15; x++)
                {
                    if (playerUpgradeLevel[x].isFocused)
                    {
                        playerUpgradeMax[x == 1 ? 15 : x - 1].ActivateInputField();
                        x = 15;
                    }
                    else if (playerUpgradeMax[x].isFocused)
                    {
                        playerUpgradeLevel[x].ActivateInputField();
                        x = 15;
                    }
                }
            }
            else
            {
                for (int x = 1; x <= 15; x++)
                {
                    if (playerUpgradeLevel[x].isFocused)
                    {
                        playerUpgradeMax[x].ActivateInputField();
                        x = 15;
                    }
                    else if (playerUpgradeMax[x].isFocused)
                    {
                        playerUpgradeLevel[x == 15 ? 1 : x + 1].ActivateInputField();
                        x = 15;
                    }
                }
            }
        }
        if (Input.GetKeyDown(KeyCode.Tab))
        {
            bool shift = Input.GetKey(KeyCode.RightShift) || Input.GetKey(KeyCode.LeftShift);
            if (panelEvents.gameObject.activeSelf)
            {
                // Records the kind of the focused variable field: I, F, S, VX or VY. focusIndex is
                // the first slot where any field was found focused.
                string focusType = string.Empty;
                int focusIndex = -1;
                for (int x = 0; x < varInt.Length; x++)
                {
                    if (varInt[x].isFocused)
                    {
                        focusType = "I";
                    }
                    if (varFloat[x].isFocused)
                    {
                        focusType = "F";
                    }
                    if (varString[x].isFocused)
                    {
                        focusType = "S";
                    }
                    if (varVector2X[x].isFocused)
                    {
                        focusType = "VX";
                    }
                    if (varVector2Y[x].isFocused)
                    {
                        focusType = "VY";
                    }
                    if (focusType != string.Empty && focusIndex == -1)
                    {
                        focusIndex = x;
                    }
                }
                // Inside a Vector2 variable, Tab moves from X to Y and Shift+Tab from Y to X
                // without leaving the variable.
                if (shift && focusType == "VY")
                {
                    varVector2X[focusIndex].ActivateInputField();
                }
                else if (!shift && focusType == "VX")
                {
                    varVector2Y[focusIndex].ActivateInputField();
                }
                else if (focusType != string.Empty)
                {
                    if (focusType == "VX" || focusType == "VY")
                    {
                        // X and Y both become V to match the entries in the element's variable
                        // type list.
                        focusType = "V";
                    }
                    // elementVarType and elementVarIndex are parallel lists that give the kind and
                    // field slot of each variable of the current element, in order. The loop finds
                    // the focused variable and moves to the next or previous one with wraparound.
                    // For example, with 3 variables, Tab at position 2 goes to position 0.
                    for (int i = 0; i < game.elementVarType[currentElementID].Count; i++)
                    {
                        if (game.elementVarType[currentElementID][i] == focusType && game.elementVarIndex[currentElementID][i] == focusIndex)
                        {
                            int next = -1;
                            if (!shift)
                            {
                                if (i == game.elementVarType[currentElementID].Count - 1)
                                {
                                    next = 0;
                                }
                                else
                                {
                                    next = i + 1;
                                }
                            }
                            else
                            {
                                if (i == 0)
                                {
                                    next = game.elementVarType[currentElementID].Count - 1;
                                }
                                else
                                {
                                    next = i - 1;
                                }
                            }
                            if (game.elementVarType[currentElementID][next] == "I")
                            {
                                varInt[game.elementVarIndex[currentElementID][next]].ActivateInputField();
                            }
                            else if (game.elementVarType[currentElementID][next] == "F")
                            {
                                varFloat[game.elementVarIndex[currentElementID][next]].ActivateInputField();
                            }
                            else if (game.elementVarType[currentElementID][next] == "S")
                            {
                                varString[game.elementVarIndex[currentElementID][next]].ActivateInputField();
                            }
                            else if (game.elementVarType[currentElementID][next] == "V" && !shift)
                            {
                                // Entering a vector forwards lands on X and backwards lands on Y,
                                // so Shift+Tab visits Y before X.
                                varVector2X[game.elementVarIndex[currentElementID][next]].ActivateInputField();
                            }
                            else if (game.elementVarType[currentElementID][next] == "V" && shift)
                            {
                                varVector2Y[game.elementVarIndex[currentElementID][next]].ActivateInputField();
                            }
                        }
                    }
                }
            }
        }
        //Copy pasta Position Vector2
        if (Input.GetKeyDown(KeyCode.C) && game.ctrl)
        {
            // Ctrl+C stores the world coordinate under the mouse. It takes the pixel position
            // scaled by gameUnitToPixel, adds the screenWorldBounds origin and floors the result
            // to whole units.
            copyX = Mathf.FloorToInt(Input.mousePosition.x * game.cameraController.gameUnitToPixel + game.cameraController.screenWorldBounds.x);
            copyY = Mathf.FloorToInt(Input.mousePosition.y * game.cameraController.gameUnitToPixel + game.cameraController.screenWorldBounds.y);
        }
        if (Input.GetKeyDown(KeyCode.V) && game.ctrl)
        {
            // Ctrl+V writes both stored components into the focused vector field pair, then calls
            // UpdateElement to apply them. With no vector field focused, nothing happens.
            int varFocusIndex = -1;
            for (int x = 0; x < varInt.Length; x++)
            {
                if (varVector2X[x].isFocused)
                {
                    varFocusIndex = x;
                }
                if (varVector2Y[x].isFocused)
                {
                    varFocusIndex = x;
                }
            }
            if (varFocusIndex != -1)
            {
                varVector2X[varFocusIndex].text = copyX.ToString();
                varVector2Y[varFocusIndex].text = copyY.ToString();
                UpdateElement();
            }
        }
        if (editorSection == 4)
        {
            // The unit section refreshes the AI stats on every frame, not only on page changes.
            game.gameAI.UpdateStats();
        }
        if (panelEvents.activeSelf)
        {
            Vector3 mousePosition = Input.mousePosition;
            Vector2 panelSize = panelEvents.GetComponent<RectTransform>().sizeDelta;
            // Builds the element list's screen rectangle. The events panel is assumed centred on
            // screen, and the list's anchored position and size are applied to it. The wheel
            // scrolls only when the mouse is over the list and no dropdown list is open. For
            // example, a wheel value of 0.1 lowers the scrollbar by 0.05, clamped to the range 0
            // to 1.
            Rect panelRect = new Rect((Screen.width - panelSize.x) / 2, (Screen.height - panelSize.y) / 2, panelSize.x, panelSize.y);
            panelRect.x += elementList.anchoredPosition.x;
            panelRect.y += elementList.anchoredPosition.y;
            panelRect.width = elementList.sizeDelta.x;
            panelRect.height = elementList.sizeDelta.y;
            if (panelRect.Contains(mousePosition))
            {
                if (EventDropdownShowing() == false)
                {
                    if (Input.GetAxis("Mouse ScrollWheel") != 0)
                    {
                        elementScrollBar.value = Mathf.Clamp(elementScrollBar.value - Input.GetAxis("Mouse ScrollWheel") / 2, 0, 1);
                    }
                }
            }
        }
        if (Input.GetKeyDown(KeyCode.Delete) || Input.GetKeyDown(KeyCode.Backspace))
        {
            // When IgnoreInput returns false, Delete or Backspace removes the selection of the
            // current section. Moons, asteroids and mines all use DestroyDebris, and section 9 has
            // no delete action.
            if (IgnoreInput() == false)
            {
                if (editorSection == 1)
                {
                    DestroyStar(false);
                }
                else if (editorSection == 2)
                {
                    DestroyPlanet(false);
                }
                else if (editorSection == 3)
                {
                    DestroyModule(false);
                }
                else if (editorSection == 4)
                {
                    DestroyUnits(false);
                }
                else if (editorSection == 5)
                {
                    DestroyDebris(false);
                }
                else if (editorSection == 6)
                {
                    DestroyDebris(false);
                }
                else if (editorSection == 7)
                {
                    DestroyRing(false);
                }
                else if (editorSection == 8)
                {
                    DestroyDebris(false);
                }
                else if (editorSection == 10)
                {
                    DestroyTech(false);
                }
                else if (editorSection == 0 && game.selectionType == 12)
                {
                    DestroyProjectiles(false);
                }
            }
        }
        // While movingEvents is set, the events panel follows the mouse by its movement since the
        // last frame. Releasing the left button ends the move.
        if (movingEvents && !Input.GetMouseButton(0))
        {
            movingEvents = false;
        }
        else if (movingEvents)
        {
            panelEventsRectTransform.transform.position += Input.mousePosition - eventsOffsetStart;
            eventsOffsetStart = Input.mousePosition;
        }
    }
    /// <summary>
    /// Returns true while the event dropdown is open. It looks for the child Unity's Dropdown
    /// creates under that name when its list is shown.
    /// </summary>
    public bool EventDropdownShowing()
    {
        RectTransform[] rect = eventDropdown.gameObject.GetComponentsInChildren<RectTransform>();
        foreach (RectTransform x in rect)
        {
            if (x.gameObject.name == "Dropdown List")
            {
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// Snapshots the star's editable values, writes the editor fields into the star and validates
    /// the result. On failure it restores the snapshot; on success it updates visuals, lanes and
    /// ownership. The solar module edits and the display refresh follow in both cases.
    /// </summary>
    public void UpdateStar()
    {
        errorTimer = 0;
        bool rollBack = false;
        StarPoint s = game.stars[i];
        string oldStarName = s.starName;
        int oldPlayer = s.player;
        float oldStarRadius = s.starRadius;
        float oldSystemSize = s.systemSize;
        float oldMaxLevel = s.ownershipLevelMax;
        float oldLevel = s.ownershipLevel;
        int oldOwnershipPlayer = s.ownershipPlayer;
        s.starName = starName.text;
        s.player = starPlayer.value;
        s.starRadius = starRadius.value;
        // The derived values are kept in step with their sources. For example, radius 5 gives
        // diameter 10, and systemSize 150 gives systemSizeMagnitude 22500.
        s.starDiameter = s.starRadius * 2;
        s.systemSize = starSystemSize.value;
        s.systemSizeMagnitude = s.systemSize * s.systemSize;
        s.ownershipLevelMax = starOwnershipLevelMax.value;
        // The level slider is a fraction of the maximum. For example, 0.5 with a maximum of 200
        // stores 100.
        s.ownershipLevel = starOwnershipLevel.value * starOwnershipLevelMax.value;
        s.ownershipPlayer = starOwnershipPlayer.value;
        // A change of owner overrides the ownership sliders: the new owner takes full ownership at
        // the maximum level. When the owner and the maximum are unchanged, changing the level or
        // the ownership player is allowed only for a neutral star (player 0).
        if (oldPlayer != s.player)
        {
            s.ownershipPlayer = s.player;
            s.ownershipLevel = s.ownershipLevelMax;
        }
        else if (s.ownershipLevelMax == oldMaxLevel)
        {
            if (s.ownershipLevel != oldLevel || s.ownershipPlayer != oldOwnershipPlayer)
            {
                if (s.player != 0)
                {
                    AddMessage("Cannot change ownership setting unless the star is neutral");
                    rollBack = true;
                }
            }
        }
        // CheckValidity returns an empty string when the star is valid. Otherwise every
        // snapshotted field is restored, and the derived diameter and magnitude are recomputed
        // from the restored values.
        if (CheckValidity() != string.Empty || rollBack == true)
        {
            s.starName = oldStarName;
            s.player = oldPlayer;
            s.starRadius = oldStarRadius;
            s.starDiameter = s.starRadius * 2;
            s.systemSize = oldSystemSize;
            s.systemSizeMagnitude = s.systemSize * s.systemSize;
            s.ownershipLevelMax = oldMaxLevel;
            s.ownershipLevel = oldLevel;
            s.ownershipPlayer = oldOwnershipPlayer;
        }
        else
        {
            // The scale, system circle and name label are redrawn. Star lanes are recomputed only
            // when the system size changed.
            s.gameObject.transform.localScale = new Vector3(s.starDiameter, s.starDiameter, s.starDiameter);
            s.starCircle.size = s.systemSize;
            s.starCircle.RenderCircle();
            s.starNameTextRectTransform.gameObject.GetComponent<Text>().text = s.starName;
            game.mapFinalizer.Finalizer();
            if (oldSystemSize != s.systemSize)
            {
                UpdateStarLanes();
            }
            if (s.player != oldPlayer)
            {
                UpdateStarPlayer(i, oldPlayer);
                s.UpdateOwnershipRingPlayer();
            }
            if (s.ownershipLevelMax != oldMaxLevel || s.ownershipLevel != oldLevel || s.ownershipPlayer != oldOwnershipPlayer)
            {
                s.UpdateOwnershipRingPlayer();
                s.UpdateOwnershipRingSize();
            }
        }
        if (s.modules > 0)
        {
            SolarModule n = s.solarModule;
            float oldType = n.moduleType;
            // Health and shield are set as slider fractions of their maximums.
            n.health = n.healthMax * smoduleHealth.value;
            n.shieldHealth = n.shieldHealthMax * smoduleShield.value;
            // The type dropdown index plus 16 gives the module type, so index 2 gives type 18, the
            // factory. A type change destroys the old module, adds the new one and fetches it
            // again from the star. It then resets the new module to a fresh building state.
            if (oldType != smoduleType.value + 16)
            {
                int newType = smoduleType.value + 16;
                SetDropdownValue(smoduleType, newType - 16);
                n.DestroyModule(false, false);
                s.AddModule(newType, false);
                game.UpdateSolarModule(i, true, n);
                n = s.solarModule;
                n.StartBuilding();
                n.UpdateStats();
                n.player = s.player;
                n.health = n.healthMax;
                n.built = false;
                n.building = true;
                n.buildTimeRemaining = 0;
                n.buildTimeRemainingUnit = 0;
                n.weaponCooldownRemaining = 0;
                n.shieldActive = false;
                n.shieldHealth = n.shieldHealthMax;
                n.rallyPoint = Vector3.zero;
                n.rallyStar = -1;
                n.stunTime = 0;
                // Unpausing around one Update and LateUpdate pass lets the new module process its
                // reset state before paused is set back to true.
                game.paused = false;
                n.Update();
                n.LateUpdate();
                game.paused = true;
                n.UpdateColor();
            }
            else
            {
                if (n.moduleType == 18)//factory
                {
                    // Dropdown entry 0 means no unit (-1). Entry n takes column n-1 of the
                    // factory's moduleBuildUnits row.
                    int unitType = -1;
                    if (smoduleBuildUnit.value > 0)
                    {
                        unitType = game.moduleBuildUnits[n.moduleType, smoduleBuildUnit.value - 1];
                    }
                    if (unitType != n.buildUnit)
                    {
                        n.UpdateUnitProduction(unitType);
                    }
                }
                if (n.buildUnit != -1)
                {
                    // The remaining time is the build time times one minus the progress. For
                    // example, 10 seconds at progress 0.3 leaves 7 seconds, and the bar's width
                    // becomes 0.3.
                    n.buildTimeRemainingUnit = game.unitBuildTime[n.buildUnit] * (1f - smoduleBuildUnitProgress.value);
                    if (n.progressBar != null)
                    {
                        n.progressBar.transform.localScale = new Vector3(Mathf.Clamp(1f - n.buildTimeRemainingUnit / game.unitBuildTime[n.buildUnit], 0, 1), 0.6f / n.transform.lossyScale.y, 1);
                    }
                }
            }
            if (n.healthBar != null)
            {
                // A module at full health hides its health bar by scaling it to zero.
                if (n.health == n.healthMax)
                {
                    n.healthBar.transform.localScale = new Vector3(0, 0, 1);
                }
                else
                {
                    n.healthBar.transform.localScale = new Vector3(n.health / n.healthMax, 0.6f / n.transform.lossyScale.y, 1);
                }
            }
            if (n.shieldRadius > 0 && n.shieldBar != null)
            {
                n.ManageShield();
            }
        }
        // Refreshes the game display, the resource display and the star page so they show the
        // values kept or restored above.
        game.UpdateDisplay();
        game.UpdateResourceDisplay();
        UpdateStarDisplay();
    }
}
