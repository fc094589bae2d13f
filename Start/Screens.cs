using UnityEngine;
using static Start.Kit;

namespace Start
{
	/// <summary>
	/// The menu screens under the UI camera's anchor, each a panel holding its class, the panels,
	/// labels and buttons that its code uses, its buttons sending the handlers that its class has.
	/// The main menu starts active (it hides itself until the menu flow shows it); the others start
	/// hidden until a switch shows them.
	/// </summary>
	public static class Screens
	{
		public static UIPanel Loading, Pause, Continue, Results;
		static UIPanel s_MainMenu, s_GameMode, s_Options, s_Facebook, s_Profile, s_Shop, s_Offers, s_Help, s_Credits;
		static GameObject s_Anchor;

		public static void Build(GameObject anchor)
		{
			s_Anchor = anchor;
			s_MainMenu = Panel("MainMenu", anchor);
			s_GameMode = Hidden("GameMode"); s_Options = Hidden("Options"); s_Facebook = Hidden("Facebook");
			s_Profile = Hidden("Profile"); s_Shop = Hidden("Shop"); s_Offers = Hidden("Offers"); s_Help = Hidden("Help");
			s_Credits = Hidden("Credits"); Loading = Hidden("Loading"); Pause = Hidden("Pause"); Continue = Hidden("Continue");
			Results = Hidden("Results");

			MainMenu(s_MainMenu.gameObject);
			GameMode(s_GameMode.gameObject);
			Options(s_Options.gameObject);
			Help(s_Help.gameObject);
			Credits(s_Credits.gameObject);
			Facebook(s_Facebook.gameObject);
			Profile(s_Profile.gameObject);
			Shop(s_Shop.gameObject);
			Offers(s_Offers.gameObject);
			PauseScreen(Pause.gameObject);
			ContinueScreen(Continue.gameObject);
			ResultsScreen(Results.gameObject);
		}

		/// <summary>A screen that starts hidden.</summary>
		static UIPanel Hidden(string name)
		{
			return Panel(name, s_Anchor, false);
		}

		/// <summary>Buttons on panel, sending each handler (given in pairs: object name, handler) to target.</summary>
		static void Buttons(GameObject panel, GameObject target, params string[] pairs)
		{
			for (int i = 0; i + 1 < pairs.Length; i += 2)
				Button(pairs[i], panel, target, pairs[i + 1]);
		}

		static UIButton ButtonOf(GameObject panel, string name)
		{
			return panel.transform.Find(name).GetComponent<UIButton>();
		}

		static void MainMenu(GameObject menu)
		{
			Buttons(menu, menu, "Play", "StartLoadingInGame", "Options", "OnOptions", "Facebook", "OnFacebook",
				"GetMoreGames", "OnGetMoreGames", "SignIn", "OnGoogleLoginClick", "Achievements", "OnGoToAchievements",
				"Leaderboards", "OnGoToLeaderboards", "Profile", "OnProfil", "Shop", "OnShop", "Offers", "OnOffers", "Leave", "OnLeave");
			GameObject loginBox = Obj("LoginBox", menu);
			menu.Add<MainMenuCavemenScreen>()
				.Set("_gameModeMenu", s_GameMode).Set("_optionsMenu", s_Options).Set("_facebookMenu", s_Facebook)
				.Set("_profilMenu", s_Profile).Set("_shopMenu", s_Shop).Set("_offersMenu", s_Offers).Set("_loadingPanel", Loading)
				.Set("_dailyGift", Popups.DailyGift).Set("_GoogleRegisterPopup", Popups.Confirm)
				.Set("_money", Label("Label_Money", menu)).Set("_bestScore", Label("Label_BestScore", menu))
				.Set("_signInBtn", ButtonOf(menu, "SignIn")).Set("_loginBox", loginBox).Set("_spriteloginBox", Sprite("Sprite_SignedIn", loginBox))
				.Set("_achievementsBtn", ButtonOf(menu, "Achievements")).Set("_leaderboardsBtn", ButtonOf(menu, "Leaderboards"))
				.Set("_shopButton", ButtonOf(menu, "Shop").gameObject).Set("_leaveButton", ButtonOf(menu, "Leave").gameObject)
				.Set("_getMoreGameButton", ButtonOf(menu, "GetMoreGames")).Set("_facebookButton", ButtonOf(menu, "Facebook"))
				.Set("_offersButton", ButtonOf(menu, "Offers"));
			TopBanner(menu);
		}

