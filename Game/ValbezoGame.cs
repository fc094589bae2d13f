/*
 * Entry object of the game: the first instance becomes the singleton, runs Init from Awake and
 * survives scene loads, while duplicates destroy themselves. Init sets up first-launch saves,
 * notification registration, age-gated ads, the no-ads purchase, quality settings and the stored
 * music volume. OnEnable starts UserGameCenter initialization. shouldTriggerEvent raises
 * onInitializationDone and notifies the scene's Loader once both that callback and the game's own
 * flag have arrived. Each frame is forwarded to CavemenSingleton, and settings are synchronized on
 * quit.
 */
using UnityEngine;
using System;
using Valbezo;
using Valbezo.Game;

/*
	Warning:
		Here is the entry point of Cave Men
*/
public class ValbezoGame : MonoBehaviour
{
	private static ValbezoGame _instance = null;
	/// <summary>
	/// Stays true until Init finds the launched flag in storage; CanDisplayBubble reads it.
	/// </summary>
	private static bool _isFirstLaunch = true;
	
	/// <summary>
	/// Raised once by shouldTriggerEvent and then cleared, so handlers added afterwards are not
	/// called through it.
	/// </summary>
	public static event System.Action onInitializationDone;
	
	
	#region Awake/Update
	/// <summary>
	/// Public interface to the singleton.
	/// </summary>
	public static ValbezoGame Instance
	{
		get
		{
			// Only logs when missing; callers still receive null.
			if (_instance == null)
			{
				ValbezoDebug.LogError("[Game] ValbezoGame has not been created yet!");
			}
			return _instance;
		}
	}

	/// <summary>
	/// Is the singleton initialized?
	/// </summary>
	public static bool IsInitialized
	{
		get { return _instance != null; }
	}
	
	private bool isInitializedUserGameCenter = false;
	private bool isInitializedValbezoGame = false;
	

	/// <summary>
	/// Awake this instance to declare it exists.
	/// </summary>
	public void Awake ()
	{
		// Unity's bool conversion treats a destroyed instance as missing, so a replacement can
		// register.
		if (!_instance)
		{
			_instance = this;
		}
		else
		{
			ValbezoDebug.LogError("[HUD] ValbezoGame must be unique and activated!");
			Destroy(gameObject);
			return;
		}
		ValbezoDebug.Log ("[ValbezoGame] Awake ");
		Init();
	}
	#endregion
	
	#region Init
	/// <summary>
	/// Initializes the Valbezo Game.
	/// </summary>
	public bool Init()
	{
		ValbezoDebug.Log ("[ValbezoGame] start init ");
		
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
		bool hasLaunchedOnce;
		// On a first launch, the initial save is created and the flag is stored, so later launches
		// skip InitFirstSave.
		UserSettings.Instance.GetStoredValue(EEnvDict.E_PROTECTED, "CavemanAlreadyLaunched", out hasLaunchedOnce);
		_isFirstLaunch = !hasLaunchedOnce;
		
		if (_isFirstLaunch)
		{
			SaveInitializer.InitFirstSave();
			UserSettings.Instance.SetStoredValue(EEnvDict.E_PROTECTED, "CavemanAlreadyLaunched", true);
		}
		
		bool notificationActive = true;
        bool notificationActiveSaved = UserSettings.Instance.GetStoredValue(EEnvDict.E_PLATFORM_SPECIFIC, "AndroidNotification", out notificationActive);

		// Notifications default to on, and that default is stored when no setting exists.
		if (!notificationActiveSaved)
        {
            notificationActive = true;
            UserSettings.Instance.SetStoredValue(EEnvDict.E_PLATFORM_SPECIFIC, "AndroidNotification", notificationActive);
        }
		
		GoogleCloudMessaging.Instance.Register(notificationActive);

		CheckCOPPACriteria();
		CheckAds();
		
		DontDestroyOnLoad(gameObject);
		
		// Check if Video has been watched (If yes save coins reward)
		Ads.Instance.CheckRewardedCoinsOnAds(ERewardedAdsType.E_REWARDED_ADS_TYPE_OFFER_VIDEO, WatchVideo.CallbackToSaveCoins);
		
		InitQualityConfig();
		CheckMusicVolume();
		
		return true;
	}

