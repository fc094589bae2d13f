using System;
using System.Linq;
using UnityEngine;
using Valbezo.Game;
using Xunit;
using static Valbezo.Tests.LevelBuilder;

namespace Valbezo.Tests
{
	/// <summary>
	/// From the menu into a level and back: the difficulties, pause, continue, the results and what the save keeps of a game,
	/// the interstitial ad. The game runs from the start's scene (its HUD, its level managers); the level that the scene's
	/// LevelManager loads is handed in by LevelBuilder (grid, spawn point and path, enemy prefab, waves).
	/// </summary>
	public class LevelFlowTests : IDisposable
	{
		public void Dispose()
		{
			EngineLoop.Reset();
			TestSetup.DropDeadListeners();
			Resources.SetAsset("Waves/WavePatterns/WavePatternList", null);
			ValbezoChartboostAndroidManager._callbackShowInterstitial = null;
			// The tutorial's first step turns the power gestures off: a new process has them on.
			TapGesture.TapGestureEnabled = LongPressGesture.LongPressEnabled = DoubleSlideDownGesture.DoubleSlideDownEnabled = true;
		}

		// ================================================================ the tests

		[Fact]
		public void DefeatWithoutContinueEndsOnTheResultsWhichCountTheGameAndTheNextLaunchShowsItsScore()
		{
			// The level's enemies are each worth the score that opens the medium level; the hand holds a card that kills at a tap.
			LevelBuilder game = new LevelBuilder
			{
				Waves = new[] { new WaveSpec(3) },
				HutHits = 2,
				Configure = l =>
				{
					l.EnemyPrefab.layer = LayerMask.NameToLayer("Hittable");
					LevelBuilder.Set(l.EnemyPrefab.GetComponent<Character>(), "_basePoints", CavemenSingleton.LevelManager.ScoreToUnlockMedium);
				},
			}.FirstLaunch(true, null, new PowerCard { EffectType = PowerCard.EEffectType.FIRE, ProjectileType = PowerCard.EProjectileType.ROCK, Strength = 1, Damage = 1000 });
			int unlock = CavemenSingleton.LevelManager.ScoreToUnlockMedium;
			int[] steps = (int[])LevelBuilder.Get(Resources.FindObjectsOfTypeAll(typeof(ResultsCavemenScreen))[0], "_StepForRank");
			game.Play().RunUntilPlaying();

			// One enemy is killed on the path by a tap on it (once the card's cooldown is over), the two others reach the hut:
			// its hit points reach zero.
			Character first = null;
			Assert.True(RunUntil(() => (first = game.LandedEnemy()) != null, 10f));
			RunFrames(1f);
			new PlayedLevel { Level = game, Camera = Camera.main }.Tap(first.transform.position);
			Assert.True(RunUntil(() => !first.IsAlive, 5f));
			Assert.True(WaitForScreen("Continue", 30f));
			Assert.Equal(0, game.Hut.hitPointProperties.hitPoint);
			Assert.True(CavemenSingleton.InGameFlow.InContinueMode);
			Assert.False(CavemenSingleton.LevelManager.HUDInGame.gameObject.activeSelf);
			Assert.Equal("0/1", Text("Continue/Label_NbContinues"));

			// Declined: the rescue timer ends, the results count the score (which unlocks the medium level), the kill,
			// the time; the rank comes from the score's step; the experience that it gave raises the grade, which the top banner shows.
			Assert.True(WaitForScreen("Results", 3f));
			ScoreManager score = CavemenSingleton.ScoreManagerInstance;
			int points = score.NbPoints;
			Assert.InRange(points, unlock, 2 * unlock - 1);
			Assert.True(RunUntil(() => Shown("LevelUnlockPopup(Clone)"), 5f));
			Tap("LevelUnlockPopup(Clone)/Ok");
			Assert.True(RunUntil(() => Shown("RateThisAppPopup(Clone)"), 15f));
			Tap("RateThisAppPopup(Clone)/No");
			Assert.Equal(points.ToString(), Text("Results/Label_ScoreCount"));
			Assert.Equal("1", Text("Results/Label_Death"));
			Assert.Equal(new TextCounter.TimeFormatter().Format((int)score.MissionTime), Text("Results/Label_TimeSpent"));
			Assert.InRange(score.MissionTime, 5f, 30f);
			Assert.Equal(ValbezoLocManager.GetLocalisation("ScoreMenu_Rank_" + (1 + steps.Count(s => points > s))), Text("Results/Label_Rank"));
			Assert.True(ScoreManager.LevelIndex > 0);
			Assert.Equal(ScoreManager.TotalXp.ToString(), Text("Results/TopBanner/Label_Xp"));
			Assert.True(GameObject.Find("Results/BackToMenu").GetComponent<Collider>().enabled);

			Tap("Results/BackToMenu");
			Assert.True(RunUntil(() => CavemenSingleton.MenuFlow.InMenu && Shown("MainMenu"), 5f));
			Assert.False(Shown("Loading"));
			Assert.Equal(points.ToString(), Text("MainMenu/Label_BestScore"));
			// The profile's statistics count the game played.
			Tap("MainMenu/Profile");
			Tap("Profile/Stats");
			Assert.Equal("1", GameObject.Find("Profile").GetComponentsInChildren<StatistiqueItem>()
				.Single(i => i.transform.Find("Label_Name").GetComponent<UILabelValbezo>().KeyLoc == "StatsMenu_GamesPlayed").transform.Find("Label_Stat").GetComponent<UILabel>().text);
			Tap("Profile/Back");

			// What the save keeps: the game-mode screen of the next launch shows the score and the medium level open.
			game.Relaunch();
			Assert.Equal(ScoreManager.TotalXp.ToString(), Text("MainMenu/TopBanner/Label_Xp"));
			Tap("MainMenu/Play");
			Assert.Equal(points.ToString(), Text("GameMode/Easy/Score/Label_Score"));
			Assert.False(Shown("GameMode/Normal/Availibility"));
			Assert.True(Shown("GameMode/Hard/Availibility"));
		}

