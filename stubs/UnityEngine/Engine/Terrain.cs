// Stand-in for the Unity engine's Terrain and TerrainData: a terrain placed by its transform samples the heights of its data (a heightmap scaled to `size`; flat until heights are set); nothing is drawn.
using System;

namespace UnityEngine
{
	public sealed class TerrainData : Object
	{
		private Vector3 m_Size = Vector3.zero;
		private int m_Resolution = 33;
		private float[,] m_Heights = new float[33, 33];

		public TerrainData()
		{
			name = string.Empty;
		}

		// Width (x), height (y) and length (z) of the terrain in world units.
		public Vector3 size
		{
			get { return m_Size; }
			set { m_Size = value; }
		}

		// Samples per side of the heightmap; changing it flattens the terrain.
		public int heightmapResolution
		{
			get { return m_Resolution; }
			set
			{
				m_Resolution = Math.Max(1, value);
				m_Heights = new float[m_Resolution, m_Resolution];
			}
		}

		// Heights in 0..1 of size.y, indexed [z, x], written from (xBase, yBase) on.
		public void SetHeights(int xBase, int yBase, float[,] heights)
		{
			if (heights == null)
			{
				throw new ArgumentNullException("heights");
			}
			for (int z = 0; z < heights.GetLength(0); z++)
			{
				for (int x = 0; x < heights.GetLength(1); x++)
				{
					int hz = yBase + z;
					int hx = xBase + x;
					if (hz < 0 || hx < 0 || hz >= m_Resolution || hx >= m_Resolution)
					{
						throw new ArgumentException("Heights are out of the heightmap's bounds");
					}
					m_Heights[hz, hx] = Math.Min(Math.Max(heights[z, x], 0f), 1f);
				}
			}
		}

		// The height in world units at (u, v) in 0..1 across the terrain, interpolated between samples.
		internal float InterpolatedHeight(float u, float v)
		{
			u = Math.Min(Math.Max(u, 0f), 1f);
			v = Math.Min(Math.Max(v, 0f), 1f);
			float fx = u * (m_Resolution - 1);
			float fz = v * (m_Resolution - 1);
			int x0 = (int)Math.Floor(fx);
			int z0 = (int)Math.Floor(fz);
			int x1 = Math.Min(x0 + 1, m_Resolution - 1);
			int z1 = Math.Min(z0 + 1, m_Resolution - 1);
			float tx = fx - x0;
			float tz = fz - z0;
			float near = m_Heights[z0, x0] + (m_Heights[z0, x1] - m_Heights[z0, x0]) * tx;
			float far = m_Heights[z1, x0] + (m_Heights[z1, x1] - m_Heights[z1, x0]) * tx;
			return (near + (far - near) * tz) * m_Size.y;
		}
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

		// The terrain's height under the world position, relative to the terrain's own position.
		public float SampleHeight(Vector3 worldPosition)
		{
			if (terrainData == null)
			{
				return 0f;
			}
			Vector3 local = worldPosition - transform.position;
			Vector3 size = terrainData.size;
			float u = size.x != 0f ? local.x / size.x : 0f;
			float v = size.z != 0f ? local.z / size.z : 0f;
			return terrainData.InterpolatedHeight(u, v);
		}
	}
}
