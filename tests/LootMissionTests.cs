using System;
using System.Collections.Generic;
using UnityEngine;
using Valbezo.Game;
using Xunit;

namespace Valbezo.Tests
{
	/// <summary>In a level: loot, tokens, missions, achievements and statistics.</summary>
	public class LootMissionTests
	{
		// ---- one test a job ----

		[Fact]
		public void EnemiesKilledByFireCompleteTheFireMissionAndAreCountedInTheStats()
		{
			Game game = Play(false);
			BeatMission fire = (BeatMission)Find(game.Missions, "Mission_Easy_Fire3");
			Assert.Equal(3, game.Missions.CurrentMissions.Count);

			for (int i = 0; i < 3; i++)
			{
				Character enemy = game.Enemy();
				// It falls onto the path, then a tap on it fires the card.
				game.Wait(1f);
				game.Tap(enemy.transform.position);
				Assert.True(LevelBuilder.RunUntil(() => !enemy.IsAlive, 5f));
				Assert.Equal(i + 1, fire.BeatCount);
				game.Wait(2f);
			}

			Assert.True(fire.Succeeded);
			Assert.Equal(1, game.Missions.NbMissionsSucceeded);
			Assert.Equal(1, Stored(EEnvDict.E_SETTINGS_GAME, "MissionsSucceeded"));
			Assert.Equal(3, Stored(EEnvDict.E_DICT_STATS, "E_HUMAN_killed"));
			Assert.Equal(3, Stored(EEnvDict.E_DICT_STATS, "Ennemies_killed"));
			Assert.Equal(3, CavemenSingleton.ScoreManagerInstance.NbKilledThisMission);
			Assert.Equal(3, Stored(EEnvDict.PUBLIC, "totalE_HUMAN_STANDARD_MALEKilled"));
			string kinds;
			UserSettings.Instance.GetStoredValue(EEnvDict.SAVE, "Achievement_EachEnemyTypeKilled", out kinds);
			Assert.Equal("100000", kinds);
		}

		[Fact]
		public void ADropTappedGivesItsCoinsDoubledByAnOwnedDoublerAndTheResultsGiveTheGamesCoinsAgain()
		{
			Game game = Play(true, new LevelBuilder.WaveSpec(2));
			int money = Shop.Instance.GetCurrentMoney(0);
			AchievementManager achievements = (AchievementManager)UnityEngine.Object.FindObjectOfType(typeof(AchievementManager));
			int achievementCoins = achievements.TotalCoinCollected;
			// The first enemy is killed with the card; a tap takes the coins that it drops.
			Character enemy = null;
			Assert.True(LevelBuilder.RunUntil(() => (enemy = game.Level.LandedEnemy()) != null, 10f));
			game.Wait(1f);
			game.Tap(enemy.transform.position);
			Assert.True(LevelBuilder.RunUntil(() => !enemy.IsAlive, 5f));
			game.Wait(1f);
			LootableStoneCoinsTokenController drop = (LootableStoneCoinsTokenController)Assert.Single(UnityEngine.Object.FindObjectsOfType(typeof(LootableStoneCoinsTokenController)));
			game.Tap(drop.transform.position);

			// 10 stone coins from the stat database, doubled by the token level that the owned doubler gives.
			Assert.Equal(money + 20, Shop.Instance.GetCurrentMoney(0));
			Assert.Equal(20, CavemenSingleton.StoneCoinsTokenManager.LevelStoneCoins);
			Assert.Equal(20, ((CollectCoinsMission)Find(game.Missions, "Mission_Easy_Coins50")).CollectCount);
			Assert.Equal(achievementCoins + 20, achievements.TotalCoinCollected);
			Assert.False(drop.gameObject.activeSelf);

			// The other enemy ends the game at the hut: the results give the game's coins again.
			Assert.True(LevelBuilder.WaitForScreen("Results", 40f));
			Assert.Equal(money + 40, Shop.Instance.GetCurrentMoney(0));
			Assert.True(LevelBuilder.RunUntil(() => GameObject.Find("Results/BackToMenu").GetComponent<Collider>().enabled, 20f));
			Assert.Equal("20", LevelBuilder.Text("Results/Label_Money"));
			Assert.Equal("+ 20", LevelBuilder.Text("Results/DoublerOn/Label_MoneyDoubler"));
			Assert.Equal("40", LevelBuilder.Text("Results/Label_MoneyTotal"));
			Assert.False(LevelBuilder.Shown("Results/DoublerOff"));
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
		public void EachDifficultyDrawsThreeDistinctMissionsFromTheScenesList()
		{
			MissionManager manager = Missions("Easy", 3);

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

		/// <summary>
		/// The easy level played from the start, with a fire card in the collection; the level's data: its enemies (on the
		/// layer that the cursor's ray looks for) drop 10 stone coins with <paramref name="coinsLoot"/>; the scene's
		/// mission list (three a game, the fire and coins missions drawn first).
		/// </summary>
		static Game Play(bool coinsLoot, params LevelBuilder.WaveSpec[] waves)
		{
			Game game = new Game();
			game.Level = new LevelBuilder
			{
				Waves = waves,
				Configure = l =>
				{
					l.EnemyPrefab.layer = LayerMask.NameToLayer("Hittable");
					if (coinsLoot)
					{
						LootItemGen coins = TestWorld.Gen<StoneCoinsTokenGen>("stoneCoin", "00000000-0000-4000-8000-000000000302");
						LevelBuilder.Set(l.EnemyPrefab.GetComponent<Character>(), "_lootTableSet", LevelBuilder.Drops(l.Root, coins));
					}
				},
			}.FirstLaunch();
			LevelFlowTests.MissionsOfTheScene("Mission_Easy_Fire3", "Mission_Easy_Coins50");
			if (coinsLoot)
			{
				LevelFlowTests.HutHitPoints(5);
				Shop.Instance.GetGameItem("CoinMultiplierItem1").Give(1);
			}
			CavemenSingleton.PlayerCardManager.AddPowerCard(new PowerCard { EffectType = PowerCard.EEffectType.FIRE, ProjectileType = PowerCard.EProjectileType.ROCK, Strength = 1, Damage = 1000 });
			game.Level.PlayEasy().RunUntilPlaying();
			game.Camera = Camera.main;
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
			public MissionManager Missions
			{
				get { return CavemenSingleton.MissionManager; }
			}
		}

		static void Reset()
		{
			EngineLoop.Reset();
			TestSetup.ClearInstances(typeof(CavemenSingleton), typeof(EventManagerCaveman), typeof(StatDatabase));
		}

		// A launch of the start at that difficulty; the scene's MissionManager draws that many missions a game, those named first.
		static MissionManager Missions(string selectedLevel, int perGame, params string[] names)
		{
			new LevelBuilder().FirstLaunch();
			UserSettings.Instance.SetStoredValue(EEnvDict.Player, "SelectedLevel", selectedLevel);
			LevelFlowTests.MissionsOfTheScene(names);
			MissionManager manager = CavemenSingleton.MissionManager;
			LevelBuilder.Set(manager, "_nbMissionsPerGame", perGame);
			manager.LoadMissions();
			return manager;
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
