/*
 * Keeps one lazily created registry for the game's scene managers: each manager is held in its own
 * private slot, read and written through a static property that goes through Instance. A setter
 * logs an error when a non-null value arrives while the slot is already filled, but stores the new
 * value anyway. Assigning null clears a slot without any log. The two flow objects are the only
 * members the registry builds itself. Its Update forwards to both flows, so they advance only when
 * something calls it.
 */
using System.Collections.Generic;
using UnityEngine;

public class CavemenSingleton
{
    /// <summary>
    /// Every slot below starts null. A slot is filled only through its matching static setter, so
    /// its getter returns null until that assignment has happened.
    /// </summary>
    private AudioManager _audioManagerInstance;
    private MusicManager _musicManagerInstance;
    private ContinueDeck _continueDeckInstance;
    private TutorielPopupManager _tutorielPopupManager;
    private HUDInGameController _HUDInGameController;
    private PassiveFoodRegenController _passiveFoodRegenController;
    private MainMenuCavemenScreen _mainMenuCavemenScreen;
    private ResultsCavemenScreen _resultsCavemenScreenInstance;
    private FXManager _fxManagerInstance;
    private TotemManager _totemControllerInstance;
    private CameraController _cameraControllerInstance;
    private MainLight _mainLightInstance;
    private CavemenInGameFlow _cavemenInGameFlow;
    private CavemenMenuFlow _cavemenMenuFlow;
    private SplashScreenController _splashScreenController;
    private MissionManager _missionManager;
    private LevelManager _levelManager;
    private LevelLoader _levelLoader;
    private InGameInputController _inputController;
    private PlayerCardManager _playerCardManager;
    private PlayerCardAutoSelection _playerCardAutoSelection;
    private DeckManager _deckManager;
    private PowerManager _powerManager;
    private PassiveCardManager _passiveCardManager;
    private ProjectilesRain _projectilesRain;
    private EnemiesGlobalSettings _enemiesGlobalSettings;
    private AnimatedTextManager _animatedTextManager;
    private ScoreManager _scoreManagerInstance;
    private DifficultyManager _difficultyManager;
    private HexagonalGrid _hexagonalGrid;
    private TurnManager _turnManager;
    /// <summary>
    /// This is the only slot that starts filled: it begins as an empty list, so callers can Add to
    /// it before anyone assigns a list.
    /// </summary>
    private List<DetourShootZone> _detourShootZoneList = new List<DetourShootZone>();
    private WaveManager _waveManagerInstance;
    private Hut _hut;
    private FoodTokenManager _foodTokenManager;
    private StoneCoinsTokenManager _stoneCoinsManager;
    private LongerPowerTokenManager _longerPowerTokenManager;
    private TutoPopupsManager _tutoPopupsManager;
    private HUDInGameCardEffectManager _hUDInGameCardEffectManager;
    private CavemanTutorialLauncher _cavemanTutorialLauncher;
    private FeedbackArrowManager _feedbackArrowManager;
    private InGameLootManager _inGameLootManager;
    private ConditionalTutoManager _conditionalTutoManager;
    private DebugCavemanOptim _debugCavemanOptim;

    /// <summary>
    /// The constructor is private, so Instance is the only way to get the object. Both flows are
    /// built here, which means InGameFlow, MenuFlow and Update never meet a null flow.
    /// </summary>
    private CavemenSingleton()
    {
        _cavemenInGameFlow = new CavemenInGameFlow();
        _cavemenMenuFlow = new CavemenMenuFlow();
    }

    /// <summary>
    /// This stays null until the first read of Instance. Nothing in this class sets it back to
    /// null, so the registry and both flows last for the rest of the run.
    /// </summary>
    private static CavemenSingleton _instance = null;
    public static CavemenSingleton Instance
    {
        get
        {
            // The registry is created on first use, and any static property can trigger it,
            // because each one reads Instance.
            if (_instance == null)
            {
                _instance = new CavemenSingleton();
            }
            return _instance;
        }
    }

    /// <summary>
    /// Ticks the in-game flow first and the menu flow second on every call. Neither flow is updated
    /// unless this method is called.
    /// </summary>
    public void Update()
    {
        _cavemenInGameFlow.Update();
        _cavemenMenuFlow.Update();
    }

