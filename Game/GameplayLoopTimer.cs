/*
 * A serializable repeating timer: once started, Update adds Time.deltaTime, and each time the
 * elapsed time reaches the duration it fires timerEndedEvent and wraps around. Stop halts it and
 * clears the time.
 */
using UnityEngine;

[System.Serializable]
public class GameplayLoopTimer
{
	#region Private properties
	
	protected bool _timerOn = false;
	[SerializeField] protected float _timerDuration = 2.0f;
	protected float _timerTime = 2.0f;
	
	#endregion
	
	#region Public properties
	public float TimerDuration
	{
		get { return _timerDuration; }
		// When the timer is not running, the elapsed time is set to the new duration.
		set
		{
			_timerDuration = value;
			if (!inTimer)
			{
				_timerTime = value;
			}
		}
	}
	
	public float timerTime
	{
		get { return _timerTime; }
		set 
		{
			_timerTime = value;
			_timerTime = Mathf.Clamp(_timerTime, 0.0f, _timerDuration);
		}
	}
	public float timerRatio
	{
		// A time of 0.5 with a duration of 2 gives a ratio of 0.25.
		get { return _timerTime / _timerDuration; }
		set
		{
			_timerTime = value * _timerDuration;
			_timerTime = Mathf.Clamp(_timerTime, 0.0f, _timerDuration);
		}
	}
	
	public bool inTimer
	{
		get { return InTimer(); }
		private set { }
	}
	#endregion
	public delegate void TimerEndedHandler();
	public event TimerEndedHandler timerEndedEvent;
	
	private void TimerEndedEvent()
	{
		if (timerEndedEvent != null)
		{
			timerEndedEvent();
		}	
	}
	
	public void Init()
	{
		_timerTime = TimerDuration;
	}
	
	public void StartTimer()
	{
		// A timer that is already running keeps its elapsed time.
		if (!inTimer)
		{
			_timerTime = 0.0f;
		}
		_timerOn = true;
	}
	
	public void Update()
	{
		if (inTimer)
		{
			_timerTime += Time.deltaTime;
			if (_timerTime >= _timerDuration)
			{
				// Subtracting keeps the overshoot: with a duration of 2, a time of 2.1 becomes
				// 0.1. The event fires at most once per Update.
				_timerTime -= _timerDuration;
				TimerEndedEvent();
			}
		}
	}
	
	public void ResetTimer()
	{
		_timerTime = 0.0f;	
	}
	
	public void Stop()
	{
		ResetTimer();
		_timerOn = false;
	}
	
	private bool InTimer()
	{
		return _timerOn;
	}
}
