/*
 * Drives the in-game heads-up display. Awake registers this component as the scene's HUD and
 * subscribes to the scene's pause, resume and exit events, and OnStartExitScene or OnDestroy
 * removes those subscriptions. Handlers shaped to match game events update the bunker life bar,
 * the ammo icons and loading bars for each weapon slot, the score multiplier badges, and pooled
 * "+N" labels that tween toward the score and dollar counters and then go back to their pools.
 * Button callbacks pause the scene through the shared PanelCommon step before switching to the
 * pause, weapon, air-support or result panel, and ScreenRect and HUDRect give the layout in UIRoot
 * units.
 */
using UnityEngine;
using System.Collections.Generic;

using Valbezo;
using System.Linq;

/// <summary>
/// One instance per in-game scene, reachable through the static Instance property once Awake has
/// run.
/// </summary>
public class HUDInGameBFFControl : MonoBehaviour
{

    public Camera          Camera_HUD;
    public UIFilledSprite  _BunkerLifeSprite;

    public WeaponHUD       simpleRifleStuff;
    public WeaponHUD       mortarStuff;
    public WeaponHUD       machinegunStuff;
    public WeaponHUD       napalmStuff;
    public WeaponHUD       ShotgunStuff;
    public WeaponHUD       grenadeStuff;
    public WeaponHUD       flamethrowerStuff;
    public WeaponHUD       bombtrailStuff;

    public ScoreHUD        scoreHud;

    /// <summary>
    /// Cleared by the first AskTopBanner call, so the banner's popup anchor is wired only once.
    /// </summary>
    private bool           _bAskForBannerFirstTime = true;

    public UIAnchor        refAnchorForPanels;
    public UIWidget        RefSpriteForHUDWidth;


    public UIPanel         permanentPanel;
    public UIAnchor        controlAnchor;
    public UIPanel         weaponPanel;
    public UIPanel         upgradePanel;
    public UIPanel         airSupportPanel;

    public UIPanel         bannerTop;
    public UIPanel         pausePanel;
    public UIPanel         resultScreenPanel;
    public AbstractValbezoPopup PopupConfirmExit;
    public AbstractValbezoPopup medalPopup;


    public UIPanel         refPanelForBorderIcons;
    // same message for all animation (can change through the scene)
    public AbstractValbezoPopup  freeAirSupportPopup;

    public GameObject rescueTeamButton;
    [SerializeField]
    GameObject _victoryPanel = null;

    public UIButton AirSupportButton;

    /// <summary>
    /// Set when the victory panel is shown; PanelCommon hides that panel but leaves this flag as it
    /// is.
    /// </summary>
    bool _displayingVictoryPanel = false;

    static int SAFEMARGINPIXEL = 2;

    private static Bunker BunkerInstance
    {
        get
        {
            return Bunker.Instance;
        }
    }
    public UIRoot HUDRoot
    {
        get { return _root; }
    }

    /// <summary>
    /// The setter drives both fill and colour from one 0..1 ratio: red = min(1, (1 - v) * 2) and
    /// green = v, so 1.0 gives (0, 1, 0) green, 0.5 gives (1, 0.5, 0) orange, and 0.25 gives (1,
    /// 0.25, 0), close to red.
    /// </summary>
    public float bunkerLife
    {
        get
        {
            return 0;
        } set
        {
            // Unity's bool conversion skips the update when the sprite is unassigned or already
            // destroyed.
            if (_BunkerLifeSprite) {
                _BunkerLifeSprite.fillAmount = value;
                _BunkerLifeSprite.color = new Color(Mathf.Min(1.0f, (1 - value)*2.0f), value, 0) ;
            }
        }
    }
    /// <summary>
    /// True between Awake and OnStartExitScene, so OnDestroy unsubscribes only when the scene exit
    /// has not already done it.
    /// </summary>
    bool _registeredOnExitScene = false;
    // called when this game object is destroyed
    private void OnDestroy()
    {
        if (_registeredOnExitScene)
        {
            OnStartExitScene();
        }
        // Releases the static accessor, so Instance returns null after this object is gone.
        _accessor.DismissAccessor();
        _accessor = null;
    }

