// Stand-in for Unity's object model (Object, GameObject, Component, MonoBehaviour), written for this
// project from the way the game's scripts call it. No rendering, no physics.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine {

	public class Object {
		string objName = "";
		internal bool destroyed;

		public virtual string name { get { return objName; } set { objName = value; } }

		internal static bool Alive(Object o){ return (object)o != null && !o.destroyed; }

		/// <summary>A destroyed object equals null, as in Unity.</summary>
		public static bool operator ==(Object a, Object b){
			bool aa = Alive(a), ba = Alive(b);
			if (!aa || !ba) return !aa && !ba;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b){ return !(a == b); }
		/// <summary>
		/// This is plain reference equality, so a destroyed object's Equals(null) is false here,
		/// while Unity's Equals, like ==, treats a destroyed object as equal to null.
		/// </summary>
		public override bool Equals(object other){ return ReferenceEquals(this, other); }
		public override int GetHashCode(){ return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this); }
		public override string ToString(){ return name + " (" + GetType().Name + ")"; }

		public static T Instantiate<T>(T original) where T : Object { return (T)Engine.Clone(original, false, Vector3.zero, Quaternion.identity); }
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Engine.Clone(original, true, position, rotation); }

		/// <summary>Takes effect at the end of the frame.</summary>
		public static void Destroy(Object obj){ if (Alive(obj)) Engine.pendingDestroy.Add(obj); }
		public static void DestroyImmediate(Object obj){ Engine.DestroyNow(obj); }
		/// <summary>
		/// allowDestroyingAssets is ignored and both overloads do the same; in Unity assets are
		/// destroyed only when it is true.
		/// </summary>
		public static void DestroyImmediate(Object obj, bool allowDestroyingAssets){ Engine.DestroyNow(obj); }

		/// <summary>Keeps the root of the object across scene loads.</summary>
		public static void DontDestroyOnLoad(Object target){
			// Only a GameObject target has an effect, and a child marks its root; Unity also
			// accepts a component and only warns, keeping nothing, for a non-root object.
			if (target is GameObject go && Alive(go)) go.Root().keepOnLoad = true;
		}
	}

	public sealed class GameObject : Object {
		internal readonly List<Component> components = new List<Component>();
		internal Transform transformComp;
		bool active = true;
		string tagName = "Untagged";
		internal bool keepOnLoad;   // DontDestroyOnLoad (on roots)
		internal bool asset;        // prefab held by the host, outside the scene (on roots)

		public GameObject(string name){
			this.name = name;
			AddComponentInternal(typeof(Transform));
			Engine.Register(this);
		}
		internal GameObject(string name, bool bare){ this.name = name; Engine.Register(this); }

		public Transform transform { get { return transformComp; } }
		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return active; } }
		internal bool activeInHierarchy {
			get {
				for (Transform t = transformComp; (object)t != null; t = t.parentT) if (!t.gameObject.active) return false;
				return true;
			}
		}
		/// <summary>Tags come from the scene; the host sets them here.</summary>
		public string tag { get { return tagName; } set { Engine.Retag(this, tagName, value); tagName = value; } }
		public bool CompareTag(string tag){ return tagName == tag; }

		public void SetActive(bool value){
			if (active == value) return;
			active = value;
			if (value && !destroyed) Engine.AwakeTree(this);
		}

		internal void SetActiveQuiet(bool value){ active = value; }

		internal GameObject Root(){
			Transform t = transformComp;
			while ((object)t.parentT != null) t = t.parentT;
			return t.gameObject;
		}
		internal bool InScene { get { GameObject r = Root(); return !r.asset && !r.destroyed; } }

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type type){
			if (type == typeof(RectTransform) && transformComp is not RectTransform) return Engine.ToRect(this);
			foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
				foreach (Type need in r.types) if (!HasComponent(need)) AddComponent(need);
			Component c = AddComponentInternal(type);
			Engine.FillSerialized(c);
			Engine.Added(c);
			return c;
		}
		bool HasComponent(Type type){
			foreach (Component c in components) if (type.IsInstanceOfType(c) && !c.destroyed) return true;
			return false;
		}
		internal Component AddComponentInternal(Type type){
			Component c = (Component)Activator.CreateInstance(type, true);
			c.go = this;
			components.Add(c);
			if (c is Transform t && (object)transformComp == null) transformComp = t;
			return c;
		}

		public T GetComponent<T>(){
			foreach (Component c in components) if (c is T t && !c.destroyed) return t;
			return default(T);
		}
		public Component GetComponent(Type type){
			foreach (Component c in components) if (type.IsInstanceOfType(c) && !c.destroyed) return c;
			return null;
		}
		public T GetComponentInChildren<T>(){
			if (!activeInHierarchy) return default(T);
			return Engine.FirstInChildren<T>(this);
		}
		public T GetComponentInChildren<T>(bool includeInactive){
			return includeInactive ? Engine.FirstInChildren<T>(this, true) : GetComponentInChildren<T>();
		}
		public T[] GetComponentsInChildren<T>(){
			List<T> list = new List<T>();
			if (activeInHierarchy) Engine.CollectInChildren(this, list);
			return list.ToArray();
		}

		/// <summary>The first active object of the scene with that name.</summary>
		public static GameObject Find(string name){ return Engine.Find(name); }
		/// <summary>Active objects of the loaded scene (and kept ones) with that tag.</summary>
		public static GameObject[] FindGameObjectsWithTag(string tag){ return Engine.FindWithTag(tag); }
	}

	public class Component : Object {
		internal GameObject go;

		public GameObject gameObject { get { return go; } }
		public Transform transform { get { return go.transformComp; } }
		public override string name { get { return go.name; } set { go.name = value; } }
		public T GetComponent<T>(){ return go.GetComponent<T>(); }
		public T GetComponentInChildren<T>(){ return go.GetComponentInChildren<T>(); }
	}

	public class Behaviour : Component {
		/// <summary>
		/// A plain field, so changing it runs no code here; Unity's enabled is a property whose
		/// change calls OnEnable or OnDisable on scripts that define them.
		/// </summary>
		public bool enabled = true;
	}

	/// <summary>Scripts declare Awake/Start/Update/LateUpdate themselves; the engine finds them by name.</summary>
	public class MonoBehaviour : Behaviour {
		internal bool awoken, started;
		internal Action[] calls;

		public Coroutine StartCoroutine(IEnumerator routine){ return Engine.StartCoroutine(this, routine); }
		public static void print(object message){ Debug.Log(message); }
	}

	public sealed class Coroutine {
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal object waitFor;
	}

	public class TextAsset : Object {
		readonly string content;
		public TextAsset(string text){ content = text; }
		public string text { get { return content; } }
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class HideInInspector : Attribute {}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute {
		internal readonly Type[] types;
		public RequireComponent(Type requiredComponent){ types = new[]{ requiredComponent }; }
		public RequireComponent(Type requiredComponent, Type requiredComponent2){ types = new[]{ requiredComponent, requiredComponent2 }; }
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ExecuteInEditMode : Attribute {}
}
