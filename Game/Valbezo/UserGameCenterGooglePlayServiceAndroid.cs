/*
 * Bridges the game's generic game-centre interfaces to a Java Google Play Games plugin on Android,
 * forwarding each call through JNI to a singleton Java object. The constructor fetches that Java
 * object and creates a persistent manager GameObject, then registers itself as the manager's
 * static driver. Initialize must then supply a Google Play config, whose arrays turn the game's
 * numeric achievement and leaderboard ids into Google Play ids. Sign-in and score-submission
 * callbacks are parked on static fields of the manager instead of being run here. Off Android, the
 * Java object stays null and most calls quietly do nothing.
 */
using UnityEngine;

namespace Valbezo
{
    public partial class UserGameCenterGooglePlayServiceAndroid : IUserGameCenter,
                                                          IUserSignIn,
                                                          IUserSystemUI,
                                                          IUserAchievementWriter,
                                                          IUserRankingWriter
    {
        // Data
        private AndroidJavaObject _javaInstance = null;
        /// <summary>
        /// Host object for the manager component; it is only created on Android.
        /// </summary>
        private GameObject        _gameObject   = null;

        /// <summary>
        /// Holds the id correspondence arrays; while null, every id-based call takes its failure
        /// path.
        /// </summary>
        private IUserGameCenterGooglePlayConfig _config = null;

        // Public functions
        public UserGameCenterGooglePlayServiceAndroid()
        {
            // Only Android gets the JNI object; elsewhere _javaInstance stays null, which is what
            // every later null check depends on.
            if (Application.platform == RuntimePlatform.Android)
            {
                using (var pluginClass = new AndroidJavaClass("com.valbezo.googleplaygameservice.GooglePlayGameServicePlugin"))
                {
                    // The plugin exposes a static instance accessor, so every driver talks to the
                    // same Java singleton.
                    _javaInstance = pluginClass.CallStatic<AndroidJavaObject>("instance");
                }

                _gameObject = new GameObject("ValbezoGooglePlayServiceAndroidManager");
                _gameObject.AddComponent<ValbezoGooglePlayServiceAndroidManager>();

                // Keeps the manager alive across scene loads, so callbacks that arrive after a
                // scene change still have a receiver.
                GameObject.DontDestroyOnLoad(_gameObject);

                // A static slot, so the most recently constructed driver replaces any earlier one.
                ValbezoGooglePlayServiceAndroidManager._driver = this;
            }
            else
            {
                ValbezoDebug.LogError("[UserGameCenterGooglePlayServiceAndroid] Trying to use UserGameCenterGooglePlayServiceAndroid on a non-android platform");
            }
        }

        public void Initialize(IUserGameCenterConfig config, System.Action<EUserGameCenterResult> completionCallback)
        {

            if (Application.platform == RuntimePlatform.Android)
            {
                // The as cast gives null for any other config type, leaving _config null so later
                // id lookups fail even though Success is reported.
                _config = config as IUserGameCenterGooglePlayConfig;

                if (completionCallback != null)
                    completionCallback(EUserGameCenterResult.Success);
            }
            else
            {
                ValbezoDebug.LogError("[UserGameCenterGooglePlayServiceAndroid] Trying to use UserGameCenterGooglePlayServiceAndroid on a non-android platform");

                if (completionCallback != null)
                    completionCallback(EUserGameCenterResult.ErrorAborted);
            }
        }

        public bool IsSignedIn()
        {
            if (_javaInstance != null)
            {
                ValbezoDebug.Log("[UserGameCenterGooglePlay] JNI call isSignedIn");

                // Synchronous JNI round trip, made each time it is called with no caching.
                bool result = _javaInstance.Call<bool>("isSignedIn");

                return result;
            }

            return false;
        }

        public void SignIn(System.Action<EUserGameCenterResult> completionCallback)
        {
            // Stored before the null check and never invoked here; a second SignIn before
            // completion overwrites the first callback.
            ValbezoGooglePlayServiceAndroidManager._callbackOnSignIn = completionCallback;

            ValbezoDebug.Log("[UserGameCenterGooglePlayServiceAndroid] Calling Java SignIn method ...");

            if (_javaInstance != null)
            {
                ValbezoDebug.Log("[UserGameCenterGooglePlay] JNI call signIn");

                _javaInstance.Call("signIn");
            }
        }

        public void SignOut()
        {
            if (_javaInstance != null)
            {
                ValbezoDebug.Log("[UserGameCenterGooglePlay] JNI call signOut");

                _javaInstance.Call("signOut");
            }
        }

        public string GetPlayerName()
        {
            if (_javaInstance != null)
            {
                ValbezoDebug.Log("[UserGameCenterGooglePlay] JNI call getPlayerName");

                string result = _javaInstance.Call<string>("getPlayerName");

                return result;
            }

            // An empty string is also what non-Android builds get.
            return System.String.Empty;
        }

        public EUserGameCenterResult UnlockAchievement(int achievementId)
        {
            // The game's id indexes the correspondence array: with three entries, id 2 maps to the
            // third Google Play id, while id 3 falls through to ErrorUnknown.
            if ((_config != null) && (achievementId < _config.AchievementsGooglePlayCorrespondance.Length))
            {
                if (_javaInstance != null)
                {
                    ValbezoDebug.Log("[UserGameCenterGooglePlay] JNI call unlockAchievement");

                    _javaInstance.Call("unlockAchievement", _config.AchievementsGooglePlayCorrespondance[achievementId]);

                    // Success only means the request was handed to Java, not that the service
                    // confirmed the unlock.
                    return EUserGameCenterResult.Success;
                }
                else
                {
                    return EUserGameCenterResult.ErrorAborted;
                }
            }

            ValbezoDebug.LogError("[UserGameCenterGooglePlayServiceAndroid] Incorrect Achievements Id");
            return EUserGameCenterResult.ErrorUnknown;
        }

        public EUserGameCenterResult SubmitRanking(uint leaderboardId, long score, ERankingAggregation rankingAggregation, System.Action<EUserGameCenterResult> completionCallback)
        {
            // The id is uint, so only the upper bound needs checking.
            if ((_config != null) && (leaderboardId < _config.LeaderboardsGooglePlayCorrespondance.Length))
            {
                if (_javaInstance != null)
                {
                    ValbezoDebug.Log("[UserGameCenterGooglePlay] JNI call submitRanking");

                    // rankingAggregation not supported

                    ValbezoGooglePlayServiceAndroidManager._callbackOnSubmitRanking = completionCallback;

                    // The completion callback was parked on the manager just above, and the
                    // immediate Success only reflects that the call was dispatched.
                    _javaInstance.Call("submitRanking", _config.LeaderboardsGooglePlayCorrespondance[leaderboardId], score);

                    return EUserGameCenterResult.Success;
                }
                else
                {
                    // Without the Java object, the callback gets None while the caller gets
                    // ErrorAborted.
                    if (completionCallback != null)
                        completionCallback(EUserGameCenterResult.None);

                    return EUserGameCenterResult.ErrorAborted;
                }
            }

            // For an unknown id or a missing config, the callback receives ErrorAborted but the
            // return value is ErrorUnknown.
            ValbezoDebug.LogWarning("[UserGameCenterGooglePlayServiceAndroid] SubmitRanking: Invalid leaderboard ID");

            if (completionCallback != null)
                completionCallback(EUserGameCenterResult.ErrorAborted);

            return EUserGameCenterResult.ErrorUnknown;
        }

        public void ShowGameCenterUI()
        {
            // Only logs; no overall screen is opened on this platform.
            ValbezoDebug.LogWarning("[UserGameCenterGooglePlayServiceAndroid] ShowGameCenterUI not supported");
        }

        public void ShowAchievementsUI()
        {
            if (_javaInstance != null)
            {
                ValbezoDebug.Log("[UserGameCenterGooglePlay] JNI call showAchievementsUI");

                _javaInstance.Call("showAchievementsUI");
            }
        }

        public void ShowAllLeaderboardsUI()
        {
            if (_javaInstance != null)
            {
                ValbezoDebug.Log("[UserGameCenterGooglePlay] JNI call showAllLeaderboardsUI");

                _javaInstance.Call("showAllLeaderboardsUI");
            }
        }

        public void ShowLeaderboardsUI(uint leaderboardId)
        {
            if (_javaInstance != null)
            {
                // An invalid id or a missing config is skipped without any log.
                if ((_config != null) && (leaderboardId < _config.LeaderboardsGooglePlayCorrespondance.Length))
                {
                    ValbezoDebug.Log("[UserGameCenterGooglePlay] JNI call showLeaderboardsUI");

                    _javaInstance.Call("showLeaderboardsUI", _config.LeaderboardsGooglePlayCorrespondance[leaderboardId]);
                }
            }
        }

        public bool HasExternalSystemUI(EUserGameCenterSytemUI ui)
        {
            // This matches the screens that actually open above: Achievements and Leaderboards are
            // true, and every other value, including the general game-centre screen, is false.
            switch (ui)
            {
                case EUserGameCenterSytemUI.Achievements:
                case EUserGameCenterSytemUI.Leaderboards:
                    return true;
                default:
                    return false;
            }
        }
    }
}