		/// <summary>The menus' top banner: money, grade, experience, offer buttons.</summary>
		static void TopBanner(GameObject parent)
		{
			GameObject banner = Panel("TopBanner", parent).gameObject;
			Buttons(banner, banner, "Cash", "CashClick");
			TopBannerScreenEvents top = banner.Add<TopBannerScreenEvents>()
				.Set("_promoButton", Button("Promo", banner, null, null))
				.Set("_xpBar", Make<UIFilledSprite>("XpBar", banner))
				.Set("_xpStats", Label("Label_Xp", banner)).Set("_xpLevelThreshold", Label("Label_XpThreshold", banner))
				.Set("_xpWon", Label("Label_XpWon", banner)).Set("_gradeSprite", Sprite("Sprite_Grade", banner))
				.Set("_profileName", Label("Label_ProfileName", banner)).Set("_bannerAds", Popups.Blank("BannerAds"));
			top._LabelMoney = Label("Label_MoneyTop", banner);
			top.labelGrade = LocLabel("Label_Grade", banner);
			top.refAnchorForPopup = s_Anchor.GetComponent<UIAnchor>();
			top.offerButton = FreeCoins(banner);
			top.popupDollar = Popups.Popup<PopupDollar>("PopupDollar", "Close", "OnBackActionCalled");
		}

		static void GameMode(GameObject screen)
		{
			Buttons(screen, screen, "Back", "OnBack", "PlayLevel", "OnPlay");
			string[] modes = { "Easy", "Normal", "Hard" };
			UIButton[] buttons = new UIButton[3];
			UILabel[] scores = new UILabel[3];
			UILabel[] locked = new UILabel[2];
			for (int i = 0; i < 3; i++)
			{
				GameObject mode = Obj(modes[i], screen);
				buttons[i] = Button("Button_" + modes[i], mode, screen, "On" + modes[i] + "Mode");
				Sprite("Background_On", buttons[i].gameObject);
				Sprite("Background", buttons[i].gameObject);
				scores[i] = Label("Label_Score", Obj("Score", mode));
				if (i > 0)
					locked[i - 1] = LocLabel("Label_Unlock", Obj("Availibility", mode), "GameMode_Unlock");
			}
			screen.Add<GameModeCavemenScreen>().Set("_mainMenu", s_MainMenu).Set("_loadingPanel", Loading)
				.Set("_buttons", buttons).Set("_labels", scores).Set("_labelsAvailable", locked);
		}

		static void Options(GameObject screen)
		{
			Buttons(screen, screen, "Back", "OnBack", "Credits", "OnCredits", "Help", "OnHelp", "MusicOff", "OnMusicOffClick",
				"MusicMinus", "OnMusicMinusClick", "MusicPlus", "OnMusicPlusClick", "SoundOff", "OnSoundOffClick",
				"SoundMinus", "OnSoundMinusClick", "SoundPlus", "OnSoundPlusClick", "QualityMinus", "OnQualityMinusClick",
				"QualityPlus", "OnQualityPlusClick", "HudControl", "onClickHudControl", "Support", "OnSupportGARTAROClick");
			GameObject quality = Obj("Quality", screen);
			screen.Add<OptionsScreenEvents>().Set("_panelHelp", s_Help).Set("_mainMenu", s_MainMenu).Set("_creditsMenu", s_Credits)
				.Set("_optionsMenu", s_Options)
				.Set("MusicSlide", Slider("MusicSlider", screen, screen, "OnSliderMusicChange"))
				.Set("SoundSlide", Slider("SoundSlider", screen, screen, "OnSliderSoundChange"))
				.Set("_QualitySlide", Slider("QualitySlider", quality, screen, "OnSliderQualityChange"))
				.Set("HUDOrientControlText", LocLabel("Label_HudControl", screen)).Set("_QualityText", LocLabel("Label_Quality", quality))
				.Set("_sliderContainerQuality", quality)
				.Set("_musicOffSprite", Sprite("Sprite_MusicOff", screen)).Set("_soundOffSprite", Sprite("Sprite_SoundOff", screen));
		}

		/// <summary>A slider that tells receiver its new value.</summary>
		static UISlider Slider(string name, GameObject parent, GameObject receiver, string function)
		{
			UISlider slider = Make<UISlider>(name, parent);
			slider.eventReceiver = receiver;
			slider.functionName = function;
			return slider;
		}

