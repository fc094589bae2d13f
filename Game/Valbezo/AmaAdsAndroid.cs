/*
 * Adapts the ad plugin's Java singleton to the game's interstitial, banner and rewarded-offer
 * interfaces. The constructor fetches the plugin instance, then builds a persistent GameObject
 * that holds ValbezoAmaAdsAndroidManager and points that manager's static driver field back at
 * this object. Asynchronous requests store the caller's completion callback in a static field on
 * the manager before the JNI call, so results arrive later through the manager rather than as
 * return values. When the plugin instance is null every call is skipped, and no callback is stored
 * or invoked. Banner heights and availability answers come back synchronously.
 */
using UnityEngine;
using System;

namespace Valbezo {
public class AmaAdsAndroid : IAdsInterstialProvider, IAdsBannerProvider, IAdsOfferProvider 
{
    /// <summary>
    /// Unity's messaging from native code finds a receiver by GameObject name, so this string has
    /// to match the name the plugin sends its results to.
    /// </summary>
    private static string _gameObjectName = "ValbezoAmaAdsAndroidManager";
    private AndroidJavaObject _javaInstance;
    private GameObject _gameObject;
    
    public AmaAdsAndroid()
    {
        using (var pluginClass = new AndroidJavaClass("com.valbezo.ads.AdsPlugin"))
        {
            _javaInstance = pluginClass.CallStatic<AndroidJavaObject>("instance");
        }

        _gameObject = new GameObject(_gameObjectName);
        _gameObject.AddComponent<ValbezoAmaAdsAndroidManager>();
        // Kept across scene loads so the manager and its static callbacks outlive a scene change
        // while an ad or offerwall is open.
        GameObject.DontDestroyOnLoad(_gameObject);
        // Each construction re-points this static field, so the most recently built instance is
        // the one the manager refers to.
        ValbezoAmaAdsAndroidManager._driver = this;
    }

    public void Initialize()
    {
        // Does nothing when the plugin lookup in the constructor returned null.
        if (_javaInstance != null)
        {
            _javaInstance.Call("initialize");
        }
    }  
  
    #region Interstitial

    /**
     * Cache an interstitial.
     * @param sLocation Location of the interstitial (currently useless for ama ads)
     * @param completionAction The routine to call when cache is over, return true if interstitial is cached
     */
    public void CacheInterstitial(string sLocation, Action<bool> completionAction)
    {
        // (sLocation == 'menu' (first load), sLocation == 'level_xxx' ...)
        if (_javaInstance != null)
        {
            // Stored before the JNI call, and there is only one slot: a second CacheInterstitial
            // before the first completes replaces the waiting callback, so only the latest one can
            // be invoked.
            ValbezoAmaAdsAndroidManager._callbackCacheInterstitial = completionAction;
            ValbezoDebug.Log("[AmaAds] JNI call CacheInterstitial");
            _javaInstance.Call("cacheInterstitial", new object[] {sLocation} );
        }
    }
    
    /**
    * Tells you if an interstitial has been cached, and thus can be displayed directly with a call to ShowInterstitial, without having apps load delay
    * @param sLocation Location of the interstitial (no use for Ama Ads)
    * @returns If interstitial has been cached
    */
    public bool IsInterstitialCached(string sLocation)
    {
        // Always reports true without asking the plugin, so callers go straight to
        // ShowInterstitial without waiting for a cache step.
        return true;
    }
    
    
    /**
     * Show an interstitial
     * @param sLocation Location of the interstitial (no use for Ama Ads)
     * @param completionAction The routine to call when the interstitial is over
     */
    public void ShowInterstitial(string sLocation, Action<bool> completionAction)
    {
        if (_javaInstance != null)
        {
            // Follows the same single-slot rule as caching: the next show request overwrites a
            // callback that is still waiting.
            ValbezoAmaAdsAndroidManager._callbackShowInterstitial = completionAction;
            ValbezoDebug.Log("[AmaAds] JNI call ShowInterstitial");
            _javaInstance.Call("showInterstitial", new object[] {sLocation} );
        }
    }
    #endregion
    

    #region Banners
    
    public void ShowBanner(string sLocation)
    {
        if (_javaInstance != null)
        {
            ValbezoDebug.Log("[AmaAds] JNI call ShowBanner");
            _javaInstance.Call("showBanner", new object[] {sLocation});
        }
    }
    
