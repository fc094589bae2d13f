/*
 * Routes sign-in, achievement, leaderboard and system-screen requests to one platform provider
 * picked at construction. Each capability is exposed only when that provider implements the
 * matching interface. A single lazily created instance holds the provider and the result of its
 * initialization, and every guarded call returns an abort, false, zero or empty value until
 * Initialize's provider callback reports Success. After initialization or a successful sign-in,
 * achievements are read from the provider and reconciled with the per-player flags in
 * UserSettings, keyed by the names listed in the config. Leaderboard pages are requested first and
 * then read row by row through the paging getters.
 */
using System;
using Valbezo.Game;

namespace Valbezo
{
    public class UserGameCenter
	{
		/// <summary>
		/// The selected provider, or null when neither plugin is enabled; the six capability fields
		/// below are casts of it, so each is null when the provider lacks that interface.
		/// </summary>
		private IUserGameCenter _driver = null;
		private IUserAchievementsReader _achievementReader = null;
		private IUserAchievementWriter _achievementWriter = null;
		private IUserRankingReader _rankingReader = null;
		private IUserRankingWriter _rankingWriter = null;
		private IUserSystemUI _systemUI = null;
		private IUserSignIn _userSignIn = null;
		/// <summary>
		/// Set by Initialize even when no provider exists; achievement name lookups and
		/// synchronization read its Achievements array, so they need Initialize to have run first.
		/// </summary>
		private IUserGameCenterConfig _gameConfig = null;

		/// <summary>
		/// Starts at ErrorUnknown so every guarded method refuses work until the provider's
		/// initialization callback stores Success; a failed initialization leaves that failure here
		/// until Initialize runs again.
		/// </summary>
		private EUserGameCenterResult _driverInitializationReturnedValue = EUserGameCenterResult.ErrorUnknown;

		public UserGameCenter()
        {
            // Game Circle wins when both plugins are enabled; Google Play is chosen only when its
            // plugin is enabled and the build variable is also true.
            if (PlatformBridge.Instance.IsPluginEnabled("com.valbezo.gamecircle"))
            {
                ValbezoDebug.Log("[UserGameCenter] Game circle service enabled");
                this._driver = new UserGameCenterGameCircle();
            }
            else if (PlatformBridge.Instance.IsPluginEnabled("com.valbezo.googleplaygameservice") && BuildConfigVariables.Instance.GetVariableAsBool("valbezo.googleplaygameservice.gamecenter.available"))
            {
                ValbezoDebug.Log("[UserGameCenter] Google play service enabled");
                this._driver = new UserGameCenterGooglePlayServiceAndroid();
            }

            if (this._driver == null)
            {
                ValbezoDebug.Log("[UserGameCenter] No gameCenter found");
            }

            // With a null provider each as cast yields null, so every capability is reported as
            // absent rather than throwing.
            this._achievementReader = this._driver as IUserAchievementsReader;
            this._achievementWriter = this._driver as IUserAchievementWriter;
            this._rankingReader = this._driver as IUserRankingReader;
            this._rankingWriter = this._driver as IUserRankingWriter;
            this._systemUI = this._driver as IUserSystemUI;
            this._userSignIn = this._driver as IUserSignIn;
        }

		private static UserGameCenter _instance = null;

	    /// <summary>
	    /// Raised with the achievement index when UnlockAchievements finds the local flag missing
	    /// or false.
	    /// </summary>
	    public static event Action<int> onAchievementUnlocked;

		/// <summary>
		/// Created on first access and then reused, so the provider choice in the constructor
		/// happens once per run.
		/// </summary>
		public static UserGameCenter Instance {
			get {
				if(_instance == null) {
					_instance = new UserGameCenter();
				}

				return _instance;
			}
		}

		public bool IsInitialized()
		{
			return this._driverInitializationReturnedValue == EUserGameCenterResult.Success;
		}

