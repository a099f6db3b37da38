using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;
using Xunit;

/// <summary>
/// The shared maps against the level server stand-in, which each test starts on loopback with a
/// fresh data folder and stops after. The game reaches it through HTTP_PROXY, which HttpClient
/// reads once a process, so the port is chosen once.
/// </summary>
public class SharedMapsTests : IDisposable {

	static readonly int port = FreePort();
	Process server;
	readonly string folder = Path.Combine(Path.GetTempPath(), "level-server-" + Guid.NewGuid().ToString("N"));

	static SharedMapsTests(){
		Environment.SetEnvironmentVariable("HTTP_PROXY", "http://127.0.0.1:" + port);
	}

	public SharedMapsTests(){
		StartServer();
	}

	public void Dispose(){
		StopServer();
		Directory.Delete(folder, true);
	}

	static int FreePort(){
		TcpListener l = new TcpListener(IPAddress.Loopback, 0);
		l.Start();
		int p = ((IPEndPoint)l.LocalEndpoint).Port;
		l.Stop();
		return p;
	}

	// The server's build output sits beside the tests' (tests/bin/<config>/net10.0).
	void StartServer(){
		DirectoryInfo output = new DirectoryInfo(AppContext.BaseDirectory);
		string root = output.Parent.Parent.Parent.Parent.FullName;
		string dll = Path.Combine(root, "stubs", "LevelServer", "bin", output.Parent.Name, "net10.0", "LevelServer.dll");
		server = Process.Start(new ProcessStartInfo("dotnet", "\"" + dll + "\" " + port + " \"" + folder + "\"") { UseShellExecute = false, RedirectStandardOutput = true });
		server.OutputDataReceived += (s, e) => {};
		server.BeginOutputReadLine();
		for (int i = 0; i < 200; i++) {
			try {
				using (TcpClient c = new TcpClient("127.0.0.1", port)) return;
			} catch (SocketException) {
				Thread.Sleep(50);
			}
		}
		throw new Exception("The level server did not start");
	}

	void StopServer(){
		if (server != null && !server.HasExited) {
			server.Kill();
			server.WaitForExit();
		}
	}

	// Frames until the condition holds (a request answered), at most 10 seconds.
	static void Until(Func<bool> condition){
		for (int i = 0; i < 500 && !condition(); i++) {
			Harness.Frames(1);
			Thread.Sleep(20);
		}
		Assert.True(condition());
	}

	static string ResourceLevel(int n){
		return File.ReadAllText(Path.Combine(EngineHost.ResourcesRoot, "Campaign0", "Level " + n + ".xml"));
	}

	// The editor menu with campaign level 1 as its map "Orion", shown in its popup.
	static MenuEditor EditorWithMap(){
		Harness.Start();
		File.WriteAllText(FileManager.BuildLevelFilePath(FileManager.GetFolderEditorLevels(), "Orion"), ResourceLevel(1));
		Harness.Frames(2);
		Harness.Get<MenuMain>().ShowMenu(3);
		MenuEditor me = Harness.Get<MenuEditor>();
		me.lastX = 0;
		me.lastY = 0;
		me.ShowLevelPopup();
		return me;
	}

	// The enemy joins the player's team, so "all enemies destroyed" holds and the map is won; then
	// back to the menu.
	static void WinAndQuit(){
		GameController game = Harness.Get<GameController>();
		game.playerTeam[2] = game.playerTeam[1];
		Harness.Frames(6);
		Assert.True(game.gameOver);
		game.panelMenu.QuitGame(true);
		Harness.Frames(2);
	}

	static void Publish(MenuEditor me){
		me.ShowPublishMap();
		me.publishEmail.text = "pilot@example.org";
		me.publishDescription.text = "Three stars, one foe";
		me.PublishMap();
		Until(() => me.verificationType != "Publishing");
	}

	// "Orion" published (its best time set as a won run leaves it), then the shared-maps menu.
	static MenuSharedMaps SharedMapsWithOrion(){
		MenuEditor me = EditorWithMap();
		me.levelBestTime[me.levelShown] = 95;
		Publish(me);
		Harness.Get<MenuMain>().ShowMenu(1);
		MenuSharedMaps sm = Harness.Get<MenuSharedMaps>();
		Until(() => sm.gridColor != null);
		return sm;
	}

