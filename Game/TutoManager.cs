/*
 * Base class for tutorial scripts that run inside the in-game scene. It registers itself as the
 * scene's tutorial manager and, unless overridden, reports the mission as scripted, unlosable and
 * a tutorial. It gives subclasses a pause-aware timer, a popup helper and one narrative text on
 * screen at a time. Static properties read and write tutorial completion flags in UserSettings,
 * and every Should property is gated by a build-config switch that turns tutorials off. Subclasses
 * hook in through ExtraStart and ExtraUpdate, called from Start and Update.
 */
using UnityEngine;
using System;
using Valbezo.Game;

public abstract class TutoManager : MonoBehaviour
{
    [Serializable]
    protected class NarrativeTextInfo
    {
        public string locId;
        /// <summary>
        /// Chooses whether displayDuration is passed to the timed DisplayWithText overload.
        /// </summary>
        public bool duration;
        public float displayDuration;
    }
    
    [SerializeField]
    private NarrativeText _narrativeTextPrefab;
    private NarrativeText _localNarrativeText;

    /// <summary>
    /// Static and shared; dismissed and cleared in OnDestroy, after which Instance returns null.
    /// </summary>
    private static InGameScene.InGameSceneAccessor _accessor = null;

    void OnDestroy()
    {
        if (_registeredOnExitScene)
        {
            OnStartExitInGameScene();
        }

        _accessor.DismissAccessor();
        _accessor = null;
    }

	virtual public bool MissionIsNotLoosable
    { 
        get
        {
            return true;
        }
    }

	virtual public bool MissionIsScripted
    { 
        get
        {
            return true;
        }
    }

	virtual public bool MissionIsATuto
    { 
        get
        {
            return true;
        }
    }

    static public bool TutoDeactivated
    { 
        get
        {
            // True only if the variable exists and equals "true" ignoring case; any other value
            // leaves tutorials on.
            return (BuildConfigVariables.Instance.ContainsVariable("com.valbezo.game.debug.DeactivateTuto") && 
                    BuildConfigVariables.Instance.GetVariable("com.valbezo.game.debug.DeactivateTuto").ToLower().CompareTo("true") == 0);
        }
    }

    static public bool ShouldLaunchTutoMission1
    { 
        get 
        {
            bool b;
            // Stored inverted as a completion flag: true while hasFinishTuto1 is missing or false;
            // setting the property to false stores hasFinishTuto1 = true, so the getter then
            // returns false.
            return !TutoDeactivated &&
                   (!UserSettings.Instance.GetStoredValue(EEnvDict.E_GLOBAL, "hasFinishTuto1", out b) || 
                    !b);
        }

        protected set
        {
            UserSettings.Instance.SetStoredValue(EEnvDict.E_GLOBAL, "hasFinishTuto1", !value);
        }
    }

	static public bool ShouldLaunchTutoMission2
    { 
        get 
        {
            bool b;
            // Same inverted storage as ShouldLaunchTutoMission1, using hasFinishTuto2.
            return !TutoDeactivated &&
                   (!UserSettings.Instance.GetStoredValue(EEnvDict.E_GLOBAL, "hasFinishTuto2", out b) || 
                    !b);
        }

        protected set
        {
            UserSettings.Instance.SetStoredValue(EEnvDict.E_GLOBAL, "hasFinishTuto2", !value);
        }
    }

    static public bool ShouldDisplayTutoMap
    { 
        get 
        {
            bool b;
            // Read-only here; nothing in this class writes hasFinishTuto3.
            return !TutoDeactivated &&
                   (!UserSettings.Instance.GetStoredValue(EEnvDict.E_GLOBAL, "hasFinishTuto3", out b) || 
                    !b);
        }
    }

    static public bool ShouldDisplayTutoUpgrade
    { 
        get 
        {
            bool b;
            // Only outside a game; it shares hasFinishTutoUpgrade with
            // ShouldDisplayTutoDoWhateverYouWant and differs only in HasUpgradedRifle, so at most
            // one of the two is true.
            return !ValbezoGame.IsInGame() &&
                   !TutoDeactivated &&
                   (!UserSettings.Instance.GetStoredValue(EEnvDict.E_GLOBAL, "hasFinishTutoUpgrade", out b) || 
                    !b) && !HasUpgradedRifle;
        }
        set
        {
            UserSettings.Instance.SetStoredValue(EEnvDict.E_GLOBAL, "hasFinishTutoUpgrade", !value);
        }
    }

    static public bool ShouldDisplayTutoDoWhateverYouWant
    {
        get
        {
            bool b;
            return !ValbezoGame.IsInGame() &&
                   !TutoDeactivated &&
                   (!UserSettings.Instance.GetStoredValue(EEnvDict.E_GLOBAL, "hasFinishTutoUpgrade", out b) || 
                    !b) && HasUpgradedRifle;
        }
    }

    static public bool HasUpgradedRifle
    {
        get
        {
			// Ownership of the shop item named by the first entry of weaponInfoByWeaponType[2].
			return Valbezo.Shop.Instance.GetGameItem( AbstractWeapon.weaponInfoByWeaponType[2][0].name).IsOwned;
        }
    }

	[HideInInspector]
	public bool shouldHideNarrativeAtPause = true;

    static public TutoManager Instance
    {
        get
        {
            return (_accessor == null) ? null : _accessor.InGameSceneInstance.TutoManagerInstance;
        }
    }
	
