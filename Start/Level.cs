using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using static Start.Kit;

namespace Start
{
	/// <summary>
	/// The prefabs that a level load instantiates (LevelManager's tables). A level's layout (grid, spawn points, waves,
	/// characters) is engine data that is not written: each difficulty's level is a blank placeholder holding the path's
	/// renderer, whose colour fades in as the level appears, and the wave manager, which finds no wave to play. The
	/// level's managers, its turn manager and the HUD hold the game's scripts and the children that their code uses.
	/// </summary>
	public static class Level
	{
		public static GameObject Blank
		{
			get
			{
				GameObject level = Prefab("Level");
				level.Add<MeshRenderer>().material = new Material(new Shader());
				// The pool of characters that the wave manager needs one of: a blank character.
				GameObject character = Prefab("Character");
				MeshRenderer body = character.Add<MeshRenderer>();
				body.material = new Material(new Shader());
				character.Add<Character>().Set("_enemyRenderer", body);
				Obj("WaveManager", level).Add<WaveManager>().GetComponent<CharacterPoolManager>()
					.Set("_characterPools", new List<Pool> { new Pool().Set("_prefab", character) });
				return level;
			}
		}

		public static GameObject Turns
		{
			get
			{
				GameObject turns = Prefab("TurnManager");
				turns.Add<TurnManager>();
				return turns;
			}
		}

		/// <summary>
		/// The level's managers: the deck dealt from the collection, the score, the coins and tokens, the passives and their
		/// table, the powers with their projectiles, cooldowns and durations, the rain of the area and global powers, the
		/// gestures that fire the selected power card (a tap, a long press, two fingers slid down), the loot dropped, the
		/// enemies' settings and the difficulty, the card packs that a continue deals (blank tables) and the floating texts.
		/// </summary>
		public static GameObject Powers
		{
			get
			{
				GameObject powers = Prefab("Powers");
				powers.Add<DeckManager>();
				powers.Add<ScoreManager>();
				// The tokens' tables, looted from level 0: coins multiplied by 1, then 2 a level up; a freeze of 3 seconds; food healing 1, then 2.
				powers.Add<StoneCoinsTokenManager>().Set("_tokenSettings", new List<float> { 1f, 2f }).Set("_lootTokenFromLevel0", true);
				powers.Add<LongerPowerTokenManager>().Set("_tokenSettings", new List<float> { 3f }).Set("_lootTokenFromLevel0", true);
				powers.Add<FoodTokenManager>().Set("_tokenSettings", new List<int> { 1, 2 }).Set("_lootTokenFromLevel0", true);
				Passives(powers.Add<PassiveCardManager>());
				PowerTables(powers.Add<PowerManager>());
				// The explosions of a power's projectiles: trigger spheres that find what they hit.
				GameObject explosion = Prefab("Explosion");
				explosion.Add<SphereCollider>().isTrigger = true;
				powers.Add<ProjectilesRain>().Set("_explosionDetectionPool", PoolOf(explosion, typeof(TriggersAreaDetection)));
				InGameLootManager loot = powers.Add<InGameLootManager>();
				foreach (KeyValuePair<string, Type> pool in LootPools)
					loot.Set(pool.Key, PoolOf(Lootable(pool.Key), typeof(BoxCollider), pool.Value));
				powers.Add<EnemiesGlobalSettings>();
				powers.Add<DifficultyManager>();
				Gestures(Obj("Gestures", powers));
				LootTable[] packs = new LootTable[8];
				for (int i = 0; i < packs.Length; i++)
					packs[i] = new LootTable();
				powers.Add<ContinueDeck>().Set("_continueLootTable", packs);
				Type poolById = typeof(AnimatedTextManager).GetNestedType("PoolById", System.Reflection.BindingFlags.NonPublic);
				IList pools = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(poolById));
				foreach (string style in new string[] { "HitNormalAnimation", "HitCritiqueAnimation", "StyleLife", "FoodRegenFeedback",
					"FreezePowerFeedback", "LootMoneyFeedback", "MissionProgressFeedback" })
				{
					GameObject text = Prefab("FloatingText");
					text.Add<TextStyleController>().Set("_degats", LocLabel("Label", text)).Set("_animation", text.Add<SimpleFx>());
					CyclicPoolWrapper pool = new CyclicPoolWrapper().Set("_pool", new Pool().Set("_prefab", text));
					pools.Add(Activator.CreateInstance(poolById, true).Set("_styleId", style).Set("_pool", pool));
				}
				powers.Add<AnimatedTextManager>().Set("_textStyleControllerById", pools);
				return powers;
			}
		}

