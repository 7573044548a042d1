// A plain stand-in of the Unity engine: vectors, rectangles, Mathf and Random.
using System;

namespace UnityEngine {

	public struct Vector2 {

		public float x, y;

		public Vector2(float x, float y) {
			this.x = x;
			this.y = y;
		}
	}

	public struct Vector3 {

		public float x, y, z;

		public Vector3(float x, float y, float z) {
			this.x = x;
			this.y = y;
			this.z = z;
		}

		public static Vector3 Lerp(Vector3 a, Vector3 b, float t) {
			t = Math.Clamp(t, 0, 1);
			return new Vector3(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t);
		}
	}

	public struct Quaternion {

		public static Quaternion identity { get { return new Quaternion(); } }
	}

	public struct Rect {

		public float width, height;
	}

	public static class Mathf {

		public static float Floor(float f) { return MathF.Floor(f); }

		public static int FloorToInt(float f) { return (int)MathF.Floor(f); }

		public static float Min(float a, float b) { return MathF.Min(a, b); }

		public static float Abs(float f) { return MathF.Abs(f); }

		public static float Log10(float f) { return MathF.Log10(f); }
	}

	public static class Random {

		static System.Random random = new System.Random();

		/// <summary>
		/// A seed gives System.Random's sequence, so the numbers differ from Unity's for the same
		/// seed.
		/// </summary>
		public static void InitState(int seed) {
			random = new System.Random(seed);
		}

		// An int from min up to, not with, max
		public static int Range(int min, int max) {
			return random.Next(min, max);
		}
	}
}
