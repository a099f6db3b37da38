/*
 * UI panel for player 1's automatic building. ShowSettings loads the toggle and sliders 1 to 5
 * from GameController, and the toggle and slider callbacks write back to it after calling
 * game.PreventSelection.
 */
using UnityEngine;
using UnityEngine.UI;

public class PanelAutobuild : MonoBehaviour {

    public GameController game;
    public Toggle autobuildToggle;
	public Slider[] sliders = new Slider[6];

    public void ShowSettings() {

        autobuildToggle.isOn = game.autobuildActive;

        for (int i = 1; i <= 5; i++) {
            sliders[i].value = game.playerBuildPriority[1, i];
        }

    }

    public void ToggleAutobuild() {

        game.PreventSelection();

        game.autobuildActive = !game.autobuildActive;

    }

    public void UpdateSettings(int i) {

        game.PreventSelection();
        game.ClearDragBox();

        game.playerBuildPriority[1, i] = sliders[i].value;

    }
		
}