    /// <summary>
    /// Grow by one per spawned label and are taken modulo the offset list length to pick the next
    /// start offset in rotation.
    /// </summary>
    int _scoreTweenOffsetCounter;
    int _dollarTweenOffsetCounter;

    /// <summary>
    /// Each offset list must hold at least one entry, because an empty list makes the modulo in the
    /// label handlers divide by zero.
    /// </summary>
    public List<Vector3> scoreTweenStartPositionOffsets;
    public Vector3 scoreTweenOffset;
    public List<Vector3> dollarTweenStartPositionOffsets;
    public Vector3 dollarTweenOffset;
    public Pool scoreLabelsPool;
    public Pool coinLabelsPool;

#region PANELS
    UIPanel _weaponPanel = null;
    WeaponHUD _tapweaponStuff = null;
    WeaponHUD _longpressweaponStuff = null;
    WeaponHUD _doublelongpressweaponStuff = null;
    WeaponHUD _doubleslideweaponStuff = null;

    UIPanel _airSupportMenuPanel = null;
    UIPanel _bannerTop = null;
    UIPanel _pausePanel = null;
    UIPanel _resultScreenPanel = null;

#endregion
#region ARRAYS
        UISprite[] _simpleRifleNoBulletArray = null;
  UISprite[] _simpleRifleBulletArray = null;

        UISprite[] _mortarBulletArray = null;
        UISprite[] _mortarNoBulletArray = null;

        UISprite[] _machinegunBulletArray = null;
        UISprite[] _machinegunNoBulletArray = null;

    #endregion

  [SerializeField]
    UIFilledSprite _airSupportFilledSprite;

  private bool _panelPause = false;

  private UIRoot _root;

    /* MONO BEHAVIOUR FUNCTIONS */
  public static HUDInGameBFFControl Instance {
    // Resolves through the scene accessor rather than a static field, so it yields null before
    // Awake and after OnDestroy.
    get { return _accessor == null ? null : _accessor.InGameSceneInstance.HudInGameInstance; }
  }
  static InGameScene.InGameSceneAccessor _accessor = null;
    /// <summary>
    /// Must run before anything reads Instance: it fetches the accessor, publishes this HUD on the
    /// scene and empties the air-support gauge.
    /// </summary>
    void Awake() {
    _accessor = InGameScene.GetInGameSceneAccessor();
    _accessor.InGameSceneInstance.HudInGameInstance = this;
    _airSupportFilledSprite.fillAmount = 0;
    // Removing a freshly built delegate in OnStartExitScene still works, because delegates compare
    // equal when they share the same target and method.
    InGameScene.PauseEvent += new InGameScene.func(OnPause);
    InGameScene.ResumeEvent += new InGameScene.func(OnResume);
    InGameScene.StartExitInGameSceneEvent += new InGameScene.func(OnStartExitScene);
    _registeredOnExitScene = true;
    }
    /// <summary>
    /// Also called from OnDestroy, and clears the flag so the removal does not run twice.
    /// </summary>
    void OnStartExitScene() {
    InGameScene.PauseEvent -= new InGameScene.func(OnPause);
    InGameScene.ResumeEvent -= new InGameScene.func(OnResume);
    InGameScene.StartExitInGameSceneEvent -= new InGameScene.func(OnStartExitScene);
    _registeredOnExitScene = false;
    }

    /// <summary>
    /// Returns true when no Shop exists, so the check errs toward having air support; otherwise it
    /// returns true as soon as one of the five air-support items is found owned.
    /// </summary>
    bool hasAtLeastOneAirSupport() {
    if (Shop.Instance == null)
    {
      Debug.Log("No shop, can't determine airsupport number");
      return true;
    }
    else {
      return ShopItemExistAndIsOwned(StaticGameData.airSupportAmmoRecovery) ||
        ShopItemExistAndIsOwned(StaticGameData.airSupportAreaBombing) ||
        ShopItemExistAndIsOwned(StaticGameData.airSupportFieldRepair) ||
        ShopItemExistAndIsOwned(StaticGameData.airSupportSupplies) ||
        ShopItemExistAndIsOwned(StaticGameData.airSupportIncendiaryBombing);
    }
  }

