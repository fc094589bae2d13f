/*
 * Interstitial ad contract keyed by location, with the same cache, check and show calls as
 * ChartboostDriver but no back-press hook.
 */
using System;
using UnityEngine;

namespace Valbezo
{
	interface IAdsInterstialProvider
	{
		// Initialization
		void Initialize();
		
		// Caching
		void CacheInterstitial(string sLocation, Action<bool> completionAction);
		bool IsInterstitialCached(string sLocation);
		
		// Show
		void ShowInterstitial(string sLocation, Action<bool> completionAction);
	}
}
