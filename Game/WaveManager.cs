/*
 * Runs a mission's enemy waves and decides how the mission ends. Awake registers for character,
 * crate, spawn-point and scene-exit events. Start picks the mission, loads its wave patterns and
 * queues the start waves. Update waits for the scene to settle, launches the first wave, then
 * updates active waves and checks victory each frame. Each launched wave hooks an event that
 * launches the next wave from a queue, which is refilled from the loop categories. Hut death
 * starts a rescue timer. Continue sends enemies away and, once none are left, resurrects the hut.
 * Otherwise the timer's end raises the final game-over events.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Start reads CharacterPoolManager with GetComponent and uses it without a null check, so this
/// attribute makes sure the component is on the same object.
/// </summary>
[RequireComponent(typeof(CharacterPoolManager))]
public class WaveManager : MonoBehaviour
{

#region Components

    /// <summary>
    /// Set in Start; GetACharacter reads it to find the pool for a character type.
    /// </summary>
    private CharacterPoolManager _poolManager;

#endregion

#region ContinueHasBeenUsed

    /// <summary>
    /// Raised only by SurrenderMission, just before the final mission events.
    /// </summary>
    public static event ContinueHasBeenUsed MissionHasBeenSurrendered;

    // Use this as an event to know if the guy on screen can continue
    public static event ContinueHasBeenUsed ContinueHasBeenUsedEvent;

    // Use this as an event to know if the guy on screen is back alive
    public static event ContinueHasBeenUsed ContinueHasBeenUsedAndFreezeDelayHavePassedEvent;

    /// <summary>
    /// Signature shared by the surrender and continue events above: no arguments and no return
    /// value.
    /// </summary>
    public delegate void ContinueHasBeenUsed();

#endregion

#region Most Awake Has To Be Done After Child's

    /// <summary>
    /// Shared static counter. Awake adds one and Start removes one, so it drops back to zero after
    /// the Start calls matching earlier Awake calls have run.
    /// </summary>
    private static int _nbShootZoneAndSpawnPointAwakenButNotStarted = 0;

    /// <summary>
    /// Each time this is set to zero, the setter counts shoot spots and starts the scene-ready
    /// timer that Update watches.
    /// </summary>
    public static int NbDestinationZoneAndSpawnPointAwakenButNotStarted
    {
        get
        {
            return _nbShootZoneAndSpawnPointAwakenButNotStarted;
        } set
        {
            _nbShootZoneAndSpawnPointAwakenButNotStarted = value;
            if (value == 0)
            {
                // Goes through the singleton because the setter is static. The singleton must
                // already be set, which Awake does before its increment.
                CavemenSingleton.WaveManagerInstance._totalNumberOfShootSpots = 0;
                foreach (DestinationZone dz in CavemenSingleton.WaveManagerInstance._destinationZones)
                {
                    // Compares exact runtime types, so only zones whose type is ShootZone are
                    // counted, not types derived from it.
                    if (dz.GetType() == typeof(ShootZone))
                    {
                        CavemenSingleton.WaveManagerInstance._totalNumberOfShootSpots += dz.AvailablePositionCount;
                    }
                }
                // Moving this from -1 to 0 is what makes Update start adding up time toward the
                // scene-ready test.
                CavemenSingleton.WaveManagerInstance._timeAccuBeforeSceneIsReady = 0;
            }
        }
    }

    /// <summary>
    /// Becomes true in the same Update step that launches the first wave, or that waits for a
    /// manual launch, just before SceneIsReadyEvent is raised.
    /// </summary>
    public bool SceneIsReady
    {
        get
        {
            return _sceneIsReady;
        }
    }

    /// <summary>
    /// Negative means no readiness timer is running. It starts at -1, becomes 0 when the counter
    /// reaches zero, and goes back to -1 once the scene is ready.
    /// </summary>
    private float _timeAccuBeforeSceneIsReady = -1;

    /// <summary>
    /// Raised once when the scene becomes ready, always before LateSceneIsReadyEvent, so late
    /// listeners can count on the first group having run.
    /// </summary>
    public static event Action SceneIsReadyEvent;

    public static event Action LateSceneIsReadyEvent;

#endregion

#region Gizmos

    private static Color gizmoSpawnPointRayColor = new Color(0.5f, 1.5f, 0.0f, 1.0f);
    private static Color gizmoDestinationZoneRayColor = new Color(1.5f, 0.5f, 0.0f, 1.0f);
    private static float gizmoSphereSize = 1.0f;

#endregion

#region Mission

    private bool _sceneIsReady = false;
    private MissionDescription _currentMission;
    /// <summary>
    /// True only when the build variable is "sponsored" or "premium". When false, categories marked
    /// as bonus patterns are skipped as waves are queued.
    /// </summary>
    private bool _useSponsoredWaves = false;
    /// <summary>
    /// Set by every LaunchNextWave call, including the first one made from Update.
    /// </summary>
    private bool _firstWaveHasBeenLaunched;
    /// <summary>
    /// Set only under the end-start-wave victory condition, when LaunchNextWave finds the queue
    /// empty. CheckVictoryConditions then waits for the enemy count to reach zero.
    /// </summary>
    private bool _lastWaveHasBeenLaunched;

    /// <summary>
    /// Starts with one entry per EMission value, in enum order, so Start can index it with
    /// (int)eMission.
    /// </summary>
    [HideInInspector]
    public List<MissionDescription> missions = new List<MissionDescription>(missionEnumToMissionDescriptions());

    /// <summary>
    /// Builds one empty MissionDescription per EMission value, in the order Enum.GetValues returns.
    /// For this enum that gives three entries: easy, hard, tuto.
    /// </summary>
    private static List<MissionDescription> missionEnumToMissionDescriptions()
    {
        List<MissionDescription> ret = new List<MissionDescription>();
        foreach (EMission val in Enum.GetValues(typeof(EMission)))
        {
            MissionDescription es = new MissionDescription();
            es.missionType = val;
            ret.Add(es);
        }
        return ret;
    }

    /// <summary>
    /// Throws if read before Start has set _currentMission, or if Start returned early because no
    /// mission was defined.
    /// </summary>
    public EMission CurrentMissionType
    {
        get { return _currentMission.missionType; }
    }

    public bool FirstWaveHasBeenLaunched
    {
        get { return _firstWaveHasBeenLaunched; }
    }

    /// <summary>
    /// Per-mission settings handed to the pool manager, together with the selected mission, in
    /// Start.
    /// </summary>
    [Serializable]
    public class OverridableCharacterAttributes
    {
        public EMission overrideForMission;

        public bool useLootOverride;
        public bool useSpeedOverride;
        public bool useStartHpOverride;

        public Character.ECharacterType eCharacterType = Character.ECharacterType.E_HUMAN_STANDARD_MALE;

        public LootProperties lootPropertiesOverride = new LootProperties();
        public SpeedProperties speedPropertiesOverride = new SpeedProperties();

        public int startHpOverride = 10;

        /// <summary>
        /// Runs when the pool creates an instance. Of the overrides in this class, only speed is
        /// applied here. The object is switched off whether or not a Character was found.
        /// </summary>
        public void PoolInitializerFunction(GameObject go)
        {
            Character character = go.GetComponent<Character>();
            if (character != null)
            {
                if (useSpeedOverride)
                {
                    character.speedProperties = speedPropertiesOverride;
                }
            }
            else
            {
                Debug.LogError("Unable to find the Character component of this instance!!!");
            }
            go.SetActive(false);
        }

        /// <summary>
        /// Runs when an instance is taken from the pool. It first activates the object, then
        /// applies difficulty stats, and only then starts the character in its wave.
        /// </summary>
        public void PoolGetterFunction(GameObject go)
        {
            Pool.ActivateBasicFunction(go);
            Character character = go.GetComponent<Character>();
            if (character != null)
            {
                character.OverrideStatFromDifficulty();
                character.StartInWave();
            }
            else
            {
                Debug.LogError("Unable to find the Character component of this instance!!!");
            }
        }

    }
    /// <summary>
    /// Filled in the Inspector and passed whole to the pool manager in Start.
    /// </summary>
    [SerializeField]
    List<OverridableCharacterAttributes> CharacterOverridedAttributes = new List<OverridableCharacterAttributes>();

    /// <summary>
    /// One entry in a mission's start or loop list. category is the key into the loaded patterns,
    /// and the template and character type are applied to every wave copied from it.
    /// </summary>
    [Serializable]
    public class WavePatternCategory
    {
        public string category;
        /// <summary>
        /// Bonus categories are queued only when sponsored waves are on.
        /// </summary>
        public bool bonusPattern;
        public SpawnAndDestinationTemplate spawnAndDestinationTemplate;
        public Character.ECharacterType characterType = Character.ECharacterType.E_HUMAN_STANDARD_MALE;

        public WavePatternCategory(string category, bool bonusPattern)
        {
            this.category = category;
            this.bonusPattern = bonusPattern;
        }
    }

    /// <summary>
    /// Missions read victoryCondition and victoryConditionAmount in CheckVictoryConditions and
    /// LaunchNextWave. The amount is compared with mission time only for the time condition.
    /// </summary>
    [Serializable]
    public class MissionDescription
    {
        [HideInInspector]
        public EMission missionType;
        [HideInInspector]
        public List<WavePatternCategory> startWavePatternCategories = new List<WavePatternCategory>();
        [HideInInspector]
        public List<WavePatternCategory> loopWavePatternCategories = new List<WavePatternCategory>();
        [HideInInspector]
        public EVictoryCondition victoryCondition = EVictoryCondition.E_VICTORY_CONDITION_ENDLESS;
        [HideInInspector]
        public int victoryConditionAmount = 100;
    }

    /// <summary>
    /// The order of these values is the index into the missions list, so inserting or reordering
    /// values shifts which description each mission uses.
    /// </summary>
    [Serializable]
    public enum EMission
    {
        E_MISSION_EASY,
        E_MISSION_HARD,
        E_MISSION_TUTO,
    }

    /// <summary>
    /// Only TIME and END_START_WAVE can end a mission in CheckVictoryConditions. With
    /// COLLECTED_MONEY or ENDLESS, only hut death or surrender ends it.
    /// </summary>
    [Serializable]
    public enum EVictoryCondition
    {
        E_VICTORY_CONDITION_TIME,
        E_VICTORY_CONDITION_END_START_WAVE,
        E_VICTORY_CONDITION_COLLECTED_MONEY,
        E_VICTORY_CONDITION_ENDLESS
    }

    /// <summary>
    /// Set in ACrateRewardHasBeenEarned and never cleared here, so at most one war goody is offered
    /// per mission.
    /// </summary>
    private bool _aWarGoodyHasAlreadyBeenEarnedThisMission = false;
    /// <summary>
    /// Computed from the stored per-level count in Awake and again after each goody is earned.
    /// </summary>
    private bool _warGoodyCanStillBeEarnedThisLevel;
    public bool CanGiveAWarGoody
    {
        get
        {
            return !_aWarGoodyHasAlreadyBeenEarnedThisMission && _warGoodyCanStillBeEarnedThisLevel;
        }
    }

    /// <summary>
    /// Set when a manual-condition wave is launched or a scripted tutorial mission becomes ready;
    /// cleared when LaunchNextWave is called without a sender.
    /// </summary>
    private bool _isWaitingForManualNexWave;

    [Serializable]
    public enum EDifficulty
    {
        E_DIFFICULTY_EASY,
        E_DIFFICULTY_NORMAL,
        E_DIFFICULTY_HARD,
        E_DIFFICULTY_TUTO,
    }

    private bool _continueHasBeenUsedDuringThisMission;
    private EDifficulty _currentDifficulty;
    public EDifficulty CurrentDifficulty
    {
        get
        {
            return _currentDifficulty;
        } set
        {
            _currentDifficulty = value;
        }
    }

#endregion

#region Active Waves
    /// <summary>
    /// The wave most recently taken from the queue. ACharacterHasDied passes it to notAnyoneLeft
    /// listeners.
    /// </summary>
    private Wave currentWave;

    /// <summary>
    /// Raised by ACharacterHasDied when the last tracked enemy is removed. LaunchNextWave and
    /// GoToHutForContinue subscribe to it for one use and remove themselves when called.
    /// </summary>
    public event Wave.TriggerNextWaveCallback notAnyoneLeft;
    /// <summary>
    /// Raised at the end of every LaunchNextWave call that actually started a wave.
    /// </summary>
    public event Action newWaveHappened;

#endregion

#region Exit Scene
    /// <summary>
    /// Tracks whether the handlers from Awake are still attached, so OnDestroy detaches them only
    /// if the scene-exit event has not already done so.
    /// </summary>
    private bool _registeredOnExitScene = false;
#endregion

    public WaveManager()
    {
    }

#region Monogame
    /// <summary>
    /// Both scene exit and destruction go through OnStartExitScene, so the handlers are removed
    /// once whichever happens first.
    /// </summary>
    private void OnDestroy()
    {
        // Unregister all events O.O
        if (_registeredOnExitScene)
            OnStartExitScene();

        // Cleared after unsubscribing, so nothing still attached can reach this destroyed instance
        // through the singleton.
        CavemenSingleton.WaveManagerInstance = null;
    }

    /// <summary>
    /// Registers the singleton before anything else, because the counter setter and other objects
    /// reach this manager through it.
    /// </summary>
    void Awake()
    {
        CavemenSingleton.WaveManagerInstance = this;
        CavemenSingleton.MenuFlow.StartExitInGameSceneEvent += OnStartExitScene;
        _registeredOnExitScene = true;

        Character.SomethingHappenToAnyCharacter += ACharacterHasDied;
        Crate.RewardHasBeenEarnedEvent += ACrateRewardHasBeenEarned;

        // Holds the counter above zero until this object's Start runs, so scene readiness cannot
        // be reached before the mission is set up.
        ++NbDestinationZoneAndSpawnPointAwakenButNotStarted;

        // Puts an empty set under every spawn-point type, so registerASpawnPoint and
        // GetASpawnPoint can index spawnPoints without a missing-key failure.
        foreach (SpawnPoint.ESpawnPointType type in Enum.GetValues(typeof(SpawnPoint.ESpawnPointType)))
            spawnPoints[type] = new HashSet<SpawnPoint>();
        SpawnPoint.spawnPointIsAvailableEvent += SpawnPointIsAvailable;

        int nbGoodieEarnedInThisLevel;
        // Reads how many war goodies have been earned on this level, stored under a key built from
        // the level name. A missing value counts as zero.
        if (!Valbezo.Game.UserSettings.Instance.GetStoredValue(Valbezo.Game.EEnvDict.E_GLOBAL_USER_SETTINGS, "NumberOfEarnedWarGoodyIn" + LoadingSceneManager.CurrentLevelName, out nbGoodieEarnedInThisLevel))
            nbGoodieEarnedInThisLevel = 0;
        // With a per-level maximum of 3, a stored count of 2 still allows a goody and 3 does not.
        _warGoodyCanStillBeEarnedThisLevel = nbGoodieEarnedInThisLevel < StaticGameData.maxNumberOfWarGoodyPerLevel;
    }

    /// <summary>
    /// Removes every handler added in Awake and Start. The hut may already be gone at scene exit,
    /// hence the null test.
    /// </summary>
    void OnStartExitScene()
    {
        Character.SomethingHappenToAnyCharacter -= ACharacterHasDied;
        Crate.RewardHasBeenEarnedEvent -= ACrateRewardHasBeenEarned;
        SpawnPoint.spawnPointIsAvailableEvent -= SpawnPointIsAvailable;
        if (CavemenSingleton.Hut != null)
        {
            CavemenSingleton.Hut.onHittableDiedEvent -= HutHasDied;
        }

        CavemenSingleton.MenuFlow.StartExitInGameSceneEvent -= OnStartExitScene;
        _registeredOnExitScene = false;
    }

    /// <summary>
    /// Picks the mission, builds pools and patterns, and queues the start waves. The decrement at
    /// the end lets the scene-ready count reach zero.
    /// </summary>
    void Start()
    {
        if (BuildConfigVariables.Instance != null && BuildConfigVariables.Instance.ContainsVariable("valbezo.application.type"))
        {
            string val = BuildConfigVariables.Instance["valbezo.application.type"];
            // Any other value, or a missing variable, leaves bonus categories out of the wave
            // queue.
            _useSponsoredWaves = val.Equals("sponsored") || val.Equals("premium") ? true : false;
        }
        else
        {
            Debug.LogWarning("There is no \"valbezo.application.type\" in the BuildConfigVariables. Defaulting to false.");
            _useSponsoredWaves = false;
        }

        // Order of choice: a tutorial mission from TutoManager, then the mission stored in
        // MissionVariables, then easy.
        EMission eMission = EMission.E_MISSION_EASY;
        if (TutoManager.Instance != null && TutoManager.Instance.MissionIsATuto)
        {
            eMission = EMission.E_MISSION_TUTO;
        }
        else if (MissionVariables.Instance != null)
        {
            eMission = MissionVariables.Instance.nextMission;
        }

        // Stops setup before pools, patterns and the counter decrement run, so the readiness timer
        // is not started from this Start.
        if (missions.Count <= 0)
        {
            Debug.LogError("[WaveManager] no mission defined at all!!!");
            return;
        }

        // Falls back when the list is too short for the requested index. For example, with two
        // entries and the tuto mission (index 2), 2 < 3, so easy is used.
        if (missions.Count > 0 && missions.Count < (int)eMission + 1)
        {
            Debug.LogError("[WaveManager] no mission defined for " + eMission + " defaulting to " + EMission.E_MISSION_EASY);
            eMission = EMission.E_MISSION_EASY;
        }

        _currentMission = missions[(int)eMission];
        // Writes the chosen type back into the entry, so CurrentMissionType matches the index
        // actually used.
        _currentMission.missionType = eMission;

        _poolManager = GetComponent<CharacterPoolManager>();

        _poolManager.AddOverridableCharacterAttributes(CharacterOverridedAttributes, eMission);
        // Must run before the line below, because queuing a category reads its patterns from the
        // loaded dictionary.
        LoadAllPatternsNeededForTheCurrentMission();
        AddPatternCategoryListToTheWaveList(_currentMission.startWavePatternCategories);

        // CavemenSingleton.Hut must exist at this point; HutHasDied keeps _hutIsAlive up to date
        // from then on.
        CavemenSingleton.Hut.onHittableDiedEvent += HutHasDied;

        _rescueTeamTimer.Init();

        // Must stay last, so that if this decrement brings the counter to zero, the shoot-spot
        // count reflects a fully set-up manager.
        --NbDestinationZoneAndSpawnPointAwakenButNotStarted;
    }

    [SerializeField]
    GameplayTimer _freezeAfterContinue = new GameplayTimer();
    [SerializeField]
    GameplayTimer _rescueTeamTimer = new GameplayTimer();

    /// <summary>
    /// Adds up in-game time while waves run; it is only written to the next-wave log.
    /// </summary>
    float _waveManagerUpdateTimer = 0.0f;

    /// <summary>
    /// Active enemies divided by all shoot spots counted when the scene became ready. For example,
    /// 6 enemies and 12 spots give 0.5. With zero spots it returns 0.
    /// </summary>
    public float RatioOfEnemies
    {
        get
        {
            if (_totalNumberOfShootSpots > 0)
                return (float)activeEnemies.Count / _totalNumberOfShootSpots;
            else
                return 0.0f;
        }
    }

    public float RescueTeamTimerRatio
    {
        get
        {
            return _rescueTeamTimer.timerRatio;
        }
    }

    public bool WaitingForRescueTeam
    {
        get
        {
            return _rescueTeamTimer.inTimer;
        }
    }

    /// <summary>
    /// Reads the handled flag, so it goes back to false after ResurrectHut, when a continue brings
    /// the hut back.
    /// </summary>
    public bool MissionIsFinished
    {
        get
        {
            return _hasAlreadyHandleVictoryOrGameOver;
        }
    }

    /// <summary>
    /// Starts at 1 and Continue adds one each time, so after two continues it reads 3.
    /// </summary>
    private int _nbContinueshasNeeded = 1;
    public int NbContinueshasNeeded
    {
        get { return _nbContinueshasNeeded; }
    }

    /// <summary>
    /// Starts at MaxValue, so on the first timed frame the two-fast-frames test cannot pass.
    /// </summary>
    private float _previousFrameTime = float.MaxValue;
    void Update()
    {
        // Readiness test: ready after 10 s in any case, or after at least 2 s once two frames in a
        // row took 70 ms or less. For example, at 2.05 s with frames of 16 ms and 17 ms the scene
        // is ready.
        if (_timeAccuBeforeSceneIsReady >= 0)
        {
            float deltaTime = Time.deltaTime;
            _timeAccuBeforeSceneIsReady += deltaTime;
            if (_timeAccuBeforeSceneIsReady >= 10.0f || (_timeAccuBeforeSceneIsReady >= 2.0f && deltaTime <= 0.070f && _previousFrameTime <= 0.070f))
            {
                _timeAccuBeforeSceneIsReady = -1.0f;
                // Scripted tutorial missions wait for LaunchWave instead of starting the first
                // wave here.
                if (TutoManager.Instance != null && TutoManager.Instance.MissionIsScripted)
                {
                    Debug.Log("[WaveManager] The mission is " + CurrentMissionType + " waiting for a manual launch because of a tuto mission TutoManager.");
                    _isWaitingForManualNexWave = true;
                }
                else
                {
                    Debug.Log("[WaveManager] The mission is " + CurrentMissionType + " launching the first wave right away.");
                    LaunchNextWave(null);
                }
                _sceneIsReady = true;
                if (SceneIsReadyEvent != null)
                    SceneIsReadyEvent();
                if (LateSceneIsReadyEvent != null)
                    LateSceneIsReadyEvent();
            }
            // Recorded after the test, so the next frame compares against this frame's time.
            _previousFrameTime = deltaTime;
        }
        

        // The freeze and rescue timers advance only while the game flow is in continue mode, so
        // the rescue countdown pauses outside it.
        if (CavemenSingleton.InGameFlow.InContinueMode)
        {
            _freezeAfterContinue.Update();
            _rescueTeamTimer.Update();
            
        }

        UpdateDebug();
        
        // Waves stop while the game is not in play or either debug switch is off. The debug tick
        // above still runs.
        if (!CavemenSingleton.InGameFlow.InGame || !WaveManagerRunning || !WaveManagerUpdateWave)
            return;

        _waveManagerUpdateTimer += Time.deltaTime;
        
        // True means the mission is over, is waiting for a continue to finish, or is frozen, so
        // waves are not updated this frame.
        if (CheckVictoryConditions())
            return;
        
        // Treat waves
        foreach (Wave wave in _activeWaves)
        {
            wave.Update();
        }

        // Wave updates can call back into LaunchNextWave or WaveIsFinished. Those calls add to the
        // pending lists instead of changing _activeWaves while it is being enumerated, which would
        // throw, and the changes are applied here after the loop.
        foreach (Wave removableWave in _toBeRemovedWaves)
        {
            _activeWaves.Remove(removableWave);
        }
        _toBeRemovedWaves.Clear();

        foreach (Wave addableWave in _toBeAddedWaves)
        {
            _activeWaves.Add(addableWave);
        }
        _toBeAddedWaves.Clear();
    }
#endregion

#region DebugFeatures

    /// <summary>
    /// Debug switch. Clearing it stops wave updates and victory checks in Update.
    /// </summary>
    [NonSerialized]
    public bool WaveManagerRunning = true;
    /// <summary>
    /// Second debug switch with the same effect on wave updates as WaveManagerRunning.
    /// </summary>
    [NonSerialized]
    public bool WaveManagerUpdateWave = true;

    /// <summary>
    /// Time since the last debug tick. The check runs once per _tickDebugDuration seconds.
    /// </summary>
    float _tickDebugTimer = 0.0f;
    float _tickDebugDuration = 1.0f;
    int _tickSameCharacterCounter = 0;
    /// <summary>
    /// Number of ticks in a row with an unchanged enemy count before the state is dumped.
    /// </summary>
    int _nbTickBeforeConsideringSameCharacterAsADefect = 20;
    int _nbCharacterLastTick = 0;

    /// <summary>
    /// Subtracting the duration instead of resetting to zero keeps the extra time, so ticks stay
    /// about one second apart.
    /// </summary>
    void UpdateDebug()
    {
        _tickDebugTimer += Time.deltaTime;
        if (_tickDebugTimer > _tickDebugDuration)
        {
            _tickDebugTimer -= _tickDebugDuration;
            TickDebug();
        }
    }

    /// <summary>
    /// Counts ticks in a row with the same enemy count and dumps state at 20 ticks, then at 40, 60
    /// and so on. Any change in the count resets the run.
    /// </summary>
    void TickDebug()
    {
        int currentNbCharacters = ActiveEnnemies.Count;
        if (currentNbCharacters == _nbCharacterLastTick)
        {
            ++_tickSameCharacterCounter;
            if (_tickSameCharacterCounter == _nbTickBeforeConsideringSameCharacterAsADefect ||
                (_tickSameCharacterCounter > _nbTickBeforeConsideringSameCharacterAsADefect &&
                _tickSameCharacterCounter % _nbTickBeforeConsideringSameCharacterAsADefect == 0)) // We want to avoid multiple spaming in a row of the prints
            {
                PrintWaveManagerState();
            }
        }
        else
            _tickSameCharacterCounter = 0;
        // Saved for the next tick's comparison.
        _nbCharacterLastTick = currentNbCharacters;
    }

    /// <summary>
    /// Writes the flags, each active enemy's state and the three wave collections to the warning
    /// log.
    /// </summary>
    void PrintWaveManagerState()
    {
        Debug.LogWarning("WaveManager::Defect Detected. ");
        Debug.LogWarning("Active Character Number: " + ActiveEnnemies.Count);
        Debug.LogWarning("InGame: " + CavemenSingleton.InGameFlow.InGame);
        Debug.LogWarning("Running|UpdateWave: " + WaveManagerRunning + "|" + WaveManagerUpdateWave);

        int counter = 0;
        Debug.LogWarning("WaveManager::Active Enemies. ");
        foreach (GameObject character in ActiveEnnemies)
        {
            // Unity's overloaded equality also treats destroyed objects as null here.
            if (character == null)
            {
                Debug.LogWarning("\tCharacter " + counter + " is null. WTF!!!");
                ++counter;
                continue;
            }
            Character ch = character.GetComponent<Character>();
            PrintCharacterState(ch, counter);
            ++counter;
        }

        counter = 0;
        Debug.LogWarning("WaveManager::Active Waves. ");
        foreach (Wave wave in _activeWaves)
        {
            if (wave == null)
            {
                Debug.LogWarning("\tWave " + counter + " is null. WTF!!!");
                ++counter;
                continue;
            }
            PrintWaveState(wave, counter);
            ++counter;
        }

        counter = 0;
        Debug.LogWarning("WaveManager::To Be Removed Waves. ");
        foreach (Wave wave in _toBeRemovedWaves)
        {
            if (wave == null)
            {
                Debug.LogWarning("\tWave " + counter + " is null. WTF!!!");
                ++counter;
                continue;
            }
            PrintWaveState(wave, counter);
            ++counter;
        }

        counter = 0;
        Debug.LogWarning("WaveManager::To Be Added Waves. ");
        foreach (Wave wave in _toBeAddedWaves)
        {
            if (wave == null)
            {
                Debug.LogWarning("\tWave " + counter + " is null. WTF!!!");
                ++counter;
                continue;
            }
            PrintWaveState(wave, counter);
            ++counter;
        }
    }

    /// <summary>
    /// Throws if the character has no Character component, because ch is used directly.
    /// </summary>
    void PrintCharacterState(Character ch, int counter)
    {
        Debug.LogWarning("\tCharacter " + counter + " state: " + ch.CharacterState);
    }

    /// <summary>
    /// Writes the fields that drive when a wave triggers the next one and when it can be removed.
    /// </summary>
    void PrintWaveState(Wave wave, int counter)
    {
        Debug.LogWarning("\tWave " + counter + ": ");
        Debug.LogWarning("\t\tNext Wave Condition: " + wave.nextWaveCondition);
        Debug.LogWarning("\t\tLast Spawn: " + wave.lastSpawn);
        Debug.LogWarning("\t\tFinished: " + wave.Finished);
        Debug.LogWarning("\t\tCan Be disposed: " + wave.CanBeDisposed);
    }

#endregion

#region Events Received

    /// <summary>
    /// Set only from the hut's death event and from ResurrectHut. CheckVictoryConditions treats
    /// false as a loss.
    /// </summary>
    private bool _hutIsAlive = true;

    // Keeps track of the Hut state
    void HutHasDied(Hittable Hut)
    {
        // Takes the state the hut reports rather than assuming it is dead.
        _hutIsAlive = Hut.IsAlive;
    }

#endregion

#region Called When Character Dies

    // Destroys the character
    // Do whatever is needed if needed

    public ICollection<GameObject> ActiveEnnemies
    {
        // A live view of the tracked instances, not a copy, so it changes as enemies are added or
        // removed.
        get
        {
            return activeEnemies.Keys;
        }
    }

    /// <summary>
    /// Only enemies handed out through GetACharacter are tracked, so others are ignored. A tracked
    /// enemy is cleaned up only when it really died or reached the end.
    /// </summary>
    private void ACharacterHasDied(GameObject character, Character.ECharacterEventType eEventType)
    {
        if (activeEnemies.ContainsKey(character))
        {
            if (eEventType == Character.ECharacterEventType.E_CHARACTER_EVENT_REALLY_DIED
            || eEventType == Character.ECharacterEventType.E_CHARACTER_EVENT_HAS_ARRIVED_END)
            {
                // Revoke the char of its controller and rewrite it to the instance pool
                character.GetComponent<Character>().controller.SetNextController(null);

                // Hide the character
                character.GetComponent<Character>().EnnemyRenderer.enabled = false;

                // stop all freeze/burn fx
                StopAllNecessaryFxForCharacter(character);

                // Place it back in the pool
                activeEnemies[character].DisposeInstance(character);
                // Removed after disposal, because the line above needs this entry to find the
                // instance's pool.
                activeEnemies.Remove(character);

                // If there is no one left and there is still someone allowed to call the next wave, we do it
                if (activeEnemies.Count == 0 && notAnyoneLeft != null)
                    notAnyoneLeft(currentWave);
            }
        }
    }

    /// <summary>
    /// Each of these five components must be on the character, since the calls do not check for
    /// null.
    /// </summary>
    void StopAllNecessaryFxForCharacter(GameObject character)
    {
        // Ice
        character.GetComponent<CharacterIceHitFeedback>().Stop();
        character.GetComponent<CharacterControllerIceDeath>().StopFx();

        // Piercing
        character.GetComponent<CharacterControllerPiercingDeath>().StopFx();

        // Fire
        character.GetComponent<CharacterFireHitFeedback>().Stop();
        character.GetComponent<CharacterControllerFireDeath>().StopEffect();
    }

#endregion

#region Called When A Crate Reward Has Been Earned

    // Manages the war goody
    private void ACrateRewardHasBeenEarned(Crate sender, CratePattern.ERewardType eRewardType, int amount)
    {
        // Only war-goody rewards are handled. Other reward types are ignored here.
        if (eRewardType == CratePattern.ERewardType.REWARD_TYPE_WAR_GOODIES)
        {
            _aWarGoodyHasAlreadyBeenEarnedThisMission = true;
            int nbGoodieEarnedInThisLevel;
            if (!Valbezo.Game.UserSettings.Instance.GetStoredValue(Valbezo.Game.EEnvDict.E_GLOBAL_USER_SETTINGS, "NumberOfEarnedWarGoodyIn" + LoadingSceneManager.CurrentLevelName, out nbGoodieEarnedInThisLevel))
                nbGoodieEarnedInThisLevel = 0;
            // Adds this reward to the count stored for the level and saves it under the same
            // level-name key that Awake reads.
            ++nbGoodieEarnedInThisLevel;
            Valbezo.Game.UserSettings.Instance.SetStoredValue(Valbezo.Game.EEnvDict.E_GLOBAL_USER_SETTINGS, "NumberOfEarnedWarGoodyIn" + LoadingSceneManager.CurrentLevelName, nbGoodieEarnedInThisLevel);
            _warGoodyCanStillBeEarnedThisLevel = nbGoodieEarnedInThisLevel < StaticGameData.maxNumberOfWarGoodyPerLevel;
        }
    }

#endregion

#region The mission victory/loose conditions

    // Checks on update if victory is up!
    private bool CheckVictoryConditions()
    {
        // A mission already handled, including one waiting for a continue, counts as over, so
        // nothing is checked again until ResurrectHut clears the flag.
        if (_hasAlreadyHandleVictoryOrGameOver || _frozenAfterContinue)
            return true;

        // Loss takes priority over every victory condition.
        if (!_hutIsAlive)
        {
            HandleVictoryOrGameOver(false);
            return true;
        }

        switch (_currentMission.victoryCondition)
        {
            // No check for this condition here, so it never ends the mission from this method.
            case EVictoryCondition.E_VICTORY_CONDITION_COLLECTED_MONEY:
                break;
            // Wins once mission time reaches the amount. With the default of 100, it wins at 100
            // and not at 99.9.
            case EVictoryCondition.E_VICTORY_CONDITION_TIME:
            {
                if (CavemenSingleton.ScoreManagerInstance.MissionTime >= _currentMission.victoryConditionAmount)
                {
                    HandleVictoryOrGameOver(true);
                    return true;
                }
                break;
            }
            // Wins only after the queue has run out with no refill and every tracked enemy has
            // been removed.
            case EVictoryCondition.E_VICTORY_CONDITION_END_START_WAVE:
            {
                if (_lastWaveHasBeenLaunched)
                {
                    if (activeEnemies.Count == 0)
                    {
                        HandleVictoryOrGameOver(true);
                        return true;
                    }
                }
                break;
            }
            default:
                break;
        }
        return false;
    }

    // The surrender button on the pause menu triggers this fonction
    public void SurrenderMission()
    {
        // Ends the mission at once, without the rescue timer that a hut death starts.
        CavemenSingleton.InGameFlow.GameOver();
        _victory = false;

        if(MissionHasBeenSurrendered != null)
        {
            MissionHasBeenSurrendered();
        }

        // Goes straight to the final events without passing through HandleVictoryOrGameOver, so
        // MissionHasFinishedEvent is not raised for a surrender.
        HandleReallyVictoryOrGameOver();
    }

    // For debug purpose
    public void HandleVictoryOrGameOverDebug(bool victory)
    {
        // Debug entry point; a loss started here still runs the rescue timer.
        HandleVictoryOrGameOver(victory);
    }

    /// <summary>
    /// Shared signature for the mission-end and rescue events: the outcome and the current
    /// difficulty.
    /// </summary>
    public delegate void MissionHasFinished(bool isVictory, EDifficulty difficulty);
    public static event MissionHasFinished MissionHasFinishedEvent;
    public static event MissionHasFinished RescueTeamHasStartedEvent;
    public static event MissionHasFinished RescueTeamHasFinishedEvent;
    public static event MissionHasFinished MissionHasReallyFinishedEarlyEvent;
    public static event MissionHasFinished MissionHasReallyFinishedEvent;
    /// <summary>
    /// Set as soon as a victory or loss is handled and cleared only by ResurrectHut.
    /// </summary>
    private bool _hasAlreadyHandleVictoryOrGameOver = false;
    /// <summary>
    /// Outcome sent with every mission-end and rescue event. A continue is refused when it is true.
    /// </summary>
    private bool _victory = false;

    // Called when the victory conditions are fill or when the hut has died
    private void HandleVictoryOrGameOver(bool victory)
    {
        _victory = victory;
        // Set before any event is raised, so CheckVictoryConditions returns early on later frames
        // even if a listener takes time.
        _hasAlreadyHandleVictoryOrGameOver = true;

        if (MissionHasFinishedEvent != null)
            MissionHasFinishedEvent(victory, _currentDifficulty);

        // A win sends the final events at once. A loss first starts the rescue countdown, which
        // Continue can stop.
        if (victory)
            HandleReallyVictoryOrGameOver();
        else
            LaunchTimerContinue();
    }

#region Timer Continue Before GameOver

    // Handle the events on the timer end
    private void HandleRescueTeamEndTimer()
    {
        // The countdown ran out without a continue, so the game is over.
        CavemenSingleton.InGameFlow.GameOver();
        _rescueTeamTimerEnd = true;
        // One-shot handler: it detaches itself before the final events are raised.
        _rescueTeamTimer.timerEndedEvent -= HandleRescueTeamEndTimer;
        if (RescueTeamHasFinishedEvent != null)
            RescueTeamHasFinishedEvent(_victory, _currentDifficulty);
        HandleRescueTeamEndTimerOrCameraAnimationEnd();
    }

    // Handle camera animation end
    private void HandleCameraAnimationEnd()
    {
        // Records the animation end, then runs the shared check. That check looks only at the
        // timer flag and the handled flag.
        _cameraAnimationEnd = true;
        HandleRescueTeamEndTimerOrCameraAnimationEnd();
    }

    // Handle the events on the timer end
    private void HandleRescueTeamEndTimerOrCameraAnimationEnd()
    {
        // Final events fire only if the rescue timer has ended and the mission is still marked
        // handled. After ResurrectHut that mark is cleared, so they do not fire.
        if (_rescueTeamTimerEnd && _hasAlreadyHandleVictoryOrGameOver)
        {
            HandleReallyVictoryOrGameOver();
        }
    }

    // For Debugging stuff
    public void StopContinueTimerAndSubscribe()
    {
        // Debug helper: stops the countdown and detaches its handler, and marks the timer as ended
        // so a later camera-animation end can still fire the final events.
        _rescueTeamTimer.timerEndedEvent -= HandleRescueTeamEndTimer;
        _rescueTeamTimer.Stop();
        _rescueTeamTimerEnd = true;
	}

    // Send on screen messages
    private void HandleReallyVictoryOrGameOver()
    {
        // The early event is always raised before the main one, so listeners that must act first
        // subscribe to it.
        if(MissionHasReallyFinishedEarlyEvent != null)
            MissionHasReallyFinishedEarlyEvent(_victory, _currentDifficulty);

        if (MissionHasReallyFinishedEvent != null)
            MissionHasReallyFinishedEvent(_victory, _currentDifficulty);
    }

    /// <summary>
    /// Starts the rescue countdown after a loss. Its end leads to HandleRescueTeamEndTimer unless
    /// Continue stops it first.
    /// </summary>
    private void LaunchTimerContinue()
    {
        // Clears both end flags left from any earlier loss in this mission.
        _rescueTeamTimerEnd = false;
        _cameraAnimationEnd = false;
        _rescueTeamTimer.timerEndedEvent += HandleRescueTeamEndTimer;
        _rescueTeamTimer.StartTimer();
        // Continue mode is also what lets Update advance the rescue timer.
        CavemenSingleton.InGameFlow.ContinueMode();
        if (RescueTeamHasStartedEvent != null)
            RescueTeamHasStartedEvent(_victory, _currentDifficulty);
    }

    /// <summary>
    /// Allowed only after a handled loss in a mission that is not marked as not losable. The hut is
    /// brought back only once no tracked enemy is left.
    /// </summary>
    public void Continue()
    {
        if (!_hasAlreadyHandleVictoryOrGameOver)
        {
            Debug.LogError("[WaveManager] You are trying to continue an unfinished mission!");
            return;
        }

        if (_victory)
        {
            Debug.LogError("[WaveManager] You are trying to continue a victorious mission!");
            return;
        }

        if (TutoManager.Instance != null && TutoManager.Instance.MissionIsNotLoosable)
        {
            Debug.LogError("[WaveManager] You are trying to continue a tutorial mission!");
            return;
        }

        // Stopping the timer and detaching its handler keeps the countdown from ending in game
        // over after this continue.
        CavemenSingleton.InGameFlow.ContinueAfterGameOver();

        _rescueTeamTimer.Stop();
        _rescueTeamTimer.timerEndedEvent -= HandleRescueTeamEndTimer;

        CavemenSingleton.ContinueDeckInstance.HandleContinueDeck();

        // Set here and never cleared in this class.
        _continueHasBeenUsedDuringThisMission = true;

        ++_nbContinueshasNeeded;
        if(ContinueHasBeenUsedEvent != null)
        {
            ContinueHasBeenUsedEvent();
        }

        // Basically move all the Enemies to the Hut and go into continue mode
        foreach (GameObject character in ActiveEnnemies)
        {
            // Every tracked enemy gets the died-and-continue controller. Their later removal
            // through ACharacterHasDied empties the tracked set.
            character.GetComponent<Character>().controller.SetNextController<CharacterControllerDiedAndContinue>();
        }

        // The hut will resurrect only if no one's left
        // This is mandatory as we will check for game over on update

        if (ActiveEnnemies.Count > 0)
        {
            // Until ResurrectHut runs, the handled flag stays set, so CheckVictoryConditions keeps
            // returning true and wave updates are paused.
            notAnyoneLeft += GoToHutForContinue;
        }
        else
        {
            // No enemy is left, so notAnyoneLeft would never be raised; go to the hut now.
            GoToHut();
        }
    }

    /// <summary>
    /// One-use listener: it detaches itself before going to the hut, so a later empty wave does not
    /// send the camera back.
    /// </summary>
    void GoToHutForContinue(Wave sender)
    {
        notAnyoneLeft -= GoToHutForContinue;
        GoToHut();
    }

    void GoToHut()
    {
        // Gives camera control back, then moves the camera to the hut with ResurrectHut as the
        // callback.
        CavemenSingleton.CameraControllerInstance.GetComponent<TouchInputController>().EnableCameraInputs(true);
        CavemenSingleton.CameraControllerInstance.GoToHut(ResurrectHut);
    }
    
    /// <summary>
    /// Brings the hut back to full health and clears the handled flag, which lets victory checks
    /// and wave updates run again.
    /// </summary>
    void ResurrectHut()
    {
        // Resurrect the Hut
        CavemenSingleton.Hut.ResurectWithRatio(1.0f);
        // Reads the hut's reported state rather than assuming the resurrection worked.
        _hutIsAlive = CavemenSingleton.Hut.IsAlive;

        _hasAlreadyHandleVictoryOrGameOver = false;
    }

    /// <summary>
    /// One-shot handler for the freeze timer. It detaches itself, announces the end of the freeze
    /// and lifts the freeze that CheckVictoryConditions honours.
    /// </summary>
    void ContinueFreezeHasEnded()
    {
        _freezeAfterContinue.timerEndedEvent -= ContinueFreezeHasEnded;

        if(ContinueHasBeenUsedAndFreezeDelayHavePassedEvent != null)
        {
            ContinueHasBeenUsedAndFreezeDelayHavePassedEvent();
        }

        // Cleared after the event, so listeners run while victory checks are still held back.
        _frozenAfterContinue = false; 

        RescueTeam.Instance.StopFx();
    }

#endregion

#endregion

#region The waves

    // Map is going to contains a lot of list of a lot of waves
    // We basically don't touch these of course as it's const values
    private Dictionary<string, List<List<Wave>>> _patterns = new Dictionary<string, List<List<Wave>>>();

    // Contains all waves
    // When a spawnpoint is available it picks the next wave to be treated and remove it from the list
    private LinkedList<Wave> _waveList = new LinkedList<Wave>();
    // Waves waiting for an available spawn point
    private LinkedList<Wave> _waitingWaveList = new LinkedList<Wave>();

    // Waves that have not finished yet (treated on update)
    private HashSet<Wave> _activeWaves = new HashSet<Wave>();

    // Once a wave has finished spawning, it is time for it to be removed from the list
    private List<Wave> _toBeRemovedWaves = new List<Wave>();

    // this list contains all added waves for this update
    private List<Wave> _toBeAddedWaves = new List<Wave>();

    // Launches the next wave manually
    public void LaunchWave()
    {
        // Public entry for manual and scripted launches. The null sender is what clears the manual
        // wait flag.
        LaunchNextWave(null);
    }

    // start the next wave of the pattern
    private void LaunchNextWave(Wave sender)
    {
        // Logs the index before it is incremented, so the first launch prints 0.
        Debug.Log("Next Wave " + _waveIndex + " : " + _waveManagerUpdateTimer);
        ++_waveIndex;
        _firstWaveHasBeenLaunched = true;
        // A sender means a wave's own trigger called this. The handler matching that wave's
        // condition is removed so it does not fire again.
        if (sender != null)
        {
            // remove the call of the hook
            if (sender.nextWaveCondition == Wave.ENextWaveCondition.E_NEXT_WAVE_CONDITION_NOT_ANYONE_LEFT)
                notAnyoneLeft -= LaunchNextWave;
            else if (sender.nextWaveCondition == Wave.ENextWaveCondition.E_NEXT_WAVE_CONDITION_MANUAL)
            {
                Debug.LogError("[WaveManager] A wave is triggering a manual condition! Should not happen!");
                // This is here so that if by mistake you call a next wave with a sender this will not remove the launch manual waiting... Should not happen but still...
            }
            else
                sender.TriggerEvent -= LaunchNextWave;

            // remove the wave from the list if it is not needed anymore
            if (sender.CanBeDisposed)
                _toBeRemovedWaves.Add(sender);
        }
        else
        {
            if (_isWaitingForManualNexWave)
            {
                _isWaitingForManualNexWave = false;
            }
        }

        // When the queue is empty, an end-start-wave mission stops here and marks the last wave as
        // launched. Other missions refill the queue from the loop categories.
        if (_waveList.Count <= 0)
        {
            if (_currentMission.victoryCondition == EVictoryCondition.E_VICTORY_CONDITION_END_START_WAVE)
            {
                _lastWaveHasBeenLaunched = true;
                return;
            }

            AddPatternCategoryListToTheWaveList(_currentMission.loopWavePatternCategories);
        }

        // Still empty after a refill, for example when every loop category is a skipped bonus one.
        if(_waveList.First == null)
        {
            Debug.LogWarning("[Wave] Something is wrong with waves, empty list");
            return;
        }

        // get the first wave of the wave list
        // remove the top of the list
        Wave newWave = _waveList.First.Value;
        // Each queued wave is a copy made for this mission, and it leaves the queue for good here.
        _waveList.RemoveFirst();

        // define the call of the hook
        _toBeAddedWaves.Add(newWave);
        // Added to the pending list, not to _activeWaves directly, because this may run during
        // Update's loop over the active waves.
        newWave.WaveEndEvent += WaveIsFinished;

        // Chains the next launch. Not-anyone-left waves go through WaitForNoOneLeft, manual ones
        // wait for LaunchWave, and the rest call LaunchNextWave directly when they trigger.
        if (newWave.nextWaveCondition == Wave.ENextWaveCondition.E_NEXT_WAVE_CONDITION_NOT_ANYONE_LEFT)
            newWave.TriggerEvent += WaitForNoOneLeft;
        else if (newWave.nextWaveCondition == Wave.ENextWaveCondition.E_NEXT_WAVE_CONDITION_MANUAL)
            _isWaitingForManualNexWave = true;
        else
            newWave.TriggerEvent += LaunchNextWave;
        
        // Instanciate and spawn the wave

        currentWave = newWave;
        
        // Spawn the platoons of the wave or put the wave in the waiting list if no spawnpoint is avaible
        SpawnPoint sp = GetASpawnPoint(currentWave.preferedSpawnPointOrder, currentWave.characterClass);
        // Without an idle matching spawn point, the wave waits in a queue. Characters it tries to
        // spawn meanwhile are reported as not spawned.
        if (sp != null)
        {
            sp.SpawnWave(currentWave);
        }
        else
        {
            _waitingWaveList.AddLast(currentWave);
            currentWave.WaveSpawnEvent += characterInWaitingPool;
            currentWave.WaveEndEvent += characterInWaitingPoolHasFinished;
        }

        // Start the wave
        currentWave.Start();

        // drawing bar events and stuff
        if (newWaveHappened != null)
            newWaveHappened();
    }

    // Launches the next wave once no enemy is left
    private void WaitForNoOneLeft(Wave sender)
    {
        // With enemies still alive, the launch is put off until ACharacterHasDied raises
        // notAnyoneLeft. Otherwise the next wave starts now.
        if (activeEnemies.Count > 0)
            notAnyoneLeft += LaunchNextWave;
        else
            LaunchNextWave(sender);
    }

    // Get The available SpawnPoint matching this characterType
    private SpawnPoint GetASpawnPoint(List<SpawnPoint.ESpawnPointType> spawnPointTypeOrder, Character.ECharacterClass typeOfSpawnPoint)
    {
        // Tries the types in the wave's preferred order and returns the first idle point whose
        // class matches, or null if there is none.
        SpawnPoint sp = null;
        foreach (SpawnPoint.ESpawnPointType spType in spawnPointTypeOrder)
        {
            // Awake put a set under every type, so this lookup always finds a set.
            HashSet<SpawnPoint> spawnpointList = spawnPoints[spType];
            foreach (SpawnPoint currentSp in spawnpointList)
            {
                // Within one type the set order is not fixed, so any matching idle point there may
                // be picked.
                if (currentSp.SpawnPointState == SpawnPoint.ESpawnPointState.E_SPAWN_POINT_STATE_IDLE && currentSp.CharacterClass == typeOfSpawnPoint)
                {
                    sp = currentSp;
                    break;
                }
            }

            if (sp != null)
                break;
        }

        return sp;
    }

    // Wave is finished, it be disposed next update if the sub_waves are ended too
    private void WaveIsFinished(Wave sender)
    {
        sender.WaveEndEvent -= WaveIsFinished;
        // A finished wave that cannot be disposed yet stays active. It can still be removed later
        // if it triggers LaunchNextWave while disposable.
        if (sender.CanBeDisposed)
            _toBeRemovedWaves.Add(sender);
    }

    /// <summary>
    /// Detaches the waiting-queue handlers when a wave ends before any spawn point took it.
    /// </summary>
    private void characterInWaitingPoolHasFinished(Wave sender)
    {
        sender.WaveSpawnEvent -= characterInWaitingPool;
        sender.WaveEndEvent -= characterInWaitingPoolHasFinished;
    }

    /// <summary>
    /// Reports each character of a waiting wave as not spawned for lack of a spawn point. It only
    /// logs when the debug flag is on.
    /// </summary>
    private void characterInWaitingPool(Wave sender, int nbChar)
    {
        for (int i = 0; i < nbChar; ++i)
            characterNotSpawned(sender, ENotSpawnedCause.E_NOT_SPAWNED_CAUSE_NO_SPAWNPOINT);
    }

    // A SpawnPointIsAvailable
    private void SpawnPointIsAvailable(SpawnPoint sp)
    {
        // Drops finished waves from the front first, so a free spawn point is never given a wave
        // that has already ended.
        while (_waitingWaveList.Count > 0 && _waitingWaveList.First.Value.Finished)
        {
            _waitingWaveList.RemoveFirst();
        }

        if (_waitingWaveList.Count > 0)
        {
            // Detaches the waiting handlers before spawning, so characters spawned at this point
            // are not also reported as unspawned.
            _waitingWaveList.First.Value.WaveSpawnEvent -= characterInWaitingPool;
            _waitingWaveList.First.Value.WaveEndEvent -= characterInWaitingPoolHasFinished;

            // First come, first served: the oldest waiting wave gets the spawn point.
            sp.SpawnWave(_waitingWaveList.First.Value);
            _waitingWaveList.RemoveFirst();
        }
    }

    // Adds a wave pattern category inside the wave list
    private void AddPatternCategoryListToTheWaveList(List<WavePatternCategory> patternCategoryList)
    {
        // For each category kept, one pattern is chosen at random and all its waves are appended
        // in order.
        foreach (WavePatternCategory currentCategory in patternCategoryList)
        {
            if (!currentCategory.bonusPattern || _useSponsoredWaves)
            {
                string catString = currentCategory.category;
                // Throws if the category was not loaded. LoadAllPatternsNeededForTheCurrentMission
                // loads every category named by the mission's start and loop lists.
                List<List<Wave>> waveListWithTheGoodCategory = _patterns[catString];

                // Random.Range with integers excludes the upper bound, so with 3 patterns the
                // index is 0, 1 or 2. The category needs at least one pattern.
                List<Wave> waveList = waveListWithTheGoodCategory[UnityEngine.Random.Range(0, waveListWithTheGoodCategory.Count)];

                // Queues new Wave objects built from each template with the category's template
                // and character type, so the stored patterns are not handed out as queue entries.
                foreach (Wave wave in waveList)
                    _waveList.AddLast(new Wave(wave, currentCategory.spawnAndDestinationTemplate, currentCategory.characterType));
            }
        }
    }

    // Loads the wave patterns of every category used by the current mission
    private void LoadAllPatternsNeededForTheCurrentMission()
    {
        // The set merges categories shared by the start and loop lists, so each is loaded, and
        // added to _patterns, only once.
        HashSet<string> directoryList = new HashSet<string>();
        foreach (WavePatternCategory wpc in _currentMission.startWavePatternCategories)
            directoryList.Add(wpc.category);
        foreach (WavePatternCategory wpc in _currentMission.loopWavePatternCategories)
            directoryList.Add(wpc.category);

        if (directoryList.Count == 0)
        {
            Debug.LogError("[WaveManager] No patterns for this mission!");
            return;
        }

        // The prefix offset comes from the first category only and is cut from every listed path,
        // so all paths must have the same number of leading segments.
        string firstString = directoryList.First();
        // Index just after the third '/'. For "a/b/c/d/e" the slashes are at 1, 3 and 5, so pos is
        // 6 and Substring(6) gives "d/e".
        int pos = firstString.IndexOf('/', firstString.IndexOf('/', firstString.IndexOf('/') + 1) + 1) + 1; // returns "foo/bar/..."

        // The list of pattern asset paths is loaded as a resource. If it is missing, nothing is
        // loaded and the pattern dictionary stays empty.
        UnityEngine.Object obj = Resources.Load("Waves/WavePatterns/WavePatternList");
        FileNameList wavePatternList = (FileNameList)obj;

        if (wavePatternList == null)
            return;

        foreach (string currentDirectoryString in directoryList)
        {
            string sDirectoryPath = currentDirectoryString;
            List<List<Wave>> allWavePresetsInCurrentDirectory = new List<List<Wave>>();
            // Matches the raw listed paths against the category by prefix, before backslashes are
            // turned into slashes below.
            foreach (string path in wavePatternList.fileNameList.FindAll(s => s.StartsWith(sDirectoryPath)))
            {
                string filePath = path.Replace("\\", "/");
                filePath = filePath.Substring(pos);
                obj = Resources.Load(filePath);
                WavePattern wavePattern = (WavePattern)obj;
                List<Wave> currentPattern = new List<Wave>();
                // Unity's implicit bool is false for a missing asset. In that case an empty
                // pattern is still added, so it can be chosen at random later.
                if (wavePattern)
                {
                    foreach (WaveConstructor currentConstructor in wavePattern.waveList)
                    {
                        currentPattern.Add(Wave.FromWaveConstructor(currentConstructor));
                    }
                }
                else
                {
                    Debug.LogWarning("[Wave] pattern undefined ");
                }

                allWavePresetsInCurrentDirectory.Add(currentPattern);
            }

            // Stored under the category string, which is the key that
            // AddPatternCategoryListToTheWaveList looks up.
            _patterns.Add(sDirectoryPath, allWavePresetsInCurrentDirectory);
            // Releases loaded assets no longer referenced after each directory; the wave lists
            // built from them are kept.
            Resources.UnloadUnusedAssets();
        }
    }

#endregion

#region Spawn Points and Destination Zone (in wave it's the same thing)

    /// <summary>
    /// Links the new zone to every spawn point already registered, so each spawn point ends up with
    /// every zone whichever registers first.
    /// </summary>
    public void registerADestinationZone(DestinationZone dz)
    {
        // A List, so registering the same zone twice keeps two entries and counts its shoot spots
        // twice.
        _destinationZones.Add(dz);

        // This is a fail safe in case instanciation orders
        foreach (HashSet<SpawnPoint> spawnPointList in spawnPoints.Values)
        {
            foreach (SpawnPoint currentSp in spawnPointList)
            {
                currentSp.registerADestinationZone(dz);
            }
        }
    }

    /// <summary>
    /// The other side of the link: a new spawn point receives every zone already registered.
    /// </summary>
    public void registerASpawnPoint(SpawnPoint sp)
    {
        // Filed under its own type; the HashSet ignores a second registration of the same point.
        spawnPoints[sp.SpawnPointType].Add(sp);

        // This is a fail safe in case instanciation orders
        foreach (DestinationZone dz in _destinationZones)
        {
            sp.registerADestinationZone(dz);
        }
    }

#endregion

#region The pool functionalities

    /// <summary>
    /// Takes an instance from the pool for the type and records which pool it came from, so
    /// ACharacterHasDied can return it there. A null result is not tracked.
    /// </summary>
    public GameObject GetACharacter(Character.ECharacterType eCharacterType)
    {
        Pool pool = _poolManager.GetPool(eCharacterType);
        GameObject instancedEnemy = pool.GetInstance();
        // Dictionary.Add throws if the same instance is already tracked, so an instance must be
        // disposed before the pool hands it out again.
        if (instancedEnemy != null)
            activeEnemies.Add(instancedEnemy, pool);
        return instancedEnemy;
    }

#endregion

#region Game design attributes

    /// <summary>
    /// Read by CheckVictoryConditions; only ContinueFreezeHasEnded assigns it, to false.
    /// </summary>
    private bool _frozenAfterContinue;

    // You can find in this two lists all the characters instances
    private Dictionary<GameObject, Pool> activeEnemies = new Dictionary<GameObject, Pool>();
    /// <summary>
    /// One set per spawn-point type, all created in Awake.
    /// </summary>
    private Dictionary<SpawnPoint.ESpawnPointType, HashSet<SpawnPoint>> spawnPoints = new Dictionary<SpawnPoint.ESpawnPointType, HashSet<SpawnPoint>>();

    /// <summary>
    /// Incremented on every launch; used only in the log line.
    /// </summary>
    private int _waveIndex = 0;
    private bool _rescueTeamTimerEnd;
    private bool _cameraAnimationEnd;
    /// <summary>
    /// Sum of available positions over all ShootZone zones, computed when the readiness counter
    /// reaches zero. RatioOfEnemies divides by it.
    /// </summary>
    private int _totalNumberOfShootSpots;
    private List<DestinationZone> _destinationZones = new List<DestinationZone>();

    /// <summary>
    /// Editor-only drawing: a sphere at each registered spawn point and destination zone, with a
    /// line from this manager to each.
    /// </summary>
    private void OnDrawGizmosSelected()
    {
        foreach (var spType in spawnPoints)
        {            
            foreach (SpawnPoint sp in spType.Value)
            {                
                Gizmos.color = gizmoSpawnPointRayColor;
                Vector3 spawnPosition  = sp.transform.position;
                Gizmos.DrawWireSphere(spawnPosition, gizmoSphereSize);
                Gizmos.DrawLine(transform.position, spawnPosition);
            }
        
        }

        foreach (DestinationZone dz in _destinationZones)
        {
            Gizmos.color = gizmoDestinationZoneRayColor;
            Vector3 dzPosition = dz.transform.position;
            Gizmos.DrawWireSphere(dzPosition, gizmoSphereSize);
            Gizmos.DrawLine(transform.position, dzPosition);
        }
    }

    /// <summary>
    /// Unity looks up the icon name in the project's Gizmos folder.
    /// </summary>
    private void OnDrawGizmos()
    {
        Gizmos.DrawIcon(transform.position, "WaveManager.png", /* allow scaling */ false);
    }

