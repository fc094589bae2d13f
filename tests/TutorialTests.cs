using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Valbezo.Game;
using Xunit;

namespace Valbezo.Tests
{
	/// <summary>Issue 17: the first-launch tutorial, the in-game tips and the tutorial popups (jobs-game J16-J18, J5's tutorial path).</summary>
	public class TutorialTests : IDisposable
	{
		const float Frame = LevelBuilder.FrameSeconds;

		/// <summary>The tutorial switches statics of the game (gestures, powers, loot): they go back to the game's start values.</summary>
		public void Dispose()
		{
			EngineLoop.Reset();
			TapGesture.TapGestureEnabled = true;
			LongPressGesture.LongPressEnabled = true;
			DoubleSlideDownGesture.DoubleSlideDownEnabled = true;
			PowerController.Consummable = true;
			PowerController.GlobalUpdateEnabled = true;
			PowerController.PowerDurationModifier = 1f;
			InGameInputController.CanLootItem = true;
			LootableItemController<PowerCard>.LootCanDisappear = true;
			LootableItemController<LongerPowerToken>.LootCanDisappear = true;
			LootablePowerCardController.OverrideLootMethod = false;
			LootablePowerCardController.OverridedLootMethod = null;
			EngineLoop.AfterUpdate -= LevelBuilder.TriggerContacts;
			TestSetup.DropDeadListeners();
		}

		// ---- one test a job ----

		[Fact]
		public void TheFirstStepsOfTheTutorialAdvanceOnThePlayersActions()
		{
			Tutorial t = Tutorial.Build(
				Tutorial.Step<TutorialWelcome>((s, l) => LevelBuilder.Set(s, "_aimedCameraPoint", l.Level.Hut.transform)),
				Tutorial.Step<TutorialGauge>(),
				Tutorial.Step<TutorialCamera>(),
				Tutorial.Step<TutorialFirstCardGift>((s, l) => LevelBuilder.Set(s, "_firstCardGift", Tutorial.Gift(9))));
			// A new save's first level is the tutorial: LevelManager starts it once the level is loaded.
			Assert.Equal(MissionManager.EMissionDifficulty.E_TUTORIAL, CavemenSingleton.LevelManager.GetSelectedDifficulty());
			CavemenSingleton.CavemanTutorialLauncher.StartCavemanTutorial();

			// The camera goes to the hut, then the welcome shows; the game waits for the player.
			t.Wait(2f);
			Assert.Equal("Tuto_1a-Welcome_Title", t.ShownKey);
			Assert.Equal(ValbezoLocManager.GetLocalisation("Tuto_1a-Welcome_Desc"), t.ShownDesc.text);
			Assert.True(CavemenSingleton.InGameFlow.InTuto);

			t.Ok();
			Assert.Equal("Tuto_1b-Gauge_Title", t.ShownKey);
			t.Ok();
			Assert.Equal("Tuto_2-Camera_Title", t.ShownKey);
			t.Ok();
			Assert.Null(t.Shown);
			Assert.True(CavemenSingleton.InGameFlow.InGame);

			// Two slides of the camera end the camera step; the first card is given.
			t.Slide();
			Assert.Null(t.Shown);
			t.Slide();
			Assert.Equal("Tuto_3-FirstGift_Title", t.ShownKey);
			PowerCard gift = (PowerCard)t.Deck.PlayerHandCards[0];
			Assert.Equal(9, gift.Damage);
			Assert.Same(t.Deck.PowerControllersByCard[gift], t.Deck.GetSelectedPower());
			Assert.False(PowerController.Consummable);

			t.Ok();
			Assert.Null(t.Shown);
			Assert.False(t.Sequence.SequenceRunning);
			AssertTutorialEnded(true);
		}

		[Fact]
		public void TheStartsNewSaveFirstPlayShowsTheWelcomePopupAndItsOkAdvancesToTheGauge()
		{
			UserSettingsSerialization.CleanSave();
			TestSetup.NewProcess();
			TestSetup.ClearStatic(typeof(WaveManager), "_nbShootZoneAndSpawnPointAwakenButNotStarted");
			Start.Scenes.Boot();
			Start.Program.RunFrames(1f);
			UICamera.Tap(GameObject.Find("PopupConfirm(Clone)/No"));
			Start.Program.RunFrames(1f);
			UICamera.Tap(GameObject.Find("MainMenu/Play"));
			Func<string> shownTitle = () =>
			{
				GameObject popup = GameObject.Find("PopupTutoText(Clone)");
				return popup == null ? null : ((UILabelValbezo)LevelBuilder.Get(popup.GetComponent<PopupTuto>(), "_title")).KeyLoc;
			};
			for (int i = 0; i < 300 && shownTitle() == null; i++)
			{
				EngineLoop.Frame(Frame);
			}
			Assert.Equal("Tuto_1a-Welcome_Title", shownTitle());
			Assert.Equal(ValbezoLocManager.GetLocalisation("Tuto_1a-Welcome_Desc"), GameObject.Find("PopupTutoText(Clone)/Desc").GetComponent<UILabel>().text);

			UICamera.Tap(GameObject.Find("PopupTutoText(Clone)/Ok"));
			Start.Program.RunFrames(0.5f);
			Assert.Equal("Tuto_1b-Gauge_Title", shownTitle());
		}

