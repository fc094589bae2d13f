/*
 * Lazily created singleton that reads the rating link from build config only when the rater flag
 * is set; an empty link means the feature is off.
 */
using UnityEngine;

namespace Valbezo
{
	public class RateThisApp
	{
		private	string	_rateUrl = string.Empty;

		private RateThisApp()
		{
			// The comparison is exact and case-sensitive, so "True" leaves the feature off.
			if (PlatformBridge.Instance.GetBuildConfigVariable ("valbezo.rater.enabled") == "true") 
			{
				_rateUrl = PlatformBridge.Instance.GetBuildConfigVariable ("valbezo.rater.url");
			}
		}

		static private	RateThisApp _instance = null;
		static public	RateThisApp Instance
		{
			get
			{
				if (_instance == null)
				{
					_instance = new RateThisApp ();
				}
				return _instance;
			}
		}

		public	bool	IsEnable()
		{
			return _rateUrl != string.Empty;
		}

		public	void	LaunchRateThisApp()
		{
			Application.OpenURL (_rateUrl);
		}
	}
}
