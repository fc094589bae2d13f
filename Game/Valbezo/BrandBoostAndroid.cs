/*
 * Wraps the BrandBoost Java plugin for showing one offer and asking whether an offer is available.
 * The constructor fetches the plugin singleton and creates a persistent GameObject for
 * ValbezoBrandBoostAndroidManager. It sets no driver reference on the manager, because that
 * manager keeps only the offer-ended callback. ShowAndCheckOffer stores its callback on the
 * manager, which invokes it once with the item string when the offer ends.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Valbezo {

public class BrandBoostAndroid 
{
    private static string _gameObjectName = "ValbezoBrandBoostAndroidManager";
    private AndroidJavaObject _javaInstance;
    private GameObject _gameObject;
    public List<string> _rewards = new List<string>();

    public BrandBoostAndroid()
    {
        using (AndroidJavaClass pluginClass = new AndroidJavaClass("com.valbezo.brandboost.BrandBoostPlugin"))
        {
            _javaInstance = pluginClass.CallStatic<AndroidJavaObject>("instance");
        }

        _gameObject = new GameObject(_gameObjectName);
        _gameObject.AddComponent<ValbezoBrandBoostAndroidManager>();
        GameObject.DontDestroyOnLoad(_gameObject);
    }

    public void Initialize()
    {
        if (_javaInstance != null)
        {
            _javaInstance.Call("initialize");
        }
    }
    
    #region Offer
    /**
     * Add a listener to show and check the offer at once
     * In fact, this will create a new activity and wait until this activity is dispatched for points
     * 
     * Example of use : 
     *      Valbezo.Ads.instance.ShowAndCheckOffer((item) => {
     *          // User Has been reward with a status
     *      });
     * @param completionActionOnOfferEnded Called with the selected item when the offer has ended
     */
    public void ShowAndCheckOffer (System.Action<string> completionActionOnOfferEnded)
    {
        if (_javaInstance != null)
        {
            ValbezoDebug.Log("[BrandBoost] JNI call ShowOffer");
            // With no plugin instance this branch is skipped, and the callback is neither stored
            // nor invoked.
            ValbezoBrandBoostAndroidManager._callbackOfferEnded = completionActionOnOfferEnded;
            _javaInstance.Call("showOffer");
        }
    }
    #endregion
    
    public bool IsOfferAvailable()
    {
        if (_javaInstance != null)
        {
            ValbezoDebug.Log("[BrandBoost] JNI call IsOfferAvailable");
            return _javaInstance.Call<bool> ("isOfferAvailable");
        }
        // Without a plugin instance this reports false, as the Applifier driver does
        // in the same case.
        return false;
    }
}
}