		public void Initialize(IUserGameCenterConfig gameConfig, Action<EUserGameCenterResult> completionCallback)
		{
			this._gameConfig = gameConfig;

			// Without a provider the callback gets ErrorAborted and the stored result stays
			// ErrorUnknown, so later calls keep failing their guard.
			if (this._driver == null)
			{
				if (completionCallback != null)
				{
					completionCallback(EUserGameCenterResult.ErrorAborted);
				}
				return;
            }

            this._driver.Initialize(gameConfig, delegate (EUserGameCenterResult result)
            {
                // Stored first because IsSignedIn and ReadAchievements check this value; with
                // Success and a signed-in player the caller's callback waits until achievements
                // are read and synchronized, otherwise it receives the provider's result directly.
                this._driverInitializationReturnedValue = result;
                if (result == EUserGameCenterResult.Success && UserGameCenter.Instance.IsSignedIn())
                {
                    ValbezoDebug.Log("[UserGameCenter] Successfully signed-in. Reading/caching achievements (if supported/needed on this platform).");
                    this.ReadAchievements(completionCallback);
                }
                else if (completionCallback != null)
                {
                    completionCallback(result);
                }
            });
		}

		public bool IsSignedIn()
		{
			if (this._driverInitializationReturnedValue != EUserGameCenterResult.Success)
			{
				ValbezoDebug.LogError("[UserGameCenter]Driver not initialized: " + this._driverInitializationReturnedValue);
				return false;
			}
			
			return this._driver != null && this._driver.IsSignedIn();
		}

		public bool CanSignInOrOut()
		{
			return this._userSignIn != null;
		}

		public void SignIn(Action<EUserGameCenterResult> completionCallback)
		{
			if (this._driverInitializationReturnedValue != EUserGameCenterResult.Success)
			{
				ValbezoDebug.LogError("[UserGameCenter]Driver not initialized: " + this._driverInitializationReturnedValue);
				if (completionCallback != null)
				{
					completionCallback(EUserGameCenterResult.ErrorAborted);
				}
				return;
			}

			// A successful sign-in also triggers an achievement read so local flags match the
			// signed-in account before the caller is told; providers without sign-in report
			// ErrorFeatureNotSupported.
			if (this._userSignIn != null)
			{
				this._userSignIn.SignIn(delegate(EUserGameCenterResult result) {
					if (result == EUserGameCenterResult.Success)
					{
						this.ReadAchievements(completionCallback);
					}
					else if (completionCallback != null)
					{
						completionCallback(result);
					}
				});
			}
			else if (completionCallback != null)
			{
				completionCallback(EUserGameCenterResult.ErrorFeatureNotSupported);
			}
		}

		public void SignOut()
		{
			if (this._driverInitializationReturnedValue != EUserGameCenterResult.Success)
			{
				ValbezoDebug.LogError("[UserGameCenter]Driver not initialized: " + this._driverInitializationReturnedValue);
				return;
			}

			if(this._userSignIn != null) {
				this._userSignIn.SignOut();
			}
		}

		public string GetPlayerName ()
		{
			if (this._driverInitializationReturnedValue != EUserGameCenterResult.Success)
			{
				ValbezoDebug.LogError("[UserGameCenter]Driver not initialized: " + this._driverInitializationReturnedValue);
				return string.Empty;
			}
			
			if(this._userSignIn != null) {
				return this._userSignIn.GetPlayerName();
			}

			return string.Empty;
		}

		public bool HasExternalSystemUI(EUserGameCenterSytemUI type)
		{
			if (this._driverInitializationReturnedValue != EUserGameCenterResult.Success)
			{
				ValbezoDebug.LogError("[UserGameCenter]Driver not initialized: " + this._driverInitializationReturnedValue);
				return false;
			}

			return this._systemUI != null && this._systemUI.HasExternalSystemUI(type);
		}

		/// <summary>
		/// The Show methods forward straight to the system UI provider without the initialization
		/// guard; HasExternalSystemUI reports whether that provider exists and supports the
		/// requested screen.
		/// </summary>
		public void ShowGameCenterUI()
		{
			this._systemUI.ShowGameCenterUI();
		}

		public void ShowAchievementsUI()
		{
			this._systemUI.ShowAchievementsUI();
		}

		public void ShowAllLeaderboardsUI()
		{
			this._systemUI.ShowAllLeaderboardsUI();
		}

		public void ShowLeaderboardsUI(uint leaderboardId)
		{
			this._systemUI.ShowLeaderboardsUI(leaderboardId);
		}

