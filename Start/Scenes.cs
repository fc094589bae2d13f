using System.Collections.Generic;
using UnityEngine;
using static Start.Kit;

namespace Start
{
	/// <summary>
	/// The first scenes' root objects, created as the engine's scenes would hold them: the age gate
	/// first, then the scene that it loads (the asset-bundle "Loader" or the game's first scene).
	/// </summary>
	public static class Scenes
	{
		/// <summary>Builds the first scene; the others are built when the game loads them.</summary>
		public static void Boot()
		{
			Kit.Forget();
			EngineLoop.LevelLoaded -= Load;
			EngineLoop.LevelLoaded += Load;
			AgeGate();
		}

		static void Load(string scene)
		{
			if (scene == "Loader")
				LoaderScene();
			else
				GameScene();
		}

		/// <summary>COPPAManager with its consent screen (the consent buttons are taps on it).</summary>
		static void AgeGate()
		{
			GameObject manager = Root("COPPAManager");
			COPPAManager coppa = manager.Add<COPPAManager>();

			GameObject ui = Root("COPPA UI Root");
			ui.Add<UIRoot>();
			GameObject camera = Obj("Camera", ui);
			camera.Add<Camera>();
			camera.Add<UICamera>();
			GameObject panel = Panel("COPPAPanel", camera).gameObject;
			coppa.Set("_COPPANGUI", ui)
				.Set("_loadingFilledSprite", Make<UISlider>("Loading", panel))
				.Set("_description", LocLabel("Description", panel))
				.Set("_buttons", new UIButton[] {
					Button("OlderThan13", panel, manager, "OnOlderThan13Click"),
					Button("YoungerThan13", panel, manager, "OnYoungerThan13Click"),
					Button("PrivacyPolicy", panel, manager, "OnPrivacyPolicyClick"),
					Button("Tos", panel, manager, "OnTosClick") });
			Wake(ui, manager);
		}

		/// <summary>The asset-bundle loader, which waits for ValbezoGame before it loads the first scene.</summary>
		static void LoaderScene()
		{
			GameObject loader = Root("Loader");
			loader.Add<Loader>();
			GameObject initializer = GameInitializer();
			Wake(loader, initializer);
		}

		static GameObject GameInitializer()
		{
			GameObject prefab = Prefab("ValbezoGame");
			prefab.Add<ValbezoGame>();
			GameObject initializer = Root("ValbezoGameInitializer");
			initializer.Add<ValbezoGameInitializer>().valbezoGamePrefab = prefab;
			return initializer;
		}

		/// <summary>The missions list: each mission file of Resources/Missions with the type of its properties.</summary>
		public static List<MissionManager.MissionAssocation> Missions
		{
			get
			{
				List<MissionManager.MissionAssocation> list = new List<MissionManager.MissionAssocation>();
				foreach (string name in new string[] { "Mission_Easy_Kill20", "Mission_Easy_Fire3", "Mission_Easy_Hut30", "Mission_Easy_Coins50",
					"Mission_Medium_Kill40", "Mission_Medium_Ice10", "Mission_Medium_Cards3", "Mission_Medium_Coins100In60",
					"Mission_Hard_Kill15In20", "Mission_Hard_Mammoth3", "Mission_Hard_PiercingArea10", "Mission_Hard_Hut90" })
				{
					System.Type type = name.Contains("Hut") ? typeof(HutMission.HutMissionProperties) : name.Contains("Cards") ? typeof(CollectCardsMission.CollectCardsMissionProperties)
						: name.Contains("Coins") ? typeof(CollectCoinsMission.CollectCoinsMissionProperties) : typeof(BeatMission.BeatMissionProperties);
					list.Add(new MissionManager.MissionAssocation { XMLFileName = name, propertiesType = type.ToString() });
				}
				return list;
			}
		}

