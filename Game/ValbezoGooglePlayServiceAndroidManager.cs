/**
 * Responsible for receiving the callbacks on accessing UserGameCenterGooglePlayServiceAndroid.
 * */

using UnityEngine;

using Valbezo;

public class ValbezoGooglePlayServiceAndroidManager : MonoBehaviour
{
	// Callback
	public static System.Action<EUserGameCenterResult>				_callbackOnSignIn;
	/// <summary>
	/// These are static so the code starting a request can store the callback that the matching
	/// handler below later invokes.
	/// </summary>
	public static System.Action<EUserGameCenterResult>				_callbackOnSubmitRanking;
    
	public static UserGameCenterGooglePlayServiceAndroid				_driver = null;

    /// <summary>
    /// Any status other than the exact string "success" maps to ErrorSignInFailed. The callback is
    /// cleared after one call, so it must be set again before the next sign-in.
    /// </summary>
    public void OnSignIn(string status)        
    {
        ValbezoDebug.Log("[ValbezoGooglePlayServiceAndroidManager] OnSignIn result: " + status);
        if (_callbackOnSignIn != null)
        {
	    	EUserGameCenterResult result = EUserGameCenterResult.Success;
			if (status != "success")
			{ 
	            result = EUserGameCenterResult.ErrorSignInFailed;
			}
			
			_callbackOnSignIn(result);
			_callbackOnSignIn = null;
        }
    }

	/// <summary>
	/// Follows the same one-shot pattern as OnSignIn, but a status other than "success" is reported
	/// as ErrorBlacklisted.
	/// </summary>
	public void OnSubmitRanking(string status)
	{
		ValbezoDebug.Log("[ValbezoGooglePlayServiceAndroidManager] OnSubmitRanking result: " + status);

		if (_callbackOnSubmitRanking != null)
        {
	    	EUserGameCenterResult result = EUserGameCenterResult.Success;
			if (status != "success")
			{ 
	            result = EUserGameCenterResult.ErrorBlacklisted;
			}
			
			_callbackOnSubmitRanking(result);
			_callbackOnSubmitRanking = null;
        }
	}
}
