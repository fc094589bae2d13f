/*
 * Drives the menus' top banner. It keeps the money label in step with the shop's money event,
 * shows XP progress and grade from ScoreManager level info, toggles the promo and offer buttons,
 * and shows a banner ad together with an instantiated banner object while enabled. Awake publishes
 * the instance through a static property, which the static name helpers rely on. After a run,
 * DisplayXPAnimation plays a tween that calls XpBarAnimation by name. XpBarAnimation waits for the
 * TextCounter on the XP label to finish, and then EndXpUpdate refreshes the bar and raises
 * XpAnimationFinished.
 */
using UnityEngine;
using System.Collections.Generic;
using Valbezo;

public class TopBannerScreenEvents : MonoBehaviour
{
#region down_right_money_management
    public UILabel _LabelMoney;

    private void CashClick()
    {
        CoinsPopupManager.DisplayCoinsPopup();
    }
#endregion

#region Top Banner
    public UILabel labelGrade;

    [SerializeField]
    private UIButton _promoButton = null;

    [SerializeField]
    private UIFilledSprite _xpBar;

    [SerializeField]
    private UILabel _xpStats;

    [SerializeField]
    private UILabel _xpLevelThreshold;

    [SerializeField]
    private UILabel _xpWon;

    [SerializeField]
    private UISprite _gradeSprite;

    [SerializeField]
    private UILabel _profileName;

    public UIAnchor refAnchorForPopup;

    public UIButton offerButton;
    /// <summary>
    /// Update hides the offer button while this is true and shows it while it is false.
    /// </summary>
    bool _bHideOfferWall;

    public AbstractValbezoPopup popupDollar;
    private UIPanel _localPopupCommon;
    private UIPanel _localPopupDollar;

    [SerializeField]
    private GameObject _bannerAds = null;
    private GameObject _bannerAdsInstance = null;

    /// <summary>
    /// Runs when all popups or all floating texts have finished. It shows the banner again only if
    /// neither kind is still displayed, so the banner does not come back over a notification.
    /// </summary>
    void RelaunchAds()
    {
        Valbezo.GameItem ads = Valbezo.Shop.Instance.GetGameItem("NoAdvertisementItem");
        if (ads != null && ads.IsOwned)
            Valbezo.Ads.DisableAds();
        if (!NotificationsManager.DisplayingPopup && !NotificationsManager.DisplayingFloatingText)
            Valbezo.Ads.Instance.ShowBanner(name);
    }

    void OnEnable()
    {
        NotificationsManager.AllPopupAreFinished            += RelaunchAds;
        NotificationsManager.AllFloatingTextAreFinished     += RelaunchAds;
        Valbezo.Shop.Instance.moneyHasChangedEvent            += MoneyHasChanged;
        // The money event only fires on change, so the current amount is written once on enable.
        _LabelMoney.text                                      = Valbezo.Shop.Instance.CurrentMoney.ToString();
        
        Debug.Log("[Ads] Valbezo.Ads.ShowBanner.");
        Valbezo.GameItem ads = Valbezo.Shop.Instance.GetGameItem("NoAdvertisementItem");
        if (ads != null && ads.IsOwned)
            Valbezo.Ads.DisableAds();
        // Unlike RelaunchAds, this shows the banner without checking for open notifications.
        Valbezo.Ads.Instance.ShowBanner(name);

        ScoreManager.LevelInfo levelInfo = ScoreManager.GetCurrentLevelInfo();
        ManageXp(levelInfo);
        Debug.Log("[Gameplay] Current XP " + levelInfo.currentXp);

        _xpWon.text         = string.Empty;
        _xpWon.gameObject.SetActive(false);
        // The promo button depends on at least one offer existing, while the offer button reuses
        // the last _freeEnable set by EnablePromosOffers.
        _promosEnable        = PromoMenuScreen.HasAtLeastOneOffer();
        offerButton.isEnabled = _freeEnable;
        _promoButton.isEnabled = _promosEnable;
        // The cached static name is shown only while the social session is valid.
        if (!Facebook.Instance.IsSessionValid())
             _profileName.text   = string.Empty;
        else _profileName.text   = _sProfileNameFromFacebook;
        CheckFacebookName();
        
        // A new copy is made on every enable and destroyed in OnDisable, so at most one exists per
        // enabled period.
        _bannerAdsInstance = (GameObject)GameObject.Instantiate(_bannerAds);
        NavigationManager.SetActiveState(_bannerAdsInstance.transform, true);
    }

