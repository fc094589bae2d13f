/*
 * Rewarded-offer provider backed by the Applifier Java plugin. The constructor fetches the plugin
 * instance, sets up ValbezoApplifierAndroidManager on a persistent GameObject, and points the
 * manager's static driver field here so that coin results can name this provider. ShowOffer and
 * CheckOfferwallCoins store their callback in the manager's static slots before calling Java, and
 * the manager clears each slot after a single invocation. When the plugin instance is missing,
 * these methods answer at once with a failure result instead of leaving the caller waiting.
 */
using UnityEngine;
using System;
using Valbezo;

namespace Valbezo {
public class ApplifierAndroid : IAdsOfferProvider 
{
    private static string _gameObjectName = "ValbezoApplifierAndroidManager";
    private AndroidJavaObject _javaInstance;
    private GameObject _gameObject;
    
    public ApplifierAndroid()
    {
        using (AndroidJavaClass pluginClass = new AndroidJavaClass("com.valbezo.applifier.ApplifierPlugin"))
        {
            _javaInstance = pluginClass.CallStatic<AndroidJavaObject>("instance");
        }

        _gameObject = new GameObject(_gameObjectName);
        _gameObject.AddComponent<ValbezoApplifierAndroidManager>();
        GameObject.DontDestroyOnLoad(_gameObject);
        // The manager puts this reference into each OfferData it builds, so constructing a second
        // instance changes which driver later results are attributed to.
        ValbezoApplifierAndroidManager._driver = this;
    }

    public void Initialize()
    {
        if (_javaInstance != null)
        {
            _javaInstance.Call("initialize");
        }
    }  

    #region Offer
    
    public void ShowOfferwall(Action<bool> completionAction) // Not implemented
    {
        ValbezoDebug.Log("[Applifier][ShowOfferwall] Not implemented");
        if (completionAction != null)
        {
            // Answers false synchronously, because this provider offers single offers and has no
            // offerwall.
            completionAction(false);
        }
    }
    
    public void CheckOfferwallCoins(Action<OfferData> completionAction)
    {
        ValbezoDebug.Log("[Applifier][CheckOfferwallCoins]");
        if (_javaInstance != null)
        {
            ValbezoDebug.Log("[Applifier] JNI call CheckOfferwallCoins");
            ValbezoApplifierAndroidManager._currentOfferwallCoinsReceived = completionAction;
            _javaInstance.Call("checkOfferwallCoins");
        }
        else
        {
            if (completionAction != null)
            {
                // Zero points plus an error text, so callers can tell a missing plugin apart from
                // an empty balance.
                completionAction(new OfferData(0, "not initialized", this, string.Empty));
            }
        }
    }
    
    public void ShowOffer(Action<bool> completionAction)
    {
        ValbezoDebug.Log("[Applifier][ShowOffer]");
        if (_javaInstance != null)
        {
            ValbezoDebug.Log("[Applifier] JNI call ShowOffer");
            // Overwrites any callback still waiting from an earlier ShowOffer.
            ValbezoApplifierAndroidManager._callbackShowOffer = completionAction;
            _javaInstance.Call("showOffer");
        }
        else
        {
            if (completionAction != null)
            {
                completionAction(false);
            }
        }
    }
    
    public bool IsOfferAvailable()
    {
        if (_javaInstance != null)
        {
            ValbezoDebug.Log("[Applifier] JNI call IsOfferAvailable");
            return _javaInstance.Call<bool>("isOfferAvailable");
        }
        // Reports false when there is no plugin instance to ask.
        return false;
    }
    
    public void CacheOffer(Action<bool> completionAction)
    {
        ValbezoDebug.LogWarning("[Applifier][CacheOffer] Not needed yet");
        // Do nothing, not needed
        if (completionAction != null)
        {
            completionAction(true);
        }
    }
    
    public ERewardedAdsType GetFeatures()
    {
        // Reports offer-video rewards, which callers can tell apart from the wall type that the
        // other offer providers report.
        return ERewardedAdsType.E_REWARDED_ADS_TYPE_OFFER_VIDEO;
    }
    
    public void SpendCoins(string context, int amount)
    {
        ValbezoDebug.LogWarning("[Applifier][SpendCoins]");
        if (_javaInstance != null)
        {
            ValbezoDebug.Log("[Applifier] JNI call SpendCoins");
            _javaInstance.Call("spendCoins", string.Empty);
        }
    }
 
    #endregion
}

}
