// Stand-in for the Unity engine's Input, Touch, TouchPhase and KeyCode: the touches, mouse and keys that the host feeds in (SetMouse, SetTouches, PressKey) are what the game reads, one frame at a time as the engine reports them (a press is seen for the one frame after it happens).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum TouchPhase
	{
		Began = 0,
		Moved = 1,
		Stationary = 2,
		Ended = 3,
		Canceled = 4
	}

	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public TouchPhase phase { get; set; }
	}

	public enum KeyCode
	{
		Escape,
		A,
		D,
		S,
		W,
		UpArrow,
		DownArrow,
		RightArrow,
		LeftArrow
	}

	public static class Input
	{
		private const int MouseButtons = 3;

		// What the game sees during the current frame.
		private static Vector3 s_MousePosition;
		private static readonly bool[] s_MouseHeld = new bool[MouseButtons];
		private static Touch[] s_Touches = new Touch[0];
		private static HashSet<KeyCode> s_KeysHeld = new HashSet<KeyCode>();
		private static HashSet<KeyCode> s_KeysDown = new HashSet<KeyCode>();

		// What the host has fed in since, for the next frame.
		private static Vector3 s_PendingMousePosition;
		private static readonly bool[] s_PendingMouseHeld = new bool[MouseButtons];
		private static Touch[] s_PendingTouches;
		private static HashSet<KeyCode> s_PendingKeys = new HashSet<KeyCode>();

		static Input()
		{
			EngineLoop.BeforeUpdate += BeginFrame;
		}

		public static Vector3 mousePosition
		{
			get { return s_MousePosition; }
		}

		public static bool GetMouseButton(int button)
		{
			return button >= 0 && button < MouseButtons && s_MouseHeld[button];
		}

		public static int touchCount
		{
			get { return s_Touches.Length; }
		}

		public static Touch GetTouch(int index)
		{
			if (index < 0 || index >= s_Touches.Length)
			{
				throw new ArgumentException("no touch " + index);
			}
			return s_Touches[index];
		}

		public static bool GetKey(KeyCode key)
		{
			return s_KeysHeld.Contains(key);
		}

		public static bool GetKeyDown(KeyCode key)
		{
			return s_KeysDown.Contains(key);
		}

		// The two axes of the default input settings, from the arrow keys and WASD: -1, 0 or 1.
		public static float GetAxis(string axisName)
		{
			switch (axisName)
			{
				case "Horizontal":
					return Axis(KeyCode.RightArrow, KeyCode.D, KeyCode.LeftArrow, KeyCode.A);
				case "Vertical":
					return Axis(KeyCode.UpArrow, KeyCode.W, KeyCode.DownArrow, KeyCode.S);
				default:
					throw new ArgumentException("no axis " + axisName);
			}
		}

		private static float Axis(KeyCode positive, KeyCode altPositive, KeyCode negative, KeyCode altNegative)
		{
			float value = 0f;
			if (GetKey(positive) || GetKey(altPositive))
			{
				value += 1f;
			}
			if (GetKey(negative) || GetKey(altNegative))
			{
				value -= 1f;
			}
			return value;
		}

		// HOST API: the mouse is at `position` (pixels from the bottom left) with its left button down or up, from the next frame on.
		public static void SetMouse(Vector2 position, bool buttonDown)
		{
			s_PendingMousePosition = new Vector3(position.x, position.y, 0f);
			s_PendingMouseHeld[0] = buttonDown;
		}

		// HOST API: the touches of the next frame, as given; in the frames after, a touch that began or moved stands still, and an ended or cancelled one is gone.
		public static void SetTouches(params Touch[] touches)
		{
			s_PendingTouches = touches != null ? (Touch[])touches.Clone() : new Touch[0];
		}

		// HOST API: the key goes down for the next frame only, and is up again the frame after.
		public static void PressKey(KeyCode key)
		{
			s_PendingKeys.Add(key);
		}

		// At the start of each frame, what was fed in becomes what the game sees.
		private static void BeginFrame()
		{
			s_MousePosition = s_PendingMousePosition;
			for (int i = 0; i < MouseButtons; i++)
			{
				s_MouseHeld[i] = s_PendingMouseHeld[i];
			}

			s_KeysDown = s_PendingKeys;
			s_KeysHeld = new HashSet<KeyCode>(s_PendingKeys);
			s_PendingKeys = new HashSet<KeyCode>();

			if (s_PendingTouches != null)
			{
				s_Touches = s_PendingTouches;
				s_PendingTouches = null;
			}
			else
			{
				List<Touch> still = new List<Touch>();
				foreach (Touch touch in s_Touches)
				{
					if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
					{
						continue;
					}
					Touch next = touch;
					next.phase = TouchPhase.Stationary;
					still.Add(next);
				}
				s_Touches = still.ToArray();
			}
		}
	}
}
