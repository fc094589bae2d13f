using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Valbezo.Game;
using Xunit;

namespace Valbezo.Tests
{
	/// <summary>In a level: power cards and their powers, passive cards, the draw pile, the card collection and its save.</summary>
	public class CardTests
	{
		const float RockCooldown = 2f;
		const float StandardDuration = 20f;

		// ---- one test a job ----

		[Fact]
		public void TheHandIsDealtFromTheSavedCollection()
		{
			Cards game = Play(false, Power(11), Power(12), Power(13), Power(14), Power(15), Passive(PassiveCard.EPassiveEffect.SLOW, 1), Passive(PassiveCard.EPassiveEffect.SLOW, 2));

			List<LootItem> hand = game.Deck.PlayerHandCards;
			Assert.Equal(4, hand.Count);
			Assert.All(hand.Take(3), c => Assert.IsType<PowerCard>(c));
			Assert.IsType<PassiveCard>(hand[3]);
			// Loaded from the save: three of the five powers and one of the two passives in the hand, one of the other three
			// on top of the pile, the other two in it.
			List<LootItem> dealt = new List<LootItem>(hand) { game.Deck.TopCard };
			Assert.NotNull(game.Deck.TopCard);
			Assert.Equal(2, game.Deck.CardRemainingInPile);
			Assert.Equal(5, game.Collection.GetPowerCards().Count);
			Assert.Equal(2, game.Collection.GetPassiveCards().Count);
			Assert.Subset(new HashSet<LootItem>(game.Collection.GetPowerCards().Cast<LootItem>().Concat(game.Collection.GetPassiveCards())), new HashSet<LootItem>(dealt));
			Assert.Subset(new HashSet<int> { 11, 12, 13, 14, 15 }, new HashSet<int>(dealt.OfType<PowerCard>().Select(c => c.Damage)));
			// The first power is the one selected.
			Assert.Same(game.Deck.PowerControllersByCard[hand[0]], game.Deck.GetSelectedPower());
		}

		[Fact]
		public void ATapOnTheGridFiresTheSelectedLocalPowerOnTheEnemyInThatCell()
		{
			Cards game = Play(true, Power(5), Power(6), Power(7), Passive(PassiveCard.EPassiveEffect.SLOW, 1));
			Character enemy = game.Enemy();
			int hitPoints = enemy.hitPointProperties.hitPoint;

			// The player taps the hand's third card, and waits for its cooldown.
			PowerCard third = (PowerCard)game.Deck.PlayerHandCards[2];
			UICamera.Tap(game.Hud._handButtons[2].gameObject);
			Assert.Same(game.Deck.PowerControllersByCard[third], game.Deck.GetSelectedPower());
			game.Wait(RockCooldown);

			game.Tap(enemy.CurrentGridCell.transform.position);
			game.Wait(2f);

			Assert.Equal(hitPoints - third.Damage, enemy.hitPointProperties.hitPoint);
		}

		[Fact]
		public void ALongPressRainsOnTheCellsAroundItAndKillsTheEnemiesThere()
		{
			Cards game = Play(false, Fire(50), Fire(50), Fire(50), Passive(PassiveCard.EPassiveEffect.SLOW, 1));
			Character near = game.Enemy();
			Assert.True(LevelBuilder.RunUntil(() => game.Level.PathIndexOf(near) == 3, 10f));
			Character far = game.Enemy();
			// Two enemies three cells apart, which stay there.
			game.Level.TurnManager.LockTurns(1000);
			List<PowerKillEventData> kills = game.Kills();
			bool nearDied = false;
			near.onHittableDiedEvent += h => nearDied = true;

			game.LongPress(near.CurrentGridCell.transform.position, 2.5f);
			game.Wait(4f);
			Assert.True(nearDied);
			Assert.Equal(far.hitPointProperties.maxHitPoint, far.hitPointProperties.hitPoint);
			PowerKillEventData kill = Assert.Single(kills);
			Assert.Equal(PowerController.EPowerType.E_AREA, kill.PowerType);
			Assert.Equal(PowerCard.EEffectType.FIRE, kill.EffectType);
			Assert.Equal(Character.ECharacterType.E_HUMAN_STANDARD_MALE, kill.CharacType);
		}

