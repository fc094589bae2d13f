// Stand-in for the Unity engine's Mesh and MeshTopology: a mesh keeps its vertex data and its sub-meshes' indices (arrays are handed out as copies, as the engine does); nothing is uploaded or drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	// A caller marks a topology not yet known as -1, so no value is -1.
	public enum MeshTopology
	{
		Triangles
	}

	public sealed class Mesh : Object
	{
		private class SubMesh
		{
			public int[] indices = new int[0];
			public MeshTopology topology = MeshTopology.Triangles;
		}

		private Vector3[] m_Vertices = new Vector3[0];
		private Vector3[] m_Normals = new Vector3[0];
		private Vector4[] m_Tangents = new Vector4[0];
		private Vector2[] m_Uv = new Vector2[0];
		private Vector2[] m_Uv2 = new Vector2[0];
		private Color[] m_Colors = new Color[0];
		private List<SubMesh> m_SubMeshes = new List<SubMesh>();

		public Mesh()
		{
			name = string.Empty;
		}

		public Vector3[] vertices
		{
			get { return (Vector3[])m_Vertices.Clone(); }
			set { m_Vertices = Copy(value); }
		}

		public Vector3[] normals
		{
			get { return (Vector3[])m_Normals.Clone(); }
			set { m_Normals = Copy(value); }
		}

		public Vector4[] tangents
		{
			get { return (Vector4[])m_Tangents.Clone(); }
			set { m_Tangents = Copy(value); }
		}

		public Vector2[] uv
		{
			get { return (Vector2[])m_Uv.Clone(); }
			set { m_Uv = Copy(value); }
		}

		public Vector2[] uv2
		{
			get { return (Vector2[])m_Uv2.Clone(); }
			set { m_Uv2 = Copy(value); }
		}

		public Color[] colors
		{
			get { return (Color[])m_Colors.Clone(); }
			set { m_Colors = Copy(value); }
		}

		// The triangles of every triangle sub-mesh, one after the other; setting them leaves one sub-mesh.
		public int[] triangles
		{
			get
			{
				List<int> all = new List<int>();
				foreach (SubMesh subMesh in m_SubMeshes)
				{
					if (subMesh.topology == MeshTopology.Triangles)
					{
						all.AddRange(subMesh.indices);
					}
				}
				return all.ToArray();
			}
			set
			{
				m_SubMeshes.Clear();
				SubMesh subMesh = new SubMesh();
				subMesh.indices = Copy(value);
				m_SubMeshes.Add(subMesh);
			}
		}

		public int subMeshCount
		{
			get { return m_SubMeshes.Count; }
			set
			{
				if (value < 0)
				{
					value = 0;
				}
				while (m_SubMeshes.Count > value)
				{
					m_SubMeshes.RemoveAt(m_SubMeshes.Count - 1);
				}
				while (m_SubMeshes.Count < value)
				{
					m_SubMeshes.Add(new SubMesh());
				}
			}
		}

		public void SetIndices(int[] indices, MeshTopology topology, int submesh)
		{
			if (submesh < 0 || submesh >= m_SubMeshes.Count)
			{
				Debug.LogError("SetIndices: no submesh " + submesh);
				return;
			}
			m_SubMeshes[submesh].indices = Copy(indices);
			m_SubMeshes[submesh].topology = topology;
		}

		public int[] GetIndices(int submesh)
		{
			if (submesh < 0 || submesh >= m_SubMeshes.Count)
			{
				Debug.LogError("GetIndices: no submesh " + submesh);
				return new int[0];
			}
			return (int[])m_SubMeshes[submesh].indices.Clone();
		}

		public MeshTopology GetTopology(int submesh)
		{
			if (submesh < 0 || submesh >= m_SubMeshes.Count)
			{
				Debug.LogError("GetTopology: no submesh " + submesh);
				return MeshTopology.Triangles;
			}
			return m_SubMeshes[submesh].topology;
		}

		// Makes this mesh hold the same data as `source` (used by MeshFilter.mesh and SkinnedMeshRenderer.BakeMesh).
		internal void CopyFrom(Mesh source)
		{
			m_Vertices = (Vector3[])source.m_Vertices.Clone();
			m_Normals = (Vector3[])source.m_Normals.Clone();
			m_Tangents = (Vector4[])source.m_Tangents.Clone();
			m_Uv = (Vector2[])source.m_Uv.Clone();
			m_Uv2 = (Vector2[])source.m_Uv2.Clone();
			m_Colors = (Color[])source.m_Colors.Clone();
			m_SubMeshes = new List<SubMesh>();
			foreach (SubMesh subMesh in source.m_SubMeshes)
			{
				SubMesh copy = new SubMesh();
				copy.indices = (int[])subMesh.indices.Clone();
				copy.topology = subMesh.topology;
				m_SubMeshes.Add(copy);
			}
		}

		internal void ClearData()
		{
			m_Vertices = new Vector3[0];
			m_Normals = new Vector3[0];
			m_Tangents = new Vector4[0];
			m_Uv = new Vector2[0];
			m_Uv2 = new Vector2[0];
			m_Colors = new Color[0];
			m_SubMeshes.Clear();
		}

		private static T[] Copy<T>(T[] values)
		{
			return values != null ? (T[])values.Clone() : new T[0];
		}
	}
}