	public static void CheckMusicVolume(){
		float vol = 0.0f;
		if(!UserSettings.Instance.GetStoredValue(EEnvDict.Options, "MusicVolume",out vol))
		{
			// A missing setting is stored as 0.5, so later reads of MusicVolume find a value.
			vol = 0.5f;
			UserSettings.Instance.SetStoredValue(EEnvDict.Options, "MusicVolume", vol);
		}

		// Applies the volume to an AudioSource on the UICamera under NavigationManager, when both
		// exist.
		UICamera nav = NavigationManager.Instance.gameObject.GetComponentInChildren<UICamera>();
		if (nav) {
			AudioSource music = nav.GetComponent<AudioSource>();
			if(music){
				music.volume = vol;
			}
		}
	}

	private void InitQualityConfig()
	{
		if (QualityConfigSystem.Instance.IsEnabled)
		{
			// Subscribed so every later config change reruns the same setup; it is also applied
			// once now.
			QualityConfigSystem.OnQualityConfigUpdated += OnUpdateQualityConfig;
			OnUpdateQualityConfig();
		}
	}

	public void OnUpdateQualityConfig()
	{
		// Config values are clamped to Unity quality levels 0 to 4.
		int newQualityLevel = Mathf.Clamp((int)QualityConfigSystem.Instance.CurrentConfig, 0, 4);
		ValbezoDebug.Log("[QualityConfig] Setting Unity quality settings to " + newQualityLevel);
		QualitySettings.SetQualityLevel(newQualityLevel);

		// If quality config is below the highest level and screen resolution higher than 720p
		if ((int)QualityConfigSystem.Instance.CurrentConfig < 4 && Screen.width > 1280 && Screen.height > 800)
		{
			float oldWidthHeightRatio = (float)Screen.width / (float)Screen.height;
			
			int fakeHeight = 720;
			if(Math.Abs(oldWidthHeightRatio - 16.0/9.0) < 0.1)
			{
				fakeHeight = 768;
			}
			else if(Math.Abs(oldWidthHeightRatio - 4.0/3.0) < 0.1)
			{
				fakeHeight = 720;
			}
			else if(Math.Abs(oldWidthHeightRatio - 8.0/5.0) < 0.1)
			{
				fakeHeight = 800;
			}
			else
			{
				fakeHeight = 720;
			}

			int fakeWidth = (int)(oldWidthHeightRatio * fakeHeight);

			ValbezoDebug.Log("[QualityConfig] Changing res from " + Screen.width + "x" + Screen.height + " to " + fakeWidth + "x" + fakeHeight);
			Screen.SetResolution(fakeWidth, fakeHeight, true);
		}
	}
	#endregion
	
	#region COPPA
	private void CheckCOPPACriteria()
	{
		// Ads are initialized only when the age criteria are met.
		if(TermsCOPPA.Instance.IsAgeCriteriaMet())
		{
			Debug.Log("[COPPA] User does meet age criteria to play the game.");
			Ads.Instance.InitAllAds();
		}
		else
		{
			Debug.Log("[COPPA] User does not meet age criteria.");
		}
	}
	#endregion
	
	#region Ads
	private void CheckAds()
	{
		ValbezoDebug.Log("[Ads]  checkAds");
		var noAdvertisementItem = Shop.Instance.GetGameItem("NoAdvertisementItem");

		// If the item is not owned yet, buying it later disables ads through the handler; a
		// missing item leaves ads as they are.
		if(noAdvertisementItem != null)
		{
			if(noAdvertisementItem.IsOwned)
			{
				Ads.DisableAds();
			}
			else
			{
				noAdvertisementItem.OwnedCountHasChanged += OnDisableAdsBought;
			}
		}
	}
	
	/// <summary>
	/// The counts are ignored; any owned-count change disables ads.
	/// </summary>
	private void OnDisableAdsBought(GameItem item, int oldCount, int n)
	{
		Ads.DisableAds();
	}
	#endregion

	
	#region Static properties

	// Allow modules to delay pop-ups on first launch. This is no strong guarantee, so careful...
	public static bool CanDisplayBubble
	{
		get 
		{ 
			// 30 * 60 is 1800 seconds, so during a first launch bubbles are allowed after half an
			// hour of real time.
			return !_isFirstLaunch ||  // After first launch, or after some time into first launch
				Time.realtimeSinceStartup > 30 * 60;
		}
	}
	#endregion
	
	
	#region Functions
		#region Low level

