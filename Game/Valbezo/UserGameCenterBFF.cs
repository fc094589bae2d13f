/*
 * Supplies the game-center layer with this game's achievement and leaderboard identifiers and
 * reports each unlocked achievement to analytics. The singleton subscribes to the shared unlock
 * event when it is built, and Initialize then passes it in as the configuration. Unlock and query
 * calls forward the enum value as its integer.
 */
using System.Collections.Generic;

namespace Valbezo
{
    internal class UserGameCenterBFF : IUserGameCenterConfig, IUserGameCenteriOSConfig
    {
        private readonly string[] _achievementsiOSCorrespondance = new string[12]
        {
            "Achievement_01",
            "Achievement_02",
            "Achievement_03",
            "Achievement_04",
            "Achievement_05",
            "Achievement_06",
            "Achievement_07",
            "Achievement_08",
            "Achievement_09",
            "Achievement_10",
            "Achievement_11",
            "Achievement_12"
        };

        private readonly string[] _leaderboardiOSCorrespondance = new string[3]
        {
            "Leaderboard_TotalScore_Rookie",
            "Leaderboard_TotalScore_Elite",
            "Leaderboard_SurvivalScore"
        };

        /// <summary>
        /// The names are read from the enum on every access, so each read returns a new array.
        /// </summary>
        public string[] Achievements { get { return System.Enum.GetNames(typeof(EAchievementsBFF)); } }

        public string[] AchievementsiOSCorrespondance { get { return _achievementsiOSCorrespondance; } }
        public string[] LeaderboardsiOSCorrespondance { get { return _leaderboardiOSCorrespondance; } }

        private static UserGameCenterBFF _instance = null;

        public static UserGameCenterBFF Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new UserGameCenterBFF();
                }
                return _instance;
            }
        }

        public UserGameCenterBFF()
        {
            // Every instance that is built adds its own handler to the static event.
            UserGameCenter.onAchievementUnlocked += OnAchievementUnlocked;
        }

        ~UserGameCenterBFF()
        {
            UserGameCenter.onAchievementUnlocked -= OnAchievementUnlocked;
        }

        public void Initialize()
        {
            UserGameCenter.Instance.Initialize(
                this,
                (result) =>
                {
                    UnityEngine.Debug.Log("UserGameCenterBFF: initialize completed with result=" + result);
                });
        }

        public void UnlockAchievements(EAchievementsBFF achievementId)
        {
            UserGameCenter.Instance.UnlockAchievements((int)achievementId);
        }

        public bool IsAchievementUnlocked(EAchievementsBFF achievementId)
        {
            return UserGameCenter.Instance.IsAchievementUnlocked((int)achievementId);
        }

        private void OnAchievementUnlocked(int achievementId)
        {
            //analytics
            Dictionary<string, string> dicoStat = new Dictionary<string, string>();
            string playingMissionValue = "";

            if (ValbezoGame.IsInGame())
            {
                // Looks up the current level among the map entries; a level missing from the list
                // gives -1, which is reported as mission 0.
                var index = System.Array.FindIndex(global::StaticGameData.mapInfos, mapInfo => (mapInfo.mapName.Equals(LoadingSceneManager.CurrentLevelName)));

                // Mission numbers are one-based, so index 0 is sent as 1.
                playingMissionValue = (index + 1).ToString();
            }
            else
            {
                playingMissionValue = "Menu";
            }

            dicoStat.Add("PlayingMission", playingMissionValue);
            // Sent alongside the mission being played so that the player's progress at unlock time
            // is recorded.
            dicoStat.Add("CurrentMission", ScoreManager.CurrentMissionNumber().ToString());
            dicoStat.Add("XPLevel", ScoreManager.GetCurrentLevel().ToString());

            // Event names are one-based too: achievement id 0 is logged as achievement1Complete.
            Analytics.instance.LogEvent("achievement" + (achievementId + 1).ToString() + "Complete", dicoStat);
        }
    }
}
