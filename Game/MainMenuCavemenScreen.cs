/*
 * Drives the main menu screen: Awake registers it in CavemenSingleton and hides it, and the first
 * OnEnable runs the launch sequence. That sequence is a splash interstitial, then either a Google
 * Play sign-in popup or the daily gift. Later OnEnable calls show a regular interstitial and then
 * the daily gift. onSwitchMiddle refreshes the money and best score labels and the visibility of
 * buttons from the shop, user settings, game center and plugin state. It runs again whenever a
 * popup or sign-in may have changed that state. The On* handlers either switch panels through
 * NavigationManager or slide a panel in with paired TweenPosition components that FinishTransition
 * later removes.
 */
using UnityEngine;

public class MainMenuCavemenScreen : MonoBehaviour
{
    [SerializeField]
    private UIPanel _gameModeMenu = null;
    [SerializeField]
    private UIPanel _optionsMenu = null;
    [SerializeField]
    private UIPanel _facebookMenu = null;
    [SerializeField]
    private UIPanel _profilMenu = null;
    [SerializeField]
    private UIPanel _shopMenu = null;
    [SerializeField]
    private UIPanel _offersMenu = null;

    // Popup
    [SerializeField]
    private AbstractValbezoPopup _dailyGift = null;

    [SerializeField]
    private UILabel _money = null;

    [SerializeField]
    private UILabel _bestScore = null;

    // Google play
    [SerializeField]
    private AbstractValbezoPopup _GoogleRegisterPopup = null;

    [SerializeField]
    private UIButton _signInBtn = null;

    [SerializeField]
    private GameObject _loginBox = null;

    [SerializeField]
    private UISprite _spriteloginBox = null;

    [SerializeField]
    private UIButton _achievementsBtn = null;

    [SerializeField]
    private UIButton _leaderboardsBtn = null;

    [SerializeField]
    private GameObject _shopButton = null;

    [SerializeField]
    private GameObject _leaveButton = null;

    [SerializeField]
    private UIButton _getMoreGameButton = null;

    [SerializeField]
    private UIButton _facebookButton = null;

    [SerializeField]
    private UIButton _offersButton = null;

    [SerializeField]
    private UIPanel _loadingPanel = null;

    [SerializeField]
    private SimpleFx _soundStartGame = null;

    /// <summary>
    /// Marks that the first-launch sequence in OnEnable has already run, so later enables take the
    /// interstitial path instead.
    /// </summary>
    private bool _hasAlreadySeenMainScreen = false;

    /// <summary>
    /// True while ShowDailyGift is subscribed to NotificationsManager.AllPopupAreFinished, so that
    /// ShowDailyGift can unsubscribe itself exactly once.
    /// </summary>
    private bool _registeredAllPopupFinished = false;
    /// <summary>
    /// Set on the first enable when the launch counts as a first start, so the splash callback
    /// shows the Google popup instead of the daily gift.
    /// </summary>
    private bool _bShouldLaunchPopupGoogle = false;
    /// <summary>
    /// True while ShowSplashScreen is subscribed to onInitializationDone, so it can unsubscribe
    /// itself when it fires.
    /// </summary>
    private bool _bRegisterdToInitializationDone = false;

    /// <summary>
    /// The two tweens created by the last MovePanelFromRight call, kept so that FinishTransition
    /// can remove them.
    /// </summary>
    private TweenPosition _tweenerDest = null;
    private TweenPosition _tweenerOrigin = null;

