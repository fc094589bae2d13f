// Stand-in for the Android billing plugins GoogleInAppBillingPlugin and BillingHubPlugin: a reachable store that answers every purchase, on a later frame, as unpaid.
// The answer goes as UnitySendMessage would send it: "itemName/result" to the ShopManager object's OnPurchaseCompleted.
using System;

namespace UnityEngine
{
	public static class BillingPluginStandIn
	{
		public const string GoogleInAppBillingClass = "com.valbezo.googleinappbilling.GoogleInAppBillingPlugin";
		public const string BillingHubClass = "com.valbezo.billinghub.BillingHubPlugin";

		// The object and method the store's reply is sent to.
		public const string ReceiverObject = "ShopManager";
		public const string ReceiverMethod = "OnPurchaseCompleted";

		// The purchase result it always answers, as numbered by the shop's C# side (1 is the buyer cancelling).
		public const int ResultUnpaid = 1;

		private static bool IsBillingClass(string className)
		{
			return className == GoogleInAppBillingClass || className == BillingHubClass;
		}

		// Static calls on the plugin classes: "instance" gives the plugin object.
		internal static bool TryCallStatic(string className, string methodName, object[] args, out object result)
		{
			result = null;
			if (!IsBillingClass(className))
			{
				return false;
			}
			if (methodName == "instance")
			{
				result = new AndroidJavaObject(className);
				return true;
			}
			return false;
		}

		// Calls on the plugin object: "init" connects to the store, "buyItem" starts a purchase whose answer comes later.
		// Anything else (the item price too: the store here knows none) gives the empty value.
		internal static bool TryCall(string className, string methodName, object[] args, out object result)
		{
			result = null;
			if (!IsBillingClass(className))
			{
				return false;
			}
			switch (methodName)
			{
				case "init":
					result = true;
					return true;
				case "buyItem":
					string itemName = args != null && args.Length > 0 && args[0] != null ? args[0].ToString() : string.Empty;
					QueueReply(itemName + "/" + ResultUnpaid);
					result = true;
					return true;
				default:
					return false;
			}
		}

		// The store's answer, as UnitySendMessage delivers it.
		private static void QueueReply(string message)
		{
			NextFrameReplies.Post(delegate()
			{
				GameObject receiver = GameObject.Find(ReceiverObject);
				if (receiver == null)
				{
					Debug.LogWarning("[BillingPluginStandIn] no object " + ReceiverObject + " to receive " + ReceiverMethod + "(" + message + ")");
					return;
				}
				receiver.SendMessage(ReceiverMethod, message);
			});
		}
	}
}
