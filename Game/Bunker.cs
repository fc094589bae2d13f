/*
 * Keeps a base's visible model in step with its hit points and gives attackers points to aim at.
 * Awake registers the instance with the in-game scene accessor and hides the damaged and critical
 * models. It subscribes to pause, resume, scene exit and crate reward events, then syncs the
 * model; OnDestroy undoes these registrations. Every hit, death, resurrection or health reward
 * goes through MatchStateWithCurrentHp, which maps the hit-point percentage to one of three
 * models, swaps them and plays a sound on entering the two worse ones. GetRandomHitPosition picks
 * a random point on a truncated cone around the base and slides it onto the line of fire from a
 * given origin.
 */
using UnityEngine;

using TowerDefence;




public class Bunker : Hittable
{
		

    #region States

    [SerializeField]
    private GameObject healthyBunker;

    [SerializeField]
    private GameObject damagedBunker;

    [SerializeField]
    private GameObject criticalBunker;

    /// <summary>
    /// Index of the model shown: 0 healthy, 1 damaged, 2 critical. It starts at the default 0,
    /// which matches Awake hiding only the other two models.
    /// </summary>
    private int currentState;
    /// <summary>
    /// Percentages of max hit points: at or below healthyThresholdPercentage the damaged model
    /// shows, and at or below damagedThresholdPercentage the critical one. With 50 and 20, 60%
    /// gives 0, 50% gives 1 and 20% gives 2; if the second value is not below the first, state 1
    /// can never be reached.
    /// </summary>
    public int healthyThresholdPercentage = 50;
    public int damagedThresholdPercentage = 20;

    #endregion States

    /// <summary>
    /// Its position is what GetStartPoint returns, so it must be assigned before that is called.
    /// </summary>
    public Transform __temporaryStartPoint;

    // SPEC : HIT SPOT
    private float _radiusHitPosition = 13.5f;
    /// <summary>
    /// Radius of the top of the hit zone; _radiusHitPosition above is the radius at its base. With
    /// the two height fields below they bound the truncated cone that GetRandomHitPosition samples
    /// and OnDrawGizmosSelected draws.
    /// </summary>
    private float _topRadiusHitPosition = 12f;
    [SerializeField] private float _heightHitPosition = 10;
    /// <summary>
    /// Vertical offset of the cone's base above this transform.
    /// </summary>
    [SerializeField] private float _baseHeightHitPosition = 0;

    #region SOUND VARIABLES
    [SerializeField]
    AudioClip destructionClip1;

    [SerializeField]
    AudioClip destructionClip2;

    /// <summary>
    /// True while the pause, resume and scene exit subscriptions made in Awake are in place, so
    /// OnDestroy removes them only when OnStartExitScene has not already done so.
    /// </summary>
    bool _registeredOnExitScene = false;

    #endregion

    #region Singleton

    /// <summary>
    /// Shared by every instance; Awake replaces it and OnDestroy clears it, so Instance returns
    /// null once the bunker is destroyed.
    /// </summary>
    private static InGameScene.InGameSceneAccessor _accessor = null;
    public static Bunker Instance { 
        get { return (_accessor == null)? null:_accessor.InGameSceneInstance.BunkerInstance; } 
    }

    #endregion Singleton
    #region INIT
    void OnDestroy()
    {
        if (_registeredOnExitScene)
            OnStartExitScene();
        Crate.RewardHasBeenEarnedEvent -= HealBunker;
        _accessor.DismissAccessor();
        _accessor = null;
    }
    
    // Use this for initialization
    void Awake()
    {

        _accessor = InGameScene.GetInGameSceneAccessor();
        _accessor.InGameSceneInstance.BunkerInstance = this;

        // Register global events of pause and resume
        InGameScene.PauseEvent += OnPause;
        InGameScene.ResumeEvent += OnResume;
        InGameScene.StartExitInGameSceneEvent += OnStartExitScene;
        _registeredOnExitScene = true;

        // Health Regeneration
        Crate.RewardHasBeenEarnedEvent += HealBunker;

        if (damagedBunker != null)
            damagedBunker.SetActive(false);
        if (criticalBunker != null)
            criticalBunker.SetActive(false);

        // Runs after the other two models are hidden, so if hit points already start below a
        // threshold the swap away from the healthy model lands in the right state.
        MatchStateWithCurrentHp();
    }