		[Fact]
		public void TheWholeSequenceRunsToItsEndAndTheMenuTheDailyGiftAndTheShopButtonThenSeeTheTutorialEnded()
		{
			Tutorial t = Tutorial.Build(
				Tutorial.Step<TutorialWelcome>((s, l) => LevelBuilder.Set(s, "_aimedCameraPoint", l.Level.Hut.transform)),
				Tutorial.Step<TutorialGauge>(),
				Tutorial.Step<TutorialCamera>(),
				Tutorial.Step<TutorialFirstCardGift>((s, l) => LevelBuilder.Set(s, "_firstCardGift", Tutorial.Gift(100))),
				Tutorial.Step<TutorialBasicAttack>((s, l) => { LevelBuilder.Set(s, "_characterPrefab", l.EnemyPrefab()); LevelBuilder.Set(s, "_spawnPoint", l.Level.PathCells[3].transform); }),
				Tutorial.Step<TutorialFirstFight>(),
				Tutorial.Step<TutorialFinishedCard>(),
				Tutorial.Step<TutorialFinishedCardGift>((s, l) => LevelBuilder.Set(s, "_cardsToGive", new List<PowerCardGen> { Tutorial.Gift(100), Tutorial.Gift(100), Tutorial.Gift(100), Tutorial.Gift(100) })),
				Tutorial.Step<TutorialSwapCard>(),
				Tutorial.Step<TutorielDrawPileIntro>(),
				Tutorial.Step<TutorielDrawPileUse>((s, l) => LevelBuilder.Set(s, "_cardChangeFeedbackPrefab", TestWorld.Prefab("CardChangeFeedback").transform)),
				Tutorial.Step<TutorialShopPause>(),
				Tutorial.Step<TutorialBasicAttack2>((s, l) => { LevelBuilder.Set(s, "_characterPrefab", l.EnemyPrefab(Tutorial.Gift(100))); LevelBuilder.Set(s, "_spawnPoint", l.Level.PathCells[2].transform); }),
				Tutorial.Step<TutorialLoot>(),
				Tutorial.Step<TutorialAreaAttack>(),
				Tutorial.Step<TutorialAreaAttackUse>((s, l) =>
				{
					LevelBuilder.Set(s, "_enemyPrefabOne", l.EnemyPrefab());
					LevelBuilder.Set(s, "_enemyPrefabTwo", l.EnemyPrefab());
					LevelBuilder.Set(s, "_spawnPoints", new List<Transform> { l.Level.PathCells[3].transform, l.Level.PathCells[4].transform });
					LevelBuilder.Set(s, "_arrowDummy", l.Level.PathCells[3].transform);
					LevelBuilder.Set(s, "_lastCharacterTableSet", LevelBuilder.Drops(l.Level.Root, new LongerPowerTokenGen()));
				}),
				Tutorial.Step<TutorialFreezeToken>(),
				Tutorial.Step<TutorialSecondFight>((s, l) => LevelBuilder.Set(s, "_tutorialDuration", 5f)),
				Tutorial.Step<TutorialGlobalAttackIntro>(),
				Tutorial.Step<TutorialGlobalAttackUse>((s, l) =>
				{
					LevelBuilder.Set(s, "_characterPrefabOne", l.EnemyPrefab());
					LevelBuilder.Set(s, "_characterPrefabTwo", l.EnemyPrefab());
					LevelBuilder.Set(s, "_spawnPoints", new List<Transform> { l.Level.PathCells[4].transform, l.Level.PathCells[5].transform });
					LevelBuilder.Set(s, "_arrowDummy", l.Level.PathCells[4].transform);
				}),
				Tutorial.Step<TutorialThirdFight>((s, l) => LevelBuilder.Set(s, "_tutorialDuration", 5f)),
				Tutorial.Step<TutorialThirdFightGift>((s, l) => LevelBuilder.Set(s, "_cardsToGive", new List<PowerCardGen> { Tutorial.Gift(100) })),
				Tutorial.Step<TutorialTigerIntro>((s, l) => { LevelBuilder.Set(s, "_characterPrefab", l.EnemyPrefab()); LevelBuilder.Set(s, "_spawnPoint", l.Level.PathCells[4].transform); }),
				Tutorial.Step<TutorialCardTypeIntro>((s, l) => { LevelBuilder.Set(s, "_card", Tutorial.Gift(100)); LevelBuilder.Set(s, "_cardChangeFeedbackPrefab", TestWorld.Prefab("CardChangeFeedback").transform); }),
				Tutorial.Step<TutorialCardTypeResult>(),
				Tutorial.Step<TutorialFourthFight>((s, l) => LevelBuilder.Set(s, "_tutorialDuration", 5f)),
				Tutorial.Step<TutorialLootPassive>((s, l) => LevelBuilder.Set(s, "_passiveCardGift", Tutorial.SlowGift())),
				Tutorial.Step<TutorielRareEnemies>(),
				Tutorial.Step<TutorialRareCard>(),
				Tutorial.Step<TutorialShop2>());
			CavemenSingleton.CavemanTutorialLauncher.StartCavemanTutorial();
			t.Wait(2f);
			t.Ok("1a-Welcome");
			t.Ok("1b-Gauge");
			t.Ok("2-Camera");
			t.Slide();
			t.Slide();
			t.Ok("3-FirstGift");

			// A tap on the enemy that the step brings kills it.
			t.Wait(2f);
			t.Ok("4-BasicAttack");
			t.Tap(t.OnlyEnemy().transform.position);
			t.Wait(2f);
			// The fight goes on until the first card is used up.
			t.Ok("5-FirstFight");
			t.Wait(31f);
			t.Ok("6a-FinishedCard");
			t.Ok("6b-FinishedCardGift");
			// Another card of the hand is selected.
			t.Ok("7-SwapCard");
			UICamera.Tap(t.Hud._handButtons[1].gameObject);
			t.Wait(1f);
			// The top card of the draw pile goes into the hand.
			t.Ok("8-DrawPileIntro");
			t.Ok("9-DrawPileUse");
			UICamera.Tap(t.Hud._topCardButton.gameObject);
			UICamera.Tap(t.Hud._handButtons[0].gameObject);
			t.Wait(1f);
			t.Ok("10-PauseShop");
			t.Wait(2f);
			t.Ok("11-BasicAttack2");
			t.Tap(t.OnlyEnemy().transform.position);
			// The enemy drops a card, which the camera shows: a tap takes it into the deck.
			t.Wait(3f);
			LootablePowerCardController drop = t.Drop();
			t.Ok("12-Loot");
			t.Tap(drop.transform.position);
			t.Wait(1f);
			t.Ok("13-AreaAttack");
			// Two enemies come; a long press rains on them; the last one drops a freeze token, and a tap takes it.
			t.Wait(2f);
			t.Ok("14-AreaAttackUse");
			t.LongPress(t.Level.PathCells[3].transform.position, 2.5f);
			t.Wait(5f);
			LootableLongerPowerTokenController token = (LootableLongerPowerTokenController)UnityEngine.Object.FindObjectsOfType(typeof(LootableLongerPowerTokenController)).Single();
			t.Ok("15-FreezeToken");
			t.Tap(token.transform.position);
			t.Wait(1f);
			t.Ok("16-SecondFight");
			t.Wait(6f);
			t.Ok("17a-GlobakAttack");
			// Two enemies come; two fingers slid down rain on the whole field.
			t.Wait(2f);
			t.Ok("17b-GlobalAttackUse");
			t.Wait(2f);
			t.SlideDownWithTwoFingers();
			t.Wait(7f);
			t.Ok("18a-ThirdFight");
			t.Wait(6f);
			t.Ok("18b-ThirdFightReward");
			t.Wait(2f);
			t.Ok("19-TigersIntro");
			// The new card on the pile goes into the hand, then kills the tiger.
			t.Ok("19b-CardTypeIntro");
			t.Wait(1f);
			UICamera.Tap(t.Hud._topCardButton.gameObject);
			UICamera.Tap(t.Hud._handButtons[2].gameObject);
			t.Wait(1f);
			t.Tap(t.OnlyEnemy().transform.position);
			t.Wait(3f);
			t.Ok("19c-CardTypeResult");
			t.Ok("19d-FourthFight");
			t.Wait(6f);
			t.Ok("19e-LootPassive");
			// The waves come again until an enemy drops a card; then taking it shows the card.
			t.Ok("20a-RareEnemies");
			t.Level.SpawnEnemy();
			t.Wait(1f);
			t.Tap(t.OnlyEnemy().transform.position);
			t.Wait(3f);
			t.Tap(t.Drop().transform.position);
			t.Ok("20b-RareCard");
			Assert.False(t.Menu.ShopButton.activeSelf);
			t.Ok("23b-Shop2");

			Assert.Null(t.Shown);
			Assert.False(t.Sequence.SequenceRunning);
			AssertTutorialEnded(true);
			// The main menu shows the shop button, and its Play leads to the choice of a mode (not the tutorial again);
			// the daily gift is given from now on.
			t.Menu.Screen.EnableMenu(true);
			Assert.True(t.Menu.ShopButton.activeSelf);
			t.Menu.Screen.StartLoadingInGame();
			t.Wait(1f);
			Assert.True(t.Menu.GameModes.gameObject.activeInHierarchy);
			Assert.Equal("Easy", Stored("LevelToSelect"));
			Assert.True(DailyGiftManager.Instance.TodayGiftAvailable);
		}

