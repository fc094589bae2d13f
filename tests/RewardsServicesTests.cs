using System;
using System.Collections.Generic;
using UnityEngine;
using Valbezo.Game;
using Xunit;
using static Valbezo.Tests.TestSetup;

namespace Valbezo.Tests
{
	/// <summary>Rewards and the outside services: daily gift, lottery, free coins, rate this app, game services (issue 12).</summary>
	public class RewardsServicesTests
	{
		// ---------------------------------------------------------------- daily gift

		[Fact]
		public void DailyGiftOnTheFirstDayGivesDayOneAndOnTheNextDayDayTwoThenTheLottery()
		{
			Fresh();
			UserSettings.Instance.SetStoredValue(EEnvDict.Player, "TutorialEnded", true);
			DailyGiftCavemenPopup giftPrefab = DailyGiftPopup(LotteryPopup(CoinsTable(5)));

			ShowDailyGift(giftPrefab);
			DailyGiftCavemenPopup gift = (DailyGiftCavemenPopup)AbstractValbezoPopup.PopupOnScreen;
			Assert.Equal(10, Shop.Instance.CurrentMoney);
			Assert.True(Child<UISprite>(gift, "Sprite_CheckDay1").enabled);
			Assert.Equal("gift1", Child<UISprite>(gift, "Sprite_GiftDay").spriteName);
			Assert.False(gift.transform.Find("CardGift").gameObject.activeSelf);
			Tap(gift, "Ok");
			Assert.Null(AbstractValbezoPopup.PopupOnScreen);

			ShowDailyGift(giftPrefab);
			Assert.Null(AbstractValbezoPopup.PopupOnScreen);

			MoveLastVisitBack(1);
			ShowDailyGift(giftPrefab);
			gift = (DailyGiftCavemenPopup)AbstractValbezoPopup.PopupOnScreen;
			Assert.Equal(30, Shop.Instance.CurrentMoney);
			Assert.True(Child<UISprite>(gift, "Sprite_CheckDay2").enabled);
			Assert.False(Child<UISprite>(gift, "Sprite_CheckDay1").enabled);
			Assert.Equal("gift2", Child<UISprite>(gift, "Sprite_GiftDay").spriteName);
			Assert.True(gift.transform.Find("CardGift").gameObject.activeSelf);
			Tap(gift, "Ok");

			LotteryCavemenPopup lottery = Assert.IsType<LotteryCavemenPopup>(AbstractValbezoPopup.PopupOnScreen);
			Assert.Equal("Lottery_Title_OnlyCard", Child<UILabelValbezo>(lottery, "Title").KeyLoc);
			Assert.False(lottery.transform.Find("Receive").gameObject.activeSelf);
		}

		[Fact]
		public void DailyGiftComesOnlyAfterTheTutorialAndAtMostOnceADay()
		{
			Fresh();
			Assert.False(DailyGiftManager.Instance.TodayGiftAvailable);

			// The visit of the day is already counted: the tutorial ended today brings the gift tomorrow.
			UserSettings.Instance.SetStoredValue(EEnvDict.Player, "TutorialEnded", true);
			Assert.False(DailyGiftManager.Instance.TodayGiftAvailable);

			MoveLastVisitBack(1);
			Assert.True(DailyGiftManager.Instance.TodayGiftAvailable);
			Assert.Equal(1, DailyGiftManager.Instance.CurrentDay);
			Assert.False(DailyGiftManager.Instance.TodayGiftAvailable);
		}

		[Fact]
		public void DailyGiftStreakGrowsDayAfterDayStopsAtFiveAndStartsAgainAfterAMissedDay()
		{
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

			MoveLastVisitBack(2);
			Assert.True(DailyGiftManager.Instance.TodayGiftAvailable);
			Assert.Equal(1, DailyGiftManager.Instance.CurrentDay);

			// The streak is kept in the save: a new run goes on from it.
			Assert.Equal(ESaveValbezoError.NoError, UserSettings.Instance.Save());
			SetStatic(typeof(UserSettings), "_instance", null);
			SetStatic(typeof(DailyGiftManager), "_instance", null);
			MoveLastVisitBack(1);
			Assert.True(DailyGiftManager.Instance.TodayGiftAvailable);
			Assert.Equal(2, DailyGiftManager.Instance.CurrentDay);
		}

		// ---------------------------------------------------------------- lottery

