/*
 * Serves as the base for area weapons driven by a double long press. A press starts a loading
 * phase whose animations are stretched to _longpressLoadingDelay. Once loaded, an input sphere
 * follows the ground cursor, and every unpaused frame it spends a bullet and calls ProcessShooting
 * while the spot is in range and not occluded. Moving the cursor re-checks range and line of sight
 * and calls ExtraPowerEnd whenever visibility is lost. A tap or an invisible drag end ends the
 * power. Subclasses supply the Extra hooks, and the class unhooks input and the magazine when the
 * in-game scene starts exiting or the object is destroyed.
 */
using UnityEngine;

public abstract class WeaponSlideZone : AbstractWeapon {

    public enum EInGameInputContext {
        E_POWER_LONG_PRESS_LOADING,
        E_POWER_LONG_PRESS_LOADED,
        E_NONE,
    }

    // Longpress members
    [SerializeField] GameObject _longPressLoadingFeedbackPrefab;
    [SerializeField] float _longpressLoadingDelay = 1.0f;
    [SerializeField] SimpleFx _movingFeedbackPrefab;
    [SerializeField] protected SimpleFx _soundFxPrefab;
    [SerializeField] GameObject _noVisibilityProjector;
    [SerializeField] GameObject _inputColliderPrefab;

    // Feedback members
    GameObject _localLongPressLoadingFeedback;
    SimpleFx _localMovingFeedback;
    protected SimpleFx _localSoundFx;
    GameObject _localNoVisibilityProjector;
    GameObject _localInputCollider;

    /// <summary>
    /// _currContext moves from NONE to LOADING in PowerBegin, then to LOADED in FinishLoading, then
    /// back to NONE in PowerEnd or CancelLoading.
    /// </summary>
    EInGameInputContext _currContext = EInGameInputContext.E_NONE;
    /// <summary>
    /// _visibility starts true and is set back to true by PowerEnd, so a new press begins as
    /// visible.
    /// </summary>
    bool _visibility = true;
    bool _inputsEnabled;
    /// <summary>
    /// Makes the animation speed adjustment in UpgradeLoadingDelay run only once.
    /// </summary>
    bool _animationSpeedSet;

    [SerializeField]
    protected SimpleMagazineController _magazine = new SimpleMagazineController();
    [SerializeField]
    protected DamageProperties _damage = new DamageProperties();
    [SerializeField]
    protected RangeProperties _range = new RangeProperties();

    [SerializeField]
    protected float _detectionRadius = 8.0f;

    public System.Action doubleLongPressShoot;
    public System.Action doubleLongPressEnded;

    public override AbstractMagazine Magazine { get { return _magazine; } }

    protected abstract void ExtraStart();
    protected abstract void ExtraUpdate(Vector3 target);
    protected abstract void ProcessShooting(Vector3 target);
    protected abstract void ExtraPowerEnd();
    protected abstract void ExtraLoadingOver();

    bool _registeredOnExitSceneExtra = false;
    
    protected override void ExtraOnDestroy() {
        // If the object is destroyed before the scene exit event fires, this unsubscribes and
        // releases everything anyway.
        if (_registeredOnExitSceneExtra) {
            OnStartExitScene();
        }
        ExtraExtraOnDestroy();
    }

    protected virtual void ExtraExtraOnDestroy() {
        
    }

