// Stand-in for the Unity engine's Texture, Texture2D, RenderTexture and TextureFormat: textures know their size; a Texture2D keeps its pixels in memory and encodes them to a real PNG. Nothing is uploaded to a graphics device.
using System;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
	public enum TextureFormat
	{
		RGB24,
		ARGB32
	}

	public class Texture : Object
	{
		protected int _width;
		protected int _height;

		public Texture()
		{
			name = string.Empty;
		}

		public virtual int width
		{
			get { return _width; }
		}

		public virtual int height
		{
			get { return _height; }
		}
	}

	public sealed class Texture2D : Texture
	{
		private readonly TextureFormat _format;
		private Color[] _pixels;
		private bool _readable = true;

		public Texture2D(int width, int height, TextureFormat format, bool mipmap)
		{
			if (width < 0 || height < 0)
			{
				throw new ArgumentException("Texture2D: " + width + " x " + height);
			}
			_width = width;
			_height = height;
			_format = format;
			_pixels = new Color[width * height];
		}

		public void SetPixel(int x, int y, Color color)
		{
			CheckReadable();
			if (x < 0 || y < 0 || x >= _width || y >= _height)
			{
				return;
			}
			_pixels[y * _width + x] = color;
		}

		// Copies a block of the screen into the texture at (destX, destY). Nothing is ever drawn here, so the screen is black.
		public void ReadPixels(Rect source, int destX, int destY)
		{
			CheckReadable();
			int w = (int)source.width;
			int h = (int)source.height;
			Color black = new Color(0f, 0f, 0f, 1f);
			for (int y = 0; y < h; y++)
			{
				for (int x = 0; x < w; x++)
				{
					SetPixel(destX + x, destY + y, black);
				}
			}
		}

		// There is no device to upload to; `makeNoLongerReadable` drops the pixels as the engine does.
		public void Apply()
		{
			Apply(true, false);
		}

		public void Apply(bool updateMipmaps, bool makeNoLongerReadable)
		{
			CheckReadable();
			if (makeNoLongerReadable)
			{
				_readable = false;
				_pixels = null;
			}
		}

		// The pixels as a PNG file: 8-bit RGB for RGB24, RGBA otherwise; the first row written is the texture's top.
		public byte[] EncodeToPNG()
		{
			CheckReadable();
			bool alpha = _format != TextureFormat.RGB24;
			int channels = alpha ? 4 : 3;
			byte[] raw = new byte[_height * (1 + _width * channels)];
			int p = 0;
			for (int row = _height - 1; row >= 0; row--)
			{
				raw[p++] = 0;
				for (int x = 0; x < _width; x++)
				{
					Color c = _pixels[row * _width + x];
					raw[p++] = ToByte(c.r);
					raw[p++] = ToByte(c.g);
					raw[p++] = ToByte(c.b);
					if (alpha)
					{
						raw[p++] = ToByte(c.a);
					}
				}
			}
			byte[] compressed;
			using (MemoryStream data = new MemoryStream())
			{
				using (ZLibStream zlib = new ZLibStream(data, CompressionLevel.Optimal, true))
				{
					zlib.Write(raw, 0, raw.Length);
				}
				compressed = data.ToArray();
			}
			using (MemoryStream png = new MemoryStream())
			{
				png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
				byte[] header = new byte[13];
				WriteBigEndian(header, 0, (uint)_width);
				WriteBigEndian(header, 4, (uint)_height);
				header[8] = 8;
				header[9] = (byte)(alpha ? 6 : 2);
				WriteChunk(png, "IHDR", header);
				WriteChunk(png, "IDAT", compressed);
				WriteChunk(png, "IEND", new byte[0]);
				return png.ToArray();
			}
		}

		private void CheckReadable()
		{
			if (!_readable)
			{
				throw new InvalidOperationException(name + ": pixels released by Apply");
			}
		}

		private static byte ToByte(float value)
		{
			return (byte)Math.Round(Math.Min(Math.Max(value, 0f), 1f) * 255f);
		}

		private static void WriteBigEndian(byte[] buffer, int offset, uint value)
		{
			buffer[offset] = (byte)(value >> 24);
			buffer[offset + 1] = (byte)(value >> 16);
			buffer[offset + 2] = (byte)(value >> 8);
			buffer[offset + 3] = (byte)value;
		}

		private static void WriteChunk(Stream stream, string type, byte[] data)
		{
			byte[] length = new byte[4];
			WriteBigEndian(length, 0, (uint)data.Length);
			stream.Write(length, 0, 4);
			byte[] typeBytes = System.Text.Encoding.ASCII.GetBytes(type);
			stream.Write(typeBytes, 0, 4);
			stream.Write(data, 0, data.Length);
			uint crc = Crc32(typeBytes, 0xFFFFFFFFu);
			crc = Crc32(data, crc) ^ 0xFFFFFFFFu;
			byte[] crcBytes = new byte[4];
			WriteBigEndian(crcBytes, 0, crc);
			stream.Write(crcBytes, 0, 4);
		}

		private static uint[] _crcTable;

		private static uint Crc32(byte[] data, uint crc)
		{
			if (_crcTable == null)
			{
				uint[] table = new uint[256];
				for (uint n = 0; n < 256; n++)
				{
					uint c = n;
					for (int k = 0; k < 8; k++)
					{
						c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
					}
					table[n] = c;
				}
				_crcTable = table;
			}
			foreach (byte b in data)
			{
				crc = _crcTable[(crc ^ b) & 0xFF] ^ (crc >> 8);
			}
			return crc;
		}
	}

	public class RenderTexture : Texture
	{
	}
}