		[Fact]
		public void AfterTheTutorialATipShowsTheFirstTimeItsConditionOccursAndIsSavedAsSeen()
		{
			// A level after the tutorial: the hut's tip (the popup that it names is one of the file's).
			Tutorial t = Tutorial.Build(() => UserSettings.Instance.SetStoredValue(EEnvDict.Player, "TutorialEnded", true),
				new List<Func<ConditionnalTuto>> { Tutorial.Tip<TutoHutHit>("TutoHutHitSeen", "1b-Gauge") }, Tutorial.Step<TutorialGauge>());
			// The tutorial's steps are not made again.
			Assert.Null(t.Sequence.GetTuto<TutorialGauge>());

			// The first enemy that hits the hut brings the tip; the game waits until it is closed.
			t.Level.SpawnEnemy();
			Assert.True(t.Level.RunUntil(() => t.Shown != null, 30f));
			Assert.Equal("Tuto_1b-Gauge_Title", t.ShownKey);
			Assert.True(CavemenSingleton.InGameFlow.InTuto);
			Assert.True(t.Level.Hut.hitPointProperties.hitPoint < t.Level.Hut.hitPointProperties.maxHitPoint);
			t.Ok();
			Assert.True(CavemenSingleton.InGameFlow.InGame);
			bool seen;
			Assert.True(UserSettings.Instance.GetStoredValue(EEnvDict.eProgress, "TutoHutHitSeen", out seen) && seen);

			// The next hit brings nothing.
			int hitPoints = t.Level.Hut.hitPointProperties.hitPoint;
			t.Level.SpawnEnemy();
			Assert.True(t.Level.RunUntil(() => t.Level.Hut.hitPointProperties.hitPoint < hitPoints, 30f));
			t.Wait(1f);
			Assert.Null(t.Shown);
		}

		[Fact]
		public void TheMenuPopupsShowTheirPagesOneByOneWithNextAndBackAndAreThenDone()
		{
			Tutorial t = Tutorial.Build();
			PagedPopups popups = PagedPopups.Build(t, "TutoStart", 3);
			t.Wait(0.1f);

			// The first page: Next only; the game waits meanwhile.
			Assert.Equal("Page0(Clone)", popups.Shown.name);
			Assert.Equal("Button_Next", popups.Shown._buttonOkLabel.KeyLoc);
			Assert.False(popups.Shown._buttonBack.enabled);
			Assert.True(CavemenSingleton.InGameFlow.InTuto);
			popups.Tap("Next");
			Assert.Equal("Page1(Clone)", popups.Shown.name);
			Assert.True(popups.Shown._buttonBack.enabled);
			popups.Tap("Back");
			Assert.Equal("Page0(Clone)", popups.Shown.name);
			popups.Tap("Next");
			popups.Tap("Next");
			// The last page closes them, and they are recorded as done.
			Assert.Equal("Page2(Clone)", popups.Shown.name);
			Assert.Equal("Button_OK", popups.Shown._buttonOkLabel.KeyLoc);
			popups.Tap("Next");
			Assert.Null(AbstractValbezoPopup.PopupOnScreen);
			Assert.True(CavemenSingleton.InGameFlow.InGame);
			bool done;
			Assert.True(UserSettings.Instance.GetStoredValue(EEnvDict.Transient, "TutoStart", out done) && done);
		}

		// ---- the rules the jobs rest on ----

		/// <summary>The popup names that the tutorial's steps show (jobs-game Appendix C).</summary>
		static readonly string[] PopupNames =
		{
			"1a-Welcome", "1b-Gauge", "2-Camera", "3-FirstGift", "4-BasicAttack", "4c-SwapCard", "5-FirstFight", "6a-FinishedCard",
			"6b-FinishedCardGift", "7-SwapCard", "8-DrawPileIntro", "8-FreezeToken", "9-DrawPileUse", "10-PauseShop", "10b-GlobalAttackUse",
			"11-BasicAttack2", "12-Loot", "13-AreaAttack", "14-AreaAttackUse", "15-FreezeToken", "16-SecondFight", "17a-GlobakAttack",
			"17b-GlobalAttackUse", "18a-ThirdFight", "18b-ThirdFightReward", "19-TigersIntro", "19b-CardTypeIntro", "19c-CardTypeResult",
			"19d-FourthFight", "19e-LootPassive", "20a-RareEnemies", "20b-RareCard", "21-EndTutoInGame", "22-Deck", "23a-Shop1", "23b-Shop2",
		};