		public void UnlockAchievements(int achievementId)
		{
			if (this._driverInitializationReturnedValue != EUserGameCenterResult.Success)
			{
				ValbezoDebug.LogError("[UserGameCenter]Driver not initialized: " + this._driverInitializationReturnedValue);
				return;
			}

			// The provider is told every time, even for achievements already flagged locally,
			// which is how SynchronizeAchievements re-sends locally unlocked ones.
			if (this._achievementWriter != null) {
				this._achievementWriter.UnlockAchievement(achievementId);
			}


          	bool isAchievementUnlockedOnDataStructure = false;
            string achievementName = this.GetAchievementName(achievementId);
            // The event fires and the flag is set only when the stored flag is missing or false,
            // so repeated unlocks notify listeners once; unlocking index 2 twice fires once,
            // because the second call finds the flag true.
            if (UserSettings.Instance.GetStoredValue(EEnvDict.Player, achievementName, out isAchievementUnlockedOnDataStructure) == false || isAchievementUnlockedOnDataStructure == false)
            {
				if (UserGameCenter.onAchievementUnlocked != null) UserGameCenter.onAchievementUnlocked(achievementId);
                UserSettings.Instance.SetStoredValue(EEnvDict.Player, achievementName, true);
            }
		}

		private EUserGameCenterResult ReadAchievements(Action<EUserGameCenterResult> completionCallback)
		{
			if (this._driverInitializationReturnedValue != EUserGameCenterResult.Success)
			{
				ValbezoDebug.LogError("[UserGameCenter]Driver not initialized: " + this._driverInitializationReturnedValue);
				if (completionCallback != null)
				{
					completionCallback(EUserGameCenterResult.ErrorAborted);
				}
				return EUserGameCenterResult.ErrorAborted;
			}

			if (this._achievementReader != null) {
                // Returns the provider's immediate result while the callback arrives later; on a
                // successful read the local flags are synchronized before the caller's callback
                // runs.
                return this._achievementReader.ReadAchievements(delegate(EUserGameCenterResult result)
                {
					ValbezoDebug.Log("[UserGameCenter] Achievements reading completed. Result="+result);
                    if (result == EUserGameCenterResult.Success)
                    {
                        this.SynchronizeAchievements();
                    }

                    if (completionCallback != null)
                    {
                        completionCallback(result);
                    }
                });
			} else {
				// Providers that cannot read achievements skip synchronization entirely and report
				// Success.
				if (completionCallback != null) {
					ValbezoDebug.Log("[UserGameCenter] Achievements reading not needed on this platform.");
					completionCallback(EUserGameCenterResult.Success);
				}
				return EUserGameCenterResult.Success;
			}
		}

		private void SynchronizeAchievements()
		{
			if (this._driverInitializationReturnedValue != EUserGameCenterResult.Success)
			{
				ValbezoDebug.LogError("[UserGameCenter]Driver not initialized: " + this._driverInitializationReturnedValue);
				return;
			}

			// The position in the config's Achievements array is the achievement index used by the
			// provider and by UnlockAchievements.
			int iAchievementId = 0;
            foreach(string item in this._gameConfig.Achievements)
            {
                bool isAchievementUnlockedOnDataStructure = false;
				bool isValueStored = UserSettings.Instance.GetStoredValue(EEnvDict.Player, item.ToString(), out isAchievementUnlockedOnDataStructure);
                if (isValueStored == false)
                {
					// Store it to be = false by default
					UserSettings.Instance.SetStoredValue(EEnvDict.Player, item.ToString(), false);
					isAchievementUnlockedOnDataStructure = false;
                }

                // Example with names a and b: if b is flagged true locally, index 1 is re-sent to
                // the provider; if b has no flag it is stored false, and if the provider reports
                // index 1 unlocked the flag becomes true without raising onAchievementUnlocked.
                if (isAchievementUnlockedOnDataStructure)
                {
					this.UnlockAchievements(iAchievementId);
                }
				else if (this.IsAchievementDriverUnlocked(iAchievementId))
				{
					UserSettings.Instance.SetStoredValue(EEnvDict.Player, item.ToString(), true);
				}
				iAchievementId++;
            }
		}

		private string GetAchievementName(int achievementId)
        {
            // Indexes at or past the end give an empty name; a negative index passes this check
            // and the array access throws IndexOutOfRangeException.
            if (achievementId < this._gameConfig.Achievements.Length)
            {
                return this._gameConfig.Achievements[achievementId];
            }
            return string.Empty;
        }

		private bool IsAchievementDriverUnlocked(int achievementId)
		{
			if (this._driverInitializationReturnedValue != EUserGameCenterResult.Success)
			{
				ValbezoDebug.LogError("[UserGameCenter]Driver not initialized: " + this._driverInitializationReturnedValue);
				return false;
			}

			if (this._achievementReader != null)
            {
                return this._achievementReader.IsAchievementUnlocked(achievementId);
             }
             return false;  
		}