		[Fact]
		public void ALongPressStillRainsAfterOneEndedWithNoPowerLeftSelected()
		{
			Cards game = Play(true, Fire(50), Passive(PassiveCard.EPassiveEffect.SLOW, 1));
			// The only power's time runs out during a long press: that press ends with no power selected.
			game.Wait(StandardDuration - game.Deck.GetSelectedPower().GetPowerTimer() - 1f);
			game.LongPress(game.Level.PathCells[1].transform.position, 2.5f);
			Assert.Null(game.Deck.GetSelectedPower());

			game.Deck.AddCardToDeck(Elite(50));
			game.Deck.PutTopCardInHand(0);
			Assert.True(game.Deck.SelectHandCard(0));
			Character enemy = game.Enemy();
			game.Level.TurnManager.LockTurns(1000);
			bool died = false;
			enemy.onHittableDiedEvent += h => died = true;
			game.LongPress(enemy.CurrentGridCell.transform.position, 2.5f);
			game.Wait(4f);
			Assert.True(died);
		}

		[Fact]
		public void TheTopCardOfThePileChangesOnItsTimerAndCanBePutIntoTheHand()
		{
			Cards game = Play(false, Elite(1), Elite(2), Elite(3), Elite(4), Elite(5), Passive(PassiveCard.EPassiveEffect.SLOW, 1));
			List<bool> changes = new List<bool>();
			game.Deck.OnTopCardHasChangedAtEndTimer += hadOne => changes.Add(hadOne);
			LootItem first = game.Deck.TopCard;

			Assert.True(LevelBuilder.RunUntil(() => changes.Count > 0, 31f));
			LootItem second = game.Deck.TopCard;
			Assert.NotSame(first, second);
			Assert.Equal(new[] { true }, changes);

			// The player taps the pile (no socket is empty: the hand waits for a choice), then the hand's second socket.
			LootItem replaced = game.Deck.PlayerHandCards[1];
			UICamera.Tap(game.Hud._topCardButton.gameObject);
			Assert.True(game.Hud.SelectionMode);
			UICamera.Tap(game.Hud._handButtons[1].gameObject);

			Assert.False(game.Hud.SelectionMode);
			Assert.Same(second, game.Deck.PlayerHandCards[1]);
			Assert.Null(game.Deck.TopCard);
			Assert.Contains(replaced, game.Deck.CardUsed);
			Assert.Same(game.Deck.PowerControllersByCard[second], game.Deck.GetSelectedPower());
			game.Wait(1f);
			Assert.Same(second, game.Hud._powerCardViews[1].PowerCard);
			// The next card comes 30 seconds after the last.
			game.Wait(28f);
			Assert.Null(game.Deck.TopCard);
			game.Wait(2f);
			Assert.Same(first, game.Deck.TopCard);
		}

		[Fact]
		public void ASlowPassiveInTheHandLocksTurnsSoEnemiesMoveEveryOtherTurn()
		{
			// The passives' table: a slow of strength 1 locks 2 turns, every turn.
			Cards game = Play(false, Power(5), Power(5), Power(5), Passive(PassiveCard.EPassiveEffect.SLOW, 1));
			int turns = 0, locks = 0;
			game.Level.TurnManager.OnNewTurn += () => turns++;
			game.Level.TurnManager.OnTurnLocked += () => locks++;
			Character enemy = game.Enemy();
			List<int> moves = new List<int>();
			LevelBuilder.RunUntil(() =>
			{
				if (game.Level.PathIndexOf(enemy) == moves.Count + 1) moves.Add(game.Level.TurnManager.NBTurnElapsed);
				return moves.Count == 3;
			}, 20f);

			Assert.Equal(3, moves.Count);
			Assert.Equal(moves[0] + 2, moves[1]);
			Assert.Equal(moves[1] + 2, moves[2]);
			Assert.Equal(turns, locks);
		}

		[Fact]
		public void AnEnemyOnAForestCellShowsItsForestIconAgainOnceTheSlowedTurnsEnd()
		{
			Cards game = Play(false, Power(5), Power(5), Power(5), Passive(PassiveCard.EPassiveEffect.FOOD_REGEN, 1));
			foreach (GridCell cell in game.Level.PathCells)
			{
				LevelBuilder.Set(cell, "_CellTerrainType", Assets.CavemanWars.Scripts.TowerDefence.Player.Grid.TerrainType.eForest);
			}
			Character enemy = game.Enemy();
			GameObject forest = enemy.transform.Find("ForestIcon").gameObject;
			Assert.True(LevelBuilder.RunUntil(() => forest.activeSelf, 3f));

			// A slow of one turn, as the slow passive locks them: the slowed icon shows, then the forest's again.
			game.Level.TurnManager.LockTurns(1);
			Assert.False(forest.activeSelf);
			game.Wait(2f);
			Assert.True(forest.activeSelf);
		}

