using System;
using UnityEngine;

public abstract class WeaponTapProjectile : AbstractWeapon
{
    // ENoShootCause defines an enum containg every reason while the projectile CAN'T be shot.
    // E_NO_AMMO is self-explanatory, E_OUT_OF_RANGE means the target is too close or too far
    // E_NO_VISIBILITY means there are obstacles between the target and the shoot source point.
    // The weapon receiving the input, checking the conditions and not shooting will send this
    // enum to the HUD. Subscribe to tapShoot to listen to modification.
    public enum ENoShootCause
    {
        E_NONE = 0,
        E_NO_AMMO,
        E_OUT_OF_RANGE,
        E_NO_VISIBILITY
    }

    [SerializeField]
    protected SimpleMagazineController _magazine = new SimpleMagazineController();

    [SerializeField]
    protected DamageProperties _damage = new DamageProperties();

    [SerializeField]
    protected RangeProperties _range = new RangeProperties();

    [SerializeField]
    private float _bulletSpeed = 300.0f;

    [SerializeField]
    protected Pool _bulletPool = new Pool();

    [SerializeField]
    protected Pool _piercingBulletPool = new Pool();

    [SerializeField]
    private Pool _tapFeedbackPool = new Pool();

    [SerializeField]
    private Pool _groundHitPool = new Pool();

    [SerializeField]
    private Pool _shotFxPool = new Pool();

    protected bool _piercing = false;

    public System.Action<ENoShootCause> tapShoot;

    private bool _inputsEnabled = false;
    private bool _registeredOnExitSceneExtra = false;

    public override AbstractMagazine Magazine
    {
        get { return _magazine; }
    }

    protected abstract void ExtraStart();

    protected abstract void ExtraShoot(Vector3 start, Vector3 end, Hittable hittable);

    protected abstract void ExtraBulletHasHit(GameObject sender, Transform target);

    protected override void ExtraOnDestroy()
    {
        if (_registeredOnExitSceneExtra)
        {
            OnStartExitScene();
        }
    }

    // InitBullet initiates and deactivates the bullets pools.
    private void InitBullet(GameObject go)
    {
        go.GetComponent<PowerProjectileDirectionnal>().Speed = _bulletSpeed;

        Pool.DeactivateBasicFunction(go);
    }

    // Init the weapon, the pools and the magazine.
    private void Start()
    {
        _bulletPool.Start(gameObject, this.InitBullet, Pool.ActivateBasicFunction, Pool.DeactivateBasicFunction);
        _piercingBulletPool.Start(gameObject, this.InitBullet, Pool.ActivateBasicFunction, Pool.DeactivateBasicFunction);
        _tapFeedbackPool.Start(gameObject, Pool.DeactivateBasicFunction, Pool.ActivateBasicFunction, Pool.DeactivateBasicFunction);
        _groundHitPool.Start(gameObject, Pool.DeactivateBasicFunction, Pool.ActivateBasicFunction, Pool.DeactivateBasicFunction);
        _shotFxPool.Start(gameObject, Pool.DeactivateBasicFunction, Pool.ActivateBasicFunction, Pool.DeactivateBasicFunction);
        
        _magazine.Start();

        InGameScene.StartExitInGameSceneEvent += this.OnStartExitScene;
        _registeredOnExitSceneExtra = true;

        ExtraStart();
    }
    
    // Uptade the magazine.
    private void Update()
    {
        if (InGameScene.Paused) return;

        _magazine.Update();
    }

    private void OnStartExitScene()
    {
        _magazine.Destroy();
        
        EnableInput(false);

        InGameScene.StartExitInGameSceneEvent -= this.OnStartExitScene;
        _registeredOnExitSceneExtra = false;
    }

    // Subscribe or unsubscribe to the signal stating the user has made a tap with his finger on a touch screen
    public override void EnableInput(bool enable)
    {
        InGameInputController inputController = CavemenSingleton.InGameInputController;

        if (enable && !_inputsEnabled)
        {
            inputController.weaponTapEvents.tap += Shoot;
            _inputsEnabled = true;
        }
        else if (!enable && _inputsEnabled)
        {
            inputController.weaponTapEvents.tap -= Shoot;
            _inputsEnabled = false;
        }
    }

    // Will check if the player can shoot at the position where he has tapped, and if the answer is yes, will shoot.
    public void Shoot()
    {
        InGameCursor inGameCursor = InGameCursor.Instance;

        // On écrase les flags précédentes avant de connaitre la nouvelle position
        Hittable hittable = null;
        Vector3 shootPosition;

        // Si on est sur un hittable, on
        // récuperre le hittable et sa position
        if (inGameCursor.IsOnHittable)
        {
            hittable = inGameCursor.ClosestHittable;

            // si on vise le sol du hittable
            if (inGameCursor.IsOnHittableGround)
            {
                shootPosition = inGameCursor.PositionOnClosestGround;
            }
            else
            {
                shootPosition = hittable.transform.position;
            }
        }
        // si on a touché un autre 'ground'
        else
        {
            if (inGameCursor.IsOnGround)
            {
                shootPosition = inGameCursor.PositionOnClosestGround;
            }
            // Si on va dans le vide, on place le shoot à l'origine
            else
            {
                shootPosition = Vector3.zero;
            }
        }

        TryToShoot(hittable, shootPosition, inGameCursor.IsOnHittableGround);
    }

