/*
 * Runs countdown timers and a recurring time event on frame time multiplied by a time factor. The
 * factor is read once from a build configuration variable in Start. The timer list is static, so
 * StartTimer, StopTimer and ResetTimer can be called without an instance, but timers only advance
 * inside an active instance's Update.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ValbezoTimer
{
	public float Counter;
	public float InitialLength;
	public Action<ValbezoTimer> CallBack;
}


public class ValbezoGlobalTimeManager : MonoBehaviour {

	private static float _fTimeFactor = 1.0f;
	public  static float TimeFactor { get { return _fTimeFactor; } }
	
	
	private float _nTimerCount;
	[SerializeField]
	private int _nTimeEventDelay = 10;
	public static event Action<int> OnTimeElapsed;
	
	
	private static List<ValbezoTimer> _TimerList = new List<ValbezoTimer>();
	
	private bool CanAddTime()
	{
		return true;
	}
	
	private void Start()
	{
		_nTimerCount = 0;
		
		string	timeFactor = BuildConfigVariables.Instance.GetVariable("com.valbezo.game.debug.timeFactor");
       
		if ( timeFactor != null && timeFactor != string.Empty )
		{
			// The value is parsed with the invariant culture, so a dot is the decimal separator
			// whatever the device locale.
			_fTimeFactor = float.Parse( timeFactor, System.Globalization.CultureInfo.InvariantCulture ); 
		}
		
	}
	
	private void Update()
	{
		
		if ( CanAddTime() )
		{
			float dt =  Time.deltaTime * _fTimeFactor ;
			_nTimerCount +=  dt;
			// With a delay of 10, a count of 10.02 fires the event with 10 and keeps 0.02. The
			// comparison is strict, so exactly 10 waits for the next frame.
			if(_nTimerCount > _nTimeEventDelay )
			{
				if(OnTimeElapsed != null)	
				{
					OnTimeElapsed( _nTimeEventDelay );
				}
				_nTimerCount-= _nTimeEventDelay;
			}
			
			
			// Iterating a copy lets callbacks start or stop timers. The Contains check skips
			// timers that an earlier callback in the same pass removed, and timers added during
			// the pass first tick on the next frame.
			foreach(ValbezoTimer timer in _TimerList.ToArray())
			{
				if(!_TimerList.Contains(timer)) continue;
				timer.Counter -= dt;
				if(timer.Counter <= 0)
				{
					if(timer.CallBack!=null)
                    {
						timer.CallBack(timer);
                    }
					// The timer is removed after its callback, so a fired timer never repeats.
					_TimerList.Remove(timer);
				}
			}
		}
		
	}
	
	public static ValbezoTimer StartTimer(int Length,Action<ValbezoTimer> callback)
	{
		ValbezoTimer timer = new ValbezoTimer();
		timer.Counter = Length;
		timer.CallBack = callback;
		timer.InitialLength = Length;
		_TimerList.Add(timer);
		return timer;
	}
	
	public static void StopTimer(ValbezoTimer timertoStop)
	{
		
		foreach(ValbezoTimer timer in _TimerList)
		{
			if(timer == timertoStop )
			{
				// Returning right after the removal keeps the foreach from continuing over the
				// modified list.
				_TimerList.Remove(timer);
				return;
			}
			
		}
		
		ValbezoDebug.LogWarning("[TimeManager] StopTimer,  timer not found !");
		
	}
	
	public static void ResetTimer(ValbezoTimer timertoStop){
        
		foreach(ValbezoTimer timer in _TimerList)
		{
			if(timer == timertoStop )
			{
				// A counter of zero drops to or below zero on the next Update, so the callback
				// fires on that frame.
				timer.Counter = 0;
				return;
			}
			
		}
		ValbezoDebug.LogWarning("[TimeManager] ResetTimer,  timer not found !");
		
	}
	
}
