/*
 * Runs a bombing run drawn by a double-slide gesture across the ground: a trail shows the aimed
 * line while the finger moves, and on release a helicopter flies in along it, drops spaced bombs
 * onto the terrain and flies out. _currentState carries the run: the gesture handlers move it from
 * NONE to AIMING and then to HELICO_MOVE_IN, and Update plus the timer-driven LaunchBullet take it
 * through FIRING and HELICO_MOVE_OUT back to NONE. Each bomb that lands spawns a pooled explosion
 * effect and a pooled trigger area whose detected hittables all take _explosionDamage. The
 * magazine is reloaded once the last drop is done, and subclasses hook in through the Extra
 * methods.
 */
using System;
using System.Collections;
using Valbezo;
using UnityEngine;

public abstract class WeaponTrailDrop : AbstractWeapon
{
    /// <summary>
    /// Raised when a long enough slide is released and the helicopter run starts.
    /// </summary>
    public event Action doubleSlideShoot;
    /// <summary>
    /// Raised when the helicopter has finished flying out and the weapon is back in the NONE state.
    /// </summary>
    public event Action doubleSlideHasPassed;

    [SerializeField]
    protected TimeMagazineController _magazine = new TimeMagazineController();

    [SerializeField]
    protected DamageProperties _explosionDamage = new DamageProperties();

    [SerializeField]
    private float _explosionRadius = 10.0f;

    [SerializeField]
    private float _minimumSlideDistance = 10.0f;

    [SerializeField]
    private float _bulletDropAltitude = 20.0f;

    [SerializeField]
    private float _helicoArrivalTime = 2.0f;

    [SerializeField]
    private float _helicoDescendDeceleration = 10.0f;

    [SerializeField]
    private float _helicoBaseForwardSlope = 0.2f;

    [SerializeField]
    private float _helicoBalancingFrequency = 2.0f;

    [SerializeField]
    private float _helicoBalancingMaxAngle = 20.0f;

    [SerializeField]
    private float _bulletSpacing = 12.0f;

    /// <summary>
    /// Counts calls to the BulletSpacing setter; only the first call rescales the magazine size.
    /// </summary>
    private int _bulletSpacingModificationCount = 0;
    /// <summary>
    /// Multiplier applied to both the serialized spacing and the drop interval; it stays 1 until
    /// BulletSpacing is set.
    /// </summary>
    private float _bulletSpacingRatio = 1.0f;

    [SerializeField]
    private float _timeBetweenTwoBullets = 0.4f;

    [SerializeField]
    protected float _bulletRandomLateralSpacing = 3.0f;

    [SerializeField]
    private float _bulletSpeed = 50.0f;

    [SerializeField]
    private Color _aimingTrailFeedbackColor = new Color(1.0f, 1.0f, 0.0f, 0.0f);

    [SerializeField]
    private Color _aimingTooShortTrailFeedbackColor = new Color(1.0f, 1.0f, 1.0f, 0.0f);

    [SerializeField]
    private Color _launchedTrailFeedbackColor = new Color(1.0f, 0.0f, 0.0f, 0.0f);

    [SerializeField]
    private Pool _bombsPool = new Pool();

    [SerializeField]
    private Pool _explosionPool = new Pool();

    [SerializeField]
    private Pool _explosionDetectionPool = new Pool();

    [SerializeField]
    private GameObject _helicoPrefab;

    private GameObject _helico;

    /// <summary>
    /// _initPos and _endPos are the ground ends of the aimed line; _powerDirection is its flat unit
    /// direction and _powerTangeant the horizontal perpendicular to it.
    /// </summary>
    private Vector3 _initPos;
    private Vector3 _endPos;
    private Vector3 _powerDirection;
    private Vector3 _powerTangeant;
    private Vector3 _helicoDeparturePos;

    enum EPowerState
    {
        E_POWER_STATE_NONE,
        E_POWER_STATE_AIMING,
        E_POWER_STATE_FIRING,
        E_POWER_STATE_HELICO_MOVE_IN,
        E_POWER_STATE_HELICO_MOVE_OUT
    }

