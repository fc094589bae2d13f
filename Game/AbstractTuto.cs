/*
 * Abstract tutorial contract: initialise, start with an end callback, react to popup closing.
 */
using UnityEngine;

public abstract class AbstractTuto : MonoBehaviour
{
	public delegate void TutoEnded(AbstractTuto tuto);

	public abstract void Init();
	public abstract void StartTuto(TutoEnded callback);
	public abstract void PopupClosed();
}