		[Fact]
		public void AContinueBoughtWithCoinsRestoresTheHutAndTheWavesGoOn()
		{
			LevelBuilder game = new LevelBuilder { Waves = new[] { new WaveSpec(1, Wave.ENextWaveCondition.E_NEXT_WAVE_CONDITION_NOT_ANYONE_LEFT), new WaveSpec(2) }, HutHits = 1 }.FirstLaunch();
			Shop.Instance.GetGameItem(Shop.Instance.MoneyName).Give(150);
			game.Play();

			Assert.True(WaitForScreen("Continue", 30f));
			Tap("Continue/Continue");
			Assert.True(Shown("BuyContinuesPopup(Clone)"));
			Assert.False(CavemenSingleton.WaveManagerInstance.WaitingForRescueTeam);
			Tap("BuyContinuesPopup(Clone)/PromoItem/PriceEntry/Button_Buy");

			// The continue costs 100 coins and is spent at once; the hut is back with all its hit points, the HUD is back,
			// the next continue will need two, and the second wave's enemies come to hit the hut.
			Assert.Equal(50, Shop.Instance.CurrentMoney);
			Assert.Equal(0, Shop.Instance.GetGameItem("Continue").OwnedCount);
			Assert.True(RunUntil(() => game.Hut.hitPointProperties.hitPoint == game.Hut.hitPointProperties.maxHitPoint, 5f));
			Assert.True(CavemenSingleton.InGameFlow.InGame);
			Assert.True(CavemenSingleton.LevelManager.HUDInGame.gameObject.activeSelf);
			Assert.Equal(2, CavemenSingleton.WaveManagerInstance.NbContinueshasNeeded);
			Assert.True(RunUntil(() => game.Hut.hitPointProperties.hitPoint < game.Hut.hitPointProperties.maxHitPoint, 30f));
		}

