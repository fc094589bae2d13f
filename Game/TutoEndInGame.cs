/*
 * Final tutorial step: after its popup it lets waves run for _tutorialDuration seconds of unpaused
 * time, then stops new waves and waits until no enemies remain. Update drives the timer while in
 * InTimer. StopWave either ends the step at once or switches to WaitCharacters and waits for the
 * wave manager's notAnyoneLeft event.
 */
using UnityEngine;

public class TutoEndInGame : AbstractTuto
{
	/// <summary>
	/// Disable keeps Update idle, InTimer counts time, and WaitCharacters waits for the last
	/// enemies to go.
	/// </summary>
	private enum EndFightState
	{
		Disable,
		InTimer,
		WaitCharacters,
	}

	private AbstractTuto.TutoEnded _endCallback;

	[SerializeField]
	private float 				_tutorialDuration = 0.0f;

	private EndFightState 		_currentState = EndFightState.Disable;
	private float 				_timer = -1.0f;

	public override void Init()
	{
		
	}
	public override void StartTuto(AbstractTuto.TutoEnded callback)
	{
		_endCallback = callback;
		
		_timer = 0.0f;

		CavemenSingleton.TutorielPopupManager.ShowPopupTuto("21-EndTutoInGame", PopupClosed);
		CavemenSingleton.InGameFlow.StartTuto();
		CavemenSingleton.WaveManagerInstance.WaveManagerRunning = true;
		CavemenSingleton.WaveManagerInstance.WaveManagerUpdateWave = true;
		CavemenSingleton.HUDInGameController.ContinueEnabled = false;

		_currentState = EndFightState.InTimer;
	}

	private void Update()
	{
		if(CavemenSingleton.InGameFlow.Paused || _currentState == EndFightState.Disable)
			return;

		if(_currentState == EndFightState.InTimer)
		{
			_timer += Time.deltaTime;
			// Strictly greater, so a duration of 0 ends on the first unpaused frame with a nonzero
			// deltaTime.
			if(_timer > _tutorialDuration)
			{
				StopWave();
			}
		}
	}

	private void StopWave()
	{
		CavemenSingleton.WaveManagerInstance.WaveManagerUpdateWave = false;

		if(CavemenSingleton.WaveManagerInstance.ActiveEnnemies.Count == 0)
		{
			EndTuto();
		}

		else
		{
			// Leaving InTimer keeps Update from calling StopWave again on every frame.
			_currentState = EndFightState.WaitCharacters;
			CavemenSingleton.WaveManagerInstance.notAnyoneLeft += NotAnyoneLeft;
		}
	}

	private void NotAnyoneLeft(Wave sender)
	{
		EndTuto();
	}

	public override void PopupClosed()
	{
		CavemenSingleton.InGameFlow.StopTuto();
	}

	private void EndTuto()
	{
		_currentState = EndFightState.Disable;
		// Removing a handler that was never added is a no-op, so this also holds on the path that
		// ends without waiting.
		CavemenSingleton.WaveManagerInstance.notAnyoneLeft -= NotAnyoneLeft;
				
		CavemenSingleton.TutorielPopupManager.PopupHasBeenDisplayed();
		CavemenSingleton.WaveManagerInstance.HandleVictoryOrGameOverDebug(false);

		CavemenSingleton.Hut.takesDamage = true;
		
		if(_endCallback != null)
		{
			_endCallback(this);
		}
	}

}
