/*
 * Drives a Facebook panel that pays in-game money for liking two pages and switches the connect
 * button between connect and connected. Awake decides whether the build is premium. Init then
 * caches child widgets by name, and Start subscribes to the static login and logout events before
 * the first updateUI. Like states arrive in LikesConfirmation, which is requested after a login
 * and whenever the app resumes. Each confirmed like pays a bonus once, and every path ends in
 * updateUI, which reads the two liked flags and the session state.
 */
using UnityEngine;
using Valbezo;
using Valbezo.Game;

public class FacebookCavemenScreen : MonoBehaviour
{
    /// <summary>
    /// Page identifiers passed to RequestLikes and IsLiked; AMAID drives the GARTARO flags and
    /// bonus, ValbezoID the Valbezo ones.
    /// </summary>
    private const string ValbezoID = "PAGE_ID_1";
    private const string AMAID = "PAGE_ID_2";

    [SerializeField]
    private AbstractValbezoPopup _popupConfirmPrefab = null;

    [SerializeField]
    private UIPanel _facebookPanel;

    [SerializeField]
    private UIPanel _mainMenuPanel;

    private UIButton _connectButton = null;
    private UISprite _GARTAROCoins = null;
    private UISprite _ValbezoCoins = null;
    private UILabel _GARTAROFree = null;
    private UILabel _ValbezoFree = null;
    private UILabel _GARTAROLikeAmount = null;
    private UILabel _ValbezoLikeAmount = null;

    private UISprite _GARTAROContainer;
    private UISprite _ValbezoContainer;


    [SerializeField]
    private int GivenBonusDollar = 100;

    [SerializeField]
    private GameObject _freeCoinsGARTARO;

    [SerializeField]
    private GameObject _freeCoinsValbezo;


    private bool _isValbezoPageLiked = false;
    private bool _isGARTAROPageLiked = false;

    private bool _isLoginSucceeded = false;
    private bool _isloggedOut = false;

    private bool _isPremium = false;

    void Awake()
    {
        // Awake runs before Start, so _isPremium is settled before Init runs; a premium build
        // drops the free-coin objects and later skips every like widget.
        if (null != (BuildConfigVariables.Instance) && (BuildConfigVariables.Instance.GetVariable("valbezo.application.type") == "premium"))
        { 
            _isPremium = true;
            Destroy(_freeCoinsGARTARO.gameObject);
            Destroy(_freeCoinsValbezo.gameObject);
        }
    }


    void Start()
    {
        Init();

        FacebookManager.loginSucceededEvent += OnFacebookLogin;
        FacebookManager.loggedOutEvent += OnFacebookLogout;

		updateUI();
    }

    void OnDestroy()
    {
        FacebookManager.loginSucceededEvent -= OnFacebookLogin;
        FacebookManager.loggedOutEvent -= OnFacebookLogout;
    }

    public void OnBack()
    {
        NavigationManager.LaunchSwitchStatic(GetComponent<UIPanel>(), _mainMenuPanel, ETransitionType.FromLeft);
    }

    
    // ===============================
    // UI Update
    // ===============================
    private void Init()
    {
        if (!_isPremium)
        {
            // GetComponentsInChildren without includeInactive only returns widgets on active
            // objects, so each named child must be active here, or its field stays null and
            // updateUI fails on it.
            UILabel[] labels = GetComponentsInChildren<UILabel>();
            foreach (UILabel l in labels)
            {
                if (l.name.Equals("Label_AmountGARTARO"))
                {
                    _GARTAROLikeAmount = l;
                }
                else if (l.name.Equals("Label_AmountValbezo"))
                {
                    _ValbezoLikeAmount = l;
                }
                else if (l.name.Equals("Label_FreeGARTARO"))
                {
                    _GARTAROFree = l;
                }
                else if (l.name.Equals("Label_FreeValbezo"))
                {
                    _ValbezoFree = l;
                }
            }

            UISprite[] default_sprites = GetComponentsInChildren<UISprite>();
            foreach (UISprite s in default_sprites)
            {
                if (s.name.Equals("Sprite_CoinsGARTARO"))
                {
                    _GARTAROCoins = s;
                }
                else if (s.name.Equals("Sprite_CoinsValbezo"))
                {
                    _ValbezoCoins = s;
                }
                else if (s.name.Equals("Sprite_ContainerGARTARO"))
                {
                    _GARTAROContainer = s;
                }
                else if (s.name.Equals("Sprite_ContainerValbezo"))
                {
                    _ValbezoContainer = s;
                }
            }
        }

        // The connect button is looked up in every build, since updateUI relabels it even when
        // premium.
        UIButton[] buttons = GetComponentsInChildren<UIButton>();
        foreach (UIButton b in buttons)
        {
            if (b.name.Equals("Button_Connect"))
            {
                _connectButton = b;
            }
        }
    }


