/*
 * A Unity component for one asteroid, moon or drifting debris piece: Start files it under the
 * game's asteroid, moon or debris folder by debriType, then sets its first scale and position.
 * UpdatePosition places it from orbitType, and UpdateScale sizes it from its metal. HarvestDebri
 * removes metal and then either rescales the object or removes it through the game and destroys
 * it. Type-2 pieces drain themselves each unpaused frame. Start reads game, so game must be set
 * before Start runs.
 */
using System;
using UnityEngine;

public class Debris : MonoBehaviour
{
	public int debriID;
	public int starNumber;
	public int debriType;
	public int orbitType;
	public int orbitObjectID;
	public Vector2 orbitPoint;
	public float orbitDistance;
	public float orbitSpeed;
	public float orbitRotation;
	public float rotationSpeed;
	public double metal;
	public float driftX;
	public float driftY;

	public GameController game;
	public CameraController cameraController;
	public Vector2 centerPoint2;
	public Renderer debriRenderer;
	public GameObject selectionBox;

	public float selectionLastClick;
	public int selectionClickNumber;

	/// <summary>
	/// Seconds a type-2 piece drains at the slow rate before the faster drain in Update begins.
	/// </summary>
	public float time = 300f;
	public Color color = new Color(0.4f, 0.4f, 0.4f);
	public int ring = -1;
	public float selectionBoxPadding = 8f;
	public float selectionDoubleClickTime = 0.5f;

	// Use this for initialization
	void Start()
	{
		centerPoint2 = new Vector2(this.transform.position.x, this.transform.position.y);

		if (debriType == 0)
		{
			this.transform.SetParent(game.folderAsteroids.transform);
			this.transform.position = new Vector3 (this.transform.position.x, this.transform.position.y, 1f);
		}
		else if (debriType == 1)
		{
			this.transform.SetParent(game.folderMoons.transform);
			this.transform.position = new Vector3 (this.transform.position.x, this.transform.position.y, 1f);
		}
		else if (debriType == 2)
		{
			this.transform.SetParent(game.folderDebris.transform);
			this.transform.position = new Vector3 (this.transform.position.x, this.transform.position.y, -60f);

			// A preset drift is kept; only zero drift gets a random direction, with speed under 1
			// unit per second.
			if (driftX == 0 && driftY == 0)
			{
				Vector2 circlePoint = UnityEngine.Random.insideUnitCircle;
				driftX = circlePoint.x;
				driftY = circlePoint.y;
			}
		}

		if(debriType == 1)
			debriRenderer.material.color = color;

		cameraController = game.cameraController;

		// Scale and position are set before the renderer is enabled, so the first drawn frame is
		// already correct.
		UpdateScale();
		UpdatePosition();
			
		debriRenderer.enabled = true;
	}

	// Update is called once per frame
	void Update()
	{
		if (game.debugMode == 1)
		{
			CodeProfiler.Begin("Debris");
		}

		if (debriType == 2 && !game.paused)
		{
			// Slow self-drain of 2 metal per second, capped at 100 per call.
			HarvestDebri(100f, 2f);

			time -= Time.deltaTime;

			// Squared distances are compared, so no square root is needed; this adds 100 metal per
			// second to the drain rather than removing the piece at once.
			if (time < 0f || (centerPoint2 - game.stars[starNumber].centerPoint2).sqrMagnitude > game.stars[starNumber].systemSizeMagnitude)
			{
				HarvestDebri(100f, 100f);
			}
		}

		if (game.debugMode == 1)
		{
			CodeProfiler.End("Debris");
		}
	}

	public void UpdatePosition()
	{
		switch (orbitType)
		{
			case 0: // Drift (debris)
				// Drift accumulates from the current position, while orbit cases rebuild it from
				// orbitRotation, which this method never advances.
				centerPoint2 += new Vector2(driftX, driftY) * Time.deltaTime;
				break;
			case 1: // Around sun (asteroid)
				orbitPoint = game.stars[orbitObjectID].centerPoint2;
				centerPoint2 = new Vector2(orbitPoint.x + Mathf.Cos(orbitRotation) * orbitDistance, orbitPoint.y + Mathf.Sin(orbitRotation) * orbitDistance);
				break;
			case 2: // Around planet (moon)
				orbitPoint = game.planets[orbitObjectID].centerPoint2;
				centerPoint2 = new Vector2(orbitPoint.x + Mathf.Cos(orbitRotation) * orbitDistance, orbitPoint.y + Mathf.Sin(orbitRotation) * orbitDistance);
				break;
		}

		this.transform.position = new Vector3(centerPoint2.x, centerPoint2.y, this.transform.position.z);
	}

	public void UpdateScale()
	{
		float scale = 0f;

		if (debriType == 0)
		{
			// Example: metal 400 gives sqrt 20 / 15 ≈ 1.33, but metal 100 gives 0.67, which is
			// raised to 1.
			scale = Mathf.Pow((float)metal, 0.5f) / 15f;
			if (scale < 1f)
				scale = 1f;
		}
		else if (debriType == 1)
		{
			scale = Mathf.Pow((float)metal, 0.5f) / 250f;
			if (scale < 1f)
				scale = 1f;
		}
		else if (debriType == 2)
		{
			// Type 2 has no minimum, so metal 49 gives scale 1 and near-empty pieces shrink toward
			// 0.
			scale = Mathf.Pow((float)metal, 0.5f) / 7f;
		}

		this.transform.localScale = new Vector3(scale, scale, 1f);

		// AddSelectionBox sizes its box with this padding, and parents it so the box follows the
		// object.
		selectionBoxPadding = scale * 1.5f;
	}

	public void AddSelectionBox()
	{
		selectionBox = Instantiate(game.prefabSelectionBox, this.transform.position, game.prefabSelectionBox.transform.rotation);
		selectionBox.transform.localScale = new Vector3(selectionBoxPadding, selectionBoxPadding, selectionBoxPadding);
		selectionBox.transform.SetParent(this.gameObject.transform);
	}

	public void DestroyDebri()
	{
		game.RemoveDebri(debriID, starNumber);

		Destroy(this.gameObject);
	}

	public float HarvestDebri(float maxCapacity, float harvestSpeed)
	{

		if (debriType == 1)
		{
			// Moons drain ten times slower, so speed 2 becomes 0.2 per second.
			harvestSpeed = harvestSpeed / 10f; // for moons
		}

		double harvestAmount = harvestSpeed * Time.deltaTime;

		// Example: speed 2 at deltaTime 0.02 asks for 0.04; with 0.03 metal left, 0.03 is taken,
		// metal reaches 0 and the object is destroyed.
		if (harvestAmount > metal)
		{
			harvestAmount = metal;
		}

		if (harvestAmount > maxCapacity)
		{
			harvestAmount = maxCapacity;
		}

		metal -= harvestAmount;

		if (metal <= 0)
			DestroyDebri();
		else
			UpdateScale();

		return (float)harvestAmount;
	}
}