    // TryToShoot shoots a bullet from the player's weapon if possible and displays a tap feedback in all cases.
    // By default, a bullet request is possible when 3 conditions are matched :
    // - the position tapped is not out of range
    // - the line of sight is not obstacled
    // - the magazine contains at least one bullet
    // Here's some more details about the calls :
    // Get a bullet from the pool.
    // If there is one bullet available, set it in fire and move it towards the end.
    // Notify the event listeners of the state about this weapon shoot.
    // If there is no free bullet in the pool, the shot is skipped.
    private void TryToShoot(Hittable hittable, Vector3 end, bool isOnHittableGround)
    {
        bool canShoot = _magazine.CanShoot();

        if (canShoot)
        {
            Vector3 start = Bunker.Instance.GetStartPoint();
            bool outOfRange = _range.IsOutOfSqrRange((end - start).sqrMagnitude);

            if (outOfRange || RifleBulletRaycast.IsTargetOccluded(start, end, hittable))
            {
                if (outOfRange)
                {
                    if (tapShoot != null)
                    {
                        tapShoot.Invoke(WeaponTapProjectile.ENoShootCause.E_OUT_OF_RANGE);
                    }

                    RangeFeedback rangeFeedback = RangeFeedback.GetInstance(_range.eRange);

                    rangeFeedback.BlinkFeedback();
                }
                else if (tapShoot != null)
                {
                    tapShoot.Invoke(WeaponTapProjectile.ENoShootCause.E_NO_VISIBILITY);
                }

                DisplayNoVisibilityFeedback(end);
            }
            else
            {
                DisplayTapFeedback(end);

                _magazine.UseABullet();

                ActuallyShoot(start, end, hittable, isOnHittableGround);

                if (tapShoot != null)
                {
                    tapShoot.Invoke(WeaponTapProjectile.ENoShootCause.E_NONE);
                }
            }
        }
        // No bullet available !
        else if (_magazine.magazineProperties.Empty)
        {
            DisplayNoAmmoFeedback(end);

            if (tapShoot != null)
            {
                tapShoot.Invoke(WeaponTapProjectile.ENoShootCause.E_NO_AMMO);
            }
        }
    }

    private void ActuallyShoot(Vector3 start, Vector3 end, Hittable hittable, bool isOnHittableGround)
    {
        GameObject shotFx = _shotFxPool.GetInstance();

        if (shotFx != null)
        {
            shotFx.transform.position = Bunker.Instance.GetStartPoint();

            shotFx.GetComponent<SimpleFx>().StartFx(fx => _shotFxPool.DisposeInstance(fx));
        }

        Pool bulletPool = _piercing ? _piercingBulletPool : _bulletPool;
        GameObject go = bulletPool.GetInstance();

        if (go != null)
        {
            PowerProjectileDirectionnal bullet = go.GetComponent<PowerProjectileDirectionnal>();

            bullet.SetSource(Bunker.Instance.GetStartPoint());

            if (hittable != null)
            {
                if (isOnHittableGround)
                {
                    bullet.SetTarget(hittable.transform, end);
                }
                else
                {
                    bullet.SetTarget(hittable.transform);
                }
            }
            else
            {
                bullet.SetTarget(end);
            }

            bullet.StartFx(projectile => bulletPool.DisposeInstance(projectile), this.BulletHasHit);
        }

        ExtraShoot(start, end, hittable);
    }

    // Check if the bullet has find or not a target and apply the damage, or display the hit on the ground.
    protected void BulletHasHit(GameObject sender)
    {
        Transform hitTarget = sender.GetComponent<PowerProjectileDirectionnal>().TransformTarget;

        if (hitTarget != null)
        {
            hitTarget.GetComponent<Hittable>().Hit(_damage);
        }
        else
        {
            GroundFXHandling(sender.transform.position);
        }

        ExtraBulletHasHit(sender, hitTarget);
    }

    // Access the FXManagerInstance if possible and instantiate a pooled particle system which will always dispose
    // itself after the end of the particle's life cycle.
    private void GroundFXHandling(Vector3 position)
    {
        if (CavemenSingleton.FXManagerInstance != null)
        {
            GameObject fxInstance = _groundHitPool.GetInstance();

            if (fxInstance != null)
            {
                SimpleFx simpleFx = fxInstance.GetComponent<SimpleFx>();
                simpleFx.transform.position = position;
                simpleFx.transform.LookAt(Bunker.Instance.GetStartPoint());
                simpleFx.StartFx(_fx => _groundHitPool.DisposeInstance(_fx));
            }
        }
    }

    // Instantiate a "no ammo feedback" asset if possible;
    private void DisplayNoAmmoFeedback(Vector3 position)
    {
        GameObject noAmmoGO = NoShootFeedback.Instance.GetNoAmmoInstance();

        if (noAmmoGO != null)
        {
            noAmmoGO.transform.position = position;

            noAmmoGO.GetComponent<SimpleFx>().StartFx(fx => fx.GetComponent<AutoDisposablePooledObject>().AutoDispose());
        }
    }

    // Instantiate a "no visibility feedback" asset if possible;
    private void DisplayNoVisibilityFeedback(Vector3 position)
    {
        GameObject noVisibiltyGO = NoShootFeedback.Instance.GetNoVisibiltyInstance();

        if (noVisibiltyGO != null)
        {
            noVisibiltyGO.transform.position = position;

            noVisibiltyGO.GetComponent<SimpleFx>().StartFx(fx => fx.GetComponent<AutoDisposablePooledObject>().AutoDispose());
        }
    }

    // Instantiate an animated visual signal pooled go.
    // The animation is self disposed when finished.
    private void DisplayTapFeedback(Vector3 pos)
    {
        GameObject tapFeedbackGo = _tapFeedbackPool.GetInstance();

        if (tapFeedbackGo != null)
        {
            tapFeedbackGo.transform.position = pos;

            tapFeedbackGo.GetComponent<SimpleFx>().StartFx(fx => _tapFeedbackPool.DisposeInstance(fx));
        }
    }
}