		/// <summary>A pool of that prefab, given those components.</summary>
		static Pool PoolOf(GameObject prefab, params Type[] components)
		{
			foreach (Type type in components)
				prefab.AddComponent(type);
			return new Pool().Set("_prefab", prefab);
		}

		/// <summary>The loot manager's pools and the controller of the loot lying on the ground that each holds.</summary>
		static readonly Dictionary<string, Type> LootPools = new Dictionary<string, Type> {
			{ "_powerCardPool", typeof(LootablePowerCardController) }, { "_passiveCardPool", typeof(LootablePassiveCardController) },
			{ "_foodTokenPool", typeof(LootableFoodTokenController) }, { "_longerPowerTokenPool", typeof(LootableLongerPowerTokenController) },
			{ "_stoneCoinsTokenPoolSmall", typeof(LootableStoneCoinsTokenController) }, { "_stoneCoinsTokenPoolMedium", typeof(LootableStoneCoinsTokenController) },
			{ "_stoneCoinsTokenPoolBig", typeof(LootableStoneCoinsTokenController) } };

		/// <summary>Loot lying on the ground: on the layer that the cursor looks for.</summary>
		static GameObject Lootable(string name)
		{
			GameObject prefab = Prefab(name);
			prefab.layer = LayerMask.NameToLayer("Lootable");
			return prefab;
		}

		/// <summary>
		/// The passives' table, for each strength s a card can have: a slow locks s + 1 turns every turn, a boost adds 10 s % to
		/// its effect's damage, a food regen heals the hut s hit points every 5 seconds.
		/// </summary>
		static void Passives(PassiveCardManager manager)
		{
			List<PassiveCardManager.SlowStrengthAssociation> slows = new List<PassiveCardManager.SlowStrengthAssociation>();
			List<PassiveCardManager.FoodRegenAssociation> regens = new List<PassiveCardManager.FoodRegenAssociation>();
			List<PassiveCardManager.BoostLevelAssociation> boosts = new List<PassiveCardManager.BoostLevelAssociation>();
			for (int s = 1; s <= 6; s++)
			{
				slows.Add(new PassiveCardManager.SlowStrengthAssociation().Set("_strength", s).Set("_nbTurnsToLock", s + 1).Set("_percentWeight", 100));
				regens.Add(new PassiveCardManager.FoodRegenAssociation().Set("_strength", s).Set("_hpRegen", s).Set("_deltaTime", 5f));
				boosts.Add(new PassiveCardManager.BoostLevelAssociation().Set("_strength", s).Set("_boost", 10f * s));
			}
			List<PassiveCardManager.BoostTypeAssociation> byEffect = new List<PassiveCardManager.BoostTypeAssociation>();
			foreach (PassiveCard.EPassiveEffect effect in new[] { PassiveCard.EPassiveEffect.BURNING_BOOST, PassiveCard.EPassiveEffect.ICE_BOOST, PassiveCard.EPassiveEffect.PIERCING_BOOST })
				byEffect.Add(new PassiveCardManager.BoostTypeAssociation().Set("_effect", effect).Set("_boosts", boosts));
			manager.Set("_slow", slows).Set("_foodRegen", regens).Set("_passiveBoosts", byEffect);
		}