    void OnApplicationPause(bool bPause)
    {
        // bPause is false when the app resumes, for example after the like buttons opened a
        // browser, so the like state is fetched again.
        if (!bPause)
        {
            Facebook.Instance.RequestLikes(LikesConfirmation, new string[] { AMAID, ValbezoID });
        }
    }

    void GiveBonusMoneyOnce(string page)
    {
        int val;
        // Only the presence of the key, the page id followed by "Given", matters: when nothing is
        // stored yet the bonus is paid and 1 is stored, so later calls for that page pay nothing.
        if (!UserSettings.Instance.GetStoredValue(EEnvDict.E_SAVED, page + "Given", out val))
        {
            Shop.Instance.GetGameItem(Shop.Instance.MoneyName).Give(GivenBonusDollar);
            UserSettings.Instance.SetStoredValue(EEnvDict.E_SAVED, page + "Given", 1);
        }
    }

    // ===============================
    // Signal Event
    // ===============================
    void OnConnectClick()
    {
        Debug.Log("[FacebookPanel] OnConnectClick");
        Facebook p = Facebook.Instance;
        if (p == null)
            return;

        // With a live session the click asks for confirmation first; the popup arguments are the
        // title and description keys, this object's name and "YesConfirm", the name of the logout
        // handler below.
        if (p.IsSessionValid())
        {
            object[] popupArgs = new object[4] {
                            "FacebookMenu_DisconnectConfirmTitle",
                            "FacebookMenu_DisconnectConfirmDesc",
                            name,
                            "YesConfirm"
				    };
            NotificationsManager.AskForPopup(_popupConfirmPrefab, transform.parent.transform, popupArgs);
        }
        else
        {
            // Without a session the click logs in; OnFacebookLogin then follows through the
            // subscribed event.
            p.Login();
        }
    }

    void YesConfirm()
    {
        if (Facebook.Instance != null)
        {
            Facebook.Instance.Logout();
            // Refreshes straight after Logout; the logout event reaches updateUI again through
            // OnFacebookLogout.
            updateUI();
        }
    }

    void OnGARTAROLikeClick()
    {
        Application.OpenURL("https://www.facebook.com/PAGE_ID_2");
    }

    void OnValbezoLikeClick()
    {
        Application.OpenURL("https://www.facebook.com/PAGE_ID_1");
    }


    // ===============================
    // Signal Callback
    // ===============================
    private void updateUI()
    {

        if (!_isPremium)
        {

            // A liked page hides its amount, coin sprite and free label and deactivates its
            // container, so the offer disappears once the reward is earned.
            _GARTAROLikeAmount.enabled = !_isGARTAROPageLiked;
            _GARTAROCoins.enabled = !_isGARTAROPageLiked;
            _GARTAROFree.enabled = !_isGARTAROPageLiked;
            _GARTAROContainer.gameObject.SetActive(!_isGARTAROPageLiked);

            _ValbezoLikeAmount.enabled = !_isValbezoPageLiked;
            _ValbezoCoins.enabled = !_isValbezoPageLiked;
            _ValbezoFree.enabled = !_isValbezoPageLiked;
            _ValbezoContainer.gameObject.SetActive(!_isValbezoPageLiked);
        }

        // Only the current session state chooses the connect label key.
        if (Facebook.Instance.IsSessionValid())
        {
            _connectButton.GetComponentInChildren<UILabelValbezo>().KeyLoc = "FacebookMenu_Connected";
        }
        else
        {
            _connectButton.GetComponentInChildren<UILabelValbezo>().KeyLoc = "FacebookMenu_Connect";
        }
    }

    void LikesConfirmation(bool success)
    {
        Facebook facebook = Facebook.Instance;
        // On a failed request both liked flags keep their previous values, yet the UI is still
        // refreshed. Example: a confirmation with only the AMAID page liked sets
        // _isGARTAROPageLiked, pays that bonus if it was never paid and hides the GARTARO offer.
        if (success)
        {
            _isGARTAROPageLiked = facebook.IsLiked(AMAID);
            _isValbezoPageLiked = facebook.IsLiked(ValbezoID);

            if (_isGARTAROPageLiked)
            {
                GiveBonusMoneyOnce(AMAID);
            }

            if (_isValbezoPageLiked)
            {
                GiveBonusMoneyOnce(ValbezoID);
            }
        }
        updateUI();
    }

    void OnFacebookLogin()
    {
        _isLoginSucceeded = true;
        // The UI is refreshed now for the connect label, and again when LikesConfirmation returns
        // with the liked pages.
        Facebook.Instance.RequestLikes(LikesConfirmation, new string[] { AMAID, ValbezoID });
        updateUI();
    }

    void OnFacebookLogout()
    {
        _isloggedOut = true;
        updateUI();
    }
}
