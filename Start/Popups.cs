using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using static Start.Kit;
using Effect = PowerCard.EEffectType;
using Passive = PassiveCard.EPassiveEffect;
using Projectile = PowerCard.EProjectileType;
using Rarity = PowerCard.ERarity;

namespace Start
{
	/// <summary>
	/// The popup and item prefabs that the scene's scripts point at: each holds its class, the
	/// children that its code reads (by reference or by name) and its buttons. Art (atlases, meshes,
	/// sounds) is left out: a reference to it gets a blank object.
	/// </summary>
	public static class Popups
	{
		/// <summary>A popup prefab: a panel holding T, its title and text labels and its buttons (name, handler).</summary>
		public static T Popup<T>(string name, params string[] buttons) where T : AbstractValbezoPopup
		{
			GameObject root = Prefab(name);
			root.Add<UIPanel>();
			T popup = root.Add<T>();
			LocLabel("Title", root);
			LocLabel("Desc", root);
			for (int i = 0; i + 1 < buttons.Length; i += 2)
				Button(buttons[i], root, root, buttons[i + 1]);
			return popup;
		}

		static UILabel Title(Component popup)
		{
			return popup.transform.Find("Title").GetComponent<UILabel>();
		}

		static UILabel Desc(Component popup)
		{
			return popup.transform.Find("Desc").GetComponent<UILabel>();
		}

		/// <summary>A blank object standing for art (a mesh, an effect, a banner) that isn't there.</summary>
		public static GameObject Blank(string name)
		{
			return Prefab(name);
		}

		/// <summary>The game-services sign-in question: title, text, then the handler named on a scene object.</summary>
		public static AbstractValbezoPopup Confirm
		{
			get
			{
				PopupConfirm confirm = Popup<PopupConfirm>("PopupConfirm", "Yes", "OnClickYes", "No", "OnClickNo");
				confirm.titleLabel = Title(confirm);
				confirm.descLabel = Desc(confirm);
				confirm.yesButton = confirm.transform.Find("Yes").GetComponent<UIButtonMessage>();
				return confirm;
			}
		}

		/// <summary>A level unlocked on the results: its title and text keys come from the level's name.</summary>
		public static AbstractValbezoPopup LevelUnlock
		{
			get
			{
				LevelUnlockPopup unlock = Popup<LevelUnlockPopup>("LevelUnlockPopup", "Ok", "OnClickOk");
				return unlock.Set("titleLabel", Title(unlock)).Set("descLabel", Desc(unlock));
			}
		}

		public static AbstractValbezoPopup ExitGame
		{
			get
			{
				PopupConfirmExitGame exit = Popup<PopupConfirmExitGame>("PopupConfirmExitGame", "Yes", "OnClickYes", "No", "OnClickNo");
				exit.titleLabel = Title(exit);
				exit.descLabel = Desc(exit);
				return exit;
			}
		}

		/// <summary>The daily gift: the day tiles and checks that it looks up by name, and each day's heap of coins.</summary>
		public static AbstractValbezoPopup DailyGift
		{
			get
			{
				DailyGiftCavemenPopup gift = Popup<DailyGiftCavemenPopup>("DailyGiftPopup", "Ok", "ExitPopup");
				for (int day = 1; day <= 5; day++)
				{
					Sprite("Sprite_Gift" + day, gift.gameObject);
					Sprite("Sprite_CheckDay" + day, gift.gameObject);
				}
				Sprite("Sprite_GiftDay", gift.gameObject);
				Label("Label_GiftCoins", gift.gameObject);
				Label("Label_GiftCard", Obj("CardGift", gift.gameObject));
				return gift.Set("_giftsLottery", Lottery).Set("_gifts", new LootItemGen[] { Coins(10), Coins(20), Coins(30), Coins(40), Coins(50) });
			}
		}