	// The map's popup, the mouse on it as on its buttons.
	static void ShowMap(MenuSharedMaps sm, string name){
		Input.mousePosition = new Vector3(Screen.width / 2f, Screen.height / 2f, 0);
		int i = sm.levelName.IndexOf(name);
		sm.lastX = sm.levelX[i];
		sm.lastY = sm.levelY[i];
		sm.ShowLevelPopup();
	}

	[Fact]
	public void AMapWonInTheEditorIsPublished(){
		MenuEditor me = EditorWithMap();
		me.ShowPublishMap();
		Assert.Equal("You must play the map and complete it before you can publish.", me.alertText.text);
		Assert.False(me.publishPanel.gameObject.activeSelf);

		// Only a finalized map can be won (an unfinished one skips the mission's end).
		me.FinalizeMap(false);
		me.SetVerification("Yes");
		me.LoadFile(false);
		Harness.Frames(2);
		WinAndQuit();
		me = Harness.Get<MenuEditor>();
		Assert.True(me.levelBestTime[0] > 0);
		me.lastX = 0;
		me.lastY = 0;
		me.ShowLevelPopup();
		me.ShowPublishMap();
		Assert.True(me.publishPanel.gameObject.activeSelf);
		Assert.Equal("Orion", me.publishMapName.text);
		me.publishEmail.text = "pilot@example.org";
		me.publishDescription.text = " <> ";
		me.PublishMap();
		Assert.Equal("Enter a description for your map", me.verificationText.text);

		Publish(me);
		Assert.Equal("Success: Map published", me.verificationText.text);
		Assert.Equal(5, me.gridColor[0, 0]);
		Assert.Contains("Published=\"True\"", File.ReadAllText(FileManager.GetFileEditorData()));
		Assert.Equal(0, EngineHost.ExceptionCount);
	}

	// Another map's popup opened while the upload is pending leaves the uploaded map the
	// one marked published.
	[Fact]
	public void TheUploadedMapIsMarkedPublishedWhenAnotherIsShown(){
		MenuEditor me = EditorWithMap();
		File.WriteAllText(FileManager.BuildLevelFilePath(FileManager.GetFolderEditorLevels(), "Vega"), ResourceLevel(2));
		Harness.Get<MenuMain>().ShowMenu(3);
		int orion = me.levelName.IndexOf("Orion"), vega = me.levelName.IndexOf("Vega");
		me.lastX = 0;
		me.lastY = 0;
		me.ShowLevelPopup();
		me.levelBestTime[orion] = 95;
		me.ShowPublishMap();
		me.publishEmail.text = "pilot@example.org";
		me.publishDescription.text = "Three stars, one foe";
		me.PublishMap();
		// Escape closes the dialogs, and a click on Vega's cell opens its popup.
		me.CloseLevelPopup();
		me.lastX = me.levelX[vega];
		me.lastY = me.levelY[vega];
		me.ShowLevelPopup();
		Until(() => me.verificationType != "Publishing");
		Assert.True(me.levelPublished[orion]);
		Assert.False(me.levelPublished[vega]);
		Assert.Equal(5, me.gridColor[0, 0]);
		Assert.Equal(4, me.gridColor[me.levelX[vega], me.levelY[vega]]);
		Assert.Equal(0, EngineHost.ExceptionCount);
	}

	[Fact]
	public void TheSharedMapsMenuListsThePublishedMapOnItsGridAndInItsList(){
		MenuSharedMaps sm = SharedMapsWithOrion();
		int i = sm.levelName.IndexOf("Orion");
		Assert.Equal(i, sm.gridLevel[sm.levelX[i], sm.levelY[i]]);
		Assert.Equal(1, sm.gridColor[sm.levelX[i], sm.levelY[i]]);
		Assert.Equal(3, sm.levelStars[i].Count);
		Assert.Equal("Player", sm.levelAuthor[i]);
		MenuTests.ZoomKeepsTheTileUnderTheCursor(sm.gridColorA[sm.levelX[i], sm.levelY[i]]);

		sm.levelListSearch.text = "RIO";
		sm.UpdateLevelList();
		Harness.Frames(1);
		LevelButton[] rows = sm.levelListContainer.GetComponentsInChildren<LevelButton>();
		Assert.Equal(new[] { "Orion" }, Array.ConvertAll(rows, r => r.textName.text));
		sm.levelListSearch.text = "Vega";
		sm.UpdateLevelList();
		Harness.Frames(1);
		Assert.Empty(sm.levelListContainer.GetComponentsInChildren<LevelButton>());
		Assert.Equal(0, EngineHost.ExceptionCount);
	}