		static readonly string[] PopupsWithCards = { "3-FirstGift", "6b-FinishedCardGift", "18b-ThirdFightReward", "19e-LootPassive", "20b-RareCard" };

		[Fact]
		public void EveryPopupThatTheStepsShowIsDefinedWithItsTextsInEveryLanguageAndThoseOfTheGiftsShowTheCards()
		{
			Tutorial t = Tutorial.Build();
			foreach (string name in PopupNames)
			{
				List<LootItem> cards = new List<LootItem> { new PowerCard { Strength = 1 }, new PassiveCard { Strength = 1 } };
				if (PopupsWithCards.Contains(name))
				{
					t.Popups.ShowPopupTuto(name, cards, null);
					Assert.Equal(2, t.Shown.GetComponentsInChildren<HUDPowerCardView>().Length + t.Shown.GetComponentsInChildren<HUDPassiveCardView>().Length);
				}
				else
				{
					t.Popups.ShowPopupTuto(name, null);
				}
				Assert.Equal("Tuto_" + name + "_Title", t.ShownKey);
				Assert.Equal("Tuto_" + name + "_Desc", t.ShownDesc.KeyLoc);
				t.Ok();
			}
			try
			{
				foreach (ValbezoLocManager.AvailableLanguages language in Enum.GetValues(typeof(ValbezoLocManager.AvailableLanguages)))
				{
					ValbezoLocManager.ForceCurrentLanguage(language, true);
					Assert.All(PopupNames, name => Assert.NotEqual("Tuto_" + name + "_Desc", ValbezoLocManager.GetLocalisation("Tuto_" + name + "_Desc")));
					Assert.All(PopupNames, name => Assert.NotEqual("Tuto_" + name + "_Title", ValbezoLocManager.GetLocalisation("Tuto_" + name + "_Title")));
				}
			}
			finally
			{
				TestSetup.ResetLocalisation();
			}
		}

		[Fact]
		public void APopupHidesWhileTheGameIsPausedUnlessItBlocksAndAnUnknownNameShowsNothing()
		{
			Tutorial t = Tutorial.Build();
			t.Popups.ShowPopupTuto("13-AreaAttack", null);
			CavemenSingleton.InGameFlow.Pause();
			Assert.Null(t.Shown);
			CavemenSingleton.InGameFlow.Resume();
			Assert.Equal("Tuto_13-AreaAttack_Title", t.ShownKey);

			// A blocking popup catches the touches around it and stays through a pause.
			t.Popups.ShowPopupTuto("23a-Shop1", null, true);
			Assert.NotNull(t.Shown.GetComponent<BoxCollider>());
			CavemenSingleton.InGameFlow.Pause();
			Assert.Equal("Tuto_23a-Shop1_Title", t.ShownKey);
			CavemenSingleton.InGameFlow.Resume();

			// A name that the file does not define hides the popup on screen and shows none.
			t.Popups.ShowPopupTuto("NoSuchPopup", null);
			Assert.Null(t.Shown);
		}

		[Fact]
		public void TwoTipsThatComeAtOnceShowOneAfterTheOtherAndATipAlreadySeenNeverComes()
		{
			Tutorial t = Tutorial.Build(() =>
				{
					UserSettings.Instance.SetStoredValue(EEnvDict.Player, "TutorialEnded", true);
					UserSettings.Instance.SetStoredValue(EEnvDict.eProgress, "SeenBefore", true);
				},
				new List<Func<ConditionnalTuto>>
				{
					Tutorial.Tip<TutoHutHit>("SeenBefore", "2-Camera"),
					Tutorial.Tip<TutoHutHit>("HutFirst", "1b-Gauge"),
					Tutorial.Tip<TutoHutHit>("HutSecond", "13-AreaAttack"),
				});
			t.Level.SpawnEnemy();
			Assert.True(t.Level.RunUntil(() => t.Shown != null, 30f));
			Assert.Equal("Tuto_1b-Gauge_Title", t.ShownKey);
			t.Ok();
			Assert.Equal("Tuto_13-AreaAttack_Title", t.ShownKey);
			t.Ok();
			Assert.Null(t.Shown);
		}

		[Fact]
		public void TheTipsStartAsSoonAsTheTutorialEndsInTheSameLevel()
		{
			Tutorial t = Tutorial.Build(null, new List<Func<ConditionnalTuto>> { Tutorial.Tip<TutoHutHit>("TutoHutHitSeen", "1b-Gauge") },
				Tutorial.Step<TutorialShop2>());
			CavemenSingleton.CavemanTutorialLauncher.StartCavemanTutorial();
			t.Level.SpawnEnemy();
			t.Ok("23b-Shop2");
			AssertTutorialEnded(true);

			Assert.True(t.Level.RunUntil(() => t.Shown != null, 30f));
			Assert.Equal("Tuto_1b-Gauge_Title", t.ShownKey);
		}

		// ---- helpers ----

		/// <summary>
		/// The HUD's tutorial popups of several pages: a TutoPopupsManager with one controller of that name, whose pages
		/// (popup prefabs) have a Next button that shows the label of their first argument and a Back button.
		/// </summary>
		sealed class PagedPopups
		{
			public static PagedPopups Build(Tutorial t, string name, int pages)
			{
				GameObject holder = new GameObject("TutoPopups");
				holder.SetActive(false);
				holder.transform.parent = t.Ui.transform;
				new GameObject("Anchor").AddComponent<AnchorCenter>().transform.parent = holder.transform;
				TutoPopupsController controller = holder.AddComponent<TutoPopupsController>();
				LevelBuilder.Set(controller, "_name", name);
				controller._tutoPopups = new GameObject[pages];
				for (int i = 0; i < pages; i++)
				{
					GameObject page = TestWorld.Prefab("Page" + i);
					TutoPopup popup = page.AddComponent<TutoPopup>();
					popup._buttonOkLabel = TestWorld.Button(page, "Next", page, "OnClickNext", typeof(BoxCollider)).AddComponent<UILabelValbezo>();
					popup._buttonBack = TestWorld.Button(page, "Back", page, "OnClickBack", typeof(BoxCollider)).AddComponent<UIButton>();
					controller._tutoPopups[i] = page;
				}
				holder.AddComponent<TutoPopupsManager>();
				holder.SetActive(true);
				return new PagedPopups();
			}

