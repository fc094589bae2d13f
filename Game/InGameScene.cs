/*
 * Keeps one object per game session that holds references to that session's managers. Sessions sit
 * in a static table under sequential ids and stay alive while callers hold accessors to them.
 * GetInGameSceneAccessor hands out an accessor to the latest session, starting a new one when none
 * exists or the latest has begun exiting. Dismissing the last accessor of a session removes it
 * from the table. Pause state and the pause, resume and exit events are static and shared by every
 * session. WillExitInGameScene marks the current session as exiting, so later accessor requests
 * land on a fresh one.
 */
using UnityEngine;
using System.Collections.Generic;
using Valbezo;

/// <summary>
/// Une sorte de SceneManager+Singleton permetant de gérer les unloading/loading de la scene de jeu
/// </summary>
public class InGameScene
{
	#region Variables et accesseurs
	/// <summary>
	/// Parameterless callback type used by the static pause, resume and exit events below.
	/// </summary>
	public delegate void func();

    // Variable permettant de savoir combien d'accesseurs sont dispos de la scene.
    // Si plus aucun accesseur sont disponible, la scene de jeu part à la poubelle.
    private int _numberOfAccessors = 0;

	/// <summary>
	/// Handle given to callers. It holds only the session id and looks the session up again on each
	/// access, so it keeps pointing at its own session even after a newer one becomes current.
	/// </summary>
	public class InGameSceneAccessor
	{
		private int _id = -1;
		
		public InGameSceneAccessor(int id)
		{
			_id = id;
		}
		
		public int Id 
		{
			get { return _id; }
		}
		
		/// <summary>
		/// Throws from the dictionary indexer once the session has been removed, that is, after all
		/// its accessors were dismissed.
		/// </summary>
		public InGameScene InGameSceneInstance
		{
			get { return InGameScene.GetInstance(_id); }
		}
		
		/// <summary>
		/// Each call decrements the session's count, so an accessor should be dismissed once; a
		/// second call would release a reference still held by another accessor.
		/// </summary>
		public void DismissAccessor()
		{
			InGameScene.AccessorIsDismissed(_id);
		}
	}
	
	/// <summary>
	/// Set by WillExitInGameScene and never cleared in this class, so an exiting session is never
	/// handed out again by GetInGameSceneAccessor.
	/// </summary>
	private bool _exitingInGameScene = false;
	/// <summary>
	/// True only while StartExitInGameSceneEvent handlers run, so an accessor requested from inside
	/// a handler already gets a new session.
	/// </summary>
	private bool _firingStartExitInGameSceneEvent = false;
	
	// -------------------------------------
	// C#8 : Singleton Sequential Scene ID
    private static int _lastAccessorId = -1;
	/// <summary>
	/// Sessions by id. An older, exiting session stays here alongside the current one until its
	/// last accessor is dismissed.
	/// </summary>
	private static Dictionary<int, InGameScene> _instances = new Dictionary<int, InGameScene>();
	
	/// <summary>
	/// The session under the highest id handed out, or null if none was created yet or that session
	/// was already removed.
	/// </summary>
	private static InGameScene CurrentSceneInstance {
		get {
			if(_instances.ContainsKey(_lastAccessorId))
			{
				return _instances[_lastAccessorId];
			}
			return null;
		}
	}
	
	/// <summary>
	/// Example: the first call finds no id -1, so it creates session 0 and returns an accessor with
	/// a count of 1. A second call in a later frame reuses session 0, raising the count to 2. After
	/// WillExitInGameScene, the next call creates session 1, and session 0 lives on until its two
	/// accessors are dismissed.
	/// </summary>
	public static InGameSceneAccessor GetInGameSceneAccessor()
	{
		if(_instances.ContainsKey(_lastAccessorId))
		{
			InGameScene scene = _instances[_lastAccessorId];
			if(scene._firingStartExitInGameSceneEvent || scene._exitingInGameScene || _willExitInGameSceneFrame == Time.frameCount)
			{
				CreateNewInGameScene();
			}
		}
		else
		{
			CreateNewInGameScene();
		}
		
		// After the branches above, the session under _lastAccessorId exists, so
		// CurrentSceneInstance is not null here.
		CurrentSceneInstance._numberOfAccessors++;
		return new InGameSceneAccessor(_lastAccessorId);
	}	
	
	/// <summary>
	/// Decrements the count of the session with this id and drops it from the table once the count
	/// reaches zero or below. An unknown id only logs an error.
	/// </summary>
	public static void AccessorIsDismissed(int id)
	{
		if(_instances.ContainsKey(id))
		{
			InGameScene scene = _instances[id];
			scene._numberOfAccessors--;
			if(scene._numberOfAccessors <= 0)
			{
				_instances.Remove(id);
				Debug.Log("[InGameScene] Destroying InGameScene with id " + id);
			}
		}
		else
		{
			Debug.LogError("[InGameScene] Accessor is dismissed, but its scene does not exist!");
		}
	}

