/*
 * Implements the rewarded-offers provider over a Java plugin object. The constructor fetches the
 * Java singleton, creates a persistent GameObject that carries the manager component so replies
 * can reach it, and registers itself as the manager's driver. Calls that expect a reply first
 * store their callback in the manager's static fields, and the manager invokes that callback when
 * the reply arrives. Every JNI call is skipped when the Java object is null.
 */
using System;
using UnityEngine;

namespace Valbezo
{
	public class TapjoyAndroid : IAdsOfferProvider
	{
		/// <summary>
		/// The receiver object is given this name, so incoming messages must address it by exactly
		/// this string.
		/// </summary>
		static private	string			_gameObjectName = "ValbezoTapjoyAndroidManager";

		private			AndroidJavaObject	_javaInstance;
		private			GameObject			_gameObject;

		public TapjoyAndroid()
		{
			using ( AndroidJavaClass pluginClass = new AndroidJavaClass("com.valbezo.tapjoy.TapjoyPlugin") )
			{
				_javaInstance = pluginClass.CallStatic<AndroidJavaObject> ("instance");
			}

			_gameObject = new GameObject( _gameObjectName );
			_gameObject.AddComponent( typeof( ValbezoTapjoyAndroidManager) );
			// Keeps the receiver alive across scene loads, so replies that arrive after a scene
			// change still find it.
			UnityEngine.Object.DontDestroyOnLoad( _gameObject );

			ValbezoTapjoyAndroidManager._driver = this;
		}

		public	void	Initialize()
		{
			if ( _javaInstance != null )
			{
				_javaInstance.Call("initialize");
			}
		}

		public	void	ShowOfferwall(Action<bool> completionAction)
		{
			if ( _javaInstance != null )
			{
				ValbezoDebug.Log("[Tapjoy] JNI call ShowOfferwall");
				// This callback fires on the app's next resume from pause, not on a reply from
				// Java.
				ValbezoTapjoyAndroidManager._callbackToCheckCoins = completionAction;
				_javaInstance.Call("showOfferwall");
			}
		}

		public	void	ShowOffer(Action<bool> completionAction)
		{
			ShowOfferwall(completionAction);
		}

		public	void	CheckOfferwallCoins(Action<OfferData> completionAction)
		{
			if ( _javaInstance != null )
			{
				ValbezoDebug.Log("[Tapjoy] JNI call CheckOfferwallCoins");
				ValbezoTapjoyAndroidManager._currentOfferwallCoinsReceived = completionAction;
				_javaInstance.Call("checkOfferwallCoins");
			}
		}

		public	void	SpendCoins(string context, int amount)
		{
			if ( _javaInstance != null )
			{
				ValbezoDebug.Log("[Tapjoy] JNI call SpendCoins");
				// The context and amount are packed into one string, e.g. "shop" and 10 become
				// "shop/10".
				_javaInstance.Call("spendCoins", context+"/"+amount);
			}
		}

		public	bool	IsOfferAvailable()
		{
			if ( _javaInstance != null )
			{
				ValbezoDebug.Log("[Tapjoy] JNI call IsOfferAvailable");
				return _javaInstance.Call<bool>("isOfferAvailable");
			}
			// With no Java object, an offer is reported as unavailable.
			return false;
		}

		public	void	CacheOffer(Action<bool> completionAction)
		{
			// Nothing is cached here; success is reported at once.
			if ( completionAction != null )
			{
				completionAction(true);
			}
		}

		public	ERewardedAdsType	GetFeatures()
		{
			return ERewardedAdsType.E_REWARDED_ADS_TYPE_WALL;
		}
	}
}