    private EPowerState _currentState = EPowerState.E_POWER_STATE_NONE;

    private int _bulletsNumber = 20;

    /// <summary>
    /// Index of the next drop along the line, from 0 up to _bulletsNumber; a value above
    /// _bulletsNumber ends the firing phase.
    /// </summary>
    private int _progress = 0;

    private float _helicoSpeed;
    /// <summary>
    /// _helicoProgress is a per-phase clock reset when each phase starts, while
    /// _helicoTotalProgress runs over the whole flight and drives the sway in
    /// ComputeHelicoRotation.
    /// </summary>
    private float _helicoProgress = 0.0f;
    private float _helicoTotalProgress = 0.0f;

    private Animation _helicoAnimation;

    private bool _helicoFxStopped = false;

    /// <summary>
    /// Holds the serialized altitude, because DoubleSlideEnd raises _bulletDropAltitude by the
    /// ground height for each run and the move-out end restores it.
    /// </summary>
    private float _bulletDropAltitudeInit;

    private bool _inputsEnabled = false;

    private GameplayLoopTimer _launchBulletTimer = new GameplayLoopTimer();

    [SerializeField]
    private TrailFeedback _trailProjectorPrefab;

    [SerializeField]
    private TrailFeedback _trailDecalPrefab;

    private TrailFeedback _trailFeedback;

    private bool _registeredOnExitSceneExtra = false;

    public override AbstractMagazine Magazine
    {
        get { return _magazine; }
    }

    /// <summary>
    /// Besides storing the value, pushes the new radius onto every explosion detector already in
    /// the pool.
    /// </summary>
    protected float ExplosionRadius
    {
        set
        {
            _explosionRadius = value;

            ChangeExplosionRadius();
        }
    }

    protected float BulletSpacing
    {
        set
        {
            // The ratio is taken against the serialized spacing, so for 12 and a new value of 24
            // the ratio is 2: BulletSpacing reads 24, the drop interval goes from 0.4 to 0.8, and
            // 20 max shells become 10.
            _bulletSpacingRatio = value / _bulletSpacing;

            if (_bulletSpacingModificationCount == 0)
            {
                _magazine.magazineProperties.maxShells = Mathf.RoundToInt (_magazine.magazineProperties.maxShells / _bulletSpacingRatio);
            }
            else
            {
                Debug.LogError("You can't modify the bullet spacing twice!");
            }

            // The timer, the reload and the counter still run on a second call, though maxShells
            // is then left as it was.
            _launchBulletTimer.TimerDuration = TimeBetweenTwoBullets;

            _magazine.Reload();

            _bulletSpacingModificationCount++;
        }

        get { return _bulletSpacing * _bulletSpacingRatio; }
    }

    private float TimeBetweenTwoBullets
    {
        get { return _timeBetweenTwoBullets * _bulletSpacingRatio;}
    }

    // Initiates the pool and deplace the bullets far from the scene.
    private void InitBombPool(GameObject go)
    {
        PowerProjectileDirectionnal bullet = go.GetComponent<PowerProjectileDirectionnal>();

        bullet.Speed = _bulletSpeed;
        // Parks pooled bombs 10000 units above the origin as well as deactivating them.
        go.transform.position = Vector3.up * 10000.0f;

        Pool.DeactivateBasicFunction(go);
    }

    // Initiates the pool which detect the explosion's area.
    private void InitExplosionDetectionPool(GameObject go)
    {
        // Detectors are activated by this init function and then given the current
        // _explosionRadius on their SphereCollider.
        Pool.ActivateBasicFunction(go);

        this.InitExplosionDetection(go);
    }

    // Configure the size radius of explosion detection's radius.
    private void InitExplosionDetection(GameObject go)
    {
        go.GetComponent<SphereCollider>().radius = _explosionRadius;
    }

    protected override void ExtraOnDestroy()
    {
        // The flag keeps the scene-exit cleanup from running twice when the scene exit already ran
        // it.
        if (_registeredOnExitSceneExtra)
        {
            OnStartExitScene();
        }
    }