		[Fact]
		public void LotteryDrawFromItsPopupPutsTheCardWonIntoTheCollection()
		{
			Fresh();
			PlayerCardManager collection = Collection(25);
			NotificationsManager.AskForPopup(LotteryPopup(Table(PowerCardGen(3, false), 1f)));
			LotteryCavemenPopup popup = (LotteryCavemenPopup)AbstractValbezoPopup.PopupOnScreen;

			Tap(popup, "Accept");

			PowerCard won = Assert.Single(collection.GetPowerCards());
			Assert.Equal(3, won.Strength);
			Assert.True(popup.transform.Find("Receive").gameObject.activeSelf);
			HUDPowerCardBoostPack shown = popup.GetComponentInChildren<HUDPowerCardBoostPack>();
			Assert.Same(won, shown.PowerCard);
			Assert.True(shown.transform.Find("AddDeck").gameObject.activeSelf);
			Assert.False(shown.transform.Find("NoAddDeck").gameObject.activeSelf);
			Assert.False(popup.transform.Find("Accept").GetComponent<Collider>().enabled);
			Assert.Equal(0, Shop.Instance.CurrentMoney);
		}

		[Fact]
		public void LotteryGivesCoinsToTheMoneyAndDrawsAgainWhatTheCollectionRefuses()
		{
			Fresh();
			PlayerCardManager collection = Collection(1);
			Lottery lottery = new GameObject("Lottery").AddComponent<Lottery>();

			LootItem coins = lottery.ReceiveLottery(CoinsTable(25));
			Assert.Equal(25, Assert.IsType<StoneCoinsToken>(coins).StoneCoins);
			Assert.Equal(25, Shop.Instance.CurrentMoney);
			Assert.Empty(collection.GetPowerCards());

			// The only place is taken by a better card: a weaker one won is refused and the draw starts again.
			collection.AddPowerCard((PowerCard)PowerCardGen(3, false).Generate());
			LootItem again = lottery.ReceiveLottery(Table(PowerCardGen(1, false), 20f, StoneCoinsGen(25), 1f));
			Assert.IsType<StoneCoinsToken>(again);
			Assert.Equal(50, Shop.Instance.CurrentMoney);
			Assert.Equal(3, Assert.Single(collection.GetPowerCards()).Strength);
		}

		[Fact]
		public void LotteryOfConsumableCardsOnlyDrawsAgainUntilAOneUseCardComes()
		{
			Fresh();
			PlayerCardManager collection = Collection(25);
			Lottery lottery = new GameObject("Lottery").AddComponent<Lottery>();
			lottery.OnlyConsumCard = true;

			for (int i = 0; i < 5; i++)
			{
				LootItem won = lottery.ReceiveLottery(Table(StoneCoinsGen(25), 5f, PowerCardGen(1, false), 5f, PowerCardGen(2, true), 1f));
				Assert.True(Assert.IsType<PowerCard>(won).UniqueUse);
			}
			Assert.Equal(0, Shop.Instance.CurrentMoney);
			Assert.Equal(5, collection.GetPowerCards().Count);
		}

		// ---------------------------------------------------------------- free coins

		[Fact]
		public void FreeCoinsButtonShowsItsHelpOnceAndWithNoVideoGivesNoCoins()
		{
			Fresh();
			Ads.Instance.InitAllAds();
			AbstractValbezoPopup help = TestWorld.Prefab("FreeCoinsHelp").AddComponent<AbstractValbezoPopup>();
			GameObject button = Button("FreeCoins", new GameObject("Shop"), null, "OnWatchVideoClick");
			Set(button.AddComponent<WatchVideo>(), "_tutoFree", help);

			UICamera.Tap(button);
			AbstractValbezoPopup shown = AbstractValbezoPopup.PopupOnScreen;
			Assert.NotNull(shown);
			Assert.Equal(new object[] { "Shop/FreeCoins", "OnTutoOkClick" }, shown.args);

			// The help's OK calls back the button by its name.
			GameObject.Find((string)shown.args[0]).SendMessage((string)shown.args[1]);
			shown.OnBackActionCalled();
			Assert.Equal(0, Shop.Instance.CurrentMoney);
			bool helpSeen;
			Assert.True(UserSettings.Instance.GetStoredValue(EEnvDict.E_USER, "HasAlreadyWatchFreeCoinsTuto", out helpSeen) && helpSeen);

			UICamera.Tap(button);
			Assert.Null(AbstractValbezoPopup.PopupOnScreen);
			Assert.Equal(0, Shop.Instance.CurrentMoney);
			int transactions;
			Assert.False(UserSettings.Instance.GetStoredValue(EEnvDict.E_USER, "totalNumberOfFreeTransactions", out transactions));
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
				WatchVideo.CallbackToSaveCoins(new List<OfferData> { new OfferData(40, string.Empty, null, null), new OfferData(0, "no video", null, null), new OfferData(15, string.Empty, null, null) });
			}
			finally
			{
				WatchVideo.OnFreeCoinOfferReceived -= listener;
			}

