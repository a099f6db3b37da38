/*
 * Drives the in-game pause menu and the HUD controls around it: the pause and speed buttons, the
 * research and autobuild panel toggles, edit mode and the end-of-game panel. ShowMenu opens or
 * closes the menu; on opening it pauses the game and hides the other panels, then ShowPage builds
 * one of four pages: save files, objectives, settings, and a fourth that only gets its active
 * state and scroll reset. Actions that discard or overwrite something first call ShowVerification,
 * which stores a type string; SetVerification then calls QuitGame, DeleteFile, SaveGame or
 * RestartGame again with verified set to true. Settings, save names, level type and menu flags
 * live on game.persistData, which carries them into the scene loaded next.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

using System;
using System.IO;
using System.Text.RegularExpressions;

public class PanelMenu : MonoBehaviour
{
    public GameController game;

    public GameObject menuButton;
    public GameObject pauseButton;
    public Image pauseButtonForeground;
    public Text pauseButtonText;

    /// <summary>
    /// Three speed buttons whose foregrounds SetGameSpeed highlights for speeds 1, 2 and 4, in that
    /// order.
    /// </summary>
    public Button[] speedButton = new Button[3];
    public Image[] speedButtonForeground = new Image[3];

    /// <summary>
    /// Index 0 to 3 of the page last shown; it indexes pagePanels, navigationButtonsBackground and
    /// the four scroll arrays.
    /// </summary>
    public int navigationPage;
    public GameObject[] pagePanels = new GameObject[4];
    public Image[] navigationButtonsBackground = new Image[4];

    public GameObject panelMenu;
    public GameObject fileButtonPrefab;
    /// <summary>
    /// Full paths of the save files, sorted; index for index they match fileButtons, and
    /// selectedFile indexes both, with -1 meaning no selection.
    /// </summary>
    public string[] files;
    public Button[] fileButtons;
    public int selectedFile;
    public InputField saveGameName;
    public GameObject objectiveTogglePrefab;
    public Toggle[] objectiveToggles;

    public Slider musicSlider;
    public Slider effectsSlider;
    public Toggle pauseAtStart;
    public Toggle hideStarDisplay;
    public Toggle battleAlerts;
    public Toggle hideGameDisplay;
    public Toggle hideHealthBars;
    public Toggle panRightClickDrag;
    public Toggle panScreenEdge;
    public Toggle showWeaponRange;

    public GameObject verificationPanel;
    public Text verificationText;
    public Text verificationYes;
    public Text verificationNo;
    /// <summary>
    /// Which action the confirmation dialog belongs to: "Quit", "Delete", "Save" or "Restart", read
    /// back by SetVerification.
    /// </summary>
    public string verificationType;

    public Text gameoverText;
    public GameObject gameoverButton1;
    public GameObject gameoverButton2;

    /// <summary>
    /// Marks which pages scroll; a page set to false has its scrollbar ignored by Update, ShowPage
    /// and UpdateScroll.
    /// </summary>
    public bool[] navigationScrolls = new bool[4];
    public Scrollbar[] scrollBars = new Scrollbar[4];
    public RectTransform[] scrollContent = new RectTransform[4];
    public RectTransform[] scrollMask = new RectTransform[4];

    /// <summary>
    /// The menu starts hidden; ShowMenu is what opens it.
    /// </summary>
    void Start()
    {
        panelMenu.SetActive(false);
    }

    void Update()
    {
        int pageIndex = navigationPage;
        // Each wheel step moves the bar by half the axis value, clamped to 0..1; e.g. value 0.5
        // with an axis of 0.1 becomes 0.45.
        if (Input.GetAxis("Mouse ScrollWheel") != 0f && navigationScrolls[pageIndex])
        {
            scrollBars[pageIndex].value = Mathf.Clamp(scrollBars[pageIndex].value - Input.GetAxis("Mouse ScrollWheel") / 2f, 0f, 1f);
        }

        // Escape is only handled while the menu is open, so it closes the menu but never opens it.
        if (game.panelMenuShown && Input.GetKeyDown(KeyCode.Escape))
        {
            ShowMenu();
        }
    }

    #region Methods - GUI

    /// <summary>
    /// Calls are ignored while the menu is open or the game is over, and an unpause is ignored in
    /// edit mode, so pausing can't be undone from here in those states.
    /// </summary>
    public void SetPause(bool paused)
    {
        if (!game.panelMenuShown && !game.gameOver)
        {
            if (!paused && game.editMode)
            {
                return;
            }

            game.paused = paused;
            pauseButtonText.text = game.paused ? "Paused" : "Pause";
            if (game.paused)
            {
                pauseButtonForeground.color = new Color(1f, 0.5f, 1f);
            }
            else
            {
                pauseButtonForeground.color = new Color(0f, 1f, 0f);
            }
        }
    }

    /// <summary>
    /// Toggles pause through SetPause, so the same menu, game-over and edit-mode rules apply.
    /// </summary>
    public void FlipPause()
    {
        SetPause(!game.paused);
    }

    /// <summary>
    /// Each call toggles the menu; closing saves settings and sets pause from the pauseAtStart
    /// setting, not from the state before the menu opened.
    /// </summary>
    public void ShowMenu()
    {
        if (game.gameOver)
        {
            return;
        }
        // A map with no stars can't open the menu; the editor's dialog is shown instead.
        if (game.starCount == 0)
        {
            game.panelEditor.ShowVerification("Warning", "This function is not available in a map with no stars", "Ok", "Cancel");
            return;
        }

        game.PreventSelection();
        game.panelMenuShown = !game.panelMenuShown;
        verificationPanel.SetActive(false);
        panelMenu.SetActive(game.panelMenuShown);
        if (game.panelMenuShown)
        {
            if (game.editMode)
            {
                game.panelEditor.ExitEditMode();
            }
            // While the menu is open the game is paused and every other panel is closed, so only
            // the menu takes input.
            game.paused = true;
            game.panelResearchShown = false;
            game.panelAutobuildShown = false;
            game.panelUpgrade.gameObject.SetActive(game.panelResearchShown);
            game.panelAutobuild.gameObject.SetActive(game.panelAutobuildShown);
            game.panelPlanetInfo.gameObject.SetActive(false);
            game.panelStarIconPopup.gameObject.SetActive(false);
            ShowPage(navigationPage);
            game.persistData.PlayEffectMenuShow(1f);
        }
        else
        {
            game.persistData.SaveSettings();
            game.paused = game.persistData.pauseAtStart;
        }
        // The pause label is set here rather than through SetPause, because SetPause does nothing
        // while panelMenuShown is true.
        pauseButtonText.text = game.paused ? "Paused" : "Pause";
        if (game.paused)
        {
            pauseButtonForeground.color = new Color(1f, 0.5f, 1f);
        }
        else
        {
            pauseButtonForeground.color = new Color(0f, 1f, 0f);
        }
    }

    /// <summary>
    /// Rebuilds only the page being shown; the others are just deactivated and have their scroll
    /// state reset.
    /// </summary>
    public void ShowPage(int page)
    {
        // Editor levels have no save page: page 0 turns into page 1 and the first navigation
        // button's parent is hidden.
        if (game.persistData.levelType == "Editor" && page == 0)
        {
            page = 1;
            navigationButtonsBackground[0].transform.parent.gameObject.SetActive(false);
        }

        navigationPage = page;
        game.persistData.PlayEffectMenuShow(0.3f);
        for (int i = 0; i < 4; i++)
        {
            navigationButtonsBackground[i].color = (navigationPage != i) ? Color.white : Color.green;
            pagePanels[i].SetActive(navigationPage == i);

            if (i == 0 && navigationPage == 0)
            {
                // The buttons of the last build are destroyed before the list is made again from
                // disk, so deleted or new files show up.
                foreach (Button button in fileButtons)
                {
                    DestroyImmediate(button.gameObject);
                }
                string pathSaves = string.Empty;
                // A level's saves sit in its folder; once a save is loaded its name is saveNameMaster.
                string levelName = game.persistData.saveNameMaster != string.Empty ? game.persistData.saveNameMaster : game.persistData.saveName;

                // Editor-final and shared levels keep saves in a folder per level; every other
                // level type uses the single data saves folder.
                if (game.persistData.levelType == "EditorFinal")
                {
                    pathSaves = FileManager.GetFolderEditorSaves(levelName);
                }
                else if (game.persistData.levelType == "Shared")
                {
                    pathSaves = FileManager.GetFolderSharedSaves(levelName);
                }
                else
                {
                    pathSaves = FileManager.GetFolderDataSaves();
                }
                files = Directory.GetFiles(pathSaves, "*.bfo2");
                // Sorted by full path; since they share one folder this lists them alphabetically
                // by name.
                Array.Sort(files);

                // Each file row is 17 units tall, and the content is never shorter than the mask;
                // e.g. 20 files give 340, and with a 200 mask scrollDifference is 140 and the
                // scrollbar is shown.
                scrollContent[i].sizeDelta = new Vector2(scrollContent[i].sizeDelta.x, Mathf.Clamp(files.Length * 17, scrollMask[i].sizeDelta.y, 999999f));
                float scrollDifference = scrollContent[i].sizeDelta.y - scrollMask[i].sizeDelta.y;
                if (scrollDifference > 0f)
                {
                    scrollBars[i].gameObject.SetActive(true);
                }
                else
                {
                    scrollBars[i].gameObject.SetActive(false);
                }

                fileButtons = new Button[files.Length];
                int count = 0;

                foreach (string file in files)
                {
                    var button = Instantiate(fileButtonPrefab);
                    RectTransform trans = button.GetComponent<RectTransform>();
                    trans.SetParent(scrollContent[i]);
                    // Rows are placed from the top down, offset by half the overflow; with the
                    // numbers above, row 0 sits at 340 - 8 - 70 = 262 and row 1 at 245.
                    trans.localPosition = new Vector3(-15f, scrollContent[i].sizeDelta.y - 8f - 17 * count - scrollDifference / 2f, 0f);

                    Text buttonText = button.GetComponentInChildren<Text>();
                    buttonText.text = Path.GetFileNameWithoutExtension(file);
                    fileButtons[count] = button.GetComponent<Button>();
                    FileButton fileButton = button.GetComponent<FileButton>();
                    // index is the row's position in files and fileButtons, so one index addresses
                    // both arrays.
                    fileButton.index = count;
                    fileButton.type = 1;
                    fileButton.panelMenu = this;
                    fileButton.textTime.text = File.GetLastWriteTime(file).ToString();

                    count++;
                }

                // Any earlier selection is dropped because indexes may have shifted; LoadFile and
                // DeleteFile do nothing until a file is picked again.
                selectedFile = -1;
            }

            if (i == 1 && navigationPage == 1)
            {
                foreach (Toggle toggle in objectiveToggles)
                {
                    DestroyImmediate(toggle.gameObject);
                }

                // Trigger elements of the first event are counted first so the toggle array can be
                // sized before they are built in a second pass.
                int objectiveCount = 0;
                foreach (Element element in game.events[0].elements)
                {
                    if (element.type == "Trigger")
                    {
                        objectiveCount++;
                    }
                }

                // Objective rows are 35 units tall, placed like the file rows but 20 units below
                // the top.
                scrollContent[i].sizeDelta = new Vector2(scrollContent[i].sizeDelta.x, Mathf.Clamp(objectiveCount * 35, scrollMask[i].sizeDelta.y, 999999f));
                float scrollDifference = scrollContent[i].sizeDelta.y - scrollMask[i].sizeDelta.y;
                if (scrollDifference > 0f)
                {
                    scrollBars[i].gameObject.SetActive(true);
                }
                else
                {
                    scrollBars[i].gameObject.SetActive(false);
                }

                objectiveToggles = new Toggle[objectiveCount];
                int count = 0;

                foreach (Element element in game.events[0].elements)
                {
                    if (element.type == "Trigger")
                    {
                        var button = Instantiate(objectiveTogglePrefab);
                        RectTransform trans = button.GetComponent<RectTransform>();
                        trans.SetParent(scrollContent[i]);
                        trans.localPosition = new Vector3(0f, scrollContent[i].sizeDelta.y - 20f - 35 * count - scrollDifference / 2f, 0f);

                        Text buttonText = button.GetComponentInChildren<Text>();
                        buttonText.text = element.GetObjectiveDescription();
                        objectiveToggles[count] = button.GetComponent<Toggle>();

                        // A completed objective is ticked, and its disabledColor is set to green,
                        // the colour Unity uses when the toggle is not interactable.
                        if (game.eventsScript.CheckTriggerCompletion(element))
                        {
                            objectiveToggles[count].isOn = true;
                            ColorBlock colors = objectiveToggles[count].colors;
                            colors.disabledColor = new Color(0f, 1f, 0f, 1f);
                            objectiveToggles[count].colors = colors;
                        }

                        count++;
                    }
                }
            }

            if (i == 2 && navigationPage == 2)
            {
                // The settings controls are filled from the stored values each time the page is
                // shown.
                musicSlider.value = game.persistData.musicVolume;
                effectsSlider.value = game.persistData.effectsVolume;
                pauseAtStart.isOn = game.persistData.pauseAtStart;
                hideStarDisplay.isOn = game.persistData.hideStarDisplay;
                battleAlerts.isOn = game.persistData.battleAlerts;
                hideGameDisplay.isOn = game.persistData.hideGameDisplay;
                hideHealthBars.isOn = game.persistData.hideHealthBars;
                panRightClickDrag.isOn = game.persistData.panRightClickDrag;
                panScreenEdge.isOn = game.persistData.panScreenEdge;
                showWeaponRange.isOn = game.persistData.showWeaponRange;
            }

            if (navigationScrolls[i])
            {
                // Scrolling restarts at the top: value 0 and content y of -height/2, the same
                // position UpdateScroll gives for value 0. The handle size is the visible
                // fraction; e.g. 200 / 340 gives about 0.59.
                scrollBars[i].value = 0f;
                float scrollMaskY = scrollMask[i].sizeDelta.y;
                float scrollContentY = scrollContent[i].sizeDelta.y;
                scrollBars[i].size = Mathf.Clamp(scrollMaskY / scrollContentY, 0f, 1f);
                scrollContent[i].localPosition = new Vector3(0f, -scrollContentY / 2f, 0f);
            }
        }
    }

    public void SelectFile(int file)
    {
        for (int i = 0; i < files.Length; i++)
        {
            // The selected button is marked by making it non-interactable; all others are
            // re-enabled first. file must be below files.Length.
            fileButtons[i].interactable = true;
        }

        fileButtons[file].interactable = false;
        selectedFile = file;
        // The name field takes the selected file's name, so saving right away targets that file
        // and goes through SaveGame's replace prompt.
        saveGameName.text = Path.GetFileNameWithoutExtension(files[file]);
    }

    public void LoadFile()
    {
        // Does nothing when no file is selected.
        if (selectedFile > -1)
        {
            // Level and save name are written to persistData because the reloaded "Level" scene
            // reads them from there.
            game.persistData.level = game.level;
            game.persistData.saveName = Path.GetFileNameWithoutExtension(files[selectedFile]);
            if (game.persistData.levelType == "EditorFinal" || game.persistData.levelType == "Shared")
            {
                // A save loaded from a loaded save keeps the level's name.
                if (game.persistData.saveNameMaster == string.Empty)
                {
                    // saveNameMaster keeps the level's own name, which ShowPage and SaveGame use
                    // to find this level's save folder after the load.
                    game.persistData.saveNameMaster = game.saveName;
                }
            }
            else
            {
                game.persistData.levelType = string.Empty;
            }
            game.persistData.levelEdit = false;
            SceneManager.LoadScene("Level");
        }
    }

    /// <summary>
    /// Called with false from the UI to ask for confirmation, then with true by SetVerification
    /// once the player agrees.
    /// </summary>
    public void RestartGame(bool verified)
    {
        if (game.starCount == 0)
        {
            game.panelEditor.ShowVerification("Warning", "This function is not available in a map with no stars", "Ok", "Cancel");
            return;
        }
        // An editor level must already be saved, since restarting reloads it from disk.
        if (game.persistData.levelType == "Editor")
        {
            string pathFile = FileManager.BuildLevelFilePath(FileManager.GetFolderEditorLevels(), game.saveName);
            if (!File.Exists(pathFile))
            {
                game.panelEditor.ShowVerification("Warning", "This level has not been saved yet", "Ok", "Cancel");
                return;
            }
        }

        game.PreventSelection();
        if (verified)
        {
            // Closing the menu first goes through ShowMenu, which also saves settings and sets the
            // pause state.
            if (game.panelMenuShown)
            {
                ShowMenu();
            }

            if (game.persistData.levelType == "Shared" || game.persistData.levelType == "Editor" || game.persistData.levelType == "EditorFinal")
            {
                SceneManager.LoadScene("Level");
            }
            else
            {
                // Level 0 is restarted in place by mapRestarter; campaign levels below 1000 and
                // the shared and editor types reload the scene. Any other combination leaves the
                // scene as it is.
                if (game.level == 0)
                {
                    game.mapRestarter.Restart(game);
                }
                else if (game.level < 1000 && game.persistData.levelType == "Campaign")
                {
                    SceneManager.LoadScene("Level");
                }
            }
        }
        else
        {
            ShowVerification("Restart", "Are you sure you want to restart this mission?", "Yes", "Cancel");
        }
    }

    /// <summary>
    /// Deletes the selected save after confirmation, then rebuilds the page so the list matches the
    /// folder again.
    /// </summary>
    public void DeleteFile(bool verified)
    {
        if (verified)
        {
            if (selectedFile > -1)
            {
                File.Delete(files[selectedFile]);
                ShowPage(navigationPage);
            }
        }
        else
        {
            ShowVerification("Delete", "Are you sure you want to delete this save file?", "Yes", "Cancel");
        }
    }

    /// <summary>
    /// Editor levels are saved under their own name with no prompt; other types save under the name
    /// typed into the field.
    /// </summary>
    public void SaveGame(bool verified)
    {
        if (game.persistData.levelType == "Editor")
        {
            if (game.starCount == 0)
            {
                game.panelEditor.ShowVerification("Warning", "This function is not available in a map with no stars", "Ok", "Cancel");
                return;
            }
            game.mapSaver.Save(game.persistData.saveName);
        }
        else
        {
            // Characters other than letters, digits and spaces are removed; e.g. "My Save #2!"
            // becomes "My Save 2", and a name with nothing left is not saved.
            string newFileName = Regex.Replace(saveGameName.text, "[^a-zA-Z0-9 ]", string.Empty);
            if (newFileName != string.Empty)
            {
                string newFilePath = string.Empty;
                string levelName = game.persistData.saveNameMaster != string.Empty ? game.persistData.saveNameMaster : game.saveName;

                if (game.persistData.levelType == "EditorFinal")
                {
                    newFilePath = FileManager.BuildLevelFilePath(FileManager.GetFolderEditorSaves(levelName), newFileName);
                }
                else if (game.persistData.levelType == "Shared")
                {
                    newFilePath = FileManager.BuildLevelFilePath(FileManager.GetFolderSharedSaves(levelName), newFileName);
                }
                else
                {
                    newFilePath = FileManager.BuildLevelFilePath(FileManager.GetFolderDataSaves(), newFileName);
                }

                // Replacing an existing file needs confirmation; the "Save" dialog calls back here
                // with verified true.
                if (File.Exists(newFilePath) && !verified)
                {
                    ShowVerification("Save", "A save file with this name already exists. Are you sure you want to replace it?", "Yes", "Cancel");
                }
                else
                {
                    game.mapSaver.Save(newFileName);
                    // ShowMenu closes the menu before SetPause is called, because SetPause ignores
                    // calls while the menu is open.
                    ShowMenu();
                    SetPause(true);
                }
            }
        }
    }

    /// <summary>
    /// Maps the scrollbar value to a content position; e.g. mask 200 and content 500 give y = -250
    /// at value 0 and y = 50 at value 1, moving the content up by the 300-unit overflow.
    /// </summary>
    public void UpdateScroll()
    {
        int pageIndex = navigationPage;
        if (navigationScrolls[pageIndex])
        {
            float scrollMaskY = scrollMask[pageIndex].sizeDelta.y;
            float scrollContentY = scrollContent[pageIndex].sizeDelta.y;

            // Content that fits inside the mask is never moved.
            if (scrollContentY > scrollMaskY)
            {
                scrollContent[pageIndex].localPosition = new Vector3(0f, -scrollContentY / 2f - (scrollMaskY - scrollContentY) * scrollBars[pageIndex].value, 0f);
            }
        }
    }

    public void QuitGame(bool verified)
    {
        if (verified)
        {
            // mainMenuLoad is read by the Menu scene; each level type sets its own value, and
            // levels from 1000 up leave it unchanged.
            if (game.persistData.levelType == "Editor" || game.persistData.levelType == "EditorFinal")
            {
                game.persistData.mainMenuLoad = 3;
                SceneManager.LoadScene("Menu");
            }
            else if (game.persistData.levelType == "Shared")
            {
                game.persistData.mainMenuLoad = 1;
                SceneManager.LoadScene("Menu");
            }
            else
            {
                if (game.level == 0)
                {
                    game.persistData.mainMenuLoad = 2;
                    SceneManager.LoadScene("Menu");
                }
                else if (game.level < 1000)
                {
                    // Only a won game on level 24 sets 4 here; other levels below 1000 set 0.
                    game.persistData.mainMenuLoad = (gameoverText.text == "Mission Complete!" && game.gameOver && game.level == 24) ? 4 : 0;
                    SceneManager.LoadScene("Menu");
                }
                else
                {
                    SceneManager.LoadScene("Menu");
                }
            }
        }
        else
        {
            ShowVerification("Quit", "Are you sure you want to quit this mission?", "Yes", "Cancel");
        }
    }

    /// <summary>
    /// type 0 sets music volume, 1 sets effects volume; any other value only saves the current
    /// settings.
    /// </summary>
    public void SetSoundLevel(int type)
    {
        if (type == 0)
        {
            game.persistData.musicVolume = Mathf.Clamp(musicSlider.value, 0f, 1f);
        }
        else if (type == 1)
        {
            game.persistData.effectsVolume = Mathf.Clamp(effectsSlider.value, 0f, 1f);
        }

        game.persistData.SaveSettings();
    }

    public void ShowVerification(string type, string text, string yesText, string noText)
    {
        verificationPanel.SetActive(true);
        verificationType = type;
        verificationText.text = text;
        verificationYes.text = yesText;
        verificationNo.text = noText;

        game.persistData.PlayEffectMenuShow(0.5f);
    }

    /// <summary>
    /// Any answer other than "Yes" just closes the dialog; "Yes" repeats the stored action with
    /// verified set to true.
    /// </summary>
    public void SetVerification(string response)
    {
        verificationPanel.SetActive(false);
        if (response == "Yes")
        {
            if (verificationType == "Quit")
            {
                QuitGame(true);
            }

            if (verificationType == "Delete")
            {
                DeleteFile(true);
            }

            if (verificationType == "Save")
            {
                SaveGame(true);
            }

            if (verificationType == "Restart")
            {
                RestartGame(true);
            }
        }
    }

    /// <summary>
    /// Toggles the research panel and closes autobuild if it is open, so at most one of the two is
    /// shown. Upgrades 1 to 15 are refreshed on every call.
    /// </summary>
    public void ShowResearch()
    {
        if (game.gameOver || game.editMode)
        {
            return;
        }

        game.PreventSelection();
        game.panelResearchShown = !game.panelResearchShown;
        game.panelUpgrade.gameObject.SetActive(game.panelResearchShown);
        if (game.panelResearchShown)
        {
            game.persistData.PlayEffectMenuShow(1f);
        }
        if (game.panelAutobuildShown)
        {
            game.panelAutobuildShown = !game.panelAutobuildShown;
            game.panelAutobuild.gameObject.SetActive(game.panelAutobuildShown);
        }

        for (int i = 1; i <= 15; i++)
        {
            game.panelUpgrade.UpdateUpgrade(i);
        }
    }

    /// <summary>
    /// Mirror of ShowResearch for the autobuild panel; its settings are reloaded only when it
    /// opens.
    /// </summary>
    public void ShowAutobuild()
    {
        game.PreventSelection();
        if (game.gameOver || game.editMode)
        {
            return;
        }

        game.panelAutobuildShown = !game.panelAutobuildShown;
        game.panelAutobuild.gameObject.SetActive(game.panelAutobuildShown);
        if (game.panelAutobuildShown)
        {
            game.persistData.PlayEffectMenuShow(1f);
        }
        if (game.panelResearchShown)
        {
            game.panelResearchShown = !game.panelResearchShown;
            game.panelUpgrade.gameObject.SetActive(game.panelResearchShown);
        }
        if (game.panelAutobuildShown)
        {
            game.panelAutobuild.ShowSettings();
        }
    }

    /// <summary>
    /// Speed steps through 1, 2 and 4: doubling stops at 4 and halving stops at 1, so a press past
    /// either end does nothing.
    /// </summary>
    public void ChangeGameSpeed(bool faster)
    {
        if (faster && game.gameSpeed < 4f)
        {
            SetGameSpeed(game.gameSpeed * 2f);
        }
        else if (!faster && game.gameSpeed > 1f)
        {
            SetGameSpeed(game.gameSpeed / 2f);
        }
    }

    /// <summary>
    /// Time.timeScale is set too, so Unity's scaled time runs at this speed. Only speeds of 1, 2
    /// and 4 light a button; any other value leaves all three white.
    /// </summary>
    public void SetGameSpeed(float speed)
    {
        if (game.gameOver)
        {
            return;
        }
        game.gameSpeed = speed;
        Time.timeScale = speed;
        speedButtonForeground[0].color = (speed != 1f) ? Color.white : Color.green;
        speedButtonForeground[1].color = (speed != 2f) ? Color.white : Color.green;
        speedButtonForeground[2].color = (speed != 4f) ? Color.white : Color.green;
    }

    /// <summary>
    /// Each settings toggle flips its stored flag and saves at once, so changes persist even if the
    /// menu is never closed.
    /// </summary>
    public void TogglePauseAtStart()
    {
        game.persistData.pauseAtStart = !game.persistData.pauseAtStart;
        game.persistData.SaveSettings();
    }

    public void ToggleHideStarDisplay()
    {
        game.persistData.hideStarDisplay = !game.persistData.hideStarDisplay;
        game.persistData.SaveSettings();
    }

    public void ToggleBattleAlerts()
    {
        game.persistData.battleAlerts = !game.persistData.battleAlerts;
        game.persistData.SaveSettings();
    }

    public void ToggleHideGameDisplay()
    {
        game.persistData.hideGameDisplay = !game.persistData.hideGameDisplay;
        game.persistData.SaveSettings();
        UpdateGameDisplay();
    }

    public void ToggleHideHealthBars()
    {
        game.persistData.hideHealthBars = !game.persistData.hideHealthBars;
        game.persistData.SaveSettings();
        UpdateGameDisplay();
    }

    public void TogglePanRightClickDrag()
    {
        game.persistData.panRightClickDrag = !game.persistData.panRightClickDrag;
        game.persistData.SaveSettings();
        UpdateGameDisplay();
    }

    public void TogglePanScreenEdge()
    {
        game.persistData.panScreenEdge = !game.persistData.panScreenEdge;
        game.persistData.SaveSettings();
        UpdateGameDisplay();
    }

    public void ToggleShowWeaponRange()
    {
        game.persistData.showWeaponRange = !game.persistData.showWeaponRange;
        game.persistData.SaveSettings();
        // Weapon range display is refreshed here because the game draws it from this flag.
        game.UpdateWeaponRanges(false);
        UpdateGameDisplay();
    }

    /// <summary>
    /// The resources panel and menu buttons follow hideGameDisplay, and the three camera texts are
    /// shown only when debugMode is 0 or more.
    /// </summary>
    public void UpdateGameDisplay()
    {
        game.panelResources.SetActive(!game.persistData.hideGameDisplay);
        game.panelMenuButtons.SetActive(!game.persistData.hideGameDisplay);
        game.cameraController.fpsText.gameObject.SetActive(game.debugMode >= 0);
        game.cameraController.displayText.gameObject.SetActive(game.debugMode >= 0);
        game.cameraController.displayText2.gameObject.SetActive(game.debugMode >= 0);
    }

    /// <summary>
    /// Marks the game as over and shows the game-over panel; a win shows only the first button, a
    /// loss shows both.
    /// </summary>
    public void EndGame(bool gameWon)
    {
        game.gameOver = true;
        game.panelMenu.SetPause(true);

        if (gameWon)
        {
            gameoverText.text = "Mission Complete!";
            gameoverButton1.gameObject.SetActive(true);
            gameoverButton2.gameObject.SetActive(false);

            game.panelGameOver.gameObject.SetActive(true);
        }
        else
        {
            game.gameOver = true;
            game.panelMenu.SetPause(true);
            gameoverText.text = "Mission Failed";
            gameoverButton1.gameObject.SetActive(true);
            gameoverButton2.gameObject.SetActive(true);

            game.panelGameOver.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Switches between play and edit mode through the editor panel; a map with no stars gets the
    /// warning instead.
    /// </summary>
    public void ToggleEditMode()
    {
        if (game.starCount == 0)
        {
            game.panelEditor.ShowVerification("Warning", "This function is not available in a map with no stars", "Ok", "Cancel");
            return;
        }
        if (!game.editMode)
        {
            game.panelEditor.StartEditMode();
        }
        else
        {
            game.panelEditor.ExitEditMode();
        }
    }

    #endregion
}
