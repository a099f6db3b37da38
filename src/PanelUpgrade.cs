using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Research of the 15 upgrades. A research drains its cost from playerResearch over its time
/// through playerResearchUsage, and advances by playerResearchResourceTime, so it slows down when
/// research runs short. When it completes, upgradeLevel[upgrade, player] rises by one. The rows
/// (index 1..15) show player 1's upgrades.
/// </summary>
public class PanelUpgrade : MonoBehaviour {

	public GameController game;

	// Cost of the first level and time of each level; level n costs n times the first.
	public float[] upgradeCost = { 0, 100, 100, 100, 100, 100, 150, 150, 150, 150, 150, 200, 200, 200, 200, 200 };
	public float[] upgradeTime = { 0, 30, 30, 30, 30, 30, 40, 40, 40, 40, 40, 45, 45, 45, 45, 45 };

	/// <summary>
	/// Research time left per [upgrade, player]; 0 = not researching.
	/// </summary>
	public float[,] researchTime = new float[16, 7];
	// elapsedTime falls back to 0 when MapRestarter restarts the level, which ends all research.
	float lastElapsedTime;

	public Text[] textName = new Text[16];
	public Text[] textLevel = new Text[16];
	public Text[] textCost = new Text[16];
	public Slider[] progress = new Slider[16];
	public Button[] buttons = new Button[16];

	void Update () {
		for (int i = 1; i <= 15; i++) {
			if (researchTime[i, 1] > 0) {
				UpdateUpgrade(i);
			}
		}
	}

	/// <summary>
	/// Called by the game every frame, as this panel's own Update stops while it is hidden.
	/// </summary>
	public void UpdateResearch () {
		if (game.paused) {
			return;
		}
		if (researchTime.GetLength(1) < game.players + 1 || game.elapsedTime < lastElapsedTime) {
			researchTime = new float[16, game.players + 1];
		}
		lastElapsedTime = game.elapsedTime;
		for (int p = 1; p <= game.players; p++) {
			float usage = 0;
			for (int i = 1; i <= 15; i++) {
				if (researchTime[i, p] > 0) {
					researchTime[i, p] -= game.playerResearchResourceTime[p];
					if (researchTime[i, p] <= 0) {
						researchTime[i, p] = 0;
						game.upgradeLevel[i, p] = Mathf.Clamp(game.upgradeLevel[i, p] + 1, 0, game.upgradeMaxLevel[i, p]);
						if (p == 1) {
							UpdateUpgrade(i);
						}
					}
					else {
						usage += GetCost(i, p) / upgradeTime[i];
					}
				}
			}
			game.playerResearchUsage[p] = usage;
		}
	}

	public float GetCost (int upgrade, int player) {
		return upgradeCost[upgrade] * (game.upgradeLevel[upgrade, player] + 1);
	}

	/// <summary>
	/// Starts the next level of an upgrade unless it is being researched, at its cap or costs more
	/// than the player's research in stock.
	/// </summary>
	public void StartUpgrade (int upgrade, int player) {
		if (researchTime.GetLength(1) < game.players + 1) {
			researchTime = new float[16, game.players + 1];
		}
		if (researchTime[upgrade, player] > 0 || game.upgradeLevel[upgrade, player] >= game.upgradeMaxLevel[upgrade, player] || GetCost(upgrade, player) > game.playerResearch[player]) {
			return;
		}
		researchTime[upgrade, player] = upgradeTime[upgrade];
		game.playerResearchUsage[player] += GetCost(upgrade, player) / upgradeTime[upgrade];
	}

	/// <summary>
	/// The button of an upgrade's row.
	/// </summary>
	public void ClickUpgrade (int upgrade) {
		game.PreventSelection();
		StartUpgrade(upgrade, 1);
		UpdateUpgrade(upgrade);
	}

	public void UpdateUpgrade (int upgrade) {
		int level = game.upgradeLevel[upgrade, 1];
		int max = game.upgradeMaxLevel[upgrade, 1];
		textName[upgrade].text = game.upgradeNames[upgrade];
		textLevel[upgrade].text = level + " / " + max;
		textCost[upgrade].text = level < max ? Mathf.FloorToInt(GetCost(upgrade, 1)).ToString() : string.Empty;
		progress[upgrade].value = researchTime[upgrade, 1] > 0 ? 1f - researchTime[upgrade, 1] / upgradeTime[upgrade] : 0f;
		buttons[upgrade].interactable = researchTime[upgrade, 1] <= 0 && level < max;
	}
}
