using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Valbezo;
using Valbezo.Game;
using Xunit;
using static Valbezo.Tests.TestSetup;

namespace Valbezo.Tests
{
	// Menus, options, credits, localisation and log categories, through the game's own screens and data files.
	public class MenuOptionsLocTests : IDisposable
	{
		const float FrameTime = 1f / 30f;

		readonly SystemLanguage _language = Application.systemLanguage;

		// The tests after these find the language as it was.
		public void Dispose()
		{
			Reset(_language);
		}

		// ---- localisation ----

		[Fact]
		public void LabelShowsItsKeyTextAndChangesWithTheDebugConsoleLanguageSwitch()
		{
			Reset(SystemLanguage.English);
			UILabelValbezo label = new GameObject("Label").AddComponent<UILabelValbezo>();
			label.KeyLoc = "OptionsMenu_Quality_5";
			Assert.Equal("High", label.text);

			new GameObject("Console").AddComponent<DebugConsoleUtils>().SwitchLang(new object[] { "fre" });
			Assert.Equal("Haute", label.text);
			Assert.Equal(ValbezoLocManager.AvailableLanguages.French, ValbezoLocManager.GetCurrentLanguage());
		}

		[Fact]
		public void SystemLanguageChoosesTheTextsAtStartAndAnUnknownKeyShowsItself()
		{
			Reset(SystemLanguage.German);
			UILabelValbezo label = new GameObject("Label").AddComponent<UILabelValbezo>();
			label.KeyLoc = "Button_Back";
			Assert.Equal("Zurück", label.text);

			label.KeyLoc = "No_Such_Key";
			Assert.Equal("No_Such_Key", label.text);
			Assert.Equal(string.Empty, ValbezoLocManager.GetLocalisation(string.Empty));
		}

