using UnityEngine;

/// <summary>
/// HUD display of a PassiveController.
/// </summary>
public class HUDPassiveControllerView : MonoBehaviour
{
	/// <summary>
	/// Passive Feedback.
	/// </summary>
	[SerializeField]
	private SimpleFx _passiveFeedback;
	
	private bool _isSlowPassive = false;
	private PassiveCardController _currentController;
	
	/// <summary>
	/// Setter for the controller.
	/// </summary>
	/// <param name='controller'>
	/// Controller.
	/// </param>
	public void SetController(PassiveCardController controller)
	{
		UnRegisteredSlow();
		
		_currentController = controller;
		
		if (controller is PassiveSlowController)
		{
			PassiveSlowController passiveSlowController = controller as PassiveSlowController;
			if (_passiveFeedback != null)
			{
				_passiveFeedback.Loop = false;
			}
			InternalDeactivatePassiveFB();
			_isSlowPassive = true;
			
			if (passiveSlowController != null)
			{
				passiveSlowController.OnSlow += OnSlow;	
			}
		}
		else
		{
			if (_passiveFeedback != null)
			{
				_passiveFeedback.Loop = true;
			}
			InternalActivatePassiveFB();
			_isSlowPassive = false;
		}
	}
	
	/// <summary>
	/// Raises the slow event.
	/// </summary>
	public void OnSlow()
	{
		if (_isSlowPassive &&
			_passiveFeedback != null)
		{
			_passiveFeedback.StopFx();
			_passiveFeedback.StartFx();
		}
	}
	
	/// <summary>
	/// Activates the passive FB.
	/// </summary>
	private void InternalActivatePassiveFB()
	{
		if (_passiveFeedback != null &&
		    !_passiveFeedback.Playing)
		{
			_passiveFeedback.StartFx();
		}
	}
	
	/// <summary>
	/// Internal the deactivate passive FB.
	/// </summary>
	private void InternalDeactivatePassiveFB()
	{
		if (_passiveFeedback != null &&
		    _passiveFeedback.Playing)
		{
			_passiveFeedback.StopFx();
			_passiveFeedback.StopImmediate();
		}
	}
	
	private void OnDestroy()
	{
		InternalDeactivatePassiveFB();
		UnRegisteredSlow();
	}
	
	private void UnRegisteredSlow()
	{
		if (_isSlowPassive)
		{
			PassiveSlowController passiveSlowController = _currentController as PassiveSlowController;
			if (passiveSlowController != null)
			{
				passiveSlowController.OnSlow -= OnSlow;
			}
		}
	}
}