		[Fact]
		public void ALootedCardJoinsTheCollectionAndIsLoadedBackFromTheSave()
		{
			Cards game = Play(false, Power(5), Power(5), Power(5), Passive(PassiveCard.EPassiveEffect.SLOW, 1));
			PowerCard looted = Power(42, PowerCard.ERarity.STANDARD_3, 3);

			// A card picked up in the level goes on top of the pile, then into the collection at the end of the game.
			game.Deck.AddCardToDeck(looted);
			Assert.Same(looted, game.Deck.TopCard);
			Dictionary<LootItem, PlayerCardAutoSelection.CardInsertionResult> result = game.Deck.AddLootedCardsToPlayerCards();
			Assert.True(result[looted].Inserted);
			// The collection is the object that the save holds: putting it back marks the save changed (at the end of a
			// game the scores and statistics written do that too), then the game saves.
			game.Collection.SetDatabaseInSave();
			Assert.Equal(ESaveValbezoError.NoError, UserSettings.Instance.Save());

			// The next launch loads it from the save.
			LevelBuilder.Launch();
			PlayerCardManager next = CavemenSingleton.PlayerCardManager;
			PowerCard loaded = Assert.Single(next.GetPowerCards(), c => c.Damage == 42);
			Assert.Equal(PowerCard.ERarity.STANDARD_3, loaded.Rarity);
			Assert.Equal(3, loaded.Strength);
			Assert.Equal(4, next.GetPowerCards().Count);
		}

		// ---- the rules ----

		[Fact]
		public void CooldownsComeFromTheProjectileTableAndTheCardsGlobalCooldownAndRestartOnUse()
		{
			Cards game = Play(true, Power(5, global: 10f), Power(5, global: 10f), Power(5, global: 10f), Passive(PassiveCard.EPassiveEffect.SLOW, 1));
			PowerController power = game.Deck.GetSelectedPower();
			Vector2 cell = game.ScreenPoint(game.Level.PathCells[0].transform.position);
			Assert.True(LevelBuilder.RunUntil(() => power.IsCooldownOver(PowerController.EPowerType.E_LOCAL), RockCooldown));

			// A use restarts the cooldown of its kind only: a second use waits for its end, the projectile's time in the table.
			Assert.True(power.Start(PowerController.EPowerType.E_LOCAL, cell));
			Assert.False(power.Start(PowerController.EPowerType.E_LOCAL, cell));
			Assert.True(power.IsCooldownOver(PowerController.EPowerType.E_AREA));
			game.Wait(RockCooldown - 0.2f);
			Assert.False(power.IsCooldownOver(PowerController.EPowerType.E_LOCAL));
			game.Wait(0.4f);
			Assert.True(power.Start(PowerController.EPowerType.E_LOCAL, cell));

			// The global power's cooldown is the card's: what is left of it runs out at the card's time.
			float left = 10f * (1f - power.GetCooldownRatio(PowerController.EPowerType.E_GLOBAL));
			game.Wait(left - 0.2f);
			Assert.False(power.IsCooldownOver(PowerController.EPowerType.E_GLOBAL));
			game.Wait(0.4f);
			Assert.True(power.IsCooldownOver(PowerController.EPowerType.E_GLOBAL));
		}

