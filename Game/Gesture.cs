/*
 * Base for swipe gestures: Init must run before _deck is used, GestureFailure sets the failed flag
 * and raises the static OnGestureFailure event, Reset clears the flag, and positions come from the
 * cursor in screen space.
 */
using UnityEngine;

public abstract class Gesture : MonoBehaviour
{
	[SerializeField] protected PowerController.EPowerType LinkedPowerType;
    protected DeckManager _deck;
    private InGameCursor _cursor = InGameCursor.Instance;
	public static System.Action OnGestureFailure;
	protected void Init()
	{
        _deck = CavemenSingleton.DeckManager;
	}
	protected void GestureFailure()
	{
		IsGestureFailed = true;
		if (OnGestureFailure != null)
			OnGestureFailure();
	}
	protected virtual void Reset()
	{
		IsGestureFailed = false;
	}
	protected bool IsGestureFailed { get; private set; }

    protected Vector2 GetCurrentGesturePosition()
    {
        return _cursor.ScreenSpacePosition;
    }
}
