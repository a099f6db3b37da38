/*
 * Runs the level's scripted events once per frame. An incomplete Event whose Trigger elements all
 * pass CheckTriggerCompletion is marked complete, and then each of its Action elements is carried
 * out through PerformAction. Both methods dispatch on elementID: 0 to 50 for triggers and 200 to
 * 260 for actions. They read their parameters from the element's vInt, vFloat, vBool, vString and
 * vVector2 slots and report rejected values through AddEventMessage. The class also keeps a queued
 * dialog panel, served by AddDialog and NextDialog, and a prompt panel. PromptSelection stores the
 * prompt choice, trigger 50 reads it, and Update clears it after one pass over the events. State
 * shared with GameController includes ten event timers and the destroyed-coordinate arrays, which
 * are reallocated at the end of every Update.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.IO;

// Event and trigger

public class Events : MonoBehaviour
{
	/// <summary>
	/// Start replaces this with the GameController on the first object tagged GameController. Every
	/// method below reads and writes level state through it, so they depend on Start having run
	/// unless the field was already assigned.
	/// </summary>
	public GameController game;

	// Dialog panel
	public RectTransform dialogPanel;
	/// <summary>
	/// Shows the speaker of the line at the front of the dialog queue. Any "&lt;name&gt;" in it is
	/// replaced by the player's name only when the line is displayed.
	/// </summary>
	public Text dialogPanelSpeaker;
	/// <summary>
	/// Body text of the front dialog line, with the same "&lt;name&gt;" replacement applied when it
	/// is shown.
	/// </summary>
	public Text dialogPanelText;

	/// <summary>
	/// Portrait objects indexed by portrait number. AddDialog and NextDialog loop from index 1 and
	/// activate only the entry equal to the line's portrait, so they never toggle element 0. With
	/// 27 slots, action 204 accepts portrait numbers 0 to 26, and 0 is replaced by the player's
	/// avatar.
	/// </summary>
	public GameObject[] dialoguePortrait = new GameObject[27];

	/// <summary>
	/// Queue of dialog bodies, where index 0 is the line currently on the panel. It runs parallel
	/// to dialogSpeakerList and dialogPortraitList: AddDialog appends to all three and NextDialog
	/// removes index 0 from all three. Any other code touching one of the lists must keep all three
	/// the same length.
	/// </summary>
	public List<string> dialogList = new List<string> ();
	/// <summary>
	/// Speakers for the queued lines, stored trimmed but with "&lt;name&gt;" still unreplaced.
	/// </summary>
	public List<string> dialogSpeakerList = new List<string> ();
	/// <summary>
	/// Portrait numbers for the queued lines, already resolved by AddDialog's speaker and avatar
	/// rules.
	/// </summary>
	public List<int> dialogPortraitList = new List<int> ();

	// Prompt panel
	public RectTransform promptPanel;
	/// <summary>
	/// Question text for the prompt panel, filled in by action 259.
	/// </summary>
	public Text promptPanelText;
	/// <summary>
	/// Action 259 only sets up indices 1 to 4, taking each label from the matching vString[1] to
	/// vString[4].
	/// </summary>
	public Button[] promptButton = new Button[5];
	/// <summary>
	/// Last prompt choice, written by PromptSelection and compared by trigger 50. When not in edit
	/// mode, Update resets it to 0 after each full pass over the events, so a choice is visible to
	/// exactly one evaluation pass. A result of 0 cannot be told apart from no choice at all.
	/// </summary>
	public int promptResult = 0;

	/// <summary>
	/// Copied from each incomplete event's log flag just before that event's triggers and actions
	/// run. As a result, AddEventMessage silently drops every message produced for an event with
	/// logging off, errors included. Between passes the field keeps the flag of the last incomplete
	/// event visited.
	/// </summary>
	public bool loggingOn = true;

	/// <summary>
	/// Finds the controller and hides the prompt panel. The dialog panel is left in whatever state
	/// the scene gives it.
	/// </summary>
	private void Start ()
    {
		// Indexing [0] throws if no object carries the GameController tag. If several carry it,
		// the first one returned by the search is used.
		game = GameObject.FindGameObjectsWithTag ("GameController") [0].GetComponent<GameController> ();
		// The prompt panel starts hidden until action 259 opens it.
		promptPanel.gameObject.SetActive (false);
	}

	/// <summary>
	/// Appends a blank event, so its ID is the old Count. That ID is the index that triggers 0 and
	/// 37 and actions 200 and 242 use.
	/// </summary>
	public void AddEvent()
	{
		game.events.Add (new Event());

		// ResetEvent is called on the entry just added, reached through Count - 1.
		game.events [game.events.Count - 1].ResetEvent ();
	}

	/// <summary>
	/// Removes an event by index, and every later event shifts down by one. Any element that stores
	/// an event ID by number (triggers 0 and 37, actions 200 and 242) then refers to a different
	/// event. An index outside the list throws from the indexer.
	/// </summary>
	public void RemoveEvent(int e)
	{
		game.events.Remove (game.events [e]);
	}

	/// <summary>
	/// Counts down the timers, evaluates events unless in edit mode, then resets the per-frame
	/// destroyed-coordinate arrays. Actions run inside the event loop, so later events in the same
	/// pass see what they change, while earlier events only see it on the next frame.
	/// </summary>
	public void Update()
	{
		// Cleared every frame before any action runs. Text written by actions 253 and 254
		// therefore stays on screen only while those actions keep running each frame.
		game.eventText.text = string.Empty;

        if (!game.paused)
        {
            // The ten timers are read by triggers 18 and 19 and set by actions 207 and 208. They
            // only run while the game is not paused. Example: a timer at 0.01 with a 0.016-second
            // frame drops to -0.006, is clamped to 0, and stays there until an action sets it
            // again.
            for (int i = 0; i < 10; i++)
            {
                game.eventTimer[i] -= Time.deltaTime;
                if (game.eventTimer[i] < 0) { game.eventTimer[i] = 0; }
            }
        }

        // In edit mode no events are evaluated and promptResult is not reset, but the timers above
        // and the arrays below are still updated.
        if (!game.editMode)
        {
            // j advances for every event, complete or not, so it always equals the event's index
            // in game.events for the Event Triggered log line.
            int j = 0;
			foreach (Event e in game.events)
			{
				// A completed event is skipped. It can only fire again after an action such as 200
				// or 242 sets complete back to false.
				if (e.complete == false) 
				{
					loggingOn = e.log;
					// Starts true, so an event with no Trigger elements fires on the first pass in
					// which it is incomplete.
					bool triggerComplete = true;

					// Triggers are checked in list order and the loop stops at the first failure.
					// Later triggers are not evaluated that frame: their error messages are not
					// logged, and one-shot triggers such as 21 are not consumed.
					foreach (Element g in e.elements) 
					{
						// Check triggers
						if (g.type == "Trigger") 
						{
							if (CheckTriggerCompletion (g) == false) {
								triggerComplete = false;
								break;
							}
						}
					}

					// Reached only when every Trigger element passed or none exists.
					if (triggerComplete) 
					{
						// With no arguments this logs a line of two spaces. Messages are
						// prepended, so this line ends up below the event's action lines and its
						// Event Triggered line, separating this event's block from older output.
						AddEventMessage ();
						// The event is marked complete before its actions run, so later events in
						// this pass already see it as done. An action that clears the flag again
						// suppresses the Event Triggered log below.
						e.complete = true;

						// Trigger actions
						foreach (Element g in e.elements) 
						{
							// Only Action elements run here; Trigger elements were already checked
							// above.
							if (g.type == "Action") 
							{
								// Mission complete (202) and mission failed (203) are skipped when
								// levelType is Editor. The event is reset to incomplete and
								// continue moves on to the next element, so the event's other
								// actions still run. They run again on every frame in which the
								// triggers still pass.
								if (g.elementID == 202 || g.elementID == 203)
								{
									// Consider it "finished" with victory or loss - unless we are in editor mode
									if (game.persistData.levelType == "Editor") 
									{
										e.complete = false;
										continue;
									}
								}

								// Do action
								PerformAction (g);
							}
						}
						// Logged only when no action left the event incomplete. The number shown
						// is the event's list index taken from j.
						if (e.complete)
						{
							AddEventMessage ("Event Triggered", j.ToString() + " - " + e.eventName, System.DateTime.Now.ToString ());
						}
					}
				}
				// Incremented outside the completeness check so skipped events still advance the
				// index.
				j++;
			}

			// Cleared after every event has seen the value, which limits a prompt choice to a
			// single evaluation pass.
			promptResult = 0;
		}

		// New arrays hold Vector2.zero everywhere, which triggers 47 and 48 and actions 255 and
		// 256 read as nothing destroyed. Because the arrays are reallocated at the end of every
		// frame, those checks only see destructions recorded since the previous reset, and a
		// destruction exactly at (0,0) looks like none. Rows cover player indices 0 to players.
		game.playerUnitDestroyedCoordinate = new Vector2[game.players + 1, game.unitMax];
		// Columns 0 to 20 cover the module types 1 to 20 that trigger 47 and action 255 accept;
		// column 0 is not read by them.
		game.playerModuleDestroyedCoordinate = new Vector2[game.players + 1, 21];
	}

	/// <summary>
	/// Returns true when the trigger's condition holds, and each elementID reads its own slots of
	/// vInt, vFloat, vBool and vString. A parameter outside its range logs a Trigger Error that
	/// names the variable through game.elementVarName[elementID][slot], and the trigger returns
	/// false so the event waits instead of firing. Unknown IDs fall to default and also return
	/// false. Player numbers are accepted from 0 to game.players inclusive.
	/// </summary>
	public bool CheckTriggerCompletion(Element e)
	{
        // Scratch values shared by the cases. Each case sets the ones it uses before reading them.
        int eventID = 0;
        int playerTemp = 0;
        int countAmount = 0;

        // Comparisons labelled "above" use >= and those labelled "below" use <=, and both are
        // inclusive. A value equal to the threshold therefore satisfies both: supply 50 with
        // threshold 50 passes trigger 2 and trigger 3.
        switch (e.elementID)
        {
            // 000 - Event Complete
            case 0:
                // An out-of-range event ID is treated as an error rather than a pending condition.
                // The trigger logs it on each pass where it is reached and returns false.
                eventID = e.vInt[0];
                if (eventID >= 0 && eventID < game.events.Count)
                {
                    return game.events[eventID].complete;
                }
                else
                {
                    AddEventMessage("Trigger Error", e.elementName + ": variable '" + game.elementVarName[e.elementID][0] + "' = '" + e.vInt[0].ToString(), "Not a valid EventID");
                    return false;
                }

            // 001 - Game Paused
            case 1: return game.paused == e.vBool[0];

            // 002 - Player supply above value
            case 2:
                playerTemp = e.vInt[0];
				if (playerTemp < 0 || playerTemp > game.players)
				{
                    AddEventMessage("Trigger Error", e.elementName + ": variable '" + game.elementVarName[e.elementID][0] + "' = '" + e.vInt[0].ToString(), "Not a valid Player");
                    return false;
                }
                // Player 0 is accepted as well as 1 to game.players, because the check only
                // rejects negatives and values above the player count.
                return game.playerSupply[playerTemp] >= e.vInt[1];

            // 003 - Player supply below value
            case 3:
                playerTemp = e.vInt[0];
                if (playerTemp < 0 || playerTemp > game.players)
                {
                    AddEventMessage("Trigger Error", e.elementName + ": variable '" + game.elementVarName[e.elementID][0] + "' = '" + e.vInt[0].ToString(), "Not a valid Player");
                    return false;
                }
                return game.playerSupply[playerTemp] <= e.vInt[1];

            // 004 - Planet destroyed
            case 4:
                eventID = e.vInt[0];
                if (eventID < 0 || eventID >= game.planetCount)
                {
                    AddEventMessage("Trigger Error", e.elementName + ": variable '" + game.elementVarName[e.elementID][0] + "' = '" + e.vInt[0].ToString(), "Not a valid PlanetID");
                    return false;
                }
                // Compared with vBool[0], so the same trigger can wait for a planet to be
                // destroyed (true) or confirm it still stands (false).
                return game.planets[eventID].destroyed == e.vBool[0];

            // 005 - Player owns X Systems
            case 5:
                playerTemp = e.vInt[0];
                if (playerTemp < 0 || playerTemp > game.players)
                {
                    AddEventMessage("Trigger Error", e.elementName + ": variable '" + game.elementVarName[e.elementID][0] + "' = '" + e.vInt[0].ToString(), "Not a valid Player");
                    return false;
                }

                // Counts the stars owned by the player and requires an exact match. Owning 4 stars
                // with vInt[1] = 3 fails, so the trigger passes only while the count equals the
                // target.
                countAmount = 0;
				for (int i = 0; i < game.starCount; i++) 
				{
					if (game.stars [i].player == playerTemp) 
					{
						countAmount += 1;
					}
				}
				return countAmount == e.vInt[1];

            // 006 - Player owns star system
            case 6:
                playerTemp = e.vInt[0];
                if (playerTemp < 0 || playerTemp > game.players)
                {
                    AddEventMessage("Trigger Error", e.elementName + ": variable '" + game.elementVarName[e.elementID][0] + "' = '" + e.vInt[0].ToString(), "Not a valid Player");
                    return false;
                }
                // Passes while the star numbered vInt[1] is owned by the checked player.
                return game.stars[e.vInt[1]].player == playerTemp;

            // 007 - Dialog panel active
            case 7: return dialogPanel.gameObject.activeSelf == e.vBool [0];

            // 008 - Elapsed time reached
            case 8: return game.elapsedTime >= e.vFloat[0];

            // 009 - Zoom level changed
            case 9: return game.cameraController.zoomChanged;

            // 010 - Camera position changed
            case 10: return game.cameraController.positionChanged;

            // 011 - Unit(s) selected
            case 11: return game.selectionType == 1 && !(game.selectionList.Count < e.vInt[0]);

            // 012 - Planet(s) selected
            case 12: return game.selectionType == 2 && !(game.selectionList.Count < e.vInt[0]);

            // 013 - Module(S) selected
            case 13: return game.selectionType == 3 && !(game.selectionList.Count < e.vInt[0]);

            // 014 - Star System selected
            case 14: return game.selectionType == 4 && !(game.selectionList.Count < e.vInt[0]);

            // 015 - Debri selected, optional type
            case 15:
                // Selection type 5 covers debris. The selection must hold at least vInt[0]
                // entries, and at least vInt[0] of them must be active debris of type vInt[1].
                // Example: 3 selected, 2 of the wanted type, vInt[0] = 2 passes; vInt[0] = 3
                // fails.
                if (game.selectionType == 5 && game.selectionList.Count >= e.vInt[0])
                {
                    countAmount = 0;
                    foreach (int i in game.selectionList)
                    {
                        if (game.debriActive[i])
                        {
                            if (game.debris[i].debriType == e.vInt[1]) { countAmount += 1; }
                        }
                    }
                    return countAmount >= e.vInt[0];
                }
                return false;

            // 016 - Player 1 unit created
            case 16:
                // Only player 1 is counted. A unit counts when its slot is active and both its
                // targetType and unitType are non-zero. The threshold is vInt[1], and vInt[0] is
                // not read.
                countAmount = 0;
                for (int i = 0; i < game.unitMax; i++)
                {
                    if (game.playerUnitActive[1, i])
                    {
                        if (game.playerUnits[1, i].targetType != 0 && game.playerUnits[1, i].unitType != 0) { countAmount += 1; }
                    }
                }
                return countAmount >= e.vInt[1];

            // 017 - Player 1 unit created and in star lane
            case 17:
                // Same count as trigger 16, narrowed to units currently flagged inStarLane.
                countAmount = 0;
                for (int i = 0; i < game.unitMax; i++)
                {
                    if (game.playerUnitActive[1, i])
                    {
                        if (game.playerUnits[1, i].targetType != 0 && game.playerUnits[1, i].unitType != 0)
                        {
                            if (game.playerUnits[1, i].inStarLane) { countAmount += 1; }
                        }
                    }
                }
                return countAmount >= e.vInt[1];

            // 018 Event timer - Time below
            case 18:
                // The timer index must be 0 to 9, matching the ten entries Update counts down.
                if (e.vInt[0] < 0 || e.vInt[0] > 9)
                {
                    AddEventMessage("Trigger Error", e.elementName + ": variable '" + game.elementVarName[e.elementID][0] + "' = '" + e.vInt[0].ToString(), "Not a valid timer");
                    return false;
                }
                if (e.vFloat[0] < 0)
                {
                    AddEventMessage("Trigger Error", e.elementName + ": variable '" + game.elementVarName[e.elementID][1] + "' = '" + e.vFloat[0].ToString(), "Must be >= 0");
                    return false;
                }

                // Timers stop at 0, so a threshold of 0 passes once the timer has run out, or if
                // it was never set. Example: action 207 sets timer 2 to 10; after ten unpaused
                // seconds it reaches 0 and this check with vFloat[0] = 0 passes.
                return game.eventTimer[e.vInt[0]] <= e.vFloat[0];

            // 019 Event timer - Time above
            case 19:
                if (e.vInt[0] < 0 || e.vInt[0] > 9)
                {
                    AddEventMessage("Trigger Error", e.elementName + ": variable '" + game.elementVarName[e.elementID][0] + "' = '" + e.vInt[0].ToString(), "Not a valid timer");
                    return false;
                }
                if (e.vFloat[0] < 0)
                {
                    AddEventMessage("Trigger Error", e.elementName + ": variable '" + game.elementVarName[e.elementID][1] + "' = '" + e.vFloat[0].ToString(), "Must be >= 0");
                    return false;
                }

                // Passes while at least vFloat[0] seconds remain. A timer at 0 passes only a
                // threshold of 0.
                return game.eventTimer[e.vInt[0]] >= e.vFloat[0];

            // 020 - Keyboard input
            case 20:
                // An empty key is rejected because string.Contains with an empty string is always
                // true.
                if (e.vString[0] == string.Empty)
                {
                    AddEventMessage("Trigger Error", e.elementName + ": variable '" + game.elementVarName[e.elementID][0] + "' = '" + e.vString[0].ToString(), "Must enter a key");
                    return false;
                }

                // Input.inputString holds only the characters typed this frame, so the trigger
                // passes for that frame alone. A multi-character value needs all of its characters
                // typed in one frame, in that order.
                return Input.inputString.Contains(e.vString[0]);

            // 021 - Game start
            case 21:
                // One-shot: the first trigger 21 reached after gameStart is set clears the flag,
                // so other events waiting on it never see it. A trigger 21 placed after a failing
                // trigger is not reached and leaves the flag for a later pass.
                if (game.gameStart)
                {
                    game.gameStart = false;
                    return true;
                }
                return false;

            // 022 - Camera position changed
            case 22: return game.cameraController.positionChanged;

            // 023 - Camera zoom changed
            case 23: return game.cameraController.zoomChanged;

            // 024 - Group at star above
            case 24:
                if (e.vInt[0] < 0 || e.vInt[0] > game.players)
                {
                    AddEventMessage("Trigger Error", e.elementName + ": variable '" + game.elementVarName[e.elementID][0] + "' = '" + e.vInt[0].ToString(), "Not a valid Player");
                    return false;
                }
                // Star IDs run from 0 to starCount - 1. starPlayerUnits is indexed star first,
                // then player.
                if (e.vInt[1] < 0 || e.vInt[1] >= game.starCount)
                {
                    AddEventMessage("Trigger Error", e.elementName + ": variable '" + game.elementVarName[e.elementID][1] + "' = '" + e.vInt[1].ToString(), "Not a valid StarID");
                    return false;
                }
                
                // Counts every entry in that star's list for the player, whatever its type or
                // active flag.
                return game.starPlayerUnits[e.vInt[1], e.vInt[0]].Count >= e.vInt[2];

            // 025 - Units of type at star above
            case 25:
                if (e.vInt[0] < 0 || e.vInt[0] > game.players)
                {
                    AddEventMessage("Trigger Error", e.elementName + ": variable '" + game.elementVarName[e.elementID][0] + "' = '" + e.vInt[0].ToString(), "Not a valid Player");
                    return false;
                }
                if (e.vInt[1] < 0 || e.vInt[1] >= game.starCount)
                {
                    AddEventMessage("Trigger Error", e.elementName + ": variable '" + game.elementVarName[e.elementID][1] + "' = '" + e.vInt[1].ToString(), "Not a valid StarID");
                    return false;
                }
                // The ship type is vInt[3] and must be below game.units, while vInt[2] is the
                // count threshold.
                if (e.vInt[3] < 0 || e.vInt[3] >= game.units)
                {
                    AddEventMessage("Trigger Error", e.elementName + ": variable '" + game.elementVarName[e.elementID][3] + "' = '" + e.vInt[3].ToString(), "Not a valid Ship Type");
                    return false;
                }

                countAmount = 0;
                // Only entries whose slot is still active and whose unitType matches the ship type
                // are counted.
                foreach (int i in game.starPlayerUnits[e.vInt[1], e.vInt[0]])
                    if (game.playerUnitActive[e.vInt[0], i] && game.playerUnits[e.vInt[0], i].unitType == e.vInt[3]) { countAmount += 1; }
                
                return countAmount >= e.vInt[2];

            // 026 - Group at star below
            case 26:
                if (e.vInt[0] < 0 || e.vInt[0] > game.players)
                {
                    AddEventMessage("Trigger Error", e.elementName + ": variable '" + game.elementVarName[e.elementID][0] + "' = '" + e.vInt[0].ToString(), "Not a valid Player");
                    return false;
                }
                if (e.vInt[1] < 0 || e.vInt[1] >= game.starCount)
                {
                    AddEventMessage("Trigger Error", e.elementName + ": variable '" + game.elementVarName[e.elementID][1] + "' = '" + e.vInt[1].ToString(), "Not a valid StarID");
                    return false;
                }
                
                // Inclusive comparison, so a star with no units for the player passes when vInt[2]
                // = 0.
                return game.starPlayerUnits[e.vInt[1], e.vInt[0]].Count <= e.vInt[2];

            // 027 - Units of type at star below
            case 27:
                if (e.vInt[0] < 0 || e.vInt[0] > game.players)
                {
                    AddEventMessage("Trigger Error", e.elementName + ": variable '" + game.elementVarName[e.elementID][0] + "' = '" + e.vInt[0].ToString(), "Not a valid Player");
                    return false;
                }
                if (e.vInt[1] < 0 || e.vInt[1] >= game.starCount)
                {
                    AddEventMessage("Trigger Error", e.elementName + ": variable '" + game.elementVarName[e.elementID][1] + "' = '" + e.vInt[1].ToString(), "Not a valid StarID");
                    return false;
                }
                if (e.vInt[3] < 0 || e.vInt[3] >= game.units)
                {
                    AddEventMessage("Trigger Error", e.elementName + ": variable '" + game.elementVarName[e.elementID][3] + "' = '" + e.vInt[3].ToString(), "Not a valid Ship Type");
                    return false;
                }

                countAmount = 0;
                foreach (int i in game.starPlayerUnits[e.vInt[1], e.vInt[0]])
                    if (game.playerUnitActive[e.vInt[0], i] && game.playerUnits[e.vInt[0], i].unitType == e.vInt[3]) { countAmount += 1; }
                
                return countAmount <= e.vInt[2];

            // 028 - Player metal above value
            case 28:
                playerTemp = e.vInt[0];
                if (playerTemp < 0 || playerTemp > game.players)
                {
                    AddEventMessage("Trigger Error", e.elementName + ": variable '" + game.elementVarName[e.elementID][0] + "' = '" + e.vInt[0].ToString(), "Not a valid Player");
                    return false;
                }
                // Metal is compared with an integer threshold, inclusive.
                return game.playerMetal[playerTemp] >= e.vInt[1];

            // 029 - Player metal below value
            case 29:
                playerTemp = e.vInt[0];
                if (playerTemp < 0 || playerTemp > game.players)
                {
                    AddEventMessage("Trigger Error", e.elementName + ": variable '" + game.elementVarName[e.elementID][0] + "' = '" + e.vInt[0].ToString(), "Not a valid Player");
                    return false;
                }
                return game.playerMetal[playerTemp] <= e.vInt[1];

            // 030 - Player research above value
            case 30:
                playerTemp = e.vInt[0];
                if (playerTemp < 0 || playerTemp > game.players)
                {
                    AddEventMessage("Trigger Error", e.elementName + ": variable '" + game.elementVarName[e.elementID][0] + "' = '" + e.vInt[0].ToString(), "Not a valid Player");
                    return false;
                }
                // Research uses the same inclusive test as metal.
                return game.playerResearch[playerTemp] >= e.vInt[1];

            // 031 - Player research below value
            case 31:
                playerTemp = e.vInt[0];
                if (playerTemp < 0 || playerTemp > game.players)
                {
                    AddEventMessage("Trigger Error", e.elementName + ": variable '" + game.elementVarName[e.elementID][0] + "' = '" + e.vInt[0].ToString(), "Not a valid Player");
                    return false;
                }
                return game.playerResearch[playerTemp] <= e.vInt[1];

            // 032 - Game over
            case 32: return game.gameOver;

            // 033 - Player completed module above value
            case 33:
                playerTemp = e.vInt[0];
                if (playerTemp < 0 || playerTemp > game.players)
                {
                    AddEventMessage("Trigger Error", e.elementName + ": variable '" + game.elementVarName[e.elementID][0] + "' = '" + e.vInt[0].ToString(), "Not a valid Player");
                    return false;
                }

                // Accepts module types 0 to 20.
                if (e.vInt[1] < 0 || e.vInt[1] > 20)
                {
                    AddEventMessage("Trigger Error", e.elementName + ": variable '" + game.elementVarName[e.elementID][1] + "' = '" + e.vInt[1].ToString(), "Not a valid ModuleType");
                    return false;
                }

                countAmount = 0;

                // Types below 16 are searched in game.modules, skipping inactive slots. Types 16
                // to 20 are searched in each star's single solarModule, for stars whose modules
                // count is above 0. This case counts modules whose building flag is set.
                if (e.vInt[1] < 16)
                {
                    // Defense and utility
                    for (int i = 0; i < game.modules.Length; i++)
                    {
                        if (game.moduleActive[i])
                            if (game.modules[i].player == playerTemp && game.modules[i].building == true && game.modules[i].moduleType == e.vInt[1]) { countAmount += 1; }
                    }
                }
                else
                {
                    // Stars
                    for (int i = 0; i < game.starCount; i++)
                    {
                        if (game.stars[i].modules > 0)
                            if (game.stars[i].solarModule.player == playerTemp && game.stars[i].solarModule.building == true && game.stars[i].solarModule.moduleType == e.vInt[1]) { countAmount += 1; }
                    }
                }

                // Passes when at least vInt[2] matching modules are found.
                return countAmount >= e.vInt[2];

            // 034 - Player building module above value
            case 34:
                playerTemp = e.vInt[0];
                if (playerTemp < 0 || playerTemp > game.players)
                {
                    AddEventMessage("Trigger Error", e.elementName + ": variable '" + game.elementVarName[e.elementID][0] + "' = '" + e.vInt[0].ToString(), "Not a valid Player");
                    return false;
                }

                // Accepts module types 1 to 20; type 0 is rejected here.
                if (e.vInt[1] < 1 || e.vInt[1] > 20)
                {
                    AddEventMessage("Trigger Error", e.elementName + ": variable '" + game.elementVarName[e.elementID][1] + "' = '" + e.vInt[1].ToString(), "Not a valid ModuleType");
                    return false;
                }

                countAmount = 0;

                if (e.vInt[1] < 16)
                {
                    // Defense and utility
                    for (int i = 0; i < game.modules.Length; i++)
                    {
                        // Same search as trigger 33, but it counts modules whose built flag is set
                        // instead of building.
                        if (game.moduleActive[i])
                            if (game.modules[i].player == playerTemp && game.modules[i].built == true && game.modules[i].moduleType == e.vInt[1]) { countAmount += 1; }
                    }
                }
                else
                {
                    // Stars
                    for (int i = 0; i < game.starCount; i++)
                    {
                        if (game.stars[i].modules > 0)
                            if (game.stars[i].solarModule.player == playerTemp && game.stars[i].solarModule.built == true && game.stars[i].solarModule.moduleType == e.vInt[1]) { countAmount += 1; }
                    }
                }

                return countAmount >= e.vInt[2];

            // 035 - TechCapsule collected
            case 35:
                if (e.vInt[0] < 0)
                {
                    AddEventMessage("Trigger Error", e.elementName + ": variable '" + game.elementVarName[e.elementID][0] + "' = '" + e.vInt[0].ToString(), "Not a valid TechCapsuleID");
                    return false;
                }
                // An ID past the end is not an error. The trigger quietly returns false until a
                // capsule with that index exists, for example one added by action 251.
                if (e.vInt[0] >= game.techCapsules.Count) { return false; }
                else { return game.techCapsules[e.vInt[0]].collected; }

            // 036 - Player tech level above value
            case 36:
                playerTemp = e.vInt[0];
                if (playerTemp < 0 || playerTemp > game.players)
                {
                    AddEventMessage("Trigger Error", e.elementName + ": variable '" + game.elementVarName[e.elementID][0] + "' = '" + e.vInt[0].ToString(), "Not a valid Player");
                    return false;
                }

                // upgradeLevel is indexed upgrade first, then player, and upgrades run from 1 to
                // 15.
                if (e.vInt[1] < 1 || e.vInt[1] > 15)
                {
                    AddEventMessage("Trigger Error", e.elementName + ": variable '" + game.elementVarName[e.elementID][1] + "' = '" + e.vInt[1].ToString(), "Not a valid UpgradeID");
                    return false;
                }

                return game.upgradeLevel[e.vInt[1], playerTemp] >= e.vInt[2];

            // 037 - Event Not Complete
            case 37:
                eventID = e.vInt[0];
                // The inverse of trigger 0 for valid IDs, but an invalid ID still returns false
                // here, not true.
                if (eventID >= 0 && eventID < game.events.Count)
                {
                    return !game.events[eventID].complete;
                }
                else
                {
                    AddEventMessage("Trigger Error", e.elementName + ": variable '" + game.elementVarName[e.elementID][0] + "' = '" + e.vInt[0].ToString(), "Not a valid EventID");
                    return false;
                }

            // 038 - Player unit count above
            case 38:
                playerTemp = e.vInt[0];
                if (playerTemp < 0 || playerTemp > game.players)
                {
                    AddEventMessage("Trigger Error", e.elementName + ": variable '" + game.elementVarName[e.elementID][0] + "' = '" + e.vInt[0].ToString(), "Not a valid Player");
                    return false;
                }

                countAmount = 0;
                // Counts active unit slots of any type, up to unitMax.
                for (int i = 0; i < game.unitMax; i++)
                {
                    if (game.playerUnitActive[playerTemp, i]) { countAmount += 1; }
                }
                return countAmount >= e.vInt[1];

            // 039 - Player unit count of type above
            case 39:
                playerTemp = e.vInt[0];
                if (playerTemp < 0 || playerTemp > game.players)
                {
                    AddEventMessage("Trigger Error", e.elementName + ": variable '" + game.elementVarName[e.elementID][0] + "' = '" + e.vInt[0].ToString(), "Not a valid Player");
                    return false;
                }

                // Here the ship type is vInt[2] and the threshold is vInt[1], the reverse of the
                // slot order in triggers 25 and 27.
                if (e.vInt[2] < 0 || e.vInt[2] >= game.units)
                {
                    AddEventMessage("Trigger Error", e.elementName + ": variable '" + game.elementVarName[e.elementID][2] + "' = '" + e.vInt[2].ToString(), "Not a valid Ship Type");
                    return false;
                }

                countAmount = 0;
                for (int i = 0; i < game.unitMax; i++)
                {
                    if (game.playerUnitActive[playerTemp, i])
                        if (game.playerUnits[playerTemp, i].unitType == e.vInt[2]) { countAmount += 1; }
                }
                return countAmount >= e.vInt[1];

            // 040 - Research panel active
            case 40: return game.panelResearchShown == e.vBool[0];

            // 041 - Player unit count below
            case 41:
                playerTemp = e.vInt[0];
                if (playerTemp < 0 || playerTemp > game.players)
                {
                    AddEventMessage("Trigger Error", e.elementName + ": variable '" + game.elementVarName[e.elementID][0] + "' = '" + e.vInt[0].ToString(), "Not a valid Player");
                    return false;
                }

                countAmount = 0;
                for (int i = 0; i < game.unitMax; i++)
                {
                    if (game.playerUnitActive[playerTemp, i]) { countAmount += 1; }
                }
                return countAmount <= e.vInt[1];

            // 042 - Player unit count of type below
            case 42:
                playerTemp = e.vInt[0];
                if (playerTemp < 0 || playerTemp > game.players)
                {
                    AddEventMessage("Trigger Error", e.elementName + ": variable '" + game.elementVarName[e.elementID][0] + "' = '" + e.vInt[0].ToString(), "Not a valid Player");
                    return false;
                }

                if (e.vInt[2] < 0 || e.vInt[2] >= game.units)
                {
                    AddEventMessage("Trigger Error", e.elementName + ": variable '" + game.elementVarName[e.elementID][2] + "' = '" + e.vInt[2].ToString(), "Not a valid Ship Type");
                    return false;
                }

                countAmount = 0;
                for (int i = 0; i < game.unitMax; i++)
                {
                    if (game.playerUnitActive[playerTemp, i])
                        if (game.playerUnits[playerTemp, i].unitType == e.vInt[2]) { countAmount += 1; }
                }
                return countAmount <= e.vInt[1];

            // 043 - Player ally victory
            case 43:
                // Team victory for player 1. First, any player from 2 to playerCount who is on
                // another team and has supply above 0 fails it. Then any star owned by a player
                // above 1 on another team fails it; stars owned by 0 or 1 are ignored. Example:
                // teams 1, 1, 2 for players 1 to 3, with player 3 at zero supply but still owning
                // a star, returns false.
                bool allyVictory = true;
                for (int i = 2; i <= game.playerCount; i++)
                {
                    if (game.playerTeam[i] != game.playerTeam[1] && game.playerSupply[i] > 0) { allyVictory = false; }
                }
                if (allyVictory)
                {
                    for (int i = 0; i < game.starCount; i++)
                    {
                        int player2 = game.stars[i].player;
                        if (player2 > 1)
                        {
                            if (game.playerTeam[player2] != game.playerTeam[1]) { allyVictory = false; }
                        }
                    }
                }
                return allyVictory;

            // 044 Player group above value
            case 44:
                if (e.vInt[0] < 0 || e.vInt[0] > game.players)
                {
                    AddEventMessage("Trigger Error", e.elementName + ": variable '" + game.elementVarName[e.elementID][0] + "' = '" + e.vInt[0].ToString(), "Not a valid Player");
                    return false;
                }
                if (e.vInt[1] < 0 || e.vInt[1] >= 10)
                {
                    AddEventMessage("Trigger Error", e.elementName + ": variable '" + game.elementVarName[e.elementID][1] + "' = '" + e.vInt[1].ToString(), "Not a valid Group: must be 0-9");
                    return false;
                }

                // Group numbers 0 to 9 are stored at unitGroups slots 10 to 19, so group 3 reads
                // slot 13. Every group action below uses the same +10 offset.
                return game.unitGroups[e.vInt[0], e.vInt[1] + 10].Count >= e.vInt[2];

            // 045 Player group below value
            case 45:
                if (e.vInt[0] < 0 || e.vInt[0] > game.players)
                {
                    AddEventMessage("Trigger Error", e.elementName + ": variable '" + game.elementVarName[e.elementID][0] + "' = '" + e.vInt[0].ToString(), "Not a valid Player");
                    return false;
                }
                if (e.vInt[1] < 0 || e.vInt[1] >= 10)
                {
                    AddEventMessage("Trigger Error", e.elementName + ": variable '" + game.elementVarName[e.elementID][1] + "' = '" + e.vInt[1].ToString(), "Not a valid Group: must be 0-9");
                    return false;
                }

                return game.unitGroups[e.vInt[0], e.vInt[1] + 10].Count <= e.vInt[2];

            // 046 Player group equal to value
            case 46:
                if (e.vInt[0] < 0 || e.vInt[0] > game.players)
                {
                    AddEventMessage("Trigger Error", e.elementName + ": variable '" + game.elementVarName[e.elementID][0] + "' = '" + e.vInt[0].ToString(), "Not a valid Player");
                    return false;
                }
                if (e.vInt[1] < 0 || e.vInt[1] >= 10)
                {
                    AddEventMessage("Trigger Error", e.elementName + ": variable '" + game.elementVarName[e.elementID][1] + "' = '" + e.vInt[1].ToString(), "Not a valid Group: must be 0-9");
                    return false;
                }

                // Exact equality, so the group must hold precisely vInt[2] units.
                return game.unitGroups[e.vInt[0], e.vInt[1] + 10].Count == e.vInt[2];

            // 047 Module destroyed at coordinate
            case 47:
                if (e.vInt[0] < 0 || e.vInt[0] > game.players)
                {
                    AddEventMessage("Trigger Error", e.elementName + ": variable '" + game.elementVarName[e.elementID][0] + "' = '" + e.vInt[0].ToString(), "Not a valid Player");
                    return false;
                }
                // Accepts -1 or module types 1 to 20; 0 is rejected.
                if (e.vInt[1] < -1 || e.vInt[1] == 0 || e.vInt[1] > 20)
                {
                    AddEventMessage("Trigger Error", e.elementName + ": variable '" + game.elementVarName[e.elementID][1] + "' = '" + e.vInt[1].ToString(), "Not a valid Module Type");
                    return false;
                }

                // -1 means any module type: the first non-zero coordinate among types 1 to 20
                // makes the trigger pass.
                if (e.vInt[1] == -1)
                {
                    for (int i = 1; i <= 20; i++)
                    {
                        if (game.playerModuleDestroyedCoordinate[e.vInt[0], i] != Vector2.zero) { return true; }
                    }
                    return false;
                }

                // A non-zero entry means such a module was recorded as destroyed since Update last
                // reallocated the array.
                return game.playerModuleDestroyedCoordinate[e.vInt[0], e.vInt[1]] != Vector2.zero;

            // 048 Unit destroyed at coordinate
            case 48:
                if (e.vInt[0] < 0 || e.vInt[0] > game.players)
                {
                    AddEventMessage("Trigger Error", e.elementName + ": variable '" + game.elementVarName[e.elementID][0] + "' = '" + e.vInt[0].ToString(), "Not a valid Player");
                    return false;
                }
                // Accepts -1 or a unit type from 0 to units - 1.
                if (e.vInt[1] < -1 || e.vInt[1] >= game.units)
                {
                    AddEventMessage("Trigger Error", e.elementName + ": variable '" + game.elementVarName[e.elementID][1] + "' = '" + e.vInt[1].ToString(), "Not a valid Unit Type");
                    return false;
                }

                // -1 passes on the first unit type with a recorded destruction.
                if (e.vInt[1] == -1)
                {
                    for (int i = 0; i < game.units; i++)
                    {
                        if (game.playerUnitDestroyedCoordinate[e.vInt[0], i] != Vector2.zero) { return true; }
                    }
                    return false;
                }

                return game.playerUnitDestroyedCoordinate[e.vInt[0], e.vInt[1]] != Vector2.zero;
            // 049 - Manager panel active
            case 49: return game.panelAutobuildShown == e.vBool[0];

            // 050 Prompt panel result
            case 50: return promptResult == e.vInt[0];

            // Default
            default: return false;
        }
    }

    /// <summary>
    /// Carries out one Action element, dispatched on elementID 200 to 260. Each case checks its
    /// parameters in order and logs the first failure as an Action Error without changing anything.
    /// On success most cases apply the change and log Action Performed with the element's
    /// description. Cases 229, 251, 253, 254, 258, 259 and 260 log differently or not at all.
    /// </summary>
    public void PerformAction(Element e)
    {
        // Scratch values shared by the cases, and several are used for things other than their
        // names suggest. unitType holds a unit slot index in 243 to 245, moduleType holds a unit
        // type in 219, and distanceClosestStar holds a squared distance in 243 to 245.
        int eventID = 0;
        int unitType = 0;
        int moduleType = 0;
        int placementNum = 0;
        int starNumber = 0;
        int countAmount = 0;
        float distance = 0;
        HashSet<Vector2> techCapsuleData;
        HashSet<Vector3> techProgressData;
        Vector2 coordTemp1;
        float coordTemp2 = 0;
        Vector2 coordinate2Temp;
        Vector3 coordinate3Temp = new Vector2();
        float distanceTemp;
        float distanceClosestStar;

        switch (e.elementID)
        {
            // 200 - Event toggle
            case 200:
                eventID = e.vInt[0];
                if (eventID >= 0 && eventID < game.events.Count)
                {
                    AddEventMessage("Action Performed", e.elementName, e.GetDescription() );
                    // vBool[0] is written as the target's complete flag. False re-arms that event
                    // so it can fire again, and true stops it from firing. The success message is
                    // logged before the change.
                    game.events[eventID].complete = e.vBool[0];
                }
                else
                {
                    AddEventMessage("Action Error", e.elementName + ": variable '" + game.elementVarName[e.elementID][0] + "' = '" + e.vInt[0].ToString(), "Out of bounds");
                }
                break;

            // 201 - Destroy Planet
            case 201:
                eventID = e.vInt[0];
                if (eventID >= 0 && eventID < game.planetCount)
                {
                    // A planet that is already destroyed is reported as an error, and
                    // DestroyPlanet is not called on it again.
                    if (game.planets[eventID].destroyed == false)
                    {
                        AddEventMessage("Action Performed", e.elementName, e.GetDescription() );
                        game.DestroyPlanet(eventID);
                    }
                    else
                    {
                        AddEventMessage("Action Error", e.elementName + ": variable '" + game.elementVarName[e.elementID][0] + "' = '" + e.vInt[0].ToString(), "Planet is already destroyed");
                    }
                }
                else
                {
                    AddEventMessage("Action Error", e.elementName + ": variable '" + game.elementVarName[e.elementID][0] + "' = '" + e.vInt[0].ToString(), "Out of bounds");
                }
                break;

            // 202 Mission complete
            case 202:

                // The game is ended as won before the mission results are saved.
                game.panelMenu.EndGame(true);

                // Every entry in game.techCapsules is added as (techID, techType), whatever its
                // collected flag. The HashSet drops exact duplicates.
                techCapsuleData = new HashSet<Vector2>();
                foreach (TechCapsule tech in game.techCapsules)
                {
                    techCapsuleData.Add(new Vector2 (tech.techID, tech.techType));
                }

                // The save receives the level number, the elapsed time and the capsule pairs.
                game.persistData.SetMissionComplete(game.level, game.elapsedTime, techCapsuleData);

                AddEventMessage("Action Performed", e.elementName, e.GetDescription() );
                break;

            // 203 Mission failed
            case 203:

                game.panelMenu.EndGame(false);

                AddEventMessage("Action Performed", e.elementName, e.GetDescription() );
                break;

            // 204 New Dialog Panel
            case 204:

                // Portraits 0 to 26 match the 27 dialoguePortrait slots. AddDialog may still
                // replace the number.
                if (e.vInt[0] < 0 || e.vInt[0] > 26)
                {
                    AddEventMessage("Action Error", e.elementName + ": variable '" + game.elementVarName[e.elementID][2] + "' = '" + e.vInt[0].ToString(), "Not a valid avatar number");
                }
                else
                {
                    AddDialog ( e.vString[0], e.vString[1], e.vInt[0] );

                    AddEventMessage("Action Performed", e.elementName, e.GetDescription() );
                }
                break;

            // 205 Set Camera
            case 205:

                // Coordinates must lie within 0..sizeX and 0..sizeY inclusive. The zoom must be at
                // least minZoom and vFloat[1] must not be negative before both floats are passed
                // to SetCameraTarget.
                if (e.vVector2[0].x < 0 || e.vVector2[0].x > game.sizeX || e.vVector2[0].y < 0 || e.vVector2[0].y > game.sizeY)
                {
                    AddEventMessage("Action Error", e.elementName + ": variable '" + game.elementVarName[e.elementID][0] + "' = '" + e.vVector2[0].x.ToString() + "," + e.vVector2[0].y.ToString(), "Not a valid map coordinate");
                }
                else if (e.vFloat[0] < game.cameraController.minZoom)
                {
                    AddEventMessage("Action Error", e.elementName + ": variable '" + game.elementVarName[e.elementID][1] + "' = '" + e.vFloat[0].ToString(), "Below the minimum zoom level of " + game.cameraController.minZoom.ToString ());
                }
                else if (e.vFloat[1] < 0)
                {
                    AddEventMessage("Action Error", e.elementName + ": variable '" + game.elementVarName[e.elementID][2] + "' = '" + e.vFloat[1].ToString(), "Cannot be below zero");
                }
                else
                {
                    game.cameraController.SetCameraTarget(e.vVector2[0].x, e.vVector2[0].y, e.vFloat[0], e.vFloat[1]);
                    AddEventMessage("Action Performed", e.elementName, e.GetDescription() );
                }
                break;

            // 206 Create explosion
            case 206:

                if (e.vVector2[0].x < 0 || e.vVector2[0].x > game.sizeX || e.vVector2[0].y < 0 || e.vVector2[0].y > game.sizeY)
                {
                    AddEventMessage("Action Error", e.elementName + ": variable '" + game.elementVarName[e.elementID][0] + "' = '" + e.vVector2[0].x.ToString() + "," + e.vVector2[0].y.ToString(), "Not a valid map coordinate");
                }
                else if (e.vInt[0] < 0 || e.vInt[0] > 5)
                {
                    AddEventMessage("Action Error", e.elementName + ": variable '" + game.elementVarName[e.elementID][1] + "' = '" + e.vInt[0].ToString(), "Not a valid explosion type");
                }
                else 
                { 
                    // Explosion types 0 to 5 index prefabExplosion. Every type uses the rotation
                    // of prefab 0, is placed at z = -10, and is then parented under folderSFX.
                    GameObject explosion = Instantiate(game.prefabExplosion[e.vInt[0]], new Vector3(e.vVector2[0].x, e.vVector2[0].y, -10), game.prefabExplosion[0].transform.rotation);
                    explosion.transform.SetParent(game.folderSFX.transform);

                    AddEventMessage("Action Performed", e.elementName, e.GetDescription() );
                }
                break;

            // 207 Set timer
            case 207:

                if (e.vInt[0] < 0 || e.vInt[0] > 9)
                {
                    AddEventMessage("Action Error", e.elementName + ": variable '" + game.elementVarName[e.elementID][0] + "' = '" + e.vInt[0].ToString(), "Not a valid timer");
                }
                else if (e.vFloat[0] < 0)
                {
                    AddEventMessage("Action Error", e.elementName + ": variable '" + game.elementVarName[e.elementID][1] + "' = '" + e.vFloat[0].ToString(), "Must be >= 0");
                }
                else
                {
                    // Sets the timer outright; Update then counts it down while the game is
                    // unpaused.
                    game.eventTimer[e.vInt[0]] = e.vFloat[0];
                    AddEventMessage("Action Performed", e.elementName, e.GetDescription() );
                }
                break;

            // 208 Time adjust
            case 208:

                if (e.vInt[0] < 0 || e.vInt[0] > 9)
                {
                    AddEventMessage("Action Error", e.elementName + ": variable '" + game.elementVarName[e.elementID][0] + "' = '" + e.vInt[0].ToString(), "Not a valid timer");
                }
                else
                {
                    // Adds vFloat[0], which may be negative, with no lower check here. A result
                    // below 0 is clamped to 0 by Update on the next unpaused frame. Example: 5 +
                    // (-8) gives -3, then 0.
                    game.eventTimer[e.vInt[0]] += e.vFloat[0];
                    AddEventMessage("Action Performed", e.elementName, e.GetDescription() );
                }
                break;

            // 209 Pause game
            case 209:
                // Passes vBool[0] straight to SetPause and logs.
                game.panelMenu.SetPause(e.vBool[0]);
                AddEventMessage("Action Performed", e.elementName, e.GetDescription() );
                break;

            // 210 Change Debris orbit distance over time
            case 210:

                // The DebrisID must be below maxDebris, and its slot must be active.
                if (e.vInt[0] < 0 || e.vInt[0] >= game.maxDebris) 
				{	
					AddEventMessage("Action Error", e.elementName + ": variable '" + game.elementVarName [e.elementID] [0] + "' = '" + e.vInt [0].ToString (), "Not a valid DebrisID");
				} 
                else if (game.debriActive[e.vInt[0]] == false)
                {
                    AddEventMessage("Action Error", e.elementName + ": variable '" + game.elementVarName[e.elementID][0] + "' = '" + e.vInt[0].ToString(), "Not an existing DebrisID");
                }
                else
                {
                    // Adds one frame's worth of change, vFloat[0] × deltaTime, so the distance
                    // keeps changing only if the event fires again every frame. Example: a rate of
                    // 2 at 0.02 seconds per frame adds 0.04. While paused nothing happens and
                    // nothing is logged.
                    if (game.paused == false)
                    {
                        game.debris[e.vInt[0]].orbitDistance += (e.vFloat[0] * Time.deltaTime);
                        AddEventMessage("Action Performed", e.elementName, e.GetDescription() );
                    }
                }
                break;

            // 211 Set Planet rotation
            case 211:

                if (e.vInt[0] < 0 || e.vInt[0] >= game.planetCount)
                {
                    AddEventMessage("Action Error", e.elementName + ": variable '" + game.elementVarName[e.elementID][0] + "' = '" + e.vInt[0].ToString(), "Not a valid PlanetID");
                }
                else
                {
                    // vFloat[0] is taken in radians and converted to degrees around z, so 3.14159
                    // gives about 180°.
                    game.planets[e.vInt[0]].planet.transform.rotation = Quaternion.Euler (new Vector3 (0f, 0f, e.vFloat [0] * Mathf.Rad2Deg));
                    AddEventMessage("Action Performed", e.elementName, e.GetDescription() );
                }
                break;

            // 212 Set Planet rotation speed
            case 212:

                if (e.vInt[0] < 0 || e.vInt[0] >= game.planetCount)
                {
                    AddEventMessage("Action Error", e.elementName + ": variable '" + game.elementVarName[e.elementID][0] + "' = '" + e.vInt[0].ToString(), "Not a valid PlanetID");
                }
                else
                {
                    // The speed is stored exactly as given.
                    game.planets[e.vInt[0]].rotationSpeed = e.vFloat [0];
                    AddEventMessage("Action Performed", e.elementName, e.GetDescription() );
                }
                break;

            // 213 Set Debris rotation
            case 213:

				if (e.vInt[0] < 0 || e.vInt[0] >= game.maxDebris) 
				{	
					AddEventMessage("Action Error", e.elementName + ": variable '" + game.elementVarName [e.elementID] [0] + "' = '" + e.vInt [0].ToString (), "Not a valid DebrisID");
				} 
				else if (game.debriActive [e.vInt [0]] == false) 
				{	
					AddEventMessage("Action Error", e.elementName + ": variable '" + game.elementVarName [e.elementID] [0] + "' = '" + e.vInt [0].ToString (), "Not an existing DebrisID");
				}
				else
				{
					// Same radian-to-degree conversion as action 211, applied to the debris
					// transform.
					game.debris [e.vInt [0]].transform.rotation = Quaternion.Euler (new Vector3 (0f, 0f, e.vFloat [0] * Mathf.Rad2Deg));
					AddEventMessage("Action Performed", e.elementName, e.GetDescription() );
				}
			break;

            // 214 Set Debris rotation speed
            case 214:

				if (e.vInt[0] < 0 || e.vInt[0] >= game.maxDebris) 
				{	
					AddEventMessage("Action Error", e.elementName + ": variable '" + game.elementVarName [e.elementID] [0] + "' = '" + e.vInt [0].ToString (), "Not a valid DebrisID");
				} 
				else if (game.debriActive [e.vInt [0]] == false) 
				{	
					AddEventMessage("Action Error", e.elementName + ": variable '" + game.elementVarName [e.elementID] [0] + "' = '" + e.vInt [0].ToString (), "Not an existing DebrisID");
				}
				else 
				{
					game.debris[e.vInt[0]].rotationSpeed = e.vFloat[0];
					AddEventMessage("Action Performed", e.elementName, e.GetDescription() );
				}
                break;

            // 215 Set Debris orbit distance
            case 215:

				if (e.vInt[0] < 0 || e.vInt[0] >= game.maxDebris) 
				{	
					AddEventMessage("Action Error", e.elementName + ": variable '" + game.elementVarName [e.elementID] [0] + "' = '" + e.vInt [0].ToString (), "Not a valid DebrisID");
				} 
				else if (game.debriActive [e.vInt [0]] == false) 
				{	
					AddEventMessage("Action Error", e.elementName + ": variable '" + game.elementVarName [e.elementID] [0] + "' = '" + e.vInt [0].ToString (), "Not an existing DebrisID");
				}
				else 
				{
					// Unlike action 216, UpdatePosition is not called after the change.
					game.debris[e.vInt[0]].orbitDistance = e.vFloat[0];
					AddEventMessage("Action Performed", e.elementName, e.GetDescription() );
				}
                break;

            // 216 Set Debris orbit rotation
            case 216:

				if (e.vInt[0] < 0 || e.vInt[0] >= game.maxDebris) 
				{	
					AddEventMessage("Action Error", e.elementName + ": variable '" + game.elementVarName [e.elementID] [0] + "' = '" + e.vInt [0].ToString (), "Not a valid DebrisID");
				} 
				else if (game.debriActive [e.vInt [0]] == false) 
				{	
					AddEventMessage("Action Error", e.elementName + ": variable '" + game.elementVarName [e.elementID] [0] + "' = '" + e.vInt [0].ToString (), "Not an existing DebrisID");
				}
				else 
				{
                    game.debris[e.vInt[0]].orbitRotation = e.vFloat[0];
                    // UpdatePosition is called right after the new angle is set.
                    game.debris[e.vInt[0]].UpdatePosition();
                    AddEventMessage("Action Performed", e.elementName, e.GetDescription() );
				}
                break;

            // 217 Destroy module
            case 217:

                // The ModuleID is a flat index from 0 to planetCount × moduleMax - 1.
                if (e.vInt[0] < 0 || e.vInt[0] >= game.planetCount * game.moduleMax) 
				{
					AddEventMessage("Action Error", e.elementName + ": variable '" + game.elementVarName [e.elementID] [0] + "' = '" + e.vInt [0].ToString (), "Not a valid ModuleID");
				} 
                else if (game.moduleActive[e.vInt[0]] == false)
                {
                    AddEventMessage("Action Error", e.elementName + ": variable '" + game.elementVarName[e.elementID][0] + "' = '" + e.vInt[0].ToString(), "Not an existing ModuleID");
                }
                else
                {
                    // The second argument is the inverse of vBool[0].
                    game.modules [e.vInt [0]].DestroyModule (true, !e.vBool [0]);
                    AddEventMessage("Action Performed", e.elementName, e.GetDescription() );
                }
                break;

            // 218 Create module
            case 218:

                // Checks run in order: planet, then a slot of -1 (first free) or 0 to
                // moduleIndexEnd - moduleIndexStart, then a type of 1 to 15, and finally that a
                // named slot is empty (moduleType 0).
                if (e.vInt[0] < 0 || e.vInt[0] >= game.planetCount)
                {
                    AddEventMessage("Action Error", e.elementName + ": variable '" + game.elementVarName[e.elementID][0] + "' = '" + e.vInt[0].ToString(), "Not a valid PlanetID");
                }
                else if (e.vInt[1] < -1 || e.vInt[1] > game.planets[e.vInt[0]].moduleIndexEnd - game.planets[e.vInt[0]].moduleIndexStart)
                {
                    AddEventMessage("Action Error", e.elementName + ": variable '" + game.elementVarName[e.elementID][1] + "' = '" + e.vInt[1].ToString(), "Not a valid Slot: slot number must be -1 for next available or 0 to [planet size]");
                }
                else if (e.vInt[2] < 1 || e.vInt[2] > 15)
                {
                    AddEventMessage("Action Error", e.elementName + ": variable '" + game.elementVarName[e.elementID][2] + "' = '" + e.vInt[2].ToString(), "Not a valid module Type: must be 1 to 15");
                }
                else if (e.vInt[1] != -1 && game.planets[e.vInt[0]].moduleType[e.vInt[1]] != 0)
                {
                    AddEventMessage("Action Error", e.elementName + ": variable '" + game.elementVarName[e.elementID][1] + "' = '" + e.vInt[1].ToString(), "Not a valid Slot: slot is already in use");
                }
                else
                {
                    PlanetPoint p = game.planets[e.vInt[0]];

                    // Get slot
                    placementNum = e.vInt[1];
                    if (placementNum == -1)
                    {
                        // Takes the first slot with moduleType 0 among the planet's first
                        // p.modules slots, and setting f to p.modules ends the loop. If no slot is
                        // free, placementNum stays -1 and the error below is logged.
                        for (int f = 0; f < p.modules; f++)
                        {
                            if (p.moduleType[f] == 0)
                            {
                                placementNum = f;
                                f = p.modules;
                            }
                        }
                    }

                    // If an available slot was found
                    if (placementNum != -1)
                    {
                        p.AddModule(e.vInt[2], placementNum, true);

                        // After AddModule and UpdateModule register the slot, the module is
                        // fetched by its flat index planetNumber × moduleMax + slot. Example:
                        // planet 3, moduleMax 6 and slot 2 give index 20.
                        game.UpdateModule(e.vInt[0], placementNum, true, p.module[placementNum].GetComponent<Module>(), false);

                        // Refresh data
                        Module module = game.modules[p.planetNumber * game.moduleMax + placementNum];
                        
                        module.StartBuilding();
                        module.UpdateStats();

                        // With vBool[0] set, the module takes the planet's owner and its state is
                        // overwritten. It gets full health and shield, building set with zero
                        // build time, cooldown and stun cleared, and its rally point cleared with
                        // rallyStar -1.
                        if (e.vBool[0])
                        {
                            module.player = game.planets[e.vInt[0]].player;
                            module.health = module.healthMax;
                            module.built = false;
                            module.building = true;
                            module.buildTimeRemaining = 0f;
                            module.buildTimeRemainingUnit = 0f;
                            module.weaponCooldownRemaining = 0f;
                            module.shieldActive = false;
                            module.shieldHealth = module.shieldHealthMax;
                            module.rallyPoint = Vector3.zero;
                            module.rallyStar = -1;
                            module.stunTime = 0;

                            // game.paused is cleared around the Update and LateUpdate calls and
                            // restored afterwards, so they run with the game unpaused even when it
                            // is paused.
                            if (game.paused)
                            {
                                game.paused = false;
                                module.Update();
                                module.LateUpdate();
                                game.paused = true;
                            }
                            else
                            {
                                module.Update();
                                module.LateUpdate();
                            }
                            // Colour is refreshed last, after the owner and state have been set.
                            module.UpdateColor();
                        }

                        AddEventMessage("Action Performed", e.elementName, e.GetDescription() );
                    }
                    else
                    {
                        AddEventMessage("Action Error", e.elementName, "No open modules slots were found");
                    }
                }
                break;

            // 219 Set module production
            case 219:

                if (e.vInt[0] < 0 || e.vInt[0] >= game.planetCount * game.moduleMax)
                {
                    AddEventMessage("Action Error", e.elementName + ": variable '" + game.elementVarName[e.elementID][0] + "' = '" + e.vInt[0].ToString(), "Not a valid ModuleID");
                }
                else if (game.moduleActive[e.vInt[0]] == false)
                {
                    AddEventMessage("Action Error", e.elementName + ": variable '" + game.elementVarName[e.elementID][0] + "' = '" + e.vInt[0].ToString(), "Not an existing ModuleID");
                }
                else
                {
                    // -2 marks an invalid choice. The module's type selects a row of
                    // moduleBuildUnits, and vInt[1] is valid if it appears among that row's five
                    // entries. Example: if the row holds 1 and 3, vInt[1] = 3 is accepted.
                    moduleType = -2;
                    for (int m = 0; m < 5; m++)
                        if (game.moduleBuildUnits[game.modules[e.vInt[0]].moduleType, m] == e.vInt[1]) { moduleType = e.vInt[1]; }
                    // -1 is always accepted and passed through to UpdateUnitProduction.
                    if (e.vInt[1] == -1) { moduleType = -1; }

                    if (moduleType != -2)
                    {
                        game.modules[e.vInt[0]].UpdateUnitProduction(moduleType);
                        AddEventMessage("Action Performed", e.elementName, e.GetDescription() );
                    }
                    else
                    {
                        AddEventMessage("Action Error", e.elementName + ": variable '" + game.elementVarName[e.elementID][1] + "' = '" + e.vInt[1].ToString(), "Not a valid unit type for this module");
                    }
                }
                break;

            // 220 Destroy floating units at coordinate 
            case 220:

                if (e.vFloat[0] < 0)
                {
                    AddEventMessage("Action Error", e.elementName + ": variable '" + game.elementVarName[e.elementID][0] + "' = '" + e.vFloat[0].ToString(), "Must be >= 0");
                }
                else
                {
                    // Squared distances are compared with the squared radius. Radius 5 gives 25,
                    // so a unit 4 away (16) is destroyed and one 6 away (36) is not. Every player
                    // from 0 to game.players is included.
                    distance = e.vFloat[0] * e.vFloat[0];
                    for (int player = 0; player <= game.players; player++)
                    {
                        for (int unit = 0; unit < game.unitMax; unit++)
                        {
                            if (game.playerUnitActive[player, unit])
                            {
                                if (Vector2.SqrMagnitude(e.vVector2[0] - game.playerUnits[player, unit].centerPoint2) <= distance)
                                {
                                    game.playerUnits[player, unit].DestroyUnit(true, true);
                                }
                            }
                        }
                    }
                    AddEventMessage("Action Performed", e.elementName, e.GetDescription() );
                }
                break;

            // 221 Destroy modules at coordinate
            case 221:

                if (e.vFloat[0] < 0)
                {
                    AddEventMessage("Action Error", e.elementName + ": variable '" + game.elementVarName[e.elementID][0] + "' = '" + e.vFloat[0].ToString(), "Must be >= 0");
                }
                else
                {
                    // Same squared-radius test, applied to every active module slot.
                    distance = e.vFloat[0] * e.vFloat[0];
                    for (int module = 0; module < game.planetCount * game.moduleMax; module++)
                    {
                        if (game.moduleActive[module])
                        {
                            // Module positions come from the transform's x and y.
                            if (Vector2.SqrMagnitude(e.vVector2[0] - new Vector2(game.modules[module].transform.position.x, game.modules[module].transform.position.y)) <= distance)
                            {
                                game.modules[module].DestroyModule(true, true);
                            }
                        }
                    }
                    AddEventMessage("Action Performed", e.elementName, e.GetDescription() );
                }
                break;

            // 222 Set camera zoom AND position
            case 222:

                if (e.vVector2[0].x < 0 || e.vVector2[0].x > game.sizeX || e.vVector2[0].y < 0 || e.vVector2[0].y > game.sizeY)
                {
                    AddEventMessage("Action Error", e.elementName + ": variable '" + game.elementVarName[e.elementID][0] + "' = '" + e.vVector2[0].x.ToString() + "," + e.vVector2[0].y.ToString(), "Not a valid map coordinate");
                }
                else if (e.vFloat[0] < game.cameraController.minZoom)
                {
                    AddEventMessage("Action Error", e.elementName + ": variable '" + game.elementVarName[e.elementID][1] + "' = '" + e.vFloat[0].ToString(), "Below the minimum zoom level of " + game.cameraController.minZoom.ToString ());
                }
                else
                {
                    // Writes the camera fields directly and calls both update methods, instead of
                    // using SetCameraTarget as action 205 does.
                    game.cameraController.cameraX = e.vVector2[0].x;
                    game.cameraController.cameraY = e.vVector2[0].y;
                    game.cameraController.zoom = e.vFloat[0];
                    game.cameraController.UpdateCameraPosition();
                    game.cameraController.UpdateCameraZoom();

                    AddEventMessage("Action Performed", e.elementName, e.GetDescription() );
                }
                break;

            // 223 Set camera position
            case 223:

                if (e.vVector2[0].x < 0 || e.vVector2[0].x > game.sizeX || e.vVector2[0].y < 0 || e.vVector2[0].y > game.sizeY)
                {
                    AddEventMessage("Action Error", e.elementName + ": variable '" + game.elementVarName[e.elementID][0] + "' = '" + e.vVector2[0].x.ToString() + "," + e.vVector2[0].y.ToString(), "Not a valid map coordinate");
                }
                else
                {
                    // Position only; the zoom is left as it is.
                    game.cameraController.cameraX = e.vVector2[0].x;
                    game.cameraController.cameraY = e.vVector2[0].y;
                    game.cameraController.UpdateCameraPosition();

                    AddEventMessage("Action Performed", e.elementName, e.GetDescription() );
                }
                break;

            // 224 Set camera zoom
            case 224:

                if (e.vFloat[0] < game.cameraController.minZoom)
                {
                    AddEventMessage("Action Error", e.elementName + ": variable '" + game.elementVarName[e.elementID][0] + "' = '" + e.vFloat[0].ToString(), "Below the minimum zoom level of " + game.cameraController.minZoom.ToString ());
                }
                else
                {
                    // Zoom only; the position is left as it is.
                    game.cameraController.zoom = e.vFloat[0];
                    game.cameraController.UpdateCameraZoom();

                    AddEventMessage("Action Performed", e.elementName, e.GetDescription() );
                }
                break;

            // 225 Move group to coordinate
            case 225:

                if (e.vInt[0] < 0 || e.vInt[0] > game.players)
                {
                    AddEventMessage("Action Error", e.elementName + ": variable '" + game.elementVarName[e.elementID][0] + "' = '" + e.vInt[0].ToString(), "Not a valid Player");
                }
                else if (e.vInt[1] < 0 || e.vInt[1] >= game.starCount)
                {
                    AddEventMessage("Action Error", e.elementName + ": variable '" + game.elementVarName[e.elementID][1] + "' = '" + e.vInt[1].ToString(), "Not a valid StarID");
                }
                else
                {
                    // Acts on every active unit of the player, not on a group.
                    for (int i = 0; i < game.unitMax; i++)
                    {
                        if (game.playerUnitActive [e.vInt [0], i]) 
						{	
							distanceTemp = Vector2.Distance(e.vVector2[0], game.playerUnits[e.vInt[0], i].centerPoint2);
							// The vector from the given point to the unit is rescaled to the
							// star's systemSize and added to the star's centre. Units therefore
							// line up around the star in the same directions they lie from the
							// point. Example: point (0,0), unit (3,4) at distance 5, systemSize 10
							// and a star at (100,100) give (106,108).
							coordinate3Temp = game.stars [e.vInt [1]].centerPoint2 + (game.playerUnits [e.vInt [0], i].centerPoint2 - e.vVector2 [0]) * (game.stars [e.vInt [1]].systemSize / distanceTemp);

							// The spot passes through GetValidUnitPlacement with a spread of 10,
							// then SetTarget is called with target type 1 and the star.
							game.playerUnits [e.vInt [0], i].SetTarget(1, game.GetValidUnitPlacement (new Vector3 (coordinate3Temp.x, coordinate3Temp.y, 0f), 10f, e.vInt[1]), e.vInt[1] );
						}
					}
                    AddEventMessage("Action Performed", e.elementName, e.GetDescription() );
                }
                break;

            // 226 Add star group to units group
            case 226:

                if (e.vInt[0] < 0 || e.vInt[0] > game.players)
                {
                    AddEventMessage("Action Error", e.elementName + ": variable '" + game.elementVarName[e.elementID][0] + "' = '" + e.vInt[0].ToString(), "Not a valid Player");
                }
                else if (e.vInt[1] < 0 || e.vInt[1] >= 10)
                {
                    AddEventMessage("Action Error", e.elementName + ": variable '" + game.elementVarName[e.elementID][1] + "' = '" + e.vInt[1].ToString(), "Not a valid Group: must be 0-9");
                }
                else if (e.vInt[2] < 0 || e.vInt[2] >= game.starCount)
                {
                    AddEventMessage("Action Error", e.elementName + ": variable '" + game.elementVarName[e.elementID][2] + "' = '" + e.vInt[2].ToString(), "Not a valid StarID");
                }
                else
                {
                    // Adds each unit listed at the star for this player to group vInt[1], which is
                    // stored at slot vInt[1] + 10.
                    foreach (int i in game.starPlayerUnits[e.vInt[2], e.vInt[0]])
                    {
                        game.UpdateUnitGroup("add", e.vInt[0], e.vInt[1] + 10, i);
                    }
                    AddEventMessage("Action Performed", e.elementName, e.GetDescription() );
                }
                break;

            // 227 Add area group to units group
            case 227:

                if (e.vInt[0] < 0 || e.vInt[0] > game.players)
                {
                    AddEventMessage("Action Error", e.elementName + ": variable '" + game.elementVarName[e.elementID][0] + "' = '" + e.vInt[0].ToString(), "Not a valid Player");
                }
                else if (e.vInt[1] < 0 || e.vInt[1] >= 10)
                {
                    AddEventMessage("Action Error", e.elementName + ": variable '" + game.elementVarName[e.elementID][1] + "' = '" + e.vInt[1].ToString(), "Not a valid Group: must be 0-9");
                }
                else if (e.vFloat[0] < 0)
                {
                    AddEventMessage("Action Error", e.elementName + ": variable '" + game.elementVarName[e.elementID][3] + "' = '" + e.vFloat[0].ToString(), "Range must be >= 0");
                }
                else
                {
                    // Uses the squared radius, like actions 220 and 221, to choose the player's
                    // active units near the point.
                    distance = e.vFloat[0] * e.vFloat[0];
                    for (int i = 0; i < game.unitMax; i++)
                    {
                        if (game.playerUnitActive[e.vInt[0], i])
                        {
                            if (Vector2.SqrMagnitude(e.vVector2[0] - game.playerUnits[e.vInt[0], i].centerPoint2) <= distance)
                            {
                                game.UpdateUnitGroup("add", e.vInt[0], e.vInt[1] + 10, i);
                            }
                        }
                    }
                    AddEventMessage("Action Performed", e.elementName, e.GetDescription() );
                }
                break;
            
            // 228 Clear group
            case 228:

                if (e.vInt[0] < 0 || e.vInt[0] > game.players)
                {
                    AddEventMessage("Action Error", e.elementName + ": variable '" + game.elementVarName[e.elementID][0] + "' = '" + e.vInt[0].ToString(), "Not a valid Player");
                }
                else if (e.vInt[1] < 0 || e.vInt[1] >= 10)
                {
                    AddEventMessage("Action Error", e.elementName + ": variable '" + game.elementVarName[e.elementID][1] + "' = '" + e.vInt[1].ToString(), "Not a valid Group: must be 0-9");
                }
                else
                {
                    // The unit argument is passed as 0.
                    game.UpdateUnitGroup("clear", e.vInt[0], e.vInt[1] + 10, 0 );
                    AddEventMessage("Action Performed", e.elementName, e.GetDescription() );
                }
                break;

            // 229 Log group size
            case 229:

                if (e.vInt[0] < 0 || e.vInt[0] > game.players)
                {
                    AddEventMessage("Action Error", e.elementName + ": variable '" + game.elementVarName[e.elementID][0] + "' = '" + e.vInt[0].ToString(), "Not a valid Player");
                }
                else if (e.vInt[1] < 0 || e.vInt[1] >= 10)
                {
                    AddEventMessage("Action Error", e.elementName + ": variable '" + game.elementVarName[e.elementID][1] + "' = '" + e.vInt[1].ToString(), "Not a valid Group: must be 0-9");
                }
                else
                {
                    // Writes the group's size as a Log entry rather than an Action Performed line.
                    AddEventMessage("Log", "Player " + e.vInt[0].ToString() + " group " + e.vInt[1].ToString(), game.unitGroups[e.vInt[0], e.vInt[1] + 10].Count.ToString() + " units");
                }
                break;

            // 230 Set formation target within planet range
            case 230:

                if (e.vInt[0] < 0 || e.vInt[0] > game.players)
                {
                    AddEventMessage("Action Error", e.elementName + ": variable '" + game.elementVarName[e.elementID][0] + "' = '" + e.vInt[0].ToString(), "Not a valid Player");
                }
                else if (e.vInt[1] < 0 || e.vInt[1] >= 10)
                {
                    AddEventMessage("Action Error", e.elementName + ": variable '" + game.elementVarName[e.elementID][1] + "' = '" + e.vInt[1].ToString(), "Not a valid Group: must be 0-9");
                }
                else if (e.vFloat[0] < 0)
                {
                    AddEventMessage("Action Error", e.elementName + ": variable '" + game.elementVarName[e.elementID][3] + "' = '" + e.vFloat[0].ToString(), "Range must be >= 0");
                }
                else
                {
                    // Uses the star closest to the point. The point may lie at most systemSize +
                    // range / 2 from that star's centre; for example, systemSize 20 and range 10
                    // allow 25. On failure, break leaves the switch, so no unit is moved.
                    starNumber = game.GetClosestStar ( e.vVector2[0] );
                    if (Vector2.Distance ( game.stars [starNumber].centerPoint2, e.vVector2[0]) > game.stars [starNumber].systemSize + (e.vFloat[0] / 2))
                    {
                        AddEventMessage("Action Error", e.elementName + ": variable '" + game.elementVarName[e.elementID][2] + "' = '" + e.vVector2[0].ToString(), "Coordinate is too far from a star system");
                        break;
                    }

                    foreach (int i in game.unitGroups[e.vInt[0], e.vInt[1] + 10])
                    {
                        if (game.playerUnitActive[e.vInt[0], i])
                        {
                            if (game.playerUnits[e.vInt[0], i].unitType != 0)
                            {
                                // With vBool[0] true, only units whose targetType is 0 are
                                // retargeted. With false, every group unit with a non-zero
                                // unitType is.
                                if (game.playerUnits[e.vInt[0], i].targetType == 0 || !e.vBool[0])
                                {
                                    game.playerUnits[e.vInt[0], i].SetTarget(1, game.GetValidUnitPlacement (e.vVector2[0], e.vFloat[0], starNumber), starNumber );
                                }
                            }
                        }
                    }
                    AddEventMessage("Action Performed", e.elementName, e.GetDescription() );
                }
                break;

            // 231 Set game speed
            case 231:

                // Accepted values are 1, 2, 4, 8 and -1, and -1 becomes a speed of 0.5.
                if (e.vInt[0] != 1 && e.vInt[0] != 2 && e.vInt[0] != 4 && e.vInt[0] != 8 && e.vInt[0] != -1)
                {
                    AddEventMessage("Action Error", e.elementName + ": variable '" + game.elementVarName[e.elementID][0] + "' = '" + e.vInt[0].ToString(), "Not a valid speed setting: must be 1, 2, or 4");
                }
                else
                {
                    game.panelMenu.SetGameSpeed(e.vInt[0] == -1 ? 0.5f : e.vInt[0]);
                    AddEventMessage("Action Performed", e.elementName, e.GetDescription() );
                }
                break;

            // 232 Move Group in Formation to Coordinate
            case 232:

                if (e.vInt[0] < 0 || e.vInt[0] > game.players)
                {
                    AddEventMessage("Action Error", e.elementName + ": variable '" + game.elementVarName[e.elementID][0] + "' = '" + e.vInt[0].ToString(), "Not a valid Player");
                }
                else if (e.vInt[1] < 0 || e.vInt[1] >= 10)
                {
                    AddEventMessage("Action Error", e.elementName + ": variable '" + game.elementVarName[e.elementID][1] + "' = '" + e.vInt[1].ToString(), "Not a valid Group: must be 0-9");
                }
                else
                {
                    starNumber = game.GetClosestStar ( e.vVector2[0] );

                    // Same distance rule as action 230, using vFloat[0] as the range.
                    if (Vector2.Distance ( game.stars [starNumber].centerPoint2, e.vVector2[0]) > game.stars [starNumber].systemSize + (e.vFloat[0] / 2))
                    {
                        AddEventMessage("Action Error", e.elementName + ": variable '" + game.elementVarName[e.elementID][2] + "' = '" + e.vVector2[0].ToString(), "Coordinate is too far from a star system");
                        break;
                    }

                    // The group's list is handed to MoveUnitsInFormation along with the player,
                    // point and star.
                    game.MoveUnitsInFormation (game.unitGroups[e.vInt[0], e.vInt[1] + 10], e.vInt[0], e.vVector2[0], starNumber );
                    AddEventMessage("Action Performed", e.elementName, e.GetDescription() );
                }
                break;

            // 233 Set units in group to formation type
            case 233:

                if (e.vInt[0] < 0 || e.vInt[0] > game.players)
                {
                    AddEventMessage("Action Error", e.elementName + ": variable '" + game.elementVarName[e.elementID][0] + "' = '" + e.vInt[0].ToString(), "Not a valid Player");
                }
                else if (e.vInt[1] < 0 || e.vInt[1] >= 10)
                {
                    AddEventMessage("Action Error", e.elementName + ": variable '" + game.elementVarName[e.elementID][1] + "' = '" + e.vInt[1].ToString(), "Not a valid Group: must be 0-9");
                }
                else if (e.vInt[2] < 0 || e.vInt[2] >= 5)
                {
                    AddEventMessage("Action Error", e.elementName + ": variable '" + game.elementVarName[e.elementID][2] + "' = '" + e.vInt[2].ToString(), "Formation must be 0-4");
                }
                else
                {
                    // Inactive slots and units with unitType 0 keep their formation.
                    foreach (int i in game.unitGroups[e.vInt[0], e.vInt[1] + 10])
                    {
                        if (game.playerUnitActive[e.vInt[0], i])
                        {
                            if (game.playerUnits[e.vInt[0], i].unitType != 0)
                            {
                                game.playerUnits[e.vInt[0], i].formation = e.vInt[2];
                            }
                        }
                    }
                    AddEventMessage("Action Performed", e.elementName, e.GetDescription() );
                }
                break;
            // 234 Set units in group to behavior type
            case 234:

                if (e.vInt[0] < 0 || e.vInt[0] > game.players)
                {
                    AddEventMessage("Action Error", e.elementName + ": variable '" + game.elementVarName[e.elementID][0] + "' = '" + e.vInt[0].ToString(), "Not a valid Player");
                }
                else if (e.vInt[1] < 0 || e.vInt[1] >= 10)
                {
                    AddEventMessage("Action Error", e.elementName + ": variable '" + game.elementVarName[e.elementID][1] + "' = '" + e.vInt[1].ToString(), "Not a valid Group: must be 0-9");
                }
                else if (e.vInt[2] < 0 || e.vInt[2] >= 3)
                {
                    AddEventMessage("Action Error", e.elementName + ": variable '" + game.elementVarName[e.elementID][2] + "' = '" + e.vInt[2].ToString(), "Behavior must be 0-2");
                }
                else
                {
                    // Inactive slots and units with unitType 0 keep their behaviour.
                    foreach (int i in game.unitGroups[e.vInt[0], e.vInt[1] + 10])
                    {
                        if (game.playerUnitActive[e.vInt[0], i])
                        {
                            if (game.playerUnits[e.vInt[0], i].unitType != 0)
                            {
                                game.playerUnits[e.vInt[0], i].behavior = e.vInt[2];
                            }
                        }
                    }
                    AddEventMessage("Action Performed", e.elementName, e.GetDescription() );
                }
                break;
            // 235 Add type at star to group
            case 235:

                if (e.vInt[0] < 0 || e.vInt[0] > game.players)
                {
                    AddEventMessage("Action Error", e.elementName + ": variable '" + game.elementVarName[e.elementID][0] + "' = '" + e.vInt[0].ToString(), "Not a valid Player");
                }
                else if (e.vInt[1] < 0 || e.vInt[1] >= 10)
                {
                    AddEventMessage("Action Error", e.elementName + ": variable '" + game.elementVarName[e.elementID][1] + "' = '" + e.vInt[1].ToString(), "Not a valid Group: must be 0-9");
                }
                else if (e.vInt[2] < 0 || e.vInt[2] >= game.starCount)
                {
                    AddEventMessage("Action Error", e.elementName + ": variable '" + game.elementVarName[e.elementID][2] + "' = '" + e.vInt[2].ToString(), "Not a valid StarID");
                }
                else if (e.vInt[3] < 0 || e.vInt[3] >= game.units)
                {
                    AddEventMessage("Action Error", e.elementName + ": variable '" + game.elementVarName[e.elementID][3] + "' = '" + e.vInt[3].ToString(), "Not a valid unit type: must be 0-" + (game.units).ToString());
                }
                else
                {
                    // Adds the units listed at the star whose unitType matches vInt[3].
                    foreach (int i in game.starPlayerUnits[e.vInt[2], e.vInt[0]])
                    {
                        if (game.playerUnits [e.vInt [0], i].unitType == e.vInt [3]) 
						{	
							game.UpdateUnitGroup("add", e.vInt[0], e.vInt[1] + 10, i );
						}
                    }
                    AddEventMessage("Action Performed", e.elementName, e.GetDescription() );
                }
                break;
            // 236 Add type to group within area
            case 236:

                if (e.vInt[0] < 0 || e.vInt[0] > game.players)
                {
                    AddEventMessage("Action Error", e.elementName + ": variable '" + game.elementVarName[e.elementID][0] + "' = '" + e.vInt[0].ToString(), "Not a valid Player");
                }
                else if (e.vInt[1] < 0 || e.vInt[1] >= 10)
                {
                    AddEventMessage("Action Error", e.elementName + ": variable '" + game.elementVarName[e.elementID][1] + "' = '" + e.vInt[1].ToString(), "Not a valid Group: must be 0-9");
                }
                else if (e.vFloat[0] < 0)
                {
                    AddEventMessage("Action Error", e.elementName + ": variable '" + game.elementVarName[e.elementID][3] + "' = '" + e.vFloat[0].ToString(), "Range must be >= 0");
                }
                else if (e.vInt[2] < 0 || e.vInt[2] >= game.units)
                {
                    AddEventMessage("Action Error", e.elementName + ": variable '" + game.elementVarName[e.elementID][2] + "' = '" + e.vInt[2].ToString(), "Not a valid unit type: must be 0-" + (game.units).ToString());
                }
                else
                {
                    // Squared-radius area test like action 227, further filtered by unit type
                    // vInt[2].
                    distance = e.vFloat[0] * e.vFloat[0];
                    for (int i = 0; i < game.unitMax; i++)
                    {
                        if (game.playerUnitActive[e.vInt[0], i])
                        {
                            if (Vector2.SqrMagnitude(e.vVector2[0] - game.playerUnits[e.vInt[0], i].centerPoint2) <= distance)
                            {
                                if (game.playerUnits[e.vInt[0], i].unitType == e.vInt[2])
                                {
                                    game.UpdateUnitGroup("add", e.vInt[0], e.vInt[1] + 10, i);
                                }
                            }
                        }
                    }
                    AddEventMessage("Action Performed", e.elementName, e.GetDescription() );
                }
                break;

            // 237 Adjust player metal
            case 237:

                if (e.vInt[0] < 0 || e.vInt[0] > game.players)
                {
                    AddEventMessage("Action Error", e.elementName + ": variable '" + game.elementVarName[e.elementID][0] + "' = '" + e.vInt[0].ToString(), "Not a valid Player");
                }
                else
                {
                    // Adds vFloat[0], which may be negative, and floors the result at 0, so 30 +
                    // (-50) gives 0.
                    game.playerMetal[e.vInt[0]] += e.vFloat[0];
                    if (game.playerMetal[e.vInt[0]] < 0) { game.playerMetal[e.vInt[0]] = 0; }
                    game.UpdateResourceDisplay();

                    AddEventMessage("Action Performed", e.elementName, e.GetDescription() );
                }
                break;

            // 238 Adjust player research
            case 238:

                if (e.vInt[0] < 0 || e.vInt[0] > game.players)
                {
                    AddEventMessage("Action Error", e.elementName + ": variable '" + game.elementVarName[e.elementID][0] + "' = '" + e.vInt[0].ToString(), "Not a valid Player");
                }
                else
                {
                    game.playerResearch[e.vInt[0]] += e.vFloat[0];
                    // Research follows the same floor-at-zero rule as metal.
                    if (game.playerResearch[e.vInt[0]] < 0) { game.playerResearch[e.vInt[0]] = 0; }
                    game.UpdateResourceDisplay();

                    AddEventMessage("Action Performed", e.elementName, e.GetDescription() );
                }
                break;

            // 239 Set player active state
            case 239:

                // Only players 2 to game.players are allowed; player 1 cannot be changed here.
                if (e.vInt[0] < 2 || e.vInt[0] > game.players)
                {
                    AddEventMessage("Action Error", e.elementName + ": variable '" + game.elementVarName[e.elementID][0] + "' = '" + e.vInt[0].ToString(), "Can only set active players 2-6");
                }
                else
                {
                    game.playerActive[e.vInt[0]] = e.vBool[0];

                    AddEventMessage("Action Performed", e.elementName, e.GetDescription() );
                }

                break;

            // 240 Set player AI aggressiveness
            case 240:

                if (e.vInt[0] < 2 || e.vInt[0] > game.players)
                {
                    AddEventMessage("Action Error", e.elementName + ": variable '" + game.elementVarName[e.elementID][0] + "' = '" + e.vInt[0].ToString(), "Can only set active players 2-6");
                }
                else if (e.vFloat[0] < 0 || e.vFloat[0] > 100)
                {
                    AddEventMessage("Action Error", e.elementName + ": variable '" + game.elementVarName[e.elementID][1] + "' = '" + e.vFloat[0].ToString(), "Must be 0-100");
                }
                else
                {
                    // The cast truncates, so 37.9 becomes 37.
                    game.playerAIAggressiveness[e.vInt[0]] = (int)e.vFloat[0];

                    AddEventMessage("Action Performed", e.elementName, e.GetDescription() );
                }

                break;

            // 241 Set player AI time
            case 241:

                if (e.vInt[0] < 2 || e.vInt[0] > game.players)
                {
                    AddEventMessage("Action Error", e.elementName + ": variable '" + game.elementVarName[e.elementID][0] + "' = '" + e.vInt[0].ToString(), "Can only set active players 2-6");
                }
                else if (e.vFloat[0] < 1)
                {
                    AddEventMessage("Action Error", e.elementName + ": variable '" + game.elementVarName[e.elementID][1] + "' = '" + e.vFloat[0].ToString(), "Must be >= 1");
                }
                else
                {
                    // Both the maximum and the current AI time are set to the new value.
                    game.playerAITimeMax[e.vInt[0]] = e.vFloat[0];
                    game.playerAITime[e.vInt[0]] = e.vFloat[0];

                    AddEventMessage("Action Performed", e.elementName, e.GetDescription() );
                }

                break;

            // 242 Set range of events complete state
            case 242:

                if (e.vInt[0] < 0 || e.vInt[0] >= game.events.Count)
                {
                    AddEventMessage("Action Error", e.elementName + ": variable '" + game.elementVarName[e.elementID][0] + "' = '" + e.vInt[0].ToString(), "Not a valid EventID");
                }
                else if (e.vInt[1] < 0 || e.vInt[1] >= game.events.Count)
                {
                    AddEventMessage("Action Error", e.elementName + ": variable '" + game.elementVarName[e.elementID][1] + "' = '" + e.vInt[1].ToString(), "Not a valid EventID");
                }
                else if (e.vInt [0] > e.vInt [1]) 
				{	
					AddEventMessage("Action Error", e.elementName + ": variable '" + game.elementVarName [e.elementID] [1] + "' = '" + e.vInt [1].ToString (), "Cannot be lower thatn EventID Start");
				}
				else 
				{
                    // Inclusive range, so 3 to 5 sets events 3, 4 and 5. If the range includes the
                    // event running this action and vBool[0] is false, Update sees that event
                    // incomplete after its actions and skips its Event Triggered line.
                    for (int i = e.vInt[0]; i <= e.vInt[1]; i++) { game.events[i].complete = e.vBool[0]; }
                    AddEventMessage("Action Performed", e.elementName, e.GetDescription() );
                }
                break;

            // 243 Trigger Repair at coordinate and star system for all units owned by player
            case 243:

                if (e.vInt[0] < 0 || e.vInt[0] > game.players)
                {
                    AddEventMessage("Action Error", e.elementName + ": variable '" + game.elementVarName[e.elementID][0] + "' = '" + e.vInt[0].ToString(), "Not a valid Player");
                }
                else if (e.vInt[1] < 0 || e.vInt[1] >= game.starCount)
                {
                    AddEventMessage("Action Error", e.elementName + ": variable '" + game.elementVarName[e.elementID][1] + "' = '" + e.vInt[1].ToString(), "Not a valid StarID");
                }
                else if ( Vector2.SqrMagnitude ( e.vVector2[0] - game.stars[e.vInt[1]].centerPoint2 ) > game.stars[e.vInt[1]].systemSizeMagnitude)
                {
                    AddEventMessage("Action Error", e.elementName + ": variable '" + game.elementVarName[e.elementID][2] + "' = '" + e.vVector2[0].ToString(), "Coordinate is outside of the star system");
                }
                else
                {
                    // Finds the unit with ability 2 nearest to the point. With vBool[1] false
                    // every star is searched, otherwise only star vInt[1]. vBool[0] ignores the
                    // cooldown, and units with targetType 9 are skipped.
                    unitType = -1;
                    // Squared distances are compared, so starting at 99999 means only units within
                    // about 316 of the point can be chosen. On ties the first unit found is kept.
                    distanceClosestStar = 99999;
                    for (int star = 0; star < game.starCount; star++)
                    {
                        if (e.vBool[1] == false || star == e.vInt[1] )
                        {
                            foreach (int i in game.starPlayerUnits[star, e.vInt[0]])
                            {
                                Unit unit = game.playerUnits[e.vInt[0], i];

                                if (unit.ability == 2)
                                {
                                    if (unit.abilityCooldownRemaining <= 0 || e.vBool[0])
                                    {
                                        if (unit.targetType != 9)
                                        {
                                            distanceTemp = Vector2.SqrMagnitude(e.vVector2[0] - unit.centerPoint2);
                                            if (distanceTemp < distanceClosestStar) { distanceClosestStar = distanceTemp; unitType = i; }
                                        }
                                    }
                                }

                            }
                        }
                    }

                    if ( unitType != -1)
                    {
                        // The chosen slot index is passed to TargetAbility2 with the point and
                        // star.
                        game.TargetAbility2 (e.vInt[0], unitType, new Vector3(e.vVector2[0].x, e.vVector2[0].y, 0), e.vInt[1]);
                        AddEventMessage("Action Performed", e.elementName, e.GetDescription() );
                    } 
                    else 
					{	
						AddEventMessage("Action Error", e.elementName, "No unit found to perform action");
					}
                }
            break;

            // 244 Trigger Cloak at coordinate and star system for all units owned by player
            case 244:
                
                if (e.vInt[0] < 0 || e.vInt[0] > game.players)
                {
                    AddEventMessage("Action Error", e.elementName + ": variable '" + game.elementVarName[e.elementID][0] + "' = '" + e.vInt[0].ToString(), "Not a valid Player");
                }
                else if (e.vInt[1] < 0 || e.vInt[1] >= game.starCount)
                {
                    AddEventMessage("Action Error", e.elementName + ": variable '" + game.elementVarName[e.elementID][1] + "' = '" + e.vInt[1].ToString(), "Not a valid StarID");
                }
                else if ( Vector2.SqrMagnitude ( e.vVector2[0] - game.stars[e.vInt[1]].centerPoint2 ) > game.stars[e.vInt[1]].systemSizeMagnitude)
                {
                    AddEventMessage("Action Error", e.elementName + ": variable '" + game.elementVarName[e.elementID][2] + "' = '" + e.vVector2[0].ToString(), "Coordinate is outside of the star system");
                }
                else
                {
                    // Same search as action 243 but for ability 1, skipping units with targetType
                    // 8.
                    unitType = -1;
                    distanceClosestStar = 99999;
                    for (int star = 0; star < game.starCount; star++)
                    {
                        if (e.vBool[1] == false || star == e.vInt[1] )
                        {
                            foreach (int i in game.starPlayerUnits[star, e.vInt[0]])
                            {
                                Unit unit = game.playerUnits[e.vInt[0], i];

                                if (unit.ability == 1)
                                {
                                    if (unit.abilityCooldownRemaining <= 0 || e.vBool[0])
                                    {
                                        if (unit.targetType != 8)
                                        {
                                            distanceTemp = Vector2.SqrMagnitude(e.vVector2[0] - unit.centerPoint2);
                                            if (distanceTemp < distanceClosestStar) { distanceClosestStar = distanceTemp; unitType = i; }
                                        }
                                    }
                                }

                            }
                        }
                    }

                    if ( unitType != -1)
                    {
                        game.TargetAbility1 (e.vInt[0], unitType, new Vector3(e.vVector2[0].x, e.vVector2[0].y, 0), e.vInt[1]);
                        AddEventMessage("Action Performed", e.elementName, e.GetDescription() );
                    }
                    else 
					{	
						AddEventMessage("Action Error", e.elementName, "No unit found to perform action");
					}
                }
            break;

            // 245 Trigger Repair at planet and star system for all units owned by player
            case 245:

                if (e.vInt[0] < 0 || e.vInt[0] > game.players)
                {
                    AddEventMessage("Action Error", e.elementName + ": variable '" + game.elementVarName[e.elementID][0] + "' = '" + e.vInt[0].ToString(), "Not a valid Player");
                }
                else if (e.vInt[1] < 0 || e.vInt[1] >= game.planetCount)
                {
                    AddEventMessage("Action Error", e.elementName + ": variable '" + game.elementVarName[e.elementID][1] + "' = '" + e.vInt[1].ToString(), "Not a valid PlanetID");
                }
                else
                {
                    // Same search but for ability 3. The star filter uses the planet's star,
                    // distances are measured to the planet's centre, and units with targetType 7
                    // are skipped.
                    unitType = -1;
                    distanceClosestStar = 99999;
                    for (int star = 0; star < game.starCount; star++)
                    {
                        if (e.vBool[1] == false || star == game.planets[e.vInt[1]].starNumber )
                        {
                            foreach (int i in game.starPlayerUnits[star, e.vInt[0]])
                            {
                                Unit unit = game.playerUnits[e.vInt[0], i];

                                if (unit.ability == 3)
                                {
                                    if (unit.abilityCooldownRemaining <= 0 || e.vBool[0])
                                    {
                                        if (unit.targetType != 7)
                                        {
                                            distanceTemp = Vector2.SqrMagnitude(game.planets[e.vInt[1]].centerPoint2 - unit.centerPoint2);
                                            if (distanceTemp < distanceClosestStar) { distanceClosestStar = distanceTemp; unitType = i; }
                                        }
                                    }
                                }

                            }
                        }
                    }

                    if ( unitType != -1)
                    {
                        // The planet's centre, its star and the planet ID are passed to
                        // TargetAbility3.
                        game.TargetAbility3 (e.vInt[0], unitType, new Vector3(game.planets[e.vInt[1]].centerPoint2.x, game.planets[e.vInt[1]].centerPoint2.y, 0), game.planets[e.vInt[1]].starNumber, e.vInt[1]);
                        AddEventMessage("Action Performed", e.elementName, e.GetDescription() );
                    }
                    else 
					{	
						AddEventMessage("Action Error", e.elementName, "No unit found to perform action");
					}
                }
            break;

            // 246 Hide Game Display toggle
            case 246:
                // Stored and saved with the settings before the display is refreshed.
                game.persistData.hideGameDisplay = e.vBool[0];
                game.persistData.SaveSettings();
                game.panelMenu.UpdateGameDisplay();

                AddEventMessage("Action Performed", e.elementName, e.GetDescription() );
                break;

            // 247 Update Tech unlocks
            case 247:

                // Progress is loaded for the current level; a level of 0 or below, or above 100,
                // uses 100.
                techProgressData = game.persistData.GetTechProgress(game.level <= 0 || game.level > 100 ? 100 : game.level);

                // Reset tech to 0
                for (int i = 1; i <= 15; i++)
                {
                    // Player 1's upgrade limits and buildable units are wiped before being rebuilt
                    // from the saved progress.
                    game.upgradeMaxLevel[i, 1] = 0;
                }

                // Reset buildable units to none
                for (int i = 1; i < game.units; i++)
                {
                    game.unitBuildable[1, i] = false;
                }

                // Set first unit and tech to unlocked
                game.upgradeMaxLevel[10, 1] = 1;
                // Upgrade 10 starts at one level, and unit type 0 is always buildable.
                game.unitBuildable [1, 0] = true;

                // Step through tech capsules
                foreach ( Vector3 techTest in techProgressData )
                {
                    // Each entry's z decides what it unlocks. A positive value adds one level to
                    // that upgrade's limit, while zero or a negative value makes unit type |z|
                    // buildable. Identical Vector3 entries count once because the collection is a
                    // set. Example: three distinct entries with z = 2 give upgrade 2 a limit of 3.
                    if ((int)techTest.z > 0)
                    {
                        game.upgradeMaxLevel[(int)techTest.z, 1] += 1;
                    }
                    else
                    {
                        game.unitBuildable[1, Mathf.Abs ( (int)techTest.z) ] = true;
                    }
                }

                for (int i = 1; i <= 5; i++)
                {
                    // Upgrades 1 to 5 are capped at 4, and the current level is pulled down to the
                    // new limit. Upgrades 6 to 15 are capped at 10 below without touching the
                    // current level.
                    game.upgradeMaxLevel[i, 1] = Mathf.Clamp (game.upgradeMaxLevel[i, 1], 0, 4);
                    game.upgradeLevel[i, 1] = Mathf.Clamp(game.upgradeLevel[i, 1], 0, game.upgradeMaxLevel[i, 1]);
                }

                for (int i = 6; i <= 15; i++)
                {
                    game.upgradeMaxLevel[i, 1] = Mathf.Clamp (game.upgradeMaxLevel[i, 1], 0, 10);
                }

                AddEventMessage("Action Performed", e.elementName, e.GetDescription() );
                break;

            // 248 Adjust Tech Level
            case 248:

                if (e.vInt[0] < 0 || e.vInt[0] > game.players)
                {
                    AddEventMessage("Action Error", e.elementName + ": variable '" + game.elementVarName[e.elementID][0] + "' = '" + e.vInt[0].ToString(), "Not a valid Player");
                }
                else if (e.vInt[1] < 1 || e.vInt[1] > 15)
                {
                    AddEventMessage("Action Error", e.elementName + ": variable '" + game.elementVarName[e.elementID][1] + "' = '" + e.vInt[1].ToString(), "Not a upgrade");
                }
                else
                {                    
                    // Adjusts the current level by vInt[2] within 0 and the player's limit.
                    // Example: level 2, limit 3 and +5 give 3.
                    game.upgradeLevel[e.vInt[1],e.vInt[0]] = Mathf.Clamp ( game.upgradeLevel[e.vInt[1],e.vInt[0]] + e.vInt[2], 0, game.upgradeMaxLevel[e.vInt[1],e.vInt[0]] );

                    AddEventMessage("Action Performed", e.elementName, e.GetDescription() );
                }

                break;

            // 249 Logs event progress
            case 249:

                if (e.vString[0] == string.Empty)
                {
                    AddEventMessage("Action Error", e.elementName + ": variable '" + game.elementVarName[e.elementID][0] + "' = '" + e.vString[0].ToString(), "File name cannot be blank");
                }
                else
                {
                    // Builds a plain-text report listing, for each event in order, its triggers
                    // and then its actions.
                    string data = "Event data for " + e.vString[0] + "\n####################\n";

                    for (int i = 0; i < game.events.Count; i++)
                    {
                        Event evT = game.events[i];

                        data += "--------------------\nEvent " + i.ToString() + " - " + evT.eventName + "\n";

                        int counter = 0;
                        data += "  Triggers:\n";
                        for (int j = 0; j < evT.elements.Count; j++)
                        {
                            Element eleT = evT.elements[j];
                            if (eleT.type == "Trigger")
                            {
                                counter += 1;

                                data += "    " + eleT.elementName + "\n";

                                // Each element's description is split on ';', and each part is
                                // written trimmed on its own indented line.
                                string[] desc = eleT.GetDescription().Split(";".ToCharArray()[0]);

                                foreach (string variable in desc )
                                {
                                    data += "      " + variable.Trim() + "\n";
                                }
                            }
                        }

                        // Events with no matching elements get an explicit "No triggers" or "No
                        // actions" line.
                        if (counter == 0)
                        {
                            data += "    No triggers\n";
                        }

                        counter = 0;
                        data += "  Actions:\n";
                        for (int j = 0; j < evT.elements.Count; j++)
                        {
                            Element eleT = evT.elements[j];
                            if (eleT.type == "Action")
                            {
                                counter += 1;

                                data += "    " + eleT.elementName + "\n";

                                string[] desc = eleT.GetDescription().Split(";".ToCharArray()[0]);

                                foreach (string variable in desc )
                                {
                                    data += "      " + variable.Trim() + "\n";
                                }
                            }
                        }

                        if (counter == 0)
                        {
                            data += "    No actions\n";
                        }
                    }

                    // Written to the logs folder as "Event Data - <name>.txt", replacing any file
                    // with that name.
                    File.WriteAllText(FileManager.BuildFilePath(FileManager.GetFolderDataLogs(), "Event Data - " + e.vString[0] + ".txt"), data);
                    AddEventMessage("Action Performed", e.elementName, e.GetDescription() );
                }

                break;

            // 250 Set custom star bonus rewards
            case 250:
                // vBool[0] and vBool[1] pick sectors 0–1 or 2–3, and vBool[2] and vBool[3] pick
                // the even or odd sector within each pair. Sector 0 needs flags 0 and 2, sector 1
                // needs 0 and 3, sector 2 needs 1 and 2, and sector 3 needs 1 and 3. Each chosen
                // sector receives vFloat[0] to vFloat[4]. Example: vBool[0] and vBool[3] set only
                // sector 1.
                for (int killBonusSector = 0; killBonusSector < 4; killBonusSector++)
                {
                    if ((killBonusSector == 0 && e.vBool[0] && e.vBool[2]) || (killBonusSector == 1 && e.vBool[0] && e.vBool[3]) || (killBonusSector == 2 && e.vBool[1] && e.vBool[2]) || (killBonusSector == 3 && e.vBool[1] && e.vBool[3]))
                    {
                        for (int killBonusAmount = 0; killBonusAmount < 5; killBonusAmount++)
                        {
                            game.killBonus[killBonusSector, killBonusAmount] = e.vFloat[killBonusAmount];
                        }
                    }
                }
                AddEventMessage("Action Performed", e.elementName, e.GetDescription() );

                break;

            // 251 Create collectable tech capsule at the last destroyed transport position
            case 251:

                // Accepted types run from -(game.units - 1) up to 15.
                if (e.vInt[0] > 15 || e.vInt[0] <= -game.units )
                {
                    AddEventMessage("Action Error", e.elementName + ": variable '" + game.elementVarName[e.elementID][0] + "' = '" + e.vInt[0].ToString(), "Not a valid Tech Type");
                }
                else
                {
                    // The capsule is placed at the last destroyed transport's position, at z =
                    // -50.
                    coordinate3Temp = game.lastTransportDestroyedCoords;
                    coordinate3Temp.z = -50f;
                    coordTemp1 = new Vector2 (coordinate3Temp.x, coordinate3Temp.y );

                    // find closest star
                    StarPoint closestStar = game.stars[0];
                    distanceClosestStar = 9999999;
                    for (int i = 0; i < game.starCount; i++)
                    {
                        // Closeness is the distance to the star's centre minus its systemSize, so
                        // a large system can win over a nearer small one.
                        distanceTemp = Vector3.Distance ( coordinate3Temp, game.stars[i].centerPoint ) - game.stars[i].systemSize;
                        if (distanceTemp < distanceClosestStar )
                        {
                            closestStar = game.stars[i];
                            distanceClosestStar = distanceTemp;
                        }
                    }

                    // See if the tech capsule would be in a valid position
                    coordTemp2 = Vector2.Distance (coordTemp1, closestStar.centerPoint2);

                    // The capsule is refused if it would lie farther than systemSize from that
                    // star's centre.
                    if (closestStar.systemSize - coordTemp2 < 0f )
                    {
                        AddEventMessage("Action Error", e.elementName + ": variable '" + game.elementVarName[e.elementID][0] + "' = '" + e.vInt[0].ToString(), "Tech capsule would be outside of a star system");
                    }
                    else
                    {
                        GameObject techCapsuleObject = Instantiate ( game.prefabTechCapsule );
                    
                        TechCapsule techCapsule = techCapsuleObject.GetComponent<TechCapsule>();

                        // The capsule is added before techID is set, so techID equals its list
                        // index, which is the ID trigger 35 reads. Success logs nothing.
                        game.techCapsules.Add ( techCapsule );

                        techCapsule.transform.position = coordinate3Temp;
                        techCapsule.collected = false;

                        techCapsule.centerPoint = coordinate3Temp;
                        techCapsule.centerPoint2 = coordTemp1;
                        techCapsule.techType = e.vInt[0];
                        techCapsule.game = game;

                        techCapsule.starNumber = closestStar.starNumber;
                        techCapsule.techID = game.techCapsules.Count - 1;
                    }
                }
                break;

            // 252 Set camera to the last destroyed transport position
            case 252:

                // A zero vector is read as "no transport destroyed yet".
                if (game.lastTransportDestroyedCoords == Vector3.zero)
                {
                    AddEventMessage("Action Error", e.elementName + ": last destroyed transport coordinates", "No transports have been destroyed yet");
                }
                else if (e.vFloat[0] < game.cameraController.minZoom)
                {
                    AddEventMessage("Action Error", e.elementName + ": variable '" + game.elementVarName[e.elementID][0] + "' = '" + e.vFloat[0].ToString(), "Below the minimum zoom level of " + game.cameraController.minZoom.ToString ());
                }
                else if (e.vFloat[1] < 0)
                {
                    AddEventMessage("Action Error", e.elementName + ": variable '" + game.elementVarName[e.elementID][1] + "' = '" + e.vFloat[1].ToString(), "Cannot be below zero");
                }
                else
                {
                    game.cameraController.SetCameraTarget(game.lastTransportDestroyedCoords.x, game.lastTransportDestroyedCoords.y, e.vFloat[0], e.vFloat[1]);
                    AddEventMessage("Action Performed", e.elementName, e.GetDescription() );
                }
                break;

            // 253 Write timer message on screen
            case 253:

                if (e.vInt[0] < 0 || e.vInt[0] > 9)
                {
                    AddEventMessage("Action Error", e.elementName + ": variable '" + game.elementVarName[e.elementID][0] + "' = '" + e.vInt[0].ToString(), "Not a valid timer");
                }
                else
                {
			 		// Writes "<vString[0]> <time> <vString[1]>" into eventText. Update clears it
			 		// every frame, so the event must run every frame to keep the text shown.
			 		game.eventText.text = e.vString [0] + " " + game.persistData.GetTimeDisplay (game.eventTimer [e.vInt [0]], "Small").Trim () + " " + e.vString [1];
                }

                break;

            // 254 Write unique capsule count message on screen
            case 254:
                
                countAmount = 0;

                // Counts collected capsules only, including any added by action 251.
                foreach (TechCapsule tech in game.techCapsules) { if (tech.collected) { countAmount++; } }
                            
  			    game.eventText.text = e.vString [0] + " " + countAmount.ToString() + " " + e.vString [1];

                break;

            // 255 Set camera to the last destroyed position of the player module
            case 255:

                if (e.vInt[0] < 0 || e.vInt[0] > game.players)
                {
                    AddEventMessage("Action Error", e.elementName + ": variable '" + game.elementVarName[e.elementID][0] + "' = '" + e.vInt[0].ToString(), "Not a valid Player");
                }
                else if (e.vInt[1] < -1 || e.vInt[1] == 0 || e.vInt[1] > 20)
                {
                    AddEventMessage("Action Error", e.elementName + ": variable '" + game.elementVarName[e.elementID][1] + "' = '" + e.vInt[1].ToString(), "Not a valid Module Type");
                }
                else if (e.vFloat[0] < game.cameraController.minZoom)
                {
                    AddEventMessage("Action Error", e.elementName + ": variable '" + game.elementVarName[e.elementID][2] + "' = '" + e.vFloat[0].ToString(), "Below the minimum zoom level of " + game.cameraController.minZoom.ToString ());
                }
                else if (e.vFloat[1] < 0)
                {
                    AddEventMessage("Action Error", e.elementName + ": variable '" + game.elementVarName[e.elementID][3] + "' = '" + e.vFloat[1].ToString(), "Cannot be below zero");
                }
                else
                {
                    coordinate2Temp = Vector2.zero;

                    // With -1 the loop keeps the last non-zero entry, so the highest recorded
                    // module type wins. If types 3 and 7 were both recorded, type 7's position is
                    // used; trigger 47 instead returns at the first entry it finds.
                    if (e.vInt[1] == -1 )
                    {
                        for (int i = 1; i <= 20; i++)
                        {
                            if (game.playerModuleDestroyedCoordinate[e.vInt[0], i] != Vector2.zero) 
                            { 
                                coordinate2Temp = game.playerModuleDestroyedCoordinate[e.vInt[0], i];
                            }
                        }
                    }
                    else
                    {
                        coordinate2Temp = game.playerModuleDestroyedCoordinate[e.vInt[0], e.vInt[1]];
                    }

                    // A zero result means nothing was recorded since the last reset in Update.
                    if (coordinate2Temp == Vector2.zero)
                    {
                        AddEventMessage("Action Error", string.Empty, "Valid location not found");
                    }
                    else
                    {
                        game.cameraController.SetCameraTarget(coordinate2Temp.x, coordinate2Temp.y, e.vFloat[0], e.vFloat[1]);
                        AddEventMessage("Action Performed", e.elementName, e.GetDescription() );
                    }
                }
            break;

            // 256 Set camera to the last destroyed position of the player unit
            case 256:

                if (e.vInt[0] < 0 || e.vInt[0] > game.players)
                {
                    AddEventMessage("Action Error", e.elementName + ": variable '" + game.elementVarName[e.elementID][0] + "' = '" + e.vInt[0].ToString(), "Not a valid Player");
                }
                else if (e.vInt[1] < -1 || e.vInt[1] >= game.units)
                {
                    AddEventMessage("Action Error", e.elementName + ": variable '" + game.elementVarName[e.elementID][1] + "' = '" + e.vInt[1].ToString(), "Not a valid Unit Type");
                }
                else if (e.vFloat[0] < game.cameraController.minZoom)
                {
                    AddEventMessage("Action Error", e.elementName + ": variable '" + game.elementVarName[e.elementID][2] + "' = '" + e.vFloat[0].ToString(), "Below the minimum zoom level of " + game.cameraController.minZoom.ToString ());
                }
                else if (e.vFloat[1] < 0)
                {
                    AddEventMessage("Action Error", e.elementName + ": variable '" + game.elementVarName[e.elementID][3] + "' = '" + e.vFloat[1].ToString(), "Cannot be below zero");
                }
                else
                {
                    coordinate2Temp = Vector2.zero;

                    if (e.vInt[1] == -1)
                    {
                        // Same last-entry rule as action 255, over unit types 0 to units - 1.
                        for (int i = 0; i < game.units; i++)
                        {
                            if (game.playerUnitDestroyedCoordinate[e.vInt[0], i] != Vector2.zero)
                            {
                                coordinate2Temp = game.playerUnitDestroyedCoordinate[e.vInt[0], i];
                            }
                        }
                    }
                    else
                    {
                        coordinate2Temp = game.playerUnitDestroyedCoordinate[e.vInt[0], e.vInt[1]];
                    }

                    if (coordinate2Temp == Vector2.zero)
                    {
                        AddEventMessage("Action Error", string.Empty, "Valid location not found");
                    }
                    else
                    {
                        game.cameraController.SetCameraTarget(coordinate2Temp.x, coordinate2Temp.y, e.vFloat[0], e.vFloat[1]);
                        AddEventMessage("Action Performed", e.elementName, e.GetDescription() );
                    }
                }

            break;

            // 257 Unlock Tech
            case 257:

                if (e.vInt[0] < 0 || e.vInt[0] > game.players)
                {
                    AddEventMessage("Action Error", e.elementName + ": variable '" + game.elementVarName[e.elementID][0] + "' = '" + e.vInt[0].ToString(), "Not a valid Player");
                }
                else if (e.vInt[1] < 1 || e.vInt[1] > 15)
                {
                    AddEventMessage("Action Error", e.elementName + ": variable '" + game.elementVarName[e.elementID][1] + "' = '" + e.vInt[1].ToString(), "Not a upgrade");
                }
                else
                {                    
                    // Raises or lowers the upgrade limit by vInt[2], capped at 4 for upgrades 1 to
                    // 5 and at 10 for the rest. The current level is then pulled down if it now
                    // exceeds the limit. Example: upgrade 3 at limit 3 with +2 gives 4.
                    game.upgradeMaxLevel[e.vInt[1],e.vInt[0]] = Mathf.Clamp (  game.upgradeMaxLevel[e.vInt[1],e.vInt[0]] + e.vInt[2], 0, e.vInt[1] <= 5 ? 4 : 10 );
                    game.upgradeLevel[e.vInt[1],e.vInt[0]] = Mathf.Clamp ( game.upgradeLevel[e.vInt[1],e.vInt[0]], 0, game.upgradeMaxLevel[e.vInt[1],e.vInt[0]] );

                    AddEventMessage("Action Performed", e.elementName, e.GetDescription() );
                }

                break;

            // 258 Trigger achievement
            case 258:

                // Only campaign missions pass vString[0] on to TriggerAchievement, and success is
                // not logged.
                if (game.persistData.levelType != "Campaign")
                {
                    AddEventMessage("Action Error", "Cannot trigger achievement", "This action only works with campaign missions");
                }
                else
                {
                    game.persistData.TriggerAchievement(e.vString[0]);
                }

                break;

            // 259 Prompt panel
            case 259:

                // The question and the first two button labels must be non-empty; the labels for
                // buttons 3 and 4 may be empty.
                if (e.vString[0] == string.Empty)
                {
                    AddEventMessage("Action Error", e.elementName + ": variable '" + game.elementVarName[e.elementID][0] + "' = '" + e.vString[0].ToString(), "Text cannot be blank");
                }
                else if (e.vString[1] == string.Empty)
                {
                    AddEventMessage("Action Error", e.elementName + ": variable '" + game.elementVarName[e.elementID][1] + "' = '" + e.vString[1].ToString(), "Text cannot be blank");
                }
                else if (e.vString[2] == string.Empty)
                {
                    AddEventMessage("Action Error", e.elementName + ": variable '" + game.elementVarName[e.elementID][2] + "' = '" + e.vString[2].ToString(), "Text cannot be blank");
                }
                else
                {
                    promptPanel.gameObject.SetActive (true);
                    promptPanelText.text = e.vString [0];

                    for (int f = 1; f <= 4; f++)
                    {
                        // A button is shown only when its label is non-empty. Labels are trimmed,
                        // and GetComponentInChildren(true) finds the Text even while the button is
                        // inactive.
                        promptButton [f].gameObject.SetActive (e.vString[f] != string.Empty);
                        promptButton [f].gameObject.GetComponentInChildren<Text> (true).text = e.vString [f].Trim ();
                    }
                }

                break;

            // 260 Set player team
            case 260:

                if ( e.vInt[0] < 1 || e.vInt[0] > 6)
                {
                    AddEventMessage("Action Error", e.elementName + ": variable '" + game.elementVarName[e.elementID][0] + "' = '" + e.vInt[0].ToString(), "Must use player 1-6");
                }
                else if ( e.vInt[1] < 1 || e.vInt[1] > 6)
                {
                    AddEventMessage("Action Error", e.elementName + ": variable '" + game.elementVarName[e.elementID][1] + "' = '" + e.vInt[1].ToString(), "Must use team 1-6");
                }
                else
                {
                    // Player and team must both be 1 to 6. Trigger 43 reads the new team, and
                    // nothing is logged.
                    game.playerTeam [e.vInt[0]] = e.vInt[1];
                }

                break;

            // Default
            default:
                // Any elementID outside 200 to 260 lands here.
                AddEventMessage("Action Error", "#Error", "Action not found");
            break;
        }
    }

	/// <summary>
	/// Prepends a line to game.codeProfiler.eventText, so the newest message sits on top. The type
	/// picks the format: Event Triggered, Action Performed, Action Error, Trigger Error and Log
	/// each get their own rich-text colours. Any other type, including empty, is written plain as
	/// type, msg1 and msg2 separated by spaces.
	/// </summary>
	public void AddEventMessage(string type = "", string msg1 = "", string msg2 = "")
	{
		// Returns before any formatting when the current event has logging off, which also hides
		// that event's errors.
		if (loggingOn == false) { return; }

		if (type == "Event Triggered") 
		{
  			game.codeProfiler.eventText = "<b><color=orange>" + type + "</color> - <color=white>" + msg1 + "</color> - <color=yellow>" + msg2 + "</color></b>\n" + game.codeProfiler.eventText;
		}
		else if (type == "Action Performed") 
		{
			game.codeProfiler.eventText = "<color=green>" + type + "</color> - " + msg1  + " - (" + msg2 + ")\n" + game.codeProfiler.eventText;
        }
        else if (type == "Action Error")
        {
            game.codeProfiler.eventText = "<color=red>" + type + "</color> - " + msg1 + "  |  <color=red>" + msg2 + "</color>\n" + game.codeProfiler.eventText;
        }
        else if (type == "Trigger Error")
        {
            game.codeProfiler.eventText = "<color=red>" + type + "</color> - " + msg1 + "  |  <color=red>" + msg2 + "</color>\n" + game.codeProfiler.eventText;
        }
        else if (type == "Log")
        {
            game.codeProfiler.eventText = "<color=purple>" + type + " entry</color> - " + msg1 + "  |  <color=purple>" + msg2 + "</color>\n" + game.codeProfiler.eventText;
        }
        else
        {

            game.codeProfiler.eventText = type + " " + msg1 + " " + msg2 + "\n" + game.codeProfiler.eventText;
        }
    }

    /// <summary>
    /// Queues one dialog line and shows it at once if the panel is hidden. If a line is already
    /// showing, the new one waits until NextDialog reaches it. SetPause(true) is called in both
    /// cases.
    /// </summary>
    public void AddDialog(string speaker, string text, int portrait)
	{
        // Change special text
        speaker = speaker.Trim();

        // In campaign levels, or any level above 0, four named speakers get fixed portraits that
        // override the number passed in. In those levels "<name>" or portrait 0 uses the player's
        // avatar; elsewhere only portrait 0 is replaced.
        if (game.persistData.levelType == "Campaign" || game.level > 0 )
        {
	        if (speaker == "TITUS" ) { portrait = 26;}
	        if (speaker == "Paxor Corporation") { portrait = 7; }
	        if (speaker == "Kreidge Empire") { portrait = 8; }
	        if (speaker == "Zeta Group") { portrait = 20; }

            if (speaker == "<name>" || portrait == 0) { portrait = game.persistData.playerAvatar; }
        }
        else
        {
            if (portrait == 0) { portrait = game.persistData.playerAvatar; }
        }

        // Add to list
        dialogSpeakerList.Add(speaker);
		// The speaker is stored trimmed but with "<name>" still in place; the player's name is
		// substituted only when a line is displayed.
		dialogPortraitList.Add (portrait);
        dialogList.Add(text);

        // Only the first line of an empty queue is put on screen here; later lines wait for
        // NextDialog.
        if (!dialogPanel.gameObject.activeSelf)
        {
	        dialogPanel.gameObject.SetActive(true);

            dialogPanelSpeaker.text = speaker.Replace("<name>", game.persistData.playerName);

            // Activates only the portrait whose index matches, starting from index 1.
            for (int i = 1; i < dialoguePortrait.Length; i++)
            {
                dialoguePortrait[i].SetActive(i == portrait);
            }

            dialogPanelText.text = text.Replace("<name>", game.persistData.playerName);

            // The first line of a queue plays the dialogue effect at 1, while later lines shown by
            // NextDialog use 0.3.
            game.persistData.PlayEffectDialogue (1f);
        }
        // Called even when the line was only queued behind one already showing.
        game.panelMenu.SetPause(true);

    }

    /// <summary>
    /// Advances the dialog queue. With skip, the whole queue is dropped, the panel hidden and
    /// SetPause(false) called. Otherwise the front line is removed and the next one shown, or the
    /// panel is closed when none remain. With skip false at least one line must be queued, because
    /// RemoveAt(0) on an empty list throws.
    /// </summary>
    public void NextDialog(bool skip)
    {
        game.PreventSelection();

        if (skip)
        {
            dialogSpeakerList.Clear();
            dialogPortraitList.Clear();
            dialogList.Clear();
            dialogPanel.gameObject.SetActive(false);
            game.panelMenu.SetPause(false);
        }
        else
        {
        
            // All three parallel lists drop their front entry together to stay aligned.
            dialogSpeakerList.RemoveAt(0);
            dialogPortraitList.RemoveAt(0);
            dialogList.RemoveAt(0);

            // Closing the panel after the last line also calls SetPause(false), the counterpart of
            // AddDialog's SetPause(true).
            if (dialogList.Count == 0)
            {
                dialogPanel.gameObject.SetActive(false);
                game.panelMenu.SetPause(false);
            }
            else
            {
                dialogPanel.gameObject.SetActive(true);

                // The new front line is shown with "<name>" replaced by the player's name.
                dialogPanelSpeaker.text = dialogSpeakerList[0].Replace("<name>", game.persistData.playerName);
                dialogPanelText.text = dialogList[0].Replace("<name>", game.persistData.playerName);

                for (int i = 1; i < dialoguePortrait.Length; i++)
                {
    	            dialoguePortrait[i].SetActive( i == dialogPortraitList[0] );
                }

                game.persistData.PlayEffectDialogue (0.3f);
            }

        }
    }

	/// <summary>
	/// Records the clicked button's result for trigger 50 and hides the prompt panel, after calling
	/// PreventSelection and setting selectionFrameDelay to 60. The value survives only until the
	/// end of the next Update pass over the events.
	/// </summary>
	public void PromptSelection(int result)
	{
		game.PreventSelection ();
		game.selectionFrameDelay = 60;
        promptPanel.gameObject.SetActive (false);
        promptResult = result;

	}

}
