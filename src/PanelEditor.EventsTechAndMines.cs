/*
 * Editor panel handlers for scripted events, their trigger and action elements, tech capsules,
 * debris and mines. ShowEvent rebuilds the element button list for the current event, and
 * SelectElement fills the variable editor for one element. Most edit handlers change game.events,
 * then call ShowEvent and then SelectElement, because ShowEvent itself clears the selection.
 * Handlers with a verified flag open a confirmation through ShowVerification when it is false, and
 * act when it is true. Shared state is currentEvent, currentElement, currentElementID and the
 * buttons array, whose indices are positions in the current event's element list. Tech capsules
 * and mines go at the mouse position inside the nearest star system, and debris goes into the next
 * free slot of a fixed ring of slots.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public partial class PanelEditor : MonoBehaviour
{
    /// <summary>
    /// Redraws the element list for event e, or for the dropdown's current value when e is -1, and
    /// leaves no element selected.
    /// </summary>
    public void ShowEvent(int e)
    {
        if (e == -1)
        {
            e = eventDropdown.value;
        }
        // Writing the index back keeps the dropdown in step when e was passed in directly.
        eventDropdown.value = e;
        eventName.text = game.events[e].eventName;
        eventComplete.isOn = game.events[e].complete;
        eventLog.isOn = game.events[e].log;
        // currentEvent still holds the previous event here, so this check must come before the
        // assignment below.
        if (currentEvent != e)
        {
            elementScrollBar.value = 0f; // Reset scroll bar when going from one event to the next
        }
        currentEvent = e;
        // Buttons from the previous draw are destroyed before new ones are made, so repeated calls
        // do not stack buttons in the scroll content.
        if (buttons != null)
        {
            foreach (var button in buttons)
            {
                Destroy(button.gameObject);
            }
        }
        // The array has one entry per element, and each button is stored at its element's index.
        // That lets SelectElement(j) and buttons[j] refer to elements[j]. Elements whose type is
        // neither "Trigger" nor "Action" get no button.
        buttons = new ElementButton[game.events[currentEvent].elements.Count];
        // Layout trace for two triggers and one action: the trigger buttons sit at -25 and -75,
        // the actions label at -125, and the action button at -150. The final height is -200, so
        // the content becomes 200 tall.
        var height = -25f;
        var j = 0;
        // The first pass places only triggers and the second only actions, so every trigger is
        // listed above every action, whatever their order in the list.
        foreach (var element in game.events[currentEvent].elements)
        {
            if (element.type == "Trigger")
            {
                var button = Instantiate(prefabElementButton);
                button.transform.SetParent(elementScrollContent.transform);
                button.GetComponent<RectTransform>().anchoredPosition = new Vector3(0, height);
                buttons[j] = button.GetComponent<ElementButton>();
                buttons[j].Setup(game, this, j, element.elementName + "\n" + element.GetDescription());
                height -= 50f;
            }
            // j advances for every element, not only matching ones, so it stays equal to the
            // element's list index.
            j++;
        }
        labelActions.anchoredPosition = new Vector3(0, height);
        height -= 25f;
        j = 0;
        foreach (var element in game.events[currentEvent].elements)
        {
            if (element.type == "Action")
            {
                var button = Instantiate(prefabElementButton);
                button.transform.SetParent(elementScrollContent.transform);
                button.GetComponent<RectTransform>().anchoredPosition = new Vector3(0, height);
                buttons[j] = button.GetComponent<ElementButton>();
                buttons[j].Setup(game, this, j, element.elementName + "\n" + element.GetDescription());
                height -= 50f;
            }
            j++;
        }
        // The content height is the positive total of all the offsets used above.
        elementScrollContent.sizeDelta = new Vector2(0, -height);
        var maskHeight = elementScrollMask.sizeDelta.y;
        var contentHeight = elementScrollContent.sizeDelta.y;
        // The bar's handle size is the visible fraction. For example, a mask of 100 over content
        // of 200 gives 0.5, and content shorter than the mask is clamped to 1.
        elementScrollBar.size = Mathf.Clamp(maskHeight / contentHeight, 0f, 1f);
        elementScrollContent.anchoredPosition = Vector3.zero; // Reset element scroll
        UpdateElementScroll();
        // SelectElement(-1) clears the variable editor and resets the old highlight, so callers
        // that want a selection must call SelectElement after this.
        SelectElement(-1);
    }

    /// <summary>
    /// The new event is shown by index Count - 1, which assumes eventsScript.AddEvent appends to
    /// game.events.
    /// </summary>
    public void AddEvent()
    {
        game.eventsScript.AddEvent();
        UpdateEventEditor(game.events.Count - 1);
    }

    public void UpdateEvent()
    {
        // Event 0 is protected. Instead of saving, its name, completion and log toggles are reset
        // to the stored values.
        if (currentEvent == 0)
        {
            ShowVerification("Error", "You cannot change the name or completion status of this event", "Ok", "Cancel");
            eventName.text = game.events[currentEvent].eventName;
            eventComplete.isOn = game.events[currentEvent].complete;
            eventLog.isOn = game.events[currentEvent].log;
        }
        else
        {
            game.events[currentEvent].eventName = eventName.text;
            game.events[currentEvent].complete = eventComplete.isOn;
            game.events[currentEvent].log = eventLog.isOn;
            UpdateEventEditor(currentEvent);
        }
    }

    /// <summary>
    /// After removal the previous event is shown. currentEvent is not 0 on this path, so
    /// currentEvent - 1 is a valid index.
    /// </summary>
    public void RemoveEvent(bool verified)
    {
        if (currentEvent == 0)
        {
            ShowVerification("Error", "You cannot remove this event", "Ok", "Cancel");
        }
        else if (verified)
        {
            game.eventsScript.RemoveEvent(currentEvent);
            UpdateEventEditor(currentEvent - 1);
        }
        else
        {
            ShowVerification("Remove Event", "Are you sure you want to remove this event and all triggers and actions with it?", "Yes", "Cancel");
        }
    }

    /// <summary>
    /// currentElement is -1 when nothing is selected, so that case only shows an error.
    /// </summary>
    public void RemoveElement(bool verified)
    {
        if (currentElement == -1)
        {
            ShowVerification("Error", "Select a trigger or action to remove", "Ok", "Cancel");
        }
        else if (verified)
        {
            game.events[currentEvent].elements.RemoveAt(currentElement);
            // Clearing the selection before redrawing means the removed element's index is not
            // kept as currentElement.
            currentElement = -1;
            ShowEvent(currentEvent);
        }
        else
        {
            // The dialog title and text use the element's type, so they read "Trigger" or
            // "Action".
            ShowVerification("Remove " + game.events[currentEvent].elements[currentElement].type, "Are you sure you want to remove this " + game.events[currentEvent].elements[currentElement].type + "?", "Yes", "Cancel");
        }
    }

    /// <summary>
    /// Maps the scroll bar value from 0 to 1 onto a content offset from 0 to (content - mask). For
    /// example, mask 100, content 300 and value 0.5 put the content at y 100.
    /// </summary>
    public void UpdateElementScroll()
    {
        var maskHeight = elementScrollMask.sizeDelta.y;
        var contentHeight = elementScrollContent.sizeDelta.y;
        // When the content fits, its position is left as it is; ShowEvent has already reset it to
        // zero.
        if (contentHeight > maskHeight) // Disable scroll if content fits without it
        {
            elementScrollContent.anchoredPosition = new Vector3(0, -(maskHeight - contentHeight) * elementScrollBar.value, 0);
        }
    }

    public void AddElement(string type)
    {
        game.events[currentEvent].AddElement(type);
        // The scroll offset is read before ShowEvent, because ShowEvent resets the content
        // position to zero.
        var scrollPosition = elementScrollContent.anchoredPosition.y;
        ShowEvent(currentEvent);
        var maskHeight = elementScrollMask.sizeDelta.y;
        var contentHeight = elementScrollContent.sizeDelta.y; // element scroller is updated in the showevent function
        // Turns the old pixel offset back into a bar value for the new, taller content, so the
        // view stays put. For example, offset 100 with content 350 and mask 100 gives value 0.4.
        elementScrollBar.value = scrollPosition / -(maskHeight - contentHeight);
        if (contentHeight > maskHeight) // Disable scroll if content fits without it
        {
            elementScrollContent.anchoredPosition = new Vector3(0, -(maskHeight - contentHeight) * elementScrollBar.value, 0);
        }
        // The last element in the list is selected, so the button just added is highlighted.
        SelectElement(game.events[currentEvent].elements.Count - 1);
    }

    /// <summary>
    /// Highlights element e and shows its variables, or clears the editor when e is -1. The
    /// previous highlight is reset first, with a bounds check because the button array may have
    /// been rebuilt since.
    /// </summary>
    public void SelectElement(int e)
    {
        if (currentElement >= 0 && currentElement < buttons.Length)
        {
            buttons[currentElement].foreground.color = Color.white;
        }
        // All five slots of every value type are hidden first. Only the slots the element's
        // variables use are turned back on below.
        for (var j = 0; j < 5; j++)
        {
            varInt[j].gameObject.SetActive(false);
            varFloat[j].gameObject.SetActive(false);
            varString[j].gameObject.SetActive(false);
            varVector2[j].gameObject.SetActive(false);
            varBool[j].gameObject.SetActive(false);
        }
        elementDropdown.Hide();
        if (e == -1)
        {
            currentElement = -1;
            elementType.text = "Trigger:";
            elementDropdown.ClearOptions();
            // The editor has ten variable labels, indexed 0 to 9.
            for (var j = 0; j < 10; j++)
            {
                elementVariableLabel[j].gameObject.SetActive(false);
            }
            elementDescription.text = string.Empty;
        }
        else
        {
            currentElement = e;
            buttons[currentElement].foreground.color = Color.green;
            elementType.text = game.events[currentEvent].elements[e].type + ":";
            // The dropdown offers only element names of the same type as this element, sorted by
            // name. Its option index is therefore not an element ID.
            var list = new List<string>();
            for (int j = 0; j < game.elementName.Length; j++)
            {
                if (game.elementType[j] == game.events[currentEvent].elements[e].type)
                {
                    list.Add(game.elementName[j]);
                }
            }
            list.Sort();
            elementDropdown.ClearOptions();
            elementDropdown.AddOptions(list);
            currentElementID = game.events[currentEvent].elements[currentElement].elementID;
            elementDescription.text = "<color=white>Description:</color>\n" + game.elementDescription[currentElementID];
            // Picks the dropdown entry whose text matches this element's name.
            for (var j = 0; j < list.Count; j++)
            {
                if (list[j] == game.events[currentEvent].elements[e].elementName)
                {
                    elementDropdown.value = j;
                }
            }
            // Labels are stacked downward from the type label's height, 20 units per variable.
            var y = elementType.rectTransform.localPosition.y;
            // The output is based on element id not the sorted list id, so the game element id is displayed which cannot be changed
            // Only the element name can be changed which has its game element id restored
            for (var j = 0; j < 10; j++)
            {
                // There are up to ten labels, but each label j points through elementVarIndex at
                // one of five slots per value type. So varInt and the other fields are indexed by
                // slot, not by j.
                if (j < game.elementVarName[currentElementID].Count)
                {
                    elementVariableLabel[j].gameObject.SetActive(true);
                    elementVariableLabel[j].text = game.elementVarName[currentElementID][j];
                    // y is lowered before each label is placed, so the first label sits 20 below
                    // the type label.
                    y -= 20f;
                    elementVariableLabel[j].rectTransform.localPosition = new Vector3(elementVariableLabel[j].rectTransform.anchoredPosition.x, y, 0);
                    var slot = game.elementVarIndex[currentElementID][j];
                    var varType = game.elementVarType[currentElementID][j];
                    var element = game.events[currentEvent].elements[currentElement];
                    if (varType == "I")
                    {
                        if (!varInt[slot].gameObject.activeSelf)
                        {
                            varInt[slot].gameObject.SetActive(true);
                        }
                        // Each field is placed 0.6 below its label's y and keeps its own x.
                        varInt[slot].GetComponent<RectTransform>().localPosition = new Vector3(varInt[slot].GetComponent<RectTransform>().localPosition.x, y - 0.6f, 0);
                        varInt[slot].text = element.vInt[slot].ToString();
                    }
                    else if (varType == "F")
                    {
                        if (!varFloat[slot].gameObject.activeSelf)
                        {
                            varFloat[slot].gameObject.SetActive(true);
                        }
                        varFloat[slot].GetComponent<RectTransform>().localPosition = new Vector3(varFloat[slot].GetComponent<RectTransform>().localPosition.x, y - 0.6f, 0);
                        varFloat[slot].text = element.vFloat[slot].ToString();
                    }
                    else if (varType == "S")
                    {
                        if (!varString[slot].gameObject.activeSelf)
                        {
                            varString[slot].gameObject.SetActive(true);
                        }
                        varString[slot].GetComponent<RectTransform>().localPosition = new Vector3(varString[slot].GetComponent<RectTransform>().localPosition.x, y - 0.6f, 0);
                        varString[slot].text = element.vString[slot];
                        // Only a label whose text is exactly "Message" gets the enlarged text box
                        // and an extra 110 units of downward space. Other string fields are set
                        // back to the normal size, so a slot reused for a shorter field shrinks
                        // again.
                        if (elementVariableLabel[j].text.Equals("Message")) // For a message, make the textarea a lot bigger than normal
                        {
                            varString[slot].GetComponent<RectTransform>().sizeDelta = new Vector2(575f, 260f);
                            varString[slot].textComponent.GetComponent<RectTransform>().sizeDelta = new Vector2(1090f, 520f);
                            y -= 110f;
                        }
                        else // Otherwise just put it back to normal
                        {
                            varString[slot].GetComponent<RectTransform>().sizeDelta = new Vector2(315f, 54f);
                            varString[slot].textComponent.GetComponent<RectTransform>().sizeDelta = new Vector2(560f, 100f);
                        }
                    }
                    else if (varType == "V")
                    {
                        if (!varVector2[slot].gameObject.activeSelf)
                        {
                            varVector2[slot].gameObject.SetActive(true);
                        }
                        varVector2[slot].GetComponent<RectTransform>().localPosition = new Vector3(varVector2[slot].GetComponent<RectTransform>().localPosition.x, y - 0.6f, 0);
                        // A Vector2 slot has two text fields, one for x and one for y.
                        varVector2X[slot].text = element.vVector2[slot].x.ToString();
                        varVector2Y[slot].text = element.vVector2[slot].y.ToString();
                    }
                    else if (varType == "B")
                    {
                        if (!varBool[slot].gameObject.activeSelf)
                        {
                            varBool[slot].gameObject.SetActive(true);
                        }
                        varBool[slot].GetComponent<RectTransform>().localPosition = new Vector3(varBool[slot].GetComponent<RectTransform>().localPosition.x, y - 0.6f, 0);
                        varBool[slot].isOn = element.vBool[slot];
                    }
                }
                else
                {
                    elementVariableLabel[j].gameObject.SetActive(false);
                }
            }
        }
    }

    /// <summary>
    /// Finds the element ID whose name matches the selected dropdown text and whose type matches
    /// the current element. If several match, the last one wins.
    /// </summary>
    public void ChangeElementType()
    {
        var i = -1;
        for (var j = 0; j < game.elementName.Length; j++)
        {
            if (game.elementName[j] == elementDropdown.options[elementDropdown.value].text && game.elementType[j] == game.events[currentEvent].elements[currentElement].type)
            {
                i = j;
            }
        }
        // The selected element's ID and name are replaced. Its stored slot values are left
        // unchanged.
        game.events[currentEvent].elements[currentElement].elementID = i;
        game.events[currentEvent].elements[currentElement].elementName = game.elementName[i];
        // ShowEvent clears the selection, so the index is saved here and selected again afterward.
        var selected = currentElement;
        ShowEvent(currentEvent);
        SelectElement(selected);
    }

    /// <summary>
    /// Writes the editor fields back into the selected element, one declared variable at a time,
    /// using the same slot mapping as SelectElement.
    /// </summary>
    public void UpdateElement()
    {
        for (var j = 0; j < game.elementVarName[currentElementID].Count; j++)
        {
            var slot = game.elementVarIndex[currentElementID][j];
            var type = game.elementVarType[currentElementID][j];
            var element = game.events[currentEvent].elements[currentElement];
            if (type == "I")
            {
                // A field is parsed only when its text differs from the stored value's ToString,
                // so untouched fields keep their exact stored value.
                if (varInt[slot].text != element.vInt[slot].ToString()) // If value has changed
                {
                    // TryParse writes straight into the element's array. On failure the slot
                    // becomes 0 and a message is shown.
                    if (!int.TryParse(varInt[slot].text, out element.vInt[slot]))
                    {
                        AddMessage("Invalid number: must be an integer");
                    }
                }
            }
            else if (type == "F")
            {
                if (varFloat[slot].text != element.vFloat[slot].ToString()) // If value has changed
                {
                    if (!float.TryParse(varFloat[slot].text, out element.vFloat[slot]))
                    {
                        AddMessage("Invalid number: must be a number");
                    }
                }
            }
            else if (type == "S")
            {
                if (varString[slot].text != element.vString[slot])
                {
                    element.vString[slot] = varString[slot].text;
                }
            }
            else if (type == "V")
            {
                // If either component changed, both x and y are parsed again. A failed component
                // becomes 0 with its own message.
                if (varVector2X[slot].text != element.vVector2[slot].x.ToString() || varVector2Y[slot].text != element.vVector2[slot].y.ToString())
                {
                    if (!float.TryParse(varVector2X[slot].text, out element.vVector2[slot].x))
                    {
                        AddMessage("Invalid number: must be an number");
                    }
                    if (!float.TryParse(varVector2Y[slot].text, out element.vVector2[slot].y))
                    {
                        AddMessage("Invalid number: must be an number");
                    }
                }
            }
            else if (type == "B")
            {
                if (varBool[slot].isOn != element.vBool[slot])
                {
                    element.vBool[slot] = varBool[slot].isOn;
                }
            }
        }
        // The redraw clears the selection, so the index is saved and selected again, and the
        // fields show the values as stored.
        var selected = currentElement;
        ShowEvent(currentEvent);
        SelectElement(selected);
    }

    /// <summary>
    /// Appends a duplicate of the selected element to the end of the current event and selects the
    /// copy.
    /// </summary>
    public void CopyElement()
    {
        if (currentElement == -1)
        {
            ShowVerification("Error", "Select a trigger or action to copy", "Ok", "Cancel");
            return;
        }
        // The copy is added before element1 is read. currentElement still indexes the original,
        // because adding to the end does not shift earlier items.
        game.events[currentEvent].elements.Add(new Element());
        var element1 = game.events[currentEvent].elements[currentElement];
        var element2 = game.events[currentEvent].elements[game.events[currentEvent].elements.Count - 1];
        element2.elementID = element1.elementID;
        element2.elementName = element1.elementName;
        element2.game = element1.game;
        element2.type = element1.type;
        for (var j = 0; j < 5; j++)
        {
            element2.vInt[j] = element1.vInt[j];
            element2.vFloat[j] = element1.vFloat[j];
            element2.vString[j] = element1.vString[j];
            // Vector2 is a struct, so this assignment copies the value.
            element2.vVector2[j] = element1.vVector2[j];
            element2.vBool[j] = element1.vBool[j];
        }
        ShowEvent(currentEvent);
        SelectElement(game.events[currentEvent].elements.Count - 1);
    }

    /// <summary>
    /// Appends a new event, copies the current event's name, flags and elements into it, then shows
    /// it.
    /// </summary>
    public void CopyEvent()
    {
        game.eventsScript.AddEvent();
        var event1 = game.events[currentEvent];
        var event2 = game.events[game.events.Count - 1];
        // ResetEvent runs on the new event before anything is copied into it.
        event2.ResetEvent();
        event2.eventName = event1.eventName;
        event2.complete = event1.complete;
        event2.log = event1.log;
        var j = 0;
        foreach (var element1 in event1.elements)
        {
            event2.elements.Add(new Element());
            // elements[j] is taken as the element just added, with j counting the copied elements.
            var element2 = event2.elements[j];
            element2.elementID = element1.elementID;
            element2.elementName = element1.elementName;
            element2.game = element1.game;
            element2.type = element1.type;
            for (var k = 0; k < 5; k++)
            {
                element2.vInt[k] = element1.vInt[k];
                element2.vFloat[k] = element1.vFloat[k];
                element2.vString[k] = element1.vString[k];
                element2.vVector2[k] = element1.vVector2[k];
                element2.vBool[k] = element1.vBool[k];
            }
            j++;
        }
        UpdateEventEditor(game.events.Count - 1);
    }

    /// <summary>
    /// Returns true when any of the listed text fields has keyboard focus.
    /// </summary>
    public bool IgnoreInput()
    {
        if (starName.isFocused)
        {
            return true;
        }
        if (planetName.isFocused)
        {
            return true;
        }
        if (eventName.isFocused)
        {
            return true;
        }
        for (var j = 1; j < playerUpgradeLevel.Length; j++)
        {
            if (playerUpgradeLevel[j].isFocused)
            {
                return true;
            }
            if (playerUpgradeMax[j].isFocused)
            {
                return true;
            }
        }
        // varInt.Length bounds this loop, and the same index is used for the float, string and
        // vector fields.
        for (var j = 0; j < varInt.Length; j++)
        {
            if (varInt[j].isFocused)
            {
                return true;
            }
            if (varFloat[j].isFocused)
            {
                return true;
            }
            if (varString[j].isFocused)
            {
                return true;
            }
            if (varVector2X[j].isFocused)
            {
                return true;
            }
            if (varVector2Y[j].isFocused)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Moves the help page of the current editor section by change and wraps it at both ends. With
    /// three pages, page 0 with change -1 becomes 2, and page 2 with change +1 becomes 0.
    /// </summary>
    public void SetHelpPage(int change)
    {
        editorHelpPage[editorSection] += change;
        if (editorHelpPage[editorSection] < 0)
        {
            editorHelpPage[editorSection] = game.editorHelp[editorSection].Count - 1;
        }
        if (editorHelpPage[editorSection] > game.editorHelp[editorSection].Count - 1)
        {
            editorHelpPage[editorSection] = 0;
        }
        UpdateHelp();
    }

    public void UpdateHelp()
    {
        // Shows the selected help page of the current section in that section's help text.
        helpText[editorSection].text = game.editorHelp[editorSection][editorHelpPage[editorSection]];
    }

    public void ResetTime()
    {
        game.elapsedTime = 0;
    }

    /// <summary>
    /// When verified, every event's complete flag is cleared, event 0 included. Names, elements and
    /// log flags are left unchanged.
    /// </summary>
    public void ResetEvents(bool verified)
    {
        game.PreventSelection();
        if (verified)
        {
            foreach (var e in game.events)
            {
                e.complete = false;
            }
        }
        else
        {
            ShowVerification("Reset Events", "Are you sure you want to reset all events? This will set the completion status to false for all objectives.", "Yes", "Cancel");
        }
    }

    /// <summary>
    /// When verified, event 0 is rebuilt as "Objectives" with one Trigger element followed by one
    /// Action element.
    /// </summary>
    public void ResetObjectives(bool verified)
    {
        game.PreventSelection();
        if (verified)
        {
            // ResetEvent runs first, so the element adds below are expected to produce indices 0
            // and 1.
            game.events[0].ResetEvent();
            game.events[0].eventName = "Objectives";
            game.events[0].complete = false;
            game.events[0].elements.Add(new Element());
            game.events[0].elements[0].game = game;
            // Each name is read from game.elementName at the same ID, so the element's name
            // matches its ID.
            game.events[0].elements[0].elementID = 43;
            game.events[0].elements[0].elementName = game.elementName[43];
            game.events[0].elements[0].type = "Trigger";
            game.events[0].elements.Add(new Element());
            game.events[0].elements[1].game = game;
            game.events[0].elements[1].elementID = 202;
            game.events[0].elements[1].elementName = game.elementName[202];
            game.events[0].elements[1].type = "Action";
        }
        else
        {
            ShowVerification("Reset Objectives", "Are you sure you want to reset objectives? This will reset the first event back to default objectives based on the current star count.", "Yes", "Cancel");
        }
    }

    /// <summary>
    /// Swaps the selected element with the nearest element of the same type in the given direction
    /// (1 or -1). Other directions, and an element with no such neighbour, leave the list
    /// unchanged.
    /// </summary>
    public void MoveElement(int Direction)
    {
        if (currentElement == -1)
        {
            ShowVerification("Error", "Select a trigger or action", "Ok", "Cancel");
        }
        else
        {
            // The type comes from the selected element's ID in game.elementType, not from the
            // element's own type field.
            var type = game.elementType[currentElementID];
            var elementSwap = -1;
            if (Direction == 1)
            {
                // Example: with elements Trigger0, Action1, Trigger2, moving Trigger0 by 1 skips
                // the action and swaps with index 2.
                for (var i = currentElement + 1; i < game.events[currentEvent].elements.Count; i++)
                {
                    if (game.events[currentEvent].elements[i].type.Equals(type))
                    {
                        elementSwap = i;
                        break;
                    }
                }
            }
            else if (Direction == -1)
            {
                for (var i = currentElement - 1; i >= 0; i--)
                {
                    if (game.events[currentEvent].elements[i].type.Equals(type))
                    {
                        elementSwap = i;
                        break;
                    }
                }
            }
            if (elementSwap != -1)
            {
                var element = game.events[currentEvent].elements[currentElement];
                game.events[currentEvent].elements[currentElement] = game.events[currentEvent].elements[elementSwap];
                game.events[currentEvent].elements[elementSwap] = element;
                // Selection follows the moved element to its new index, elementSwap.
                ShowEvent(currentEvent);
                SelectElement(elementSwap);
            }
        }
    }

    /// <summary>
    /// Walks every debris slot and destroys each active one with debriType 0.
    /// </summary>
    public void DeleteAllAsteroids(bool verified)
    {
        if (verified)
        {
            for (var i = 0; i < game.maxDebris; i++)
            {
                if (game.debriActive[i] && game.debris[i].debriType == 0)
                {
                    game.debris[i].DestroyDebri();
                }
            }
        }
        else
        {
            ShowVerification("Delete All Asteroids", "Are you sure you want to delete all asteroids on the entire map?", "Yes", "Cancel");
        }
    }

    /// <summary>
    /// Same scan as above, for debriType 1.
    /// </summary>
    public void DeleteAllMoons(bool verified)
    {
        if (verified)
        {
            for (var i = 0; i < game.maxDebris; i++)
            {
                if (game.debriActive[i] && game.debris[i].debriType == 1)
                {
                    game.debris[i].DestroyDebri();
                }
            }
        }
        else
        {
            ShowVerification("Delete All Moons", "Are you sure you want to delete all moons on the entire map?", "Yes", "Cancel");
        }
    }

    /// <summary>
    /// Same scan as above, for debriType 2.
    /// </summary>
    public void DeleteAllDebris(bool verified)
    {
        if (verified)
        {
            for (var i = 0; i < game.maxDebris; i++)
            {
                if (game.debriActive[i] && game.debris[i].debriType == 2)
                {
                    game.debris[i].DestroyDebri();
                }
            }
        }
        else
        {
            ShowVerification("Delete All Debris", "Are you sure you want to delete all debris on the entire map?", "Yes", "Cancel");
        }
    }

    /// <summary>
    /// Sets movingEvents and records the mouse position at which the drag starts.
    /// </summary>
    public void StartMovingEvents()
    {
        game.PreventSelection();
        movingEvents = true;
        eventsOffsetStart = Input.mousePosition;
    }

    /// <summary>
    /// Persistent listener 0 is switched off while the value is set, so this change does not fire
    /// that listener. Afterward it is set back to RuntimeOnly.
    /// </summary>
    public void SetDropdownValue(Dropdown d, int v)
    {
        d.onValueChanged.SetPersistentListenerState(0, UnityEngine.Events.UnityEventCallState.Off);
        d.value = v;
        d.onValueChanged.SetPersistentListenerState(0, UnityEngine.Events.UnityEventCallState.RuntimeOnly);
    }

    /// <summary>
    /// Places a tech capsule at the mouse position if that point lies inside the nearest star
    /// system.
    /// </summary>
    public void AddTech()
    {
        // The mouse pixel position is scaled by gameUnitToPixel and then shifted by the screen's
        // world-bounds origin to get world coordinates.
        var position = Input.mousePosition * game.cameraController.gameUnitToPixel + new Vector3(game.cameraController.screenWorldBounds.x, game.cameraController.screenWorldBounds.y);
        position.z = -50f;
        var position2 = new Vector2(position.x, position.y);
        var star = game.stars[0];
        var nearestDistance = 9999999f;
        for (var i = 0; i < game.starCount; i++)
        {
            // Distance to a system's edge is the distance to its center minus its system size, and
            // is negative when the point is inside. The star with the smallest value is kept.
            var distance = Vector3.Distance(position, game.stars[i].centerPoint) - game.stars[i].systemSize;
            if (distance < nearestDistance)
            {
                star = game.stars[i];
                nearestDistance = distance;
            }
        }
        var starDistance = Vector2.Distance(position2, star.centerPoint2);
        // A zero or positive margin means the point lies within the chosen system's radius.
        if (star.systemSize - starDistance < 0f)
        {
            AddMessage("Tech capsule would be outside of a star system");
        }
        else
        {
            var capsuleObject = Instantiate(game.prefabTechCapsule);
            var capsule = capsuleObject.GetComponent<TechCapsule>();
            game.techCapsules.Add(capsule);
            capsule.transform.position = position;
            capsule.collected = false;
            capsule.centerPoint = position;
            capsule.centerPoint2 = position2;
            // New capsules start as techType 1, the first upgrade entry in UpdateTechDisplay's
            // dropdown.
            capsule.techType = 1;
            capsule.game = game;
            capsule.starNumber = star.starNumber;
            // techID is the capsule's index in game.techCapsules.
            capsule.techID = game.techCapsules.Count - 1;
        }
    }

    public void UpdateTechDisplay()
    {
        var capsule = game.techCapsules[i];
        techLabelTechID.text = "ID: " + i;
        techCollected.isOn = capsule.collected;
        techTechType.ClearOptions();
        var list = new List<string>();
        // Dropdown indices 0 to 14 are upgrades 1 to 15. Index 15 and above are units, starting at
        // unit 0.
        for (var k = 1; k <= 15; k++)
        {
            list.Add(game.upgradeNames[k] + " Upgrade");
        }
        for (var k = 0; k < game.units; k++)
        {
            list.Add(game.unitName[k] + " Unit");
        }
        techTechType.AddOptions(list);
        techTechType.Hide();
        // Positive techType t maps to index t - 1, and zero or negative t maps to -t + 15. For
        // example, techType 3 gives index 2, and techType -2 gives index 17, which is unit 2.
        SetDropdownValue(techTechType, capsule.techType > 0 ? capsule.techType - 1 : -capsule.techType + 15);
    }

    public void UpdateTech()
    {
        var capsule = game.techCapsules[i];
        capsule.collected = techCollected.isOn;
        // Inverse of the mapping in UpdateTechDisplay. Index 2 gives techType 3, index 15 gives 0,
        // and index 17 gives -2.
        capsule.techType = (techTechType.value < 15) ? techTechType.value + 1 : -(techTechType.value - 15);
        UpdateTechDisplay();
    }

    /// <summary>
    /// Moves the capsule to position3, but only if its new center stays inside the system of the
    /// star it was placed in.
    /// </summary>
    public void UpdateTechPosition(Vector3 position3)
    {
        var capsule = game.techCapsules[i];
        var starNumber = capsule.starNumber;
        var oldCenterPoint2 = capsule.centerPoint2;
        var position2 = new Vector2(position3.x, position3.y);
        // The move is applied as an offset from the old center, so the transform and both stored
        // centers shift by the same amount.
        var offset2 = position2 - oldCenterPoint2;
        var offset3 = new Vector3(offset2.x, offset2.y);
        var starCenterPoint2 = game.stars[starNumber].centerPoint2;
        var systemSize = game.stars[starNumber].systemSize;
        // capsule.centerPoint2 + offset2 equals the requested position, so the check uses the
        // destination point.
        if (systemSize < Vector2.Distance(starCenterPoint2, capsule.centerPoint2 + offset2))
        {
            AddMessage("Cannot move tech capsule because it would be moved outside the star system");
        }
        else
        {
            capsule.transform.position += offset3;
            capsule.centerPoint += offset3;
            capsule.centerPoint2 += offset2;
        }
    }

    public void CreateDebri(int type, int star, int orbittype, int orbitobjectid, float orbitdistance, float orbitspeed, float orbitrotation, float rotationspeed, float metal, int ring)
    {
        var probes = 0;
        // Searches the debris slots as a ring, starting at lastDebriAdded and wrapping at
        // maxDebris. probes counts tries, and the search gives up after maxDebris + 1 of them. For
        // example, with maxDebris 4, slot 3 taken and slot 0 free, a search from 3 lands on 0.
        while (probes <= game.maxDebris && game.debriActive[lastDebriAdded])
        {
            lastDebriAdded++;
            probes++;
            if (lastDebriAdded == game.maxDebris)
            {
                lastDebriAdded = 0;
            }
        }
        // The search gave up after maxDebris + 1 tries, so every slot is in use.
        if (probes > game.maxDebris)
        {
            AddMessage("Cannot exceed debris limit of " + game.maxDebris);
        }
        else
        {
            var slot = lastDebriAdded;
            // The debris type picks the prefab from game.prefabDebris, and the same value is
            // stored as debriType.
            var debriObject = Instantiate(game.prefabDebris[type]);
            debriObject.transform.SetParent(game.folderDebris.transform);
            game.debris[slot] = debriObject.GetComponent<Debris>();
            game.debris[slot].debriID = slot;
            game.debris[slot].starNumber = star;
            game.debris[slot].debriType = type;
            game.debris[slot].orbitType = orbittype;
            game.debris[slot].orbitObjectID = orbitobjectid;
            game.debris[slot].orbitDistance = orbitdistance;
            game.debris[slot].orbitSpeed = orbitspeed;
            game.debris[slot].orbitRotation = orbitrotation;
            game.debris[slot].rotationSpeed = rotationspeed;
            game.debris[slot].metal = metal;
            game.debris[slot].game = game;
            game.debris[slot].ring = ring;
            // Each colour channel is random between 0.4 and 0.6.
            game.debris[slot].color = new Color(UnityEngine.Random.Range(0.4f, 0.6f), UnityEngine.Random.Range(0.4f, 0.6f), UnityEngine.Random.Range(0.4f, 0.6f));
            game.debriActive[slot] = true;
            // The slot is also listed under its star in game.starDebri.
            game.starDebri[star].Add(slot);
            // Moving past the used slot makes the next search start at the following slot,
            // wrapping to 0.
            lastDebriAdded++;
            if (lastDebriAdded == game.maxDebris)
            {
                lastDebriAdded = 0;
            }
        }
    }

    /// <summary>
    /// Places a mine at the mouse position, using the same nearest-system test as AddTech.
    /// </summary>
    public void AddMine()
    {
        var position = Input.mousePosition * game.cameraController.gameUnitToPixel + new Vector3(game.cameraController.screenWorldBounds.x, game.cameraController.screenWorldBounds.y);
        position.z = -50f;
        var position2 = new Vector2(position.x, position.y);
        var star = game.stars[0];
        var nearestDistance = 9999999f;
        for (var i = 0; i < game.starCount; i++)
        {
            var distance = Vector3.Distance(position, game.stars[i].centerPoint) - game.stars[i].systemSize;
            if (distance < nearestDistance)
            {
                star = game.stars[i];
                nearestDistance = distance;
            }
        }
        var starDistance = Vector2.Distance(position2, star.centerPoint2);
        if (star.systemSize - starDistance < 0f)
        {
            AddMessage("Mine would be outside of a star system");
        }
        else
        {
            var mineObject = Instantiate(game.prefabProjectile[10]);
            var mine = mineObject.GetComponent<Projectile>();
            // Range is 75 × (1 + range level × benefit) × 1.2. For example, level 2 with benefit
            // 0.1 gives 75 × 1.2 × 1.2 = 108. Damage is unitAbilityDamage[12] scaled by the damage
            // upgrade in the same way.
            mine.CreateProjectile(game, star.player, star.starNumber, position, position, -1, 0, 0, 75f * (1f + game.upgradeLevel[(int)GameController.upgradeName.weaponryRange, star.player] * game.upgradeBenefit[(int)GameController.upgradeName.weaponryRange]) * 1.2f, game.unitAbilityDamage[12] * (1f + game.upgradeLevel[(int)GameController.upgradeName.weaponryDamage, star.player] * game.upgradeBenefit[(int)GameController.upgradeName.weaponryDamage]), Vector2.zero, 5f, 0f);
        }
    }

    /// <summary>
    /// When verified, every object tagged "Projectile" is checked, and each one with weaponType 10
    /// and a starNumber equal to i is destroyed.
    /// </summary>
    public void ClearMines(bool verified)
    {
        if (verified)
        {
            var projectileObjects = GameObject.FindGameObjectsWithTag("Projectile");
            foreach (var projectileObject in projectileObjects)
            {
                var projectile = projectileObject.GetComponent<Projectile>();
                if (projectile.starNumber == i && projectile.weaponType == 10)
                {
                    projectile.DestroyProjectile(false);
                }
            }
        }
        else
        {
            ShowVerification("Clear Mines", "Are you sure you want to clear all mines from this star system?", "Yes", "Cancel");
        }
    }
}
