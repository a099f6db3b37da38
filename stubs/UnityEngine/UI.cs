// Stand-in for Unity's UI (UnityEngine.UI), events (UnityEngine.Events) and event system
// (UnityEngine.EventSystems), written for this project. Controls hold their values; the listeners a
// scene would wire are the handlers the host and tests call directly. Nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine.Events {

	public enum UnityEventCallState { Off = 0, RuntimeOnly = 2 }

	public class UnityEvent<T0> {
		/// <summary>Switches a scene-wired listener; the host wires none, so there is nothing to switch.</summary>
		public void SetPersistentListenerState(int index, UnityEventCallState state){}
	}
}

namespace UnityEngine.EventSystems {

	public class EventSystem : MonoBehaviour {
		/// <summary>Selecting another object (or null) ends typing in a focused InputField.</summary>
		public void SetSelectedGameObject(GameObject selected){
			UI.InputField f = UI.InputField.focused;
			if (f != null && (selected == null || f.gameObject != selected)) UI.InputField.focused = null;
		}
	}
}

namespace UnityEngine.UI {
	using UnityEngine.Events;

	[RequireComponent(typeof(RectTransform))]
	public class Graphic : MonoBehaviour {
		RectTransform rt;
		public Color color = Color.white;
		public RectTransform rectTransform { get { if (rt == null) rt = GetComponent<RectTransform>(); return rt; } }
	}

	public class Text : Graphic {
		public string text = "";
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
		public bool interactable = true;
		public ColorBlock colors = new ColorBlock { disabledColor = new Color(0.78f, 0.78f, 0.78f, 0.5f) };
		/// <summary>The Image the control tints: its own.</summary>
		public Image image { get { return GetComponent<Image>(); } }
	}

	public class Button : Selectable {}

	public class Toggle : Selectable {
		public bool isOn;
	}

	public class Slider : Selectable {
		float min = 0, max = 1, val = 0;
		/// <summary>Clamped to [minValue, maxValue].</summary>
		public float value { get { return val; } set { val = Mathf.Clamp(value, min, max); } }
		public float minValue { get { return min; } set { min = value; this.value = val; } }
		public float maxValue { get { return max; } set { max = value; this.value = val; } }
	}

	public class Scrollbar : Selectable {
		float val, sz = 0.2f;
		public float value { get { return val; } set { val = Mathf.Clamp(value, 0, 1); } }
		public float size { get { return sz; } set { sz = Mathf.Clamp(value, 0, 1); } }
	}

	public class Dropdown : Selectable {
		public class OptionData {
			public string text;
			public OptionData(string text){ this.text = text; }
		}

		List<OptionData> list = new List<OptionData>();
		int val;
		public UnityEvent<int> onValueChanged = new UnityEvent<int>();

		public List<OptionData> options { get { return list; } }
		/// <summary>Clamped to the options; ignored when there are none.</summary>
		public int value { get { return val; } set { if (list.Count > 0) val = Mathf.Clamp(value, 0, list.Count - 1); } }

		public void ClearOptions(){ list.Clear(); val = 0; }
		public void AddOptions(List<string> options){ foreach (string s in options) list.Add(new OptionData(s)); }

		/// <summary>Closes the list; only a click opens it, so it is never open here.</summary>
		public void Hide(){}
	}

	public class InputField : Selectable {
		internal static InputField focused;
		string content = "";
		public Text textComponent;

		public string text { get { return content; } set { content = value ?? ""; } }
		/// <summary>True while the field takes typing; ActivateInputField moves the focus here.</summary>
		public bool isFocused { get { return focused != null && (object)focused == this; } }
		public void ActivateInputField(){ focused = this; }
	}
}
