/*
 * Runs a level-editor map screen in Unity. A staggered grid of cells can each hold one user-made
 * level. Initiate loads an XML index, checks it against the level files on disk, and builds the
 * grid, the star previews and the level list. Update then handles hovering, clicking, panning,
 * zooming and camera glides each frame. The popup, verification, new-map and publish handlers
 * change the shared per-level lists and grid arrays, and then call GenerateDataFile to write the
 * index back. Initiate allocates the arrays that Update reads, so it has to run first.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using System.IO;
using UnityEngine.SceneManagement;

/// <summary>
/// Per-level data sits in parallel lists that share one level number as index. Per-cell data sits
/// in [x, y] arrays, and gridLevel links each cell to a level number.
/// </summary>
public class MenuEditor : MonoBehaviour
{
	public PersistData persistData;
	public PersistData persistDataPrefab;
	public GameObject mapBoxPrefab;
	public GameObject starPrefab;

	public GameObject effectMenuClick;
	public GameObject effectMenuBeep;

	/// <summary>
	/// Camera zoom is the z of objectsFolder's local position. Zooming in lowers it toward minZoom,
	/// and zooming out raises it toward maxZoom.
	/// </summary>
	public bool cameraAtMaxZoom = true;
	public float minZoom;
	public float maxZoom;


    /// <summary>
    /// Holds zoom as it stood at the end of the previous Update. The cursor-anchored zoom compares
    /// the new zoom with it to decide how far to shift the camera.
    /// </summary>
    public float lastZoom;
    public float zoom;
    public float panSpeed;
    /// <summary>
    /// cameraX and cameraY are the map point the view is moved to. UpdateCameraPosition keeps them
    /// within 0..sizeX and 0..sizeY.
    /// </summary>
    public float cameraX;
    public float cameraY;
    public float cameraZ;
    /// <summary>
    /// Extent of the grid in map units, set once in Initiate from width, height and the box size.
    /// </summary>
    public float sizeX;
    public float sizeY;
    /// <summary>
    /// These three flags are cleared at the start of every Update. They are set again when that
    /// frame pans, zooms or glides.
    /// </summary>
    public bool cameraChanged;
    public bool zoomChanged;
    public bool positionChanged;
	public Rect screenBounds;
	/// <summary>
	/// Map-space point under the cursor during a right-drag. Each frame moves the camera by the
	/// difference from it.
	/// </summary>
	public Vector3 rightClickLastCoords;

	// Targeting
	public float targetX;
	/// <summary>
	/// Goal of the camera glide that SetCameraTarget starts and Update advances. targetTime is what
	/// remains of the glide, in scaled time.
	/// </summary>
	public float targetY;
	public float targetZoom;
	public float targetTime;
	public bool targeting;

	/// <summary>
	/// Grid size in cells, 9 by 6 unless set otherwise before Initiate runs.
	/// </summary>
	public int width = 9;
	public int height = 6;
	public float boxHeight = 80f;
	public float boxWidth = 100f;
	public GameObject[,] mapBox;
	/// <summary>
	/// Cell prefabs indexed by the color code stored in gridColor.
	/// </summary>
	public GameObject[] mapBoxColor = new GameObject[4];
	public int levels;
	/// <summary>
	/// Holds the level number in each cell, or -1 when the cell is empty.
	/// </summary>
	public int[,] gridLevel;
	/// <summary>
	/// Color code per cell: 0 empty, 3 finalized, 4 not finalized, 5 published. ShowLevelPopup also
	/// treats 2 as a level cell.
	/// </summary>
	public int[,] gridColor;
	public Vector3[,] gridCoords;
	/// <summary>
	/// False for the top cell of every shifted column. Those cells get no objects, so code that
	/// reads gridColorA or mapBox checks this first.
	/// </summary>
	public bool[,] gridActive;
	/// <summary>
	/// gridColorA holds the visible cell objects. gridColorB holds a hidden copy that is switched
	/// on to highlight the hovered or selected cell.
	/// </summary>
	public GameObject[,] gridColorA;
	public GameObject[,] gridColorB;
	/// <summary>
	/// Star preview objects drawn inside each cell, kept so Move, Copy and Delete can move or
	/// remove them.
	/// </summary>
	public List<GameObject>[,] gridStars;

	public GameObject objectsFolder;
	
	public GameObject levelPopup;
	public Text levelNameText;
	public RectTransform levelNameHeader;
	public GameObject levelMap;
	public RectTransform levelObjectives;
	public Text levelBestTimeLabel;
	public GameObject mapStarPreviewPrefab;
	public GameObject mapLanePreviewPrefab;
	public GameObject objectiveTogglePrefab;
	public RectTransform levelButtonsUnfinished;
	public RectTransform levelButtonsFinished;

	/// <summary>
	/// Cell under the cursor on the previous frame, or -1 when there is none. ShowLevelPopup reads
	/// it to pick the clicked cell.
	/// </summary>
	public int lastX = -1;
	public int lastY = -1;

	public int levelShownX = -1;
	public int levelShownY = -1;
	/// <summary>
	/// Level number that the open popup acts on. It is -2 while the new-map panel is open for an
	/// empty cell.
	/// </summary>
	public int levelShown = -1;
	public List<int> levelX = new List<int>();
	public List<int> levelY = new List<int>();
	public List<float> levelW = new List<float>();
	public List<float> levelH = new List<float>();
	public List<float> levelBestTime = new List<float>();
	public List<bool> levelFinalized = new List<bool>();
	public List<bool> levelPublished = new List<bool>();
	public List<List<Vector3>> levelStars = new List<List<Vector3>>();
	public List<List<Vector2>> levelLanes = new List<List<Vector2>>();
	public List<List<string>> levelObj = new List<List<string>>();
	public List<List<Color>> levelColor = new List<List<Color>>();
	public List<string> levelName = new List<string>();
	public List<string> levelLastUpdate = new List<string>();
	/// <summary>
	/// True only for entries backed by a level file on disk. Invalid entries keep their index so
	/// other level numbers don't shift, but the grid, the list and the data file skip them.
	/// </summary>
	public List<bool> levelValid = new List<bool>();

	public Text alertText;
	/// <summary>
	/// Empty when idle. "Move" and "Copy" wait for a grid click, "Publish" marks the publish panel,
	/// and "Error" keeps an alert shown.
	/// </summary>
	public string mode = string.Empty;
	/// <summary>
	/// UI handlers set this. Update skips the grid click while it is set and clears it at its own
	/// end, so a button press doesn't also select a cell.
	/// </summary>
	public bool ignoreInput = false;

	public GameObject verificationPanel;
	public Text verificationText;
	public InputField verificationInput;
	public Text verificationYes;
	public Text verificationNo;
	public string verificationType;

	public GameObject newMapPanel;
	public InputField mapName;
	public Text mapWidthText;
	public Text mapHeightText;
	public Slider mapWidth;
	public Slider mapHeight;
	public Toggle mapRandomlyGenerate;

	public GameObject levelListPanel;
	public InputField levelListSearch;
	public GameObject levelListContainer;
	public GameObject levelListMask;
	public GameObject levelButtonPrefab;
	public Scrollbar levelListScrollBar;

	public bool publishing = false;
	public RectTransform publishPanel;
	public InputField publishMapName;
	public InputField publishAuthor;
	public InputField publishEmail;
	public InputField publishDescription;
	public GameObject levelButtonsPublished;

	public void Initiate()
	{
		// Reuses the PersistData object that carries state between scenes, and creates one only
		// when none is tagged in the scene.
		GameObject[] checkPersistData = GameObject.FindGameObjectsWithTag("PersistData");
		if (checkPersistData.Length == 0)
		{
			persistData = Instantiate(persistDataPrefab);
		}
		else
		{
			persistData = checkPersistData[0].GetComponent<PersistData>();
		}

		// GetComponentsInChildren also returns objectsFolder itself at index 0, so the loop starts
		// at 1 to keep the folder and destroy everything under it.
		Transform[] allObjects = objectsFolder.GetComponentsInChildren<Transform>();
		for (int i = 1; i < allObjects.Length; i++)
		{
			Destroy(allObjects[i].gameObject);
		}

		// Columns overlap by a quarter of a box, so each adds 0.75 of a box width. For 9 by 6
		// cells of 100 by 80, sizeX is 675 and sizeY is 480. zoom starts at 675, and maxZoom is
		// 1350 clamped to 900.
		sizeX = width*0.75f*boxWidth;
		sizeY = height*boxHeight;
		zoom = sizeX;
		minZoom = 300;
		maxZoom = Mathf.Clamp(zoom*2f, 0, 900);
		panSpeed = 2f;
		cameraX = sizeX/2f;
		cameraY = sizeY/2f;
		lastZoom = zoom;
		UpdateCameraZoom();
		UpdateCameraPosition();

		// All grid arrays are reallocated and every cell starts empty (-1), so a repeated Initiate
		// starts from scratch.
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
				// Initiate
				gridLevel[x, y] = -1;
			}
		}
		gridStars = new List<GameObject>[width, height];

		// The parallel lists are emptied here so the index file can refill them, with each entry's
		// level number equal to its order in the file.
		levelX.Clear();
		levelY.Clear();
		levelW.Clear();
		levelH.Clear();
		levelBestTime.Clear();
		levelFinalized.Clear();
		levelPublished.Clear();
		levelStars.Clear();
		levelLanes.Clear();
		levelObj.Clear();
		levelColor.Clear();
		levelName.Clear();
		levelLastUpdate.Clear();
		levelValid.Clear();
		lastX = -1;
		lastY = -1;

		levelShownX = -1;
		levelShownY = -1;
		levelShown = -1;
		mode = string.Empty;

		// Load data file
		string pathFile = FileManager.GetFileEditorData();
		// A missing index is first written as an empty Data root, so the load below always has a
		// file to read.
		if (!File.Exists(pathFile))
		{
			CreateNewDataFile();
		}

		string folderLevels = FileManager.GetFolderEditorLevels();

		XmlDocument xmlDoc = new XmlDocument();
		xmlDoc.Load(pathFile);
		XmlNodeList levelNodes = xmlDoc.SelectNodes("/Data/Level");
		// X, Y, W, H, Finalized, Name and LastUpdate must be present. BestTime defaults to 0 and
		// Published to false when absent. Every entry starts invalid until the folder scan below
		// finds its file.
		foreach (XmlNode levelNode in levelNodes)
		{
			int level = levelX.Count;
			levelX.Add(int.Parse(levelNode.Attributes["X"].Value));
			levelY.Add(int.Parse(levelNode.Attributes["Y"].Value));
			levelW.Add(float.Parse(levelNode.Attributes["W"].Value));
			levelH.Add(float.Parse(levelNode.Attributes["H"].Value));
			// If two entries name the same cell, the later one takes it.
			gridLevel[levelX[level], levelY[level]] = level;

			levelBestTime.Add(levelNode.Attributes["BestTime"] == null ? 0 : float.Parse(levelNode.Attributes["BestTime"].Value));
			levelFinalized.Add(bool.Parse(levelNode.Attributes["Finalized"].Value));
			levelPublished.Add(levelNode.Attributes["Published"] == null ? false : bool.Parse(levelNode.Attributes["Published"].Value));
			levelName.Add(levelNode.Attributes["Name"].Value);
			levelLastUpdate.Add(levelNode.Attributes["LastUpdate"].Value);
			levelValid.Add(false);

			levelStars.Add(new List<Vector3>());
			XmlNodeList starNodes = levelNode.SelectNodes("Star");
			foreach (XmlNode starNode in starNodes)
			{
				// X and Y give the star's position in level units. P is its player index, which
				// selects the star's color from the level's color list.
				levelStars[levelStars.Count-1].Add(new Vector3(float.Parse(starNode.Attributes["X"].Value), float.Parse(starNode.Attributes["Y"].Value), float.Parse(starNode.Attributes["P"].Value)));
			}

			levelLanes.Add(new List<Vector2>());
			XmlNodeList laneNodes = levelNode.SelectNodes("Lane");
			foreach (XmlNode laneNode in laneNodes)
			{
				// S1 and S2 are indices into the same level's star list.
				levelLanes[levelLanes.Count-1].Add(new Vector2(float.Parse(laneNode.Attributes["S1"].Value), float.Parse(laneNode.Attributes["S2"].Value)));
			}

			levelObj.Add(new List<string>());
			XmlNodeList objectiveNodes = levelNode.SelectNodes("Objective");
			foreach (XmlNode objectiveNode in objectiveNodes)
			{
				levelObj[levelObj.Count-1].Add(objectiveNode.Attributes["Objective"].Value);
			}

			levelColor.Add(new List<Color>());
			XmlNodeList colorNodes = levelNode.SelectNodes("Color");
			foreach (XmlNode colorNode in colorNodes)
			{
				levelColor[levelColor.Count-1].Add(new Color(float.Parse(colorNode.Attributes["R"].Value), float.Parse(colorNode.Attributes["G"].Value), float.Parse(colorNode.Attributes["B"].Value)));
			}

		}

		
		bool dataFileModified = false;

		// Only files whose last five characters equal "." plus the extension are taken. An unknown
		// name gets a new entry, a changed write time is parsed again, and an unchanged file
		// simply validates its entry.
		foreach (string fileInLevelFolder in Directory.GetFiles(folderLevels))
		{
			if (fileInLevelFolder.Substring(fileInLevelFolder.Length-5, 5) == "."+FileManager.fileExtension)
			{
				string name = Path.GetFileNameWithoutExtension(fileInLevelFolder);
				int level = levelName.IndexOf(name);
				if (level == -1)
				{
					// gotta add a new one in here
					UpdateLevelInfo(fileInLevelFolder, name, File.GetLastWriteTime(fileInLevelFolder).ToString(), level);
					dataFileModified = true;
				}
				else if (levelLastUpdate[level] != File.GetLastWriteTime(fileInLevelFolder).ToString())
				{
					// file has changed
					UpdateLevelInfo(fileInLevelFolder, name, File.GetLastWriteTime(fileInLevelFolder).ToString(), level);
					dataFileModified = true;
				}
				else
				{
					levelValid[level] = true;
				}

			}
		}

		// Entries whose file was not found are blanked. They stay in the lists but are not written
		// back, so the next save removes them from the index.
		for (int level = 0; level < levelName.Count; level++)
		{
			if (levelValid[level] == false)
			{
				levelName[level] = string.Empty;
				levelFinalized[level] = false;
				levelPublished[level] = false;
				levelBestTime[level] = -1;
			}
		}

		// offset flips at the start of each column, so columns 0, 2, 4 sit half a box higher. Cell
		// (0,0) lands at (50, 80) and cell (1,0) at (125, 40). The top cell of the raised columns
		// is made inactive.
		bool offset = false;
		for (int gx = 0; gx < width; gx++)
		{
			offset = !offset;
			for (int gy = 0; gy < height; gy++)
			{
				gridCoords[gx, gy] = new Vector3(boxWidth*(gx*0.75f+0.5f), boxHeight*(gy+0.5f+(offset?0.5f:0f)), 1f);
				gridActive[gx, gy] = !(offset && gy == (height-1));

				gridStars[gx,gy] = new List<GameObject>();

				// Published wins over finalized. A cell that points at an invalid level is cleared
				// back to empty.
				if (gridLevel[gx, gy] == -1)
				{
					// default
					gridColor[gx, gy] = 0;
				}
				else if (!levelValid[gridLevel[gx, gy]])
				{
					gridColor[gx,gy] = 0;
					gridLevel[gx,gy] = -1;
				}
				else if ((gridLevel[gx, gy] > -1) && levelPublished[gridLevel[gx, gy]])
				{
					// Published
					gridColor[gx, gy] = 5;
				}
				else if ((gridLevel[gx, gy] > -1) && (!levelFinalized[gridLevel[gx, gy]]))
				{
					// not finalized
					gridColor[gx, gy] = 4;
				}
				else if ((gridLevel[gx, gy] > -1) && (levelFinalized[gridLevel[gx, gy]]))
				{
					// finalized
					gridColor[gx, gy] = 3;
				}
			}
		}

		offset = false;
		for (int gx = 0; gx < width; gx++)
		{
			offset = !offset;
			for (int gy = 0; gy < height; gy++)
			{
				// Each active cell gets a visible color object, a hidden highlight copy and a box
				// outline, all placed at its grid coordinate.
				if (gridActive[gx, gy])
				{
					gridColorA[gx, gy] = Instantiate(mapBoxColor[gridColor[gx, gy]]);
					gridColorA[gx, gy].transform.SetParent(objectsFolder.transform);
					gridColorA[gx, gy].transform.localPosition = gridCoords[gx, gy];
					gridColorB[gx, gy] = Instantiate(mapBoxColor[gridColor[gx, gy]]);
					gridColorB[gx, gy].transform.SetParent(objectsFolder.transform);
					gridColorB[gx, gy].transform.localPosition = gridCoords[gx, gy];
					gridColorB[gx, gy].SetActive(false);
					mapBox[gx, gy] = Instantiate(mapBoxPrefab);
					mapBox[gx, gy].transform.SetParent(objectsFolder.transform);
					mapBox[gx, gy].transform.localPosition = gridCoords[gx, gy];
					
				}
			}
		}


		// Draw stars
		for (int level = 0; level < levelStars.Count; level++)
		{
			if (levelValid[level])
			{
				float longest = Mathf.Max(levelW[level], levelH[level]);
				float offsetStarsX = (1f - levelW[level]/longest)/2f;
				float offsetStarsY = (1f - levelH[level]/longest)/2f;
				foreach (Vector3 star in levelStars[level])
				{
				
					GameObject newStar = Instantiate(starPrefab);
					newStar.transform.SetParent(objectsFolder.transform);
					newStar.transform.localPosition = (new Vector3((star.x/longest + offsetStarsX)*boxWidth - boxWidth/2, (star.y/longest + offsetStarsY)*boxHeight - boxHeight/2, -10f) * 0.7f) + gridCoords[levelX[level],levelY[level]];
					gridStars[levelX[level],levelY[level]].Add(newStar);
				}
			}
		}

		// Check for beat map
		int playedLevel = levelName.IndexOf(persistData.saveName);
		if (playedLevel != -1)
		{
			if ((persistData.editorBestTime != -1) && (persistData.editorBestTime != -1))
			{
				if ((levelBestTime[playedLevel] == -1) || (levelBestTime[playedLevel] > persistData.editorBestTime))
				{
					levelBestTime[playedLevel] = persistData.editorBestTime;
					dataFileModified = true;
				}
			}
		}
		// Cleared so the same result is not applied again on the next Initiate.
		persistData.editorBestTime = -1;
		
		if (dataFileModified)
		{
			GenerateDataFile();
		}

		levelPopup.gameObject.SetActive(false);
		publishPanel.gameObject.SetActive(false);
		verificationPanel.SetActive(false);
		newMapPanel.SetActive(false);

		UpdateLevelList();
	}

	void Update()
	{
		// Click there
		bool skipBoxCheck = false;
		bool scrollWithArrows = false;
		bool overList = false;
		Vector3 mousePos = Input.mousePosition;
		if (levelPopup.activeSelf)
		{
			Vector2 popupSize = levelPopup.gameObject.GetComponent<RectTransform>().sizeDelta;
			Rect popupRect = new Rect((Screen.width-popupSize.x)/2f, (Screen.height-popupSize.y)/2f, popupSize.x, popupSize.y);
			if (popupRect.Contains(mousePos))
			{
				skipBoxCheck = true;
				if (((lastX >= 0 && lastX < width) && (lastY >= 0 && lastY < height)) || ((skipBoxCheck) && (lastX != -1 && lastY != -1)))
				{
					gridColorB[lastX,lastY].SetActive(false);
				}
			}
		} 
		else if (newMapPanel.activeSelf)
		{
			Vector2 popupSize = newMapPanel.gameObject.GetComponent<RectTransform>().sizeDelta;
			Rect popupRect = new Rect((Screen.width-popupSize.x)/2f, (Screen.height-popupSize.y)/2f, popupSize.x, popupSize.y);
			if (popupRect.Contains(mousePos))
			{
				skipBoxCheck = true;
				if (((lastX >= 0 && lastX < width) && (lastY >= 0 && lastY < height)) || ((skipBoxCheck) && (lastX != -1 && lastY != -1)))
				{
					gridColorB[lastX,lastY].SetActive(false);
				}
			}
		}
		if (levelListPanel.activeSelf)
		{
			Vector2 popupSize = levelListPanel.gameObject.GetComponent<RectTransform>().sizeDelta;
			Rect popupRect = new Rect(0, (Screen.height-popupSize.y)/2f, popupSize.x + 5f, popupSize.y);
			if (popupRect.Contains(mousePos))
			{
				skipBoxCheck = true;
				overList = true;
				if (((lastX >= 0 && lastX < width) && (lastY >= 0 && lastY < height)) || ((skipBoxCheck) && (lastX != -1 && lastY != -1)))
				{
					gridColorB[lastX,lastY].SetActive(false);
				}
				scrollWithArrows = true;
			}
		}
		// Over the list, the wheel moves the scrollbar by half its delta, kept within 0..1.
		if ((Input.GetAxis("Mouse ScrollWheel") != 0) && (overList))
		{
			levelListScrollBar.value = Mathf.Clamp(levelListScrollBar.value-Input.GetAxis("Mouse ScrollWheel")/2f, 0f, 1f);
		}
		if (levelListScrollBar.gameObject.activeSelf)
		{
			// The content is shifted by the overflow times the scroll value. With 340 units of
			// content, a 170-unit mask and value 0.5, it moves up 85.
			float maskHeight = levelListMask.GetComponent<RectTransform>().sizeDelta.y;
			float containerHeight = levelListContainer.GetComponent<RectTransform>().sizeDelta.y;
			float difference = containerHeight - maskHeight;
			levelListContainer.GetComponent<RectTransform>().anchoredPosition = new Vector3(0f, difference*levelListScrollBar.value, 0f);
		}


		cameraChanged = false;
		zoomChanged = false;
		positionChanged = false;

        float mouseX = Input.mousePosition.x;
        float mouseY = Input.mousePosition.y;
        float hkey = Input.GetAxis("Horizontal");
        float vkey = Input.GetAxis("Vertical");
		bool skipPanArrowCheck = false;
		// While any text field has focus, the axes are zeroed and the Z and C zoom keys are
		// ignored.
		if ((verificationInput.isFocused) || (mapName.isFocused) || (levelListSearch.isFocused) || (publishAuthor.isFocused) || (publishMapName.isFocused) || (publishDescription.isFocused) || (publishEmail.isFocused))
		{
			hkey = 0;
			vkey = 0;
			skipPanArrowCheck = true;
		}

		// The edge of the screen overrides the keys. Within 10 pixels of an edge, speed ramps from
		// 0 to 1. mouseX 0 gives -1 and mouseX 5 gives -0.5.
		if (persistData.panScreenEdge)
		{
			if ((mouseX >= 0) && (mouseX < 10))
			{
				hkey = -(1f-mouseX/10f);
			}
			if ((mouseX > Screen.width - 10) && (mouseX <= Screen.width))
			{
				hkey = 1f-(Screen.width-mouseX)/10f;
			}


			if ((mouseY >= 0) && (mouseY < 10))
			{
				vkey = -(1f-mouseY/10f);
			}
			if ((mouseY > Screen.height - 10) && (mouseY <= Screen.height))
			{
				vkey = 1f-(Screen.height-mouseY)/10f;
			}
		}



        // Move screen with arrows
        if ((hkey != 0) || (vkey != 0))
        {
            // Pan speed grows with zoom, so a far view crosses more map per second. With panSpeed
            // 2, zoom 675 and full input, that is 1350 units per second. Dividing by timeScale
            // makes the pan ignore time scaling.
            cameraX += hkey * panSpeed * zoom * Time.deltaTime / Time.timeScale;
            cameraY += vkey * panSpeed * zoom * Time.deltaTime / Time.timeScale;
            positionChanged = true;
            cameraChanged = true;
            UpdateCameraPosition();
        }

		// camera control - zoom in
        if (((Input.GetAxis("Mouse ScrollWheel") > 0) && (!scrollWithArrows) && (!skipBoxCheck)) || (Input.GetKeyDown(KeyCode.Z) && !skipPanArrowCheck))
        {
			if ((zoom > minZoom) && (screenBounds.Contains(Input.mousePosition)))
			{
				Vector3 toWorld = Camera.main.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, zoom));
				zoom *= 0.9f;
				if (zoom < minZoom)
				{
					zoom = minZoom;
				}
				UpdateCameraZoom();
				Vector3 move = toWorld - Camera.main.transform.position;
				cameraX += move.x * (1f - zoom / lastZoom);
				cameraY += move.y * (1f - zoom / lastZoom);
				zoomChanged = true;
				cameraChanged = true;

				UpdateCameraPosition();
			}
		}
		// camera control - zoom out
        if (((Input.GetAxis("Mouse ScrollWheel") < 0) && (!scrollWithArrows) && (!skipBoxCheck)) || (Input.GetKeyDown(KeyCode.C) && !skipPanArrowCheck))
        {
			// Zooming out is the mirror case. zoom grows by 1/0.9, so the factor 1 - zoom/lastZoom
			// is about -0.11 and the camera moves away from the cursor point.
			if ((zoom != maxZoom) && (screenBounds.Contains(Input.mousePosition)))
			{
				Vector3 toWorld = Camera.main.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, zoom));
				zoom /= 0.9f;
				if (zoom > maxZoom)
				{
					zoom = maxZoom;
				}
				UpdateCameraZoom();
				Vector3 move = toWorld - Camera.main.transform.position;
				cameraX += move.x * (1f - zoom / lastZoom);
				cameraY += move.y * (1f - zoom / lastZoom);
				zoomChanged = true;
				cameraChanged = true;

				UpdateCameraPosition();
			}
		}

		#region Target
		// Each frame removes the share deltaTime/(time left + deltaTime) of the remaining gap, so
		// the glide is linear and ends exactly on target. Starting from 0.5 with a 0.02 step, the
		// first frame removes 4%. When time runs out, the values snap to the target.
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
				cameraX -= (cameraX-targetX)/ (targetTime+Time.deltaTime) * Time.deltaTime;
				cameraY -= (cameraY-targetY)/ (targetTime+Time.deltaTime) * Time.deltaTime;
				zoom -= (zoom-targetZoom)/ (targetTime+Time.deltaTime) * Time.deltaTime;
			}

			zoomChanged = true;
			positionChanged = true;
			cameraChanged = true;
			UpdateCameraPosition();
			UpdateCameraZoom();
		}
		#endregion
		// Updated only after every zoom change in this frame, so the next frame's anchored zoom
		// compares against the final value.
		lastZoom = zoom;
        

		// Picks the cell whose center is nearest the cursor in screen pixels. A cell counts only
		// if the cursor is within its radius, found by projecting the center and a point half a
		// box to its left.
		Vector2 mousePosition = Input.mousePosition;
		int mX = -1;
		int mY = -1;
		float distance = 9999;
		for (int gx = 0; gx < width; gx++)
		{
			for (int gy = 0; gy < height; gy++)
			{
				if (gridActive[gx, gy])
				{
					Vector2 boxScreenPosition = Camera.main.WorldToScreenPoint(gridColorA[gx, gy].transform.position);
					Vector2 boxScreenPositionLeft = Camera.main.WorldToScreenPoint(gridColorA[gx, gy].transform.position - new Vector3(boxWidth/2f, 0, 0));
					float boxScreenRadius = (boxScreenPosition - boxScreenPositionLeft).x;
					float testDistance = Vector2.Distance(boxScreenPosition, mousePosition);
					if ((testDistance < boxScreenRadius) && (testDistance < distance) && (gridActive[gx, gy]))
					{
						distance = testDistance;
						mX = gx;
						mY = gy;
					}
				}
			}
		}

		// When the cursor enters a new cell, a quiet cue plays. The previous highlight is hidden
		// and the new one shown. lastX and lastY become -1 when the cursor is over no cell.
		if (!skipBoxCheck)
		{
			if ((mX >= 0 && mX < width) && (mY >= 0 && mY < height) && (!skipBoxCheck))
			{
				if ((lastX != mX) || (lastY != mY))
				{
					persistData.PlayEffectMenuShow(0.2f);
				}
			}
			if ((lastX >= 0 && lastX < width && lastY >= 0 && lastY < height) || (skipBoxCheck))
			{
				gridColorB[lastX,lastY].SetActive(false);
			}
			lastX = mX;
			lastY = mY;

			if ((mX >= 0 && mX < width) && (mY >= 0 && mY < height) && (!skipBoxCheck))
			{
				gridColorB[mX,mY].SetActive(true);
			}
			
		}

		// A left click outside panels either opens the popup for the cell or, in Move or Copy
		// mode, targets an empty cell. Occupied target cells are ignored.
		if (Input.GetMouseButtonDown(0) && (mX != -1) && (mY != -1) && !skipBoxCheck && (!ignoreInput))
		{
			if (mode == string.Empty)
			{
				// Click box
				persistData.PlayEffectMenuShow(1f);
				ShowLevelPopup();
			}
			else if (mode == "Move")
			{
				// The move relinks grid and list, saves, and shifts the star objects by the world
				// offset between the cells. The new cell takes the old cell's color before the old
				// cell is reset to empty.
				if (gridLevel[mX, mY] == -1) // if clicking on an empty GridColor
				{
					gridLevel[levelShownX, levelShownY] = -1;
					gridLevel[mX, mY] = levelShown;

					levelX[levelShown] = mX;
					levelY[levelShown] = mY;
					mode = string.Empty;

					GenerateDataFile();

					Vector3 moveStars = gridColorA[mX, mY].transform.position - gridColorA[levelShownX, levelShownY].transform.position;
					gridStars[mX,mY].Clear();
					foreach (GameObject star in gridStars[levelShownX, levelShownY])
					{
						star.transform.position += moveStars;
						gridStars[mX,mY].Add (star);
					}
					gridStars[levelShownX, levelShownY].Clear();

					SetGridColor(mX, mY, gridColor[levelShownX, levelShownY]);
					SetGridColor(levelShownX, levelShownY, 0);
					
				}
			}
			else if (mode == "Copy")
			{
				if (gridLevel[mX, mY] == -1)
				{
					// Copy it
					string copyName = levelName[levelShown];
					// A trailing number is stripped and counted upward. "Alpha 3" tries "Alpha 4",
					// "Alpha 5" and so on. "Alpha" has no space, so the whole name stays and the
					// first try is "Alpha 1". Up to 200 names are tried, and setting i to 200 ends
					// the search.
					string copyNameSub = copyName.Substring(copyName.LastIndexOf(' ')+1);
					int copyNameNumber = 0;
					bool isNum = int.TryParse(copyNameSub, out copyNameNumber);
					
					if (isNum)
					{
						copyName = copyName.Substring(0, copyName.LastIndexOf(' '));
						
					}

					int i = 0;
					while (i < 200)
					{
						copyNameNumber += 1;
						i++;
						string name = copyName + " " + copyNameNumber.ToString();
						if (levelName.IndexOf(name) == -1)
						{
							i = 200;
							string filePathToCopy = FileManager.BuildLevelFilePath(FileManager.GetFolderEditorLevels(), name);
							
							File.Copy(FileManager.BuildLevelFilePath(FileManager.GetFolderEditorLevels(), levelName[levelShown]), filePathToCopy);
							// The copy is added as a new entry, so it first takes the first free
							// cell. It is then relinked to the clicked cell, given duplicated star
							// objects, and colored 4 because new entries start unfinalized.
							UpdateLevelInfo(filePathToCopy, name, File.GetLastWriteTime(filePathToCopy).ToString());

							// Copy stars
							Vector3 moveStars = gridColorA[mX, mY].transform.position - gridColorA[levelShownX, levelShownY].transform.position;
							gridStars[mX,mY].Clear();
							int levelToModify = levelStars.Count-1;
							foreach (GameObject star in gridStars[levelShownX, levelShownY])
							{
								GameObject newStar = Instantiate(starPrefab);
								newStar.transform.position = star.transform.position + moveStars;
								gridStars[mX,mY].Add(newStar);
								newStar.transform.SetParent(objectsFolder.transform);
							}


							gridLevel[levelX[levelToModify], levelY[levelToModify]] = -1;
							levelX[levelToModify] = mX;
							levelY[levelToModify] = mY;
							GenerateDataFile();
							SetGridColor(mX, mY, 4);
							gridLevel[mX, mY] = levelToModify;

							UpdateLevelList();

						}
					}
					mode = string.Empty;
				}
			}

		}
		// While a popup or the new-map panel is open, the selected cell stays highlighted even
		// after hover code hides it.
		if ((levelPopup.activeSelf) || (newMapPanel.activeSelf))
		{
			gridColorB[levelShownX, levelShownY].SetActive(true);
		}



        // drag to scroll
        Vector3 mousePos2 = Input.mousePosition;
        // The cursor is projected at the map's own depth, so deltas are in map units. They are
        // scaled by 1.25, and the stored point moves each frame so the drag is incremental.
        mousePos2.z = objectsFolder.transform.localPosition.z;

        if (Input.GetMouseButtonDown(1))
        {
			rightClickLastCoords = Camera.main.ScreenToWorldPoint(mousePos2);
		}

		if (Input.GetMouseButton(1))
		{
			Vector3 curClick = Camera.main.ScreenToWorldPoint(mousePos2);
			if ((curClick != rightClickLastCoords) && persistData.panRightClickDrag)
			{
				cameraX += (rightClickLastCoords.x - curClick.x) * 1.25f;
				cameraY += (rightClickLastCoords.y - curClick.y) * 1.25f;
				UpdateCameraPosition();
				rightClickLastCoords = curClick;
			}
		}

		

        // Escape hides the highlight and every panel and cancels any pending Move or Copy.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
			if ((levelShownX != -1) && (levelShownY != -1))
			{
				gridColorB[levelShownX, levelShownY].SetActive(false);
			}
			CloseLevelPopup();
			mode = string.Empty;
			verificationPanel.SetActive(false);
			publishPanel.gameObject.SetActive(false);
			newMapPanel.SetActive(false);
        }
		// The alert is shown only while a mode is active, so clearing mode anywhere also hides it
		// here.
		if (mode == string.Empty)
		{
			alertText.text = string.Empty;
			alertText.gameObject.SetActive(false);
		}

		// Cleared last, so a flag set by a UI handler blocks grid clicks for one Update only.
		ignoreInput = false;
    }

	public void UpdateCameraPosition()
    {
        // The view is moved by shifting objectsFolder the opposite way at depth zoom, not by
        // moving the camera. screenBounds is rebuilt so zoom tests follow a resized window.
        cameraX = Mathf.Clamp(cameraX, 0 , sizeX);
        cameraY = Mathf.Clamp(cameraY, 0 , sizeY);
        objectsFolder.transform.localPosition = new Vector3(-cameraX, -cameraY, zoom);

		screenBounds = new Rect(0, 0, Screen.width, Screen.height);
    }

    public void UpdateCameraZoom()
    {
        // Same placement as UpdateCameraPosition but without clamping. The glide and the anchored
        // zoom call UpdateCameraPosition as well.
        objectsFolder.transform.localPosition = new Vector3(-cameraX, -cameraY, zoom);

		screenBounds = new Rect(0, 0, Screen.width, Screen.height);
    }

    void InstantiateEffect(GameObject effect, float volume)
    {
        // The effect is made to survive scene loads, and volume overrides its scale only when
        // above 0.
        effect = Instantiate(effect);
        effect.GetComponent<SoundEffect>().persistData = persistData;
        if (volume > 0)
        {
            effect.GetComponent<SoundEffect>().soundScale = volume;
        }
        DontDestroyOnLoad(effect.transform.gameObject);
    }

	#region Level List Actions
	/// <summary>
	/// Rebuilds the whole index from the lists and overwrites the file. Invalid entries are
	/// skipped, so level numbers are compacted on the next load. Numbers are written with the
	/// current culture, which float.Parse in Initiate must match.
	/// </summary>
	public void GenerateDataFile()
	{
		string pathFile = FileManager.GetFileEditorData();

		XmlDocument xmlDoc = new XmlDocument();
		XmlDeclaration dec = xmlDoc.CreateXmlDeclaration("1.0", "UTF-8", null);
    	XmlElement root = xmlDoc.DocumentElement;
    	xmlDoc.InsertBefore(dec, root);
		string namespaceuri = string.Empty;

		XmlElement xmlData = xmlDoc.CreateElement("", "Data", namespaceuri);
		xmlDoc.AppendChild(xmlData);

		for (int level = 0; level < levelName.Count; level++)
		{
			if (levelValid[level])
			{
				XmlElement xmlLevel = xmlDoc.CreateElement("Level");
				xmlLevel.SetAttribute("Name", levelName[level].ToString());
				xmlLevel.SetAttribute("LastUpdate", levelLastUpdate[level].ToString());
				xmlLevel.SetAttribute("Finalized", levelFinalized[level].ToString());	
				xmlLevel.SetAttribute("Published", levelPublished[level].ToString());
				xmlLevel.SetAttribute("BestTime", levelBestTime[level].ToString());
				xmlLevel.SetAttribute("X", levelX[level].ToString());
				xmlLevel.SetAttribute("Y", levelY[level].ToString());
				xmlLevel.SetAttribute("W", levelW[level].ToString());
				xmlLevel.SetAttribute("H", levelH[level].ToString());

				foreach (Vector3 star in levelStars[level])
				{
					XmlElement xmlStar = xmlDoc.CreateElement("Star");
					xmlStar.SetAttribute("X", star.x.ToString());
					xmlStar.SetAttribute("Y", star.y.ToString());
					xmlStar.SetAttribute("P", star.z.ToString());
					xmlLevel.AppendChild(xmlStar);
				}

				foreach (Vector2 lane in levelLanes[level])
				{
					XmlElement xmlLane = xmlDoc.CreateElement("Lane");
					xmlLane.SetAttribute("S1", lane.x.ToString());
					xmlLane.SetAttribute("S2", lane.y.ToString());
					xmlLevel.AppendChild(xmlLane);
				}

				foreach (string data in levelObj[level])
				{
					XmlElement xmlObj = xmlDoc.CreateElement("Objective");
					xmlObj.SetAttribute("Objective", data);
					xmlLevel.AppendChild(xmlObj);
				}

				foreach (Color color in levelColor[level])
				{
					XmlElement xmlColor = xmlDoc.CreateElement("Color");
					xmlColor.SetAttribute("R", color.r.ToString());
					xmlColor.SetAttribute("G", color.g.ToString());
					xmlColor.SetAttribute("B", color.b.ToString());
					xmlLevel.AppendChild(xmlColor);
				}

				xmlData.AppendChild(xmlLevel);

			}
		}

		xmlDoc.Save(pathFile);
	}

	/// <summary>
	/// Closing also ends any mode and sets ignoreInput, so the closing click is not taken as a grid
	/// click.
	/// </summary>
	public void CloseLevelPopup()
	{
		if ((levelShownX != -1) && (levelShownY != -1))
		{
			gridColorB[levelShownX, levelShownY].SetActive(false);
		}
		levelPopup.gameObject.SetActive(false);
		publishPanel.gameObject.SetActive(false);
		verificationPanel.SetActive(false);
		ignoreInput = true;
		mode = string.Empty;
	}
	/// <summary>
	/// Acts on lastX and lastY, so callers must set them to the cell they mean. Level colors open
	/// the level popup, an empty cell opens the new-map panel with levelShown -2, and any other
	/// code does nothing.
	/// </summary>
	public void ShowLevelPopup()
	{
		if ((levelShownX != -1) && (levelShownY != -1))
		{
			gridColorB[levelShownX, levelShownY].SetActive(false);
		}

		if ((gridColor[lastX, lastY] == 2) || (gridColor[lastX, lastY] == 3) || (gridColor[lastX, lastY] == 4) || (gridColor[lastX, lastY] == 5))
		{

			levelShownX = lastX;
			levelShownY = lastY;
			levelShown = gridLevel[lastX, lastY];
			int level = levelShown;
			levelPopup.gameObject.SetActive(true);

			// Set name
			levelNameText.text = levelName[level];
			if (levelBestTime[levelShown] > 0)
			{
				levelBestTimeLabel.text = "Best Time: " + persistData.GetTimeDisplay(levelBestTime[levelShown], "Small");
			}
			else
			{
				levelBestTimeLabel.text = "Best Time: ";
			}
			

			// Destroy map previews
			GameObject[] destroyStars = GameObject.FindGameObjectsWithTag("StarMapPreview");
			foreach (GameObject star in destroyStars)
			{
				Destroy(star);
			}
			GameObject[] destroyObjectiveToggles = GameObject.FindGameObjectsWithTag("ObjectiveToggle");
			foreach (GameObject objectiveToggle in destroyObjectiveToggles)
			{
				Destroy(objectiveToggle);
			}
			
			// Level map
			RectTransform mapSize = levelMap.GetComponent<RectTransform>();
			float mapDiameterX = mapSize.sizeDelta.x;
			float levelDiameterX = levelW[level];
			float levelDiameterY = levelH[level];
			float levelDiameterLongest = Mathf.Max(levelDiameterX, levelDiameterY);
			
			// The longer level side fills the preview width, and both axes use that width, so the
			// preview is square with the shorter side centered.
			float levelMapOffsetX = (1f-levelDiameterX/levelDiameterLongest)/2f*mapDiameterX;
			float levelMapOffsetY = (1f-levelDiameterY/levelDiameterLongest)/2f*mapDiameterX;

			// Render lanes
			foreach (Vector2 lane in levelLanes[level])
			{
				GameObject lanePreview = Instantiate(mapLanePreviewPrefab);
				RectTransform lanePreviewSize = lanePreview.GetComponent<RectTransform>();
				lanePreviewSize.SetParent(mapSize);

				Vector2 starPos1 = (Vector2)levelStars[level][(int)lane.x];
				starPos1.x = starPos1.x/levelDiameterLongest * mapDiameterX + levelMapOffsetX;
				starPos1.y = starPos1.y/levelDiameterLongest * mapDiameterX + levelMapOffsetY;

				Vector2 starPos2 = (Vector2)levelStars[level][(int)lane.y];
				starPos2.x = starPos2.x/levelDiameterLongest * mapDiameterX + levelMapOffsetX;
				starPos2.y = starPos2.y/levelDiameterLongest * mapDiameterX + levelMapOffsetY;

				// The lane is placed at the midpoint of its two stars in map-preview space.
				// Reparenting to the popup keeps its world position.
				lanePreviewSize.localPosition = (starPos1+starPos2)/2f;
				lanePreviewSize.SetParent(levelPopup.GetComponent<RectTransform>());
				// Atan of the slope gives -90..90 degrees, which is enough for an undirected
				// segment. A vertical lane's slope is infinite, giving 90.
				float angle = 180f/Mathf.PI*Mathf.Atan(((starPos1.y-starPos2.y))/(starPos1.x-starPos2.x));

				// The x scale is the lane length divided by 4, and the y scale is fixed at 4.
				lanePreviewSize.localScale = new Vector3(Vector3.Distance(starPos1, starPos2)/4f, 4, 1);
				
				lanePreviewSize.Rotate(new Vector3(0f, 0f, angle));
			}

			// Render stars
			foreach (Vector3 star in levelStars[level])
			{
				GameObject starPreview = Instantiate(mapStarPreviewPrefab);
				RectTransform starPreviewSize = starPreview.GetComponent<RectTransform>();
				starPreviewSize.SetParent(mapSize);
				starPreviewSize.localPosition = new Vector3(star.x/levelDiameterLongest * mapDiameterX + levelMapOffsetX, star.y/levelDiameterLongest * mapDiameterX + levelMapOffsetY, 0);
				starPreviewSize.SetParent(levelPopup.GetComponent<RectTransform>());

				starPreview.GetComponent<Image>().color = levelColor[level][(int)star.z];
			}

			// Create objectives
			int currentObjective = 0;
			foreach (string objective in levelObj[level])
			{
				// The placeholder objective text is skipped. The rest are stacked 25 units apart
				// from the top of the objectives area.
				if (string.Compare(objective, "#Description not available#") != 0)
				{
					GameObject objectiveToggle = Instantiate(objectiveTogglePrefab);
					RectTransform objectiveToggleSize = objectiveToggle.GetComponent<RectTransform>();
					objectiveToggleSize.SetParent(levelObjectives.transform);
					objectiveToggleSize.localPosition = new Vector3(0, levelObjectives.sizeDelta.y - 25*currentObjective, 0);
					Text objectiveToggleText = objectiveToggle.gameObject.GetComponentInChildren<Text>();
					objectiveToggleText.text = objective;

					currentObjective++;	
				}
			}


			// Finalized maps get one button set and unfinished maps another. The publish button is
			// hidden once the map is published.
			levelButtonsFinished.gameObject.SetActive(levelFinalized[level]);
			levelButtonsUnfinished.gameObject.SetActive(!levelFinalized[level]);				

			levelButtonsPublished.SetActive(!levelPublished[level]);

			newMapPanel.SetActive(false);
		}
		else if (gridColor[lastX, lastY] == 0)
		{
			if (levelPopup.activeSelf)
			{
				CloseLevelPopup();
			}
			newMapPanel.SetActive(true);
			levelShownX = lastX;
			levelShownY = lastY;
			levelShown = -2;

			UpdateNewMapDisplay();
		}
	}

	public void UpdateNewMapDisplay()
	{
		// Both sliders snap to multiples of 250. 1130 becomes 1250, because 4.52 rounds to 5.
		float newSliderValue = Mathf.Round(mapWidth.value/250)*250;
		mapWidth.value = newSliderValue;
		newSliderValue = Mathf.Round(mapHeight.value/250)*250;
		mapHeight.value = newSliderValue;

		mapWidthText.text = "Map Width: " + Mathf.FloorToInt(mapWidth.value);
		mapHeightText.text = "Map Height: " + Mathf.FloorToInt(mapHeight.value);
	}

	public void CreateNewDataFile()
	{
		string pathFile = FileManager.GetFileEditorData();

		// No root exists yet, so InsertBefore with a null reference places the declaration first,
		// and the empty Data root follows it.
		XmlDocument xmlDoc = new XmlDocument();
		XmlDeclaration dec = xmlDoc.CreateXmlDeclaration("1.0", "UTF-8", null);
    	XmlElement root = xmlDoc.DocumentElement;
    	xmlDoc.InsertBefore(dec, root);
		string namespaceuri = string.Empty;

		XmlElement xmlData = xmlDoc.CreateElement("", "Data", namespaceuri);
		xmlDoc.AppendChild(xmlData);

		xmlDoc.Save(pathFile);
	}

	/// <summary>
	/// With level -1, a new entry is appended to every parallel list and placed in the first free
	/// active cell, scanning column by column; with none free, it stays invalid. Otherwise the
	/// existing entry's parsed data is cleared, and finalized, published and best time are reset.
	/// Callers that need those values restore them afterwards.
	/// </summary>
	public void UpdateLevelInfo(string path, string name, string lastUpdate, int level = -1)
	{
		if (level == -1)
		{
			level = levelX.Count;
			levelW.Add(0f);
			levelH.Add(0f);
			levelBestTime.Add(-1f);
			levelFinalized.Add(false);
			levelPublished.Add(false);
			levelName.Add(name);
			levelLastUpdate.Add(lastUpdate);
			levelStars.Add(new List<Vector3>());
			levelLanes.Add(new List<Vector2>());
			levelObj.Add(new List<string>());
			levelColor.Add(new List<Color>());
			levelValid.Add(true);

			bool offset = false;
			for (int gx = 0; gx < width; gx++)
			{
				offset = !offset;
				for (int gy = 0; gy < height; gy++)
				{
					if ((!offset) || (gy != (height-1)))
					{
						if (gridLevel[gx, gy] == -1)
						{
							levelX.Add(gx);
							levelY.Add(gy);
							gridLevel[gx, gy] = level;
							// Pushing both counters past their bounds ends both loops after the
							// first free active cell is taken.
							gx = width;
							gy = height;
						}
					}
				}
			}
			// With every active cell taken, the entry gets no cell and stays invalid, so the
			// lists stay in step and the grid, the list and the data file skip it.
			if (levelX.Count == level)
			{
				levelX.Add(-1);
				levelY.Add(-1);
				levelValid[level] = false;
			}
		}
		else
		{
			levelStars[level].Clear();
			levelLanes[level].Clear();
			levelObj[level].Clear();
			levelColor[level].Clear();

			levelValid[level] = true;
			levelFinalized[level] = false;
			levelPublished[level] = false;
			levelBestTime[level] = -1f;
		}


		// An empty path only creates or resets the entry. CreateNewMap relies on this before the
		// level file exists.
		if (path != string.Empty)
		{
			XmlDocument xmlDoc = new XmlDocument();

			xmlDoc.Load(path);
			levelLastUpdate[level] = lastUpdate;

			// Size comes from the SizeX and SizeY child elements. If several Level nodes exist,
			// the last one wins.
			XmlNodeList mapSizeNodes = xmlDoc.SelectNodes("/Data/Level");
			foreach (XmlNode mapSizeNode in mapSizeNodes)
			{

				levelW[level] = float.Parse(mapSizeNode["SizeX"].InnerText);
				levelH[level] = float.Parse(mapSizeNode["SizeY"].InnerText);
			}

			XmlNodeList starNodes = xmlDoc.SelectNodes("/Data/Stars/Star");
			foreach (XmlNode starNode in starNodes)
			{
				levelStars[level].Add(new Vector3(float.Parse(starNode.Attributes["CenterPointX"].InnerText), float.Parse(starNode.Attributes["CenterPointY"].InnerText), float.Parse(starNode.Attributes["Player"].InnerText)));
			}

			// A lane and its reverse count as one. Reading (2,5) and then (5,2) keeps only (2,5).
			// Self-lanes such as (3,3) are remembered but never added.
			HashSet<Vector2> nonRepeatingLanes = new HashSet<Vector2>();
			XmlNodeList lanesNodes = xmlDoc.SelectNodes("/Data/Lanes/StarLanePath");
			foreach (XmlNode lanesNode in lanesNodes)
			{
				Vector2 lane1 = new Vector2(float.Parse(lanesNode.Attributes["Index1"].Value), float.Parse(lanesNode.InnerText));
				Vector2 lane2 = new Vector2(lane1.y, lane1.x);
				if ((!nonRepeatingLanes.Contains(lane1)) && (!nonRepeatingLanes.Contains(lane2)))
				{
					nonRepeatingLanes.Add(lane1);
					if (lane1.x != lane1.y)
					{
						levelLanes[level].Add(lane1);
					}
				}
			}

			
			// Objectives come only from children of the first Event node that carry an Objective
			// attribute other than the placeholder.
			XmlNode objectivesNode = xmlDoc.SelectNodes("/Data/Events/Event")[0];
			foreach (XmlNode objectiveNode in objectivesNode)
			{
				if ((objectiveNode.Attributes["Objective"] != null) && (string.Compare(objectiveNode.Attributes["Objective"].Value, "#Description not available#") != 0))
				{
					levelObj[level].Add(objectiveNode.Attributes["Objective"].Value);	
				}
			}

			XmlNodeList colorNodes = xmlDoc.SelectNodes("/Data/Players/Player");
			foreach (XmlNode colorNode in colorNodes)
			{
				levelColor[level].Add(new Color(float.Parse(colorNode.Attributes["ColorR"].InnerText), float.Parse(colorNode.Attributes["ColorG"].InnerText), float.Parse(colorNode.Attributes["ColorB"].InnerText)));
			}
		}
	}

	public void MoveMap()
	{
		// Only arms the mode and hides the popup. The next grid click in Update finishes the move.
		mode = "Move";
		AddAlert("Select an empty sector to move the map to (press esc to cancel)", Color.green);
		levelPopup.SetActive(false);
		ignoreInput = true;
	}
	public void CopyMap()
	{
		// Only arms the mode and hides the popup. The next grid click in Update finishes the copy.
		mode = "Copy";
		AddAlert("Select an empty sector to copy the map to (press esc to cancel)", Color.green);
		levelPopup.SetActive(false);
		ignoreInput = true;
	}
	public void DeleteMap(bool verified)
	{
		// Called with false to ask first. SetVerification calls it again with true after the user
		// confirms.
		if (verified == true)
		{
			File.Delete(FileManager.BuildLevelFilePath(FileManager.GetFolderEditorLevels(), levelName[levelShown]));

			string saveFolder = FileManager.GetFolderEditorSaves(levelName[levelShown]);
			// The save folder's files are removed first, because Directory.Delete without the
			// recursive flag needs an empty folder.
			string[] filesInSaveFolder = Directory.GetFiles(saveFolder);
			foreach (string fileInSaveFolder in filesInSaveFolder)
			{
				File.Delete(fileInSaveFolder);
			}
			Directory.Delete(saveFolder);


			// The entry stays in the lists as invalid so other level numbers keep their meaning.
			levelValid[levelShown] = false;


			SetGridColor(levelShownX, levelShownY, 0);
			gridLevel[levelShownX, levelShownY] = -1;
			foreach (GameObject star in gridStars[levelShownX, levelShownY])
			{
				Destroy(star);
			}
			GenerateDataFile();
			levelPopup.SetActive(false);
			UpdateLevelList();
			ignoreInput = true;

		}
		else
		{
			ShowVerification("Delete Map", "Are you sure you want to delete this map? This cannot be undone.", "Yes", "Cancel");
		}
	}
	public void RenameMap(bool verified)
	{
		if (verified == true)
		{
			string typedName = verificationInput.text;

			// A name already in use reopens the prompt, keeping the typed text.
			if (levelName.IndexOf(verificationInput.text) != -1)
			{
				ShowVerification("Rename Map", "A map with that name already exists", "Rename", "Cancel", typedName);
			}
			else
			{
				string currentLocation = FileManager.BuildLevelFilePath(FileManager.GetFolderEditorLevels(), levelName[levelShown]);
				string newLocation = FileManager.BuildLevelFilePath(FileManager.GetFolderEditorLevels(), verificationInput.text);
				// The file is copied and the original removed only once the copy exists. Any
				// folder already at the new save path is deleted before the old save folder is
				// moved there.
				File.Copy(currentLocation, newLocation);

				if (File.Exists(newLocation))
				{
					File.Delete(currentLocation);

					string folderSaveCurrent = FileManager.GetFolderEditorSaves(levelName[levelShown]);
					string folderSaveNew = FileManager.GetFolderEditorSaves(verificationInput.text);
					if (Directory.Exists(folderSaveNew))
					{
						Directory.Delete(folderSaveNew);
					}
					
					Directory.Move(folderSaveCurrent, folderSaveNew);
					
					levelName[levelShown] = verificationInput.text;
					// UpdateLevelInfo resets these flags and the best time, so they are saved here
					// and restored after it runs.
					bool finalized = levelFinalized[levelShown];
					bool published = levelPublished[levelShown];
					float bestTime = levelBestTime[levelShown];
					UpdateLevelInfo(newLocation, verificationInput.text, File.GetLastWriteTime(newLocation).ToString(), levelShown);
					levelFinalized[levelShown] = finalized;
					levelPublished[levelShown] = published;
					levelBestTime[levelShown] = bestTime;
					// Pointing lastX and lastY at the renamed cell lets ShowLevelPopup refresh the
					// same map.
					lastX = levelShownX;
					lastY = levelShownY;
					GenerateDataFile();
					ShowLevelPopup();
					UpdateLevelList();
					ignoreInput = true;
				}
				else
				{
					ShowVerification("Rename Map", "An error occured when renaming the file", "OK", "Cancel", verificationInput.text);
				}
			}
		}
		else
		{
			ShowVerification("Rename Map", "Enter a new name for the map", "Rename", "Cancel", levelName[levelShown]);
		}
	}
	public void FinalizeMap(bool verified)
	{
		if (verified)
		{
			// finalize map
			levelFinalized[levelShown] = true;
			SetGridColor(levelShownX, levelShownY, 3);
			GenerateDataFile();
			levelPopup.SetActive(false);
			ignoreInput = true;
		}
		else
		{
			ShowVerification("Finalize Map", "Are you sure you want to finalize this map? This will make it uneditable.", "Yes", "Cancel");
		}
	}
	public void LoadFile(bool edit = false)
	{
		// Passes the chosen map to the Level scene through PersistData. The type becomes
		// "EditorFinal" for finalized maps. Initiate later reads back the name and the best time.
		persistData.level = -1;
		persistData.saveName = levelName[levelShown];
		persistData.levelType = "Editor";
		if (levelFinalized[levelShown])
		{
			persistData.levelType += "Final";
		}

		persistData.levelEdit = edit;
		SceneManager.LoadScene("Level");
	}
	public void AddAlert(string text, Color color)
	{
		alertText.text = text;
		alertText.gameObject.SetActive(true);
		alertText.color = color;
	}
	/// <summary>
	/// Both cell objects are replaced with the prefab for the new code. The highlight copy starts
	/// hidden, and star objects are left alone.
	/// </summary>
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
	public void ShowVerification(string type, string text, string yesText, string noText, string inputText = "")
	{
		persistData.PlayEffectMenuShow(1f);
		verificationType = type;
		verificationPanel.SetActive(true);
		verificationText.text = text;
		verificationYes.text = yesText;
		verificationNo.text = noText;

		// An empty button label hides that button. The input field shows only for "Rename Map".
		verificationNo.transform.parent.gameObject.SetActive(noText != string.Empty);
		verificationYes.transform.parent.gameObject.SetActive(yesText != string.Empty);

		verificationInput.text = inputText;
		if (type == "Rename Map")
		{
			verificationInput.gameObject.SetActive(true);
		}
		else
		{
			verificationInput.gameObject.SetActive(false);
		}

	}
	/// <summary>
	/// Any response other than "Yes" just closes the panel, and types without a handler, such as
	/// "Error" or "Notice", do nothing more.
	/// </summary>
	public void SetVerification(string response)
	{
		verificationPanel.SetActive(false);
		ignoreInput = true;

		if (response == "Yes")
		{
			if (verificationType == "Delete Map")
			{
				DeleteMap(true);
			}
			if (verificationType == "Rename Map")
			{
				RenameMap(true);
			}
			if (verificationType == "Finalize Map")
			{
				FinalizeMap(true);
			}
		}
	}
	#endregion

	#region New Maps
	// new map
	public void CloseNewMap()
	{
		newMapPanel.gameObject.SetActive(false);
		publishPanel.gameObject.SetActive(false);
		if ((levelShownX != -1) && (levelShownY != -1))
		{
			gridColorB[levelShownX, levelShownY].SetActive(false);
		}
		ignoreInput = true;
	}
	public void CreateNewMap()
	{
		// The name must be non-empty and unused. Otherwise a warning is shown and nothing is
		// created.
		if ((mapName.text == string.Empty) || (levelName.IndexOf(mapName.text) != -1))
		{
			ShowVerification("Warning", "Enter a level name that is not already being used", "Ok", "Cancel");
		}
		else
		{
			// Level 0 with an "Editor-Generate" or "Editor-Blank" type and the slider sizes tells
			// the Level scene to build a new map in edit mode.
			persistData.level = 0;
			persistData.saveName = mapName.text;
			persistData.levelType = mapRandomlyGenerate.isOn ? "Editor-Generate" : "Editor-Blank";
			persistData.mapSizeX = mapWidth.value;
			persistData.mapSizeY = mapHeight.value;
			persistData.levelEdit = true;

			// The entry is added without parsing and then moved from the first free cell to the
			// clicked one. Its LastUpdate is empty, so the next Initiate sees a changed time for
			// the saved file and parses it.
			UpdateLevelInfo(string.Empty, mapName.text, string.Empty);
			int level = levelName.Count-1;
			gridLevel[levelX[level], levelY[level]] = -1;
			levelName[level] = mapName.text;
			levelX[level] = levelShownX;
			levelY[level] = levelShownY;
			gridLevel[levelShownX, levelShownY] = level;

			GenerateDataFile();

			SceneManager.LoadScene("Level");
		}
	}
	#endregion

    #region Level List
    public void UpdateLevelList()
	{
		// Every descendant except the object named "ContentContainer" is destroyed, clearing the
		// old buttons.
		Transform[] allObjects = levelListContainer.GetComponentsInChildren<Transform>();
		foreach (Transform child in allObjects)
		{
			if (child.gameObject.name != "ContentContainer")
			{
				Destroy(child.gameObject);
			}
		}

		List<string> currentLevelNames = new List<string>();
		for (int level = 0; level < levelName.Count; level++)
		{
			if (levelValid[level] == true)
			{
				// The search is a case-insensitive substring match over valid entries, and names
				// are sorted before listing.
				if (levelListSearch.text == string.Empty)
				{
					currentLevelNames.Add(levelName[level]);
				}
				else
				{
					if (levelName[level].ToLower().Contains(levelListSearch.text.ToLower()))
					{
						currentLevelNames.Add(levelName[level]);
					}
				}
			}
		}
		currentLevelNames.Sort();

		for (int level = 0; level < currentLevelNames.Count; level++)
		{
			GameObject newObject = Instantiate(levelButtonPrefab);
			newObject.transform.SetParent(levelListContainer.transform);
			newObject.transform.localPosition = new Vector3(-3, -level*17, 0);

			LevelButton levelButtonInfo = newObject.GetComponent<LevelButton>();
			levelButtonInfo.menuEditor = this;
			levelButtonInfo.textName.text = currentLevelNames[level];
		}

		// Each row is 17 units tall, and the scrollbar size is mask height over content height.
		// With a 170 mask and 20 names, that is 170/340 = 0.5. With no names, the division gives
		// infinity, which clamps to 1 and hides the bar.
		levelListContainer.GetComponent<RectTransform>().sizeDelta = new Vector2(0, currentLevelNames.Count*17);
		float maskHeight = levelListMask.GetComponent<RectTransform>().sizeDelta.y;
		float containerHeight = levelListContainer.GetComponent<RectTransform>().sizeDelta.y;
		levelListScrollBar.size = Mathf.Clamp(maskHeight/containerHeight, 0f, 1f);
		levelListContainer.GetComponent<RectTransform>().anchoredPosition = new Vector3(0f, 0f, 0f);
		levelListScrollBar.gameObject.SetActive(levelListScrollBar.size != 1);
	}
	public void ShowFile(string name)
	{
		// Finds the first entry with this name and glides to its cell at the closest zoom in half
		// a second. A cell's local position equals its grid coordinate, which is the value cameraX
		// uses.
		int file = levelName.IndexOf(name);
		SetCameraTarget(gridColorA[levelX[file], levelY[file]].transform.localPosition.x, gridColorA[levelX[file], levelY[file]].transform.localPosition.y, minZoom, 0.5f);
	}
	public void SetCameraTarget(float x, float y, float z, float time)
	{
		targetX = x;
		targetY = y;
		targetZoom = z;
		// Scaling by timeScale makes the glide last the given time in real seconds, because Update
		// subtracts scaled deltaTime.
		targetTime = time * Time.timeScale;
		targeting = true;
	}
	#endregion

	#region Publish
	public void ShowPublishMap()
	{
		// A best time above 0 shows the map was completed, and only then can it be published. mode
		// "Error" keeps the alert visible.
		if (levelBestTime[levelShown] <= 0)
		{
			AddAlert("You must play the map and complete it before you can publish.", Color.red);
			mode = "Error";
		}
		else
		{
			persistData.PlayEffectMenuShow(1f);
			publishPanel.gameObject.SetActive(true);
			verificationPanel.SetActive(false);
			ignoreInput = true;
			mode = "Publish";
			publishMapName.text = levelName[levelShown];
			publishAuthor.text = persistData.playerName;
		}
	}

	public void PublishMap()
	{
		// All four fields are cleaned by PersistData.CleanText and must be non-empty after
		// cleaning. Each failure shows an error and stops.
		publishMapName.text = persistData.CleanText(publishMapName.text);
		publishAuthor.text = persistData.CleanText(publishAuthor.text);
		publishEmail.text = persistData.CleanText(publishEmail.text);
		publishDescription.text = persistData.CleanText(publishDescription.text);

		if (publishMapName.text == string.Empty)
		{
			ShowVerification("Error", "Enter a map name", "Ok", string.Empty);
			return;
		}
		if (publishAuthor.text == string.Empty)
		{
			ShowVerification("Error", "Enter an author name", "Ok", string.Empty);
			return;
		}
		if (publishEmail.text == string.Empty)
		{
			ShowVerification("Error", "Enter your email", "Ok", string.Empty);
			return;
		}
		if (publishDescription.text == string.Empty)
		{
			ShowVerification("Error", "Enter a description for your map", "Ok", string.Empty);
			return;
		}

		// The wait message has no buttons, so the panel stays until the coroutine shows the
		// result.
		ShowVerification("Publishing", "Your map is publishing now. Please wait...", string.Empty, string.Empty);
		StartCoroutine(WWWPublishMap());
	}

	public IEnumerator WWWPublishMap()
	{
		// The popup may show another map by the time the reply comes, so the uploaded one is kept.
		int level = levelShown;
		// The form and file are built before the yield, so levelShown still names the same map
		// here.
		string levelFile = FileManager.BuildLevelFilePath(FileManager.GetFolderEditorLevels(), levelName[levelShown]);
		XmlDocument xmlDoc = new XmlDocument();
		xmlDoc.Load(levelFile);

		string url = "http://games.example/BFO2/API/AddMap.php";
		WWWForm form = new WWWForm();
		form.AddField("Key", "YOUR_API_KEY");
		form.AddField("Author", publishAuthor.text);
		form.AddField("AuthorKey", persistData.gameKeyShort);
		form.AddField("Name", publishMapName.text);
		form.AddField("Description", publishDescription.text);
		form.AddField("Width", levelW[levelShown].ToString());
		form.AddField("Height", levelH[levelShown].ToString());
		form.AddField("Email", publishEmail.text);
		form.AddBinaryData("File", File.ReadAllBytes(levelFile), "Level.xml", "text/xml");

		WWW request = new WWW(url, form);
		yield return request;

		// The reply is checked for a transport error, then for an "Error:" or "Success:" prefix.
		// Any other text counts as a failure.
		if (request.error != null)
		{
			ShowVerification("Error", "Your map could not be published. Please try again.", "Ok", string.Empty);
			Debug.Log("Publish error: Could not get response from server");
		}
		else if (request.text.StartsWith("Error:", System.StringComparison.Ordinal))
		{
			ShowVerification("Notice", request.text, "Ok", string.Empty);
			Debug.Log(request.text);
		}
		else if (request.text.StartsWith("Success:", System.StringComparison.Ordinal))
		{
			// On success the panels close, and the saved level number is marked published, colored
			// 5 and saved to the index.
			ClosePublishMap();
			CloseLevelPopup();
			ShowVerification("Notice", request.text, "Ok", string.Empty);
			levelPublished[level] = true;
			SetGridColor(levelX[level], levelY[level], 5);
			GenerateDataFile();
			Debug.Log(request.text);
		}
		else
		{
			ShowVerification("Error", "There was an error uploading your map", "Ok", string.Empty);
			Debug.Log("There was an error uploading your map");
			Debug.Log(request.text);
		}
	}

	public void ClosePublishMap()
	{
		// Closing sets ignoreInput and clears mode, which also hides any alert on the next Update.
		publishPanel.gameObject.SetActive(false);
		verificationPanel.SetActive(false);
		ignoreInput = true;
		mode = string.Empty;
	}
	#endregion
}
