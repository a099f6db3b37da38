/*
 * Drives a battle-simulator setup menu whose sliders, dropdowns and colour swatches mirror the
 * fields of a PersistData object. Initiate must run first: it finds or creates that object, loads
 * its settings into the controls and builds a 7×5 grid of colour boxes. LoadSettings copies stored
 * values into controls and labels, and SetSettings copies controls back, saves, then reloads.
 * Randomize, ResetDefault and colour picking all end in one of these two paths. GenerateMap saves
 * the settings and loads the level scene.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class MenuBattleSimulator : MonoBehaviour {

	public PersistData persistData;
	public PersistData persistDataPrefab;
	public GameObject effectMenuClick;

	public Slider stars;
	public Slider systemSize;
	public Slider planets;
	public Slider mapSize;
	public Slider lanes;
	public Slider enemies;
	public Dropdown[] playerDifficulty;
	public Image[] playerColor;
	public Dropdown[] playerTeam;
	public Slider metalStart;
	public Slider metalStorage;
	public Slider researchStart;
	public Slider researchStorage;
	public Slider command;
	public Slider upgradeModules;
	public Slider upgradeEconomy;
	public Slider upgradeMilitary;

	public Text labelStars;
	public Text labelSystemSize;
	public Text labelPlanets;
	public Text labelMapSize;
	public Text labelLanes;
	public Text labelEnemies;
	public Text[] labelplayer;
	public Text labelMetalStart;
	public Text labelMetalStorage;
	public Text labelResearchStart;
	public Text labelResearchStorage;
	public Text labelCommand;
	public Text labelUpgradeModules;
	public Text labelUpgradeEconomy;
	public Text labelUpgradeMilitary;

	public GameObject colorPicker;
	public GameObject colorBoxPrefab;
	/// <summary>
	/// Index into playerColor of the swatch the open colour picker will change; set by
	/// ShowColorPicker and read by SetPlayerColor.
	/// </summary>
	public int colorPickerPlayer;

	public void Initiate() {
		// Reuses the first tagged PersistData object if one exists, so a new one is instantiated
		// from the prefab only when none is found.
		GameObject[] persistents = GameObject.FindGameObjectsWithTag("PersistData");
		if(persistents.Length == 0) {
			persistData = Instantiate(persistDataPrefab);
		}
		else {
			persistData = persistents[0].GetComponent<PersistData>();
		}
		persistData.LoadSettings();
		LoadSettings();

		//Color Picker
		colorPicker.SetActive(true);
		Transform[] existing = colorPicker.GetComponentsInChildren<Transform>();
		// Index 0 is the picker's own Transform and index 1 the first child found, so only the
		// remaining entries are destroyed.
		for (int i = 2; i < existing.Length; i++) {
			Destroy(existing[i].gameObject);
		}
		Image[,] colorBox = new Image[7,5];
		for (int i = 0; i < 7; i++) {
			for (int j = 0; j < 5; j++) {
				GameObject instance = Instantiate(colorBoxPrefab);
				instance.transform.SetParent(colorPicker.transform);
				// Boxes sit 20 units apart, right along i and down along j; for example box [2,3]
				// lands at (43, -63).
				instance.transform.localPosition = new Vector3(3 + i * 20, -3 - j * 20, 0);
				// Takes the second Image in the instance's hierarchy as the swatch to colour.
				colorBox[i,j] = instance.GetComponentsInChildren<Image>()[1];
				colorBox[i,j].gameObject.GetComponentInChildren<ColorBox>().battleSimulator = this;
			}
		}

		// Fills all 35 boxes with fixed RGB values given as 0–255 components divided by 255.
		colorBox[0,0].color = new Color(77/255f, 0, 0);
		colorBox[0,1].color = new Color(153/255f, 0, 0);
		colorBox[0,2].color = new Color(230/255f, 0, 0);
		colorBox[0,3].color = new Color(255/255f, 51/255f, 51/255f);
		colorBox[0,4].color = new Color(255/255f, 127/255f, 127/255f);

		colorBox[1,0].color = new Color(77/255f, 31/255f, 0);
		colorBox[1,1].color = new Color(153/255f, 61/255f, 0);
		colorBox[1,2].color = new Color(230/255f, 92/255f, 0);
		colorBox[1,3].color = new Color(255/255f, 133/255f, 51/255f);
		colorBox[1,4].color = new Color(255/255f, 179/255f, 128/255f);

		colorBox[2,0].color = new Color(77/255f, 77/255f, 0);
		colorBox[2,1].color = new Color(153/255f, 153/255f, 0);
		colorBox[2,2].color = new Color(230/255f, 230/255f, 0);
		colorBox[2,3].color = new Color(255/255f, 255/255f, 51/255f);
		colorBox[2,4].color = new Color(255/255f, 255/255f, 128/255f);

		colorBox[3,0].color = new Color(15/255f, 61/255f, 15/255f);
		colorBox[3,1].color = new Color(20/255f, 123/255f, 30/255f);
		colorBox[3,2].color = new Color(45/255f, 185/255f, 45/255f);
		colorBox[3,3].color = new Color(91/255f, 215/255f, 91/255f);
		colorBox[3,4].color = new Color(152/255f, 230/255f, 152/255f);

		colorBox[4,0].color = new Color(0, 0, 77/255f);
		colorBox[4,1].color = new Color(0, 0, 153/255f);
		colorBox[4,2].color = new Color(0, 0, 230/255f);
		colorBox[4,3].color = new Color(51/255f, 51/255f, 255/255f);
		colorBox[4,4].color = new Color(128/255f, 128/255f, 255/255f);

		colorBox[5,0].color = new Color(38/255f, 0, 77/255f);
		colorBox[5,1].color = new Color(77/255f, 0, 153/255f);
		colorBox[5,2].color = new Color(115/255f, 0, 230/255f);
		colorBox[5,3].color = new Color(153/255f, 51/255f, 255/255f);
		colorBox[5,4].color = new Color(191/255f, 128/255f, 255/255f);

		colorBox[6,0].color = new Color(51/255f, 51/255f, 51/255f);
		colorBox[6,1].color = new Color(102/255f, 102/255f, 102/255f);
		colorBox[6,2].color = new Color(153/255f, 153/255f, 153/255f);
		colorBox[6,3].color = new Color(204/255f, 204/255f, 204/255f);
		colorBox[6,4].color = new Color(1, 1, 1);

		//Hide color picker
		colorPicker.SetActive(false);
	}
	private void LoadSettings() {
		stars.value = persistData.stars;
		systemSize.value = persistData.systemSize;
		planets.value = persistData.planets;
		// The map-size slider stores a quarter-thousandth of the real size, so a map size of 1000
		// shows as 4; SetSettings multiplies by 250 to reverse it.
		mapSize.value = persistData.mapSize / 250f;
		lanes.value = (persistData.lanes * 10);
		enemies.value = persistData.enemies;

		labelStars.text = "Stars: " + persistData.stars;
		labelSystemSize.text = "System Size: " + (int)persistData.systemSize;
		labelPlanets.text = "Planets: " + persistData.planets;
		labelMapSize.text = "Map Size: " + (int)persistData.mapSize;
		labelLanes.text = "Star Lanes: " + persistData.lanes;
		labelEnemies.text = "Enemies: " + persistData.enemies;

		// Player slots 1 to 6 are used and slot 0 is skipped, so every per-player array needs at
		// least 7 entries. Slot i is shown when enemies ≥ i−1; with 2 enemies, slots 1 to 3 are
		// visible.
		for(int i = 1; i <= 6; i++) {
			labelplayer[i].gameObject.SetActive(enemies.value >= (i-1));
			playerColor[i].transform.parent.gameObject.SetActive(enemies.value >= (i-1));
			playerTeam[i].gameObject.SetActive(enemies.value >= (i-1));
			if(i > 1) playerDifficulty[i].gameObject.SetActive(enemies.value >= (i-1));

			playerColor[i].color = persistData.playerColor[i];
			SetDropdownValue(playerTeam[i], persistData.playerTeam[i] - 1);
			// Inverts the stored difficulty (6 − index)² + 1 written by SetSettings. A stored 17
			// gives √16 = 4, so dropdown index 2.
			if(i > 1) SetDropdownValue(playerDifficulty[i], 6 - (int)Mathf.Sqrt(persistData.playerDifficulty[i] - 1f));
		}

		// Resource sliders use scaled units: metal in steps of 500, research in steps of 50,
		// command in steps of 5.
		metalStart.value = persistData.metalStart / 500f;
		metalStorage.value = persistData.metalStorage / 500f;
		researchStart.value = persistData.researchStart / 50f;
		researchStorage.value = persistData.researchStorage/ 50f;
		command.value = persistData.command / 5f;
		upgradeModules.value = persistData.upgradeModules;
		upgradeEconomy.value = persistData.upgradeEconomy;
		upgradeMilitary.value = persistData.upgradeMilitary;

		labelMetalStart.text = "Starting Metal: " + (int)persistData.metalStart;
		labelMetalStorage.text = "Base Metal Storage: " + (int)persistData.metalStorage;
		labelResearchStart.text = "Starting Reserach: " + (int)persistData.researchStart;
		labelResearchStorage.text = "Base Research Storage: " + (int)persistData.researchStorage;
		labelCommand.text = "Base Command: " + (int)persistData.command;
		labelUpgradeModules.text = "Module Upgrade Cap: " + persistData.upgradeModules;
		labelUpgradeEconomy.text = "Economy Upgrade Cap: " + persistData.upgradeEconomy;
		labelUpgradeMilitary.text = "Military Upgrade Cap: " + persistData.upgradeMilitary;

		// Loading always closes the colour picker, so SetPlayerColor, ResetDefault and every save
		// also hide it.
		colorPicker.SetActive(false);
	}
	public void SetSettings() {
		persistData.stars = (int)stars.value;
		persistData.systemSize = systemSize.value;
		persistData.planets = (int)planets.value;
		persistData.mapSize = mapSize.value * 250f;
		// Reverses the ×10 applied on load; a slider at 5 stores 0.5 lanes.
		persistData.lanes = lanes.value / 10f;
		persistData.enemies = (int)enemies.value;
		
		persistData.metalStart = metalStart.value * 500f;
		persistData.metalStorage = metalStorage.value * 500f;
		persistData.researchStart = researchStart.value * 50f;
		persistData.researchStorage = researchStorage.value * 50f;
		persistData.command = command.value * 5f;
		persistData.upgradeModules = (int)upgradeModules.value;
		persistData.upgradeEconomy = (int)upgradeEconomy.value;
		persistData.upgradeMilitary = (int)upgradeMilitary.value;

		for(int i = 1; i <= 6; i++) {
			persistData.playerTeam[i] = playerTeam[i].value + 1;
			// Dropdown index 0 maps to the largest value, 37, and index 5 to the smallest, 2.
			if(i > 1) persistData.playerDifficulty[i] = Mathf.Pow(6 - playerDifficulty[i].value, 2) + 1;
			persistData.playerColor[i] = playerColor[i].color;
		}

		// Saving and then reloading makes the labels and swatches show the values as stored, after
		// the int casts and scaling.
		persistData.SaveSettings();
		LoadSettings();
	}
	public void GenerateMap() {
		// Controls are written and saved before the level fields are set, so the new scene reads
		// the current menu choices.
		SetSettings();
		persistData.level = 0;
		persistData.levelType = "BattleSim";
		persistData.levelEdit = false;
		persistData.saveName = string.Empty;
		SceneManager.LoadScene("Level");
	}
	
	public void SetDropdownValue(Dropdown d, int v) {
		// Silences persistent listener 0 while the value is set from code, so it does not fire.
		// Afterwards it is set to RuntimeOnly whatever its earlier state was.
		d.onValueChanged.SetPersistentListenerState(0, UnityEngine.Events.UnityEventCallState.Off);
		d.value = v;
		d.onValueChanged.SetPersistentListenerState(0, UnityEngine.Events.UnityEventCallState.RuntimeOnly);
	}
	public void ResetDefault(string type) {
		persistData.LoadDefaultSettings(type);
		// LoadSettings overwrites every control from persistData, so unsaved control changes are
		// discarded.
		LoadSettings();
	}
	public void Randomize(string type) {
		if(type == "All" || type == "Map") {
			// Float Random.Range includes both ends, so a slider can land on its minimum or its
			// maximum.
			stars.value = Random.Range(stars.minValue, stars.maxValue);
			systemSize.value = Random.Range(systemSize.minValue, systemSize.maxValue);
			planets.value = Random.Range(planets.minValue, planets.maxValue);
			mapSize.value = Random.Range(mapSize.minValue, mapSize.maxValue);
			lanes.value = Random.Range(lanes.minValue, lanes.maxValue);
		}
		if(type == "All" || type == "Enemies") {
			enemies.value = Random.Range(enemies.minValue, enemies.maxValue);
			for(int i = 1; i <= 6; i++) {
				// Integer Random.Range excludes its upper bound, giving dropdown indices 0 to 5.
				if(i > 1) SetDropdownValue(playerDifficulty[i], Random.Range(0, 6));
				SetDropdownValue(playerTeam[i], Random.Range(0, 6));
				playerColor[i].color = new Color(Random.value, Random.value, Random.value);
			}
		}
		if(type == "All" || type == "Resources") {
			metalStart.value = Random.Range(metalStart.minValue, metalStart.maxValue);
			metalStorage.value = Random.Range(metalStorage.minValue, metalStorage.maxValue);
			researchStart.value = Random.Range(researchStart.minValue, researchStart.maxValue);
			researchStorage.value = Random.Range(researchStorage.minValue, researchStorage.maxValue);
			command.value = Random.Range(command.minValue, command.maxValue);
		}
		if(type == "All" || type == "Upgrades") {
			upgradeModules.value = Random.Range(upgradeModules.minValue, upgradeModules.maxValue);
			upgradeEconomy.value = Random.Range(upgradeEconomy.minValue, upgradeEconomy.maxValue);
			upgradeMilitary.value = Random.Range(upgradeMilitary.minValue, upgradeMilitary.maxValue);
		}
		// Saves at once, so randomised values persist without further input.
		SetSettings();
	}
	public void ShowColorPicker(int player) {
		colorPicker.SetActive(true);
		colorPickerPlayer = player;
		// Places the picker at the swatch's position, shifted by (−2, −2) plus the swatch's
		// sizeDelta.
		colorPicker.GetComponent<RectTransform>().position = playerColor[player].rectTransform.position + new Vector3(-2, -2, 0) + (Vector3)playerColor[player].rectTransform.sizeDelta;
	}
	public void SetPlayerColor(Color color) {
		// Writes straight into persistData without saving; the new colour is saved to disk by the
		// next SetSettings. LoadSettings then redraws the swatch and closes the picker, but also
		// resets the other controls to their stored values.
		persistData.playerColor[colorPickerPlayer] = color;
		LoadSettings();
	}
}
