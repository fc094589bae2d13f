using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using UnityEngine;

/// <summary>
/// This class manage the current level loaded depending in mission manager selection.
/// </summary>
public class LevelManager : MonoBehaviour
{
    // Serialize data
    [SerializeField]
    private float _timeToAppear = 1.0f;
    [SerializeField]
    private MissionData[] _missionData = new MissionData[_numberOfDifficulty];
    
    [SerializeField]
    private int _scoreToUnlockMedium = 800;
    [SerializeField]
    private int _scoreToUnlockHard = 1000;

    // Need to know when game objects are created
    public event System.Action OnLevelLoaded;

    // Private attribute
    private List<GameObject> _levelGameObjects;
    private GameObject _levelGroundSelected; // The ground of the current level
    private bool _appearPath;
    private float _currentTimeToAppear;
    private System.Action _callBackAppear;
    private float _aimedFPS = 30.0f;
    private float _maxTimeToWaitFPS = 3.0f; // Seconds to wait before exit
    [SerializeField]
    private UIPanel _loadingPanel;
    [SerializeField]
    private GameObject _HUDInGamePrefab;
    private UIPanel _HUDInGame;
    [SerializeField]
    private UIPanel _pauseScreen;
    [SerializeField]
    private UIPanel _continueScreen;
    [SerializeField]
    private UIPanel _resultScreen;

    public UIPanel HUDInGame { get { return _HUDInGame; } }
    public UIPanel ResultScreen { get { return _resultScreen; } }

    [SerializeField]
    private GameObject _powerPrefab;
    [SerializeField]
    private GameObject _turnManagerPrefab;
    [SerializeField]
    private GameObject _playerObject;

    private GameObject _levelSelected;

    private LoadingState _currentLoadingState;
    private float _waitFPSTimer;
    public static string MissionPath = "Missions/";

    /// <summary>
    /// Gets the number of difficulty the game has.
    /// </summary>
    private static int _numberOfDifficulty = System.Enum.GetNames(typeof(MissionManager.EMissionDifficulty)).Length;

    /// <summary>
    /// Gets the score required to unlock medium mode.
    /// </summary>
    /// <value>The score required to unlock the medium mode..</value>
    public int ScoreToUnlockMedium { get { return _scoreToUnlockMedium; } }

    /// <summary>
    /// Gets the score required to unlock hard mode.
    /// </summary>
    /// <value>The score required to unlock the hard mode.</value>
    public int ScoreToUnlockHard { get { return _scoreToUnlockHard; } }

    /// <summary>
    /// Check if the missions are available.
    /// </summary>
    public void CheckMissionAvailability()
    {
        int easyHighScore   = ScoreManager.HighScore(WaveManager.EDifficulty.E_DIFFICULTY_EASY);
        int normalHighScore = ScoreManager.HighScore(WaveManager.EDifficulty.E_DIFFICULTY_NORMAL);
        int hardHighScore   = ScoreManager.HighScore(WaveManager.EDifficulty.E_DIFFICULTY_HARD);

        bool normalUnlocked;
        Valbezo.Game.UserSettings.Instance.GetStoredValue(Valbezo.Game.EEnvDict.Player, WaveManager.EDifficulty.E_DIFFICULTY_NORMAL + "Unlock", out normalUnlocked);
        bool hardUnlocked;
        Valbezo.Game.UserSettings.Instance.GetStoredValue(Valbezo.Game.EEnvDict.Player, WaveManager.EDifficulty.E_DIFFICULTY_HARD + "Unlock", out hardUnlocked);

        normalUnlocked = normalUnlocked || (easyHighScore >= _scoreToUnlockMedium);
        hardUnlocked = hardUnlocked || (normalHighScore >= _scoreToUnlockHard);

        Valbezo.Game.UserSettings.Instance.SetStoredValue(Valbezo.Game.EEnvDict.Player, WaveManager.EDifficulty.E_DIFFICULTY_NORMAL + "Unlock", normalUnlocked);
        Valbezo.Game.UserSettings.Instance.SetStoredValue(Valbezo.Game.EEnvDict.Player, WaveManager.EDifficulty.E_DIFFICULTY_HARD + "Unlock", hardUnlocked);
    }

