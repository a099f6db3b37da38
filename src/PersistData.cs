using UnityEngine;
using System.Collections.Generic;
using System.IO;
using System.Xml;

/// <summary>
/// The one object kept across scenes (tagged PersistData): the settings, saved to Settings.xml,
/// the level handed from the menus to the Level scene, campaign progress and the menu sounds.
/// </summary>
public class PersistData : MonoBehaviour {

	public Music music;
	public GameObject effectMenuShow;
	public GameObject effectDialogue;

	public string gameVersion = "1.0";
	public string gameKeyShort = string.Empty;
	public string playerName = "Player";
	public int playerAvatar = 1;

	// Settings
	public float musicVolume = 0.5f;
	public float effectsVolume = 0.5f;
	public bool pauseAtStart;
	public bool hideStarDisplay;
	public bool battleAlerts = true;
	public bool hideGameDisplay;
	public bool hideHealthBars;
	public bool panRightClickDrag = true;
	public bool panScreenEdge;
	public bool showWeaponRange;

	// Battle simulator settings; the player arrays are indexed 1..6.
	public int stars;
	public float systemSize;
	public int planets;
	public float mapSize;
	public float lanes;
	public int enemies;
	public float metalStart;
	public float metalStorage;
	public float researchStart;
	public float researchStorage;
	public float command;
	public int upgradeModules;
	public int upgradeEconomy;
	public int upgradeMilitary;
	public int[] playerTeam = new int[7];
	public float[] playerDifficulty = new float[7];
	public Color[] playerColor = new Color[7];

	// The level the Level scene starts
	public int level;
	public string levelType = string.Empty;
	public bool levelEdit;
	public string saveName = string.Empty;
	public string saveNameMaster = string.Empty;
	public float mapSizeX;
	public float mapSizeY;
	/// <summary>
	/// Time of the last won editor or shared map, read by those menus on return; -1 = none.
	/// </summary>
	public float editorBestTime = -1;
	/// <summary>
	/// Menu opened when the Menu scene loads: 0 campaign, 1 shared maps, 2 battle simulator, 3
	/// map editor, 4 the campaign after its last level.
	/// </summary>
	public int mainMenuLoad;

	void Awake () {
		DontDestroyOnLoad(gameObject);
		LoadDefaultSettings("All");
		LoadSettings();
	}

	/// <summary>
	/// Resets one group of battle simulator settings: "All", "Map", "Enemies", "Resources" or
	/// "Upgrades". Nothing is saved here.
	/// </summary>
	public void LoadDefaultSettings(string type) {
		if (type == "All" || type == "Map") {
			stars = 8;
			systemSize = 150;
			planets = 3;
			mapSize = 2000;
			lanes = 0.5f;
		}
		if (type == "All" || type == "Enemies") {
			enemies = 1;
			Color[] colors = { Color.grey, Color.cyan, Color.red, Color.green, Color.yellow, Color.magenta, Color.blue };
			for (int i = 1; i <= 6; i++) {
				playerTeam[i] = i;
				// (6 - 3)^2 + 1: the middle entry of the difficulty dropdown.
				playerDifficulty[i] = 10;
				playerColor[i] = colors[i];
			}
		}
		if (type == "All" || type == "Resources") {
			metalStart = 1000;
			metalStorage = 2000;
			researchStart = 100;
			researchStorage = 500;
			command = 50;
		}
		if (type == "All" || type == "Upgrades") {
			upgradeModules = 4;
			upgradeEconomy = 10;
			upgradeMilitary = 10;
		}
	}

	public void SaveSettings() {
		XmlDocument doc = new XmlDocument();
		doc.AppendChild(doc.CreateXmlDeclaration("1.0", "UTF-8", null));
		XmlElement root = doc.CreateElement("Settings");
		doc.AppendChild(root);
		Settings(root, true);
		doc.Save(FileManager.GetFileSettings());
	}

	/// <summary>
	/// A missing file or entry keeps the current value.
	/// </summary>
	public void LoadSettings() {
		string file = FileManager.GetFileSettings();
		if (!File.Exists(file)) {
			return;
		}
		XmlDocument doc = new XmlDocument();
		doc.XmlResolver = null;
		doc.Load(file);
		Settings(doc.DocumentElement, false);
	}

