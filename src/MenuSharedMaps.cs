/*
 * Drives a menu that fetches a catalog of shared levels from a server, falling back to a cached
 * local copy, and shows them as a staggered grid of coloured cells with tiny star previews.
 * Initiate starts the GetMapData coroutine, which caches the reply and calls LoadData; LoadData
 * fills many parallel per-level lists, then calls CreateMap to build the grid and camera. Update
 * does nothing until dataLoaded is set, then handles panning, cursor-anchored zoom, hover
 * highlighting, panel scrolling and clicks that open the level popup. The popup, level list, high
 * scores, download, score and rating requests all work on the level index held in levelShown.
 * Coroutines copy that index before they wait on the network.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Initiate has to be called from outside to start loading. Until LoadData finishes, Update returns
/// at once, so the grid arrays are never read before they exist.
/// </summary>
public class MenuSharedMaps : MonoBehaviour
{
    /// <summary>
    /// Found by tag or created in Initiate. It carries the pan settings, player identity, sound
    /// playback and the level hand-off values that travel between this menu and the Level scene.
    /// </summary>
    public PersistData persistData;
    public PersistData persistDataPrefab;
    public GameObject starPrefab;

    public GameObject effectMenuClick;
    public GameObject effectMenuBeep;

    // Camera controls
    public bool cameraAtMaxZoom = true;
    /// <summary>
    /// minZoom and maxZoom bound the zoom steps from the mouse wheel and the Z and C keys.
    /// CreateMap sets them to 300 and to twice the map width capped at 900.
    /// </summary>
    public float minZoom;
    public float maxZoom;
    /// <summary>
    /// The zoom at the end of the previous Update. The cursor-anchored zoom uses the ratio zoom /
    /// lastZoom to decide how far to shift the camera.
    /// </summary>
    public float lastZoom;
    /// <summary>
    /// Used directly as the z of objectsFolder's local position, so a larger value pushes the map
    /// farther away.
    /// </summary>
    public float zoom;
    public float panSpeed;
    /// <summary>
    /// Camera centre in map-local units. UpdateCameraPosition clamps it to 0..sizeX and 0..sizeY
    /// and moves objectsFolder by its negative, so the map slides under a fixed camera.
    /// </summary>
    public float cameraX;
    public float cameraY;
    public float cameraZ;
    /// <summary>
    /// World extent of the grid, which is the clamp range for cameraX and cameraY.
    /// </summary>
    public float sizeX;
    public float sizeY;
    /// <summary>
    /// These three flags are reset at the start of each Update camera pass and set when the camera
    /// pans, zooms or flies to a target that frame.
    /// </summary>
    public bool cameraChanged;
    public bool zoomChanged;
    public bool positionChanged;
    /// <summary>
    /// Full-screen rectangle, refreshed on each camera update. Wheel and key zoom only act while
    /// the cursor is inside it.
    /// </summary>
    public Rect screenBounds;

    /// <summary>
    /// World point under the cursor at the previous frame of a right-button drag.
    /// </summary>
    public Vector3 rightClickLastCoords;

    // Objects
    public float targetX;
    /// <summary>
    /// Target of an animated camera flight. targetTime is the time remaining, and targeting stays
    /// true until it runs out.
    /// </summary>
    public float targetY;
    public float targetZoom;
    public float targetTime;
    public bool targeting;

    // Map
    public GameObject mapBoxPrefab;
    /// <summary>
    /// Overlay object for each active cell, placed on top of the coloured background.
    /// </summary>
    public GameObject[,] mapBox;

    /// <summary>
    /// Default size only. LoadData overwrites both width and height with a square size derived from
    /// the level coordinates.
    /// </summary>
    public int width = 9;
    public int height = 6;
    public float boxHeight = 80;
    public float boxWidth = 100;
    public int levels;

    /// <summary>
    /// One prefab per cell colour code, indexed by gridColor: 0 for no level, 1 for a listed level,
    /// 2 for a downloaded level and 3 for a level with a best time.
    /// </summary>
    public GameObject[] mapBoxColor = new GameObject[4];
    /// <summary>
    /// Index into the parallel level lists for each cell, or -1 for an empty cell.
    /// </summary>
    public int[,] gridLevel;
    public int[,] gridColor;
    /// <summary>
    /// Local position of each cell centre inside objectsFolder.
    /// </summary>
    public Vector3[,] gridCoords;
    /// <summary>
    /// False for the top cell of each half-shifted column. Those cells get no objects and are
    /// skipped by hover detection.
    /// </summary>
    public bool[,] gridActive;
    /// <summary>
    /// gridColorA is the visible background. gridColorB is an inactive copy of the same prefab,
    /// switched on to highlight the hovered or selected cell.
    /// </summary>
    public GameObject[,] gridColorA;
    public GameObject[,] gridColorB;
    /// <summary>
    /// Preview star objects drawn inside each cell.
    /// </summary>
    public List<GameObject>[,] gridStars;

    public GameObject objectsFolder;

    /// <summary>
    /// Last file path this class wrote: the shared-data cache first, then each downloaded level
    /// file.
    /// </summary>
    private string file;
    /// <summary>
    /// Cell hovered in the previous frame, or -1 when none. ShowLevelPopup reads it to decide which
    /// level to open.
    /// </summary>
    public int lastX = -1;
    public int lastY = -1;

    /// <summary>
    /// All the level lists from here to levelRating are parallel: entry i of each describes the
    /// same level. They are cleared together in Initiate and appended together in LoadData, so they
    /// must stay the same length.
    /// </summary>
    public List<int> levelID = new List<int>();
    public List<int> levelX = new List<int>();
    public List<int> levelY = new List<int>();
    /// <summary>
    /// Map dimensions used to scale star coordinates into a cell or into the popup preview.
    /// </summary>
    public List<float> levelW = new List<float>();
    public List<float> levelH = new List<float>();
    /// <summary>
    /// x and y are the star position, and z is an index into that level's levelColor list.
    /// </summary>
    public List<List<Vector3>> levelStars = new List<List<Vector3>>();
    /// <summary>
    /// Each lane holds two star indices, stored as floats and cast back to int when drawn.
    /// </summary>
    public List<List<Vector2>> levelLanes = new List<List<Vector2>>();
    public List<List<string>> levelObj = new List<List<string>>();
    public List<List<Color>> levelColor = new List<List<Color>>();
    public List<string> levelName = new List<string>();
    public List<string> levelFile = new List<string>();
    public List<string> levelAuthor = new List<string>();
    public List<string> levelDescription = new List<string>();
    /// <summary>
    /// Server average time for the level. Values of 0 or less are shown as blank.
    /// </summary>
    public List<float> levelAvgScore = new List<float>();
    public List<float> levelAvgRating = new List<float>();
    public List<int> levelRatings = new List<int>();
    public List<bool> levelDownloaded = new List<bool>();
    public List<int> levelDownloads = new List<int>();
    /// <summary>
    /// -1 means no best time. A value is read from the progress file or stored after a victory.
    /// </summary>
    public List<float> levelBestTime = new List<float>();
    /// <summary>
    /// The player's own rating, which matches the dropdown value index. 0 means not rated.
    /// </summary>
    public List<int> levelRating = new List<int>();

    private bool dataLoaded = false;

    /// <summary>
    /// The level the popup currently shows, as a cell and as a level index. -1 means none has been
    /// shown since Initiate.
    /// </summary>
    public int levelShownX = -1;
    public int levelShownY = -1;
    public int levelShown = -1;
    /// <summary>
    /// Nothing here sets a non-empty value. A non-empty mode blocks click-to-open and keeps
    /// alertText visible.
    /// </summary>
    public string mode = string.Empty;

    // Popup and Alert components
    public GameObject levelPopup;
    public Text levelNameText;
    public RectTransform levelNameHeader;
    public GameObject levelMap;
    public Text levelBestTimeLabelText;
    public Text levelAvgTimeText;
    public Text levelAvgRatingText;
    public Text levelRatingsText;
    public Dropdown levelMyRatingText;	
    public Text levelDownloadsText;
    public GameObject mapStarPreviewPrefab;
    public GameObject mapLanePreviewPrefab;
    public GameObject objectiveTogglePrefab;
    public RectTransform levelButtonDownload;
    public RectTransform levelButtonBattle;
    public GameObject levelObjectivesContainer;
    public GameObject levelObjectivesMask;
    public Scrollbar levelObjectivesScrollBar;
    public Text levelObjectivesText;
    public Text alertText;
    /// <summary>
    /// Set by the close and confirm handlers so the same click does not also open a level under the
    /// panel. Update clears it at the end of its pass.
    /// </summary>
    public bool ignoreInput = false;
    public GameObject verificationPanel;
    public Text verificationText;
    public Text verificationYes;
    public Text verificationNo;
    public string verificationType;
    public GameObject levelListPanel;
    public InputField levelListSearch;
    public GameObject levelListContainer;
    public GameObject levelListMask;
    public GameObject levelButtonPrefab;
    public Scrollbar levelListScrollBar;
    public GameObject highscorePanel;
    public GameObject highscoreContainer;
    public GameObject highscoreMask;
    public Text highscoreRank;
    public Text highscorePlayer;
    public Text highscoreScore;
    public Scrollbar highscoreScrollBar;
    public GameObject victoryPanel;
    public Text victoryYourTime;

    /// <summary>
    /// Resets everything from any earlier load and starts a fresh download, so it can be called
    /// again to rebuild the menu.
    /// </summary>
    public void Initiate()
    {
        // Reuses an existing PersistData tagged object if one survived a scene change, otherwise
        // it creates one from the prefab.
        GameObject[] persistDataObject = GameObject.FindGameObjectsWithTag("PersistData");
        if (persistDataObject.Length == 0)
        {
            persistData = Instantiate(persistDataPrefab);
        }
        else
        {
            persistData = persistDataObject[0].GetComponent<PersistData>();
        }

        // GetComponentsInChildren returns the folder's own transform first, so starting at 1
        // destroys every cell and star but keeps the folder.
        Transform[] children = objectsFolder.GetComponentsInChildren<Transform>();
        for (int i = 1; i < children.Length; i++)
        {
            Destroy(children[i].gameObject);
        }
        levelPopup.gameObject.SetActive(false);
        verificationPanel.SetActive(false);
        levelListPanel.SetActive(false);
        victoryPanel.SetActive(false);
        highscorePanel.SetActive(false);

        lastX = -1;
        lastY = -1;
        levelShownX = -1;
        levelShownY = -1;
        levelShown = -1;
        mode = string.Empty;

        // Every parallel list is emptied here before LoadData appends, which keeps index i
        // pointing to the same level in all of them.
        levelID.Clear();
        levelX.Clear();
        levelY.Clear();
        levelW.Clear();
        levelH.Clear();
        levelStars.Clear();
        levelLanes.Clear();
        levelObj.Clear();
        levelColor.Clear();
        levelName.Clear();
        levelFile.Clear();
        levelAuthor.Clear();
        levelDescription.Clear();
        levelAvgScore.Clear();
        levelAvgRating.Clear();
        levelRatings.Clear();
        levelDownloaded.Clear();
        levelDownloads.Clear();
        levelBestTime.Clear();
        levelRating.Clear();

        dataLoaded = false;

        // A Cancel button is offered only when a cached file exists. Without a cache there is
        // nothing to fall back on, so the notice has no button.
        file = FileManager.GetFileSharedData();
        bool fileExists = File.Exists(file);
        ShowVerification("Notice", "Getting data from server...", string.Empty, fileExists ? "Cancel" : string.Empty);
        StartCoroutine(GetMapData());
    }

	// Get data file from server
    public IEnumerator GetMapData()
    {
        string url = "http://levels.example/BFO2/API/GetMapData.php";
        WWWForm form = new WWWForm();
        form.AddField("Key", "API_KEY_PLACEHOLDER");

        WWW w = new WWW(url, form);
        // Suspends the coroutine until the request completes.
        yield return w;
        if (w.error != null)
        {
            // This error notice stays open. LoadData does not close it.
            ShowVerification("Error", "Could not contact server...loading from local data", string.Empty, string.Empty);
            Debug.Log("Server Error: Could not get map data from server");
        }
        else
        {
            verificationPanel.SetActive(false);
            File.WriteAllText(file, w.text);
            Debug.Log("Server: Data downloaded and saved");
        }
        LoadData();
    }

    // Load XML for levels
    public void LoadData()
    {
        string file = FileManager.GetFileSharedData();

        XmlDocument levelDoc = new XmlDocument();
        // A null resolver stops the document from fetching external DTDs or entities while
        // loading.
        levelDoc.XmlResolver = null;
        if (File.Exists(file))
        {
            levelDoc.Load(file);
        }

        XmlNodeList mapNodes = levelDoc.SelectNodes("/Data/Level");
        width = 0;
        height = 0;
        foreach (XmlNode map in mapNodes)
        {
            int lastIndex = levelX.Count;
            levelID.Add(int.Parse(map.Attributes["M"].Value));
            // The +2 leaves two empty cells on the low side of both axes. Width is one past the
            // largest shifted X, and the += 2 below adds the same margin on the high side. For
            // example, server X values 0..4 become 2..6, so width is 7 and then 9.
            levelX.Add(int.Parse(map.Attributes["X"].Value) + 2);
            levelY.Add(int.Parse(map.Attributes["Y"].Value) + 2);
            if (levelX[lastIndex] + 1 > width)
            {
                width = levelX[lastIndex] + 1;
            }
            if (levelY[lastIndex] + 1 > height)
            {
                height = levelY[lastIndex] + 1;
            }
            levelW.Add(float.Parse(map.Attributes["W"].Value));
            levelH.Add(float.Parse(map.Attributes["H"].Value));
            levelName.Add(map.Attributes["N"].Value);
            // The file name is taken from the same N attribute as the display name, so a
            // downloaded level is matched by its name.
            levelFile.Add(map.Attributes["N"].Value);
            levelAuthor.Add(map.Attributes["A"].Value);
            levelDescription.Add(map.Attributes["D"].Value);
			levelAvgScore.Add(float.Parse(map.Attributes["S"].Value));
			levelAvgRating.Add(float.Parse(map.Attributes["R"].Value));
			levelRatings.Add(int.Parse(map.Attributes["C"].Value));
			levelDownloads.Add(int.Parse(map.Attributes["L"].Value));
            levelDownloaded.Add(false);
			// Defaults for a level not yet played or rated. The progress file may overwrite them
			// further down.
			levelBestTime.Add(-1);
			levelRating.Add(0);

            levelStars.Add(new List<Vector3>());
            // Relative XPath, so only this Level element's own S children are read.
            XmlNodeList stars = map.SelectNodes("S");
            foreach (XmlNode star in stars)
            {
                levelStars[levelStars.Count - 1].Add(new Vector3(
                    float.Parse(star.Attributes["X"].Value),
                    float.Parse(star.Attributes["Y"].Value),
                    float.Parse(star.Attributes["P"].Value)));
            }

            levelLanes.Add(new List<Vector2>());
            XmlNodeList lanes = map.SelectNodes("L");
            foreach (XmlNode lane in lanes)
            {
                levelLanes[levelLanes.Count - 1].Add(new Vector2(
                    float.Parse(lane.Attributes["A"].Value),
                    float.Parse(lane.Attributes["B"].Value)));
            }

            levelColor.Add(new List<Color>());
            XmlNodeList colors = map.SelectNodes("C");
            foreach (XmlNode color in colors)
            {
                levelColor[levelColor.Count - 1].Add(new Color(
                    float.Parse(color.Attributes["R"].Value),
                    float.Parse(color.Attributes["G"].Value),
                    float.Parse(color.Attributes["B"].Value)));
            }

            levelObj.Add(new List<string>());
            XmlNodeList objectives = map.SelectNodes("O");
            foreach (XmlNode objective in objectives)
            {
                levelObj[levelObj.Count - 1].Add(objective.Attributes["D"].Value);
            }
        }
        width += 2;
        height += 2;

        //  Make level square
        if (width < 5)
        {
            width = 5;
        }
        if (width > height)
        {
            height = width;
        }
        else if (height > width)
        {
            width = height;
        }
        // A level counts as downloaded when a .bfo2 file with its name exists in the shared levels
        // folder. Files that match no catalog entry are ignored.
        string[] files = Directory.GetFiles(FileManager.GetFolderSharedLevels());
        foreach (string filePath in files)
        {
            if (filePath.Substring(filePath.Length - 5, 5) == ".bfo2")
            {
                string name = Path.GetFileNameWithoutExtension(filePath);
                int index = levelFile.IndexOf(name);
                if (index != -1)
                {
                    levelDownloaded[index] = true;
                }
            }
        }

		// Load progress
		string fileProgress = FileManager.GetFileSharedProgress();
		if (File.Exists(fileProgress))
		{
			levelDoc.Load(fileProgress);
			
			XmlNodeList dataNodes = levelDoc.SelectNodes("/Data/Level");
			foreach (XmlNode map in dataNodes)
			{
				int index = levelName.IndexOf(map.Attributes["Name"].Value);
				if (index > -1)
				{
					levelBestTime[index] = float.Parse(map.Attributes["BestTime"].Value);
					levelRating[index] = int.Parse(map.Attributes["Rating"].Value);
				}
			}
		}
		
        // Setting dataLoaded before CreateMap lets Update work on later frames. CreateMap itself
        // runs in this call.
        dataLoaded = true;
        CreateMap();
    }

    // Create empty map grid
    public void CreateMap()
    {
        // Setup camera zoom
        sizeX = width * 0.75f * boxWidth;
        sizeY = height * boxHeight;
        zoom = sizeX;
        minZoom = 300;
        maxZoom = Mathf.Clamp(zoom * 2, 0, 900);
        panSpeed = 2f;
        cameraX = sizeX / 2;
        cameraY = sizeY / 2;
        lastZoom = zoom;
        UpdateCameraZoom();
        UpdateCameraPosition();

        // Setup map grid
        mapBox = new GameObject[width, height];

        gridLevel = new int[width, height];
        gridColor = new int[width, height];
        gridColorA = new GameObject[width, height];
        gridColorB = new GameObject[width, height];
        gridCoords = new Vector3[width, height];
        gridActive = new bool[width, height];

        for (int x = 0; x < width; x++)
        {
            for (int y = 0; y < height; y++)
            {
                // Every cell starts empty, then level cells are filled in. If two levels share
                // coordinates, the later index overwrites the earlier one.
                gridLevel[x, y] = -1;
            }
        }
        gridStars = new List<GameObject>[width, height];
        for (int i = 0; i < levelX.Count; i++)
        {
            gridLevel[levelX[i], levelY[i]] = i;
        }
        // vertShift flips once per column and starts true, so columns 0, 2, 4 and so on are raised
        // half a box. Cell (0,0) lands at (50, 80) and cell (1,0) at (125, 40).
        bool vertShift = false;
        for (int x = 0; x < width; x++)
        {
            vertShift = !vertShift;
            for (int y = 0; y < height; y++)
            {
                gridCoords[x, y] = new Vector3(boxWidth * (x * .75f + .5f), boxHeight * (y + .5f + (vertShift ? .5f : 0)), 1);
                // In raised columns the top cell would stick out above the others, so it is marked
                // inactive.
                gridActive[x, y] = !(vertShift && (y == (height - 1)));

                gridStars[x, y] = new List<GameObject>();

                // The colour priority is: a best time (3) beats downloaded (2), which beats merely
                // listed (1). Empty cells get 0.
                if (gridLevel[x, y] == -1)
                {
                    gridColor[x, y] = 0;
                }
				else if (levelBestTime[gridLevel[x, y]] > 0)
				{
					gridColor[x,y] = 3;
				}
                else if (levelDownloaded[gridLevel[x, y]])
                {
                    gridColor[x, y] = 2;
                }
                else if (gridLevel[x, y] > -1)
                {
                    gridColor[x, y] = 1;
                }
            }
        }

        vertShift = false;
        for (int x = 0; x < width; x++)
        {
            vertShift = !vertShift;
            for (int y = 0; y < height; y++)
            {
                // Coloured cell background
                if (gridActive[x, y])
                {
                    // Both copies come from the same colour prefab. Only A is visible at first; B
                    // is enabled later as the hover or selection highlight.
                    gridColorA[x, y] = Instantiate(mapBoxColor[gridColor[x, y]]);
                    gridColorA[x, y].transform.SetParent(objectsFolder.transform);
                    gridColorA[x, y].transform.localPosition = gridCoords[x, y];
                    
                    gridColorB[x, y] = Instantiate(mapBoxColor[gridColor[x, y]]);
                    gridColorB[x, y].transform.SetParent(objectsFolder.transform);
                    gridColorB[x, y].transform.localPosition = gridCoords[x, y];
                    gridColorB[x, y].SetActive(false);

                    mapBox[x, y] = Instantiate(mapBoxPrefab);
                    mapBox[x, y].transform.SetParent(objectsFolder.transform);
                    mapBox[x, y].transform.localPosition = gridCoords[x, y];
                }
            }
        }

        // Star coordinates are divided by the larger map side, centred with offsets, scaled to the
        // box, moved to the box centre and shrunk by 0.7. The 0.7 factor also takes z from -10 to
        // -7, in front of the cell. For a 200x100 map, a star at (100, 50) gets offsetY 0.25 and
        // ends up exactly at the cell centre.
        for (int i = 0; i < levelStars.Count; i++)
        {
            float size = Mathf.Max(levelW[i], levelH[i]);
			float offsetX = (1f - levelW[i] / size) / 2;
			float offsetY = (1f - levelH[i] / size) / 2;
            foreach (Vector3 star in levelStars[i])
            {
                GameObject newStar = Instantiate(starPrefab);
                newStar.transform.SetParent(objectsFolder.transform);
                newStar.transform.localPosition = new Vector3(
                    (star.x / size + offsetX) * boxWidth  - boxWidth / 2,
                    (star.y / size + offsetY) * boxHeight - boxHeight / 2,
                    -10) * 0.7f + gridCoords[levelX[i], levelY[i]];
                gridStars[levelX[i], levelY[i]].Add(newStar);
            }
        }

        // Builds the searchable list, which also opens its panel.
        UpdateLevelList();

        // Runs on return from a shared level that recorded a time. It flies the camera to the
        // level, selects its cell, opens the popup and the victory panel, and keeps and saves the
        // time if it beats the stored one. Clearing levelType and saveName afterwards stops this
        // from repeating on the next rebuild.
        if (persistData.levelType == "Shared" && persistData.editorBestTime > -1f)
        {
            int i = levelName.IndexOf(persistData.saveName);
            if (i != -1)
            {
                // A cell's local position is in the same space as cameraX and cameraY, because the
                // folder is offset by minus the camera.
                SetCameraTarget(gridColorA[levelX[i], levelY[i]].transform.localPosition.x, gridColorA[levelX[i], levelY[i]].transform.localPosition.y, 300f, 0.5f);
                // ShowLevelPopup reads lastX and lastY, so they must be set before the call.
                lastX = levelX[i];
                lastY = levelY[i];
                ShowLevelPopup();

                victoryPanel.SetActive(true);
                victoryYourTime.text = "Your Time: " + persistData.GetTimeDisplay(persistData.editorBestTime, "Small");
                if (persistData.editorBestTime < levelBestTime[i] || levelBestTime[i] <= 0)
                {
                    levelBestTime[i] = persistData.editorBestTime;
                    GenerateProgressFile();
                }
				
				// levelShownX and levelShownY were just set by ShowLevelPopup. The recolour to
				// code 3 must therefore come after the popup opens.
				SetGridColor(levelShownX, levelShownY, 3);

                // ShowLevelPopup wrote the previous best time, so the label is refreshed with the
                // value just stored.
                levelBestTimeLabelText.text = levelBestTime[i] > 0 ? persistData.GetTimeDisplay(levelBestTime[i], "Small") : string.Empty;
            }
            
            persistData.levelType = string.Empty;
            persistData.saveName = string.Empty;
        }
        else
        {
            victoryPanel.SetActive(false);
        }
    }

    // Controls
    private void Update()
    {
        // Grid arrays do not exist until CreateMap has run.
        if (!dataLoaded)
        {
            return;
        }

        // Check if mouse is in popup area
        bool inPopupArea = false;
        bool inLevelObjectivesArea = false;
        bool inListArea = false;
        bool inHighscoreArea = false;
        bool allowCameraControl = false;

        Vector3 mousePosition = Input.mousePosition;
        // The hit test treats the popup as centred on screen, with sizeDelta in pixels. A cursor
        // over it turns off the previous hover highlight and sends wheel input to the panel
        // instead of the camera.
        if (levelPopup.activeSelf)
        {
            Vector2 popupSize = levelPopup.gameObject.GetComponent<RectTransform>().sizeDelta;
            Rect popupBox = new Rect((Screen.width - popupSize.x) / 2, (Screen.height - popupSize.y) / 2, popupSize.x, popupSize.y);
            if (popupBox.Contains(mousePosition))
            {
                inPopupArea = true;
                inLevelObjectivesArea = true;
                // Despite its name, allowCameraControl set to true disables wheel zoom, because
                // the wheel then scrolls the panel under the cursor.
                if ((lastX >= 0 && lastX < width && lastY >= 0 && lastY < height) || inPopupArea && lastX != -1 && lastY != -1)
                {    // Turn off previous hover
                    gridColorB[lastX, lastY].SetActive(false);
                }
                allowCameraControl = true;
            }
        }
        if (highscorePanel.activeSelf)
        {
            Vector2 popupSize = highscorePanel.gameObject.GetComponent<RectTransform>().sizeDelta;
            Rect popupBox = new Rect((Screen.width - popupSize.x) / 2, (Screen.height - popupSize.y) / 2, popupSize.x, popupSize.y);
            if (popupBox.Contains(mousePosition))
            {
                inPopupArea = true;
                inHighscoreArea = true;
                if ((lastX >= 0 && lastX < width && lastY >= 0 && lastY < height) || inPopupArea && lastX != -1 && lastY != -1)
                {    // Turn off previous hover
                    gridColorB[lastX, lastY].SetActive(false);
                }
                allowCameraControl = true;
            }
        }
        if (levelListPanel.activeSelf)
        {
            Vector2 popupSize = levelListPanel.gameObject.GetComponent<RectTransform>().sizeDelta;
            // The level list is tested as a strip against the left screen edge, 5 pixels wider
            // than the panel.
            Rect popupBox = new Rect(0, (Screen.height - popupSize.y) / 2, popupSize.x + 5, popupSize.y);
            if (popupBox.Contains(mousePosition))
            {
                inPopupArea = true;
                inListArea = true;
                if ((lastX >= 0 && lastX < width && lastY >= 0 && lastY < height) || inPopupArea && lastX != -1 && lastY != -1)
                {    // Turn off previous hover
                    gridColorB[lastX, lastY].SetActive(false);
                }
                allowCameraControl = true;
            }
        }

        // Level list scroll
        if (Input.GetAxis("Mouse ScrollWheel") != 0 && inListArea && !inLevelObjectivesArea && !inHighscoreArea)
        {
            levelListScrollBar.value = Mathf.Clamp(levelListScrollBar.value - Input.GetAxis("Mouse ScrollWheel") / 2, 0, 1);
        }

        // Slides the content by the overflow times the scrollbar value. With 340 units of content
        // in a 200-unit mask, a value of 0.5 moves it up 70, and 1 shows the bottom.
        if (levelListScrollBar.gameObject.activeSelf)
        {
            float outerHeight = levelListMask.GetComponent<RectTransform>().sizeDelta.y;
            float innerHeight = levelListContainer.GetComponent<RectTransform>().sizeDelta.y;

            float deltaHeight = innerHeight - outerHeight;

            levelListContainer.GetComponent<RectTransform>().anchoredPosition = new Vector3(0, deltaHeight * levelListScrollBar.value, 0);
        }

        // Highscore scroll
        if (Input.GetAxis("Mouse ScrollWheel") != 0 && inHighscoreArea)
        {
            highscoreScrollBar.value = Mathf.Clamp(highscoreScrollBar.value - Input.GetAxis("Mouse ScrollWheel") / 2, 0, 1);
        }

        if (highscoreScrollBar.gameObject.activeSelf)
        {
            float outerHeight = highscoreMask.GetComponent<RectTransform>().sizeDelta.y;
            float innerHeight = highscoreContainer.GetComponent<RectTransform>().sizeDelta.y;

            float deltaHeight = innerHeight - outerHeight;

            highscoreContainer.GetComponent<RectTransform>().anchoredPosition = new Vector3(0, deltaHeight * highscoreScrollBar.value, 0);
        }

        // Level Objectives Scroll
        if (Input.GetAxis("Mouse ScrollWheel") != 0 && inLevelObjectivesArea && !inHighscoreArea)
        {
            levelObjectivesScrollBar.value = Mathf.Clamp(levelObjectivesScrollBar.value - Input.GetAxis("Mouse ScrollWheel") / 2, 0, 1);
        }

        if (levelObjectivesScrollBar.gameObject.activeSelf)
        {
            float outerHeight = levelObjectivesMask.GetComponent<RectTransform>().sizeDelta.y;
            float innerHeight = levelObjectivesContainer.GetComponent<RectTransform>().sizeDelta.y;
            
            float deltaHeight = innerHeight - outerHeight;

            levelObjectivesContainer.GetComponent<RectTransform>().anchoredPosition = new Vector3(0, deltaHeight * levelObjectivesScrollBar.value, 0);
        }

        cameraChanged = false;
        zoomChanged = false;
        positionChanged = false;

        // Camera panning controls
        float posX = Input.mousePosition.x;
        float posY = Input.mousePosition.y;
        float horizontal = Input.GetAxis("Horizontal");
        float vertical = Input.GetAxis("Vertical");
        bool searchPanel = false;

        // While typing in the search box, arrow keys do not pan and the Z and C keys do not zoom.
        if (levelListSearch.isFocused)
        {
            horizontal = 0f;
            vertical = 0f;
            searchPanel = true;
        }

        // Check for mouse positon at side of screen
        if (persistData.panScreenEdge)
        {
            if (posX >= 0 && posX < 10)
            {
                horizontal = -(1f - posX / 10f);
            }
            if (posX > Screen.width - 10 && posX <= Screen.width)
            {
                horizontal = 1f - (Screen.width - posX) / 10f;
            }
            if (posY >= 0 && posY < 10)
            {
                vertical = -(1f - posY / 10f);
            }
            if (posY > Screen.height - 10 && posY <= Screen.height)
            {
                vertical = 1f - (Screen.height - posY) / 10f;
            }
        }
        if (horizontal != 0 || vertical != 0)
        {
            // Scaling by zoom keeps the on-screen pan speed roughly steady at any zoom. Dividing
            // by timeScale removes the game's time scaling from deltaTime.
            cameraX += horizontal * panSpeed * zoom * Time.deltaTime / Time.timeScale;
            cameraY += vertical * panSpeed * zoom * Time.deltaTime / Time.timeScale;
            positionChanged = true;
            cameraChanged = true;
            UpdateCameraPosition();
        }

        // Zoom camera in by mouse wheel
        if ((Input.GetAxis("Mouse ScrollWheel") > 0 && !allowCameraControl) || (Input.GetKeyDown(KeyCode.Z) && !searchPanel))
        {
            if (zoom > minZoom && screenBounds.Contains(Input.mousePosition))
            {
                // Get parameters before change
                Vector3 startOffset = Camera.main.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, zoom));

                // Each step is 10%, floored at minZoom. For example, 675 becomes 607.5.
                zoom *= 0.9f;
                if (zoom < minZoom)
                {
                    zoom = minZoom;
                }

                UpdateCameraZoom();

                // Adjust to keep mouse position in same spot
                Vector3 changeOffset = startOffset - Camera.main.transform.position;
                cameraX += changeOffset.x * (1 - zoom / lastZoom);
                cameraY += changeOffset.y * (1 - zoom / lastZoom);

                zoomChanged = true;
                cameraChanged = true;

                UpdateCameraPosition();
            }
        }

        // Zoom camera out of mouse wheel
        if (Input.GetAxis("Mouse ScrollWheel") < 0 && !allowCameraControl || (Input.GetKeyDown(KeyCode.C) && !searchPanel))
        {
            // Zooming out divides by 0.9, about 11% per step, capped at maxZoom. Here the fraction
            // is negative, so the camera moves away from the cursor point.
            if (zoom != maxZoom && screenBounds.Contains(Input.mousePosition))
            {
                // Get parameters before change
                Vector3 startOffset = Camera.main.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, zoom));

                zoom /= 0.9f;
                if (zoom > maxZoom)
                {
                    zoom = maxZoom;
                }

                UpdateCameraZoom();

                // Adjust to keep mouse position in same spot
                Vector3 changeOffset = startOffset - Camera.main.transform.position;
                cameraX += changeOffset.x * (1 - zoom / lastZoom);
                cameraY += changeOffset.y * (1 - zoom / lastZoom);

                zoomChanged = true;
                cameraChanged = true;

                UpdateCameraPosition();
            }
        }

        // Camera target if selecting a level
        if (targeting)
        {
            targetTime -= Time.deltaTime;
            if (targetTime <= 0)
            {
                targeting = false;
                cameraX = targetX;
                cameraY = targetY;
                zoom = targetZoom;
            }
            else
            {
                cameraX -= (cameraX - targetX) * (Time.deltaTime) / (targetTime + Time.deltaTime);
                cameraY -= (cameraY - targetY) * (Time.deltaTime) / (targetTime + Time.deltaTime);
                zoom -= (zoom - targetZoom) * (Time.deltaTime) / (targetTime + Time.deltaTime);
            }
            zoomChanged = true;
            positionChanged = true;
            cameraChanged = true;

            UpdateCameraPosition();
            UpdateCameraZoom();
        }

        // Recorded after every zoom change in this frame, so the next frame's zoom ratio compares
        // against the value actually shown.
        lastZoom = zoom;

        // Check box user is hovering
        Vector2 mousePos = Input.mousePosition;
        int hoverX = -1;
        int hoverY = -1;
        float smallestDiff = 9999;
        for (int x = 0; x < width; x++)
        {
            for (int y = 0; y < height; y++)
            {
                if (gridActive[x, y])
                {
                    Vector2 objPos = Camera.main.WorldToScreenPoint(gridColorA[x, y].transform.position);
                    Vector2 objEdgePos = Camera.main.WorldToScreenPoint(gridColorA[x, y].transform.position - new Vector3(boxWidth / 2, 0, 0));
                    float objSize = (objPos - objEdgePos).x;
                    float diff = Vector2.Distance(objPos, mousePos);
                    if (diff < objSize && diff < smallestDiff && gridActive[x, y])
                    {
                        smallestDiff = diff;
                        hoverX = x;
                        hoverY = y;
                    }
                }
            }
        }

        // Hover state only updates when the cursor is off every panel. A sound plays when the
        // hovered cell changes to a valid cell.
        if (!inPopupArea)
        {
            // Display level info if hovering
            if (hoverX >= 0 && hoverX < width && hoverY >= 0 && hoverY < height && !inPopupArea)
            {
                if (lastX != hoverX || lastY != hoverY)
                {
                    persistData.PlayEffectMenuShow(0.2f);
                }
            }

            // check if mouse is on grid square, show highlight
            if ((lastX >= 0 && lastX < width && lastY >= 0 && lastY < height) || inPopupArea)
            {
                // The old highlight is switched off before lastX and lastY are overwritten.
                // Otherwise it would stay lit.
                gridColorB[lastX, lastY].SetActive(false);
            }
            lastX = hoverX;
            lastY = hoverY;
            if (hoverX >= 0 && hoverX < width && hoverY >= 0 && hoverY < height && !inPopupArea)
            {
                gridColorB[hoverX, hoverY].SetActive(true);
            }
        }

        // Show popup if pressing on a level
        if (Input.GetMouseButtonDown(0) && hoverX != -1 && hoverY != -1 && !inPopupArea && !ignoreInput && mode == string.Empty)
        {
            ShowLevelPopup();
            persistData.PlayEffectMenuShow(1f);
        }

        // Show hovering if popup
        if (levelPopup.activeSelf)
        {
            gridColorB[levelShownX, levelShownY].SetActive(true);
        }

        // Get mouse position and find objects that may be at the location, resolve to the nearest one
        Vector3 worldPoint = Input.mousePosition;
        // Using the folder's z as depth makes ScreenToWorldPoint land on the map plane, so drag
        // distances match map distances.
        worldPoint.z = objectsFolder.transform.localPosition.z;		//the distance the *object* is from the camera

        // Rightclick - begin drag
        if (Input.GetMouseButtonDown(1))
        {
            rightClickLastCoords = Camera.main.ScreenToWorldPoint(worldPoint);
        }

        // The map is dragged by the cursor's world movement times 1.25. The reference point only
        // advances when drag panning is enabled in settings.
        if (Input.GetMouseButton(1))
        {
            Vector3 newWorldPoint = Camera.main.ScreenToWorldPoint(worldPoint);
            if (newWorldPoint != rightClickLastCoords)
            {
                if (persistData.panRightClickDrag)
                {
                    cameraX += (rightClickLastCoords.x - newWorldPoint.x) * 1.25f;
                    cameraY += (rightClickLastCoords.y - newWorldPoint.y) * 1.25f;
                    UpdateCameraPosition();
                    rightClickLastCoords = newWorldPoint;
                }
            }
        }

        // Close open panels
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (highscorePanel.activeSelf)
            {
                CloseHighScores();
            }
            else
            {
                if (levelShownX != -1 && levelShownY != -1)
                {
                    gridColorB[levelShownX, levelShownY].SetActive(false);
                }
                CloseLevelPopup();
                mode = string.Empty;
                verificationPanel.SetActive(false);
            }
        }

        // An alert only stays visible while mode is non-empty. Otherwise it is cleared on the next
        // frame.
        if (mode == string.Empty)
        {
            alertText.text = string.Empty;
            alertText.gameObject.SetActive(false);
        }
        ignoreInput = false;
    }

    // Update camera position
    public void UpdateCameraPosition()
    {
        cameraX = Mathf.Clamp(cameraX, 0, sizeX);
        cameraY = Mathf.Clamp(cameraY, 0, sizeY);
        objectsFolder.transform.localPosition = new Vector3(-cameraX, -cameraY, zoom);
        screenBounds = new Rect(0f, 0f, Screen.width, Screen.height);
    }

    // Update camera zoom
    public void UpdateCameraZoom()
    {
        objectsFolder.transform.localPosition = new Vector3(-cameraX, -cameraY, zoom);
        screenBounds = new Rect(0f, 0f, Screen.width, Screen.height);
    }

    /// <summary>
    /// Spawns an effect prefab and hands it persistData. A volume of 0 or less keeps the prefab's
    /// own soundScale. DontDestroyOnLoad lets the sound finish across a scene change.
    /// </summary>
    void InstantiateEffect(GameObject effect, float volume)
    {
        effect = Instantiate(effect);
        effect.GetComponent<SoundEffect>().persistData = persistData;
        if (volume > 0)
        {
            effect.GetComponent<SoundEffect>().soundScale = volume;
        }
        DontDestroyOnLoad(effect.transform.gameObject);
    }

    /// <summary>
    /// Hides the popup and its selection highlight. ignoreInput stops the closing click from
    /// reopening a level under it.
    /// </summary>
    public void CloseLevelPopup()
    {
        if (levelShownX != -1 && levelShownY != -1)
        {
            gridColorB[levelShownX, levelShownY].SetActive(false);
        }
        levelPopup.gameObject.SetActive(false);
        verificationPanel.SetActive(false);
        ignoreInput = true;
        mode = string.Empty;
    }

    /// <summary>
    /// Opens the popup for the level in cell (lastX, lastY), so callers must set those to valid
    /// grid indices first. It does nothing for a cell without a level, apart from hiding the
    /// previous selection highlight. It records the shown level, fills the statistics, rebuilds the
    /// map preview and objectives text and resets the objectives scrollbar.
    /// </summary>
    public void ShowLevelPopup()
    {
        if (levelShownX != -1 && levelShownY != -1)
        {
            gridColorB[levelShownX, levelShownY].SetActive(false);
        }
        if (gridColor[lastX, lastY] == 1 ||
            gridColor[lastX, lastY] == 2 ||
			gridColor[lastX, lastY] == 3 ||
            gridColor[lastX, lastY] == 4 ||
            gridColor[lastX, lastY] == 5)
        {
            levelShownX = lastX;
            levelShownY = lastY;
            levelShown = gridLevel[lastX, lastY];

            int selectedMap = levelShown;

            levelPopup.gameObject.SetActive(true);
            levelNameText.text = levelName[selectedMap];
			// A level not yet downloaded shows the download button; a downloaded one shows the
			// battle button instead.
			levelButtonDownload.gameObject.SetActive(!levelDownloaded[selectedMap]);
			levelButtonBattle.gameObject.SetActive(levelDownloaded[selectedMap]);

			levelBestTimeLabelText.text = levelBestTime[selectedMap] > 0 ? persistData.GetTimeDisplay(levelBestTime[selectedMap], "Small") : string.Empty;
			levelAvgTimeText.text = levelAvgScore[selectedMap] > 0 ? persistData.GetTimeDisplay(levelAvgScore[selectedMap], "Small") : string.Empty;
			// Rounded to one decimal place. For example, 3.46 becomes 3.5.
			levelAvgRatingText.text = levelAvgRating[selectedMap] > 0 ? (Mathf.Round(levelAvgRating[selectedMap] * 10) / 10).ToString() : string.Empty;
            levelRatingsText.text = levelRatings[selectedMap].ToString();
            levelMyRatingText.value = levelRating[selectedMap];
			levelDownloadsText.text = levelDownloads[selectedMap].ToString();
			
            // Destroy old stars and lanes
            GameObject[] starsLast = GameObject.FindGameObjectsWithTag("StarMapPreview");
            foreach (GameObject star in starsLast)
            {
                Destroy(star);
            }
            GameObject[] togglesLast = GameObject.FindGameObjectsWithTag("ObjectiveToggle");
            foreach (GameObject toggle in togglesLast)
            {
                Destroy(toggle);
            }

            // Fits the larger map side to the preview width and centres the shorter side. For a
            // 200-unit preview and a 200x100 map, offsetX is 0 and offsetY is 0.25*200 = 50.
            RectTransform levelMapRect = levelMap.GetComponent<RectTransform>();
            float maxSize = levelMapRect.sizeDelta.x;
            float dataW = levelW[selectedMap];
            float dataH = levelH[selectedMap];
            float dataSize = Mathf.Max(dataW, dataH);
            float offsetX = (1f - dataW / dataSize) / 2 * maxSize;
            float offsetY = (1f - dataH / dataSize) / 2 * maxSize;
            // Create lanes
            foreach (Vector2 lane in levelLanes[selectedMap])
            {
                GameObject newLane = Instantiate(mapLanePreviewPrefab);
                RectTransform newLaneRect = newLane.GetComponent<RectTransform>();
                // The object is parented to the map rect to place it in preview space, then moved
                // under the popup. SetParent keeps the world position by default, so it stays
                // where it was placed.
                newLaneRect.SetParent(levelMapRect);

                Vector2 pos1 = levelStars[selectedMap][(int)lane.x];
                pos1.x = pos1.x / dataSize * maxSize + offsetX;
                pos1.y = pos1.y / dataSize * maxSize + offsetY;
                Vector2 pos2 = levelStars[selectedMap][(int)lane.y];
                pos2.x = pos2.x / dataSize * maxSize + offsetX;
                pos2.y = pos2.y / dataSize * maxSize + offsetY;

                newLaneRect.localPosition = (pos1 + pos2) / 2;
                newLaneRect.SetParent(levelPopup.GetComponent<RectTransform>());

                // The lane sits at the midpoint of its two stars and turns by the slope angle. For
                // a vertical lane the division gives an infinite slope, and Atan returns 90
                // degrees.
                float rotation = Mathf.Rad2Deg * Mathf.Atan((pos1.y - pos2.y) / (pos1.x - pos2.x));
                newLaneRect.localScale = new Vector3(Vector3.Distance(pos1, pos2) / 4, 4, 1);
                newLaneRect.Rotate(new Vector3(0, 0, rotation));
            }

            // Create stars
            foreach (Vector3 star in levelStars[selectedMap])
            {
                GameObject newStar = Instantiate(mapStarPreviewPrefab);
                RectTransform newStarRect = newStar.GetComponent<RectTransform>();
                newStarRect.SetParent(levelMapRect);
                newStarRect.localPosition = new Vector3(star.x / dataSize * maxSize + offsetX, star.y / dataSize * maxSize + offsetY, 0);
                newStarRect.SetParent(levelPopup.GetComponent<RectTransform>());

                // The star's z value selects its colour from the level's colour list.
                newStar.GetComponent<Image>().color = levelColor[selectedMap][(int)star.z];
            }
            
            levelObjectivesText.text = "<color=white>Author</color>\n" + levelAuthor[selectedMap] + "\n\n\n" + "<color=white>Objectives</color>";
            foreach (string objective in levelObj[selectedMap])
            {
                // Objectives equal to the placeholder text are left out of the list.
                if (string.Compare(objective, "#Description not available#") != 0)
                {
                    levelObjectivesText.text += "\n" + objective;
                }
            }
            levelObjectivesText.text += "\n\n\n" + "<color=white>Map Description</color>\n" + levelDescription[selectedMap];

            // Setup scroll bar
            float outerHeight = levelObjectivesMask.GetComponent<RectTransform>().sizeDelta.y;
            float innerHeight = levelObjectivesContainer.GetComponent<RectTransform>().sizeDelta.y;

            // The scrollbar size is the visible fraction of the content. When everything fits, the
            // size clamps to 1 and the scrollbar is hidden.
            levelObjectivesScrollBar.size = Mathf.Clamp(outerHeight / innerHeight, 0, 1);
            levelObjectivesScrollBar.value = 0;

            levelObjectivesContainer.GetComponent<RectTransform>().anchoredPosition = new Vector3(0, 0, 0);
            levelObjectivesScrollBar.gameObject.SetActive(!(levelObjectivesScrollBar.size == 1));

            verificationPanel.SetActive(false);
        }
    }

    /// <summary>
    /// Passes the shown level's ID and name to persistData, marked as a shared level that is not
    /// being edited, then loads the Level scene. CreateMap later uses saveName to recognise the
    /// return.
    /// </summary>
    public void LoadFile(bool edit = false)
    {
        persistData.level = levelID[levelShown];
        persistData.saveName = levelName[levelShown];
        persistData.levelType = "Shared";
        persistData.levelEdit = false;
        SceneManager.LoadScene("Level");
    }

    /// <summary>
    /// Update clears the alert on the next frame unless mode is non-empty.
    /// </summary>
    public void AddAlert(string text, Color color)
    {
        alertText.text = text;
        alertText.gameObject.SetActive(true);
        alertText.color = color;
    }

    // Set cell color
    public void SetGridColor(int x, int y, int color)
    {
        gridColor[x, y] = color;
        if (gridColorA[x, y] != null)
        {
            Destroy(gridColorA[x, y]);
        }
        if (gridColorB[x, y] != null)
        {
            Destroy(gridColorB[x, y]);
        }

        gridColorA[x, y] = Instantiate(mapBoxColor[gridColor[x, y]]);
        gridColorA[x, y].transform.SetParent(objectsFolder.transform);
        gridColorA[x, y].transform.localPosition = gridCoords[x, y];

        gridColorB[x, y] = Instantiate(mapBoxColor[gridColor[x, y]]);
        gridColorB[x, y].transform.SetParent(objectsFolder.transform);
        gridColorB[x, y].transform.localPosition = gridCoords[x, y];
        gridColorB[x, y].SetActive(false);
    }

    // Show custom verification popup box
    public void ShowVerification(string type, string text, string yesText, string noText)
    {
        verificationType = type;
        verificationPanel.SetActive(true);
        verificationText.text = text;
        verificationYes.text = yesText;
        verificationNo.text = noText;
        verificationNo.transform.parent.gameObject.SetActive(noText != string.Empty); 
       	verificationYes.transform.parent.gameObject.SetActive(yesText != string.Empty);   
    }

    // Assign response to verification box
    public void SetVerification(string response)
    {
        verificationPanel.SetActive(false);
        ignoreInput = true;
    }                            

    // Create list of available levels
    public void UpdateLevelList()
    {
        levelListPanel.SetActive(true);
        Transform[] children = levelListContainer.GetComponentsInChildren<Transform>();
        // GetComponentsInChildren also returns the container's own transform. The name check keeps
        // the object called ContentContainer and destroys everything else.
        foreach (Transform child in children)
        {
            if (child.gameObject.name != "ContentContainer")
            {
                Destroy(child.gameObject);
            }
        }
        List<string> sortedName = new List<string>();
        for (int i = 0; i < levelName.Count; i++)
        {
            if (levelListSearch.text == string.Empty)
            {
                sortedName.Add(levelName[i]);
            }
            else
            {
                if (levelName[i].ToLower().Contains(levelListSearch.text.ToLower()))
                {
                    sortedName.Add(levelName[i]);
                }
            }
        }
        sortedName.Sort();
        for (int i = 0; i < sortedName.Count; i++)
        {
            GameObject newLevelSelect = Instantiate(levelButtonPrefab);
            newLevelSelect.transform.SetParent(levelListContainer.transform);
            newLevelSelect.transform.localPosition = new Vector3(-3, -i * 17, 0);
            LevelButton levelButton = newLevelSelect.GetComponent<LevelButton>();
            // Each button gets a reference back to this menu.
            levelButton.menuSharedMaps = this;
            levelButton.textName.text = sortedName[i];
        }

        // Scrollbar setup
        levelListContainer.GetComponent<RectTransform>().sizeDelta = new Vector2(0, sortedName.Count * 17);

        // Setup scroll bar
        float outerHeight = levelListMask.GetComponent<RectTransform>().sizeDelta.y;
        float innerHeight = levelListContainer.GetComponent<RectTransform>().sizeDelta.y;

        levelListScrollBar.size = Mathf.Clamp(outerHeight / innerHeight, 0, 1);

        levelListContainer.GetComponent<RectTransform>().anchoredPosition = new Vector3(0, 0, 0);
        levelListScrollBar.gameObject.SetActive(!(levelListScrollBar.size == 1));
    }

    // Show on map
    public void ShowFile(string name)
    {
        int index = levelName.IndexOf(name);
        SetCameraTarget(gridColorA[levelX[index], levelY[index]].transform.localPosition.x, gridColorA[levelX[index], levelY[index]].transform.localPosition.y, 300f, 0.5f);
    }

    // Camera target
    public void SetCameraTarget(float x, float y, float z, float time)
    {
        print("Show " + x + "/" + y);
        targetX = x;
        targetY = y;
        targetZoom = z;
        targetTime = time * Time.timeScale;
        targeting = true;
    }

	// Download map
	public void DownloadMap()
	{
		ShowVerification("Notice", "Downloading map. Please wait...", string.Empty, "Cancel");
		StartCoroutine(GetMap());
	}
	
	// Get map file from server
	public IEnumerator GetMap()
	{
        int level = levelShown;
		string url = "http://levels.example/BFO2/API/GetMap.php";
		WWWForm form = new WWWForm();
		form.AddField("Key", "API_KEY_PLACEHOLDER");
		form.AddField("MapID", levelID[level]);
		form.AddField("Author", persistData.playerName);
		form.AddField("AuthorKey", persistData.gameKeyShort);
		
		WWW w = new WWW(url, form);
		yield return w;
		if (level == levelShown && levelPopup.activeSelf)
		{
			if (w.error != null || w.text.StartsWith("Error:"))
			{
				ShowVerification("Notice", w.error ?? w.text, "Ok", string.Empty);
				Debug.Log(w.error ?? w.text);
			}
			else
			{
				string levelsFolder = FileManager.GetFolderSharedLevels();
				// The file name comes from server data, so the built path is checked to stay
				// inside the levels folder before anything is written.
				string levelPath = FileManager.BuildLevelFilePath(levelsFolder, levelFile[level]);
				if (!IsPathInFolder(levelsFolder, levelPath))
				{
					ShowVerification("Notice", "Error: Could not save map", "Ok", string.Empty);
					Debug.Log("Invalid level file name: " + levelFile[level]);
				}
				else
				{
					file = levelPath;
					File.WriteAllText(file, w.text);
                
	                // Marks the level as downloaded, raises the local download count, recolours
	                // the cell to code 2 and reopens the popup so the battle button replaces the
	                // download button.
	                levelDownloaded[level] = true;
	                levelDownloads[level] ++;
					verificationPanel.SetActive(false);

	                SetGridColor(levelX[level], levelY[level], 2);
					ShowLevelPopup();
				}
			}
		}
	}

	// Check that a path resolves to a location inside the given folder
	private static bool IsPathInFolder(string folder, string path)
	{
		string baseFull = Path.GetFullPath(string.IsNullOrEmpty(folder) ? "." : folder);
		if (!baseFull.EndsWith(Path.DirectorySeparatorChar.ToString()) && !baseFull.EndsWith(Path.AltDirectorySeparatorChar.ToString()))
		{
			baseFull += Path.DirectorySeparatorChar;
		}
		string pathFull = Path.GetFullPath(path);
		return pathFull.StartsWith(baseFull, StringComparison.Ordinal);
	}
	
	// Close victory
	public void CloseVictory()
	{
		victoryPanel.gameObject.SetActive(false);
		verificationPanel.SetActive(false);
		persistData.editorBestTime = -1f;
		ignoreInput = true;
		mode = string.Empty;
	}
	
	// victory - Submit score to server
	public void VictorySubmit()
	{
		ShowVerification("Notice", "Submitting score. Please wait...", string.Empty, "Cancel");
		StartCoroutine(SubmitScore(persistData.editorBestTime));
	}
	
	// Submit score to server
	public IEnumerator SubmitScore(float score)
	{
        int level = levelShown;
		string url = "http://levels.example/BFO2/API/SubmitScore.php";
		WWWForm form = new WWWForm();
		form.AddField("Key", "API_KEY_PLACEHOLDER");
		form.AddField("MapID", levelID[level]);
		form.AddField("Author", persistData.playerName);
		form.AddField("AuthorKey", persistData.gameKeyShort);
		form.AddField("Score", score.ToString());

		WWW w = new WWW(url, form);
		yield return w;
        
		if (w.error != null || w.text.StartsWith("Error:"))
		{
			ShowVerification("Notice", "Error: Could not submit score", "Ok", string.Empty);
			Debug.Log(w.text);
		}
		else
		{
            float averageScore = -1f;
            // TryParse writes 0 on failure, replacing the -1 start value. Either way the > 0 test
            // leaves the old average in place.
            float.TryParse(w.text.Replace("Success: ", string.Empty), out averageScore);
            if (averageScore > 0f)
            {
                levelAvgScore[level] = averageScore;
                levelAvgTimeText.text = levelAvgScore[level] > 0 ? persistData.GetTimeDisplay(levelAvgScore[level], "Small") : string.Empty;
            }
			CloseVictory();
			ShowVerification("Notice", "Score has been submitted", "Ok", string.Empty);
		}
	}

    // Save progress for all maps
    public void GenerateProgressFile()
    {
        string file = FileManager.GetFileSharedProgress();

        XmlDocument doc = new XmlDocument();
        XmlDeclaration declaration = doc.CreateXmlDeclaration("1.0", "UTF-8", null);
        XmlElement root = doc.DocumentElement;
        // The document is still empty, so DocumentElement is null and the declaration is added as
        // its first node.
        doc.InsertBefore(declaration, root);

        string empty = string.Empty;

        XmlElement elementData = doc.CreateElement(empty, "Data", empty);
        doc.AppendChild(elementData);

        for (int i = 0; i < levelName.Count; i++ )
        {
            if (levelBestTime[i] > 0 || levelRating[i] > 0)
            {
                XmlElement elementLevel = doc.CreateElement("Level");
                elementLevel.SetAttribute("Name", levelName[i].ToString());
                elementLevel.SetAttribute("BestTime", levelBestTime[i].ToString());
                elementLevel.SetAttribute("Rating", levelRating[i].ToString());
                elementData.AppendChild(elementLevel);
            }
        }

        doc.Save(file);
    }
	
	// Submit Rating to server
	public void RatingSubmit()
	{
		ShowVerification("Notice", "Submitting rating. Please wait...", string.Empty, "Cancel");
        if (levelMyRatingText.value > 0 && levelRating[levelShown] == 0)
        {
            levelRatings[levelShown] ++;
        }
        else if (levelRating[levelShown] > 0 && levelMyRatingText.value == 0)
        {
            levelRatings[levelShown] --;
        }
        levelRatingsText.text = levelRatings[levelShown].ToString();

        levelRating[levelShown] = levelMyRatingText.value;
        GenerateProgressFile();
		StartCoroutine(SubmitRating(levelMyRatingText.value));
	}
	
	// Submit rating to server
	public IEnumerator SubmitRating(float rating)
	{
        int level = levelShown;
		string url = "http://levels.example/BFO2/API/SubmitRating.php";
		WWWForm form = new WWWForm();
		form.AddField("Key", "API_KEY_PLACEHOLDER");
		form.AddField("MapID", levelID[level]);
		form.AddField("Author", persistData.playerName);
		form.AddField("AuthorKey", persistData.gameKeyShort);
		form.AddField("Rating", rating.ToString());

		WWW w = new WWW(url, form);
		yield return w;
        
		if (w.error != null || w.text.StartsWith("Error:"))
		{
			ShowVerification("Notice", "Error: Could not submit rating", "Ok", string.Empty);
			Debug.Log(w.text);
		}
		else
		{
            float averageRating = -1f;
            float.TryParse(w.text.Replace("Success: ", string.Empty), out averageRating);
            if (averageRating > -1f)
            {
                levelAvgRating[level] = averageRating;
                levelAvgRatingText.text = levelAvgRating[level] > 0 ? (Mathf.Round(levelAvgRating[level] * 10) / 10).ToString() : string.Empty;
			}
			verificationPanel.SetActive(false);
		}
	}
	
	// Show high scores
	public void ShowHighScore()
	{
        persistData.PlayEffectMenuShow(1f);
		highscorePanel.SetActive(true);
		highscoreRank.text = string.Empty;
		highscorePlayer.text = string.Empty;
		highscoreScore.text = string.Empty;
		StartCoroutine(GetHighScores());
	}
	
	// Get high scores from server
	public IEnumerator GetHighScores()
	{
        int level = levelShown;
		string url = "http://levels.example/BFO2/API/GetScores.php";
		WWWForm form = new WWWForm();
		form.AddField("Key", "API_KEY_PLACEHOLDER");
		form.AddField("MapID", levelID[level]);
		
		WWW w = new WWW(url, form);
		yield return w;
		if (w.error != null || w.text.StartsWith("Error:"))
		{
			ShowVerification("Notice", "Error: Could not get high scores", "Ok", string.Empty);
			Debug.Log(w.text);
		}
		else
		{
            XmlDocument doc = new XmlDocument();
            // As in LoadData, external DTDs and entities are not resolved while loading.
            doc.XmlResolver = null;
			doc.LoadXml(w.text);

			XmlNodeList nodeScores = doc.SelectNodes("/Data/S");
			int scores = 0;
			foreach (XmlNode n in nodeScores)
			{
				scores ++;
				highscoreRank.text += scores.ToString() + "\n";
				highscorePlayer.text += n.Attributes["P"].Value  + "\n";
				highscoreScore.text += persistData.GetTimeDisplay(float.Parse(n.Attributes["T"].Value), "Small") + "\n";
			}
            highscoreContainer.GetComponent<RectTransform>().sizeDelta = new Vector2(0, scores * 10.1f);

            // Setup scroll bar
            float outerHeight = highscoreMask.GetComponent<RectTransform>().sizeDelta.y;
            float innerHeight = highscoreContainer.GetComponent<RectTransform>().sizeDelta.y;

            highscoreScrollBar.size = Mathf.Clamp(outerHeight / innerHeight, 0, 1);

            highscoreContainer.GetComponent<RectTransform>().anchoredPosition = new Vector3(0, 0, 0);
            highscoreScrollBar.gameObject.SetActive(!(highscoreScrollBar.size == 1));
		}
	}
	
	// Close high scores
	public void CloseHighScores()
	{
		highscorePanel.SetActive(false);
		ignoreInput = true;
		mode = string.Empty;
	}
}
