/*
 * Connects the game to JavaScript on the hosting web page. The static methods call page functions
 * by name through Application.ExternalCall and return at once; results come back later through the
 * public instance methods below. Those callbacks only log, except the window location one, which
 * stores the URL and loads the UserSettingsLoader scene. A single instance is registered in Awake
 * and kept across scene loads.
 */
using Valbezo;
using UnityEngine;

namespace Valbezo.Game
{
	public class JavaScriptBridge : MonoBehaviour
	{
		private static JavaScriptBridge _instance = null;
		private static string _windowLocationUrl;
		
		public static JavaScriptBridge Instance
		{
			get
			{
				return _instance;
			}
		}
		
		public static string WindowLocationUrl
		{
			get
			{
				return _windowLocationUrl;
			}
		}

		/// <summary>
		/// A second instance still replaces the first after the error is logged, so the most
		/// recently awakened object becomes Instance.
		/// </summary>
		void Awake()
		{
			if(_instance != null)
			{
				ValbezoDebug.LogError("JavascriptBridge obj Should be unique.");
			}
			_instance = this;
			DontDestroyOnLoad(gameObject);
		}

		public static void DoPayment(string itemId, int paidPrice, string currency, string title, string description)
		{
			Application.ExternalCall("doPayment", itemId, paidPrice, currency, title, description);			
		}
		
		public static void SendRequest(string title, string message, string type, string extraData, string filter, string selectMax)
		{
			Application.ExternalCall("sendRequest", title, message, type, extraData, filter, selectMax);			
		}
		
		public static void SendRequestTo(string title, string message, string type, string extraData, string to)
		{
			Application.ExternalCall("sendRequestTo", title, message, type, extraData, to);	
		}

		public static void AddFriend(string friendProviderUserId)
		{
			Application.ExternalCall("addFriend", friendProviderUserId);					
		}
		
		//postOnWall
		public static void PostOnWall(string link, string picture, string name, string caption, string description, string actionName, string actionLink)
		{
			Application.ExternalCall("postOnWall", link, picture, name, caption, description, actionName, actionLink); 			
		}

		//GetWindowLocation
		public static void GetWindowLocation()
		{
			// Returns nothing itself; WindowLocationUrl stays null until the page answers through
			// GetWindowLocationCallback.
			Application.ExternalCall("getWindowLocation"); 			
		}

		/* CALLBACKS FUNCTIONS*/
		public void DoPaymentSuccessCallback(string orderId)
		{
			ValbezoDebug.Log("DoPaymentSuccessCallback, orderId = " + orderId);
		}
		
		public void DoPaymentErrorCallback(string errorMesage)
		{
			ValbezoDebug.Log("DoPaymentErrorCallback, errorMesage = " + errorMesage);
		}
		
		public void SendRequestCallback(string data)
		{
			ValbezoDebug.Log("SendRequestCallback, data = " + data);
		}
		
		public void SendRequestToCallback(string data)
		{
			ValbezoDebug.Log("SendRequestToCallback, data = " + data);
		}

		public void AddFriendCallback(string data)
		{
			ValbezoDebug.Log("AddFriendCallback, data = " + data);
		}
		
		//postOnWall
		public void PostOnWallSuccessCallback(string postId)
		{
			ValbezoDebug.Log("PostOnWallSuccessCallback, postId = " + postId);
		}
		
		public void PostOnWallErrorCallback()
		{
			ValbezoDebug.Log("PostOnWallErrorCallback");
		}
		
		//GetWindowLocation
		public void GetWindowLocationCallback(string url)
		{
			// The URL is stored before the next scene loads, so that scene can read
			// WindowLocationUrl as soon as it starts.
			ValbezoDebug.Log("GetWindowLocationCallback URL = " + url);
			_windowLocationUrl = url;
			
			Application.LoadLevel("UserSettingsLoader");
		}


	}
}
