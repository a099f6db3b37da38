/*
 * Starts battle simulator games against one computer player through the battle menu and checks
 * research. The checks cover costs drawn from the stock, level gains, caps, refusals and research
 * done by the computer player alone. Battle sets the sliders before SetSettings and GenerateMap so
 * the game starts with them. Levels sums upgrade levels so totals can be compared before and
 * after.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ResearchTests {

	// A battle against one computer player, with research start and storage in the menu's slider
	// steps of 50 and the economy and military upgrade caps.
	static GameController Battle(float researchStart, float economyCap = 10, float militaryCap = 10, int enemyTeam = 1){
		Harness.Start();
		Harness.Frames(2);
		Harness.Get<MenuMain>().ShowMenu(2);
		MenuBattleSimulator bs = Harness.Get<MenuBattleSimulator>();
		// One enemy, player 2; storage is fixed at slider 40.
		bs.enemies.value = 1;
		bs.researchStart.value = researchStart;
		bs.researchStorage.value = 40;
		bs.upgradeEconomy.value = economyCap;
		bs.upgradeMilitary.value = militaryCap;
		bs.playerTeam[2].value = enemyTeam;
		bs.SetSettings();
		bs.GenerateMap();
		Harness.Frames(2);
		return Harness.Get<GameController>();
	}

	[Fact]
	public void PlayerOneResearchesAnUpgradeFromThePanel(){
		// Slider 10 gives a starting stock of 500.
		GameController game = Battle(10);
		PanelUpgrade panel = game.panelUpgrade;
		Harness.Get<PanelMenu>().ShowResearch();
		Assert.True(panel.gameObject.activeSelf);
		Assert.Equal(new[] { "Metal Storage", "0 / 10", "150" }, new[] { panel.textName[7].text, panel.textLevel[7].text, panel.textCost[7].text });

		panel.ClickUpgrade(7);
		Harness.Frames(20, 0.5f);
		// After 10 s the progress is about a quarter, so about a quarter of the cost of 150 has
		// left the 500: 500 - 37.5 ≈ 462.
		Assert.InRange(game.playerResearch[1], 455f, 470f);
		Assert.InRange(panel.progress[7].value, 0.2f, 0.3f);
		Assert.False(panel.buttons[7].interactable);
		Assert.Equal(0, game.upgradeLevel[7, 1]);

		Harness.Frames(70, 0.5f);
		Assert.Equal(1, game.upgradeLevel[7, 1]);
		// After 45 s in all, the whole 150 is spent: 500 - 150 = 350.
		Assert.InRange(game.playerResearch[1], 345f, 355f);
		Assert.Equal("1 / 10", panel.textLevel[7].text);
		// The metal cap shown is a quarter above the storage.
		Assert.EndsWith("/ " + game.playerMetalStorage[1] * 1.25f, game.metalText.text);
		Assert.Equal(0, EngineHost.ExceptionCount);
	}

	[Fact]
	public void AComputerPlayerResearchesOnItsOwn(){
		GameController game = Battle(20);
		int[] start = Levels(game);
		Harness.Frames(150, 0.5f);
		int[] now = Levels(game);
		Assert.True(now[2] > start[2]);
		// Below the starting 1000 from slider 20, so player 2 has spent research.
		Assert.True(game.playerResearch[2] < 1000f);
		Assert.Equal(start[1], now[1]);
		Assert.Equal(0, EngineHost.ExceptionCount);
	}

	static int[] Levels(GameController game){
		// Index 0 is unused; levels of upgrades 1 to 15 are summed per player.
		int[] sum = new int[3];
		for (int p = 1; p <= 2; p++) {
			for (int u = 1; u <= 15; u++) {
				sum[p] += game.upgradeLevel[u, p];
			}
		}
		return sum;
	}

	[Fact]
	public void WithDebugModeTheEventLogShowsATriggeredEvent(){
		// With the only enemy on player 1's team, the objectives are met at once.
		GameController game = Battle(2, enemyTeam: 0);
		// Debug mode 1 turns on the profiler's text, which logs triggered events.
		game.debugMode = 1;
		Harness.Frames(2);
		Text display = game.codeProfiler.displayText;
		Assert.True(display.gameObject.activeSelf);
		Assert.Contains("Event Triggered</color> - <color=white>0 - Objectives", display.text);
		Assert.Equal(0, EngineHost.ExceptionCount);
	}

	[Fact]
	public void ResearchIsRefusedAtTheCapAndWhileItRuns(){
		GameController game = Battle(10, militaryCap: 0);
		PanelUpgrade panel = game.panelUpgrade;
		panel.ClickUpgrade(15);
		// Player 2's start of upgrade 15 is refused too, since the military cap is 0.
		game.panelUpgrade.StartUpgrade(15, 2);
		Assert.Equal(new[] { "0 / 0", "" }, new[] { panel.textLevel[15].text, panel.textCost[15].text });
		Assert.False(panel.buttons[15].interactable);

		// A second click on a running research costs nothing; a cap that falls to the level while
		// the research runs (as event action 257 lowers it) holds the level.
		panel.ClickUpgrade(6);
		panel.ClickUpgrade(6);
		panel.ClickUpgrade(7);
		game.upgradeMaxLevel[7, 1] = 0;
		Harness.Frames(90, 0.5f);
		Assert.Equal(new[] { 0, 0, 1, 0 }, new[] { game.upgradeLevel[15, 1], game.upgradeLevel[15, 2], game.upgradeLevel[6, 1], game.upgradeLevel[7, 1] });
		// 500 - 150 - 150 = 200: upgrade 6 is paid once despite two clicks, and upgrade 7 is paid
		// although its level stays 0.
		Assert.InRange(game.playerResearch[1], 195f, 205f);
		Assert.Equal(0, EngineHost.ExceptionCount);
	}

	[Fact]
	public void ResearchCostingMoreThanTheStockIsRefused(){
		GameController game = Battle(0);
		Harness.Get<PanelMenu>().ShowResearch();
		// One short of upgrade 6's cost of 150.
		game.playerResearch[1] = 149;
		game.panelUpgrade.ClickUpgrade(6);
		Harness.Frames(10, 0.5f);
		// A research time of 0 means no research started.
		Assert.Equal(0f, game.panelUpgrade.researchTime[6, 1]);
		Assert.True(game.panelUpgrade.buttons[6].interactable);

		game.playerResearch[1] = 150;
		game.panelUpgrade.ClickUpgrade(6);
		Harness.Frames(90, 0.5f);
		Assert.Equal(1, game.upgradeLevel[6, 1]);
		Assert.Equal(0, EngineHost.ExceptionCount);
	}
}
