/*
 * Drives the module side panel for the current selection. Selection type 3 is a set of module
 * indices and type 2 is a set of planets with 15 module slots each. Each frame, Update tallies
 * selected modules by type row and tier, stacks one row per shown type, and passes the tallies to
 * UpdateOptions. UpdateOptions lays out the unit-production grid for the type-3 family (3, 8, 13).
 * Update also fills a hover popup with per-tier stats. The public button handlers act on the same
 * selection: they change what built modules produce, clear rally points or narrow the selection.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
using System.Collections.Generic;

public class PanelModule : MonoBehaviour {
	public GameController game;

	public Image panel;
	/// <summary>
	/// Screen position of row 1, captured once in Start; Update stacks every shown row downward
	/// from this point.
	/// </summary>
	public float top;
	public float left;
	
	public GameObject popup;
	public RectTransform popupRectTransform;
	public RectTransform popupBackgroundRectTransform;
	
	public Image oPanel;
	public RectTransform rallyPoint;
	
	/// <summary>
	/// Per-row arrays indexed by base module type 1..5; the loops never touch index 0.
	/// </summary>
	public Image[] unitPanel = new Image[6];
	public Image[] unitFrame = new Image[6];
	public Image[] unitImage = new Image[6];
	public Text[] unitName = new Text[6];
	public Text[] unitCount = new Text[6];
	public Button[] unitUpgrade1 = new Button[6];
	public Button[] unitUpgrade2 = new Button[6];
	public Button[] unitUpgrade3 = new Button[6];
	public Text[] statName = new Text[8];

	public Text[] stat1 = new Text[8];
	public Text[] stat2 = new Text[8];
	public Text[] stat3 = new Text[8];
	/// <summary>
	/// stats[tier, statRow] mirrors stat1..stat3 so the popup can loop over tiers; it is empty
	/// until Start runs.
	/// </summary>
	public Text[,] stats = new Text[3,8];
	public Text[] statLevel = new Text[4];
	public RectTransform[] oNameText = new RectTransform[4];
	public Image[] oPanelNone = new Image[4];
	public Text[] oPanelNoneCount = new Text[4];
	public Image[] oUnitPanel = new Image[11];
	public Text[] oUnitCount = new Text[11];
	public int[] unitOrder = new int[20];
 
	/// <summary>
	/// Reads unitPanel[1]'s current position as the layout origin, so row 1 must sit at the top of
	/// the panel in the scene.
	/// </summary>
	void Start () {
		top = unitPanel[1].rectTransform.position.y;
		left = unitPanel[1].rectTransform.position.x;
		for (int w=0;w<8;w++) {
			stats[0,w] = stat1[w];
			stats[1,w] = stat2[w];
			stats[2,w] = stat3[w];
		}
	}
	
	/// <summary>
	/// Ignored while the panel menu is open; otherwise it blocks the click from also changing the
	/// selection, then forwards the module type.
	/// </summary>
	public void BuildModule(int m) { 	
		if (game.panelMenuShown) return;
		game.PreventSelection();
		game.BuildModule(m);
	}
	
	void Update () {
		// The tallies are rebuilt from scratch every frame, so the panel follows any selection or
		// production change without extra calls.
		if ((game.selectionType==3 || game.selectionType==2) && !game.persistData.hideGameDisplay) {			
			panel.enabled = true;
			// count[row, tier] uses row 1..5 and tier 1..3, and column 0 stays unused;
			// buildCount[unit] counts modules currently producing each unit.
			int[,] count = new int[6,4];
			int[] buildCount = new int[game.units];
			
			for (int m=0;m<6;m++) {
				for (int n=0;n<4;n++) {
					count[m,n] = 0;
				}
			}
			
			for (int u=0;u<game.units;u++) {
				buildCount[u] = 0;
			}

			int p = game.selectionPlayer;
			
			//single planet
			if (game.selectionType==3) {
				
				//tally the selected module types
				foreach (int i in game.selectionList) {							
					int moduleType = game.modules[i].moduleType;

					// Types 1–5 are tier 1, 6–10 tier 2 and 11–15 tier 3 of the same row. For
					// example, type 8 lands in count[3,2]. Type 0 goes to row 0, which is never
					// shown.
					if (moduleType<6) {
						count[moduleType,1]++;
					} else if (moduleType<11) {
						count[moduleType-5,2]++;
					} else if (moduleType<16) {
						count[moduleType-10,3]++;
					}
					
					int buildUnit = game.modules[i].buildUnit;
					if (buildUnit!=-1) buildCount[buildUnit]++;
				}

			} else if (game.selectionType==2) {
			//system selection
				
				//tally the selected module types
				foreach (int sp in game.selectionList) {
					// Planet sp owns module slots sp*15 to sp*15+14; only active slots are
					// counted.
					for (int i=sp*15;i<sp*15+15;i++) {
						if (game.moduleActive[i]) {
							int moduleType = game.modules[i].moduleType;
							if (moduleType<6) {
								count[moduleType,1]++;
							} else if (moduleType<11) {
								count[moduleType-5,2]++;
							} else if (moduleType<16) {
								count[moduleType-10,3]++;
							}
							
							int buildUnit = game.modules[i].buildUnit;
							if (buildUnit!=-1) buildCount[buildUnit]++;
						}
					}
				}
			}
				
			//update the display	
			float currentTop = top;
			float currentLeft = left;
			// Rows are laid out in type order, so hidden rows leave no gap and later rows move up.
			for (int j=1;j<6;j++) {
				// System views and edit mode show every type row even when its count is zero. A
				// single planet only shows types it actually has. Either way a row is laid out only
				// once its type is unlocked, as it is kept active below.
				if ((((count[j,1] + count[j,2] + count[j,3]) > 0)||(game.selectionType==2 || game.editMode)) && (game.upgradeLevel[j,p]>=1||game.editMode)) {
					unitPanel[j].rectTransform.position = new Vector3(currentLeft,currentTop,0);	
					// Fixed 78-unit spacing between stacked rows.
					currentTop -= 78;
					
					// The text only includes tiers up to the highest one present. For example,
					// counts 2,0,1 show "2 / 0 / 1" and counts 3,1,0 show "3 / 1".
					if (count[j,3] > 0) {
						unitCount[j].text = count[j,1].ToString() + " / " + count[j,2].ToString() + " / " + count[j,3].ToString();
					} else if (count[j,2] > 0) {
						unitCount[j].text = count[j,1].ToString() + " / " + count[j,2].ToString();
					} else {
						unitCount[j].text = count[j,1].ToString();
					}
					
					unitPanel[j].enabled = true;
					unitFrame[j].enabled = true;
					unitImage[j].enabled = true;
					unitName[j].enabled = true;				
					unitCount[j].enabled = true;		
										
				} else if (unitPanel[j].enabled) {
					unitPanel[j].enabled = false;
					unitFrame[j].enabled = false;
					unitImage[j].enabled = false;
					unitName[j].enabled = false;				
					unitCount[j].enabled = false;
				}
				
				// A locked type's row object is deactivated outright, on top of the component
				// disabling above.
				if ((game.selectionType==2 || game.selectionType==3) && (game.upgradeLevel[j,p]>=1||game.editMode)) {
					unitPanel[j].gameObject.SetActive(true);
				} else {
					unitPanel[j].gameObject.SetActive(false);
				}
				
				// Because && binds tighter than ||, this reads (player 1 with level ≥1, or edit
				// mode) and a system selection.
				if ((p==1 && game.upgradeLevel[j,p]>=1 || game.editMode) && game.selectionType==2) {
					unitUpgrade1[j].gameObject.SetActive(true);
				} else {
					unitUpgrade1[j].gameObject.SetActive(false);
				}
				
				// The tier-2 upgrade needs tier-1 modules in the selection and level 2; the tier-3
				// button below needs tier-2 modules and level 3.
				if (count[j,1] > 0 && ((p==1 && game.upgradeLevel[j,p]>=2)||game.editMode)) { 
					unitUpgrade2[j].gameObject.SetActive(true);
				} else {
					unitUpgrade2[j].gameObject.SetActive(false);
				}
				
				if (count[j,2] > 0 && ((p==1 && game.upgradeLevel[j,p]>=3)||game.editMode)) { 
					unitUpgrade3[j].gameObject.SetActive(true);
				} else {
					unitUpgrade3[j].gameObject.SetActive(false);
				}
			}
			
			if (currentTop == top && game.selectionType == 3) game.ClearUnitSelection();//system selections are global, so don't clear them
	
			// UpdateOptions subtracts from count[3,*] in place; Update does not read count after
			// this call.
			UpdateOptions(count,buildCount);
	
		} else if (panel.enabled) {
			panel.enabled = false;
			oPanel.gameObject.SetActive(false);
			for (int j=1;j<6;j++) {
				unitPanel[j].enabled = false;
				unitFrame[j].enabled = false;
				unitImage[j].enabled = false;
				unitName[j].enabled = false;	
				unitCount[j].enabled = false;
				unitUpgrade1[j].gameObject.SetActive(false);	
				unitUpgrade2[j].gameObject.SetActive(false);
				unitUpgrade3[j].gameObject.SetActive(false);
			}
		}

		// Hover detection runs every frame, even when the panel is hidden; disabled rows are
		// skipped.
		int highlight = 0;
		
		Vector3 mousePos = Input.mousePosition;
		float controlHeight = unitPanel[1].rectTransform.sizeDelta.y;
		float controlWidth = 110f;
		
		for (int i=1;i<=5;i++) {
			// The hit box is 110 wide, shifted right by 13 from the row centre, with the row's own
			// height. Setting i to 30 ends the loop, so the first matching row wins.
			if (unitPanel[i].enabled && new Rect(unitPanel[i].rectTransform.position.x-controlWidth/2+13,unitPanel[i].rectTransform.position.y-controlHeight/2,controlWidth,controlHeight).Contains(mousePos)) {
					highlight=i;
					i=30;
			}
		}
		
		if (highlight == 0) {			
			popup.SetActive(false);
		} else {			
			int currentPlayer = game.selectionPlayer;
			popup.SetActive(true);
			statLevel[0].text = game.moduleName[highlight];
			int lines = 3;
			statName[0].text = "Cost";
			statName[1].text = "Build Time";
			statName[2].text = "Health";
			if (game.upgradeLevel[(int)GameController.upgradeName.armor,currentPlayer]>0) statName[2].text += " (" + game.upgradeLevel[(int)GameController.upgradeName.armor,currentPlayer] + ")";
			
			// Tier j of row r is module type r + j*5, so row 3 tier 2 reads index 8. Tiers at or
			// above the player's upgrade level are blanked.
			int modLevel = game.upgradeLevel[highlight,currentPlayer];			
			for (int j=0;j<3;j++) {
				if (j<modLevel) {
					statLevel[j+1].text = "Level " + (j+1).ToString();
					stats[j,0].text = game.moduleBuildCost[highlight + j*5].ToString();
					stats[j,1].text = game.moduleBuildTime[highlight + j*5].ToString() + "s";
					// Health is scaled by 1 + armorLevel*benefit. For example, 100 with level 2
					// and benefit 0.1 shows 120.
					stats[j,2].text = (game.moduleHealthMax[highlight + j*5] * (1+game.upgradeLevel[(int)GameController.upgradeName.armor,currentPlayer]*game.upgradeBenefit[(int)GameController.upgradeName.armor])).ToString();
				} else {
					statLevel[j+1].text = string.Empty;
					stats[j,0].text = string.Empty;
					stats[j,1].text = string.Empty;
					stats[j,2].text = string.Empty;
				}
			}
			
			// lines counts the stat rows filled so far: 3 shared rows, plus extra rows for types
			// 1, 2, 4 and 5. Type 3 adds none.
			if (highlight==1) {
				lines = 4;
				statName[3].text = "Command";
				for (int j=0;j<3;j++) {
					if (j<modLevel) {
						stats[j,3].text = game.moduleSupplyMax[highlight + j*5].ToString();
					} else {
						stats[j,3].text = string.Empty;
					}
				}
			}
			
			if (highlight==2) {
				lines = 4;
				statName[3].text = "Storage";
				if (game.upgradeLevel[(int)GameController.upgradeName.storage,currentPlayer]>0) statName[3].text += " (" + game.upgradeLevel[(int)GameController.upgradeName.storage,currentPlayer] + ")";
				for (int j=0;j<3;j++) {
					if (j<modLevel) {
						stats[j,3].text = (game.moduleMetalStorage[highlight + j*5] * (1+game.upgradeLevel[(int)GameController.upgradeName.storage,currentPlayer]*game.upgradeBenefit[(int)GameController.upgradeName.storage])).ToString();
					} else {
						stats[j,3].text = string.Empty;
					}
				}
			}
			
			if (highlight==4) {
				lines = 5;
				statName[3].text = "Research +";
				if (game.upgradeLevel[8,currentPlayer]>0) statName[3].text += " (" + game.upgradeLevel[8,currentPlayer] + ")";
				statName[4].text = "Storage";
				if (game.upgradeLevel[9,currentPlayer]>0) statName[4].text += " (" + game.upgradeLevel[9,currentPlayer] + ")";
				for (int j=0;j<3;j++) {
					if (j<modLevel) {
						stats[j,3].text = (game.moduleResearchProduction[highlight + j*5] * (1+game.upgradeLevel[8,currentPlayer]*game.upgradeBenefit[8])).ToString();
						stats[j,4].text = (game.moduleResearchStorage[highlight + j*5] * (1+game.upgradeLevel[9,currentPlayer]*game.upgradeBenefit[9])).ToString();
					} else {
						stats[j,3].text = string.Empty;
						stats[j,4].text = string.Empty;
					}
				}
			}
			
			if (highlight==5) {
				lines = 7;
				statName[3].text = "Weapon";
				statName[4].text = "Fire Rate";
				if (game.upgradeLevel[(int)GameController.upgradeName.weaponrySpeed,currentPlayer]>0) statName[4].text += " (" + game.upgradeLevel[(int)GameController.upgradeName.weaponrySpeed,currentPlayer] + ")";
				statName[5].text = "Range";
				if (game.upgradeLevel[(int)GameController.upgradeName.weaponryRange,currentPlayer]>0) statName[5].text += " (" + game.upgradeLevel[(int)GameController.upgradeName.weaponryRange,currentPlayer] + ")";
				statName[6].text = "Damage";
				if (game.upgradeLevel[(int)GameController.upgradeName.weaponryDamage,currentPlayer]>0) statName[6].text += " (" + game.upgradeLevel[(int)GameController.upgradeName.weaponryDamage,currentPlayer] + ")";
				for (int j=0;j<3;j++) {
					if (j<modLevel) {
						stats[j,3].text = game.weaponName[game.moduleWeaponType[5 + j*5]];
						// Cooldown is reduced rather than increased: 2s with speed level 1 and
						// benefit 0.25 shows 1.5s.
						stats[j,4].text = (game.moduleWeaponCooldown[highlight + j*5] * (1-game.upgradeLevel[(int)GameController.upgradeName.weaponrySpeed,currentPlayer]*game.upgradeBenefit[(int)GameController.upgradeName.weaponrySpeed])).ToString() + "s";
						stats[j,5].text = (game.moduleWeaponRange[highlight + j*5] * (1+game.upgradeLevel[(int)GameController.upgradeName.weaponryRange,currentPlayer]*game.upgradeBenefit[(int)GameController.upgradeName.weaponryRange])).ToString();
						stats[j,6].text = (game.moduleWeaponDamage[highlight + j*5] * (1+game.upgradeLevel[(int)GameController.upgradeName.weaponryDamage,currentPlayer]*game.upgradeBenefit[(int)GameController.upgradeName.weaponryDamage])).ToString();
					} else {
						stats[j,3].text = string.Empty;
						stats[j,4].text = string.Empty;
						stats[j,5].text = string.Empty;
						stats[j,6].text = string.Empty;
					}
				}
			}
			
			// Shield is always the last row, right after whatever rows the type added; for type 5
			// that is row 7, the last of 8.
			lines++;
			statName[lines-1].text = "Shield";
			for (int j=0;j<3;j++) {
				if (j<modLevel) {
					stats[j,lines-1].text = game.moduleShieldHealthMax[highlight + j*5].ToString();
				} else {
					stats[j,lines-1].text = string.Empty;
				}
			}
			
			// Rows past the shield are cleared so text left over from a previously hovered type
			// does not show.
			for (int j=lines;j<8;j++) {
				statName[j].text = string.Empty;
				stats[0,j].text = string.Empty;
				stats[1,j].text = string.Empty;
				stats[2,j].text = string.Empty;
			}
			
			// Width grows 50 per unlocked tier and height 11 per line. For example, level 2 with 4
			// lines gives 190 by 67. The popup is placed to the right of the rows, centred on the
			// hovered row.
			popupRectTransform.sizeDelta = new Vector2(90+50*Mathf.Clamp(modLevel,0,3), 23+11*lines);
			popupRectTransform.position = new Vector3(controlWidth+popupRectTransform.sizeDelta.x/2-17,unitPanel[highlight].rectTransform.position.y+(controlHeight-popupRectTransform.sizeDelta.y)/2,0);
			popupBackgroundRectTransform.sizeDelta = new Vector2(890-200*(3-Mathf.Clamp(modLevel,0,3)), 475-45*(8-lines));
		}
	}
	
	/// <summary>
	/// The grid is shown only when the selection holds type-3-family modules, and only for player 1
	/// or in edit mode. Each tier present gets one row with a name, a "none" cell and its buildable
	/// units. On return, count[3,tier] holds the idle modules of that tier.
	/// </summary>
	public void UpdateOptions(int[,] count, int[] buildCount) {
		if (count[3,1] > 0 || count[3,2] > 0 || count[3,3] > 0) {
			if (game.selectionPlayer==1 || game.editMode) {
				oPanel.gameObject.SetActive(true);
				// The number of tiers present sets the panel height, one controlHeight per row.
				int types = 0;
				if (count[3,1]>0) types++;
				if (count[3,2]>0) types++;
				if (count[3,3]>0) types++;
				
				float controlHeight = oUnitPanel[0].rectTransform.sizeDelta.y + 15;
				float controlWidth = oUnitPanel[0].rectTransform.sizeDelta.x + 5;
								
				float nameLength = oNameText[1].sizeDelta.y / 2;
				float border = 5;
				// Room for the name column and six cell columns, with a 5-unit border on each
				// side.
				float panelW = border*2+controlWidth*6+nameLength;
				float panelH = border*2+types*controlHeight;
				
				oPanel.rectTransform.sizeDelta = new Vector2(panelW,panelH);
				
				int currentRow = 1;
				bool[] active = new bool[game.units];
				for (int i=0;i<game.units;i++) {
					active[i] = false;
				}
				
				for (int i=1;i<=3;i++) {
					if (count[3,i]>0) {
						oNameText[i].gameObject.SetActive(true);
						oNameText[i].localPosition = new Vector3(border,panelH-border*3-(currentRow-1)*controlHeight,0);
						oPanelNone[i].gameObject.SetActive(true);
						oPanelNone[i].rectTransform.localPosition = new Vector3(border+nameLength,panelH-border*3-(currentRow-1)*controlHeight-5,0);
						int currentIndex = 1;
					
						for (int j=0;j<5;j++) {
							// i*5-2 maps tiers 1,2,3 to module types 3, 8 and 13, the type-3
							// family.
							int unit = game.moduleBuildUnits[i*5-2,j];
							if (unit != -1 && game.unitBuildable[game.selectionPlayer,unit]) {
								active[unit] = true;
								oUnitPanel[unit].rectTransform.localPosition = new Vector3(border+nameLength + currentIndex*controlWidth,panelH-border*3-(currentRow-1)*controlHeight-5,0);
								oUnitCount[unit].text = buildCount[unit].ToString();
								// Removing producing modules leaves the idle count shown in the
								// "none" cell. For example, 4 modules with 1 and 2 producing two
								// units leave 1.
								count[3,i] -= buildCount[unit];
								currentIndex++;
							}
						}
						oPanelNoneCount[i].text = count[3,i].ToString();
						currentRow++;
					} else {
						oNameText[i].gameObject.SetActive(false);
						oPanelNone[i].gameObject.SetActive(false);
					}
				}
				
				// currentRow has been incremented past the last row, so currentRow-2 places the
				// rally point on the last shown row, at column 5.
				rallyPoint.localPosition = new Vector3(border*2+nameLength+5*controlWidth,panelH-border*3-(currentRow-2)*controlHeight-5,0);
				
				// Unit cells not placed in any shown row this frame are hidden.
				for (int i=0;i<game.units;i++) {
					oUnitPanel[i].gameObject.SetActive(active[i]);
				}
				
			} else {
				oPanel.gameObject.SetActive(false);
			}
		} else {
			oPanel.gameObject.SetActive(false);
		}
	}
	
	/// <summary>
	/// Switches one idle module (buildUnit -1) to producing u.
	/// </summary>
	public void BuildUnitAdd(int u) {
		SetBuildUnit(u,-1,u);
	}
	
	/// <summary>
	/// Switches one module producing u back to idle.
	/// </summary>
	public void BuildUnitRemove(int u) {
		SetBuildUnit(u,u,-1);
	}
	
	/// <summary>
	/// Ignored while the panel menu is open. Otherwise it finds the module type whose build list
	/// holds u and changes built modules of that type in the selection from oldUnit to newUnit.
	/// </summary>
	public void SetBuildUnit(int u,int oldUnit,int newUnit) {
		if (game.panelMenuShown) return;
		game.PreventSelection();

		int taskCount = 1;
		// Holding either Shift changes up to 5 modules per click instead of 1.
		if (Input.GetKey(KeyCode.RightShift) || Input.GetKey(KeyCode.LeftShift)) taskCount = 5;
		
		//determine type and executing module
		int buildType = -1;
		// Setting i and j past their limits ends both loops, so the lowest module type listing u
		// wins, and only modules of that exact type are changed.
		for (int i=1;i<=15;i++) {
			for (int j=0;j<5;j++) {
				if (game.moduleBuildUnits[i,j]==u) {
					buildType = i;
					i = 15;
					j = 5;
				}
			}
		}
		
		if (game.selectionType==3) {
			foreach (int i in game.selectionList) {
				int moduleType = game.modules[i].moduleType;
				int buildUnit = game.modules[i].buildUnit;
				// Unbuilt modules are skipped, and taskCount caps the changes across the whole
				// selection.
				if (moduleType == buildType && buildUnit == oldUnit && taskCount > 0 && game.modules[i].built) {
					game.modules[i].UpdateUnitProduction(newUnit);
					taskCount--;
				}
			}
		} else if (game.selectionType==2) {
			foreach (int sp in game.selectionList) {
				for (int i=sp*15;i<sp*15+15;i++) {
					if (game.moduleActive[i]) {
						int moduleType = game.modules[i].moduleType;
						int buildUnit = game.modules[i].buildUnit;
						if (moduleType == buildType && buildUnit == oldUnit && taskCount > 0 && game.modules[i].built) {
							game.modules[i].UpdateUnitProduction(newUnit);
							taskCount--;
						}
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Idles every module producing any unit in type m's build list.
	/// </summary>
	public void PauseAllFactories(int m) {
		for (int j=0;j<5;j++) {
			int unit = game.moduleBuildUnits[m,j];
			if (unit != -1) {
				// Calls SetBuildUnit once per module count shown in the grid cell, as written by
				// UpdateOptions; each call changes at most 1 module, or 5 with Shift.
				for (int n=1;n<=Convert.ToInt32(oUnitCount[unit].text);n++) {
					SetBuildUnit(unit,unit,-1);
				}
			}
		}
	}
	
	/// <summary>
	/// Only raises the flag on the controller; the point itself is not set here.
	/// </summary>
	public void SetRallyPoint() {
		game.PreventSelection();
		game.settingRallyPoint = true;
	}
	
	public void ClearRallyPoint() {
		game.PreventSelection();
		//clear rally point position/system
		if (game.selectionType==3) {
			foreach (int i in game.selectionList) {
				int moduleType = game.modules[i].moduleType;
				// Only the type-3 family (3, 8, 13) has rally points; each is reset to
				// Vector3.zero with rallyStar -1.
				if (moduleType==3 || moduleType==8 || moduleType==13) {
					game.modules[i].rallyPoint = Vector3.zero;
					game.modules[i].rallyStar = -1;
				}
			}
		} else if (game.selectionType==2) {
			foreach (int s in game.selectionList) {
				for (int i=s*15;i<s*15+15;i++) {
					if (game.moduleActive[i]) {
						int moduleType = game.modules[i].moduleType;
						if (moduleType==3 || moduleType==8 || moduleType==13) {
							game.modules[i].rallyPoint = Vector3.zero;
							game.modules[i].rallyStar = -1;
						}
					}
				}
			}
		}
	}
	
	/// <summary>
	/// For a module selection, keeps only modules in type family t (t, t+5, t+10). For a system
	/// selection, adds that family's modules from the selected planets instead.
	/// </summary>
	public void SelectModulesOfType(int t) {
		game.PreventSelection();
		// Indices are gathered first so selectionList is not changed while it is being enumerated.
		HashSet<int> toChange = new HashSet<int>();
		if (game.selectionType==3) {
			foreach (int i in game.selectionList) {
				if (game.modules[i].moduleType != t && game.modules[i].moduleType != t+5 && game.modules[i].moduleType != t+10) toChange.Add(i);
			}
			
			// Each dropped module also loses its selection box object.
			foreach (int module in toChange) {
				game.selectionList.Remove(module);
				Destroy(game.modules[module].selectionBox);
			}
		}

		if (game.selectionType==2) {
			foreach (int sp in game.selectionList) {
				// Scans only the first planets[sp].modules slots of each planet, not all 15.
				for (int i=sp*15;i<sp*15+game.planets[sp].modules;i++) {
					if (game.moduleActive[i]) {
						if (game.modules[i].moduleType == t || game.modules[i].moduleType == t+5 || game.modules[i].moduleType == t+10) toChange.Add(i);
					}
				}
			}
			
			//select
			int currentPlayer = game.selectionPlayer;
			// Each match is added through the controller under type 3, after the scan of
			// selectionList has finished.
			foreach (int module in toChange) {
				game.AddUnitToSelectionB(3,module,currentPlayer);
			}
		}
	}
}