		/// <summary>
		/// The powers' tables: a projectile mesh for each effect and projectile, the flames and frost of the fire and ice effects,
		/// a cooldown of 2 seconds for each projectile, a card's duration by rarity (20 seconds, 5 more a rarity).
		/// </summary>
		static void PowerTables(PowerManager manager)
		{
			List<PowerManager.PowerEffectsMeshAssociation> meshes = new List<PowerManager.PowerEffectsMeshAssociation>();
			List<PowerManager.SimpleFXGameObjectsAssociation> fx = new List<PowerManager.SimpleFXGameObjectsAssociation>();
			foreach (PowerCard.EEffectType effect in Enum.GetValues(typeof(PowerCard.EEffectType)))
			{
				List<PowerManager.PowerEffectsTypeMeshAssociation> byProjectile = new List<PowerManager.PowerEffectsTypeMeshAssociation>();
				foreach (PowerCard.EProjectileType projectile in Enum.GetValues(typeof(PowerCard.EProjectileType)))
				{
					GameObject mesh = Prefab(projectile + "_" + effect);
					mesh.Add<MeshFilter>();
					mesh.Add<MeshRenderer>().material = new Material(new Shader());
					byProjectile.Add(new PowerManager.PowerEffectsTypeMeshAssociation().Set("_type", projectile).Set("_prefabMeshModel", mesh));
				}
				meshes.Add(new PowerManager.PowerEffectsMeshAssociation().Set("_effectType", effect).Set("_prefabMeshEffectsType", byProjectile));
				if (effect != PowerCard.EEffectType.PIERCING)
				{
					GameObject flames = Prefab(effect + "Fx");
					flames.Add<SimpleFx>();
					flames.Add<ParticleSystem>();
					fx.Add(new PowerManager.SimpleFXGameObjectsAssociation().Set("_effectType", effect)
						.Set("_prefabFXModel", new PowerManager.SimpleFxStrengthAssociation().Set("_prefabFXModel", flames)));
				}
			}
			List<PowerManager.PowerTypeFloatAssociation> cooldowns = new List<PowerManager.PowerTypeFloatAssociation>();
			foreach (PowerCard.EProjectileType projectile in Enum.GetValues(typeof(PowerCard.EProjectileType)))
				cooldowns.Add(new PowerManager.PowerTypeFloatAssociation().Set("_type", projectile).Set("_value", 2f));
			List<PowerManager.PowerRarityFloatAssociation> durations = new List<PowerManager.PowerRarityFloatAssociation>();
			foreach (PowerCard.ERarity rarity in Enum.GetValues(typeof(PowerCard.ERarity)))
				durations.Add(new PowerManager.PowerRarityFloatAssociation().Set("_rarity", rarity).Set("_value", 20f + 5f * (int)rarity));
			manager.Set("_powerEffectsMeshes", meshes).Set("_fxPrefabs", fx)
				.Set("_powerEffectsInfos", new PowerManager.PowerEffectsInformations().Set("_powerCooldowns", cooldowns).Set("_powerDurationByRarity", durations));
		}

		/// <summary>
		/// The gestures that fire the selected power card: a tap a local power, a long press an area one (its radius grows by
		/// steps, the cells under it lit), two fingers slid down a global one.
		/// </summary>
		static void Gestures(GameObject gestures)
		{
			gestures.Add<TapGesture>().Set("LinkedPowerType", PowerController.EPowerType.E_LOCAL);
			gestures.Add<DoubleSlideDownGesture>().Set("LinkedPowerType", PowerController.EPowerType.E_GLOBAL);
			gestures.Add<LongPressGesture>().Set("LinkedPowerType", PowerController.EPowerType.E_AREA)
				.Set("CircleRadiusIncreasingSpeed", new float[] { 2f, 2f, 0.5f, 0.5f }).Set("_nbBulletRain", new int[] { 150, 200, 250 });
			GameObject highlight = Prefab("HexHighlight");
			highlight.Add<MeshRenderer>().material = new Material(new Shader());
			gestures.GetComponent<LongPressFeedback>().Set("_meshFeedBackPool", new Pool().Set("_prefab", highlight));
		}

		/// <summary>
		/// The HUD: a panel whose controls (hidden while a menu screen is over the game) hold the pause button, the hut's gauge, the hand's
		/// four sockets with their power and passive card views, the top card's views, the pile (a tap puts the top card into the hand)
		/// and its timer, the card effects and the panel that a succeeded mission slides in.
		/// </summary>
		public static GameObject Hud
		{
			get
			{
				GameObject hud = Prefab("HUDInGame");
				UIPanel panel = hud.Add<UIPanel>();
				GameObject controls = Obj("Controls", hud);
				HUDInGameController controller = controls.Add<HUDInGameController>();
				controller.HUDInGamePanel = panel;
				controls.Add<HUDInGameCardEffectManager>();
				Button("Pause", controls, controls, "OnPause");
				controller._hutLifeController = Make<HUDLifeController>("HutLife", controls);
				controller._hutLifeController._hpBar = Make<UIFilledSprite>("HitPoints", controller._hutLifeController.gameObject);
				for (int i = 0; i < 4; i++)
				{
					GameObject hand = Obj("Hand" + i, controls);
					hand.Add<BoxCollider>();
					controller._handButtons[i] = hand.Add<HandButton>().Set("_selectionGlow", Sprite("Glow", hand))
						.Set("_emptySocketSprite", Sprite("EmptySocket", hand)).Set("_hudInGame", controller)
						.Set("_selectionModeTween", hand.Add<TweenScale>());
					controller._powerCardViews[i] = PowerView("Power" + i, controls, controller);
					controller._passiveViews[i] = PassiveView("Passive" + i, controls);
				}
				controller._powerControllerTop = PowerView("TopPower", controls, controller);
				controller._passiveControllerTop = PassiveView("TopPassive", controls);
				controller._cardFaceDownTop = Obj("FaceDownTop", controls);
				controller._cardFaceDownBottom = Sprite("FaceDownBottom", controls);
				controller._cardNumber = Label("Label_Pile", controls);
				GameObject pile = Obj("Pile", controls);
				pile.Add<BoxCollider>();
				controller._topCardButton = pile.Add<CardButtonHeap>().Set("_hudIngameController", controller).Set("_highlight", Sprite("Highlight", pile));
				controller.Set("_spriteTimerTopCard", Make<UIFilledSprite>("TopCardTimer", controls));
				controller._missionSucceeded = Panel("MissionSucceeded", controls);
				LocLabel("Label_Mission", controller._missionSucceeded.gameObject);
				return hud;
			}
		}