    // Init the weapon, the pools, the magazine and instantiate the helicopter.
    private void Start()
    {
        // The interval is set before the magazine and pools start, and LaunchBullet becomes the
        // timer's end handler for every drop.
        _launchBulletTimer.TimerDuration = TimeBetweenTwoBullets;
        _launchBulletTimer.timerEndedEvent += LaunchBullet;

        _magazine.Start();
        _bulletDropAltitudeInit = _bulletDropAltitude;

        // High quality configurations use the projector trail prefab, all others the decal one;
        // either is parented to the weapon and kept hidden until aiming starts.
        if(Valbezo.QualityConfigSystem.Instance.CurrentConfig >= QualityConfig.HighConfig)
        {
            _trailFeedback = Instantiate(_trailProjectorPrefab) as TrailFeedback;
        }
        else
        {
            _trailFeedback = Instantiate(_trailDecalPrefab) as TrailFeedback;
        }
        _trailFeedback.transform.parent = transform;
        _trailFeedback.gameObject.SetActive(false);
        
        _bombsPool.Start(gameObject, this.InitBombPool, Pool.ActivateBasicFunction, Pool.DeactivateBasicFunction);
        _explosionPool.Start(gameObject, Pool.DeactivateBasicFunction, Pool.ActivateBasicFunction, Pool.DeactivateBasicFunction);
        _explosionDetectionPool.Start(gameObject, this.InitExplosionDetectionPool, Pool.ActivateBasicFunction, Pool.DeactivateBasicFunction);
        // A single helicopter instance is reused for every run and stays inactive between runs.
        _helico = Instantiate(_helicoPrefab) as GameObject;
        _helicoAnimation = _helico.GetComponentInChildren<Animation>();
        _helico.SetActive(false);
        
        // ExtraStart runs after the pools, trail and helicopter exist, so subclasses can use them.
        this.ExtraStart();

        InGameScene.StartExitInGameSceneEvent += OnStartExitScene;
        _registeredOnExitSceneExtra = true;
    }