		[Fact]
		public void ASelectedCardLeavesTheHandWhenItsRarityDurationEndsButAnEliteCardStays()
		{
			Cards game = Play(true, Power(1), Elite(2), Elite(3), Passive(PassiveCard.EPassiveEffect.SLOW, 1));
			int standard = game.Deck.PlayerHandCards.FindIndex(c => ((PowerCard)c).Rarity == PowerCard.ERarity.STANDARD_1);
			int elite = standard == 0 ? 1 : 0;
			List<int> unusable = new List<int>();
			game.Deck.OnCardUnusable += i => unusable.Add(i);

			Assert.True(game.Deck.SelectHandCard(standard));
			Assert.Equal(StandardDuration, game.Deck.GetSelectedPower().GetPowerCardDuration());
			// (The first card is selected as the game starts.)
			game.Wait(StandardDuration - game.Deck.GetSelectedPower().GetPowerTimer() - 1f);
			Assert.NotNull(game.Deck.PlayerHandCards[standard]);
			game.Wait(2f);
			Assert.Null(game.Deck.PlayerHandCards[standard]);
			Assert.Equal(new[] { standard }, unusable);

			Assert.True(game.Deck.SelectHandCard(elite));
			game.Wait(100f);
			Assert.NotNull(game.Deck.PlayerHandCards[elite]);
			Assert.False(game.Deck.SelectHandCard(3));
		}

		[Fact]
		public void TheDrawPileKeepsEveryCardAndBringsAPowerAfterAPassive()
		{
			Cards game = Play(true, Elite(1), Elite(2), Elite(3), Elite(4), Passive(PassiveCard.EPassiveEffect.SLOW, 1), Passive(PassiveCard.EPassiveEffect.SLOW, 2), Passive(PassiveCard.EPassiveEffect.SLOW, 3));
			// A power and two passives are left out of the hand: one on top, two in the pile.
			HashSet<LootItem> rest = new HashSet<LootItem>(game.Collection.GetPowerCards().Cast<LootItem>().Concat(game.Collection.GetPassiveCards()));
			rest.ExceptWith(game.Deck.PlayerHandCards);

			List<LootItem> tops = new List<LootItem>();
			for (int i = 0; i < 6; i++)
			{
				game.Wait(30.5f);
				tops.Add(game.Deck.TopCard);
				Assert.Equal(2, game.Deck.CardRemainingInPile);
			}
			Assert.Equal(rest, new HashSet<LootItem>(tops));
			for (int i = 1; i < tops.Count; i++)
			{
				Assert.False(tops[i - 1] is PassiveCard && tops[i] is PassiveCard);
			}
		}

		[Fact]
		public void AutoSelectionKeepsTheBestCardsWhenTheCollectionIsFullAndUniqueCardsBeside()
		{
			Cards game = Play(true, Power(1, strength: 1), Power(2, strength: 2), Power(3, strength: 3), Passive(PassiveCard.EPassiveEffect.SLOW, 1));
			// The collection filled up to the scene's most power cards, with cards better than the one of strength 1.
			int max = (int)LevelBuilder.Get(game.AutoSelection, "_maxPowerCards");
			for (int damage = 7; game.Collection.GetPowerCards().Count < max; damage++)
			{
				game.Collection.AddPowerCard(Power(damage, strength: 3));
			}
			PowerCard better = Power(4, PowerCard.ERarity.ELITE, 2);
			PowerCard worse = Power(5, PowerCard.ERarity.STANDARD_1, 1);
			PowerCard unique = Power(6, unique: true);

			Dictionary<LootItem, PlayerCardAutoSelection.CardInsertionResult> result =
				game.AutoSelection.AddLootListInPlayerCards(new List<LootItem> { worse, better, unique });

			Assert.True(result[better].Inserted);
			Assert.False(result[worse].Inserted);
			Assert.True(result[unique].Inserted);
			Assert.Equal(new[] { 2, 3, 4, 6 }.Concat(Enumerable.Range(7, max - 3)), game.Collection.GetPowerCards().Select(c => c.Damage).OrderBy(d => d));
		}

		[Fact]
		public void AutoSelectionPutsTheBestNewCardsIntoTheFreeSlots()
		{
			Cards game = Play(true, Power(1, strength: 3), Power(2, strength: 3), Power(3, strength: 3), Passive(PassiveCard.EPassiveEffect.SLOW, 1));
			// One slot left free, beside cards better than both new ones.
			int max = (int)LevelBuilder.Get(game.AutoSelection, "_maxPowerCards");
			for (int damage = 7; game.Collection.GetPowerCards().Count < max - 1; damage++)
			{
				game.Collection.AddPowerCard(Power(damage, strength: 3));
			}
			PowerCard better = Power(4, strength: 2);
			PowerCard worse = Power(5, strength: 1);

			Dictionary<LootItem, PlayerCardAutoSelection.CardInsertionResult> result =
				game.AutoSelection.AddLootListInPlayerCards(new List<LootItem> { better, worse });

			Assert.True(result[better].Inserted);
			Assert.False(result[worse].Inserted);
			Assert.Contains(better, game.Collection.GetPowerCards());
		}

