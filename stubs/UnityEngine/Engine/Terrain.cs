// Stand-in for the Unity engine's Terrain and TerrainData: no heightmap is ever loaded here, so a terrain is flat at its own height; nothing is drawn.
namespace UnityEngine
{
	public sealed class TerrainData : Object
	{
		// Width (x), height (y) and length (z) of the terrain in world units.
		public Vector3 size { get; set; }
	}

	public sealed class Terrain : Behaviour
	{
		public TerrainData terrainData { get; set; }

		// The first enabled terrain of an active object, or null when there is none.
		public static Terrain activeTerrain
		{
			get
			{
				foreach (Object found in Object.FindObjectsOfType(typeof(Terrain)))
				{
					Terrain terrain = found as Terrain;
					if (terrain != null && terrain.enabled && terrain.gameObject.activeInHierarchy)
					{
						return terrain;
					}
				}
				return null;
			}
		}

		// The terrain's height under the world position, relative to the terrain's own position: flat.
		public float SampleHeight(Vector3 worldPosition)
		{
			return 0f;
		}
	}
}
