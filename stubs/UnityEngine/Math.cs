// Stands in for the game engine (UnityEngine 5.x API): math value types (Mathf, vectors,
// Quaternion, Color, Rect, RectOffset, Bounds) and Random.
using System;
using System.Globalization;

namespace UnityEngine;

public static class Mathf
{
	public const float PI = (float)Math.PI, Deg2Rad = PI / 180f, Rad2Deg = 180f / PI;
	public static float Abs(float f) => Math.Abs(f);
	public static int Abs(int i) => Math.Abs(i);
	public static float Sign(float f) => f >= 0f ? 1f : -1f;
	public static float Sqrt(float f) => (float)Math.Sqrt(f);
	public static float Sin(float f) => (float)Math.Sin(f);
	public static float Cos(float f) => (float)Math.Cos(f);
	public static float Tan(float f) => (float)Math.Tan(f);
	public static float Asin(float f) => (float)Math.Asin(f);
	public static float Atan2(float y, float x) => (float)Math.Atan2(y, x);
	public static float Min(float a, float b) => a < b ? a : b;
	public static float Max(float a, float b) => a > b ? a : b;
	public static int Min(int a, int b) => a < b ? a : b;
	public static int Max(int a, int b) => a > b ? a : b;
	public static float Round(float f) => (float)Math.Round(f, MidpointRounding.ToEven);
	public static int FloorToInt(float f) => (int)Math.Floor(f);
	public static int CeilToInt(float f) => (int)Math.Ceiling(f);
	public static int RoundToInt(float f) => (int)Math.Round(f, MidpointRounding.ToEven);
	public static float Clamp(float v, float min, float max) => v < min ? min : v > max ? max : v;
	public static int Clamp(int v, int min, int max) => v < min ? min : v > max ? max : v;
	public static float Clamp01(float v) => Clamp(v, 0f, 1f);
}

public struct Vector2
{
	public float x, y;
	public Vector2(float x, float y) { this.x = x; this.y = y; }
	public static Vector2 zero => new Vector2(0, 0);
	public float magnitude => Mathf.Sqrt(x * x + y * y);
	public float sqrMagnitude => x * x + y * y;
	public Vector2 normalized => magnitude > 1e-5f ? this / magnitude : zero;
	public static float Distance(Vector2 a, Vector2 b) => (a - b).magnitude;
	public static Vector2 Lerp(Vector2 a, Vector2 b, float t) => a + (b - a) * Mathf.Clamp01(t);
	public static Vector2 operator +(Vector2 a, Vector2 b) => new Vector2(a.x + b.x, a.y + b.y);
	public static Vector2 operator -(Vector2 a, Vector2 b) => new Vector2(a.x - b.x, a.y - b.y);
	public static Vector2 operator -(Vector2 a) => new Vector2(-a.x, -a.y);
	public static Vector2 operator *(Vector2 a, float d) => new Vector2(a.x * d, a.y * d);
	public static Vector2 operator *(float d, Vector2 a) => new Vector2(a.x * d, a.y * d);
	public static Vector2 operator /(Vector2 a, float d) => new Vector2(a.x / d, a.y / d);
	public static bool operator ==(Vector2 a, Vector2 b) => (a - b).sqrMagnitude < 1e-10f;
	public static bool operator !=(Vector2 a, Vector2 b) => !(a == b);
	public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
	public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0);
	public override bool Equals(object o) => o is Vector2 v && x == v.x && y == v.y;
	public override int GetHashCode() => HashCode.Combine(x, y);
	public override string ToString() => string.Format(CultureInfo.InvariantCulture, "({0:F1}, {1:F1})", x, y);
}