		[Fact]
		public void PauseStopsTheGamesClocksAndShowsTheMissionsUntilResumedAndItsLeaveQuitsOnceConfirmed()
		{
			LevelBuilder game = new LevelBuilder { Waves = new[] { new WaveSpec(3) } }.FirstLaunch();
			game.Play().RunUntilPlaying();
			Character enemy = null;
			Assert.True(RunUntil(() => (enemy = game.LandedEnemy()) != null, 10f));
			TurnManager turns = game.TurnManager;
			CavemenInGameFlow flow = CavemenSingleton.InGameFlow;
			ScoreManager score = CavemenSingleton.ScoreManagerInstance;

			Tap("HUDInGame(Clone)/Controls/Pause");
			Assert.True(flow.Paused);
			Assert.False(CavemenSingleton.LevelManager.HUDInGame.gameObject.activeSelf);
			Assert.Equal(CavemenSingleton.MissionManager.CurrentMissions.Select(m => ValbezoLocManager.GetLocalisation(m.Name)),
				new[] { 1, 2, 3 }.Select(i => Text("Pause/PauseNormal/Label_Mission" + i)));
			Assert.Equal("0 / 3  x1", Text("Pause/PauseNormal/Label_TitleInfos"));
			float played = flow.Timer, withPause = flow.TimerWithPause, mission = score.MissionTime;
			int turn = turns.NBTurnElapsed;
			Vector3 where = enemy.transform.position;
			RunFrames(3f);
			Assert.Equal(played, flow.Timer);
			Assert.Equal(mission, score.MissionTime);
			Assert.Equal(turn, turns.NBTurnElapsed);
			Assert.Equal(where, enemy.transform.position);
			Assert.InRange(flow.TimerWithPause - withPause, 2.9f, 3.1f);

			Tap("Pause/Resume");
			Assert.True(flow.InGame);
			Assert.True(CavemenSingleton.LevelManager.HUDInGame.gameObject.activeSelf);
			RunFrames(2f);
			Assert.InRange(flow.Timer - played, 2f, 3f);
			Assert.InRange(score.MissionTime - mission, 2f, 3f);
			Assert.True(turns.NBTurnElapsed >= turn + 2);
			Assert.NotEqual(where, enemy.transform.position);

			// Leave asks first: no keeps the game paused, yes quits.
			Tap("HUDInGame(Clone)/Controls/Pause");
			Tap("Pause/PauseNormal/Leave");
			Tap("PopupConfirmExitGame(Clone)/No");
			Assert.True(flow.Paused);
			Assert.False(Application.QuitRequested);
			Tap("Pause/PauseNormal/Leave");
			Tap("PopupConfirmExitGame(Clone)/Yes");
			Assert.True(Application.QuitRequested);
		}

		[Fact]
		public void MenuLoadsTheChosenLevelAndTryAgainOrBackToMenuUnloadItAndDropTheUniqueCardsPlayed()
		{
			LevelBuilder game = new LevelBuilder().FirstLaunch();
			PassiveCard once = new PassiveCard { PassiveEffect = PassiveCard.EPassiveEffect.SLOW, Strength = 1, Rarity = PowerCard.ERarity.STANDARD_1, UniqueUse = true };
			CavemenSingleton.PlayerCardManager.AddPassiveCard(once);
			game.Play().RunUntilPlaying();
			Assert.True(CavemenSingleton.MenuFlow.InGame);
			Assert.True(RunUntil(() => CavemenSingleton.InGameFlow.InGame, 3f));
			Assert.Equal(WaveManager.EDifficulty.E_DIFFICULTY_EASY, CavemenSingleton.WaveManagerInstance.CurrentDifficulty);
			Assert.Same(Resources.FindObjectsOfTypeAll(typeof(PauseCavemenScreen)).Cast<PauseCavemenScreen>().Single().transform.parent, CavemenSingleton.LevelManager.HUDInGame.transform.parent);
			Assert.False(Shown("Loading"));
			Assert.Contains(once, CavemenSingleton.DeckManager.PlayerHandCards);

			// Try again: the level is unloaded (the unique card dealt is gone from the collection) and loaded anew.
			GameObject first = game.Root;
			Tap("HUDInGame(Clone)/Controls/Pause");
			Tap("Pause/TryAgain");
			game.Loads(first).RunUntilPlaying();
			Assert.True(first == null);
			Assert.Empty(CavemenSingleton.PlayerCardManager.GetPassiveCards());

			// Back to the menu: the level and its HUD are gone, the save holds the collection without the card.
			Tap("HUDInGame(Clone)/Controls/Pause");
			Tap("Pause/BackToMenu");
			Assert.True(RunUntil(() => CavemenSingleton.MenuFlow.InMenu && Shown("MainMenu") && !NavigationManager.IsSwitching, 5f));
			Assert.Null(GameObject.Find("Level(Clone)"));
			Assert.Null(GameObject.Find("HUDInGame(Clone)"));
			Assert.False(Shown("Loading"));
			Assert.True(CavemenSingleton.InGameFlow.Disable);
			game.Relaunch();
			Assert.DoesNotContain(CavemenSingleton.PlayerCardManager.GetPassiveCards(), card => card.UniqueUse);
		}

