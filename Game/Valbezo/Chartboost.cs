/*
 * Singleton front for Chartboost interstitials. The driver is created only when the platform
 * bridge reports the Chartboost plugin enabled. Without a driver, every method logs an error and,
 * where a callback is given, completes it with false at once. Null locations are replaced with an
 * empty string before reaching the driver, so the driver never receives null.
 */
using UnityEngine;

namespace Valbezo {
public class Chartboost : IAdsInterstialProvider
{
    private ChartboostDriver _driver;
    private static Chartboost _instance = null;
    public static Chartboost Instance {
        get {
            if (_instance == null)
            {
                _instance = new Chartboost();
            }
            return _instance;
        }
    }

    /// <summary>
    /// Because this constructor is public it can also be called directly. Each call builds a new
    /// ChartboostAndroid, whose constructor adds another GameObject and re-points the manager's
    /// static driver field.
    /// </summary>
    public Chartboost()
    {
        if (PlatformBridge.Instance.IsPluginEnabled("com.valbezo.chartboost"))
        {
            _driver = new ChartboostAndroid();
        }

        if (_driver == null)
        {
            ValbezoDebug.LogError("[Chartboost] Chartboost is DISABLED.");
        }
    }
    
    public void Initialize()
    {
        if (_driver != null)
        {
            _driver.Initialize();
        }
        else
        {
            ValbezoDebug.LogError("[Chartboost] Chartboost driver not found!");
        }
    }
    
    /// <summary>
    /// Does nothing without a driver, and unlike the other methods it logs nothing.
    /// </summary>
    public void OnBackPressed()
    {
        if (_driver != null)
        {
            _driver.OnBackPressed();
        }
    }
    
    public bool IsInterstitialCached(string sLocation)
    {
        if(_driver != null)
        {
            if (sLocation == null) { sLocation = string.Empty; }
            return _driver.IsInterstitialCached(sLocation);
        }
        ValbezoDebug.LogError("[Chartboost] Chartboost driver not found!"); 
        // Without a driver, callers are told nothing is cached.
        return false;   
    }
    
    public void ShowInterstitial(string sLocation, System.Action<bool> completionAction)
    {
        if(_driver != null)
        {
            if (sLocation == null) { sLocation = string.Empty; }
            _driver.ShowInterstitial(sLocation, completionAction);
        }
        else
        {
            if (completionAction != null) { completionAction(false); }
            ValbezoDebug.LogError("[Chartboost] Chartboost driver not found!");
        }
    }
 
    public void CacheInterstitial(string sLocation, System.Action<bool> completionAction)
    {
        if(_driver != null)
        {
            if (sLocation == null) { sLocation = string.Empty; }
            _driver.CacheInterstitial(sLocation, completionAction);
        }
        else
        {
            if (completionAction != null) { completionAction(false); }
            ValbezoDebug.LogError("[Chartboost] Chartboost driver not found!");
        }
    }    
}

}