#endregion

#region Wave Errors Management

    /// <summary>
    /// Reasons passed to characterNotSpawned; here only the no-spawn-point case is sent, by
    /// characterInWaitingPool.
    /// </summary>
    public enum ENotSpawnedCause
    {
        E_NOT_SPAWNED_CAUSE_NO_SHOOTZONE,
        E_NOT_SPAWNED_CAUSE_NO_SPAWNPOINT,
        E_NOT_SPAWNED_CAUSE_EMPTY_POOL,
    }

    [SerializeField]
    private bool showDebugLogForNoSpawnReason = false;

    /// <summary>
    /// Logs why a character was not spawned. It does nothing unless showDebugLogForNoSpawnReason is
    /// set in the Inspector.
    /// </summary>
    public void characterNotSpawned(object sender, ENotSpawnedCause because)
    {
        if (!showDebugLogForNoSpawnReason)
            return;
        switch (because)
        {
            case ENotSpawnedCause.E_NOT_SPAWNED_CAUSE_EMPTY_POOL:
                Debug.Log("A character has not been spawned because its pool is empty ( from " + sender + " ).");
                break;
            case ENotSpawnedCause.E_NOT_SPAWNED_CAUSE_NO_SHOOTZONE:
                Debug.Log("A character has not been spawned because no shoot zone has been found for him ( from " + sender + " ).");
                break;
            case ENotSpawnedCause.E_NOT_SPAWNED_CAUSE_NO_SPAWNPOINT:
                Debug.Log("A character has not been spawned because its wave has not been assign a spawn point.");
                break;
            default:
                break;
        }
    }

#endregion
}