    void Awake()
    {
        // public reference
        CavemenSingleton.MainMenuCavemenScreen = this;
        // Starts hidden; EnableMenu also runs onSwitchMiddle, so the labels and buttons are filled
        // in even before the screen is shown.
        EnableMenu(false);

        // Button visibility depends on game center features that may not be known yet, so it is
        // refreshed once initialization completes.
        ValbezoGame.onInitializationDone += HandleGameCenterButtonsOnInitDone;

        bool alreadyStarted;
        // The stored flag is read, but the first-start branch is empty, so the key ends up true on
        // every Awake no matter what was read.
        if (Valbezo.Game.UserSettings.Instance.GetStoredValue(Valbezo.Game.EEnvDict.E_Global, "alreadyStarted", out alreadyStarted) && !alreadyStarted)
        {
            // first start
        }
        Valbezo.Game.UserSettings.Instance.SetStoredValue(Valbezo.Game.EEnvDict.E_Global, "alreadyStarted", true);

        // Remove ads / offers etc on premium versions
        if (BuildConfigVariables.Instance != null && BuildConfigVariables.Instance.GetVariable("valbezo.application.type") == "premium")
        {
            // Premium builds are given one CoinMultiplierItem1 and lose the offers button.
            Valbezo.Shop.Instance.GetGameItem("CoinMultiplierItem1").SetOwnedCount(1);
            Destroy(_offersButton.gameObject);
        }
    }

    // When Social Init has finished
    private void HandleGameCenterButtonsOnInitDone()
    {
        // Unsubscribes first so the handler runs only once per subscription.
        ValbezoGame.onInitializationDone -= HandleGameCenterButtonsOnInitDone;
        HandleGameCenterButtons();
    }

    void OnEnable()
    {
        if (_hasAlreadySeenMainScreen == false)
        {
            _hasAlreadySeenMainScreen = true;

			// If the key was never stored, GetStoredValue returns false and the else branch runs,
			// so a missing key counts as a first start just like a stored true.
			bool isFirstStart = false;
            // If first time launch the app, ad will be displayed inside the splash so we do not want perform the Interstitial logic
            if (Valbezo.Game.UserSettings.Instance.GetStoredValue(Valbezo.Game.EEnvDict.E_Global, "SplashFirstStart", out isFirstStart) && isFirstStart == false)
            {
                InterstitialManager.ActivateInterstitials = true;
            }
            // Else, we desactivate interstitial logic display
            else
            {
                InterstitialManager.ActivateInterstitials = false;
                _bShouldLaunchPopupGoogle = true;
            }

            // We remove the splashFirstStart
            Valbezo.Game.UserSettings.Instance.SetStoredValue(Valbezo.Game.EEnvDict.E_Global, "SplashFirstStart", false);

            // If game center(google play) has not been initialised
            // we delay the SplashScreen display
            if (ValbezoGame.IsInitialized)
            {
                ShowSplashScreen();
            }
            else
            {
                _bRegisterdToInitializationDone = true;
                // ShowSplashScreen unsubscribes itself through _bRegisterdToInitializationDone
                // when this event fires.
                ValbezoGame.onInitializationDone += ShowSplashScreen;
            }
        }
        else
        {
            // Display interstitial
            InterstitialManager.Instance.ShowInterstitial((res) =>
            {
                // The daily gift check runs after the interstitial callback, whatever result it
                // reports.
                ShowDailyGift();
            });
        }
    }

    /// <summary>
    /// This parameterless Destroy is the class's own method; calls with an argument elsewhere in
    /// the class resolve to UnityEngine.Object.Destroy.
    /// </summary>
    private void Destroy()
    {
        // Clearing the static reference keeps other code from reaching a destroyed screen.
        CavemenSingleton.MainMenuCavemenScreen = null;
    }

    void OnDestroy()
    {
        Destroy();
    }

    public void EnableMenu(bool enabled)
    {
        NavigationManager.SetActiveState(this.transform, enabled);
        onSwitchMiddle();
    }

    private void HandleShopButton()
    {
        bool tutorialEnded = false;
		// The shop button shows only when TutorialEnded is stored and true; a missing key hides
		// it.
		bool shopVisible = Valbezo.Game.UserSettings.Instance.GetStoredValue(Valbezo.Game.EEnvDict.Player, "TutorialEnded", out tutorialEnded) && tutorialEnded;

        _shopButton.SetActive(shopVisible);
    }

