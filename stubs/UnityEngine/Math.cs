// Plain stand-in for Unity's engine API (the engine can't be had here); not a rebuild of it.
using System;
using System.Globalization;

namespace UnityEngine;
#pragma warning disable CS0660, CS0661 // Equals stays the exact field comparison.

public struct Vector2
{
	public float x, y;
	public Vector2(float x, float y) { this.x = x; this.y = y; }
	public static Vector2 zero => new Vector2(0, 0);
	public static Vector2 operator -(Vector2 a, Vector2 b) => new Vector2(a.x - b.x, a.y - b.y);
}

public struct Vector3
{
	public float x, y, z;
	public Vector3(float x, float y, float z = 0f) { this.x = x; this.y = y; this.z = z; }

	public static Vector3 zero => new Vector3(0, 0, 0);
	public static Vector3 one => new Vector3(1, 1, 1);
	public static Vector3 up => new Vector3(0, 1, 0);
	public static Vector3 right => new Vector3(1, 0, 0);
	public static Vector3 forward => new Vector3(0, 0, 1);

	public float magnitude => (float)Math.Sqrt(x * x + y * y + z * z);
	public float sqrMagnitude => x * x + y * y + z * z;
	public Vector3 normalized { get { float m = magnitude; return m > 1e-5f ? this / m : zero; } }
	public void Normalize() => this = normalized;

	public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
	public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
	public static Vector3 operator -(Vector3 a) => new Vector3(-a.x, -a.y, -a.z);
	public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
	public static Vector3 operator *(float d, Vector3 a) => a * d;
	public static Vector3 operator /(Vector3 a, float d) => new Vector3(a.x / d, a.y / d, a.z / d);
	public static bool operator ==(Vector3 a, Vector3 b) => (a - b).sqrMagnitude < 1e-10f;
	public static bool operator !=(Vector3 a, Vector3 b) => !(a == b);

	public static Vector3 Cross(Vector3 a, Vector3 b) => new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
	public static float Distance(Vector3 a, Vector3 b) => (a - b).magnitude;
	public static Vector3 Lerp(Vector3 a, Vector3 b, float t) => a + (b - a) * Mathf.Clamp01(t);
	public static Vector3 Scale(Vector3 a, Vector3 b) => new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
	public static Vector3 ClampMagnitude(Vector3 v, float max) => v.sqrMagnitude > max * max ? v.normalized * max : v;

	public override string ToString() => string.Format(CultureInfo.InvariantCulture, "({0:F2}, {1:F2}, {2:F2})", x, y, z);
}

// Unity's conventions: left-handed, degrees, Euler applied Z then X then Y.
public struct Quaternion
{
	public float x, y, z, w;
	public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
	public static Quaternion identity => new Quaternion(0, 0, 0, 1);

	public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion(
		a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
		a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
		a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x,
		a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);

	public static Vector3 operator *(Quaternion q, Vector3 v)
	{
		var u = new Vector3(q.x, q.y, q.z);
		Vector3 t = 2f * Vector3.Cross(u, v);
		return v + q.w * t + Vector3.Cross(u, t);
	}

	public static bool operator ==(Quaternion a, Quaternion b) => Dot(a, b) > 0.999999f;
	public static bool operator !=(Quaternion a, Quaternion b) => !(a == b);
	public static float Dot(Quaternion a, Quaternion b) => a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w;
	public static Quaternion Inverse(Quaternion q) => new Quaternion(-q.x, -q.y, -q.z, q.w);
	/// <summary>
	/// A zero quaternion divides by zero here and gives NaN components; Unity's normalization
	/// returns identity when the magnitude is below its epsilon.
	/// </summary>
	public Quaternion normalized => Scaled(this, 1f / (float)Math.Sqrt(Dot(this, this)));
	static Quaternion Scaled(Quaternion q, float s) => new Quaternion(q.x * s, q.y * s, q.z * s, q.w * s);

	public static Quaternion AngleAxis(float angle, Vector3 axis)
	{
		Vector3 n = axis.normalized;
		double h = angle * Math.PI / 360.0;
		float s = (float)Math.Sin(h);
		return new Quaternion(n.x * s, n.y * s, n.z * s, (float)Math.Cos(h));
	}

	public static Quaternion Euler(float x, float y, float z) =>
		AngleAxis(y, Vector3.up) * AngleAxis(x, Vector3.right) * AngleAxis(z, Vector3.forward);
	public static Quaternion Euler(Vector3 euler) => Euler(euler.x, euler.y, euler.z);

