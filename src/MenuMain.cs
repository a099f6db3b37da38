using UnityEngine;

/// <summary>
/// The Menu scene's controller: finds or makes the PersistData, then opens the menu that
/// persistData.mainMenuLoad names. Only the open menu's object is active.
/// </summary>
public class MenuMain : MonoBehaviour {

	public PersistData persistData;
	public PersistData persistDataPrefab;

	public MenuCampaign menuCampaign;
	public MenuSharedMaps menuSharedMaps;
	public MenuBattleSimulator menuBattleSimulator;
	public MenuEditor menuEditor;

	void Awake () {
		GameObject[] persistents = GameObject.FindGameObjectsWithTag("PersistData");
		if (persistents.Length == 0) {
			persistData = Instantiate(persistDataPrefab);
		}
		else {
			persistData = persistents[0].GetComponent<PersistData>();
		}
		// A level started from the menus is never a save of an editor or shared map.
		persistData.saveNameMaster = string.Empty;
	}

	void Start () {
		// 4, the campaign after its last level, opens the campaign.
		ShowMenu(persistData.mainMenuLoad == 4 ? 0 : persistData.mainMenuLoad);
	}

	/// <summary>
	/// 0 campaign, 1 shared maps, 2 battle simulator, 3 map editor.
	/// </summary>
	public void ShowMenu (int menu) {
		menuCampaign.gameObject.SetActive(menu == 0);
		menuSharedMaps.gameObject.SetActive(menu == 1);
		menuBattleSimulator.gameObject.SetActive(menu == 2);
		menuEditor.gameObject.SetActive(menu == 3);

		if (menu == 0) {
			menuCampaign.Initiate();
		}
		else if (menu == 1) {
			menuSharedMaps.Initiate();
		}
		else if (menu == 2) {
			menuBattleSimulator.Initiate();
		}
		else if (menu == 3) {
			menuEditor.Initiate();
		}
	}
}