			public TutoPopup Shown
			{
				get { return (TutoPopup)AbstractValbezoPopup.PopupOnScreen; }
			}

			public void Tap(string button)
			{
				UICamera.Tap(Shown.transform.Find(button).gameObject);
				EngineLoop.Frame(Frame);
			}
		}

		static string Stored(string key)
		{
			string value;
			UserSettings.Instance.GetStoredValue(EEnvDict.Player, key, out value);
			return value;
		}

		static void AssertTutorialEnded(bool ended)
		{
			bool value;
			Assert.True(UserSettings.Instance.GetStoredValue(EEnvDict.Player, "TutorialEnded", out value));
			Assert.Equal(ended, value);
		}

		/// <summary>
		/// The tutorial's level on a new save: a level (LevelBuilder, whose waves' enemies drop a card) with what the game
		/// scene and the level add for the tutorial: the UI root with its two cameras and the main menu, the tutorial popups,
		/// the arrows, the level manager, the game camera with its input and gestures, the player's cards, the powers and
		/// the loot, the HUD, and the tutorial launcher with its sequence of steps (prefabs, in order) and its tips.
		/// </summary>
		sealed class Tutorial : PlayedLevel
		{
			public TutorielPopupManager Popups;
			public SequentialTutoManager Sequence;
			public ConditionalTutoManager Tips;
			public DeckManager Deck;
			public HUDInGameController Hud;
			public GameObject Ui;
			public MainMenu Menu;

			/// <summary>The main menu of the game scene: its shop button and the mode choice that its Play opens.</summary>
			public sealed class MainMenu
			{
				public MainMenuCavemenScreen Screen;
				public GameObject ShopButton;
				public UIPanel GameModes;
			}

			/// <summary>A step's prefab: its type, its inspector values set once the level is there.</summary>
			public sealed class StepPrefab
			{
				public Type Type;
				public Action<AbstractTuto, Tutorial> Configure;
			}

			public static StepPrefab Step<T>(Action<T, Tutorial> configure = null) where T : AbstractTuto
			{
				return new StepPrefab { Type = typeof(T), Configure = (s, l) => { if (configure != null) configure((T)s, l); } };
			}

			/// <summary>An enemy prefab (a copy of the level's, awake once copied), which drops what the card asset gives, if any.</summary>
			public Character EnemyPrefab(LootItemGen drop = null)
			{
				GameObject prefab = (GameObject)UnityEngine.Object.Instantiate(Level.EnemyPrefab);
				prefab.transform.parent = TestWorld.Prefab("Enemies").transform;
				prefab.SetActive(true);
				Character enemy = prefab.GetComponent<Character>();
				LevelBuilder.Set(enemy, "_lootTableSet", drop == null ? null : LevelBuilder.Drops(Level.Root, drop));
				return enemy;
			}

			/// <summary>A card asset that gives a fire rock card of that damage.</summary>
			public static PowerCardGen Gift(int damage)
			{
				PowerCardGen gen = TestWorld.CardGen(damage);
				((FixedStat<PowerCard.EEffectType>)gen.GetStat("effectType")).Value = PowerCard.EEffectType.FIRE;
				((FixedStat<float>)gen.GetStat("cooldownGlobal")).Value = 30f;
				return gen;
			}

			/// <summary>A card asset that gives a slow passive card.</summary>
			public static PassiveCardGen SlowGift()
			{
				PassiveCardGen gen = new PassiveCardGen();
				gen.CreateAllStats();
				((FixedStat<int>)gen.GetStat("strength")).Value = 1;
				((FixedStat<PassiveCard.EPassiveEffect>)gen.GetStat("passiveEffect")).Value = PassiveCard.EPassiveEffect.SLOW;
				return gen;
			}

			public static Tutorial Build(params StepPrefab[] steps)
			{
				return Build(null, null, steps);
			}

			/// <summary><paramref name="save"/> sets what the save holds before the level starts; <paramref name="tips"/> are the tips' prefabs.</summary>
			public static Tutorial Build(Action save, List<Func<ConditionnalTuto>> tips, params StepPrefab[] steps)
			{
				NewSave();
				if (save != null)
				{
					save();
				}
				Tutorial t = new Tutorial();
				t.Level = LevelBuilder.Build(8, l =>
				{
					l.EnemyPrefab.layer = LayerMask.NameToLayer("Hittable");
					// The waves' enemies drop a card.
					LevelBuilder.Set(l.EnemyPrefab.GetComponent<Character>(), "_lootTableSet", LevelBuilder.Drops(l.Root, Gift(100)));
				});
				TestSetup.ClearStatic(typeof(InputStateMachine), "_instance");
				Input.SetMouse(Vector2.zero, false);

				t.BuildUi();
				t.BuildScene();
				t.BuildCameraAndCards();
				t.BuildHud();
				t.BuildTutorials(tips ?? new List<Func<ConditionnalTuto>>(), steps);
				EngineLoop.Frame(Frame);
				return t;
			}

			/// <summary>As the game's first launch does: an empty save, then the first save's values.</summary>
			static void NewSave()
			{
				TestSetup.ClearStatic(typeof(UserSettings), "_instance");
				UserSettingsSerialization.CleanSave();
				TestSetup.ClearInstances(typeof(UserSettings), typeof(DailyGiftManager));
				SaveInitializer.InitFirstSave();
				// No popup of an earlier game is shown or waiting.
				TestSetup.ClearPopupQueue();
			}

			/// <summary>A tip's prefab (made with the level): the save entry that records it was seen, the popup it shows.</summary>
			public static Func<ConditionnalTuto> Tip<T>(string saveEntry, string popup) where T : ConditionnalTuto
			{
				return () =>
				{
					T tip = LevelBuilder.Loaded(TestWorld.Prefab(typeof(T).Name).AddComponent<T>());
					LevelBuilder.Set(tip, "_saveEntry", saveEntry);
					LevelBuilder.Set(tip, "_popupName", popup);
					return tip;
				};
			}

