/*
 * A Unity main-menu panel that opens and closes with Escape and switches between four pages. It
 * lists save files from the save folder as buttons, loads or deletes the selected one, and edits
 * audio, gameplay and screen settings. ShowPage rebuilds a page's content every time that page
 * opens: page 0 rescans the folder and recreates the buttons, and page 2 copies values from
 * menuMain.persistData into the controls. selectedFile is set by SelectFile and read by LoadFile
 * and DeleteFile. Deleting goes through ShowVerification, then SetVerification, then
 * DeleteFile(true). Every settings change is written to persistData and saved at once.
 */
using UnityEngine;
using System.IO;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using System.Collections.Generic;

public class PanelMainMenu : MonoBehaviour
{
    public MenuMain menuMain;

    /// <summary>
    /// These arrays are parallel, indexed by page 0 to 3; navigationScrolls marks the pages whose
    /// content scrolls.
    /// </summary>
    [HideInInspector] public GameObject[] pagePanels = new GameObject[4];
    [HideInInspector] public Image[] navigationButtonsBackground = new Image[4];
    [HideInInspector] public bool[] navigationScrolls = new bool[4];
    [HideInInspector] public Scrollbar[] scrollBars = new Scrollbar[4];
    [HideInInspector] public RectTransform[] scrollContent = new RectTransform[4];
    [HideInInspector] public RectTransform[] scrollMask = new RectTransform[4];

    /// <summary>
    /// The current page; Update and UpdateScroll use it to pick which scrollbar and content to
    /// drive.
    /// </summary>
    [HideInInspector] public int navigationPage = 0;

    public GameObject panelMenu;

    public GameObject fileButtonPrefab;
    /// <summary>
    /// Full paths of the save files, sorted; fileButtons holds one button per entry at the same
    /// index.
    /// </summary>
    public string[] files;
    public Button[] fileButtons;
    /// <summary>
    /// -1 means no file is selected; it is reset whenever the save list is rebuilt.
    /// </summary>
    [HideInInspector] public int selectedFile = -1;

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

    public Dropdown screenResolutions;
    public Toggle fullScreen;

    public GameObject verificationPanel;
    public Text verificationText;
    public Text verificationYes;
    public Text verificationNo;
    /// <summary>
    /// Records which action the dialog confirms; SetVerification acts only on "Delete".
    /// </summary>
    public string verificationType;

    void Start()
    {

    }

    void Update()
    {
        // Mouse Wheel
        int page = navigationPage;
        if (Input.GetAxis("Mouse ScrollWheel") != 0f && navigationScrolls[page] == true)
        {
            // The wheel delta is halved and subtracted, then clamped to 0..1, so a delta of 0.1 at
            // value 0.5 gives 0.45.
            scrollBars[page].value -= Input.GetAxis("Mouse ScrollWheel") / 2;
            scrollBars[page].value = Mathf.Clamp(scrollBars[page].value, 0f, 1f);
        }

        if (Input.GetKeyDown(KeyCode.Escape))
        {
            ShowMenu();
        }
    }

    public void ShowMenu()
    {
        // Hiding the verification dialog first drops any pending confirmation, whether the menu is
        // opening or closing.
        verificationPanel.SetActive(false);

        panelMenu.SetActive(!panelMenu.activeSelf);

        if (panelMenu.activeSelf == true)
        {
            // Reopening the menu rebuilds the page that was last shown.
            ShowPage(navigationPage);
            menuMain.persistData.PlayEffectMenuShow(1f);
        }
    }

