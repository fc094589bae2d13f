/*
 * Fires a shotgun pellet spread around each tap shot's impact point. Each shot takes a sphere
 * trigger from a pool and sizes it from the shot distance, and DetectionDone rolls a hit chance
 * for every hittable the trigger finds. Pellets that hit fly at those targets, and the rest land
 * on random ground points inside the circle. Upgrades can swap in a wider spread, piercing fire
 * bullets, a faster reload or more pellets.
 */
using UnityEngine;

public class WeaponShotgun : WeaponTapProjectile {

    [System.Serializable]
    class WideShotInfo {
        [SerializeField] float _radiusAtStart = 5.0f;
        [SerializeField] float _radiusAtMaxRange = 5.0f;
        /// <summary>
        /// Keeps the default of 10 until Start runs, so Radius is only meaningful after ExtraStart.
        /// </summary>
        float _maxRadiusDividedByMaxRange = 10.0f;
        [SerializeField] float _hitProbabilityMultiplier = 1.0f;

        public float HitProbabilityMultiplier { get { return _hitProbabilityMultiplier; } }

        public void Start(RangeData.ERange eMaxRange) {
            // Example: with _radiusAtMaxRange 5 and a range distance of 50, the slope is 0.1 per
            // unit.
            _maxRadiusDividedByMaxRange = _radiusAtMaxRange / StaticGameData.ranges[(int)eMaxRange].RangeDistance;
        }

        public float Radius(float distance) {
            // Example: with a start radius of 5 and a slope of 0.1, a shot 30 units away gets a
            // radius of 5 + 3 = 8.
            return _radiusAtStart + distance * _maxRadiusDividedByMaxRange;
        }
    }

    [SerializeField] WideShotInfo _wideShotConfiguration = new WideShotInfo();
    [SerializeField] WideShotInfo _upgradedWideShotConfiguration = new WideShotInfo();
    [SerializeField] int _numberOfExtraBullets = 4;
    [SerializeField] int _upgradedNumberOfExtraBullets = 8;
    [SerializeField] float _upgradedReloadTime = 1.0f;
    [SerializeField] Pool _detectionPool = new Pool();

    protected override void ExtraStart() {
        // Both configurations are started here, so an upgrade that later swaps them in already has
        // a valid slope.
        _wideShotConfiguration.Start(_range.eRange);
        _upgradedWideShotConfiguration.Start(_range.eRange);

        _detectionPool.Start(gameObject, new Pool.Initializer(Pool.DeactivateBasicFunction), new Pool.Initializer(Pool.ActivateBasicFunction), new Pool.Initializer(Pool.DeactivateBasicFunction));
    }

    protected override void ExtraShoot(Vector3 start, Vector3 end, Hittable hittable) {
        // The trigger instance goes back to _detectionPool at the end of DetectionDone.
        TriggersAreaDetection detection = _detectionPool.GetInstance().GetComponent<TriggersAreaDetection>();

        detection.transform.position = end;

        // The spread widens with the distance from the shot's start to its end.
        detection.GetComponent<SphereCollider>().radius = _wideShotConfiguration.Radius((end - start).magnitude);

        // The directly shot hittable is passed to AddRejected for this detection.
        detection.AddRejected(hittable);

        // The pellet work is deferred to DetectionDone, which the trigger calls back when its
        // detection finishes.
        detection.StartTrigger(DetectionDone);
    }

    protected override void ExtraBulletHasHit(GameObject sender, Transform target) {
        // Do nothing here since bullets are managed once in DetectionDone
    }

