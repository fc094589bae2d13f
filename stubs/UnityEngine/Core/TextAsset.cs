// Stand-in for the Unity engine's TextAsset: the contents of a data file loaded through Resources.Load.
using System;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		readonly byte[] m_Bytes;
		string m_Text;

		internal TextAsset(string name, byte[] bytes)
		{
			m_Name = name;
			m_Bytes = bytes;
		}

		// The file's text (UTF-8 unless a byte order mark says otherwise).
		public string text
		{
			get
			{
				if (m_Text == null)
				{
					using (StreamReader reader = new StreamReader(new MemoryStream(m_Bytes), Encoding.UTF8, true))
					{
						m_Text = reader.ReadToEnd();
					}
				}
				return m_Text;
			}
		}

		public byte[] bytes
		{
			get { return (byte[])m_Bytes.Clone(); }
		}

		public override string ToString()
		{
			return text;
		}
	}
}
