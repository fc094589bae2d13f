/*
 * Implements two ammo models on a shared base that owns MagazineProperties and raises
 * cooldown-progress and bullet-used events. SimpleMagazineController enforces a short delay
 * between shots and refills one shell per reload interval, using a looping timer that stops once
 * the magazine is full. TimeMagazineController has no per-shot delay; an emptying shot with
 * autoReload, or a Reload call, blocks firing for a time proportional to the missing shells and
 * then refills all at once. Both need Start before use, Update on each unpaused frame and Destroy
 * to drop their static event handlers.
 */
using UnityEngine;

using System;

public abstract class AbstractMagazine
{
    public delegate void CooldownProgressHandler(float percent);
    public event CooldownProgressHandler CooldownProgress;
    public event Action BulletHasBeenUsed;

    public MagazineProperties magazineProperties = new MagazineProperties();

    protected void CooldownProgressEvent(float percent)
    {
        if (CooldownProgress != null)
        {
            CooldownProgress(percent);
        }
    }

    protected void BulletHasBeenUsedEvent()
    {
        if (BulletHasBeenUsed != null)
        {
            BulletHasBeenUsed();
        }
    }
}

[System.Serializable]
public class SimpleMagazineController : AbstractMagazine
{
    /// <summary>
    /// Set by Start and cleared by Destroy, so OnDestroy unsubscribes only when Start has
    /// subscribed.
    /// </summary>
    bool _registeredOnExitScene = false;

    [SerializeField]
    private float reloadTime = 2f;
    [SerializeField]
    float cooldownBetweenTwoShells = 0.2f;

    GameplayTimer shellCooldown = new GameplayTimer();
    GameplayLoopTimer magazineReloadCooldown = new GameplayLoopTimer();

    public float ReloadTime { get { return reloadTime; } set { reloadTime = value; } }

    void OnDestroy()
    {
        if (_registeredOnExitScene)
        {
            Destroy();
        }
    }

    public float CooldownBetweenTwoShells
    {
        get { return cooldownBetweenTwoShells; }
        set
        {
            // The running timer's duration is updated together with the field so the two stay in
            // step.
            shellCooldown.TimerDuration = value;
            cooldownBetweenTwoShells = value;
        }
    }

    public void ResetForUpgrade()
    {
        // recalculate magazine time
        float magazineRatio = magazineReloadCooldown.timerRatio;
        // Call after changing ReloadTime: the old ratio times the new duration becomes the timer's
        // time, so a ratio of 0.5 with a new reload time of 1 s leaves timerTime at 0.5 s.
        magazineReloadCooldown.timerTime = magazineRatio * reloadTime;
        magazineReloadCooldown.TimerDuration = reloadTime;
    }

    public void ResetShellForUpgrade()
    {
        // recalculate shell time
        float shellRatio = shellCooldown.timerRatio;
        // Same rescaling for the shell delay: a ratio of 0.5 with a new cooldown of 0.4 s gives a
        // timerTime of 0.2 s.
        shellCooldown.timerTime = shellRatio * cooldownBetweenTwoShells;
        shellCooldown.TimerDuration = cooldownBetweenTwoShells;
    }

    public void Start()
    {
        // Each completed interval fires Tick, which adds one shell; because this is a loop timer
        // it keeps refilling until Tick stops it at full.
        magazineReloadCooldown.TimerDuration = reloadTime;
        magazineReloadCooldown.Init();
        magazineReloadCooldown.timerEndedEvent += Tick;

        shellCooldown.TimerDuration = cooldownBetweenTwoShells;
        shellCooldown.Init();

        // The magazine starts full.
        magazineProperties.Reload();

        // These static events keep references to this object until Destroy removes the handlers;
        // the scene-exit event calls Destroy itself.
        Crate.RewardHasBeenEarnedEvent += RewardHasBeenEarned;
        InGameScene.StartExitInGameSceneEvent += Destroy;
        _registeredOnExitScene = true;
    }

    public void Destroy()
    {
        Crate.RewardHasBeenEarnedEvent -= RewardHasBeenEarned;
        InGameScene.StartExitInGameSceneEvent -= Destroy;
        _registeredOnExitScene = false;
    }

    public void Tick()
    {
        // The setter clamps to maxShells and raises the count event, so the equality below catches
        // the moment the magazine becomes full.
        magazineProperties.currentNbShells++;

        if (magazineProperties.currentNbShells == magazineProperties.maxShells)
        {
            magazineReloadCooldown.Stop();
        }
    }

    void RewardHasBeenEarned(Crate sender, CratePattern.ERewardType eRewardType, int amount)
    {
        if (eRewardType == CratePattern.ERewardType.REWARD_TYPE_AMMO)
        {
            // An ammo reward refills to the maximum at once, so the shell-by-shell refill loop is
            // stopped.
            magazineReloadCooldown.Stop();
            magazineProperties.Reload();
        }
    }

    public void Update()
    {
        if (InGameScene.Paused)
            return;

        shellCooldown.Update();
        magazineReloadCooldown.Update();

        // While refilling, listeners get the loop timer's ratio every frame; otherwise they get 0.
        if (magazineReloadCooldown.inTimer)
        {
            CooldownProgressEvent(magazineReloadCooldown.timerRatio);
        }
        else
        {
            CooldownProgressEvent(0f);
        }
    }

