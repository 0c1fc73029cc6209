// Stand-in for the engine's Random (one shared System.Random underneath).
using System;

namespace UnityEngine
{
	public static class Random
	{
		static System.Random Rng = new System.Random();

		public static float value { get { return Rng.Next(0, 16777217) / 16777216f; } }

		public static float Range(float min, float max) { return min + (max - min) * value; }

		public static int Range(int min, int max)
		{
			if (min < max) return Rng.Next(min, max);
			return min == max ? min : max + 1 + Rng.Next(0, min - max);
		}

		public static Vector3 insideUnitSphere
		{
			get
			{
				while (true)
				{
					Vector3 p = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f));
					if (p.sqrMagnitude <= 1f) return p;
				}
			}
		}

		public static Vector3 onUnitSphere
		{
			get
			{
				while (true)
				{
					Vector3 p = insideUnitSphere;
					if (p.sqrMagnitude > 1e-4f) return p.normalized;
				}
			}
		}
	}
}
