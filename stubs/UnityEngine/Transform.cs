// Stand-in for Unity's Transform and RectTransform, written for this project: parent and children with
// local position, rotation and scale; world values compose through the parents.
using System.Collections.Generic;

namespace UnityEngine {

	public class Transform : Component {
		internal Vector3 lp;
		internal Quaternion lr = Quaternion.identity;
		internal Vector3 ls = Vector3.one;
		internal Transform parentT;
		internal List<Transform> children = new List<Transform>();

		internal virtual void CopyLocal(Transform src){ lp = src.lp; lr = src.lr; ls = src.ls; }

		public Transform parent { get { return parentT; } set { SetParent(value); } }
		public Transform root { get { Transform t = this; while ((object)t.parentT != null) t = t.parentT; return t; } }

		public Vector3 localPosition { get { return lp; } set { lp = value; } }
		public Quaternion localRotation { get { return lr; } set { lr = Quaternion.Normalized(value); } }
		public Vector3 localScale { get { return ls; } set { ls = value; } }

		public Vector3 position {
			get { return (object)parentT == null ? lp : parentT.rotation * Vector3.Scale(parentT.lossyScale, lp) + parentT.position; }
			set { lp = (object)parentT == null ? value : Divide(Quaternion.Inverse(parentT.rotation) * (value - parentT.position), parentT.lossyScale); }
		}
		public Quaternion rotation {
			get { return (object)parentT == null ? lr : parentT.rotation * lr; }
			set { Quaternion q = Quaternion.Normalized(value); lr = (object)parentT == null ? q : Quaternion.Inverse(parentT.rotation) * q; }
		}
		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
		public Vector3 lossyScale { get { return (object)parentT == null ? ls : Vector3.Scale(parentT.lossyScale, ls); } }

		static Vector3 Divide(Vector3 v, Vector3 s){
			return new Vector3(s.x == 0 ? 0 : v.x / s.x, s.y == 0 ? 0 : v.y / s.y, s.z == 0 ? 0 : v.z / s.z);
		}

		/// <summary>Keeps the world position, rotation and scale, as Unity's default does.</summary>
		public void SetParent(Transform p){
			if ((object)p == (object)parentT) return;
			for (Transform t = p; (object)t != null; t = t.parentT) if ((object)t == this) return;
			Vector3 wp = position, ws = lossyScale;
			Quaternion wr = rotation;
			if ((object)parentT != null) parentT.children.Remove(this);
			parentT = p;
			if ((object)p != null) p.children.Add(this);
			position = wp;
			rotation = wr;
			ls = (object)p == null ? ws : Divide(ws, p.lossyScale);
		}

		public void Rotate(Vector3 eulers){ lr = lr * Quaternion.Euler(eulers); }
		public void Rotate(float xAngle, float yAngle, float zAngle){ Rotate(new Vector3(xAngle, yAngle, zAngle)); }

		/// <summary>The child with that name (a path with '/' walks down), or null.</summary>
		public Transform FindChild(string name){
			Transform t = this;
			foreach (string part in name.Split('/')) {
				Transform next = null;
				foreach (Transform c in t.children) if (!c.destroyed && c.go.name == part) { next = c; break; }
				if ((object)next == null) return null;
				t = next;
			}
			return t;
		}
	}

	/// <summary>UI transform: anchoredPosition is the x/y of localPosition (anchors at the parent's pivot).</summary>
	public class RectTransform : Transform {
		Vector2 size = new Vector2(100, 100);
		public Vector2 sizeDelta { get { return size; } set { size = value; } }

		internal override void CopyLocal(Transform src){
			base.CopyLocal(src);
			if (src is RectTransform r) size = r.size;
		}

		public Vector2 anchoredPosition {
			get { return new Vector2(lp.x, lp.y); }
			set { lp = new Vector3(value.x, value.y, lp.z); }
		}
	}
}
