using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Valbezo.Game;
using Xunit;

namespace Valbezo.Tests
{
	/// <summary>In a level: loot, tokens, missions, achievements and statistics (issue 16).</summary>
	public class LootMissionTests
	{
		// ---- one test a job ----

		[Fact]
		public void EnemiesKilledByFireCompleteTheFireMissionAndAreCountedInTheStats()
		{
			Game game = Play(false);
			BeatMission fire = (BeatMission)Find(game.Level.Missions, "Mission_Easy_Fire3");
			Assert.Equal(3, game.Level.Missions.CurrentMissions.Count);

			for (int i = 0; i < 3; i++)
			{
				Character enemy = game.Enemy();
				Assert.True(game.FireAt(enemy.transform.position));
				Assert.True(game.Level.RunUntil(() => !enemy.IsAlive, 5f));
				Assert.Equal(i + 1, fire.BeatCount);
			}

			Assert.True(fire.Succeeded);
			Assert.Equal(1, game.Level.Missions.NbMissionsSucceeded);
			Assert.Equal(1, Stored(EEnvDict.E_SETTINGS_GAME, "MissionsSucceeded"));
			Assert.Equal(3, Stored(EEnvDict.E_DICT_STATS, "E_HUMAN_killed"));
			Assert.Equal(3, Stored(EEnvDict.E_DICT_STATS, "Ennemies_killed"));
			Assert.Equal(3, game.Score.NbKilledThisMission);
			Assert.Equal(3, Stored(EEnvDict.PUBLIC, "totalE_HUMAN_STANDARD_MALEKilled"));
			string kinds;
			UserSettings.Instance.GetStoredValue(EEnvDict.SAVE, "Achievement_EachEnemyTypeKilled", out kinds);
			Assert.Equal("100000", kinds);
		}

		[Fact]
		public void ADropCollectedByATapAddsItsCoins()
		{
			Valbezo.GameItem doubler = Valbezo.Shop.Instance.GetGameItem("CoinMultiplierItem1");
			doubler.SetOwnedCount(1);
			try
			{
				Game game = Play(true);
				int money = Valbezo.Shop.Instance.GetCurrentMoney(0);
				int achievementCoins = game.Achievements.TotalCoinCollected;
				Character enemy = game.Enemy();
				Assert.True(game.FireAt(enemy.transform.position));
				Assert.True(game.Level.RunUntil(() => !enemy.IsAlive, 5f));
				game.Level.RunFrames(1f);

				LootableStoneCoinsTokenController drop = (LootableStoneCoinsTokenController)Assert.Single(UnityEngine.Object.FindObjectsOfType(typeof(LootableStoneCoinsTokenController)));
				InGameCursor.Instance.ComputeInGameTarget(game.ScreenPoint(drop.transform.position));
				Assert.Same(drop, InGameCursor.Instance.ClosestLootable);
				InGameCursor.Instance.ClosestLootable.OnItemClicked();

				// 10 stone coins from the stat database, doubled by the token level that the owned doubler gives.
				Assert.Equal(money + 20, Valbezo.Shop.Instance.GetCurrentMoney(0));
				Assert.Equal(20, game.Coins.LevelStoneCoins);
				Assert.Equal(20, ((CollectCoinsMission)Find(game.Level.Missions, "Mission_Easy_Coins50")).CollectCount);
				Assert.Equal(achievementCoins + 20, game.Achievements.TotalCoinCollected);
				Assert.False(drop.gameObject.activeSelf);
			}
			finally
			{
				doubler.SetOwnedCount(0);
			}
		}

		// ---- the stat database and the missions, read from their files ----

		[Fact]
		public void StatDatabaseFileGivesTheValuesItsGeneratorsDraw()
		{
			Reset();
			StoneCoinsTokenGen heap = TestWorld.Gen<StoneCoinsTokenGen>("stoneCoin", "00000000-0000-4000-8000-000000000302");
			Assert.Equal(10, ((StoneCoinsToken)heap.Generate()).StoneCoins);

			PowerCardGen cards = TestWorld.Gen<PowerCardGen>(
				"rarity", "00000000-0000-4000-8000-000000000101", "projectileType", "00000000-0000-4000-8000-000000000102",
				"effectType", "00000000-0000-4000-8000-000000000103", "strength", "00000000-0000-4000-8000-000000000104",
				"damage", "00000000-0000-4000-8000-000000000105", "cooldownGlobal", "00000000-0000-4000-8000-000000000106",
				"uniqueUse", "00000000-0000-4000-8000-000000000107");
			for (int i = 0; i < 30; i++)
			{
				PowerCard card = (PowerCard)cards.Generate();
				Assert.NotEqual(PowerCard.ERarity.ELITE, card.Rarity);
				Assert.InRange(card.Strength, 1, 3);
				Assert.InRange(card.Damage, 8, 12);
				Assert.Equal(30f, card.CooldownGlobal);
				Assert.False(card.UniqueUse);
			}
		}

