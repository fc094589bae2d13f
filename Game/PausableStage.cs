/*
 * Stage with a pause flag. Pause and Resume flip the flag, run the OnPause or OnResume hook and
 * then fire the matching event, while a repeated call only logs an error. Entering or leaving
 * clears the flag without running a hook or firing an event.
 */
using UnityEngine;

public abstract class PausableStage : AbstractStage
{
	//
	// events
	//
	
	public event System.Action onPauseEvent;
	public event System.Action onResumeEvent;

	public bool Paused
	{
		get
		{
			return _paused;
		}
		set
		{
			// Setting Paused to its current value still goes through Pause or Resume, so it logs
			// the already-paused or already-resumed error.
			if (value)
			{
				Pause();
			}
			else
			{
				Resume();
			}
		}
	}

	public void Pause()
	{
		if (!_paused)
		{
			_paused = true;
			OnPause();
			if (onPauseEvent != null)
			{
				onPauseEvent();
			}
			return;
		}
		
		ValbezoDebug.LogError("[PausableStage] Already paused!");
	}
	
	public void Resume()
	{
		if (_paused)
		{
			_paused = false;
			OnResume();
			if (onResumeEvent != null)
			{
				onResumeEvent();
			}
			return;
		}
		
		ValbezoDebug.LogError("[PausableStage] Already resumed!");
	}
	
	protected virtual void OnPause()
	{
	}
	
	protected virtual void OnResume()
	{
	}
	
	protected override void OnEnterStage()
	{
		_paused = false;
	}
	
	protected override void OnLeaveStage()
	{
		_paused = false;
	}

	private bool _paused = false;
}