		[Fact]
		public void AOneUseCardLootedInTheLevelIsShownAsConsumableAtTheResults()
		{
			LevelBuilder game = new LevelBuilder { Waves = new[] { new WaveSpec(2) }, HutHits = 1 }.FirstLaunch();
			game.Play().RunUntilPlaying();
			CavemenSingleton.DeckManager.AddCardToDeck(new PassiveCard { PassiveEffect = PassiveCard.EPassiveEffect.SLOW, Strength = 1, Rarity = PowerCard.ERarity.STANDARD_1, UniqueUse = true });
			Assert.True(RunUntil(() => Shown("BoostsPackPopup(Clone)"), 40f));
			Assert.Equal("Duration_Consumable", GameObject.Find("BoostsPackPopup(Clone)/Label_Permanent").GetComponent<UILabelValbezo>().KeyLoc);
		}

		[Fact]
		public void ALockedDifficultyRefusesItsButtonUntilTheScoreOfTheLevelBeforeOpensIt()
		{
			LevelBuilder game = new LevelBuilder().FirstLaunch();
			Tap("MainMenu/Play");
			Assert.True(Shown("GameMode/Hard/Availibility"));
			Assert.False(Shown("GameMode/Hard/Score"));
			Tap("GameMode/Hard/Button_Hard");
			Tap("GameMode/PlayLevel");
			Assert.True(RunUntil(() => CavemenSingleton.MenuFlow.InGame, 2f));
			Assert.Equal(WaveManager.EDifficulty.E_DIFFICULTY_EASY, CavemenSingleton.WaveManagerInstance.CurrentDifficulty);

			// A normal game's high score of the scene's step (what a game's end saves) opens the hard level.
			UserSettings.Instance.SetStoredValue(EEnvDict.PUBLIC, "E_DIFFICULTY_NORMALHighScore", CavemenSingleton.LevelManager.ScoreToUnlockHard);
			EngineLoop.Quit();
			game.Relaunch();
			Tap("MainMenu/Play");
			Assert.False(Shown("GameMode/Hard/Availibility"));
			Assert.True(Shown("GameMode/Hard/Score"));
			Tap("GameMode/Hard/Button_Hard");
			Tap("GameMode/PlayLevel");
			Assert.True(RunUntil(() => CavemenSingleton.MenuFlow.InGame, 2f));
			Assert.Equal(WaveManager.EDifficulty.E_DIFFICULTY_HARD, CavemenSingleton.WaveManagerInstance.CurrentDifficulty);
		}

		[Fact]
		public void FirstPlayOfANewSaveLoadsTheTutorialLevel()
		{
			LevelBuilder game = new LevelBuilder().FirstLaunch(false);
			Tap("MainMenu/Play");
			game.Loads(null).RunUntilPlaying();
			Assert.Equal(WaveManager.EDifficulty.E_DIFFICULTY_TUTO, CavemenSingleton.WaveManagerInstance.CurrentDifficulty);
			Assert.Equal("LevelGround_E_TUTORIAL", game.Hut.transform.parent.name);
		}

		[Fact]
		public void ABuildWithoutTheQuitButtonHasNoLeaveInThePauseOfTheTutorial()
		{
			LevelBuilder game = new LevelBuilder().FirstLaunch(true, () => BuildConfigVariables.Instance.SetOverrideVariable("valbezo.displayQuitButton", "false"));
			try
			{
				game.Play().RunUntilPlaying();
				Tap("HUDInGame(Clone)/Controls/Pause");
				Assert.Null(GameObject.Find("Pause").transform.Find("PauseTuto/Leave"));
			}
			finally
			{
				BuildConfigVariables.Instance.SetOverrideVariable("valbezo.displayQuitButton", "true");
			}
		}

		[Fact]
		public void EverySecondGameEndsWithAnInterstitialAlsoWhenTheContinueTimerRunsOut()
		{
			// Not in the first session (where the splash shows the ad).
			LevelBuilder game = new LevelBuilder { Waves = new[] { new WaveSpec(2) }, HutHits = 1 }.FirstLaunch();
			EngineLoop.Quit();
			game.Relaunch();
			game.Play();
			ValbezoChartboostAndroidManager._callbackShowInterstitial = null;
			Assert.True(WaitForScreen("Results", 40f));
			Assert.True(RunUntil(() => GameObject.Find("Results/PlayAgain").GetComponent<Collider>().enabled, 20f));
			Assert.Null(ValbezoChartboostAndroidManager._callbackShowInterstitial);

			GameObject first = game.Root;
			Tap("Results/PlayAgain");
			game.Loads(first);
			Assert.True(WaitForScreen("Results", 40f));
			Assert.True(RunUntil(() => GameObject.Find("Results/PlayAgain").GetComponent<Collider>().enabled, 20f));
			Assert.NotNull(ValbezoChartboostAndroidManager._callbackShowInterstitial);
		}
	}
}
