/*
 * Drives the hut's hit feedback and its passive food-regeneration effect, and plays melee sounds
 * for enemies attacking it. A hit from the Hittable base posts a damage event and restarts a short
 * impact timer; when that timer ends, an onomatopoeia, stars, a red tint, a sound and a hit
 * animation fire, and a blink timer later brings the colour back to white. Update advances both
 * timers, posts a no-damage event each in-game frame, starts queued food-regen activations and
 * animates onomatopoeias drawn from a pool that OnEnable refills. Subscriptions made in Awake are
 * dropped on scene exit or on destroy.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class Hut : Hittable
{

    #region SerializeFields
    /// <summary>
    /// Corners, in the hut's local right/up plane, of the rectangle from which GetRandomHitPosition
    /// picks points; the same rectangle is drawn as a gizmo.
    /// </summary>
    [SerializeField]
    private Vector2 _enemyTargetBottomLeft  = Vector2.zero;
    [SerializeField]
    private Vector2 _enemyTargetTopRight    = Vector2.zero;

    /// <summary>
    /// Read once in Awake as the blink timer's duration, so a later change only applies after a new
    /// Awake.
    /// </summary>
    [SerializeField]
    private float _blinkDuration = 0.15f;

    /// <summary>
    /// Maps the scaling phase's progress from 0 to 1 onto an onomatopoeia's x and y scale;
    /// _scaleDuration and _idleDuration are the seconds spent scaling and then holding at scale
    /// one.
    /// </summary>
    [SerializeField]
    private AnimationCurve _onomatopoeiaScaleCurve = new AnimationCurve();
    [SerializeField]
    private float _scaleDuration = 0.3f;
    [SerializeField]
    private float _idleDuration = 0.3f;

    [SerializeField]
    private SimpleFx _foodRegenFeedback;
    [SerializeField]
    private SimpleFx _soundImpact;
    [SerializeField]
    private SimpleFx _humanMeleeAttack;
    [SerializeField]
    private SimpleFx _femaleMeleeAttack;
    [SerializeField]
    private SimpleFx _tigerMeleeAttack;
    [SerializeField]
    private SimpleFx _triceratopsMeleeAttack;
    [SerializeField]
    private SimpleFx _mammothMeleeAttack;
    [SerializeField]
    private SimpleFx _tRexMeleeAttack;

    /// <summary>
    /// Pooled prefab fetched from the FX manager on each impact; _FxStars keeps only the latest
    /// instance, which the ENDING state stops.
    /// </summary>
    [SerializeField]
    private GameObject _stars;
    private SimpleFx _FxStars;
    [SerializeField]
    private Transform _starsTransform;

    [SerializeField]
    private Animation _hitAnimation;

    /// <summary>
    /// Serialized onomatopoeia objects; _remainingOnomatopoeiaList holds those not on screen and is
    /// rebuilt from this list in OnEnable.
    /// </summary>
    [SerializeField]
    private List<GameObject> _onomatopoeiaList;
    private List<GameObject> _remainingOnomatopoeiaList;
    #endregion

    /// <summary>
    /// Onomatopoeias currently scaling or idling; each goes back to the remaining list when done.
    /// </summary>
    private List<OnomatopoeiaEffect> _runningOnomatopoeia = new List<OnomatopoeiaEffect>();

    /// <summary>
    /// GameplayTimer to blink red when hit.
    /// </summary>
    GameplayTimer _blinkTimer;
    /// <summary>
    /// Set by OnFinishTimer and consumed by Update, which then restores the white colour.
    /// </summary>
    private bool _blinkFinished;

    MeshRenderer _curRenderer;
    /// <summary>
    /// Raised at the end of every hit, after the damage event and the impact timer restart.
    /// </summary>
    public static event Action OnHutHasBeenHit;

    // State.
    private int currentState;

    // Temporary : Some random point used to test moving.
    public Transform __temporaryStartPoint = null;

    /// <summary>
    /// Boolean telling us if the Bunker game object is already registered to the OnDestroy of the current scene.
    /// </summary>
    private bool _registeredOnExitScene;

    /// <summary>
    /// Delays the impact feedback: each hit restarts it, and FeedbackImpact runs when it ends.
    /// </summary>
    private GameplayTimer _timerImpact;

    /// <summary>
    /// Counts activations whose feedback has started; _pendingFoodRegenPassiveCount counts
    /// activations still waiting for the card-effect HUD to be enabled.
    /// </summary>
    private int _foodRegenPassiveCount = 0;
    private int _pendingFoodRegenPassiveCount = 0;

    #region UnityInterface

    /// <summary>
    /// Raises the destroy event.
    /// </summary>
    void OnDestroy()
    {
        //If the Hut is still registered to the exit scene event, we unregister it.
        if (_registeredOnExitScene)
        {
            // Drops the scene subscriptions only if scene exit has not already done so.
            OnStartExitScene();
        }

        // Removed here rather than in OnStartExitScene, so attack sounds keep playing until the
        // hut is destroyed.
        CharacterControllerShootAndDie.OnAttackHutAction -= PlayAttackSound;
    }

    // Use this for initialization
    /// <summary>
    /// Raises the awake event.
    /// </summary>
    void Awake()
    {
        CavemenSingleton.InGameFlow.InGameFlowHasChangeState += OnSwitchState;
        CavemenSingleton.InGameFlow.PauseEvent += OnPause;
        CavemenSingleton.InGameFlow.ResumeEvent += OnResume;

        // The flag lets OnDestroy skip a second unsubscription once scene exit has run.
        CavemenSingleton.MenuFlow.StartExitInGameSceneEvent += OnStartExitScene;
        _registeredOnExitScene = true;

        // Created stopped; FeedbackImpact starts it, and its end sets _blinkFinished.
        _blinkTimer = new GameplayTimer();
        _blinkTimer.TimerDuration = _blinkDuration;
        _blinkTimer.timerEndedEvent += OnFinishTimer;
        _blinkTimer.Stop();

        // The first mesh renderer under the hut receives the red and white tints.
        _curRenderer = this.GetComponentInChildren<MeshRenderer>();

        // Activations only queue a count here; the feedback itself starts from Update.
        PassiveFoodRegenController.OnActivate += ShouldDisplayFeedbackPassive;
        PassiveFoodRegenController.OnDeactivate += StopFoodRegenFeedback;

        CharacterControllerShootAndDie.OnAttackHutAction += PlayAttackSound;


        // 0.2 seconds between a hit and its visual and sound feedback.
        _timerImpact = new GameplayTimer();
        _timerImpact.TimerDuration = 0.2f;
        _timerImpact.timerEndedEvent += FeedbackImpact;
        _timerImpact.Stop();

    }

    void OnEnable()
    {
        // Publishes this hut through CavemenSingleton while enabled, and refills the onomatopoeia
        // pool with every serialized entry.
        CavemenSingleton.Hut = this;
        _remainingOnomatopoeiaList = new List<GameObject>(_onomatopoeiaList);
    }

    void OnDisable()
    {
        CavemenSingleton.Hut = null;
    }

    /// <summary>
    /// Undoes every subscription made in Awake except the attack sound one, which OnDestroy
    /// removes.
    /// </summary>
    void OnStartExitScene()
    {
        CavemenSingleton.InGameFlow.InGameFlowHasChangeState -= OnSwitchState;
        CavemenSingleton.InGameFlow.PauseEvent -= OnPause;
        CavemenSingleton.InGameFlow.ResumeEvent -= OnResume;

        //And this script is not registered to the InGame exit scene anymore.
        CavemenSingleton.MenuFlow.StartExitInGameSceneEvent -= OnStartExitScene;

        PassiveFoodRegenController.OnActivate -= ShouldDisplayFeedbackPassive;
        PassiveFoodRegenController.OnDeactivate -= StopFoodRegenFeedback;

        _registeredOnExitScene = false;
    }

    /// <summary>
    /// Only the ENDING state is handled: it stops the stars effect if it is playing and hides every
    /// serialized onomatopoeia, moved to the world origin.
    /// </summary>
    void OnSwitchState(CavemenInGameFlow.E_INGAME_STATE end)
    {
        switch (end)
        {
            case CavemenInGameFlow.E_INGAME_STATE.ENDING:
                if (_FxStars != null && _FxStars.Playing)
                {
                    _FxStars.StopImmediate();
                }

                if (_remainingOnomatopoeiaList != null)
                {
                    foreach (GameObject onomatopoeia in _onomatopoeiaList)
                    {
                        onomatopoeia.transform.position = Vector3.zero;
                        onomatopoeia.SetActive(false);
                    }
                }
                break;
        }
    }
    #endregion

    #region HittableInterface
    /// <summary>
    /// Raises the hut hit event.
    /// Sends a damage event, logs the hut health and starts the impact feedback timer.
    /// </summary>
    /// <param name="info">struct containing damage information.</param>
    public override void SpecificHit(DamageProperties info)
    {
        //Send event at the beginning of the hit, so that other script can perceive infos before hut healh get decreased.
        HutEventData data = new HutEventData();
        // The damage event is posted before the log and before the feedback timer restarts.
        data.TookDamage = true;
        EventManagerCaveman.Instance.ReceiveEventData(data);
        Debug.Log("Hut: " + hitPointProperties.HitPointRatio + "%. " + hitPointProperties.hitPoint + "/" + hitPointProperties.maxHitPoint + "( " + info.Damage + " taken).");

        // Reset and then started, so each hit begins the impact delay from zero.
        _timerImpact.ResetTimer();
        _timerImpact.StartTimer();

        if (OnHutHasBeenHit != null)
            OnHutHasBeenHit.Invoke();
    }

    /// <summary>
    /// Takes a stars instance from the FX manager pool, places it at _starsTransform and returns it
    /// to its pool through the callback given to StartFx.
    /// </summary>
    private void DisplayStars()
    {
        GameObject fxGO = CavemenSingleton.FXManagerInstance.GetInstanceByPrefab(_stars);
        if (fxGO != null)
        {
            _FxStars = fxGO.GetComponent<SimpleFx>();

            _FxStars.transform.position = _starsTransform.position;

            _FxStars.StartFx(delegate (GameObject fx)
            {
                fx.GetComponent<AutoDisposablePooledObject>().AutoDispose();
            });
        }
    }

    /// <summary>
    /// Runs when the impact timer ends: shows an onomatopoeia and stars, tints the renderer red,
    /// starts the blink timer that brings white back, plays the optional sound and replays the hit
    /// animation from its start.
    /// </summary>
    void FeedbackImpact()
    {
        PlayAnOnomatopoeia();
        DisplayStars();

        _curRenderer.material.color = Color.red;

        _blinkTimer.ResetTimer();
        _blinkTimer.StartTimer();

        if (_soundImpact != null)
        {
            _soundImpact.StartFx();
        }

        // Stops the impact timer so Update does not advance it again until the next hit.
        _timerImpact.Stop();

        if (_hitAnimation != null)
        {
            _hitAnimation.Stop();
            _hitAnimation.Play();
        }
    }

    public AnimationCurve OnomatopoeiaScaleCurve { get { return _onomatopoeiaScaleCurve; } }

    /// <summary>
    /// Draws a random onomatopoeia from the pool without replacement, so none is shown twice at
    /// once; when the pool is empty, the hit shows none.
    /// </summary>
    void PlayAnOnomatopoeia()
    {
        if (_remainingOnomatopoeiaList.Count == 0) { return; }

        int randomIndex = UnityEngine.Random.Range(0, _remainingOnomatopoeiaList.Count);
        GameObject onomatopoeia = _remainingOnomatopoeiaList[randomIndex];
        _remainingOnomatopoeiaList.RemoveAt(randomIndex);

        onomatopoeia.gameObject.SetActive(true);

        Vector3 position = GetRandomHitPosition(Vector3.zero);
        // Placed 2 units up and 0.5 along world z from a random point in the target rectangle.
        onomatopoeia.transform.position = position + new Vector3(0, 2, 0.5f);

        OnomatopoeiaEffect effect = new OnomatopoeiaEffect(onomatopoeia);
        _runningOnomatopoeia.Add(effect);
    }

    /// <summary>
    /// Removing at the current index shifts the next effect into that slot, so the index advances
    /// only when the effect is kept.
    /// </summary>
    void UpdateOnomatopoeiaList()
    {
        int index = 0;
        while (index < _runningOnomatopoeia.Count)
        {
            OnomatopoeiaEffect effect = _runningOnomatopoeia[index];
            bool finished = UpdateOnomatopoeia(effect);

            if (finished)
            {
                _runningOnomatopoeia.RemoveAt(index);
                _remainingOnomatopoeiaList.Add(effect.Sprite);
                effect.Sprite.gameObject.SetActive(false);

            }
            else
            {
                index++;
            }
        }
    }

    /// <summary>
    /// Returns true once both phases are over. In Scaling, progress is Timer / _scaleDuration; with
    /// 0.3 s and Timer 0.15, the curve is evaluated at 0.5. On the frame where progress passes 1,
    /// the scale is set to one, the state switches to Idle and Timer goes back to zero, and the
    /// method still returns false. Idle ends when Timer reaches _idleDuration.
    /// </summary>
    bool UpdateOnomatopoeia(OnomatopoeiaEffect effect)
    {
        effect.Timer += Time.deltaTime;

        if (effect.State == OnomatopoeiaEffect.OnomatopoeiaState.Scaling)
        {
            float ratio = effect.Timer / _scaleDuration;
            bool finished = ratio > 1f;
            ratio = Mathf.Clamp01(ratio);
            float scale = _onomatopoeiaScaleCurve.Evaluate(ratio);

            Vector3 localScale = new Vector3(scale, scale, 1);

            if (finished)
            {
                localScale = Vector3.one;
                effect.State = OnomatopoeiaEffect.OnomatopoeiaState.Idle;
                effect.Timer = 0f;
            }

            effect.Sprite.transform.localScale = localScale;

            return false;

        }
        else
        {
            return effect.Timer >= _idleDuration;
        }

    }


    /// <summary>
    /// Raises the hut update event.
    /// Sends a no-damage event, updates the blink and impact timers,
    /// resets the hut colour when blinking is over, starts the passive food regen feedback
    /// and updates the running onomatopoeias.
    /// </summary>
    private void Update()
    {
        //If game is paused, do not update Bunker's logic and colour.
        if (!CavemenSingleton.InGameFlow.InGame)
            return;

        // Each in-game frame posts a no-damage hut event, the counterpart of the event SpecificHit
        // posts.
        HutEventData data = new HutEventData();
        data.TookDamage = false;
        EventManagerCaveman.Instance.ReceiveEventData(data);

        // Both timers advance only from here, so they freeze while the game is not in game.
        if (_blinkTimer.inTimer)
        {
            _blinkTimer.Update();
        }

        if (_blinkFinished)
        {
            _curRenderer.material.color = Color.white;
            _blinkFinished = false;
        }

        if (_timerImpact.inTimer)
        {
            _timerImpact.Update();
        }

        // Queued food-regen activations wait until the card-effect HUD exists and is enabled, then
        // all of them start in one frame.
        if (_pendingFoodRegenPassiveCount > 0 && CavemenSingleton.HUDInGameCardEffectManager != null && CavemenSingleton.HUDInGameCardEffectManager.enabled)
        {
            while (_pendingFoodRegenPassiveCount > 0)
            {
                --_pendingFoodRegenPassiveCount;
                StartFoodRegenFeedback();
            }
        }

        UpdateOnomatopoeiaList();
    }

    public override void SpecificDeath(DamageProperties info)
    {

    }

    public override void SpecificResurrect()
    {
    }
    #endregion

    private void HealBunker(Crate sender, CratePattern.ERewardType eRewardType, int amount)
    {
        if (eRewardType == CratePattern.ERewardType.REWARD_TYPE_HEALTH)
        {
             Heal(amount);
        }
    }

    public Vector3 GetStartPoint()
    {
        return __temporaryStartPoint.position;
    }

    /// <summary>
    /// Picks a random x and a random y between the two corners' coordinates and maps them into
    /// world space.
    /// </summary>
    public Vector3 GetRandomHitPosition(Vector3 vFrom)
    {
        Vector2 randomPoint = new Vector2(
            UnityEngine.Random.Range(_enemyTargetTopRight.x, _enemyTargetBottomLeft.x),
            UnityEngine.Random.Range(_enemyTargetTopRight.y, _enemyTargetBottomLeft.y));

        //Calculate the wanted position with the target position
        Vector3 newPos = FromRightUpPlanToWorld(randomPoint);

        return newPos;
    }

    /// <summary>
    /// Treats the point as offsets along the hut's right and up axes from its position; (2, 3)
    /// gives position + 2·right + 3·up.
    /// </summary>
    private Vector3 FromRightUpPlanToWorld(Vector2 position)
    {
        Vector3 newPos = position.x * transform.right +
                         position.y * transform.up +
                         transform.position;

        return newPos;
    }

    /// <summary>
    /// Editor outline of the target rectangle in blue; the other two corners are built by mixing
    /// the stored corners' coordinates.
    /// </summary>
    void OnDrawGizmosSelected()
    {
        Vector3 TopRight    = FromRightUpPlanToWorld(_enemyTargetTopRight);
        Vector3 BottomLeft  = FromRightUpPlanToWorld(_enemyTargetBottomLeft);

        //Perpendiculaire targets :
        Vector2 bottomRight = new Vector2(_enemyTargetTopRight.x, _enemyTargetBottomLeft.y);
        Vector2 topLeft     = new Vector2(_enemyTargetBottomLeft.x, _enemyTargetTopRight.y);

        Vector3 BottomRight = FromRightUpPlanToWorld(bottomRight);
        Vector3 TopLeft     = FromRightUpPlanToWorld(topLeft);

        Gizmos.color = Color.blue;

        Gizmos.DrawLine(BottomLeft, TopLeft);
        Gizmos.DrawLine(TopLeft, TopRight);
        Gizmos.DrawLine(TopRight, BottomRight);
        Gizmos.DrawLine(BottomRight, BottomLeft);
    }

    public void PlayFireFX()
    {

    }

    /// <summary>
    /// Freezes active child particle systems by setting their playback speed to zero, and OnResume
    /// sets it back to 1; inactive children are not found, so their speed stays unchanged.
    /// </summary>
    public void OnPause()
    {
        foreach (ParticleSystem emitter in gameObject.GetComponentsInChildren(typeof(ParticleSystem), false))
        {
            emitter.playbackSpeed = 0;
        }
    }

    public void OnResume()
    {
        foreach (ParticleSystem emitter in gameObject.GetComponentsInChildren(typeof(ParticleSystem), false))
        {
            emitter.playbackSpeed = 1;
        }

    }

    /// <summary>
    /// Called when the blink timer ends; the colour change itself waits for Update.
    /// </summary>
    void OnFinishTimer()
    {
        _blinkFinished = true;
        _blinkTimer.Stop();
    }

    void ShouldDisplayFeedbackPassive()
    {
        ++_pendingFoodRegenPassiveCount;
    }

    /// <summary>
    /// The effect starts only when the active count is zero, so overlapping activations share one
    /// playing effect.
    /// </summary>
    void StartFoodRegenFeedback()
    {
        if (_foodRegenPassiveCount == 0 && _foodRegenFeedback != null)
        {
            _foodRegenFeedback.StartFx();
        }

        ++_foodRegenPassiveCount;
    }

    /// <summary>
    /// A deactivation first cancels a still-queued activation; otherwise it lowers the active count
    /// and stops the effect when the count reaches zero. Two activations queued while the HUD is
    /// off, followed by one deactivation, leave one pending; that one starts the effect later, and
    /// the next deactivation stops it.
    /// </summary>
    void StopFoodRegenFeedback()
    {
        if (_pendingFoodRegenPassiveCount > 0)
        {
            --_pendingFoodRegenPassiveCount;
            return;
        }

        --_foodRegenPassiveCount;

        if (_foodRegenPassiveCount == 0 && _foodRegenFeedback != null)
        {
            _foodRegenFeedback.StopFx();
            _foodRegenFeedback.StopImmediate();
        }
    }

    /// <summary>
    /// Chooses the melee sound by character family; types outside the listed groups, or a family
    /// with no assigned effect, play nothing.
    /// </summary>
    void PlayAttackSound(Character.ECharacterType characType)
    {
        if (characType == Character.ECharacterType.E_HUMAN_STANDARD_FEMALE ||
            characType == Character.ECharacterType.E_HUMAN_STANDARD_FEMALE_SUPER ||
            characType == Character.ECharacterType.E_HUMAN_WEAK_FEMALE)
        {
            if (_femaleMeleeAttack != null)
            _femaleMeleeAttack.StartFx();
        }
        else if (characType == Character.ECharacterType.E_HUMAN_STANDARD_MALE ||
            characType == Character.ECharacterType.E_HUMAN_STANDARD_MALE_SUPER ||
            characType == Character.ECharacterType.E_HUMAN_WEAK_MALE)
        {
            if (_humanMeleeAttack != null)
            _humanMeleeAttack.StartFx();
        }
        else if (characType == Character.ECharacterType.E_MAMMOTH ||
            characType == Character.ECharacterType.E_MAMMOTH_ELITE ||
            characType == Character.ECharacterType.E_MAMMOTH_SUPER)
        {
            if (_mammothMeleeAttack != null)
            _mammothMeleeAttack.StartFx();
        }
        else if (characType == Character.ECharacterType.E_SAVERTOOTH_TIGERS ||
            characType == Character.ECharacterType.E_SAVERTOOTH_TIGERS_SUPER)
        {
            if (_tigerMeleeAttack != null)
            _tigerMeleeAttack.StartFx();
        }
        else if (characType == Character.ECharacterType.E_TRICERATOPS ||
            characType == Character.ECharacterType.E_TRICERATOPS_ELITE ||
            characType == Character.ECharacterType.E_TRICERATOPS_SUPER)
        {
            if (_triceratopsMeleeAttack != null)
            _triceratopsMeleeAttack.StartFx();
        }
        else if (characType == Character.ECharacterType.E_T_REX ||
            characType == Character.ECharacterType.E_T_REX_ELITE ||
            characType == Character.ECharacterType.E_T_REX_SUPER)
        {
            if (_tRexMeleeAttack != null)
            _tRexMeleeAttack.StartFx();
        }
    }

    /// <summary>
    /// State of one displayed onomatopoeia: its phase, the seconds elapsed in that phase, and the
    /// pooled object shown.
    /// </summary>
    private class OnomatopoeiaEffect
    {
        public enum OnomatopoeiaState
        {
            Scaling = 0,
            Idle = 1
        }

        public OnomatopoeiaState State { get; set; }
        public float Timer { get; set; }
        public GameObject Sprite { get; set; }

        public OnomatopoeiaEffect(GameObject sprite)
        {
            State = OnomatopoeiaState.Scaling;
            Timer = 0f;
            Sprite = sprite;
        }
    }
}
