// Stand-in for the Unity engine's Application: data folders, platform and language, level loading, quitting, and the calls out of the game (URL, page script, screenshot), which are recorded.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
	public enum RuntimePlatform
	{
		OSXEditor,
		WindowsEditor,
		Android,
		// What runs here.
		DesktopPlayer
	}

	public enum SystemLanguage
	{
		English,
		French,
		German,
		Italian,
		Portuguese,
		Russian,
		Spanish,
		Unknown
	}

	public static class Application
	{
		static string _createdDataPath;
		static bool _languageSet;
		static SystemLanguage _language;
		static string _loadedLevelName = "";
		// A level asked for during the frame, loaded at its end.
		internal static string _pendingLevel;
		internal static readonly List<AsyncOperation> _pendingLevelOperations = new List<AsyncOperation>();

		// The folder for the game's saved files: VALBEZO_DATA when set, else a folder in the user's local application data. Created when missing.
		public static string persistentDataPath
		{
			get
			{
				string path = Environment.GetEnvironmentVariable("VALBEZO_DATA");
				if (string.IsNullOrEmpty(path))
				{
					string local = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
					if (string.IsNullOrEmpty(local))
					{
						local = Path.GetTempPath();
					}
					path = Path.Combine(local, "Valbezo");
				}
				path = Path.GetFullPath(path).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
				if (path != _createdDataPath)
				{
					Directory.CreateDirectory(path);
					_createdDataPath = path;
				}
				return path;
			}
		}

		// The program's folder (where the game's data ships).
		public static string dataPath
		{
			get { return AppContext.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar); }
		}

		// Never an editor, never a phone.
		public static RuntimePlatform platform
		{
			get { return RuntimePlatform.DesktopPlayer; }
		}

		public static bool isEditor
		{
			get { return false; }
		}

		// The player's language: set by the host, else the language of the process's culture (the locale, e.g. LANG=fr_FR.UTF-8), Unknown for one that has no member here.
		public static SystemLanguage systemLanguage
		{
			get
			{
				SystemLanguage fromCulture;
				if (_languageSet)
				{
					return _language;
				}
				CultureInfo culture = CultureInfo.CurrentUICulture;
				string language = (culture.IsNeutralCulture ? culture : culture.Parent).EnglishName;
				return Enum.TryParse<SystemLanguage>(language, out fromCulture) ? fromCulture : SystemLanguage.Unknown;
			}
			set
			{
				_language = value;
				_languageSet = true;
			}
		}

		// ---- levels ----

		// The level is loaded at the end of the frame: every root object not kept by DontDestroyOnLoad is destroyed and the level's name recorded (the host builds its objects, see EngineLoop.LevelLoaded).
		public static void LoadLevel(string name)
		{
			_pendingLevel = name;
		}

		public static AsyncOperation LoadLevelAsync(string name)
		{
			AsyncOperation op = new AsyncOperation();
			_pendingLevel = name;
			_pendingLevelOperations.Add(op);
			return op;
		}

		public static string loadedLevelName
		{
			get { return _loadedLevelName; }
		}

		internal static void LoadPendingLevel()
		{
			if (_pendingLevel == null)
			{
				return;
			}
			string level = _pendingLevel;
			_pendingLevel = null;
			AsyncOperation[] operations = _pendingLevelOperations.ToArray();
			_pendingLevelOperations.Clear();
			EngineWorld.ProcessPendingDestroys();
			EngineWorld.DestroyRoots(true);
			_loadedLevelName = level;
			EngineLoop.RaiseLevelLoaded(level);
			foreach (AsyncOperation op in operations)
			{
				op.Complete();
			}
		}

		// ---- quitting ----

		// Asks to quit: the host reads QuitRequested, then ends the run (EngineLoop.Quit).
		public static void Quit()
		{
			QuitRequested = true;
		}

		// HOST API: true once the game has called Quit.
		public static bool QuitRequested { get; internal set; }

		// ---- calls out of the game ----

		// HOST API: the last URL that the game opened.
		public static string LastOpenedURL { get; private set; }

		// HOST API: the last page function that the game called, with its arguments ("name(a, b)").
		public static string LastExternalCall { get; private set; }

		// No browser here: the URL is recorded and printed.
		public static void OpenURL(string url)
		{
			LastOpenedURL = url;
			Console.Out.WriteLine("[OpenURL] " + url);
		}

		// No web page hosts the game here: the call is recorded and printed.
		public static void ExternalCall(string functionName, params object[] args)
		{
			List<string> parts = new List<string>();
			if (args != null)
			{
				foreach (object a in args)
				{
					parts.Add(a == null ? "null" : a.ToString());
				}
			}
			LastExternalCall = functionName + "(" + string.Join(", ", parts) + ")";
			Console.Out.WriteLine("[ExternalCall] " + LastExternalCall);
		}

		// Nothing is rendered here, so there is no screen to capture: no file is written.
		public static void CaptureScreenshot(string filename)
		{
			Debug.LogWarning("CaptureScreenshot(" + filename + "): nothing is rendered, no screenshot written");
		}

		internal static void Clear()
		{
			QuitRequested = false;
			_pendingLevel = null;
			_pendingLevelOperations.Clear();
			_loadedLevelName = "";
			_languageSet = false;
		}
	}
}
