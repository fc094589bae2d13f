// Stand-in for the Unity engine's SystemInfo: this machine's processor count and model; the graphics values are those of a machine without a graphics device (the engine's "Null Device").
using System;
using System.IO;

namespace UnityEngine
{
	public static class SystemInfo
	{
		private static string _deviceModel;

		// The machine's product name where the system tells it, else "PC".
		public static string deviceModel
		{
			get
			{
				if (_deviceModel == null)
				{
					string model = null;
					try
					{
						const string dmi = "/sys/devices/virtual/dmi/id/product_name";
						if (File.Exists(dmi))
						{
							model = File.ReadAllText(dmi).Trim();
						}
					}
					catch (IOException)
					{
					}
					catch (UnauthorizedAccessException)
					{
					}
					_deviceModel = string.IsNullOrEmpty(model) ? "PC" : model;
				}
				return _deviceModel;
			}
		}

		public static int processorCount
		{
			get { return Environment.ProcessorCount; }
		}

		public static string graphicsDeviceName
		{
			get { return "Null Device"; }
		}

		// Megabytes of video memory: none.
		public static int graphicsMemorySize
		{
			get { return 0; }
		}

		// Unknown, which the engine reports as -1.
		public static int graphicsPixelFillrate
		{
			get { return -1; }
		}

		public static int graphicsShaderLevel
		{
			get { return 0; }
		}

		public static bool supportsImageEffects
		{
			get { return false; }
		}
	}
}
