// Stand-in for the MiniJSON library (MiniJSON.Json): a small JSON reader and writer over Dictionary<string, object>, List<object>, string, long/double, bool and null.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace MiniJSON
{
	/// <summary>
	/// Turns JSON text into dictionaries, lists and scalars, and writes such values back as JSON
	/// text. Deserialize moves one private Parser forward through the text: each TryParse method
	/// reads one value and gives false at the first character that does not fit. Serialize recurses
	/// through WriteValue.
	/// </summary>
	public static class Json
	{
		// Parses a JSON text: objects become Dictionary<string, object>, arrays List<object>, integers long,
		// other numbers double. Returns null when the text is null or not valid JSON.
		public static object Deserialize(string json)
		{
			if (json == null)
			{
				return null;
			}
			Parser parser = new Parser(json);
			object value;
			if (!parser.TryParseValue(out value))
			{
				return null;
			}
			parser.SkipWhite();
			// This stub gives null when anything but whitespace follows the first value. MiniJSON
			// instead returns that first value and ignores the rest.
			return parser.AtEnd ? value : null;
		}

		// Writes a value as JSON text. Dictionaries (string keys) and lists nest; other objects are written as their text.
		public static string Serialize(object obj)
		{
			StringBuilder builder = new StringBuilder();
			WriteValue(builder, obj);
			return builder.ToString();
		}

		private class Parser
		{
			private readonly string _text;
			private int _pos;

			public Parser(string text)
			{
				_text = text;
				_pos = 0;
			}

			public bool AtEnd { get { return _pos >= _text.Length; } }

			public void SkipWhite()
			{
				while (_pos < _text.Length && char.IsWhiteSpace(_text[_pos]))
				{
					_pos++;
				}
			}

			public bool TryParseValue(out object value)
			{
				value = null;
				SkipWhite();
				if (AtEnd)
				{
					return false;
				}
				char c = _text[_pos];
				switch (c)
				{
					case '{':
						return TryParseObject(out value);
					case '[':
						return TryParseArray(out value);
					case '"':
						string s;
						bool ok = TryParseString(out s);
						value = s;
						return ok;
					case 't':
						value = true;
						return TryWord("true");
					case 'f':
						value = false;
						return TryWord("false");
					case 'n':
						value = null;
						return TryWord("null");
					default:
						if (c == '-' || (c >= '0' && c <= '9'))
						{
							return TryParseNumber(out value);
						}
						return false;
				}
			}

			private bool TryWord(string word)
			{
				if (string.CompareOrdinal(_text, _pos, word, 0, word.Length) != 0)
				{
					return false;
				}
				_pos += word.Length;
				return true;
			}

			private bool TryParseObject(out object value)
			{
				Dictionary<string, object> dict = new Dictionary<string, object>();
				value = dict;
				_pos++;
				SkipWhite();
				if (!AtEnd && _text[_pos] == '}')
				{
					_pos++;
					return true;
				}
				while (true)
				{
					SkipWhite();
					if (AtEnd || _text[_pos] != '"')
					{
						return false;
					}
					string key;
					if (!TryParseString(out key))
					{
						return false;
					}
					SkipWhite();
					if (AtEnd || _text[_pos] != ':')
					{
						return false;
					}
					_pos++;
					object item;
					if (!TryParseValue(out item))
					{
						return false;
					}
					dict[key] = item;
					SkipWhite();
					if (AtEnd)
					{
						return false;
					}
					char c = _text[_pos++];
					if (c == '}')
					{
						return true;
					}
					if (c != ',')
					{
						return false;
					}
				}
			}

			private bool TryParseArray(out object value)
			{
				List<object> list = new List<object>();
				value = list;
				_pos++;
				SkipWhite();
				if (!AtEnd && _text[_pos] == ']')
				{
					_pos++;
					return true;
				}
				while (true)
				{
					object item;
					if (!TryParseValue(out item))
					{
						return false;
					}
					list.Add(item);
					SkipWhite();
					if (AtEnd)
					{
						return false;
					}
					char c = _text[_pos++];
					if (c == ']')
					{
						return true;
					}
					if (c != ',')
					{
						return false;
					}
				}
			}

			private bool TryParseString(out string value)
			{
				value = null;
				StringBuilder sb = new StringBuilder();
				_pos++;
				while (_pos < _text.Length)
				{
					char c = _text[_pos++];
					if (c == '"')
					{
						value = sb.ToString();
						return true;
					}
					if (c != '\\')
					{
						sb.Append(c);
						continue;
					}
					if (AtEnd)
					{
						return false;
					}
					char e = _text[_pos++];
					switch (e)
					{
						case '"': sb.Append('"'); break;
						case '\\': sb.Append('\\'); break;
						case '/': sb.Append('/'); break;
						case 'b': sb.Append('\b'); break;
						case 'f': sb.Append('\f'); break;
						case 'n': sb.Append('\n'); break;
						case 'r': sb.Append('\r'); break;
						case 't': sb.Append('\t'); break;
						case 'u':
							int code;
							if (_pos + 4 > _text.Length || !int.TryParse(_text.Substring(_pos, 4), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out code))
							{
								return false;
							}
							sb.Append((char)code);
							_pos += 4;
							break;
						default:
							return false;
					}
				}
				return false;
			}

			private bool TryParseNumber(out object value)
			{
				value = null;
				int start = _pos;
				bool isFloat = false;
				while (_pos < _text.Length)
				{
					char c = _text[_pos];
					if (c == '.' || c == 'e' || c == 'E')
					{
						isFloat = true;
					}
					else if (!(c == '-' || c == '+' || (c >= '0' && c <= '9')))
					{
						break;
					}
					_pos++;
				}
				string number = _text.Substring(start, _pos - start);
				if (!isFloat)
				{
					long l;
					if (long.TryParse(number, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out l))
					{
						value = l;
						return true;
					}
				}
				double d;
				if (double.TryParse(number, NumberStyles.Float, CultureInfo.InvariantCulture, out d))
				{
					value = d;
					return true;
				}
				return false;
			}
		}

		private static void WriteValue(StringBuilder builder, object value)
		{
			if (value == null)
			{
				builder.Append("null");
			}
			else if (value is string)
			{
				WriteString(builder, (string)value);
			}
			else if (value is bool)
			{
				builder.Append((bool)value ? "true" : "false");
			}
			else if (value is IDictionary)
			{
				IDictionary dict = (IDictionary)value;
				builder.Append('{');
				bool first = true;
				foreach (DictionaryEntry entry in dict)
				{
					if (!first)
					{
						builder.Append(',');
					}
					first = false;
					WriteString(builder, entry.Key.ToString());
					builder.Append(':');
					WriteValue(builder, entry.Value);
				}
				builder.Append('}');
			}
			else if (value is IList)
			{
				builder.Append('[');
				bool first = true;
				foreach (object item in (IList)value)
				{
					if (!first)
					{
						builder.Append(',');
					}
					first = false;
					WriteValue(builder, item);
				}
				builder.Append(']');
			}
			else if (value is char)
			{
				WriteString(builder, value.ToString());
			}
			else if (value is float)
			{
				builder.Append(((float)value).ToString("R", CultureInfo.InvariantCulture));
			}
			else if (value is double)
			{
				builder.Append(((double)value).ToString("R", CultureInfo.InvariantCulture));
			}
			else if (value is decimal)
			{
				builder.Append(((decimal)value).ToString(CultureInfo.InvariantCulture));
			}
			else if (value is int || value is uint || value is long || value is ulong || value is short || value is ushort || value is byte || value is sbyte)
			{
				builder.Append(Convert.ToString(value, CultureInfo.InvariantCulture));
			}
			else
			{
				WriteString(builder, value.ToString());
			}
		}

		private static void WriteString(StringBuilder builder, string s)
		{
			builder.Append('"');
			foreach (char c in s)
			{
				switch (c)
				{
					case '"': builder.Append("\\\""); break;
					case '\\': builder.Append("\\\\"); break;
					case '\b': builder.Append("\\b"); break;
					case '\f': builder.Append("\\f"); break;
					case '\n': builder.Append("\\n"); break;
					case '\r': builder.Append("\\r"); break;
					case '\t': builder.Append("\\t"); break;
					default:
						if (c < ' ')
						{
							builder.Append("\\u").Append(((int)c).ToString("x4", CultureInfo.InvariantCulture));
						}
						else
						{
							builder.Append(c);
						}
						break;
				}
			}
			builder.Append('"');
		}
	}
}
