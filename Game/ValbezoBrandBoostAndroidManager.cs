/*
 * Passes the native offer-ended message and its chosen item to the single waiting callback, then
 * clears the callback.
 */
using UnityEngine;
using System;

public class ValbezoBrandBoostAndroidManager : MonoBehaviour {

    public static Action<string>           _callbackOfferEnded;
    
    public void OnOfferEnded (string item)
    {
        ValbezoDebug.Log("OnShowOffer(" + item + ")");
        if (_callbackOfferEnded != null)
        {
            _callbackOfferEnded(item);
            _callbackOfferEnded = null;
        }
    }
}
