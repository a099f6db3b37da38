// Stand-in for Unity's Input, Screen, Time, Application and Debug, written for this project. The host
// and the tests set input and screen here; the player loop (EngineHost.RunFrame) sets Time and clears
// the per-frame input (key and button presses, typed text, scroll wheel) after each frame.
using System;
using System.Collections.Generic;

namespace UnityEngine {

	public enum KeyCode {
		Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32, Backslash = 92, Delete = 127,
		Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		KeypadEnter = 271,
		RightShift = 303, LeftShift = 304, RightControl = 305, LeftControl = 306
	}

	public static class Input {
		static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>();
		static readonly bool[] mouseHeld = new bool[3], mouseDown = new bool[3];
		static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
		const string Scroll = "Mouse ScrollWheel";

		/// <summary>Mouse position in screen pixels (origin bottom left); the host and tests set it.</summary>
		public static Vector3 mousePosition { get; set; }
		/// <summary>Text typed this frame; cleared after each frame.</summary>
		public static string inputString { get; set; } = "";

		public static bool GetKey(KeyCode key){ return held.Contains(key); }
		public static bool GetKeyDown(KeyCode key){ return down.Contains(key); }
		public static bool GetMouseButton(int button){ return mouseHeld[button]; }
		public static bool GetMouseButtonDown(int button){ return mouseDown[button]; }
		public static float GetAxis(string axisName){ return axes.TryGetValue(axisName, out float v) ? v : 0; }

		/// <summary>Press (held, and down this frame) or release a key.</summary>
		public static void SetKey(KeyCode key, bool pressed){
			if (pressed) { held.Add(key); down.Add(key); } else held.Remove(key);
		}
		/// <summary>Press (held, and down this frame) or release mouse button 0, 1 or 2.</summary>
		public static void SetMouseButton(int button, bool pressed){
			mouseHeld[button] = pressed;
			if (pressed) mouseDown[button] = true;
		}
		/// <summary>Sets an axis; "Mouse ScrollWheel" goes back to 0 after the frame.</summary>
		public static void SetAxis(string axisName, float value){ axes[axisName] = value; }

		internal static void EndFrame(){
			down.Clear();
			mouseDown[0] = mouseDown[1] = mouseDown[2] = false;
			inputString = "";
			axes.Remove(Scroll);
		}

		internal static void ResetAll(){
			EndFrame();
			held.Clear();
			mouseHeld[0] = mouseHeld[1] = mouseHeld[2] = false;
			axes.Clear();
			mousePosition = Vector3.zero;
		}
	}

	public struct Resolution {
		public int width, height;
	}

	public static class Screen {
		/// <summary>Size in pixels; the host and tests set it (default 1920 x 1080).</summary>
		public static int width = 1920, height = 1080;
		public static bool fullScreen = true;

		public static Resolution[] resolutions {
			get {
				return new Resolution[] {
					new Resolution { width = 1280, height = 720 },
					new Resolution { width = 1600, height = 900 },
					new Resolution { width = 1920, height = 1080 },
					new Resolution { width = 2560, height = 1440 }
				};
			}
		}

		public static void SetResolution(int width, int height, bool fullscreen){
			Screen.width = width;
			Screen.height = height;
			fullScreen = fullscreen;
		}

		internal static void ResetAll(){ width = 1920; height = 1080; fullScreen = true; }
	}

	public static class Time {
		internal const float DefaultDelta = 0.02f;
		static float scale = 1;

		/// <summary>Length of the current frame, already multiplied by timeScale.</summary>
		public static float deltaTime { get; internal set; } = DefaultDelta;
		public static float timeScale { get { return scale; } set { scale = value < 0 ? 0 : value; } }
		public static float timeSinceLevelLoad { get; internal set; }
	}

	public static class Application {
		/// <summary>Asks the host to end the program (EngineHost.QuitRequested).</summary>
		public static void Quit(){ EngineHost.QuitRequested = true; }
	}

	public static class Debug {
		public static void Log(object message){ Console.WriteLine(message); }
		public static void LogError(object message, Object context){ Console.WriteLine("Error: " + message); }
	}
}
