/*
 * Handles a button that moves the camera to one star.
 */
using UnityEngine;
using UnityEngine.UI;

public class AlertButton : MonoBehaviour {

	public GameController game;
	public int starNumber;
	public Image top;

	public void GoToStar() {
		game.PreventSelection();
		// Glides over half a second, zoomed to the star's system size plus 25.
		game.cameraController.SetCameraTarget(game.stars[starNumber].centerPoint.x,game.stars[starNumber].centerPoint.y,game.stars[starNumber].systemSize + 25,.5f);
	}

}
