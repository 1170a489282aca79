// Stand-in for the Unity engine, which these machines lack: its math, and the clock and buttons
// that the host sets each frame.
using System;
using System.Collections.Generic;

namespace UnityEngine {
	public struct Vector3 {
		public float x, y, z;

		public Vector3 (float x, float y, float z) {
			this.x = x;
			this.y = y;
			this.z = z;
		}

		public static Vector3 zero { get { return new Vector3(0, 0, 0); } }

		public static Vector3 operator + (Vector3 a, Vector3 b) {
			return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
		}

		public static Vector3 operator - (Vector3 a, Vector3 b) {
			return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
		}

		public static Vector3 Lerp (Vector3 a, Vector3 b, float t) {
			return new Vector3(Mathf.Lerp(a.x, b.x, t), Mathf.Lerp(a.y, b.y, t), Mathf.Lerp(a.z, b.z, t));
		}

		public override string ToString () {
			return string.Format("({0:F1}, {1:F1}, {2:F1})", x, y, z);
		}
	}



	public struct Quaternion {
		public float x, y, z, w;

		public Quaternion (float x, float y, float z, float w) {
			this.x = x;
			this.y = y;
			this.z = z;
			this.w = w;
		}

		public static Quaternion identity { get { return new Quaternion(0, 0, 0, 1); } }
	}



	public static class Mathf {
		public static float Lerp (float a, float b, float t) {
			return a + (b - a) * Clamp01(t);
		}

		public static float Max (float a, float b) {
			return Math.Max(a, b);
		}

		public static float Clamp (float value, float min, float max) {
			return value < min ? min : value > max ? max : value;
		}

		public static float Clamp01 (float value) {
			return Clamp(value, 0, 1);
		}

		public static float Abs (float f) {
			return Math.Abs(f);
		}
	}



	public static class Random {
		private static readonly System.Random random = new System.Random();

		/// <summary>
		/// Unity's float Range can also return max. NextDouble stays below 1, so here max is never
		/// reached.
		/// </summary>
		public static float Range (float min, float max) {
			return min + (float)random.NextDouble() * (max - min);
		}
	}



	public static class Time {
		/// <summary>
		/// Unity advances time and deltaTime each frame and lets scripts only read them. Here they
		/// change only when the host sets them.
		/// </summary>
		public static float time;
		public static float deltaTime;
		public static float timeScale = 1;
	}



	// The buttons held, those pressed this frame and those released this frame.
	public static class Input {
		public static readonly HashSet<string> held = new HashSet<string>();
		public static readonly HashSet<string> pressed = new HashSet<string>();
		public static readonly HashSet<string> released = new HashSet<string>();

		public static bool GetButton (string buttonName) {
			return held.Contains(buttonName);
		}

		public static bool GetButtonDown (string buttonName) {
			return pressed.Contains(buttonName);
		}

		public static bool GetButtonUp (string buttonName) {
			return released.Contains(buttonName);
		}
	}
}