	void Awake()
	{
		_accessor = InGameScene.GetInGameSceneAccessor();
		_accessor.InGameSceneInstance.TutoManagerInstance = this;

        // The counter is touched only while the WaveManager is missing or its scene is not ready;
        // Start applies the matching decrement under the same test.
        if (CavemenSingleton.WaveManagerInstance == null || !CavemenSingleton.WaveManagerInstance.SceneIsReady)
        {
            ++WaveManager.NbDestinationZoneAndSpawnPointAwakenButNotStarted;
        }

        InGameScene.PauseEvent += OnPause;
        InGameScene.ResumeEvent += OnResume;
        InGameScene.StartExitInGameSceneEvent += OnStartExitInGameScene;
        _registeredOnExitScene = true;
	}
	
	// Use this for initialization
	void Start()
	{
        ExtraStart();

        if (CavemenSingleton.WaveManagerInstance == null || !CavemenSingleton.WaveManagerInstance.SceneIsReady)
        {
            --WaveManager.NbDestinationZoneAndSpawnPointAwakenButNotStarted;
        }
    }

    /// <summary>
    /// Single timer state shared by Wait and Update; a new Wait replaces any pending wait and its
    /// callback.
    /// </summary>
    bool _waiting = false;
    float _waitingTimeAccu = 0.0f;
    float _waitingTime = 0.0f;
    Action _waitingCallback = null;
    protected void Wait(float time, Action waitingCallback)
    {
        _waiting = true;
        _waitingTimeAccu = 0.0f;
        _waitingTime = time;
        _waitingCallback = waitingCallback;
    }

    protected void StopWaiting()
    {
        _waiting = false;
        _waitingTimeAccu = 0.0f;
    }

    Action _popupDismissedCallback = null;

    /// <summary>
    /// With a null popup the callback runs at once so the tutorial flow still advances; otherwise
    /// it is kept until PopupHasDisapeared.
    /// </summary>
    protected void DisplayPopup(AbstractValbezoPopup popup, Action popupDismissedCallback)
    {
        if (popup != null)
        {
            _popupDismissedCallback = popupDismissedCallback;
            NotificationsManager.AskForPopup(popup, HUDInGameBFFControl.Instance.HUDRoot.transform);
        }
        else
        {
            Debug.LogWarning("[TutoManager] Null Popup!");
            if (popupDismissedCallback != null)
            {
                popupDismissedCallback();
            }
        }
    }

    bool _wasDisplayingNarrative = false;
    
    protected void DisplayNarrativeText(NarrativeTextInfo info, string debugLogMessage)
    {
        if (info != null)
        {
            // Only one narrative text exists at a time: an earlier one is destroyed before the new
            // instance is created.
            if (_wasDisplayingNarrative && _localNarrativeText != null)
            {
                Destroy(_localNarrativeText.gameObject);
                _localNarrativeText = null;
            }

            _wasDisplayingNarrative = true;
            _localNarrativeText = Instantiate(_narrativeTextPrefab) as NarrativeText;

            if (info.duration)
            {
                _localNarrativeText.DisplayWithText(info.locId, info.displayDuration);
            }
            else
            {
                _localNarrativeText.DisplayWithText(info.locId);
            }
        }
        else
        {
            Debug.LogWarning("[TutoManager] No narrative text!");
        }
    }
    
    void Update()
    {
        if (_waiting && !InGameScene.Paused)
        {
            // Time accumulates only while the scene is not paused, e.g. Wait(2, cb) fires after
            // two seconds of unpaused play; the flag is cleared before the callback, so the
            // callback may start another Wait.
            _waitingTimeAccu += Time.deltaTime;
            if (_waitingTimeAccu >= _waitingTime)
            {
                _waiting = false;
                _waitingTimeAccu = 0.0f;
                _waitingCallback();
            }
        }

        // Runs every frame, paused or not, after the timer step.
        ExtraUpdate();
    }

    protected void HideNarrativeText()
    {
        if (_localNarrativeText != null)
        {
            Destroy(_localNarrativeText.gameObject);
        }

        _wasDisplayingNarrative = false;
        _localNarrativeText = null;
    }

    protected virtual void ExtraUpdate()
    {
    }
	
    void OnPause()
    {
        // Hides the current narrative on pause and redisplays it on resume while
        // shouldHideNarrativeAtPause is set.
        if (shouldHideNarrativeAtPause && _wasDisplayingNarrative)
        {
            _localNarrativeText.Hide();
        }
    }

    void OnResume()
    {
        if (shouldHideNarrativeAtPause && _wasDisplayingNarrative)
        {
            _localNarrativeText.DisplayText();
        }
    }

    bool _registeredOnExitScene = false;
    /// <summary>
    /// Detaches the three handlers added in Awake; OnDestroy calls it too if the exit event never
    /// fired.
    /// </summary>
    void OnStartExitInGameScene()
    {
        InGameScene.PauseEvent -= OnPause;
        InGameScene.ResumeEvent -= OnResume;
        InGameScene.StartExitInGameSceneEvent -= OnStartExitInGameScene;
        _registeredOnExitScene = false;
    }

	virtual protected void ExtraStart()
	{
		
	}

    public void PopupHasDisapeared()
    {
        if (_popupDismissedCallback != null)
        {
            // Cleared before invoking, so the callback can open another popup and set a new
            // callback without it being overwritten.
            Action popupDismissAction = _popupDismissedCallback;
            _popupDismissedCallback = null;
            popupDismissAction();
        }
    }

    public virtual void ResultScreenAction()
    {
        // Default result-screen action; subclasses can override it.
        LoadingSceneManager.StartLoadingLevel("MainMenu");
    }
}
