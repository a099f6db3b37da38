// Stand-in for Unity's math types (Vector2/3/4, Quaternion, Color, Rect, Mathf, Random), written for
// this project with Unity's conventions: approximate == on vectors, Vector2/Vector3 conversions,
// Random.Range(int) with the maximum excluded and Random.Range(float) with it included.
using System;
using System.Globalization;

namespace UnityEngine {

	public struct Vector2 : IEquatable<Vector2> {
		public float x, y;
		public Vector2(float x, float y){ this.x = x; this.y = y; }

		public static Vector2 zero { get { return new Vector2(0, 0); } }
		public float sqrMagnitude { get { return x * x + y * y; } }
		public static float SqrMagnitude(Vector2 a){ return a.x * a.x + a.y * a.y; }
		public static float Distance(Vector2 a, Vector2 b){ return (float)Math.Sqrt(SqrMagnitude(a - b)); }

		public static Vector2 operator +(Vector2 a, Vector2 b){ return new Vector2(a.x + b.x, a.y + b.y); }
		public static Vector2 operator -(Vector2 a, Vector2 b){ return new Vector2(a.x - b.x, a.y - b.y); }
		public static Vector2 operator *(Vector2 a, float d){ return new Vector2(a.x * d, a.y * d); }
		public static Vector2 operator /(Vector2 a, float d){ return new Vector2(a.x / d, a.y / d); }
		public static bool operator ==(Vector2 a, Vector2 b){ return SqrMagnitude(a - b) < 9.99999944E-11f; }
		public static bool operator !=(Vector2 a, Vector2 b){ return !(a == b); }
		public static implicit operator Vector3(Vector2 v){ return new Vector3(v.x, v.y, 0); }
		public static implicit operator Vector2(Vector3 v){ return new Vector2(v.x, v.y); }

		public bool Equals(Vector2 o){ return x.Equals(o.x) && y.Equals(o.y); }
		public override bool Equals(object o){ return o is Vector2 v && Equals(v); }
		public override int GetHashCode(){ return x.GetHashCode() ^ (y.GetHashCode() << 2); }
		public override string ToString(){ return "(" + F(x) + ", " + F(y) + ")"; }
		internal static string F(float v){ return v.ToString("F1", CultureInfo.InvariantCulture); }
	}

	public struct Vector3 : IEquatable<Vector3> {
		public float x, y, z;
		public Vector3(float x, float y, float z){ this.x = x; this.y = y; this.z = z; }
		public Vector3(float x, float y){ this.x = x; this.y = y; z = 0; }

		public static Vector3 zero { get { return new Vector3(0, 0, 0); } }
		public static Vector3 one { get { return new Vector3(1, 1, 1); } }
		public static Vector3 down { get { return new Vector3(0, -1, 0); } }
		public float sqrMagnitude { get { return x * x + y * y + z * z; } }
		public static float Distance(Vector3 a, Vector3 b){ return (float)Math.Sqrt((a - b).sqrMagnitude); }
		public static Vector3 Scale(Vector3 a, Vector3 b){ return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z); }