		static void Help(GameObject screen)
		{
			Buttons(screen, screen, "Back", "Back");
			screen.Add<HelpCavemenScreen>().Set("_optionsPanel", s_Options);
			GameObject pages = Panel("Pages", screen).gameObject;
			Make<UIGrid>("Grid", pages);
			Obj("Page", pages.transform.Find("Grid").gameObject).Add<UIDragPanelContents>(); // stands for the help pages (art)
			pages.Add<SlidingPanelPagedButtons>().Set("_refPanelForDots", Panel("Dots", screen));
		}

		static void Credits(GameObject screen)
		{
			screen.Add<CreditsMenu>().Set("_creditsPanel", Panel("CreditsText", screen)).Set("_font", Prefab("Font").Add<UIFont>());
		}

		static void Facebook(GameObject screen)
		{
			Buttons(screen, screen, "Back", "OnBack", "Button_Connect", "OnConnectClick", "LikeGARTARO", "OnGARTAROLikeClick", "LikeValbezo", "OnValbezoLikeClick");
			LocLabel("Label_Connect", screen.transform.Find("Button_Connect").gameObject);
			GameObject gartaro = Obj("FreeCoinsGARTARO", screen), valbezo = Obj("FreeCoinsValbezo", screen);
			foreach (GameObject page in new GameObject[] { gartaro, valbezo })
			{
				string who = page == gartaro ? "GARTARO" : "Valbezo";
				Label("Label_Amount" + who, page);
				Label("Label_Free" + who, page);
				Sprite("Sprite_Coins" + who, page);
				Sprite("Sprite_Container" + who, page);
			}
			screen.Add<FacebookCavemenScreen>().Set("_popupConfirmPrefab", Popups.Confirm).Set("_facebookPanel", s_Facebook)
				.Set("_mainMenuPanel", s_MainMenu).Set("_freeCoinsGARTARO", gartaro).Set("_freeCoinsValbezo", valbezo);
		}

		static void Profile(GameObject screen)
		{
			Buttons(screen, screen, "Back", "OnBack", "Stats", "OnStats", "Cards", "OnCards");
			UIPanel stats = Panel("Stats", screen, false), cards = Panel("Cards", screen, false);
			stats.gameObject.Add<StaticClippingDuringTransitions>();
			cards.gameObject.Add<StaticClippingDuringTransitions>();
			UIDraggablePanel statsDrag = Make<UIDraggablePanel>("StatsList", stats.gameObject), cardsDrag = Make<UIDraggablePanel>("CardsList", cards.gameObject);
			stats.gameObject.Add<StatistiqueScreen>().Set("_gridPannel", Make<UIGrid>("Grid", statsDrag.gameObject))
				.Set("_statsItemPrefab", StatsItem).Set("_profilPanel", s_Profile);
			cards.gameObject.Add<MyCardsScreen>().Set("_gridPannel", Make<UIGrid>("Grid", cardsDrag.gameObject))
				.Set("_powerCardPrefab", Popups.PowerCard).Set("_passiveCardPrefab", Popups.PassiveCard);
			screen.Add<ProfilCavemenScreen>().Set("_profilPanel", s_Profile).Set("_mainMenu", s_MainMenu)
				.Set("_statsPanel", stats).Set("_cardsPanel", cards).Set("_statsDragPanels", statsDrag).Set("_cardDragPanels", cardsDrag)
				.Set("_statsSprite", Sprite("Sprite_Stats", screen)).Set("_collectionsSprite", Sprite("Sprite_Cards", screen))
				.Set("_deckLabel", Label("Label_Deck", screen));
		}

		/// <summary>A line of the statistics: its name (a localisation key) and value.</summary>
		static GameObject StatsItem
		{
			get
			{
				GameObject item = Prefab("StatsItem");
				item.Add<UIDragPanelContents>();
				item.Add<StatistiqueItem>().Set("labelName", LocLabel("Label_Name", item)).Set("labelStat", LocLabel("Label_Stat", item));
				return item;
			}
		}

