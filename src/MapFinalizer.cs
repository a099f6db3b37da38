using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Derives the per-star tables that are not saved with a map (lane entrances, planet lists, module
/// counters) from the stars, lanes and planets, and fits the camera to the map size.
/// </summary>
public class MapFinalizer : MonoBehaviour {

	public GameController game;

	// Lane entrances sit this far inside the system edge, so the wormhole stays in the system.
	private float laneInset = 10f;

	/// <summary>
	/// Needs stars, starLanePaths, planets and systemModules. MapLoader runs it before the units
	/// are read; modules already placed are counted by GameController.UpdateStarModules.
	/// </summary>
	public void UpdateStats () {

		int starCount = game.starCount;
		game.starLaneStart = new Vector3[starCount, 10];
		game.starLaneStartB = new Vector3[starCount, starCount];
		game.starPlanetsList = new HashSet<int>[starCount];
		game.starPlanets = new int[starCount];
		game.starOpenModules = new int[starCount];
		game.starEconomy = new int[starCount];
		game.starFactory = new int[starCount];
		game.starDefense = new int[starCount];

		for (int a = 0; a < starCount; a++) {
			game.starPlanetsList[a] = new HashSet<int>();
			// [a, b] is the point on the line from star a to star b, laneInset inside a's system.
			for (int j = 0; j < 10; j++) {
				int b = game.starLanePaths[a, j];
				if (b != -1) {
					Vector3 direction = game.stars[b].centerPoint - game.stars[a].centerPoint;
					float distance = Vector3.Distance(game.stars[b].centerPoint, game.stars[a].centerPoint);
					game.starLaneStartB[a, b] = game.stars[a].centerPoint + direction * ((game.stars[a].systemSize - laneInset) / distance);
					game.starLaneStart[a, j] = game.starLaneStartB[a, b];
				}
			}
		}

		for (int p = 0; p < game.planetCount; p++) {
			PlanetPoint planet = game.planets[p];
			planet.moduleIndexStart = p * game.moduleMax;
			planet.moduleIndexEnd = planet.moduleIndexStart + game.moduleMax - 1;
			game.starPlanetsList[planet.starNumber].Add(p);
		}
		for (int a = 0; a < starCount; a++) {
			game.UpdateStarModules(a);
		}
	}

	/// <summary>
	/// Called by the editor after it adds, removes or moves stars, planets or lanes. The lane
	/// objects are made and removed by the editor itself, and UpdateStarLanes restarts them on the
	/// entrances derived here.
	/// </summary>
	public void Finalizer () {
		UpdateStats();
	}

	/// <summary>
	/// The camera may pan over the whole map and zoom out until all of it is in view, plus a
	/// tenth. A camera at its old maximum zoom stays at the new one.
	/// </summary>
	public void UpdateCamera () {
		CameraController cameraController = game.cameraController;
		cameraController.sizeX = game.sizeX;
		cameraController.sizeY = game.sizeY;
		bool atMaxZoom = cameraController.zoom >= cameraController.maxZoom;
		// zoom is half the view height; the view is Screen.width / Screen.height times as wide.
		cameraController.maxZoom = Mathf.Max(game.sizeY, game.sizeX * Screen.height / Screen.width) / 2f * 1.1f;
		if (atMaxZoom || cameraController.zoom > cameraController.maxZoom) {
			cameraController.zoom = cameraController.maxZoom;
		}
		cameraController.UpdateCameraZoom();
		cameraController.UpdateCameraPosition();
	}
}
