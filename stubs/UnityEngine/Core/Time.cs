// Stand-in for the Unity engine's Time: the frame's time values, advanced by the host's frame loop (EngineLoop.Frame).
using System;

namespace UnityEngine
{
	public static class Time
	{
		static float _fixedDeltaTime = 0.02f;

		// Seconds that the current frame (or the current fixed step, during FixedUpdate) covers.
		public static float deltaTime { get; internal set; }

		// Seconds from the start to the beginning of this frame.
		public static float time { get; internal set; }

		// Seconds run since the start, as the frames have counted them.
		public static float realtimeSinceStartup { get; internal set; }

		public static int frameCount { get; internal set; }

		// The step between two FixedUpdate calls.
		public static float fixedDeltaTime
		{
			get { return _fixedDeltaTime; }
			set { _fixedDeltaTime = value > 0.0001f ? value : 0.0001f; }
		}

		internal static void Clear()
		{
			deltaTime = 0f;
			time = 0f;
			realtimeSinceStartup = 0f;
			frameCount = 0;
		}
	}
}
