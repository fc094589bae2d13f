/*
 * Shows a list of UI panels one after another, two seconds each, then invokes the callback given
 * to StartSplash. StartSplash activates the first panel; Update accumulates time and calls
 * NextSplash, which hides the previous panel and shows the next, and after the last panel hides it
 * and reports completion. Registers itself on CavemenSingleton while alive.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SplashScreenController : MonoBehaviour 
{
	[SerializeField]
	private List<UIPanel> _splashScreenList;
	
	private float _splashScreenDuration = 2;

	private bool _started = false;
	private int _currentSplashIndex;

	private float _splashScreenTimer = 0;

	private Action EndSplashScreenCallback;

	private void FireEndSplashScreen()
	{
		if(EndSplashScreenCallback != null)
		{
			EndSplashScreenCallback();
		}
	}

	/// <summary>
	/// Returns true once the index passes the end; can also be called to skip ahead, with the timer
	/// carrying on.
	/// </summary>
	public bool NextSplash()
	{
		++_currentSplashIndex;
		//In case there are no more splash Screen to display
		if(_currentSplashIndex >= _splashScreenList.Count)
		{
			InternalStopSplashScreen();
			return true;
		}
		
		InternatSetSplashScreen(_currentSplashIndex);

		Debug.Log("Next Splash");
		
		return false;
	}

	public void StartSplash(Action endSplashScreenCallback)
	{
		_currentSplashIndex = 0;
		_started = true;

		_splashScreenTimer = 0;
		EndSplashScreenCallback = endSplashScreenCallback;

		InternatSetSplashScreen( 0 );
	}

	private void InternatSetSplashScreen(int splashIndex)
	{
		if(splashIndex > 0 && _splashScreenList[splashIndex - 1] != null)
		{
			NavigationManager.SetActiveState(_splashScreenList[splashIndex - 1].transform, false);
		}

		if(_splashScreenList[splashIndex] != null)
		{
			NavigationManager.SetActiveState(_splashScreenList[splashIndex].transform, true);
		}
	}

	private void InternalStopSplashScreen()
	{	
		if(_splashScreenList[_splashScreenList.Count - 1] != null)
		{
			NavigationManager.SetActiveState(_splashScreenList[_splashScreenList.Count - 1].transform, false);
		}
	}

	private void Awake()
	{
		CavemenSingleton.SplashScreenController = this;
	}

	private void OnDestroy()
	{
		CavemenSingleton.SplashScreenController = null;
	}

	private void Update()
	{
		if(_started)
		{
			_splashScreenTimer += Time.deltaTime;

			if(_splashScreenTimer > _splashScreenDuration)
			{
				bool finished = NextSplash();
				// Subtracting rather than zeroing keeps each frame's overshoot, so panel lengths
				// do not drift.
				_splashScreenTimer -= _splashScreenDuration;

				if(finished)
				{
					FireEndSplashScreen();
					_started = false;
				}
			}
			
		}
	}
}
