/*
 * Merges several meshes into one, with SmartCombineMeshes as the entry point. Each
 * SmartCombineInstance supplies a source mesh, a matrix baked into its vertices, and a subMeshMap
 * routing its submeshes to target slots; AddCombinedMesh builds these from material slots. Vertex
 * streams are concatenated in array order, indices are shifted by each mesh's vertex offset, and
 * submeshes sharing a target slot merge when their topology matches. Optional passes pack each
 * mesh's uv2 into its own tile and weld vertices by distance before everything is written to the
 * mesh.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Valbezo
{
	public static class UnityMeshExtensions
	{
		// Internal class used to sort mesh submesh vertices indices
		private class SubMeshInfo
		{
			/// <summary>
			/// The -1 topology marks a slot created only to fill a gap before a higher index; the
			/// first submesh routed to it sets the real topology.
			/// </summary>
			public MeshTopology topology = (MeshTopology)(-1);
			public List<int> indices = new List<int>();
		}

		public struct SmartCombineInstance
		{
			public Mesh mesh;
			public Matrix4x4 transform;

			/// <summary>
			/// Created lazily by subMeshMap, so default-constructed instances such as array
			/// elements start with no map and fall back to source submesh indices.
			/// </summary>
			private Dictionary<int, int> _subMeshMap;

			public SmartCombineInstance(Mesh mesh, Matrix4x4 matrix)
			{
				this.mesh = mesh;
				this.transform = matrix;

				this._subMeshMap = null;
			}

			public Dictionary<int, int> subMeshMap
			{
				get
				{
					if(_subMeshMap == null)
					{
						_subMeshMap = new Dictionary<int, int>();
					}
					return _subMeshMap;
				}
			}

			/// <summary>
			/// Maps each source submesh to the same target index, so a mesh with 3 submeshes gets 0
			/// to 0, 1 to 1, 2 to 2; mesh must be set.
			/// </summary>
			public void DefaultSubMeshMap()
			{
				subMeshMap.Clear();
				for(int i = 0;i < mesh.subMeshCount;++i)
				{
					subMeshMap.Add(i, i);
				}
			}
		}

		
		/// <summary>
		/// Overwrites the target mesh's vertex data and submeshes with the merged result; an empty
		/// array leaves it with empty vertex arrays and zero submeshes.
		/// </summary>
		public static void SmartCombineMeshes(this Mesh mesh, SmartCombineInstance[] combine, bool separateUv2, bool weldVertices, float weldDistance)
		{
			// Calculate initial tiling
			int tileNum = Mathf.CeilToInt(Mathf.Sqrt(combine.Length));
			// Tiles form a square grid just large enough for every mesh: 5 meshes give ceil(sqrt
			// 5) = 3, so each tile spans 1/3 of uv2 space.
			float uvTile = 1.0f / tileNum;

			// Lists containing the result value of mesh vertex informations
			List<Vector3> vertices = new List<Vector3>();
			List<Vector3> normals = new List<Vector3>();
			List<Vector4> tangents = new List<Vector4>();
			List<Color> colors = new List<Color>();
			List<Vector2> uv = new List<Vector2>();
			List<Vector2> uv2 = new List<Vector2>();
			List<SubMeshInfo> subMeshes = new List<SubMeshInfo>();

			// For each meshfilter
			for(int i = 0;i < combine.Length;++i)
			{	
				// Start index of this mesh in the concatenated streams, used to shift its triangle
				// indices.
				int vertexOffset = vertices.Count;
				
				SmartCombineInstance ci = combine[i];
				Mesh instanceMesh = ci.mesh;
				Vector3[] instanceVertices = instanceMesh.vertices;
				Vector3[] instanceNormals = instanceMesh.normals;
				// Streams whose length doesn't match the vertex count are replaced with
				// zero-filled arrays so every stream stays as long as vertices; colors instead
				// default to white.
				if(instanceNormals.Length != instanceVertices.Length) instanceNormals = new Vector3[instanceVertices.Length];
				Vector4[] instanceTangents = instanceMesh.tangents;
				if(instanceTangents.Length != instanceVertices.Length) instanceTangents = new Vector4[instanceVertices.Length];
				Color[] instanceColors = instanceMesh.colors;
				if(instanceColors.Length != instanceVertices.Length)
				{
					instanceColors = new Color[instanceVertices.Length];
					for(int j = 0;j < instanceColors.Length;++j) instanceColors[j] = Color.white;
				}
				Vector2[] instanceUv = instanceMesh.uv;
				if(instanceUv.Length != instanceVertices.Length) instanceUv = new Vector2[instanceVertices.Length];
				Vector2[] instanceUv2 = instanceMesh.uv2;

				// If no uv2 found, then create a bad uv2 :)
				if(instanceUv2 == null || instanceUv2.Length != instanceVertices.Length)
				{
					Debug.LogWarning("[SmartCombineMeshes] " + "There is no uv2 on one mesh, defaulting to a nasty uvmapping. Please provide one for better result.");
					// Zero uv2 puts all of this mesh's lightmap coordinates at the corner of its
					// tile.
					instanceUv2 = new Vector2[instanceVertices.Length];
				}

				// Positions and tangent directions are transformed by the instance matrix, so the
				// combined mesh lives in the space that matrix maps into.
				Matrix4x4 matrix = ci.transform;
				Matrix4x4 normalMatrix = ci.transform.inverse.transpose;
				
				for(int j = 0;j < instanceVertices.Length;++j)
				{
					instanceVertices[j] = matrix.MultiplyPoint3x4(instanceVertices[j]);
					instanceNormals[j] = normalMatrix.MultiplyPoint3x4(instanceNormals[j]).normalized;
					Vector3 tDir = matrix.MultiplyVector(instanceTangents[j]).normalized;
					// Tangent w is kept as is since it carries handedness, not direction.
					instanceTangents[j] = new Vector4(tDir.x, tDir.y, tDir.z, instanceTangents[j].w);
					
					// Mesh i takes column i % tileNum and row i / tileNum; with 3 tiles, mesh 4
					// gets offset (1/3, 1/3) and its uv2 scaled by 1/3.
					if(separateUv2)
					{
						// From 0 to 1 we position the lightmap and not the whole lightmap is used per se.
						instanceUv2[j] = new Vector2((i % tileNum) * uvTile, (i / tileNum) * uvTile) + instanceUv2[j] * uvTile;
					}
				}
				
				// Appending in array order keeps stream positions aligned with vertexOffset.
				vertices.AddRange(instanceVertices);
				normals.AddRange(instanceNormals);
				tangents.AddRange(instanceTangents);
				colors.AddRange(instanceColors);
				uv.AddRange(instanceUv);
				uv2.AddRange(instanceUv2);

				// For each mesh submesh indices
				for(int j = 0;j < ci.mesh.subMeshCount; ++j)
				{
					// Get submesh indices & submesh topology
					int[] indices = instanceMesh.GetIndices(j);
					
					// change indices
					for(int k = 0;k < indices.Length;++k)
					{
						indices[k] += vertexOffset;
					}
					// Find subMeshIndex from subMeshMap or default to j
					int subMeshIndex = ci.subMeshMap.ContainsKey(j) ? ci.subMeshMap[j] : j;

					// A negative mapping would index outside subMeshes, so it is replaced by the
					// source index.
					if(subMeshIndex < 0)
					{
						Debug.LogError("[SmartCombineMeshes] Negative submesh map value! defaulting to mesh submesh index.");
						subMeshIndex = j;
					}

					// Get current index topology
					MeshTopology topology = instanceMesh.GetTopology(j);

					// Add new submesh if needed
					if(subMeshIndex >= subMeshes.Count || (int)subMeshes[subMeshIndex].topology == -1)
					{
						// Pads subMeshes up to the requested index with unclaimed slots; routing
						// to slot 4 when only 2 exist adds slots 2, 3 and 4.
						for(int k = subMeshes.Count;k <= subMeshIndex;++k)
						{
							subMeshes.Add(new SubMeshInfo());
						}
						subMeshes[subMeshIndex].topology = topology;
					}
					
					// Don't create submesh with different topology
					if(subMeshes[subMeshIndex].topology != topology)
					{
						// Index lists of different topologies can't share one submesh, so the
						// conflicting submesh's indices are dropped while its vertices stay in the
						// streams.
						Debug.LogError("[SmartCombineMeshes] Submesh at index " + j + " of mesh at index " + i + " has a different topology ( " + topology + " ) than a previous mesh's submesh at the same index ( " + subMeshes[subMeshIndex].topology + " ). Ignoring this submesh!");
						continue;
					}

					// Add submesh indices to the right subMesh
					subMeshes[subMeshIndex].indices.AddRange(indices);
				}
			}

			// Weld vertices if needed
			if(weldVertices)
			{
				// Comparing squared magnitudes against the squared distance avoids a square root
				// per pair; every vertex is compared with every other, so cost grows with the
				// square of the vertex count.
				float weldDistSqrt = weldDistance * weldDistance;
				for(int vIndex = 0;vIndex < vertices.Count;++vIndex)
				{
					Vector3 v = vertices[vIndex];
					Vector3 nAvg = Vector3.zero;
					Vector3 vAvg = Vector3.zero;
					Vector4 tAvg = Vector4.zero;
					Vector4 cAvg = Vector4.zero;
					List<int> nIndices = new List<int>();

					// The current vertex always matches itself at distance zero, so nIndices is
					// never empty and avgCount is at least 1.
					for(int i = 0;i < vertices.Count;++i)
					{
						if((v - vertices[i]).sqrMagnitude <= weldDistSqrt)
						{
							nIndices.Add(i);
							vAvg += vertices[i];
							nAvg += normals[i];
							tAvg += tangents[i];
							cAvg += colors[i].RGBA();
						}
					}

					float avgCount = (float)nIndices.Count;

					Vector3 avgVertice = vAvg / avgCount;
					Vector3 avgNormal = (nAvg / avgCount).normalized;
					Vector3 avgTangent = ((Vector3)(tAvg / avgCount)).normalized;
					Color avgColor = (cAvg / avgCount).ToColor();

					// Matched vertices get the same values but stay separate entries, so vertex
					// count and indices are unchanged; because values are overwritten in place,
					// later vertices compare against already averaged positions.
					foreach(int index in nIndices)
					{
						vertices[index] = avgVertice;
						colors[index] = avgColor;
						normals[index] = avgNormal;
						tangents[index] = new Vector4(avgTangent.x, avgTangent.y, avgTangent.z, tangents[index].w);
					}
				}
			}

			// Assign mesh vertex values
			mesh.vertices = vertices.ToArray();
			mesh.normals = normals.ToArray();
			mesh.tangents = tangents.ToArray();
			mesh.colors = colors.ToArray();
			mesh.uv = uv.ToArray();
			mesh.uv2 = uv2.ToArray();

			// Update Mesh submesh count & assign indices
			mesh.subMeshCount = subMeshes.Count;
			// Slots are filled after subMeshCount is set, so slot i of subMeshes becomes submesh i
			// of the mesh.
			for(int i = 0;i < subMeshes.Count;++i)
			{
				mesh.SetIndices(subMeshes[i].indices.ToArray(), subMeshes[i].topology, i);
			}
		}
	}
}
