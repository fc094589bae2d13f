/*
 * Cloud save result codes, received by ICloudProvider callbacks; zero (NoError) means success.
 */
using UnityEngine;

/////////////////////////////////////////////////////////////////////////////////

namespace Valbezo
{
	public enum EValbezoCloudError
	{
		NoError				= 0,
		NoDriver			= 1,
		NotConnected		= 2,
		FeatureUnavailable	= 3,
		UnknownError		= 4
	};
}