    private void OnStartExitScene()
    {
        InGameScene.PauseEvent -= OnPause;
        InGameScene.ResumeEvent -= OnResume;
        InGameScene.StartExitInGameSceneEvent -= OnStartExitScene;
        _registeredOnExitScene = false;
    }
    #endregion INIT
    
    #region SpecificActions
    /// <summary>
    /// Each of these three base-class hooks just re-syncs the shown model with the current hit
    /// points.
    /// </summary>
    public override void SpecificHit(DamageProperties info)
    {
        MatchStateWithCurrentHp();
    }


    public override void SpecificDeath(DamageProperties info)
    {
        MatchStateWithCurrentHp();
    }


    public override void SpecificResurrect()
    {
        MatchStateWithCurrentHp();
    }
    #endregion


    #region States

    private void MatchStateWithCurrentHp()
    {
        int newState = GetStateAccordingToCurrentHp();
        // Only a change of state swaps models and plays a sound. Entering state 1 plays
        // destructionClip1 whether coming down from 0 or healing back from 2, and entering 0 plays
        // nothing.
        if (newState != currentState)
        {
            // Play destruction sound fx
            if (newState == 1)
            {
                CavemenSingleton.AudioManagerInstance.PlaySoundAtPos(destructionClip1, transform.position);
            }
            if (newState == 2)
            {
                CavemenSingleton.AudioManagerInstance.PlaySoundAtPos(destructionClip2, transform.position);
            }

            // A null model for either state is logged but does not stop the switch, and
            // currentState is still updated.
            GameObject previousState = GetStateObjectFromState(currentState);
            if (previousState)
            {
                previousState.SetActive(false);
            }
            else
            {
                Debug.LogError("A state of the bunker is not defined!!!");
            }
            GameObject targetState = GetStateObjectFromState(newState);
            if (targetState)
            {
                targetState.SetActive(true);
            }
            else
            {
                Debug.LogError("A state of the bunker is not defined!!!");
            }
            currentState = newState;
        }
    }

    // Give next state according to current HP
    private int GetStateAccordingToCurrentHp()
    {
        // Hit points as a percentage of the maximum; for example, 30 of 120 gives 25, which lies
        // between the default thresholds and so yields state 1.
        float value = hitPointProperties.hitPoint * 100 / hitPointProperties.maxHitPoint;

        if (value <= healthyThresholdPercentage)
        {
            if (value <= damagedThresholdPercentage)
            {
                return 2;
            }
            else
            {
                return 1;
            }
        }
        return 0;
    }

    // HEALTHY 0
    // DAMAGED 1
    // CRITICAL 2
    private GameObject GetStateObjectFromState(int state)
    {
        switch (state)
        {
            case 0:
                return healthyBunker;
            case 1:
                return damagedBunker;
            case 2:
                return criticalBunker;
            // Any index other than 0, 1 or 2 is logged and yields null.
            default:
                Debug.LogError("Trying to access a non existing bunker state " + state);
                return null;
        }
    }
    #endregion State Methods


    #region Rewards

    /// <summary>
    /// Handler for crate rewards: only health rewards heal, by amount. The model is then re-synced,
    /// so a heal across a threshold restores a healthier model.
    /// </summary>
    private void HealBunker(Crate sender, CratePattern.ERewardType eRewardType, int amount)
    {
        if (eRewardType == CratePattern.ERewardType.REWARD_TYPE_HEALTH)
        {
            Heal(amount);
            MatchStateWithCurrentHp();
        }
    }

    #endregion Reward methods


    #region Bunker Hit Zone
    public Vector3 GetStartPoint()
    {
        return __temporaryStartPoint.position;
    }

