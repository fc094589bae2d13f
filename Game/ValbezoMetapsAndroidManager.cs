/*
 * Message receiver for the Metaps plugin that turns its string results into the one-shot static
 * callbacks stored by MetapsAndroid. Cache and show results count as true only for the exact
 * status "success", and each callback is cleared after one call. Coin results arrive as one string
 * that is split into an ad id and an amount before being wrapped in OfferData.
 */
using UnityEngine;
using System;

public class ValbezoMetapsAndroidManager : MonoBehaviour {
	public static Valbezo.MetapsAndroid _driver;	// dummy object needed for reusing OfferData
	
	public static System.Action<bool> _callbackCacheOffer;
	public void OnCacheOffer(string status)
	{
		ValbezoDebug.Log("OnCacheOffer(" + status + ")");
		if( _callbackCacheOffer != null )
		{
			bool result = status=="success";
			_callbackCacheOffer(result);
			_callbackCacheOffer = null;
		}
	}

	public static System.Action<bool> _callbackShowOffer;
	public void OnShowOffer(string status)
	{
		ValbezoDebug.Log("OnShowOffer(" + status + ")");
		if( _callbackShowOffer != null )
		{
			bool result = status=="success";
			_callbackShowOffer(result);
			_callbackShowOffer = null;
		}
	}
	
	public static System.Action<Valbezo.OfferData> _currentOfferwallCoinsReceived;
	
	public void OnOfferwallCoinsReceived( string sSDKAndAmount ) // ad id + "/" + Amount
	{
		ValbezoDebug.Log("OnOfferwallCoinsReceived(" + sSDKAndAmount + ")");

		int amount = 0;
		// For "x1/25" the ad id is "x1" and the amount 25; text with no '/' gives a single
		// element, so reading index 1 throws.
		string[] sSDKAndAmountSplit = sSDKAndAmount.Split('/');

		string adID = sSDKAndAmountSplit[0];
		// An amount that does not parse leaves 0.
		Int32.TryParse(sSDKAndAmountSplit[1], out amount);	// let's be optimist and assume that it won't fail...
		
		if( _currentOfferwallCoinsReceived != null )
		{
			// The driver is passed as the provider in OfferData, so MetapsAndroid must have been
			// constructed first for it to be set.
			_currentOfferwallCoinsReceived( new Valbezo.OfferData( amount, string.Empty, _driver, adID ) );	// _driver is just a dummy object, not needed for now...
			_currentOfferwallCoinsReceived = null;	
		} 
		else
		{
			ValbezoDebug.LogError( "OnOfferwallCoinsReceived: no listener" );
		}
	}
}
