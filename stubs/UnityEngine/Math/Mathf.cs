// Stand-in for the Unity engine's Mathf: float maths helpers with Unity's conventions (angles in radians for Sin/Cos, clamped Lerp).
using System;

namespace UnityEngine
{
	public static class Mathf
	{
		public const float PI = (float)Math.PI;
		public const float Infinity = float.PositiveInfinity;
		public const float Deg2Rad = (float)(Math.PI / 180.0);
		public const float Rad2Deg = (float)(180.0 / Math.PI);

		// Vectors and colours closer than this are equal (their == operators); a shorter vector normalises to zero.
		internal const float SameDistance = 1e-5f;

		public static float Sin(float f) { return (float)Math.Sin(f); }
		public static float Cos(float f) { return (float)Math.Cos(f); }
		public static float Acos(float f) { return (float)Math.Acos(f); }
		public static float Atan2(float y, float x) { return (float)Math.Atan2(y, x); }
		public static float Sqrt(float f) { return (float)Math.Sqrt(f); }
		public static float Pow(float f, float p) { return (float)Math.Pow(f, p); }

		public static float Abs(float f) { return Math.Abs(f); }

		public static float Min(float a, float b) { return a < b ? a : b; }
		public static int Min(int a, int b) { return a < b ? a : b; }

		public static float Max(float a, float b) { return a > b ? a : b; }
		public static int Max(int a, int b) { return a > b ? a : b; }

		public static float Max(params float[] values)
		{
			if (values.Length == 0)
			{
				return 0f;
			}
			float m = values[0];
			for (int i = 1; i < values.Length; i++)
			{
				if (values[i] > m)
				{
					m = values[i];
				}
			}
			return m;
		}

		public static float Floor(float f) { return (float)Math.Floor(f); }
		public static int FloorToInt(float f) { return (int)Math.Floor(f); }
		public static int CeilToInt(float f) { return (int)Math.Ceiling(f); }
		// Halves round to the even number, as Unity does.
		public static int RoundToInt(float f) { return (int)Math.Round(f); }

		public static float Clamp(float value, float min, float max)
		{
			if (value < min)
			{
				value = min;
			}
			else if (value > max)
			{
				value = max;
			}
			return value;
		}

		public static int Clamp(int value, int min, int max)
		{
			if (value < min)
			{
				value = min;
			}
			else if (value > max)
			{
				value = max;
			}
			return value;
		}

		public static float Clamp01(float value)
		{
			return Clamp(value, 0f, 1f);
		}

		// t is clamped to [0, 1].
		public static float Lerp(float from, float to, float t)
		{
			return from + (to - from) * Clamp01(t);
		}

		// Where value lies between from and to, clamped to [0, 1].
		public static float InverseLerp(float from, float to, float value)
		{
			return from == to ? 0f : Clamp01((value - from) / (to - from));
		}

		// From from to to along an S-curve that starts and ends flat; t is clamped to [0, 1].
		public static float SmoothStep(float from, float to, float t)
		{
			t = Clamp01(t);
			return from + (to - from) * (t * t * (3f - 2f * t));
		}

		// A damped spring pulls current towards target over about smoothTime seconds; currentVelocity carries the motion
		// from one frame to the next (so a value keeps gliding for a while once the target stops moving away). One
		// backward-Euler step over the frame's time keeps it steady for any frame length; it stops at target rather
		// than passing it.
		public static float SmoothDamp(float current, float target, ref float currentVelocity, float smoothTime)
		{
			if (smoothTime <= 0f)
			{
				currentVelocity = 0f;
				return target;
			}
			float dt = Time.deltaTime;
			float stiffness = 4f / (smoothTime * smoothTime);
			float damping = 4f / smoothTime;
			float gap = current - target;
			currentVelocity = (currentVelocity - stiffness * gap * dt) / (1f + damping * dt + stiffness * dt * dt);
			float next = current + currentVelocity * dt;
			if ((gap < 0f && next > target) || (gap > 0f && next < target))
			{
				currentVelocity = 0f;
				next = target;
			}
			return next;
		}
	}
}
