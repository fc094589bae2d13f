/*
 * Offer SDK driver contract with initialization and showing or hiding its bubbles.
 */
using UnityEngine;

namespace Valbezo
{
	interface ChillingoOfferSDKDriver
	{
		// Initialization
		void Initialize();
		void ShowBubbles() ;
		void HideBubbles() ;
	}
}
