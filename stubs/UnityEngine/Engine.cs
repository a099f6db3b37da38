// Stand-in for Unity's player loop, written for this project: object registry, lifecycle calls found
// by name, Instantiate's hierarchy clone, deferred Destroy, coroutines and scene loading, plus the
// EngineHost driver through which the host and the tests run it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {

	/// <summary>Drives the stand-in: scenes, frames, quit request. Used by the host and the tests only.</summary>
	public static class EngineHost {
		/// <summary>Set by Application.Quit.</summary>
		public static bool QuitRequested;
		/// <summary>Folder Resources.Load reads (default: Resources beside the program).</summary>
		public static string ResourcesRoot = System.IO.Path.Combine(AppContext.BaseDirectory, "Resources");
		/// <summary>Exceptions thrown by lifecycle callbacks and coroutines, logged and survived.</summary>
		public static int ExceptionCount;
		public static Exception LastException;

		/// <summary>Registers a scene: build creates its objects (Awake runs after build returns).</summary>
		public static void RegisterScene(string name, Action build){ Engine.scenes[name] = build; }

		/// <summary>Loads a scene at once: unloads the current one (DontDestroyOnLoad objects stay), builds, runs Awake.</summary>
		public static void LoadScene(string name){ Engine.LoadSceneNow(name); }

		/// <summary>One frame: Start, Update, LateUpdate, coroutines, deferred destroys, pending scene load, input reset.</summary>
		public static void RunFrame(float deltaTime){ Engine.RunFrame(deltaTime); }

		public static void RunFrames(int n, float deltaTime){ for (int i = 0; i < n; i++) Engine.RunFrame(deltaTime); }

		/// <summary>Marks a root object as a prefab: outside the scenes (no lifecycle, not found by Find or
		/// tag), kept until Reset as an asset is.</summary>
		public static void MarkAsPrefab(GameObject root){
			root.Root().asset = true;
		}

		/// <summary>Destroys everything, forgets scenes, input, time, screen and the quit request.</summary>
		public static void Reset(){ Engine.ResetAll(); }
	}

	internal static class Engine {
		internal static readonly List<GameObject> all = new List<GameObject>();
		static readonly Dictionary<string, List<GameObject>> byTag = new Dictionary<string, List<GameObject>>();
		static readonly List<MonoBehaviour> live = new List<MonoBehaviour>();
		static readonly List<MonoBehaviour> pendingAwake = new List<MonoBehaviour>();
		internal static readonly List<Object> pendingDestroy = new List<Object>();
		static readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		internal static string activeScene = "";
		internal static string pendingScene;
		internal static bool building;
		static bool dirty;

		// ---- registry ----
		internal static void Register(GameObject g){ all.Add(g); }

		internal static void Retag(GameObject g, string oldTag, string newTag){
			if (byTag.TryGetValue(oldTag, out List<GameObject> l)) l.Remove(g);
			if (!byTag.TryGetValue(newTag, out l)) byTag[newTag] = l = new List<GameObject>();
			l.Add(g);
		}

		static bool Visible(GameObject g){ return !g.destroyed && g.activeInHierarchy && g.InScene; }

		internal static GameObject Find(string name){
			foreach (GameObject g in all) if (g.name == name && Visible(g)) return g;
			return null;
		}

		/// <summary>
		/// A tag that no object has ever been given yields an empty array in this stub, unlike
		/// Unity, which throws when the tag is not defined in the tag manager.
		/// </summary>
		internal static GameObject[] FindWithTag(string tag){
			List<GameObject> found = new List<GameObject>();
			if (byTag.TryGetValue(tag, out List<GameObject> l)) foreach (GameObject g in l) if (Visible(g)) found.Add(g);
			return found.ToArray();
		}

		internal static T FirstInChildren<T>(GameObject g, bool includeInactive = false){
			if (!g.activeSelf && !includeInactive) return default(T);
			T t = g.GetComponent<T>();
			if (t != null) return t;
			foreach (Transform c in g.transformComp.children) {
				t = FirstInChildren<T>(c.gameObject, includeInactive);
				if (t != null) return t;
			}
			return default(T);
		}

		internal static void CollectInChildren<T>(GameObject g, List<T> list){
			if (!g.activeSelf || g.destroyed) return;
			foreach (Component c in g.components) if (c is T t && !c.destroyed) list.Add(t);
			foreach (Transform c in g.transformComp.children) CollectInChildren(c.gameObject, list);
		}

		// ---- lifecycle ----
		const int AWAKE = 0, START = 1, UPDATE = 2, LATE = 3;
		/// <summary>
		/// Only these four messages are looked up, so OnEnable, OnDisable, OnDestroy, FixedUpdate
		/// and other Unity messages never run in this stub, unlike Unity, which calls them.
		/// </summary>
		static readonly string[] lifeNames = { "Awake", "Start", "Update", "LateUpdate" };
		sealed class Life { public MethodInfo[] m = new MethodInfo[4]; public bool loop; }
		static readonly Dictionary<Type, Life> lifeCache = new Dictionary<Type, Life>();

		static Life LifeOf(Type type){
			if (lifeCache.TryGetValue(type, out Life l)) return l;
			l = new Life();
			for (int i = 0; i < 4; i++)
				for (Type t = type; t != null && t != typeof(MonoBehaviour) && l.m[i] == null; t = t.BaseType)
					l.m[i] = t.GetMethod(lifeNames[i], BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
			l.loop = l.m[START] != null || l.m[UPDATE] != null || l.m[LATE] != null;
			lifeCache[type] = l;
			return l;
		}

		static void Call(MonoBehaviour b, int which){
			MethodInfo mi = LifeOf(b.GetType()).m[which];
			if (mi == null) return;
			if (b.calls == null) b.calls = new Action[4];
			Action a = b.calls[which] ??= (Action)Delegate.CreateDelegate(typeof(Action), b, mi);
			try { a(); } catch (Exception e) { LogException(e); }
		}

		internal static void LogException(Exception e){
			EngineHost.ExceptionCount++;
			EngineHost.LastException = e;
			Console.WriteLine(e.GetType().FullName + ": " + e.Message + "\n" + e.StackTrace);
		}

		static void AwakeNow(MonoBehaviour b){
			if (b.awoken) return;
			b.awoken = true;
			Call(b, AWAKE);
		}

		/// <summary>A component was added to an object: Awake at once when the object is active in the scene.</summary>
		internal static void Added(Component c){
			if (!(c is MonoBehaviour b)) return;
			if (LifeOf(b.GetType()).loop) live.Add(b);
			if (building) pendingAwake.Add(b);
			else if (c.go.activeInHierarchy && c.go.InScene) AwakeNow(b);
		}

		/// <summary>Awake for the not yet awoken scripts of an object that became active.</summary>
		internal static void AwakeTree(GameObject g){
			if (!g.activeInHierarchy || !g.InScene) return;
			List<MonoBehaviour> todo = new List<MonoBehaviour>();
			CollectInChildren(g, todo);
			foreach (MonoBehaviour b in todo) {
				if (b.awoken) continue;
				if (building) pendingAwake.Add(b);
				else if (!b.destroyed && b.go.activeInHierarchy) AwakeNow(b);
			}
		}

		static bool Runs(MonoBehaviour b){
			if (b.destroyed || !b.awoken || !b.enabled) return false;
			Transform t = b.go.transformComp;
			while (true) {
				if (!t.go.activeSelf) return false;
				if ((object)t.parentT == null) return !t.go.asset;
				t = t.parentT;
			}
		}

		internal static void RunFrame(float deltaTime){
			Time.deltaTime = deltaTime * Time.timeScale;
			Time.timeSinceLevelLoad += Time.deltaTime;
			// What a handler called between frames destroyed (a click of the last frame) is gone now.
			FlushDestroys();
			int n = live.Count;
			for (int i = 0; i < n && i < live.Count; i++) {
				MonoBehaviour b = live[i];
				if (!b.started && Runs(b)) { b.started = true; Call(b, START); }
			}
			n = live.Count;
			for (int i = 0; i < n && i < live.Count; i++) {
				MonoBehaviour b = live[i];
				if (b.started && Runs(b)) Call(b, UPDATE);
			}
			for (int i = 0; i < n && i < live.Count; i++) {
				MonoBehaviour b = live[i];
				if (b.started && Runs(b)) Call(b, LATE);
			}
			// Coroutines resume here after LateUpdate, unlike Unity, which resumes a coroutine
			// that yielded null after Update and before LateUpdate.
			PollCoroutines();
			FlushDestroys();
			if (pendingScene != null) LoadSceneNow(pendingScene);
			Input.EndFrame();
			Compact();
		}

		static void FlushDestroys(){
			while (pendingDestroy.Count > 0) {
				Object[] list = pendingDestroy.ToArray();
				pendingDestroy.Clear();
				foreach (Object o in list) DestroyNow(o);
			}
		}

		static void Compact(){
			if (!dirty) return;
			dirty = false;
			all.RemoveAll(g => g.destroyed);
			foreach (List<GameObject> l in byTag.Values) l.RemoveAll(g => g.destroyed);
			live.RemoveAll(b => b.destroyed);
		}

		// ---- coroutines ----
		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine){
			Coroutine co = new Coroutine { owner = owner, routine = routine };
			if (Step(co)) coroutines.Add(co);
			return co;
		}

		static bool Step(Coroutine co){
			try {
				if (!co.routine.MoveNext()) return false;
				co.waitFor = co.routine.Current;
				return true;
			} catch (Exception e) { LogException(e); return false; }
		}

		/// <summary>
		/// Any yielded value other than an unfinished WWW resumes at the next poll. A
		/// WaitForSeconds therefore lasts one frame, and a yielded coroutine is not waited for,
		/// unlike Unity. Only a destroyed owner stops a coroutine here, whereas Unity also stops it
		/// when the owner's GameObject is deactivated.
		/// </summary>
		static void PollCoroutines(){
			Coroutine[] list = coroutines.ToArray();
			foreach (Coroutine co in list) {
				bool keep;
				if (co.owner.destroyed) keep = false;
				else if (co.waitFor is WWW w && !w.isDone) keep = true;
				else keep = Step(co);
				if (!keep) coroutines.Remove(co);
			}
		}

		// ---- destroy ----
		internal static void DestroyNow(Object obj){
			if (!Object.Alive(obj)) return;
			dirty = true;
			if (obj is GameObject g) {
				Transform t = g.transformComp;
				if ((object)t.parentT != null) { t.parentT.children.Remove(t); t.parentT = null; }
				Kill(g);
			} else if (obj is Component c) {
				c.go.components.Remove(c);
				c.destroyed = true;
			} else obj.destroyed = true;
		}

		static void Kill(GameObject g){
			g.destroyed = true;
			foreach (Component c in g.components) c.destroyed = true;
			foreach (Transform t in g.transformComp.children) Kill(t.go);
		}

		// ---- scenes ----
		internal static void LoadSceneNow(string name){
			if (!scenes.TryGetValue(name, out Action build)) throw new ArgumentException("Scene '" + name + "' is not registered with EngineHost.");
			pendingScene = null;
			foreach (GameObject g in all.ToArray())
				if (!g.destroyed && (object)g.transformComp.parentT == null && !g.keepOnLoad && !g.asset) DestroyNow(g);
			Compact();
			activeScene = name;
			Time.timeSinceLevelLoad = 0;
			building = true;
			try { build(); } finally { building = false; }
			MonoBehaviour[] list = pendingAwake.ToArray();
			pendingAwake.Clear();
			foreach (MonoBehaviour b in list)
				if (!b.destroyed && !b.awoken && b.go.activeInHierarchy && b.go.InScene) AwakeNow(b);
		}

		internal static void ResetAll(){
			foreach (GameObject g in all.ToArray()) if (!g.destroyed && (object)g.transformComp.parentT == null) DestroyNow(g);
			all.Clear(); byTag.Clear(); live.Clear(); pendingAwake.Clear(); pendingDestroy.Clear(); coroutines.Clear();
			scenes.Clear();
			activeScene = "";
			pendingScene = null;
			building = false;
			dirty = false;
			Input.ResetAll();
			Time.deltaTime = Time.DefaultDelta;
			Time.timeScale = 1;
			Time.timeSinceLevelLoad = 0;
			Screen.ResetAll();
			UI.InputField.focused = null;
			EngineHost.QuitRequested = false;
			EngineHost.ExceptionCount = 0;
			EngineHost.LastException = null;
		}

		// ---- Instantiate ----
		enum Kind { Value, Ref, Array, List, Other }
		sealed class FieldPlan { public FieldInfo f; public Kind kind; public bool objElems; }
		static readonly Dictionary<Type, FieldPlan[]> plans = new Dictionary<Type, FieldPlan[]>();

		static bool IsObjectType(Type t){ return typeof(Object).IsAssignableFrom(t) || t == typeof(object); }

		static FieldPlan[] Plan(Type type){
			if (plans.TryGetValue(type, out FieldPlan[] p)) return p;
			List<FieldPlan> list = new List<FieldPlan>();
			for (Type t = type; t != null && t != typeof(Component) && t != typeof(Transform); t = t.BaseType) {
				if (t == typeof(MonoBehaviour)) continue;
				// Private fields without any serialization attribute are planned and copied as
				// well, unlike Unity's Instantiate, which copies only serialized fields.
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					if (f.IsInitOnly) continue;
					Type ft = f.FieldType;
					FieldPlan fp = new FieldPlan { f = f, kind = Kind.Other };
					if (ft.IsValueType || ft == typeof(string)) fp.kind = Kind.Value;
					else if (IsObjectType(ft)) fp.kind = Kind.Ref;
					else if (ft.IsArray) { fp.kind = Kind.Array; fp.objElems = IsObjectType(ft.GetElementType()); }
					else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) {
						Type e = ft.GetGenericArguments()[0];
						if (e.IsValueType || e == typeof(string) || IsObjectType(e) || !e.IsGenericType) { fp.kind = Kind.List; fp.objElems = IsObjectType(e); }
					}
					list.Add(fp);
				}
			}
			p = list.ToArray();
			plans[type] = p;
			return p;
		}

		/// <summary>Public List and array fields are never null on a scene object (Unity serializes them empty).</summary>
		internal static void FillSerialized(Component c){
			foreach (FieldPlan p in Plan(c.GetType())) {
				if (!p.f.IsPublic || p.f.GetValue(c) != null) continue;
				if (p.kind == Kind.List) p.f.SetValue(c, Activator.CreateInstance(p.f.FieldType));
				else if (p.kind == Kind.Array && p.f.FieldType.GetArrayRank() == 1) p.f.SetValue(c, System.Array.CreateInstance(p.f.FieldType.GetElementType(), 0));
			}
		}

		static object Remap(object v, Dictionary<object, object> map){
			return v != null && map.TryGetValue(v, out object c) ? c : v;
		}

		static void CopyFields(Component src, Component dst, Dictionary<object, object> map){
			foreach (FieldPlan p in Plan(src.GetType())) {
				object v = p.f.GetValue(src);
				switch (p.kind) {
				case Kind.Value: p.f.SetValue(dst, v); break;
				case Kind.Ref: p.f.SetValue(dst, Remap(v, map)); break;
				case Kind.Array:
					if (v == null) {
						if (p.f.IsPublic && p.f.FieldType.GetArrayRank() == 1) p.f.SetValue(dst, System.Array.CreateInstance(p.f.FieldType.GetElementType(), 0));
						else p.f.SetValue(dst, null);
						break;
					}
					Array a = (Array)((Array)v).Clone();
					if (p.objElems) RemapArray(a, map);
					p.f.SetValue(dst, a);
					break;
				case Kind.List:
					if (v == null) { p.f.SetValue(dst, p.f.IsPublic ? Activator.CreateInstance(p.f.FieldType) : null); break; }
					IList l = (IList)Activator.CreateInstance(p.f.FieldType);
					foreach (object e in (IList)v) l.Add(p.objElems ? Remap(e, map) : e);
					p.f.SetValue(dst, l);
					break;
				default:
					// Containers and own classes: the clone keeps what its constructor made, else shares the original's.
					if (p.f.GetValue(dst) == null) p.f.SetValue(dst, v);
					break;
				}
			}
		}

		static void RemapArray(Array a, Dictionary<object, object> map){
			if (a.Length == 0) return;
			int rank = a.Rank;
			int[] idx = new int[rank];
			for (int n = 0; n < a.Length; n++) {
				a.SetValue(Remap(a.GetValue(idx), map), idx);
				for (int d = rank - 1; d >= 0; d--) {
					if (++idx[d] < a.GetLength(d)) break;
					idx[d] = 0;
				}
			}
		}

		static GameObject CloneTree(GameObject src, Transform parent, Dictionary<object, object> map, List<KeyValuePair<Component, Component>> pairs){
			GameObject g = new GameObject(src.name, true);
			if (src.tag != "Untagged") g.tag = src.tag;
			if (!src.activeSelf) g.SetActiveQuiet(false);
			map[src] = g;
			foreach (Component c in src.components) {
				if (c.destroyed) continue;
				Component d = (Component)Activator.CreateInstance(c.GetType(), true);
				d.go = g;
				g.components.Add(d);
				if (d is Transform t) { g.transformComp = t; t.CopyLocal((Transform)c); }
				map[c] = d;
				pairs.Add(new KeyValuePair<Component, Component>(c, d));
			}
			if ((object)parent != null) { g.transformComp.parentT = parent; parent.children.Add(g.transformComp); }
			foreach (Transform child in src.transformComp.children.ToArray())
				if (!child.destroyed) CloneTree(child.go, g.transformComp, map, pairs);
			return g;
		}

		internal static Object Clone(Object original, bool pose, Vector3 position, Quaternion rotation){
			if (!Object.Alive(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject srcRoot = original as GameObject;
			if ((object)srcRoot == null && original is Component oc) srcRoot = oc.go;
			Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			List<KeyValuePair<Component, Component>> pairs = new List<KeyValuePair<Component, Component>>();
			GameObject root = CloneTree(srcRoot, null, map, pairs);
			root.name = srcRoot.name + "(Clone)";
			foreach (KeyValuePair<Component, Component> kv in pairs)
				if (!(kv.Key is Transform)) CopyFields(kv.Key, kv.Value, map);
			Transform rt = root.transformComp, st = srcRoot.transformComp;
			rt.localPosition = pose ? position : st.position;
			rt.localRotation = pose ? rotation : st.rotation;
			foreach (KeyValuePair<Component, Component> kv in pairs)
				if (kv.Value is MonoBehaviour b && LifeOf(b.GetType()).loop) live.Add(b);
			AwakeTree(root);
			return (Object)map[original];
		}

		/// <summary>AddComponent&lt;RectTransform&gt;: the object's Transform becomes a RectTransform.</summary>
		internal static RectTransform ToRect(GameObject g){
			Transform old = g.transformComp;
			RectTransform r = new RectTransform();
			r.go = g;
			r.CopyLocal(old);
			r.parentT = old.parentT;
			r.children = old.children;
			foreach (Transform c in r.children) c.parentT = r;
			if ((object)r.parentT != null) r.parentT.children[r.parentT.children.IndexOf(old)] = r;
			g.components[g.components.IndexOf(old)] = r;
			g.transformComp = r;
			old.destroyed = true;
			return r;
		}
	}
}
