/*
 * Declares the contracts through which game code reaches platform services: sign-in, leaderboard
 * writes and paged reads, system screens, terms acceptance, a reward currency, in-app purchases
 * and local notifications. It also declares the leaderboard row type and the quality levels. Most
 * contracts are internal to the assembly, while PocketChangeDriver, ShopDriver, RankingRow and
 * QualityConfig are public.
 */
using System;
using UnityEngine;
using Valbezo.Utils;

namespace Valbezo
{    
    internal interface IUserSignIn
    {
        /// <summary>
        /// Sign-in returns nothing, so its outcome arrives only through the callback.
        /// </summary>
        void SignIn( Action< EUserGameCenterResult > completionCallback );
        void SignOut();
        string GetPlayerName();
    }
    
    internal interface IUserRankingWriter
    {
        /// <summary>
        /// Returns a result at once and also takes a callback for a later result.
        /// </summary>
        EUserGameCenterResult SubmitRanking(
            uint leaderboardId,
            long score,
            ERankingAggregation rankingAggregation,
            Action<EUserGameCenterResult> completionCallback
        );
    }
    
    internal interface IUserRankingReader
    {
        /// <summary>
        /// Reads one page at a time; pageSize and pageIndex pick the page, and rows are then
        /// fetched by index through GetRankingAt.
        /// </summary>
        EUserGameCenterResult ReadRankingPage(
            int leaderboardId,
            ERankingPopulationFilter filter,
            int pageSize,
            int pageIndex,
            Action<EUserGameCenterResult> completionCallback
        );
     
        EUserGameCenterStatus GetRankingStatus();
        
        EUserGameCenterResult GetRankingResult();
        
        /// <summary>
        /// The row is nullable, so an index with no row can give null.
        /// </summary>
        RankingRow? GetRankingAt(int i);
        
        int GetRankingPageSize();
        
        /// <summary>
        /// The page size is an int while the total is a uint, so mixing them needs a cast.
        /// </summary>
        uint GetRankingTotalSize();
    }

    internal interface IUserSystemUI
    {
        void ShowGameCenterUI();

        void ShowAchievementsUI();

        void ShowAllLeaderboardsUI();

        void ShowLeaderboardsUI(
            uint leaderboardId
        );

        bool HasExternalSystemUI(
            EUserGameCenterSytemUI ui
        );
    }

    internal interface TermsCOPPADriver
    {
        string GetUrlTOS();

        string GetUrlForPrivacyPolicy();

        string GetUrlForEULA();

        /// <summary>
        /// Takes a callback with no arguments and a callback that receives a bool.
        /// </summary>
        void InitTerms(Action NeedToOpenFct, Action<bool> OnCriteriaMetFct);

        void ShowTerms();

        bool IsAgeCriteriaMet();
    }

    public interface PocketChangeDriver
    {
        void Initialize();

        void OpenShop();

        bool HasReward();

        void DisplayReward();

        void RewardTokens(int amount);
    }

    /// <summary>
    /// Ordered from lowest to highest, so UltraLowConfig is 0 and UltraHighConfig is 5.
    /// </summary>
    public enum QualityConfig
    {UltraLowConfig,LowConfig,NormalConfig,NormalPlusConfig,HighConfig,UltraHighConfig};

    public struct RankingRow
    {
        public uint rank;

        public string username;

        /// <summary>
        /// The rating is kept as text, not as a number.
        /// </summary>
        public string rating;

        public EUserLinkType userLinkType;
    }

    public interface ShopDriver {
        bool init();
        bool buyItem(string inAppName);
        string getItemPriceAsString(string inAppName);
        void RestoreItems();
        /// <summary>
        /// Read-only in the contract; implementers decide whether restoring is possible.
        /// </summary>
        bool CanRestoreItems {
            get;
        }
    }

    internal interface LocalNotificationDriver
    {
        void CreateNotification(string name, string description, DateTime fireDate, string iconResName, string soundResName);
        void DeleteAllNotifications();
    }
}
