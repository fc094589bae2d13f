/*
 * Ad bubble contract with the same calls as ChillingoOfferSDKDriver.
 */
using UnityEngine;

namespace Valbezo
{
	interface IAdsBubbleProvider
	{
		// Initialization
		void Initialize();
		
		// Show
		void ShowBubbles() ;
		void HideBubbles() ;
	};
}
