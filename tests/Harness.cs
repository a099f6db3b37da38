using System;
using System.IO;
using Steamworks;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Runs the program as the start does, with HOME in a fresh folder: the engine reset, the scenes
/// registered, the Menu scene loaded. Tests that go past the Steam check set the Steam stand-in to
/// a running client themselves.
/// </summary>
public static class Harness {

	public static string Home;

	public static void Start(bool steamRunning = true){
		EngineHost.Reset();
		SteamAPI.ClientRunning = steamRunning;
		SteamAPI.SteamId = 76561190000000042;
		Home = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(Home);
		Environment.SetEnvironmentVariable("HOME", Home);
		Scenes.Register();
		EngineHost.LoadScene("Menu");
	}

	public static void Frames(int n, float deltaTime = 1f / 30f){
		EngineHost.RunFrames(n, deltaTime);
	}

	/// <summary>A campaign level started as the campaign menu starts it.</summary>
	public static GameController Campaign(int level){
		Start();
		Frames(2);
		MenuCampaign mc = Get<MenuCampaign>();
		mc.levelShown = level;
		mc.LoadFile();
		Frames(2);
		return Get<GameController>();
	}

	/// <summary>The screen point of a world point, where the mouse is set.</summary>
	public static Vector3 Px(Vector3 world){
		Vector3 s = Camera.main.WorldToScreenPoint(world);
		return new Vector3(s.x, s.y, 0);
	}

	public static T Get<T>() where T : MonoBehaviour {
		return Scenes.Get<T>();
	}

	public static PersistData Persist {
		get { return GameObject.FindGameObjectsWithTag("PersistData")[0].GetComponent<PersistData>(); }
	}
}
