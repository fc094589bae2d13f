/*
 * Interstitial provider backed by the native plugin, whose cache and show results come back
 * asynchronously through the static callbacks of a persistent ValbezoMillenialMediaAndroidManager
 * object. Each call stores its callback before calling the native side with the requested
 * location, and checking the cache asks the native side synchronously.
 */
using UnityEngine;
using System;

namespace Valbezo {
	/// <summary>
	/// Millennial media integration on Android.
	/// </summary>
	public class MillenialMediaAndroid : IAdsInterstialProvider {
		private AndroidJavaObject _javaInstance;
		private static string _gameObjectName = "ValbezoMillenialMediaAndroidManager";
		private GameObject _gameObject;
		
		/// <summary>
		/// Initializes a new instance of the <see cref="MillenialMediaAndroid"/> class.
		/// </summary>
		public MillenialMediaAndroid() {
			// Call java instance
			using (var pluginClass = new AndroidJavaClass("com.valbezo.millenialmedia.MillenialMediaPlugin")) {
				_javaInstance = pluginClass.CallStatic<AndroidJavaObject>("instance");
			}
			
			// The manager object must exist and stay alive across scenes so the native side can
			// deliver results to it.
			_gameObject = new GameObject(_gameObjectName);		
			_gameObject.AddComponent<ValbezoMillenialMediaAndroidManager>();
			GameObject.DontDestroyOnLoad(_gameObject);	// make this manager work in background
			ValbezoMillenialMediaAndroidManager._driver = this;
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
		/// cache interstitial.
		/// </summary>
		/// <param name="sLocation">s location.</param>
		/// <param name="completionAction">on completion.</param>
		public void CacheInterstitial(string sLocation, System.Action<bool> completionAction) {
			// Stored even when the Java instance is missing, in which case it stays pending and
			// never fires unless a later call replaces it.
			ValbezoMillenialMediaAndroidManager._callbackCacheInterstitial = completionAction;
			if( _javaInstance != null ) {
				ValbezoDebug.Log("[Mmedia] JNI call cacheInterstitial");
				_javaInstance.Call("cacheInterstitial", sLocation);
			} else {
				ValbezoDebug.LogWarning("[MillenialMediaAndroid] Java instance not found");
			}
		}
		
		/// <summary>
		/// Determines whether this instance is interstitial cached the specified sLocation.
		/// </summary>
		/// <returns><c>true</c> if this instance is interstitial cached the specified sLocation; otherwise, <c>false</c>.</returns>
		/// <param name="sLocation">s location.</param>
		public bool IsInterstitialCached(string sLocation) {
			ValbezoDebug.Log("[MillenialMediaAndroid] IsInterstitialCached");
			if( _javaInstance != null ) {
				ValbezoDebug.Log("[Mmedia] JNI call isInterstitialCached");
				// The answer is per location; without a Java instance the result is false.
				return _javaInstance.Call<bool>("isInterstitialCached", sLocation);
			}
			return false;
		}
		
		/// <summary>
		/// Shows the interstitial.
		/// </summary>
		/// <param name="sLocation">s location.</param>
		/// <param name="completionAction">on completion.</param>
		public void ShowInterstitial(string sLocation, System.Action<bool> completionAction) {
			// A second show before the first result arrives replaces the pending callback.
			ValbezoMillenialMediaAndroidManager._callbackShowInterstitial = completionAction;
			if( _javaInstance != null ) {
				ValbezoDebug.Log("[Mmedia] JNI call showInterstitial");
				_javaInstance.Call("showInterstitial", sLocation);
			} else {
				ValbezoDebug.LogWarning("[MillenialMediaAndroid] Java instance not found");
			}
		}
	}
}
