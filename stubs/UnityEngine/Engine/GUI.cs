// Stand-in for the Unity engine's immediate-mode GUI (GUI, GUIStyle, GUIStyleState, TextAnchor, FontStyle): nothing is drawn, but each OnGUI pass records the texts it shows, and a button pressed by the host (GUI.Press) answers true once in the next pass.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum TextAnchor
	{
		MiddleRight
	}

	public enum FontStyle
	{
		Bold
	}

	public class GUIStyleState
	{
		public Color textColor { get; set; } = new Color(0f, 0f, 0f, 1f);
	}

	public class GUIStyle
	{
		private GUIStyleState _normal = new GUIStyleState();

		public GUIStyleState normal
		{
			get { return _normal; }
			set { _normal = value; }
		}

		public TextAnchor alignment { get; set; }

		public int fontSize { get; set; }

		public FontStyle fontStyle { get; set; }
	}

	public static class GUI
	{
		// Texts drawn during this frame's pass.
		private static List<string> _drawn = new List<string>();
		// Presses waiting for the next pass, and those that the pass under way can still answer.
		private static List<string> _queued = new List<string>();
		private static List<string> _active = new List<string>();

		static GUI()
		{
			EngineLoop.BeforeUpdate += BeginFrame;
		}

		public static Color color { get; set; } = new Color(1f, 1f, 1f, 1f);

		public static Color backgroundColor { get; set; } = new Color(1f, 1f, 1f, 1f);

		public static Color contentColor { get; set; } = new Color(1f, 1f, 1f, 1f);

		public static void Label(Rect position, string text, GUIStyle style)
		{
			Record(text);
		}

		public static void Box(Rect position, string text)
		{
			Record(text);
		}

		// True once, in the pass after the host pressed the button showing this text.
		public static bool Button(Rect position, string text)
		{
			Record(text);
			return _active.Remove(text ?? string.Empty);
		}

		// HOST API: presses the button that shows `text`, during the next OnGUI pass.
		public static void Press(string text)
		{
			_queued.Add(text ?? string.Empty);
		}

		// HOST API: the texts of the labels, boxes and buttons drawn during the last frame's OnGUI pass, in drawing order (read it between frames).
		public static IList<string> LastDrawnTexts
		{
			get
			{
				return new List<string>(_drawn).AsReadOnly();
			}
		}

		private static void Record(string text)
		{
			_drawn.Add(text ?? string.Empty);
		}

		// A new frame: its pass starts empty, and the presses queued so far go to it.
		private static void BeginFrame()
		{
			_drawn = new List<string>();
			_active = _queued;
			_queued = new List<string>();
		}
	}
}