    // Use this for initialization
    void Start () {
        // The zone feedback is drawn 1.4 times the detection radius. Example: the default radius
        // of 8 gives a scale of 11.2 on X and Z.
        float scaleZone = _detectionRadius * 1.4f;
        _localMovingFeedback = Instantiate(_movingFeedbackPrefab) as SimpleFx;
        _localMovingFeedback.transform.parent = transform;
        _localMovingFeedback.transform.localScale = new Vector3(scaleZone, 1.0f, scaleZone);
        _localMovingFeedback.gameObject.SetActive(false);

        _localSoundFx = Instantiate(_soundFxPrefab) as SimpleFx;
        _localSoundFx.transform.parent = transform;
        _localSoundFx.gameObject.SetActive(false);

        _localNoVisibilityProjector = Instantiate(_noVisibilityProjector) as GameObject;
        _localNoVisibilityProjector.transform.parent = transform;
        _localNoVisibilityProjector.gameObject.SetActive(false);

        _localInputCollider = Instantiate(_inputColliderPrefab) as GameObject;
        _localInputCollider.transform.parent = transform;
        // The input sphere uses the detection radius itself, unscaled.
        _localInputCollider.GetComponent<SphereCollider>().radius = _detectionRadius;
        _localInputCollider.gameObject.SetActive(false);

        _magazine.Start();

        InGameScene.StartExitInGameSceneEvent += OnStartExitScene;
        // This flag records that the exit handler is still subscribed, for ExtraOnDestroy.
        _registeredOnExitSceneExtra = true;
        
        
        // Instanciate the long press loading feedback
        _localLongPressLoadingFeedback = Instantiate(_longPressLoadingFeedbackPrefab) as GameObject;
        _localLongPressLoadingFeedback.transform.parent = transform;
        _localLongPressLoadingFeedback.transform.localScale = new Vector3(scaleZone, 1.0f, scaleZone);
        _localLongPressLoadingFeedback.SetActive(false);

        // ExtraStart runs last, so subclasses can rely on every local feedback object already
        // existing.
        ExtraStart();
    }

    void UpgradeLoadingDelay() {

        if( _animationSpeedSet ) {
            return;
        }

        // The feedback is briefly activated so GetComponentsInChildren finds its animations, which
        // it skips on inactive objects.
        _localLongPressLoadingFeedback.gameObject.SetActive(true);

        Animation[] animations = _localLongPressLoadingFeedback.GetComponentsInChildren<Animation>();
    
        foreach (Animation animation in animations) {
            // Sets speed to clip length / delay so each clip ends at the delay. Example: a 2 s
            // clip with a 1 s delay plays at speed 2.
            animation[animation.animation.name].speed = 1.0f / _longpressLoadingDelay * animation[animation.animation.name].length;
        }

        _localLongPressLoadingFeedback.gameObject.SetActive(false);

        _animationSpeedSet = true;
    }
    
    // Update is called once per frame
    void Update () {

        // AbstractWeapon internal implementation uses update, so we need to rely on a different kind of update for the paused game scene
        if (InGameScene.Paused) {
            return;
        }

        // Update is called before time scale goes back to normal after pausing, let's delay uses of shells and magazine natual update
        if (_currContext == EInGameInputContext.E_POWER_LONG_PRESS_LOADED) {
            // While loaded, only the shell cooldown advances here.
            _magazine.UpdateShellCooldownOnly();
        }
        else {
            _magazine.Update();
        }

        if (_currContext == EInGameInputContext.E_POWER_LONG_PRESS_LOADED && _visibility) {
            // Running empty while loaded shows the no-ammo effect at the input sphere and ends the
            // power.
            if (Magazine.magazineProperties.Empty) {
                var noAmmoInstance = NoShootFeedback.Instance.GetNoAmmoInstance();

                if (noAmmoInstance != null) {
                    noAmmoInstance.transform.position = _localInputCollider.transform.position;
                    noAmmoInstance.GetComponent<SimpleFx>().StartFx(
                        (GameObject fx) => {
                            fx.GetComponent<AutoDisposablePooledObject>().AutoDispose();
                        }
                    );
                }
                PowerEnd();
            }
            else if (_magazine.UseABullet()) {
                ProcessShooting(_localInputCollider.transform.position);
                if (doubleLongPressShoot != null) {
                    doubleLongPressShoot();
                }
            }
        }

        // ExtraUpdate runs every unpaused frame in every context, with the sphere's last position.
        ExtraUpdate(_localInputCollider.transform.position);
    }

    // Called when we are exiting InGame scene
    void OnStartExitScene() {
        // Unsubscribes first and clears the flag, so a later destroy does not run this a second
        // time.
        InGameScene.StartExitInGameSceneEvent -= OnStartExitScene;
        _registeredOnExitSceneExtra = false;
        EnableInput(false);
        _magazine.Destroy();
    }