    /// <summary>
    /// This setter shows the rule that every manager slot below follows. Replacing one filled slot
    /// with another object is reported, while registering into an empty slot or clearing a slot is
    /// not.
    /// </summary>
    public static AudioManager AudioManagerInstance
    {
        get { return Instance._audioManagerInstance; }
        set
        {
            // The duplicate check fires only when both the stored value and the new value are
            // non-null. For example, null then A is silent, A then null is silent, and A then B
            // logs.
            if (Instance._audioManagerInstance != null && value != null)
            {
                Debug.LogError("[InGameScene] The Audio Manager should be unique!");
            }

            // The assignment runs even after the error, so the latest registration wins and this
            // class keeps no reference to the earlier object.
            Instance._audioManagerInstance = value;
        }
    }

    /// <summary>
    /// Music has a slot separate from the audio manager, so one of each can be registered without
    /// either triggering the other's duplicate log.
    /// </summary>
    public static MusicManager MusicManagerInstance
    {
        get { return Instance._musicManagerInstance; }
        set
        {
            if (Instance._musicManagerInstance != null && value != null)
            {
                Debug.LogError("[InGameScene] The MusicManager should be unique!");
            }

            Instance._musicManagerInstance = value;
        }
    }

    public static ContinueDeck ContinueDeckInstance
    {
        get { return Instance._continueDeckInstance; }
        set
        {
            if (Instance._continueDeckInstance != null && value != null)
            {
                Debug.LogError("[ContinueDeck] The ContinueDeck should be unique!");
            }

            Instance._continueDeckInstance = value;
        }
    }

    public static TutorielPopupManager TutorielPopupManager
    {
        get { return Instance._tutorielPopupManager; }
        set
        {
            if (Instance._tutorielPopupManager != null && value != null)
            {
                Debug.LogError("[TutorielPopupManager] The TutorielPopupManager should be unique!");
            }

            Instance._tutorielPopupManager = value;
        }
    }

     /// <summary>
     /// Once an object clears its slot with null, a later instance can register with no error.
     /// Leaving the stale reference in place makes the next registration log the duplicate message.
     /// </summary>
     public static HUDInGameController HUDInGameController
    {
        get { return Instance._HUDInGameController; }
        set
        {
            if (Instance._HUDInGameController != null && value != null)
            {
                Debug.LogError("[InGameScene] The HUDInGameController should be unique!");
            }

            Instance._HUDInGameController = value;
        }
    }

    public static PassiveFoodRegenController PassiveFoodRegenController
    {
        get { return Instance._passiveFoodRegenController; }
        set
        {
            if (Instance._passiveFoodRegenController != null && value != null)
            {
                Debug.LogError("[InGameScene] The PassiveFoodRegenController should be unique!");
            }

            Instance._passiveFoodRegenController = value;
        }
    }

    /// <summary>
    /// The main menu screen and the results screen use separate slots, so both can be registered at
    /// the same time.
    /// </summary>
    public static MainMenuCavemenScreen MainMenuCavemenScreen
    {
        get { return Instance._mainMenuCavemenScreen; }
        set
        {
            if (Instance._mainMenuCavemenScreen != null && value != null)
            {
                Debug.LogError("[InGameScene] The Main Menu should be unique!");
            }

            Instance._mainMenuCavemenScreen = value;
        }
    }

    public static ResultsCavemenScreen ResultsCavemenScreenInstance
    {
        get { return Instance._resultsCavemenScreenInstance; }
        set
        {
            if (Instance._resultsCavemenScreenInstance != null && value != null)
            {
                Debug.LogError("[InGameScene] The Results Menu should be unique!");
            }

            Instance._resultsCavemenScreenInstance = value;
        }
    }

    public static FXManager FXManagerInstance
    {
        get { return Instance._fxManagerInstance; }
        set
        {
            if (Instance._fxManagerInstance != null && value != null)
            {
                Debug.LogError("[InGameScene] The FX Manager should be unique!");
            }

            Instance._fxManagerInstance = value;
        }
    }

