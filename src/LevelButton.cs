using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A row of the level list of the map editor or of the shared maps; the menu that made it is set.
/// </summary>
public class LevelButton : MonoBehaviour {

	public MenuEditor menuEditor;
	public MenuSharedMaps menuSharedMaps;
	public Text textName;

	public void ClickButton () {
		if (menuEditor != null) {
			menuEditor.ShowFile(textName.text);
		} else if (menuSharedMaps != null) {
			menuSharedMaps.ShowFile(textName.text);
		}
	}
}