  /// <summary>
  /// Assumes Shop.Instance is not null; the only caller here checks that first.
  /// </summary>
  static bool ShopItemExistAndIsOwned(string shopItemName)
  {
    Valbezo.GameItem gameItem = Shop.Instance.GetGameItem(shopItemName);
    return gameItem != null && gameItem.IsOwned;
    
  }
    /// <summary>
    /// Each part is checked before use, so a WeaponHUD with some parts unassigned is handled; the
    /// components are disabled while their GameObjects stay active.
    /// </summary>
    void DisableAWeaponHud(WeaponHUD weaponHUD)
    {
        if(weaponHUD.AmmoCount  ) weaponHUD.AmmoCount.enabled = false;
        if(weaponHUD.WeaponActive   ) weaponHUD.WeaponActive.enabled = false;
        if(weaponHUD.WeaponInactive ) weaponHUD.WeaponInactive.enabled = false;
        if(weaponHUD.WeaponLoadingBar) weaponHUD.WeaponLoadingBar.enabled = false;
        if(weaponHUD.WeaponLoadingBarBackground ) weaponHUD.WeaponLoadingBarBackground.enabled = false;
    }
    /// <summary>
    /// Weapon types other than the four listed leave the HUD unchanged.
    /// </summary>
    public void HideAWeaponHud(AbstractWeapon.EWeaponType eWeaponType)
    {
        switch (eWeaponType)
        {
            case AbstractWeapon.EWeaponType.E_TAP:
                DisableAWeaponHud(_tapweaponStuff);
                break;
            case AbstractWeapon.EWeaponType.E_LONGPRESS:
                DisableAWeaponHud(_longpressweaponStuff);
                break;
            case AbstractWeapon.EWeaponType.E_DOUBLELONGPRESS:
                DisableAWeaponHud(_doublelongpressweaponStuff);
                break;
            case AbstractWeapon.EWeaponType.E_DOUBLEFINGERSLIDE:
                DisableAWeaponHud(_doubleslideweaponStuff);
                break;
        }
    }

    void Start()
    {
    }

    /// <summary>
    /// Sets the victory panel active without stopping game logic; a later PanelCommon call hides it
    /// again.
    /// </summary>
    void DisplayVictoryIfVictory( bool bVictory, WaveManager.MissionDescription missionDescription) {
    if (bVictory && _victoryPanel != null) {
      _displayingVictoryPanel = true;
      _victoryPanel.SetActive(true); // show it (but do not drop logic)
    }
    }

    /// <summary>
    /// The two adapters discard their event arguments and rebuild the display from the equipped
    /// weapon's current magazine, sending it through the normal shell-changed handler.
    /// </summary>
    private void ResetMachineGunAdapter(int currentNbShell, int maxNbShell)
    {
        ResetMachineGun();
    }
    private void ResetMachineGun()
    {
      // reset GUI
      AbstractWeapon weapon = AbstractWeapon.GetInstance(MissionVariables.EquippedDoubleLongPressWeapon);
      AbstractMagazine magazine=weapon.Magazine;
      OnDoubleLongPressWeaponShellChanged(magazine.magazineProperties.currentNbShells,magazine.magazineProperties.maxShells);
    }
    private void ResetSimpleRifleAdapter(GameObject go)
    {
        ResetSimpleRifle();
    }

    private void ResetSimpleRifle()
    {
      // reset GUI
      AbstractWeapon weapon = AbstractWeapon.GetInstance(MissionVariables.EquippedTapWeapon);
      AbstractMagazine magazine=weapon.Magazine;
      OnTapWeaponShellChanged(magazine.magazineProperties.currentNbShells,magazine.magazineProperties.maxShells);
    }