    /// <summary>
    /// The public name here differs from the stored field, but it still writes the single slot that
    /// the getter reads.
    /// </summary>
    public static TotemManager TotemManager
    {
        get { return Instance._totemControllerInstance; }
        set
        {
            if (Instance._totemControllerInstance != null && value != null)
            {
                Debug.LogError("[InGameScene] The Totems should be unique!");
            }

            Instance._totemControllerInstance = value;
        }
    }

    public static CameraController CameraControllerInstance
    {
        get { return Instance._cameraControllerInstance; }
        set
        {
            if (Instance._cameraControllerInstance != null && value != null)
            {
                Debug.LogError("[InGameScene] The CameraController should be unique!");
            }

            Instance._cameraControllerInstance = value;
        }
    }

    public static MainLight MainLightInstance
    {
        get { return Instance._mainLightInstance; }
        set
        {
            if (Instance._mainLightInstance != null && value != null)
            {
                Debug.LogError("[InGameScene] The MainLight should be unique!");
            }

            Instance._mainLightInstance = value;
        }
    }

    /// <summary>
    /// There is no setter, so the flow built in the constructor is the only one ever returned.
    /// </summary>
    public static CavemenInGameFlow InGameFlow
    {
        get { return Instance._cavemenInGameFlow; }
    }

    /// <summary>
    /// This is read-only like InGameFlow, and it returns the menu flow created when the registry
    /// was built.
    /// </summary>
    public static CavemenMenuFlow MenuFlow
    {
        get { return Instance._cavemenMenuFlow; }
    }

    public static SplashScreenController SplashScreenController
    {
        get { return Instance._splashScreenController; }
        set
        {
            if (Instance._splashScreenController != null && value != null)
            {
                Debug.LogError("[InGameScene] The Splash Screen Controller should be unique!");
            }

            Instance._splashScreenController = value;
        }
    }

    public static MissionManager MissionManager
    {
        get { return Instance._missionManager; }
        set
        {
            if (Instance._missionManager != null && value != null)
            {
                Debug.LogError("[InGameScene] The MissionManager should be unique!");
            }

            Instance._missionManager = value;
        }
    }

    public static LevelManager LevelManager
    {
        get { return Instance._levelManager; }
        set
        {
            if (Instance._levelManager != null && value != null)
            {
                Debug.LogError("[InGameScene] The MissionManager should be unique!");
            }

            Instance._levelManager = value;
        }
    }

    /// <summary>
    /// The duplicate rule is checked per slot, so registering a LevelLoader never conflicts with a
    /// LevelManager registration, and the reverse is also true.
    /// </summary>
    public static LevelLoader LevelLoader
    {
        get { return Instance._levelLoader; }
        set
        {
            if (Instance._levelLoader != null && value != null)
            {
                Debug.LogError("[InGameScene] The LevelLoader should be unique!");
            }

            Instance._levelLoader = value;
        }
    }

     public static InGameInputController InGameInputController
    {
        get { return Instance._inputController; }
        set
        {
            if (Instance._inputController != null && value != null)
            {
                Debug.LogError("[InGameScene] The In Game Controller should be unique!");
            }

            Instance._inputController = value;
        }
    }

    public static PlayerCardManager PlayerCardManager
    {
        get { return Instance._playerCardManager; }
        set
        {
            if (Instance._playerCardManager != null && value != null)
            {
                Debug.LogError("[InGameScene] The PlayerCardManager should be unique!");
            }

            Instance._playerCardManager = value;
        }
    }

	 /// <summary>
	 /// A filled slot is not released automatically; it keeps its object until some caller assigns
	 /// null or a replacement.
	 /// </summary>
	 public static PlayerCardAutoSelection PlayerCardAutoSelection
    {
        get { return Instance._playerCardAutoSelection; }
        set
        {
            if (Instance._playerCardAutoSelection != null && value != null)
            {
                Debug.LogError("[InGameScene] The PlayerCardAutoSelection should be unique!");
            }

            Instance._playerCardAutoSelection = value;
        }
    }

    public static DeckManager DeckManager
    {
        get { return Instance._deckManager; }
        set
        {
            if (Instance._deckManager != null && value != null)
            {
                Debug.LogError("[InGameScene] The DeckManager should be unique!");
            }

            Instance._deckManager = value;
        }
    }