		/// <summary>
		/// The tutorial popups of several pages, which a level after the tutorial's holds: the manager (it shows TutoStart, its
		/// first, once the level is there, the others when their moment comes) and a controller for each name, whose two blank
		/// pages have a Next button (its label shows Next or OK) and a Back button, shown under the anchor that it looks up.
		/// </summary>
		public static GameObject WithPagedPopups(GameObject level)
		{
			GameObject holder = Obj("TutoPopups", level);
			Obj("Anchor", holder).Add<AnchorCenter>();
			foreach (string name in new string[] { "TutoStart", "TutoDuration", "TutoGlobalAttack", "TutoLoot", "TutoConsumable", "TutoAreaAttack" })
			{
				GameObject[] pages = new GameObject[2];
				for (int i = 0; i < pages.Length; i++)
				{
					TutoPopup page = Popups.Popup<TutoPopup>(name + i, "Next", "OnClickNext", "Back", "OnClickBack");
					page._buttonOkLabel = LocLabel("Label", page.transform.Find("Next").gameObject);
					page._buttonBack = page.transform.Find("Back").GetComponent<UIButton>();
					pages[i] = page.gameObject;
				}
				holder.Add<TutoPopupsController>().Set("_name", name)._tutoPopups = pages;
			}
			holder.Add<TutoPopupsManager>();
			return level;
		}

		static readonly string[] CardSprites = { "_cardBackground", "_cardEliteBackground", "_strength", "_strengthBackground", "_bgUniqueUse" };

		/// <summary>A card view with its sprites (the type's sprite under that field), hidden until a card is dealt to it.</summary>
		static TView CardView<TView>(string name, GameObject parent, string typeSprite) where TView : MonoBehaviour
		{
			GameObject view = Obj(name, parent, false);
			view.Add<SimpleFx>();
			TView card = view.Add<TView>();
			foreach (string sprite in CardSprites)
				card.Set(sprite, Sprite(sprite, view));
			card.Set(typeSprite, Sprite(typeSprite, view));
			return card;
		}

		/// <summary>A power card's view: its duration, global cooldown and blocked gauges, its glow.</summary>
		static HUDPowerCardView PowerView(string name, GameObject parent, HUDInGameController hud)
		{
			HUDPowerCardView card = CardView<HUDPowerCardView>(name, parent, "_powerType");
			HUDPowerControllerView controller = card.gameObject.Add<HUDPowerControllerView>().Set("_hudInGameController", hud);
			foreach (string gauge in new string[] { "_durationTimer", "_globalCountdown", "_feedbackBlocked" })
				controller.Set(gauge, Make<UIFilledSprite>(gauge, card.gameObject));
			Make<TweenColor>("Glow", card.gameObject);
			return card;
		}

		/// <summary>A passive card's view, with the feedback that plays while the passive acts.</summary>
		static HUDPassiveCardView PassiveView(string name, GameObject parent)
		{
			HUDPassiveCardView card = CardView<HUDPassiveCardView>(name, parent, "_passiveType");
			card.gameObject.Add<HUDPassiveControllerView>().Set("_passiveFeedback", Make<SimpleFx>("Feedback", card.gameObject));
			return card;
		}
	}
}
