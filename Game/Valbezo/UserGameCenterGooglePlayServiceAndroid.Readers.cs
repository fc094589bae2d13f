/*
 * The reading half of the Google Play driver: UserGameCenter takes it as its ranking reader and its
 * achievements reader (the casts of the driver in its constructor). Both reads go through the same
 * Java plugin and need a signed-in player: while the plugin reports nobody signed in, a read fails
 * at once with ErrorNotConnected and gives no row. The plugin offers no query of its own for a page
 * of scores (its leaderboards show in its own screen, showLeaderboardsUI), so a signed-in read of a
 * page answers ErrorFeatureNotSupported; nor does it report unlocks back, so a signed-in read of the
 * achievements succeeds with none unlocked on the service's side, and UserGameCenter then sends the
 * ones unlocked locally again.
 */
using System;

namespace Valbezo
{
    public partial class UserGameCenterGooglePlayServiceAndroid : IUserRankingReader, IUserAchievementsReader
    {
        private EUserGameCenterResult _rankingResult = EUserGameCenterResult.None;

        public EUserGameCenterResult ReadRankingPage(int leaderboardId, ERankingPopulationFilter filter, int pageSize, int pageIndex, Action<EUserGameCenterResult> completionCallback)
        {
            _rankingResult = IsSignedIn() ? EUserGameCenterResult.ErrorFeatureNotSupported : EUserGameCenterResult.ErrorNotConnected;
            ValbezoDebug.Log("[UserGameCenterGooglePlayServiceAndroid] ReadRankingPage " + leaderboardId + ": " + _rankingResult);

            if (completionCallback != null)
                completionCallback(_rankingResult);

            return _rankingResult;
        }

        /// <summary>
        /// A read answers at once, so no read is ever under way.
        /// </summary>
        public EUserGameCenterStatus GetRankingStatus()
        {
            return EUserGameCenterStatus.Idle;
        }

        public EUserGameCenterResult GetRankingResult()
        {
            return _rankingResult;
        }

        /// <summary>
        /// No read gives rows, so there is none at any index.
        /// </summary>
        public RankingRow? GetRankingAt(int i)
        {
            return null;
        }

        public int GetRankingPageSize()
        {
            return 0;
        }

        public uint GetRankingTotalSize()
        {
            return 0;
        }

        public EUserGameCenterResult ReadAchievements(Action<EUserGameCenterResult> completionCallback)
        {
            EUserGameCenterResult result = IsSignedIn() ? EUserGameCenterResult.Success : EUserGameCenterResult.ErrorNotConnected;
            ValbezoDebug.Log("[UserGameCenterGooglePlayServiceAndroid] ReadAchievements: " + result);

            if (completionCallback != null)
                completionCallback(result);

            return result;
        }

        public bool IsAchievementUnlocked(int achievementId)
        {
            return false;
        }
    }
}