			void BuildUi()
			{
				Ui = TestWorld.UiRoot();
				GameObject camera = TestWorld.Child(Ui, "Camera_HUD", typeof(Camera), typeof(UICamera));
				GameObject anchor = TestWorld.Child(camera, "Anchor", typeof(AnchorCenter));
				Ui.AddComponent<NavigationManager>();

				GameObject menu = TestWorld.Child(anchor, "MainMenu");
				menu.SetActive(false);
				menu.AddComponent<UIPanel>();
				Menu = new MainMenu { Screen = menu.AddComponent<MainMenuCavemenScreen>(), ShopButton = TestWorld.Child(menu, "Shop") };
				Menu.GameModes = TestWorld.Child(anchor, "GameMode").AddComponent<UIPanel>();
				Menu.GameModes.gameObject.SetActive(false);
				LevelBuilder.Set(Menu.Screen, "_shopButton", Menu.ShopButton);
				LevelBuilder.Set(Menu.Screen, "_gameModeMenu", Menu.GameModes);
				LevelBuilder.Set(Menu.Screen, "_loadingPanel", TestWorld.Child(anchor, "Loading").AddComponent<UIPanel>());
				LevelBuilder.Set(Menu.Screen, "_money", TestWorld.Child(menu, "Money").AddComponent<UILabel>());
				LevelBuilder.Set(Menu.Screen, "_bestScore", TestWorld.Child(menu, "BestScore").AddComponent<UILabel>());
				LevelBuilder.Set(Menu.Screen, "_leaveButton", TestWorld.Child(menu, "Leave"));
				menu.SetActive(true);

				Popups = LevelBuilder.Loaded(new GameObject("TutorielPopupManager").AddComponent<TutorielPopupManager>());
				LevelBuilder.Set(Popups, "_popupTransformParent", anchor.transform);
				LevelBuilder.Set(Popups, "_popupText", PopupPrefab<PopupTutoText>("PopupTutoText"));
				LevelBuilder.Set(Popups, "_popupLongText", PopupPrefab<PopupTutoText>("PopupTutoLongText"));
				LevelBuilder.Set(Popups, "_popupSprite", SpritePopupPrefab("PopupTutoSprite"));
				LevelBuilder.Set(Popups, "_popupLongTextSprite", SpritePopupPrefab("PopupTutoLongTextSprite"));
				GameObject mesh = PopupPrefab<PopupTutoMesh>("PopupTutoMesh");
				PopupTutoMesh meshPopup = mesh.GetComponent<PopupTutoMesh>();
				LevelBuilder.Set(meshPopup, "_meshTransform", TestWorld.Child(mesh, "Mesh").transform);
				foreach (string character in new[] { "_human", "_thrower", "_triceratops", "_tRex", "_mammouth", "_tiger", "_elite", "_super" })
				{
					LevelBuilder.Set(meshPopup, character, TestWorld.Prefab(character));
				}
				LevelBuilder.Set(Popups, "_popupMesh", mesh);

				FeedbackArrowManager arrows = LevelBuilder.Loaded(new GameObject("FeedbackArrowManager").AddComponent<FeedbackArrowManager>());
				Pool arrowPool = (Pool)LevelBuilder.Get(arrows, "_arrowPool");
				arrowPool.Prefab = TestWorld.Prefab("Arrow");
				arrowPool.PoolSize = 4;
			}

			void BuildScene()
			{
				// The level manager, whose tutorial ground is this level.
				GameObject managers = new GameObject("Managers");
				managers.SetActive(false);
				LevelManager.MissionData[] missions = new LevelManager.MissionData[Enum.GetValues(typeof(MissionManager.EMissionDifficulty)).Length];
				for (int i = 0; i < missions.Length; i++)
				{
					missions[i] = new LevelManager.MissionData { LevelGround = Level.Root, LevelPrefab = new List<GameObject>() };
				}
				LevelManager levels = LevelBuilder.Loaded(managers.AddComponent<LevelManager>());
				LevelBuilder.Set(levels, "_missionData", missions);
				// As LevelManager.LoadSelectedLevel does: this level is the one loaded.
				LevelBuilder.Set(levels, "_levelSelected", Level.Root);
				PlayerCardManager cards = LevelBuilder.Loaded(managers.AddComponent<PlayerCardManager>());
				LevelBuilder.Set(LevelBuilder.Loaded(managers.AddComponent<PlayerCardAutoSelection>()), "_manager", cards);
				managers.SetActive(true);
			}

			void BuildCameraAndCards()
			{
				GameObject powers = new GameObject("Powers");
				powers.SetActive(false);
				// The powers' tables: rock projectiles (fire ones with their flames), their cooldown and flight, the duration of
				// a card by rarity; the passives': a slow of strength 1 locks a turn.
				PowerManager powerTables = LevelBuilder.Loaded(powers.AddComponent<PowerManager>());
				LevelBuilder.PowerTables(powerTables, 1f, PowerCard.EEffectType.FIRE);
				LevelBuilder.PowerFlight(powerTables, 60f, rarity => 20f, (PowerCard.ERarity[])Enum.GetValues(typeof(PowerCard.ERarity)));
				LevelBuilder.SlowTable(LevelBuilder.Loaded(powers.AddComponent<PassiveCardManager>()), 1);
				LevelBuilder.Rain(powers);
				LongerPowerTokenManager tokens = LevelBuilder.Loaded(powers.AddComponent<LongerPowerTokenManager>());
				LevelBuilder.Set(tokens, "_tokenSettings", new List<float> { 3f });
				LevelBuilder.Set(tokens, "_lootTokenFromLevel0", true);
				LevelBuilder.LootPools(LevelBuilder.Loaded(powers.AddComponent<InGameLootManager>()), new Dictionary<string, GameObject>
				{
					{ "_powerCardPool", LevelBuilder.Lootable<LootablePowerCardController>("LootableCard") },
					{ "_longerPowerTokenPool", LevelBuilder.Lootable<LootableLongerPowerTokenController>("LootableToken") },
				});
				// The floating damage texts that characters write when hit.
				LevelBuilder.FloatingTexts<UILabelValbezo>(LevelBuilder.Loaded(powers.AddComponent<AnimatedTextManager>()), "HitNormalAnimation", "HitCritiqueAnimation", "FreezePowerFeedback");
				powers.SetActive(true);

				Camera = LevelBuilder.GameCamera(4f * LevelBuilder.CellHeight, 60f, false);
				GameObject camera = Camera.gameObject;
				LevelBuilder.Loaded(camera.AddComponent<CameraController>());
				camera.AddComponent<InGameInputController>();
				LevelBuilder.Loaded(camera.AddComponent<TouchInputController>());
				camera.SetActive(true);

				Deck = LevelBuilder.Loaded(new GameObject("Deck").AddComponent<DeckManager>());

				EngineLoop.AfterUpdate -= LevelBuilder.TriggerContacts;
				EngineLoop.AfterUpdate += LevelBuilder.TriggerContacts;
				LevelBuilder.Gestures(true);
			}

