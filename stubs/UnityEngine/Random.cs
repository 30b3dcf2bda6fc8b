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
		public static Vector3 onUnitSphere
		{
			get
			{
				double z = value * 2.0 - 1.0;
				double angle = s_rng.NextDouble() * 2.0 * Math.PI;
				double r = Math.Sqrt(Math.Max(0.0, 1.0 - z * z));
				return new Vector3((float)(Math.Cos(angle) * r), (float)(Math.Sin(angle) * r), (float)z);
			}
		}
		public static Vector3 insideUnitSphere { get { return onUnitSphere * (float)Math.Pow(value, 1.0 / 3.0); } }
		public static Quaternion rotation
		{
			get
			{
				double u1 = s_rng.NextDouble(), u2 = s_rng.NextDouble() * 2.0 * Math.PI, u3 = s_rng.NextDouble() * 2.0 * Math.PI;
				double a = Math.Sqrt(1.0 - u1), b = Math.Sqrt(u1);
				return new Quaternion((float)(a * Math.Sin(u2)), (float)(a * Math.Cos(u2)), (float)(b * Math.Sin(u3)), (float)(b * Math.Cos(u3)));
			}
		}
		public static Quaternion rotationUniform { get { return rotation; } }
	}
}