	/// <summary>
	/// Ids grow by one and are never reused, so an accessor to a removed session cannot reach a
	/// later one.
	/// </summary>
	private static void CreateNewInGameScene()
	{
		_lastAccessorId++;
		InGameScene instance = new InGameScene();
		_instances.Add(_lastAccessorId, instance);
		Debug.Log("[InGameScene] Creating new InGameScene with id " + _lastAccessorId);
	}
	
	/// <summary>
	/// The id must still be in the table; otherwise the indexer throws KeyNotFoundException.
	/// </summary>
	public static InGameScene GetInstance(int id)
	{
		return _instances[id];
	}

	// -------------------------------------
	// C#8 : PAUSE
	
	private static bool _paused = false;
	public static event func StartExitInGameSceneEvent;
	public static event func PauseEvent;
	public static event func ResumeEvent;
	
	/// <summary>
	/// The flag is static and survives session changes. Reads return false and writes are ignored
	/// while no current session exists.
	/// </summary>
	public static bool Paused {
		get { return CurrentSceneInstance != null && _paused; }
		set { 
			if(CurrentSceneInstance != null)
			{
				if(value)
				{
					Pause();
				}
				else
				{
					Resume();
				}
			}
		}
	}
	
	/// <summary>
	/// Acts only on a change from running to paused, so repeated calls fire PauseEvent once.
	/// Listeners run before InGameStageHelper.Pause. Unlike the Paused setter, this does not check
	/// for a current session.
	/// </summary>
	public static void Pause() {
		if(!_paused)
		{
			_paused = true;
			if(PauseEvent != null) PauseEvent();
			InGameStageHelper.Pause();
		}
	}
	
	/// <summary>
	/// Mirror of Pause: it fires ResumeEvent and then calls InGameStageHelper.Resume, only when the
	/// game is currently paused.
	/// </summary>
	public static void Resume() {
		if(_paused)
		{
			_paused = false;
			
			if(ResumeEvent != null) ResumeEvent();
			InGameStageHelper.Resume();
		}
	}
	
	// -------------------------------------
	// C#8 : SCENE
	
    public static bool IsInGame
    {
		// False both when there is no current session and when the current one is exiting;
		// IsExitingInGame covers the second case.
		get { return CurrentSceneInstance != null && CurrentSceneInstance._exitingInGameScene == false; }
    }
	
    public static bool IsExitingInGame
    {
		get { return CurrentSceneInstance != null && CurrentSceneInstance._exitingInGameScene == true; }
    }
	
	public static void HasExitedInGameScene() 
	{
		Debug.Log("[Scene] Has exit In-Game!");
	}	
	
	private static int _willExitInGameSceneFrame = 0;
	/// <summary>
	/// Requires a current session, since CurrentSceneInstance is dereferenced without a null check.
	/// The order is: pause, mark the session exiting, record the frame, notify listeners, start the
	/// stage exit, then clear the firing flag.
	/// </summary>
	public static void WillExitInGameScene() 
	{
		Debug.Log("[Scene] Exiting In-Game!");
		
        Pause();	
		
		CurrentSceneInstance._firingStartExitInGameSceneEvent = true;
		CurrentSceneInstance._exitingInGameScene = true;
		_willExitInGameSceneFrame = Time.frameCount;
		if(StartExitInGameSceneEvent != null)
		{
			StartExitInGameSceneEvent();
		}
		InGameStageHelper.StartExit();
		CurrentSceneInstance._firingStartExitInGameSceneEvent = false;
	}
	
	// -------------------------------------
	// C#8 : Singleton: Shared instances
	
	// DetourShootZone
	private List<DetourShootZone> _detourShootZoneList = new List<DetourShootZone>();
	public List<DetourShootZone> DetourShootZoneList 
	{
		get { return _detourShootZoneList; }
		set { _detourShootZoneList = value; }
	}
	
	// ScoreManager
	private ScoreManager _scoreManagerInstance = null;
	public ScoreManager ScoreManagerInstance 
	{
		get { return _scoreManagerInstance; }
		set { 
			// Only a non-null value replacing a non-null one is reported, so clearing with null is
			// silent. Most setters below report any overwrite of an existing reference, including
			// clearing it. The new value is stored either way.
			if(_scoreManagerInstance != null && value != null)
			{
				Debug.LogError("[InGameScene] The Score Manager should be unique!");
			}
			_scoreManagerInstance = value;
		}
	}
	