	/// <summary>
	/// Writes every setting under root when save is true, else reads each one back.
	/// </summary>
	void Settings(XmlElement root, bool save) {
		musicVolume = Setting(root, save, "MusicVolume", musicVolume);
		effectsVolume = Setting(root, save, "EffectsVolume", effectsVolume);
		pauseAtStart = Setting(root, save, "PauseAtStart", pauseAtStart);
		hideStarDisplay = Setting(root, save, "HideStarDisplay", hideStarDisplay);
		battleAlerts = Setting(root, save, "BattleAlerts", battleAlerts);
		hideGameDisplay = Setting(root, save, "HideGameDisplay", hideGameDisplay);
		hideHealthBars = Setting(root, save, "HideHealthBars", hideHealthBars);
		panRightClickDrag = Setting(root, save, "PanRightClickDrag", panRightClickDrag);
		panScreenEdge = Setting(root, save, "PanScreenEdge", panScreenEdge);
		showWeaponRange = Setting(root, save, "ShowWeaponRange", showWeaponRange);
		playerName = Setting(root, save, "PlayerName", playerName);
		playerAvatar = Setting(root, save, "PlayerAvatar", playerAvatar);

		stars = Setting(root, save, "Stars", stars);
		systemSize = Setting(root, save, "SystemSize", systemSize);
		planets = Setting(root, save, "Planets", planets);
		mapSize = Setting(root, save, "MapSize", mapSize);
		lanes = Setting(root, save, "Lanes", lanes);
		enemies = Setting(root, save, "Enemies", enemies);
		metalStart = Setting(root, save, "MetalStart", metalStart);
		metalStorage = Setting(root, save, "MetalStorage", metalStorage);
		researchStart = Setting(root, save, "ResearchStart", researchStart);
		researchStorage = Setting(root, save, "ResearchStorage", researchStorage);
		command = Setting(root, save, "Command", command);
		upgradeModules = Setting(root, save, "UpgradeModules", upgradeModules);
		upgradeEconomy = Setting(root, save, "UpgradeEconomy", upgradeEconomy);
		upgradeMilitary = Setting(root, save, "UpgradeMilitary", upgradeMilitary);
		for (int i = 1; i <= 6; i++) {
			playerTeam[i] = Setting(root, save, "PlayerTeam" + i, playerTeam[i]);
			playerDifficulty[i] = Setting(root, save, "PlayerDifficulty" + i, playerDifficulty[i]);
			playerColor[i] = new Color(
				Setting(root, save, "PlayerColorR" + i, playerColor[i].r),
				Setting(root, save, "PlayerColorG" + i, playerColor[i].g),
				Setting(root, save, "PlayerColorB" + i, playerColor[i].b));
		}
	}

	string Setting(XmlElement root, bool save, string name, string value) {
		if (save) {
			XmlElement node = root.OwnerDocument.CreateElement(name);
			node.InnerText = value;
			root.AppendChild(node);
			return value;
		}
		return root[name] == null ? value : root[name].InnerText;
	}

	float Setting(XmlElement root, bool save, string name, float value) {
		return float.Parse(Setting(root, save, name, value.ToString()));
	}

	int Setting(XmlElement root, bool save, string name, int value) {
		return int.Parse(Setting(root, save, name, value.ToString()));
	}

	bool Setting(XmlElement root, bool save, string name, bool value) {
		return bool.Parse(Setting(root, save, name, value.ToString()));
	}

