using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Valbezo.Game;
using Xunit;

namespace Valbezo.Tests
{
	/// <summary>
	/// Issue 13: from the menu into a level and back (jobs-game J4, J5's flow, J11, J13–J15, J31). The game runs from
	/// the start's scene (its HUD, its level managers); the level that the scene's LevelManager loads is built here through
	/// the game's own types: LevelBuilder's parts (grid, spawn point and path, enemy prefab, waves), called on a prefab
	/// instead of a live level.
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

		// ================================================================ the game

		/// <summary>The started game: frames, taps and what the screens show; the parts of the level prefab handed to it.</summary>
		internal sealed class Game
		{
			public LevelManager Levels;
			public LevelBuilder Parts;

			public void Wait(float seconds)
			{
				LevelBuilder.RunFrames(seconds);
			}

			public bool WaitUntil(Func<bool> condition, float maxSeconds)
			{
				return LevelBuilder.RunUntil(condition, maxSeconds);
			}

			/// <summary>A tap on the active object of that path, then frames for the screens to switch.</summary>
			public void Tap(string path)
			{
				LevelBuilder.Tap(path);
			}

			public string Text(string path)
			{
				return GameObject.Find(path).GetComponent<UILabel>().text;
			}

			public GameObject Level
			{
				get { return Levels.GetLevelPrefab(); }
			}

			/// <summary>The loaded level's parts, under LevelBuilder's names.</summary>
			public LevelBuilder Live
			{
				get { return new LevelBuilder { Root = Level, SpawnPoint = Level.GetComponentInChildren<SpawnPoint>(), Path = Level.GetComponentInChildren<HexagonalPath>(), Hut = Hut }; }
			}

			public Hut Hut
			{
				get { return CavemenSingleton.Hut; }
			}

			/// <summary>An enemy of the level that has landed on the path (null when none has).</summary>
			public Character LandedEnemy()
			{
				foreach (GameObject go in CavemenSingleton.WaveManagerInstance.ActiveEnnemies)
				{
					Character c = go.GetComponent<Character>();
					if (c.CurrentGridCell != null && c.IsAlive)
					{
						return c;
					}
				}
				return null;
			}

			/// <summary>A hit that kills the enemy, as a card's projectile lands.</summary>
			public void Kill(Character enemy)
			{
				DamageProperties hit = new DamageProperties();
				hit.DamageMin = hit.DamageMax = 10000;
				enemy.Hit(hit);
			}

			public bool Shown(string screen)
			{
				GameObject go = GameObject.Find(screen);
				return go != null && go.activeInHierarchy;
			}

			/// <summary>Frames until that screen is shown and the switch to it has ended (its buttons take taps).</summary>
			public bool WaitForScreen(string screen, float maxSeconds)
			{
				return WaitUntil(() => Shown(screen) && !NavigationManager.IsSwitching, maxSeconds);
			}
		}

		/// <summary>A first launch of the start; the sign-in question is declined; the tutorial has ended unless said.</summary>
		static Game Launch(bool tutorialEnded = true, params LevelBuilder.WaveSpec[] waves)
		{
			return Launch(tutorialEnded, null, waves);
		}

		/// <summary>The same, with <c>buildConfig</c> run on the new process before the start boots.</summary>
		static Game Launch(bool tutorialEnded, Action buildConfig, params LevelBuilder.WaveSpec[] waves)
		{
			return Launch(tutorialEnded, buildConfig, new LevelData { Waves = waves });
		}

		internal static Game Launch(bool tutorialEnded, Action buildConfig, LevelData level)
		{
			UserSettingsSerialization.CleanSave();
			Game game = Boot(buildConfig, level);
			game.Tap("PopupConfirm(Clone)/No");
			CavemenSingleton.PlayerCardManager.CleanCardDatabase(); // a player without the starter cards: the tests deal their own
			if (tutorialEnded)
			{
				LevelBuilder.TutorialEnded();
			}
			return game;
		}

		/// <summary>The next launch: a new process on the same save.</summary>
		static Game Relaunch(params LevelBuilder.WaveSpec[] waves)
		{
			return Boot(null, new LevelData { Waves = waves });
		}

		/// <summary>The level data handed to the scene: its length, its waves, what <c>Configure</c> sets on its parts; <c>Scene</c> runs once the scene is built, before it starts.</summary>
		internal sealed class LevelData
		{
			public int Cells = 4;
			public LevelBuilder.WaveSpec[] Waves;
			public Action<LevelBuilder> Configure;
			public Action<Game> Scene;
		}

