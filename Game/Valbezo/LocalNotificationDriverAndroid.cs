/*
 * Android notification driver that fetches the native plugin singleton once in its constructor and
 * forwards each request to it, skipping calls when that object is missing.
 */
using UnityEngine;
using System;

namespace Valbezo
{
	public class LocalNotificationDriverAndroid : LocalNotificationDriver {
		
		private AndroidJavaObject _localNotificationPlugin;
		
		public LocalNotificationDriverAndroid() {
			using (var pluginClass = new AndroidJavaClass("com.valbezo.localnotification.LocalNotificationPlugin"))
			{
				_localNotificationPlugin = pluginClass.CallStatic<AndroidJavaObject>("instance");
			}
		}
		
		public void CreateNotification(String name, String description, DateTime fireDate, string iconResName, string soundResName) {	
			if( _localNotificationPlugin != null ) 
			{
				ValbezoDebug.Log("[LocalNotification] JNI call createNotification");
				// The fire date crosses as DateTime.ToString() text, which follows the device's
				// current culture and drops the time zone, so the native side must parse that
				// format.
				_localNotificationPlugin.Call("createNotification", name, description, fireDate.ToString(), iconResName, soundResName);
			}
		}
		
		public void DeleteAllNotifications() {
			if( _localNotificationPlugin != null ) 
			{
				ValbezoDebug.Log("[LocalNotification] JNI call deleteAllNotifications");
				_localNotificationPlugin.Call("deleteAllNotifications");
			}			
		}
		
	}
}
