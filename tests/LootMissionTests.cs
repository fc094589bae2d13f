using System;
using System.Collections.Generic;
using System.Linq;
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
			Game game = Play(false, "Easy", "Mission_Easy_Fire3");
			BeatMission fire = (BeatMission)Find(game.Missions, "Mission_Easy_Fire3");
			Assert.Equal((int)LevelBuilder.Get(game.Missions, "_nbMissionsPerGame"), game.Missions.CurrentMissions.Count);

			// A kill by a card of another effect does not count for it.
			game.Select(PowerCard.EEffectType.ICE);
			game.Kill();
			Assert.Equal(0, fire.BeatCount);
			game.Select(PowerCard.EEffectType.FIRE);
			for (int i = 0; i < 3; i++)
			{
				game.Kill();
				Assert.Equal(i + 1, fire.BeatCount);
				game.Wait(1f);
			}

			Assert.True(fire.Succeeded);
			Assert.Equal(1, game.Missions.NbMissionsSucceeded);
			Assert.Equal(1, Stored(EEnvDict.E_SETTINGS_GAME, "MissionsSucceeded"));
			Assert.Equal(4, Stored(EEnvDict.E_DICT_STATS, "E_HUMAN_killed"));
			Assert.Equal(4, Stored(EEnvDict.E_DICT_STATS, "Ennemies_killed"));
			Assert.Equal(4, CavemenSingleton.ScoreManagerInstance.NbKilledThisMission);
			Assert.Equal(4, Stored(EEnvDict.PUBLIC, "totalE_HUMAN_STANDARD_MALEKilled"));
			string kinds;
			UserSettings.Instance.GetStoredValue(EEnvDict.SAVE, "Achievement_EachEnemyTypeKilled", out kinds);
			Assert.Equal("100000", kinds);
		}

		[Fact]
		public void ADropTappedGivesItsCoinsDoubledByAnOwnedDoublerAndTheResultsGiveTheGamesCoinsAgain()
		{
			Game game = Play(true, "Easy", "Mission_Easy_Coins50", new LevelBuilder.WaveSpec(2));
			int money = Shop.Instance.GetCurrentMoney(0);
			AchievementManager achievements = (AchievementManager)UnityEngine.Object.FindObjectOfType(typeof(AchievementManager));
			int achievementCoins = achievements.TotalCoinCollected;
			// The first enemy is killed with the selected card; a tap takes the coins that it drops.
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
			EngineLoop.Reset();
			TestSetup.ClearInstances(typeof(CavemenSingleton), typeof(EventManagerCaveman), typeof(StatDatabase));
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
		public void EachDifficultyDrawsDistinctMissionsFromTheScenesList()
		{
			new LevelBuilder().FirstLaunch();
			MissionManager manager = CavemenSingleton.MissionManager;
			int perGame = (int)LevelBuilder.Get(manager, "_nbMissionsPerGame");

			foreach (string level in new[] { "Easy", "Medium", "Hard" })
			{
				UserSettings.Instance.SetStoredValue(EEnvDict.Player, "SelectedLevel", level);
				manager.LoadMissions();
				Assert.Equal(perGame, manager.CurrentMissions.Count);
				Assert.Equal(perGame, new HashSet<IMission>(manager.CurrentMissions).Count);
				foreach (IMission mission in manager.CurrentMissions)
				{
					Assert.Equal(manager.GetSelectedDifficulty(), mission.Properties.Difficulty);
					Assert.StartsWith("Mission_" + level + "_", mission.Name);
				}
			}
		}

		// ---- mission rules ----

		[Fact]
		public void CollectCoinsMissionAddsTheCoinsOfEachTokenWithinItsDuration()
		{
			// The medium level (an easy high score opens it), whose enemies drop coins: 20 a token with the doubler owned.
			Game game = Play(true, "Normal", "Mission_Medium_Coins100In60");
			CollectCoinsMission mission = (CollectCoinsMission)Find(game.Missions, "Mission_Medium_Coins100In60");
			for (int i = 0; i < 3; i++)
			{
				game.Coins();
			}
			Assert.Equal(60, mission.CollectCount);

			// The duration runs out from the first token: the count starts again.
			game.Wait(60f);
			for (int i = 0; i < 4; i++)
			{
				game.Coins();
			}
			Assert.Equal(80, mission.CollectCount);
			Assert.False(mission.Succeeded);

			game.Coins();
			Assert.True(mission.Succeeded);
			Assert.Equal(1, game.Missions.NbMissionsSucceeded);
		}

		[Fact]
		public void ATimedCoinMissionDrawnAgainAfterTryAgainTimesItsDurationAnew()
		{
			Game game = Play(true, "Normal", "Mission_Medium_Coins100In60");
			CollectCoinsMission mission = (CollectCoinsMission)Find(game.Missions, "Mission_Medium_Coins100In60");
			game.Coins();

			// Try again before the duration runs out, until the scene draws the mission again.
			do
			{
				GameObject previous = game.Level.Root;
				LevelBuilder.Tap("HUDInGame(Clone)/Controls/Pause");
				LevelBuilder.Tap("Pause/TryAgain");
				game.Level.Loads(previous).RunUntilPlaying();
			}
			while (!LevelBuilder.Drawn(mission.Name));

			// The duration runs from the new game's first token: the count starts again after it.
			game.Coins();
			game.Wait(60f);
			game.Coins();
			Assert.Equal(20, mission.CollectCount);
		}

		// ---- helpers ----

		/// <summary>
		/// The level of that mode played from the start (an easy high score opens the others), with an elite fire card and an
		/// elite ice card in the collection; the level's data: its enemies (on the layer that the cursor's ray looks for)
		/// drop 10 stone coins with <paramref name="coinsLoot"/> (and the player owns the doubler, and a hit of one brings the hut down), its waves; launched
		/// anew until the scene draws that mission for the game.
		/// </summary>
		static Game Play(bool coinsLoot, string mode, string mission, params LevelBuilder.WaveSpec[] waves)
		{
			Game game = new Game();
			game.Level = new LevelBuilder
			{
				Waves = waves,
				HutHits = coinsLoot ? 1 : 0,
				Configure = l =>
				{
					l.EnemyPrefab.layer = LayerMask.NameToLayer("Hittable");
					// Without waves, the enemies that a test brings stay where they land.
					if (waves.Length == 0)
						l.EnemyPrefab.GetComponent<Character>().TurnToWaitBetweenMove = 1000000;
					if (coinsLoot)
					{
						LootItemGen coins = TestWorld.Gen<StoneCoinsTokenGen>("stoneCoin", "00000000-0000-4000-8000-000000000302");
						LevelBuilder.Set(l.EnemyPrefab.GetComponent<Character>(), "_lootTableSet", LevelBuilder.Drops(l.Root, coins));
					}
				},
			};
			do
			{
				game.Level.FirstLaunch();
				if (mode != "Easy")
					UserSettings.Instance.SetStoredValue(EEnvDict.PUBLIC, "E_DIFFICULTY_EASYHighScore", CavemenSingleton.LevelManager.ScoreToUnlockMedium);
				if (coinsLoot)
					Shop.Instance.GetGameItem("CoinMultiplierItem1").Give(1);
				foreach (PowerCard.EEffectType effect in new[] { PowerCard.EEffectType.FIRE, PowerCard.EEffectType.ICE })
				{
					CavemenSingleton.PlayerCardManager.AddPowerCard(new PowerCard { EffectType = effect, ProjectileType = PowerCard.EProjectileType.ROCK, Rarity = PowerCard.ERarity.ELITE, Strength = 1, Damage = 1000 });
				}
				game.Level.Play(mode).RunUntilPlaying();
			}
			while (!LevelBuilder.Drawn(mission));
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

			/// <summary>A tap on the hand's socket of a card of that effect (unless one is selected), then its cooldown.</summary>
			public void Select(PowerCard.EEffectType effect)
			{
				DeckManager deck = CavemenSingleton.DeckManager;
				int socket = deck.PlayerHandCards.FindIndex(c => ((PowerCard)c).EffectType == effect);
				if (((PowerCard)deck.PlayerHandCards.Find(c => deck.PowerControllersByCard[c] == deck.GetSelectedPower())).EffectType != effect)
					UICamera.Tap(CavemenSingleton.HUDInGameController._handButtons[socket].gameObject);
				Wait(2f);
			}

			/// <summary>A new enemy, killed by a tap on its cell once it has fallen onto the path.</summary>
			public void Kill()
			{
				Character enemy = Enemy();
				Wait(1f);
				Tap(enemy.CurrentGridCell.transform.position);
				Assert.True(LevelBuilder.RunUntil(() => !enemy.IsAlive, 5f));
				Wait(1f);
			}

			/// <summary>An enemy killed, then a tap on the coins that it drops.</summary>
			public void Coins()
			{
				Kill();
				Tap(((Component)Assert.Single(UnityEngine.Object.FindObjectsOfType(typeof(LootableStoneCoinsTokenController)))).transform.position);
			}
		}

		static IMission Find(MissionManager manager, string name)
		{
			return manager.CurrentMissions.Find(m => m.Name == name);
		}
	}
}