		internal static Game Boot(Action buildConfig, LevelData level)
		{
			TestSetup.NewProcess();
			if (buildConfig != null)
			{
				buildConfig();
			}
			Game game = new Game();
			Action<string> loaded = null;
			loaded = scene =>
			{
				EngineLoop.LevelLoaded -= loaded;
				game.Levels = CavemenSingleton.LevelManager;
				game.Parts = LevelTables(game.Levels, level);
				if (level.Scene != null)
				{
					level.Scene(game);
				}
			};
			Start.Scenes.Boot();
			EngineLoop.LevelLoaded += loaded;
			Start.Program.RunFrames(1f);
			return game;
		}

		/// <summary>The huts of the levels' grounds (in the scene) with that many hit points (an enemy's hit takes 5).</summary>
		internal static void HutHitPoints(int hitPoints)
		{
			foreach (Hut hut in Resources.FindObjectsOfTypeAll(typeof(Hut)))
			{
				hut.hitPointProperties.maxHitPoint = hitPoints;
			}
		}

		/// <summary>The missions that the scene's mission manager draws first from its list.</summary>
		internal static void MissionsOfTheScene(params string[] names)
		{
			LevelBuilder.Set(CavemenSingleton.MissionManager, "_missionNameToLoad", new List<string>(names));
		}

		/// <summary>The main menu's Play, the game-mode screen's easy mode, then its Play: the level loads and the game starts.</summary>
		internal static void PlayEasy(Game game)
		{
			game.Tap("MainMenu/Play");
			game.Tap("GameMode/Easy/Button_Easy");
			game.Tap("GameMode/PlayLevel");
			LevelLoads(game, null);
		}

		/// <summary>Frames until a new level (not <c>previous</c>) is loaded and its HUD is shown.</summary>
		internal static void LevelLoads(Game game, GameObject previous)
		{
			Assert.True(game.WaitUntil(() => game.Level != null && game.Level != previous, 10f));
			// The splines between the cells, which the editor builds into the level prefab.
			game.Level.GetComponentInChildren<HexagonalPath>().RebuildSpline();
			// (The tutorial's level starts its first step, which holds the game in its tutorial state.)
			Assert.True(game.WaitUntil(() => game.Levels.HUDInGame != null && (CavemenSingleton.InGameFlow.InGame || CavemenSingleton.InGameFlow.InTuto), 10f));
		}

		// ================================================================ the level's prefabs

		/// <summary>
		/// The level that the scene's LevelManager loads for each difficulty (its inspector table), in place of the start's
		/// blank one, with what goes with its layout: where the hut stands, the camera's borders.
		/// </summary>
		static LevelBuilder LevelTables(LevelManager levels, LevelData level)
		{
			LevelBuilder parts = LevelBuilder.Prefab(level.Cells, level.Waves ?? new LevelBuilder.WaveSpec[0]);
			if (level.Configure != null)
			{
				level.Configure(parts);
			}
			foreach (LevelManager.MissionData data in (LevelManager.MissionData[])LevelBuilder.Get(levels, "_missionData"))
			{
				data.LevelPrefab = new List<GameObject> { parts.Root };
				// Where the hut stands: past the end of the path.
				data.LevelGround.transform.Find("Hut").position = new Vector3(1.5f, 0f, -8f);
			}
			// The camera's borders over the level, in each mode.
			GameModeCavemenScreen modes = (GameModeCavemenScreen)Resources.FindObjectsOfTypeAll(typeof(GameModeCavemenScreen))[0];
			foreach (KeyValuePair<string, float> limit in new Dictionary<string, float> { { "leftLimit", 10f }, { "rightLimit", -15f }, { "topLimit", -30f }, { "botLimit", 40f } })
			{
				LevelBuilder.Set(modes, limit.Key, new[] { limit.Value, limit.Value, limit.Value });
			}
			return parts;
		}

		// ================================================================ the tests