			/// <summary>The in-game HUD: the hut's gauge, the hand (four sockets of a power and a passive view), the draw pile.</summary>
			void BuildHud()
			{
				GameObject hud = TestWorld.Child(Ui, "HUDInGame");
				hud.SetActive(false);
				Hud = LevelBuilder.Loaded(hud.AddComponent<HUDInGameController>());
				Hud.HUDInGamePanel = hud.AddComponent<UIPanel>();
				LevelBuilder.Loaded(hud.AddComponent<HUDInGameCardEffectManager>());
				Hud._hutLifeController = TestWorld.Child(hud, "HutLife").AddComponent<HUDLifeController>();
				Hud._hutLifeController._hpBar = TestWorld.Child(Hud._hutLifeController.gameObject, "HitPoints").AddComponent<UIFilledSprite>();
				for (int i = 0; i < 4; i++)
				{
					GameObject socket = TestWorld.Child(hud, "Hand" + i);
					socket.AddComponent<BoxCollider>();
					HandButton button = socket.AddComponent<HandButton>();
					LevelBuilder.Set(button, "_hudInGame", Hud);
					LevelBuilder.Set(button, "_selectionGlow", TestWorld.Child(socket, "Glow").AddComponent<UISprite>());
					Hud._handButtons[i] = button;
					Hud._powerCardViews[i] = PowerView(socket, "Power");
					Hud._passiveViews[i] = PassiveView(socket, "Passive");
				}
				GameObject pile = TestWorld.Child(hud, "DrawPile");
				Hud._powerControllerTop = PowerView(pile, "PowerTopCard");
				Hud._passiveControllerTop = PassiveView(pile, "PassiveTopCard");
				Hud._cardFaceDownTop = TestWorld.Child(pile, "FaceDownTop");
				Hud._cardFaceDownBottom = TestWorld.Child(pile, "FaceDownBottom").AddComponent<UISprite>();
				Hud._cardNumber = TestWorld.Child(pile, "CardNumber").AddComponent<UILabel>();
				LevelBuilder.Set(Hud, "_spriteTimerTopCard", TestWorld.Child(pile, "Timer").AddComponent<UIFilledSprite>());
				pile.AddComponent<BoxCollider>();
				Hud._topCardButton = pile.AddComponent<CardButtonHeap>();
				LevelBuilder.Set(Hud._topCardButton, "_hudIngameController", Hud);
				LevelBuilder.Set(Hud._topCardButton, "_highlight", TestWorld.Child(pile, "Highlight").AddComponent<UISprite>());
				// The card views start before the HUD hides those that hold no card.
				Hud.enabled = false;
				hud.SetActive(true);
				EngineLoop.Frame(0f);
				Hud.enabled = true;
			}

			HUDPowerCardView PowerView(GameObject parent, string name)
			{
				GameObject card = TestWorld.Child(parent, name);
				card.SetActive(false);
				HUDPowerCardView view = card.AddComponent<HUDPowerCardView>();
				foreach (string sprite in new[] { "_cardBackground", "_cardEliteBackground", "_strength", "_strengthBackground", "_powerType", "_bgUniqueUse" })
				{
					LevelBuilder.Set(view, sprite, TestWorld.Child(card, sprite).AddComponent<UISprite>());
				}
				LevelBuilder.Loaded(card.AddComponent<SimpleFx>());
				HUDPowerControllerView controller = LevelBuilder.Loaded(card.AddComponent<HUDPowerControllerView>());
				LevelBuilder.Set(controller, "_hudInGameController", Hud);
				foreach (string sprite in new[] { "_durationTimer", "_globalCountdown", "_feedbackBlocked" })
				{
					LevelBuilder.Set(controller, sprite, TestWorld.Child(card, sprite).AddComponent<UIFilledSprite>());
				}
				TestWorld.Child(card, "Glow").AddComponent<TweenColor>();
				card.SetActive(true);
				return view;
			}

			HUDPassiveCardView PassiveView(GameObject parent, string name)
			{
				GameObject card = TestWorld.Child(parent, name);
				card.SetActive(false);
				HUDPassiveCardView view = card.AddComponent<HUDPassiveCardView>();
				foreach (string sprite in new[] { "_cardBackground", "_cardEliteBackground", "_strength", "_strengthBackground", "_passiveType", "_bgUniqueUse" })
				{
					LevelBuilder.Set(view, sprite, TestWorld.Child(card, sprite).AddComponent<UISprite>());
				}
				LevelBuilder.Set(LevelBuilder.Loaded(card.AddComponent<HUDPassiveControllerView>()), "_passiveFeedback", LevelBuilder.Loaded(TestWorld.Child(card, "Feedback").AddComponent<SimpleFx>()));
				card.SetActive(true);
				return view;
			}

			void BuildTutorials(List<Func<ConditionnalTuto>> tips, StepPrefab[] steps)
			{
				GameObject tutorials = new GameObject("Tutorials");
				tutorials.SetActive(false);
				Tips = tutorials.AddComponent<ConditionalTutoManager>();
				LevelBuilder.Set(Tips, "_tutoListPrefab", tips.Select(tip => tip()).ToList());
				Sequence = tutorials.AddComponent<SequentialTutoManager>();
				List<AbstractTuto> prefabs = new List<AbstractTuto>();
				foreach (StepPrefab step in steps)
				{
					GameObject prefab = TestWorld.Prefab(step.Type.Name);
					AbstractTuto tuto = (AbstractTuto)LevelBuilder.Loaded(prefab.AddComponent(step.Type));
					step.Configure(tuto, this);
					prefabs.Add(tuto);
				}
				LevelBuilder.Set(Sequence, "_tutoListPrefab", prefabs);
				CavemanTutorialLauncher launcher = tutorials.AddComponent<CavemanTutorialLauncher>();
				LevelBuilder.Set(launcher, "_tutoSequence", Sequence);
				LevelBuilder.Set(launcher, "_conditionalTutoManager", Tips);
				tutorials.SetActive(true);
			}

