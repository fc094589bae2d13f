/*
 * Menu stage whose enter and leave run through MenuTransitionManager. The remaining work happens
 * in a callback once the transition completes: buttons are re-enabled, or the object is hidden.
 * Subclasses hook those moments through the AfterTransition methods.
 */
using UnityEngine;

/// <summary>
/// A base for most menu. 
/// 
/// On entering,
/// - the game object is activated
/// - transition in is done,
/// - buttons in the game object (collider) are activated
/// 
/// On leaving,
/// - the transition out is done
/// - buttons are deactivated
/// - the game object is deactivated
/// </summary>
public class MenuStage : AbstractStage
{
	protected override void OnEnterStage()
	{
		NGUITools.SetActive(gameObject, true);
		
		// Buttons stay disabled until the enter transition ends, so clicks during the animation
		// have no effect.
		EnableButtons(false);

		Transit(true, ReallyEnter);
	}

	protected override void OnLeaveStage()
	{
		EnableButtons(false);

		Transit(false, ReallyLeave);
	}

	private void ReallyLeave()
	{
		NGUITools.SetActive(gameObject, false);
		OnLeaveStageAfterTransition();
	}

	private void ReallyEnter()
	{
		EnableButtons(true);		
		OnEnterStageAfterTransition();
	}

	protected virtual void OnEnterStageAfterTransition()
	{		
	}

	protected virtual void OnLeaveStageAfterTransition()
	{		
	}

	private void Transit(bool enter, System.Action callback)
	{
		MenuTransitionManager.Instance.Transit(enter, gameObject, callback);
	}

	private void EnableButtons(bool enable)
	{
		Collider[] colliders = gameObject.GetComponentsInChildren<Collider>();

		foreach (Collider collider in colliders)
		{
			UIButton uiButton = collider.GetComponent<UIButton>();
			if (uiButton != null)
			{
				uiButton.isEnabled = enable;
			}
			else
			{
				// Colliders without a UIButton are switched directly, so every clickable collider
				// in the hierarchy is blocked during transitions.
				collider.enabled = enable;
			}
		}
	}
}