		static void Shop(GameObject screen)
		{
			string[] tabs = { "PackBoosts", "Tokems", "Consums", "Gold" };
			Buttons(screen, screen, "Back", "OnBack", "PackBoosts", "OnPackBoosts", "Tokems", "OnTokems", "Consums", "OnConsums",
				"Gold", "OnGold", "MoreCoins", "GetMoreCoins");
			FreeCoins(screen);
			UIPanel[] panels = new UIPanel[4];
			UILabel[] names = new UILabel[4];
			UISprite[] marks = new UISprite[4];
			for (int i = 0; i < 4; i++)
			{
				panels[i] = Panel(tabs[i] + "Panel", screen, false);
				panels[i].gameObject.Add<StaticClippingDuringTransitions>();
				names[i] = LocLabel("Label_" + tabs[i], screen.transform.Find(tabs[i]).gameObject);
				marks[i] = Sprite("Sprite_" + tabs[i], screen.transform.Find(tabs[i]).gameObject);
			}
			Packs(ShopList<BoostsPackScreen>(panels[0].gameObject, "AppearInPackBoosts", Popups.ShopTile(false, true)));
			ShopList<TokensScreen>(panels[1].gameObject, "AppearInTokens", Popups.ShopTile(true, false)).Set("_hasTween", true);
			ShopList<ConsumablesScreen>(panels[2].gameObject, "AppearInConsums", Popups.ShopTile(false, true)).Set("_lotteryPopup", Popups.Lottery);
			panels[3].gameObject.Add<ShopItemGoldPanel>().Set("_tablePannel", Popups.Table(panels[3].gameObject)).Set("_inappItemPrefab", DollarItem);
			screen.Add<ShopCavemenScreen>().Set("_shopPanel", s_Shop).Set("_mainMenu", s_MainMenu).Set("_offersMenu", s_Offers)
				.Set("_packBoostsPanel", panels[0]).Set("_tokemsPanel", panels[1]).Set("_consumsPanel", panels[2]).Set("_goldPanel", panels[3])
				.Set("_packBoostsButton", ButtonOf(screen, "PackBoosts")).Set("_tokemsButton", ButtonOf(screen, "Tokems"))
				.Set("_consumsButton", ButtonOf(screen, "Consums")).Set("_goldButton", ButtonOf(screen, "Gold"))
				.Set("_freeCoinsButton", ButtonOf(screen, "FreeCoins")).Set("_moreCoinsButton", ButtonOf(screen, "MoreCoins"))
				.Set("_labelMoney", Label("Label_Money", screen)).Set("_buttonNameLabel", names).Set("_spriteButton", marks);
		}

		/// <summary>A shop list of class T on panel: its table, item prefab and the catalogue tag of its tab.</summary>
		static T ShopList<T>(GameObject panel, string appearTag, PromoItem tile) where T : ShopItemCavemenScreen
		{
			return panel.Add<T>().Set("_tablePannel", Popups.Table(panel)).Set("_promoItemPrefab", tile).Set("_appear", appearTag);
		}

		/// <summary>
		/// The packs' contents (common, rare, very rare): how many cards of each kind, from the tables of the deck's tier
		/// (an elite maybe is elite by its percent, else a power card).
		/// </summary>
		static void Packs(BoostsPackScreen packs)
		{
			packs.Set("_boostsPackPopup", Popups.BoostsPack).Set("_lootTablesElite", Popups.Tiers(Popups.EliteCards))
				.Set("_lootTablesPowerCard", Popups.Tiers(Popups.Cards)).Set("_lootTablesPassiveCard", Popups.Tiers(Popups.PassiveCards))
				.Set("_nbEliteSur", new int[] { 0, 0, 1 }).Set("_nbEliteMaybe", new int[] { 0, 1, 1 }).Set("_percentEliteMaybe", new int[] { 0, 30, 50 })
				.Set("_nbPowerCard", new int[] { 2, 3, 4 }).Set("_nbPassiveCard", new int[] { 1, 1, 2 });
		}

		/// <summary>A free coins button: its tap asks for a rewarded video.</summary>
		static UIButton FreeCoins(GameObject parent)
		{
			UIButton button = Button("FreeCoins", parent, null, "OnWatchVideoClick");
			button.GetComponent<UIButtonMessage>().target = button.gameObject;
			button.gameObject.Add<WatchVideo>();
			return button;
		}

		/// <summary>A real-money offer of the shop.</summary>
		static DollarPurchaseItem DollarItem
		{
			get
			{
				GameObject item = Prefab("DollarPurchaseItem");
				return item.Add<DollarPurchaseItem>().Set("_freeLabel", Label("Label_Free", item)).Set("_freeAmountLabel", Label("Label_FreeAmount", item))
					.Set("_amountLabel", Label("Label_Amount", item)).Set("_realMoneyPrice", Label("Label_Price", item));
			}
		}