    /// <summary>
    /// The combo frame shows only for multipliers 2 to 5, and the switch then leaves at most one
    /// matching badge on; for example, a value of 3 shows the frame and multiplier3 only, while 1
    /// or 7 hides the frame and every badge.
    /// </summary>
    private void HandleScoreManagerMultiplierHasChangedEvent(int oldMultiplier, int newMultiplier) {

        if (newMultiplier >= 2 && newMultiplier <= 5)
        {
            scoreHud.multiplierCombo.gameObject.SetActive(true);
        }
        else
        {
            scoreHud.multiplierCombo.gameObject.SetActive(false);
        }

        switch (newMultiplier)
        {
            case 1:
                {
                    scoreHud.multiplier2.gameObject.SetActive(false);
                    scoreHud.multiplier3.gameObject.SetActive(false);
                    scoreHud.multiplier4.gameObject.SetActive(false);
                    scoreHud.multiplier5.gameObject.SetActive(false);

                    break;
                }
            case 2:
                {
                    scoreHud.multiplier2.gameObject.SetActive(true);
                    scoreHud.multiplier3.gameObject.SetActive(false);
                    scoreHud.multiplier4.gameObject.SetActive(false);
                    scoreHud.multiplier5.gameObject.SetActive(false);

                    break;
                }
            case 3:
                {
                    scoreHud.multiplier2.gameObject.SetActive(false);
                    scoreHud.multiplier3.gameObject.SetActive(true);
                    scoreHud.multiplier4.gameObject.SetActive(false);
                    scoreHud.multiplier5.gameObject.SetActive(false);

                    break;
                }
            case 4:
                {
                    scoreHud.multiplier2.gameObject.SetActive(false);
                    scoreHud.multiplier3.gameObject.SetActive(false);
                    scoreHud.multiplier4.gameObject.SetActive(true);
                    scoreHud.multiplier5.gameObject.SetActive(false);

                    break;
                }
            case 5:
                {
                    scoreHud.multiplier2.gameObject.SetActive(false);
                    scoreHud.multiplier3.gameObject.SetActive(false);
                    scoreHud.multiplier4.gameObject.SetActive(false);
                    scoreHud.multiplier5.gameObject.SetActive(true);

                    break;
                }
            default:
                {
                    scoreHud.multiplier2.gameObject.SetActive(false);
                    scoreHud.multiplier3.gameObject.SetActive(false);
                    scoreHud.multiplier4.gameObject.SetActive(false);
                    scoreHud.multiplier5.gameObject.SetActive(false);
                    break;
                }
        }
    }

