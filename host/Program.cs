using UnityEngine;

/// <summary>
/// The start: registers the two scenes with the engine stand-in, loads the Menu scene and runs
/// frames until the game asks to quit.
/// </summary>
public static class Program {

	public static int Main(){
		Scenes.Register();
		EngineHost.LoadScene("Menu");
		while (!EngineHost.QuitRequested) {
			EngineHost.RunFrame(1f / 60f);
		}
		return 0;
	}
}
