/*
 * Configures the game-center layer for this game on iOS, Amazon GameCircle and Google Play, using
 * one set of achievement and leaderboard identifiers for all three. A lazily created singleton
 * subscribes to the shared unlock event. Initialize registers the singleton as the configuration
 * and forwards the result to an optional callback. Unlock and query calls pass the enum value as
 * its integer.
 */
namespace Valbezo
{
    internal class UserGameCenterCW : IUserGameCenterConfig, IUserGameCenteriOSConfig, IUserGameCenterGameCircleConfig, IUserGameCenterGooglePlayConfig
    {
        private readonly string[] _achievementsiOSCorrespondance = new string[12]
        {
            "Achievement_01_COLLECT_FIRST_CARD",
            "Achievement_02_BEAT_CAVEMEN_PIERCING",
            "Achievement_03_KILL_WITH_GLOBAL",
            "Achievement_04_COLLECT_CARDS",
            "Achievement_05_COLLECT_COINS",
            "Achievement_06_KILL_MAMMOTH",
            "Achievement_07_KILL_LEGENDARY",
            "Achievement_08_PLAY_XGAMES",
            "Achievement_09_KILL_EACH_TYPE",
            "Achievement_10_KILL_SABERTOTTH",
            "Achievement_11_PROTECT_HUT",
            "Achievement_12_KILL_TREX"
        };

        private readonly string[] _leaderboardiOSCorrespondance = new string[3]
        {
            "Leaderboard_Survival_Easy",
            "Leaderboard_Survival_Medium",
            "Leaderboard_Survival_Hard"
        };

        /// <summary>
        /// The achievement names come from the enum on every read.
        /// </summary>
        public string[] Achievements { get { return System.Enum.GetNames(typeof(EAchievementsCW)); } }

        public string[] AchievementsiOSCorrespondance { get { return _achievementsiOSCorrespondance; } }
        public string[] LeaderboardsiOSCorrespondance { get { return _leaderboardiOSCorrespondance; } }
        /// <summary>
        /// GameCircle and Google Play return the same arrays as iOS, so changing an identifier here
        /// changes it for all three services.
        /// </summary>
        public string[] AchievementsGameCircleCorrespondance { get { return _achievementsiOSCorrespondance; } }
        public string[] LeaderboardsGameCircleCorrespondance { get { return _leaderboardiOSCorrespondance; } }
        public string[] AchievementsGooglePlayCorrespondance { get { return _achievementsiOSCorrespondance; } }
        public string[] LeaderboardsGooglePlayCorrespondance { get { return _leaderboardiOSCorrespondance; } }

        private static UserGameCenterCW _instance = null;

        /// <summary>
        /// Built on first access; every later read returns the same object.
        /// </summary>
        public static UserGameCenterCW Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new UserGameCenterCW();
                }
                return _instance;
            }
        }

        public UserGameCenterCW()
        {
            UserGameCenter.onAchievementUnlocked += OnAchievementUnlocked;
        }

        ~UserGameCenterCW()
        {
            UserGameCenter.onAchievementUnlocked -= OnAchievementUnlocked;
        }

        public void Initialize(System.Action<EUserGameCenterResult> completionCallback)
        {
            UserGameCenter.Instance.Initialize(
                this,
                (result) =>
                {
                    UnityEngine.Debug.Log("[UserGameCenterCW] Initialize completed with result=" + result);
                    // The callback is optional; the result is logged either way.
                    if (completionCallback != null)
                    {
                        completionCallback(result);
                    }
                });
        }

        public void UnlockAchievements(EAchievementsCW achievementId)
        {
            UnityEngine.Debug.Log("[UserGameCenterCW] Unlock achievement " + achievementId.ToString());
            // Logs the enum name, then forwards only its integer value.
            UserGameCenter.Instance.UnlockAchievements((int)achievementId);
        }

        public bool IsAchievementUnlocked(EAchievementsCW achievementId)
        {
            return UserGameCenter.Instance.IsAchievementUnlocked((int)achievementId);
        }

        private void OnAchievementUnlocked(int achievementId)
        {
        }
    }
}
