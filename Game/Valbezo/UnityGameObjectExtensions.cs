/*
 * Gives a GameObject a new MeshFilter and MeshRenderer that draw one mesh merged from the given
 * filters. Each source renderer's materials are pooled into a shared list without duplicates, and
 * each source submesh is routed to its material's slot, so submeshes using the same material
 * merge. SmartCombineMeshes then builds the mesh with separate uv2 tiles.
 */
using UnityEngine;

namespace Valbezo
{
	public static class UnityGameObjectExtensions
	{
		public static void AddCombinedMesh(this GameObject go, bool disableFoundMeshRenderer, bool weldVertices, float weldDistance, params MeshFilter[] meshFilters)
		{
			// Returns without changes if either component already exists.
			if (go.GetComponent<MeshFilter>() != null || go.GetComponent<MeshRenderer>() != null)
			{
				return;
			}

			MeshFilter meshFilter = go.AddComponent<MeshFilter>();
			MeshRenderer meshRenderer = go.AddComponent<MeshRenderer>();
			UnityMeshExtensions.SmartCombineInstance[] combineInstances = new UnityMeshExtensions.SmartCombineInstance[meshFilters.Length];
			System.Collections.Generic.List<Material> materials = new System.Collections.Generic.List<Material>();

			for (int i = 0; i < meshFilters.Length; ++i)
			{
				// Each filter's localToWorldMatrix is baked in, so combined vertices are in world
				// space.
				combineInstances[i].transform = meshFilters[i].transform.localToWorldMatrix;
				combineInstances[i].mesh = meshFilters[i].sharedMesh;
				MeshRenderer renderer = meshFilters[i].GetComponent<MeshRenderer>();
				if (renderer != null)
				{
					Material[] rendererMaterials = renderer.sharedMaterials;
					for (int iMaterial = 0; iMaterial < rendererMaterials.Length; ++iMaterial)
					{
						// Example: A uses Stone and Wood, B uses Wood; Stone gets slot 0, Wood
						// slot 1, and B's submesh 0 maps to 1.
						if (materials.Contains(rendererMaterials[iMaterial]))
						{
							combineInstances[i].subMeshMap[iMaterial] = materials.FindIndex(material => material == rendererMaterials[iMaterial]);
						}
						else
						{
							materials.Add(rendererMaterials[iMaterial]);
							combineInstances[i].subMeshMap[iMaterial] = materials.Count - 1;
						}

						if (disableFoundMeshRenderer)
						{
							renderer.enabled = false;
						}
					}
				}
				else
				{
					// Without a renderer the map stays empty, so SmartCombineMeshes uses the
					// source submesh indices.
					Debug.LogWarning("[AddCombinedMesh] No renderer on MeshFilter " + meshFilters[i].name + ", it will be assigned materials according to its basics submeshes indices.");
				}
			}

			// Mesh combination
			Mesh mesh = new Mesh();
			mesh.SmartCombineMeshes(combineInstances, true, weldVertices, weldDistance);

			// Mesh assignation
			meshFilter.sharedMesh = mesh;
			meshRenderer.sharedMaterials = materials.ToArray();
		}
	}
}