    public override void EnableInput( bool enable ) {
        InGameInputController inputController = CavemenSingleton.InGameInputController;

        // The _inputsEnabled guard keeps repeated calls from subscribing handlers twice or
        // unsubscribing handlers that were never added.
        if (enable && !_inputsEnabled) {
            inputController.weaponDoubleLongPressEvents.begin += PowerBegin;
            inputController.weaponDoubleLongPressEvents.move += PowerMove;
            inputController.weaponDoubleLongPressEvents.finishLoading += FinishLoading;
            inputController.weaponDoubleLongPressEvents.end += EndDrag;
            // A tap during the power ends it.
            inputController.weaponDoubleLongPressTapEvents.tap += PowerEnd;
            inputController.weaponDoubleLongPressEvents.cancel += CancelLoading;
            _inputsEnabled = true;
        }
        else if (!enable && _inputsEnabled) {
            inputController.weaponDoubleLongPressEvents.begin -= PowerBegin;
            inputController.weaponDoubleLongPressEvents.move -= PowerMove;
            inputController.weaponDoubleLongPressEvents.finishLoading -= FinishLoading;
            inputController.weaponDoubleLongPressEvents.end -= EndDrag;
            inputController.weaponDoubleLongPressTapEvents.tap -= PowerEnd;
            inputController.weaponDoubleLongPressEvents.cancel -= CancelLoading;
            _inputsEnabled = false;
        }
    }
    
    // Uses the animations make sure they all end at loading delay
    float PowerBegin() {
        
        // Adjust speed according to time
        UpgradeLoadingDelay();

        // With an empty magazine, no loading starts and -1 is returned in place of the delay.
        if( Magazine.magazineProperties.Empty ) {
            var noAmmoInstance = NoShootFeedback.Instance.GetNoAmmoInstance();

            if (noAmmoInstance != null) {
                noAmmoInstance.transform.position = InGameCursor.Instance.PositionOnClosestGround;
                noAmmoInstance.GetComponent<SimpleFx>().StartFx(
                    (GameObject fx) => {
                        fx.GetComponent<AutoDisposablePooledObject>().AutoDispose();
                    }
                );
            }
            return -1.0f;
        }

        _currContext = EInGameInputContext.E_POWER_LONG_PRESS_LOADING;
        FeedbackPowerLoading(InGameCursor.Instance.PositionOnClosestGround);
        // The delay goes back to the input controller's begin event.
        return _longpressLoadingDelay;
    }

    void FinishLoading() {
        // The context is set to LOADED before PowerMove, because PowerMove does not move the input
        // sphere while loading.
        _currContext = EInGameInputContext.E_POWER_LONG_PRESS_LOADED;
        FeedbackPowerLoaded(InGameCursor.Instance.PositionOnClosestGround);
        _localInputCollider.SetActive(true);
        PowerMove();
        ExtraLoadingOver();
    }

    void PowerMove() {
        Vector3 startPoint = Bunker.Instance.GetStartPoint();
        Vector3 cursorPos = InGameCursor.Instance.PositionOnClosestGround;

        // During loading only the feedback follows the cursor, and the input sphere stays where it
        // is.
        if (_currContext != EInGameInputContext.E_POWER_LONG_PRESS_LOADING) {
            _localInputCollider.transform.position = cursorPos;
        }

        if (_range.IsOutOfSqrRange((cursorPos - startPoint).sqrMagnitude)) {
            // Only the first step out of range blinks the range feedback and ends the subclass
            // effect, and further out-of-range moves do nothing more.
            if (_visibility) {
                RangeFeedback.GetInstance(_range.eRange).BlinkFeedback();
                _visibility = false;
                FeedbackPowerVisibilityChanged(_visibility);
                ExtraPowerEnd();
            }
        }
        else {
            // Back in range, visibility depends only on occlusion, so a clear line of sight
            // restores it after leaving range.
            bool visibility = !RifleBulletRaycast.IsTargetOccluded(startPoint, cursorPos); 
            if (_visibility != visibility) {
                FeedbackPowerVisibilityChanged(visibility);
                _visibility = visibility;
                if (!visibility) {
                    ExtraPowerEnd();
                }
            }
        }

        FeedbackPowerMoving(cursorPos);
    }

    void EndDrag() {
        // Releasing the drag ends the power only when the spot is not visible. A visible power
        // stays loaded until a tap.
        if (!_visibility) {
            PowerEnd();
            GameObject noVisibilityIntance = NoShootFeedback.Instance.GetNoVisibiltyInstance();

            if (noVisibilityIntance != null) {
                noVisibilityIntance.transform.position = InGameCursor.Instance.PositionOnClosestGround;
                noVisibilityIntance.GetComponent<SimpleFx>().StartFx(
                    (GameObject fx) => {
                        fx.GetComponent<AutoDisposablePooledObject>().AutoDispose();
                    }
                );
            }
        }
    }

