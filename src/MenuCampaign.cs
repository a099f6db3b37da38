/*
 * Runs a campaign map menu. It reads the level layout from the "Campaign0/Data" resource and
 * merges saved progress from the progress file, then colours each grid box as empty, locked,
 * playable or completed and places star icons on it. Each frame, Update pans and zooms by moving
 * objectsFolder, highlights the box under the cursor with a second coloured copy, and opens a
 * level popup on click. LoadFile then starts the chosen level. Update and ShowLevelPopup rely on
 * the per-level arrays (indexed by level ID) and per-cell arrays (indexed [x, y]) that Initiate
 * allocates. GenerateDataFile rebuilds the campaign data XML from the individual level resources.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Xml;
using System.IO;

using UnityEngine.SceneManagement;

public class MenuCampaign : MonoBehaviour
{

	/// <summary>
	/// Taken from the first object tagged "PersistData" if there is one, otherwise instantiated
	/// from persistDataPrefab in Initiate.
	/// </summary>
	public PersistData persistData;
	public PersistData persistDataPrefab;

	public float minZoom;
	public float maxZoom;
	public float lastZoom;
	public float zoom;
	public float panSpeed;
	/// <summary>
	/// Map coordinates brought to the folder's origin. UpdateCameraPosition clamps them to 0..sizeX
	/// and 0..sizeY and moves objectsFolder by their negation, so this code moves the map rather
	/// than the camera.
	/// </summary>
	public float cameraX;
	public float cameraY;
	public float cameraZ;
	/// <summary>
	/// Map extent in world units. Columns overlap by a quarter box, so with the defaults sizeX = 9
	/// * 0.75 * 100 = 675 and sizeY = 6 * 80 = 480.
	/// </summary>
	public float sizeX;
	public float sizeY;
	/// <summary>
	/// These three flags are cleared at the start of each Update and set when that frame pans or
	/// zooms.
	/// </summary>
	public bool cameraChanged;
	public bool zoomChanged;
	public bool positionChanged;
	/// <summary>
	/// Zooming only happens while the mouse lies inside this rect, which both camera update methods
	/// reset to the full screen.
	/// </summary>
	public Rect screenBounds;

	public Vector3 rightClickLastCoords;

	public GameObject mapBoxPrefab;
	/// <summary>
	/// One box object per active cell; inactive cells keep null here and in gridColorA and
	/// gridColorB.
	/// </summary>
	public GameObject[,] mapBox;
	public bool cameraAtMaxZoom = true;

	/// <summary>
	/// While set, a left click does not open a level popup. CloseLevelPopup sets it and the end of
	/// every Update clears it.
	/// </summary>
	public bool ignoreInput;

	public int width = 9;
	public int height = 6;
	public float boxHeight = 80;
	public float boxWidth = 100;

	public int levels;
	/// <summary>
	/// Level ID placed in each cell; 0 means the cell holds no level.
	/// </summary>
	public int[,] gridLevel;
	/// <summary>
	/// Index into mapBoxColor: 0 means no level, 1 means an incomplete level with no completed
	/// neighbour, 2 means playable (level 1 or next to a completed level), 3 means completed. Only
	/// 2 and 3 open a popup.
	/// </summary>
	public int[,] gridColor;
	public Vector3[,] gridCoords;	
	public bool[,] gridActive;
	/// <summary>
	/// gridColorA is the always-visible box colour. gridColorB is an identical copy, hidden by
	/// default, that is shown to mark the hovered or selected box.
	/// </summary>
	public GameObject[,] gridColorA;
	public GameObject[,] gridColorB;
	public GameObject[] mapBoxColor = new GameObject[4];

	/// <summary>
	/// Each per-level array has levels + 1 slots and is indexed by level ID, so slot 0 stays at its
	/// default value. Stars hold x, y and the owning player in z, which indexes levelColor. Lanes
	/// hold a pair of indices into levelStars.
	/// </summary>
	public string[] levelName;
	public int[] levelX;
	public int[] levelY;
	public float[] levelW;
	public float[] levelH;
	public int[] levelTech;
	public int[] levelTechGathered;
	public float[] levelBestTime;
	public bool[] levelComplete;
	public List<Vector3>[] levelStars;
	public List<Vector2>[] levelLanes;
	public List<string>[] levelObj;
	public List<Color>[] levelColor;

	/// <summary>
	/// Grid cell hovered during the previous frame, or -1 when there was none.
	/// </summary>
	public int lastX = -1;
	public int lastY = -1;
	/// <summary>
	/// Cell and level ID of the last opened popup; LoadFile uses levelShown to pick the level file.
	/// </summary>
	public int levelShownX = -1;
	public int levelShownY = -1;
	public int levelShown = -1;

	public GameObject starPrefab;
	public GameObject effectMenuClick;
	public GameObject effectMenuBeep;

	public GameObject levelPopup;
	public Text levelNameText;
	public RectTransform levelNameHeader;
	public GameObject levelMap;
	public RectTransform levelObjectives;
	public Text levelBestTimeLabel;
	public Text levelTechLabel;
	public GameObject mapStarPreviewPrefab;
	public GameObject mapLanePreviewPrefab;
	public GameObject objectiveTogglePrefab;

	/// <summary>
	/// Parent of every map object. Its local position carries the pan offset in x and y and the
	/// zoom in z.
	/// </summary>
	public GameObject objectsFolder;		

	public void Initiate()
	{
		var persistDatas = GameObject.FindGameObjectsWithTag ("PersistData");

		if (persistDatas.Length == 0)
		{
			persistData = Instantiate (persistDataPrefab);
		}
		else
		{
			persistData = persistDatas[0].GetComponent<PersistData> ();
		}
			
		// GetComponentsInChildren also returns the folder's own transform first, so the loop
		// starts at 1 to clear the children without destroying the folder.
		var children = objectsFolder.GetComponentsInChildren<Transform>();

		for (int i = 1; i < children.Length; i++)
		{
			Destroy(children[i].gameObject);
		}

		sizeX = width * 0.75f * boxWidth;
		sizeY = height * boxHeight;

		zoom = 600f;
		minZoom = 400f;
		maxZoom = 800f;
		panSpeed = 2.0f;

		// The view starts centred on the map.
		cameraX = sizeX / 2f;
		cameraY = sizeY / 2f;

		lastZoom = zoom;

		UpdateCameraZoom ();
		UpdateCameraPosition ();

		mapBox = new GameObject[width, height];

		gridLevel = new int[width, height];
		gridColor = new int[width, height];
		gridColorA = new GameObject[width, height];
		gridColorB = new GameObject[width, height];
		gridCoords = new Vector3[width, height];
		gridActive = new bool[width, height];

		TextAsset fileData = Resources.Load<TextAsset> ("Campaign0/Data");
		XmlDocument docData = new XmlDocument ();
		docData.LoadXml (fileData.text);
		// Each Level node needs ID, X and Y attributes. X and Y must fall inside the grid, and ID
		// must not exceed the node count, or the array writes below throw.
		XmlNodeList levelNodes = docData.SelectNodes ("/Data/Level");
		levels = levelNodes.Count;

		levelName = new string[levels + 1];
		levelX = new int[levels + 1];
		levelY = new int[levels + 1];
		levelW = new float[levels + 1];
		levelH = new float[levels + 1];
		levelTech = new int[levels + 1];
		levelTechGathered = new int[levels + 1];
		levelBestTime = new float[levels + 1];
		levelComplete = new bool[levels + 1];
		levelStars = new List<Vector3>[levels + 1];
		levelLanes = new List<Vector2>[levels + 1];
		levelObj = new List<string>[levels + 1];
		levelColor = new List<Color>[levels + 1];

		foreach (XmlNode node in levelNodes)
		{
			int id = int.Parse(node.Attributes ["ID"].Value);
			int gX = int.Parse(node.Attributes ["X"].Value);
			int gY = int.Parse(node.Attributes ["Y"].Value);

			// If two levels name the same cell, the later node wins the cell.
			gridLevel [gX, gY] = id;

			levelX [id] = gX;
			levelY [id] = gY;

			if (node.Attributes ["Name"] != null) {
				levelName [id] = node.Attributes ["Name"].Value;
			} else {
				levelName [id] = "Level " + id;
			}

			if (node.Attributes ["Tech"] != null) {
				levelTech [id] = int.Parse(node.Attributes ["Tech"].Value);

				// exceptions
				if (id == 12) {
					levelTech [id]++;
				}
				if (id == 16) {
					levelTech [id] += 2;
				}
			} else {
				levelTech [id] = 0;
			}

			if (node.Attributes ["W"] != null) {
				levelW [id] = float.Parse(node.Attributes ["W"].Value);
			} else {
				levelW [id] = 0f;
			}

			if (node.Attributes ["H"] != null) {
				levelH [id] = float.Parse(node.Attributes ["H"].Value);
			} else {
				levelH [id] = 0f;
			}

			// Progress starts empty here and is only filled in from the progress file below.
			levelTechGathered [id] = 0;
			levelBestTime [id] = 0;
			levelComplete [id] = false;

			levelStars [id] = new List<Vector3> ();
			levelLanes [id] = new List<Vector2> ();
			levelObj [id] = new List<string> ();
			levelColor [id] = new List<Color> ();

			XmlNodeList starNodes = node.SelectNodes ("Star");

			foreach (XmlNode starNode in starNodes)
			{
				// The star's P attribute becomes z, which ShowLevelPopup later uses as the index
				// into levelColor.
				levelStars [id].Add (new Vector3(float.Parse (starNode.Attributes ["X"].Value), float.Parse (starNode.Attributes ["Y"].Value), float.Parse (starNode.Attributes ["P"].Value)));
			}

			XmlNodeList laneNodes = node.SelectNodes ("Lane");

			foreach (XmlNode laneNode in laneNodes)
			{
				levelLanes [id].Add (new Vector2 (float.Parse (laneNode.Attributes ["S1"].Value), float.Parse (laneNode.Attributes ["S2"].Value)));
			}

			XmlNodeList objNodes = node.SelectNodes ("Objective");

			foreach (XmlNode objNode in objNodes)
			{
				levelObj [id].Add (objNode.Attributes ["Objective"].Value);
			}

			XmlNodeList colorNodes = node.SelectNodes ("Color");

			foreach (XmlNode colorNode in colorNodes)
			{
				levelColor [id].Add (new Color (float.Parse (colorNode.Attributes ["R"].Value), float.Parse (colorNode.Attributes ["G"].Value), float.Parse (colorNode.Attributes ["B"].Value)));
			}
		}

		// With no progress file, every level stays incomplete, so only level 1 and nothing else is
		// playable.
		string fileProgress = FileManager.GetFileProgress ();

		if (!File.Exists (fileProgress)) {
			Debug.Log ("Progress file not found");
		} else {
			docData = new XmlDocument ();
			// A null resolver stops the saved file from pulling in external resources while it is
			// parsed.
			docData.XmlResolver = null;
			docData.Load (fileProgress);
			levelNodes = docData.SelectNodes ("/Data/Level");

			foreach (XmlNode node in levelNodes)
			{
				int id = int.Parse(node.Attributes ["ID"].Value);

				bool isCompleted = bool.Parse (node.Attributes ["Complete"].Value);

				if (isCompleted) {
					levelComplete [id] = true;
				}

				XmlNodeList techNodes = node.SelectNodes ("Tech");

				// Gathered tech is the number of Tech children saved for that level. Each saved
				// Level must carry Complete and BestTime attributes or parsing throws.
				levelTechGathered [id] = techNodes.Count;
				levelBestTime [id] = float.Parse (node.Attributes ["BestTime"].Value);
			}
		}

		// offset is flipped before each column, so columns 0, 2, 4 and so on are shifted up half a
		// box. For example, cell (0,0) sits at (50, 80) and cell (1,0) at (125, 40).
		bool offset = false;

		for (int x = 0; x < width; x++)
		{
			offset = !offset;

			for (int y = 0; y < height; y++)
			{
				gridCoords[x, y] = new Vector3(boxWidth * (x * 0.75f + 0.50f), boxHeight * (y + 0.5f + ((offset == true) ? 0.5f : 0.0f)), objectsFolder.transform.position.z);
				// In shifted columns the top row would stick out past the map, so it is left
				// inactive.
				gridActive [x, y] = !(offset && y == height - 1);			

				if (gridLevel [x, y] == 0) {
					gridColor [x, y] = 0;
				} else if (gridLevel [x, y] > 0 && levelComplete[gridLevel[x, y]] == false) {
					gridColor [x, y] = 1;

					if (gridLevel [x, y] == 1) {
						gridColor [x, y] = 2;
					}
				} else if (gridLevel [x, y] > 0 && levelComplete[gridLevel[x, y]] == true) {
					gridColor [x, y] = 3;
				}
			}
		}

		// Second pass: a locked cell becomes playable if any of its six hex neighbours holds a
		// completed level. Which diagonals count depends on column parity. Empty neighbours look
		// up levelComplete[0], which is never set, so they never unlock anything. Unlocks do not
		// chain, because the test reads levelComplete, not gridColor.
		offset = false;

		for (int x = 0; x < width; x++)
		{
			offset = !offset;

			for (int y = 0; y < height; y++)
			{
				if (gridColor [x, y] == 1) {
					// above
					if ((y + 1 < height) && (levelComplete [gridLevel [x, y + 1]])) {
						gridColor [x, y] = 2;
					}

					// below
					if ((y - 1 >= 0) && (levelComplete [gridLevel [x, y - 1]])) {
						gridColor [x, y] = 2;
					}

					// left
					if ((x - 1 >= 0) && (levelComplete [gridLevel [x - 1, y]])) {
						gridColor [x, y] = 2;
					}

					// right
					if ((x + 1 < width) && (levelComplete [gridLevel [x + 1, y]])) {
						gridColor [x, y] = 2;
					}

					if (offset) {
						// up right
						if ((x + 1 < width) && (y + 1 < height) && (levelComplete [gridLevel [x + 1, y + 1]])) {
							gridColor [x, y] = 2;
						}

						// up left
						if ((x - 1 >= 0) && (y + 1 < height) && (levelComplete [gridLevel [x - 1, y + 1]])) {
							gridColor [x, y] = 2;
						}
					} else {
						// down right
						if ((x + 1 < width) && (y - 1 >= 0) && (levelComplete [gridLevel [x + 1, y - 1]])) {
							gridColor [x, y] = 2;
						}

						// down left
						if ((x - 1 >= 0) && (y - 1 >= 0) && (levelComplete [gridLevel [x - 1, y - 1]])) {
							gridColor [x, y] = 2;
						}
					}
				}

				if (gridActive [x, y]) {
					gridColorA [x, y] = Instantiate (mapBoxColor [gridColor [x, y]]);
					gridColorA [x, y].transform.SetParent (objectsFolder.transform);
					gridColorA [x, y].transform.localPosition = gridCoords [x, y];

					gridColorB [x, y] = Instantiate (mapBoxColor [gridColor [x, y]]);
					gridColorB [x, y].transform.SetParent (objectsFolder.transform);
					gridColorB [x, y].transform.localPosition = gridCoords [x, y];
					gridColorB [x, y].SetActive(false);

					mapBox [x, y] = Instantiate (mapBoxPrefab);
					mapBox [x, y].transform.SetParent (objectsFolder.transform);
					mapBox [x, y].transform.localPosition = gridCoords [x, y];
				}
			}
		}

		// Star positions are divided by the larger of W and H and offset so the shorter side is
		// centred in a unit square. For example, W = 200, H = 100 and a star at (100, 50) give max
		// 200 and offsetY 0.25, so the star lands at the box centre.
		for (int id = 1; id <= levels; id++)
		{
			float max = Mathf.Max (levelW [id], levelH [id]);

			float offsetX = (1.0f - levelW[id]/max)/2;
			float offsetY = (1.0f - levelH[id]/max)/2;

			// Iterating the Vector3 list as Vector2 drops the player index in z.
			foreach (Vector2 pos in levelStars[id])
			{
				var instance = Instantiate (starPrefab);
				instance.transform.SetParent (objectsFolder.transform);
				// The whole offset is scaled by 0.7 to keep stars within 70% of the box, and z
				// becomes -7 relative to the box.
				instance.transform.localPosition = new Vector3 ((pos.x / max + offsetX) * boxWidth - boxWidth / 2, (pos.y / max + offsetY) * boxHeight - boxHeight / 2, -10f) * 0.7f + gridCoords [levelX [id], levelY [id]];
			}
		}

		levelPopup.gameObject.SetActive (false);
	}
	
	void Update()
	{
		cameraChanged = false;
		zoomChanged = false;
		positionChanged = false;

		float mouseX = Input.mousePosition.x;
		float mouseY = Input.mousePosition.y;

		float x = Input.GetAxis ("Horizontal");
		float z = Input.GetAxis ("Vertical");

		// Within 10 pixels of an edge, the axis is set by how close the cursor is, overriding
		// keyboard input: mouseX 0 gives -1 and mouseX 5 gives -0.5.
		if (persistData.panScreenEdge)
		{
			if (mouseX >= 0 && mouseX < 10)
			{
				x = -(1f - mouseX / 10);
			}

			if (mouseX > Screen.width - 10 && mouseX <= Screen.width)
			{
				x = (1f - (Screen.width - mouseX) / 10);
			}

			if (mouseY >= 0 && mouseY < 10)
			{
				z = -(1f - mouseY / 10);
			}

			if (mouseY > Screen.height - 10 && mouseY <= Screen.height)
			{
				z = (1f - (Screen.height - mouseY) / 10);
			}
		}

		if (x != 0 || z != 0) 
		{
			// Pan speed grows with zoom, so a farther map scrolls faster. For example, x = 1,
			// panSpeed 2, zoom 600 and deltaTime 0.016 move the view 19.2 units. Dividing by
			// timeScale keeps the pan rate the same whatever the game speed is.
			cameraX += x * this.panSpeed * this.zoom * Time.deltaTime / Time.timeScale;
			cameraY += z * this.panSpeed * this.zoom * Time.deltaTime / Time.timeScale;
			positionChanged = true;
			cameraChanged = true;
			UpdateCameraPosition ();
		}

		if (Input.GetAxis ("Mouse ScrollWheel") > 0 || (Input.GetKeyDown (KeyCode.Z)))
		{
			if ((this.zoom > this.minZoom) && (this.screenBounds.Contains (Input.mousePosition)))
			{
				// The world point under the cursor, at the folder's depth (zoom), is taken before the
				// zoom changes. Shifting the camera by diff * (1 - zoom / lastZoom) keeps that point
				// under the cursor.
				// Example: 600 to 540 gives a factor of 0.1, so a point 50 units off centre moves
				// the camera 5.
				Vector3 lastClick = Camera.main.ScreenToWorldPoint (new Vector3 (Input.mousePosition.x, Input.mousePosition.y, zoom));

				zoom *= 0.9f;
				if (zoom < minZoom)
				{
					zoom = minZoom;
				}
				UpdateCameraZoom ();

				Vector3 diff = lastClick - Camera.main.transform.position;

				cameraX += diff.x * (1 - zoom / lastZoom);
				cameraY += diff.y * (1 - zoom / lastZoom);

				zoomChanged = true;
				cameraChanged = true;
				UpdateCameraPosition ();
			}
		}

		if (Input.GetAxis ("Mouse ScrollWheel") < 0 || (Input.GetKeyDown (KeyCode.C)))
		{
			// Zooming out uses the same anchoring. Here the factor is negative: 600 to about 666.7
			// gives -0.111, so the camera moves away from the cursor point.
			if ((this.zoom != this.maxZoom) && (this.screenBounds.Contains (Input.mousePosition)))
			{
				Vector3 lastClick = Camera.main.ScreenToWorldPoint (new Vector3 (Input.mousePosition.x, Input.mousePosition.y, zoom));

				zoom /= 0.9f;
				if (zoom > maxZoom)
				{
					zoom = maxZoom;
				}
				UpdateCameraZoom ();

				Vector3 diff = lastClick - Camera.main.transform.position;

				cameraX += diff.x * (1 - zoom / lastZoom);
				cameraY += diff.y * (1 - zoom / lastZoom);

				zoomChanged = true;
				cameraChanged = true;
				UpdateCameraPosition ();
			}
		}

		// Stored after both zoom branches, so the next zoom compares against this frame's value.
		lastZoom = zoom;

		bool mouseOnPopup = false;

		if (levelPopup.activeSelf)
		{
			Vector3 mousePos = Input.mousePosition;
			// The popup is treated as centred on screen with sizeDelta as its pixel size.
			Vector2 size = levelPopup.gameObject.GetComponent<RectTransform>().sizeDelta;

			// if mouse on popup
			if (new Rect ((Screen.width - size.x) / 2, (Screen.height - size.y) / 2, size.x, size.y).Contains(mousePos))
			{
				mouseOnPopup = true;

				if (lastX >= 0 && lastX < width && lastY >= 0 && lastY < height || (mouseOnPopup == true && lastX != -1 && lastY != -1))
				{
					// turn off last hovered over box
					gridColorB [lastX, lastY].SetActive (false);
				}
			}
		}

		Vector2 mousePosition = Input.mousePosition;

		int mouseOverX = -1;
		int mouseOverY = -1;

		// The hovered box is the one whose screen-space centre is nearest the cursor and closer
		// than half a box width. That radius comes from projecting a point boxWidth / 2 to the
		// left, so it follows the zoom.
		float minDistance = 9999;

		for (int gridX = 0; gridX < width; gridX++)
		{
			for (int gridY = 0; gridY < height; gridY++)
			{
				if (gridActive [gridX, gridY])
				{
					Vector2 screenPos = Camera.main.WorldToScreenPoint (gridColorA [gridX, gridY].transform.position);
					Vector2 screenOffset = Camera.main.WorldToScreenPoint (gridColorA [gridX, gridY].transform.position - new Vector3(boxWidth / 2, 0, 0));

					float screenRadius = (screenPos - screenOffset).x;

					float distance = Vector2.Distance (screenPos, mousePosition);

					if ((distance < screenRadius) && (distance < minDistance) && gridActive [gridX, gridY])
					{
						minDistance = distance;
						mouseOverX = gridX;
						mouseOverY = gridY;
					}
				}
			}
		}

		// if mouse not over popup
		if (!mouseOnPopup)
		{
			// A short sound plays only when the hover moves onto a different box.
			if (mouseOverX >= 0 && mouseOverX < width && mouseOverY >= 0 && mouseOverY < height && mouseOnPopup == false)
			{
				// if new box entered
				if (lastX != mouseOverX || lastY != mouseOverY)
				{
					persistData.PlayEffectMenuShow (0.2f);
				}
			}

			if (lastX >= 0 && lastX < width && lastY >= 0 && lastY < height  || mouseOnPopup == true)
			{
				// turn off last hovered over box
				gridColorB [lastX, lastY].SetActive (false);
			}

			// lastX and lastY now hold this frame's hovered cell. ShowLevelPopup reads them just
			// below, so this assignment must happen before the click check.
			lastX = mouseOverX;
			lastY = mouseOverY;

			if (mouseOverX >= 0 && mouseOverX < width && mouseOverY >= 0 && mouseOverY < height && mouseOnPopup == false)
			{
				// turn on new hightlighted box
				gridColorB [mouseOverX, mouseOverY].SetActive (true);
			}
		}

		if (Input.GetMouseButtonDown (0) && mouseOverX != -1 && mouseOverY != -1 && mouseOnPopup == false && ignoreInput == false)
		{
			// show level popup
			ShowLevelPopup ();
			persistData.PlayEffectMenuShow (1f);
		}

		// Keeps the shown level highlighted while its popup is open, even after the hover code has
		// turned it off.
		if (levelPopup.activeSelf)
		{
			gridColorB[levelShownX, levelShownY].SetActive (true);
		}

		Vector3 mousePosRC = Input.mousePosition;
		// The folder's z equals the zoom, so ScreenToWorldPoint returns points at the map's depth.
		mousePosRC.z = objectsFolder.transform.localPosition.z;

		if (Input.GetMouseButtonDown (1))
		{
			rightClickLastCoords = Camera.main.ScreenToWorldPoint (mousePosRC);
		}

		if (Input.GetMouseButton (1))
		{
			Vector3 rightClickMove = Camera.main.ScreenToWorldPoint (mousePosRC);
			// Dragging moves the view opposite to the cursor, scaled by 1.25. The stored point
			// advances only after a move.
			if ((rightClickMove != rightClickLastCoords) && persistData.panRightClickDrag)
			{
				this.cameraX += (rightClickLastCoords.x - rightClickMove.x) * 1.25f;
				this.cameraY += (rightClickLastCoords.y - rightClickMove.y) * 1.25f;
				UpdateCameraPosition ();
				rightClickLastCoords = rightClickMove;
			}
		}

		if (Input.GetKeyDown (KeyCode.Backslash))
		{
			GenerateDataFile ();
		}

		if ((Input.GetKeyDown (KeyCode.Escape)) || (Input.GetKeyDown (KeyCode.Space)))
		{
			// levelShownX and levelShownY stay -1 until a popup has been shown once.
			if (levelShownX != -1 && levelShownY != -1)
			{
				gridColorB [levelShownX, levelShownY].SetActive (false);
			}

			CloseLevelPopup ();
		}

		ignoreInput = false;
	}

	public void LoadFile()
	{
		// Nothing happens if no resource exists for levelShown, including the -1 it holds before
		// any popup.
		TextAsset fileData = Resources.Load<TextAsset> ("Campaign0/Level " + levelShown);

		if (fileData == null)
		{
			// no file to load
			return;
		}

		persistData.level = levelShown;
		persistData.levelType = "Campaign";
		persistData.levelEdit = false;
		persistData.saveName = string.Empty;
		SceneManager.LoadScene ("Level");
	}

	public void UpdateCameraPosition()
	{
		// Clamping keeps the view centre on the map; UpdateCameraZoom applies the folder position
		// without this clamp.
		cameraX = Mathf.Clamp (cameraX, 0f, sizeX);
		cameraY = Mathf.Clamp (cameraY, 0f, sizeY);

		objectsFolder.transform.localPosition = new Vector3 (-cameraX, -cameraY, zoom);

		screenBounds = new Rect (0f, 0f, Screen.width, Screen.height);
	}

	public void UpdateCameraZoom()
	{
		objectsFolder.transform.localPosition = new Vector3(-cameraX, -cameraY, zoom);

		screenBounds = new Rect (0f, 0f, Screen.width, Screen.height);
	}

	void InstantiateEffect(GameObject effect, float volume)
	{
		effect = Instantiate(effect);
		effect.GetComponent<SoundEffect> ().persistData = persistData;
		// A volume of zero or less keeps the prefab's own soundScale. The effect survives scene
		// loads.
		if (volume > 0)
		{
			effect.GetComponent<SoundEffect> ().soundScale = volume;
		}
		DontDestroyOnLoad (effect.transform.gameObject);
	}

	public void GenerateDataFile()
	{
		var fileName = FileManager.GetFileData();

		XmlDocument doc = new XmlDocument();
		var declaration  = doc.CreateXmlDeclaration("1.0", "UTF-8", null);
		var docElement  = doc.DocumentElement;
		doc.InsertBefore(declaration, docElement);

		string ns = string.Empty;

		doc.AppendChild(doc.CreateElement(ns, "Data", ns)); 

		HashSet<string> starNames = new HashSet<string> ();

		string errors = string.Empty;

		// Every level ID from 1 to levels gets a Level element with ID, X, Y and Name. Levels
		// without a resource file get nothing more, and Initiate then reads their W, H and Tech as
		// 0.
		for (int level = 1; level <= levels; level++)
		{				
			XmlElement elementLevel  = doc.CreateElement("Level");
			elementLevel.SetAttribute ("ID", level.ToString());
			elementLevel.SetAttribute ("X", levelX[level].ToString());
			elementLevel.SetAttribute ("Y", levelY[level].ToString());
			elementLevel.SetAttribute ("Name", levelName[level].ToString());

			TextAsset fileData = Resources.Load<TextAsset> ("Campaign0/Level " + level);

			if (fileData != null)
			{
				XmlDocument docData = new XmlDocument ();
				docData.LoadXml (fileData.text);
				XmlNodeList levelNodes = docData.SelectNodes ("/Data/Level");

				foreach(XmlNode node in levelNodes)
				{
					// W and H come from SizeX and SizeY of the last /Data/Level node in the level
					// file.
					elementLevel.SetAttribute ("W", node["SizeX"].InnerText);
					elementLevel.SetAttribute ("H", node["SizeY"].InnerText);
				}

				// Stars are written in file order; the lane indices below refer to this order.
				XmlNodeList starNodes = docData.SelectNodes ("/Data/Stars/Star");

				foreach (XmlNode node in starNodes)
				{
					XmlElement star = doc.CreateElement ("Star");

					star.SetAttribute ("X", node.Attributes ["CenterPointX"].InnerText);
					star.SetAttribute ("Y", node.Attributes ["CenterPointY"].InnerText);
					star.SetAttribute ("P", node.Attributes ["Player"].InnerText);

					string starName = node.Attributes ["StarName"].InnerText;

					// Star names must be unique across the whole campaign. A duplicate is only
					// reported in the log, and the star is still written.
					if (starNames.Contains (starName))
					{
						errors += "Level " + level + ": Star name '" + starName + "' already in use\n"; 
					}
					else
					{
						starNames.Add (starName);
					}

					elementLevel.AppendChild (star);
				}

				XmlNodeList laneNodes = docData.SelectNodes ("/Data/Lanes/StarLanePath");

				foreach (XmlNode node in laneNodes)
				{
					// A lane is kept only when its first index is lower than its second, so each
					// pair that appears in both directions is stored once.
					if (int.Parse(node.Attributes ["Index1"].InnerText) < int.Parse(node.InnerText))
					{
						XmlElement lane = doc.CreateElement ("Lane");

						lane.SetAttribute ("S1", node.Attributes ["Index1"].InnerText);
						lane.SetAttribute ("S2", node.InnerText);

						elementLevel.AppendChild (lane);
					}
				}

				// Objectives come only from the children of the first Event, skipping the
				// placeholder description.
				XmlNode eventNode = docData.SelectNodes ("/Data/Events/Event") [0];

				foreach (XmlNode node in eventNode)
				{
					if ((node.Attributes ["Objective"] != null) && (string.Compare(node.Attributes ["Objective"].Value, "#Description not available#") != 0))
					{
						XmlElement objective = doc.CreateElement ("Objective");

						objective.SetAttribute ("Objective", node.Attributes ["Objective"].Value);

						elementLevel.AppendChild (objective);
					}
				}

				// Colours are written in player order, which is the order the star P values index.
				XmlNodeList colorNodes = docData.SelectNodes ("/Data/Players/Player");

				foreach (XmlNode node in colorNodes)
				{

					XmlElement color = doc.CreateElement ("Color");

					color.SetAttribute ("R", node.Attributes ["ColorR"].InnerText);
					color.SetAttribute ("G", node.Attributes ["ColorG"].InnerText);
					color.SetAttribute ("B", node.Attributes ["ColorB"].InnerText);					

					elementLevel.AppendChild (color);
				}

				XmlNodeList techNodes = docData.SelectNodes ("/Data/TechCapsules/TechCapsule");

				// The file's Tech count is written as is; Initiate adds the level 12 and 16 extras
				// when reading it.
				elementLevel.SetAttribute("Tech", techNodes.Count.ToString());
			}

			// Selecting "Data" from the document returns the root element created above.
			doc.SelectNodes ("Data").Item(0).AppendChild (elementLevel);
		}

		if (errors != string.Empty)
		{
			print (errors);
		}

		doc.Save(fileName);
	}

	public void CloseLevelPopup()
	{
		levelPopup.gameObject.SetActive (false);
		ignoreInput = true;
	}

	public void ShowLevelPopup()
	{
		if (levelShownX != -1 && levelShownY != -1)
		{
			gridColorB [levelShownX, levelShownY].SetActive (false);
		}

		// A click on an empty or locked box only clears the previous highlight. lastX and lastY
		// are the cell Update just found under the cursor.
		if ((gridColor[lastX, lastY] == 2) || (gridColor[lastX, lastY] == 3))
		{
			levelShownX = lastX;
			levelShownY = lastY;
			levelShown = gridLevel [lastX, lastY];
			levelPopup.gameObject.SetActive (true);
			levelNameText.text = levelName [levelShown];
			levelBestTimeLabel.text = "Best Time: " + persistData.GetTimeDisplay (levelBestTime [levelShown], "Small");
			levelTechLabel.text = "Tech: " + levelTechGathered [levelShown] + "/" + levelTech [levelShown];

			int currentLevel = levelShown;

			// Earlier previews and objective toggles are found by tag, so these prefabs must carry
			// those tags to be removed.
			var previews = GameObject.FindGameObjectsWithTag ("StarMapPreview");

			foreach (GameObject preview in previews)
			{
				Destroy (preview);
			}

			var toggles = GameObject.FindGameObjectsWithTag ("ObjectiveToggle");

			foreach (GameObject toggle in toggles)
			{
				Destroy (toggle);
			}				

			var folderRect = levelMap.GetComponent<RectTransform> ();

			var rectSize = folderRect.sizeDelta.x;

			var width = levelW [currentLevel];
			var height = levelH [currentLevel];

			var max = Mathf.Max (width, height);

			// The same fit as on the map: divide by the larger side, then centre the shorter one,
			// here in pixels of levelMap's width.
			var offsetX = (1.0f - width/max)/2 * rectSize;
			var offsetY = (1.0f - height/max)/2 * rectSize;

			foreach (Vector2 lane in levelLanes [currentLevel])
			{
				var instance = Instantiate (mapLanePreviewPrefab);

				var instanceRect = instance.GetComponent<RectTransform> ();

				// Each preview is placed in levelMap's space and then moved under the popup,
				// keeping its place on screen.
				instanceRect.SetParent (folderRect);

				Vector2 star1 = levelStars [currentLevel] [(int)lane.x];
				Vector2 star2 = levelStars [currentLevel] [(int)lane.y];

				star1.x = star1.x / max * rectSize + offsetX;
				star1.y = star1.y / max * rectSize + offsetY;

				star2.x = star2.x / max * rectSize + offsetX;
				star2.y = star2.y / max * rectSize + offsetY;

				var pos = (star1 + star2)/2;

				instanceRect.localPosition = pos;
					
				instanceRect.SetParent (levelPopup.GetComponent<RectTransform> ());

				// Atan of the slope gives -90 to 90 degrees, which covers a segment in either
				// direction. A vertical lane divides by zero to an infinity, whose Atan is still
				// ±90.
				float angle = (Mathf.Rad2Deg * Mathf.Atan((star1.y - star2.y)/(star1.x-star2.x)));

				// The prefab is stretched to the lane's length divided by 4 along x, with its y
				// scale fixed at 4.
				instanceRect.localScale = new Vector3(Vector3.Distance(star1, star2)/4f, 4f, 1f);
				instanceRect.Rotate(new Vector3(0f, 0f, angle));
			}

			foreach (Vector3 pos in levelStars [currentLevel])
			{
				var instance = Instantiate (mapStarPreviewPrefab);

				var instanceRect = instance.GetComponent<RectTransform> ();

				instanceRect.SetParent (folderRect);

				instanceRect.localPosition = new Vector3 (pos.x / max * rectSize + offsetX, pos.y / max * rectSize + offsetY, 0f);

				instanceRect.SetParent (levelPopup.GetComponent<RectTransform> ());

				// The star's player index must be below the number of colours read for the level.
				instance.GetComponent<Image> ().color = levelColor[currentLevel] [(int)pos.z];
			}

			int row = 0;

			foreach (string objective in levelObj[currentLevel])
			{
				if (string.Compare(objective, "#Description not available#") != 0)
				{
					var instance = Instantiate (objectiveTogglePrefab);

					var instanceRect = instance.GetComponent<RectTransform> ();

					instanceRect.SetParent (levelObjectives);

					// Objectives stack downward 25 units apart from the top of levelObjectives,
					// and only objectives that are shown advance the row.
					instanceRect.localPosition = new Vector3 (0f, levelObjectives.sizeDelta.y - 25 * row, 0f);

					var instanceText = instance.GetComponentInChildren<Text>();

					instanceText.text = objective;

					row++;
				}
			}
		}
	}
}