		/// <summary>
		/// The game scene: the UI (navigation, camera, screens), the camera of the world, the managers
		/// that register in CavemenSingleton, the level grounds with their hut, the shop's receiver and
		/// the object that starts ValbezoGame.
		/// </summary>
		static void GameScene()
		{
			GameObject ui = Root("UI Root");
			ui.Add<UIRoot>();
			ui.Add<ViewPortManagement>();
			ui.Add<NavigationManager>();
			GameObject uiCamera = Obj("Camera_HUD", ui);
			uiCamera.Add<Camera>();
			uiCamera.Add<UICamera>();
			uiCamera.Add<AudioSource>();
			GameObject anchor = Obj("Anchor", uiCamera);
			anchor.Add<UIAnchor>();
			anchor.Add<AnchorCenter>();
			Screens.Build(anchor);

			GameObject world = Root("Main Camera");
			world.tag = "MainCamera";
			// High over the ground, looking down at it (the camera keeps its height and angle as it moves to the hut).
			world.transform.position = new Vector3(0f, 30f, -20f);
			world.transform.rotation = Quaternion.Euler(60f, 0f, 0f);
			world.Add<Camera>();
			world.Add<CameraController>();
			world.Add<InGameInputController>();
			world.Add<TouchInputController>();

			GameObject grounds = Root("Level Grounds");
			LevelManager.MissionData[] missions = new LevelManager.MissionData[System.Enum.GetValues(typeof(MissionManager.EMissionDifficulty)).Length];
			// The tutorial's level, and the others', which hold the paged tutorial popups (the tutorial has its own).
			GameObject tutorialLevel = Level.Blank, level = Level.WithPagedPopups(Level.Blank);
			Transform tutorialHut = null;
			foreach (MissionManager.EMissionDifficulty difficulty in System.Enum.GetValues(typeof(MissionManager.EMissionDifficulty)))
			{
				GameObject ground = Obj("LevelGround_" + difficulty, grounds, false);
				GameObject hut = Obj("Hut", ground);
				hut.Add<MeshRenderer>().material = new Material(new Shader());
				Hut hutScript = hut.Add<Hut>();
				// The sounds that it plays: its impact, the attack of each kind of enemy that reaches it.
				foreach (string sound in new string[] { "_soundImpact", "_humanMeleeAttack", "_femaleMeleeAttack", "_tigerMeleeAttack",
					"_triceratopsMeleeAttack", "_mammothMeleeAttack", "_tRexMeleeAttack" })
					hutScript.Set(sound, Popups.Sound(sound, hut));
				if (difficulty == MissionManager.EMissionDifficulty.E_TUTORIAL)
					tutorialHut = hut.transform;
				missions[(int)difficulty] = new LevelManager.MissionData { LevelGround = ground,
					LevelPrefab = new List<GameObject> { difficulty == MissionManager.EMissionDifficulty.E_TUTORIAL ? tutorialLevel : level } };
			}

			GameObject managers = Root("Managers");
			Make<LevelManager>("LevelManager", managers)
				.Set("_missionData", missions)
				.Set("_loadingPanel", Screens.Loading)
				.Set("_pauseScreen", Screens.Pause)
				.Set("_continueScreen", Screens.Continue)
				.Set("_resultScreen", Screens.Results)
				.Set("_HUDInGamePrefab", Level.Hud)
				.Set("_powerPrefab", Level.Powers)
				.Set("_turnManagerPrefab", Level.Turns);
			Make<MissionManager>("MissionManager", managers).Set("_missions", Missions).Set("_nbMissionsPerGame", 3);
			PlayerCardManager cards = Make<PlayerCardManager>("PlayerCardManager", managers);
			cards._starterCardsTemplate = Popups.StarterCards;
			cards.gameObject.Add<PlayerCardAutoSelection>().Set("_manager", cards);
			GameObject music = Obj("MusicManager", managers);
			music.Add<AudioSource>();
			music.Add<MusicManager>();
			GameObject audioSource = Prefab("AudioSource");
			audioSource.Add<AudioSource>();
			Make<AudioManager>("AudioManager", managers).Set("audioSourcePool", new Pool().Set("_prefab", audioSource));
			GameObject tutorials = Obj("Tutorials", managers);
			ConditionalTutoManager conditional = tutorials.Add<ConditionalTutoManager>().Set("_tutoListPrefab", Popups.Tips);
			SequentialTutoManager sequence = tutorials.Add<SequentialTutoManager>();
			// The tutorial's first steps, those that a blank level can run (the camera step waits for two slides of the
			// camera); the later ones need the tutorial level's enemies, spawn points and card assets, which aren't here.
			sequence.Set("_tutoListPrefab", new List<AbstractTuto> {
				Prefab("TutorialWelcome").Add<TutorialWelcome>().Set("_aimedCameraPoint", tutorialHut),
				Prefab("TutorialGauge").Add<TutorialGauge>(),
				Prefab("TutorialCamera").Add<TutorialCamera>() });
			AchievementManager achievements = tutorials.Add<AchievementManager>();
			tutorials.Add<CavemanTutorialLauncher>()
				.Set("_tutoSequence", sequence)
				.Set("_conditionalTutoManager", conditional)
				.Set("_achievementManager", achievements);
			Popups.TutorialPopups(Make<TutorielPopupManager>("TutorielPopupManager", managers), anchor.transform);
			Make<FeedbackArrowManager>("FeedbackArrowManager", managers).Set("_arrowPool", new Pool().Set("_prefab", Popups.Blank("Arrow")));
			Make<FXManager>("FXManager", managers);
			Make<InterstitialManager>("InterstitialManager", managers);
			Make<StatsManager>("StatsManager", managers);
			Make<CoinsPopupManager>("CoinsPopupManager", managers).Set("_coinsPopup", Popups.GetMoreCoins).Set("_floatingTextPrefab", Popups.FloatingText);

			GameObject shop = Root("ShopManager");
			shop.Add<ShopManager>();

			// The debug menu (drawn with GUI: "gui TEXT"); it removes itself unless the build config turns it on.
			GameObject debug = Root("DebugConsole");
			debug.Add<DebugConsole>()._consoleCommandsJson = (TextAsset)Resources.Load("DebugConsole/DebugConsoleCommands");
			debug.Add<DebugConsoleCheats>();
			debug.Add<DebugConsoleShop>();
			debug.Add<DebugConsoleBusiness>();
			debug.Add<DebugConsoleFacebook>();
			debug.Add<DebugConsoleGameCenter>();
			debug.Add<DebugConsoleLeaks>();
			DebugConsoleUtils utils = debug.Add<DebugConsoleUtils>();
			utils.Popup1 = utils.Popup2 = Popups.Popup<AbstractValbezoPopup>("TestPopup", "Ok", "OnBackActionCalled");
			utils.PopupParent = anchor.GetComponent<AnchorCenter>();
			utils.PopupMoney = Popups.GetMoreCoins;

			// The game's own setup (ValbezoGame, the game services) wakes after the UI whose navigation it takes and before the
			// managers, whose Awake reads it.
			Wake(ui, GameInitializer(), managers, world, grounds, shop, debug);
		}
	}
}