    public Vector3 GetRandomHitPosition(Vector3 vFrom)
    {
        float angle = Random.Range(0, 2 * Mathf.PI);

        Vector3 center = transform.position + _baseHeightHitPosition * Vector3.up;
        // One random fraction sets both the height and the radius, so the point lies on the cone's
        // slanted side. With fTmp 0.5 and the default radii 13.5 and 12, y is half of
        // _heightHitPosition and s is 12.75.
        float fTmp = Random.Range(0f, 1f);

        float y = fTmp * _heightHitPosition;


        // Compute projected shot on circle (coeff such as we are on the surface of the sylinder)
        float s = fTmp * _topRadiusHitPosition + (1 - fTmp) * _radiusHitPosition; // 0 <= fTmp <= 1;

        // Compute point on the circle section
        Vector3 target = center + new Vector3(s * Mathf.Cos(angle), y, s * Mathf.Sin(angle));


        // Project on interpolated circle.
        // Source vector
        Vector3 u = target - vFrom; 
        // Origin vector
        Vector3 v = vFrom - center;
        
        // Coeffs of the quadratic equation
        float a = u.x*u.x + u.z*u.z;// uX2 + uZ2 - 0
        // Substituting the line vFrom + t*u into x² + z² = s² around center gives a t² + b t + c =
        // 0, using only the horizontal components.
        float b = 2f*(u.x * v.x + u.z * v.z); // 2(uX*vX + uY*vY + uZ*vZ)
        float c = v.x*v.x + v.z*v.z - s*s; // vX2 + vY2 + vZ2 - s2
        

        // From now, compute the nearest root
        float delta = Mathf.Sqrt(b*b - 4*a*c);

        // a is a sum of squares and so never negative, so the minus root is taken: t = (-b -
        // sqrt(b² - 4ac)) / 2a, the smaller of the two crossings along the line from vFrom towards
        // target.
        delta = (a >= 0)?-delta:delta;
        float t = (-b + delta)/(2*a);

        // Only x and z are moved to the crossing; y keeps the randomly chosen height.
        target.x = t * u.x + vFrom.x; // CAREFULL TO USE t WITH OP ON PTS AND NOT ON VECTORS
        target.z = t * u.z + vFrom.z;

        return target;
    }
        
    /// <summary>
    /// Draws the hit zone in the editor while the object is selected: the base and top circles plus
    /// four side lines at ±x and ±z.
    /// </summary>
    void OnDrawGizmosSelected()
    {
        // Sylinder debug display
        Gizmos.color = Color.red;

        Vector3 center = transform.position + new Vector3(0, _baseHeightHitPosition, 0);

        DrawCircle(center, _radiusHitPosition);
        DrawCircle(center + new Vector3(0, _heightHitPosition, 0), _topRadiusHitPosition);
        

        Vector3 p = center + new Vector3(_radiusHitPosition, 0, 0);
        Vector3 q = center + new Vector3(_topRadiusHitPosition, _heightHitPosition, 0);
        Gizmos.DrawLine(p, q);

        p = center + new Vector3(-_radiusHitPosition, 0, 0);
        q = center + new Vector3(-_topRadiusHitPosition, _heightHitPosition, 0);
        Gizmos.DrawLine(p, q);

        p = center + new Vector3(0, 0, _radiusHitPosition);
        q = center + new Vector3(0, _heightHitPosition, _topRadiusHitPosition);
        Gizmos.DrawLine(p, q);

        p = center + new Vector3(0, 0, -_radiusHitPosition);
        q = center + new Vector3(0, _heightHitPosition, -_topRadiusHitPosition);
        Gizmos.DrawLine(p, q);


    }

    private void DrawCircle(Vector3 center, float radius)
    {
        // Points are placed every 2π/32 radians, and the last line closes the loop back to the
        // angle-zero point.
        int size = 32;
        Vector3 prev = center + new Vector3(radius, 0, 0);
        float inc = 2 * (Mathf.PI) / size;
        for (float t = inc; t < 2 * Mathf.PI; t += inc)
        {
            Vector3 next = center + new Vector3(radius * Mathf.Cos(t), 0, radius * Mathf.Sin(t));
            Gizmos.DrawLine(prev, next);
            prev = next;
        }
        Gizmos.DrawLine(prev, center + new Vector3(radius, 0, 0));
    }

    #endregion Bunker Hit Zone
    
    #region FX
    public void PlayFireFX()
    {
    }

    public void OnPause()
    {
        // The false argument leaves out particle systems on inactive objects, such as the hidden
        // state models.
        Component[] particleSystems = gameObject.GetComponentsInChildren(typeof(ParticleSystem), false);
        foreach (ParticleSystem particleSystem in particleSystems)
        {
            particleSystem.playbackSpeed = 0;
        }
    }

    public void OnResume()
    {
        // Restores normal speed for the same set of active particle systems that OnPause stopped.
        Component[] particleSystems = gameObject.GetComponentsInChildren(typeof(ParticleSystem), false);
        foreach (ParticleSystem particleSystem in particleSystems)
        {
            particleSystem.playbackSpeed = 1;
        }
    }
    #endregion
}