	private void shouldTriggerEvent()
	{
		// Both flags must be set; whichever call sets the second one fires the event.
		if(isInitializedValbezoGame && isInitializedUserGameCenter)
		{
			ValbezoDebug.Log("[ValbezoGame] Triggering onInitializationDone");
			// Check onInitializationDone events
			if(onInitializationDone != null) 
			{ 
				onInitializationDone();
				onInitializationDone = null;
			}

			// The Loader found in the loaded scenes, if any, is told that initialization is done.
			Loader loader = (Loader)FindObjectOfType(typeof(Loader));
			if(loader != null)
			{
				loader.ValbezoGameInitIsDone();
			}
		}
		else if(!isInitializedUserGameCenter)
		{
			ValbezoDebug.Log("[ValbezoGame] Still waiting for usergame center initialization done");
		}
		else if(!isInitializedValbezoGame)
		{
			ValbezoDebug.Log("[ValbezoGame] Still waiting for valbezoGame initialization done");
		}
	}
	
	/// <summary>
	/// Unity calls this after Awake, so Init has already run when UserGameCenter initialization
	/// starts.
	/// </summary>
	private void OnEnable()
	{
		// Give money if in dev mode
		giveMoneyOnStart();
		
		// Init UserGameCenter
		UserGameCenterCW.Instance.Initialize((EUserGameCenterResult res) =>
			{
				ValbezoDebug.Log ("[ValbezoGame] UserGameCenter initialization done");
				isInitializedUserGameCenter = true;
				shouldTriggerEvent();
			});
		
		// No other call to ValbezoGame, so consider it as initialized right now.
		isInitializedValbezoGame = true;
		shouldTriggerEvent();
		
		ValbezoDebug.Log ("[ValbezoGame] End of initialization ");
	}
	
	// Give money in Dev mode (Debug)
	private void giveMoneyOnStart()
	{
		// Coins are given only when the debug build variable is present and parses as an int, and
		// only once, tracked by a protected flag.
		if(BuildConfigVariables.Instance != null && BuildConfigVariables.Instance.ContainsVariable("com.valbezo.game.debug.moneyOnStart"))
		{
			int numberOfCoins = 100;
			bool isNumber = int.TryParse(BuildConfigVariables.Instance["com.valbezo.game.debug.moneyOnStart"], out numberOfCoins);
			if(!isNumber)
			{
				ValbezoDebug.Log("[Shop] Can't parse value of \"com.valbezo.game.debug.moneyOnStart\" build config variable, can't give money");
				return;
			}

			bool alreadyHadFreeCoins;
			// Counts as already given only when the flag is stored and true.
			alreadyHadFreeCoins = UserSettings.Instance.GetStoredValue(EEnvDict.E_PROTECTED, "alreadyHadFreeFirstTimeCoins", out alreadyHadFreeCoins) && alreadyHadFreeCoins;

			if(Shop.Instance != null && !alreadyHadFreeCoins)
			{
				Shop.Instance.GetGameItem(Shop.Instance.MoneyName).Give(numberOfCoins);
				UserSettings.Instance.SetStoredValue(EEnvDict.E_PROTECTED, "alreadyHadFreeFirstTimeCoins", true);
			}
			else if(Shop.Instance == null)
			{
				ValbezoDebug.Log("[Shop] No shop Instance, can't give money.");
			}
			else
			{
				ValbezoDebug.Log("[Shop] Has already got free coins.");
			}
		}
		else
		{
			ValbezoDebug.LogWarning("[Shop]There is no \"com.valbezo.game.debug.moneyOnStart\" in the BuildConfigVariables. Not giving any money.");
		}
	}

		#endregion
	#endregion
	
	#region Update
	private void Update()
	{
		// CavemenSingleton gets its per-frame update from here.
		CavemenSingleton.Instance.Update();
	}
	#endregion
	
	#region OnQuit
	private void OnApplicationQuit()
	{
		ValbezoDebug.Log("[Save] Auto save on quit");
		// Synchronize is called so stored settings are written before the app quits.
		UserSettings.Instance.Synchronize();
	}
	#endregion

	
	#region static Getters
	public static bool IsInGame()
	{
		return CavemenSingleton.MenuFlow.InGame;
	}
	#endregion
}
