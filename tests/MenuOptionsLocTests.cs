/*
 * Drives the game's start scene and its localisation and logging statics through xUnit facts. Each
 * test first resets the engine world and language with Reset, or boots the start scene with Launch
 * or BootStart. It then taps buttons, sends messages or runs console steps, and asserts on labels,
 * stored settings, audio volumes and captured log text. xUnit builds a new instance for each test
 * and calls Dispose afterwards, so the device language read at construction is restored after
 * every test. Launch goes through ShopTests.StartGame, which answers the sign-in question before
 * the requested taps; BootStart clears the save and calls LevelBuilder.Launch directly.
 */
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
		/// <summary>
		/// Read when xUnit constructs the instance, before the test body changes
		/// Application.systemLanguage, so Dispose can put back the language the earlier tests saw.
		/// </summary>
		readonly SystemLanguage _language = Application.systemLanguage;

		// The tests after these find the language as it was.
		public void Dispose()
		{
			// Reset also rebuilds the engine world and clears the UserSettings and
			// QualityConfigSystem instances, so the next test rebuilds those singletons on first
			// use.
			Reset(_language);
		}

		// ---- localisation ----

		[Fact]
		public void LabelShowsItsKeyTextAndChangesWithTheDebugConsoleLanguageSwitch()
		{
			// The override is set in the callback that StartGame runs inside LevelBuilder.Launch,
			// so it is in place when the scene starts; the English device language makes the rank
			// label show its English text.
			Launch(SystemLanguage.English, () => BuildConfigVariables.Instance.SetOverrideVariable("com.valbezo.game.debug.displayConsole", "true"));
			UILabel label = GameObject.Find("TopBanner/Label_Grade").GetComponent<UILabel>();
			Assert.Equal("Pebble Thrower", label.text);

			((DebugConsoleUtils)UnityEngine.Object.FindObjectOfType(typeof(DebugConsoleUtils))).SwitchLang(new object[] { "fre" });
			// The label must now hold whatever text the loc manager returns for the rank key in
			// the new language, and differ from the English text, so the label refreshes on a
			// language switch instead of keeping its first text.
			Assert.Equal(ValbezoLocManager.GetLocalisation("RankName_Level1"), label.text);
			Assert.NotEqual("Pebble Thrower", label.text);
			Assert.Equal(ValbezoLocManager.AvailableLanguages.French, ValbezoLocManager.GetCurrentLanguage());
		}

		/// <summary>
		/// Collects every key attribute from the English text file, then asks each available
		/// language for each key, and fails if a lookup logs a missing-key or load error.
		/// </summary>
		[Fact]
		public void EveryOfferedLanguageHasATextForEveryEnglishKey()
		{
			Reset(SystemLanguage.English);
			List<string> keys = new List<string>();
			foreach (string line in File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "Resources", "Loc", "TextData_eng.xml")))
			{
				// Keys are found by text search, not XML parsing. For a line holding key="Intro",
				// start lands on the k, the +5 skips the five characters key=" and the substring
				// runs to the next quote, giving Intro; only the first key on a line is read.
				int start = line.IndexOf("key=\"", StringComparison.Ordinal);
				if (start >= 0)
				{
					start += 5;
					keys.Add(line.Substring(start, line.IndexOf('"', start) - start));
				}
			}
			// A moved file or changed format would yield few or no keys and let the language loop
			// pass with nothing checked; this count guards against that.
			Assert.True(keys.Count > 100);
			foreach (ValbezoLocManager.AvailableLanguages lang in Enum.GetValues(typeof(ValbezoLocManager.AvailableLanguages)))
			{
				// Captured returns the log text written while the action runs;
				// ForceCurrentLanguage switches the manager to lang before any lookups happen.
				string log = TestWorld.Captured(() =>
				{
					ValbezoLocManager.ForceCurrentLanguage(lang, true);
					foreach (string key in keys)
					{
						ValbezoLocManager.GetLocalisation(key);
					}
				}, true);
				// Any logged line with either phrase fails the language being checked.
				Assert.DoesNotContain("NOT FOUND", log);
				Assert.DoesNotContain("Could not", log);
			}
		}

		// ---- log categories ----

		[Fact]
		public void LogCategoriesFilterMessagesByTheLevelOfTheirTag()
		{
			// The bracketed tag at the start of each message picks its category. The asserts show
			// the following: warnings of the first two tags are dropped while the first tag's
			// error passes; the localisation tag lets warnings through but not plain logs; and an
			// unknown tag still lets warnings through.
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
			// Launch taps Options and then the Credits button on it. The credits panel then holds
			// twelve labels from the credits file, each later line placed lower (a smaller local
			// y) than the one before.
			Launch(SystemLanguage.English, null, "Options", "Options/Credits");
			GameObject screen = GameObject.Find("Credits");
			UIPanel scroll = GameObject.Find("Credits/CreditsText").GetComponent<UIPanel>();

			UILabel[] lines = scroll.GetComponentsInChildren<UILabel>();
			Assert.Equal(12, lines.Length);
			Assert.Equal("Valbezo", lines[0].text);
			Assert.Equal("Game design", lines[1].text);
			Assert.Equal("All rights reserved.", lines[11].text);
			Assert.True(lines[1].transform.localPosition.y < lines[0].transform.localPosition.y);

			// Sending onSwitchMiddle starts the scroll, and after one simulated second the panel's
			// local y must be higher than where it started.
			screen.SendMessage("onSwitchMiddle");
			float start = scroll.transform.localPosition.y;
			LevelBuilder.RunFrames(1f);
			Assert.True(scroll.transform.localPosition.y > start);
		}

		// ---- options ----

		[Fact]
		public void VolumesSetInTheOptionsAreSavedAndPlayAfterAReload()
		{
			Launch(SystemLanguage.English, null, "Options");
			// Setting sliderValue runs the sliders' change handlers, so the music source already
			// plays at 0.3 before anything is saved; volumes are compared to three decimal places.
			Slider("MusicSlider").sliderValue = 0.3f;
			Slider("SoundSlider").sliderValue = 0.2f;
			MusicManager music = (MusicManager)UnityEngine.Object.FindObjectOfType(typeof(MusicManager));
			Assert.Equal(0.3f, music.audio.volume, 3);
			// The back command closes Options. EngineLoop.Quit then ends the run, so the second
			// Launch can only get the volumes from the saved settings, not from live objects.
			Start.Program.Execute("back");
			LevelBuilder.RunFrames(1f);
			Assert.False(GameObject.Find("UI Root").transform.Find("Camera_HUD/Anchor/Options").gameObject.activeSelf);
			EngineLoop.Quit();

			// The game starts again from the save on disk.
			Launch(SystemLanguage.English, null);
			music = (MusicManager)UnityEngine.Object.FindObjectOfType(typeof(MusicManager));
			Assert.Equal(0.3f, music.audio.volume, 3);
			// The HUD camera's AudioSource follows the music volume too, while a sound played
			// through the audio manager takes the separate sound volume of 0.2.
			Assert.Equal(0.3f, GameObject.Find("Camera_HUD").GetComponent<AudioSource>().volume, 3);
			AudioSource sound = ((AudioManager)UnityEngine.Object.FindObjectOfType(typeof(AudioManager))).PlaySoundAtPos(new AudioClip(), Vector3.zero);
			Assert.Equal(0.2f, sound.volume, 3);
		}

		/// <summary>
		/// Checks transition timing. One frame after the tap, navigation reports it is switching;
		/// after 0.3 s Options is still right of centre; after another second the main menu is
		/// inactive and Options sits at the origin.
		/// </summary>
		[Fact]
		public void NavigationRoundTripWithTheCallersTransitionAndTheBackKey()
		{
			Launch(SystemLanguage.English, null);
			GameObject main = GameObject.Find("MainMenu");

			UICamera.Tap(GameObject.Find("MainMenu/Options"));
			EngineLoop.Frame(LevelBuilder.FrameSeconds);
			Assert.True(NavigationManager.IsSwitching);
			LevelBuilder.RunFrames(0.3f);
			GameObject options = GameObject.Find("Options");
			Assert.True(options.transform.localPosition.x > 0f, "comes in from the right");
			LevelBuilder.RunFrames(1f);
			Assert.False(main.activeSelf);
			Assert.Equal(Vector3.zero, options.transform.localPosition);

			// Escape acts as the back key: one second later Options is inactive and the main menu
			// is active again.
			Input.PressKey(KeyCode.Escape);
			LevelBuilder.RunFrames(1f);
			Assert.True(main.activeSelf);
			Assert.False(options.activeSelf);
		}

		[Fact]
		public void OptionsShowTheQualityLevelSaveTheHudSideAndWriteTheSupportMail()
		{
			// The quality name is stored before launch so Options opens on the normal config; the
			// plus handler moves to the next config, shows its label and writes its name to the
			// save.
			Launch(SystemLanguage.English, () => UserSettings.Instance.SetStoredValue(EEnvDict.Options, "QualitySettings", "NormalConfig"), "Options");
			GameObject options = GameObject.Find("Options");
			Assert.Equal("Normal", LevelBuilder.Text("Options/Quality/Label_Quality"));

			options.SendMessage("OnQualityPlusClick");
			Assert.Equal("Normal+", LevelBuilder.Text("Options/Quality/Label_Quality"));
			string saved;
			UserSettings.Instance.GetStoredValue(EEnvDict.Options, "QualitySettings", out saved);
			Assert.Equal("NormalPlusConfig", saved);

			// The side is read before and after the toggle, so the test works whichever side the
			// save started with; the label must then name the new side.
			string side;
			UserSettings.Instance.GetStoredValue(EEnvDict.Options, "ScreenControl", out side);
			options.SendMessage("onClickHudControl");
			string other;
			UserSettings.Instance.GetStoredValue(EEnvDict.Options, "ScreenControl", out other);
			Assert.NotEqual(side, other);
			Assert.Equal(other == "Left" ? "Cards on the left" : "Cards on the right", LevelBuilder.Text("Options/Label_HudControl"));

			// The support handler must open a mail link, read back through
			// Application.LastOpenedURL.
			options.SendMessage("OnSupportGARTAROClick");
			Assert.StartsWith("mailto:", Application.LastOpenedURL);
		}

		[Fact]
		public void ALockedModeShowsTheScoreThatUnlocksIt()
		{
			// A clean save with only the tutorial marked done reaches the mode screen with the
			// harder modes still locked, so their unlock labels are shown.
			Launch(SystemLanguage.English, () =>
			{
				UserSettingsSerialization.CleanSave();
				UserSettings.Instance.SetStoredValue(EEnvDict.Player, "TutorialEnded", true);
			}, "MainMenu/Play");
			Assert.Equal("Score 800 points to unlock", LevelBuilder.Text("GameMode/Normal/Availibility/Label_Unlock"));
			Assert.Equal("Score 1000 points to unlock", LevelBuilder.Text("GameMode/Hard/Availibility/Label_Unlock"));
		}

		[Fact]
		public void QualityLevelComesFromTheSavedSettingElseFromTheDataFileAndIsApplied()
		{
			// An empty stored quality name makes the game fall back to the data file's config,
			// here the low one. It must override the engine level 5 set beforehand and apply
			// engine level 1.
			Launch(SystemLanguage.English, () =>
			{
				UserSettings.Instance.SetStoredValue(EEnvDict.Options, "QualitySettings", string.Empty);
				QualitySettings.SetQualityLevel(5);
			});
			Assert.Equal(QualityConfig.LowConfig, QualityConfigSystem.Instance.CurrentConfig);
			Assert.Equal(1, QualitySettings.GetQualityLevel());

			// A stored config name wins over the data file: the high config applies engine quality
			// level 4.
			Launch(SystemLanguage.English, () => UserSettings.Instance.SetStoredValue(EEnvDict.Options, "QualitySettings", "HighConfig"));
			Assert.Equal(4, QualitySettings.GetQualityLevel());
		}

		// ---- helpers ----

		// A launch of Start's scene on the device's language (the save stays, the build config and save set first), past the
		// sign-in question, then the taps given.
		static void Launch(SystemLanguage language, Action before, params string[] taps)
		{
			// The device language is set and localisation reset before the scene is built, so the
			// first labels it creates use that language.
			Application.systemLanguage = language;
			ResetLocalisation();
			ShopTests.StartGame(before, taps);
		}

		static UISlider Slider(string name)
		{
			return GameObject.Find("Options/" + name).GetComponent<UISlider>();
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
			// Each step is a console command run by the start program. Stats and Gold are
			// sub-screens of Profile and Shop, yet one back from them returns straight to the main
			// menu, while Help and Credits return to Options.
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
			// A back on the main menu leaves the main menu in place.
			Steps("back", "wait 1");
			Assert.NotNull(GameObject.Find("Anchor/MainMenu"));
		}

		[Fact]
		public void MenuIsInTheLanguageOfTheLocaleAndInEnglishForOneWithoutTexts()
		{
			// The UI culture is saved here and restored in finally, because the game takes its
			// menu language from the current UI culture. French gives the French rank name, and
			// Japanese, which has no texts, falls back to English.
			System.Globalization.CultureInfo culture = System.Globalization.CultureInfo.CurrentUICulture;
			try
			{
				System.Globalization.CultureInfo.CurrentUICulture = new System.Globalization.CultureInfo("fr-FR");
				BootStart();
				Assert.Equal("Lanceur de cailloux", GameObject.Find("TopBanner/Label_Grade").GetComponent<UILabel>().text);

				System.Globalization.CultureInfo.CurrentUICulture = new System.Globalization.CultureInfo("ja-JP");
				BootStart();
				Assert.Equal("Pebble Thrower", GameObject.Find("TopBanner/Label_Grade").GetComponent<UILabel>().text);
				// A key that the texts lack shows itself; an empty one, nothing.
				Assert.Equal("No_Such_Key", ValbezoLocManager.GetLocalisation("No_Such_Key"));
				Assert.Equal(string.Empty, ValbezoLocManager.GetLocalisation(string.Empty));
			}
			finally
			{
				System.Globalization.CultureInfo.CurrentUICulture = culture;
			}
		}

		// A first launch of the start program, to its main menu.
		static void BootStart()
		{
			// CleanSave makes each boot a first launch, and ResetLocalisation runs as the
			// before-scene callback so the culture the caller just set is read again.
			UserSettingsSerialization.CleanSave();
			LevelBuilder.Launch(ResetLocalisation);
		}

		static void Steps(params string[] commands)
		{
			foreach (string command in commands)
			{
				Start.Program.Execute(command);
			}
		}

		/// <summary>
		/// Requires the screen under the HUD anchor, sends back and waits a second, then requires
		/// that screen gone and the named earlier screen present.
		/// </summary>
		static void BackGoesTo(string screen, string before)
		{
			Assert.NotNull(GameObject.Find("Anchor/" + screen));
			Steps("back", "wait 1");
			Assert.Null(GameObject.Find("Anchor/" + screen));
			Assert.NotNull(GameObject.Find("Anchor/" + before));
		}
	}
}
