// Stand-in for the Unity engine's Material and Shader: a material keeps its shader and the colours, floats, textures and texture offsets set on it by property name; a shader knows its name and its number of passes. Nothing is compiled or drawn.
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
	public sealed class Shader : Object
	{
		private int _passCount = 1;

		public Shader()
		{
			name = string.Empty;
		}

		// There is no graphics device here, so no shader can run.
		public bool isSupported
		{
			get { return false; }
		}

		internal int passCount
		{
			get { return _passCount; }
		}

		// A shader from ShaderLab text: its name (`Shader "name"`) and the passes of its first SubShader.
		internal static Shader FromSource(string source)
		{
			Shader shader = new Shader();
			List<string> tokens = Tokenize(source ?? string.Empty);
			for (int i = 0; i + 1 < tokens.Count; i++)
			{
				if (tokens[i] == "Shader" && tokens[i + 1].StartsWith("\""))
				{
					shader.name = tokens[i + 1].Trim('"');
					break;
				}
			}
			int depth = 0;
			int subShaderDepth = -1;
			bool subShaderOpened = false;
			int passes = 0;
			for (int i = 0; i < tokens.Count; i++)
			{
				string token = tokens[i];
				if (token == "{")
				{
					depth++;
					if (subShaderDepth >= 0 && !subShaderOpened)
					{
						subShaderOpened = true;
					}
				}
				else if (token == "}")
				{
					depth--;
					if (subShaderOpened && depth == subShaderDepth)
					{
						break;
					}
				}
				else if (token == "SubShader" && subShaderDepth < 0)
				{
					subShaderDepth = depth;
				}
				else if (subShaderOpened && depth == subShaderDepth + 1 && (token == "Pass" || token == "UsePass" || token == "GrabPass"))
				{
					passes++;
				}
			}
			shader._passCount = passes;
			return shader;
		}

		// Words, quoted strings and braces of ShaderLab text.
		private static List<string> Tokenize(string source)
		{
			List<string> tokens = new List<string>();
			int i = 0;
			while (i < source.Length)
			{
				char c = source[i];
				if (char.IsWhiteSpace(c))
				{
					i++;
				}
				else if (c == '{' || c == '}')
				{
					tokens.Add(c.ToString());
					i++;
				}
				else if (c == '"')
				{
					int end = source.IndexOf('"', i + 1);
					if (end < 0)
					{
						end = source.Length - 1;
					}
					tokens.Add(source.Substring(i, end - i + 1));
					i = end + 1;
				}
				else
				{
					StringBuilder word = new StringBuilder();
					while (i < source.Length && !char.IsWhiteSpace(source[i]) && source[i] != '{' && source[i] != '}' && source[i] != '"')
					{
						word.Append(source[i]);
						i++;
					}
					tokens.Add(word.ToString());
				}
			}
			return tokens;
		}
	}

	public class Material : Object
	{
		private Shader _shader;
		private int _renderQueue = 2000;
		private Dictionary<string, Color> _colors = new Dictionary<string, Color>();
		private Dictionary<string, float> _floats = new Dictionary<string, float>();
		private Dictionary<string, Texture> _textures = new Dictionary<string, Texture>();
		private Dictionary<string, Vector2> _textureOffsets = new Dictionary<string, Vector2>();

		public Material(Shader shader)
		{
			_shader = shader;
			name = string.Empty;
		}

		public Material(Material source)
		{
			if (source == null)
			{
				throw new ArgumentNullException("source");
			}
			_shader = source._shader;
			_renderQueue = source._renderQueue;
			_colors = new Dictionary<string, Color>(source._colors);
			_floats = new Dictionary<string, float>(source._floats);
			_textures = new Dictionary<string, Texture>(source._textures);
			_textureOffsets = new Dictionary<string, Vector2>(source._textureOffsets);
			name = source.name;
		}

		// A material from ShaderLab source text, as the engine of that era allowed.
		public Material(string contents)
		{
			_shader = Shader.FromSource(contents);
			name = string.Empty;
		}

		public Shader shader
		{
			get { return _shader; }
		}

		public Color color
		{
			get { return GetColor("_Color"); }
			set { SetColor("_Color", value); }
		}

		public int renderQueue
		{
			get { return _renderQueue; }
			set { _renderQueue = value; }
		}

		public int passCount
		{
			get { return _shader != null ? _shader.passCount : 0; }
		}

		// Nothing is drawn; says whether the pass exists.
		public bool SetPass(int pass)
		{
			return pass >= 0 && pass < passCount;
		}

		public void SetColor(string propertyName, Color color)
		{
			_colors[propertyName] = color;
		}

		public Color GetColor(string propertyName)
		{
			Color value;
			return _colors.TryGetValue(propertyName, out value) ? value : default(Color);
		}

		public void SetFloat(string propertyName, float value)
		{
			_floats[propertyName] = value;
		}

		public void SetTexture(string propertyName, Texture texture)
		{
			_textures[propertyName] = texture;
		}

		public Texture GetTexture(string propertyName)
		{
			Texture value;
			return _textures.TryGetValue(propertyName, out value) ? value : null;
		}

		public void SetTextureOffset(string propertyName, Vector2 offset)
		{
			_textureOffsets[propertyName] = offset;
		}
	}
}
