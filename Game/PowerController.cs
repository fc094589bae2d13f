/*
 * Drives one activated power card. It keeps a cooldown timer for each power type and a timer for
 * how long the card lasts, launches pooled projectile effects at touched enemies, at cells or
 * through a projectile rain, and turns hits into boosted damage. Init must run after the card is
 * set, because it reads the card to size each cooldown. A local power goes through Start and
 * StartPowerEffect, then OnFXHit or OnFXEnd; a rain projectile from LaunchPowerEffectForRain ends
 * in Explosion and ExplosionDetectionDone. Kills made by the power are sent to EventManagerCaveman
 * as PowerKillEventData.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using CnControls;
using Infos;

public class PowerController : LootItemController
{
    /// <summary>
    /// PowerTypes walks the values from 0 up to E_POWER_COUNT, so the members must stay numbered
    /// from zero with E_POWER_COUNT last. Each real value gets its own cooldown timer.
    /// </summary>
    public enum EPowerType
    {
        E_AREA,              // A projection on several cells
        E_LOCAL,             // A projection on 1 cell
        E_GLOBAL,            // A projection on all cell
        E_POWER_COUNT,       // number of cell type ( ugly )
    }

    /// <summary>
    /// Chooses where StartPowerEffect spawns a projectile: above the target or just above the hut.
    /// </summary>
    public enum ELaunchSource
    {
       E_OVER_TARGET = 0,
       E_HUT,
    }

    public delegate void PowerEvent(EPowerType type);

    /// <summary>
    /// Raised with the power type when that type's cooldown timer ends. Desactivate drops every
    /// listener.
    /// </summary>
    public PowerEvent OnPowerCooldownFinished;

    /// <summary>
    /// One timer per power type, created in Init. Lookups with a type not built there throw.
    /// </summary>
    private Dictionary<EPowerType, GameplayTimer> _cooldowns;
    private HexagonalGrid _grid;
    private PowerManager _powerManager;
    private ProjectilesRain _projectileRainManager;
    private GameplayTimer _powerTimer;
    private SimpleFx _cameraShakeFX;
    /// <summary>
    /// Tracks the RainHasEnded subscription, so OnDestroy only unsubscribes when StartRain left one
    /// in place.
    /// </summary>
    private bool _hasSubscribeRainEnd = false;

    #region Events
    /// <summary>
    /// These are static, so listeners hear launches and hits from every PowerController.
    /// OnPowerHitGroundAction also gates the ground hit effect, which plays only when it has a
    /// subscriber.
    /// </summary>
    public static Action<GameObject, PowerCard>OnPowerLaunchAction;
    public static Action<GameObject, PowerCard> OnPowerHitAction;
    public static Action<GameObject, PowerCard> OnPowerHitGroundAction;
    #endregion

    // New Cooldowns mechanism
    public static event Action ResetCooldownPowers;

    /// <summary>
    /// Damage multipliers per effect type, shared by all controllers. Boost indexes this with the
    /// card's effect type, so that type must be a key. With a factor of 1.5, a card doing 10 damage
    /// deals 15.
    /// </summary>
    public static Dictionary<PowerCard.EEffectType, float> BoostFactorsByType = new Dictionary<PowerCard.EEffectType, float>()
    {
        {PowerCard.EEffectType.FIRE, 1.0f},
        {PowerCard.EEffectType.ICE, 1.0f},
        {PowerCard.EEffectType.PIERCING, 1.0f}
    };

    public static Dictionary<PowerCard.EEffectType, int> BoostNumberByType = new Dictionary<PowerCard.EEffectType, int>()
    {
        {PowerCard.EEffectType.FIRE, 0 },
        {PowerCard.EEffectType.ICE, 0},
        {PowerCard.EEffectType.PIERCING, 0}
    };

    /// <summary>
    /// Scales every card duration from GetPowerCardDuration, for every controller: 1.5 turns an 8
    /// second card into 12 seconds.
    /// </summary>
    public static float PowerDurationModifier = 1.0f;

    /// <summary>
    /// While false, Update stops ticking the power timer, so the card's remaining duration is
    /// paused.
    /// </summary>
    private static bool _consummable = true; // A toggle to allow the player to use a power or not
    /// <summary>
    /// While false, the global cooldown is frozen in Update; the other cooldowns keep running.
    /// </summary>
    private static bool _globalUpdateEnabled = true;

    public static bool Consummable
    {
        get
        {
            return _consummable;
        }
        set
        {
            _consummable = value;
        }
    }
    public static bool GlobalUpdateEnabled
    {
        get
        {
            return _globalUpdateEnabled;
        }
        set
        {
            _globalUpdateEnabled = value;
        }
    }

    /// <summary>
    /// Yields E_AREA, E_LOCAL and E_GLOBAL in that order by casting each index below the count
    /// member.
    /// </summary>
    public static IEnumerable<EPowerType> PowerTypes()
    {
        for (int i = 0; i < (int)EPowerType.E_POWER_COUNT; ++i)
        {
            yield return (EPowerType)i;
        }
    }

    /// <summary>
    /// Sets the global cooldown timer's ratio directly instead of leaving it to Update.
    /// </summary>
    public void SetGlobalCooldown(float ratio)
    {
        GameplayTimer timer = _cooldowns[EPowerType.E_GLOBAL];
        timer.timerRatio = ratio;
    }

    public override void Init()
    {
        // The managers are read first because SynchronizeCooldown below needs _powerManager.
        _grid = CavemenSingleton.HexagonalGrid;
        _powerManager = CavemenSingleton.PowerManager;
        _projectileRainManager = CavemenSingleton.ProjectilesRainManager; 
		_cooldowns = new Dictionary<EPowerType, GameplayTimer>();
		foreach (EPowerType type in PowerTypes())
		{
			_cooldowns.Add(type, new GameplayTimer());
			// Each foreach iteration has its own type variable, so every lambda reports the type
			// of the timer it is attached to.
			_cooldowns[type].timerEndedEvent += ()=> { if (OnPowerCooldownFinished != null) { OnPowerCooldownFinished(type); } };
			// Every cooldown is reset and started at once, sized from the current card.
			SynchronizeCooldown(type);
		}

        _powerTimer = new GameplayTimer();
    }

    public override void Update()
    {
        // Cooldowns, per type
        foreach (var entry in _cooldowns)
        {
            if (entry.Key != EPowerType.E_GLOBAL || _globalUpdateEnabled)
            {
                entry.Value.Update();
            }
        }

        // The card's duration only runs when LongerPowerTokenManager does not block it and powers
        // are consummable.
        if (!CavemenSingleton.LongerPowerTokenManager.PowerTimerBlocked && _consummable)
        {
            _powerTimer.Update();
        }
    }

    void OnDestroy()
    {
        // Unsubscribes if a rain was started and has not reported its end, so the rain manager
        // keeps no handler pointing at this controller after destruction.
        if (_hasSubscribeRainEnd)
        {
            _hasSubscribeRainEnd = false;
            CavemenSingleton.ProjectilesRainManager.RainHasEnded -= RainHasEnded;
        }
    }

    private void ResetCooldowns()
    {
        // Resets every cooldown and then raises the static ResetCooldownPowers for any listener.
        foreach(var entry in _cooldowns)
        {
            entry.Value.ResetTimer();
        }

        if(ResetCooldownPowers != null)
        {
            ResetCooldownPowers();
        }
    }

    /// <summary>
    /// Synchronize the cooldown with the current type of power card.
    /// </summary>
    private void SynchronizeCooldown(EPowerType type)
    {
        GameplayTimer timer = _cooldowns[type];

        timer.ResetTimer();

        // The global cooldown comes from the card itself. Every other type takes the entry
        // matching the card's projectile type, so area and local powers share one duration, and
        // that entry must exist.
        if (type == EPowerType.E_GLOBAL)
        {
			timer.TimerDuration = Card.CooldownGlobal;
		}
		else
        {
			timer.TimerDuration = _powerManager.Infos.PowerCooldowns.Find(
				assoc => assoc.Type == Card.ProjectileType).FloatValue;
		}

        timer.StartTimer();
    }

    public bool IsCooldownOver(EPowerType type)
    {
        // A power is usable when its timer is not running.
        return !_cooldowns[type].inTimer;
    }

    public float GetCooldownRatio(EPowerType type)
    {
        foreach(var entry in _cooldowns)
        {
        }
        return _cooldowns[type].timerRatio;
    }

    public float GetCooldownTime(EPowerType type)
    {
        return _cooldowns[type].timerTime;
    }

    public float GetPowerTimer()
    {
        return _powerTimer.timerTime;
    }

    public int GetRestingTimer()
    {
        // Both values are truncated before subtracting: a 10.0 second duration with 3.7 seconds
        // elapsed gives 10 - 3 = 7.
        return (int)GetPowerCardDuration() - (int)_powerTimer.timerTime;
    }

    public float GetPowerCardDuration()
    {
        // Looks up the duration for the card's rarity and applies PowerDurationModifier; a
        // matching rarity entry is needed.
        return _powerManager.Infos.PowerRarityDuration.Find(
            assoc => assoc.Rarity == Card.Rarity).FloatValue * PowerDurationModifier;
    }

    public float GetPowerTimerRatio()
    {
        return _powerTimer.timerRatio;
    }

    public override void Activate(Action<LootItemController> cardEvent)
    {
        // Elite cards get no timer here, so this controller never raises cardEvent for them. Other
        // cards raise it when their duration runs out.
        if (Card.Rarity != PowerCard.ERarity.ELITE)
        {
            _powerTimer.TimerDuration = GetPowerCardDuration();
            _powerTimer.timerEndedEvent += ()=> { cardEvent(this); };
            _powerTimer.StartTimer();
        }
    }

    public override void Desactivate()
    {
        // Clears cooldowns, detaches cooldown listeners and resets the duration timer.
        ResetCooldowns();
        OnPowerCooldownFinished = null;
        _powerTimer.ResetTimer();
    }

    public GridCell GetTouchedCell(Vector2 position)
    {
        return _grid.GetCellFromScreenCoordinates(position);
    }

    public IList<GridCell> GetTouchedCells(Vector2 position, float areaRadius)
    {
        GridCell cell = _grid.GetCellFromScreenCoordinates(position);

        // No cell under the position gives an empty list rather than null, so callers can iterate
        // directly.
        if (cell == null)
        {
            return new List<GridCell>();
        }

        List<GridCell> touchedCell = new List<GridCell>(_grid.GetCellsFromArea(cell, areaRadius));
        return touchedCell;
    }

    private Vector3 PowerSizeFromCardStrength()
    {
        // Strength is divided by 8 before sampling the curve, so strength 4 samples it at 0.5; the
        // float divisor keeps fractions. The result scales all three axes equally.
        return _powerManager.ScaleFromStrength.Evaluate(Card.Strength / 8.0f) * Vector3.one;
    }

    private Vector3 ComputeOffset(Transform target)
    {
        // Characters supply their own aim offset; any other target gets no offset.
        var charac = target.gameObject.GetComponent<Character>();
        if (charac != null)
        {
            return charac.PowerProjectileOffset;
        }

        return Vector3.zero;
    }

    private bool StartRainEffect(GridCell touchedCell, EPowerType type ,float rainRadius, float duration, int nbBullet)
    {
        // Returns true once the rain manager has been asked to start the rain.
        _projectileRainManager.MakeRainFall(this, rainRadius, touchedCell, duration, nbBullet, type);

        return true;
    }

    public bool StartPowerEffect(Transform target, EPowerType type)
    {
        Vector3 size = PowerSizeFromCardStrength();
        // The effect is fetched from the power manager by projectile type, effect type, strength
        // and size. If none comes back, the launch fails.
        GameObject powerEffect = _powerManager.GetPowerEffect(Card.ProjectileType, Card.EffectType, Card.Strength, size);

        if (powerEffect == null)
        {
            return false;
        }
        SimpleFx fx = powerEffect.GetComponentInChildren<SimpleFx>();
        if (fx != null)
        {
            fx.StartFx();
        }

        // Setup projectile
        var projectile = AddProjectileComponent<PowerProjectileHitOnGridCell>(powerEffect);

        projectile.Speed = _powerManager.Infos.ProjectileSpeed;
        // The hut source starts one unit above the hut; the over-target source drops from
        // ProjectileHeight above the target.
        switch (_powerManager.Infos.PowerSource)
        {
            case ELaunchSource.E_HUT:
                {
                    projectile.SetSource(CavemenSingleton.Hut.transform.position + Vector3.up);
                }
                break;
            case ELaunchSource.E_OVER_TARGET:
                {
                    projectile.SetSource(target.position + Vector3.up * _powerManager.Infos.ProjectileHeight);
                }
                break;
        }

        projectile.SetTarget(target);
        projectile.SetTargetOffset(ComputeOffset(target));
        // OnFXEnd hands the effect back when it finishes, and the hit callback damages whatever
        // the target turns out to be.
        projectile.StartFx(OnFXEnd, (GameObject go) =>
        {
            OnFXHit(go, target, type);
        });

        if (OnPowerLaunchAction != null)
        {
            OnPowerLaunchAction(powerEffect, Card);
        }

        return true;
    }

    /// <summary>
    /// Rain projectiles fall straight down from ProjectileHeight onto a world point and explode on
    /// impact instead of hitting a set target. No launch event is raised.
    /// </summary>
    public bool LaunchPowerEffectForRain(Vector3 target, EPowerType type)
    {
        Vector3 size = PowerSizeFromCardStrength();
        GameObject powerEffect = _powerManager.GetPowerEffect(Card.ProjectileType, Card.EffectType, Card.Strength, size);

        if (powerEffect == null)
        {
            return false;
        }
        SimpleFx fx = powerEffect.GetComponentInChildren<SimpleFx>();
        if (fx != null)
        {
            fx.StartFx();
        }

        // Setup projectile
        var projectile = AddProjectileComponent<PowerProjectileHitOnGridCell>(powerEffect);

        projectile.Speed = _powerManager.Infos.ProjectileSpeed;
        projectile.SetSource(target + Vector3.up *  _powerManager.Infos.ProjectileHeight);

        projectile.SetTarget(target);
        projectile.StartFx(OnFXEnd, (GameObject go) =>
        {
            Explosion(go, type);
        });
  
        return true;
    }

    T AddProjectileComponent<T>(GameObject gameObject) where T : AbstractFx
    {
        T projectile;
        // An effect object handed out again may already carry the component, so it is reused
        // rather than added twice.
        if (gameObject.GetComponent<T>() == null)
        {
            projectile = gameObject.AddComponent<T>();
        }
        else
        {
            projectile = gameObject.GetComponent<T>();
        }
        return projectile;
    }

    private void RandomAffectedEnemies(out List<Hittable> affectedEnemies, int min, int max)
    {
        affectedEnemies = new List<Hittable>();
        List<GameObject> activeEnemies = new List<GameObject>(CavemenSingleton.WaveManagerInstance.ActiveEnnemies);

        List<Hittable> hittablesList = new List<Hittable>();
        foreach (GameObject go in activeEnemies)
        {
            Hittable hittable = go.GetComponent<Hittable>();
            if (hittable != null)
            {
                hittablesList.Add(hittable);
            }
        }

        // Random.Range with ints excludes max, and the result is then clamped to the number of
        // hittables. Min 2 and max 5 give 2 to 4 targets, and with only 3 hittables a roll of 4
        // becomes 3.
        int enemiesAttacked = Mathf.Clamp(UnityEngine.Random.Range(min, max), 0, hittablesList.Count);
         
        // Choose random current ennemies
        while (affectedEnemies.Count < enemiesAttacked)
        {
            int index = UnityEngine.Random.Range(0, hittablesList.Count);
            Hittable currentHittable = hittablesList[index];
            // Repeated picks are skipped, so each hittable is chosen at most once.
            if (!affectedEnemies.Contains(currentHittable))
            {
                affectedEnemies.Add(currentHittable);
            }
        }
    }

    private void AffectedEnemies(Vector2 touchScreenPosition, float radius, out List<Hittable> affectedEnemies)
    {
        affectedEnemies = new List<Hittable>();

        // A nonzero radius collects every active character standing on the cells within it. A zero
        // radius falls back to the hittable under the in-game cursor, if any.
        if (radius != 0.0f)
        {
            List<GridCell> allAffectedCell = new List<GridCell>();
            allAffectedCell.AddRange(GetTouchedCells(touchScreenPosition, radius));

            foreach(GridCell gridCell in allAffectedCell)
            {
                if (gridCell != null && gridCell.CurrentCharacter != null && gridCell.CurrentCharacter.gameObject.activeInHierarchy)
                {
                    affectedEnemies.Add(gridCell.CurrentCharacter);
                }
            }
        }
        else if(InGameCursor.Instance.IsOnHittable)
        {
            affectedEnemies.Add(InGameCursor.Instance.ClosestHittable);
        }
    }

    public bool Start(EPowerType type, Vector2 touchScreenPosition)
    {
        // Radius 0 makes AffectedEnemies use cursor targeting.
        return Start(type, touchScreenPosition, 0.0f);
    }

    public bool StartRain(EPowerType type, Vector2 touchScreenPosition, float radius, float duration, int nbBullet)
    {
        // Only one rain can run at a time, and the power must be off cooldown.
        if (!IsCooldownOver(type) || CavemenSingleton.ProjectilesRainManager.Launching)
        {
            return false;
        }

        bool atLeastOneFX = true;

        GridCell gridCell = null;

        // Area rains centre on the touched cell and global rains on the cell closest to screen
        // centre. The local type leaves the cell null and fails.
        if (type == EPowerType.E_AREA)
        {
            gridCell = _grid.GetCellFromScreenCoordinates(touchScreenPosition);
        }
        else if (type == EPowerType.E_GLOBAL)
        {
            gridCell = _grid.GetClosestCellToCenterScreen(touchScreenPosition);
        }

        if (gridCell != null)
        {
            atLeastOneFX &= StartRainEffect(gridCell, type, radius, duration, nbBullet);
            // The cooldown is not restarted here; RainHasEnded restarts it once the rain manager
            // reports the end.
            CavemenSingleton.ProjectilesRainManager.RainHasEnded += RainHasEnded;
            _hasSubscribeRainEnd = true;
        }
        else
        {
            atLeastOneFX = false;
        }

        return atLeastOneFX;
    }

    private void RainHasEnded(EPowerType type)
    {
        CavemenSingleton.ProjectilesRainManager.RainHasEnded -= RainHasEnded;
        _hasSubscribeRainEnd = false;
        SynchronizeCooldown(type);
    }

    // Main local power
    public bool Start(EPowerType type, Vector2 touchScreenPosition, float radius)
    {
        if (!IsCooldownOver(type))
        {
            return false;
        }

        bool atLeastOneFX = true;

        // The cooldown restarts before targets are resolved, so it is spent even if no projectile
        // launches.
        SynchronizeCooldown(type);

        if (type == EPowerType.E_LOCAL)
        {
            List<Hittable> affectedEnemies;
            AffectedEnemies(touchScreenPosition, radius, out affectedEnemies);
            // With no enemy found, the projectile hits the touched cell itself. With no cell
            // either, nothing launches and the call still returns true.
            if (affectedEnemies.Count == 0)
            {               
                GridCell gridCell = _grid.GetCellFromScreenCoordinates(touchScreenPosition);
                if (gridCell != null)
                {
                    atLeastOneFX &= StartPowerEffect(gridCell.transform, type);
                }
            }
            else
            {
                foreach (Hittable enemy in affectedEnemies)
                {
                    // &= does not short-circuit, so every enemy gets a projectile, but one failed
                    // launch makes the whole call return false.
                    atLeastOneFX &= StartPowerEffect(enemy.transform, type);
                }
            }
        }
        else
        {
            // For any other type only an error is logged, after the cooldown has already
            // restarted.
            Debug.LogError("[PowerController] Power is not local or rain ");
        }
        return atLeastOneFX;
    }

    private void OnFXEnd(GameObject sender)
    {
        // Released with the same keys used to fetch it, so it goes back where it came from.
        _powerManager.ReleasePowerEffect(sender, Card.EffectType, Card.Strength, Card.ProjectileType);
    }

    private void StartShakeCameraFX()
    {
        GameObject cameraShakefxObject = _powerManager.GetCameraShakeFx(Card.ProjectileType);

        if (cameraShakefxObject != null)
        {
            _cameraShakeFX = cameraShakefxObject.GetComponent<SimpleFx>();
            // A shake already playing is left alone, and the end handler is attached only when a
            // shake starts.
            if (_cameraShakeFX != null && !_cameraShakeFX.Playing)
            {
                _cameraShakeFX.StartFx();
                _cameraShakeFX.fXEndEvent += OnCameraShakeFxEnd;
            }
        }
    }

    private void OnCameraShakeFxEnd(GameObject go)
    {
        if (_cameraShakeFX != null)
        {
            _cameraShakeFX.fXEndEvent -= OnCameraShakeFxEnd;
        }
        _powerManager.ReleaseCameraShakeFx(go, Card.ProjectileType);
        // Clearing the field lets the next global explosion start a new shake.
        _cameraShakeFX = null;
    }

    private void Explosion(GameObject pos, EPowerType type)
    {
        // Only global rains shake the camera, and never while a shake is running.
        if (_cameraShakeFX == null && type == EPowerType.E_GLOBAL)
        {
            StartShakeCameraFX();
        }

        GameObject explosionInstance = CavemenSingleton.ProjectilesRainManager.GetExplosionInstance();

        if (explosionInstance != null)
        {
            TriggersAreaDetection areaDetection = explosionInstance.GetComponent<TriggersAreaDetection>();
            // The detector is placed at the impact point, flattened to ground height, with a 0.5
            // radius collider.
            areaDetection.transform.position = new Vector3(pos.transform.position.x, 0, pos.transform.position.z);

            explosionInstance.GetComponent<SphereCollider>().radius = 0.5f;

            areaDetection.StartTrigger((TriggersAreaDetection sender) => { ExplosionDetectionDone(sender, type); }, true);
        }
    }

    private void ExplosionDetectionDone(TriggersAreaDetection sender, EPowerType type)
    {
        List<Hittable> allDetected = sender.Detect();
        sender.StopTrigger();
        allDetected.Sort((x, y) => { return (x.transform.position - sender.transform.position).sqrMagnitude.CompareTo((y.transform.position - sender.transform.position).sqrMagnitude); }); // Sort by closest so only one instance is touch
        // Only the nearest hittable is damaged. With none, the ground event and effect play only
        // if OnPowerHitGroundAction has subscribers.
        if (allDetected.Count != 0)
        {
             DamageHittable(sender.gameObject, allDetected[0], type);
        }        
        else if(OnPowerHitGroundAction != null)
        {
            OnPowerHitGroundAction(sender.gameObject, Card);
            GroundFXHandling(sender.gameObject, Card);
        }

        // The explosion object goes back to the rain manager whatever was hit.
        CavemenSingleton.ProjectilesRainManager.DisposeExplosionInstance(sender.gameObject);
    }

    private void GroundFXHandling(GameObject groundHit, PowerCard card)
    {
         // The hit effect is chosen by the card's effect type, placed at ground height under the
         // impact, and disposes itself when done.
         GameObject explosionInstance = CavemenSingleton.FXManagerInstance.GetInstanceByPrefab(CavemenSingleton.PowerManager.GetHitEffectByType(card.EffectType));

        if (explosionInstance != null && explosionInstance.GetComponent<SimpleFx>())
        {
            SimpleFx fx = explosionInstance.GetComponent<SimpleFx>();
            fx.transform.position = new Vector3(groundHit.transform.position.x, 0, groundHit.transform.position.z);

            fx.StartFx((GameObject f) => {
                f.GetComponent<AutoDisposablePooledObject>().AutoDispose();
            });
        }    
    }

    private void OnFXHit(GameObject sender, Transform target, EPowerType type)
    {
        // Targets are tried in order: a Hittable on the target transform, then the projectile's
        // NewHittable, then the ground.
        Hittable h = target.gameObject.GetComponent<Hittable>();
        if (h != null)
        {
            DamageHittable(sender, h, type);
        }
        else if (sender.GetComponent<PowerProjectileHitOnGridCell>().NewHittable != null)
        {
            DamageHittable(sender, sender.GetComponent<PowerProjectileHitOnGridCell>().NewHittable, type);
        }
        else if (OnPowerHitGroundAction != null)
        {
            OnPowerHitGroundAction(sender, Card);
            GroundFXHandling(sender, Card);
        }
    }

    void DamageHittable(GameObject sender, Hittable hitComponent, EPowerType type)
    {
        // Inactive objects take no damage and raise no hit event.
        if (!hitComponent.gameObject.activeInHierarchy)
        {
            return;
        }

        if (OnPowerHitAction != null)
        {
            OnPowerHitAction(sender, Card);
        }

        // Min and max both equal the card's damage before boosting, so the hit deals a fixed
        // amount: 10 damage with factor 1.25 becomes (int)12.5 = 12.
        DamageProperties properties = DamagePropertiesFromCard();
        Boost(properties);
        properties.PowerZoneType = type;

        bool wasAlive = hitComponent.IsAlive;
        hitComponent.Hit(properties);

        // tracking
        Character charac = hitComponent as Character;
        // Only a hit that moves a Character from alive to dead is tracked, so hitting an already
        // dead enemy reports nothing.
        if (wasAlive && !hitComponent.IsAlive && charac != null)
        {
            TrackPowerData(charac, type);
        }
    }

    void TrackPowerData(Character charac, EPowerType type)
    {
        var evData = new PowerKillEventData();

        evData.EffectType = Card.EffectType;
        evData.ProjectileType = Card.ProjectileType;
        evData.CharacType = charac.characterType;
        evData.PowerType = type;

        // Carries the card's effect and projectile types, the victim's character type and the
        // power type to EventManagerCaveman.
        EventManagerCaveman.Instance.ReceiveEventData(evData);
    }

    private DamageProperties DamagePropertiesFromCard()
    {
        return new DamageProperties() 
        {
            DamageMax = Card.Damage,
            DamageMin = Card.Damage,
            PowerType = Card.EffectType
        };
    }

    private void Boost(DamageProperties properties)
    {
        // Casting to int truncates, so fractional boosted damage rounds down.
        properties.DamageMin = (int)(properties.DamageMin * BoostFactorsByType[Card.EffectType]);
        properties.DamageMax = (int)(properties.DamageMax * BoostFactorsByType[Card.EffectType]);
    }

    public PowerCard.EEffectType EffectType { get { return Card.EffectType; } }
    public PowerCard.ERarity CardRarity { get { return Card.Rarity; } }

    /// <summary>
    /// Item is cast with as, so any item that is not a PowerCard gives null here.
    /// </summary>
    public PowerCard Card { get { return Item as PowerCard; } }
}
