/*
 * Singleton front for local notifications that creates the Android driver only when the
 * notification plugin is enabled, so both calls silently do nothing otherwise.
 */
using UnityEngine;
using System;

namespace Valbezo
{
	public class LocalNotification {
		
		private LocalNotificationDriver _driver;

		/// <summary>
		/// Private, so Instance is the only way to obtain this object and the plugin check runs
		/// once.
		/// </summary>
		private LocalNotification() 
		{
			if(PlatformBridge.Instance.IsPluginEnabled("com.valbezo.localnotification"))
				_driver = new LocalNotificationDriverAndroid();				
		}
		
		private static LocalNotification _instance = null;
		public static LocalNotification Instance {
			get {
				if(_instance == null)
					_instance = new LocalNotification();
				return _instance;	
			}
		} 

		public void CreateNotification(string name, string description, DateTime fireDate, string iconResName = null, string soundResName = null)
		{
			if(_driver != null)
				_driver.CreateNotification(name,description,fireDate,iconResName,soundResName);
		}

		public void DeleteAllNotifications()
		{
			if(_driver != null)
				_driver.DeleteAllNotifications();
		}
	}
}