    /// <summary>
    /// Writes the running total from the score manager into the counter, not nbPoints, then spawns
    /// a pooled "+nbPoints" label; currentMultipler and deadObject are not read.
    /// </summary>
    private void HandleScoreManagerPointsHaveBeenEarnedEvent(int nbPoints, int currentMultipler, Hittable deadObject) {

        UILabel nbScoreLabelHud = scoreHud.scorePoint;

        //score in ui
        nbScoreLabelHud.text = CavemenSingleton.ScoreManagerInstance.NbPoints.ToString();

        //create a label in ui and tween him
        //label pooling
        GameObject nbScoreLabel = scoreLabelsPool.GetInstance();
        // When the pool returns no instance, only the counter text changes and no floating label
        // appears.
        if (nbScoreLabel != null) {
            nbScoreLabel.transform.localScale = new Vector3(60, 60, 1); // Resize it to match size

            //tween the label
            TweenAlpha tweenAlpha = nbScoreLabel.GetComponent<TweenAlpha>();
            if (tweenAlpha != null)
            {
                // Pooled labels are reused, so each tween is reset before playing to restart from
                // its first frame.
                tweenAlpha.Reset();
                tweenAlpha.Play(true);
            }

            TweenScale tweenScale = nbScoreLabel.GetComponent<TweenScale>();
            if (tweenScale != null)
            {
                tweenScale.Reset();
                tweenScale.Play(true);
            }

            TweenPosition tweenPosition=nbScoreLabel.GetComponent<TweenPosition>();
            if (tweenPosition != null)
            {
                tweenPosition.Reset();
                // This string must match the ScoreCountTweenFinished method name below, since the
                // tween finds its callback by name on eventReceiver.
                tweenPosition.callWhenFinished = "ScoreCountTweenFinished"; // send msg to the right object
                tweenPosition.eventReceiver = gameObject;                   // send msg to gameobject if id not set
                // With three offsets, labels start at offsets 0, 1, 2, 0, ... in turn, so labels
                // that follow each other quickly do not overlap.
                var startTweenOffset = scoreTweenStartPositionOffsets[_scoreTweenOffsetCounter++ % scoreTweenStartPositionOffsets.Count];
                // The label slides from the counter position plus both offsets to the counter
                // position plus scoreTweenOffset only, so the start offset shrinks to zero along
                // the way.
                tweenPosition.from = scoreHud.scorePoint.transform.localPosition + scoreTweenOffset + startTweenOffset;
                tweenPosition.to = scoreHud.scorePoint.transform.localPosition + scoreTweenOffset;
                tweenPosition.Play(true);
            }

            nbScoreLabel.GetComponent<UILabel>().text = "+" + nbPoints; // Update text
        }
    }
    /// <summary>
    /// Returns the finished label to the same pool it came from; only the position tween triggers
    /// this, so alpha and scale tweens must end no later than it does.
    /// </summary>
    void ScoreCountTweenFinished(UITweener tweener)
    {
        scoreLabelsPool.DisposeInstance(tweener.gameObject);
    }



    /// <summary>
    /// Mirrors the score handler for coins, but uses coinLabelsPool, the dollar offsets and the
    /// dollarAmount anchor; sender is not read.
    /// </summary>
    private void HandleScoreManagerDollarsHaveBeenEarnedEvent(int nbDollars, Crate sender) {

        //label pooling
        GameObject nbScoreLabel = coinLabelsPool.GetInstance();
        if (nbScoreLabel != null) {
            nbScoreLabel.transform.localScale = new Vector3(60, 60, 1); // Resize it to match size

            //tween the label
            TweenAlpha tweenAlpha = nbScoreLabel.GetComponent<TweenAlpha>();
            if (tweenAlpha != null)
            {
                tweenAlpha.Reset();
                tweenAlpha.Play(true);
            }

            TweenScale tweenScale = nbScoreLabel.GetComponent<TweenScale>();
            if (tweenScale != null)
            {
                tweenScale.Reset();
                tweenScale.Play(true);
            }

            TweenPosition tweenPosition=nbScoreLabel.GetComponent<TweenPosition>();
            if (tweenPosition != null)
            {
                tweenPosition.Reset();
                tweenPosition.callWhenFinished = "CoinCountTweenFinished";  // send msg to the right object
                tweenPosition.eventReceiver = gameObject;                   // send msg to gameobject if id not set
                // Uses its own counter, so the score and dollar labels each rotate through their
                // offset lists separately.
                var startTweenOffset = dollarTweenStartPositionOffsets[_dollarTweenOffsetCounter++ % dollarTweenStartPositionOffsets.Count];
                tweenPosition.from = scoreHud.dollarAmount.transform.localPosition + dollarTweenOffset + startTweenOffset;
                tweenPosition.to = scoreHud.dollarAmount.transform.localPosition + dollarTweenOffset;
                tweenPosition.Play(true);
            }

            nbScoreLabel.GetComponent<UILabel>().text = "+" + nbDollars; // Update text
        }
    }
    /// <summary>
    /// Must keep this exact name, as set in callWhenFinished above.
    /// </summary>
    void CoinCountTweenFinished (UITweener tweener)
    {
        coinLabelsPool.DisposeInstance(tweener.gameObject);
    }


