/*
 * Forwards each shop and reward request to one Java plugin object over JNI, logging the call
 * first. The static constructor fetches that object once, from the plugin class's static
 * "instance" method, the first time the type is used, so every instance shares it. Results from
 * the Java side, booleans and counts, are returned unchanged, and Initialize does nothing.
 */
using UnityEngine;

namespace Valbezo
{
public class PocketChangeAndroid : PocketChangeDriver
{
	private	static	AndroidJavaObject	_plugin;

	static PocketChangeAndroid()
	{
		// The using block disposes only the class handle; the returned instance stays in the
		// static field for all later calls.
		using ( AndroidJavaClass pluginClass = new AndroidJavaClass("com.valbezo.pocketchange.PocketChangePlugin") )
		{
			_plugin = pluginClass.CallStatic<AndroidJavaObject> ("instance");
		}
	}

	public void Initialize()
	{
	}

	public void OpenShop()
	{
		ValbezoDebug.Log("[PocketChange] JNI call openShop");
		_plugin.Call("openShop");
	}

	public bool HasReward()
	{
		ValbezoDebug.Log("[PocketChange] JNI call hasReward");
		return _plugin.Call<bool>("hasReward");
	}

	public void DisplayReward()
	{
		ValbezoDebug.Log("[PocketChange] JNI call displayReward");
		_plugin.Call("displayReward");
	}

	public void RewardTokens(int amount)
	{
		ValbezoDebug.Log("[PocketChange] JNI call rewardTokens");
		_plugin.Call("rewardTokens", amount);
	}

	/// <summary>
	/// Uses the same Java method name as the one-argument overload; the call resolves by argument
	/// types, here a String and an int.
	/// </summary>
	public void RewardTokens(string rewardId, int amount)
	{
		ValbezoDebug.Log("[PocketChange] JNI call rewardTokens");
		_plugin.Call ("rewardTokens", rewardId, amount);
	}

	public void OnAppEventTriggered(string eventName)
	{
		ValbezoDebug.Log("[PocketChange] JNI call onAppEventTriggered");
		_plugin.Call("onAppEventTriggered", eventName);
	}

	public bool HasPurchasedProduct(string sku)
	{
		ValbezoDebug.Log("[PocketChange] JNI call hasPurchasedProduct");
		return _plugin.Call<bool> ("hasPurchasedProduct", sku);
	}

	public int GetQuantityPurchasedForProduct(string sku)
	{
		ValbezoDebug.Log("[PocketChange] JNI call getQuantityPurchasedForProduct");
		return _plugin.Call<int> ("getQuantityPurchasedForProduct", sku);
	}

	public void AcknowledgeProductTransactions(string[] transactionIds)
	{
		ValbezoDebug.Log("[PocketChange] JNI call acknowledgeProductTransactions");
		// The C# string array is passed across as a single Java array argument.
		_plugin.Call ("acknowledgeProductTransactions", new object[] { transactionIds });
	}
}
}
