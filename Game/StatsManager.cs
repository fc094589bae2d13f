/*
 * Sends gameplay, shop and social analytics events. Start subscribes handlers to kill statistics,
 * achievements, free-coin offers, mission end, continues, the more-games button, in-game flow
 * changes, tutorial completion, the purchase completion of every shop entry, and the pause menu
 * buttons. Most handlers build a string-to-string metrics dictionary that includes the current
 * deck value and log one named event. The only per-object state is the continue counter: it counts
 * up during a game and is cleared when the in-game flow becomes DISABLED. The in-app purchase
 * count is kept in the persistent store.
 */
using Valbezo;
using UnityEngine;
using System.Collections.Generic;

public class StatsManager : MonoBehaviour
{
    /// <summary>
    /// Number of continues used in the current game; it is reported in the end-of-game metrics.
    /// </summary>
    private int _nbUsedContinues = 0;
    private StatsEnnemiesKilled ennemiesKilled;

    void Start()
    {
        // The kill counting itself happens in this instance; EnnemiesKilled below only reads the
        // updated result.
        ennemiesKilled = new StatsEnnemiesKilled();
        ennemiesKilled.Handler += new EventAnalyzerHandlerCaveman(EnnemiesKilled);

        UserGameCenter.onAchievementUnlocked += new System.Action<int>(OnAchievementCompletedEvent);
        WatchVideo.OnFreeCoinOfferReceived += new System.Action<int>(OnFreeCoinOfferReceivedEvent);
        WaveManager.MissionHasFinishedEvent += new WaveManager.MissionHasFinished(EndMission);
        WaveManager.ContinueHasBeenUsedEvent += new WaveManager.ContinueHasBeenUsed(ContinueHasBeenUsed);
        GetMoreGames.OnGetMoreGamesClicked += new System.Action(OnGetMoreGamesClicked);
        CavemenSingleton.InGameFlow.InGameFlowHasChangeState += new CavemenInGameFlow.InGameChangeStateCB(OnChangedState);
        TutoPopupsManager.OnFinishTuto += new System.Action<string>(OnEndTuto);
        // All entries share one handler, which looks the entry up again by the name it receives.
        foreach (string shopEntryNames in Shop.Instance.ShopEntryNames)
        {
            ShopEntry shopEntry = Shop.Instance.GetShopEntry(shopEntryNames);
            shopEntry.PurchaseCompleted += new PrivateShopInternalFacade.PurchaseCompleteEvent(ShopEntryPurchaseCompleted);
        }

        // PauseMenu callbacks
        PauseCavemenScreen.OnTryAgainClicked += OnTryAgainClicked;
        PauseCavemenScreen.OnBackToMenuClicked += OnBackToMenuClicked;
    }

    // to reset the nb continues
    void OnChangedState(CavemenInGameFlow.E_INGAME_STATE newState)
    {
        // On DISABLED the continue count returns to 0, so the next game starts its count fresh.
        if (newState == CavemenInGameFlow.E_INGAME_STATE.DISABLED)
        {
            _nbUsedContinues = 0;
        }
    }


    /// <summary>
    /// Sum of the passive and power card scores, returned as a string for the metrics dictionaries.
    /// </summary>
    private string GetPlayerDeckValue()
    {
        return (CavemenSingleton.PlayerCardAutoSelection.GetPassiveCardsScore()
            + CavemenSingleton.PlayerCardAutoSelection.GetPowerCardsScore()).ToString();
    }

