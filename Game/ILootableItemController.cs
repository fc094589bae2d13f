/*
 * Declares the two operations every loot item must provide: being dropped and being clicked.
 */
using UnityEngine;

public abstract class ILootableItemController : MonoBehaviour
{
	public abstract void StartDropping(Vector3 startPosition, Vector3 endPosition, float duration, float gravity);

	public abstract void OnItemClicked();
}
