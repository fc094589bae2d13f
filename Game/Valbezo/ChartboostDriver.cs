/*
 * Interstitial ad driver contract keyed by location: cache, check cache, show with a success
 * callback, forward back presses.
 */
using System;
using UnityEngine;

namespace Valbezo
{
	interface ChartboostDriver
	{
		// Initialization
		void Initialize();
		
		// Show
		void ShowInterstitial(string sLocation, Action<bool> completionAction);
		
		// Caching
		bool IsInterstitialCached(string sLocation);
		void CacheInterstitial(string sLocation, Action<bool> completionAction);
		
		// Events
		void OnBackPressed();
	}
}