    // Check the pause status of the app, update the magazine's state, the bullet spawn's interval timer
    // and applies the transformations in the helicopter in its several travel states.
    private void Update()
    {
        // While paused nothing advances: no magazine refill, no drop timer and no helicopter
        // motion.
        if (InGameScene.Paused) return;

        this.ExtraUpdate();

        _magazine.Update();

        _launchBulletTimer.Update();

        switch (_currentState)
        {
            case EPowerState.E_POWER_STATE_AIMING:
            break;

            case EPowerState.E_POWER_STATE_HELICO_MOVE_IN:
            {
                _helicoProgress += Time.deltaTime;
                _helicoTotalProgress += Time.deltaTime;

                // timeFactor starts at minus (arrival time plus one interval) and reaches 0 when
                // the helicopter is over _initPos; with 2 s and 0.4 s it starts at -2.4, so the
                // height is 10 * 5.76 = 57.6 above the drop altitude and falls along a parabola.
                float timeFactor = _helicoProgress - _helicoArrivalTime - TimeBetweenTwoBullets;

                Vector3 position = _initPos + _helicoSpeed * timeFactor * _powerDirection;
                position.y = _helicoDescendDeceleration * timeFactor * timeFactor + _bulletDropAltitude;

                // Far from the start the nose is pitched up by up to 1 and levels out near
                // arrival; the base slope always tips it slightly down.
                Vector3 forward = _powerDirection + (Mathf.Clamp(0.2f * timeFactor * timeFactor, 0.0f, 1.0f) - _helicoBaseForwardSlope) * Vector3.up;
                _helico.transform.rotation = ComputeHelicoRotation(forward);
                _helico.transform.position = position;

                if (_helicoAnimation != null && !_helicoAnimation.isPlaying)
                {
                    _helicoAnimation.Play();
                }

                if (timeFactor >= 0.0f)
                {
                    // Reaching the line start switches to FIRING and starts the drop timer with
                    // timerTime preset to 0.1 s short of the interval.
                    _helicoProgress = 0.0f;

                    _launchBulletTimer.StartTimer();
                    _launchBulletTimer.timerTime = TimeBetweenTwoBullets - 0.1f;
                    _currentState = EPowerState.E_POWER_STATE_FIRING;
                }
            }
            break;

            case EPowerState.E_POWER_STATE_FIRING:
            {
                _helicoTotalProgress += Time.deltaTime;
                Vector3 forward = _powerDirection - _helicoBaseForwardSlope * Vector3.up;
                _helico.transform.rotation = ComputeHelicoRotation(forward);
                // During firing the helicopter keeps its height and moves straight along the line
                // at the speed computed in DoubleSlideEnd.
                _helico.transform.position = _helico.transform.position + Time.deltaTime * _helicoSpeed * _powerDirection;

                if(_helicoAnimation != null && !_helicoAnimation.isPlaying)
                {
                    _helicoAnimation.Play();
                }
            }
            break;

            case EPowerState.E_POWER_STATE_HELICO_MOVE_OUT:
            {
                _helicoTotalProgress += Time.deltaTime;
                _helicoProgress += Time.deltaTime;

                float timeFactor = _helicoProgress;

                // Moving out mirrors moving in: the height climbs from the drop altitude by
                // deceleration times time squared while the nose tips further down.
                Vector3 position = _helicoDeparturePos + _helicoSpeed * timeFactor * _powerDirection;
                position.y = _helicoDescendDeceleration * timeFactor * timeFactor + _bulletDropAltitude;

                Vector3 forward = _powerDirection - (Mathf.Clamp(0.2f * timeFactor * timeFactor, 0.0f, 1.0f)
                    + _helicoBaseForwardSlope) * Vector3.up;

                _helico.transform.rotation = ComputeHelicoRotation(forward);
                _helico.transform.position = position;

                if (_helicoAnimation != null && !_helicoAnimation.isPlaying)
                {
                    _helicoAnimation.Play();
                }
                // The helicopter effect is stopped 1.1 s before the exit ends; the flag keeps
                // StopFx to a single call per run.
                if (!_helicoFxStopped
                    && timeFactor >= _helicoArrivalTime - 1.1f)
                {
                    _helicoFxStopped = true;
                    _helico.GetComponent<SimpleFx>().StopFx();
                }

                if (timeFactor >= _helicoArrivalTime)
                {
                    _helicoProgress = 0.0f;
                    _currentState = EPowerState.E_POWER_STATE_NONE;
                    // Restoring the altitude here undoes the ground height added in DoubleSlideEnd
                    // before the next run.
                    _bulletDropAltitude = _bulletDropAltitudeInit;

                    if (this.doubleSlideHasPassed != null)
                    {
                        this.doubleSlideHasPassed();
                    }
                }
            }
            break;
        }
    }
    
    private void OnStartExitScene()
    {
        EnableInput(false);

        _launchBulletTimer.timerEndedEvent -= LaunchBullet;
        _magazine.Destroy();

        InGameScene.StartExitInGameSceneEvent -= OnStartExitScene;
        _registeredOnExitSceneExtra = false;
    }

    private Vector3 ComputeSharePoint(Vector3 vStart, Vector3 vEnd, float coeff)
    {
        // Linear interpolation: a coeff of 0 gives vStart, 1 gives vEnd and 0.5 the midpoint.
        return vStart + coeff * (vEnd - vStart);
    }

    private Quaternion ComputeHelicoRotation(Vector3 forward)
    {
        // The roll swings as a cosine of the total flight time; with a 20 degree maximum the up
        // vector starts tilted 20 degrees toward _powerTangeant and swings to the other side.
        float mul = Mathf.Deg2Rad * _helicoBalancingMaxAngle * Mathf.Cos(_helicoBalancingFrequency * _helicoTotalProgress);
        Vector3 balancedUp = Mathf.Cos(mul) * Vector3.up + Mathf.Sin(mul) * _powerTangeant;

        return Quaternion.LookRotation(forward, balancedUp);
    }