	[Fact]
	public void ADownloadedMapIsPlayedAndItsWinningTimeReachesTheHighScores(){
		MenuSharedMaps sm = SharedMapsWithOrion();
		ShowMap(sm, "Orion");
		sm.DownloadMap();
		Until(() => !sm.verificationPanel.activeSelf);
		Assert.True(File.Exists(FileManager.BuildLevelFilePath(FileManager.GetFolderSharedLevels(), "Orion")));
		Assert.True(sm.levelButtonBattle.gameObject.activeSelf);
		Assert.Equal("1", sm.levelDownloadsText.text);

		sm.LoadFile();
		Harness.Frames(2);
		Assert.Equal(3, Harness.Get<GameController>().starCount);
		WinAndQuit();
		sm = Harness.Get<MenuSharedMaps>();
		Until(() => sm.gridColor != null);
		Assert.True(sm.victoryPanel.activeSelf);
		Assert.StartsWith("Your Time: ", sm.victoryYourTime.text);
		float time = Harness.Persist.editorBestTime;
		sm.VictorySubmit();
		Until(() => sm.verificationText.text == "Score has been submitted");
		Assert.Equal(time, sm.levelAvgScore[sm.levelShown], 3);

		// The scrollbar of the high scores is sized from their own mask.
		sm.highscoreMask.GetComponent<RectTransform>().sizeDelta = new Vector2(100, 5);
		sm.levelListMask.GetComponent<RectTransform>().sizeDelta = new Vector2(100, 300);
		sm.ShowHighScore();
		Until(() => sm.highscorePlayer.text != string.Empty);
		Assert.Equal("1\n", sm.highscoreRank.text);
		Assert.Equal("Player\n", sm.highscorePlayer.text);
		Assert.Equal(5 / 10.1f, sm.highscoreScrollBar.size, 3);
		Assert.Equal(0, EngineHost.ExceptionCount);
	}

	[Fact]
	public void ARatingIsSubmittedAndTheAverageComesBack(){
		MenuSharedMaps sm = SharedMapsWithOrion();
		ShowMap(sm, "Orion");
		sm.levelMyRatingText.value = 4;
		sm.RatingSubmit();
		Until(() => !sm.verificationPanel.activeSelf);
		Assert.Equal(4f, sm.levelAvgRating[sm.levelShown]);
		Assert.Equal("4", sm.levelAvgRatingText.text);
		Assert.Equal("1", sm.levelRatingsText.text);
		Assert.Equal(0, EngineHost.ExceptionCount);
	}

	[Fact]
	public void WithTheServerStoppedTheMenuFallsBackToItsCachedList(){
		SharedMapsWithOrion();
		StopServer();
		Harness.Get<MenuMain>().ShowMenu(1);
		MenuSharedMaps sm = Harness.Get<MenuSharedMaps>();
		Until(() => sm.verificationType == "Error");
		Assert.Equal("Could not contact server...loading from local data", sm.verificationText.text);
		Assert.Contains("Orion", sm.levelName);

		// A download, a rating and the high scores each end in a notice that can be closed.
		ShowMap(sm, "Orion");
		sm.DownloadMap();
		Until(() => sm.verificationYes.text == "Ok");
		Assert.NotEmpty(sm.verificationText.text);
		sm.levelMyRatingText.value = 4;
		sm.RatingSubmit();
		Until(() => sm.verificationText.text == "Error: Could not submit rating");
		sm.ShowHighScore();
		Until(() => sm.verificationText.text == "Error: Could not get high scores");
		Assert.Equal(0, EngineHost.ExceptionCount);
	}

	[Fact]
	public void AFirstStartWithTheServerStoppedShowsAnEmptyMap(){
		StopServer();
		Harness.Start();
		Harness.Frames(2);
		Harness.Get<MenuMain>().ShowMenu(1);
		MenuSharedMaps sm = Harness.Get<MenuSharedMaps>();
		Until(() => sm.verificationType == "Error");
		Assert.Empty(sm.levelName);
		Assert.Equal(5, sm.gridColor.GetLength(0));
		Assert.Equal(0, EngineHost.ExceptionCount);
	}
}