		/// <summary>The lottery: its Accept button draws from the table of the deck's tier and shows the card or coins won.</summary>
		public static AbstractValbezoPopup Lottery
		{
			get
			{
				LotteryCavemenPopup lottery = Popup<LotteryCavemenPopup>("LotteryPopup", "Ok", "ExitPopup", "Accept", "OnAccept");
				UIButton accept = lottery.transform.Find("Accept").GetComponent<UIButton>();
				Sprite("Background", accept.gameObject);
				GameObject receive = Panel("Receive", lottery.gameObject).gameObject;
				GameObject coins = Prefab("Coins");
				Label("Label_Coins", coins);
				return lottery.Set("_title", Title(lottery))
					.Set("_receive", receive.GetComponent<UIPanel>())
					.Set("_button", accept)
					.Set("_lottery", lottery.gameObject.Add<Lottery>())
					.Set("_passiveCardPrefab", BoostCard<HUDPassiveCardBoostPack>("PassiveCard", "_passiveType"))
					.Set("_powerCardPrefab", BoostCard<HUDPowerCardBoostPack>("PowerCard", "_powerType"))
					.Set("_coinsPrefab", coins)
					.Set("_lootTables", Tiers(Table(Coins(50), 2f, Cards, 1f, SingleUseCards, 1f)));
			}
		}

		/// <summary>The cards of a bought pack (or of the loot's table): a scrolled row of cards and the text of the one centred.</summary>
		public static AbstractValbezoPopup BoostsPack
		{
			get
			{
				BoostsPackPopup pack = Popup<BoostsPackPopup>("BoostsPackPopup", "Ok", "OnExit");
				UITable table = Table(pack.gameObject);
				return pack.Set("_title", Title(pack)).Set("_gridPannel", table).Set("_centerOnChild", table.gameObject.Add<UICenterOnChild>())
					.Set("_permanentLabel", LocLabel("Label_Permanent", pack.gameObject)).Set("_damageLabel", Label("Label_Damage", pack.gameObject))
					.Set("_passiveCardPrefab", BoostCard<HUDPassiveCardBoostPack>("PassiveCard", "_passiveType"))
					.Set("_powerCardPrefab", BoostCard<HUDPowerCardBoostPack>("PowerCard", "_powerType"));
			}
		}

		/// <summary>The gold offers popup (CoinsPopupManager's): the money label and the shop list it fills.</summary>
		public static AbstractValbezoPopup GetMoreCoins
		{
			get
			{
				GetMoreCoinsCavemenPopup coins = Popup<GetMoreCoinsCavemenPopup>("GetMoreCoinsPopup", "Close", "ExitPopup");
				ShopItem(coins.gameObject).Set("_appear", "AppearInGoldMenu");
				return coins.Set("_labelMoney", Label("Label_Money", coins.gameObject));
			}
		}

		/// <summary>A real-money offer bought at once (its price button names the shop entry).</summary>
		public static AbstractValbezoPopup Inapp
		{
			get
			{
				InappCavemenPopup inapp = Popup<InappCavemenPopup>("InappPopup", "Close", "ExitPopup");
				PriceEntry(inapp.gameObject);
				return inapp.Set("_title", Title(inapp)).Set("_desc", Desc(inapp)).Set("_sprite", Sprite("Sprite_Item", inapp.gameObject));
			}
		}

		/// <summary>A message that slides in, stays, fades and goes.</summary>
		public static SkippableFloatingText FloatingText
		{
			get
			{
				GameObject text = Prefab("FloatingText");
				text.Add<UIPanel>();
				return text.Add<SkippableFloatingText>().Set("_text", LocLabel("Label_Text", text)).Set("_background", Sprite("Background", text));
			}
		}

		/// <summary>A shop list (ShopItemCavemenScreen) with its table and item prefab.</summary>
		public static ShopItemCavemenScreen ShopItem(GameObject panel)
		{
			return panel.Add<ShopItemCavemenScreen>().Set("_tablePannel", Table(panel)).Set("_promoItemPrefab", PromoItem);
		}

		/// <summary>A scrolled list on panel (a clipped panel that drags) and the table that lays out its items.</summary>
		public static UITable Table(GameObject panel)
		{
			GameObject list = Obj("List", panel);
			list.Add<UIPanel>();
			list.Add<UIDraggablePanel>();
			return Make<UITable>("Table", list);
		}

