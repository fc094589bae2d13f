/*
 * Receives Unity messages on the GameObject that TapjoyAndroid creates and routes them to one-shot
 * callbacks held in static fields. Each callback is cleared after it fires, so a later message
 * cannot run it again.
 */
using System;
using UnityEngine;
using Valbezo;

public class ValbezoTapjoyAndroidManager : MonoBehaviour
{
	static public	Action<bool>		_callbackToCheckCoins = null;

	static public	Action<OfferData>	_currentOfferwallCoinsReceived = null;

	public static	TapjoyAndroid _driver;

	/// <summary>
	/// On resume, the pending offerwall callback fires once with true.
	/// </summary>
	void OnApplicationPause(bool bPause)
	{
		if ( bPause == false && _callbackToCheckCoins != null)
		{
			_callbackToCheckCoins(true);
			_callbackToCheckCoins = null;
		}
	}

	public void OnOfferwallCoinsReceived(string sSDKAndAmount)
	{
		ValbezoDebug.Log("OnOfferwallCoinsReceived("+sSDKAndAmount+")");

		int amount = 0;
		// The payload is "sdk/amount": "abc/25" gives sSDK "abc" and amount 25, and an amount that
		// does not parse stays 0.
		string[] splitted = sSDKAndAmount.Split('/');
		string sSDK = splitted[0];
		Int32.TryParse(splitted[1], out amount);

		if ( _currentOfferwallCoinsReceived != null)
		{
			_currentOfferwallCoinsReceived(new OfferData(amount, string.Empty, _driver, sSDK));
			_currentOfferwallCoinsReceived = null;
		}
		else
		{
			ValbezoDebug.LogError("OnOfferwallCoinsReceived: no listener");
		}
	}

	public void OnOfferwallCoinsError(string sError)
	{
		ValbezoDebug.Log("OnOfferwallCoinsError("+sError+")");

		if ( _currentOfferwallCoinsReceived != null)
		{
			_currentOfferwallCoinsReceived(new OfferData(0, sError, _driver, string.Empty));
			_currentOfferwallCoinsReceived = null;
		}
	}
}
