using UnityEngine;

namespace Start
{
	/// <summary>The first scenes' root objects, created as the engine's scenes would hold them.</summary>
	public static class Scenes
	{
		public static void Boot()
		{
		}
	}
}