		/// <summary>
		/// Answers from local flags only, without the initialization guard, so it reflects progress
		/// saved offline; a missing flag counts as locked.
		/// </summary>
		public bool IsAchievementUnlocked(int achievementId){
            bool value = false;
            string achievementName = this.GetAchievementName(achievementId);
            bool hasValue = UserSettings.Instance.GetStoredValue(EEnvDict.Player, achievementName, out value);
            if (hasValue == false)
            {
                return false;
            }
            return value;
		}

		public void SubmitRanking(uint leaderboardId, long score, Action<EUserGameCenterResult> completionCallback = null)
		{
			if (this._driverInitializationReturnedValue != EUserGameCenterResult.Success)
			{
				ValbezoDebug.LogError("[UserGameCenter]Driver not initialized: " + this._driverInitializationReturnedValue);
				if (completionCallback != null)
				{
					completionCallback(EUserGameCenterResult.ErrorAborted);
				}
				return;
			}

			if (this._rankingWriter != null)
			{
				// Always requests Max aggregation; without a ranking writer the caller gets
				// ErrorFeatureNotSupported instead.
				this._rankingWriter.SubmitRanking(leaderboardId, score, ERankingAggregation.Max, completionCallback);
			}
			else if (completionCallback != null)
			{
				completionCallback(EUserGameCenterResult.ErrorFeatureNotSupported);
			}
		}

		public EUserGameCenterResult ReadRankingPage(int iLeaderboardId, ERankingPopulationFilter eFilter, int iPageSize, int iPage, Action<EUserGameCenterResult> completionCallback)
		{
			if (this._driverInitializationReturnedValue != EUserGameCenterResult.Success)
			{
				ValbezoDebug.LogError("[UserGameCenter]Driver not initialized: " + this._driverInitializationReturnedValue);
				if (completionCallback != null)
				{
					completionCallback(EUserGameCenterResult.ErrorAborted);
				}
				return EUserGameCenterResult.ErrorAborted;
			}

			if (this._rankingReader != null)
			{
				// GetRankingAt, GetRankingPageSize and GetRankingTotalSize forward to this same
				// reader to read the requested page's results.
				return this._rankingReader.ReadRankingPage(iLeaderboardId, eFilter, iPageSize, iPage, completionCallback);
			}

			if (completionCallback != null)
			{
				completionCallback(EUserGameCenterResult.ErrorFeatureNotSupported);
			}
			return EUserGameCenterResult.ErrorFeatureNotSupported;
		}

		/// <summary>
		/// Skips the initialization guard and returns null when no ranking reader exists.
		/// </summary>
		public RankingRow? GetRankingAt(int i)
		{
			if (this._rankingReader != null)
			{
				return this._rankingReader.GetRankingAt(i);
			}

			return null;
		}

		public int GetRankingPageSize()
		{
			if (this._driverInitializationReturnedValue != EUserGameCenterResult.Success)
			{
				ValbezoDebug.LogError("[UserGameCenter]Driver not initialized: " + this._driverInitializationReturnedValue);
				return 0;
			}

			if (this._rankingReader != null)
			{
				return this._rankingReader.GetRankingPageSize();
			}
			return 0;
		}

		public uint GetRankingTotalSize()
		{
			if (this._driverInitializationReturnedValue != EUserGameCenterResult.Success)
			{
				ValbezoDebug.LogError("[UserGameCenter]Driver not initialized: " + this._driverInitializationReturnedValue);
				return 0;
			}

			if (this._rankingReader != null)
			{
				return this._rankingReader.GetRankingTotalSize();
			}
			return 0;
		}

		public bool HasFeature(EUserGameCenterSytemUI type)
		{
			if (this._driverInitializationReturnedValue != EUserGameCenterResult.Success)
			{
				ValbezoDebug.LogError("[UserGameCenter]Driver not initialized: " + this._driverInitializationReturnedValue);
				return false;
			}

			// Achievements and Leaderboards are judged by the writer interfaces, so a provider
			// that can only read them reports the feature as absent; GameCenter only needs a
			// provider.
			switch (type)
			{
			case EUserGameCenterSytemUI.Achievements: return this._achievementWriter != null;
			case EUserGameCenterSytemUI.GameCenter: return this._driver != null;
			case EUserGameCenterSytemUI.Leaderboards: return this._rankingWriter != null;
			default: return false;
			}
		}
	}
}