    /// <summary>
    /// Analytic : Called when an enemy is killed (PowerKill or by the Earthquake)
    /// Record the number of enemies killed
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="data"></param>
    private void EnnemiesKilled(IEventAnalyzerCaveman sender, EventData data)
    {
        // This is a hard cast, so data that is not PowerKillEventData throws here. The handler
        // runs after StatsEnnemiesKilled has written its counter, so the value read below already
        // includes this kill.
        PowerKillEventData powerKillEvent = (PowerKillEventData)data;

        string characterTypeName = string.Empty;

        if (powerKillEvent.CharacType.ToString().Contains("HUMAN"))
        {
            characterTypeName = "E_HUMAN";
        }
        else if (powerKillEvent.CharacType.ToString().Contains("TIGER"))
        {
            characterTypeName = "E_SAVERTOOTH_TIGERS";
        }
        else if (powerKillEvent.CharacType.ToString().Contains("TRICERATOPS"))
        {
            characterTypeName = "E_TRICERATOPS";
        }
        else if (powerKillEvent.CharacType.ToString().Contains("MAMMOTH"))
        {
            characterTypeName = "E_MAMMOTH";
        }
        else if (powerKillEvent.CharacType.ToString().Contains("T_REX"))
        {
            characterTypeName = "E_T_REX";
        }
        else
        {
            Debug.LogError("[StatsEnnemiesKilled] No such type: " + powerKillEvent.CharacType.ToString());
            return;
        }

        int storedValue = 0;
        Valbezo.Game.UserSettings.Instance.GetStoredValue(Valbezo.Game.EEnvDict.E_DICT_STATS, characterTypeName + "_killed", out storedValue);
        Dictionary<string, string> metrics = new Dictionary<string, string>();
        metrics.Add("PlayerDeckValue", GetPlayerDeckValue());
        // Events fire on round values of the updated count: every 100th human, tiger or
        // triceratops, and every 20th mammoth or T-rex. For example, a human count updated from 99
        // to 100 gives 100 % 100 == 0, so the event is logged.
        switch (characterTypeName)
        {
            case "E_HUMAN":
                if ((storedValue % 100) == 0)
                {
                    Analytics.instance.LogEvent("statsKilled100Humans", metrics);
                }
                break;
            case "E_SAVERTOOTH_TIGERS":
                if ((storedValue % 100) == 0)
                {
                    Analytics.instance.LogEvent("statsKilled100Tigers ", metrics);
                }
                break;
            case "E_TRICERATOPS":
                if ((storedValue % 100) == 0)
                {
                    Analytics.instance.LogEvent("statsKilled100Triceratops", metrics);
                }
                break;
            case "E_MAMMOTH":
                if ((storedValue % 20) == 0)
                {
                    Analytics.instance.LogEvent("statsKilled20Mammoths", metrics);
                }
                break;
            case "E_T_REX":
                if ((storedValue % 20) == 0)
                {
                    Analytics.instance.LogEvent("statsKilled20TRex", metrics);
                }
                break;
        }
    }

    /// <summary>
    /// Analytic : Called when an achievement had been earned
    /// </summary>
    /// <param name="achievementID"></param>
    private void OnAchievementCompletedEvent(int achievementID)
    {
        Dictionary<string, string> metrics = new Dictionary<string, string>();
        metrics.Add("PlayerDeckValue", GetPlayerDeckValue());
        // The event name embeds the ID; for example, ID 7 logs "statsAchievement7Complete".
        Analytics.instance.LogEvent("statsAchievement" + achievementID + "Complete", metrics);
    }

    /// <summary>
    /// Persisted count of in-app purchases in the achievement store; a missing value reads as 0.
    /// Every get and set goes to the store, so ++ on this property is one read plus one write.
    /// </summary>
    private int NumberOfIAPBought
    {
        get
        {
            {
                int num = 0;
                
                bool result = Valbezo.Game.UserSettings.Instance.GetStoredValue(Valbezo.Game.EEnvDict.E_DICT_ACHIEVEMENT, "numberOfIapBought", out num);
                
                if (!result)
                {
                    
                    return 0;
                }
                return num;
            }
        }
        set
        {
            Valbezo.Game.UserSettings.Instance.SetStoredValue(Valbezo.Game.EEnvDict.E_DICT_ACHIEVEMENT, "numberOfIapBought", value);
        }
    }

    /// <summary>
    /// Analytic : Called when a purchase had been validated on the shop
    /// </summary>
    /// <param name="inAppName"></param>
    /// <param name="result"></param>
    private void ShopEntryPurchaseCompleted(string inAppName, PrivateShopInternalFacade.EPurchaseResult result)
    {
        // Every entry's completion arrives here. Only entries flagged as in-app purchases update
        // the purchase counter and log the extra IAP events.
        ShopEntry entry = Shop.Instance.GetShopEntry(inAppName);
        Dictionary<string, string> metrics = new Dictionary<string, string>();
        string name;
        if (entry.IsShopInApp)
        {
            // if first entry
            if (NumberOfIAPBought == 0)
            {
                // The first-buyer event is logged while the stored count is still 0, before the
                // increment below.
                Dictionary<string, string> metricsFirstEntry = new Dictionary<string, string>();
                metricsFirstEntry.Add("PlayerDeckValue", GetPlayerDeckValue());
                metricsFirstEntry.Add("NameOfIAPBought", entry.Name);
                Analytics.instance.LogEvent("iapUniquePayingUser", metricsFirstEntry);
            }
            name = "iapPurchase" + entry.Name;
            // Example: with no earlier purchases the count goes from 0 to 1, so
            // TotalNumberOfIAPPurchases is "1" and IsFirstPurchase is "True"; the next purchase
            // gives "2" and "False".
            ++NumberOfIAPBought;
            Dictionary<string, string> metricsIAP = new Dictionary<string, string>();
            metricsIAP.Add("PlayerDeckValue", GetPlayerDeckValue());
            metricsIAP.Add("TotalNumberOfIAPPurchases", NumberOfIAPBought.ToString());
            // IsFirstPurchase goes into the per-item event's metrics, not into iapPurchaseAny.
            metrics.Add("IsFirstPurchase", (NumberOfIAPBought == 1).ToString());
            Analytics.instance.LogEvent("iapPurchaseAny", metricsIAP);
        }
        else
        {
            name = "contentItemPurchase" + entry.Name;
        }
        // Both branches log under the entry name with a prefix for its kind, such as "iapPurchase"
        // or "contentItemPurchase".
        metrics.Add("PlayerDeckValue", GetPlayerDeckValue());
        Analytics.instance.LogEvent(name, metrics);
    }

