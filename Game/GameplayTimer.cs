/*
 * A serializable one-shot timer that runs while the elapsed time is below the duration. StartTimer
 * restarts it only once it has finished, and Update fires timerEndedEvent on the frame the time
 * crosses the duration.
 */
using UnityEngine;

[System.Serializable]
public class GameplayTimer
{
	[SerializeField] private float _timerDuration = 2.0f;
	
	/// <summary>
	/// This matches the default duration, so the timer starts out finished.
	/// </summary>
	private float _timerTime = 2.0f;
	
	
	public float TimerDuration
	{
		get { return _timerDuration; }
		set
		{
			if (!inTimer)
			{
				_timerTime = value;
			}
			_timerDuration = value;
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
		get { return _timerTime / _timerDuration; }
		set
		{
			_timerTime = value * _timerDuration;
			_timerTime = Mathf.Clamp(_timerTime, 0.0f, _timerDuration);
		}
	}
#region TimerEndedEvent
	
	public delegate void TimerEndedHandler();
	public event TimerEndedHandler timerEndedEvent;
		
	public bool inTimer
	{
		get { return InTimer(); }
		private set { }
	}
	
	/// <summary>
	/// Setting the time to zero restarts the timer, and setting it to the duration ends it.
	/// </summary>
	private bool InTimer()
	{
		return _timerTime < _timerDuration;
	}
	#endregion
	
	public void StartTimer()
	{
		if (!inTimer)
		{
			_timerTime = 0.0f;
		}
	}
	
	public void ResetTimer()
	{
		_timerTime = 0.0f;	
	}
	
	public void Update()
	{
		if (inTimer)
		{
			_timerTime += Time.deltaTime;
			// Checked after adding the delta, so the event fires once, on the crossing frame.
			if (!inTimer)
			{
				TimerEndedEvent();
			}
		}
	}
	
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
	
	public void Stop()
	{
		// Jumping to the end stops the timer without firing the event.
		_timerTime = TimerDuration;
	}
}