		[Fact]
		public void EveryOfferedLanguageHasATextForEveryEnglishKey()
		{
			Reset(SystemLanguage.English);
			List<string> keys = new List<string>();
			foreach (string line in File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "Resources", "Loc", "TextData_eng.xml")))
			{
				int start = line.IndexOf("key=\"", StringComparison.Ordinal);
				if (start >= 0)
				{
					start += 5;
					keys.Add(line.Substring(start, line.IndexOf('"', start) - start));
				}
			}
			Assert.True(keys.Count > 100);
			foreach (ValbezoLocManager.AvailableLanguages lang in Enum.GetValues(typeof(ValbezoLocManager.AvailableLanguages)))
			{
				string log = TestWorld.Captured(() =>
				{
					ValbezoLocManager.ForceCurrentLanguage(lang, true);
					foreach (string key in keys)
					{
						ValbezoLocManager.GetLocalisation(key);
					}
				}, true);
				Assert.DoesNotContain("NOT FOUND", log);
				Assert.DoesNotContain("Could not", log);
			}
		}

		// ---- log categories ----

		[Fact]
		public void LogCategoriesFilterMessagesByTheLevelOfTheirTag()
		{
			Reset(SystemLanguage.English);
			string log = TestWorld.Captured(() =>
			{
				ValbezoDebug.LogWarning("[Chartboost] warning of an ad network");
				ValbezoDebug.LogError("[Chartboost] error of an ad network");
				ValbezoDebug.LogWarning("[PocketChange] warning of a category without its own level");
				ValbezoDebug.LogWarning("[Loc] warning of localisation");
				ValbezoDebug.LogWarning("[NoSuchTag] warning without category");
				ValbezoDebug.Log("[Loc] plain message");
			}, true);
			Assert.DoesNotContain("warning of an ad network", log);
			Assert.Contains("error of an ad network", log);
			Assert.DoesNotContain("without its own level", log);
			Assert.Contains("warning of localisation", log);
			Assert.Contains("warning without category", log);
			Assert.DoesNotContain("plain message", log);
		}

		// ---- credits ----

		[Fact]
		public void CreditsAreReadFromTheirFileAndScrollUp()
		{
			Reset(SystemLanguage.English);
			GameObject root = TestWorld.UiRoot();
			GameObject screen = TestWorld.Child(root, "Credits");
			screen.AddComponent<UIPanel>();
			UIPanel scroll = TestWorld.Child(screen, "Scroll").AddComponent<UIPanel>();
			CreditsMenu credits = screen.AddComponent<CreditsMenu>();
			Set(credits, "_creditsPanel", scroll);

			EngineLoop.Frame(FrameTime);
			UILabel[] lines = scroll.GetComponentsInChildren<UILabel>();
			Assert.Equal(12, lines.Length);
			Assert.Equal("Valbezo", lines[0].text);
			Assert.Equal("Game design", lines[1].text);
			Assert.Equal("All rights reserved.", lines[11].text);
			Assert.True(lines[1].transform.localPosition.y < lines[0].transform.localPosition.y);

			screen.SendMessage("onSwitchMiddle");
			float start = scroll.transform.localPosition.y;
			Frames(1f);
			Assert.True(scroll.transform.localPosition.y > start);
		}

		// ---- options ----

		[Fact]
		public void VolumesSetInTheOptionsAreSavedAndPlayAfterAReload()
		{
			Reset(SystemLanguage.English);
			Menu menu = BuildMenu();
			Frames(0.1f);
			NavigationManager.LaunchSwitchStatic(menu.Main, menu.Options, ETransitionType.FromRight);
			Frames(1f);
			menu.MusicSlider.sliderValue = 0.3f;
			menu.SoundSlider.sliderValue = 0.2f;
			Assert.Equal(0.3f, menu.Music.audio.volume, 3);
			menu.Options.SendMessage("OnBack");
			Frames(1f);
			Assert.False(menu.Options.gameObject.activeSelf);

			// The game starts again from the save on disk.
			Reset(SystemLanguage.English);
			menu = BuildMenu();
			ValbezoGame.CheckMusicVolume();
			Frames(0.1f);
			Assert.Equal(0.3f, menu.Music.audio.volume, 3);
			Assert.Equal(0.3f, menu.MenuMusicSource.volume, 3);
			AudioSource sound = menu.Audio.PlaySoundAtPos(new AudioClip(), Vector3.zero);
			Assert.Equal(0.2f, sound.volume, 3);
		}

		[Fact]
		public void NavigationRoundTripWithTheCallersTransitionAndTheBackKey()
		{
			Reset(SystemLanguage.English);
			Menu menu = BuildMenu();
			Frames(0.1f);

			menu.Main.SendMessage("OnOptions");
			EngineLoop.Frame(FrameTime);
			Assert.True(NavigationManager.IsSwitching);
			Frames(0.3f);
			Assert.True(menu.Options.gameObject.activeSelf);
			Assert.True(menu.Options.transform.localPosition.x > 0f, "comes in from the right");
			Frames(1f);
			Assert.False(menu.Main.gameObject.activeSelf);
			Assert.Equal(Vector3.zero, menu.Options.transform.localPosition);

			Input.PressKey(KeyCode.Escape);
			Frames(1f);
			Assert.True(menu.Main.gameObject.activeSelf);
			Assert.False(menu.Options.gameObject.activeSelf);
		}

		[Fact]
		public void OptionsShowTheQualityLevelSaveTheHudSideAndWriteTheSupportMail()
		{
			Reset(SystemLanguage.English);
			UserSettings.Instance.SetStoredValue(EEnvDict.Options, "QualitySettings", "NormalConfig");
			Menu menu = BuildMenu();
			NavigationManager.LaunchSwitchStatic(menu.Main, menu.Options, ETransitionType.FromRight);
			Frames(1f);
			Assert.Equal("Normal", menu.QualityText.text);

			menu.Options.SendMessage("OnQualityPlusClick");
			Assert.Equal("Normal+", menu.QualityText.text);
			string saved;
			UserSettings.Instance.GetStoredValue(EEnvDict.Options, "QualitySettings", out saved);
			Assert.Equal("NormalPlusConfig", saved);

			string side;
			UserSettings.Instance.GetStoredValue(EEnvDict.Options, "ScreenControl", out side);
			menu.Options.SendMessage("onClickHudControl");
			string other;
			UserSettings.Instance.GetStoredValue(EEnvDict.Options, "ScreenControl", out other);
			Assert.NotEqual(side, other);
			Assert.Equal(other == "Left" ? "Cards on the left" : "Cards on the right", menu.HudText.text);

			menu.Options.SendMessage("OnSupportGARTAROClick");
			Assert.StartsWith("mailto:", Application.LastOpenedURL);
		}

		[Fact]
		public void QualityLevelComesFromTheSavedSettingElseFromTheDataFileAndIsApplied()
		{
			Reset(SystemLanguage.English);
			UserSettings.Instance.SetStoredValue(EEnvDict.Options, "QualitySettings", string.Empty);
			QualitySettings.SetQualityLevel(5);
			new GameObject("ValbezoGame").AddComponent<ValbezoGame>();
			Assert.Equal(QualityConfig.LowConfig, QualityConfigSystem.Instance.CurrentConfig);
			Assert.Equal(1, QualitySettings.GetQualityLevel());

			Reset(SystemLanguage.English);
			UserSettings.Instance.SetStoredValue(EEnvDict.Options, "QualitySettings", "HighConfig");
			new GameObject("ValbezoGame").AddComponent<ValbezoGame>();
			Assert.Equal(4, QualitySettings.GetQualityLevel());
		}

		// ---- helpers ----

		class Menu
		{
			public UIPanel Main;
			public UIPanel Options;
			public UISlider MusicSlider;
			public UISlider SoundSlider;
			public UISlider QualitySlider;
			public UILabelValbezo QualityText;
			public UILabelValbezo HudText;
			public MusicManager Music;
			public AudioManager Audio;
			public AudioSource MenuMusicSource;
		}

		// What the menu scene holds for these jobs: the UI root, the navigation with its UI camera (the menu's
		// music source), the interstitial, music and sound managers, the main menu and the options screen.
		static Menu BuildMenu()
		{
			Menu menu = new Menu();
			GameObject root = TestWorld.UiRoot();
			GameObject nav = new GameObject("NavigationManager");
			nav.AddComponent<NavigationManager>();
			GameObject camera = TestWorld.Child(nav, "Camera", typeof(Camera), typeof(UICamera));
			menu.MenuMusicSource = camera.AddComponent<AudioSource>();

			new GameObject("InterstitialManager").AddComponent<InterstitialManager>();
			GameObject music = new GameObject("MusicManager");
			music.AddComponent<AudioSource>();
			menu.Music = music.AddComponent<MusicManager>();
			GameObject sounds = new GameObject("AudioManager");
			sounds.SetActive(false);
			menu.Audio = sounds.AddComponent<AudioManager>();
			Pool pool = new Pool();
			GameObject source = new GameObject("Source");
			source.AddComponent<AudioSource>();
			pool.Prefab = source;
			Set(menu.Audio, "audioSourcePool", pool);
			Set(menu.Audio, "_audioConfig", new List<AudioConfiguration>());
			sounds.SetActive(true);

			GameObject main = TestWorld.Child(root, "MainMenu");
			main.SetActive(false);
			menu.Main = main.AddComponent<UIPanel>();
			MainMenuCavemenScreen mainScreen = main.AddComponent<MainMenuCavemenScreen>();
			menu.Options = TestWorld.Child(root, "Options").AddComponent<UIPanel>();
			menu.Options.gameObject.SetActive(false);
			OptionsScreenEvents options = menu.Options.gameObject.AddComponent<OptionsScreenEvents>();
			menu.MusicSlider = Slider(menu.Options, "Music", "OnSliderMusicChange");
			menu.SoundSlider = Slider(menu.Options, "Sound", "OnSliderSoundChange");
			menu.QualitySlider = Slider(menu.Options, "Quality", "OnSliderQualityChange");
			menu.QualityText = TestWorld.Child(menu.Options.gameObject, "QualityText").AddComponent<UILabelValbezo>();
			menu.HudText = TestWorld.Child(menu.Options.gameObject, "HudText").AddComponent<UILabelValbezo>();
			Set(options, "_mainMenu", menu.Main);
			Set(options, "_optionsMenu", menu.Options);
			Set(options, "MusicSlide", menu.MusicSlider);
			Set(options, "SoundSlide", menu.SoundSlider);
			Set(options, "_QualitySlide", menu.QualitySlider);
			Set(options, "_QualityText", menu.QualityText);
			Set(options, "HUDOrientControlText", menu.HudText);
			Set(options, "_sliderContainerQuality", menu.QualitySlider.gameObject);
			Set(options, "_musicOffSprite", TestWorld.Child(menu.Options.gameObject, "MusicOff").AddComponent<UISprite>());
			Set(options, "_soundOffSprite", TestWorld.Child(menu.Options.gameObject, "SoundOff").AddComponent<UISprite>());
			Set(mainScreen, "_optionsMenu", menu.Options);
			Set(mainScreen, "_money", TestWorld.Child(main, "Money").AddComponent<UILabel>());
			Set(mainScreen, "_bestScore", TestWorld.Child(main, "BestScore").AddComponent<UILabel>());
			Set(mainScreen, "_shopButton", TestWorld.Child(main, "Shop"));
			Set(mainScreen, "_leaveButton", TestWorld.Child(main, "Leave"));
			main.SetActive(true);
			mainScreen.EnableMenu(true);
			return menu;
		}

		static UISlider Slider(UIPanel screen, string name, string function)
		{
			UISlider slider = TestWorld.Child(screen.gameObject, name).AddComponent<UISlider>();
			slider.eventReceiver = screen.gameObject;
			slider.functionName = function;
			return slider;
		}

		static void Frames(float seconds)
		{
			for (float t = 0f; t < seconds; t += FrameTime)
			{
				EngineLoop.Frame(FrameTime);
			}
		}

		// A new start: no objects, the language of the device, the save and the quality read again.
		static void Reset(SystemLanguage language)
		{
			EngineLoop.Reset();
			Application.systemLanguage = language;
			ResetLocalisation();
			ClearInstances(typeof(UserSettings), typeof(QualityConfigSystem));
		}

		// ---- Start's scene: the back key and the device's language ----

		[Fact]
		public void BackKeyLeavesProfileShopHelpAndCreditsForTheScreenBefore()
		{
			BootStart();
			Steps("click No", "click Profile", "wait 1");
			BackGoesTo("Profile", "MainMenu");
			Steps("click Profile", "wait 1", "click Stats", "wait 1");
			BackGoesTo("Profile", "MainMenu");
			Steps("click MainMenu OnShop", "wait 1", "click Gold", "wait 1");
			BackGoesTo("Shop", "MainMenu");
			Steps("click Options", "wait 1", "click Help", "wait 1");
			BackGoesTo("Help", "Options");
			Steps("click Credits", "wait 1");
			BackGoesTo("Credits", "Options");
			BackGoesTo("Options", "MainMenu");
			Steps("back", "wait 1");
			Assert.NotNull(GameObject.Find("Anchor/MainMenu"));
		}

		[Fact]
		public void MenuIsInTheLanguageOfTheLocaleAndInEnglishForOneWithoutTexts()
		{
			System.Globalization.CultureInfo culture = System.Globalization.CultureInfo.CurrentUICulture;
			try
			{
				System.Globalization.CultureInfo.CurrentUICulture = new System.Globalization.CultureInfo("fr-FR");
				BootStart();
				Assert.Equal("Lanceur de cailloux", GameObject.Find("TopBanner/Label_Grade").GetComponent<UILabel>().text);

				System.Globalization.CultureInfo.CurrentUICulture = new System.Globalization.CultureInfo("ja-JP");
				BootStart();
				Assert.Equal("Pebble Thrower", GameObject.Find("TopBanner/Label_Grade").GetComponent<UILabel>().text);
			}
			finally
			{
				System.Globalization.CultureInfo.CurrentUICulture = culture;
			}
		}

		// A first launch of the start program, to its main menu.
		static void BootStart()
		{
			UserSettingsSerialization.CleanSave();
			NewProcess();
			ResetLocalisation();
			Start.Scenes.Boot();
			Start.Program.RunFrames(1f);
		}

		static void Steps(params string[] commands)
		{
			foreach (string command in commands)
			{
				Start.Program.Execute(command);
			}
		}

		static void BackGoesTo(string screen, string before)
		{
			Assert.NotNull(GameObject.Find("Anchor/" + screen));
			Steps("back", "wait 1");
			Assert.Null(GameObject.Find("Anchor/" + screen));
			Assert.NotNull(GameObject.Find("Anchor/" + before));
		}
	}
}
