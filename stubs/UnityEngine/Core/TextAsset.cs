// Stand-in for the Unity engine's TextAsset: the contents of a data file loaded through Resources.Load.
using System;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		readonly byte[] _bytes;
		string _text;

		internal TextAsset(string name, byte[] bytes)
		{
			_name = name;
			_bytes = bytes;
		}

		// The file's text (UTF-8 unless a byte order mark says otherwise).
		public string text
		{
			get
			{
				if (_text == null)
				{
					using (StreamReader reader = new StreamReader(new MemoryStream(_bytes), Encoding.UTF8, true))
					{
						_text = reader.ReadToEnd();
					}
				}
				return _text;
			}
		}

		public byte[] bytes
		{
			get { return (byte[])_bytes.Clone(); }
		}

		public override string ToString()
		{
			return text;
		}
	}
}
