/*
 * Connects the game's achievement and leaderboard interfaces to Amazon GameCircle through a shared
 * GameCircleSingleton. Initialize stores a GameCircle-specific config and starts the singleton
 * only if it is not yet initialized. Every later call first checks IsInitialized and returns an
 * error, false or nothing when it is not. Game-side achievement and leaderboard ids are indexes
 * into the config's correspondence arrays, which hold the GameCircle ids actually sent. Score
 * submissions report their outcome through the completion callback by attaching one-shot handlers
 * to the client's static success and failure events.
 */
using UnityEngine;

using com.amazon.device.gamecircle.api;
using com.amazon.device.gamecircle.api.leaderboard;
using com.amazon.device.gamecircle.api.achievement;
using com.amazon.device.gamecircle.api.player;

namespace Valbezo
{
	public class UserGameCenterGameCircle : IUserGameCenter, IUserSystemUI, IUserAchievementWriter, IUserRankingWriter
	{
		private IUserGameCenterGameCircleConfig _config;

		#region IGameCenter
		public UserGameCenterGameCircle()
		{ }

		public void
		Initialize(IUserGameCenterConfig		config,
		           System.Action<EUserGameCenterResult> completionCallback)
		{
			// The cast yields null when config is another implementation; the error is logged but
			// initialization still goes on.
			_config = config as IUserGameCenterGameCircleConfig;

			if (_config == null)
			{
					ValbezoDebug.LogError("[UserGameCenterGameCircle] Invalid configuration.");
			}

			// When already initialized, the callback gets Success at once instead of waiting on
			// the singleton.
			if (GameCircleSingleton.Instance.IsInitialized == false)
			{
				GameCircleSingleton.Instance.Initialize(completionCallback);
			}
			else if (completionCallback != null)
			{
				completionCallback(EUserGameCenterResult.Success);
			}

		}

		public EUserGameCenterResult UnlockAchievement(int achievementId)
		{
			if(GameCircleSingleton.Instance.IsInitialized == false)
				return EUserGameCenterResult.ErrorUnknown;

			EUserGameCenterResult result 	= EUserGameCenterResult.Success;
			
			// Valid ids run from 0 to length minus one; with 3 entries, ids 0, 1 and 2 map and 3
			// falls to the error branch.
			int numesOfAchievements = _config.AchievementsGameCircleCorrespondance.Length;

			//if we find a valid achievmeentid
			if(achievementId >= 0 && achievementId < numesOfAchievements)
			{
				//unlock it!
				AGSAchievementsClient.UpdateAchievementProgress(_config.AchievementsGameCircleCorrespondance[achievementId], 100f);

				// Progress 100f is sent for the mapped id. Removing the handler before adding it
				// keeps it attached only once, however many unlocks are requested.
				AGSAchievementsClient.UpdateAchievementFailedEvent -= OnUpdateAchievementFailed;
				AGSAchievementsClient.UpdateAchievementFailedEvent += OnUpdateAchievementFailed;
			}
			else
			{
				result = EUserGameCenterResult.ErrorUnknown;

				ValbezoDebug.Log("[UserGameCenterGameCircle]Wrong AchievementID");
			}

			// Success here only means the update was sent; a later failure is only logged by
			// OnUpdateAchievementFailed.
			return result;
			
		}

		/// <summary>
		/// The returned value only tells whether the request could be issued; the final outcome
		/// arrives through completionCallback.
		/// </summary>
		public EUserGameCenterResult SubmitRanking(uint leaderboardId, long score, ERankingAggregation rankingAggregation, System.Action<EUserGameCenterResult> completionCallback)
		{
			if(GameCircleSingleton.Instance.IsInitialized == false)
				return EUserGameCenterResult.ErrorUnknown;

			EUserGameCenterResult result 	= EUserGameCenterResult.Success;
			
			int numesOfRankings = _config.LeaderboardsGameCircleCorrespondance.Length;
			
			if(leaderboardId >= 0 && leaderboardId < numesOfRankings)
			{
				AGSLeaderboardsClient.SubmitScore(_config.LeaderboardsGameCircleCorrespondance[ leaderboardId ], score);
				// Both delegates start as null so each lambda can refer to the other and detach
				// both once either event fires, making the pair one-shot.
				System.Action<string, string> onFailed = null;
				System.Action<string> onSucceeded = null;
				onFailed = delegate(string id, string error) {
					AGSLeaderboardsClient.SubmitScoreFailedEvent -= onFailed;
					AGSLeaderboardsClient.SubmitScoreSucceededEvent -= onSucceeded;
					ValbezoDebug.LogError("[UserGameCenterGameCircle]Could not submit score: " + error);
					if (completionCallback != null)
					{
						completionCallback(EUserGameCenterResult.ErrorUnknown);
					}
				};
				onSucceeded = delegate(string id) {
					AGSLeaderboardsClient.SubmitScoreFailedEvent -= onFailed;
					AGSLeaderboardsClient.SubmitScoreSucceededEvent -= onSucceeded;
					if (completionCallback != null)
					{
						completionCallback(EUserGameCenterResult.Success);
					}
				};
				AGSLeaderboardsClient.SubmitScoreFailedEvent += onFailed;
				AGSLeaderboardsClient.SubmitScoreSucceededEvent += onSucceeded;
			}
			else
			{
				// An out-of-range id invokes the callback synchronously with the same error that
				// is returned.
				ValbezoDebug.LogError("[UserGameCenterGameCircle] Incorrect Leaderboard Id");
				result = EUserGameCenterResult.ErrorUnknown;
				if (completionCallback != null)
				{
					completionCallback(result);
				}
			}
			
			return result;
			
		}

		private void OnUpdateAchievementFailed(string id, string error)
		{
			ValbezoDebug.LogError("[UserGameCenterGameCircle]Could not update achievement id " + id + " due to the following error: " + error);
		}

		public void ShowGameCenterUI()
		{
			ValbezoDebug.LogWarning("[UserGameCenterGameCircle] ShowGameCenterUI not supported yet");
		}
		#endregion
		
		#region IGameCenter
		public void ShowAchievementsUI()
		{
			if(GameCircleSingleton.Instance.IsInitialized == false)
				return;

			AGSAchievementsClient.ShowAchievementsOverlay();


		}

		public void ShowAllLeaderboardsUI()
		{
			if(GameCircleSingleton.Instance.IsInitialized == false)
				return;

			AGSLeaderboardsClient.ShowLeaderboardsOverlay();
		}


		/// <summary>
		/// The overlay opens without selecting a board; leaderboardId is not used.
		/// </summary>
		public void ShowLeaderboardsUI(uint leaderboardId)
		{
			ShowAllLeaderboardsUI();
		}

		/// <summary>
		/// Reports true only for achievements and leaderboards, and only after initialization.
		/// </summary>
		public bool HasExternalSystemUI(EUserGameCenterSytemUI ui)
		{
			if (GameCircleSingleton.Instance.IsInitialized == false)
				return false;

			switch (ui)
			{
				case EUserGameCenterSytemUI.Achievements:
				case EUserGameCenterSytemUI.Leaderboards:
				{
					return true;
				}
				default:
				{
					return false;
				}
			}

		}
		
		/// <summary>
		/// Signed-in status here is just the singleton's initialization flag.
		/// </summary>
		public bool IsSignedIn()
		{
			return GameCircleSingleton.Instance.IsInitialized;
		}
		#endregion
	}
}
