/*
 * Drives the panel shown while units are selected, which is selection type 4. Update counts the
 * selected player's units by type and lays their panels out in columns of five, in the order given
 * by unitOrder. For player 1 or in edit mode, it also syncs the behavior and formation toggles and
 * the ability buttons with the selection. The handlers write a behavior or formation to every
 * selected unit, narrow the selection to one type, or record a chosen ability in
 * game.settingAbility.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class PanelUnit : MonoBehaviour
{
    public GameController game;

    public Image panel;
    public float top;
    public float left;

    public Image[] unitPanel = new Image[11];
    public Text[] unitCount = new Text[11];

    public Image oPanel;
    public Toggle[] oBehavior = new Toggle[3];
    public Toggle[] oFormation = new Toggle[3];

    /// <summary>
    /// Display order of unit types, filled in Start: type 10 moves to position 3 and types 3 to 9
    /// shift down one, giving 0, 1, 2, 10, 3, …, 9, 11 and onward.
    /// </summary>
    public int[] unitOrder = new int[20];

    public RectTransform aPopup;
    public Image[] aPanel = new Image[7];
    public Button[] aButton = new Button[7];
    public Image[] aProgress = new Image[7];
    public Image[] aBackground = new Image[7];
    public Text[] aCount = new Text[7];
    public Text[] aPopupText = new Text[5];

    void Start()
    {
        // Origin of the first column, read before any layout moves unitPanel[0].
        top = unitPanel[0].rectTransform.position.y;
        left = unitPanel[0].rectTransform.position.x;
        for (int u = 0; u < 20; u++)
        {
            if (u < 3 || u > 10)
            {
                unitOrder[u] = u;
            }
            else if (u == 3)
            {
                unitOrder[u] = 10;
            }
            else
            {
                unitOrder[u] = u - 1;
            }
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (game.selectionType == 4 && game.persistData.hideGameDisplay == false)
        {
            panel.enabled = true;
            int[] count = new int[game.units];
            for (int u = 0; u < game.units; u++)
            {
                count[u] = 0;
            }
            int player = game.selectionPlayer;
            foreach (int s in game.selectionList)
            {
                // Selection entries index playerUnits for the selected player.
                count[game.playerUnits[player, s].unitType]++;
            }
            float top = this.top;
            float left = this.left;
            int row = 0;
            int totalRows = 0;
            for (int p = 0; p < game.units; p++)
            {
                int u = unitOrder[p];
                if (count[u] > 0)
                {
                    totalRows++;
                    row++;
                    // Types fill a column of five from the top, then start a new column 65 to the
                    // right, so the seventh shown type lands in row 2 of the second column.
                    if (row > 5)
                    {
                        row = 1;
                        left += 65;
                    }
                    // The +155 lifts the first row above the captured origin.
                    unitPanel[u].rectTransform.position = new Vector3(left, top - ((row - 1) * 65) + 155, 0);
                    unitCount[u].text = count[u].ToString();
                    unitPanel[u].gameObject.SetActive(true);
                }
                else if (unitPanel[u].enabled)
                {
                    unitPanel[u].gameObject.SetActive(false);
                }
            }
            // The background holds the shown types' columns of five, 65 apart both ways.
            panel.rectTransform.sizeDelta = new Vector2(65 * ((totalRows + 4) / 5), 65 * Mathf.Min(totalRows, 5));

            // row stays 0 only when no selected unit was counted, which means the selection is
            // empty.
            if (row == 0)
            {
                // Extra failsafe on the unit selection
                game.ClearUnitSelection();
            }

            if (game.selectionPlayer == 1 || game.editMode)
            {
                oPanel.gameObject.SetActive(true);
                int[] behaviorCount = new int[3];
                int[] formationCount = new int[game.formations];
                int[] selectedAbilityCount = new int[7];
                int[] readyAbilityCount = new int[7];
                float[] abilityCooldown = new float[7];
                float[] abilityCooldownRemaining = new float[7];
                for (int b = 0; b < 3; b++)
                {
                    behaviorCount[b] = 0;
                }
                for (int f = 0; f < game.formations; f++)
                {
                    formationCount[f] = 0;
                }
                for (int a = 0; a < 7; a++)
                {
                    selectedAbilityCount[a] = 0;
                    readyAbilityCount[a] = 0;
                    abilityCooldown[a] = 0;
                    abilityCooldownRemaining[a] = 9999;
                }
                foreach (int s in game.selectionList)
                {
                    Unit unit = game.playerUnits[game.selectionPlayer, s];
                    // behavior, formation and ability are used as direct indexes, so they must
                    // stay below 3, game.formations and 7.
                    behaviorCount[unit.behavior]++;
                    formationCount[unit.formation]++;
                    selectedAbilityCount[unit.ability]++;
                    if (unit.abilityCooldownRemaining <= 0)
                    {
                        readyAbilityCount[unit.ability]++;
                    }
                    // For each ability, this keeps the cooldown of the unit closest to ready; the
                    // starting 9999 is replaced by any real remaining time.
                    if (unit.abilityCooldownRemaining < abilityCooldownRemaining[unit.ability])
                    {
                        abilityCooldownRemaining[unit.ability] = unit.abilityCooldownRemaining;
                        abilityCooldown[unit.ability] = unit.abilityCooldown;
                    }
                }
                for (int b = 0; b < 3; b++)
                {
                    // A behavior toggle is on if any selected unit uses it, so several can be on
                    // at once.
                    if (behaviorCount[b] > 0)
                    {
                        oBehavior[b].isOn = true;
                    }
                    else
                    {
                        oBehavior[b].isOn = false;
                    }
                }
                // The formation used by the most units wins. Ties go to the lower index, because
                // only a strictly larger count replaces the current one.
                int maxFormation = 0;
                int maxCount = formationCount[0];
                for (int f = 1; f < game.formations; f++)
                {
                    if (formationCount[f] > maxCount)
                    {
                        maxFormation = f;
                        maxCount = formationCount[f];
                    }
                }
                for (int f = 0; f < game.formations; f++)
                {
                    oFormation[f].isOn = (f == maxFormation);
                }
                int col = 0;
                int abilityRow = 0;
                float panelX = aPanel[1].rectTransform.localPosition.x;
                float panelY = aPanel[1].rectTransform.localPosition.y;
                // Ability 0 gets no button. Shown buttons fill a grid three wide and 34 apart,
                // with rows going up from aPanel[1]'s spot; aPanel[1] is only ever placed at that
                // spot, so reading it each frame stays stable.
                for (int a = 1; a < 7; a++)
                {
                    if (selectedAbilityCount[a] > 0)
                    {
                        aPanel[a].gameObject.SetActive(true);
                        aPanel[a].rectTransform.localPosition = new Vector3(panelX + (col * 34), panelY + (abilityRow * 34), 0);
                        // The button is ready as soon as one selected unit can use the ability.
                        if (readyAbilityCount[a] > 0)
                        {
                            aBackground[a].color = new Color(0, 50 / 255f, 0, 1);
                            aButton[a].interactable = true;
                            aProgress[a].fillAmount = 0;
                            aCount[a].text = readyAbilityCount[a].ToString();
                        }
                        else
                        {
                            aBackground[a].color = new Color(0, 0, 0, 0);
                            aButton[a].interactable = false;
                            // The fill shows the closest unit's remaining share: 3s left of a 10s
                            // cooldown gives 0.3.
                            aProgress[a].fillAmount = abilityCooldownRemaining[a] / abilityCooldown[a];
                            aCount[a].text = "";
                        }
                        col++;
                        if (col > 2)
                        {
                            col -= 3;
                            abilityRow++;
                        }
                    }
                    else
                    {
                        aPanel[a].gameObject.SetActive(false);
                    }
                }
            }
            else
            {
                oPanel.gameObject.SetActive(false);
            }
        }
        else if (panel.enabled)
        {
            // This runs once on leaving the state, because panel.enabled is cleared here.
            panel.enabled = false;
            for (int u = 0; u < game.units; u++)
            {
                unitPanel[u].gameObject.SetActive(false);
            }
            oPanel.gameObject.SetActive(false);
        }
    }

    public void SetBehavior(int b)
    {
        game.PreventSelection();
        foreach (int s in game.selectionList)
        {
            game.playerUnits[game.selectionPlayer, s].behavior = b;
        }
    }

    public void SetFormation(int f)
    {
        game.PreventSelection();
        foreach (int s in game.selectionList)
        {
            game.playerUnits[game.selectionPlayer, s].formation = f;
        }
    }

    public void SelectShipsOfType(int t)
    {
        game.PreventSelection();
        // Removals are collected first, so selectionList is not changed inside its own loop.
        HashSet<int> toRemoveList = new HashSet<int>();
        foreach (int s in game.selectionList)
        {
            if (game.playerUnits[game.selectionPlayer, s].unitType != t)
            {
                toRemoveList.Add(s);
            }
        }
        foreach (int s in toRemoveList)
        {
            game.selectionList.Remove(s);
            Destroy(game.playerUnits[game.selectionPlayer, s].selectionBox);
        }
    }

    public void UseAbility(int a)
    {
        // Nothing happens while the button is disabled, that is, while no selected unit is ready.
        if (aButton[a].interactable == false)
        {
            return;
        }
        game.PreventSelection();
        GameObject eventSystem = GameObject.Find("EventSystem");
        // Clearing the selected object removes UI focus from the clicked button before the ability
        // index is stored.
        eventSystem.GetComponent<EventSystem>().SetSelectedGameObject(null);
        game.settingAbility = a;
    }
}