			// A tutorial popup as its prefab holds it: title, text, background and the OK button.
			static GameObject PopupPrefab<T>(string name) where T : PopupTuto
			{
				GameObject root = TestWorld.Prefab(name);
				root.AddComponent<UIPanel>();
				T popup = root.AddComponent<T>();
				LevelBuilder.Set(popup, "_title", TestWorld.Child(root, "Title").AddComponent<UILabelValbezo>());
				LevelBuilder.Set(popup, "_desc", TestWorld.Child(root, "Desc").AddComponent<UILabelValbezo>());
				LevelBuilder.Set(popup, "_background", TestWorld.Child(root, "Background").AddComponent<UISprite>());
				GameObject ok = TestWorld.Button(root, "Ok", root, "OnClickOK", typeof(BoxCollider));
				LevelBuilder.Set(popup, "_button", ok.AddComponent<UIButton>());
				return root;
			}

			// The popup that shows cards: a card holds a power and a passive view, each with its sprites.
			static GameObject SpritePopupPrefab(string name)
			{
				GameObject root = PopupPrefab<PopupTutoSprite>(name);
				GameObject card = TestWorld.Prefab("TutoCard");
				foreach (string view in new[] { "PowerCard", "PassiveCard" })
				{
					GameObject face = TestWorld.Child(card, view);
					foreach (string sprite in new[] { "_cardBackground", "_cardEliteBackground", "_strength", "_strengthBackground", "_type", "_bgUniqueUse" })
					{
						TestWorld.Child(face, sprite).AddComponent<UISprite>();
					}
				}
				HUDPowerCardView power = card.transform.Find("PowerCard").gameObject.AddComponent<HUDPowerCardView>();
				HUDPassiveCardView passive = card.transform.Find("PassiveCard").gameObject.AddComponent<HUDPassiveCardView>();
				foreach (string sprite in new[] { "_cardBackground", "_cardEliteBackground", "_strength", "_strengthBackground", "_bgUniqueUse" })
				{
					LevelBuilder.Set(power, sprite, power.transform.Find(sprite).GetComponent<UISprite>());
					LevelBuilder.Set(passive, sprite, passive.transform.Find(sprite).GetComponent<UISprite>());
				}
				LevelBuilder.Set(power, "_powerType", power.transform.Find("_type").GetComponent<UISprite>());
				LevelBuilder.Set(passive, "_passiveType", passive.transform.Find("_type").GetComponent<UISprite>());
				PopupTutoSprite popup = root.GetComponent<PopupTutoSprite>();
				LevelBuilder.Set(popup, "_cardGO", card);
				LevelBuilder.Set(popup, "_cardTransform", TestWorld.Child(root, "Cards").transform);
				LevelBuilder.Set(popup, "_cardAloneTransform", TestWorld.Child(root, "CardAlone").transform);
				return root;
			}

			// ---- what the player sees and does ----

			/// <summary>The tutorial popup on screen, or null.</summary>
			public PopupTuto Shown
			{
				get
				{
					foreach (PopupTuto popup in UnityEngine.Object.FindObjectsOfType(typeof(PopupTuto)))
					{
						if (popup.gameObject.activeInHierarchy)
						{
							return popup;
						}
					}
					return null;
				}
			}

			public UILabelValbezo ShownTitle
			{
				get { return (UILabelValbezo)LevelBuilder.Get(Shown, "_title"); }
			}

			public UILabelValbezo ShownDesc
			{
				get { return (UILabelValbezo)LevelBuilder.Get(Shown, "_desc"); }
			}

			/// <summary>The title key of the popup on screen (its text is that key's text).</summary>
			public string ShownKey
			{
				get
				{
					PopupTuto shown = Shown;
					if (shown == null)
					{
						return null;
					}
					Assert.Equal(ValbezoLocManager.GetLocalisation(ShownTitle.KeyLoc), ShownTitle.text);
					return ShownTitle.KeyLoc;
				}
			}

			/// <summary>The popup of that name is on screen: a tap on its OK button.</summary>
			public void Ok(string name)
			{
				Assert.Equal("Tuto_" + name + "_Title", ShownKey);
				Ok();
			}

			/// <summary>The only enemy in the level.</summary>
			public Character OnlyEnemy()
			{
				return (Character)UnityEngine.Object.FindObjectsOfType(typeof(Character)).Single();
			}

			/// <summary>The only card lying on the ground.</summary>
			public LootablePowerCardController Drop()
			{
				return (LootablePowerCardController)UnityEngine.Object.FindObjectsOfType(typeof(LootablePowerCardController)).Single();
			}

			/// <summary>A tap on the OK button of the popup on screen.</summary>
			public void Ok()
			{
				UICamera.Tap(Shown.transform.Find("Ok").gameObject);
				EngineLoop.Frame(Frame);
			}

			/// <summary>A finger down on the screen, slid for a while, then up: the camera moves.</summary>
			public void Slide()
			{
				Vector2 from = new Vector2(300f, 300f);
				Input.SetMouse(from, true);
				EngineLoop.Frame(Frame);
				for (int i = 1; i <= 10; i++)
				{
					Input.SetMouse(from + new Vector2(0f, 15f * i), true);
					EngineLoop.Frame(Frame);
				}
				Input.SetMouse(from + new Vector2(0f, 150f), false);
				EngineLoop.Frame(Frame);
			}

			/// <summary>Two fingers put down side by side, slid down the screen together, then lifted.</summary>
			public void SlideDownWithTwoFingers()
			{
				for (int i = 0; i <= 10; i++)
				{
					TouchPhase phase = i == 0 ? TouchPhase.Began : TouchPhase.Moved;
					Input.SetTouches(new Touch { fingerId = 0, position = new Vector2(400f, 500f - 20f * i), phase = phase },
						new Touch { fingerId = 1, position = new Vector2(500f, 500f - 20f * i), phase = phase });
					EngineLoop.Frame(Frame);
				}
				Input.SetTouches(new Touch { fingerId = 0, position = new Vector2(400f, 300f), phase = TouchPhase.Ended },
					new Touch { fingerId = 1, position = new Vector2(500f, 300f), phase = TouchPhase.Ended });
				EngineLoop.Frame(Frame);
				Input.SetTouches();
				EngineLoop.Frame(Frame);
			}
		}
	}
}