		/// <summary>An offer of the shop: the labels that PromoItem fills by name.</summary>
		public static PromoItem PromoItem
		{
			get { return ShopTile(false, false); }
		}

		/// <summary>
		/// A tile of a shop tab: an offer, selectable (its button and look, for a tab with tweens) and with a second price
		/// entry in its opened part (a tab that hides the first one for all but Continue).
		/// </summary>
		public static PromoItem ShopTile(bool selectable, bool secondEntry)
		{
			GameObject item = Prefab("PromoItem");
			foreach (string label in new string[] { "Label_Title", "Label_SubTitle", "Label_Desc" })
				LocLabel(label, item);
			Label("Label_Page", item);
			item.Add<UIDragPanelContents>();
			PromoItem promo = item.Add<PromoItem>();
			List<SerializedPriceEntry> entries = new List<SerializedPriceEntry> { PriceEntry(item) };
			if (secondEntry)
				entries.Add(PriceEntry(Obj("Tween", item)));
			if (selectable)
			{
				Button("Button_Item", item, item, "OnClickButton").gameObject.Add<UIButtonTween>();
				item.Add<EnablePromoItem>().Set("_spriteButton", Sprite("Sprite_Button", item)).Set("_spriteFont", Sprite("Sprite_Font", item));
			}
			return promo.Set("entries", entries);
		}

		/// <summary>The price of a shop entry and its buy button, with the labels that it looks up by name.</summary>
		public static SerializedPriceEntry PriceEntry(GameObject parent)
		{
			GameObject price = Obj("PriceEntry", parent);
			LocLabel("Label_NormalPrice", Obj("NormalPrice", price));
			GameObject promo = Obj("PromoPrice", price);
			LocLabel("Label_Promo_OldPrice", promo);
			LocLabel("Label_Promo_NewPrice", promo);
			LocLabel("Label_Promo_Badge", Obj("PromoBadge", price));
			LocLabel("Label_Availability", price);
			Sprite("Sprite_Dollar", price);
			Obj("PartiallyOwnedBadge", price);
			Button("Button_Buy", price, price, "OnBuyButtonClick");
			return price.Add<SerializedPriceEntry>();
		}

		public static GameObject PowerCard
		{
			get { return Card<HUDPowerCardView>("PowerCard", "_powerType"); }
		}

		public static GameObject PassiveCard
		{
			get { return Card<HUDPassiveCardView>("PassiveCard", "_passiveType"); }
		}

		/// <summary>A card as a pack or the lottery shows it: its view, rarity and whether it went into the deck.</summary>
		static GameObject BoostCard<T>(string name, string typeSprite) where T : MonoBehaviour
		{
			GameObject card = Card<T>(name, typeSprite);
			card.GetComponent<T>().Set("_rarity", LocLabel("Label_Rarity", Obj("RarityBox", card)))
				.Set("_addDeck", Obj("AddDeck", card)).Set("_noAddDeck", Obj("NoAddDeck", card));
			return card;
		}

		/// <summary>A card view with its sprites.</summary>
		static GameObject Card<T>(string name, string typeSprite) where T : MonoBehaviour
		{
			GameObject card = Prefab(name);
			card.Add<UIDragPanelContents>();
			T view = card.Add<T>();
			foreach (string sprite in new string[] { "_cardBackground", "_cardEliteBackground", "_strength", "_strengthBackground", typeSprite, "_bgUniqueUse" })
				view.Set(sprite, Sprite(sprite.TrimStart('_'), card));
			return card;
		}

		/// <summary>The tutorial popups that TutorielPopupManager keeps one of each, shown under parent.</summary>
		public static void TutorialPopups(TutorielPopupManager manager, Transform parent)
		{
			manager.Set("_popupTransformParent", parent)
				.Set("_popupText", Tuto<PopupTutoText>("PopupTutoText"))
				.Set("_popupLongText", Tuto<PopupTutoText>("PopupTutoLongText"))
				.Set("_popupSprite", TutoSprite("PopupTutoSprite"))
				.Set("_popupLongTextSprite", TutoSprite("PopupTutoLongTextSprite"))
				.Set("_popupMesh", TutoMesh());
		}

