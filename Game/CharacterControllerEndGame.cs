/*
 * End-of-game controller that Character switches to when the wave manager reports the mission
 * finished. It listens to the continue events only while enabled, and each enable resets its delay
 * timer. Its Update can return control to the controller that was active before, whose type
 * Character stores in TypeOfPreviousController.
 */
using UnityEngine;


public class CharacterControllerEndGame : AbstractCharacterController
{
	private System.Type _typeOfPreviousController;
    
	private bool _inRandomDelay = false;
	private float _randomDelayTimeAccu = 0.0f;
	private float _randomDelayTime = 5.0f;

	private string _currentAnimationName = string.Empty;
    
	public System.Type TypeOfPreviousController { get { return _typeOfPreviousController; } set { _typeOfPreviousController = value; } }

	public bool victory = false;

	private void OnEnable()
	{
		WaveManager.ContinueHasBeenUsedEvent += ContinueHasBeenUsed;
		WaveManager.ContinueHasBeenUsedAndFreezeDelayHavePassedEvent += ContinueHasBeenUsedAndFreezeDelayHavePassedEvent;
		_inRandomDelay = false;
		_randomDelayTimeAccu = 0.0f;
	}
	private void OnDisable()
	{
		WaveManager.ContinueHasBeenUsedEvent -= ContinueHasBeenUsed;
		WaveManager.ContinueHasBeenUsedAndFreezeDelayHavePassedEvent -= ContinueHasBeenUsedAndFreezeDelayHavePassedEvent;
	}
	
	private void Update()
	{
		if (InGameScene.Paused)
			return;
		// Time accumulates only in unpaused frames. With the 5 s default at 60 frames per second,
		// about 300 frames pass before the timer resets and the previous controller type is set
		// again.
		if (_inRandomDelay)
		{
			_randomDelayTimeAccu += Time.deltaTime;
			if (_randomDelayTimeAccu >= _randomDelayTime)
			{
				_inRandomDelay = false;
				_randomDelayTimeAccu = 0.0f;
				Character.controller.SetNextController(TypeOfPreviousController);
			}
		}

	}
	
	private void ContinueHasBeenUsed()
	{
		
	}
	
	private void ContinueHasBeenUsedAndFreezeDelayHavePassedEvent()
	{
		
	}
	public override void SpecificOnPause() {}
	public override void SpecificOnResume() {}
}
