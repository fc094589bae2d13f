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
		/// The level's managers: the deck dealt from the collection, the score, the coins and tokens, the passives, the
		/// card packs that a continue deals (blank tables) and the floating texts of the hits.
		/// </summary>
		public static GameObject Powers
		{
			get
			{
				GameObject powers = Prefab("Powers");
				powers.Add<DeckManager>();
				powers.Add<ScoreManager>();
				powers.Add<StoneCoinsTokenManager>();
				powers.Add<LongerPowerTokenManager>();
				powers.Add<PassiveCardManager>();
				LootTable[] packs = new LootTable[8];
				for (int i = 0; i < packs.Length; i++)
					packs[i] = new LootTable();
				powers.Add<ContinueDeck>().Set("_continueLootTable", packs);
				Type poolById = typeof(AnimatedTextManager).GetNestedType("PoolById", System.Reflection.BindingFlags.NonPublic);
				IList pools = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(poolById));
				foreach (string style in new string[] { "HitNormalAnimation", "HitCritiqueAnimation" })
				{
					GameObject text = Prefab("FloatingText");
					text.Add<TextStyleController>().Set("_degats", Label("Label", text)).Set("_animation", text.Add<SimpleFx>());
					CyclicPoolWrapper pool = new CyclicPoolWrapper().Set("_pool", new Pool().Set("_prefab", text));
					pools.Add(Activator.CreateInstance(poolById, true).Set("_styleId", style).Set("_pool", pool));
				}
				powers.Add<AnimatedTextManager>().Set("_textStyleControllerById", pools);
				return powers;
			}
		}

		/// <summary>
		/// The HUD: a panel whose controls (hidden while a menu screen is over the game) hold the pause button, the hut's gauge, the hand's
		/// four sockets with their power and passive card views, the top card's views, the pile and its timer.
		/// </summary>
		public static GameObject Hud
		{
			get
			{
				GameObject hud = Prefab("HUDInGame");
				hud.Add<UIPanel>();
				GameObject controls = Obj("Controls", hud);
				HUDInGameController controller = controls.Add<HUDInGameController>();
				Button("Pause", controls, controls, "OnPause");
				controller._hutLifeController = Make<HUDLifeController>("HutLife", controls);
				controller._hutLifeController._hpBar = Make<UIFilledSprite>("HitPoints", controller._hutLifeController.gameObject);
				for (int i = 0; i < 4; i++)
				{
					GameObject hand = Obj("Hand" + i, controls);
					hand.Add<BoxCollider>();
					controller._handButtons[i] = hand.Add<HandButton>().Set("_selectionGlow", Sprite("Glow", hand));
					controller._powerCardViews[i] = CardView<HUDPowerCardView, HUDPowerControllerView>("Power" + i, controls);
					controller._passiveViews[i] = CardView<HUDPassiveCardView, HUDPassiveControllerView>("Passive" + i, controls);
				}
				controller._powerControllerTop = CardView<HUDPowerCardView, HUDPowerControllerView>("TopPower", controls);
				controller._passiveControllerTop = CardView<HUDPassiveCardView, HUDPassiveControllerView>("TopPassive", controls);
				controller._cardFaceDownTop = Obj("FaceDownTop", controls);
				controller._cardFaceDownBottom = Sprite("FaceDownBottom", controls);
				controller._cardNumber = Label("Label_Pile", controls);
				controller.Set("_spriteTimerTopCard", Make<UIFilledSprite>("TopCardTimer", controls));
				return hud;
			}
		}

		/// <summary>A card view, hidden until a card is dealt to it.</summary>
		static TView CardView<TView, TController>(string name, GameObject parent) where TView : MonoBehaviour where TController : MonoBehaviour
		{
			GameObject view = Obj(name, parent, false);
			view.Add<SimpleFx>();
			view.Add<TController>();
			return view.Add<TView>();
		}
	}
}