	// AudioManager
	private AudioManager _audioManagerInstance = null;
	public AudioManager AudioManagerInstance 
	{
		get { return _audioManagerInstance; }
		set { 
			if(_audioManagerInstance != null)
			{
				Debug.LogError("[InGameScene] The Audio Manager should be unique!");
			} 
			_audioManagerInstance = value;
		}
	}
	
	// TargetsHelper
	private TargetsHelper _targetsHelperInstance = null;
	public TargetsHelper TargetsHelperInstance 
	{
		get { return _targetsHelperInstance; }
		set { 
			if(_targetsHelperInstance != null)
			{
				Debug.LogError("[InGameScene] The Audio Manager should be unique!");
			} 
			_targetsHelperInstance = value;
		}
	}
	
	// FXManager
	private FXManager _fxManagerInstance = null;
	public FXManager FXManagerInstance {
		get { return _fxManagerInstance; }
		set { 
			if(_fxManagerInstance != null)
			{
				Debug.LogError("[InGameScene] The FX Manager should be unique!");
			}
			_fxManagerInstance = value;
		}
	}
	
	// CrateManager
	private CrateManager _crateManagerInstance = null;
	public CrateManager CrateManagerInstance {
		get { return _crateManagerInstance; }
		set { 
			if(_crateManagerInstance != null)
			{
				Debug.LogError("[InGameScene] The Crate Manager should be unique!");
			} 
			_crateManagerInstance = value;
		}
	}

	// AirSupportManager
	private AirSupportManager _airSupportManagerInstance = null;
	public AirSupportManager AirSupportManagerInstance {
		get { return _airSupportManagerInstance; }
		set { 
			if(_airSupportManagerInstance != null)
			{
				Debug.LogError("[InGameScene] The Air Support Manager should be unique!");
			} 
			_airSupportManagerInstance = value;
		}
	}
	
	// NoShootFeedback
	private NoShootFeedback _noShootFeedbackInstance = null;
	public NoShootFeedback NoShootFeedbackInstance {
		get { return _noShootFeedbackInstance; }
		set { 
			if(_noShootFeedbackInstance != null)
			{
				Debug.LogError("[InGameScene] The No Shoot Feedback should be unique!");
			} 
			_noShootFeedbackInstance = value;
		}
	}
	
	// CoverFeedback
	public CoverFeedbackManager _coverFeedbackManagerInstance = null;
	public CoverFeedbackManager CoverFeedbackManagerInstance {
		get { return _coverFeedbackManagerInstance; }
		set { 
			if(_coverFeedbackManagerInstance != null)
			{
				Debug.LogError("[InGameScene] The Cover Feedback Manager should be unique!");
			} 
			_coverFeedbackManagerInstance = value;
		}
	}
	
	// Bunker
	private Bunker _bunkerInstance = null;
	public Bunker BunkerInstance 
	{
		get { return _bunkerInstance; }
		set { 
			if(_bunkerInstance != null)
			{
				Debug.LogError("[InGameScene] The Bunker should be unique!");
			}
			_bunkerInstance = value;
		}
	}
	
	// WaveManager
	private WaveManager _waveManagerInstance = null;
	public WaveManager WaveManagerInstance 
	{
		get { return _waveManagerInstance; }
		set { 
			// Same rule as the score manager: assigning null clears it without an error.
			if(_waveManagerInstance != null && value != null) 
			{
				Debug.LogError("[InGameScene] The Wave Manager should be unique!");
			}
			_waveManagerInstance = value; 
		}
	}
	
	// Number of places awaken
	private int _nbShootZoneAndSpawnPointAwakenButNotStarted = 0;
	/// <summary>
	/// Plain counter; this class only stores it, and any increments or decrements happen in
	/// callers.
	/// </summary>
	public int NbDestinationZoneAndSpawnPointAwakenButNotStarted
	{
		get { return _nbShootZoneAndSpawnPointAwakenButNotStarted; }
		set { _nbShootZoneAndSpawnPointAwakenButNotStarted = value; }
	}
	
	//C# Weapon
	private Dictionary<AbstractWeapon.EWeapon,AbstractWeapon> _abstractWeaponDictionary = new Dictionary<AbstractWeapon.EWeapon, AbstractWeapon>();
	/// <summary>
	/// Read-only property, but it returns the live dictionary, so callers add and remove weapons in
	/// place.
	/// </summary>
	public Dictionary<AbstractWeapon.EWeapon,AbstractWeapon> AbstractWeaponDictionary
	{
		get { return _abstractWeaponDictionary; }
	}
	
