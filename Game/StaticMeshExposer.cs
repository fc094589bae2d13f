/*
 * Exposes a mesh set in the Inspector through IMeshExposer's OriginalMesh.
 */
using UnityEngine;

public class StaticMeshExposer : MonoBehaviour, IMeshExposer
{
	
	public Mesh originalMesh;

	public Mesh OriginalMesh { get { return originalMesh; } }
}
