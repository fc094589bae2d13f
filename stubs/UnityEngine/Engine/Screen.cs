// Stand-in for the Unity engine's Screen, ScreenOrientation and SleepTimeout: the screen's size (1280x720 until SetResolution changes it), orientation and sleep settings, kept as set; there is no display.
using System;

namespace UnityEngine
{
	public enum ScreenOrientation
	{
		LandscapeLeft,
		AutoRotation
	}

	public sealed class SleepTimeout
	{
		public const int NeverSleep = 1;
	}

	public static class Screen
	{
		private static int _width = 1280;
		private static int _height = 720;

		public static int width
		{
			get { return _width; }
		}

		public static int height
		{
			get { return _height; }
		}

		// The host (start program, tests) sets the screen size here too; there is no display to make full-screen.
		public static void SetResolution(int width, int height, bool fullscreen)
		{
			if (width <= 0 || height <= 0)
			{
				throw new ArgumentException("Screen size must be positive");
			}
			_width = width;
			_height = height;
		}

		public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;

		public static bool autorotateToPortrait { get; set; } = true;

		public static bool autorotateToPortraitUpsideDown { get; set; } = true;

		public static bool autorotateToLandscapeLeft { get; set; } = true;

		public static bool autorotateToLandscapeRight { get; set; } = true;

		// 0 until set: the system's setting.
		public static int sleepTimeout { get; set; }
	}
}
