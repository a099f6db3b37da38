/*
 * Passes index to PanelMenu.SelectFile when type is 1, or to PanelMainMenu.SelectFile when type is
 * 2; any other type does nothing.
 */
using UnityEngine;
using UnityEngine.UI;

public class FileButton : MonoBehaviour {

	public int index;
	public int type;
	public PanelMenu panelMenu;
	public PanelMainMenu panelMainMenu;
	public Text textName, textTime;

	public void ClickButton () {
		if (type == 1) {
			panelMenu.SelectFile(index);
		}else if (type == 2){
			panelMainMenu.SelectFile(index);
		}
	}
}
