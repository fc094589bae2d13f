/*
 * Wraps a Java billing plugin singleton as a ShopDriver over JNI. init must run first, because it
 * fetches the plugin object; until then, price and purchase calls return an empty price or false
 * without calling Java.
 */
using UnityEngine;

namespace Valbezo
{
	public class BillingHubShop : ShopDriver
	{
		private AndroidJavaObject _billingHubPlugin = null;

		public BillingHubShop()
		{
		}

		/*! Billing Driver Interface */
		public bool init()
		{		
			using (AndroidJavaClass pluginClass = new AndroidJavaClass("com.valbezo.billinghub.BillingHubPlugin"))
			{
				// Only the class handle is disposed by the using block; the returned instance is
				// kept in the field for later calls.
				_billingHubPlugin = pluginClass.CallStatic<AndroidJavaObject>("instance");
			}
			
			ValbezoDebug.Log ("[BillingHub] JNI call init");
			bool result = _billingHubPlugin.Call<bool>("init");
			
			return result;
		}

		public string getItemPriceAsString(string inAppName)
		{
			string price = string.Empty;
			if(_billingHubPlugin != null)
			{
				ValbezoDebug.Log ("[BillingHub] JNI call getItemPriceAsString");
				price = _billingHubPlugin.Call<string>("getItemPriceAsString", inAppName);
			}
			
			return price;
		}
		
		public bool buyItem(string inAppName)
		{
			bool ret = false;
			if(_billingHubPlugin != null)
			{
				ValbezoDebug.Log ("[BillingHub] JNI call buyItem");
				ret = _billingHubPlugin.Call<bool>("buyItem", inAppName);
			}
			
			return ret;
		}
		
		public void RestoreItems()
		{
			ValbezoDebug.Log ("[ShopAndroid] restore items not implemented");
		}
		
		public bool CanRestoreItems
		{
			// Restoring purchases is not offered by this driver, and RestoreItems only logs.
			get { return false; }
		}
	}
}
