// Stand-in for the Unity engine (not the engine itself): colours, vectors, rotations, rectangles,
// curves, random numbers and time, with the members this project calls.
using System;

namespace UnityEngine
{
	public struct Color
	{
		public float r, g, b, a;
		public Color(float r, float g, float b, float a = 1) { this.r = r; this.g = g; this.b = b; this.a = a; }
		public static Color black { get { return new Color(0, 0, 0); } }
		public static Color white { get { return new Color(1, 1, 1); } }

		public float this[int index]
		{
			// Any index other than 0, 1 or 2 returns a here, so 4 or -1 reads alpha; Unity throws
			// for an index outside 0 to 3.
			get { return index == 0 ? r : index == 1 ? g : index == 2 ? b : a; }
			set { if (index == 0) r = value; else if (index == 1) g = value; else if (index == 2) b = value; else a = value; }
		}

		public static Color operator +(Color x, Color y) { return new Color(x.r + y.r, x.g + y.g, x.b + y.b, x.a + y.a); }
		public static Color operator -(Color x, Color y) { return new Color(x.r - y.r, x.g - y.g, x.b - y.b, x.a - y.a); }
		public static Color operator *(Color x, float f) { return new Color(x.r*f, x.g*f, x.b*f, x.a*f); }
	}

	public struct Vector2
	{
		public float x, y;
		public Vector2(float x, float y) { this.x = x; this.y = y; }
	}

	public struct Vector3
	{
		public float x, y, z;
		public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
		public float magnitude { get { return Mathf.Sqrt(x*x + y*y + z*z); } }

		public void Normalize()
		{
			float m = magnitude;
			if (m > 1e-5f) this = this*(1/m);
			else this = new Vector3();
		}

		public static Vector3 operator +(Vector3 p, Vector3 q) { return new Vector3(p.x + q.x, p.y + q.y, p.z + q.z); }
		public static Vector3 operator -(Vector3 p, Vector3 q) { return new Vector3(p.x - q.x, p.y - q.y, p.z - q.z); }
		public static Vector3 operator *(Vector3 p, float f) { return new Vector3(p.x*f, p.y*f, p.z*f); }
	}

	// Euler angles in degrees are applied z, then x, then y, as in the engine.
	public struct Quaternion
	{
		public float x, y, z, w;
		public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
		public static Quaternion identity { get { return new Quaternion(0, 0, 0, 1); } }

		static Quaternion axis(float angle, float ax, float ay, float az)
		{
			float h = angle*Mathf.Deg2Rad/2, s = (float) Math.Sin(h);
			return new Quaternion(ax*s, ay*s, az*s, (float) Math.Cos(h));
		}

		public static Quaternion Euler(Vector3 euler)
		{
			return axis(euler.y, 0, 1, 0)*axis(euler.x, 1, 0, 0)*axis(euler.z, 0, 0, 1);
		}

		public static Quaternion LookRotation(Vector3 forward)
		{
			float flat = Mathf.Sqrt(forward.x*forward.x + forward.z*forward.z);
			return Euler(new Vector3(-Mathf.Atan2(forward.y, flat)*Mathf.Rad2Deg, Mathf.Atan2(forward.x, forward.z)*Mathf.Rad2Deg, 0));
		}

		public Vector3 eulerAngles
		{
			get
			{
				float m12 = 2*(y*z - w*x), m02 = 2*(x*z + w*y), m22 = 1 - 2*(x*x + y*y), m10 = 2*(x*y + w*z), m11 = 1 - 2*(x*x + z*z);
				Vector3 e = new Vector3((float) Math.Asin(Math.Clamp(-m12, -1, 1)), Mathf.Atan2(m02, m22), Mathf.Atan2(m10, m11))*Mathf.Rad2Deg;
				return new Vector3((e.x + 360)%360, (e.y + 360)%360, (e.z + 360)%360);
			}
		}

		public static Quaternion operator *(Quaternion p, Quaternion q)
		{
			return new Quaternion(p.w*q.x + p.x*q.w + p.y*q.z - p.z*q.y, p.w*q.y - p.x*q.z + p.y*q.w + p.z*q.x,
				p.w*q.z + p.x*q.y - p.y*q.x + p.z*q.w, p.w*q.w - p.x*q.x - p.y*q.y - p.z*q.z);
		}

		public static Vector3 operator *(Quaternion q, Vector3 v)
		{
			Quaternion r = q*new Quaternion(v.x, v.y, v.z, 0)*new Quaternion(-q.x, -q.y, -q.z, q.w);
			return new Vector3(r.x, r.y, r.z);
		}
	}

	public struct Rect
	{
		public float x, y, width, height;
		public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
		public float xMin { get { return x; } set { width += x - value; x = value; } }
		public float yMin { get { return y; } set { height += y - value; y = value; } }
		public float xMax { get { return x + width; } set { width = value - x; } }
		public float yMax { get { return y + height; } set { height = value - y; } }
		public Vector2 center { get { return new Vector2(x + width/2, y + height/2); } }
		public bool Contains(Vector2 p) { return p.x >= xMin && p.x < xMax && p.y >= yMin && p.y < yMax; }
	}

	public static class Mathf
	{
		public const float PI = (float) Math.PI, Deg2Rad = PI/180, Rad2Deg = 180/PI;
		public static float Abs(float f) { return Math.Abs(f); }
		public static float Sqrt(float f) { return (float) Math.Sqrt(f); }
		public static float Pow(float f, float p) { return (float) Math.Pow(f, p); }
		public static float Round(float f) { return (float) Math.Round(f); }
		public static float Ceil(float f) { return (float) Math.Ceiling(f); }
		public static int FloorToInt(float f) { return (int) Math.Floor(f); }
		public static float Atan2(float y, float x) { return (float) Math.Atan2(y, x); }
	}

	public static class Random
	{
		/// <summary>
		/// Starts from seed 0, so every run draws the same numbers until seed is set; Unity starts
		/// from a varying seed.
		/// </summary>
		static System.Random generator = new System.Random(0);
		public static int seed { set { generator = new System.Random(value); } }
		/// <summary>
		/// NextDouble stays below 1, so max itself is never returned; Unity's float Range can
		/// return max.
		/// </summary>
		public static float Range(float min, float max) { return min + (float) generator.NextDouble()*(max - min); }
	}

	public static class Time
	{
		/// <summary>
		/// Counts from the first use of Time in the process, while Unity counts from the start of
		/// the player.
		/// </summary>
		static readonly System.Diagnostics.Stopwatch clock = System.Diagnostics.Stopwatch.StartNew();
		public static float realtimeSinceStartup { get { return (float) clock.Elapsed.TotalSeconds; } }
	}

	public struct Keyframe
	{
		public float time, value;
		public Keyframe(float time, float value) { this.time = time; this.value = value; }
	}

	// Evaluated as straight lines between keys, held flat outside them.
	public class AnimationCurve
	{
		public Keyframe[] keys;
		public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }
		public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
		{
			return new AnimationCurve(new Keyframe(timeStart, valueStart), new Keyframe(timeEnd, valueEnd));
		}

		public float Evaluate(float time)
		{
			if (keys.Length == 0) return 0;
			if (time <= keys[0].time) return keys[0].value;
			for (int i = 1; i < keys.Length; i++)
				if (time <= keys[i].time) return keys[i - 1].value + (keys[i].value - keys[i - 1].value)*(time - keys[i - 1].time)/(keys[i].time - keys[i - 1].time);
			return keys[keys.Length - 1].value;
		}
	}
}