		[Fact]
		public void EachDifficultyDrawsThreeDistinctMissionsFromTheShippedFiles()
		{
			Reset();
			List<string> names = new List<string>();
			foreach (string file in Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "Resources", "Missions")))
			{
				names.Add(Path.GetFileNameWithoutExtension(file));
			}
			MissionManager manager = Missions("Easy", 3, names.ToArray());

			foreach (string level in new[] { "Easy", "Medium", "Hard" })
			{
				UserSettings.Instance.SetStoredValue(EEnvDict.Player, "SelectedLevel", level);
				manager.LoadMissions();
				Assert.Equal(3, manager.CurrentMissions.Count);
				Assert.Equal(3, new HashSet<IMission>(manager.CurrentMissions).Count);
				foreach (IMission mission in manager.CurrentMissions)
				{
					Assert.Equal(manager.GetSelectedDifficulty(), mission.Properties.Difficulty);
					Assert.StartsWith("Mission_" + level + "_", mission.Name);
				}
			}
		}

		// ---- mission rules ----

		[Fact]
		public void BeatMissionCountsOnlyTheKillsThatMatchWhatItTracks()
		{
			Reset();
			MissionManager manager = Missions("Hard", 2, "Mission_Hard_Mammoth3", "Mission_Hard_PiercingArea10");
			BeatMission mammoths = (BeatMission)Find(manager, "Mission_Hard_Mammoth3");
			BeatMission piercingRain = (BeatMission)Find(manager, "Mission_Hard_PiercingArea10");

			Kill(Character.ECharacterType.E_HUMAN_STANDARD_MALE, PowerCard.EEffectType.FIRE, PowerController.EPowerType.E_LOCAL);
			Kill(Character.ECharacterType.E_MAMMOTH_SUPER, PowerCard.EEffectType.ICE, PowerController.EPowerType.E_LOCAL);
			Kill(Character.ECharacterType.E_TRICERATOPS, PowerCard.EEffectType.PIERCING, PowerController.EPowerType.E_LOCAL);
			Kill(Character.ECharacterType.E_HUMAN_WEAK_MALE, PowerCard.EEffectType.ICE, PowerController.EPowerType.E_AREA);
			Assert.Equal(1, mammoths.BeatCount);
			Assert.Equal(0, piercingRain.BeatCount);

			Kill(Character.ECharacterType.E_MAMMOTH_ELITE, PowerCard.EEffectType.PIERCING, PowerController.EPowerType.E_AREA);
			Kill(Character.ECharacterType.E_MAMMOTH, PowerCard.EEffectType.FIRE, PowerController.EPowerType.E_GLOBAL);
			Assert.Equal(1, piercingRain.BeatCount);
			Assert.True(mammoths.Succeeded);
			Assert.False(piercingRain.Succeeded);
			Assert.Equal(1, manager.NbMissionsSucceeded);
		}

		[Fact]
		public void KillMissionWithADurationLosesItsKillsWhenTheTimeRunsOut()
		{
			Reset();
			MissionManager manager = Missions("Hard", 1, "Mission_Hard_Kill15In20");
			BeatMission mission = (BeatMission)manager.CurrentMissions[0];
			InGame();

			for (int i = 0; i < 14; i++)
			{
				Kill(Character.ECharacterType.E_HUMAN_WEAK_MALE, PowerCard.EEffectType.FIRE, PowerController.EPowerType.E_LOCAL);
			}
			Frames(21);
			Kill(Character.ECharacterType.E_HUMAN_WEAK_MALE, PowerCard.EEffectType.FIRE, PowerController.EPowerType.E_LOCAL);

			Assert.Equal(1, mission.BeatCount);
			Assert.False(mission.Succeeded);
		}

		[Fact]
		public void CollectCoinsMissionAddsTheCoinsOfEachTokenWithinItsDuration()
		{
			Reset();
			MissionManager manager = Missions("Medium", 1, "Mission_Medium_Coins100In60");
			CollectCoinsMission mission = (CollectCoinsMission)manager.CurrentMissions[0];
			InGame();

			Collect(60);
			Frames(61);
			Collect(30);
			Collect(39);
			Assert.Equal(69, mission.CollectCount);
			Assert.False(mission.Succeeded);

			Collect(31);
			Assert.True(mission.Succeeded);
			Assert.Equal(1, manager.NbMissionsSucceeded);
		}

		// ---- helpers ----

		static readonly string[] EasyMissions = { "Mission_Easy_Kill20", "Mission_Easy_Fire3", "Mission_Easy_Hut30", "Mission_Easy_Coins50" };

		/// <summary>
		/// A level (LevelBuilder) at the easy difficulty, with what the scene and the level's prefabs add for the loot and
		/// the missions: the mission list (three a game, the fire and coins missions among them), a fire power card's
		/// controller and the powers' tables, the floating texts, the loot manager's pools, the stone coins token manager
		/// (multipliers 1 and 2 for token levels 0 and 1), the score, the achievements, the kill statistics and the game camera.
		/// With <paramref name="coinsLoot"/>, an enemy drops 10 stone coins. The turns never come: enemies stay where they land.
		/// </summary>
		static Game Play(bool coinsLoot)
		{
			Reset();
			UserSettings.Instance.SetStoredValue(EEnvDict.Player, "SelectedLevel", "Easy");
			foreach (string key in new[] { "E_HUMAN_killed", "Ennemies_killed" })
			{
				UserSettings.Instance.SetStoredValue(EEnvDict.E_DICT_STATS, key, 0);
			}
			UserSettings.Instance.SetStoredValue(EEnvDict.E_SETTINGS_GAME, "MissionsSucceeded", 0);
			UserSettings.Instance.SetStoredValue(EEnvDict.PUBLIC, "totalE_HUMAN_STANDARD_MALEKilled", 0);
			UserSettings.Instance.SetStoredValue(EEnvDict.SAVE, "Achievement_EachEnemyTypeKilled", "000000");

			Game game = new Game();
			game.Level = LevelBuilder.Build(4, l =>
			{
				l.TurnManager.TurnDuration = 1e6f;
				// Enemies are on the layer the cursor's ray looks for.
				l.EnemyPrefab.layer = LayerMask.NameToLayer("Hittable");
				game.Score = LevelBuilder.Loaded(l.Missions.gameObject.AddComponent<ScoreManager>());
				LevelBuilder.Set(l.Missions, "_missions", MissionList(EasyMissions));
				LevelBuilder.Set(l.Missions, "_nbMissionsPerGame", 3);
				LevelBuilder.Set(l.Missions, "_missionNameToLoad", new List<string> { "Mission_Easy_Fire3", "Mission_Easy_Coins50" });
				if (coinsLoot)
				{
					LootItemGen coins = TestWorld.Gen<StoneCoinsTokenGen>("stoneCoin", "00000000-0000-4000-8000-000000000302");
					LevelBuilder.Set(l.EnemyPrefab.GetComponent<Character>(), "_lootTableSet", LevelBuilder.Drops(l.Root, coins));
				}
			});
			TestSetup.ClearStatic(typeof(InGameCursor), "_instance");

			GameObject powers = new GameObject("Powers");
			powers.SetActive(false);
			// The powers' tables: a rock projectile for fire cards, with no cooldown.
			LevelBuilder.PowerTables(LevelBuilder.Loaded(powers.AddComponent<PowerManager>()), 0f, PowerCard.EEffectType.FIRE);
			// The floating texts that hits, collected coins and mission progress write.
			LevelBuilder.FloatingTexts<UILabel>(LevelBuilder.Loaded(powers.AddComponent<AnimatedTextManager>()),
				"HitNormalAnimation", "HitCritiqueAnimation", "LootMoneyFeedback", "MissionProgressFeedback");
			GameObject coinsToken = LevelBuilder.Lootable<LootableStoneCoinsTokenController>("StoneCoins");
			LevelBuilder.LootPools(LevelBuilder.Loaded(powers.AddComponent<InGameLootManager>()), new Dictionary<string, GameObject>
			{
				{ "_stoneCoinsTokenPoolSmall", coinsToken }, { "_stoneCoinsTokenPoolMedium", coinsToken }, { "_stoneCoinsTokenPoolBig", coinsToken },
			});
			game.Coins = LevelBuilder.Loaded(powers.AddComponent<StoneCoinsTokenManager>());
			LevelBuilder.Set(game.Coins, "_tokenSettings", new List<float> { 1f, 2f });
			LevelBuilder.Set(game.Coins, "_lootTokenFromLevel0", true);
			powers.SetActive(true);

			game.Camera = LevelBuilder.GameCamera(2f * LevelBuilder.CellHeight, 90f);
			game.Camera.gameObject.AddComponent<CameraController>().enabled = false;
			InGameCursor.Instance.Init(game.Camera);

			game.Achievements = new GameObject("Achievements").AddComponent<AchievementManager>();
			// As StatsManager.Start does.
			new StatsEnnemiesKilled();
			// As LevelManager.LoadSelectedLevel does.
			game.Level.Missions.LoadMissions();

			game.Fire = new PowerController();
			game.Fire.Item = new PowerCard { EffectType = PowerCard.EEffectType.FIRE, ProjectileType = PowerCard.EProjectileType.ROCK, Strength = 1, Damage = 1000 };
			game.Fire.Init();
			EngineLoop.Frame(LevelBuilder.FrameSeconds);
			return game;
		}

		static int Stored(EEnvDict env, string key)
		{
			int value;
			UserSettings.Instance.GetStoredValue(env, key, out value);
			return value;
		}

		sealed class Game : PlayedLevel
		{
			public PowerController Fire;
			public StoneCoinsTokenManager Coins;
			public AchievementManager Achievements;
			public ScoreManager Score;

			/// <summary>A tap with the fire card selected: the cursor finds what is under the finger, and the power goes there.</summary>
			public bool FireAt(Vector3 world)
			{
				InGameCursor.Instance.ComputeInGameTarget(ScreenPoint(world));
				return Fire.Start(PowerController.EPowerType.E_LOCAL, ScreenPoint(world));
			}
		}

		static void Reset()
		{
			EngineLoop.Reset();
			TestSetup.ClearInstances(typeof(CavemenSingleton), typeof(EventManagerCaveman), typeof(StatDatabase));
		}

		// The scene's MissionManager with its list of mission files, then the missions of a game drawn.
		static MissionManager Missions(string selectedLevel, int perGame, params string[] names)
		{
			UserSettings.Instance.SetStoredValue(EEnvDict.Player, "SelectedLevel", selectedLevel);
			GameObject go = new GameObject("MissionManager");
			go.SetActive(false);
			MissionManager manager = go.AddComponent<MissionManager>();
			LevelBuilder.Set(manager, "_missions", MissionList(names));
			LevelBuilder.Set(manager, "_nbMissionsPerGame", perGame);
			go.SetActive(true);
			manager.LoadMissions();
			return manager;
		}

		// The mission list that the scene's MissionManager holds: a file name and its properties' type for each.
		static List<MissionManager.MissionAssocation> MissionList(string[] names)
		{
			List<MissionManager.MissionAssocation> list = new List<MissionManager.MissionAssocation>();
			foreach (string name in names)
			{
				string type = name.Contains("Hut") ? "HutMission+HutMissionProperties"
					: name.Contains("Cards") ? "CollectCardsMission+CollectCardsMissionProperties"
					: name.Contains("Coins") ? "CollectCoinsMission+CollectCoinsMissionProperties"
					: "BeatMission+BeatMissionProperties";
				list.Add(new MissionManager.MissionAssocation { XMLFileName = name, propertiesType = type });
			}
			return list;
		}

		static IMission Find(MissionManager manager, string name)
		{
			return manager.CurrentMissions.Find(m => m.Name == name);
		}

		static void InGame()
		{
			CavemenSingleton.InGameFlow.Start();
			CavemenSingleton.InGameFlow.StartingEnd();
		}

		static void Frames(int seconds)
		{
			for (int i = 0; i < seconds; i++)
			{
				EngineLoop.Frame(1f);
			}
		}

		// What PowerController sends when its power kills a character.
		static void Kill(Character.ECharacterType type, PowerCard.EEffectType effect, PowerController.EPowerType power)
		{
			EventManagerCaveman.Instance.ReceiveEventData(new PowerKillEventData { CharacType = type, EffectType = effect, PowerType = power });
		}

		// What a collected stone coins token sends.
		static void Collect(int coins)
		{
			EventManagerCaveman.Instance.ReceiveEventData(new CollectCoinEventData { StoneCoins = coins });
		}
	}
}
