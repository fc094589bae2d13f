// Stand-in for the Unity engine's Input, Touch, TouchPhase and KeyCode: the touches, mouse and keys that the host feeds in (SetMouse, SetTouches, PressKey) are what the game reads, one frame at a time as the engine reports them (a press is seen for the one frame after it happens).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum TouchPhase
	{
		Began,
		Moved,
		Stationary,
		Ended,
		Canceled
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
		private static Vector3 _mousePosition;
		private static readonly bool[] _mouseHeld = new bool[MouseButtons];
		private static Touch[] _touches = new Touch[0];
		private static HashSet<KeyCode> _keysHeld = new HashSet<KeyCode>();
		private static HashSet<KeyCode> _keysDown = new HashSet<KeyCode>();

		// What the host has fed in since, for the next frame.
		private static Vector3 _pendingMousePosition;
		private static readonly bool[] _pendingMouseHeld = new bool[MouseButtons];
		private static Touch[] _pendingTouches;
		private static HashSet<KeyCode> _pendingKeys = new HashSet<KeyCode>();

		static Input()
		{
			EngineLoop.BeforeUpdate += BeginFrame;
		}

		public static Vector3 mousePosition
		{
			get { return _mousePosition; }
		}

		public static bool GetMouseButton(int button)
		{
			return button >= 0 && button < MouseButtons && _mouseHeld[button];
		}

		public static int touchCount
		{
			get { return _touches.Length; }
		}

		public static Touch GetTouch(int index)
		{
			if (index < 0 || index >= _touches.Length)
			{
				throw new ArgumentException("no touch " + index);
			}
			return _touches[index];
		}

		public static bool GetKey(KeyCode key)
		{
			return _keysHeld.Contains(key);
		}

		public static bool GetKeyDown(KeyCode key)
		{
			return _keysDown.Contains(key);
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
			_pendingMousePosition = new Vector3(position.x, position.y, 0f);
			_pendingMouseHeld[0] = buttonDown;
		}

		// HOST API: the touches of the next frame, as given; in the frames after, a touch that began or moved stands still, and an ended or cancelled one is gone.
		public static void SetTouches(params Touch[] touches)
		{
			_pendingTouches = touches != null ? (Touch[])touches.Clone() : new Touch[0];
		}

		// HOST API: the key goes down for the next frame only, and is up again the frame after.
		public static void PressKey(KeyCode key)
		{
			_pendingKeys.Add(key);
		}

		// At the start of each frame, what was fed in becomes what the game sees.
		private static void BeginFrame()
		{
			_mousePosition = _pendingMousePosition;
			for (int i = 0; i < MouseButtons; i++)
			{
				_mouseHeld[i] = _pendingMouseHeld[i];
			}

			_keysDown = _pendingKeys;
			_keysHeld = new HashSet<KeyCode>(_pendingKeys);
			_pendingKeys = new HashSet<KeyCode>();

			if (_pendingTouches != null)
			{
				_touches = _pendingTouches;
				_pendingTouches = null;
			}
			else
			{
				List<Touch> still = new List<Touch>();
				foreach (Touch touch in _touches)
				{
					if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
					{
						continue;
					}
					Touch next = touch;
					next.phase = TouchPhase.Stationary;
					still.Add(next);
				}
				_touches = still.ToArray();
			}
		}
	}
}