    private void Awake()
    {
        CheckTablesIntegrity();
        CavemenSingleton.LevelManager = this;
    }

    private void OnDestroy()
    {
        CavemenSingleton.LevelManager = null;
    }

    /// <summary>
    /// fps and appear level
    /// </summary>
    private void Update()
    {
        switch (_currentLoadingState)
        {
            case LoadingState.AppearPath:
                UpdateAppearPath();
                break;
            case LoadingState.WaitFPS:
                UpdateWaitFPS();
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Gradually display the path.
    /// </summary>
    private void UpdateAppearPath()
    {
        DisplayPath(Time.deltaTime / _timeToAppear);

        _currentTimeToAppear += Time.deltaTime;
        if (_currentTimeToAppear > _timeToAppear)
        {
            _currentLoadingState = LoadingState.WaitFPS;
            _waitFPSTimer = 0.0f;
            _currentTimeToAppear = 0.0f;
            if (_callBackAppear != null)
                _callBackAppear();
        }
    }

    /// <summary>
    /// Check that the framerate is at a good level
    /// </summary>
    private void UpdateWaitFPS()
    {
        float deltaTimeTotal = Time.deltaTime;
        _waitFPSTimer += deltaTimeTotal;

        float fpsComputed = ComputeFPS(deltaTimeTotal);

        if (_waitFPSTimer >= _maxTimeToWaitFPS || fpsComputed > _aimedFPS)
        {
            _currentLoadingState = LoadingState.Idle;
            DisplayEndLoading();
        }
    }

    private float ComputeFPS(float deltaTime)
    {
        return 1 / deltaTime;
    }
	
	/// <summary>
    /// Retrieve the selected mission depending in mission manager selection
    /// </summary>
    /// <returns></returns>
    public MissionData GetSelectedMissionData()
    {
        int levelIndex = (int)GetSelectedDifficulty();
        return _missionData[levelIndex];
    }

    /// <summary>
    /// Check if there is no inconsistancy in level tables (added level etc..).
    /// </summary>
    private void CheckTablesIntegrity()
    {
        if (_missionData.Length != _numberOfDifficulty)
            Debug.LogError("[Mission] MissionManager: level table size has been changed !");
    }

    /// <summary>
    /// retrieve the last selected level (used in LobbySelecMission).
    /// </summary>
    /// <returns></returns>
    public MissionManager.EMissionDifficulty GetSelectedDifficulty()
    {
        MissionManager.EMissionDifficulty missionDifficulty = MissionManager.EMissionDifficulty.E_EASY; // default level if there is a pb

		string retrieveSelectedLevel = string.Empty;
		Valbezo.Game.UserSettings.Instance.GetStoredValue(Valbezo.Game.EEnvDict.Player, "SelectedLevel", out retrieveSelectedLevel);
		if (retrieveSelectedLevel != string.Empty)
		{
			retrieveSelectedLevel = "E_" + retrieveSelectedLevel.ToUpper(); // trick to match with enum declaration
			missionDifficulty = (MissionManager.EMissionDifficulty)System.Enum.Parse(typeof(MissionManager.EMissionDifficulty), retrieveSelectedLevel);
		}

        return missionDifficulty;
    }

    private WaveManager.EDifficulty GetEDifficulty(MissionManager.EMissionDifficulty missionDifficulty)
    {
        int missionDifficultyAsInt = (int)missionDifficulty;
       return (WaveManager.EDifficulty)missionDifficultyAsInt;
    }

    /// <summary>
    /// Load the level selected
    /// </summary>
    public void LoadSelectedLevel(System.Action endLoadingCallback)
    {
        _currentLoadingState = LoadingState.ObjectsCreation;

        MissionManager.EMissionDifficulty difficulty = GetSelectedDifficulty();
        List<GameObject> gameObjectsInstaciated = new List<GameObject>();

        // Hack: reset hp.
        CavemenSingleton.Hut.hitPointProperties.hitPoint = CavemenSingleton.Hut.hitPointProperties.maxHitPoint;

        MissionData missionData = GetSelectedMissionData();
        _levelGroundSelected = missionData.LevelGround;

        int levelSelected = UnityEngine.Random.Range(0, missionData.LevelPrefab.Count);
        GameObject levelGo = missionData.LevelPrefab[levelSelected];

        _levelGameObjects = new List<GameObject>();

        // List that are needed for the rail test in wavemanager
        gameObjectsInstaciated.Add(_powerPrefab);
        gameObjectsInstaciated.Add(_playerObject);
        gameObjectsInstaciated.Add(_turnManagerPrefab);
        gameObjectsInstaciated.Add(missionData.CameraZoneSettings);

        // Support loadings
        _levelSelected = InstantiateGameObjects(ref _levelGameObjects, new List<GameObject>() { levelGo }, null)[0];

        // Instantiate GO and launch callback when finished
        InstantiateGameObjects(ref _levelGameObjects, gameObjectsInstaciated, endLoadingCallback);

        // Hack : this function need to be called when all components are created
        CavemenSingleton.MissionManager.LoadMissions();

        CavemenSingleton.WaveManagerInstance.CurrentDifficulty = GetEDifficulty(difficulty);
    }

    /// <summary>
    /// Tell to all component that loading is finished.
    /// </summary>
    private void DisplayEndLoading()
    {
        NavigationManager.SetActiveState(_loadingPanel.transform, false);

        _HUDInGame = NGUITools.AddChild(_pauseScreen.transform.parent.gameObject, _HUDInGamePrefab).GetComponent<UIPanel>();
        ViewPortManagement.ChangeManualHeightInGame();

        // HACK to give continue screen ref to HUD for backbuton handling
        _HUDInGame.GetComponentInChildren<HUDInGameController>().ContinueScreen = _continueScreen;

        // HACK to give pause screen ref to HUD for backbuton handling
        _HUDInGame.GetComponentInChildren<HUDInGameController>().PauseScreen = _pauseScreen;

        // HACK to give result screen ref to HUD for backbuton handling
        _HUDInGame.GetComponentInChildren<HUDInGameController>().ResultScreen = _resultScreen;

        if (GetSelectedDifficulty() == MissionManager.EMissionDifficulty.E_TUTORIAL)
        {
            CavemenSingleton.CavemanTutorialLauncher.StartCavemanTutorial();
        }
        else
        {
            // Need to know when game objects are created
            if (OnLevelLoaded != null)
                OnLevelLoaded();
        }
    }

    /// <summary>
    /// Unload the current level.
    /// </summary>
    public void UnloadCurrentLevel(System.Action callback)
    {
        // Remove unique use cards
        List<LootItem> usedLoots = CavemenSingleton.DeckManager.CardUsed;
        CavemenSingleton.PlayerCardManager.RemoveUniqueUseCardsInList(usedLoots);

        CavemenSingleton.CameraControllerInstance.MoveBaseCameraToHut(_levelGroundSelected);
        DestroyGameObjects(_levelGameObjects, callback);
        Destroy(_HUDInGame.gameObject);

        CavemenSingleton.AudioManagerInstance.RetrieveAllSources();

        // Save as soon as possible a potential update of the unique use cards
        Valbezo.Game.UserSettings.Instance.Save();
    }

    /// <summary>
    /// Destroy all the GO given in param and previously instanciate.
    /// </summary>
    /// <param name="objectsToDestroy"></param>
    /// <param name="callback"></param>
    private void DestroyGameObjects(List<GameObject> objectsToDestroy, System.Action callback)
    {
        foreach (GameObject go in objectsToDestroy)
        {
            // Some objects may already be destroyed at unload
            if (go != null)
                Destroy(go);
        }

        if (callback != null)
            callback();
    }

    /// <summary>
    /// Instantiate all the given GO and put them in the instanciatedObject list.
    /// <param name="instanciatedObject"> list that contain the instanciated objects </param>
    /// <param name="objectsToInstanciate"> object to put in the scene</param>
    /// </summary>
    private List<GameObject> InstantiateGameObjects(ref List<GameObject> instanciatedObject, List<GameObject> objectsToInstanciate, System.Action callback)
    {
        List<GameObject> instanciatedObjectThisTime = new List<GameObject>();
        foreach (GameObject go in objectsToInstanciate)
        {
            if (go != null)
            {
                GameObject instance = Instantiate(go) as GameObject;
                instanciatedObject.Add(instance);
                instanciatedObjectThisTime.Add(instance);
            }
        }

        if (callback != null)
            callback();

        return instanciatedObjectThisTime;
    }

    /// <summary>
    /// Make the path appear.
    /// </summary>
    /// <param name="callback"></param>
    public void MakePropsAppear(System.Action callback)
    {
        _currentLoadingState = LoadingState.AppearPath;

        // Set alpha to 0 on all path element
        foreach (Material material in _levelSelected.GetComponentInChildren<MeshRenderer>().materials)
        {
            Color color = material.GetColor("_MainColor");
            color.a = 0;
            material.SetColor("_MainColor", color);
        }

        _callBackAppear = callback;
    }

    /// <summary>
    /// Make the path desappear.
    /// </summary>
    /// <param name="callback">The callback to call when path disapear.</param>
    public void MakePropsDisappear(System.Action callback)
    {
        // No path disapear for this version.
        callback();
    }

    /// <summary>
    /// Display the path by revealing the material alpha
    /// </summary>
    private void DisplayPath(float delta)
    {
        // Set alpha on all path element
        foreach (Material material in _levelSelected.GetComponentInChildren<MeshRenderer>().materials)
        {
            Color color = material.GetColor("_MainColor");
            color.a += delta;
            material.SetColor("_MainColor", color);
        }
    }

    /// <summary>
    /// Deserializes an object of specified type from an XML resource.
    /// </summary>
    /// <param name="type">Type of the serialized object</param>
    /// <param name="path">Resource path</param>
    /// <param name="rootName">Name of the XML root node</param>
    /// <returns>Deserialized object</returns>
    public object DeserializeObject(string path, System.Type type, string rootName)
    {
        XmlRootAttribute rootAttribue = new XmlRootAttribute();
        rootAttribue.ElementName = rootName;
        rootAttribue.IsNullable = true;
        XmlSerializer serializer = new XmlSerializer(type, rootAttribue);

        TextAsset inputFile = Resources.Load(path) as TextAsset;
        MemoryStream fileStream = new MemoryStream(inputFile.bytes);

        object obj = serializer.Deserialize(fileStream);
        fileStream.Close();

        return obj;
    }

    /// <summary>
    /// Retrieve the current level prefab
    /// </summary>
    /// <returns></returns>
    public GameObject GetLevelPrefab()
    {
        return _levelSelected;
    }

    /// <summary>
    /// Store datas to create the behaviors depending in mission.
    /// </summary>
    [System.Serializable]
    public class MissionData
    {
        /// <summary>
        /// Ground of the level
        /// </summary>
        public GameObject LevelGround;

        /// <summary>
        /// Level prefabs of this mission, one of them is picked at random.
        /// </summary>
        public List<GameObject> LevelPrefab;

        /// <summary>
        /// Define the light and the camera on screen appearance for the current mission.
        /// </summary>
        public GameObject CameraZoneSettings;
    }

    /// <summary>
    /// Defines the State of the level loading.
    /// </summary>
    private enum LoadingState
    {
        Idle,
        ObjectsCreation,
        AppearPath,
        WaitFPS,
    }
}
