/*
 * Rewarded offer contract: cache and check an offer, show a single offer or the offerwall, read
 * the offerwall coin balance through an OfferData callback, and spend coins under a context
 * string. GetFeatures returns ERewardedAdsType flags for the kinds the provider supports.
 */
using System;
using UnityEngine;

namespace Valbezo
{
	public interface IAdsOfferProvider
	{
		// Initialization
		void Initialize();
        
        // Show offerwall
        void ShowOfferwall(Action<bool> completionAction);
        void ShowOffer(Action<bool> completionAction);
        
        // Account management
        void CheckOfferwallCoins(Action<OfferData> completionAction);
        
        // Caching
        bool IsOfferAvailable();
        void CacheOffer(Action<bool> completionAction);

        ERewardedAdsType GetFeatures();
        
        // ERewardItem context : current offer, offerwall etc......
        void SpendCoins(string context, int amount);
	}
}
