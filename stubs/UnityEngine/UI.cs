// Stand-in for Unity's UI (UnityEngine.UI), events (UnityEngine.Events) and event system
// (UnityEngine.EventSystems), written for this project. Controls hold their values; setting a value
// from code fires onValueChanged when it changes, as in Unity. Nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine.Events {

	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);

	public enum UnityEventCallState { Off = 0, EditorAndRuntime = 1, RuntimeOnly = 2 }

	public abstract class UnityEventBase {
		readonly Dictionary<int, UnityEventCallState> states = new Dictionary<int, UnityEventCallState>();

		/// <summary>Listeners wired in a scene are persistent; this stand-in has none, so the state is only kept.</summary>
		public void SetPersistentListenerState(int index, UnityEventCallState state){ states[index] = state; }
	}

	public class UnityEvent : UnityEventBase {
		readonly List<UnityAction> calls = new List<UnityAction>();
		public void AddListener(UnityAction call){ calls.Add(call); }
		public void RemoveListener(UnityAction call){ calls.Remove(call); }
		public void Invoke(){ foreach (UnityAction a in calls.ToArray()) a(); }
	}

	public class UnityEvent<T0> : UnityEventBase {
		readonly List<UnityAction<T0>> calls = new List<UnityAction<T0>>();
		public void AddListener(UnityAction<T0> call){ calls.Add(call); }
		public void RemoveListener(UnityAction<T0> call){ calls.Remove(call); }
		public void Invoke(T0 arg0){ foreach (UnityAction<T0> a in calls.ToArray()) a(arg0); }
	}
}

namespace UnityEngine.EventSystems {

	public class EventSystem : MonoBehaviour {
		public GameObject currentSelectedGameObject { get; private set; }

		/// <summary>Selecting another object (or null) also ends typing in a focused InputField.</summary>
		public void SetSelectedGameObject(GameObject selected){
			currentSelectedGameObject = selected;
			UI.InputField f = UI.InputField.focused;
			if (f != null && (selected == null || f.gameObject != selected)) UI.InputField.focused = null;
		}
	}
}

namespace UnityEngine.UI {
	using UnityEngine.Events;

	[RequireComponent(typeof(RectTransform))]
	public class Graphic : MonoBehaviour {
		Color col = Color.white;
		RectTransform rt;
		public virtual Color color { get { return col; } set { col = value; } }
		public RectTransform rectTransform { get { if (rt == null) rt = GetComponent<RectTransform>(); return rt; } }
	}

	public class Text : Graphic {
		string content = "";
		public virtual string text { get { return content; } set { content = value; } }
	}

	public class Image : Graphic {
		float fill = 1;
		public float fillAmount { get { return fill; } set { fill = Mathf.Clamp(value, 0, 1); } }
	}

	public struct ColorBlock {
		public Color disabledColor;
	}

	[RequireComponent(typeof(RectTransform))]
	public class Selectable : MonoBehaviour {
		bool canInteract = true;
		Image img;
		ColorBlock block = new ColorBlock { disabledColor = new Color(0.78f, 0.78f, 0.78f, 0.5f) };
		public bool interactable { get { return canInteract; } set { canInteract = value; } }
		public ColorBlock colors { get { return block; } set { block = value; } }
		/// <summary>The Image the control tints: its own Image unless set.</summary>
		public Image image { get { if (img == null) img = GetComponent<Image>(); return img; } set { img = value; } }
	}

	public class Button : Selectable {}

	public class Toggle : Selectable {
		bool on;
		public UnityEvent<bool> onValueChanged = new UnityEvent<bool>();
		public bool isOn { get { return on; } set { if (on == value) return; on = value; onValueChanged.Invoke(on); } }
	}

	public class Slider : Selectable {
		float min = 0, max = 1, val = 0;
		public bool wholeNumbers;
		public UnityEvent<float> onValueChanged = new UnityEvent<float>();
		/// <summary>Clamped to [minValue, maxValue], then rounded when wholeNumbers.</summary>
		public float value { get { return val; } set { Set(value); } }
		public float minValue { get { return min; } set { min = value; Set(val); } }
		public float maxValue { get { return max; } set { max = value; Set(val); } }
		void Set(float v){
			v = Mathf.Clamp(v, min, max);
			if (wholeNumbers) v = Mathf.Round(v);
			if (v == val) return;
			val = v;
			onValueChanged.Invoke(val);
		}
	}

	public class Scrollbar : Selectable {
		float val, sz = 0.2f;
		public UnityEvent<float> onValueChanged = new UnityEvent<float>();
		public float value { get { return val; } set { float v = Mathf.Clamp(value, 0, 1); if (v == val) return; val = v; onValueChanged.Invoke(val); } }
		public float size { get { return sz; } set { sz = Mathf.Clamp(value, 0, 1); } }
	}

	public class Dropdown : Selectable {
		public class OptionData {
			public string text;
			public OptionData(){}
			public OptionData(string text){ this.text = text; }
		}

		List<OptionData> list = new List<OptionData>();
		int val;
		public UnityEvent<int> onValueChanged = new UnityEvent<int>();

		public List<OptionData> options { get { return list; } set { list = value; } }
		/// <summary>Clamped to the options; ignored when unchanged or when there are no options.</summary>
		public int value {
			get { return val; }
			set {
				if (value == val || list.Count == 0) return;
				val = Mathf.Clamp(value, 0, list.Count - 1);
				onValueChanged.Invoke(val);
			}
		}

		public void ClearOptions(){ list.Clear(); val = 0; }
		public void AddOptions(List<string> options){ foreach (string s in options) list.Add(new OptionData(s)); }

		/// <summary>Opens the list: a child object named "Dropdown List" exists while it is open.</summary>
		public void Show(){
			if (transform.FindChild("Dropdown List") != null) return;
			GameObject g = new GameObject("Dropdown List");
			g.AddComponent<RectTransform>();
			g.transform.SetParent(transform);
		}
		public void Hide(){
			Transform t = transform.FindChild("Dropdown List");
			if (t != null) Object.DestroyImmediate(t.gameObject);
		}
	}

	public class InputField : Selectable {
		internal static InputField focused;
		string content = "";
		public Text textComponent;
		public UnityEvent<string> onValueChanged = new UnityEvent<string>();

		public string text {
			get { return content; }
			set { string v = value ?? ""; if (v == content) return; content = v; onValueChanged.Invoke(content); }
		}
		/// <summary>True while the field takes typing; ActivateInputField moves the focus here. Tests may set it.</summary>
		public bool isFocused {
			get { return focused != null && (object)focused == this; }
			set { if (value) focused = this; else if ((object)focused == this) focused = null; }
		}
		public void ActivateInputField(){ focused = this; }
	}
}