public struct Vector3
{
	public float x, y, z;
	public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
	public Vector3(float x, float y) { this.x = x; this.y = y; z = 0; }
	public static Vector3 zero => new Vector3(0, 0, 0);
	public static Vector3 one => new Vector3(1, 1, 1);
	public static Vector3 up => new Vector3(0, 1, 0);
	public static Vector3 down => new Vector3(0, -1, 0);
	public static Vector3 right => new Vector3(1, 0, 0);
	public static Vector3 forward => new Vector3(0, 0, 1);
	public float magnitude => Mathf.Sqrt(x * x + y * y + z * z);
	public float sqrMagnitude => x * x + y * y + z * z;
	public Vector3 normalized => magnitude > 1e-5f ? this / magnitude : zero;
	public static float Distance(Vector3 a, Vector3 b) => (a - b).magnitude;
	public static float Dot(Vector3 a, Vector3 b) => a.x * b.x + a.y * b.y + a.z * b.z;
	public static Vector3 Cross(Vector3 a, Vector3 b) => new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
	public static Vector3 Scale(Vector3 a, Vector3 b) => new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
	public static Vector3 Lerp(Vector3 a, Vector3 b, float t) => a + (b - a) * Mathf.Clamp01(t);
	public static Vector3 ClampMagnitude(Vector3 v, float max) => v.sqrMagnitude > max * max ? v.normalized * max : v;
	public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
	public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
	public static Vector3 operator -(Vector3 a) => new Vector3(-a.x, -a.y, -a.z);
	public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
	public static Vector3 operator *(float d, Vector3 a) => new Vector3(a.x * d, a.y * d, a.z * d);
	public static Vector3 operator /(Vector3 a, float d) => new Vector3(a.x / d, a.y / d, a.z / d);
	public static bool operator ==(Vector3 a, Vector3 b) => (a - b).sqrMagnitude < 1e-10f;
	public static bool operator !=(Vector3 a, Vector3 b) => !(a == b);
	public override bool Equals(object o) => o is Vector3 v && x == v.x && y == v.y && z == v.z;
	public override int GetHashCode() => HashCode.Combine(x, y, z);
	public override string ToString() => string.Format(CultureInfo.InvariantCulture, "({0:F1}, {1:F1}, {2:F1})", x, y, z);
}