    public void HideBanner()
    {
        if (_javaInstance != null)
        {
            ValbezoDebug.Log("[AmaAds] JNI call HideBanner");
            _javaInstance.Call("hideBanner", new object[] { });
        }
    }
    
    public int GetBannerAdsHeightInPixels()
    {
        if (_javaInstance != null)
        {
            ValbezoDebug.Log("[AmaAds] JNI call GetBannerAdsHeightInPixels");
            return _javaInstance.Call<int>("getBannerAdsHeightInPixels");
        }
        // Without a plugin the height is 0, so layout code that uses it reserves no space for a
        // banner.
        return 0;
    }
    
    public float GetBannerAdsHeightInRatio()
    {
        if (_javaInstance != null)
        {
            ValbezoDebug.Log("[AmaAds] JNI call GetBannerAdsHeightInRatio");
            return _javaInstance.Call<float>("getBannerAdsHeightInRatio");
        }
        // Without a plugin the ratio is 0.0f, matching the pixel height above.
        return 0.0f;
    }
    
    #endregion
    
    #region Offer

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
    /// <summary>
    /// <para> Add a listener to show the offerwall, it should return true if succeeded to show the offerwall. </para>
    /// <para> Example of use : </para>
    /// <para> Valbezo.Ads.instance.ShowOfferwall((success) => { </para>
    /// <para>     if (!success) </para>
    /// <para>     { </para>
    /// <para>         // Do your things on ShowOfferwall fail </para>
    /// <para>     } </para>
    /// <para> }); </para>
    /// </summary>
    public void ShowOfferwall(Action<bool> completionAction)
    {
        if (_javaInstance != null)
        {
            ValbezoDebug.Log("[AmaAds] JNI call ShowOfferwall");
            // The offerwall's completion waits in the manager's coin-check slot, not in either
            // interstitial slot.
            ValbezoAmaAdsAndroidManager._callbackToCheckCoins = completionAction;
            _javaInstance.Call("showOfferwall");
        }
    }
    
    public void ShowOffer(Action<bool> completionAction)
    {
        // Delegates to the offerwall, since this provider has no separate single-offer flow.
        ShowOfferwall(completionAction);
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
    /// <summary>
    /// <para> To be called when the offerwall is closed </para>
    /// <para> This will check the offerwall for any new points and add them to your balance. </para>
    /// <para> Example of use : </para>
    /// <para> Valbezo.Ads.instance.CheckOfferwallCoins ((offer) => { </para>
    /// <para>     // New coins are : offer.points / offer.SDKName [, offer.errorMessage] </para>
    /// <para> }); </para>
    /// </summary>
    public void CheckOfferwallCoins(Action<OfferData> completionAction)
    {
        if (_javaInstance != null)
        {
            ValbezoDebug.Log("[AmaAds] JNI call CheckOfferwallCoins");
            // Only one coin-check listener is held at a time, and a new call replaces one that has
            // not been answered.
            ValbezoAmaAdsAndroidManager._currentOfferwallCoinsReceived = completionAction;
            _javaInstance.Call("checkOfferwallCoins");
        }
    }
    
    public void SpendCoins(string context, int amount)
    {
        if (_javaInstance != null)
        {
            ValbezoDebug.Log("[AmaAds] JNI call SpendCoins");
            // Both values travel as one string: context "shop" with amount 50 becomes "shop/50".
            var contextAndAmount = context + "/" + amount;
            _javaInstance.Call("spendCoins", new object[] {contextAndAmount});
        }
    }
    
    public bool IsOfferAvailable()
    {
        // True whenever the plugin is there, because availability is never queried from it.
        return _javaInstance != null;
    }
    
    public void CacheOffer(Action<bool> completionAction)
    {
        // Do nothing, not needed
        if (completionAction != null)
        {
            // Completes synchronously with true, because nothing is prepared before showing.
            completionAction(true);
        }
    }
    
    public ERewardedAdsType GetFeatures()
    {
        // Reports wall-type rewards, the same kind that BurstlyAndroid reports.
        return ERewardedAdsType.E_REWARDED_ADS_TYPE_WALL;
    }
    
    #endregion
}

}
