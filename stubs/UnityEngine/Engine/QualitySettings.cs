// Stand-in for the Unity engine's QualitySettings: the current quality level (one of the engine's six default levels) and the texture limit, kept as set; nothing is rendered.
using System;

namespace UnityEngine
{
	public static class QualitySettings
	{
		private static readonly string[] _names = { "Fastest", "Fast", "Simple", "Good", "Beautiful", "Fantastic" };
		private static int _level = 3;

		public static int masterTextureLimit { get; set; }

		// Levels outside the list are clamped to it, as the engine does.
		public static void SetQualityLevel(int index)
		{
			_level = Math.Min(Math.Max(index, 0), _names.Length - 1);
		}

		public static int GetQualityLevel()
		{
			return _level;
		}
	}
}
