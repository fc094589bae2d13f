using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Valbezo.Game;
using Xunit;

namespace Valbezo.Tests
{
	/// <summary>Issue 15: in a level, power cards, passive cards, the draw pile and the card collection (jobs-game J6-J8, J24).</summary>
	public class CardTests : IDisposable
	{
		// What the engine stand-in logs while a level of these tests runs: an exception that a script throws fails the test.
		static System.IO.StringWriter _errors = new System.IO.StringWriter();
		readonly System.IO.TextWriter _stderr = Console.Error;

		public void Dispose()
		{
			EngineLoop.AfterUpdate -= LevelBuilder.TriggerContacts;
			Console.SetError(_stderr);
			string errors = _errors.ToString();
			_errors = new System.IO.StringWriter();
			Assert.False(errors.Contains("Exception:"), errors);
		}

		const float Frame = LevelBuilder.FrameSeconds;
		const float RockCooldown = 2f;
		const float StandardDuration = 20f;

		// ---- one test a job ----

		[Fact]
		public void TheHandIsDealtFromTheSavedCollection()
		{
			SaveCollection(Power(11), Power(12), Power(13), Power(14), Power(15), Passive(PassiveCard.EPassiveEffect.SLOW, 1), Passive(PassiveCard.EPassiveEffect.SLOW, 2));
			Cards game = Play();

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
			SaveCollection(Power(5), Power(6), Power(7), Passive(PassiveCard.EPassiveEffect.SLOW, 1));
			Cards game = Play(still: true);
			Character enemy = game.Enemy();
			int hitPoints = enemy.hitPointProperties.hitPoint;

			// The player taps the hand's third card, and waits for its cooldown.
			PowerCard third = (PowerCard)game.Deck.PlayerHandCards[2];
			UICamera.Tap(game.Hud._handButtons[2].gameObject);
			Assert.Same(game.Deck.PowerControllersByCard[third], game.Deck.GetSelectedPower());
			game.Wait(RockCooldown);

			game.Tap(enemy.CurrentGridCell.transform.position);
			game.Wait(1f);

			Assert.Equal(hitPoints - third.Damage, enemy.hitPointProperties.hitPoint);
		}

		[Fact]
		public void TheCooldownRefusesASecondUseUntilItEnds()
		{
			SaveCollection(Power(5), Power(5), Power(5), Passive(PassiveCard.EPassiveEffect.SLOW, 1));
			Cards game = Play(still: true);
			Character enemy = game.Enemy();
			int hitPoints = enemy.hitPointProperties.hitPoint;
			game.Wait(RockCooldown);

			game.Tap(enemy.CurrentGridCell.transform.position);
			game.Tap(enemy.CurrentGridCell.transform.position);
			game.Wait(RockCooldown);
			Assert.Equal(hitPoints - 5, enemy.hitPointProperties.hitPoint);

			game.Tap(enemy.CurrentGridCell.transform.position);
			game.Wait(2f);
			Assert.Equal(hitPoints - 10, enemy.hitPointProperties.hitPoint);
		}

