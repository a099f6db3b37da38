// Stand-in for Unity's camera, rendering, light, particle and audio components, written for this
// project. Nothing is drawn or played: they hold the values the scripts set and read. The camera looks
// along +z, perspective unless set orthographic, and converts world and screen points with plain math.
namespace UnityEngine {

	public class Camera : Behaviour {
		public bool orthographic;
		public float orthographicSize = 5;
		public float fieldOfView = 60;

		/// <summary>The enabled camera on an active object tagged "MainCamera".</summary>
		public static Camera main {
			get {
				foreach (GameObject g in GameObject.FindGameObjectsWithTag("MainCamera")) {
					Camera c = g.GetComponent<Camera>();
					if (c != null && c.enabled) return c;
				}
				return null;
			}
		}

		public int pixelHeight { get { return Screen.height; } }
		float PixelsPerUnit(float depth){ return Screen.height / (2 * (orthographic ? orthographicSize : depth * (float)System.Math.Tan(fieldOfView * Mathf.Deg2Rad / 2))); }

		/// <summary>Screen pixels to world; z of the point is the distance in front of the camera.</summary>
		public Vector3 ScreenToWorldPoint(Vector3 position){
			Vector3 c = transform.position;
			float k = PixelsPerUnit(position.z);
			return new Vector3(c.x + (position.x - Screen.width / 2f) / k, c.y + (position.y - Screen.height / 2f) / k, c.z + position.z);
		}

		/// <summary>World to screen pixels; z is the distance in front of the camera.</summary>
		public Vector3 WorldToScreenPoint(Vector3 position){
			Vector3 c = transform.position;
			float k = PixelsPerUnit(position.z - c.z);
			return new Vector3((position.x - c.x) * k + Screen.width / 2f, (position.y - c.y) * k + Screen.height / 2f, position.z - c.z);
		}
	}

	public class Material : Object {
		internal Renderer owner;
		public Color color = Color.white;
		public Vector2 mainTextureOffset;
		public Material(){}
		public Material(Material source){ color = source.color; mainTextureOffset = source.mainTextureOffset; name = source.name; }
	}

	public class Renderer : Component {
		public bool enabled = true;
		Material own;
		/// <summary>This renderer's own material instance (a clone starts from a copy of its original's).</summary>
		public Material material {
			get {
				if (own == null || own.owner != this) own = own == null ? new Material() : new Material(own);
				own.owner = this;
				return own;
			}
			set { own = value; }
		}
	}

	public class MeshRenderer : Renderer {}

	public class Mesh : Object {
		public Vector3[] vertices = new Vector3[0];
		public Vector2[] uv = new Vector2[0];
		public int[] triangles = new int[0];
		public Color[] colors = new Color[0];
		public void Clear(){ vertices = new Vector3[0]; uv = new Vector2[0]; triangles = new int[0]; colors = new Color[0]; }
	}

	public class MeshFilter : Component {
		public Mesh sharedMesh;
	}

	public class Light : Behaviour {
		public Color color = Color.white;
		public float range = 10;
		public float intensity = 1;
	}

	public class ParticleSystem : Component {
		public float startSize = 1;
	}

	public class AudioClip : Object {}

	/// <summary>Plays nothing: after Play it counts as playing.</summary>
	public class AudioSource : Behaviour {
		public AudioClip clip;
		public float volume = 1;
		bool playing;
		public bool isPlaying { get { return playing; } }
		public void Play(){ playing = true; }
	}
}
