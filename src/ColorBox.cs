/*
 * Sets the battle simulator's player color from this button's Image color.
 */
using UnityEngine;
using UnityEngine.UI;

public class ColorBox : MonoBehaviour {

	public MenuBattleSimulator battleSimulator;

	public void SelectColor() {
		battleSimulator.SetPlayerColor(gameObject.GetComponent<Image>().color);
	}

}
