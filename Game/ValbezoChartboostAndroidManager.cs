/*
 * Receives Chartboost plugin messages, clears the driver's showing flag, and completes the pending
 * show or cache callback once.
 */
using UnityEngine;
using System;

public class ValbezoChartboostAndroidManager : MonoBehaviour {
	
	public static Action<bool>          _callbackShowInterstitial;
    public static Action<bool>          _callbackCacheInterstitial;
    public static Valbezo.ChartboostAndroid     _driver;

    /// <summary>
    /// Clearing the flag on resume lets a later ShowInterstitial go ahead even when no show result
    /// ever arrived.
    /// </summary>
    private void OnActivityResume(string status)
    {
        _driver._isShowingInterstitial = false;
    }
	
	private void OnShowInterstitial(string status)
	{
        // The flag is cleared before the callback runs, so the callback itself can start another
        // interstitial without being refused.
        _driver._isShowingInterstitial = false;
		ValbezoDebug.Log("[Ads] CharboostAndroid.OnShowInterstitial returned: " + status);
        if (_callbackShowInterstitial != null)
        {
            bool success = (status == "success");
            Action<bool> callback = _callbackShowInterstitial;
            _callbackShowInterstitial = null;
            callback(success);
        }
	}
    
    private void OnCacheInterstitial(string status)
	{
		ValbezoDebug.Log("[Ads] CharboostAndroid.OnCacheInterstitial returned: " + status);
        if (_callbackCacheInterstitial != null)
        {
            bool success = (status == "success");
            Action<bool> callback = _callbackCacheInterstitial;
            _callbackCacheInterstitial = null;
            callback(success);
        }
	}
}
