// Stand-in for the Unity engine's Resources: loads the data files that ship in the program folder's Resources/ as TextAssets (and the assets a host sets with SetAsset), and lists loaded objects.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public static class Resources
	{
		// Loaded assets by path, so that a path loads one asset as the engine does.
		static readonly Dictionary<string, TextAsset> _loaded = new Dictionary<string, TextAsset>();

		// Host API (not the engine's): assets that the built game holds under Resources/ and no data file gives
		// (a designer's ScriptableObject, a prefab), set by a test or the start; they outlive UnloadUnusedAssets, as files do.
		static readonly Dictionary<string, Object> _heldAssets = new Dictionary<string, Object>();

		// Resources.Load(path) gives this asset from now on; null takes it back.
		public static void SetAsset(string path, Object asset)
		{
			if (asset == null)
			{
				_heldAssets.Remove(path);
			}
			else
			{
				_heldAssets[path] = asset;
			}
		}

		static string Folder
		{
			get { return Path.Combine(AppContext.BaseDirectory, "Resources"); }
		}

		// The file at Resources/<path>.<any extension> (or without one) as a TextAsset; null when there is none.
		public static Object Load(string path)
		{
			if (string.IsNullOrEmpty(path))
			{
				return null;
			}
			Object held;
			if (_heldAssets.TryGetValue(path, out held) && !held._destroyed)
			{
				return held;
			}
			TextAsset asset;
			if (_loaded.TryGetValue(path, out asset) && !asset._destroyed)
			{
				return asset;
			}
			string file = FindFile(path);
			if (file == null)
			{
				return null;
			}
			asset = new TextAsset(Path.GetFileNameWithoutExtension(file), File.ReadAllBytes(file));
			_loaded[path] = asset;
			return asset;
		}

		static string FindFile(string path)
		{
			string full = Path.Combine(Folder, path.Replace('\\', '/').TrimStart('/').Replace('/', Path.DirectorySeparatorChar));
			string dir = Path.GetDirectoryName(full);
			string baseName = Path.GetFileName(full);
			if (!Directory.Exists(dir) || baseName.Length == 0)
			{
				return null;
			}
			if (File.Exists(full))
			{
				return full;
			}
			List<string> matches = new List<string>();
			foreach (string f in Directory.GetFiles(dir))
			{
				if (string.Equals(Path.GetFileNameWithoutExtension(f), baseName, StringComparison.Ordinal))
				{
					matches.Add(f);
				}
			}
			if (matches.Count == 0)
			{
				foreach (string f in Directory.GetFiles(dir))
				{
					if (string.Equals(Path.GetFileNameWithoutExtension(f), baseName, StringComparison.OrdinalIgnoreCase))
					{
						matches.Add(f);
					}
				}
			}
			if (matches.Count == 0)
			{
				return null;
			}
			matches.Sort(StringComparer.Ordinal);
			return matches[0];
		}

		// Every loaded object of the type: the scene's objects, active or not, and the assets.
		public static Object[] FindObjectsOfTypeAll(Type type)
		{
			return EngineWorld.FindObjects(type, true, false);
		}

		// Lets go of a loaded asset (a later Load reads it again).
		public static void UnloadAsset(Object assetToUnload)
		{
			if (ReferenceEquals(assetToUnload, null))
			{
				return;
			}
			foreach (KeyValuePair<string, TextAsset> pair in new List<KeyValuePair<string, TextAsset>>(_loaded))
			{
				if (ReferenceEquals(pair.Value, assetToUnload))
				{
					_loaded.Remove(pair.Key);
				}
			}
			EngineWorld.UnregisterAsset(assetToUnload);
		}

		// Lets go of the loaded assets; those still referenced stay alive where they are used.
		public static AsyncOperation UnloadUnusedAssets()
		{
			_loaded.Clear();
			EngineWorld.PruneAssets();
			AsyncOperation op = new AsyncOperation();
			op.Complete();
			return op;
		}
	}
}
