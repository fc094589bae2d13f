/*
 * Receives Burstly plugin messages and settles the pending offerwall callbacks, clearing each one
 * after a single use.
 */
using UnityEngine;
using System;

public class ValbezoBurstlyAndroidManager : MonoBehaviour {
	
	public static Action<bool>          _callbackToCheckCoins;
    public static Action<Valbezo.OfferData>     _currentOfferwallCoinsReceived;
    public static Valbezo.BurstlyAndroid        _driver;
	
    public void OnOfferwallCoinsReceived(string sSDKAndAmount)
    {
        ValbezoDebug.Log("OnOfferwallCoinsReceived(" + sSDKAndAmount + ")");
        int amount = 0;
        var sSDKAndAmountList = sSDKAndAmount.Split('/');
        string sdk = sSDKAndAmountList[0];
        // Expects the format sdk/amount, and only the second segment is read. "Burstly/25" gives
        // 25, later segments are ignored, and a non-number leaves amount at 0.
        int.TryParse(sSDKAndAmountList[1], out amount);
        
        if (_currentOfferwallCoinsReceived != null)
        {
            _currentOfferwallCoinsReceived(new Valbezo.OfferData(amount, string.Empty, _driver, sdk)); // sdk = Burstly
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
        if (_currentOfferwallCoinsReceived != null)
        {
            // Errors reach the same listener as coin results, as a zero-point OfferData that
            // carries the error text and no SDK name.
            _currentOfferwallCoinsReceived(new Valbezo.OfferData(0, sError, _driver, string.Empty));
            _currentOfferwallCoinsReceived = null;
        }
    }
	
    private void OnApplicationComeBack()
    {
        ValbezoDebug.Log("ValbezoBurstlyAndroidManager.OnApplicationComeBack()");
        if (_callbackToCheckCoins != null)
        {
            // Completes a pending show request with true whenever this message arrives; this path
            // never reports false.
            _callbackToCheckCoins(true);
            _callbackToCheckCoins = null;
        }
    }
}
