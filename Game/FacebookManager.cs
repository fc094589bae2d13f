/*
 * Receives the Facebook plugin's Unity messages on the GameObject "FacebookManager" that Facebook
 * creates, and raises them as static events. A login raises preLoginSucceededEvent first, so that
 * Facebook can read the new session token before the other listeners hear loginSucceededEvent.
 * Graph request results name their request by the int id it was sent with.
 */
using System;
using UnityEngine;

public class FacebookManager : MonoBehaviour
{
	public static event Action preLoginSucceededEvent;
	public static event Action loginSucceededEvent;
	public static event Action loggedOutEvent;
	public static event Action<int> customRequestReceivedEvent;
	public static event Action<int> customRequestFailedEvent;

	public void OnLoginSucceeded(string status)
	{
		ValbezoDebug.Log("[Facebook] OnLoginSucceeded " + status);
		if (preLoginSucceededEvent != null)
		{
			preLoginSucceededEvent();
		}
		if (loginSucceededEvent != null)
		{
			loginSucceededEvent();
		}
	}

	public void OnLoggedOut(string status)
	{
		ValbezoDebug.Log("[Facebook] OnLoggedOut " + status);
		if (loggedOutEvent != null)
		{
			loggedOutEvent();
		}
	}

	public void OnCustomRequestReceived(string sRequestId)
	{
		int id;
		if (!int.TryParse(sRequestId, out id))
		{
			ValbezoDebug.LogError("[Facebook] OnCustomRequestReceived: invalid request id " + sRequestId);
			return;
		}
		if (customRequestReceivedEvent != null)
		{
			customRequestReceivedEvent(id);
		}
	}

	public void OnCustomRequestFailed(string sRequestId)
	{
		int id;
		if (!int.TryParse(sRequestId, out id))
		{
			ValbezoDebug.LogError("[Facebook] OnCustomRequestFailed: invalid request id " + sRequestId);
			return;
		}
		if (customRequestFailedEvent != null)
		{
			customRequestFailedEvent(id);
		}
	}
}
