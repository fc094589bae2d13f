using UnityEngine;
using System;

public class ValbezoAmaAdsAndroidManager : MonoBehaviour
{
	// Current Ad Provider
	public static Valbezo.AmaAdsAndroid _driver			    = null;
	// Call used when we get the result of a ShowInterstitial
	public static Action<bool> _callbackShowInterstitial = null;
	// Call used when we get the result of a CacheInterstitial
	public static Action<bool> _callbackCacheInterstitial = null;
	// Call used when we need to check Offerwall coins
	public static Action<bool> _callbackToCheckCoins = null;
	// Callback used when Offerwall has coins to give to the player
	public static Action<Valbezo.OfferData>   _currentOfferwallCoinsReceived = null;

    public ValbezoAmaAdsAndroidManager()
	{
	}
	
	//
	// Callbacks for AmaAds
	//
	private void OnShowInterstitial(string status)
	{
		ValbezoDebug.Log("[Ads] AmaAds.OnShowInterstitial returned: " + status);
		if( _callbackShowInterstitial != null )
		{
			bool result = (status == "success");
			Action<bool> callback = _callbackShowInterstitial;
			_callbackShowInterstitial = null;
			callback( result );
		}
	}
	
	private void OnCacheInterstitial(string status)
	{
		ValbezoDebug.Log("[Ads] AmaAds.OnCacheInterstitial returned: " + status);
		if( _callbackCacheInterstitial != null )
		{
			bool result = (status == "success");
			Action<bool> callback = _callbackCacheInterstitial;
			_callbackCacheInterstitial = null;
			callback( result );
		}
	}

	public void OnOfferwallCoinsReceived(string sSDKAndAmount)
	{
		ValbezoDebug.Log("OnOfferwallCoinsReceived(" + sSDKAndAmount + ")");
		
		int nCoins = 0;
		
		string[] aInfo = sSDKAndAmount.Split(new Char[1] {'/'} );
		string sSDK     = aInfo[0];
		int.TryParse(aInfo[1], out nCoins);
		
		if( _currentOfferwallCoinsReceived != null )
		{
			_currentOfferwallCoinsReceived( new Valbezo.OfferData(nCoins, string.Empty, _driver, sSDK) );
			_currentOfferwallCoinsReceived = null;
		}
		else
		{
			ValbezoDebug.LogError("OnOfferwallCoinsReceived: no listener");
		}
	}

	public void OnOfferwallCoinsError(string sError)
	{
		ValbezoDebug.Log("OnOfferwallCoinsError(" + sError + ")");
		
		if( _currentOfferwallCoinsReceived != null )
		{
			_currentOfferwallCoinsReceived( new Valbezo.OfferData(0, sError, _driver, string.Empty) );
			_currentOfferwallCoinsReceived = null;
		}
	}
	
	private void OnApplicationPause(bool bPause)
	{
		// Only on RESUME
		if( !bPause )
		{
			if( _callbackToCheckCoins != null )
			{
				_callbackToCheckCoins( true );
				_callbackToCheckCoins = null;
			}
		}
	}
	
}
