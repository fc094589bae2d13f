// Stand-in for the Unity engine's PlayerPrefs: string preferences kept in PlayerPrefs.txt in Application.persistentDataPath, read on first use and written by Save (and at quit).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		const string FileName = "PlayerPrefs.txt";

		static Dictionary<string, string> _values;
		// The file that the values were read from (the data folder can be pointed elsewhere).
		static string _file;

		static Dictionary<string, string> Values
		{
			get
			{
				string file = Path.Combine(Application.persistentDataPath, FileName);
				if (_values == null || file != _file)
				{
					_file = file;
					_values = Read(file);
				}
				return _values;
			}
		}

		public static string GetString(string key)
		{
			string value;
			return Values.TryGetValue(key, out value) ? value : "";
		}

		public static void SetString(string key, string value)
		{
			Values[key] = value ?? "";
		}

		public static bool HasKey(string key)
		{
			return Values.ContainsKey(key);
		}

		public static void DeleteKey(string key)
		{
			Values.Remove(key);
		}

		// Writes every value to the file (through a temporary file, so that a failed write leaves the old one).
		public static void Save()
		{
			Dictionary<string, string> values = Values;
			StringBuilder sb = new StringBuilder();
			foreach (KeyValuePair<string, string> pair in values)
			{
				sb.Append(Escape(pair.Key)).Append('=').Append(Escape(pair.Value)).Append('\n');
			}
			string temp = _file + ".tmp";
			File.WriteAllText(temp, sb.ToString(), new UTF8Encoding(false));
			File.Move(temp, _file, true);
		}

		// One "key=value" a line; backslash, '=' and line breaks escaped.
		static Dictionary<string, string> Read(string file)
		{
			Dictionary<string, string> values = new Dictionary<string, string>();
			if (!File.Exists(file))
			{
				return values;
			}
			foreach (string line in File.ReadAllLines(file, Encoding.UTF8))
			{
				if (line.Length == 0)
				{
					continue;
				}
				int eq = FindSeparator(line);
				if (eq < 0)
				{
					continue;
				}
				values[Unescape(line.Substring(0, eq))] = Unescape(line.Substring(eq + 1));
			}
			return values;
		}

		static int FindSeparator(string line)
		{
			for (int i = 0; i < line.Length; i++)
			{
				if (line[i] == '\\')
				{
					i++;
				}
				else if (line[i] == '=')
				{
					return i;
				}
			}
			return -1;
		}

		static string Escape(string s)
		{
			StringBuilder sb = new StringBuilder(s.Length);
			foreach (char c in s)
			{
				switch (c)
				{
					case '\\': sb.Append("\\\\"); break;
					case '=': sb.Append("\\="); break;
					case '\n': sb.Append("\\n"); break;
					case '\r': sb.Append("\\r"); break;
					default: sb.Append(c); break;
				}
			}
			return sb.ToString();
		}

		static string Unescape(string s)
		{
			StringBuilder sb = new StringBuilder(s.Length);
			for (int i = 0; i < s.Length; i++)
			{
				char c = s[i];
				if (c == '\\' && i + 1 < s.Length)
				{
					char n = s[++i];
					sb.Append(n == 'n' ? '\n' : n == 'r' ? '\r' : n);
				}
				else
				{
					sb.Append(c);
				}
			}
			return sb.ToString();
		}
	}
}
