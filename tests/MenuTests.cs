/*
 * Checks the menus outside a level: the start's Steam check, the main menu's saved games and
 * settings, the campaign map, the battle simulator and the map editor's grid. Tests copy campaign
 * level files into the fresh Home folder's save or editor folders. They then drive menu methods,
 * verification answers such as "Yes" and "Cancel", and clicks on grid tiles. Finally they read
 * back PersistData, the menus' fields and the files FileManager names. Grid cells are reached by
 * moving the mouse to a tile's screen point, and ZoomKeepsTheTileUnderTheCursor is shared by the
 * campaign and editor tests.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MenuTests {

	[Fact]
	public void TheStartEndsAtTheSteamCheck(){
		// With no client running, Start ends in a quit request before any frame runs.
		Harness.Start(steamRunning: false);
		Assert.True(EngineHost.QuitRequested);
	}

	[Fact]
	public void ARunningSteamClientStoresTheSteamId(){
		Harness.Start();
		Harness.Frames(2);
		Assert.False(EngineHost.QuitRequested);
		// The id given in Harness.Start comes back as text in gameKeyShort.
		Assert.Equal("76561190000000042", Harness.Persist.gameKeyShort);
	}

	/// <summary>
	/// n = 2 reads "Level 2.xml" under ResourcesRoot/Campaign0.
	/// </summary>
	static string ResourceLevel(int n){
		return File.ReadAllText(Path.Combine(EngineHost.ResourcesRoot, "Campaign0", "Level " + n + ".xml"));
	}

	[Fact]
	public void TheMainMenuListsLoadsAndDeletesSavedGames(){
		Harness.Start();
		Harness.Frames(2);
		// The files are written after the menu has started; ShowPage(0) then reads the folder and
		// lists them as Alpha, Beta.
		File.WriteAllText(FileManager.BuildLevelFilePath(FileManager.GetFolderDataSaves(), "Alpha"), ResourceLevel(1));
		File.WriteAllText(FileManager.BuildLevelFilePath(FileManager.GetFolderDataSaves(), "Beta"), ResourceLevel(2));
		PanelMainMenu menu = Harness.Get<PanelMainMenu>();
		menu.ShowPage(0);
		Assert.Equal(new[] { "Alpha", "Beta" }, System.Array.ConvertAll(menu.fileButtons, b => b.GetComponent<FileButton>().textName.text));

		// Delete asks first; only "Yes" deletes.
		menu.fileButtons[0].GetComponent<FileButton>().ClickButton();
		// DeleteFile(false) only opens the verification panel, and "Cancel" leaves both files in
		// place.
		menu.DeleteFile(false);
		Assert.True(menu.verificationPanel.activeSelf);
		menu.SetVerification("Cancel");
		Assert.Equal(2, menu.files.Length);
		menu.DeleteFile(false);
		menu.SetVerification("Yes");
		// After "Yes" the list is rebuilt at once and Beta is the first and only button.
		Assert.Equal(new[] { "Beta" }, System.Array.ConvertAll(menu.fileButtons, b => b.GetComponent<FileButton>().textName.text));
		Harness.Frames(1);

		menu.fileButtons[0].GetComponent<FileButton>().ClickButton();
		menu.LoadFile();
		Harness.Frames(2);
		GameController game = Harness.Get<GameController>();
		Assert.NotNull(game);
		Assert.Equal("Beta", game.saveName);
		// The loaded save keeps its file name as saveName, and level 2's file gives four stars.
		Assert.Equal(4, game.starCount);
		Assert.Equal(0, EngineHost.ExceptionCount);
	}

	// The main menu's settings page.
	static PanelMainMenu Settings(){
		Harness.Start();
		Harness.Frames(2);
		PanelMainMenu menu = Harness.Get<PanelMainMenu>();
		menu.ShowPage(2);
		return menu;
	}

	[Fact]
	public void SettingsAreStillSetWhenPersistDataIsMadeAgain(){
		PanelMainMenu menu = Settings();
		menu.musicSlider.value = 0.2f;
		// Index 0 is the music level read from musicSlider.
		menu.SetSoundLevel(0);
		bool paused = Harness.Persist.pauseAtStart;
		menu.TogglePauseAtStart();

		// PersistData is destroyed and the Menu scene reloaded, so the new object must read the
		// stored music volume and pause flag back.
		Object.DestroyImmediate(Harness.Persist.gameObject);
		EngineHost.LoadScene("Menu");
		Harness.Frames(2);
		Assert.Equal(0.2f, Harness.Persist.musicVolume);
		Assert.Equal(!paused, Harness.Persist.pauseAtStart);
		menu = Harness.Get<PanelMainMenu>();
		menu.ShowPage(2);
		Assert.Equal(0.2f, menu.musicSlider.value);
		Assert.Equal(!paused, menu.pauseAtStart.isOn);
		Assert.Equal(0, EngineHost.ExceptionCount);
	}

	[Fact]
	public void TheEffectsVolumeReachesTheSoundOfAnEffectMadeAfter(){
		PanelMainMenu menu = Settings();
		menu.effectsSlider.value = 0.3f;
		menu.SetSoundLevel(1);
		Harness.Persist.PlayEffectMenuShow(0.5f);
		Harness.Frames(1);
		GameObject[] effects = GameObject.FindGameObjectsWithTag("Effect");
		// 0.3 effects volume times the 0.5 passed to the effect gives 0.15 on the newest Effect
		// object.
		Assert.Equal(0.15f, effects[effects.Length - 1].GetComponent<SoundEffect>().sound.volume, 3);
	}

	[Fact]
	public void TheDisplaySettingsHoldFromALevelsStart(){
		// The hide-display toggle set on the settings page must already hide the resource and menu
		// panels and the camera's texts when level 1 starts.
		Settings().ToggleHideGameDisplay();
		MenuCampaign mc = Harness.Get<MenuCampaign>();
		mc.levelShown = 1;
		mc.LoadFile();
		Harness.Frames(2);
		GameController game = Harness.Get<GameController>();
		Assert.False(game.panelResources.activeSelf || game.panelMenuButtons.activeSelf);
		Assert.False(game.cameraController.fpsText.gameObject.activeSelf || game.cameraController.displayText.gameObject.activeSelf || game.cameraController.displayText2.gameObject.activeSelf);
		Assert.Equal(0, EngineHost.ExceptionCount);
	}

	// The mouse moved onto a tile of a menu's map, where it lies on the screen, then a left click there.
	static void ClickTile(GameObject tile){
		Input.mousePosition = Camera.main.WorldToScreenPoint(tile.transform.position);
		// The tile must be on screen, or the click would land outside the map.
		Assert.True(new Rect(0, 0, Screen.width, Screen.height).Contains(Input.mousePosition));
		// One frame with the pointer on the tile before the press, then one with the button down;
		// the release takes effect in the caller's next frame.
		Harness.Frames(1);
		Input.SetMouseButton(0, true);
		Harness.Frames(1);
		Input.SetMouseButton(0, false);
	}

	/// <summary>A scroll wheel step in each way with the cursor on a tile away from the centre.</summary>
	public static void ZoomKeepsTheTileUnderTheCursor(GameObject tile){
		Input.mousePosition = Camera.main.WorldToScreenPoint(tile.transform.position);
		foreach (float step in new[] { 1f, -1f }) {
			// Each wheel step must keep the tile within one pixel of where it was on screen.
			Vector3 before = Camera.main.WorldToScreenPoint(tile.transform.position);
			Input.SetAxis("Mouse ScrollWheel", step);
			Harness.Frames(1);
			Assert.True(Vector2.Distance(before, Camera.main.WorldToScreenPoint(tile.transform.position)) < 1, before + " " + Camera.main.WorldToScreenPoint(tile.transform.position));
		}
	}

	[Fact]
	public void TheCampaignOpensLevelOneAndKeepsLevelTwoLocked(){
		Harness.Start();
		Harness.Frames(2);
		MenuCampaign mc = Harness.Get<MenuCampaign>();
		// Level 1 starts at colour 2 and the locked level 2 at 1; CompletingLevelOne expects 3 and
		// 2 after a win.
		Assert.Equal(2, mc.gridColor[mc.levelX[1], mc.levelY[1]]);
		Assert.Equal(1, mc.gridColor[mc.levelX[2], mc.levelY[2]]);

		ZoomKeepsTheTileUnderTheCursor(mc.gridColorA[mc.levelX[2], mc.levelY[2]]);

		// A locked level opens no popup.
		ClickTile(mc.gridColorA[mc.levelX[2], mc.levelY[2]]);
		Assert.False(mc.levelPopup.activeSelf);

		ClickTile(mc.gridColorA[mc.levelX[1], mc.levelY[1]]);
		Assert.True(mc.levelPopup.activeSelf);
		// The popup shows level 1's name, a zero best time, 0 of 1 tech and its single objective.
		Assert.Equal("First Contact", mc.levelNameText.text);
		Assert.Equal("Best Time: 0:00", mc.levelBestTimeLabel.text);
		Assert.Equal("Tech: 0/1", mc.levelTechLabel.text);
		Assert.Equal(new[] { "Destroy all enemies" }, System.Array.ConvertAll(GameObject.FindGameObjectsWithTag("ObjectiveToggle"), o => o.GetComponentInChildren<Text>().text));

		mc.LoadFile();
		Harness.Frames(2);
		GameController game = Harness.Get<GameController>();
		Assert.Equal(1, game.level);
		Assert.Equal(3, game.starCount);
		Assert.Equal(0, EngineHost.ExceptionCount);
	}

	[Fact]
	public void CompletingLevelOneRecordsItAndOpensLevelTwo(){
		Harness.Start();
		Harness.Frames(2);
		MenuCampaign mc = Harness.Get<MenuCampaign>();
		mc.levelShown = 1;
		mc.LoadFile();
		Harness.Frames(2);
		GameController game = Harness.Get<GameController>();
		// The enemy joins the player's team: "all enemies destroyed" holds, and the level is won.
		game.playerTeam[2] = game.playerTeam[1];
		Harness.Frames(3);
		Assert.True(game.gameOver);
		// A win writes level 1 as complete, with a tech entry, to the progress file.
		string progress = File.ReadAllText(FileManager.GetFileProgress());
		Assert.Contains("<Level ID=\"1\"", progress);
		Assert.Contains("Complete=\"True\"", progress);
		Assert.Contains("<Tech ID=", progress);

		// QuitGame(true) returns to the menu, whose campaign grid is read again from the new
		// scene.
		game.panelMenu.QuitGame(true);
		Harness.Frames(2);
		mc = Harness.Get<MenuCampaign>();
		Assert.Equal(3, mc.gridColor[mc.levelX[1], mc.levelY[1]]);
		Assert.Equal(2, mc.gridColor[mc.levelX[2], mc.levelY[2]]);
		Assert.Equal(0, EngineHost.ExceptionCount);
	}

	/// <summary>
	/// SetSettings stores slider values with conversions (team slider 1 to team 2, difficulty
	/// slider 5 to 2), Randomize rewrites the settings file, and ResetDefault("Map") restores 8
	/// stars without touching the enemy count.
	/// </summary>
	[Fact]
	public void TheBattleSimulatorStoresRandomizesResetsAndStarts(){
		Harness.Start();
		Harness.Frames(2);
		Harness.Get<MenuMain>().ShowMenu(2);
		MenuBattleSimulator bs = Harness.Get<MenuBattleSimulator>();
		bs.stars.value = 12;
		bs.enemies.value = 2;
		bs.playerTeam[3].value = 1;
		bs.playerDifficulty[3].value = 5;
		bs.SetSettings();
		PersistData pd = Harness.Persist;
		Assert.Equal(12, pd.stars);
		Assert.Equal(2, pd.playerTeam[3]);
		Assert.Equal(2f, pd.playerDifficulty[3]);
		Assert.Contains("<Stars>12</Stars>", File.ReadAllText(FileManager.GetFileSettings()));

		bs.Randomize("Resources");
		Assert.Contains("<MetalStart>" + pd.metalStart + "</MetalStart>", File.ReadAllText(FileManager.GetFileSettings()));
		bs.Randomize("Map");
		bs.ResetDefault("Map");
		Assert.Equal(8, pd.stars);
		Assert.Equal(8f, bs.stars.value);
		Assert.Equal(2, pd.enemies);

		bs.GenerateMap();
		Harness.Frames(2);
		GameController game = Harness.Get<GameController>();
		Assert.Equal(3, game.playerCount);
		Assert.Equal(2, game.playerTeam[3]);
		Assert.Equal(8, game.starCount);
		Assert.Equal(0, EngineHost.ExceptionCount);
	}

	// The editor menu with the two campaign levels as its maps "Alpha" and "Beta" (cells 0,0 and 0,1
	// in the order the folder lists them).
	static MenuEditor OpenEditor(){
		// The level files are written before the first frames, so the editor grid already has them
		// when it opens.
		Harness.Start();
		File.WriteAllText(FileManager.BuildLevelFilePath(FileManager.GetFolderEditorLevels(), "Alpha"), ResourceLevel(1));
		File.WriteAllText(FileManager.BuildLevelFilePath(FileManager.GetFolderEditorLevels(), "Beta"), ResourceLevel(2));
		Harness.Frames(2);
		Harness.Get<MenuMain>().ShowMenu(3);
		Harness.Frames(1);
		return Harness.Get<MenuEditor>();
	}

	static void ClickCell(MenuEditor me, int x, int y){
		ClickTile(me.gridColorA[x, y]);
	}

	/// <summary>
	/// A free cell opens the new-map panel; the default name and the taken name Beta only raise a
	/// warning and the menu stays, while Nebula is generated, saved and shown on its cell with
	/// colour 4.
	/// </summary>
	[Fact]
	public void TheEditorMakesGeneratedAndBlankMapsAndRefusesBadNames(){
		MenuEditor me = OpenEditor();
		ClickCell(me, 3, 2);
		Assert.True(me.newMapPanel.activeSelf);
		me.CreateNewMap();
		Assert.Equal("Warning", me.verificationType);
		me.mapName.text = "Beta";
		me.CreateNewMap();
		Harness.Frames(1);
		Assert.Equal("Warning", me.verificationType);
		Assert.NotNull(Harness.Get<MenuEditor>());

		me.mapName.text = "Nebula";
		me.mapRandomlyGenerate.isOn = true;
		me.mapWidth.value = 2000;
		me.CreateNewMap();
		Harness.Frames(2);
		GameController game = Harness.Get<GameController>();
		Assert.True(game.editMode);
		Assert.Equal(2000f, game.sizeX);
		Assert.True(game.starCount >= 2);
		game.panelMenu.SaveGame(true);
		game.panelMenu.QuitGame(true);
		Harness.Frames(2);
		me = Harness.Get<MenuEditor>();
		int nebula = me.levelName.IndexOf("Nebula");
		Assert.Equal(nebula, me.gridLevel[3, 2]);
		Assert.Equal(4, me.gridColor[3, 2]);

		ClickCell(me, 4, 2);
		me.mapName.text = "Void";
		me.mapRandomlyGenerate.isOn = false;
		// A blank map on cell (4, 2) opens in edit mode with no stars.
		me.CreateNewMap();
		Harness.Frames(2);
		game = Harness.Get<GameController>();
		Assert.True(game.editMode);
		Assert.Equal(0, game.starCount);
		Assert.Equal(0, EngineHost.ExceptionCount);
	}

	/// <summary>
	/// LoadFile(false) plays the map and LoadFile(true) opens it in edit mode, both from the same
	/// grid cell.
	/// </summary>
	[Fact]
	public void TheEditorPlaysAndEditsAMap(){
		MenuEditor me = OpenEditor();
		int beta = me.levelName.IndexOf("Beta");
		ClickCell(me, me.levelX[beta], me.levelY[beta]);
		Assert.Equal("Beta", me.levelNameText.text);
		me.LoadFile(false);
		Harness.Frames(2);
		GameController game = Harness.Get<GameController>();
		Assert.False(game.editMode);
		Assert.Equal(4, game.starCount);
		game.panelMenu.QuitGame(true);
		Harness.Frames(2);

		me = Harness.Get<MenuEditor>();
		ClickCell(me, me.levelX[beta], me.levelY[beta]);
		me.LoadFile(true);
		Harness.Frames(2);
		Assert.True(Harness.Get<GameController>().editMode);
		Assert.Equal(0, EngineHost.ExceptionCount);
	}

	[Fact]
	public void TheEditorMovesCopiesRenamesFinalizesAndDeletesMaps(){
		MenuEditor me = OpenEditor();
		string folder = FileManager.GetFolderEditorLevels();
		int alpha = me.levelName.IndexOf("Alpha"), beta = me.levelName.IndexOf("Beta");
		int ax = me.levelX[alpha], ay = me.levelY[alpha], bx = me.levelX[beta], by = me.levelY[beta];
		ClickCell(me, ax, ay);
		// A move to a taken cell is refused.
		me.MoveMap();
		ClickCell(me, bx, by);
		Assert.Equal(alpha, me.gridLevel[ax, ay]);
		// The refused move leaves the menu in Move mode, so the next click on a free cell
		// completes it.
		Assert.Equal("Move", me.mode);
		ClickCell(me, 2, 3);
		Assert.Equal(-1, me.gridLevel[ax, ay]);
		Assert.Equal(alpha, me.gridLevel[2, 3]);
		// Colour 4 marks an occupied cell after the move; emptied cells read gridLevel -1.
		Assert.Equal(4, me.gridColor[2, 3]);

		// The copy goes to the clicked cell and leaves the first free cell (Alpha's old one) free.
		ClickCell(me, 2, 3);
		me.CopyMap();
		ClickCell(me, 5, 2);
		// The copy takes Alpha's name with " 1" added and gets its own file.
		Assert.Equal("Alpha 1", me.levelName[me.gridLevel[5, 2]]);
		Assert.True(File.Exists(FileManager.BuildLevelFilePath(folder, "Alpha 1")));
		Assert.Equal(-1, me.gridLevel[ax, ay]);
		ClickCell(me, bx, by);
		me.MoveMap();
		ClickCell(me, ax, ay);
		Assert.Equal(beta, me.gridLevel[ax, ay]);

		// Rename: a name in use is refused, a new one moves the file.
		ClickCell(me, ax, ay);
		me.RenameMap(false);
		me.verificationInput.text = "Alpha";
		me.SetVerification("Yes");
		// A taken name is refused with this text and the dialog stays open for the next try.
		Assert.Equal("A map with that name already exists", me.verificationText.text);
		me.verificationInput.text = "Gamma";
		me.SetVerification("Yes");
		Assert.Equal("Gamma", me.levelNameText.text);
		Assert.True(File.Exists(FileManager.BuildLevelFilePath(folder, "Gamma")));
		Assert.False(File.Exists(FileManager.BuildLevelFilePath(folder, "Beta")));

		me.FinalizeMap(false);
		me.SetVerification("Yes");
		// Colour 3 marks a finalized map, and the editor data file records the new name and
		// Finalized.
		Assert.Equal(3, me.gridColor[ax, ay]);
		Assert.Contains("Name=\"Gamma\" LastUpdate", File.ReadAllText(FileManager.GetFileEditorData()));
		Assert.Contains("Finalized=\"True\"", File.ReadAllText(FileManager.GetFileEditorData()));

		ClickCell(me, 2, 3);
		me.DeleteMap(false);
		me.SetVerification("Cancel");
		Assert.True(File.Exists(FileManager.BuildLevelFilePath(folder, "Alpha")));
		me.DeleteMap(false);
		me.SetVerification("Yes");
		Assert.False(File.Exists(FileManager.BuildLevelFilePath(folder, "Alpha")));
		// A deleted map's cell returns to colour 0.
		Assert.Equal(0, me.gridColor[2, 3]);
		Assert.Equal(0, EngineHost.ExceptionCount);
	}

	/// <summary>
	/// Saves made while playing a finalized map go to that map's own saves folder, and saving again
	/// after loading one of them adds the new save beside it.
	/// </summary>
	[Fact]
	public void AFinalizedMapsSavesStayInItsFolderWhenASaveIsLoaded(){
		MenuEditor me = OpenEditor();
		int beta = me.levelName.IndexOf("Beta");
		ClickCell(me, me.levelX[beta], me.levelY[beta]);
		me.FinalizeMap(false);
		me.SetVerification("Yes");
		me.LoadFile(false);
		Harness.Frames(2);
		PanelMenu menu = Harness.Get<PanelMenu>();
		menu.ShowMenu();
		menu.saveGameName.text = "First";
		menu.SaveGame(false);
		menu.ShowMenu();
		menu.SelectFile(0);
		menu.LoadFile();
		Harness.Frames(2);

		// In the loaded save the page lists the map's saves and saves beside them.
		menu = Harness.Get<PanelMenu>();
		menu.ShowMenu();
		Assert.Single(menu.files);
		menu.saveGameName.text = "Second";
		menu.SaveGame(false);
		string[] saves = Directory.GetFiles(FileManager.GetFolderEditorSaves("Beta"));
		// Both saves sit in Beta's editor saves folder; Second is then at list index 1.
		Assert.Equal(new[] { "First", "Second" }, System.Array.ConvertAll(saves, Path.GetFileNameWithoutExtension).OrderBy(n => n));
		menu.ShowMenu();
		menu.SelectFile(1);
		menu.LoadFile();
		Harness.Frames(2);
		Assert.Equal("Second", Harness.Get<GameController>().saveName);
		Assert.Equal(0, EngineHost.ExceptionCount);
	}

	[Fact]
	public void TheEditorListSearchFindsAMapAndShowsIt(){
		MenuEditor me = OpenEditor();
		int beta = me.levelName.IndexOf("Beta");
		ZoomKeepsTheTileUnderTheCursor(me.gridColorA[me.levelX[beta], me.levelY[beta]]);
		me.levelListSearch.text = "ET";
		me.UpdateLevelList();
		Harness.Frames(1);
		LevelButton[] rows = me.levelListContainer.GetComponentsInChildren<LevelButton>();
		// Only "Beta" is listed for "ET", so the search ignores case.
		Assert.Equal(new[] { "Beta" }, System.Array.ConvertAll(rows, r => r.textName.text));
		rows[0].ClickButton();
		// After 30 frames the editor camera is centred on Beta's tile at its minimum zoom.
		Harness.Frames(30);
		Assert.Equal(me.gridColorA[me.levelX[beta], me.levelY[beta]].transform.localPosition.x, me.cameraX);
		Assert.Equal(me.minZoom, me.zoom);
		Assert.Equal(0, EngineHost.ExceptionCount);
	}
}
