/*
 * Wraps a Java in-app billing plugin singleton as a ShopDriver. The plugin object is fetched in
 * the constructor, so init has nothing to do and always returns true.
 */
using UnityEngine;

namespace Valbezo
{
	public class GoogleAndroidShop : ShopDriver
	{
		private AndroidJavaObject _googleInAppBillingPlugin = null;

		public GoogleAndroidShop()
		{		
			using (AndroidJavaClass pluginClass = new AndroidJavaClass("com.valbezo.googleinappbilling.GoogleInAppBillingPlugin"))
			{
				_googleInAppBillingPlugin = pluginClass.CallStatic<AndroidJavaObject>("instance");
			}
		}

		/*! Billing Driver Interface */
		public bool init()
		{
			return true;
		}

		public string getItemPriceAsString(string inAppName)
		{
			string price = string.Empty;
			// A null plugin object yields an empty price, just as buyItem then returns false
			// without calling Java.
			if(_googleInAppBillingPlugin != null)
			{
				ValbezoDebug.Log ("[GoogleInAppBilling] JNI call getItemPriceAsString");
				price = _googleInAppBillingPlugin.Call<string>("getItemPriceAsString", inAppName);
			}

			return price;
		}
		
		public bool buyItem(string inAppName)
		{
			bool ret = false;
			if(_googleInAppBillingPlugin != null)
			{
				ValbezoDebug.Log ("[GoogleInAppBilling] JNI call buyItem");
				ret = _googleInAppBillingPlugin.Call<bool>("buyItem", inAppName);
			}

			return ret;
		}
		
		public void RestoreItems()
		{
			ValbezoDebug.Log ("[ShopAndroid] restore items not implemented");
		}
		
		public bool CanRestoreItems
		{
			// Restoring is not offered; RestoreItems only logs.
			get { return false; }
		}
	}
}
