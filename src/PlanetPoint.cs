using UnityEngine;

/// <summary>
/// A planet orbiting its star. The root object is scaled to the diameter and carries the owner's
/// light. Its child "planet" is the visual body that spins and holds the modules, one per slot
/// around a ring moduleDistance beyond the surface. GameController.DebrisUpdate advances
/// orbitRotation and the spin and then calls UpdatePosition.
/// </summary>
public class PlanetPoint : MonoBehaviour {

	public GameController game;
	public int planetNumber;
	public int starNumber;
	public int player;
	public int planetType;
	public string planetName;
	public float planetRadius;
	public bool destroyed;

	public Vector3 orbitPoint;
	public Vector2 centerPoint2;
	public float orbitDistance;
	public float orbitSpeed;
	public float orbitRotation;
	public float rotationSpeed;

	// 0 none, 1 supply, 2 metal, 3 build speed, 4 research, 5 attack speed, 6 health. The values
	// are fractions, e.g. bonusBuildSpeed 0.2 builds in 80% of the time.
	public int bonusType;
	public float bonusSupply;
	public float bonusMetal;
	public float bonusBuildSpeed;
	public float bonusResearch;
	public float bonusAttackSpeed;
	public float bonusHealth;

	public GameObject planet;
	public Transform planetTransform;
	public Light planetLight;
	public GameObject prefabConnector;

	public GameObject selectionBox;
	public float selectionBoxPadding = 8f;

	public int modules;
	public int moduleCount;
	public int moduleIndexStart;
	public int moduleIndexEnd;
	public float moduleAngle;
	public float moduleDistance = 2f;
	public int[] moduleType;
	public GameObject[] module;
	public GameObject[] moduleConnectorLeft;
	public GameObject[] moduleConnectorCenter;
	public GameObject[] moduleConnectorRight;

	void Start () {

		// A planet loaded as destroyed stays hidden outside the editor.
		if (destroyed && !game.editMode) {
			gameObject.SetActive(false);
		}

	}

	/// <summary>
	/// Call right after setting game. Builds the body and the empty slots, so modules can be added
	/// before Start.
	/// </summary>
	public void SetPlanetPoint(int starnumber, int planetnumber, int playernumber, int planettype, float orbitdistance, float orbitspeed, float orbitrotation, float rotationspeed, float planetradius) {

		starNumber = starnumber;
		planetNumber = planetnumber;
		player = playernumber;
		planetType = planettype;
		orbitDistance = orbitdistance;
		orbitSpeed = orbitspeed;
		orbitRotation = orbitrotation;
		rotationSpeed = rotationspeed;
		planetRadius = planetradius;

		// Every planet owns a block of moduleMax flat module ids; the end is inclusive. The slots
		// in use are the floor of the radius, e.g. radius 3.7 gives 3 slots 120 degrees apart.
		moduleIndexStart = planetNumber * game.moduleMax;
		moduleIndexEnd = moduleIndexStart + game.moduleMax - 1;
		modules = Mathf.FloorToInt(planetRadius);
		moduleAngle = 2 * Mathf.PI / modules;
		moduleType = new int[game.moduleMax];
		module = new GameObject[game.moduleMax];
		moduleConnectorLeft = new GameObject[game.moduleMax];
		moduleConnectorCenter = new GameObject[game.moduleMax];
		moduleConnectorRight = new GameObject[game.moduleMax];

		transform.SetParent(game.folderPlanets.transform);
		transform.localScale = new Vector3(planetRadius * 2, planetRadius * 2, planetRadius * 2);

		planet = Instantiate(game.prefabPlanet[planetType]);
		planetTransform = planet.transform;
		planetTransform.SetParent(transform);
		planetTransform.position = transform.position;
		planetTransform.localScale = new Vector3(1, 1, 1);

		orbitPoint = game.stars[starNumber].centerPoint;
		UpdatePosition();
		UpdateOwner(player, 0, 0);

	}