		static GameObject Tuto<T>(string name) where T : PopupTuto
		{
			GameObject root = Prefab(name);
			root.Add<UIPanel>();
			root.Add<T>()
				.Set("_title", LocLabel("Title", root))
				.Set("_desc", LocLabel("Desc", root))
				.Set("_background", Sprite("Background", root))
				.Set("_button", Button("Ok", root, root, "OnClickOK"));
			return root;
		}

		static GameObject TutoSprite(string name)
		{
			GameObject root = Tuto<PopupTutoSprite>(name);
			GameObject card = Prefab("TutoCard");
			Card<HUDPowerCardView>("PowerCard", "_powerType").transform.parent = card.transform;
			Card<HUDPassiveCardView>("PassiveCard", "_passiveType").transform.parent = card.transform;
			root.GetComponent<PopupTutoSprite>()
				.Set("_cardGO", card)
				.Set("_cardTransform", Obj("Cards", root).transform)
				.Set("_cardAloneTransform", Obj("CardAlone", root).transform);
			return root;
		}

		static GameObject TutoMesh()
		{
			GameObject root = Tuto<PopupTutoMesh>("PopupTutoMesh");
			PopupTutoMesh mesh = root.GetComponent<PopupTutoMesh>().Set("_meshTransform", Obj("Mesh", root).transform);
			foreach (string character in new string[] { "_human", "_thrower", "_triceratops", "_tRex", "_mammouth", "_tiger", "_elite", "_super" })
				mesh.Set(character, Blank(character.TrimStart('_')));
			return root;
		}

		/// <summary>
		/// The in-game tips that ConditionalTutoManager makes once the tutorial has ended: each with the save entry that records
		/// it was seen and the popup that it shows; the tip of rare cards looks out for elite ones, that of new enemies for tigers.
		/// </summary>
		public static List<ConditionnalTuto> Tips
		{
			get
			{
				return new List<ConditionnalTuto> {
					Tip<TutoHutHit>("1b-Gauge"),
					Tip<TutoCardRarity>("20b-RareCard").Set("_rarity", Rarity.ELITE),
					Tip<TutoCardUniqueUse>("CardUniqueUse"),
					Tip<TutoFoodToken>("FoodToken"),
					Tip<TutoMultiplier>("Multiplier"),
					Tip<TutoPassiveCard>("19e-LootPassive"),
					Tip<TutoShop3>("ShopTokens"),
					Tip<TutoShopPause>("10-PauseShop"),
					Tip<TutoSpecialTerrain>("SpecialTerrain"),
					Tip<TutoUnitPresentation>("19-TigersIntro").Set("_familyConcerned", TutoUnitPresentation.UnitFamily.Tiger) };
			}
		}

		static T Tip<T>(string popup) where T : ConditionnalTuto
		{
			return Prefab(typeof(T).Name).Add<T>().Set("_saveEntry", typeof(T).Name + "Seen").Set("_popupName", popup);
		}

		/// <summary>A sound effect whose sound isn't there: it plays a silent clip of a second, named as the effect.</summary>
		public static SimpleFx Sound(string name, GameObject parent)
		{
			System.Type type = typeof(SimpleFx).GetNestedType("RandomSound", System.Reflection.BindingFlags.NonPublic);
			IList sounds = (IList)System.Activator.CreateInstance(typeof(List<>).MakeGenericType(type));
			sounds.Add(System.Activator.CreateInstance(type, true).Set("_randomSoundToPlay", new List<AudioClip> { AudioClip.Create(name, 44100, 1, 44100, false, false) }));
			return Make<SimpleFx>(name, parent).Set("_soundsAtStart", sounds);
		}

		// ---- the tables: the generator and loot table assets that the popups, the shop's tabs and the collection read ----

