// Stand-in for the Unity engine's LayerMask: the table of layer names.

namespace UnityEngine
{
	public struct LayerMask
	{
		// The project's layers (its tag manager settings, not shipped here) take the slots after 0, where every object starts,
		// in the order their names are first asked for; callers shift 1 by a layer into an int mask, so there are 32 slots.
		private static readonly string[] _names = new string[32];
		private static readonly object _lock = new object();

		// The layer index of the named layer, or -1 when the name is empty or no slot is left.
		public static int NameToLayer(string layerName)
		{
			if (string.IsNullOrEmpty(layerName))
			{
				return -1;
			}
			lock (_lock)
			{
				for (int i = 1; i < _names.Length; i++)
				{
					if (_names[i] == null)
					{
						_names[i] = layerName;
					}
					if (_names[i] == layerName)
					{
						return i;
					}
				}
			}
			return -1;
		}
	}
}
