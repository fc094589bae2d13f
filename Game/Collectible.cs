/*
 * Abstract Unity component base whose subclasses each define what collecting them does.
 */
using UnityEngine;

public abstract class Collectible : MonoBehaviour {

	public abstract void Collect();
	
}
