/*
 * Contract exposing a Mesh through a read-only OriginalMesh property.
 */
using UnityEngine;

public interface IMeshExposer
{
	Mesh OriginalMesh { get; } 
}
