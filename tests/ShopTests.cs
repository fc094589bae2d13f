/*
 * Tests the shop through both its Shop singleton and the start scene's price entries. Fresh clears
 * the player and deletes the two downloaded catalogue files, so Shop.Instance loads the bundled
 * catalogue. StartGame launches the scene, answers the sign-in question with No, then performs
 * each named tap with one second of frames after it. Offer finds a shown price entry by shop entry
 * name and exposes its buy button and price labels. Persistence is checked by quitting the engine
 * and reading a new UserSettings or relaunching. The daily update tests point the distant base URL
 * at a TestWorld.LocalServer and inspect the requests it received.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using UnityEngine;
using Valbezo.Game;
using Xunit;

namespace Valbezo.Tests
{
	/// <summary>The shop: catalogue, buying with coins, in-app purchases, promos, the daily catalogue update.</summary>
	public class ShopTests
	{
		// ---------------------------------------------------------------- helpers

		/// <summary>A new player: empty world, no save, no downloaded catalogue, every shop singleton rebuilt on next use.</summary>
		static void Fresh()
		{
			// File.Delete does not throw for a missing file, so Fresh works whether or not a
			// catalogue was ever downloaded.
			TestSetup.NewPlayer();
			File.Delete(Path.Combine(Application.persistentDataPath, "Shopversion"));
			File.Delete(Path.Combine(Application.persistentDataPath, "Shopdownloaded.xml"));
		}

		/// <summary>The price entry of that offer on the screens shown (Start's scene), its price labels and buy button.</summary>
		internal sealed class Offer
		{
			public readonly SerializedPriceEntry entry;

			public Offer(string shopEntryName)
			{
				// Entries that are also ShopItemCavemenScreen are skipped, so First lands on the
				// offer's own tile. First throws if no shown entry has that name.
				entry = UnityEngine.Object.FindObjectsOfType(typeof(SerializedPriceEntry)).Cast<SerializedPriceEntry>()
					.First(e => !(e is ShopItemCavemenScreen) && e.ShopEntryName == shopEntryName);
			}

			/// <summary>
			/// Each path is looked up on every access, so these follow the entry's current children
			/// after a ReInit.
			/// </summary>
			public GameObject buyButton { get { return entry.transform.Find("Button_Buy").gameObject; } }
			public GameObject normalContainer { get { return entry.transform.Find("NormalPrice").gameObject; } }
			public GameObject promoContainer { get { return entry.transform.Find("PromoPrice").gameObject; } }

			public string Price(string label)
			{
				return entry.transform.Find(label).GetComponent<UILabel>().text;
			}

			public void Tap()
			{
				UICamera.Tap(buyButton);
			}
		}

		static int Owned(string item)
		{
			return Shop.Instance.GetGameItem(item).OwnedCount;
		}

		/// <summary>
		/// The money is an ordinary game item named by MoneyName, so it is read and given through
		/// the same OwnedCount and Give as any item.
		/// </summary>
		static int Coins
		{
			get { return Owned(Shop.Instance.MoneyName); }
		}

		static void GiveCoins(int count)
		{
			Shop.Instance.GetGameItem(Shop.Instance.MoneyName).Give(count);
		}

		/// <summary>A launch of Start's scene past the sign-in question, then the taps given (a button, or an object and the handler it sends).</summary>
		internal static void StartGame(params string[] taps)
		{
			StartGame(null, taps);
		}

		/// <summary>The same, with the build config set before the scene is built.</summary>
		internal static void StartGame(Action buildConfig, params string[] taps)
		{
			// The callback runs inside LevelBuilder.Launch before the scene is built: the
			// catalogue is rebuilt first, then the caller's config changes apply.
			LevelBuilder.Launch(() =>
			{
				_ = Shop.Instance; // the catalogue read again (an older shop's language refresh reads it)
				if (buildConfig != null)
					buildConfig();
			});
			// Execute must accept every tap, and a second of frames after each lets transitions
			// and popups finish before the next one.
			foreach (string tap in new[] { "PopupConfirm(Clone)/No" }.Concat(taps))
			{
				Assert.True(Start.Program.Execute("click " + tap));
				Start.Program.RunFrames(1f);
			}
		}

		static int Cards()
		{
			// Packs can give either kind of card, so both lists are counted.
			return CavemenSingleton.PlayerCardManager.GetPowerCards().Count + CavemenSingleton.PlayerCardManager.GetPassiveCards().Count;
		}

		static string Day(DateTime date)
		{
			// Promo dates are day/month/year, formatted with the invariant culture so the string
			// is the same on any machine locale.
			return date.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture);
		}

		// ---------------------------------------------------------------- one test a job

		[Fact]
		public void CatalogueIsReadFromItsDataFileWithEveryNameTheGameUses()
		{
			Fresh();
			Shop shop = Shop.Instance;

			Assert.Equal("Coins", shop.MoneyName);
			string[] items = { "Continue", "LotteryBox", "ConsumableCard", "CommonPack", "RarePack", "VeryRarePack", "CoinMultiplierItem1", "NoAdvertisementItem" };
			// Token items come in six levels each, so both names are built for 1 to 6.
			foreach (string name in items.Concat(Enumerable.Range(1, 6).SelectMany(i => new[] { "FoodTokenLevel" + i, "LongerPowersTokenLevel" + i })))
			{
				Assert.NotNull(shop.GetGameItem(name));
			}
			Assert.True(shop.GetGameItem("Continue").Consumable);
			Assert.False(shop.GetGameItem("NoAdvertisementItem").Consumable);

			Assert.Equal("100", shop.GetShopItem("Continue").DisplayedPrice);
			Assert.NotNull(shop.GetShopInApp("NoAdvertisement"));
			Assert.NotNull(shop.GetShopInApp("CoinDoubler"));
			Assert.NotNull(shop.GetShopInApp("CoinsPack2"));
			Assert.Equal("500", shop.GetShopInApp("CoinsPack2").GetTagValue("FreeMoney"));
			// the money and the real-money-only items are not sold for coins
			Assert.Null(shop.GetShopEntry("Coins"));
			Assert.Null(shop.GetShopEntry("NoAdvertisementItem"));

			// Entries tagged AppearInConsums are sorted by the integer value of their tag before
			// the names are compared.
			Assert.Equal(new[] { "Continue", "LotteryBox", "ConsumableCard" },
				shop.GetShopEntriesWithTag("AppearInConsums").OrderBy(e => int.Parse(e.GetTagValue("AppearInConsums"))).Select(e => e.Name));
			Assert.Equal(3, shop.GetShopEntriesWithTag("AppearInGoldMenu").Count(e => e.IsShopInApp));
			Assert.IsType<PercentagePricePromo>(shop.GetShopItem("RarePack").PricePromo);
		}

		[Fact]
		public void BuyingWithCoinsTakesThePriceGivesTheItemAndTheGameSavesIt()
		{
			Fresh();
			StartGame("MainMenu OnShop", "Consums");
			GiveCoins(100);

			// Continue costs 100, so one buy from 100 coins leaves 0. With Quantity 3, each tap
			// costs 300 and gives three: 1 + 3 + 3 = 7 owned, and 700 - 600 = 100 coins left.
			new Offer("Continue").Tap(); // exactly the coins owned

			Assert.Equal(0, Coins);
			Assert.Equal(1, Owned("Continue"));
			GiveCoins(700);
			Offer continues = new Offer("Continue");
			continues.entry.Quantity = 3; // several at once
			Assert.Equal("300", continues.Price("NormalPrice/Label_NormalPrice"));
			continues.Tap();
			continues.Tap();
			Assert.Equal(7, Owned("Continue"));
			Assert.Equal(100, Coins);

			// After Quit, a new UserSettings must find both counts stored, so the game wrote them
			// out during the run.
			EngineLoop.Quit();
			UserSettings reloaded = new UserSettings();
			int saved;
			Assert.True(reloaded.GetStoredValue(EEnvDict.Shop, "Continue", out saved));
			Assert.Equal(7, saved);
			Assert.True(reloaded.GetStoredValue(EEnvDict.Shop, "Coins", out saved));
			Assert.Equal(100, saved);
		}

		[Fact]
		public void APackBoughtShowsItsCardsWhichGoIntoTheCollectionAndTheSave()
		{
			Fresh();
			StartGame("MainMenu OnShop", "PackBoosts");
			GiveCoins(500);
			int cards = Cards();

			// A common pack puts three cards in the collection and shows them on the pack popup. A
			// relaunch must still find the three cards and no coins.
			new Offer("CommonPack").Tap();
			LevelBuilder.RunFrames(3 * LevelBuilder.FrameSeconds);

			GameObject popup = GameObject.Find("BoostsPackPopup(Clone)");
			Assert.Equal("Menu_Gained_Card_Pack_Bought_CommonPack", popup.transform.Find("Title").GetComponent<UILabelValbezo>().KeyLoc);
			Assert.Equal(3, popup.GetComponentsInChildren<HUDPowerCardBoostPack>().Length + popup.GetComponentsInChildren<HUDPassiveCardBoostPack>().Length);
			Assert.Equal(cards + 3, Cards());
			EngineLoop.Quit();
			StartGame();
			Assert.Equal(cards + 3, Cards());
			Assert.Equal(0, Coins);
		}

		[Fact]
		public void ALotteryBoxBoughtOpensTheLotteryWhoseDrawIsGivenAndShown()
		{
			Fresh();
			StartGame("MainMenu OnShop", "Consums");
			GiveCoins(200);
			int cards = Cards();

			// The box is opened at once, so none stays owned. The 200 coins given pay its price
			// exactly, so the money afterwards is only what the draw gave.
			new Offer("LotteryBox").Tap();
			LevelBuilder.RunFrames(3 * LevelBuilder.FrameSeconds);
			Assert.Equal(0, Owned("LotteryBox")); // opened at once
			Assert.True(Start.Program.Execute("click LotteryPopup(Clone)/Accept"));

			Transform won = GameObject.Find("LotteryPopup(Clone)/Receive").transform.GetChild(0);
			// Under Receive, a coin prefab as the first child means coins were won and read from
			// its label, with no card added. Any other child means one card was added.
			int coins = won.name == "Coins(Clone)" ? int.Parse(won.Find("Label_Coins").GetComponent<UILabel>().text) : 0;
			Assert.Equal(coins, Coins);
			Assert.Equal(coins > 0 ? cards : cards + 1, Cards());
			EngineLoop.Quit();
			StartGame();
			Assert.Equal(coins, Coins);
			Assert.Equal(coins > 0 ? cards : cards + 1, Cards());
		}

		[Fact]
		public void InAppIsAnsweredUnpaidByTheStoreSoNothingIsGivenAndTheShopIsFreeAgain()
		{
			Fresh();
			StartGame("TopBanner/Cash");
			List<PrivateShopInternalFacade.EPurchaseResult> results = new List<PrivateShopInternalFacade.EPurchaseResult>();
			int busy = 0;
			// The two handlers record the shop's result and busy popup events.
			Action<PrivateShopInternalFacade.EPurchaseResult> onResult = r => results.Add(r);
			Action onBusy = () => busy++;
			SerializedPriceEntry.needShopResultPopup += onResult;
			SerializedPriceEntry.needShopBusyPopup += onBusy;
			try
			{
				Offer pack1 = new Offer("CoinsPack1");
				Offer pack2 = new Offer("CoinsPack2");

				// While the first purchase waits for the store, Buying stays true, and a second
				// tap raises the busy event instead of starting another purchase.
				pack1.Tap();
				Assert.True(PrivateShopInternalFacade.Instance.Buying);
				pack2.Tap(); // a second purchase while the store has not answered
				Assert.Equal(1, busy);

				LevelBuilder.RunFrames(150 * LevelBuilder.FrameSeconds); // the busy message goes first

				// After 150 frames the store's unpaid answer arrives as a single CANCEL; Buying
				// clears and the cancel text is on screen.
				Assert.Equal(new[] { PrivateShopInternalFacade.EPurchaseResult.CANCEL }, results);
				Assert.False(PrivateShopInternalFacade.Instance.Buying);
				Assert.Contains(ValbezoLocManager.GetLocalisation("Menu_InAppPopup_Cancel"), UnityEngine.Object.FindObjectsOfType(typeof(UILabel)).Select(l => ((UILabel)l).text));
			}
			finally
			{
				SerializedPriceEntry.needShopResultPopup -= onResult;
				SerializedPriceEntry.needShopBusyPopup -= onBusy;
			}
		}

		[Fact]
		public void PaidNoAdvertisementPurchaseTurnsTheAdsOff()
		{
			Fresh();
			StartGame("Offers");
			Offer noAds = new Offer("NoAdvertisement");
			Assert.True(Ads.IsEnable);

			noAds.Tap();
			// the store's paid reply, as its Java side sends it to the game's receiver (the stand-in's own answer is unpaid)
			GameObject.Find("ShopManager").SendMessage("OnPurchaseCompleted", "NoAdvertisement/" + (int)PrivateShopInternalFacade.EPurchaseResult.SUCCESS);
			// A few frames let the shop give the item and refresh the tile before the asserts.
			LevelBuilder.RunFrames(3 * LevelBuilder.FrameSeconds);

			Assert.True(Shop.Instance.GetGameItem("NoAdvertisementItem").IsOwned);
			Assert.False(Ads.IsEnable);
			Assert.False(noAds.buyButton.activeSelf); // owned, and its ads dependency no longer holds
			Assert.False(PrivateShopInternalFacade.Instance.Buying);
		}

		[Fact]
		public void TimedPromoChangesThePriceOnlyInsideItsDates()
		{
			Fresh();
			StartGame("MainMenu OnShop", "Consums");
			GiveCoins(1000);
			Offer lottery = new Offer("LotteryBox");
			DateTime today = DateTime.Now.Date;

			// The promo is 50% from yesterday to tomorrow, so today is inside it. ReInit shows the
			// promo container, 200 becomes 100, and a tap takes 100 from 1000.
			lottery.entry.ShopEntry.PricePromo = (PricePromo)PromoFactory.CreatePromo("50%", Day(today.AddDays(-1)) + ":" + Day(today.AddDays(1)), "LotteryBox");
			lottery.entry.ReInit();
			Assert.False(lottery.normalContainer.activeSelf);
			Assert.True(lottery.promoContainer.activeSelf);
			Assert.Equal("100", lottery.Price("PromoPrice/Label_Promo_NewPrice"));
			Assert.Equal("200", lottery.Price("PromoPrice/Label_Promo_OldPrice"));
			lottery.Tap();
			Assert.Equal(900, Coins);

			// A range that ended yesterday is over: the normal price of 200 applies again, leaving
			// 700.
			lottery.entry.ShopEntry.PricePromo = (PricePromo)PromoFactory.CreatePromo("50%", Day(today.AddDays(-3)) + ":" + Day(today.AddDays(-1)), "LotteryBox");
			lottery.entry.ReInit();
			Assert.True(lottery.normalContainer.activeSelf);
			Assert.False(lottery.promoContainer.activeSelf);
			Assert.Equal("200", lottery.Price("NormalPrice/Label_NormalPrice"));
			lottery.Tap();
			Assert.Equal(700, Coins);

			// the catalogue's own promo: boost packs at 80% on Sundays, by the device clock
			bool sunday = DateTime.Now.DayOfWeek == DayOfWeek.Sunday;
			// 80% of the pack's normal 500 is 400.
			Assert.Equal(sunday ? "400" : "500", Shop.Instance.GetShopItem("CommonPack").DisplayedPrice);
		}

		[Fact]
		public void DailyUpdateWithNoNewerVersionKeepsTheBundledCatalogue()
		{
			Fresh();
			// No distant catalogue: use the bundled one.
			using (TestWorld.LocalServer server = new TestWorld.LocalServer(System.Text.Encoding.UTF8.GetBytes("-1"), HttpStatusCode.OK))
			{
				List<string> requested = server.Requests;
				BuildConfigVariables.Instance["valbezo.shop.distant.base.url"] = server.BaseUrl + "distantshop/";
				Shop shop = Shop.Instance;
				string versionFile = Path.Combine(Application.persistentDataPath, "Shopversion");
				LevelBuilder.RunUntil(() =>
				{
					Thread.Sleep(10);
					return File.Exists(versionFile);
				}, 16f);
				LevelBuilder.RunFrames(2 * LevelBuilder.FrameSeconds);
				// A second Instance access the same day must return the same shop and send no
				// further request.
				Assert.Same(shop, Shop.Instance); // a later access the same day asks nothing more
				LevelBuilder.RunFrames(2 * LevelBuilder.FrameSeconds);
				server.Stop();

				Assert.Equal("-1", File.ReadAllText(versionFile));
				// Requests is locked because the server records requests on its own thread. Only
				// the version file is fetched, its text is stored, and the bundled price stays.
				lock (requested) { Assert.Equal(new[] { "/distantshop/Shopversion" }, requested); }
				Assert.Equal("100", Shop.Instance.GetShopItem("Continue").DisplayedPrice);
			}
		}

		[Fact]
		public void ANewerCatalogueNotFoundLeavesItsVersionUnrecorded()
		{
			Fresh();
			// A newer version is published, but its catalogue is not found.
			using (TestWorld.LocalServer server = new TestWorld.LocalServer(System.Text.Encoding.UTF8.GetBytes("5"), HttpStatusCode.OK, HttpStatusCode.NotFound))
			{
				List<string> requested = server.Requests;
				BuildConfigVariables.Instance["valbezo.shop.distant.base.url"] = server.BaseUrl + "distantshop/";
				_ = Shop.Instance;
				LevelBuilder.RunUntil(() =>
				{
					Thread.Sleep(10);
					lock (requested) { return requested.Count == 2; }
				}, 16f);
				LevelBuilder.RunFrames(2 * LevelBuilder.FrameSeconds);
				server.Stop();

				Assert.False(File.Exists(Path.Combine(Application.persistentDataPath, "Shopversion")));
				Assert.Equal("100", Shop.Instance.GetShopItem("Continue").DisplayedPrice);
			}
		}

		// ---------------------------------------------------------------- rules the shop rests on

		[Fact]
		public void NotEnoughCoinsTakesNothingAndAsksForTheMissingCoins()
		{
			Fresh();
			StartGame("MainMenu OnShop", "Consums");
			GiveCoins(260);
			List<int[]> asked = new List<int[]>();
#pragma warning disable 618 // the game's popup manager listens to this event
			Action<int, int> onNeedCoins = (price, missing) => asked.Add(new[] { price, missing });
			SerializedPriceEntry.needCoinsPopup += onNeedCoins;
			try
			{
				Offer continues = new Offer("Continue");
				// Three Continues cost 300 against 260 owned. The event reports the price and the
				// 40 missing, nothing is taken or given, and the get-more-coins popup opens.
				continues.entry.Quantity = 3; // several at once, beyond the coins owned
				continues.Tap();
			}
			finally
			{
				SerializedPriceEntry.needCoinsPopup -= onNeedCoins;
			}
#pragma warning restore 618

			Assert.Equal(new[] { 300, 40 }, asked.Single());
			Assert.Equal(260, Coins);
			Assert.Equal(0, Owned("Continue"));
			Assert.NotNull(GameObject.Find("GetMoreCoinsPopup(Clone)"));
		}

		[Fact]
		public void UnmetDependencyRefusesThePurchaseUntilThePreviousLevelIsOwned()
		{
			Fresh();
			StartGame("MainMenu OnShop", "Tokems");
			GiveCoins(5000);

			// Level 2 depends on level 1, so a direct Buy returns false and takes no coins.
			Assert.False(Shop.Instance.GetShopEntry("FoodTokenLevel2").Buy());
			Assert.Equal(5000, Coins);
			Assert.False(Shop.Instance.GetGameItem("FoodTokenLevel2").IsOwned);

			// Buying levels 1 and 2 through the tiles costs 1500 in all, 5000 - 3500. The promo
			// tiles then offer food level 3 and the first longer-powers level.
			new Offer("FoodTokenLevel1").Tap();
			new Offer("FoodTokenLevel2").Tap(); // the tile offers the next level at once

			Assert.Equal(3500, Coins);
			Assert.True(Shop.Instance.GetGameItem("FoodTokenLevel2").IsOwned);
			Assert.Equal(new[] { "FoodTokenLevel3", "LongerPowersTokenLevel1" }, UnityEngine.Object.FindObjectsOfType(typeof(PromoItem)).Select(t => ((PromoItem)t).GetComponentInChildren<SerializedPriceEntry>().ShopEntryName));
		}
	}
}