	/// <summary>
	/// Places the planet on its orbit, measured in radians from +x around orbitPoint.
	/// </summary>
	public void UpdatePosition() {

		centerPoint2 = new Vector2(orbitPoint.x + Mathf.Cos(orbitRotation) * orbitDistance, orbitPoint.y + Mathf.Sin(orbitRotation) * orbitDistance);
		transform.position = new Vector3(centerPoint2.x, centerPoint2.y, transform.position.z);

	}

	/// <summary>
	/// The star's light is passed on scaled down and reaching past the planet: range 200 and
	/// intensity 8 give 20 + the diameter and 0.5.
	/// </summary>
	public void UpdateOwner(int playernumber, float lightRange, float lightIntensity) {

		player = playernumber;
		planetLight.color = game.color[player];
		planetLight.range = lightRange / 10 + planetRadius * 2;
		planetLight.intensity = lightIntensity / 16;

	}

	public void AddSelectionBox() {

		selectionBox = Instantiate(game.prefabSelectionBox, transform.position, game.prefabSelectionBox.transform.rotation);
		selectionBox.transform.localScale = new Vector3(planetRadius * 2 + selectionBoxPadding, planetRadius * 2 + selectionBoxPadding, planetRadius * 2 + selectionBoxPadding);
		selectionBox.transform.SetParent(transform);

	}

	/// <summary>
	/// Puts a new module of the given type into an empty slot, owned by the planet's owner, with
	/// its three connectors, marked as building when startBuilding is set. The caller registers it
	/// and starts its construction or sets its state.
	/// </summary>
	public void AddModule(int type, int slot, bool startBuilding) {

		// The slot angle follows the body's current spin, as in Module.Start. Modules sit at z -10,
		// connectors at 0.
		float angle = planet.transform.eulerAngles.z * Mathf.Deg2Rad + moduleAngle * slot;
		float distance = planetRadius + moduleDistance;

		module[slot] = Instantiate(game.prefabModule[type]);
		module[slot].transform.position = transform.position + new Vector3(Mathf.Cos(angle) * distance, Mathf.Sin(angle) * distance, -10);
		module[slot].transform.eulerAngles = new Vector3(0, 0, angle * Mathf.Rad2Deg + 90);
		module[slot].transform.SetParent(planet.transform);

		Module newModule = module[slot].GetComponent<Module>();
		newModule.game = game;
		newModule.planet = this;
		newModule.planetNumber = planetNumber;
		newModule.starNumber = starNumber;
		newModule.moduleNumber = slot;
		newModule.player = player;

		// Side connectors sit a quarter slot either side, so neighbours meet halfway; each spans
		// half the ring arc of a slot plus 0.25 of overlap. The centre one bridges the gap from
		// the surface to the ring.
		float width = distance * Mathf.PI / modules + 0.25f;
		moduleConnectorLeft[slot] = AddConnector(angle + moduleAngle / 4, distance, width, 90, newModule.transform);
		moduleConnectorRight[slot] = AddConnector(angle - moduleAngle / 4, distance, width, 90, newModule.transform);
		moduleConnectorCenter[slot] = AddConnector(angle, planetRadius + moduleDistance * 0.5f, moduleDistance, 0, newModule.transform);

		moduleType[slot] = type;
		moduleCount++;

		newModule.building = startBuilding;

	}

	GameObject AddConnector(float angle, float distance, float length, float turn, Transform parent) {

		GameObject connector = Instantiate(prefabConnector);
		connector.transform.position = transform.position + new Vector3(Mathf.Cos(angle) * distance, Mathf.Sin(angle) * distance, 0);
		connector.transform.localScale = new Vector3(length, 0.5f, 1);
		connector.transform.eulerAngles = new Vector3(0, 0, angle * Mathf.Rad2Deg + turn);
		connector.transform.SetParent(parent);
		return connector;

	}

}