		static void Offers(GameObject screen)
		{
			Buttons(screen, screen, "Back", "OnBack", "MoreCoins", "GetMoreCoins");
			UITable table = Popups.Table(screen);
			GameObject restore = Prefab("RestoreItem");
			restore.Add<RestoreItem>();
			Button("Ok", restore, restore, "OnCLickOK");
			screen.Add<OffersCavemenScreen>().Set("_mainMenu", s_MainMenu).Set("_tablePannel", table)
				.Set("_dragPannel", table.transform.parent.GetComponent<UIDraggablePanel>()).Set("_promoItemPrefab", Popups.PromoItem).Set("_restoreItemPrefab", restore)
				.Set("_labelMoney", Label("Label_Money", screen));
		}

		static void PauseScreen(GameObject screen)
		{
			Buttons(screen, screen, "Resume", "OnResume", "BackToMenu", "BackToMenu", "TryAgain", "OnTryAgain", "MoreCoins", "GetMoreCoins");
			UIPanel normal = Panel("PauseNormal", screen), tuto = Panel("PauseTuto", screen, false);
			for (int i = 1; i <= 3; i++)
			{
				LocLabel("Label_Mission" + i, normal.gameObject);
				Label("Label_ProgressMission" + i, normal.gameObject);
				Sprite("Sprite_Check" + i, normal.gameObject);
			}
			Label("Label_TitleInfos", normal.gameObject);
			Label("Label_MoneyTop", normal.gameObject);
			Buttons(normal.gameObject, screen, "Leave", "OnLeave");
			PauseCavemenScreen pause = screen.Add<PauseCavemenScreen>().Set("_mainMenu", s_MainMenu).Set("_loadingPanel", Loading)
				.Set("_pauseNormal", normal).Set("_pauseTuto", tuto).Set("_tutoLeaveButton", Button("Leave", tuto.gameObject, screen, "OnLeave"));
			pause.refAnchorForPanels = s_Anchor.GetComponent<UIAnchor>();
			pause.PopupConfirmExitGame = Popups.ExitGame;
		}

		static void ContinueScreen(GameObject screen)
		{
			Buttons(screen, screen, "Continue", "OnContinue", "Surrender", "OnSurrender", "MoreCoins", "GetMoreCoins");
			Label("Label_NbContinues", screen);
			Label("Label_NeedForContinue", screen);
			BuyContinuesPopup buy = Popups.Popup<BuyContinuesPopup>("BuyContinuesPopup", "Close", "ExitPopup", "MoreCoins", "GetMoreCoins");
			buy.gameObject.Add<UIDragPanelContents>();
			Popups.PromoItem.transform.parent = buy.transform;
			buy.Set("_resultScreen", Results).Set("_labelMoney", Label("Label_Money", buy.gameObject));
			screen.Add<ContinueCavemenScreen>().Set("_resultScreen", Results).Set("_buyContinuesPopup", buy)
				.Set("_filledSprite", Make<UIFilledSprite>("Timer", screen));
		}

		/// <summary>A counter that counts up on its label.</summary>
		static void Counter(UILabel label)
		{
			label.gameObject.Add<TextCounter>().CounterLabel = label;
		}

		static void ResultsScreen(GameObject screen)
		{
			Buttons(screen, screen, "Skip", "Skip", "MoreCoins", "GetMoreCoins", "BuyDoubler", "OnBuyCoinsDoubler", "PlayAgain", "PlayAgain", "BackToMenu", "BackToMenu");
			foreach (string name in new string[] { "Label_ScoreCount", "Label_TimeSpent", "Label_Money", "Label_MoneyTotal", "Label_Death", "Label_Record" })
				Counter(Label(name, screen));
			LocLabel("Label_Rank", screen);
			Counter(Label("Label_MoneyDoubler", Obj("DoublerOn", screen)));
			Label("Label_BuyDoubler", Obj("DoublerOff", screen));
			screen.Add<ResultsCavemenScreen>().Set("_shop", s_Shop).Set("_loadingPanel", Loading).Set("_modeMenu", s_GameMode).Set("_mainMenu", s_MainMenu)
				.Set("_rateThisApp", Popups.Popup<RateThisAppPopup>("RateThisAppPopup", "Yes", "OnClickYes", "No", "OnClickNo"))
				.Set("_buyCoinsDoubler", Popups.Inapp)
				.Set("_boostsPackPopup", Popups.BoostsPack)
				.Set("_levelUnlockPopup", Popups.LevelUnlock)
				.Set("_skipButton", ButtonOf(screen, "Skip")).Set("_moreCoinsButton", ButtonOf(screen, "MoreCoins"));
			screen.GetComponent<ResultsCavemenScreen>().ShopButton = Button("Shop", screen, screen, "OnShop");
			TopBanner(screen);
		}
	}
}
