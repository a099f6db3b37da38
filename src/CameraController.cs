/*
 * Drives the orthographic main camera over the map. Each frame it pans from arrow keys or the
 * screen edge and zooms toward the cursor; while a target from SetCameraTarget is pending, it
 * glides toward that target instead. Every change goes through UpdateCameraPosition or
 * UpdateCameraZoom, which end in UpdateBounds so the view rectangles and map border stay in step.
 * The changed flags are cleared at the start of each Update, so they report only this frame's
 * moves.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class CameraController : MonoBehaviour {

	public bool cameraAtMaxZoom = true;

	public GameController game;

	public float zoomIncrement, minZoom, midZoom, maxZoom;

	public float lastZoom;
	public float zoom;

	public float panSpeed;

	public float sizeX, sizeY;

	public float cameraX, cameraY;
	public Text displayText, displayText2;

	public GameObject background;
	public Renderer backgroundRenderer;
	public Transform backgroundTransform;

	public GameObject nebula;
	public Renderer nebulaRenderer;
	public Transform nebulaTransform;

	public bool cameraChanged, zoomChanged, positionChanged;

	/// <summary>
	/// World units per screen pixel, set in UpdateCameraZoom and used by UpdateBounds and
	/// WorldToScreenPoint.
	/// </summary>
	public float gameUnitToPixel;

	public float targetX, targetY, targetZoom, targetTime;
	public bool targeting;

	void Awake() {
		backgroundRenderer = background.GetComponent<Renderer>();
		backgroundTransform = background.transform;
	}

	void Start () {
		minZoom = 50;
		midZoom = maxZoom;
		panSpeed = 3;
		lastZoom = zoom;
		fpsTimeLeft = 1.0f;
	}

	private float fpsAccumulated;
	private int fpsFrames;
	private float fpsTimeLeft;
	public Text fpsText;

	public Rect screenWorldBounds, screenWorldBoundsExtra, screenBounds;

	void Update () {
			// Recomputed every frame, so the middle zoom step stays 80% of maxZoom.
			midZoom = maxZoom * .8f;
			if(game.debugMode == 1) {
				CodeProfiler.Begin("Camera");
			}
			cameraChanged = false;
			zoomChanged = false;
			positionChanged = false;

        fpsTimeLeft -= Time.deltaTime;
        // deltaTime is scaled by timeScale, so this ratio gives the real frame rate regardless of
        // game speed.
        fpsAccumulated += Time.timeScale/Time.deltaTime;
        fpsFrames++;
        
        if(fpsTimeLeft <= 0.0) {
            fpsText.text = Mathf.Round(fpsAccumulated/fpsFrames) + " FPS      " +  Mathf.Round(game.elapsedTime) + "s";
            fpsTimeLeft = 1.0f;
            fpsAccumulated = 0;
            fpsFrames = 0;
        }
			displayText2.text = "Mouse X:" + Mathf.Floor(Input.mousePosition.x * gameUnitToPixel + screenWorldBounds.x) + " Y:" + Mathf.Floor(Input.mousePosition.y * gameUnitToPixel + screenWorldBounds.y);

			if(!game.panelMenuShown) {
				if(targeting == false) {

					float inputX = Input.mousePosition.x, inputY = Input.mousePosition.y;

					float arrowInputX = game.checkInput ? Input.GetAxis("Horizontal") : 0, arrowInputY = game.checkInput ? Input.GetAxis("Vertical") : 0;

					// Within 10 pixels of an edge the pan ramps linearly and overrides the arrow
					// keys: inputX 5 gives -0.5, inputX 0 gives -1.
					if(game.persistData.panScreenEdge) {
						if(inputX >= 0 && inputX < 10)
							arrowInputX = -(1 - (inputX / 10));
						if(inputX > Screen.width - 10 && inputX <= Screen.width)
							arrowInputX = 1 - ((Screen.width - inputX) / 10);
						if(inputY >= 0 && inputY < 10)
							arrowInputY = -(1 - (inputY / 10));
						if(inputY > Screen.height - 10 && inputY <= Screen.height)
							arrowInputY = 1 - ((Screen.height - inputY) / 10);
					}
					if(arrowInputX != 0 || arrowInputY != 0) { 
						// Scaling by zoom keeps the pan speed steady relative to the screen, and
						// dividing by timeScale cancels game speed.
						cameraX += arrowInputX * panSpeed * zoom * Time.deltaTime / Time.timeScale;
						cameraY += arrowInputY * panSpeed * zoom * Time.deltaTime / Time.timeScale;
						positionChanged = true;
						cameraChanged = true;
						UpdateCameraPosition();
					}

					bool allowInput = true, allowHotkeys = true;
					Vector3 pointerPos = Input.mousePosition;

					// The debug panel area blocks wheel zoom but not the Z/C hotkeys.
					if(game.debugMode >= 0 && !game.editMode) {
						if(new Rect(Screen.width - 500, Screen.height / 2 + 250 - (game.debugMode == 0 ? 400 : 160), 500, (game.debugMode == 0 ? 400 : 160)).Contains(pointerPos))
							allowInput = false;
					}
					if(game.panelEditor.panelEvents.activeSelf) {
						Vector2 eventPanelSizeDelta = game.panelEditor.panelEvents.GetComponent<RectTransform>().sizeDelta;
						if(new Rect((Screen.width - eventPanelSizeDelta.x) / 2 + game.panelEditor.panelEventsRectTransform.localPosition.x, (Screen.height - eventPanelSizeDelta.y) / 2 + game.panelEditor.panelEventsRectTransform.localPosition.y, eventPanelSizeDelta.x, eventPanelSizeDelta.y).Contains(pointerPos)) {
							allowInput = false;
							if(game.panelEditor.IgnoreInput())
								allowHotkeys = false;
						}
					}
					if((Input.GetAxis("Mouse ScrollWheel") > 0 && allowInput) || (Input.GetKeyDown(KeyCode.Z) && !game.ctrl && allowHotkeys) ) {
						if(zoom > minZoom && screenBounds.Contains(Input.mousePosition)) {
							Vector3 worldPoint = Camera.main.ScreenToWorldPoint(Input.mousePosition);
							// From full zoom-out the first step jumps to midZoom; later steps
							// shrink by 20%, never below minZoom.
							if(zoom == maxZoom) {
								zoom = midZoom;
							} else {
								zoom = Mathf.Clamp(zoom * .8f, minZoom, midZoom);
							}
							UpdateCameraZoom();
							// Moving by the cursor offset times (1 - new/old zoom) keeps the point
							// under the cursor fixed: zooming 100 to 80 with the point 50 units
							// right shifts the camera 10 right.
							Vector3 relativePoint = worldPoint - transform.position;
							cameraX += relativePoint.x * (1 - zoom / lastZoom);
							cameraY += relativePoint.y * (1 - zoom / lastZoom);

							zoomChanged = true;
							cameraChanged = true;
							UpdateCameraPosition();
						}
					}
					if((Input.GetAxis("Mouse ScrollWheel") < 0 && allowInput) || (Input.GetKeyDown(KeyCode.C) && !game.ctrl && allowHotkeys) ) { 
						if(zoom != maxZoom && screenBounds.Contains(Input.mousePosition)) {
							Vector3 worldPoint = Camera.main.ScreenToWorldPoint(Input.mousePosition);
							// Each step grows by 1/0.8; any result past midZoom snaps to maxZoom.
							if(zoom <= midZoom)
								zoom /= .8f;
							if(zoom > midZoom)
								zoom = maxZoom;
							UpdateCameraZoom();
							Vector3 relativePoint = worldPoint - transform.position;
							cameraX += relativePoint.x * (1 - zoom / lastZoom);
							cameraY += relativePoint.y * (1 - zoom / lastZoom);

							zoomChanged = true;
							cameraChanged = true;
							UpdateCameraPosition();
						}
					}
				} else {
					targetTime = targetTime - Time.deltaTime;
                    if (targetTime <= 0.0)
			{
						targeting = false;
						cameraX = targetX;
						cameraY = targetY;
						zoom = targetZoom;
					} else {
						// Each frame closes deltaTime/(remaining+deltaTime) of the gap, giving a
						// linear approach that lands as targetTime runs out.
						cameraX -= (cameraX - targetX) / (targetTime + Time.deltaTime) * Time.deltaTime;
						cameraY -= (cameraY - targetY) / (targetTime + Time.deltaTime) * Time.deltaTime;
						zoom -= (zoom - targetZoom) / (targetTime + Time.deltaTime) * Time.deltaTime;
					}
					zoomChanged = true;
					positionChanged = true;
					cameraChanged = true;
					UpdateCameraPosition();
					UpdateCameraZoom();
				}
				// Baseline for next frame's zoom ratio.
				lastZoom = zoom;
			}
			if(game.debugMode == 1) {
				CodeProfiler.End("Camera");
			}
		}
	
	public void UpdateCameraPosition() {
		cameraX = Mathf.Clamp(cameraX, 0, sizeX);
		cameraY = Mathf.Clamp(cameraY, 0, sizeY);

		transform.position = new Vector3(cameraX, cameraY, -100);

		// Textures scroll at a quarter and a thirty-second of the camera's map fraction, giving
		// parallax.
		backgroundRenderer.material.mainTextureOffset = new Vector2(cameraX/sizeX/4,cameraY/sizeY/4);
		nebulaRenderer.material.mainTextureOffset = new Vector2(cameraX/sizeX/32,cameraY/sizeY/32);

		displayText.text = "Zoom: " + Mathf.Floor(zoom) + " X:" + Mathf.Floor(cameraX) + " Y:" + Mathf.Floor(cameraY);

		UpdateBounds();
	}

	public void UpdateCameraZoom() {
		Camera.main.orthographicSize = zoom;

		backgroundTransform.localScale = new Vector3(zoom * 8,zoom * 8, 1);

		nebulaTransform.localScale = new Vector3(1,1,1);

		displayText.text = "Zoom: " + Mathf.Floor(zoom) + " X:" + Mathf.Floor(cameraX) + " Y:" + Mathf.Floor(cameraY);

		// orthographicSize is half the visible height, so this yields world units per pixel.
		gameUnitToPixel = zoom * 2 / Camera.main.pixelHeight;

		cameraAtMaxZoom = zoom == maxZoom;

		UpdateBounds();
	}

	public void UpdateBounds() {
		// Visible world rectangle centred on the camera; the Extra version pads each side by 10
		// units.
		screenWorldBounds = new Rect(cameraX - Screen.width / 2 * gameUnitToPixel, cameraY - Screen.height / 2 * gameUnitToPixel, Screen.width * gameUnitToPixel, Screen.height * gameUnitToPixel);

		screenWorldBoundsExtra = new Rect(screenWorldBounds.x - 10, screenWorldBounds.y - 10, screenWorldBounds.width + 20, screenWorldBounds.height + 20);
		screenBounds = new Rect(0, 0, Screen.width, Screen.height);

		if(game.panelEditor.mapBorder != null) {
			// The map border shows only past zoom 500, sized from map units to pixels.
			if(zoom > 500) {
				game.panelEditor.mapBorderRectTransform.transform.position = WorldToScreenPoint(new Vector3(game.sizeX, game.sizeY, 0) / 2);
				game.panelEditor.mapBorderRectTransform.sizeDelta = new Vector2(game.sizeX, game.sizeY) / gameUnitToPixel;
				game.panelEditor.mapBorder.SetActive(true);
			} else {
				game.panelEditor.mapBorder.SetActive(false);
			}
		}
	}

	public void SetCameraTarget(float x, float y, float z, float time) {
		targetX = x;
		targetY = y;
		targetZoom = z;
		// Update counts this down with scaled deltaTime, so scaling here makes the glide last time
		// real seconds.
		targetTime = time * Time.timeScale;

		targeting = true;
	}

	/// <summary>
	/// Inverse of the mapping behind screenWorldBounds; returns pixel coordinates.
	/// </summary>
	public Vector3 WorldToScreenPoint(Vector3 worldCoords) {
		return new Vector3((worldCoords.x - cameraX) / gameUnitToPixel + Screen.width / 2, (worldCoords.y - cameraY) / gameUnitToPixel + Screen.height / 2, 0);
	}
}
