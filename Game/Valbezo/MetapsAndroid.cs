/*
 * Offerwall provider that hands each request to the native Metaps plugin and receives replies
 * through the static callbacks on a persistent ValbezoMetapsAndroidManager object. Reward checks
 * are answered by the native side directly, so no credentials or server round trip are involved.
 * Each method stores its callback just before the native call; when no Java instance exists, the
 * call is skipped and the callback is never invoked. Caching is reported as done at once, and
 * spending only logs.
 */
using UnityEngine;
using System;

namespace Valbezo {
	/// <summary>
	/// Metaps integration on Android
	/// </summary>
	public class MetapsAndroid : IAdsOfferProvider {
		private AndroidJavaObject _javaInstance;
		private static string _gameObjectName = "ValbezoMetapsAndroidManager";
		private GameObject _gameObject;
		
		/// <summary>
		/// Initializes a new instance of the <see cref="MetapsAndroid"/> class.
		/// </summary>
		public MetapsAndroid() {
			// Call java instance
			using (var pluginClass = new AndroidJavaClass("com.valbezo.metaps.MetapsPlugin")) {
				_javaInstance = pluginClass.CallStatic<AndroidJavaObject>("instance");
			}
			//create plugin game object
			_gameObject = new GameObject(_gameObjectName);		
			_gameObject.AddComponent<ValbezoMetapsAndroidManager>();
			GameObject.DontDestroyOnLoad(_gameObject);	//make this manager work in background
			// The manager uses this static reference as the provider inside the OfferData it
			// builds.
			ValbezoMetapsAndroidManager._driver = this;	//this is now the driver
		}
		
		/// <summary>
		/// Initializes this instance.
		/// </summary>
		public void Initialize() {
			if( _javaInstance != null ) {
				_javaInstance.Call("initialize");
			}
		}
		
		/// <summary>
		/// Shows the offerwall.
		/// </summary>
		/// <param name="completionAction">on completion.</param>
		public void ShowOfferwall(System.Action<bool> completionAction) {
			if( _javaInstance != null ) {
				ValbezoDebug.Log("[Metaps] JNI call ShowOfferwall");
				ValbezoMetapsAndroidManager._callbackShowOffer = completionAction;
				// ShowOfferwall and ShowOffer share one callback slot, so a second show before the
				// first reply replaces the earlier callback.
				_javaInstance.Call("showOfferwall");				
			}
		}
		
		/// <summary>
		/// Shows the offer.
		/// </summary>
		/// <param name="completionAction">on completion.</param>
		public void ShowOffer(System.Action<bool> completionAction) {
			if( _javaInstance != null ) {
				ValbezoDebug.Log("[Metaps] JNI call ShowOffer");
				ValbezoMetapsAndroidManager._callbackShowOffer = completionAction;
				_javaInstance.Call("showOffer");
			}
		}
		
		/// <summary>
		/// Checks the offerwall coins.
		/// </summary>
		/// <param name="completionAction">on completion.</param>
		public void CheckOfferwallCoins(System.Action<OfferData> completionAction) {
			if( _javaInstance != null ) {
				ValbezoDebug.Log("[Metaps] JNI call CheckOfferwallCoins");
				// The manager's OnOfferwallCoinsReceived answers this callback once, with the ad
				// id and amount parsed from the native reply.
				ValbezoMetapsAndroidManager._currentOfferwallCoinsReceived = completionAction;
				_javaInstance.Call("checkOfferwallCoins");
			}
		}
		
		/// <summary>
		/// Spends the coins.
		/// </summary>
		/// <param name="context">Context.</param>
		/// <param name="amount">Amount.</param>
		public void SpendCoins(string context, int amount) {
			// Nothing is sent to the native side; context and amount are unused.
			if( _javaInstance != null ) {
				ValbezoDebug.Log("[Metaps] JNI call SpendCoins");
			}
		}
		
		/// <summary>
		/// Determines whether this instance is offer available.
		/// </summary>
		/// <returns><c>true</c> if this instance is offer available; otherwise, <c>false</c>.</returns>
		public bool IsOfferAvailable() {
			if( _javaInstance != null ) {
				ValbezoDebug.Log("[Metaps] JNI call IsOfferAvailable");
				return _javaInstance.Call<bool>("isOfferAvailable");
			}
			// Without a Java instance this reports no offer as available.
			return false;
		}
		
		/// <summary>
		/// Caches the offer.
		/// </summary>
		/// <param name="completionAction">on completion.</param>
		public void CacheOffer(System.Action<bool> completionAction) {
			// Reports success immediately without contacting the native side.
			if( completionAction != null )
			{
				completionAction(true);
			}
		}
		
		/// <summary>
		/// Gets the features.
		/// </summary>
		/// <returns>The features.</returns>
		public ERewardedAdsType GetFeatures()
		{
			return ERewardedAdsType.E_REWARDED_ADS_TYPE_WALL;
		}
	}
}