		[Fact]
		public void UniqueUseCardsLeaveTheCollectionOnceUsedInALevel()
		{
			Cards game = Play(true, Power(1, unique: true), Power(2, unique: true), Power(3, unique: true), Power(4, unique: true), Passive(PassiveCard.EPassiveEffect.SLOW, 1));
			PowerCard spare = (PowerCard)game.Deck.TopCard;
			PowerCard lootedAndUsed = Power(7, unique: true);
			PowerCard lootedOnly = Power(8, unique: true);
			game.Deck.AddCardToDeck(lootedAndUsed);
			game.Deck.PutTopCardInHand(0);
			game.Deck.AddCardToDeck(lootedOnly);

			// At the end of the level, as the results screen does.
			game.Collection.RemoveUniqueUseCardsInList(game.Deck.CardUsed);
			game.Deck.AddLootedCardsToPlayerCards();

			// The unique cards dealt into the hand are gone, the one left on the pile stays, and so does the passive used
			// (not unique); of the looted unique cards, only the one never put into the hand joins.
			Assert.Equal(new[] { spare.Damage, 8 }, game.Collection.GetPowerCards().Select(c => c.Damage).OrderBy(d => d));
			Assert.Single(game.Collection.GetPassiveCards());
		}

		// ---- the collection, the cards, the level ----

		static PowerCard Power(int damage, PowerCard.ERarity rarity = PowerCard.ERarity.STANDARD_1, int strength = 1, bool unique = false, float global = 30f)
		{
			return new PowerCard { Damage = damage, Rarity = rarity, Strength = strength, UniqueUse = unique, CooldownGlobal = global,
				ProjectileType = PowerCard.EProjectileType.ROCK, EffectType = PowerCard.EEffectType.PIERCING };
		}

		static PowerCard Fire(int damage)
		{
			PowerCard card = Power(damage);
			card.EffectType = PowerCard.EEffectType.FIRE;
			return card;
		}

		static PowerCard Elite(int damage)
		{
			return Power(damage, PowerCard.ERarity.ELITE);
		}

		static PassiveCard Passive(PassiveCard.EPassiveEffect effect, int strength, bool unique = false)
		{
			return new PassiveCard { PassiveEffect = effect, Strength = strength, Rarity = PowerCard.ERarity.STANDARD_1, UniqueUse = unique };
		}

		/// <summary>
		/// A level played from Start's scene (LevelBuilder.Play) with that collection saved, its enemies on the layer the
		/// cursor's ray looks for. With <paramref name="still"/> they wait for ever between two cells, so they stay where they land.
		/// </summary>
		static Cards Play(bool still, params LootItem[] cards)
		{
			Cards game = new Cards();
			game.Level = new LevelBuilder { Cells = 8, Configure = l =>
			{
				if (still)
				{
					l.EnemyPrefab.GetComponent<Character>().TurnToWaitBetweenMove = 1000000;
				}
				l.EnemyPrefab.layer = LayerMask.NameToLayer("Hittable");
			} }.FirstLaunch(true, null, cards).Play();
			game.Level.RunUntilPlaying();
			game.Camera = Camera.main;
			game.Collection = CavemenSingleton.PlayerCardManager;
			game.AutoSelection = CavemenSingleton.PlayerCardAutoSelection;
			game.Deck = CavemenSingleton.DeckManager;
			game.Hud = CavemenSingleton.HUDInGameController;
			return game;
		}

		sealed class Cards : PlayedLevel
		{
			public PlayerCardManager Collection;
			public PlayerCardAutoSelection AutoSelection;
			public DeckManager Deck;
			public HUDInGameController Hud;

			/// <summary>The kills that powers report, as the scene's statistics receive them.</summary>
			public List<PowerKillEventData> Kills()
			{
				List<PowerKillEventData> kills = new List<PowerKillEventData>();
				StatsManager stats = (StatsManager)UnityEngine.Object.FindObjectOfType(typeof(StatsManager));
				((StatsEnnemiesKilled)LevelBuilder.Get(stats, "ennemiesKilled")).Handler += (sender, data) => kills.Add((PowerKillEventData)data);
				return kills;
			}
		}
	}
}
