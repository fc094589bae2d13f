/*
 * Rewarded-offer provider for the Burstly Java plugin. It creates ValbezoBurstlyAndroidManager on
 * a persistent GameObject, links the manager's static driver field to itself, and forwards show,
 * coin-check and spend requests over JNI. Show requests and coin checks each leave a callback in a
 * static field of the manager. The show callback completes when the manager receives its come-back
 * message, and the coin callback completes when a coin or error message arrives. Availability and
 * caching are answered locally, without calling the plugin.
 */
using UnityEngine;
using System;
using Valbezo;

namespace Valbezo {
public class BurstlyAndroid : IAdsOfferProvider {
    private static readonly string _gameObjectName = "ValbezoBurstlyAndroidManager";
    private AndroidJavaObject _javaInstance;
    private GameObject _gameObject;

    public BurstlyAndroid()
    {
        _gameObject = new GameObject(_gameObjectName);
        using (AndroidJavaClass pluginClass = new AndroidJavaClass("com.valbezo.burstly.BurstlyPlugin"))
        {
            _javaInstance = pluginClass.CallStatic<AndroidJavaObject>("instance");
        }
        
        _gameObject.AddComponent<ValbezoBurstlyAndroidManager>();
        GameObject.DontDestroyOnLoad(_gameObject);
        // The manager puts this reference into every OfferData it builds.
        ValbezoBurstlyAndroidManager._driver = this;
    }
    
    public void Initialize()
    {
        if (_javaInstance != null)
        {
            _javaInstance.Call("initialize");
        }
    }
    
    #region Offer
    
    public bool IsOfferAvailable()
    {
        // True whenever the plugin is there, because the plugin is never asked.
        return _javaInstance != null; // Cannot know
    }
    
    public void CacheOffer(Action<bool> completionAction)
    {
        // Do nothing, not needed
        if (completionAction != null)
        {
            // Completes synchronously with true, because nothing is prepared in advance.
            completionAction(true);
        }
    }
    
    public ERewardedAdsType GetFeatures()
    {
        return ERewardedAdsType.E_REWARDED_ADS_TYPE_WALL;
    }
    
    /**
    * Add a listener to show the offerwall, it should return true if succeeded to show the offerwall
    * 
    * Example of use : 
    *      Valbezo.Ads.instance.ShowOfferwall((success) => {
    *          if (!success)
    *          {
    *              // Do your things on ShowOfferwall fail
    *          }
    *      });
    */
    public void ShowOfferwall(Action<bool> completionAction)
    {
        if (_javaInstance != null)
        {
            ValbezoDebug.Log("[Burstly] JNI call ShowOfferwall");
            // ShowOfferwall and ShowOffer share this one slot, so whichever is called last
            // receives the result.
            ValbezoBurstlyAndroidManager._callbackToCheckCoins = completionAction;
            _javaInstance.Call("showOfferwall");
        }
    }
    
    public void ShowOffer(Action<bool> completionAction)
    {
        if (_javaInstance != null)
        {
            ValbezoDebug.Log("[Burstly] JNI call ShowOffer");
            ValbezoBurstlyAndroidManager._callbackToCheckCoins = completionAction;
            _javaInstance.Call("showOffer");
        }
    }
    
    /**
    * To be called when the offerwall is closed
    * This will check the offerwall for any new points and add them to your balance
    * 
    * Example of use : 
    *      Valbezo.Ads.instance.CheckOfferwallCoins ((offer) => {
    *          // New coins are : offer.points / offer.SDKName [, offer.errorMessage]
    *      });
    */
    public void CheckOfferwallCoins(Action<OfferData> completionAction)
    {
        // With no plugin instance the callback is neither stored nor invoked, so a caller waiting
        // on it gets no answer.
        if (_javaInstance != null)
        {
            ValbezoDebug.Log("[Burstly] JNI call CheckOfferwallCoins");
            ValbezoBurstlyAndroidManager._currentOfferwallCoinsReceived = completionAction;
            _javaInstance.Call("checkOfferwallCoins");
        }
    }
    
    public void SpendCoins(string context, int amount)
    {
        if (_javaInstance != null)
        {
            ValbezoDebug.Log("[Burstly] JNI call SpendCoins");
            // The values are joined into one string: context "shop" with amount 50 becomes
            // "shop/50".
            var contextAndAmount = context + "/" + amount;
            _javaInstance.Call("spendCoins", contextAndAmount);
        }
    }
    #endregion
}

}
