/*
 * Rewarded ad kinds as bit flags so IAdsOfferProvider.GetFeatures can report several: video 1,
 * wall 2, ANY 3.
 */
using UnityEngine;

/////////////////////////////////////////////////////////////////////////////////

namespace Valbezo
{
	public enum ERewardedAdsType
	{
		E_REWARDED_ADS_TYPE_OFFER_VIDEO = 1 << 0, 
		E_REWARDED_ADS_TYPE_WALL = 1 << 1, 
		E_REWARDED_ADS_TYPE_ANY = E_REWARDED_ADS_TYPE_OFFER_VIDEO | E_REWARDED_ADS_TYPE_WALL 
	} 
}
