// Stand-in for the Unity engine's Caching: the cache of downloaded asset bundles (nothing is ever cached here).
using System;

namespace UnityEngine
{
	public static class Caching
	{
		// Empties the cache: there is nothing in it, so that always succeeds.
		public static bool CleanCache()
		{
			return true;
		}
	}
}
