/*
 * Drives the side panel shown while solar modules are selected, which is selection type 1. Each
 * frame Update counts the selected stars' module types and the units those modules are building.
 * It lays out one row for each module type the player may build, shows a stat popup for the row
 * under the mouse, and passes both tallies to UpdateOptions, which draws the unit production
 * options for type-18 modules. The button handlers build modules, change what selected modules
 * produce, pause them, set or clear rally points and narrow the selection, and each first calls
 * game.PreventSelection. Module types 15 to 20 map to row indexes 0 to 5 by subtracting 15.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class PanelSolarModule : MonoBehaviour
{
    public GameController game;

    public Image panel;
    /// <summary>
    /// Screen position of the first shown row, captured in Start; Update stacks the rows downward
    /// from it each frame.
    /// </summary>
    public float top;
    public float left;

    public GameObject popup;
    public RectTransform popupRectTransform;
    public RectTransform popupBackgroundRectTransform;

    /// <summary>
    /// Indexed by module type minus 15. Index 0 is never laid out or hovered; only rows 1 to 5 are
    /// used.
    /// </summary>
    public Image[] unitPanel = new Image[6];
    public Image[] unitFrame = new Image[6];
    public Image[] unitImage = new Image[6];
    public Text[] unitName = new Text[6];
    public Text[] unitCount = new Text[6];
    public Button[] unitUpgrade = new Button[6];

    /// <summary>
    /// Popup rows. At most eight are filled, and the unused ones are blanked on every hover.
    /// </summary>
    public Text[] statName = new Text[8];
    public Text[] stat = new Text[8];
    public Text[] statLevel = new Text[2];

    public Image oPanel;
    public RectTransform oNameText;
    public Image oPanelNone;
    public Text oPanelNoneCount;
    /// <summary>
    /// Indexed by unit type; only units that module type 18 can build are shown.
    /// </summary>
    public Image[] oUnitPanel = new Image[14];
    public Text[] oUnitCount = new Text[14];
    public RectTransform rallyPoint;

    void Start()
    {
        // Read before Update has moved unitPanel[1], so this is its position as placed in the
        // scene.
        top = unitPanel[1].rectTransform.position.y;
        left = unitPanel[1].rectTransform.position.x;
    }

    public void BuildModule(int m)
    {
        // Clicks are ignored while the panel menu is open.
        if (game.panelMenuShown)
        {
            return;
        }
        game.PreventSelection();
        game.BuildSolarModule(m);
    }

    // Update is called once per frame
    void Update()
    {
        if (game.selectionType == 1 && game.persistData.hideGameDisplay == false)
        {
            panel.enabled = true;
            // count[k] is the number of selected stars whose module type is k + 15, and
            // buildCount[u] is how many of them are building unit u.
            int[] count = new int[6];
            int[] buildCount = new int[game.units];
            for (int i = 0; i < 6; i++)
            {
                count[i] = 0;
            }
            for (int u = 0; u < game.units; u++)
            {
                buildCount[u] = 0;
            }
            int player = game.selectionPlayer;
            foreach (int s in game.selectionList)
            {
                if (game.stars[s].modules > 0)
                {
                    // Module types are taken to be 15 to 20 here, so m - 15 indexes count.
                    int m = game.stars[s].moduleType;
                    count[m-15]++;
                    int u = game.stars[s].solarModule.buildUnit;
                    // A buildUnit of -1 means the module is building nothing, and it adds to no
                    // buildCount entry.
                    if (u != -1)
                    {
                        buildCount[u]++;
                    }
                }
            }

            // These locals shadow the fields, so each frame restarts the stack from the captured
            // origin instead of drifting.
            float top = this.top;
            float left = this.left;

            for (int i = 1; i<6; i++)
            {
                // A row is shown once the player's upgrade level at that index reaches 4, or
                // always in edit mode. Shown rows close up at 75 apart, so if only rows 2 and 4
                // qualify they sit at top and top - 75.
                if (game.upgradeLevel[i,player] >= 4 || game.editMode)
                {
                    unitPanel[i].rectTransform.position = new Vector3(left, top, 0);
                    top -= 75;
                    unitCount[i].text = count[i].ToString();
                    unitPanel[i].enabled = true;
                    unitFrame[i].enabled = true;
                    unitImage[i].enabled = true;
                    unitName[i].enabled = true;
                    unitCount[i].enabled = true;
                    unitPanel[i].gameObject.SetActive(true);
                }
                else if (unitPanel[i].enabled)
                {
                    unitPanel[i].enabled = false;
                    unitFrame[i].enabled = false;
                    unitImage[i].enabled = false;
                    unitName[i].enabled = false;
                    unitCount[i].enabled = false;
                    unitPanel[i].gameObject.SetActive(false);
                }
                // The upgrade button is offered only for player 1 or in edit mode, even when
                // another player's rows are visible.
                if ((player == 1 && game.upgradeLevel[i,player] >= 4) || game.editMode)
                {
                    unitUpgrade[i].gameObject.SetActive(true);
                }
                else
                {
                    unitUpgrade[i].gameObject.SetActive(false);
                }
            }
            // UpdateOptions lowers count[3] in place; nothing after this call reads count.
            UpdateOptions(count, buildCount);
        }
        else if (panel.enabled)
        {
            // This runs only once after leaving the state, because panel.enabled is cleared here.
            panel.enabled = false;
            oPanel.gameObject.SetActive(false);
            for (int i = 1; i < 6; i++)
            {
                unitPanel[i].enabled = false;
                unitFrame[i].enabled = false;
                unitImage[i].enabled = false;
                unitName[i].enabled = false;
                unitCount[i].enabled = false;
                unitUpgrade[i].gameObject.SetActive(false);
            }
        }

        // hover holds the row under the mouse (1 to 5), or 0 for none. Setting i to 15 ends the
        // loop at the first hit.
        int hover = 0;
        Vector3 mousePos = Input.mousePosition;
        float height = unitPanel[1].rectTransform.sizeDelta.y;
        float width = 110;
        for (int i = 1; i <= 5; i++)
        {
            if (unitPanel[i].enabled)
            {
                // The hit box is 110 wide, centred 13 to the right of the panel's position, and as
                // tall as unitPanel[1].
                Rect unitRect = new Rect(unitPanel[i].rectTransform.position.x - (width / 2) + (13), unitPanel[i].rectTransform.position.y - (height / 2), width, height);
                if (unitRect.Contains(mousePos))
                {
                    hover = i;
                    i = 15;
                }
            }
        }
        if (hover == 0)
        {
            popup.SetActive(false);
        }
        else
        {
            // Stats use the selected player's upgrades, with multiplier 1 + level * benefit:
            // health 100 at armor level 2 with benefit 0.1 shows 120.
            int player = game.selectionPlayer;
            popup.SetActive(true);
            statLevel[0].text = game.moduleName[hover + 15];
            // count tracks how many popup rows are filled, starting with the three shared rows.
            int count = 3;
            statName[0].text = "Cost";
            statName[1].text = "Build Time";
            statName[2].text = "Health";
            if (game.upgradeLevel[(int)GameController.upgradeName.armor, player] > 0)
            {
                statName[2].text += " (" + game.upgradeLevel[(int)GameController.upgradeName.armor, player] + ")";
            }
            stat[0].text = game.moduleBuildCost[hover + 15].ToString();
            stat[1].text = game.moduleBuildTime[hover + 15].ToString() + "s";
            stat[2].text = (game.moduleHealthMax[hover + 15] * (1 + (game.upgradeLevel[(int)GameController.upgradeName.armor, player] * game.upgradeBenefit[(int)GameController.upgradeName.armor]))).ToString();

            // Rows 1, 2, 4 and 5 add their own stats. Row 3 adds none, so it shows only the shared
            // rows and the shield.
            if (hover == 1)
            {
                count = 4;
                statName[3].text = "Command";
                stat[3].text = game.moduleSupplyMax[hover + 15].ToString();
            }
            if (hover == 2)
            {
                count = 4;
                statName[3].text = "Storage";
                if (game.upgradeLevel[(int)GameController.upgradeName.storage, player] > 0)
                {
                    statName[3].text += " (" + game.upgradeLevel[(int)GameController.upgradeName.storage, player] + ")";
                }
                stat[3].text = (game.moduleMetalStorage[hover + 15] * (1 + (game.upgradeLevel[(int)GameController.upgradeName.storage, player] * game.upgradeBenefit[(int)GameController.upgradeName.storage]))).ToString();
            }
            if (hover == 4)
            {
                count = 5;
                statName[3].text = "Research +";
                statName[4].text = "Storage";
                // The research upgrades are read at the fixed indexes 8 and 9 rather than through
                // the enum.
                if (game.upgradeLevel[8, player] > 0)
                {
                    statName[3].text += " (" + game.upgradeLevel[8, player] + ")";
                }
                if (game.upgradeLevel[9, player] > 0)
                {
                    statName[4].text += " (" + game.upgradeLevel[9, player] + ")";
                }
                stat[3].text = (game.moduleResearchProduction[hover + 15] * (1 + (game.upgradeLevel[8, player] * game.upgradeBenefit[8]))).ToString();
                stat[4].text = (game.moduleResearchStorage[hover + 15] * (1 + (game.upgradeLevel[9, player] * game.upgradeBenefit[9]))).ToString();
            }
            if (hover == 5)
            {
                count = 7;
                statName[3].text = "Weapon";
                statName[4].text = "Fire Rate";
                statName[5].text = "Range";
                statName[6].text = "Damage";
                if (game.upgradeLevel[(int)GameController.upgradeName.weaponrySpeed, player] > 0)
                {
                    statName[4].text += " (" + game.upgradeLevel[(int)GameController.upgradeName.weaponrySpeed, player] + ")";
                }
                if (game.upgradeLevel[(int)GameController.upgradeName.weaponryRange, player] > 0)
                {
                    statName[5].text += " (" + game.upgradeLevel[(int)GameController.upgradeName.weaponryRange, player] + ")";
                }
                if (game.upgradeLevel[(int)GameController.upgradeName.weaponryDamage, player] > 0)
                {
                    statName[6].text += " (" + game.upgradeLevel[(int)GameController.upgradeName.weaponryDamage, player] + ")";
                }
                stat[3].text = game.weaponName[game.moduleWeaponType[20]];
                // Cooldown shrinks with the speed upgrade: a 2s cooldown at level 2 with benefit
                // 0.1 shows 2 * (1 - 0.2) = 1.6s.
                stat[4].text = (game.moduleWeaponCooldown[hover + 15] * (1 - (game.upgradeLevel[(int)GameController.upgradeName.weaponrySpeed, player] * game.upgradeBenefit[(int)GameController.upgradeName.weaponrySpeed]))).ToString() + "s";
                stat[5].text = (game.moduleWeaponRange[hover + 15] * (1 + (game.upgradeLevel[(int)GameController.upgradeName.weaponryRange, player] * game.upgradeBenefit[(int)GameController.upgradeName.weaponryRange]))).ToString();
                stat[6].text = (game.moduleWeaponDamage[hover + 15] * (1 + (game.upgradeLevel[(int)GameController.upgradeName.weaponryDamage, player] * game.upgradeBenefit[(int)GameController.upgradeName.weaponryDamage]))).ToString();
            }

            // The shield row always comes last. For row 5 that makes eight rows, which fills the
            // arrays.
            count++;
            statName[count-1].text = "Shield";
            stat[count-1].text = game.moduleShieldHealthMax[hover + 15].ToString();

            // Rows past the last filled one are blanked so that a shorter popup shows no text left
            // from an earlier hover.
            for (int i = count; i < 8; i++)
            {
                statName[i].text = "";
                stat[i].text = "";
                stat[i].text = "";
                stat[i].text = "";
            }
            // Height grows by 11 per row from 23, so five rows give 78. The popup sits right of
            // the rows at x = 110 + 70 - 17 = 163 and is centred vertically on the hovered panel;
            // its background is 340 for five rows.
            popupRectTransform.sizeDelta = new Vector2(140, 23 + (11*count));
            popupRectTransform.position = new Vector3(width + (popupRectTransform.sizeDelta.x/2) - 17, unitPanel[hover].rectTransform.position.y + ((height - popupRectTransform.sizeDelta.y) / 2), 0);
            popupBackgroundRectTransform.sizeDelta = new Vector2(480, 475 - (45 * (8 - count)));
        }

    }

    public void UpdateOptions(int[] count, int[] buildCount)
    {
        if (game.selectionType == 1)
        {
            // The rally icon follows the mouse while SetRallyPoint's flag is set.
            if (game.settingRallyPoint == true)
            {
                game.rallyPointIcon.gameObject.SetActive(true);
                game.rallyPointIcon.rectTransform.position = Input.mousePosition;
            }
            else
            {
                game.rallyPointIcon.gameObject.SetActive(false);
            }
        }

        // count[3] is the number of selected type-18 modules. Only these get production options,
        // and only for player 1 or in edit mode.
        if (count[3] > 0)
        {
            if (game.selectionPlayer == 1 || game.editMode)
            {
                oPanel.gameObject.SetActive(true);
                int rows = 1;

                // Cell size is the first option panel plus gaps. The box is one row tall and wide
                // enough for the name label, six cells and a margin of 5 on each side.
                float sizeY = oUnitPanel[0].rectTransform.sizeDelta.y + 15;
                float sizeX = oUnitPanel[0].rectTransform.sizeDelta.x + 5;
                float nameX = oNameText.sizeDelta.y / 2;
                float marginX = 5f;
                float xSum = (marginX * 2) + (sizeX * 6) + nameX;
                float ySum = (marginX * 2) + (rows * sizeY);
                oPanel.rectTransform.sizeDelta = new Vector2(xSum, ySum);

                int row = 1;
                bool[] displayPanel = new bool[game.units];
                for (int u = 0; u < game.units; u++)
                {
                    displayPanel[u] = false;
                }

                if (count[3] > 0)
                {
                    oNameText.gameObject.SetActive(true);
                    oNameText.localPosition = new Vector3(marginX, ySum - (marginX * 3) - ((row - 1) * sizeY), 0);
                    oPanelNone.gameObject.SetActive(true);
                    oPanelNone.rectTransform.localPosition = new Vector3(marginX + nameX, ySum - (marginX * 3) - ((row - 1) * sizeY) - 5, 0);
                    // Column 0 holds the idle panel. Buildable units take columns from 1 upward in
                    // the order of module 18's build list, skipping empty (-1) slots and units
                    // this player cannot build.
                    int col = 1;
                    for (int i = 0; i < 5; i++)
                    {
                        int u = game.moduleBuildUnits[18, i];
                        if (u != -1 && game.unitBuildable[game.selectionPlayer, u])
                        {
                            displayPanel[u] = true;
                            oUnitPanel[u].rectTransform.localPosition = new Vector3(marginX + nameX + (col * sizeX), ySum - (marginX * 3) - ((row - 1) * sizeY) - 5, 0);
                            oUnitCount[u].text = buildCount[u].ToString();
                            // Subtracting each shown unit's builders leaves the idle total: 5
                            // modules, with 2 on one unit and 1 on another, show 2.
                            count[3] -= buildCount[u];
                            col++;
                        }
                    }
                    oPanelNoneCount.text = count[3].ToString();
                    row++;
                }
                else
                {
                    oNameText.gameObject.SetActive(false);
                    oPanelNone.gameObject.SetActive(false);
                }

                // row was raised to 2 above, so row - 2 keeps the rally button on the same row, in
                // column 5 plus an extra margin.
                rallyPoint.localPosition = new Vector3((marginX * 2) + nameX + (5 * sizeX), ySum - (marginX * 3) - ((row - 2) * sizeY) - 5, 0);

                // Unit panels not marked above are hidden.
                for (int u = 0; u < game.units; u++)
                {
                    oUnitPanel[u].gameObject.SetActive(displayPanel[u]);
                }
            }
            else
            {
                oPanel.gameObject.SetActive(false);
            }
        }
        else
        {
            oPanel.gameObject.SetActive(false);
        }
    }

    public void BuildUnitAdd(int u)
    {
        // Moves one idle module to building u, or five while Shift is held.
        SetBuildUnit(u, -1, u);
    }

    public void BuildUnitRemove(int u)
    {
        // Stops one module building u (five with Shift), leaving it idle.
        SetBuildUnit(u, u, -1);
    }

    public void SetBuildUnit(int u, int oldUnit, int newUnit)
    {
        if (game.panelMenuShown)
        {
            return;
        }
        game.PreventSelection();
        // taskCount caps how many modules a single click changes.
        int taskCount = 1;
        if (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift))
        {
            taskCount = 5;
        }
        int buildType = -1;
        // buildType becomes the first module type from 16 to 20 whose build list contains u.
        // Pushing j and i past their limits ends both loops at that first match.
        for (int j = 16; j <= 20; j++)
        {
            for (int i = 0; i < 5; i++)
            {
                if (game.moduleBuildUnits[j, i] == u)
                {
                    buildType = j;
                    j = 20;
                    i = 5;
                }
            }
        }
        if (game.selectionType == 1)
        {
            foreach (int s in game.selectionList)
            {
                int m = game.stars[s].moduleType;
                int unit = -1;
                if (m == buildType)
                {
                    unit = game.stars[s].solarModule.buildUnit;
                    if (m == buildType)
                    {
                        // Only built modules whose current build is oldUnit change, taken in
                        // selection order.
                        if (unit == oldUnit && taskCount > 0 && game.stars[s].solarModule.built == true)
                        {
                            game.stars[s].solarModule.UpdateUnitProduction(newUnit);
                            // taskCount counts the changes still allowed in this call.
                            taskCount--;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// For each unit in module m's build list, this repeats the one-module removal as many times as
    /// the count UpdateOptions last wrote in that unit's panel. With Shift held, the later steps
    /// may find no match and change nothing.
    /// </summary>
    public void PauseAllFactories(int m)
    {
        for (int i = 0; i < 5; i++)
        {
            int u = game.moduleBuildUnits[m, i];
            if (u != -1)
            {
                for (int j = 1; j <= System.Convert.ToInt32(oUnitCount[u].text); j++)
                {
                    SetBuildUnit(u, u, -1);
                }
            }
        }
    }

    public void SetRallyPoint()
    {
        game.PreventSelection();
        // UpdateOptions shows the rally icon at the mouse for as long as this flag stays set.
        game.settingRallyPoint = true;
    }

    public void ClearRallyPoint()
    {
        game.PreventSelection();
        if (game.selectionType == 1)
        {
            foreach (int s in game.selectionList)
            {
                int m = game.stars[s].moduleType;
                // Only type-18 modules hold a rally point; it is reset to Vector3.zero with
                // rallyStar -1.
                if (m == 18)
                {
                    game.stars[s].solarModule.rallyPoint = Vector3.zero;
                    game.stars[s].solarModule.rallyStar = -1;
                }
            }
        }
    }

    public void SelectModulesOfType(int t)
    {
        game.PreventSelection();
        // Removals are gathered first and applied after the loop, so selectionList is not changed
        // while it is being enumerated.
        HashSet<int> toRemoveList = new HashSet<int>();
        foreach (int s in game.selectionList)
        {
            if (game.stars[s].moduleType != t)
            {
                toRemoveList.Add(s);
            }
        }
        foreach (int s in toRemoveList)
        {
            game.selectionList.Remove(s);
            // Each dropped star also loses its selection box.
            Destroy(game.stars[s].selectionBox);
        }
    }

}
