// Stand-in for Unity's SceneManager and Resources, written for this project. Scenes are the build
// actions the host registers with EngineHost.RegisterScene; Resources reads files under
// EngineHost.ResourcesRoot.
using System.IO;

namespace UnityEngine.SceneManagement {

	public struct Scene {
		internal string sceneName;
		public string name { get { return sceneName; } }
	}

	public static class SceneManager {
		/// <summary>Replaces the scene at the end of the frame.</summary>
		public static void LoadScene(string sceneName){ Engine.pendingScene = sceneName; }
		public static Scene GetActiveScene(){ return new Scene { sceneName = Engine.activeScene }; }
	}
}

namespace UnityEngine {

	public static class Resources {
		/// <summary>The TextAsset of the file under the resources folder whose path without extension is
		/// path (e.g. "Campaign0/Data" finds Campaign0/Data.xml), or null.</summary>
		public static Object Load(string path){
			string full = Path.Combine(EngineHost.ResourcesRoot, path);
			string dir = Path.GetDirectoryName(full), file = Path.GetFileName(full);
			if (!Directory.Exists(dir)) return null;
			foreach (string f in Directory.GetFiles(dir))
				if (Path.GetFileNameWithoutExtension(f) == file)
					return new TextAsset(File.ReadAllText(f)) { name = file };
			return null;
		}
		public static T Load<T>(string path) where T : Object { return Load(path) as T; }
	}
}
