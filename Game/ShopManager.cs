/*
 * Receives purchase results sent to this game object by name and forwards each well-formed one to
 * PrivateShopInternalFacade.
 */
using System;
using UnityEngine;
using Valbezo;

public class ShopManager : MonoBehaviour
{
	// Functions called from Java
	void Awake()
	{
		this.gameObject.name = GetType().ToString();
		DontDestroyOnLoad (this);
	}
	
	void OnPurchaseCompleted(string sParameters)
	{
		int purchasedCount = -1;
		
		// Expects "name/count", e.g. "CoinPackSmall/3" gives ("CoinPackSmall", 3); any other slash
		// count or a non-integer count is only logged.
		string[] paramsArray = sParameters.Split ('/');
		bool OK = paramsArray.Length == 2;
		if (OK)
		{
			OK &= int.TryParse (paramsArray [1], out purchasedCount);
		}
		if (OK)
		{
			PrivateShopInternalFacade.Instance.OnPurchaseCompleted (paramsArray [0], purchasedCount);
		}
		else
		{
			ValbezoDebug.LogError("Invalid call ShopManager.OnPurchaseCompleted. sParameters=" + sParameters);
		}
	}
	void OnRestoreFinished(string finishOk)
	{
		ValbezoDebug.Log("[Shop] OnRestoreFinished : "+finishOk);
	}
}
