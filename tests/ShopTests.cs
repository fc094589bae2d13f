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
		const float FrameTime = 1f / 30f;

		// ---------------------------------------------------------------- helpers

		/// <summary>A new player: empty world, no save, no downloaded catalogue, every shop singleton rebuilt on next use.</summary>
		static void Fresh()
		{
			TestSetup.NewPlayer();
			File.Delete(Path.Combine(Application.persistentDataPath, "Shopversion"));
			File.Delete(Path.Combine(Application.persistentDataPath, "Shopdownloaded.xml"));
			BillingPluginStandIn.PayNextPurchaseForTest = false;
		}

		static void Frames(int count)
		{
			for (int i = 0; i < count; i++)
			{
				EngineLoop.Frame(FrameTime);
			}
		}

		/// <summary>A buy widget as the shop's prefabs hold it: price labels in their containers and a buy button sending OnBuyButtonClick.</summary>
		class PriceWidget
		{
			public SerializedPriceEntry entry;
			public GameObject normalContainer, promoContainer, buyButton;
			public UILabelValbezo normalPrice, newPrice, oldPrice;

			public PriceWidget(string shopEntryName)
			{
				GameObject root = new GameObject("PriceEntry_" + shopEntryName);
				normalContainer = TestWorld.Child(root, "NormalPrice");
				normalPrice = TestWorld.Child(normalContainer, "Label_NormalPrice").AddComponent<UILabelValbezo>();
				promoContainer = TestWorld.Child(root, "PromoPrice");
				newPrice = TestWorld.Child(promoContainer, "Label_Promo_NewPrice").AddComponent<UILabelValbezo>();
				oldPrice = TestWorld.Child(promoContainer, "Label_Promo_OldPrice").AddComponent<UILabelValbezo>();
				buyButton = TestWorld.Button(root, "Button_Buy", root, "OnBuyButtonClick", typeof(UIButton));
				entry = root.AddComponent<SerializedPriceEntry>();
				entry.ShopEntryName = shopEntryName;
				EngineLoop.Frame(FrameTime);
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

		static int Coins
		{
			get { return Owned(Shop.Instance.MoneyName); }
		}

		static void GiveCoins(int count)
		{
			Shop.Instance.GetGameItem(Shop.Instance.MoneyName).Give(count);
		}

		/// <summary>The game's root object, as the first scene holds it, and the object receiving the store's replies.</summary>
		static void StartGame()
		{
			new GameObject("ShopManager").AddComponent<ShopManager>();
			new GameObject("ValbezoGame").AddComponent<ValbezoGame>();
			// No menu screen here: the menu flow's first update looks for it.
			TestSetup.ExceptionExpected = true;
			EngineLoop.Frame(FrameTime);
		}

		static string Day(DateTime date)
		{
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

			Assert.Equal(new[] { "Continue", "LotteryBox", "ConsumableCard" },
				shop.GetShopEntriesWithTag("AppearInConsums").OrderBy(e => int.Parse(e.GetTagValue("AppearInConsums"))).Select(e => e.Name));
			Assert.Equal(3, shop.GetShopEntriesWithTag("AppearInGoldMenu").Count(e => e.IsShopInApp));
			Assert.IsType<PercentagePricePromo>(shop.GetShopItem("RarePack").PricePromo);
		}

		[Fact]
		public void BuyingWithCoinsTakesThePriceGivesTheItemAndTheGameSavesIt()
		{
			Fresh();
			BuildConfigVariables.Instance["com.valbezo.game.debug.moneyOnStart"] = "500";
			StartGame();
			Assert.Equal(500, Coins);

			new PriceWidget("Continue").Tap();

			Assert.Equal(400, Coins);
			Assert.Equal(1, Owned("Continue"));

			EngineLoop.Quit();
			UserSettings reloaded = new UserSettings();
			int saved;
			Assert.True(reloaded.GetStoredValue(EEnvDict.Shop, "Continue", out saved));
			Assert.Equal(1, saved);
			Assert.True(reloaded.GetStoredValue(EEnvDict.Shop, "Coins", out saved));
			Assert.Equal(400, saved);
		}

		[Fact]
		public void InAppIsAnsweredUnpaidByTheStoreSoNothingIsGivenAndTheShopIsFreeAgain()
		{
			Fresh();
			StartGame();
			List<PrivateShopInternalFacade.EPurchaseResult> results = new List<PrivateShopInternalFacade.EPurchaseResult>();
			int busy = 0;
			Action<PrivateShopInternalFacade.EPurchaseResult> onResult = r => results.Add(r);
			Action onBusy = () => busy++;
			SerializedPriceEntry.needShopResultPopup += onResult;
			SerializedPriceEntry.needShopBusyPopup += onBusy;
			try
			{
				PriceWidget pack1 = new PriceWidget("CoinsPack1");
				PriceWidget pack2 = new PriceWidget("CoinsPack2");

				pack1.Tap();
				Assert.True(PrivateShopInternalFacade.Instance.Buying);
				pack2.Tap(); // a second purchase while the store has not answered
				Assert.Equal(1, busy);

				Frames(3);

				Assert.Equal(new[] { PrivateShopInternalFacade.EPurchaseResult.CANCEL }, results);
				Assert.False(PrivateShopInternalFacade.Instance.Buying);
				Assert.Equal(0, Coins);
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
			StartGame();
			PriceWidget noAds = new PriceWidget("NoAdvertisement");
			Assert.True(Ads.IsEnable);

			BillingPluginStandIn.PayNextPurchaseForTest = true;
			noAds.Tap();
			Frames(3);

			Assert.True(Shop.Instance.GetGameItem("NoAdvertisementItem").IsOwned);
			Assert.False(Ads.IsEnable);
			Assert.False(noAds.buyButton.activeSelf); // owned, and its ads dependency no longer holds
			Assert.False(PrivateShopInternalFacade.Instance.Buying);
		}

		[Fact]
		public void TimedPromoChangesThePriceOnlyInsideItsDates()
		{
			Fresh();
			GiveCoins(1000);
			PriceWidget lottery = new PriceWidget("LotteryBox");
			DateTime today = DateTime.Now.Date;

			lottery.entry.ShopEntry.PricePromo = (PricePromo)PromoFactory.CreatePromo("50%", Day(today.AddDays(-1)) + ":" + Day(today.AddDays(1)), "LotteryBox");
			lottery.entry.ReInit();
			Assert.False(lottery.normalContainer.activeSelf);
			Assert.True(lottery.promoContainer.activeSelf);
			Assert.Equal("100", lottery.newPrice.text);
			Assert.Equal("200", lottery.oldPrice.text);
			lottery.Tap();
			Assert.Equal(900, Coins);

			lottery.entry.ShopEntry.PricePromo = (PricePromo)PromoFactory.CreatePromo("50%", Day(today.AddDays(-3)) + ":" + Day(today.AddDays(-1)), "LotteryBox");
			lottery.entry.ReInit();
			Assert.True(lottery.normalContainer.activeSelf);
			Assert.False(lottery.promoContainer.activeSelf);
			Assert.Equal("200", lottery.normalPrice.text);
			lottery.Tap();
			Assert.Equal(700, Coins);

			// the catalogue's own promo: boost packs at 80% on Sundays, by the device clock
			bool sunday = DateTime.Now.DayOfWeek == DayOfWeek.Sunday;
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
				for (int i = 0; i < 500 && !File.Exists(versionFile); i++)
				{
					EngineLoop.Frame(FrameTime);
					Thread.Sleep(10);
				}
				Frames(2);
				Assert.Same(shop, Shop.Instance); // a later access the same day asks nothing more
				Frames(2);
				server.Stop();

				Assert.Equal("-1", File.ReadAllText(versionFile));
				lock (requested) { Assert.Equal(new[] { "/distantshop/Shopversion" }, requested); }
				Assert.Equal("100", Shop.Instance.GetShopItem("Continue").DisplayedPrice);
			}
		}

		// ---------------------------------------------------------------- rules the shop rests on

		[Fact]
		public void NotEnoughCoinsTakesNothingAndAsksForTheMissingCoins()
		{
			Fresh();
			GiveCoins(60);
			List<int[]> asked = new List<int[]>();
#pragma warning disable 618 // the game's popup manager listens to this event
			Action<int, int> onNeedCoins = (price, missing) => asked.Add(new[] { price, missing });
			SerializedPriceEntry.needCoinsPopup += onNeedCoins;
			try
			{
				new PriceWidget("Continue").Tap();
			}
			finally
			{
				SerializedPriceEntry.needCoinsPopup -= onNeedCoins;
			}
#pragma warning restore 618

			Assert.Equal(new[] { 100, 40 }, asked.Single());
			Assert.Equal(60, Coins);
			Assert.Equal(0, Owned("Continue"));
		}

		[Fact]
		public void UnmetDependencyRefusesThePurchaseUntilThePreviousLevelIsOwned()
		{
			Fresh();
			GiveCoins(5000);
			PriceWidget level1 = new PriceWidget("FoodTokenLevel1");
			PriceWidget level2 = new PriceWidget("FoodTokenLevel2");

			Assert.False(level2.buyButton.activeSelf);
			Assert.False(level2.entry.ShopEntry.Buy());
			Assert.Equal(5000, Coins);
			Assert.False(Shop.Instance.GetGameItem("FoodTokenLevel2").IsOwned);

			level1.Tap();
			Assert.False(level1.buyButton.activeSelf); // a level is bought once
			level2.entry.ReInit(); // the tokens tab shows the next level again
			Assert.True(level2.buyButton.activeSelf);
			level2.Tap();

			Assert.Equal(3500, Coins);
			Assert.True(Shop.Instance.GetGameItem("FoodTokenLevel2").IsOwned);
		}

		[Fact]
		public void ConsumablesAddUpWithEachPurchaseAndTheQuantityBought()
		{
			Fresh();
			GiveCoins(1000);
			PriceWidget continues = new PriceWidget("Continue");
			continues.entry.Quantity = 3;
			Assert.Equal("300", continues.normalPrice.text);

			continues.Tap();
			continues.Tap();

			Assert.Equal(6, Owned("Continue"));
			Assert.Equal(400, Coins);
			Assert.True(Shop.Instance.GetGameItem("Continue").Use());
			Assert.Equal(5, Owned("Continue"));
		}
	}
}