		public static Vector3 operator +(Vector3 a, Vector3 b){ return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
		public static Vector3 operator -(Vector3 a, Vector3 b){ return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
		public static Vector3 operator *(Vector3 a, float d){ return new Vector3(a.x * d, a.y * d, a.z * d); }
		public static Vector3 operator *(float d, Vector3 a){ return new Vector3(a.x * d, a.y * d, a.z * d); }
		public static Vector3 operator /(Vector3 a, float d){ return new Vector3(a.x / d, a.y / d, a.z / d); }
		public static bool operator ==(Vector3 a, Vector3 b){ return (a - b).sqrMagnitude < 9.99999944E-11f; }
		public static bool operator !=(Vector3 a, Vector3 b){ return !(a == b); }

		public bool Equals(Vector3 o){ return x.Equals(o.x) && y.Equals(o.y) && z.Equals(o.z); }
		public override bool Equals(object o){ return o is Vector3 v && Equals(v); }
		public override int GetHashCode(){ return x.GetHashCode() ^ (y.GetHashCode() << 2) ^ (z.GetHashCode() >> 2); }
		public override string ToString(){ return "(" + Vector2.F(x) + ", " + Vector2.F(y) + ", " + Vector2.F(z) + ")"; }
	}

	public struct Vector4 {
		public float x, y, z, w;
		public Vector4(float x, float y, float z, float w){ this.x = x; this.y = y; this.z = z; this.w = w; }

		public static implicit operator Vector3(Vector4 v){ return new Vector3(v.x, v.y, v.z); }
	}

	/// <summary>Rotation; Euler angles in degrees applied z, then x, then y.</summary>
	public struct Quaternion {
		public float x, y, z, w;
		public Quaternion(float x, float y, float z, float w){ this.x = x; this.y = y; this.z = z; this.w = w; }

		public static Quaternion identity { get { return new Quaternion(0, 0, 0, 1); } }

		public static Quaternion Euler(Vector3 e){
			double hx = e.x * Math.PI / 360, hy = e.y * Math.PI / 360, hz = e.z * Math.PI / 360;
			Quaternion qx = new Quaternion((float)Math.Sin(hx), 0, 0, (float)Math.Cos(hx));
			Quaternion qy = new Quaternion(0, (float)Math.Sin(hy), 0, (float)Math.Cos(hy));
			Quaternion qz = new Quaternion(0, 0, (float)Math.Sin(hz), (float)Math.Cos(hz));
			return qy * qx * qz;
		}

		/// <summary>A zero quaternion (new Quaternion()) counts as identity.</summary>
		internal static Quaternion Normalized(Quaternion q){
			double n = Math.Sqrt(q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w);
			if (n < 1e-12) return identity;
			return new Quaternion((float)(q.x / n), (float)(q.y / n), (float)(q.z / n), (float)(q.w / n));
		}

		public static Quaternion Inverse(Quaternion q){
			float n = q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w;
			if (n == 0) return identity;
			return new Quaternion(-q.x / n, -q.y / n, -q.z / n, q.w / n);
		}

		public Vector3 eulerAngles {
			get {
				float m12 = 2 * (y * z - w * x), m10 = 2 * (x * y + w * z), m11 = 1 - 2 * (x * x + z * z);
				float m02 = 2 * (x * z + w * y), m22 = 1 - 2 * (x * x + y * y), m20 = 2 * (x * z - w * y), m00 = 1 - 2 * (y * y + z * z);
				double ex, ey, ez;
				if (Math.Abs(m12) < 0.99999f) {
					ex = Math.Asin(-m12);
					ey = Math.Atan2(m02, m22);
					ez = Math.Atan2(m10, m11);
				} else {
					ex = m12 < 0 ? Math.PI / 2 : -Math.PI / 2;
					ey = Math.Atan2(-m20, m00);
					ez = 0;
				}
				return new Vector3(Deg(ex), Deg(ey), Deg(ez));
			}
		}
		static float Deg(double r){
			float d = (float)(r * 180 / Math.PI) % 360f;
			if (d <= 0) d = d < 0 ? d + 360f : 0;
			if (d >= 360f) d -= 360f;
			return d;
		}

		public static Quaternion operator *(Quaternion a, Quaternion b){
			return new Quaternion(
				a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
				a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
				a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x,
				a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
		}

		public static Vector3 operator *(Quaternion q, Vector3 v){
			float tx = 2 * (q.y * v.z - q.z * v.y), ty = 2 * (q.z * v.x - q.x * v.z), tz = 2 * (q.x * v.y - q.y * v.x);
			return new Vector3(
				v.x + q.w * tx + (q.y * tz - q.z * ty),
				v.y + q.w * ty + (q.z * tx - q.x * tz),
				v.z + q.w * tz + (q.x * ty - q.y * tx));
		}
	}

	/// <summary>RGBA colour; the constructor does not clamp.</summary>
	public struct Color : IEquatable<Color> {
		public float r, g, b, a;
		public Color(float r, float g, float b, float a){ this.r = r; this.g = g; this.b = b; this.a = a; }
		public Color(float r, float g, float b){ this.r = r; this.g = g; this.b = b; a = 1; }

		public static Color white { get { return new Color(1, 1, 1, 1); } }
		public static Color red { get { return new Color(1, 0, 0, 1); } }
		public static Color green { get { return new Color(0, 1, 0, 1); } }
		public static Color blue { get { return new Color(0, 0, 1, 1); } }
		public static Color cyan { get { return new Color(0, 1, 1, 1); } }
		public static Color magenta { get { return new Color(1, 0, 1, 1); } }
		public static Color yellow { get { return new Color(1, 0.92f, 0.016f, 1); } }
		public static Color grey { get { return new Color(0.5f, 0.5f, 0.5f, 1); } }

		public static Color operator *(Color x, Color y){ return new Color(x.r * y.r, x.g * y.g, x.b * y.b, x.a * y.a); }
		public static bool operator ==(Color x, Color y){
			float dr = x.r - y.r, dg = x.g - y.g, db = x.b - y.b, da = x.a - y.a;
			return dr * dr + dg * dg + db * db + da * da < 9.99999944E-11f;
		}
		public static bool operator !=(Color x, Color y){ return !(x == y); }
		public static implicit operator Color(Vector4 v){ return new Color(v.x, v.y, v.z, v.w); }

		public bool Equals(Color o){ return r.Equals(o.r) && g.Equals(o.g) && b.Equals(o.b) && a.Equals(o.a); }
		public override bool Equals(object o){ return o is Color c && Equals(c); }
		public override int GetHashCode(){ return HashCode.Combine(r, g, b, a); }
		public override string ToString(){ return "RGBA(" + r.ToString("F3", CultureInfo.InvariantCulture) + ", " + g.ToString("F3", CultureInfo.InvariantCulture) + ", " + b.ToString("F3", CultureInfo.InvariantCulture) + ", " + a.ToString("F3", CultureInfo.InvariantCulture) + ")"; }
	}

	/// <summary>Rectangle from (x, y) with width and height; Contains includes the lower edges, excludes the upper.</summary>
	public struct Rect {
		public float x, y, width, height;
		public Rect(float x, float y, float width, float height){ this.x = x; this.y = y; this.width = width; this.height = height; }

		public bool Contains(Vector2 point){
			return point.x >= x && point.x < x + width && point.y >= y && point.y < y + height;
		}
		public bool Contains(Vector3 point){ return Contains(new Vector2(point.x, point.y)); }
	}

	public static class Mathf {
		public const float PI = (float)Math.PI;
		public const float Deg2Rad = PI / 180f;
		public const float Rad2Deg = 180f / PI;

		public static float Clamp(float value, float min, float max){ return value < min ? min : value > max ? max : value; }
		public static int Clamp(int value, int min, int max){ return value < min ? min : value > max ? max : value; }
		public static float Abs(float f){ return Math.Abs(f); }
		public static int Abs(int value){ return Math.Abs(value); }
		public static float Max(float a, float b){ return a > b ? a : b; }
		public static float Min(float a, float b){ return a < b ? a : b; }
		public static int Max(int a, int b){ return a > b ? a : b; }
		public static float Sin(float f){ return (float)Math.Sin(f); }
		public static float Cos(float f){ return (float)Math.Cos(f); }
		public static float Atan(float f){ return (float)Math.Atan(f); }
		public static float Atan2(float y, float x){ return (float)Math.Atan2(y, x); }
		public static float Sqrt(float f){ return (float)Math.Sqrt(f); }
		public static float Pow(float f, float p){ return (float)Math.Pow(f, p); }
		public static float Floor(float f){ return (float)Math.Floor(f); }
		public static int FloorToInt(float f){ return (int)Math.Floor(f); }
		public static float Round(float f){ return (float)Math.Round(f); }
		public static int RoundToInt(float f){ return (int)Math.Round(f); }

		/// <summary>Shortest difference between two angles in degrees, in [-180, 180].</summary>
		public static float DeltaAngle(float current, float target){
			float d = (target - current) % 360f;
			if (d < 0) d += 360f;
			if (d > 180f) d -= 360f;
			return d;
		}
	}

	public static class Random {
		static System.Random rng = new System.Random();

		/// <summary>Seeds the generator (tests).</summary>
		public static void InitState(int seed){ rng = new System.Random(seed); }

		/// <summary>Whole number from min up to max, max excluded (min when max &lt;= min).</summary>
		public static int Range(int min, int max){ return max <= min ? min : rng.Next(min, max); }
		/// <summary>Number from min to max, both included.</summary>
		public static float Range(float min, float max){ return min + (float)rng.NextDouble() * (max - min); }
		/// <summary>
		/// Both this and Range(float) just above scale NextDouble, which stays below 1, so 1 and
		/// max are reached only through float rounding; Unity includes the upper end in both.
		/// </summary>
		public static float value { get { return (float)rng.NextDouble(); } }
		public static Vector2 insideUnitCircle {
			get {
				double a = rng.NextDouble() * 2 * Math.PI, r = Math.Sqrt(rng.NextDouble());
				return new Vector2((float)(r * Math.Cos(a)), (float)(r * Math.Sin(a)));
			}
		}
	}
}
