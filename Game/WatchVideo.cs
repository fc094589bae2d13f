/*
 * Handles a free-coins button. It shows a rewarded video, or an offer wall when _offerWall is set,
 * and then credits the coins the ad service reports. On first use it may show a tutorial popup
 * whose OK button calls OnTutoOkClick by name. The stored HasAlreadyWatchFreeCoinsTuto flag keeps
 * the tutorial from showing again. After the ad, CallbackToCheckCoins asks for the rewarded coins,
 * and CallbackToSaveCoins gives them, updates two saved totals, raises OnFreeCoinOfferReceived,
 * saves and then reports the coins as spent.
 */
using UnityEngine;
using Valbezo;

public class WatchVideo : MonoBehaviour
{
    [SerializeField]
    private bool _offerWall = false;

    [SerializeField]
    private AbstractValbezoPopup _tutoFree = null;

    /// <summary>
    /// Receives the amount of each offer that is above zero, once per offer.
    /// </summary>
    public static System.Action<int> OnFreeCoinOfferReceived;

    /// <summary>
    /// Hidden in OnEnable when no CheckCoins ad is available; nothing here shows it again.
    /// </summary>
    [SerializeField]
    private GameObject _toBeSetInactiveIfNoFreeCoins = null;

    private void OnWatchVideoClick()
    {
        bool hasAlreadyWatchFreeCoins = false;
        // A missing key and a stored false both count as tutorial not yet seen.
        if(Valbezo.Game.UserSettings.Instance.GetStoredValue(Valbezo.Game.EEnvDict.E_USER, "HasAlreadyWatchFreeCoinsTuto", out hasAlreadyWatchFreeCoins) == false || 
            hasAlreadyWatchFreeCoins == false)
        {
            if (_tutoFree != null)
            {
                // The popup gets this component's full name and a method name, and uses them to
                // call OnTutoOkClick, so renaming that method breaks the OK button.
                object[] information = new object[] { NGUIToolsValbezo.GetFullName(this), "OnTutoOkClick" };
                NotificationsManager.AskForPopup(_tutoFree, information, true);
            }
            else
            {
                // With no tutorial popup assigned, the tutorial is marked as seen and the ad opens
                // at once.
                Valbezo.Game.UserSettings.Instance.SetStoredValue(Valbezo.Game.EEnvDict.E_USER, "HasAlreadyWatchFreeCoinsTuto", true);
                if (_offerWall)
                    Valbezo.Ads.Instance.ShowRewardedAds(ERewardedAdsType.E_REWARDED_ADS_TYPE_WALL, true, CallbackToCheckCoins);
                else Valbezo.Ads.Instance.ShowRewardedAds(ERewardedAdsType.E_REWARDED_ADS_TYPE_OFFER_VIDEO, true, CallbackToCheckCoins);
            }
        }
        else
        {
            if (_offerWall)
                Valbezo.Ads.Instance.ShowRewardedAds(ERewardedAdsType.E_REWARDED_ADS_TYPE_WALL, true, CallbackToCheckCoins);
            else Valbezo.Ads.Instance.ShowRewardedAds(ERewardedAdsType.E_REWARDED_ADS_TYPE_OFFER_VIDEO, true, CallbackToCheckCoins);
        }
    }

    void OnEnable()
    {
        bool adAvailable = Valbezo.Ads.Instance.IsRewardedAdsAvailable(ERewardedAdsType.E_REWARDED_ADS_TYPE_ANY);
        if (_toBeSetInactiveIfNoFreeCoins != null && !adAvailable)
        {
            _toBeSetInactiveIfNoFreeCoins.SetActive(false);
        }
    }

    /// <summary>
    /// Marks the tutorial as seen before opening the ad, so cancelling the ad still skips the
    /// tutorial next time.
    /// </summary>
    private void OnTutoOkClick()
    {
        Valbezo.Game.UserSettings.Instance.SetStoredValue(Valbezo.Game.EEnvDict.E_USER, "HasAlreadyWatchFreeCoinsTuto", true);
        if (_offerWall)
            Valbezo.Ads.Instance.ShowRewardedAds(ERewardedAdsType.E_REWARDED_ADS_TYPE_WALL, true, CallbackToCheckCoins);
        else Valbezo.Ads.Instance.ShowRewardedAds(ERewardedAdsType.E_REWARDED_ADS_TYPE_OFFER_VIDEO, true, CallbackToCheckCoins);
    }

    /// <summary>
    /// A false result credits nothing.
    /// </summary>
    private void CallbackToCheckCoins(bool result)
    {
        if (result)
        {
            Valbezo.Ads.Instance.CheckRewardedCoinsOnAds(ERewardedAdsType.E_REWARDED_ADS_TYPE_ANY, CallbackToSaveCoins);
        }
    }

    /// <summary>
    /// For each offer, the coins are given and the saved totals grow. For example, totals of 3 and
    /// 150 with an offer of 40 become 4 and 190.
    /// </summary>
    public static void CallbackToSaveCoins(System.Collections.Generic.List<Valbezo.OfferData> list)
    {
        foreach(Valbezo.OfferData offer in list)
        {
            if(offer.Amount > 0)
            {
                Valbezo.Shop.Instance.GetGameItem(Valbezo.Shop.Instance.MoneyName).Give(offer.Amount);
                int nbFreeTransaction = 0;
                int nbFreeCoin = 0;
                // A missing counter starts from zero.
                if(Valbezo.Game.UserSettings.Instance.GetStoredValue(Valbezo.Game.EEnvDict.E_USER,"totalNumberOfFreeTransactions", out nbFreeTransaction) == false)
                {
                    nbFreeTransaction = 0;
                }
                if(Valbezo.Game.UserSettings.Instance.GetStoredValue(Valbezo.Game.EEnvDict.E_USER,"totalNumberOfCoinsEarnedInFreeTransactions", out nbFreeCoin) == false)
                {
                    nbFreeCoin = 0;
                }
                ++nbFreeTransaction;
                nbFreeCoin += offer.Amount;
                Valbezo.Game.UserSettings.Instance.SetStoredValue(Valbezo.Game.EEnvDict.E_USER, "totalNumberOfFreeTransactions", nbFreeTransaction);
                Valbezo.Game.UserSettings.Instance.SetStoredValue(Valbezo.Game.EEnvDict.E_USER, "totalNumberOfCoinsEarnedInFreeTransactions", nbFreeCoin);
                CoinsPopupManager.DisplayHasWatchVideo(offer.Amount);
                if (OnFreeCoinOfferReceived != null)
                {
                    OnFreeCoinOfferReceived(offer.Amount);
                }
            }
            // Errors are logged even when the same offer also paid out coins.
            if(offer.ErrorString.Length > 0)
            {
                Debug.Log("AdsOfferwall: error = " + offer.ErrorString);
            }
        }
        // Coins are reported as spent only after the settings save returns OK.
        Valbezo.Game.ESaveValbezoError saveResult = Valbezo.Game.UserSettings.Instance.Synchronize();
        if(saveResult == Valbezo.Game.ESaveValbezoError.NoError)
        {
            Valbezo.Ads.Instance.SpendRewardCoins(list);
        }
    }
}