		[Fact]
		public void DefeatWithoutContinueEndsOnTheResultsWhichCountTheGameAndTheNextLaunchShowsItsScore()
		{
			Game game = Launch(true, new LevelBuilder.WaveSpec(3));
			HutHitPoints(10);
			LevelBuilder.Set(game.Levels, "_scoreToUnlockMedium", 10);
			LevelBuilder.Set(Resources.FindObjectsOfTypeAll(typeof(ResultsCavemenScreen))[0], "_StepForRank", new[] { 5, 10, 20, 40, 80 });
			PlayEasy(game);

			// One enemy is killed on the path, the two others reach the hut: its hit points reach zero.
			Character first = null;
			Assert.True(game.WaitUntil(() => (first = game.LandedEnemy()) != null, 10f));
			game.Kill(first);
			Assert.True(game.WaitForScreen("Continue", 30f));
			Assert.Equal(0, game.Hut.hitPointProperties.hitPoint);
			Assert.True(CavemenSingleton.InGameFlow.InContinueMode);
			Assert.False(game.Levels.HUDInGame.gameObject.activeSelf);
			Assert.Equal("0/1", game.Text("Continue/Label_NbContinues"));

			// Declined: the rescue timer ends, the results count the score (which unlocks the medium level), the kill,
			// the time; the rank comes from the score's step; the top banner shows the experience that it gave.
			Assert.True(game.WaitForScreen("Results", 3f));
			ScoreManager score = CavemenSingleton.ScoreManagerInstance;
			int points = score.NbPoints;
			Assert.InRange(points, 10, 19);
			Assert.True(game.WaitUntil(() => game.Shown("LevelUnlockPopup(Clone)"), 5f));
			game.Tap("LevelUnlockPopup(Clone)/Ok");
			Assert.True(game.WaitUntil(() => game.Shown("RateThisAppPopup(Clone)"), 15f));
			game.Tap("RateThisAppPopup(Clone)/No");
			Assert.Equal(points.ToString(), game.Text("Results/Label_ScoreCount"));
			Assert.Equal("1", game.Text("Results/Label_Death"));
			Assert.Equal(new TextCounter.TimeFormatter().Format((int)score.MissionTime), game.Text("Results/Label_TimeSpent"));
			Assert.InRange(score.MissionTime, 5f, 30f);
			Assert.Equal(ValbezoLocManager.GetLocalisation("ScoreMenu_Rank_3"), game.Text("Results/Label_Rank"));
			Assert.Equal(points.ToString(), game.Text("Results/TopBanner/Label_Xp"));
			Assert.True(GameObject.Find("Results/BackToMenu").GetComponent<Collider>().enabled);

			game.Tap("Results/BackToMenu");
			Assert.True(game.WaitUntil(() => CavemenSingleton.MenuFlow.InMenu && game.Shown("MainMenu"), 5f));
			Assert.False(game.Shown("Loading"));
			Assert.Equal(points.ToString(), game.Text("MainMenu/Label_BestScore"));
			// The profile's statistics count the game played.
			game.Tap("MainMenu/Profile");
			game.Tap("Profile/Stats");
			Assert.Equal("1", GameObject.Find("Profile").GetComponentsInChildren<StatistiqueItem>()
				.Single(i => i.transform.Find("Label_Name").GetComponent<UILabelValbezo>().KeyLoc == "StatsMenu_GamesPlayed").transform.Find("Label_Stat").GetComponent<UILabel>().text);
			game.Tap("Profile/Back");

			// What the save keeps: the game-mode screen of the next launch shows the score and the medium level open.
			game = Relaunch();
			Assert.Equal(points.ToString(), game.Text("MainMenu/TopBanner/Label_Xp"));
			game.Tap("MainMenu/Play");
			Assert.Equal(points.ToString(), game.Text("GameMode/Easy/Score/Label_Score"));
			Assert.False(game.Shown("GameMode/Normal/Availibility"));
			Assert.True(game.Shown("GameMode/Hard/Availibility"));
		}

		[Fact]
		public void AContinueBoughtWithCoinsRestoresTheHutAndTheWavesGoOn()
		{
			Game game = Launch(true, new LevelBuilder.WaveSpec(1, Wave.ENextWaveCondition.E_NEXT_WAVE_CONDITION_NOT_ANYONE_LEFT), new LevelBuilder.WaveSpec(2));
			HutHitPoints(5);
			Shop.Instance.GetGameItem(Shop.Instance.MoneyName).Give(150);
			PlayEasy(game);

			Assert.True(game.WaitForScreen("Continue", 30f));
			game.Tap("Continue/Continue");
			Assert.True(game.Shown("BuyContinuesPopup(Clone)"));
			Assert.False(CavemenSingleton.WaveManagerInstance.WaitingForRescueTeam);
			game.Tap("BuyContinuesPopup(Clone)/PromoItem/PriceEntry/Button_Buy");

			// The continue costs 100 coins and is spent at once; the hut is back with all its hit points, the HUD is back,
			// the next continue will need two, and the second wave's enemies come to hit the hut.
			Assert.Equal(50, Shop.Instance.CurrentMoney);
			Assert.Equal(0, Shop.Instance.GetGameItem("Continue").OwnedCount);
			Assert.True(game.WaitUntil(() => game.Hut.hitPointProperties.hitPoint == 5, 5f));
			Assert.True(CavemenSingleton.InGameFlow.InGame);
			Assert.True(game.Levels.HUDInGame.gameObject.activeSelf);
			Assert.Equal(2, CavemenSingleton.WaveManagerInstance.NbContinueshasNeeded);
			Assert.True(game.WaitUntil(() => game.Hut.hitPointProperties.hitPoint < 5, 30f));
		}