    // Enable/Disable subscription to the input double slide gestures
    public override void EnableInput(bool enable)
    {
        InGameInputController inputController = CavemenSingleton.InGameInputController;

        // _inputsEnabled keeps the four gesture handlers from being added twice or removed when
        // never added.
        if (enable && !_inputsEnabled)
        {
            inputController.weaponDoubleSlideEvents.begin += this.DoubleSlideBegin;
            inputController.weaponDoubleSlideEvents.move += DoubleSlideMove;
            inputController.weaponDoubleSlideEvents.end += DoubleSlideEnd;
            inputController.weaponDoubleSlideEvents.cancel += DoubleSlideCancel;
            _inputsEnabled = true;
        }
        else if (!enable && _inputsEnabled)
        {
            inputController.weaponDoubleSlideEvents.begin -= DoubleSlideBegin;
            inputController.weaponDoubleSlideEvents.move -= DoubleSlideMove;
            inputController.weaponDoubleSlideEvents.end -= DoubleSlideEnd;
            inputController.weaponDoubleSlideEvents.cancel -= DoubleSlideCancel;
            _inputsEnabled = false;
        }
    }

    //Come back to the state "no double slide state" if canceled while aiming
    private void DoubleSlideCancel()
    {
        // Only an aim can be cancelled; once the helicopter is launched the run goes on to the
        // end.
        if (_currentState == EPowerState.E_POWER_STATE_AIMING)
        {
            _currentState = EPowerState.E_POWER_STATE_NONE;

            _endPos = Vector3.zero;
            _initPos = Vector3.zero;

            _launchBulletTimer.Stop();

            _helico.SetActive(false);
            _trailFeedback.gameObject.SetActive(false);
        }
    }

    //Apply the changes to the "no double slide state" state to the aiming state and initiates the trail feedback for a double slide
    //gesture.
    private bool DoubleSlideBegin()
    {
        // Returning false refuses the gesture while a run is in progress or when the magazine
        // cannot shoot.
        if (_currentState != EPowerState.E_POWER_STATE_NONE)
        {
            return false;
        }

        if (!_magazine.CanShoot())
        {
            GameObject noAmmoGO = NoShootFeedback.Instance.GetNoAmmoInstance();

            if (noAmmoGO != null)
            {
                // The no-ammo feedback is placed on the ground under the cursor and disposes
                // itself when its effect ends.
                noAmmoGO.transform.position = InGameCursor.Instance.PositionOnClosestGround;

                noAmmoGO.GetComponent<SimpleFx>().StartFx(fx => fx.GetComponent<AutoDisposablePooledObject>().AutoDispose());
            }
            return false;
        }

        // The line starts where the gesture began rather than at the current cursor position.
        _initPos = InGameCursor.Instance.PositionOnClosestGroundOnBeganGesture;
        _currentState = EPowerState.E_POWER_STATE_AIMING;
        _trailFeedback.gameObject.SetActive(true);

        // Calling DoubleSlideMove at once draws the trail and sets _endPos before any move event
        // arrives.
        DoubleSlideMove();

        return true;
    }

    //Move during the double slide gesture
    //Applies the redefinition of the limit positions of the double slide.
    //Change the state of the trail depending on the length of the trail computed.
    private void DoubleSlideMove()
    {
        Vector3 tapCenter = InGameCursor.Instance.PositionOnClosestGround;

         // The trail is limited by one spacing fewer than the magazine size, at least one spacing:
         // 20 shells and a 12 spacing give 19 * 12 = 228.
         var maxShells = _magazine.magazineProperties.maxShells - 1 <= 0 ? 1 : _magazine.magazineProperties.maxShells - 1;

        var temp = _trailFeedback.Move(_initPos , tapCenter, maxShells * BulletSpacing);

        // The trail returns a four-component value: its xyz becomes the end point and its w the
        // signed distance that picks the colour.
        _endPos = temp.XYZ();

        float signedDist = temp.w;

        if (signedDist < _minimumSlideDistance)
        {
            _trailFeedback.SetColor(_aimingTooShortTrailFeedbackColor);
        }
        else
        {
            _trailFeedback.SetColor(_aimingTrailFeedbackColor);
        }
    }