    public static PowerManager PowerManager
    {
        get { return Instance._powerManager; }
        set
        {
            if (Instance._powerManager != null && value != null)
            {
                Debug.LogError("[InGameScene] The PowerManager should be unique!");
            }

            Instance._powerManager = value;
        }
    }

    public static PassiveCardManager PassiveCardManager
    {
        get { return Instance._passiveCardManager; }
        set
        {
            if (Instance._passiveCardManager != null && value != null)
            {
                Debug.LogError("[InGameScene] The PassiveCardManager should be unique!");
            }

            Instance._passiveCardManager = value;
        }
    }


    /// <summary>
    /// The public name differs from the stored field, but both refer to the same single slot.
    /// </summary>
    public static ProjectilesRain ProjectilesRainManager
    {
        get { return Instance._projectilesRain; }
        set
        {
            if (Instance._projectilesRain != null && value != null)
            {
                Debug.LogError("[InGameScene] The ProjectileRainManager should be unique!");
            }

            Instance._projectilesRain = value;
        }
    }
	
	public static EnemiesGlobalSettings EnemiesGlobalSettings
    {
        get { return Instance._enemiesGlobalSettings; }
        set
        {
            if (Instance._enemiesGlobalSettings != null && value != null)
            {
                Debug.LogError("[InGameScene] The enemies global settings be unique!");
            }

            Instance._enemiesGlobalSettings = value;
        }
    }

    public static AnimatedTextManager AnimatedTextManager
    {
        get { return Instance._animatedTextManager; }
        set
        {
            if (Instance._animatedTextManager != null && value != null)
            {
                Debug.LogError("[InGameScene] The animated text manager should be unique!");
            }

            Instance._animatedTextManager = value;
        }
    }

    public static ScoreManager ScoreManagerInstance
    {
        get { return Instance._scoreManagerInstance; }
        set
        {
            if (Instance._scoreManagerInstance != null && value != null)
            {
                Debug.LogError("[InGameScene] The Score Manager should be unique!");
            }

            Instance._scoreManagerInstance = value;
        }
    }

    public static DifficultyManager DifficultyManager
    {
        get { return Instance._difficultyManager; }
        set
        {
            if (Instance._difficultyManager != null && value != null)
            {
                Debug.LogError("[InGameScene] The Difficulty Manager should be unique!");
            }

            Instance._difficultyManager = value;
        }
    }

	public static HexagonalGrid HexagonalGrid
    {
        get { return Instance._hexagonalGrid; }
        set
        {
            if (Instance._hexagonalGrid != null && value != null)
            {
                Debug.LogError("[InGameScene] The Hexalgonal grid should be unique!");
            }

            Instance._hexagonalGrid = value;
        }
    }
	
	public static TurnManager TurnManager
    {
        get { return Instance._turnManager; }
        set
        {
            if (Instance._turnManager != null && value != null)
            {
                Debug.LogError("[InGameScene] The Turn Manager should be unique!");
            }

            Instance._turnManager = value;
        }
    }
	
	 	/// <summary>
	 	/// Unlike the manager slots, this setter has no duplicate check. It replaces the whole
	 	/// list, even with null, and after a null assignment the getter returns null.
	 	/// </summary>
	 	public static List<DetourShootZone> DetourShootZoneList
    {
        // This returns the stored list itself, not a copy, so Add or Remove by any caller changes
        // what every other reader sees.
        get { return Instance._detourShootZoneList; }
        set { Instance._detourShootZoneList = value; }
    }
	
	 public static WaveManager WaveManagerInstance
    {
        get { return Instance._waveManagerInstance; }
        set
        {
            if (Instance._waveManagerInstance != null && value != null)
            {
                Debug.LogError("[InGameScene] The Wave Manager should be unique!");
            }

            Instance._waveManagerInstance = value;
        }
    }
	
	/// <summary>
	/// This slot holds one Hut; assigning a second non-null hut logs the error and then replaces
	/// the first.
	/// </summary>
	public static Hut Hut
    {
        get { return Instance._hut; }
        set
        {
            if (Instance._hut != null && value != null)
            {
                Debug.LogError("[InGameScene] The hut should be unique!");
            }

            Instance._hut = value;
        }
    }
	
