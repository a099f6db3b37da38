using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>
/// The map editor (PanelEditor) on an editor map opened as the editor menu opens one; the panel's
/// handlers are called as its buttons call them, with the mouse set where the code reads it.
/// </summary>
public class EditorTests {

	// A new editor map, as the editor menu's New Map button starts it.
	static GameController NewMap(bool generate, float size = 2000){
		Harness.Start();
		Harness.Frames(2);
		PersistData persist = Harness.Persist;
		persist.level = 0;
		persist.saveName = "Test Map";
		persist.levelType = generate ? "Editor-Generate" : "Editor-Blank";
		persist.mapSizeX = size;
		persist.mapSizeY = size;
		persist.levelEdit = true;
		UnityEngine.SceneManagement.SceneManager.LoadScene("Level");
		Harness.Frames(2);
		return Harness.Get<GameController>();
	}

	// A blank map whose new systems come without planets or belts, and no confirmation dialogs.
	static GameController PlainMap(){
		GameController game = NewMap(false);
		PanelEditor e = game.panelEditor;
		e.settingPlanets.value = 0;
		e.settingAsteroidBelts.isOn = false;
		e.settingVerifyActions.isOn = false;
		e.UpdateGame();
		return game;
	}

	static void NoExceptions(){
		Assert.True(EngineHost.ExceptionCount == 0, EngineHost.LastException?.ToString());
	}

	static void Mouse(GameController game, float x, float y){
		Input.mousePosition = game.cameraController.WorldToScreenPoint(new Vector3(x, y, 0));
	}

	static int AddStar(GameController game, float x, float y){
		Mouse(game, x, y);
		game.panelEditor.AddStar();
		Harness.Frames(1);
		return game.starCount - 1;
	}

	static int AddPlanet(GameController game, float x, float y){
		Mouse(game, x, y);
		game.panelEditor.AddPlanet();
		Harness.Frames(1);
		return game.planetCount - 1;
	}

	static void Select(GameController game, int type, int id, int player = 0){
		game.ClearUnitSelection();
		game.AddUnitToSelection(type, id, player);
		Harness.Frames(1);
	}

	// A Ctrl drag with the left button from one world point to another.
	static void CtrlDrag(GameController game, Vector2 from, Vector2 to){
		Input.SetKey(KeyCode.LeftControl, true);
		Mouse(game, from.x, from.y);
		Input.SetMouseButton(0, true);
		Harness.Frames(1);
		for (int k = 1; k <= 10; k++) {
			Vector2 at = from + (to - from) * (k / 10f);
			Mouse(game, at.x, at.y);
			Harness.Frames(1);
		}
		Harness.Frames(1);
		Input.SetMouseButton(0, false);
		Harness.Frames(1);
		Input.SetKey(KeyCode.LeftControl, false);
		Harness.Frames(1);
	}

	[Fact]
	public void EditModeIsEnteredAndLeft(){
		GameController game = NewMap(false);
		PanelEditor e = game.panelEditor;
		Assert.True(game.editMode && game.paused);
		Assert.True(e.gameObject.activeSelf);
		Assert.NotNull(e.mapBorder);
		Assert.Equal("Play", game.panelEditButtonText.text);

		game.panelMenu.ToggleEditMode();
		Assert.True(game.editMode);
		Assert.True(e.verificationPanel.activeSelf);
		e.SetVerification("Ok");

		AddStar(game, 1000, 1000);
		game.panelMenu.ToggleEditMode();
		Harness.Frames(1);
		Assert.False(game.editMode);
		Assert.False(e.gameObject.activeSelf);
		Assert.True(e.mapBorder == null);
		Assert.Equal("Edit", game.panelEditButtonText.text);

		game.panelMenu.ToggleEditMode();
		Harness.Frames(1);
		Assert.True(game.editMode && game.paused && e.gameObject.activeSelf);
		NoExceptions();
	}

	[Fact]
	public void MapSettingsAreApplied(){
		GameController game = NewMap(true);
		PanelEditor e = game.panelEditor;
		Assert.Equal(0, e.editorSection);
		e.gameWidth.value = 600;
		e.gameBackground.value = 2;
		e.gameAutobuildAvailable.isOn = false;
		e.settingVerifyActions.isOn = false;
		e.UpdateGame();
		Assert.Equal(2000, game.sizeX);
		Assert.Equal(2, game.background);
		Assert.False(game.autobuildAvailable);
		Assert.False(game.buttonAutobuild.activeSelf);
		Assert.False(game.editorVerifyActions);

		e.gameWidth.value = 2500;
		e.UpdateGame();
		Assert.Equal(2500, game.sizeX);

		e.playerActive[3].isOn = !game.playerActive[3];
		e.TogglePlayerActive(3);
		Assert.Equal(e.playerActive[3].isOn, game.playerActive[3]);
		e.playerTeam[2].value = 4;
		e.SetPlayerTeam(2);
		Assert.Equal(5, game.playerTeam[2]);
		NoExceptions();
	}

	[Fact]
	public void StarsAreAddedChangedMovedAndDeleted(){
		GameController game = PlainMap();
		PanelEditor e = game.panelEditor;
		int a = AddStar(game, 400, 400);
		Assert.Equal(1, game.starCount);
		Assert.Equal(1, e.editorSection);
		AddStar(game, 50, 1000);
		AddStar(game, 500, 500);
		Assert.Equal(1, game.starCount);
		int b = AddStar(game, 1400, 1400);
		Assert.Equal(2, game.starCount);

		Select(game, 1, a);
		e.starName.text = "Alpha";
		e.starPlayer.value = 2;
		e.UpdateStar();
		Assert.Equal("Alpha", game.stars[a].starName);
		Assert.Equal(2, game.stars[a].player);
		Assert.Equal(2, game.stars[a].ownershipPlayer);

		int p = AddPlanet(game, 400 + 60, 400);
		Select(game, 1, a);
		CtrlDrag(game, new Vector2(400, 400), new Vector2(600, 400));
		Assert.True(Vector2.Distance(new Vector2(600, 400), game.stars[a].centerPoint2) < 0.01f);
		Assert.True(Vector2.Distance(new Vector2(660, 400), game.planets[p].centerPoint2) < 0.01f);

		Select(game, 1, b);
		e.DestroyStar(false);
		Assert.Equal(1, game.starCount);
		Select(game, 1, a);
		e.DestroyStar(false);
		Assert.Equal(1, game.starCount);
		NoExceptions();
	}

	[Fact]
	public void LanesAreAddedAndRemovedByDragging(){
		GameController game = PlainMap();
		int a = AddStar(game, 400, 400);
		int b = AddStar(game, 1400, 400);
		game.ClearUnitSelection();
		Harness.Frames(1);
		CtrlDrag(game, new Vector2(400, 400), new Vector2(1400, 400));
		Assert.Equal(b, game.starLanePaths[a, 0]);
		Assert.Equal(a, game.starLanePaths[b, 0]);
		Assert.Single(GameObject.FindGameObjectsWithTag("StarLane"));

		int c = AddStar(game, 900, 400 + 0.5f);
		Assert.Equal(2, game.starCount);
		c = AddStar(game, 900, 1400);
		game.ClearUnitSelection();
		Harness.Frames(1);
		CtrlDrag(game, new Vector2(400, 400), new Vector2(1400, 400));
		Assert.Equal(-1, game.starLanePaths[a, 0]);
		Assert.Empty(GameObject.FindGameObjectsWithTag("StarLane"));
		NoExceptions();
	}
}
