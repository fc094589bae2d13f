/*
 * Receives interstitial cache and show results from the native plugin and passes them to the
 * one-shot static actions stored by MillenialMediaAndroid; only the exact status "success" maps to
 * true.
 */
using UnityEngine;
using System;

public class ValbezoMillenialMediaAndroidManager : MonoBehaviour {
	
	public static System.Action<bool>  _callbackShowInterstitial;
	public static System.Action<bool>  _callbackCacheInterstitial;
	
	public static Valbezo.MillenialMediaAndroid _driver;
	
	/// <summary>
	/// Private, yet still callable by name through Unity's messaging; the callback is cleared after
	/// one use.
	/// </summary>
	private void OnShowInterstitial(string status)
	{
		ValbezoDebug.Log("[Ads] MillenialMedia.OnShowInterstitial returned: " + status);
		if( _callbackShowInterstitial != null )
		{
			bool result = status=="success";
			System.Action<bool> callback = _callbackShowInterstitial;
			_callbackShowInterstitial = null;
			callback(result);
		}
	}

	private void OnCacheInterstitial(string status)
	{
		ValbezoDebug.Log("[Ads] MillenialMedia.OnCacheInterstitial returned: " + status);
		if( _callbackCacheInterstitial != null )
		{
			bool result = status=="success";
			System.Action<bool> callback = _callbackCacheInterstitial;
			_callbackCacheInterstitial = null;
			callback(result);
		}
	}
}
