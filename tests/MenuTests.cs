using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MenuTests {

	[Fact]
	public void TheStartEndsAtTheSteamCheck(){
		Harness.Start(steamRunning: false);
		Assert.True(EngineHost.QuitRequested);
	}

	[Fact]
	public void ARunningSteamClientStoresTheSteamId(){
		Harness.Start();
		Harness.Frames(2);
		Assert.False(EngineHost.QuitRequested);
		Assert.Equal("76561190000000042", Harness.Persist.gameKeyShort);
	}

	static string ResourceLevel(int n){
		return File.ReadAllText(Path.Combine(EngineHost.ResourcesRoot, "Campaign0", "Level " + n + ".xml"));
	}

	[Fact]
	public void TheMainMenuListsLoadsAndDeletesSavedGames(){
		Harness.Start();
		Harness.Frames(2);
		File.WriteAllText(FileManager.BuildLevelFilePath(FileManager.GetFolderDataSaves(), "Alpha"), ResourceLevel(1));
		File.WriteAllText(FileManager.BuildLevelFilePath(FileManager.GetFolderDataSaves(), "Beta"), ResourceLevel(2));
		PanelMainMenu menu = Harness.Get<PanelMainMenu>();
		menu.ShowPage(0);
		Assert.Equal(new[] { "Alpha", "Beta" }, System.Array.ConvertAll(menu.fileButtons, b => b.GetComponent<FileButton>().textName.text));

		// Delete asks first; only "Yes" deletes.
		menu.fileButtons[0].GetComponent<FileButton>().ClickButton();
		menu.DeleteFile(false);
		Assert.True(menu.verificationPanel.activeSelf);
		menu.SetVerification("Cancel");
		Assert.Equal(2, menu.files.Length);
		menu.DeleteFile(false);
		menu.SetVerification("Yes");
		Assert.Equal(new[] { "Beta" }, System.Array.ConvertAll(menu.fileButtons, b => b.GetComponent<FileButton>().textName.text));
		Harness.Frames(1);

		menu.fileButtons[0].GetComponent<FileButton>().ClickButton();
		menu.LoadFile();
		Harness.Frames(2);
		GameController game = Harness.Get<GameController>();
		Assert.NotNull(game);
		Assert.Equal("Beta", game.saveName);
		Assert.Equal(4, game.starCount);
		Assert.Equal(0, EngineHost.ExceptionCount);
	}

	[Fact]
	public void SettingsAreStillSetWhenPersistDataIsMadeAgain(){
		Harness.Start();
		Harness.Frames(2);
		PanelMainMenu menu = Harness.Get<PanelMainMenu>();
		menu.ShowPage(2);
		menu.musicSlider.value = 0.2f;
		menu.SetSoundLevel(0);
		bool paused = Harness.Persist.pauseAtStart;
		menu.TogglePauseAtStart();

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
	public void TheCampaignOpensLevelOneAndKeepsLevelTwoLocked(){
		Harness.Start();
		Harness.Frames(2);
		MenuCampaign mc = Harness.Get<MenuCampaign>();
		Assert.Equal(2, mc.gridColor[mc.levelX[1], mc.levelY[1]]);
		Assert.Equal(1, mc.gridColor[mc.levelX[2], mc.levelY[2]]);

		// A locked level opens no popup.
		mc.lastX = mc.levelX[2]; mc.lastY = mc.levelY[2];
		mc.ShowLevelPopup();
		Assert.False(mc.levelPopup.activeSelf);

		mc.lastX = mc.levelX[1]; mc.lastY = mc.levelY[1];
		mc.ShowLevelPopup();
		Assert.True(mc.levelPopup.activeSelf);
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
		string progress = File.ReadAllText(FileManager.GetFileProgress());
		Assert.Contains("<Level ID=\"1\"", progress);
		Assert.Contains("Complete=\"True\"", progress);
		Assert.Contains("<Tech ID=", progress);

		game.panelMenu.QuitGame(true);
		Harness.Frames(2);
		mc = Harness.Get<MenuCampaign>();
		Assert.Equal(3, mc.gridColor[mc.levelX[1], mc.levelY[1]]);
		Assert.Equal(2, mc.gridColor[mc.levelX[2], mc.levelY[2]]);
		Assert.Equal(0, EngineHost.ExceptionCount);
	}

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
}