public struct Quaternion
{
	public float x, y, z, w;
	public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
	public static Quaternion identity => new Quaternion(0, 0, 0, 1);
	public static Quaternion AngleAxis(float deg, Vector3 axis)
	{
		Vector3 a = axis.normalized;
		float h = deg * Mathf.Deg2Rad * 0.5f, s = Mathf.Sin(h);
		return new Quaternion(a.x * s, a.y * s, a.z * s, Mathf.Cos(h));
	}
	// Engine convention: turn about z, then x, then y.
	public static Quaternion Euler(float x, float y, float z) => AngleAxis(y, Vector3.up) * AngleAxis(x, Vector3.right) * AngleAxis(z, Vector3.forward);
	public static Quaternion Euler(Vector3 e) => Euler(e.x, e.y, e.z);
	public Vector3 eulerAngles
	{
		get
		{
			// Entries of the matrix R = Ry * Rx * Rz.
			float m12 = 2f * (y * z - w * x), m02 = 2f * (x * z + w * y), m22 = 1f - 2f * (x * x + y * y);
			float m10 = 2f * (x * y + w * z), m11 = 1f - 2f * (x * x + z * z);
			float ex = Mathf.Asin(Mathf.Clamp(-m12, -1f, 1f)), ey, ez = 0f;
			if (Mathf.Abs(m12) < 0.9999f) { ey = Mathf.Atan2(m02, m22); ez = Mathf.Atan2(m10, m11); }
			else ey = Mathf.Atan2(-2f * (x * z - w * y), 1f - 2f * (y * y + z * z));
			return new Vector3(Wrap(ex), Wrap(ey), Wrap(ez));
		}
		set { this = Euler(value); }
	}
	static float Wrap(float rad) { float a = rad * Mathf.Rad2Deg % 360f; if (a < 0f) a += 360f; return a >= 359.9999f ? 0f : a; }
	public static Quaternion Inverse(Quaternion q) => new Quaternion(-q.x, -q.y, -q.z, q.w);
	public static float Dot(Quaternion a, Quaternion b) => a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w;
	public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion(
		a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y, a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
		a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x, a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
	public static Vector3 operator *(Quaternion q, Vector3 v)
	{
		Vector3 u = new Vector3(q.x, q.y, q.z), t = 2f * Vector3.Cross(u, v);
		return v + q.w * t + Vector3.Cross(u, t);
	}
	public static bool operator ==(Quaternion a, Quaternion b) => Mathf.Abs(Dot(a, b)) > 0.999999f;
	public static bool operator !=(Quaternion a, Quaternion b) => !(a == b);
	public override bool Equals(object o) => o is Quaternion q && x == q.x && y == q.y && z == q.z && w == q.w;
	public override int GetHashCode() => HashCode.Combine(x, y, z, w);
}

public struct Color
{
	public float r, g, b, a;
	public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
	public Color(float r, float g, float b) : this(r, g, b, 1f) { }
	public static Color white => new Color(1, 1, 1);
	public static Color black => new Color(0, 0, 0);
	public static Color red => new Color(1, 0, 0);
	public static Color blue => new Color(0, 0, 1);
	public static Color operator *(Color c, float d) => new Color(c.r * d, c.g * d, c.b * d, c.a * d);
	/// <summary>
	/// Colours compare exactly, channel by channel, in this stub, unlike Unity, which treats two
	/// colours as equal when they differ by a tiny amount.
	/// </summary>
	public static bool operator ==(Color x, Color y) => x.r == y.r && x.g == y.g && x.b == y.b && x.a == y.a;
	public static bool operator !=(Color x, Color y) => !(x == y);
	public override bool Equals(object o) => o is Color c && this == c;
	public override int GetHashCode() => HashCode.Combine(r, g, b, a);
}

public struct Rect
{
	public float x, y, width, height;
	public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
	public Rect(Rect r) : this(r.x, r.y, r.width, r.height) { }
	public float xMin { get => x; set { width += x - value; x = value; } }
	public float yMin { get => y; set { height += y - value; y = value; } }
	public float xMax { get => x + width; set => width = value - x; }
	public float yMax { get => y + height; set => height = value - y; }
	public Vector2 position { get => new Vector2(x, y); set { x = value.x; y = value.y; } }
	public Vector2 size { get => new Vector2(width, height); set { width = value.x; height = value.y; } }
	public bool Contains(Vector2 p) => p.x >= xMin && p.x < xMax && p.y >= yMin && p.y < yMax;
	public bool Contains(Vector3 p) => Contains((Vector2)p);
}

[Serializable]
public class RectOffset
{
	public int left, right, top, bottom;
	public RectOffset() { }
	public RectOffset(int left, int right, int top, int bottom) { this.left = left; this.right = right; this.top = top; this.bottom = bottom; }
}

public struct Bounds
{
	public Vector3 center, extents;
	public Bounds(Vector3 center, Vector3 size) { this.center = center; extents = size * 0.5f; }
	public Vector3 min => center - extents;
	public Vector3 max => center + extents;
	public bool Contains(Vector3 p) => p.x >= min.x && p.x <= max.x && p.y >= min.y && p.y <= max.y && p.z >= min.z && p.z <= max.z;
}

public static class Random
{
	static System.Random rng = new System.Random();
	/// <summary>
	/// The seed feeds System.Random here, so a given seed yields a different sequence from the one
	/// Unity's own generator gives for it.
	/// </summary>
	public static void InitState(int seed) { rng = new System.Random(seed); }
	public static int Range(int min, int max) => max <= min ? min : rng.Next(min, max);
	/// <summary>
	/// The result stays below max in this stub (NextDouble is under 1), unlike Unity, where the
	/// float range includes max.
	/// </summary>
	public static float Range(float min, float max) => min + (float)rng.NextDouble() * (max - min);
}