	/// <summary>
	/// A won level. Editor and shared maps hand their time back to their menu; a campaign level is
	/// marked complete in Progress.xml with its best time and the tech capsules (techID, techType)
	/// as Tech children.
	/// </summary>
	public void SetMissionComplete(int level, float time, HashSet<Vector2> techCapsules) {
		if (levelType.StartsWith("Editor") || levelType == "Shared") {
			editorBestTime = time;
			return;
		}
		if (level < 1 || level >= 1000) {
			return;
		}
		string file = FileManager.GetFileProgress();
		XmlDocument doc = new XmlDocument();
		doc.XmlResolver = null;
		if (File.Exists(file)) {
			doc.Load(file);
		}
		else {
			doc.AppendChild(doc.CreateXmlDeclaration("1.0", "UTF-8", null));
			doc.AppendChild(doc.CreateElement("Data"));
		}
		XmlElement node = (XmlElement)doc.SelectSingleNode("/Data/Level[@ID='" + level + "']");
		if (node == null) {
			node = doc.CreateElement("Level");
			node.SetAttribute("ID", level.ToString());
			node.SetAttribute("BestTime", time.ToString());
			doc.DocumentElement.AppendChild(node);
		}
		else if (float.Parse(node.GetAttribute("BestTime")) > time) {
			node.SetAttribute("BestTime", time.ToString());
		}
		node.SetAttribute("Complete", true.ToString());
		foreach (Vector2 tech in techCapsules) {
			if (node.SelectSingleNode("Tech[@ID='" + (int)tech.x + "']") == null) {
				XmlElement techNode = doc.CreateElement("Tech");
				techNode.SetAttribute("ID", ((int)tech.x).ToString());
				techNode.SetAttribute("Type", ((int)tech.y).ToString());
				node.AppendChild(techNode);
			}
		}
		doc.Save(file);
	}

	/// <summary>
	/// The tech gathered in the campaign levels before this one, as (level, techID, techType).
	/// </summary>
	public HashSet<Vector3> GetTechProgress(int level) {
		HashSet<Vector3> tech = new HashSet<Vector3>();
		string file = FileManager.GetFileProgress();
		if (!File.Exists(file)) {
			return tech;
		}
		XmlDocument doc = new XmlDocument();
		doc.XmlResolver = null;
		doc.Load(file);
		foreach (XmlNode node in doc.SelectNodes("/Data/Level")) {
			int id = int.Parse(node.Attributes["ID"].Value);
			if (id < level) {
				foreach (XmlNode techNode in node.SelectNodes("Tech")) {
					tech.Add(new Vector3(id, float.Parse(techNode.Attributes["ID"].Value), float.Parse(techNode.Attributes["Type"].Value)));
				}
			}
		}
		return tech;
	}

	/// <summary>
	/// "Full" gives words, e.g. "1 minute 5 seconds"; "Small" gives "1:05" or "1:01:05".
	/// </summary>
	public string GetTimeDisplay(float seconds, string format) {
		int time = Mathf.FloorToInt(seconds);
		int h = time / 3600;
		int m = time / 60 % 60;
		int s = time % 60;
		if (format == "Full") {
			string text = string.Empty;
			if (h > 0) text += h + (h == 1 ? " hour " : " hours ");
			if (m > 0) text += m + (m == 1 ? " minute " : " minutes ");
			if (s > 0 || time == 0) text += s + (s == 1 ? " second" : " seconds");
			return text.Trim();
		}
		return (h > 0 ? h + ":" + m.ToString("00") : m.ToString()) + ":" + s.ToString("00");
	}

	/// <summary>
	/// Drops control characters and the markup characters &lt; &gt; &amp; ", then trims.
	/// </summary>
	public string CleanText(string s) {
		string text = string.Empty;
		foreach (char c in s) {
			if (!char.IsControl(c) && "<>&\"".IndexOf(c) == -1) {
				text += c;
			}
		}
		return text.Trim();
	}

	public void PlayEffectMenuShow(float volume) {
		PlayEffect(effectMenuShow, volume);
	}

	public void PlayEffectDialogue(float volume) {
		PlayEffect(effectDialogue, volume);
	}

	/// <summary>
	/// A volume of zero or less keeps the prefab's own sound scale. The effect survives scene
	/// loads.
	/// </summary>
	void PlayEffect(GameObject effect, float volume) {
		effect = Instantiate(effect);
		effect.GetComponent<SoundEffect>().persistData = this;
		if (volume > 0) {
			effect.GetComponent<SoundEffect>().soundScale = volume;
		}
		DontDestroyOnLoad(effect);
	}

	/// <summary>
	/// Steam's achievements are not here: the achievement is only logged.
	/// </summary>
	public void TriggerAchievement(string name) {
		Debug.Log("Achievement: " + name);
	}
}