    /// <summary>
    /// Decides which detected hittables take pellets, fires those pellets, and scatters any
    /// remaining pellets on the ground inside the circle.
    /// </summary>
    void DetectionDone(TriggersAreaDetection sender) {
        Vector3 start = Bunker.Instance.GetStartPoint();

        Vector3 shootPos = sender.transform.position;
        Vector3 forward = (shootPos - start).normalized;

        float radius = sender.GetComponent<SphereCollider>().radius;
        
        // Circle area
        float circleArea = 2.0f * Mathf.PI * radius * radius;
        // circleArea is twice the disc area, so this equals 1 / (PI * radius^2). Example: radius 5
        // gives 157.08 and about 0.01273.
        float circleAreaInverted = 2.0f / circleArea; // / 2.0f repported into inner formala for optimisation

        // Once the piercing upgrade is applied, pellets come from the piercing pool.
        Pool bulletPool = _piercing ? _piercingBulletPool : _bulletPool;

        int hits = 0;
        foreach( Hittable hittable in sender.Detect() ) {

            // Get collider
            Collider targetCollider = hittable.collider; 
            // Falls back to a child collider when the hittable has none of its own.
            if (targetCollider == null) {
                targetCollider = hittable.GetComponentInChildren<Collider>();
            }

            // Basic hittable caracteristics
            Vector3 targetSize = targetCollider.bounds.size; 
            Vector3 targetCenter = targetCollider.bounds.center;
            float targetVolume = targetSize.x * targetSize.y * targetSize.z;
            // Turns the bounds box into a sphere of equal volume. Example: a 2x2x2 box of volume 8
            // gives a radius of about 1.24.
            float targetRadius = Mathf.Pow(targetVolume * 3.0f / (4.0f * Mathf.PI), 0.33333f); // V = 4/3 * Mathf.PI * radius^3
            
            // Spherical cap check
            float targetCircleArea = 2.0f * Mathf.PI * targetRadius * targetRadius; // Area of a half-sphere is PI * radius * radius, multiplied by 2 since we want shots from under the target with no penalty
            float sqrDistance = (targetCenter - shootPos).sqrMagnitude;
            float forwardDistance = Vector3.Dot(targetCenter - shootPos, forward);
            // This is the distance from the target centre to the shot axis, and the Max guards
            // against a small negative value before the square root.
            float finalDistance = Mathf.Sqrt(Mathf.Max(0.0f, sqrDistance - forwardDistance * forwardDistance));
            float slope = -2.0f / 3.0f * Mathf.PI * targetRadius;
            float intercept = -slope * (targetRadius + radius);
            // The overlap falls linearly from the distance 0 to zero at targetRadius + radius.
            // Example: targetRadius 1 and radius 5 give 12.57 at the centre, which is clamped to
            // the smaller area, 2*PI (about 6.28).
            float hitNumber = Mathf.Clamp(slope * finalDistance + intercept, 0.0f, targetCircleArea < circleArea ? targetCircleArea : circleArea);
            
            // Final hit chance
            float finalHitChance = hitNumber * circleAreaInverted * _wideShotConfiguration.HitProbabilityMultiplier;

            // Simulate bullets
            float missProbability = 1.0f - Mathf.Pow(1.0f - finalHitChance, _numberOfExtraBullets);
            if (Random.Range(0.0f, 1.0f) <= missProbability) {
                GameObject bullet = bulletPool.GetInstance();
                
                // If pool is full don't throw projectiles, keeping them alive forever each time this happens is bad !
                if ( bullet != null ) {
                    PowerProjectileDirectionnal feedback = bullet.GetComponent<PowerProjectileDirectionnal>();
                    feedback.SetSource(start);
                    feedback.SetTarget(hittable.transform);
                    feedback.StartFx(
                        (GameObject projectile) => { bulletPool.DisposeInstance(projectile); },
                        BulletHasHit
                        );
                }                
                // The hit counts even when the pool returns no bullet, so the fill loop below has
                // fewer pellets left to scatter.
                ++hits;
            }

            // Stops once every pellet has been spent on hits.
            if (hits >= _numberOfExtraBullets) {
                break;
            }
        }

        // Complete bullets hage until you have reached how many bullets are necessary, they just go everywhere in the circle
        //  part is overshot.
        for (int i = hits+1; i <= _numberOfExtraBullets; ++i) {
            GameObject bullet = bulletPool.GetInstance();

            if (bullet != null) {
                PowerProjectileDirectionnal feedback = bullet.GetComponent<PowerProjectileDirectionnal>();

                // Get a random position in the circle
                Vector3 targetPos = shootPos;
                // The offset is a random direction times a random fraction of the radius, laid on
                // the XZ ground plane.
                Vector2 offset = new Vector2(UnityEngine.Random.Range(-1.0f, 1.0f), UnityEngine.Random.Range(-1.0f, 1.0f)).normalized * UnityEngine.Random.Range(0.0f, 1.0f) * radius;
                targetPos.x += offset.x;
                targetPos.z += offset.y;
                // SampleHeight gives a height relative to the terrain, so the terrain's world Y is
                // added.
                targetPos.y = Terrain.activeTerrain.SampleHeight(targetPos) + Terrain.activeTerrain.transform.position.y;
                
                feedback.SetSource(start);
                feedback.SetTarget(targetPos);
                feedback.StartFx(
                    (GameObject projectile) => { bulletPool.DisposeInstance(projectile); },
                    BulletHasHit
                    );
            }
        }

        // Returns the trigger to its pool only after both pellet passes have read its position and
        // radius.
        _detectionPool.DisposeInstance(sender.gameObject);
    }

    #region AbstractWeapon
    public override EWeapon Type { get { return EWeapon.E_SHOTGUN; } }

    public override void Upgrade(EUpgradeType eUpgrade) {
        switch (eUpgrade) {
            case EUpgradeType.E_WIDER_SHOT:
                // Replaces the configuration by reference, so later shots and hit chances use the
                // upgraded radius and multiplier.
                _wideShotConfiguration = _upgradedWideShotConfiguration;
                break;
            case EUpgradeType.E_PIERCING_BULLETS:
                // Piercing also switches the damage power type to FIRE.
                _damage.PowerType = PowerCard.EEffectType.FIRE;
                _piercing = true;
                break;
            case EUpgradeType.E_RELOAD_TIME_REDUCED:
                _magazine.ReloadTime = _upgradedReloadTime;
                break;
            case EUpgradeType.E_EXTRA_SHOTS:
                _numberOfExtraBullets = _upgradedNumberOfExtraBullets;
                break;
            default:
                // Any upgrade not listed here is only logged and has no effect.
                Debug.LogError( "This weapon ( " + Type + " ) does not support " + eUpgrade );
                break;
        }
    }
    #endregion
}