    void CancelLoading() {
        FeedbackPowerLoadingCancelled();
        // An active input sphere means a power was already loaded before this press, so cancelling
        // returns to it rather than to NONE.
        if (_localInputCollider.activeSelf) {
            _currContext = EInGameInputContext.E_POWER_LONG_PRESS_LOADED;
            FeedbackPowerMoving(_localInputCollider.transform.position);
        }
        else {
            _currContext = EInGameInputContext.E_NONE;
        }
    }

    void PowerEnd() {
        FeedbackPowerEnded();
        // The context is NONE both before the callbacks run and again at the end, so this method
        // always leaves NONE whatever the callbacks set.
        _currContext = EInGameInputContext.E_NONE;

        if (doubleLongPressEnded != null) {
            doubleLongPressEnded();
        }
        _visibility = true;
        _localInputCollider.gameObject.SetActive(false);

        ExtraPowerEnd();
    
        _currContext = EInGameInputContext.E_NONE;
    }

    void FeedbackPowerLoading( Vector3 vPos ) {
        _localLongPressLoadingFeedback.SetActive(true);
        _localLongPressLoadingFeedback.transform.position = vPos;
        _localLongPressLoadingFeedback.GetComponent<SimpleFx>().StartFx((GameObject fx) => {
            // The loading feedback hides itself when its effect finishes.
            _localLongPressLoadingFeedback.SetActive(false);
        });
    }

    void FeedbackPowerLoaded( Vector3 vPos ) {
        _localLongPressLoadingFeedback.GetComponent<SimpleFx>().StopFx();

        if (_visibility) {
            _localMovingFeedback.gameObject.SetActive(true);
            _localMovingFeedback.transform.position = vPos;
            _localMovingFeedback.StartFx((GameObject fx) => {
                _localMovingFeedback.gameObject.SetActive(false);
            });

            _localSoundFx.gameObject.SetActive(true);
            // The sound effect sits at the bunker's start point, not at the target.
            _localSoundFx.transform.position = Bunker.Instance.GetStartPoint();
            _localSoundFx.StartFx((GameObject fx) => {
                _localSoundFx.gameObject.SetActive(false);
            });
        }
        else {
            // When loading finishes without visibility, only the no-visibility projector is shown.
            _localNoVisibilityProjector.gameObject.SetActive(true);
        }
    }

	void FeedbackPowerMoving( Vector3 vPos ) {

        if (_currContext == EInGameInputContext.E_POWER_LONG_PRESS_LOADED) {
            _localMovingFeedback.transform.position = vPos;
            _localSoundFx.transform.position = Bunker.Instance.GetStartPoint();
        }
        else {
            // Outside the loaded state, only the loading feedback tracks the position.
            _localLongPressLoadingFeedback.transform.position = vPos;
        }

        // The projector follows in every context, whether or not it is active.
        _localNoVisibilityProjector.transform.position = vPos;
    }

    void FeedbackPowerVisibilityChanged( bool visibility ) {
        if (visibility) {
            _localMovingFeedback.gameObject.SetActive(true);
            _localMovingFeedback.StartFx((GameObject fx) => {
                _localMovingFeedback.gameObject.SetActive(false);
            });
            _localSoundFx.gameObject.SetActive(true);
            _localSoundFx.StartFx((GameObject fx) => {
                _localSoundFx.gameObject.SetActive(false);
            });
        }
        else {
            _localMovingFeedback.StopFx();
            _localSoundFx.StopFx();
        }

        // The projector stays hidden during loading even without visibility, and
        // FeedbackPowerLoaded shows it later.
        _localNoVisibilityProjector.gameObject.SetActive( !visibility && _currContext != EInGameInputContext.E_POWER_LONG_PRESS_LOADING );
    }

    void FeedbackPowerEnded() {
        _localMovingFeedback.StopFx();
        _localSoundFx.StopFx();
        _localNoVisibilityProjector.gameObject.SetActive(false);
    }

    void FeedbackPowerLoadingCancelled() {
        _localLongPressLoadingFeedback.GetComponent<SimpleFx>().StopFx();
    }
}