			Assert.Equal(55, reported);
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
			GameObject root = TestWorld.Prefab("RateThisAppPopup");
			root.AddComponent<RateThisAppPopup>();
			Button("Yes", root, root, "OnClickYes");
			Button("No", root, root, "OnClickNo");
			Assert.True(RateThisApp.Instance.IsEnable());

			NotificationsManager.AskForPopup(root.GetComponent<RateThisAppPopup>());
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
			GameObject screen = new GameObject("Facebook");
			screen.SetActive(false);
			screen.AddComponent<UIPanel>();
			foreach (string page in new[] { "GARTARO", "Valbezo" })
			{
				TestWorld.Child(screen, "Label_Amount" + page).AddComponent<UILabel>();
				TestWorld.Child(screen, "Label_Free" + page).AddComponent<UILabel>();
				TestWorld.Child(screen, "Sprite_Coins" + page).AddComponent<UISprite>();
				TestWorld.Child(screen, "Sprite_Container" + page).AddComponent<UISprite>();
				Button("Like" + page, screen, screen, "On" + page + "LikeClick");
			}
			TestWorld.Child(Button("Button_Connect", screen, screen, "OnConnectClick"), "Label").AddComponent<UILabelValbezo>();
			screen.AddComponent<FacebookCavemenScreen>();
			screen.SetActive(true);
			EngineLoop.Frame(FrameTime);
			UILabelValbezo connect = screen.transform.Find("Button_Connect/Label").GetComponent<UILabelValbezo>();
			Assert.Equal("FacebookMenu_Connect", connect.KeyLoc);

			UICamera.Tap(screen.transform.Find("Button_Connect").gameObject);
			EngineLoop.Frame(FrameTime);
			Assert.False(Facebook.Instance.IsSessionValid());
			Assert.Equal("FacebookMenu_Connect", connect.KeyLoc);
			Assert.Null(AbstractValbezoPopup.PopupOnScreen);

			UICamera.Tap(screen.transform.Find("LikeValbezo").gameObject);
			Assert.Equal("https://www.facebook.com/PAGE_ID_1", Application.LastOpenedURL);
			UICamera.Tap(screen.transform.Find("LikeGARTARO").gameObject);
			Assert.Equal("https://www.facebook.com/PAGE_ID_2", Application.LastOpenedURL);
			Assert.Equal(0, Shop.Instance.CurrentMoney);
		}

		// ---------------------------------------------------------------- game services

		[Fact]
		public void LeaderboardReadThroughTheGameServicesReaderFailsAsNotConnected()
		{
			Fresh();
			// The reader is the game-services driver itself: UserGameCenter takes it as such.
			object reader = Get(UserGameCenter.Instance, "_rankingReader");
			Assert.IsType<UserGameCenterGooglePlayServiceAndroid>(reader);
			Assert.Same(reader, Get(UserGameCenter.Instance, "_achievementReader"));

			Type rankings = typeof(UserGameCenter).Assembly.GetType("Valbezo.IUserRankingReader");
			EUserGameCenterResult answered = EUserGameCenterResult.None;
			Action<EUserGameCenterResult> callback = result => answered = result;
			object returned = rankings.GetMethod("ReadRankingPage").Invoke(reader, new object[] { (int)ELeaderboardsCW.E_LEADERBOARD_SURVIVAL_EASY, ERankingPopulationFilter.Friend, 10, 1, callback });
			Assert.Equal(EUserGameCenterResult.ErrorNotConnected, returned);
			Assert.Equal(EUserGameCenterResult.ErrorNotConnected, answered);
			Assert.Null(rankings.GetMethod("GetRankingAt").Invoke(reader, new object[] { 1 }));

			Type achievements = typeof(UserGameCenter).Assembly.GetType("Valbezo.IUserAchievementsReader");
			answered = EUserGameCenterResult.None;
			achievements.GetMethod("ReadAchievements").Invoke(reader, new object[] { callback });
			Assert.Equal(EUserGameCenterResult.ErrorNotConnected, answered);
		}

