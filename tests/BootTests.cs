using System;
using System.Globalization;
using UnityEngine;
using Valbezo;
using Valbezo.Game;
using Xunit;

namespace Valbezo.Tests
{
	/// <summary>The start: the age gate, the game's boot to its main menu, the quit that saves, the next launch (issue 9).</summary>
	public class BootTests : IDisposable
	{
		/// <summary>The world ends as the process would: nothing of it stays listening (for the tests that come next).</summary>
		public void Dispose()
		{
			EngineLoop.Reset();
			TestSetup.DropDeadListeners();
		}

		/// <summary>
		/// A launch as a new process makes it: the world and the game's plain singletons are gone
		/// (the save stays in PlayerPrefs), the first scene is built and runs for a second.
		/// </summary>
		static void Launch()
		{
			TestSetup.NewProcess();
			Start.Scenes.Boot();
			Start.Program.RunFrames(1.0f);
		}

		/// <summary>A launch on a device that has never run the game.</summary>
		static void FirstLaunch()
		{
			UserSettingsSerialization.CleanSave();
			Launch();
		}

		static string Text(string path)
		{
			return GameObject.Find(path).GetComponent<UILabel>().text;
		}

		static bool Stored(EEnvDict env, string key)
		{
			bool value;
			Assert.True(UserSettings.Instance.GetStoredValue(env, key, out value), key);
			return value;
		}

		[Fact]
		public void FirstLaunchReachesTheMenuAndQuitSavesWhatTheNextLaunchShows()
		{
			FirstLaunch();
			Assert.True(CavemenSingleton.MenuFlow.InMenu);
			Assert.True(CavemenSingleton.MainMenuCavemenScreen.gameObject.activeInHierarchy);
			string level;
			UserSettings.Instance.GetStoredValue(EEnvDict.Player, "SelectedLevel", out level);
			Assert.Equal("Tutorial", level);
			Assert.True(Stored(EEnvDict.E_PROTECTED, "CavemanAlreadyLaunched"));
			Assert.Equal(ValbezoLocManager.GetLocalisation("GoogleGameServices_PopupTitle"), Text("PopupConfirm(Clone)/Title"));
			Assert.NotEqual("GoogleGameServices_PopupTitle", Text("PopupConfirm(Clone)/Title"));

			UICamera.Tap(GameObject.Find("PopupConfirm(Clone)/No"));
			Start.Program.RunFrames(0.1f);
			Assert.False(NotificationsManager.DisplayingPopup);
			Shop.Instance.GetGameItem(Shop.Instance.MoneyName).Give(30);
			UserSettings.Instance.SetStoredValue(EEnvDict.PUBLIC, "E_DIFFICULTY_EASYHighScore", 420);
			UserSettings.Instance.SetStoredValue(EEnvDict.Player, "LevelToSelect", "Hard");
			Assert.False(Start.Program.Execute("click Leave"));
			EngineLoop.Quit();

			Launch();
			Assert.True(CavemenSingleton.MainMenuCavemenScreen.gameObject.activeInHierarchy);
			Assert.Null(GameObject.Find("PopupConfirm(Clone)"));
			Assert.Equal("420", Text("MainMenu/Label_BestScore"));
			Assert.Equal("30", Text("MainMenu/Label_Money"));
			Assert.Equal("30", Text("TopBanner/Label_MoneyTop"));
			UserSettings.Instance.GetStoredValue(EEnvDict.Player, "LevelToSelect", out level);
			Assert.Equal("Hard", level);
		}

		[Fact]
		public void NextDayAfterTheTutorialTheMenuGivesTheDailyGift()
		{
			FirstLaunch();
			UICamera.Tap(GameObject.Find("PopupConfirm(Clone)/No"));
			UserSettings.Instance.SetStoredValue(EEnvDict.Player, "TutorialEnded", true);
			UserSettings.Instance.SetStoredValue(EEnvDict.Global, "LastDate", DateTime.Now.AddDays(-1).ToBinary().ToString());
			EngineLoop.Quit();

			TestSetup.NewProcess();
			Start.Scenes.Boot();
			EngineLoop.LevelLoaded += FillGiftTable;
			try
			{
				Start.Program.RunFrames(1.0f);
			}
			finally
			{
				EngineLoop.LevelLoaded -= FillGiftTable;
			}
			Assert.Null(GameObject.Find("PopupConfirm(Clone)"));
			Assert.NotNull(GameObject.Find("DailyGiftPopup(Clone)"));
			Assert.Equal(1, DailyGiftManager.Instance.CurrentDay);
			Assert.Equal("10", Text("TopBanner/Label_MoneyTop"));
			Assert.EndsWith(" 10", Text("DailyGiftPopup(Clone)/Label_GiftCoins"));
		}

		/// <summary>What the scene's gift table holds (a data asset, not shipped): a heap of stone coins each day.</summary>
		static void FillGiftTable(string scene)
		{
			LootItemGen[] gifts = new LootItemGen[5];
			for (int day = 0; day < gifts.Length; day++)
			{
				gifts[day] = TestWorld.Gen<StoneCoinsTokenGen>("stoneCoin", "00000000-0000-4000-8000-000000000302");
			}
			foreach (DailyGiftCavemenPopup popup in Resources.FindObjectsOfTypeAll(typeof(DailyGiftCavemenPopup)))
				Start.Kit.Set(popup, "_gifts", gifts);
		}

		[Fact]
		public void AgeGateHoldsAUsPlayerUntilTheAnswerAndAsksOnlyOnce()
		{
			CultureInfo culture = CultureInfo.CurrentCulture;
			CultureInfo.CurrentCulture = new CultureInfo("en-US");
			try
			{
				FirstLaunch();
				Assert.Null(GameObject.Find("MainMenu"));
				Assert.NotNull(GameObject.Find("COPPAPanel/OlderThan13"));

				UICamera.Tap(GameObject.Find("COPPAPanel/YoungerThan13"));
				Start.Program.RunFrames(1.0f);
				Assert.True(CavemenSingleton.MenuFlow.InMenu);
				Assert.False(Stored(EEnvDict.Player, "IsCOPPAAgeCriteriaMet"));
				Assert.False(TermsCOPPA.Instance.IsAgeCriteriaMet());
				EngineLoop.Quit();

				Launch();
				Assert.True(CavemenSingleton.MenuFlow.InMenu);
				Assert.False(TermsCOPPA.Instance.IsAgeCriteriaMet());
			}
			finally
			{
				CultureInfo.CurrentCulture = culture;
			}
		}

		[Fact]
		public void AssetBundleBuildWaitsInTheLoaderForTheGameThenOpensTheMenu()
		{
			UserSettingsSerialization.CleanSave();
			TestSetup.NewProcess();
			BuildConfigVariables.Instance.SetOverrideVariable("valbezo.authoring.asset.bundle.not.used", "false");
			// While the loader waits, the game's menu flow looks for the menu screen that the next scene holds.
			TestSetup.ExceptionExpected = true;
			try
			{
				Start.Scenes.Boot();
				EngineLoop.Frame(Start.Program.FrameSeconds);
				Assert.Equal("Loader", Application.loadedLevelName);
				Assert.True(ValbezoGame.IsInitialized);
				Start.Program.RunFrames(1.0f);
				Assert.Equal("MainMenu", Application.loadedLevelName);
				Assert.True(CavemenSingleton.MenuFlow.InMenu);
			}
			finally
			{
				BuildConfigVariables.Instance.SetOverrideVariable("valbezo.authoring.asset.bundle.not.used", "true");
			}
		}
	}
}
