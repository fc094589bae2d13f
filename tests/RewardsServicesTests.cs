/*
 * Exercises reward and outside-service code through the game's statics and the start scene. Most
 * tests begin with Fresh, which makes a new player, clears several singleton instances and the
 * popup queue, detaches free-coin listeners and then forces the shop to load its catalogue.
 * Persistence is checked by nulling private _instance statics with SetStatic, so the next Instance
 * access rebuilds the singleton from the save. Lottery tests build their draw tables in code with
 * Start.Popups helpers. Event tests attach a listener in try and detach it in finally, so later
 * tests receive no calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Valbezo.Game;
using Xunit;
using static Valbezo.Tests.TestSetup;

namespace Valbezo.Tests
{
	/// <summary>Rewards and the outside services: daily gift, lottery, free coins, rate this app, game services.</summary>
	public class RewardsServicesTests
	{
		// ---------------------------------------------------------------- daily gift

		[Fact]
		public void DailyGiftStreakGrowsDayAfterDayStopsAtFiveAndStartsAgainAfterAMissedDay()
		{
			// The first visit is day 1. Each loop pass moves the stored last visit back one day,
			// so the check sees consecutive days: passes for days 2 to 4 give 2 to 4, and days 5
			// and 6 both give 5, the cap.
			Fresh();
			UserSettings.Instance.SetStoredValue(EEnvDict.Player, "TutorialEnded", true);
			Assert.True(DailyGiftManager.Instance.TodayGiftAvailable);
			Assert.Equal(1, DailyGiftManager.Instance.CurrentDay);

			for (int day = 2; day <= 6; day++)
			{
				MoveLastVisitBack(1);
				Assert.True(DailyGiftManager.Instance.TodayGiftAvailable);
				Assert.Equal(Math.Min(day, 5), DailyGiftManager.Instance.CurrentDay);
			}

			// A two-day gap means a day was missed, so the streak restarts at 1.
			MoveLastVisitBack(2);
			Assert.True(DailyGiftManager.Instance.TodayGiftAvailable);
			Assert.Equal(1, DailyGiftManager.Instance.CurrentDay);

			// The streak is kept in the save: a new run goes on from it.
			Assert.Equal(ESaveValbezoError.NoError, UserSettings.Instance.Save());
			// Nulling both instances after Save makes the next access load the streak of 1 from
			// the save; a one-day move then continues it to day 2.
			SetStatic(typeof(UserSettings), "_instance", null);
			SetStatic(typeof(DailyGiftManager), "_instance", null);
			MoveLastVisitBack(1);
			Assert.True(DailyGiftManager.Instance.TodayGiftAvailable);
			Assert.Equal(2, DailyGiftManager.Instance.CurrentDay);
		}

		// ---------------------------------------------------------------- lottery

		[Fact]
		public void LotteryGivesCoinsToTheMoneyAndDrawsAgainWhatTheCollectionRefuses()
		{
			PlayerCardManager collection = Collection();
			Lottery lottery = TheLottery();

			// A table with only the 25-coin entry can only draw coins, which go to the money and
			// leave the collection empty.
			LootItem coins = lottery.ReceiveLottery(Start.Popups.Table(Start.Popups.Coins(25), 1f));
			Assert.Equal(25, Assert.IsType<StoneCoinsToken>(coins).StoneCoins);
			Assert.Equal(25, Shop.Instance.CurrentMoney);
			Assert.Empty(collection.GetPowerCards());

			// Every place (the scene's most power cards) is taken by a better card: a weaker one won is refused and the draw starts again.
			int max = (int)Get(CavemenSingleton.PlayerCardAutoSelection, "_maxPowerCards");
			for (int i = 0; i < max; i++)
			{
				collection.AddPowerCard((PowerCard)Power(3, false).Generate());
			}
			LootItem again = lottery.ReceiveLottery(Start.Popups.Table(Power(1, false), 20f, Start.Popups.Coins(25), 1f));
			Assert.IsType<StoneCoinsToken>(again);
			Assert.Equal(50, Shop.Instance.CurrentMoney);
			Assert.Equal(Enumerable.Repeat(3, max), collection.GetPowerCards().Select(c => c.Strength));
		}

		[Fact]
		public void LotteryOfConsumableCardsOnlyDrawsAgainUntilAOneUseCardComes()
		{
			PlayerCardManager collection = Collection();
			Lottery lottery = TheLottery();
			// With OnlyConsumCard set, both coins and the reusable card are drawn again. Five
			// draws therefore give five one-use cards and no money, although the one-use entry has
			// the smallest figure of the three.
			lottery.OnlyConsumCard = true;

			for (int i = 0; i < 5; i++)
			{
				LootItem won = lottery.ReceiveLottery(Start.Popups.Table(Start.Popups.Coins(25), 5f, Power(1, false), 5f, Power(2, true), 1f));
				Assert.True(Assert.IsType<PowerCard>(won).UniqueUse);
			}
			Assert.Equal(0, Shop.Instance.CurrentMoney);
			Assert.Equal(5, collection.GetPowerCards().Count);
		}

		// ---------------------------------------------------------------- free coins

		[Fact]
		public void FreeCoinsButtonAsksForAVideoAndWithNoneGivesNothing()
		{
			Fresh();
			// StartGame taps the top banner's free-coins button. The help flag is then stored as
			// seen, no free transaction count exists (GetStoredValue returns false) and no popup
			// stays on screen.
			ShopTests.StartGame("TopBanner/FreeCoins");

			// No help popup in the scene: the help counts as seen and the video is asked for at once.
			bool helpSeen;
			Assert.True(UserSettings.Instance.GetStoredValue(EEnvDict.E_USER, "HasAlreadyWatchFreeCoinsTuto", out helpSeen) && helpSeen);
			int transactions;
			Assert.False(UserSettings.Instance.GetStoredValue(EEnvDict.E_USER, "totalNumberOfFreeTransactions", out transactions));
			Assert.Null(AbstractValbezoPopup.PopupOnScreen);
		}

		[Fact]
		public void CoinsThatANetworkReportsAreGivenCountedAndSaved()
		{
			Fresh();
			int reported = 0;
			Action<int> listener = amount => reported += amount;
			WatchVideo.OnFreeCoinOfferReceived += listener;
			try
			{
				// Three offers are reported: 40, a zero-coin one carrying an error text, and 15.
				// Only the two paying offers reach the listener, 40 + 15 = 55, and each counts as
				// one transaction.
				WatchVideo.CallbackToSaveCoins(new List<OfferData> { new OfferData(40, string.Empty, null, null), new OfferData(0, "no video", null, null), new OfferData(15, string.Empty, null, null) });
			}
			finally
			{
				WatchVideo.OnFreeCoinOfferReceived -= listener;
			}

			Assert.Equal(55, reported);
			// Dropping the settings and shop instances proves the coins and counters were written
			// to the save, not only held in memory.
			SetStatic(typeof(UserSettings), "_instance", null);
			SetStatic(typeof(Shop), "_instance", null);
			Assert.Equal(55, Shop.Instance.CurrentMoney);
			int transactions, earned;
			Assert.True(UserSettings.Instance.GetStoredValue(EEnvDict.E_USER, "totalNumberOfFreeTransactions", out transactions));
			Assert.True(UserSettings.Instance.GetStoredValue(EEnvDict.E_USER, "totalNumberOfCoinsEarnedInFreeTransactions", out earned));
			Assert.Equal(2, transactions);
			Assert.Equal(55, earned);
		}

		// ---------------------------------------------------------------- rate this app

		[Fact]
		public void RatePopupYesOpensTheStorePageOfTheBuildConfigAndIsRemembered()
		{
			Fresh();
			ShopTests.StartGame();
			// The rate prompt is enabled for a fresh player once the start scene runs.
			Assert.True(RateThisApp.Instance.IsEnable());

			// FindObjectsOfTypeAll also finds the inactive popup, which is then queued through the
			// notifications manager. Yes must open the rater URL from the build config, store the
			// acceptance and close the popup.
			NotificationsManager.AskForPopup((RateThisAppPopup)Resources.FindObjectsOfTypeAll(typeof(RateThisAppPopup))[0]);
			Tap(AbstractValbezoPopup.PopupOnScreen, "Yes");

			Assert.Equal(PlatformBridge.Instance.GetBuildConfigVariable("valbezo.rater.url"), Application.LastOpenedURL);
			Assert.StartsWith("market://", Application.LastOpenedURL);
			bool accepted;
			Assert.True(UserSettings.Instance.GetStoredValue(EEnvDict.E_ENVIRONMENT_SETTINGS, "AcceptedRateThisApp", out accepted) && accepted);
			Assert.Null(AbstractValbezoPopup.PopupOnScreen);
		}

		// ---------------------------------------------------------------- Facebook

		[Fact]
		public void FacebookScreenStaysNotConnectedAndItsLikeButtonsOpenTheirPages()
		{
			Fresh();
			ShopTests.StartGame("Facebook");
			GameObject screen = GameObject.Find("Facebook");
			UILabelValbezo connect = screen.transform.Find("Button_Connect/Label_Connect").GetComponent<UILabelValbezo>();
			Assert.Equal("FacebookMenu_Connect", connect.KeyLoc);

			// The connect tap leaves the label on its connect key and opens no popup, so the
			// screen stays unconnected; each like button then opens its own page.
			UICamera.Tap(screen.transform.Find("Button_Connect").gameObject);
			Start.Program.RunFrames(0.1f);
			Assert.Equal("FacebookMenu_Connect", connect.KeyLoc);
			Assert.Null(AbstractValbezoPopup.PopupOnScreen);

			UICamera.Tap(screen.transform.Find("LikeValbezo").gameObject);
			Assert.Equal("https://www.facebook.com/PAGE_ID_1", Application.LastOpenedURL);
			UICamera.Tap(screen.transform.Find("LikeGARTARO").gameObject);
			Assert.Equal("https://www.facebook.com/PAGE_ID_2", Application.LastOpenedURL);
		}

		// ---------------------------------------------------------------- game services

		[Fact]
		public void SignInUnlocksAndSubmitsFailWhileNoPlayerIsConnected()
		{
			Fresh();
			ShopTests.StartGame(); // the game sets its services up with its own config
			int unlocked = 0;
			Action<int> listener = id => unlocked++;
			UserGameCenter.onAchievementUnlocked += listener;
			try
			{
				List<EUserGameCenterResult> results = new List<EUserGameCenterResult>();
				// With no player signed in, SignIn and SubmitRanking each answer once through the
				// callback, giving two results. UnlockAchievements neither marks the achievement
				// nor raises onAchievementUnlocked.
				UserGameCenter.Instance.SignIn(results.Add);
				UserGameCenter.Instance.SubmitRanking((uint)ELeaderboardsCW.E_LEADERBOARD_SURVIVAL_EASY, 1200, results.Add);
				UserGameCenter.Instance.UnlockAchievements((int)EAchievementsCW.E_ACHIEVEMENT_01_COLLECT_FIRST_CARD);

				Assert.Equal(2, results.Count);
				Assert.False(UserGameCenter.Instance.IsAchievementUnlocked((int)EAchievementsCW.E_ACHIEVEMENT_01_COLLECT_FIRST_CARD));
				Assert.Equal(0, unlocked);
			}
			finally
			{
				UserGameCenter.onAchievementUnlocked -= listener;
			}
		}

		// ---------------------------------------------------------------- helpers

		/// <summary>A new player; every singleton these jobs use rebuilt on next use.</summary>
		static void Fresh()
		{
			NewPlayer();
			ClearInstances(typeof(CavemenSingleton), typeof(DailyGiftManager), typeof(UserGameCenter));
			ClearPopupQueue();
			// Assigning null drops every handler a previous test may have left on the event.
			WatchVideo.OnFreeCoinOfferReceived = null;
			// Loads the catalogue again (an older shop's language refresh reads it).
			Assert.Equal(0, Shop.Instance.CurrentMoney);
		}

		/// <summary>The last visit the daily gift counted, as if it were days earlier (the device clock stays).</summary>
		static void MoveLastVisitBack(int days)
		{
			// LastDate holds DateTime.ToBinary as decimal text, so it is parsed back, moved by the
			// given days and written in the same form. The gift logic then compares it with the
			// unchanged device clock.
			string lastDate;
			Assert.True(UserSettings.Instance.GetStoredValue(EEnvDict.Global, "LastDate", out lastDate));
			DateTime earlier = DateTime.FromBinary(long.Parse(lastDate)).AddDays(-days);
			UserSettings.Instance.SetStoredValue(EEnvDict.Global, "LastDate", earlier.ToBinary().ToString());
		}

		/// <summary>Taps the popup's button of that name and lets the frame end (the closed popup is destroyed).</summary>
		static void Tap(Component popup, string button)
		{
			UICamera.Tap(popup.transform.Find(button).gameObject);
			// One frame of 1/30 s lets the popup's close take effect before the caller asserts.
			EngineLoop.Frame(1f / 30f);
		}

		/// <summary>Start's scene with the player's card collection emptied.</summary>
		static PlayerCardManager Collection()
		{
			Fresh();
			ShopTests.StartGame();
			// The cards are cleared after the scene starts, so the collection is empty whatever
			// the scene gave the player.
			CavemenSingleton.PlayerCardManager.CleanCardDatabase();
			return CavemenSingleton.PlayerCardManager;
		}

		/// <summary>The lottery of Start's lottery popup.</summary>
		static Lottery TheLottery()
		{
			// FindObjectsOfTypeAll also returns the lottery while its popup is inactive; the first
			// one found is used.
			return (Lottery)Resources.FindObjectsOfTypeAll(typeof(Lottery))[0];
		}

		static PowerCardGen Power(int strength, bool uniqueUse)
		{
			// Every generator made here is a fire rock card of the same rarity, differing only in
			// strength and one-use flag, so the lottery tests can compare cards by strength alone.
			return Start.Popups.PowerGen(PowerCard.EEffectType.FIRE, PowerCard.EProjectileType.ROCK, strength, PowerCard.ERarity.STANDARD_2, uniqueUse);
		}
	}
}