		[Fact]
		public void ALongPressRainsOnTheCellsAroundItAndKillsTheEnemiesThere()
		{
			SaveCollection(Fire(50), Fire(50), Fire(50), Passive(PassiveCard.EPassiveEffect.SLOW, 1));
			Cards game = Play();
			Character near = game.Enemy();
			Assert.True(game.Level.RunUntil(() => game.Level.PathIndexOf(near) == 3, 10f));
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
		public void TheTopCardOfThePileChangesOnItsTimerAndCanBePutIntoTheHand()
		{
			SaveCollection(Elite(1), Elite(2), Elite(3), Elite(4), Elite(5), Passive(PassiveCard.EPassiveEffect.SLOW, 1));
			Cards game = Play();
			List<bool> changes = new List<bool>();
			game.Deck.OnTopCardHasChangedAtEndTimer += hadOne => changes.Add(hadOne);
			LootItem first = game.Deck.TopCard;

			game.Wait(29f);
			Assert.Same(first, game.Deck.TopCard);
			game.Wait(2f);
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
			game.Wait(31f);
			Assert.Same(first, game.Deck.TopCard);
		}

		[Fact]
		public void ASlowPassiveInTheHandLocksTheNextTurn()
		{
			SaveCollection(Power(5), Power(5), Power(5), Passive(PassiveCard.EPassiveEffect.SLOW, 1));
			Cards game = Play();
			int turns = 0, locks = 0;
			game.Level.TurnManager.OnNewTurn += () => turns++;
			game.Level.TurnManager.OnTurnLocked += () => locks++;

			game.Wait(1.5f);
			Assert.Equal(1, turns);
			Assert.Equal(1, locks);
			game.Wait(1f);
			Assert.Equal(1, turns);
			Assert.Equal(2, game.Level.TurnManager.NBTurnElapsed);
		}

		[Fact]
		public void ALootedCardJoinsTheCollectionAndIsLoadedBackFromTheSave()
		{
			SaveCollection(Power(5), Power(5), Power(5), Passive(PassiveCard.EPassiveEffect.SLOW, 1));
			Cards game = Play();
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

			// The next session loads it from the save.
			TestSetup.ClearStatic(typeof(UserSettings), "_instance");
			PlayerCardManager next = new GameObject("NextSession").AddComponent<PlayerCardManager>();
			PowerCard loaded = Assert.Single(next.GetPowerCards(), c => c.Damage == 42);
			Assert.Equal(PowerCard.ERarity.STANDARD_3, loaded.Rarity);
			Assert.Equal(3, loaded.Strength);
			Assert.Equal(4, next.GetPowerCards().Count);
		}

		// ---- the rules ----

		[Fact]
		public void ANewPlayerGetsTheStarterCardsOnce()
		{
			EngineLoop.Reset();
			TestSetup.ClearStatic(typeof(CavemenSingleton), "_instance");
			TestSetup.ClearStatic(typeof(UserSettings), "_instance");
			Dictionary<string, object> saved;
			UserSettings.Instance.GetEnvironnementDict(EEnvDict.GameConfig, out saved);
			saved.Remove(PlayerCardManager.SAVE_ENTRY_NAME);

			Assert.Equal(new[] { 7, 8 }, Starter().GetPowerCards().Select(c => c.Damage).OrderBy(d => d));

			// The next session loads them from the save and gets no more.
			TestSetup.ClearStatic(typeof(UserSettings), "_instance");
			Assert.Equal(new[] { 7, 8 }, Starter().GetPowerCards().Select(c => c.Damage).OrderBy(d => d));
		}

		// The scene's collection, with its starter card assets.
		static PlayerCardManager Starter()
		{
			GameObject scene = new GameObject("Cards");
			scene.SetActive(false);
			PlayerCardManager collection = scene.AddComponent<PlayerCardManager>();
			collection._starterCardsTemplate.Add(TestWorld.CardGen(7));
			collection._starterCardsTemplate.Add(TestWorld.CardGen(8));
			scene.SetActive(true);
			return collection;
		}

		[Fact]
		public void CooldownsComeFromTheProjectileTableAndTheCardsGlobalCooldownAndRestartOnUse()
		{
			SaveCollection(Power(5, global: 5f), Power(5, global: 5f), Power(5, global: 5f), Passive(PassiveCard.EPassiveEffect.SLOW, 1));
			Cards game = Play(still: true);
			PowerController power = game.Deck.GetSelectedPower();

			game.Wait(RockCooldown - 0.2f);
			Assert.False(power.IsCooldownOver(PowerController.EPowerType.E_LOCAL));
			Assert.False(power.IsCooldownOver(PowerController.EPowerType.E_AREA));
			game.Wait(0.4f);
			Assert.True(power.IsCooldownOver(PowerController.EPowerType.E_LOCAL));
			Assert.True(power.IsCooldownOver(PowerController.EPowerType.E_AREA));
			Assert.False(power.IsCooldownOver(PowerController.EPowerType.E_GLOBAL));
			game.Wait(3f);
			Assert.True(power.IsCooldownOver(PowerController.EPowerType.E_GLOBAL));

			// A use restarts the cooldown of its kind only.
			Assert.True(power.Start(PowerController.EPowerType.E_LOCAL, game.ScreenPoint(game.Level.PathCells[0].transform.position)));
			Assert.False(power.IsCooldownOver(PowerController.EPowerType.E_LOCAL));
			Assert.True(power.IsCooldownOver(PowerController.EPowerType.E_AREA));
			Assert.False(power.Start(PowerController.EPowerType.E_LOCAL, game.ScreenPoint(game.Level.PathCells[0].transform.position)));
		}

		[Fact]
		public void ASelectedCardLeavesTheHandWhenItsRarityDurationEndsButAnEliteCardStays()
		{
			SaveCollection(Power(1), Elite(2), Elite(3), Passive(PassiveCard.EPassiveEffect.SLOW, 1));
			Cards game = Play(still: true);
			int standard = game.Deck.PlayerHandCards.FindIndex(c => ((PowerCard)c).Rarity == PowerCard.ERarity.STANDARD_1);
			int elite = standard == 0 ? 1 : 0;
			List<int> unusable = new List<int>();
			game.Deck.OnCardUnusable += i => unusable.Add(i);

			Assert.True(game.Deck.SelectHandCard(standard));
			Assert.Equal(StandardDuration, game.Deck.GetSelectedPower().GetPowerCardDuration());
			game.Wait(StandardDuration - 1f);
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
			SaveCollection(Elite(1), Elite(2), Elite(3), Elite(4), Passive(PassiveCard.EPassiveEffect.SLOW, 1), Passive(PassiveCard.EPassiveEffect.SLOW, 2), Passive(PassiveCard.EPassiveEffect.SLOW, 3));
			Cards game = Play(still: true);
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
			SaveCollection(Power(1, strength: 1), Power(2, strength: 2), Power(3, strength: 3), Passive(PassiveCard.EPassiveEffect.SLOW, 1));
			Cards game = Play(still: true);
			LevelBuilder.Set(game.AutoSelection, "_maxPowerCards", 3);
			PowerCard better = Power(4, PowerCard.ERarity.ELITE, 2);
			PowerCard worse = Power(5, PowerCard.ERarity.STANDARD_1, 1);
			PowerCard unique = Power(6, unique: true);

			Dictionary<LootItem, PlayerCardAutoSelection.CardInsertionResult> result =
				game.AutoSelection.AddLootListInPlayerCards(new List<LootItem> { worse, better, unique });

			Assert.True(result[better].Inserted);
			Assert.False(result[worse].Inserted);
			Assert.True(result[unique].Inserted);
			Assert.Equal(new[] { 2, 3, 4, 6 }, game.Collection.GetPowerCards().Select(c => c.Damage).OrderBy(d => d));
		}

		[Fact]
		public void UniqueUseCardsLeaveTheCollectionOnceUsedInALevel()
		{
			SaveCollection(Power(1, unique: true), Power(2, unique: true), Power(3, unique: true), Power(4, unique: true), Passive(PassiveCard.EPassiveEffect.SLOW, 1));
			Cards game = Play(still: true);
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

		// The player's collection as a previous session saved it; the next UserSettings loads it from the file.
		static void SaveCollection(params LootItem[] cards)
		{
			TestSetup.ClearStatic(typeof(UserSettings), "_instance");
			PlayerCardDatabase database = new PlayerCardDatabase();
			foreach (LootItem card in cards)
			{
				if (card is PowerCard)
				{
					database._playerPowerCards.Add(Guid.NewGuid().ToString(), (PowerCard)card);
				}
				else
				{
					database._playerPassiveCards.Add(Guid.NewGuid().ToString(), (PassiveCard)card);
				}
			}
			UserSettings.Instance.SetStoredValue(EEnvDict.GameConfig, PlayerCardManager.SAVE_ENTRY_NAME, database);
			Assert.Equal(ESaveValbezoError.NoError, UserSettings.Instance.Save());
			TestSetup.ClearStatic(typeof(UserSettings), "_instance");
		}

		/// <summary>
		/// A level (LevelBuilder) with what the game scene and the level's power prefab add for the cards: the player's
		/// collection, the powers' and passives' tables, the rain, the floating texts, the game camera with its input and
		/// gestures, the deck and the HUD. With <paramref name="still"/> the turns never come, so enemies stay where they land.
		/// </summary>
		static Cards Play(bool still = false)
		{
			Cards game = new Cards();
			game.Level = LevelBuilder.Build(8, l =>
			{
				if (still)
				{
					l.TurnManager.TurnDuration = 1e6f;
				}
				// Enemies are on the layer the cursor's ray looks for.
				l.EnemyPrefab.layer = LayerMask.NameToLayer("Hittable");
			});
			TestSetup.ClearStatic(typeof(InputStateMachine), "_instance");
			Console.SetError(_errors);
			EngineLoop.AfterUpdate -= LevelBuilder.TriggerContacts;
			EngineLoop.AfterUpdate += LevelBuilder.TriggerContacts;
			Input.SetMouse(Vector2.zero, false);

			GameObject scene = new GameObject("Cards");
			game.Collection = scene.AddComponent<PlayerCardManager>();
			game.AutoSelection = scene.AddComponent<PlayerCardAutoSelection>();
			LevelBuilder.Set(game.AutoSelection, "_manager", game.Collection);

			GameObject powers = new GameObject("Powers");
			powers.SetActive(false);
			// The powers' tables: rock projectiles for piercing and fire cards, their cooldown, their flight, the duration
			// of a card by rarity; the passives' table: a slow of strength 1 locks 2 turns.
			PowerManager powerTables = LevelBuilder.Loaded(powers.AddComponent<PowerManager>());
			LevelBuilder.PowerTables(powerTables, RockCooldown, PowerCard.EEffectType.PIERCING, PowerCard.EEffectType.FIRE);
			LevelBuilder.PowerFlight(powerTables, 60f, rarity => StandardDuration + 5f * (int)rarity,
				new[] { PowerCard.ERarity.STANDARD_1, PowerCard.ERarity.STANDARD_2, PowerCard.ERarity.STANDARD_3, PowerCard.ERarity.ELITE });
			LevelBuilder.SlowTable(LevelBuilder.Loaded(powers.AddComponent<PassiveCardManager>()), 2);
			LevelBuilder.Rain(powers);
			LevelBuilder.Loaded(powers.AddComponent<LongerPowerTokenManager>());
			// The floating damage texts that characters write when hit.
			LevelBuilder.FloatingTexts<UILabel>(LevelBuilder.Loaded(powers.AddComponent<AnimatedTextManager>()), "HitNormalAnimation", "HitCritiqueAnimation");
			powers.SetActive(true);

			game.Camera = LevelBuilder.GameCamera(4f * LevelBuilder.CellHeight, 90f);
			// The test holds the camera still.
			game.Camera.gameObject.AddComponent<CameraController>().enabled = false;
			game.Camera.gameObject.AddComponent<InGameInputController>();

			game.Deck = new GameObject("Deck").AddComponent<DeckManager>();
			game.Hud = Hud();

			LevelBuilder.Gestures(false);

			// Every Start has run, the card views' too.
			EngineLoop.Frame(Frame);
			EngineLoop.Frame(Frame);
			return game;
		}

		// The HUD prefab: the hand's four sockets (a button, a power view and a passive view each), the top card's views, the
		// pile's face-down cards, its button and timer, and the card effects. The card views wait hidden until a card shows.
		static HUDInGameController Hud()
		{
			GameObject root = new GameObject("HUD");
			root.SetActive(false);
			HUDInGameController hud = LevelBuilder.Loaded(root.AddComponent<HUDInGameController>());
			root.AddComponent<HUDInGameCardEffectManager>();
			for (int i = 0; i < 4; i++)
			{
				HandButton button = TestWorld.Child(root, "HandButton" + i, typeof(BoxCollider)).AddComponent<HandButton>();
				LevelBuilder.Set(button, "_hudInGame", hud);
				LevelBuilder.Set(button, "_selectionGlow", TestWorld.Child(button.gameObject, "Glow").AddComponent<UISprite>());
				LevelBuilder.Set(button, "_emptySocketSprite", TestWorld.Child(button.gameObject, "EmptySocket").AddComponent<UISprite>());
				hud._handButtons[i] = button;
				hud._powerCardViews[i] = PowerView(root, hud, "PowerCard" + i);
				hud._passiveViews[i] = PassiveView(root, "PassiveCard" + i);
			}
			hud._powerControllerTop = PowerView(root, hud, "PowerTopCard");
			hud._passiveControllerTop = PassiveView(root, "PassiveTopCard");
			hud._cardFaceDownTop = TestWorld.Child(root, "FaceDownTop");
			hud._cardFaceDownBottom = TestWorld.Child(root, "FaceDownBottom").AddComponent<UISprite>();
			CardButtonHeap heap = TestWorld.Child(root, "Pile", typeof(BoxCollider)).AddComponent<CardButtonHeap>();
			LevelBuilder.Set(heap, "_hudIngameController", hud);
			LevelBuilder.Set(heap, "_highlight", TestWorld.Child(heap.gameObject, "Highlight").AddComponent<UISprite>());
			hud._topCardButton = heap;
			LevelBuilder.Set(hud, "_spriteTimerTopCard", TestWorld.Child(root, "PileTimer").AddComponent<UIFilledSprite>());
			root.SetActive(true);
			return hud;
		}

		static HUDPowerCardView PowerView(GameObject root, HUDInGameController hud, string name)
		{
			GameObject view = TestWorld.Child(root, name, typeof(SimpleFx));
			HUDPowerCardView card = view.AddComponent<HUDPowerCardView>();
			foreach (string sprite in new[] { "_cardBackground", "_strength", "_strengthBackground", "_powerType" })
			{
				LevelBuilder.Set(card, sprite, TestWorld.Child(view, sprite).AddComponent<UISprite>());
			}
			HUDPowerControllerView controller = LevelBuilder.Loaded(view.AddComponent<HUDPowerControllerView>());
			foreach (string sprite in new[] { "_durationTimer", "_globalCountdown", "_feedbackBlocked" })
			{
				LevelBuilder.Set(controller, sprite, TestWorld.Child(view, sprite).AddComponent<UIFilledSprite>());
			}
			LevelBuilder.Set(controller, "_hudInGameController", hud);
			TestWorld.Child(view, "Glow").AddComponent<TweenColor>();
			view.SetActive(false);
			return card;
		}

		static HUDPassiveCardView PassiveView(GameObject root, string name)
		{
			GameObject view = TestWorld.Child(root, name);
			HUDPassiveCardView card = view.AddComponent<HUDPassiveCardView>();
			foreach (string sprite in new[] { "_cardBackground", "_strength", "_strengthBackground", "_passiveType" })
			{
				LevelBuilder.Set(card, sprite, TestWorld.Child(view, sprite).AddComponent<UISprite>());
			}
			LevelBuilder.Set(view.AddComponent<HUDPassiveControllerView>(), "_passiveFeedback", TestWorld.Child(view, "Feedback").AddComponent<SimpleFx>());
			view.SetActive(false);
			return card;
		}

		sealed class Cards : PlayedLevel
		{
			public PlayerCardManager Collection;
			public PlayerCardAutoSelection AutoSelection;
			public DeckManager Deck;
			public HUDInGameController Hud;

			/// <summary>The kills that powers report to missions, achievements and statistics.</summary>
			public List<PowerKillEventData> Kills()
			{
				List<PowerKillEventData> kills = new List<PowerKillEventData>();
				new PowerKillAnalizer().Handler += (sender, data) => kills.Add((PowerKillEventData)data);
				return kills;
			}
		}
	}
}