    /// <summary>
    /// this function allow to update the shell cooldown only, used when an other gun is used to shoot
    /// </summary>
    public void UpdateShellCooldownOnly()
    {
        if (InGameScene.Paused)
            return;

        shellCooldown.Update();
    }

    void StartShellCooldown()
    {
        shellCooldown.StartTimer();
    }

    void StartMagazineCooldown()
    {
        magazineReloadCooldown.StartTimer();
    }

    public bool UseABullet()
    {
        if (!CanShoot())
            return false;

        if (magazineProperties.Empty)
            return false;

        magazineProperties.currentNbShells--;

        BulletHasBeenUsedEvent();

        // Each shot starts the refill loop, which Tick stops once the magazine is full again; the
        // shell cooldown then keeps CanShoot false until it ends.
        magazineReloadCooldown.StartTimer();
        StartShellCooldown();

        return true;
    }

    public void Reload()
    {
        if (!CanShoot())
            return;

        StartMagazineCooldown();
    }

    public bool CanShoot()
    {
        // Firing needs the shell cooldown to be over and at least one shell loaded.
        return !shellCooldown.inTimer && !magazineProperties.Empty;
    }

    public bool IsInMagazineCooldown()
    {
        return magazineReloadCooldown.inTimer;
    }

    public bool IsInShellCooldown()
    {
        return shellCooldown.inTimer;
    }
}

[System.Serializable]
public class TimeMagazineController : AbstractMagazine
{
    [SerializeField]
    private float reloadTime = 2f;

    [SerializeField]
    bool autoReload = true;

    GameplayTimer magazineReloadCooldown = new GameplayTimer();

    /// <summary>
    /// Length of the current reload, scaled to the shells missing when it began.
    /// </summary>
    float _localTimer;

    public float ReloadTime { get { return reloadTime; } set { reloadTime = value; } }

    public void Start()
    {
        // The duration is set later, per reload, in StartMagazineCooldown.
        magazineReloadCooldown.Init();

        magazineProperties.Reload();

        Crate.RewardHasBeenEarnedEvent += RewardHasBeenEarned;
        InGameScene.StartExitInGameSceneEvent += Destroy;
    }

    public void Destroy()
    {
        Crate.RewardHasBeenEarnedEvent -= RewardHasBeenEarned;
        InGameScene.StartExitInGameSceneEvent -= Destroy;
    }

    public void Update()
    {
        if (InGameScene.Paused)
            return;

        magazineReloadCooldown.Update();

        if (magazineReloadCooldown.inTimer)
        {
            // Progress starts at the share already loaded and climbs to 1: with reloadTime 2 s and
            // _localTimer 0.8 s, localReloadRatio is 0.4, so the value goes from 0.6 to 1.0 as the
            // timer ratio goes from 0 to 1.
            float localReloadRatio = (_localTimer / reloadTime);
            float baseRatio = 1 - localReloadRatio;
            float ratio = baseRatio + localReloadRatio * magazineReloadCooldown.timerRatio;
            
            CooldownProgressEvent(ratio);
        }
    }

    void RewardHasBeenEarned(Crate sender, CratePattern.ERewardType eRewardType, int amount)
    {
        if (eRewardType == CratePattern.ERewardType.REWARD_TYPE_AMMO)
        {
            // A reward during a reload ends the reload early and reports full progress before
            // refilling.
            if(magazineReloadCooldown.inTimer)
            {
                magazineReloadCooldown.Stop();
                endMagazineCooldown();
            }

            magazineProperties.Reload();
        }
    }

    protected void StartMagazineCooldown()
    {
        // The reload time scales with the missing shells: with 2 of 5 missing and reloadTime 2 s
        // the timer is 0.8 s, and a full magazine gives 0.
        float numberOfMissingShells = magazineProperties.maxShells - magazineProperties.currentNbShells;
        _localTimer = numberOfMissingShells * reloadTime / magazineProperties.maxShells;

        magazineReloadCooldown.TimerDuration = _localTimer;
        magazineReloadCooldown.Init();
        magazineReloadCooldown.StartTimer();
        // Removing the handler before adding it keeps exactly one subscription across repeated
        // reloads.
        magazineReloadCooldown.timerEndedEvent -= endMagazineCooldown;
        magazineReloadCooldown.timerEndedEvent += endMagazineCooldown;
    }

    void endMagazineCooldown()
    {
        CooldownProgressEvent(1f);
        // The whole magazine is refilled at the end, not shell by shell.
        magazineProperties.Reload();
    }

    public bool UseABullet()
    {
        if (!CanShoot())
            return false;

        if (magazineProperties.Empty)
            return false;

        magazineProperties.currentNbShells--;

        BulletHasBeenUsedEvent();

        // With autoReload, the shot that empties the magazine starts the reload at once; otherwise
        // Reload has to be called.
        if (magazineProperties.Empty && autoReload)
        {
            Reload();
        }

        return true;
    }

    public void Reload()
    {
        if (!CanShoot())
            return;

        StartMagazineCooldown();
    }

    public bool CanShoot()
    {
        // Only a reload in progress blocks shooting; an empty magazine is refused later, in
        // UseABullet.
        return !magazineReloadCooldown.inTimer;
    }

    public bool Reloading()
    {
        return magazineReloadCooldown.inTimer;
    }
}
