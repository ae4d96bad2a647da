// Stand-in for the engine's Random: a seedable source of random numbers (System.Random underneath).
using System;

namespace UnityEngine
{
	public static class Random
	{
		static int s_seed = Environment.TickCount;
		static System.Random s_rng = new System.Random(s_seed);

		/// <summary>Setting the seed restarts the sequence, so the same seed gives the same numbers.</summary>
		public static int seed
		{
			get { return s_seed; }
			set { s_seed = value; s_rng = new System.Random(value); }
		}

		/// <summary>A float in [0, 1], both ends included.</summary>
		public static float value
		{
			get { return (float)(s_rng.Next() / (double)(int.MaxValue - 1)); }
		}

		/// <summary>An int in [min, max): the top is excluded. Returns min when max is not above it.</summary>
		public static int Range(int min, int max)
		{
			if (max <= min)
				return min;
			return s_rng.Next(min, max);
		}

		/// <summary>A float in [min, max], both ends included.</summary>
		public static float Range(float min, float max)
		{
			return min + (max - min) * value;
		}

		public static Vector2 insideUnitCircle
		{
			get
			{
				float angle = Range(0f, Mathf.PI * 2f);
				float r = Mathf.Sqrt(value);
				return new Vector2(Mathf.Cos(angle) * r, Mathf.Sin(angle) * r);
			}
		}
	}
}
