// Stand-in for the Unity engine's Random: the engine's global random number source.
using System;

namespace UnityEngine
{
	public static class Random
	{
		private static readonly System.Random _generator = new System.Random();
		private const long Steps = 1L << 24;

		// A float in [0, 1], both ends included.
		public static float value
		{
			get { return (float)(_generator.NextInt64(0, Steps + 1) / (double)Steps); }
		}

		// A float in [min, max], both ends included.
		public static float Range(float min, float max)
		{
			return min + (max - min) * value;
		}

		// An int in [min, max): max is excluded unless it equals min; when max < min the range is (max, min].
		public static int Range(int min, int max)
		{
			if (min < max)
			{
				return (int)_generator.NextInt64(min, max);
			}
			if (min == max)
			{
				return min;
			}
			return (int)_generator.NextInt64((long)max + 1, (long)min + 1);
		}
	}
}