		[Fact]
		public void PauseStopsTheGamesClocksAndShowsTheMissionsUntilResumedAndItsLeaveQuitsOnceConfirmed()
		{
			Game game = Launch(true, new LevelBuilder.WaveSpec(3));
			MissionsOfTheScene("Mission_Easy_Kill20", "Mission_Easy_Fire3", "Mission_Easy_Hut30");
			PlayEasy(game);
			Character enemy = null;
			Assert.True(game.WaitUntil(() => (enemy = game.LandedEnemy()) != null, 10f));
			TurnManager turns = (TurnManager)UnityEngine.Object.FindObjectOfType(typeof(TurnManager));
			CavemenInGameFlow flow = CavemenSingleton.InGameFlow;
			ScoreManager score = CavemenSingleton.ScoreManagerInstance;

			game.Tap("HUDInGame(Clone)/Controls/Pause");
			Assert.True(flow.Paused);
			Assert.False(game.Levels.HUDInGame.gameObject.activeSelf);
			Assert.Equal(new[] { "Mission_Easy_Fire3", "Mission_Easy_Hut30", "Mission_Easy_Kill20" }.Select(ValbezoLocManager.GetLocalisation).OrderBy(t => t),
				new[] { 1, 2, 3 }.Select(i => game.Text("Pause/PauseNormal/Label_Mission" + i)).OrderBy(t => t));
			Assert.Equal("0 / 3  x1", game.Text("Pause/PauseNormal/Label_TitleInfos"));
			float played = flow.Timer, withPause = flow.TimerWithPause, mission = score.MissionTime;
			int turn = turns.NBTurnElapsed;
			Vector3 where = enemy.transform.position;
			game.Wait(3f);
			Assert.Equal(played, flow.Timer);
			Assert.Equal(mission, score.MissionTime);
			Assert.Equal(turn, turns.NBTurnElapsed);
			Assert.Equal(where, enemy.transform.position);
			Assert.InRange(flow.TimerWithPause - withPause, 2.9f, 3.1f);

			game.Tap("Pause/Resume");
			Assert.True(flow.InGame);
			Assert.True(game.Levels.HUDInGame.gameObject.activeSelf);
			game.Wait(2f);
			Assert.InRange(flow.Timer - played, 2f, 3f);
			Assert.InRange(score.MissionTime - mission, 2f, 3f);
			Assert.True(turns.NBTurnElapsed >= turn + 2);
			Assert.NotEqual(where, enemy.transform.position);

			// Leave asks first: no keeps the game paused, yes quits.
			game.Tap("HUDInGame(Clone)/Controls/Pause");
			game.Tap("Pause/PauseNormal/Leave");
			game.Tap("PopupConfirmExitGame(Clone)/No");
			Assert.True(flow.Paused);
			Assert.False(Application.QuitRequested);
			game.Tap("Pause/PauseNormal/Leave");
			game.Tap("PopupConfirmExitGame(Clone)/Yes");
			Assert.True(Application.QuitRequested);
		}

		[Fact]
		public void MenuLoadsTheChosenLevelAndTryAgainOrBackToMenuUnloadItAndDropTheUniqueCardsPlayed()
		{
			Game game = Launch();
			PassiveCard once = new PassiveCard { PassiveEffect = PassiveCard.EPassiveEffect.SLOW, Strength = 1, Rarity = PowerCard.ERarity.STANDARD_1, UniqueUse = true };
			CavemenSingleton.PlayerCardManager.AddPassiveCard(once);
			PlayEasy(game);
			Assert.True(CavemenSingleton.MenuFlow.InGame);
			Assert.True(game.WaitUntil(() => CavemenSingleton.InGameFlow.InGame, 3f));
			Assert.Equal(WaveManager.EDifficulty.E_DIFFICULTY_EASY, CavemenSingleton.WaveManagerInstance.CurrentDifficulty);
			Assert.Same(Resources.FindObjectsOfTypeAll(typeof(PauseCavemenScreen)).Cast<PauseCavemenScreen>().Single().transform.parent, game.Levels.HUDInGame.transform.parent);
			Assert.False(game.Shown("Loading"));
			Assert.Contains(once, CavemenSingleton.DeckManager.PlayerHandCards);

			// Try again: the level is unloaded (the unique card dealt is gone from the collection) and loaded anew.
			GameObject first = game.Level;
			game.Tap("HUDInGame(Clone)/Controls/Pause");
			game.Tap("Pause/TryAgain");
			LevelLoads(game, first);
			Assert.True(first == null);
			Assert.Empty(CavemenSingleton.PlayerCardManager.GetPassiveCards());

			// Back to the menu: the level and its HUD are gone, the save holds the collection without the card.
			game.Tap("HUDInGame(Clone)/Controls/Pause");
			game.Tap("Pause/BackToMenu");
			Assert.True(game.WaitUntil(() => CavemenSingleton.MenuFlow.InMenu && game.Shown("MainMenu") && !NavigationManager.IsSwitching, 5f));
			Assert.Null(GameObject.Find("Level(Clone)"));
			Assert.Null(GameObject.Find("HUDInGame(Clone)"));
			Assert.False(game.Shown("Loading"));
			Assert.True(CavemenSingleton.InGameFlow.Disable);
			Relaunch();
			Assert.DoesNotContain(CavemenSingleton.PlayerCardManager.GetPassiveCards(), card => card.UniqueUse);
		}