    void OnDisable()
    {
        Debug.Log("[Ads] Valbezo.Ads.HideBanner.");
        Valbezo.Ads.Instance.HideBanner();

        Destroy(_bannerAdsInstance);
        
        NotificationsManager.AllPopupAreFinished -= RelaunchAds;
        NotificationsManager.AllFloatingTextAreFinished -= RelaunchAds;
        Valbezo.Shop.Instance.moneyHasChangedEvent -= MoneyHasChanged;
    }

    void Awake()
    {
        // Instance points at the last object that ran Awake.
        _instance = this;
    }


    bool _promosEnable      = true;
    bool _freeEnable      = true;

    private static TopBannerScreenEvents _instance;
    public static TopBannerScreenEvents Instance
    {
        get { return _instance; }
    }

    /// <summary>
    /// These fields are static, so the requested flag and the cached name are shared by every
    /// instance and outlive a single banner.
    /// </summary>
    private static bool     _FacebookNameAsked      = false;
    private static string   _sProfileNameFromFacebook = string.Empty;
    /// <summary>
    /// Logs an error on every call. Besides that, it only marks the name as requested once the
    /// session is valid; it sets no label.
    /// </summary>
    public static void CheckFacebookName()
    {
        Debug.LogError("Obsolete");
        if (Facebook.Instance.IsSessionValid() &&
            !TopBannerScreenEvents._FacebookNameAsked)
        {
            TopBannerScreenEvents._FacebookNameAsked = true;
        }
    }

    /// <summary>
    /// Goes through Instance, so Awake must have run first. It clears the label and the cache and
    /// allows the name to be requested again.
    /// </summary>
    public static void ResetFacebookName()
    {
        TopBannerScreenEvents.Instance._profileName.text     = string.Empty;
        TopBannerScreenEvents._sProfileNameFromFacebook     = string.Empty;
        TopBannerScreenEvents._FacebookNameAsked            = false;
    }

    /// <summary>
    /// The promo button needs both the flag and an available offer. For example, enable = true with
    /// no offers leaves promos disabled but the offer button enabled.
    /// </summary>
    public void EnablePromosOffers(bool enable)
    {
        _promosEnable = enable && PromoMenuScreen.HasAtLeastOneOffer();
        _promoButton.isEnabled = _promosEnable;
        _freeEnable            = enable;
        offerButton.isEnabled = _freeEnable;
    }
    /// <summary>
    /// Changes only the button, not _promosEnable, so the next OnEnable derives the state again
    /// from the offers.
    /// </summary>
    public void SetInPromoMenu(bool inPromoMenu)
    {
        _promoButton.isEnabled = !inPromoMenu;
    }

    /// <summary>
    /// SetActive is called only when the wanted state differs from the current one. The offer
    /// button follows _bHideOfferWall, and the promo button is hidden while in game.
    /// </summary>
    void Update()
    {
        bool freeActive = offerButton.gameObject.activeSelf;
        if (_bHideOfferWall && freeActive)
        {
            offerButton.gameObject.SetActive(false);
        }
        else if (!_bHideOfferWall && !freeActive)
        {
            offerButton.gameObject.SetActive(true);
        }
        
        bool promoActive = _promoButton.gameObject.activeSelf;
        if (ValbezoGame.IsInGame() && promoActive)
        {
            _promoButton.gameObject.SetActive(false);
        }
        else if (!ValbezoGame.IsInGame() && !promoActive)
        {
            _promoButton.gameObject.SetActive(true);
        }
    }

