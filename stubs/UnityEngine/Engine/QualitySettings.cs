// Stand-in for the Unity engine's QualitySettings: the current quality level (one of the engine's six default levels) and the texture limit, kept as set; nothing is rendered.
using System;

namespace UnityEngine
{
	public static class QualitySettings
	{
		private static readonly string[] s_Names = { "Fastest", "Fast", "Simple", "Good", "Beautiful", "Fantastic" };
		private static int s_Level = 3;

		public static int masterTextureLimit { get; set; }

		// Levels outside the list are clamped to it, as the engine does.
		public static void SetQualityLevel(int index)
		{
			s_Level = Math.Min(Math.Max(index, 0), s_Names.Length - 1);
		}

		public static int GetQualityLevel()
		{
			return s_Level;
		}
	}
}
