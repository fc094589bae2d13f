using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Valbezo.Game;
using Xunit;

namespace Valbezo.Tests
{
	/// <summary>The first-launch tutorial from the menu's Play through its level, the in-game tips and the tutorial popups.</summary>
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
			TestSetup.DropDeadListeners();
		}

		// ---- one test a job ----

		[Fact]
		public void TheWholeSequenceRunsToItsEndThenTheTipsAndTheMenuSeeTheTutorialEnded()
		{
			// After the start's first steps (welcome, gauge, camera), the tutorial level's.
			Tutorial t = Tutorial.Build(null,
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
			// A new save's menu has no shop; its Play loads the tutorial's level, which starts the tutorial.
			Assert.False(LevelBuilder.Shown("MainMenu/Shop"));
			t.Play();
			Assert.Equal(MissionManager.EMissionDifficulty.E_TUTORIAL, CavemenSingleton.LevelManager.GetSelectedDifficulty());

			// The camera goes to the hut, then the welcome shows; the game waits for the player.
			Assert.True(LevelBuilder.RunUntil(() => t.Shown != null, 10f));
			Assert.Equal(ValbezoLocManager.GetLocalisation("Tuto_1a-Welcome_Desc"), t.ShownDesc.text);
			Assert.True(CavemenSingleton.InGameFlow.InTuto);
			t.Ok("1a-Welcome");
			t.Ok("1b-Gauge");
			t.Ok("2-Camera");
			Assert.Null(t.Shown);
			Assert.True(CavemenSingleton.InGameFlow.InGame);
			// Two slides of the camera end the camera step; the first card is given, selected, and not used up meanwhile.
			t.Slide();
			Assert.Null(t.Shown);
			t.Slide();
			PowerCard gift = (PowerCard)t.Deck.PlayerHandCards[0];
			Assert.Equal(100, gift.Damage);
			Assert.Same(t.Deck.PowerControllersByCard[gift], t.Deck.GetSelectedPower());
			Assert.False(PowerController.Consummable);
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
			Assert.True(LevelBuilder.RunUntil(() => UnityEngine.Object.FindObjectsOfType(typeof(LootableLongerPowerTokenController)).Length > 0, 10f));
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
			// (once the card's cooldown is over)
			t.Wait(2f);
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
			t.Ok("23b-Shop2");
			Assert.Null(t.Shown);
			Assert.False(t.Sequence.SequenceRunning);
			AssertTutorialEnded(true);

			// The tips start in the same level: the hut's first hit brings its tip.
			t.Level.SpawnEnemy();
			Assert.True(LevelBuilder.RunUntil(() => t.Shown != null, 30f));
			t.Ok("1b-Gauge");

			// Back in the menu: the shop button shows, Play leads to the choice of a mode.
			LevelBuilder.Tap("HUDInGame(Clone)/Controls/Pause");
			LevelBuilder.Tap("Pause/BackToMenu");
			Assert.True(LevelBuilder.WaitForScreen("MainMenu", 5f));
			Assert.True(LevelBuilder.Shown("MainMenu/Shop"));
			LevelBuilder.Tap("MainMenu/Play");
			Assert.True(LevelBuilder.Shown("GameMode"));
			Assert.Equal("Easy", Stored("LevelToSelect"));
		}

		[Fact]
		public void ATutorialStartedAgainAfterItsGiftsWereSavedBeginsWithAnEmptyHand()
		{
			Tutorial t = Tutorial.Build(null);
			// An earlier launch left the tutorial after its gifts, which the collection kept: more than a hand.
			for (int i = 0; i < 6; i++)
			{
				CavemenSingleton.PlayerCardManager.AddPowerCard(new PowerCard { Damage = 7, ProjectileType = PowerCard.EProjectileType.ROCK, EffectType = PowerCard.EEffectType.FIRE });
			}
			t.Play();
			Assert.True(LevelBuilder.RunUntil(() => t.Shown != null, 10f));
			Assert.All(t.Deck.PlayerHandCards, c => Assert.Null(c));
			Assert.Equal(0, t.Deck.CardRemainingInPile);
		}

		[Fact]
		public void AfterTheTutorialTheScenesTipsShowTheFirstTimeTheirConditionOccursAndAreSavedAsSeen()
		{
			// A level after the tutorial, which ended in an earlier game.
			Tutorial t = Tutorial.AfterTheTutorial();
			// The tutorial's steps are not made again; the multiplier's tip shows as the level is there, and the game waits.
			Assert.Null(t.Sequence.GetTuto<TutorialGauge>());
			Assert.True(LevelBuilder.RunUntil(() => t.Shown != null, 5f));
			Assert.True(CavemenSingleton.InGameFlow.InTuto);
			t.Ok("Multiplier");
			Assert.True(CavemenSingleton.InGameFlow.InGame);

			// The first enemy that hits the hut brings the hut's tip.
			t.Level.SpawnEnemy();
			Assert.True(LevelBuilder.RunUntil(() => t.Shown != null, 30f));
			Assert.True(t.Level.Hut.hitPointProperties.hitPoint < t.Level.Hut.hitPointProperties.maxHitPoint);
			t.Ok("1b-Gauge");
			Assert.Null(t.Shown);
			bool seen;
			Assert.True(UserSettings.Instance.GetStoredValue(EEnvDict.eProgress, "TutoMultiplierSeen", out seen) && seen);
			Assert.True(UserSettings.Instance.GetStoredValue(EEnvDict.eProgress, "TutoHutHitSeen", out seen) && seen);

			// The next hit brings nothing.
			int hitPoints = t.Level.Hut.hitPointProperties.hitPoint;
			t.Level.SpawnEnemy();
			Assert.True(LevelBuilder.RunUntil(() => t.Level.Hut.hitPointProperties.hitPoint < hitPoints, 30f));
			t.Wait(1f);
			Assert.Null(t.Shown);
		}

		[Fact]
		public void ATipWhoseConditionOccursTwiceWhileAnotherShowsComesOnce()
		{
			Tutorial t = Tutorial.AfterTheTutorial();
			Assert.True(LevelBuilder.RunUntil(() => t.Shown != null, 5f));
			// Paused twice while the multiplier's tip is on screen: the pause's tip waits, then shows once.
			for (int i = 0; i < 2; i++)
			{
				LevelBuilder.Tap("HUDInGame(Clone)/Controls/Pause");
				LevelBuilder.Tap("Pause/Resume");
			}
			t.Ok("Multiplier");
			t.Ok("10-PauseShop");
			t.Wait(1f);
			Assert.Null(t.Shown);
		}

		[Fact]
		public void TheFirstGameAfterTheTutorialShowsTheStartPopupsPageByPageWithNextAndBackAndTheNextGameNone()
		{
			// Start's own level of the easy mode (the tests' levels hold no paged popups), on a new save.
			LevelBuilder game = new LevelBuilder { Cells = 0 }.FirstLaunch().Play();

			// The first page: Next only.
			Assert.True(LevelBuilder.RunUntil(() => Page != null, 10f));
			Assert.Equal("TutoStart0(Clone)", Page.name);
			Assert.Equal("Button_Next", Page._buttonOkLabel.KeyLoc);
			Assert.False(Page._buttonBack.enabled);
			Assert.True(LevelBuilder.RunUntil(() => CavemenSingleton.InGameFlow.InGame, 10f));
			TapPage("Next");
			// The last page: OK and Back; the game waits meanwhile.
			Assert.Equal("TutoStart1(Clone)", Page.name);
			Assert.Equal("Button_OK", Page._buttonOkLabel.KeyLoc);
			Assert.True(Page._buttonBack.enabled);
			Assert.True(CavemenSingleton.InGameFlow.InTuto);
			TapPage("Back");
			Assert.Equal("TutoStart0(Clone)", Page.name);
			TapPage("Next");
			TapPage("Next");
			// OK closes them, and they are recorded as done.
			Assert.Null(AbstractValbezoPopup.PopupOnScreen);
			Assert.True(CavemenSingleton.InGameFlow.InGame);
			bool done;
			Assert.True(UserSettings.Instance.GetStoredValue(EEnvDict.Transient, "TutoStart", out done) && done);

			// The next game shows none.
			Assert.True(LevelBuilder.RunUntil(() => CavemenSingleton.HUDInGameController != null, 10f));
			LevelBuilder.Tap("HUDInGame(Clone)/Controls/Pause");
			LevelBuilder.Tap("Pause/BackToMenu");
			LevelBuilder.RunFrames(3f);
			game.Play();
			Assert.True(LevelBuilder.RunUntil(() => CavemenSingleton.HUDInGameController != null && CavemenSingleton.InGameFlow.InGame, 10f));
			LevelBuilder.RunFrames(1f);
			Assert.Null(AbstractValbezoPopup.PopupOnScreen);
		}

		// ---- the rules the jobs rest on ----

		/// <summary>The popup names that the tutorial's steps show, each defined in the tutorial popups' file.</summary>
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
			Tutorial t = Tutorial.AfterTheTutorial();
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
			// A level after the tutorial, whose tips were seen in an earlier game; the pause is the HUD's, the resume the pause screen's.
			Tutorial t = Tutorial.Build(LevelBuilder.TutorialEnded);
			t.Play();
			t.Popups.ShowPopupTuto("13-AreaAttack", null);
			LevelBuilder.Tap("HUDInGame(Clone)/Controls/Pause");
			Assert.Null(t.Shown);
			LevelBuilder.Tap("Pause/Resume");
			Assert.Equal("Tuto_13-AreaAttack_Title", t.ShownKey);

			// A blocking popup catches the touches around it and stays through a pause.
			t.Popups.ShowPopupTuto("23a-Shop1", null, true);
			Assert.NotNull(t.Shown.GetComponent<BoxCollider>());
			LevelBuilder.Tap("HUDInGame(Clone)/Controls/Pause");
			Assert.Equal("Tuto_23a-Shop1_Title", t.ShownKey);
			LevelBuilder.Tap("Pause/Resume");

			// A name that the file does not define hides the popup on screen and shows none.
			t.Popups.ShowPopupTuto("NoSuchPopup", null);
			Assert.Null(t.Shown);
		}

		// ---- helpers ----

		/// <summary>The page of a paged popup on screen, or null.</summary>
		static TutoPopup Page
		{
			get { return AbstractValbezoPopup.PopupOnScreen as TutoPopup; }
		}

		static void TapPage(string button)
		{
			UICamera.Tap(Page.transform.Find(button).gameObject);
			EngineLoop.Frame(Frame);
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
		/// The tutorial from the start: a launch whose scene gets the level's data, the level (LevelBuilder, whose enemies drop a
		/// card), the tutorial level's steps (prefabs, in order) after the start's own first steps.
		/// </summary>
		sealed class Tutorial : PlayedLevel
		{
			public TutorielPopupManager Popups;
			public SequentialTutoManager Sequence;
			public DeckManager Deck;
			public HUDInGameController Hud;

			/// <summary>A step's prefab: its type, its inspector values set once the level's prefab is there.</summary>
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

			/// <summary>A level played after the tutorial, which ended in an earlier game.</summary>
			public static Tutorial AfterTheTutorial()
			{
				Tutorial t = Build(() => { });
				t.Play();
				return t;
			}

			/// <summary>
			/// A first launch on a new save, at the main menu; with <paramref name="earlierGame"/>, the next launch after a game
			/// that ended the tutorial and saved what that sets too.
			/// </summary>
			public static Tutorial Build(Action earlierGame, params StepPrefab[] steps)
			{
				Tutorial t = new Tutorial();
				t.Level = new LevelBuilder
				{
					Cells = 8,
					Configure = l =>
					{
						l.EnemyPrefab.layer = LayerMask.NameToLayer("Hittable");
						LevelBuilder.Set(l.EnemyPrefab.GetComponent<Character>(), "_lootTableSet", LevelBuilder.Drops(l.Root, Gift(100)));
						t.HandIn(l, steps);
					},
				}.FirstLaunch(false);
				if (earlierGame != null)
				{
					UserSettings.Instance.SetStoredValue(EEnvDict.Player, "TutorialEnded", true);
					earlierGame();
					EngineLoop.Quit();
					t.Level.Relaunch();
				}
				t.Popups = CavemenSingleton.TutorielPopupManager;
				return t;
			}

			/// <summary>The tutorial level's steps after the scene's, which point at the level's prefab.</summary>
			void HandIn(LevelBuilder parts, StepPrefab[] steps)
			{
				Level = parts;
				List<AbstractTuto> sequence = (List<AbstractTuto>)LevelBuilder.Get(CavemenSingleton.CavemanTutorialLauncher.TutoSequence, "_tutoListPrefab");
				foreach (StepPrefab step in steps)
				{
					AbstractTuto tuto = (AbstractTuto)LevelBuilder.Loaded(TestWorld.Prefab(step.Type.Name).AddComponent(step.Type));
					step.Configure(tuto, this);
					sequence.Add(tuto);
				}
			}

			/// <summary>The main menu's Play (then the easy mode once the tutorial has ended): the level loads.</summary>
			public void Play()
			{
				bool ended;
				UserSettings.Instance.GetStoredValue(EEnvDict.Player, "TutorialEnded", out ended);
				if (ended)
				{
					Level.Play();
				}
				else
				{
					LevelBuilder.Tap("MainMenu/Play");
					Level.Loads(null);
				}
				Level.RunUntilPlaying();
				Camera = Camera.main;
				Hud = CavemenSingleton.HUDInGameController;
				Deck = CavemenSingleton.DeckManager;
				Sequence = CavemenSingleton.CavemanTutorialLauncher.TutoSequence;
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

			/// <summary>The popup of that name is on screen (within 5 seconds): a tap on its OK button.</summary>
			public void Ok(string name)
			{
				LevelBuilder.RunUntil(() => Shown != null, 5f);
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

			/// <summary>A finger down on the screen, slid for a while, then up (the start's slide): the camera moves.</summary>
			public void Slide()
			{
				global::Start.Program.Slide(new Vector2(300f, 300f), new Vector2(300f, 450f));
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