    /** Updates the XP bar, the XP labels and the grade from the given level info */
    public void ManageXp(ScoreManager.LevelInfo currentLevelInfo)
    {
        _xpBar.fillAmount = currentLevelInfo.Progression;

        // A zero or negative delta means the level has no next step. The label then shows the
        // threshold of levels[levelIndex - 1] twice, for example "5000 / 5000", which needs
        // levelIndex to be at least 1.
        if(currentLevelInfo.CurrentLevelDeltaXp > 0)
        {
            _xpStats.text = currentLevelInfo.CurrentXpInLevel.ToString();
            _xpLevelThreshold.text = " / " + currentLevelInfo.CurrentLevelDeltaXp;
        }
        else
        {
            ScoreManager.Level level = StaticGameData.levels[currentLevelInfo.levelIndex - 1];
            _xpStats.text = level.xpThreshold.ToString();
            _xpLevelThreshold.text = " / " + level.xpThreshold.ToString();
        }

        labelGrade.GetComponent<UILabelValbezo>().KeyLoc = currentLevelInfo.keyLoc;

        _gradeSprite.spriteName = currentLevelInfo.spriteName;
        // Resizes the sprite to its native pixel size after the sprite name changes.
        _gradeSprite.MakePixelPerfect();
    }

    /// <summary>
    /// Called directly, or by name from the tween's callWhenFinished, so renaming it breaks the
    /// tween callback without a compile error. It only subscribes EndXpUpdate; the counting on the
    /// XP label must be started elsewhere.
    /// </summary>
    void XpBarAnimation()
    {
        _xpStats.GetComponent<TextCounter>().EndTextCounting -= EndXpUpdate;
        _xpStats.GetComponent<TextCounter>().EndTextCounting += EndXpUpdate;
    }

    /** Displays the XP won during the run and plays its scale animation */
    public void DisplayXPAnimation()
    {
        _xpWon.gameObject.SetActive(true);
        // With no XP earned, the "+N" tween is skipped and the method waits straight away for the
        // counter to end.
        if (CavemenSingleton.ScoreManagerInstance.NbXpEarned > 0)
        {
            _xpWon.text = "+" + CavemenSingleton.ScoreManagerInstance.NbXpEarned;
            TweenScale ts = _xpWon.GetComponent<TweenScale>();
            ts.Play(true);
            ts.eventReceiver = base.gameObject;
            // The tween invokes this method name on base.gameObject when it finishes.
            ts.callWhenFinished = "XpBarAnimation";
        }
        else
        {
            XpBarAnimation();
        }
    }

    void EndXpUpdate()
    {
        _xpWon.gameObject.SetActive(false);

        // Reads the level info again so the bar, the labels and the grade show the XP just gained.
        ManageXp(ScoreManager.GetCurrentLevelInfo());

        if (XpAnimationFinished != null)
        {
            XpAnimationFinished();
        }
    }

    public delegate void XpAnimationFinishedHandler();
    public event XpAnimationFinishedHandler XpAnimationFinished;

    private void MoneyHasChanged(int newMoney)
    {
        _LabelMoney.text = newMoney.ToString();
    }
    /// <summary>
    /// Accepts only an exact Dictionary&lt;string, object&gt; result, not a subclass, and updates
    /// the cached name and the label of _instance. Errors are logged only.
    /// </summary>
    private static void facebookLoginGetMeAnswer(string error, object result)
    {
        if (error != null)
            Debug.LogError(error);
        else if (result.GetType() == typeof(Dictionary<string, object>))
        {
            Dictionary<string, object> dict = (Dictionary<string, object>)result;
            if (dict.ContainsKey("name"))
            {
                _sProfileNameFromFacebook = (string)dict["name"];
                _instance._profileName.text = _sProfileNameFromFacebook;
            }
        }
    }
#endregion
}