		/// <summary>A generator asset whose stats are fixed values (stat name, value, ...).</summary>
		static T Gen<T>(params object[] statsAndValues) where T : StatItemGen, new()
		{
			T gen = new T();
			for (int i = 0; i + 1 < statsAndValues.Length; i += 2)
			{
				object value = statsAndValues[i + 1];
				gen.Stats[(string)statsAndValues[i]] = new StatItemGen.StatInfo((IStat)System.Activator.CreateInstance(typeof(FixedStat<>).MakeGenericType(value.GetType()), value));
			}
			return gen;
		}

		public static StoneCoinsTokenGen Coins(int coins)
		{
			return Gen<StoneCoinsTokenGen>("stoneCoin", coins);
		}

		public static PowerCardGen PowerGen(Effect effect, Projectile projectile, int strength, Rarity rarity, bool uniqueUse)
		{
			return Gen<PowerCardGen>("rarity", rarity, "projectileType", projectile, "effectType", effect, "strength", strength,
				"damage", 10 * strength, "cooldownGlobal", 30f, "uniqueUse", uniqueUse);
		}

		public static PassiveCardGen PassiveGen(Passive effect, int strength, bool uniqueUse)
		{
			return Gen<PassiveCardGen>("strength", strength, "passiveEffect", effect, "rarity", Rarity.STANDARD_1, "uniqueUse", uniqueUse);
		}

		/// <summary>A loot table of (generator, weight) pairs: one draw, always a loot.</summary>
		public static LootTable Table(params object[] gensAndWeights)
		{
			List<LootTable.LootTableEntry> entries = new List<LootTable.LootTableEntry>();
			for (int i = 0; i + 1 < gensAndWeights.Length; i += 2)
				entries.Add(new LootTable.LootTableEntry((LootItemGen)gensAndWeights[i], (float)gensAndWeights[i + 1]));
			return new LootTable(entries, 0f, 1);
		}

		/// <summary>The same table for each of the eight tiers of the deck's strength.</summary>
		public static LootTable[] Tiers(LootTable table)
		{
			LootTable[] tiers = new LootTable[8];
			for (int i = 0; i < tiers.Length; i++)
				tiers[i] = table;
			return tiers;
		}

		/// <summary>A new player's cards: three power cards, one of each effect, and a passive card.</summary>
		public static List<LootItemGen> StarterCards
		{
			get
			{
				return new List<LootItemGen> {
					PowerGen(Effect.FIRE, Projectile.ROCK, 1, Rarity.STANDARD_1, false),
					PowerGen(Effect.ICE, Projectile.CLUB, 1, Rarity.STANDARD_1, false),
					PowerGen(Effect.PIERCING, Projectile.ROCK, 1, Rarity.STANDARD_1, false),
					PassiveGen(Passive.FOOD_REGEN, 1, false) };
			}
		}

		/// <summary>Power cards won in packs and the lottery.</summary>
		public static LootTable Cards
		{
			get
			{
				return Table(PowerGen(Effect.FIRE, Projectile.CLUB, 2, Rarity.STANDARD_2, false), 1f,
					PowerGen(Effect.ICE, Projectile.ROCK, 2, Rarity.STANDARD_2, false), 1f,
					PowerGen(Effect.PIERCING, Projectile.CLUB, 2, Rarity.STANDARD_3, false), 1f);
			}
		}

		public static LootTable EliteCards
		{
			get { return Table(PowerGen(Effect.FIRE, Projectile.ROCK, 3, Rarity.ELITE, false), 1f); }
		}

		public static LootTable PassiveCards
		{
			get
			{
				return Table(PassiveGen(Passive.BURNING_BOOST, 1, false), 1f, PassiveGen(Passive.ICE_BOOST, 1, false), 1f,
					PassiveGen(Passive.SLOW, 1, false), 1f);
			}
		}

		/// <summary>Cards for one game (what the daily gift's lottery and the shop's single-use card draw).</summary>
		public static LootTable SingleUseCards
		{
			get
			{
				return Table(PowerGen(Effect.FIRE, Projectile.ROCK, 3, Rarity.STANDARD_3, true), 1f,
					PassiveGen(Passive.FOOD_REGEN, 2, true), 1f);
			}
		}
	}
}
