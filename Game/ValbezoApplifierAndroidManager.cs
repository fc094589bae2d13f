/*
 * Receives offerwall coin and show-result messages for the Applifier driver and hands each one to
 * its single waiting callback, clearing the callback after use so it fires once.
 */
using UnityEngine;
using System;
using Valbezo;

public class ValbezoApplifierAndroidManager : MonoBehaviour {

    public static ApplifierAndroid      _driver;
    public static Action<bool>          _callbackShowOffer;
    public static Action<OfferData>     _currentOfferwallCoinsReceived;
    
    public void OnOfferwallCoinsReceived(string sSDKAndAmount)
    {
        ValbezoDebug.Log("[ValbezoApplifierAndroidManager] OnOfferwallCoinsReceived(" + sSDKAndAmount + ")");
        int amount = 0;
        // The expected format is sdk/amount[/amount...], and every segment after the first is
        // summed, so "Applifier/10/5" gives 15. A segment that fails to parse adds 0, because
        // TryParse sets its out value to 0 on failure.
        var sSDKAndAmountList = sSDKAndAmount.Split('/');
        string sdk = sSDKAndAmountList[0];
        for (int i = 1; i < sSDKAndAmountList.Length; ++i) {
            int tmpAMount;
            int.TryParse(sSDKAndAmountList[i], out tmpAMount);
            amount += tmpAMount;
        }
        
        if (_currentOfferwallCoinsReceived != null)
        {
            _currentOfferwallCoinsReceived(new OfferData(amount, string.Empty, _driver, sdk)); // sdk = Applifier
            _currentOfferwallCoinsReceived = null;
        }
        else
        {
            ValbezoDebug.LogError("[ValbezoApplifierAndroidManager] OnOfferwallCoinsReceived: no listener");
        }
    }
    
    public void OnShowOffer(string status)
    {
        if (_callbackShowOffer != null)
        {
            // Only the exact string "success" counts; any other status is reported as false.
            bool success = (status == "success");
            _callbackShowOffer(success);
            _callbackShowOffer = null;
        }
    }
}