		[Fact]
		public void SignInUnlocksAndSubmitsFailWhileNoPlayerIsConnected()
		{
			Fresh();
			int unlocked = 0;
			Action<int> listener = id => unlocked++;
			UserGameCenter.onAchievementUnlocked += listener;
			try
			{
				List<EUserGameCenterResult> results = new List<EUserGameCenterResult>();
				UserGameCenter.Instance.Initialize(new GameConfig(), results.Add);
				UserGameCenter.Instance.SignIn(results.Add);
				UserGameCenter.Instance.SubmitRanking((uint)ELeaderboardsCW.E_LEADERBOARD_SURVIVAL_EASY, 1200, results.Add);
				UserGameCenter.Instance.UnlockAchievements((int)EAchievementsCW.E_ACHIEVEMENT_01_COLLECT_FIRST_CARD);

				Assert.Equal(3, results.Count);
				Assert.All(results, result => Assert.True(result < EUserGameCenterResult.None));
				Assert.False(UserGameCenter.Instance.IsSignedIn());
				Assert.False(UserGameCenter.Instance.IsAchievementUnlocked((int)EAchievementsCW.E_ACHIEVEMENT_01_COLLECT_FIRST_CARD));
				Assert.Equal(0, unlocked);
			}
			finally
			{
				UserGameCenter.onAchievementUnlocked -= listener;
			}
		}

		/// <summary>The game's achievement names, as its own config gives them.</summary>
		class GameConfig : IUserGameCenterConfig
		{
			public string[] Achievements { get { return Enum.GetNames(typeof(EAchievementsCW)); } }
		}

		// ---------------------------------------------------------------- helpers

		const float FrameTime = 1f / 30f;

		/// <summary>A new player in an empty world, with the popup anchor of the UI; every singleton these jobs use rebuilt on next use.</summary>
		static void Fresh()
		{
			NewPlayer();
			ClearInstances(typeof(CavemenSingleton), typeof(DailyGiftManager), typeof(UserGameCenter));
			ClearPopupQueue();
			WatchVideo.OnFreeCoinOfferReceived = null;
			// Loads the catalogue again (an older shop's language refresh reads it).
			Assert.Equal(0, Shop.Instance.CurrentMoney);

			GameObject root = new GameObject("UI Root");
			TestWorld.Child(root, "Anchor", typeof(AnchorCenter));
		}

		/// <summary>What MainMenuCavemenScreen.ShowDailyGift does.</summary>
		static void ShowDailyGift(AbstractValbezoPopup dailyGift)
		{
			if (DailyGiftManager.Instance.TodayGiftAvailable)
			{
				NotificationsManager.AskForPopup(dailyGift);
			}
		}

		/// <summary>The last visit the daily gift counted, as if it were days earlier (the device clock stays).</summary>
		static void MoveLastVisitBack(int days)
		{
			string lastDate;
			Assert.True(UserSettings.Instance.GetStoredValue(EEnvDict.Global, "LastDate", out lastDate));
			DateTime earlier = DateTime.FromBinary(long.Parse(lastDate)).AddDays(-days);
			UserSettings.Instance.SetStoredValue(EEnvDict.Global, "LastDate", earlier.ToBinary().ToString());
		}

		/// <summary>Taps the popup's button of that name and lets the frame end (the closed popup is destroyed).</summary>
		static void Tap(Component popup, string button)
		{
			UICamera.Tap(popup.transform.Find(button).gameObject);
			EngineLoop.Frame(FrameTime);
		}

		static T Child<T>(Component parent, string name) where T : Component
		{
			return parent.transform.Find(name).GetComponent<T>();
		}

		// ---- what the prefabs and assets hold ----

		/// <summary>A button of these prefabs: a collider, NGUI's button and the message that it sends.</summary>
		static GameObject Button(string name, GameObject parent, GameObject target, string function)
		{
			return TestWorld.Button(parent, name, target, function, typeof(BoxCollider), typeof(UIButton));
		}

		static DailyGiftCavemenPopup DailyGiftPopup(AbstractValbezoPopup lottery)
		{
			GameObject root = TestWorld.Prefab("DailyGiftPopup");
			root.AddComponent<UIPanel>();
			DailyGiftCavemenPopup popup = root.AddComponent<DailyGiftCavemenPopup>();
			LootItemGen[] gifts = new LootItemGen[5];
			for (int day = 1; day <= 5; day++)
			{
				TestWorld.Child(root, "Sprite_Gift" + day).AddComponent<UISprite>().spriteName = "gift" + day;
				TestWorld.Child(root, "Sprite_CheckDay" + day).AddComponent<UISprite>();
				gifts[day - 1] = StoneCoinsGen(10 * day);
			}
			TestWorld.Child(root, "Sprite_GiftDay").AddComponent<UISprite>();
			TestWorld.Child(root, "Label_GiftCoins").AddComponent<UILabel>();
			TestWorld.Child(TestWorld.Child(root, "CardGift"), "Label_GiftCard").AddComponent<UILabel>();
			Button("Ok", root, root, "ExitPopup");
			Set(popup, "_gifts", gifts);
			Set(popup, "_giftsLottery", lottery);
			return popup;
		}