    public void StartLoadingInGame()
    {
        bool tutorialEnded;
        Valbezo.Game.UserSettings.Instance.GetStoredValue(Valbezo.Game.EEnvDict.Player, "TutorialEnded", out tutorialEnded);

        // LevelToSelect key is used for level selection
        if (tutorialEnded)
        {
            // After the tutorial, the player picks a mode in _gameModeMenu instead of going
            // straight into a level.
            NavigationManager.LaunchSwitchStatic(this.gameObject.GetComponent<UIPanel>(), _gameModeMenu, ETransitionType.FromTop);
        }
        else
        {
            // start the tuto level automatically
            // Warning : This present code is very hacky but Tutorial Works :/
            NavigationManager.SetActiveState(this.GetComponent<UIPanel>().transform, false);
            NavigationManager.SetActiveState(_loadingPanel.transform, true);

            if (_soundStartGame != null)
                _soundStartGame.StartFx();

            // The tutorial level is chosen through the LevelToSelect setting, which
            // StartSelectedLevel reads to decide what to start.
            Valbezo.Game.UserSettings.Instance.SetStoredValue(Valbezo.Game.EEnvDict.Player, "LevelToSelect", "Tutorial");
            CavemenSingleton.MenuFlow.StartSelectedLevel();
        }
    }

    /// <summary>
    /// Show the splash screen
    /// </summary>
    private void ShowSplashScreen()
    {
        if (_bRegisterdToInitializationDone)
        {
            _bRegisterdToInitializationDone = false;
            ValbezoGame.onInitializationDone -= ShowSplashScreen;
        }

        // While the splash interstitial is on screen, the Android back button is handed to the ads
        // system; the callback hands it back by clearing the handler.
        NavigationManager.Instance.BackNavigationAndroidHandler = Valbezo.Ads.Instance.BackNavigationAndroidHandler;
        Valbezo.Ads.Instance.ShowSplashInterstitial((res) =>
        {
            NavigationManager.Instance.BackNavigationAndroidHandler = null;
            if (_bShouldLaunchPopupGoogle)
            {
                LaunchPopupGoogle();
            }
            else
            {
                ShowDailyGift();
            }
        });
    }

    /// <summary>
    /// Launch google play popup if it is enabled
    /// </summary>
    private void LaunchPopupGoogle()
    {
        // Google Play
        if (Valbezo.PlatformBridge.Instance.IsPluginEnabled("com.valbezo.googleplaygameservice"))
        {
            // Ask for popup
            if (_GoogleRegisterPopup != null)
            {
                // Parameters for the popup: the localization keys for its title and description,
                // this object's name, and the name of the method to call on login
                // (OnGoogleLoginClick).
                object[] popupParams = new object[] { "GoogleGameServices_PopupTitle", "GoogleGameServices_PopupDesc", this.name, "OnGoogleLoginClick" };

                _registeredAllPopupFinished = true;
                // ShowDailyGift waits until every queued popup, including this one, has closed.
                NotificationsManager.AllPopupAreFinished += ShowDailyGift;
                NotificationsManager.AskForPopup(_GoogleRegisterPopup, transform, popupParams);
            }
            else
            {
                ValbezoDebug.LogWarning("[MainMenu] Needed to display google register popup but it was null!");
            }
        }
        else
        {
            // Without the Google Play plugin, the flow goes straight to the daily gift.
            ShowDailyGift();
        }
    }

    /// <summary>
    /// Show the DailyGift popup if needs
    /// </summary>
    private void ShowDailyGift()
    {
        if (_registeredAllPopupFinished)
        {
            _registeredAllPopupFinished = false;
            // Buttons are refreshed here because the player may have signed in from the Google
            // popup.
            HandleGameCenterButtons();
            HandleOtherButtons();
            NotificationsManager.AllPopupAreFinished -= ShowDailyGift;
        }

        if (DailyGiftManager.Instance.TodayGiftAvailable)
        {
            NotificationsManager.AskForPopup(_dailyGift);
        }
    }

    private void onSwitchMiddle()
    {
        HandleGameCenterButtons();
        HandleHighScoreDisplay();
        HandleOtherButtons();
        HandleShopButton();
    }

