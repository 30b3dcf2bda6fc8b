// Stand-in for the Unity engine: UnityEngine.Random, the engine's global random numbers over a seeded System.Random.
using System;

namespace UnityEngine
{
	public static class Random
	{
		static int s_seed = Environment.TickCount;
		static System.Random s_rng = new System.Random(s_seed);

		public static void InitState(int seed)
		{
			s_seed = seed;
			s_rng = new System.Random(seed);
		}

		[Obsolete("Deprecated. Use InitState() function or Random.state property instead.")]
		public static int seed
		{
			get { return s_seed; }
			set { InitState(value); }
		}

		// A float in [0, 1], both ends included as in the engine.
		public static float value { get { return (float)(s_rng.Next() / (double)(int.MaxValue - 1)); } }

		public static float Range(float min, float max) { return min + (max - min) * value; }

		// max is exclusive; when min > max the result lies in (max, min].
		public static int Range(int min, int max)
		{
			if (min == max) return min;
			if (max > min) return (int)(min + (long)(s_rng.NextDouble() * ((long)max - min)));
			return (int)(min - (long)(s_rng.NextDouble() * ((long)min - max)));
		}

		public static Vector2 insideUnitCircle
		{
			get
			{
				double angle = s_rng.NextDouble() * 2.0 * Math.PI;
				double r = Math.Sqrt(value);
				return new Vector2((float)(Math.Cos(angle) * r), (float)(Math.Sin(angle) * r));
			}
		}
	}
}
