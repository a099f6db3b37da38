using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Diagnostics;

/// <summary>
/// The debug display, shown while game.debugMode is 0 or above: the event log that Events writes
/// into eventText and, with debugMode 1, the time taken by each section timed between Begin and
/// End, in milliseconds per frame over the last second.
/// </summary>
public class CodeProfiler : MonoBehaviour {

	public GameController game;
	public Text displayText;
	public string eventText = string.Empty;

	static Dictionary<string, Stopwatch> sections = new Dictionary<string, Stopwatch>();
	Stopwatch second = Stopwatch.StartNew();
	int frames;
	string sectionText = string.Empty;

	public static void Begin (string section) {
		Stopwatch watch;
		if (!sections.TryGetValue(section, out watch)) {
			watch = new Stopwatch();
			sections[section] = watch;
		}
		watch.Start();
	}

	public static void End (string section) {
		Stopwatch watch;
		if (sections.TryGetValue(section, out watch)) {
			watch.Stop();
		}
	}

	void Update () {
		displayText.gameObject.SetActive(game.debugMode >= 0);
		if (game.debugMode < 0) {
			return;
		}
		frames++;
		if (second.ElapsedMilliseconds >= 1000) {
			sectionText = string.Empty;
			foreach (KeyValuePair<string, Stopwatch> s in sections) {
				sectionText += s.Key + ": " + (s.Value.Elapsed.TotalMilliseconds / frames).ToString("0.00") + " ms\n";
				s.Value.Reset();
			}
			frames = 0;
			second.Reset();
			second.Start();
		}
		displayText.text = (game.debugMode == 1 ? sectionText : string.Empty) + eventText;
	}
}