	// InGameInputController
	private InGameInputController _inGameInputControllerInstance = null;
	public InGameInputController InGameInputControllerInstance {
		get { return _inGameInputControllerInstance; }
		set {
			if(_inGameInputControllerInstance != null)
			{
				Debug.LogError("[InGameScene] The InGameInputController should be unique!");
			}
			_inGameInputControllerInstance = value;
		}
	}
	
	// CameraController
	private CameraController _cameraControllerInstance = null;
	public CameraController CameraControllerInstance {
		get { return _cameraControllerInstance; }
		set { 
			if(_cameraControllerInstance != null)
			{
				Debug.LogError("[InGameScene] The CameraController should be unique!");
			} 
			_cameraControllerInstance = value;
		}
	}
	
	// RescueTeam
	private RescueTeam _rescueTeamInstance = null;
	public RescueTeam RescueTeamInstance {
		get { return _rescueTeamInstance; }
		set { 
			if(_rescueTeamInstance != null)
			{
				Debug.LogError("[InGameScene] The RescueTeam should be unique!");
			} 
			_rescueTeamInstance = value;
		}
	}
	
	// MainLight
	private MainLight _mainLightInstance = null;
	public MainLight MainLightInstance {
		get { return _mainLightInstance; }
		set { 
			if(_mainLightInstance != null)
			{
				Debug.LogError("[InGameScene] The MainLight should be unique!");
			}
			_mainLightInstance = value;
		}
	}
	
	private Dictionary<RangeData.ERange, RangeFeedback> _ranges = new Dictionary<RangeData.ERange, RangeFeedback>();
	/// <summary>
	/// Logs an error and returns null for an unregistered range, so callers must handle null.
	/// </summary>
	public RangeFeedback GetRange(RangeData.ERange eRange)
	{
		if(_ranges.ContainsKey(eRange) == false)
		{
			Debug.LogError("RangeFeedback " + eRange + " is not registered! Did you forget to add a \"RangeFeedback\" to the Bunker?"); 
			return null;
		}
		return _ranges[eRange];
	}
	
	/// <summary>
	/// A duplicate key is reported, but the new feedback still replaces the old one.
	/// </summary>
	public void RegisterRange(RangeData.ERange eRange, RangeFeedback rangefeedback)
	{
		if(_ranges.ContainsKey(eRange) == true)
		{
			Debug.LogError("Multiple RangesFeedbacks with the same semantic " + eRange); 
		}
		_ranges[eRange] = rangefeedback;
	}
	
	// TutoManager
	private TutoManager _tutoManagerInstance = null;
	public TutoManager TutoManagerInstance {
		get { return _tutoManagerInstance; }
		// Unlike most managers here, reassignment is never reported.
		set { _tutoManagerInstance = value; }
	}
	
	private TutoInstantiator _tutoInstantiatorInstance = null;
	public TutoInstantiator TutoInstantiatorInstance {
		get { return _tutoInstantiatorInstance; }
		set { 
			if(_tutoInstantiatorInstance != null)
			{
				Debug.LogError("[InGameScene] The TutoManager should be unique!");
			} 
			_tutoInstantiatorInstance = value;
		}
	}
	
	// HudIGBFFControl
	private HUDInGameBFFControl _hudInGameInstance = null;
	public HUDInGameBFFControl HudInGameInstance {
		get { return _hudInGameInstance; }
		set { 
			if(_hudInGameInstance != null)
			{
				Debug.LogError("[InGameScene] The HudInGame Instance should be unique!");
			} 
			_hudInGameInstance = value;
		}
	}
	
	// MenuFlow
	private CavemenMenuFlow _cavemenMenuFlowInstance = null;
	public CavemenMenuFlow CavemenMenuFlowInstance {
		get { return _cavemenMenuFlowInstance; }
		set { 
			if(_cavemenMenuFlowInstance != null)
			{
				Debug.LogError("[InGameScene] The MenuYeti Instance should be unique!");
			} 
			_cavemenMenuFlowInstance = value;
		}
	}
	
	//LevelLoader
	private LevelLoader _levelLoaderInstance = null;
	public LevelLoader LevelLoaderInstance {
		get { return _levelLoaderInstance; }
		set { 
			if(_levelLoaderInstance != null)
			{
				Debug.LogError("[InGameScene] The LevelLoader Instance should be unique!");
			} 
			_levelLoaderInstance = value;
		}
	}
	#endregion
	
	#region Un singleton protégé
	/// <summary>
	/// Private, so sessions are only created through CreateNewInGameScene and reached through
	/// accessors.
	/// </summary>
	private InGameScene()
    {
    }
	#endregion
}
