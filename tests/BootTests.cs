/*
 * Drives the whole game from outside: it launches with LevelBuilder.Launch, acts through taps,
 * stored values and RunFrames, and restarts with EngineLoop.Quit followed by another Launch. What
 * must outlive a restart travels only through UserSettings stored values, so each test checks the
 * menu after a relaunch against values it wrote before quitting. NextDay rewinds the stored
 * LastDate by one day before restarting, so the launch sees the last visit as a day old. Each test
 * starts from a cleaned save, and Dispose resets the loop so the next test begins with no world
 * left running.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using Valbezo;
using Valbezo.Game;
using Xunit;

namespace Valbezo.Tests
{
	/// <summary>The start: the age gate, the game's boot to its main menu, the quit that saves, the next launch, the daily gift.</summary>
	public class BootTests : IDisposable
	{
		/// <summary>The world ends as the process would: nothing of it stays listening (for the tests that come next).</summary>
		public void Dispose()
		{
			// xUnit makes a new instance for each test and disposes it afterwards, so this runs
			// after every test, even a failing one.
			EngineLoop.Reset();
			TestSetup.DropDeadListeners();
		}

		/// <summary>A launch on a device that has never run the game.</summary>
		static void FirstLaunch()
		{
			// The save is emptied before launching, so the game finds nothing stored from an
			// earlier test.
			UserSettingsSerialization.CleanSave();
			LevelBuilder.Launch();
		}

		/// <summary>The player's cards: each power's effect and projectile, each passive's effect.</summary>
		static List<string> Collection()
		{
			PlayerCardManager cards = CavemenSingleton.PlayerCardManager;
			// Cards are turned into sorted strings such as effect plus projectile. After a
			// relaunch the collection is loaded as new objects, so two collections can only be
			// compared by what the cards are, not by reference or order.
			return cards.GetPowerCards().Select(c => c.EffectType + " " + c.ProjectileType).Concat(cards.GetPassiveCards().Select(c => c.PassiveEffect.ToString())).OrderBy(c => c).ToList();
		}

		static bool Stored(EEnvDict env, string key)
		{
			bool value;
			// The assertion, labelled with the key, fails when the key is absent, rather than
			// letting the test read a default false.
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
			// Start's starter cards: three powers, one passive.
			Assert.Equal(3, CavemenSingleton.PlayerCardManager.GetPowerCards().Count);
			Assert.Single(CavemenSingleton.PlayerCardManager.GetPassiveCards());
			List<string> starter = Collection();
			// The title must match the localized text. The next check also makes sure the lookup
			// did not just hand back the key itself, which would pass this one too.
			Assert.Equal(ValbezoLocManager.GetLocalisation("GoogleGameServices_PopupTitle"), LevelBuilder.Text("PopupConfirm(Clone)/Title"));
			Assert.NotEqual("GoogleGameServices_PopupTitle", LevelBuilder.Text("PopupConfirm(Clone)/Title"));

			UICamera.Tap(GameObject.Find("PopupConfirm(Clone)/No"));
			// A tenth of a second of frames lets the popup close before DisplayingPopup is read.
			Start.Program.RunFrames(0.1f);
			Assert.False(NotificationsManager.DisplayingPopup);
			// Money, a best score and a level choice are changed before quitting; each is expected
			// again, shown or stored, after the relaunch.
			Shop.Instance.GetGameItem(Shop.Instance.MoneyName).Give(30);
			UserSettings.Instance.SetStoredValue(EEnvDict.PUBLIC, "E_DIFFICULTY_EASYHighScore", 420);
			UserSettings.Instance.SetStoredValue(EEnvDict.Player, "LevelToSelect", "Hard");
			Assert.False(Start.Program.Execute("click Leave"));
			// Nothing calls Save here: these values reach the next launch only if quitting writes
			// them.
			EngineLoop.Quit();

			LevelBuilder.Launch();
			Assert.True(CavemenSingleton.MainMenuCavemenScreen.gameObject.activeInHierarchy);
			// The starter cards come from the save, and no more are given.
			Assert.Equal(starter, Collection());
			// The services popup, once answered with No, is not shown again.
			Assert.Null(GameObject.Find("PopupConfirm(Clone)"));
			// The menu's best score label shows the value stored under the easy difficulty's
			// high-score key.
			Assert.Equal("420", LevelBuilder.Text("MainMenu/Label_BestScore"));
			Assert.Equal("30", LevelBuilder.Text("MainMenu/Label_Money"));
			Assert.Equal("30", LevelBuilder.Text("TopBanner/Label_MoneyTop"));
			UserSettings.Instance.GetStoredValue(EEnvDict.Player, "LevelToSelect", out level);
			Assert.Equal("Hard", level);
		}

		[Fact]
		public void NextDayAfterTheTutorialTheMenuGivesTheDailyGiftAndOnTheSecondDayALotteryOfACardForOneGame()
		{
			FirstLaunch();
			UICamera.Tap(GameObject.Find("PopupConfirm(Clone)/No"));
			// No gift before the tutorial has ended; the visit of the day when it ends is counted: the gift comes the next day.
			NextDay();
			Assert.Null(GameObject.Find("DailyGiftPopup(Clone)"));
			// The tutorial is marked ended, and the relaunch that follows is still the same day,
			// so no gift may appear yet.
			UserSettings.Instance.SetStoredValue(EEnvDict.Player, "TutorialEnded", true);
			EngineLoop.Quit();
			LevelBuilder.Launch();
			Assert.Null(GameObject.Find("DailyGiftPopup(Clone)"));
			NextDay();
			Assert.Null(GameObject.Find("PopupConfirm(Clone)"));
			// Day one's gift is 10 coins, so the banner goes from 0 to 10.
			Assert.Equal(1, DailyGiftManager.Instance.CurrentDay);
			Assert.Equal("10", LevelBuilder.Text("TopBanner/Label_MoneyTop"));
			Assert.EndsWith(" 10", LevelBuilder.Text("DailyGiftPopup(Clone)/Label_GiftCoins"));
			Assert.True(GameObject.Find("DailyGiftPopup(Clone)/Sprite_CheckDay1").GetComponent<UISprite>().enabled);
			Assert.Null(GameObject.Find("DailyGiftPopup(Clone)/CardGift"));
			LevelBuilder.Tap("DailyGiftPopup(Clone)/Ok");
			Assert.Null(GameObject.Find("DailyGiftPopup(Clone)"));
			EngineLoop.Quit();
			LevelBuilder.Launch(); // the same day: no other gift
			Assert.Null(GameObject.Find("DailyGiftPopup(Clone)"));

			NextDay();
			// Day two adds 20 coins: 10 from day one plus 20 gives the 30 shown.
			Assert.Equal("30", LevelBuilder.Text("TopBanner/Label_MoneyTop"));
			Assert.True(GameObject.Find("DailyGiftPopup(Clone)/Sprite_CheckDay2").GetComponent<UISprite>().enabled);
			Assert.False(GameObject.Find("DailyGiftPopup(Clone)/Sprite_CheckDay1").GetComponent<UISprite>().enabled);
			Assert.NotNull(GameObject.Find("DailyGiftPopup(Clone)/CardGift"));
			LevelBuilder.Tap("DailyGiftPopup(Clone)/Ok");
			// On day two, closing the gift popup opens a lottery whose title key is for a card
			// only. No Receive area exists until the offer is accepted.
			Assert.Equal("Lottery_Title_OnlyCard", GameObject.Find("LotteryPopup(Clone)/Title").GetComponent<UILabelValbezo>().KeyLoc);
			Assert.Null(GameObject.Find("LotteryPopup(Clone)/Receive"));
			// The card count is taken before accepting, so exactly one new card can be checked
			// afterwards.
			int cards = CavemenSingleton.PlayerCardManager.GetPowerCards().Count + CavemenSingleton.PlayerCardManager.GetPassiveCards().Count;

			LevelBuilder.Tap("LotteryPopup(Clone)/Accept");
			Assert.NotNull(GameObject.Find("LotteryPopup(Clone)/Receive"));
			// The expected view depends on the collection. A unique-use power card present after
			// the draw means the prize was a power card; otherwise a passive card view is looked
			// for.
			Assert.NotNull(GameObject.Find("LotteryPopup(Clone)/Receive/" + (CavemenSingleton.PlayerCardManager.GetPowerCards().Any(c => c.UniqueUse) ? "PowerCard(Clone)" : "PassiveCard(Clone)") + "/AddDeck"));
			Assert.Equal(cards + 1, CavemenSingleton.PlayerCardManager.GetPowerCards().Count + CavemenSingleton.PlayerCardManager.GetPassiveCards().Count);
			// After accepting, the Accept button's collider is off, so it cannot be taken a second
			// time. The money stays at 30, since the lottery takes no coins.
			Assert.False(GameObject.Find("LotteryPopup(Clone)/Accept").GetComponent<Collider>().enabled);
			Assert.Equal("30", LevelBuilder.Text("TopBanner/Label_MoneyTop"));
		}

		/// <summary>The next launch comes a day after the last visit.</summary>
		static void NextDay()
		{
			string lastDate;
			Assert.True(UserSettings.Instance.GetStoredValue(EEnvDict.Global, "LastDate", out lastDate));
			// LastDate is kept as the string of DateTime.ToBinary. It is parsed, moved back one
			// day and written again, and the new value must survive the Quit for the next Launch
			// to see a one-day gap.
			UserSettings.Instance.SetStoredValue(EEnvDict.Global, "LastDate", DateTime.FromBinary(long.Parse(lastDate)).AddDays(-1).ToBinary().ToString());
			EngineLoop.Quit();
			LevelBuilder.Launch();
		}

		[Fact]
		public void AgeGateHoldsAUsPlayerUntilTheAnswerAndAsksOnlyOnce()
		{
			CultureInfo culture = CultureInfo.CurrentCulture;
			// With en-US as the current culture, the launch shows the age panel instead of the
			// main menu. The old culture is restored in finally, so later tests keep theirs even
			// when this one fails.
			CultureInfo.CurrentCulture = new CultureInfo("en-US");
			try
			{
				FirstLaunch();
				Assert.Null(GameObject.Find("MainMenu"));
				Assert.NotNull(GameObject.Find("COPPAPanel/OlderThan13"));

				UICamera.Tap(GameObject.Find("COPPAPanel/YoungerThan13"));
				// A second of frames lets the panel close and the menu flow start before InMenu is
				// read.
				Start.Program.RunFrames(1.0f);
				Assert.True(CavemenSingleton.MenuFlow.InMenu);
				// The answer is stored as false and read back through TermsCOPPA.
				Assert.False(Stored(EEnvDict.Player, "IsCOPPAAgeCriteriaMet"));
				Assert.False(TermsCOPPA.Instance.IsAgeCriteriaMet());
				EngineLoop.Quit();

				// The relaunch goes straight to the menu: the stored answer means the panel is not
				// shown again.
				LevelBuilder.Launch();
				Assert.True(CavemenSingleton.MenuFlow.InMenu);
				Assert.False(TermsCOPPA.Instance.IsAgeCriteriaMet());
			}
			finally
			{
				CultureInfo.CurrentCulture = culture;
			}
		}
	}
}