    public void ShowPage(int page)
    {
        navigationPage = page;

        menuMain.persistData.PlayEffectMenuShow(0.5f);

        for (int i = 0; i < 4; i++)
        {
            // Index 1 is skipped, so that page's panel and button background are never changed
            // here.
            if (i != 1)
            {
                navigationButtonsBackground[i].color = (navigationPage == i) ? Color.green : Color.white;
                pagePanels[i].SetActive((navigationPage == i) ? true : false);

                // Page =  0
                if (i == 0 && navigationPage == 0)
                {
                    // Delete current list
                    foreach (Button b in fileButtons)
                    {
                        // Old buttons are removed at once, before the new list is built under the
                        // same content.
                        DestroyImmediate(b.gameObject);
                    }

                    MapSaver mapSaver = gameObject.AddComponent<MapSaver>();

                    // Get all Save Files
                    string directory = FileManager.GetFolderDataSaves();

                    // Only files ending in .bfo2 directly inside the save folder are listed.
                    files = Directory.GetFiles(directory, "*.bfo2");

                    // SORT
                    System.Array.Sort(files);

                    // Each row takes 17 units, and the height never drops below the mask's: 30
                    // files give 510, while 10 files give 170, which is raised to a mask height of
                    // 300.
                    scrollContent[i].sizeDelta = new Vector2(scrollContent[i].sizeDelta.x, Mathf.Clamp(files.Length * 17, scrollMask[i].sizeDelta.y, 999999));

                    // dif is positive only when the list is taller than the mask, and only then is
                    // the scrollbar shown.
                    float dif = scrollContent[i].sizeDelta.y - scrollMask[i].sizeDelta.y;
                    if (dif > 0f)
                    {
                        scrollBars[i].gameObject.SetActive(true);
                    }
                    else
                    {
                        scrollBars[i].gameObject.SetActive(false);
                    }

                    // Create Save List
                    fileButtons = new Button[files.Length];

                    int index = 0;

                    foreach (string file in files)
                    {
                        GameObject fileButton = Instantiate(fileButtonPrefab);
                        RectTransform fileRectTransform = fileButton.GetComponent<RectTransform>();
                        fileRectTransform.SetParent(scrollContent[i]);
                        // Rows stack downward from near the top: with content 510 and dif 210, row
                        // 0 sits at 510 - 8 - 105 = 397 and row 1 at 380.
                        fileRectTransform.localPosition = new Vector3(-15, scrollContent[i].sizeDelta.y - 8 - (17 * index) - dif / 2f, 0);

                        Text fileButtonText = fileButton.GetComponentInChildren<Text>();
                        fileButtonText.text = Path.GetFileNameWithoutExtension(file);

                        fileButtons[index] = fileButton.GetComponent<Button>();

                        FileButton fileButtonScript = fileButton.GetComponent<FileButton>();

                        // The index matches the file's position in files and fileButtons, so
                        // SelectFile(index) refers to this file.
                        fileButtonScript.index = index;
                        fileButtonScript.type = 2;
                        fileButtonScript.panelMainMenu = this;

                        // The last-write time is formatted with DateTime's default ToString for
                        // the current culture.
                        fileButtonScript.textTime.text = System.IO.File.GetLastWriteTime(file).ToString();

                        index++;
                    }

                    // After a rescan the old indices may point at different files, so the
                    // selection is cleared.
                    selectedFile = -1;

                    Destroy(mapSaver);
                }

                // Page = 2
                if (i == 2 && navigationPage == 2)
                {
                    musicSlider.value = menuMain.persistData.musicVolume;
                    effectsSlider.value = menuMain.persistData.effectsVolume;

                    pauseAtStart.isOn = menuMain.persistData.pauseAtStart;
                    hideStarDisplay.isOn = menuMain.persistData.hideStarDisplay;
                    battleAlerts.isOn = menuMain.persistData.battleAlerts;
                    hideGameDisplay.isOn = menuMain.persistData.hideGameDisplay;
                    hideHealthBars.isOn = menuMain.persistData.hideHealthBars;
                    panRightClickDrag.isOn = menuMain.persistData.panRightClickDrag;
                    panScreenEdge.isOn = menuMain.persistData.panScreenEdge;
                    showWeaponRange.isOn = menuMain.persistData.showWeaponRange;

                    // Screen
                    var resolutions = Screen.resolutions;

                    screenResolutions.ClearOptions();

                    // Stays -1 unless one listed resolution equals the current screen size.
                    int currentResolution = -1;

                    List<string> options = new List<string>();
                    foreach (var resolution in resolutions)
                    {
                        string option = resolution.width + " x " + resolution.height;
                        options.Add(option);

                        if (Screen.width == resolution.width && Screen.height == resolution.height)
                        {
                            currentResolution = options.Count - 1;
                        }
                    }
                    // A blank entry is appended; if no resolution matched, the dropdown shows it.
                    // With 3 resolutions and no match, the value is 3.
                    options.Add(string.Empty);

                    if (currentResolution == -1)
                    {
                        currentResolution = options.Count - 1;
                    }

                    screenResolutions.AddOptions(options);

                    // Listener 0 is muted so that filling in the value does not act as if the user
                    // had picked a resolution.
                    SetDropdownValue(screenResolutions, currentResolution);

                    fullScreen.isOn = Screen.fullScreen;
                }

                // Reset Scrollbars
                if (navigationScrolls[i] == true)
                {
                    // Resets to the top: value 0, a handle size of mask/content (300/510 ≈ 0.59),
                    // and a content position of -contentHeight/2, which is what UpdateScroll gives
                    // for value 0.
                    scrollBars[i].value = 0f;
                    float maskHeight = scrollMask[i].sizeDelta.y;
                    float contentHeight = scrollContent[i].sizeDelta.y;
                    scrollBars[i].size = Mathf.Clamp(maskHeight / contentHeight, 0f, 1f);
                    scrollContent[i].localPosition = new Vector3(0, -contentHeight / 2f, 0);
                }
            }
        }
    }

    public void SetScreenResolution()
    {
        // The dropdown lists Screen.resolutions in the same order, so any index at or past Length
        // is the blank entry and does nothing.
        if (screenResolutions.value >= Screen.resolutions.Length)
        {
            return;
        }

        // Keeps the current full-screen mode.
        Screen.SetResolution(Screen.resolutions[screenResolutions.value].width, Screen.resolutions[screenResolutions.value].height, Screen.fullScreen);
    }

    public void ToggleFullScreen()
    {
        // Flips the screen state directly rather than reading the toggle's isOn.
        Screen.fullScreen = !Screen.fullScreen;
    }

