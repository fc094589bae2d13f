/*
 * Android driver for the Chartboost plugin. It obtains the Java singleton only when running on
 * Android, then always creates the persistent manager GameObject and registers itself as the
 * manager's driver. ShowInterstitial and CacheInterstitial store their callbacks on the manager
 * before calling Java, and the manager completes them with true only for a "success" status.
 * _isShowingInterstitial prevents overlapping shows: it is set when a show starts, and the manager
 * clears it when a show result arrives or the activity resumes.
 */
using UnityEngine;
using System;
using Valbezo;

namespace Valbezo {
public class ChartboostAndroid : ChartboostDriver {
    private static string _gameObjectName = "ValbezoChartboostAndroidManager";
    private AndroidJavaObject _chartboostPlugin;
    private GameObject _gameObject;
    /// <summary>
    /// This class only sets the flag; ValbezoChartboostAndroidManager resets it, which is why it
    /// is public.
    /// </summary>
    public bool _isShowingInterstitial = false;
    
    public ChartboostAndroid ()
    {
        // Outside Android the plugin stays null, so every call falls into the failure branches and
        // callbacks receive false.
        if (Application.platform == RuntimePlatform.Android) 
        {
            using(var pluginClass = new AndroidJavaClass("com.valbezo.chartboost.ChartboostPlugin"))
            {
                _chartboostPlugin = pluginClass.CallStatic<AndroidJavaObject>("instance");
            }
            if (_chartboostPlugin == null)
            {
                ValbezoDebug.LogError("[Chartboost] Android driver is instantiated but could not find Java class com.valbezo.chartboost.ChartboostPlugin.");
            }
        }

        _gameObject = new GameObject(_gameObjectName);
        _gameObject.AddComponent<ValbezoChartboostAndroidManager>();
        GameObject.DontDestroyOnLoad(_gameObject);
        ValbezoChartboostAndroidManager._driver = this;
    }
    
    /**
     * Initialize the driver, to call early in the code
     */
    public void Initialize()
    {
        if (_chartboostPlugin != null)
        {
            _chartboostPlugin.Call("initialize");        
        }
	}
    
    /*
     * Called when back is pressed, let chartboost knows about it to update its cache
     */
    public void OnBackPressed()
    {
        if (_chartboostPlugin != null)
        {
            ValbezoDebug.Log("[Chartboost] JNI call OnBackPressed");
            _chartboostPlugin.Call("onBackPressed");        
        }
    }
	
    public void ShowInterstitial(string sLocation, Action<bool> completionAction)
    {
        ValbezoChartboostAndroidManager._callbackShowInterstitial = completionAction;
        if (_chartboostPlugin != null)
        {
            if (_isShowingInterstitial)
            {
                // A second show while one is running is refused at once with false, and nothing is
                // sent to the plugin.
                ValbezoDebug.LogWarning("[Chartboost] Already displaying an interstitial! Aborting");    
                if (completionAction != null) { completionAction(false); }
            }
            else
            {
                ValbezoDebug.Log("[Chartboost] JNI call ShowInterstitial");
                // Stays true until the manager clears it. If neither a result nor a resume message
                // arrives, every later show is refused.
                _isShowingInterstitial = true;
                _chartboostPlugin.Call("showInterstitial", sLocation);        
            }
        }
        else
        {
            ValbezoDebug.LogError("[Chartboost] Android driver is instantiated but could not find Java class com.valbezo.chartboost.ChartboostPlugin.");
            if (completionAction != null) { completionAction(false); }
        }
    }
    
    public bool IsInterstitialCached(string sLocation)
    {
        ValbezoDebug.Log("[Chartboost] IsInterstitialCached");
        if (_chartboostPlugin != null)
        {
            ValbezoDebug.Log("[Chartboost] JNI call IsInterstitialCached");
            return _chartboostPlugin.Call<bool>("isInterstitialCached", sLocation);
        }
        // Without a plugin, callers are told nothing is cached.
        return false;
    }
    
    /*
    * Cache an interstitial for use at a later time.
    */
    public void CacheInterstitial(string sLocation, Action<bool> completionAction)
    {
        // Stored even when the plugin is missing; in that case the callback is invoked right away
        // with false.
        ValbezoChartboostAndroidManager._callbackCacheInterstitial = completionAction;
        
        if (_chartboostPlugin != null)
        { 
            ValbezoDebug.Log("[Chartboost] JNI call CacheInterstitial");
            _chartboostPlugin.Call("cacheInterstitial", sLocation);        
        }
        else
        {
            ValbezoDebug.LogError("[Chartboost] Android driver is instantiated but could not find Java class com.valbezo.chartboost.ChartboostPlugin.");
            if (completionAction != null) { completionAction(false); }
        }
    }
}	

}