    private void OnTapWeaponShellChanged( int nb, int max )
    {
        // The simple rifle shows no ammo count and returns before the active and inactive icons
        // are touched, so they keep whatever state they had.
        if (MissionVariables.EquippedTapWeapon == AbstractWeapon.EWeapon.E_SIMPLERIFLE )
        {
            _tapweaponStuff.AmmoCount.text = string.Empty;
            return;
        }
        else {
            _tapweaponStuff.AmmoCount.text = "x" + nb;
        }
        // An empty weapon swaps the active icon for the inactive one, and any nonzero count swaps
        // them back.
        if (nb == 0)
        {
            _tapweaponStuff.WeaponActive.enabled = false;
            _tapweaponStuff.WeaponInactive.enabled = true;
        }
        else
        {
            _tapweaponStuff.WeaponActive.enabled = true;
            _tapweaponStuff.WeaponInactive.enabled = false;
        }
    }
    void OnTapWeaponCooldownProgress(float percent)
    {
    }
    /// <summary>
    /// Same logic as the tap slot, with no exception for any weapon.
    /// </summary>
    private void OnLongPressWeaponShellChanged( int nb, int max )
    {
        _longpressweaponStuff.AmmoCount.text = "x" + nb;
        if (nb == 0)//mortar is zero
        {
            _longpressweaponStuff.WeaponActive.enabled = false;
            _longpressweaponStuff.WeaponInactive.enabled = true;
        }
        else
        {
            _longpressweaponStuff.WeaponActive.enabled = true;
            _longpressweaponStuff.WeaponInactive.enabled = false;
        }

    }

    void OnLongPressWeaponCooldownProgress(float ratio)
    {
    }

    private void OnDoubleLongPressWeaponShellChanged( int nb, int max )
    {
        // Float casts keep the ratio from truncating; for example, 30 of 60 shells gives a
        // half-filled bar.
        _doublelongpressweaponStuff.WeaponLoadingBar.fillAmount = (float)nb / (float)max ;

        if (nb == 0)//machineGun is zero
        {
            _doublelongpressweaponStuff.WeaponActive.enabled = false;
            _doublelongpressweaponStuff.WeaponInactive.enabled = true;
        }
        else
        {
            _doublelongpressweaponStuff.WeaponActive.enabled = true;
            _doublelongpressweaponStuff.WeaponInactive.enabled = false;
        }
    }

    void OnDoubleLongPressWeaponCooldownProgress(float ratio)
    {
    }
    /*********************************/
    private void OnDoubleSlideWeaponShellChanged( int nb, int max )
    {
        // Only switches the icons to inactive when the bar is below full; switching back to active
        // is left to OnDoubleSlideCooldownProgress when the bar reaches 1.
        _doubleslideweaponStuff.WeaponLoadingBar.fillAmount = (float)nb / (float)max;
    if (_doubleslideweaponStuff.WeaponLoadingBar.fillAmount < 1) {
      _doubleslideweaponStuff.WeaponActive.enabled = false;
      _doubleslideweaponStuff.WeaponInactive.enabled = true;
    }
    }
    /// <summary>
    /// The cooldown ratio drives the bar directly, so the icon turns active only at exactly 1 or
    /// above.
    /// </summary>
    void OnDoubleSlideCooldownProgress(float percent)
    {
        _doubleslideweaponStuff.WeaponLoadingBar.fillAmount = percent;
    if (_doubleslideweaponStuff.WeaponLoadingBar.fillAmount < 1) {
      _doubleslideweaponStuff.WeaponActive.enabled = false;
      _doubleslideweaponStuff.WeaponInactive.enabled = true;
    } else {
      _doubleslideweaponStuff.WeaponActive.enabled = true;
      _doubleslideweaponStuff.WeaponInactive.enabled = false;
    }

    }