		[Fact]
		public void ALockedDifficultyRefusesItsButtonUntilTheScoreOfTheLevelBeforeOpensIt()
		{
			Game game = Launch();
			game.Tap("MainMenu/Play");
			Assert.True(game.Shown("GameMode/Hard/Availibility"));
			Assert.False(game.Shown("GameMode/Hard/Score"));
			game.Tap("GameMode/Hard/Button_Hard");
			game.Tap("GameMode/PlayLevel");
			Assert.True(game.WaitUntil(() => CavemenSingleton.MenuFlow.InGame, 2f));
			Assert.Equal(WaveManager.EDifficulty.E_DIFFICULTY_EASY, CavemenSingleton.WaveManagerInstance.CurrentDifficulty);

			// A normal game's high score of 1000 (what a game's end saves) opens the hard level.
			UserSettings.Instance.SetStoredValue(EEnvDict.PUBLIC, "E_DIFFICULTY_NORMALHighScore", 1000);
			EngineLoop.Quit();
			game = Relaunch();
			game.Tap("MainMenu/Play");
			Assert.False(game.Shown("GameMode/Hard/Availibility"));
			Assert.True(game.Shown("GameMode/Hard/Score"));
			game.Tap("GameMode/Hard/Button_Hard");
			game.Tap("GameMode/PlayLevel");
			Assert.True(game.WaitUntil(() => CavemenSingleton.MenuFlow.InGame, 2f));
			Assert.Equal(WaveManager.EDifficulty.E_DIFFICULTY_HARD, CavemenSingleton.WaveManagerInstance.CurrentDifficulty);
		}

		[Fact]
		public void FirstPlayOfANewSaveLoadsTheTutorialLevel()
		{
			Game game = Launch(tutorialEnded: false);
			game.Tap("MainMenu/Play");
			LevelLoads(game, null);
			Assert.Equal(WaveManager.EDifficulty.E_DIFFICULTY_TUTO, CavemenSingleton.WaveManagerInstance.CurrentDifficulty);
			Assert.Equal("LevelGround_E_TUTORIAL", game.Hut.transform.parent.name);
		}

		[Fact]
		public void ABuildWithoutTheQuitButtonHasNoLeaveInThePauseOfTheTutorial()
		{
			Game game = Launch(true, () => BuildConfigVariables.Instance.SetOverrideVariable("valbezo.displayQuitButton", "false"));
			try
			{
				PlayEasy(game);
				game.Tap("HUDInGame(Clone)/Controls/Pause");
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
			Launch();
			EngineLoop.Quit();
			Game game = Relaunch(new LevelBuilder.WaveSpec(2));
			CavemenSingleton.PlayerCardManager.CleanCardDatabase();
			HutHitPoints(5);
			PlayEasy(game);
			ValbezoChartboostAndroidManager._callbackShowInterstitial = null;
			Assert.True(game.WaitForScreen("Results", 40f));
			Assert.True(game.WaitUntil(() => GameObject.Find("Results/PlayAgain").GetComponent<Collider>().enabled, 20f));
			Assert.Null(ValbezoChartboostAndroidManager._callbackShowInterstitial);

			GameObject first = game.Level;
			game.Tap("Results/PlayAgain");
			LevelLoads(game, first);
			Assert.True(game.WaitForScreen("Results", 40f));
			Assert.True(game.WaitUntil(() => GameObject.Find("Results/PlayAgain").GetComponent<Collider>().enabled, 20f));
			Assert.NotNull(ValbezoChartboostAndroidManager._callbackShowInterstitial);
		}
	}
}