		static LotteryCavemenPopup LotteryPopup(LootTable table)
		{
			GameObject root = TestWorld.Prefab("LotteryPopup");
			root.AddComponent<UIPanel>();
			LotteryCavemenPopup popup = root.AddComponent<LotteryCavemenPopup>();
			GameObject accept = Button("Accept", root, root, "OnAccept");
			TestWorld.Child(accept, "Background").AddComponent<UISprite>();
			GameObject coins = TestWorld.Prefab("Coins");
			TestWorld.Child(coins, "Amount").AddComponent<UILabel>();
			Set(popup, "_title", TestWorld.Child(root, "Title").AddComponent<UILabelValbezo>());
			Set(popup, "_receive", TestWorld.Child(root, "Receive").AddComponent<UIPanel>());
			Set(popup, "_button", accept.GetComponent<UIButton>());
			Set(popup, "_lottery", root.AddComponent<Lottery>());
			Set(popup, "_powerCardPrefab", PowerCardView());
			Set(popup, "_passiveCardPrefab", TestWorld.Prefab("PassiveCard"));
			Set(popup, "_coinsPrefab", coins);
			LootTable[] tables = new LootTable[8];
			for (int i = 0; i < tables.Length; i++)
			{
				tables[i] = table;
			}
			Set(popup, "_lootTables", tables);
			return popup;
		}

		static GameObject PowerCardView()
		{
			GameObject card = TestWorld.Prefab("PowerCard");
			HUDPowerCardBoostPack view = card.AddComponent<HUDPowerCardBoostPack>();
			foreach (string sprite in new[] { "_cardBackground", "_strength", "_strengthBackground", "_powerType" })
			{
				Set(view, sprite, TestWorld.Child(card, sprite.TrimStart('_')).AddComponent<UISprite>());
			}
			Set(view, "_rarity", TestWorld.Child(TestWorld.Child(card, "RarityBox"), "Rarity").AddComponent<UILabelValbezo>());
			Set(view, "_addDeck", TestWorld.Child(card, "AddDeck"));
			Set(view, "_noAddDeck", TestWorld.Child(card, "NoAddDeck"));
			card.transform.Find("AddDeck").gameObject.SetActive(false);
			return card;
		}

		/// <summary>The player's card collection (PlayerCardManager with its auto-selection), room for maxPowerCards power cards.</summary>
		static PlayerCardManager Collection(int maxPowerCards)
		{
			GameObject go = new GameObject("PlayerCards");
			go.SetActive(false);
			PlayerCardManager manager = go.AddComponent<PlayerCardManager>();
			PlayerCardAutoSelection selection = go.AddComponent<PlayerCardAutoSelection>();
			Set(selection, "_manager", manager);
			Set(selection, "_maxPowerCards", maxPowerCards);
			go.SetActive(true);
			return manager;
		}

		static LootTable CoinsTable(int coins)
		{
			return Table(StoneCoinsGen(coins), 1f);
		}

		/// <summary>A loot table of (generator, weight) pairs, one draw, always a loot.</summary>
		static LootTable Table(params object[] gensAndWeights)
		{
			List<LootTable.LootTableEntry> entries = new List<LootTable.LootTableEntry>();
			for (int i = 0; i < gensAndWeights.Length; i += 2)
			{
				entries.Add(new LootTable.LootTableEntry((LootItemGen)gensAndWeights[i], (float)gensAndWeights[i + 1]));
			}
			return new LootTable(entries, 0f, 1);
		}

		static StoneCoinsTokenGen StoneCoinsGen(int coins)
		{
			StoneCoinsTokenGen gen = new StoneCoinsTokenGen();
			Stat(gen, "stoneCoin", coins);
			return gen;
		}

		static PowerCardGen PowerCardGen(int strength, bool uniqueUse)
		{
			PowerCardGen gen = new PowerCardGen();
			Stat(gen, "rarity", PowerCard.ERarity.STANDARD_2);
			Stat(gen, "projectileType", PowerCard.EProjectileType.ROCK);
			Stat(gen, "effectType", PowerCard.EEffectType.FIRE);
			Stat(gen, "strength", strength);
			Stat(gen, "damage", 10);
			Stat(gen, "cooldownGlobal", 30f);
			Stat(gen, "uniqueUse", uniqueUse);
			return gen;
		}

		/// <summary>A fixed value drawn by the generator under that stat name.</summary>
		static void Stat<T>(StatItemGen gen, string name, T value)
		{
			gen.Stats[name] = new StatItemGen.StatInfo(new FixedStat<T>(value));
		}
	}
}