    //At the gesture's end, check the length of the double slide.
    //Initiates the helicopter's travel with a new altitude for the orders being dropped.
    private void DoubleSlideEnd()
    {
        if (_currentState != EPowerState.E_POWER_STATE_AIMING)
        {
            return;
        }

        // The release check uses the full 3D distance between the ends, not the trail's signed
        // distance.
        float doubleSlideLength = (_endPos - _initPos).magnitude;
        
        if (doubleSlideLength < _minimumSlideDistance)
        {
            _launchBulletTimer.Stop();
            this.DoubleSlideCancel();
        }
        else
        {
            if (this.doubleSlideShoot != null)
            {
                this.doubleSlideShoot();
            }

            _progress = 0;
            // Drops are flown above the higher end of the line, so uneven ground does not put the
            // helicopter below it.
            _bulletDropAltitude += Mathf.Max (_initPos.y, _endPos.y);
            _powerDirection = _endPos - _initPos;
            _powerDirection.y = 0.0f;
            _powerDirection = _powerDirection.normalized;
            _powerTangeant = Vector3.Cross(_powerDirection, Vector3.up);
            // One bomb is dropped per spacing along the line, plus one at the start: 60 units with
            // a 12 spacing give 5, so drops fall at fractions 0, 0.2 up to 1.
            _bulletsNumber = Mathf.FloorToInt(doubleSlideLength / BulletSpacing);

            // At least one is kept so the progress fraction in LaunchBullet never divides by zero.
            _bulletsNumber += _bulletsNumber <= 0 ? 1 : 0;
            
            _helicoProgress = 0.0f;
            _helicoTotalProgress = 0.0f;
            _helico.SetActive(true);
            // The speed covers the line in bulletsNumber + 1 intervals: 60 units, 5 bombs and 0.4
            // s give 60 / 2.4 = 25 units per second.
            _helicoSpeed = doubleSlideLength / (TimeBetweenTwoBullets * (_bulletsNumber + 1));
            _currentState = EPowerState.E_POWER_STATE_HELICO_MOVE_IN;
            _helicoFxStopped = false;

            // The helicopter is hidden only when its effect finishes, after StopFx in the move-out
            // phase.
            _helico.GetComponent<SimpleFx>().StartFx
            (
                sender => 
                { 
                    _helico.SetActive(false);
                }
            );

            _trailFeedback.SetColor(_launchedTrailFeedbackColor);
        }
    }

    // Read the distance between the doubleslide's origin and end ; and drops a bullet from a matching position
    // on the double slide ; incrementing the progress on the trail.
    private void LaunchBullet()
    {
        // The call after the last drop stops the timer, hides the trail, reloads the magazine and
        // starts the exit from the helicopter's current position.
        if (_progress > _bulletsNumber)
        {
            _launchBulletTimer.Stop();

            _helicoDeparturePos = _helico.transform.position;
            _currentState = EPowerState.E_POWER_STATE_HELICO_MOVE_OUT;
            _trailFeedback.gameObject.SetActive(false);

            _magazine.Reload();
        }
        else
        {
            float progressFactor = (float)_progress / _bulletsNumber;
            Vector3 shotPos = ComputeSharePoint(_initPos, _endPos, progressFactor);
            // Each target is pushed sideways by a random amount within plus or minus
            // _bulletRandomLateralSpacing.
            float offsetReduction = UnityEngine.Random.Range(-_bulletRandomLateralSpacing,
                _bulletRandomLateralSpacing);
            Vector3 shotTarget = shotPos + _powerTangeant * offsetReduction;

            // SampleHeight is relative to the terrain, so the terrain's own y is added to get a
            // world height on the active terrain.
            float pY = UnityEngine.Terrain.activeTerrain.SampleHeight(shotTarget);

            shotTarget.y = pY + UnityEngine.Terrain.activeTerrain.transform.position.y;

            // A drop slot with no bullet left is skipped, but _progress still moves on so the
            // spacing along the line is kept.
            var shouldShootBomb = _magazine.UseABullet();
            if(shouldShootBomb)
            {
                Shoot(_helico.transform.position, shotTarget, null);
            }

            _progress++;
        }
    }

