// Stand-in for the Unity engine's LayerMask: a 32-bit layer mask, and the table of layer names.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public struct LayerMask
	{
		private int m_Mask;

		public int value { get { return m_Mask; } set { m_Mask = value; } }

		public static implicit operator int(LayerMask mask) { return mask.m_Mask; }

		public static implicit operator LayerMask(int intVal)
		{
			LayerMask mask = new LayerMask();
			mask.m_Mask = intVal;
			return mask;
		}

		// The engine's built-in layers; the project's own layers (its tag manager settings, not shipped here)
		// take the free user slots 8..31 in the order their names are first asked for.
		private static readonly string[] s_Names = CreateNames();
		private static readonly object s_Lock = new object();

		private static string[] CreateNames()
		{
			string[] names = new string[32];
			names[0] = "Default";
			names[1] = "TransparentFX";
			names[2] = "Ignore Raycast";
			names[4] = "Water";
			names[5] = "UI";
			return names;
		}

		// The layer index of the named layer, or -1 when the name is empty or no slot is left.
		public static int NameToLayer(string layerName)
		{
			if (string.IsNullOrEmpty(layerName))
			{
				return -1;
			}
			lock (s_Lock)
			{
				for (int i = 0; i < s_Names.Length; i++)
				{
					if (s_Names[i] == layerName)
					{
						return i;
					}
				}
				for (int i = 8; i < s_Names.Length; i++)
				{
					if (s_Names[i] == null)
					{
						s_Names[i] = layerName;
						return i;
					}
				}
			}
			return -1;
		}
	}
}
