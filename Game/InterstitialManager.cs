/*
 * Decides at each game over whether an interstitial ad may be shown, then plays it when asked. The
 * game-over handler counts games and sets a one-shot flag. ShowInterstitial consumes that flag,
 * hands the Android back button to the ad while it plays, and passes the ad's result to the
 * caller.
 */
using UnityEngine;

public class InterstitialManager : MonoBehaviour
{
	private static InterstitialManager _instance;

	public static InterstitialManager Instance
	{
		get {
			return _instance;
		}
	}

	private static bool _bInterstitialActivated = true;

	public static bool ActivateInterstitials
	{
		get {
			return _bInterstitialActivated;
		}
		set {
			_bInterstitialActivated = value;
		}
	}

	private bool _tutoHasEnded;
	private int _missionCount;

	private System.Action<bool> onShowInterstitial;
	private bool _shouldDisplayAd;

	private void Awake()
	{
		if (_instance != null)
			Debug.LogError("There is multiple instance of the Interstitial Manager!!!!");
		_instance = this;
		CavemenSingleton.InGameFlow.InGameFlowHasChangeState += OnChangedState;
	}

	private bool CheckEndedTuto()
	{
		return true;
	}

	private bool CheckMissionCount()
	{
		// An ad is allowed on every second game over: counts 2, 4 and 6 pass, while 1, 3 and 5 do
		// not.
		return (_missionCount % 2 == 0);
	}

	public void ShowInterstitial(System.Action<bool> completionAction)
	{
		if (_shouldDisplayAd)
		{
			// The flag is cleared first, so further calls before the next game over only report
			// false.
			_shouldDisplayAd = false;
			onShowInterstitial = completionAction;
			NavigationManager.Instance.BackNavigationAndroidHandler = Valbezo.Ads.Instance.BackNavigationAndroidHandler;
			Valbezo.Ads.Instance.ShowInterstitial(string.Empty, (bool res) =>
			{
				NavigationManager.Instance.BackNavigationAndroidHandler = null;
				Valbezo.Ads.Instance.CacheInterstitial(string.Empty, null);
				if (onShowInterstitial != null)
					onShowInterstitial(res);
			});
		}
		else
		{
			if (completionAction != null)
				completionAction(false);
		}
	}

	private void OnChangedState(CavemenInGameFlow.E_INGAME_STATE newState)
	{
		if (newState == CavemenInGameFlow.E_INGAME_STATE.GAMEOVER)
		{
			++_missionCount;
			_shouldDisplayAd = _bInterstitialActivated && CheckEndedTuto() && CheckMissionCount();
			Valbezo.Ads.Instance.CacheInterstitial(string.Empty, null);
		}
	}
}
