// Stand-in for the Unity engine's Mesh and MeshTopology: a mesh keeps its vertex data and its sub-meshes' indices (arrays are handed out as copies, as the engine does); nothing is uploaded or drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	// A caller marks a topology not yet known as -1, so no value is -1.
	public enum MeshTopology
	{
		/// <summary>
		/// Only Triangles exists in this stub, while Unity's MeshTopology also has Quads, Lines,
		/// LineStrip and Points.
		/// </summary>
		Triangles
	}

	public sealed class Mesh : Object
	{
		private class SubMesh
		{
			public int[] indices = new int[0];
			public MeshTopology topology = MeshTopology.Triangles;
		}

		private Vector3[] _vertices = new Vector3[0];
		private Vector3[] _normals = new Vector3[0];
		private Vector4[] _tangents = new Vector4[0];
		private Vector2[] _uv = new Vector2[0];
		private Vector2[] _uv2 = new Vector2[0];
		private Color[] _colors = new Color[0];
		private List<SubMesh> _subMeshes = new List<SubMesh>();

		public Mesh()
		{
			name = string.Empty;
		}

		public Vector3[] vertices
		{
			get { return (Vector3[])_vertices.Clone(); }
			set { _vertices = Copy(value); }
		}

		public Vector3[] normals
		{
			get { return (Vector3[])_normals.Clone(); }
			set { _normals = Copy(value); }
		}

		public Vector4[] tangents
		{
			get { return (Vector4[])_tangents.Clone(); }
			set { _tangents = Copy(value); }
		}

		public Vector2[] uv
		{
			get { return (Vector2[])_uv.Clone(); }
			set { _uv = Copy(value); }
		}

		public Vector2[] uv2
		{
			get { return (Vector2[])_uv2.Clone(); }
			set { _uv2 = Copy(value); }
		}

		public Color[] colors
		{
			get { return (Color[])_colors.Clone(); }
			set { _colors = Copy(value); }
		}

		// The triangles of every triangle sub-mesh, one after the other; setting them leaves one sub-mesh.
		public int[] triangles
		{
			get
			{
				List<int> all = new List<int>();
				foreach (SubMesh subMesh in _subMeshes)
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
				// Any index array is stored as given here, unlike Unity, which rejects a triangle
				// list whose length is not a multiple of three or whose indices point past the
				// vertex array.
				_subMeshes.Clear();
				SubMesh subMesh = new SubMesh();
				subMesh.indices = Copy(value);
				_subMeshes.Add(subMesh);
			}
		}

		public int subMeshCount
		{
			get { return _subMeshes.Count; }
			set
			{
				if (value < 0)
				{
					value = 0;
				}
				while (_subMeshes.Count > value)
				{
					_subMeshes.RemoveAt(_subMeshes.Count - 1);
				}
				while (_subMeshes.Count < value)
				{
					_subMeshes.Add(new SubMesh());
				}
			}
		}

		public void SetIndices(int[] indices, MeshTopology topology, int submesh)
		{
			if (submesh < 0 || submesh >= _subMeshes.Count)
			{
				Debug.LogError("SetIndices: no submesh " + submesh);
				return;
			}
			// SetIndices here also stores the indices unchecked against the vertex count, unlike
			// Unity, which reports out-of-range indices.
			_subMeshes[submesh].indices = Copy(indices);
			_subMeshes[submesh].topology = topology;
		}

		public int[] GetIndices(int submesh)
		{
			if (submesh < 0 || submesh >= _subMeshes.Count)
			{
				Debug.LogError("GetIndices: no submesh " + submesh);
				return new int[0];
			}
			return (int[])_subMeshes[submesh].indices.Clone();
		}

		public MeshTopology GetTopology(int submesh)
		{
			if (submesh < 0 || submesh >= _subMeshes.Count)
			{
				Debug.LogError("GetTopology: no submesh " + submesh);
				return MeshTopology.Triangles;
			}
			return _subMeshes[submesh].topology;
		}

		// Makes this mesh hold the same data as `source` (used by MeshFilter.mesh and SkinnedMeshRenderer.BakeMesh).
		internal void CopyFrom(Mesh source)
		{
			_vertices = (Vector3[])source._vertices.Clone();
			_normals = (Vector3[])source._normals.Clone();
			_tangents = (Vector4[])source._tangents.Clone();
			_uv = (Vector2[])source._uv.Clone();
			_uv2 = (Vector2[])source._uv2.Clone();
			_colors = (Color[])source._colors.Clone();
			_subMeshes = new List<SubMesh>();
			foreach (SubMesh subMesh in source._subMeshes)
			{
				SubMesh copy = new SubMesh();
				copy.indices = (int[])subMesh.indices.Clone();
				copy.topology = subMesh.topology;
				_subMeshes.Add(copy);
			}
		}

		internal void ClearData()
		{
			_vertices = new Vector3[0];
			_normals = new Vector3[0];
			_tangents = new Vector4[0];
			_uv = new Vector2[0];
			_uv2 = new Vector2[0];
			_colors = new Color[0];
			_subMeshes.Clear();
		}

		private static T[] Copy<T>(T[] values)
		{
			return values != null ? (T[])values.Clone() : new T[0];
		}
	}
}
