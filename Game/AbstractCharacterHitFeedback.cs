/*
 * Abstract base requiring subclasses to implement Hit and Stop.
 */
using UnityEngine;

public abstract class AbstractCharacterHitFeedback : MonoBehaviour
{
	public abstract void Hit();
	public abstract void Stop();
}