    public void SelectFile(int file)
    {
        // Relies on fileButtons being as long as files, as ShowPage builds them.
        for (int i = 0; i < files.Length; i++)
        {
            fileButtons[i].interactable = true;
        }

        // The selected button is marked by making it non-interactable. file must be a valid index
        // into fileButtons.
        fileButtons[file].interactable = false;

        selectedFile = file;
    }

    public void LoadFile()
    {
        // With no selection, nothing happens.
        if (selectedFile > -1)
        {
            // The scene receives the save name without its extension, with levelType cleared and
            // editing off.
            menuMain.persistData.saveName = Path.GetFileNameWithoutExtension(files[selectedFile]);
            menuMain.persistData.levelType = string.Empty;
            menuMain.persistData.levelEdit = false;

            SceneManager.LoadScene("Level");
        }
    }

    public void DeleteFile(bool verified)
    {
        // A call with false only asks for confirmation; a "Yes" in the dialog calls back here with
        // true.
        if (verified == true)
        {
            if (selectedFile > -1)
            {
                File.Delete(files[selectedFile]);
                // Rebuilding page 0 removes the deleted file's button and clears selectedFile.
                ShowPage(navigationPage);
            }
        }
        else
        {
            ShowVerification("Delete", "Are you sure you want to delete this save file?", "Yes", "Cancel");
        }
    }

    public void UpdateScroll()
    {
        int page = navigationPage;
        // When the content fits inside the mask, its position is left unchanged.
        if (navigationScrolls[page] == true)
        {
            float maskHeight = scrollMask[page].sizeDelta.y;
            float contentHeight = scrollContent[page].sizeDelta.y;
            if (contentHeight > maskHeight)
            {
                // Value 0 gives -contentHeight/2 (top) and value 1 moves the content up by
                // contentHeight - maskHeight. E.g. contentHeight 510, maskHeight 300, value 0.5
                // gives -255 + 105 = -150.
                scrollContent[page].localPosition = new Vector3(0, -contentHeight / 2f - (maskHeight - contentHeight) * scrollBars[page].value, 0);
            }
        }
    }

    public void SetSoundLevel(int type)
    {
        // Type 0 sets music and type 1 sets effects; any other type only saves the current
        // settings.
        if (type == 0)
        {
            menuMain.persistData.musicVolume = Mathf.Clamp(musicSlider.value, 0f, 1f);
        }
        else if (type == 1)
        {
            menuMain.persistData.effectsVolume = Mathf.Clamp(effectsSlider.value, 0f, 1f);
        }

        menuMain.persistData.SaveSettings();
    }

    public void ShowVerification(string type, string text, string yesText, string noText)
    {
        menuMain.persistData.PlayEffectMenuShow(0.5f);

        verificationPanel.SetActive(true);

        verificationType = type;
        verificationText.text = text;
        verificationYes.text = yesText;
        verificationNo.text = noText;
    }

    /// <summary>
    /// Any response other than "Yes" just closes the dialog.
    /// </summary>
    public void SetVerification(string response)
    {
        verificationPanel.SetActive(false);

        if (response == "Yes")
        {
            if (verificationType == "Delete")
            {
                DeleteFile(true);
            }
        }
    }

    public void TogglePauseAtStart()
    {
        // Each toggle handler flips the stored flag instead of reading the Toggle, so it relies on
        // the two staying in step; the change is saved immediately.
        menuMain.persistData.pauseAtStart = !menuMain.persistData.pauseAtStart;

        menuMain.persistData.SaveSettings();
    }

    public void ToggleHideStarDisplay()
    {
        menuMain.persistData.hideStarDisplay = !menuMain.persistData.hideStarDisplay;

        menuMain.persistData.SaveSettings();
    }

    public void ToggleBattleAlerts()
    {
        menuMain.persistData.battleAlerts = !menuMain.persistData.battleAlerts;

        menuMain.persistData.SaveSettings();
    }

    public void ToggleHideGameDisplay()
    {
        menuMain.persistData.hideGameDisplay = !menuMain.persistData.hideGameDisplay;

        menuMain.persistData.SaveSettings();
    }

    public void ToggleHideHealthBars()
    {
        menuMain.persistData.hideHealthBars = !menuMain.persistData.hideHealthBars;

        menuMain.persistData.SaveSettings();
    }

    public void TogglePanRightClickDrag()
    {
        menuMain.persistData.panRightClickDrag = !menuMain.persistData.panRightClickDrag;

        menuMain.persistData.SaveSettings();
    }

    public void TogglePanScreenEdge()
    {
        menuMain.persistData.panScreenEdge = !menuMain.persistData.panScreenEdge;

        menuMain.persistData.SaveSettings();
    }

    public void ToggleShowWeaponRange()
    {
        menuMain.persistData.showWeaponRange = !menuMain.persistData.showWeaponRange;

        menuMain.persistData.SaveSettings();
    }

    public void SetDropdownValue(Dropdown d, int v)
    {
        // Only persistent listener 0 is switched off while the value is assigned, and it is then
        // restored as RuntimeOnly.
        d.onValueChanged.SetPersistentListenerState(0, UnityEventCallState.Off);
        d.value = v;
        d.onValueChanged.SetPersistentListenerState(0, UnityEventCallState.RuntimeOnly);
    }
}
