using UnityEngine;
using Xunit;

public class GeneratorTests {

	// The battle simulator menu with the given map settings, as its sliders' listeners store
	// them; its start button then loads the Level scene.
	static GameController StartBattle(float stars, float mapSize, float enemies, float planets = 3){
		Harness.Start();
		Harness.Frames(2);
		Harness.Get<MenuMain>().ShowMenu(2);
		MenuBattleSimulator bs = Harness.Get<MenuBattleSimulator>();
		bs.stars.value = stars;
		bs.mapSize.value = mapSize;
		bs.enemies.value = enemies;
		bs.planets.value = planets;
		bs.SetSettings();
		return bs == null ? null : Battle(bs);
	}

	static GameController Battle(MenuBattleSimulator bs){
		bs.GenerateMap();
		Harness.Frames(2);
		return Harness.Get<GameController>();
	}

	[Fact]
	public void TheBattleSimulatorMakesTheChosenMapAndPlays(){
		Harness.Start();
		Harness.Frames(2);
		Harness.Get<MenuMain>().ShowMenu(2);
		MenuBattleSimulator bs = Harness.Get<MenuBattleSimulator>();
		bs.stars.value = 12;
		bs.enemies.value = 2;
		bs.metalStart.value = 3;
		bs.playerTeam[3].value = 0;
		bs.SetSettings();
		bs.ShowColorPicker(2);
		bs.SetPlayerColor(Color.white);
		GameController game = Battle(bs);

		Assert.Null(EngineHost.LastException);
		Assert.Equal(12, game.starCount);
		Assert.Equal(3, game.playerCount);
		Assert.InRange(game.playerMetal[1], 1490f, 1500f);
		Assert.Equal(Color.white, game.color[2]);
		Assert.Equal(new[] { 1, 2, 1 }, new[] { game.playerTeam[1], game.playerTeam[2], game.playerTeam[3] });
		for (int p = 1; p <= 3; p++) {
			Assert.Equal(p, game.stars[p - 1].player);
		}
		Harness.Frames(600);
		Assert.Equal(0, EngineHost.ExceptionCount);
		Assert.True(game.elapsedTime > 15f);
	}

	// The editor menu's new-map panel on cell (0, 0), as a click on a free cell opens it.
	static GameController NewEditorMap(float width, float height, bool generate){
		Harness.Start();
		Harness.Frames(2);
		Harness.Get<MenuMain>().ShowMenu(3);
		MenuEditor me = Harness.Get<MenuEditor>();
		me.levelShownX = 0;
		me.levelShownY = 0;
		me.mapName.text = "New map";
		me.mapWidth.value = width;
		me.mapHeight.value = height;
		me.UpdateNewMapDisplay();
		me.mapRandomlyGenerate.isOn = generate;
		me.CreateNewMap();
		Harness.Frames(2);
		return Harness.Get<GameController>();
	}

	[Fact]
	public void TheEditorOpensANewMapGeneratedOrBlankAtTheChosenSize(){
		GameController game = NewEditorMap(3100, 2000, true);
		Assert.True(game.editMode);
		Assert.Equal(new Vector2(3000, 2000), new Vector2(game.sizeX, game.sizeY));
		Assert.True(game.starCount > 1);
		foreach (StarPoint star in game.stars) {
			Assert.InRange(star.centerPoint.x, star.systemSize, 3000 - star.systemSize);
			Assert.InRange(star.centerPoint.y, star.systemSize, 2000 - star.systemSize);
		}
		Assert.Equal(0, EngineHost.ExceptionCount);

		game = NewEditorMap(1000, 1500, false);
		Assert.True(game.editMode);
		Assert.Equal(new Vector2(1000, 1500), new Vector2(game.sizeX, game.sizeY));
		Assert.Equal(0, game.starCount);
		Harness.Frames(5);
		Assert.Equal(0, EngineHost.ExceptionCount);
	}

	[Fact]
	public void RestartingABattleRebuildsItsStartingState(){
		GameController game = StartBattle(8, 8, 1);
		int debris = game.pDebriCount;
		Harness.Frames(300, 0.2f);
		Assert.True(game.playerUnitCount[1] > 0);

		PanelMenu menu = Harness.Get<PanelMenu>();
		menu.RestartGame(false);
		menu.SetVerification("Yes");
		Assert.Equal(0f, game.elapsedTime);
		Assert.Equal(new[] { 0, 0, 0 }, game.playerUnitCount);
		Assert.Equal(new[] { 0, 1, 2 }, new[] { game.stars[7].player, game.stars[0].player, game.stars[1].player });
		Assert.Equal(6, System.Linq.Enumerable.Count(game.moduleActive, a => a));
		Assert.Equal(debris, System.Linq.Enumerable.Count(game.debriActive, a => a));
		Harness.Frames(30);
		Assert.Equal(0, EngineHost.ExceptionCount);
	}
}