    /// <summary>
    /// Analytic : Called when the player open and finish the *Free Coin Offer*
    /// </summary>
    /// <param name="amount"></param>
    private void OnFreeCoinOfferReceivedEvent(int amount)
    {
        // Get the total number of free transactions 
        int totalNumberOfFreeTransactions = 0;
        // Missing totals are reported as 0. The totals are read from the user store and logged
        // next to the new amount.
        int totalNumberOfCoinEarnedInFreeTransactions = 0;
        if (!Valbezo.Game.UserSettings.Instance.GetStoredValue(Valbezo.Game.EEnvDict.E_USER, "totalNumberOfFreeTransactions", out totalNumberOfFreeTransactions))
        {
            totalNumberOfFreeTransactions = 0;
        }
        
        if (!Valbezo.Game.UserSettings.Instance.GetStoredValue(Valbezo.Game.EEnvDict.E_USER, "totalNumberOfCoinsEarnedInFreeTransactions", out totalNumberOfCoinEarnedInFreeTransactions))
        {
            totalNumberOfCoinEarnedInFreeTransactions = 0;
        }
        
       
        Dictionary<string, string> metrics = new Dictionary<string, string>();
        metrics.Add("PlayerDeckValue", GetPlayerDeckValue());
        metrics.Add("CoinsEarned", amount.ToString());
        metrics.Add("TotalCoinsEarnedInFreeTransaction", totalNumberOfCoinEarnedInFreeTransactions.ToString());
        metrics.Add("TotalFreeCoinsTransaction", totalNumberOfFreeTransactions.ToString());

        Analytics.instance.LogEvent("iapFreeCoinOfferPurchase", metrics);
    }

    //when a mission had been failed
    private void ContinueHasBeenUsed()
    {
        // Counted per game and reset by OnChangedState.
        _nbUsedContinues++;
    }

    private Dictionary<string, string> EndGameInfo()
    {
        int count;
        // The games-played figure comes from the SAVE store, which is separate from the stats
        // counters.
        Valbezo.Game.UserSettings.Instance.GetStoredValue(Valbezo.Game.EEnvDict.SAVE, "Achievement_TotalGamePlayed", out count);

        Dictionary<string, string> metrics = new Dictionary<string, string>();
        metrics.Add("PlayerDeckValue", GetPlayerDeckValue());
        // These values capture the game at the moment of logging: coins, score and time as the
        // singletons hold them then.
        metrics.Add("CoinsInGame", CavemenSingleton.StoneCoinsTokenManager.LevelStoneCoins.ToString());
        metrics.Add("ScoreInGame", CavemenSingleton.ScoreManagerInstance.NbPoints.ToString());
        metrics.Add("TimeInGame", CavemenSingleton.ScoreManagerInstance.MissionTime.ToString());
        metrics.Add("ContinuesUsed", _nbUsedContinues.ToString());
        metrics.Add("GamesPlayed", count.ToString());
        return metrics;
    }

    //when a mission had been failed
    private void EndMission(bool bVictory, WaveManager.EDifficulty difficulty)
    {
        // Only losses are logged; a victory sends nothing from here.
        if (!bVictory)
        {
            Analytics.instance.LogEvent("gameplayLoseGame", EndGameInfo());
        }
    }

    //when the more game button is clicked
    private void OnGetMoreGamesClicked()
    {
        Dictionary<string, string> metrics = new Dictionary<string, string>();
        metrics.Add("PlayerDeckValue", GetPlayerDeckValue());
        Analytics.instance.LogEvent("socialMoreGamesClicked", metrics);
    }
    
    //when 'try again' is clicked
    private void OnTryAgainClicked()
    {
        // Try again and back to menu log the same quit event with the same end-of-game snapshot,
        // so analytics cannot tell the two choices apart.
        Analytics.instance.LogEvent("gameplayQuitGame", EndGameInfo());
    }
    
    //when 'back to menu' is clicked
    private void OnBackToMenuClicked()
    {
		Analytics.instance.LogEvent("gameplayQuitGame", EndGameInfo());
    }
    
    //when a tuto is finished
    private void OnEndTuto(string tutoName)
    {
        // Only the loot tutorial is reported, as "progressTutorialFinishedTutoLoot" with empty
        // metrics.
        if (tutoName == "TutoLoot")
        {
            Dictionary<string, string> metrics = new Dictionary<string, string>();
            Analytics.instance.LogEvent("progressTutorialFinished" + tutoName, metrics);
        }
    }

}