    private void HandleGameCenterButtons()
    {
        // Unless both achievements and leaderboards are supported, all three game center widgets
        // are hidden, including the login box.
        if (!Valbezo.UserGameCenter.Instance.HasFeature(Valbezo.EUserGameCenterSytemUI.Achievements) ||
            !Valbezo.UserGameCenter.Instance.HasFeature(Valbezo.EUserGameCenterSytemUI.Leaderboards))
        {
            if (_achievementsBtn != null)
            {
                NGUITools.SetActive(_achievementsBtn.gameObject, false);
            }
            if (_leaderboardsBtn != null)
            {
                NGUITools.SetActive(_leaderboardsBtn.gameObject, false);
            }
            if (_loginBox != null)
            {
                NGUITools.SetActive(_loginBox, false);
            }
        }
        else
        {
            bool hasGoogleplay = Valbezo.PlatformBridge.Instance.IsPluginEnabled("com.valbezo.googleplaygameservice");
            // Achievements, leaderboards and the signed-in sprite show only when signed in. The
            // sign-in button shows only when the Google Play plugin is on and the player is not
            // signed in.
            bool signedIn = Valbezo.UserGameCenter.Instance != null ? Valbezo.UserGameCenter.Instance.IsSignedIn() : false;

            if (_achievementsBtn != null)
            {
                _achievementsBtn.gameObject.SetActive(signedIn);
            }

            if (_leaderboardsBtn != null)
            {
                _leaderboardsBtn.gameObject.SetActive(signedIn);
            }

            if (_spriteloginBox != null)
            {
                _spriteloginBox.gameObject.SetActive(signedIn);
            }

            if (_signInBtn != null)
            {
                NGUITools.SetActive(_signInBtn.gameObject, hasGoogleplay && !signedIn);
            }
        }
    }

    private void HandleHighScoreDisplay()
    {
        _money.text = Valbezo.Shop.Instance.CurrentMoney.ToString();
        int highscore = ScoreManager.HighScore(WaveManager.EDifficulty.E_DIFFICULTY_EASY);
        // Keeps the largest of the easy, normal and hard high scores. For example, 120, 300 and
        // 250 display as 300.
        highscore = highscore > ScoreManager.HighScore(WaveManager.EDifficulty.E_DIFFICULTY_NORMAL) ? highscore : ScoreManager.HighScore(WaveManager.EDifficulty.E_DIFFICULTY_NORMAL);
        highscore = highscore > ScoreManager.HighScore(WaveManager.EDifficulty.E_DIFFICULTY_HARD) ? highscore : ScoreManager.HighScore(WaveManager.EDifficulty.E_DIFFICULTY_HARD);
        _bestScore.text = highscore.ToString();
    }

    private void HandleOtherButtons()
    {
        if (_getMoreGameButton != null)
            NGUITools.SetActive(_getMoreGameButton.gameObject, Valbezo.GetMoreGames.instance != null && Valbezo.GetMoreGames.instance.IsEnabled());

        if (_facebookButton != null)
            NGUITools.SetActive(_facebookButton.gameObject, Facebook.Instance != null && Facebook.Instance.IsEnabled());
    }

    void OnOptions()
    {
        NavigationManager.LaunchSwitchStatic(this.gameObject.GetComponent<UIPanel>(), _optionsMenu, ETransitionType.FromRight);
    }

    void OnFacebook()
    {
        NavigationManager.LaunchSwitchStatic(this.gameObject.GetComponent<UIPanel>(), _facebookMenu, ETransitionType.FromRight);
    }

    void OnGetMoreGames()
    {
        // This handler assumes GetMoreGames.instance exists, which HandleOtherButtons already
        // requires before it shows the button.
        Valbezo.GetMoreGames.instance.DisplayGMG();
    }

    void OnGoogleLoginClick()
    {
        Valbezo.UserGameCenter.Instance.SignIn((result) =>
        {
            if (result == Valbezo.EUserGameCenterResult.Success)
            {
                // Buttons are refreshed only on Success; any other result leaves them unchanged.
                HandleGameCenterButtons();
            }
        });
    }