  void Update() {
  }
    private void OnBunkerHitPointChanged(Hittable obj) {
        // Float division: 30 of 120 hit points gives 0.25, a quarter-filled, nearly red bar.
        bunkerLife = (float)obj.hitPointProperties.hitPoint / (float)obj.hitPointProperties.maxHitPoint;
    }



    //this button ask camera to zoom
    public void onAskZoom()
    {
        GameObject gameObjectCamera = CavemenSingleton.CameraControllerInstance.gameObject;
        TouchInputController touchInputController = gameObjectCamera.GetComponent<TouchInputController>();
        touchInputController.ToggleZoom();
    }

  /// <summary>
  /// Activates the banner through NavigationManager every time, but sets the banner's popup anchor
  /// only on the first call.
  /// </summary>
  void AskTopBanner()
  {
    // this line activate the parent scope
    NavigationManager.SetActiveState(_bannerTop.transform, true);
    if (_bAskForBannerFirstTime)
    {
      _bAskForBannerFirstTime = false;
      _bannerTop.GetComponent<TopBannerScreenEvents>().refAnchorForPopup = refAnchorForPanels;
    }
  }

#region PURE GUI CALLBACKS

  /// <summary>
  /// Does nothing while the rescue team button is active in the hierarchy; otherwise it pauses
  /// through PanelCommon and switches straight to the pause panel.
  /// </summary>
  public void PauseButtonClick()
  {
    // Cannot pause when the rescue team button is being pressed
    if (rescueTeamButton.gameObject.activeInHierarchy) {
      return;
    }
    PanelCommon();
    NavigationManager.LaunchSwitchStatic( null, _pausePanel, ETransitionType.None);
  }
  /// <summary>
  /// Moves the camera to the bunker only while the mission is running and the game reports it is in
  /// game.
  /// </summary>
  public void BunkerLifeButtonClick() {
        if (! CavemenSingleton.WaveManagerInstance.MissionIsFinished ) {
            GameObject gameObjectCamera = CavemenSingleton.CameraControllerInstance.gameObject;
            TouchInputController touchInputController = gameObjectCamera.GetComponent<TouchInputController>();

            if (ValbezoGame.IsInGame()) {
                touchInputController.GoTo(Bunker.Instance.transform.position);
            }
        }
    }
    /// <summary>
    /// Shared by every panel that opens over gameplay: it hides the victory panel, pauses the scene
    /// and shows the top banner, so a panel switch happens only after this has run.
    /// </summary>
    void PanelCommon() {
    if (_victoryPanel != null) _victoryPanel.SetActive(false);
    _panelPause = true;
    InGameScene.Pause();
    AskTopBanner();
  }

  /// <summary>
  /// Ignored once the mission is over, when there is no air support manager, or while a strike is
  /// launched or pending.
  /// </summary>
  public void AirSupportButtonClick() {
    if (CavemenSingleton.WaveManagerInstance.MissionIsFinished ||
        AirSupportManager.Instance == null ||
        AirSupportManager.Instance.LaunchedOrWaiting ) {
      return;
    }
    PanelCommon();
    NavigationManager.LaunchSwitchStatic(null, _airSupportMenuPanel, ETransitionType.None);
  }


  /// <summary>
  /// Passes title and description keys plus this GameObject's name and the text
  /// "PrematuredMissionFinish", which matches the method of that name below, so rename the two
  /// together.
  /// </summary>
  public void ConfirmExit() {
      string[] strTexts = { "ExitConfirmPopup_Title", "ExitConfirmPopup_Desc", name, "PrematuredMissionFinish" };
    NotificationsManager.AskForPopup(PopupConfirmExit, refAnchorForPanels.transform, strTexts);
  }
  public void ExitToMenu() {
    LoadingSceneManager.StartLoadingLevel("MainMenu");
  }

    public void OnWeaponMenuButtonClick()
    {
      // && binds tighter than ||, so the menu stays closed when the mission is over, or when the
      // tutorial is still on and the rifle has not been upgraded.
      if (CavemenSingleton.WaveManagerInstance.MissionIsFinished || !TutoManager.TutoDeactivated && !TutoManager.HasUpgradedRifle)
      {
        return;
      }
        PanelCommon();
      NavigationManager.LaunchSwitchStatic(null, _weaponPanel, ETransitionType.None);
    }


