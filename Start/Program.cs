using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace Start
{
	/// <summary>
	/// The host's part of the engine: creates the root objects that the first scenes hold,
	/// runs frames, and reads typed commands (one a line) from standard input or a file.
	/// </summary>
	public static class Program
	{
		public const float FrameSeconds = 1.0f / 30.0f;

		public static int Main(string[] args)
		{
			List<string> files = new List<string>(args);
			// A debug build: the build config's switch that shows the debug console.
			if(files.Remove("--debug-console"))
				BuildConfigVariables.Instance.SetOverrideVariable("com.valbezo.game.debug.displayConsole", "true");
			TextReader input = files.Count > 0 ? new StreamReader(files[0]) : Console.In;
			Scenes.Boot();
			RunFrames(1.0f);
			Console.WriteLine("ready: click OBJECT [METHOD], slide X1 Y1 X2 Y2, back, wait SECONDS, look, gui TEXT, quit");

			string line;
			while((line = input.ReadLine()) != null)
			{
				line = line.Trim();
				if(line.Length == 0 || line.StartsWith("#"))
					continue;
				Console.WriteLine("> " + line);
				if(!Execute(line))
					break;
			}
			Quit();
			return 0;
		}

		/// <summary>Runs one typed command; false when the program ends.</summary>
		public static bool Execute(string line)
		{
			string[] words = line.Split(new char[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
			switch(words[0])
			{
				case "wait":
					RunFrames(words.Length > 1 ? float.Parse(words[1], System.Globalization.CultureInfo.InvariantCulture) : 1.0f);
					break;
				case "click":
					Click(words.Length > 1 ? words[1] : "", words.Length > 2 ? words[2] : null);
					RunFrames(FrameSeconds * 3);
					break;
				case "slide":
					Slide(line.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries));
					break;
				case "back":
					Input.PressKey(KeyCode.Escape);
					RunFrames(FrameSeconds * 3);
					break;
				case "gui":
					GUI.Press(line.Substring(3).Trim());
					RunFrames(FrameSeconds * 3);
					break;
				case "look":
					Look();
					break;
				case "quit":
					return false;
				default:
					Console.WriteLine("unknown command: " + words[0]);
					break;
			}
			return !Application.QuitRequested;
		}

		public static void RunFrames(float seconds)
		{
			int frames = Math.Max(1, (int)Math.Round(seconds / FrameSeconds));
			for(int i = 0; i < frames && !Application.QuitRequested; i++)
				EngineLoop.Frame(FrameSeconds);
		}

		/// <summary>A button tap: the object named (a name, a path, or NAME#N: the Nth active object of that name) gets what the kit's camera sends, or the method that its UIButtonMessage names.</summary>
		static void Click(string objectName, string method)
		{
			int hash = objectName.LastIndexOf('#'), nth;
			GameObject target = null;
			if(hash > 0 && int.TryParse(objectName.Substring(hash + 1), out nth))
			{
				foreach(GameObject found in UnityEngine.Object.FindObjectsOfType(typeof(GameObject)))
					if(found.name == objectName.Substring(0, hash) && --nth == 0)
						target = found;
			}
			else
				target = GameObject.Find(objectName);
			if(target == null)
			{
				Console.WriteLine("no active object named " + objectName);
				return;
			}
			if(method == null)
				UICamera.Tap(target);
			else
				target.SendMessage(method, target, SendMessageOptions.DontRequireReceiver);
		}

		/// <summary>The slide command: a finger put down at (X1, Y1), moved to (X2, Y2) and lifted.</summary>
		static void Slide(string[] words)
		{
			float[] p = new float[4];
			for(int i = 0; i < 4; i++)
				p[i] = words.Length > i + 1 ? float.Parse(words[i + 1], System.Globalization.CultureInfo.InvariantCulture) : 0.0f;
			Slide(new Vector2(p[0], p[1]), new Vector2(p[2], p[3]));
		}

		/// <summary>A finger put down at <paramref name="from"/>, moved to <paramref name="to"/> over a few frames and lifted (screen pixels from the bottom left).</summary>
		public static void Slide(Vector2 from, Vector2 to)
		{
			const int moves = 10;
			Vector2 way = to - from;
			for(int i = 0; i <= moves + 1; i++)
			{
				Vector2 at = from + way * (Math.Min(i, moves) / (float)moves);
				TouchPhase phase = i == 0 ? TouchPhase.Began : i > moves ? TouchPhase.Ended : TouchPhase.Moved;
				Input.SetTouches(new Touch { position = at, phase = phase });
				EngineLoop.Frame(FrameSeconds);
			}
			RunFrames(FrameSeconds * 3);
		}

		/// <summary>Prints the active screens (panels), the text of their active labels and the names of their active buttons.</summary>
		static void Look()
		{
			foreach(UIPanel panel in UnityEngine.Object.FindObjectsOfType(typeof(UIPanel)))
			{
				Console.WriteLine("[" + panel.name + "]");
				foreach(UILabel label in panel.GetComponentsInChildren<UILabel>(false))
				{
					if(label.enabled && !string.IsNullOrEmpty(label.text) && Owner(label) == panel)
						Console.WriteLine("  " + label.name + ": " + label.text.Replace("\n", " "));
				}
				List<string> buttons = new List<string>();
				foreach(UIButton button in panel.GetComponentsInChildren<UIButton>(false))
				{
					if(Owner(button) == panel)
						buttons.Add(button.name);
				}
				if(buttons.Count > 0)
					Console.WriteLine("  buttons: " + string.Join(", ", buttons));
			}
			if(GUI.LastDrawnTexts.Count > 0)
				Console.WriteLine("[GUI] " + string.Join(" | ", GUI.LastDrawnTexts));
		}

		/// <summary>The panel that draws the widget: the nearest one above it.</summary>
		static UIPanel Owner(Component widget)
		{
			for(Transform t = widget.transform; t != null; t = t.parent)
			{
				UIPanel p = t.GetComponent<UIPanel>();
				if(p != null)
					return p;
			}
			return null;
		}

		static void Quit()
		{
			EngineLoop.Quit();
			Console.WriteLine("bye");
		}
	}
}
