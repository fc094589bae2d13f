/*
 * Banner ad contract: show by location, hide, and report banner height in pixels or as a ratio.
 */
using UnityEngine;

namespace Valbezo
{
	interface IAdsBannerProvider
	{
		// Initialization
		void Initialize();
		
		// Display
		void ShowBanner(string sLocation);
		void HideBanner();
		int GetBannerAdsHeightInPixels();
		float GetBannerAdsHeightInRatio() ;  
	};
}