	/// <summary>
	/// The three token managers that follow each have their own slot, so registering one never
	/// triggers the duplicate log of another.
	/// </summary>
	public static FoodTokenManager FoodTokenManager
    {
        get { return Instance._foodTokenManager; }
        set
        {
            if (Instance._foodTokenManager != null && value != null)
            {
                Debug.LogError("[InGameScene] The food token Manager should be unique!");
            }

            Instance._foodTokenManager = value;
        }
    }
	
	public static StoneCoinsTokenManager StoneCoinsTokenManager
    {
        get { return Instance._stoneCoinsManager; }
        set
        {
            if (Instance._stoneCoinsManager != null && value != null)
            {
                Debug.LogError("[InGameScene] The stone coins Manager should be unique!");
            }

            Instance._stoneCoinsManager = value;
        }
    }
	
	public static LongerPowerTokenManager LongerPowerTokenManager
    {
        get { return Instance._longerPowerTokenManager; }
        set
        {
            if (Instance._longerPowerTokenManager != null && value != null)
            {
                Debug.LogError("[InGameScene] The longer power token Manager should be unique!");
            }

            Instance._longerPowerTokenManager = value;
        }
    }
	
	public static TutoPopupsManager TutoPopupsManager
    {
        get { return Instance._tutoPopupsManager; }
        set
        {
            if (Instance._tutoPopupsManager != null && value != null)
            {
                Debug.LogError("[InGameScene] The longer power token Manager should be unique!");
            }

            Instance._tutoPopupsManager = value;
        }
    }
	
	 public static HUDInGameCardEffectManager HUDInGameCardEffectManager
    {
        get { return Instance._hUDInGameCardEffectManager; }
        set
        {
            if (Instance._hUDInGameCardEffectManager != null && value != null)
            {
                Debug.LogError("[InGameScene] The blablablablah Manager (double clic on me to know who) should be unique!");
            }

            Instance._hUDInGameCardEffectManager = value;
        }
    }
	
	public static CavemanTutorialLauncher CavemanTutorialLauncher
    {
        get { return Instance._cavemanTutorialLauncher; }
        set
        {
            if (Instance._cavemanTutorialLauncher != null && value != null)
            {
                Debug.LogError("[InGameScene] The blablablablah Manager (double clic on me to know which Manager) should be unique!");
            }

            Instance._cavemanTutorialLauncher = value;
        }
    }
	
	public static FeedbackArrowManager FeedbackArrowManager
    {
        get { return Instance._feedbackArrowManager; }
        set
        {
            if (Instance._feedbackArrowManager != null && value != null)
            {
                Debug.LogError("[InGameScene] The blablablablah Manager (double clic on me to know which Manager) should be unique!");
            }

            Instance._feedbackArrowManager = value;
        }
    }
	
	public static InGameLootManager InGameLootManager
    {
        get { return Instance._inGameLootManager; }
        set
        {
            if (Instance._inGameLootManager != null && value != null)
            {
                Debug.LogError("[InGameScene] The blablablablah Manager (double clic on me to know which Manager) should be unique!");
            }

            Instance._inGameLootManager = value;
        }
    }
	
	public static ConditionalTutoManager ConditionalTutoManager
    {
        get { return Instance._conditionalTutoManager; }
        set
        {
            if (Instance._conditionalTutoManager != null && value != null)
            {
                Debug.LogError("[InGameScene] The blablablablah Manager (double clic on me to know which Manager) should be unique!");
            }

            Instance._conditionalTutoManager = value;
        }
    }
	
	/// <summary>
	/// This follows the same rule as the other manager slots: if it is never assigned, the getter
	/// keeps returning null.
	/// </summary>
	public static DebugCavemanOptim DebugCavemanOptim
    {
        get { return Instance._debugCavemanOptim; }
        set
        {
            if (Instance._debugCavemanOptim != null && value != null)
            {
                Debug.LogError("[InGameScene] The blablablablah Manager (double clic on me to know who) should be unique!");
            }

            Instance._debugCavemanOptim = value;
        }
    }
}
