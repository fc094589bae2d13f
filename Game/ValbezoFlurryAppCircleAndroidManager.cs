/*
 * Receives cache and show results for the offer plugin on the GameObject that
 * FlurryAppCircleAndroid creates, and passes them to the one-shot static actions that driver
 * stored. Only the exact status "success" maps to true, and each action is cleared after one call
 * so a repeated message is ignored.
 */
using UnityEngine;
using System;

/// <summary>
/// Manager for the reusable code on android (mainly callbacks handling)
/// </summary>
public class ValbezoFlurryAppCircleAndroidManager : MonoBehaviour {
	
	public static Valbezo.FlurryAppCircleAndroid _driver;	// used to handle errors
	
	
	public static System.Action<bool> _callbackCacheOffer;
	public void OnCacheOffer(string status)
	{
		if( _callbackCacheOffer != null )
		{
			bool result = status=="success";
			_callbackCacheOffer(result);
			_callbackCacheOffer = null;
		}
	}

	public static System.Action<bool> _callbackShowOffer;
	public void OnShowOffer(string status)
	{
		if( _callbackShowOffer != null )
		{
			bool result = status=="success";
			_callbackShowOffer(result);
			_callbackShowOffer = null;
		}
	}
}