    void OnGoToAchievements()
    {
        // Each game center UI opens only when the platform reports an external system UI for it;
        // otherwise the click does nothing.
        if (Valbezo.UserGameCenter.Instance.HasExternalSystemUI(Valbezo.EUserGameCenterSytemUI.Achievements))
        {
            Valbezo.UserGameCenter.Instance.ShowAchievementsUI();
        }
    }

    void OnGoToLeaderboards()
    {
        if (Valbezo.UserGameCenter.Instance.HasExternalSystemUI(Valbezo.EUserGameCenterSytemUI.Leaderboards))
        {
            Valbezo.UserGameCenter.Instance.ShowAllLeaderboardsUI();
        }
    }

    public void OnProfil()
    {
        MovePanelFromRight(_profilMenu);
        // The destination is activated right after its slide-in tween starts. FinishTransition
        // hides this menu once the tween ends.
        NavigationManager.SetActiveState(_profilMenu.transform, true);
    }

    void OnShop()
    {
        MovePanelFromRight(_shopMenu);
        NavigationManager.SetActiveState(_shopMenu.transform, true);
    }

    void OnOffers()
    {
        NavigationManager.LaunchSwitchStatic(this.gameObject.GetComponent<UIPanel>(), _offersMenu, ETransitionType.FromRight);
    }

    private void MovePanelFromRight(UIPanel dest)
    {
        // The slide distance is the UI root's active height times the first camera's aspect, which
        // is the screen width in UI units. For example, 640 × 1.5 gives 960.
        UIRoot root = (UIRoot)FindObjectOfType(typeof(UIRoot));
        int h = root.activeHeight;
        Vector3 start = new Vector3(0, 0, 0);
        Vector3 end = new Vector3(0, 0, 0);

        Vector3 startOrigin = new Vector3(0, 0, 0);
        Vector3 endOrigin = new Vector3(0, 0, 0);

        float time = 0.5f;
        float aspect = Camera.allCameras[0].aspect;

        start.Set(h * aspect, 0, 0);
        endOrigin.Set(-h * aspect, 0, 0);

        UITweener.Method method = UITweener.Method.EaseOut;

        dest.transform.localPosition.Set(0, -h, 0);
        // The destination moves from x = +width to 0, and this menu moves from 0 to x = −width,
        // both over 0.5 s.
        TweenPosition tweenerDest = dest.gameObject.AddComponent<TweenPosition>();
        _tweenerDest = tweenerDest;
        tweenerDest.duration = time;
        tweenerDest.from = start;
        tweenerDest.to = end;
        tweenerDest.eventReceiver = this.gameObject;
        // When the destination tween ends, NGUI calls FinishTransition by name on this game
        // object.
        tweenerDest.callWhenFinished = "FinishTransition";
        tweenerDest.Play(true);
        tweenerDest.method = method;

        // This tween has no event receiver, so only the destination tween triggers
        // FinishTransition.
        TweenPosition tweener2 = this.GetComponent<UIPanel>().gameObject.AddComponent<TweenPosition>();
        _tweenerOrigin = tweener2;
        tweener2.duration = time;
        tweener2.from = startOrigin;
        tweener2.to = endOrigin;
        tweener2.Play(true);
        tweener2.method = method;
    }

    void FinishTransition()
    {
        // Hides this menu once the slide ends. It then removes both tween components so the next
        // slide adds fresh ones instead of piling them up.
        NavigationManager.SetActiveState(this.GetComponent<UIPanel>().transform, false);
        if (_tweenerDest != null)
            Destroy(_tweenerDest);
        if (_tweenerOrigin != null)
            Destroy(_tweenerOrigin);
        _tweenerDest = null;
        _tweenerOrigin = null;
    }

    void Start()
    {
        HandleButtonLeave();
    }

    void HandleButtonLeave()
    {
        // The quit button is destroyed unless the build config enables valbezo.displayQuitButton.
        if (BuildConfigVariables.Instance.GetVariableAsBool("valbezo.displayQuitButton") == false)
        {
            Destroy(_leaveButton);
        }
    }

    void OnLeave()
    {
        NavigationManager.Instance.OnExitGame();
    }
}
