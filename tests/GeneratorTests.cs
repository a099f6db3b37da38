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
}
