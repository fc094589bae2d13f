/*
 * Simulates a store for editor testing. Prices come from a fixed table, and purchases and restores
 * never leave Unity: they are sent straight back to the ShopManager scene object as if the
 * platform had replied.
 */
using System;
using UnityEngine;

namespace Valbezo
{
	public class EditorTestShop : ShopDriver
	{
		public EditorTestShop()
		{
		}

		/// <summary>
		/// Each key must be unique, since InitDict adds them with Dictionary.Add, which throws on a
		/// duplicate.
		/// </summary>
		private static readonly System.Collections.Generic.KeyValuePair<string, string>[] _displayPrices = new System.Collections.Generic.KeyValuePair<string, string>[]
		{
			new System.Collections.Generic.KeyValuePair<string, string>("CoinPackVerySmall", "0.99 $"),
			new System.Collections.Generic.KeyValuePair<string, string>("CoinPackSmall", "4.99 $"),
			new System.Collections.Generic.KeyValuePair<string, string>("CoinPackMedium", "9.99 $"),
			new System.Collections.Generic.KeyValuePair<string, string>("CoinPackBig", "19.99 $"),
			new System.Collections.Generic.KeyValuePair<string, string>("CoinPackVeryBig", "49.99 $"),
			new System.Collections.Generic.KeyValuePair<string, string>("NoAdvertisement", "1.99 $"),
			new System.Collections.Generic.KeyValuePair<string, string>("UnlockEverything", "24.99 $"),
			new System.Collections.Generic.KeyValuePair<string, string>("UnlockAllWeapons", "5.99 $"),
			new System.Collections.Generic.KeyValuePair<string, string>("AllAirSupportX99", "9.99 $"),
		};
        /// <summary>
        /// Built during static initialization, which runs in textual order, so _displayPrices must
        /// stay declared above this field or InitDict would receive null.
        /// </summary>
        private static System.Collections.Generic.Dictionary<string, string> _displayPriceByInAppName = InitDict(_displayPrices);
		/*! Billing Driver Interface */
		public bool init()
		{
			return true;
		}
		
		public bool buyItem(string inAppName)
		{
			// Requires a ShopManager in the scene; the "/0" suffix reports every test purchase
			// with a count of 0 to OnPurchaseCompleted.
			ShopManager billings = (ShopManager)UnityEngine.Object.FindObjectOfType(typeof(ShopManager));
			// throw back to ourselves:
			billings.SendMessage("OnPurchaseCompleted", inAppName + "/0");
			
			return true;
		}

		public string getItemPriceAsString(string inAppName)
		{
            if (_displayPriceByInAppName.ContainsKey(inAppName))
            {
                return _displayPriceByInAppName[inAppName];
            }
			// Unknown names get this placeholder price instead of an empty string.
			return "42 $";
		}

        private static System.Collections.Generic.Dictionary<string, string> InitDict(System.Collections.Generic.KeyValuePair<string, string>[] displayPrices)
        {
            System.Collections.Generic.Dictionary<string, string> result = new System.Collections.Generic.Dictionary<string, string>();
            foreach (System.Collections.Generic.KeyValuePair<string, string> kv in displayPrices)
            {
                result.Add(kv.Key, kv.Value);
            }
            return result;
        }
		
		public void RestoreItems()
		{
			ValbezoDebug.Log("restoreItems");
			
			ShopManager billings = (ShopManager)UnityEngine.Object.FindObjectOfType(typeof(ShopManager));
			// throw back to ourselves:
			billings.SendMessage("OnPurchaseCompleted", "NoAdvertisement/0");
			billings.SendMessage("OnPurchaseCompleted", "UnlockAllWeapons/0");
		}
		
		public bool CanRestoreItems
		{
			get { return true; }
		}
	}
}