	// From the rotation matrix of Ry * Rx * Rz; each angle in 0..360.
	public Vector3 eulerAngles
	{
		get
		{
			double m12 = 2.0 * (y * z - w * x), m02 = 2.0 * (x * z + w * y), m22 = 1 - 2.0 * (x * x + y * y);
			double m10 = 2.0 * (x * y + w * z), m11 = 1 - 2.0 * (x * x + z * z);
			double m00 = 1 - 2.0 * (y * y + z * z), m01 = 2.0 * (x * y - w * z);
			double ca = Math.Sqrt(m02 * m02 + m22 * m22), sa = Math.Sign(-m12);
			bool gimbal = ca < 1e-6;
			return new Vector3(Deg(Math.Atan2(-m12, ca)), Deg(gimbal ? Math.Atan2(sa * m01, m00) : Math.Atan2(m02, m22)),
				Deg(gimbal ? 0 : Math.Atan2(m10, m11)));
		}
	}

	static float Deg(double rad)
	{
		float f = (float)((rad * 180.0 / Math.PI % 360.0 + 360.0) % 360.0);
		return f >= 360f ? 0f : f;
	}

	public static Quaternion Lerp(Quaternion a, Quaternion b, float t)
	{
		t = Mathf.Clamp01(t);
		if (Dot(a, b) < 0) b = Scaled(b, -1);
		return new Quaternion(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t, a.w + (b.w - a.w) * t).normalized;
	}

	public static Quaternion Slerp(Quaternion a, Quaternion b, float t)
	{
		t = Mathf.Clamp01(t);
		double d = Dot(a, b);
		if (d < 0) { d = -d; b = Scaled(b, -1); }
		if (d > 0.9995) return Lerp(a, b, t);
		double th = Math.Acos(d), s = Math.Sin(th);
		float wa = (float)(Math.Sin((1 - t) * th) / s), wb = (float)(Math.Sin(t * th) / s);
		return new Quaternion(a.x * wa + b.x * wb, a.y * wa + b.y * wb, a.z * wa + b.z * wb, a.w * wa + b.w * wb);
	}

	public override string ToString() => string.Format(CultureInfo.InvariantCulture, "({0:F5}, {1:F5}, {2:F5}, {3:F5})", x, y, z, w);
}

public static class Mathf
{
	public const float PI = (float)Math.PI, Rad2Deg = 180f / PI;
	public static float Abs(float f) => Math.Abs(f);
	public static float Sign(float f) => f >= 0f ? 1f : -1f;
	public static float Clamp(float v, float min, float max) => v < min ? min : v > max ? max : v;
	public static float Clamp01(float v) => Clamp(v, 0f, 1f);
	public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp01(t);
	public static int RoundToInt(float f) => (int)Math.Round(f);
}

public struct Color
{
	public float r, g, b, a;
	public Color(float r, float g, float b, float a = 1f) { this.r = r; this.g = g; this.b = b; this.a = a; }
	public static Color red => new Color(1, 0, 0);
	public static Color green => new Color(0, 1, 0);
	public static Color blue => new Color(0, 0, 1);
	public static Color white => new Color(1, 1, 1);

	public static Color Lerp(Color x, Color y, float t)
	{
		t = Mathf.Clamp01(t);
		return new Color(x.r + (y.r - x.r) * t, x.g + (y.g - x.g) * t, x.b + (y.b - x.b) * t, x.a + (y.a - x.a) * t);
	}

	public override string ToString() => string.Format(CultureInfo.InvariantCulture, "RGBA({0:F3}, {1:F3}, {2:F3}, {3:F3})", r, g, b, a);
}

public struct Color32
{
	public byte r, g, b, a;
	public Color32(byte r, byte g, byte b, byte a) { this.r = r; this.g = g; this.b = b; this.a = a; }
	public static implicit operator Color(Color32 c) => new Color(c.r / 255f, c.g / 255f, c.b / 255f, c.a / 255f);
}

public struct Rect
{
	public float x, y, width, height;
	public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
}

public struct Bounds
{
	public Vector3 center, extents;
	public Bounds(Vector3 center, Vector3 size) { this.center = center; extents = size * 0.5f; }
	public Vector3 size => extents * 2f;
	public Vector3 min => center - extents;
	public Vector3 max => center + extents;

	public void Encapsulate(Vector3 p)
	{
		Vector3 lo = min, hi = max;
		lo = new Vector3(Math.Min(lo.x, p.x), Math.Min(lo.y, p.y), Math.Min(lo.z, p.z));
		hi = new Vector3(Math.Max(hi.x, p.x), Math.Max(hi.y, p.y), Math.Max(hi.z, p.z));
		center = (lo + hi) * 0.5f;
		extents = (hi - lo) * 0.5f;
	}

	public float SqrDistance(Vector3 p)
	{
		Vector3 lo = min, hi = max;
		return (new Vector3(Mathf.Clamp(p.x, lo.x, hi.x), Mathf.Clamp(p.y, lo.y, hi.y), Mathf.Clamp(p.z, lo.z, hi.z)) - p).sqrMagnitude;
	}
}
