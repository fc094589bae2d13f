/*
 * Game-center call outcomes. Every error code is negative, from -100 up to -91, so a test for a
 * value below zero catches all failures, while None is zero and Success is one.
 */
using UnityEngine;

namespace Valbezo
{
	public enum EUserGameCenterResult
	{
		//returned immediately for known error category + code // 
		ErrorNotConnected			=	-100,
		ErrorBusy					=	-99,
		ErrorTitleUpdateRequired	=	-98,
		ErrorNoResult				=	-97,
		ErrorAborted				=	-96,
		ErrorBlacklisted			=	-95,
		ErrorServerMaintenance		=	-94,
		ErrorSignInFailed			=	-93,
		ErrorFeatureNotSupported	=	-92,
		ErrorUnknown				=	-91,

		// returned at the end of asynchronous calls // 
		None = 0,
		Success = 1,
	}
}
