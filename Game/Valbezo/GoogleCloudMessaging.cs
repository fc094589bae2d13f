/*
 * Wraps the native push-messaging plugin behind a lazily created singleton. Whether the plugin is
 * enabled is read once in the constructor; when it is not, no Java object is fetched and both
 * queries return false without any native call.
 */
using UnityEngine;

namespace Valbezo {
	public class GoogleCloudMessaging {
		
		private bool _enabled;
		private AndroidJavaObject _gcmPlugin;
		
		public bool IsEnabled() { return _enabled;}
		
		public GoogleCloudMessaging() {
			// Read once, so enabling the plugin later has no effect on an existing instance.
			_enabled = PlatformBridge.Instance.IsPluginEnabled("com.valbezo.googlecloudmessaging");
			if(_enabled) {
				using (var pluginClass = new AndroidJavaClass("com.valbezo.googlecloudmessaging.GoogleCloudMessagingPlugin"))
				{
					_gcmPlugin = pluginClass.CallStatic<AndroidJavaObject>("instance");
				}
			}
		}
		
		private static GoogleCloudMessaging _instance = null;
		public static GoogleCloudMessaging Instance {
			get {
				if(_instance == null)
					_instance = new GoogleCloudMessaging();
				return _instance;	
			}
		} 

		public bool IsRegistered() {
			bool bRegistered = false;
			if(_enabled) {
				ValbezoDebug.Log("[GCM] JNI call isRegistered");
				bRegistered = _gcmPlugin.Call<bool>("isRegistered");
			}
			return bRegistered;
		}
		
		public bool Register(bool bRegister) {
			bool bRegistered = false;
			if(_enabled) {
				ValbezoDebug.Log("[GCM] JNI call register");
				// The flag is passed on unchanged, and the return value is whatever the native
				// register reports.
				bRegistered = _gcmPlugin.Call<bool>("register", bRegister);
			}
			return bRegistered;
		}
		
	}
	
}