    // Shoot a bomb on a target position.
    // What to do when the bomb reaches the target is defined in parameters with an instance function and sent to the bullet.
    private void Shoot(Vector3 start ,Vector3 aimPosition, Hittable target)
    {
        GameObject go = _bombsPool.GetInstance();

        if (go != null)
        {
            PowerProjectileDirectionnal bomb = go.GetComponent<PowerProjectileDirectionnal>();

            bomb.SetSource(start);
            bomb.SetTarget(aimPosition);
            // The first callback returns the bomb to its pool; the second turns its landing
            // position into an explosion.
            bomb.StartFx
            (
                _projectile => _bombsPool.DisposeInstance(_projectile), 
                sender => 
                { 
                    Explosion(sender.transform.position); 
                }
            );
        }
    }

    // Stack a pool of particles, then starts an explosion detection if no problem is detected
    // at the particles creation.
    private void Explosion(Vector3 position)
    {
        // The visual effect and the damage area are separate pools, so missing effect instances
        // never stop the damage.
        ExplosionFx(position);

        GameObject explosionTestGO = _explosionDetectionPool.GetInstance();

        if (explosionTestGO != null)
        {
            explosionTestGO.transform.position = position;
            explosionTestGO.GetComponent<TriggersAreaDetection>().StartTrigger(ExplosionDetectionDone);
        }
    }

    // Stack a pool of particles with an fx end callback reserved the dispose of the pooled particle.
    private void ExplosionFx(Vector3 position)
    {
        GameObject explosionFxGO = _explosionPool.GetInstance();

        if(explosionFxGO != null)
        {
            explosionFxGO.transform.position = position;
            // Capturing the pool in a local keeps the dispose going to the pool this instance came
            // from, even if ChangeExplosionPool swaps _explosionPool before the effect ends.
            Pool p = _explosionPool;
            explosionFxGO.GetComponent<SimpleFx>().StartFx
            (
                sender => 
                { 
                    p.DisposeInstance(sender); 

                    ExtraExplosionHasEnded(sender.transform.position);
                }
            );

            this.ExtraExplosionFx(position);
        }
        else
        {
            // With no free effect the end hook is called at once, so subclasses still see every
            // explosion end.
            ExtraExplosionHasEnded(position);
        }
    }

    // Declared to be overriden
    protected virtual void ExtraExplosionFx(Vector3 position)
    {
    }

    // Apply damages and return the explosion radius detection to its pool.
    private void ExplosionDetectionDone(TriggersAreaDetection sender)
    {
        // Every hittable the trigger area reports takes the same _explosionDamage, with no falloff
        // by distance.
        var hittables = sender.Detect();

        foreach (var hittable in hittables)
        {
            hittable.Hit(_explosionDamage);
        }

        sender.StopTrigger();
        _explosionDetectionPool.DisposeInstance(sender.gameObject);
    }

    // Applies the current explosion radius to every pooled explosion detection.
    private void ChangeExplosionRadius()
    {
        // Needed because detectors get their radius only at pool init, so existing ones would keep
        // the old size.
        _explosionDetectionPool.ApplyOnAll(this.InitExplosionDetection);
    }

    // This function is here to replace a Explosion pool by one doing more visually richer explosions.
    // Used at init.
    protected void ChangeExplosionPool(Pool newPool)
    {
        // The new pool replaces the field only; its Start is not called here.
        _explosionPool = newPool;
    }
    
    // Declared to be overriden
    protected virtual void ExtraStart()
    {
    }

    /// <summary>
    /// Called at the start of each unpaused Update, before the magazine and timer are updated.
    /// </summary>
    protected virtual void ExtraUpdate()
    {
    }

    /// <summary>
    /// Receives the effect's position when a pooled explosion effect ends, or the explosion
    /// position when none was available.
    /// </summary>
    protected virtual void ExtraExplosionHasEnded(Vector3 position)
    {
    }
}