  /// <summary>
  /// Deactivates the pause panel before surrendering, so it does not stay over whatever the
  /// surrender leads to.
  /// </summary>
  void PrematuredMissionFinish()
  {
    //change global state
    NavigationManager.SetActiveState(_pausePanel.transform, false);
    CavemenSingleton.WaveManagerInstance.SurrenderMission();
  }
    #endregion PURE GUI CALLBACKS

  /// <summary>
  /// Shows the banner and a rescue button with a full gauge; while that button is active,
  /// PauseButtonClick is ignored.
  /// </summary>
  void HandleRescueTeamHasStartedEvent( bool bVictory, WaveManager.MissionDescription missionDescription) {
    AskTopBanner();
    rescueTeamButton.gameObject.SetActive(true);
    (rescueTeamButton.GetComponentInChildren<UIFilledSprite>()).fillAmount = 1.0f;
  }
  public void EndRescueTeam() {
    NavigationManager.SetActiveState(_bannerTop.transform, false);
  }

    void DisplayResultScreen( bool bVictory, WaveManager.MissionDescription missionDescription) {
        PanelCommon();
        NavigationManager.LaunchSwitchStatic(null, _resultScreenPanel, ETransitionType.None);
        // Set after the switch so the result panel sits at z = -0.5 in front of other HUD panels,
        // whatever position the transition left.
        this._resultScreenPanel.transform.localPosition = new Vector3(0, 0, -0.5f);
    }

    #region Public method and properties.

  /// <summary>
  /// A rect centred on the origin, in UIRoot units: with activeHeight 640 and aspect 1.5 it spans x
  /// -480 to 480 and y -320 to 320.
  /// </summary>
  public Rect ScreenRect {
    get { return new Rect(
      -(_root.activeHeight * Camera_HUD.aspect) / 2
      ,-_root.activeHeight / 2.0f
      ,(_root.activeHeight * Camera_HUD.aspect),
      _root.activeHeight) ;
    }
  }

    public Rect HUDRect {
      get
      {
      // A strip of _relativeHUDSize times the screen width along the left or right edge; with
      // width 960 and size 0.2 the strip is 192 wide and starts at x -480 on the left or x 288 on
      // the right.
      float screenMaxWidth = _root.activeHeight * Camera_HUD.aspect;
      return new Rect(
        HUDLeft ? - screenMaxWidth / 2.0f : screenMaxWidth / 2.0f - (_relativeHUDSize * screenMaxWidth)
        ,-_root.activeHeight / 2.0f
        , _relativeHUDSize * screenMaxWidth
        ,_root.activeHeight);
      }
    }

    private float _relativeHUDSize;




    /// <summary>
    /// True for any value other than "Right", including null.
    /// </summary>
    public bool HUDLeft {
      get {
      return _screenControl != "Right";
      }
    }




        private bool _highscoreBeaten;
        private float _highscoreTime;
        #endregion

       private string _screenControl = null;

    /// <summary>
    /// Only buttons on active objects under permanentPanel are found, so a button activated during
    /// the pause stays enabled until it is handled by a later call.
    /// </summary>
    public void OnPause() {
    foreach(UIButton button in permanentPanel.GetComponentsInChildren<UIButton>()) {
        button.isEnabled = false;
    }
  }
  public void OnResume() {
    foreach(UIButton button in permanentPanel.GetComponentsInChildren<UIButton>()) {
      button.isEnabled = true;
    }
  }
  /// <summary>
  /// When the app goes to the background during unpaused play, this opens the pause menu, unless
  /// the rescue team button blocks it.
  /// </summary>
  void OnApplicationPause(bool pause) {
    if (pause && !InGameScene.Paused) {
      PauseButtonClick();
    }
  }

    }
