/*
 * Interstitial and banner provider that calls the native plugin directly and has no receiver for
 * native results. Completion actions are answered at once, before the native call, and banner
 * sizes come straight from the native side.
 */
using UnityEngine;
using System;

namespace Valbezo
{
	/// <summary>
	/// Mo pub integration on Android
	/// </summary>
	public class MoPubAndroid : IAdsInterstialProvider, IAdsBannerProvider
	{
		
		private AndroidJavaObject _javaInstance;
		
		public MoPubAndroid()
		{
			// Call java instance
			using (var pluginClass = new AndroidJavaClass("com.valbezo.mopub.MoPubPlugin"))
			{
				_javaInstance = pluginClass.CallStatic<AndroidJavaObject>("instance");
			}
		}
		
		public void Initialize()
		{
			if( _javaInstance != null ) 
			{
				_javaInstance.Call("initialize");
			}
		}
	    
		public void CacheInterstitial(string sLocation, System.Action<bool> completionAction) 
		{
			// True is reported before and regardless of the native call, so callers cannot learn
			// whether caching worked.
			if(completionAction != null)
			{
				completionAction(true);
			}
			
			if( _javaInstance != null ) 
			{
				ValbezoDebug.Log("[Mopub] JNI call cacheInterstitial");
				_javaInstance.Call("cacheInterstitial", sLocation);
			}
		}
		
		public bool IsInterstitialCached(string sLocation)
		{
			ValbezoDebug.LogWarning("not implemented yet");
			// The result is always false, whatever was cached.
			return false;
		}

		public void ShowInterstitial(string sLocation, System.Action<bool> completionAction) 
		{
			// As with caching, success is reported before the native show is even requested.
			if(completionAction != null) completionAction(true);
			if( _javaInstance != null ) 
			{
				ValbezoDebug.Log("[Mopub] JNI call showInterstitial");
				_javaInstance.Call("showInterstitial", sLocation);
			}
		}
		
		public void ShowBanner(string sLocation)
		{
			if( _javaInstance != null ) 
			{
				ValbezoDebug.Log("[Mopub] JNI call showBanner");
				_javaInstance.Call("showBanner", sLocation);
			}
		}
		
		public void HideBanner()
		{
			if( _javaInstance != null ) 
			{
				ValbezoDebug.Log("[Mopub] JNI call hideBanner");
				_javaInstance.Call("hideBanner");
			}
		}
		
		public int GetBannerAdsHeightInPixels()
		{
			if( _javaInstance != null ) 
			{
				ValbezoDebug.Log("[Mopub] JNI call getBannerAdsHeightInPixels");
				// The result is 0 when there is no Java instance.
				return _javaInstance.Call<int>("getBannerAdsHeightInPixels");
			}
			return 0;
		}
		
		public float GetBannerAdsHeightInRatio()
		{
			if( _javaInstance != null ) 
			{
				ValbezoDebug.Log("[Mopub] JNI call getBannerAdsHeightInRatio");
				// The result is 0 when there is no Java instance; otherwise it is the native ratio
				// unchanged.
				return _javaInstance.Call<float>("getBannerAdsHeightInRatio");
			}
			return 0;
		}
	}
}
