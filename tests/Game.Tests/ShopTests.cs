using System;
using System.IO;
using System.Linq;
using Prime31;
using Services;
using Xunit;

namespace Game.Tests
{
	public class ShopTests
	{
		const string Grid = "Shop/NewShop/SubPage/ScrollView/Grid/";

		static BribelixDynamic Money { get { return GameDataCenter.Instance.BribelixData.bribelixDynamic; } }

		/// <summary>
		/// A new game whose member and purchase services answer on a free port; returning: the game is
		/// saved past its tutorial with the lab unlocked, and entered again as a returning player.
		/// </summary>
		static void InGame(Action<Game> body, bool returning = false)
		{
			var dir = Game.NewFolder();
			using (var services = new ServicesServer(ServicesServer.FindFreePort(), Path.Combine(dir, "stubs"), null))
			{
				services.Start();
				Environment.SetEnvironmentVariable("SERVICES_URL", services.BaseUrl.TrimEnd('/'));
				try
				{
					using (var game = new Game(dir))
					{
						game.EnterNewGame();
						if (!returning) body(game);
						else game.Run("quit");
					}
					if (!returning) return;
					var save = Path.Combine(dir, "Save.txt");
					File.WriteAllText(save, File.ReadAllText(save).Replace("\"TutorialProgress\":0", "\"TutorialProgress\":7")
						.Replace("\"isResearchLocked\":true", "\"isResearchLocked\":false"));
					using (var game = Game.Restart(dir)) body(game);
				}
				finally { Environment.SetEnvironmentVariable("SERVICES_URL", null); }
			}
		}

		// E1: a category lists its items; a drag over a row scrolls the list and buys nothing; buying takes
		// the price, marks the item equipped, applies its effect and shows a hat on the creature; too little
		// money offers the IAP page.
		[Fact]
		public void ShopBuysAnItemAndOffersTheIAPPageWhenMoneyRunsShort()
		{
			InGame(game =>
			{
				var lines = game.Run("tap Shop/NewShop/MainPage/Costume", "wait 1", "show Shop/NewShop/SubPage");
				Assert.Contains(Grid + "Costume_Hat_G1/Buttons/Buy/Price: 40", lines);
				game.Run("press " + Grid + "Costume_Hat_G1", "drag " + Grid + "Costume_Hat_G1 0 120", "release " + Grid + "Costume_Hat_G1", "wait 1");
				Assert.Equal(100, Money.totalCoin);
				lines = game.Run("tap " + Grid + "Costume_Hat_G1", "wait 1", "show Shop/NewShop");
				Assert.Contains("Shop/NewShop/MoneyLabel: 60", lines);
				Assert.Contains(Grid + "Costume_Hat_G1/Buttons/Equipped: Equipped", lines);
				Assert.Equal(1, Host.Session.Find("Bribelix/HeadParts/HatDock").transform.childCount);

				game.Run("tap Shop/NewShop/MainPage/Crystal", "wait 1", "tap " + Grid + "Crystal_Mutation_G1", "wait 1");
				Assert.Equal(5, ItemEffectManager.Instance.dynamicData.mutationRateDicePlus);
				Assert.Equal(1, Host.Session.Find("Bribelix/ItemDock/Crystal").transform.childCount);

				lines = game.Run("tap Shop/NewShop/MainPage/Costume", "wait 1", "tap " + Grid + "Costume_Glass_G1", "wait 1", "show Popups");
				Assert.Contains(lines, l => l.EndsWith("Message: You need more coins for Round glasses. Get more?"));
				Assert.Equal(30, Money.totalCoin);
				lines = game.Run("tap Popups/MessageBox/TWO_BUTTONS/OKButton", "wait 1", "show Shop/NewShop/SubPage");
				Assert.Contains(Grid + "IAP_Gem_3000_G1/Buttons/BuyIAP/Price: $0.99", lines);
			});
		}

		// E2: the item shop's detail box buys through ShopController.Buy (slot up with coins, length up
		// with gems) and food packs, which switch the pack the spawner uses.
		[Fact]
		public void ItemShopBuysSlotsLengthAndFoodPacks()
		{
			InGame(game =>
			{
				game.Run("tap Shop/ItemShop/Items/Grid/2ITEM_SLOT_UP_1", "wait 1", "tap Shop/ItemShop/DetailBox/BG/OK", "wait 1");
				Assert.Equal(11, Money.data.maxGrowingBody);
				Assert.Equal(70, Money.totalCoin);
				var lines = game.Run("tap Popups/MessageBox/NORMAL/Button", "tap Shop/ItemShop/Items/Grid/2ITEM_LENGTH_UP_5", "wait 1",
					"tap Shop/ItemShop/DetailBox/BG/OK", "wait 1", "show Shop/Warning");
				Assert.Equal(25, Money.data.maxBodyLength);
				Assert.Equal(20, Money.totalGem);
				Assert.Contains("Shop/Warning/Label: Can be longer now!", lines);
				lines = game.Run("tap Popups/MessageBox/NORMAL/Button", "tap Shop/ItemShop/FoodPacks/Grid/1FOODPACK_FoodPack_Party", "wait 1",
					"tap Shop/ItemShop/DetailBox/BG/OK", "wait 3", "show Shop/ItemShop/FoodPacks");
				Assert.Equal(30, Money.totalCoin);
				Assert.Contains("FetchFeedPack: Big bugs and rubies.", lines);
				Assert.Contains("Shop/ItemShop/FoodPacks/Grid/1FOODPACK_FoodPack_Party/CoinPriceLabel: EQUIPPED", lines);
			});
		}

		// E2: the food-pack detail box shows the pack's own price, not the one of the item shown before.
		[Fact]
		public void FoodPackDetailShowsItsOwnPrice()
		{
			InGame(game =>
			{
				var lines = game.Run("tap Shop/ItemShop/Items/Grid/2ITEM_LENGTH_UP_5", "wait 1", "tap Shop/ItemShop/DetailBox/BG/Cancel", "wait 1",
					"tap Shop/ItemShop/FoodPacks/Grid/1FOODPACK_FoodPack_Party", "wait 1", "show Shop/ItemShop/DetailBox");
				Assert.Contains("Shop/ItemShop/DetailBox/BG/Price: 40", lines);
			});
		}

		// E3: the store answers unpaid, nothing is granted; a test's own call makes it pay, the
		// services stand-in validates the order and the item's coins are granted.
		[Fact]
		public void InAppPurchaseGrantsOnlyWhenPaidAndValidated()
		{
			InGame(game =>
			{
				game.Run("tap Shop/NewShop/MainPage/IAP", "wait 1", "tap " + Grid + "IAP_Gem_3000_G1", "wait 2");
				Assert.Equal(100, Money.totalCoin);
				GoogleIAB.testPaysNext = true;
				var lines = game.Run("tap " + Grid + "IAP_Gem_3000_G1", "wait 2", "show Popups");
				Assert.Contains("HandlePurchase Success! ", lines);
				Assert.Equal(3100, Money.totalCoin);
				Assert.Contains(lines, l => l.EndsWith("Message: Thank you! Coins added."));
			});
		}

		// E4: in the lab's coin page (a redirect button opens it) a video pays its reward once a day, a
		// skipped or failed one pays nothing; banners show at the start.
		[Fact]
		public void VideoRewardPaysOnceADay()
		{
			InGame(game =>
			{
				game.Run("tap Shop/Redirect/IAP", "wait 1");
				foreach (var result in new[] { UnityEngine.Advertisements.ShowResult.Skipped, UnityEngine.Advertisements.ShowResult.Failed })
				{
					ADController.Instance.onVideoCompleted += NewShopController.Instance.OnVideoADCompleted;
					ADController.Instance.OnUnityADVideoCompleted(result);
					Assert.Equal(100, Money.totalCoin);
				}
				var lines = game.Run("tap " + Grid + "IAP_Gem_Ad_G1", "wait 4", "show " + Grid + "IAP_Gem_Ad_G1");
				Assert.Equal(PressMenuController.EMenuType.Research, PressMenuController.Instance.menuType);
				Assert.Contains("Unity Ads: video finished", lines);
				Assert.Equal(120, Money.totalCoin);
				Assert.Contains(Grid + "IAP_Gem_Ad_G1/Buttons/WaitCD: Tomorrow", lines);
				lines = game.Run("tap Popups/MessageBox/NORMAL/Button", "tap " + Grid + "IAP_Gem_Ad_G1", "wait 4", "show Popups");
				Assert.Contains(lines, l => l.EndsWith("Message: Come back tomorrow for another video."));
				Assert.Equal(120, Money.totalCoin);
				Assert.True(game.Printed("AdMob banner shown: YOUR_ADMOB_BANNER_UNIT_ID (Bottom)"));
				Assert.True(game.Printed("AdMob banner shown: YOUR_ADMOB_BANNER_UNIT_ID (Top)"));
			}, returning: true);
		}

		// E5: following the Facebook page pays once; its row leaves the list.
		[Fact]
		public void FollowingThePagePaysOnce()
		{
			InGame(game =>
			{
				var lines = game.Run("tap Shop/NewShop/MainPage/IAP", "wait 1", "tap " + Grid + "IAP_Gem_Fb_G1", "wait 3", "show Shop/NewShop/SubPage");
				Assert.Contains(lines, l => l.StartsWith("OpenURL: ") && l.Contains("Facebook"));
				Assert.Equal(150, Money.totalCoin);
				Assert.DoesNotContain(lines, l => l.StartsWith(Grid + "IAP_Gem_Fb_G1"));
				NewShopController.Instance.RedirectFB();
				game.Run("wait 3");
				Assert.Equal(150, Money.totalCoin);
			});
		}

		// E6: the money label, the category badges and the item shop's affordable count follow the coins; a
		// badge with nothing left to buy is hidden.
		[Fact]
		public void LabelsAndBadgesFollowTheMoney()
		{
			InGame(game =>
			{
				var lines = game.Run("show Shop");
				Assert.Contains("Shop/NewShop/MoneyLabel: 100", lines);
				Assert.Contains("Shop/ItemShop/EnterShopButton/ItemCountLabel: 2", lines);
				Money.totalGem = 0;
				lines = game.Run("tap Shop/NewShop/MainPage/Crystal", "wait 1", "tap " + Grid + "Crystal_Mutation_G1", "wait 1", "show Shop");
				Assert.Contains("Shop/NewShop/MoneyLabel: 70", lines);
				Assert.Contains("Shop/NewShop/MainPage/Crystal/Badge: 1", lines);
				Assert.Contains("Shop/ItemShop/EnterShopButton/ItemCountLabel: 1", lines);
				lines = game.Run("tap CHEAT/MoneyPlus1000", "show Shop");
				Assert.Contains("Shop/NewShop/MoneyLabel: 1070", lines);
				Assert.Contains("Shop/NewShop/MainPage/Crystal/Badge: 3", lines);
				lines = game.Run("tap Shop/NewShop/MainPage/Necklace", "wait 1", "tap " + Grid + "Necklace_Leaf_G1", "wait 1", "show Shop");
				Assert.Contains("Shop/NewShop/MoneyLabel: 1020", lines);
				Assert.DoesNotContain(lines, l => l.StartsWith("Shop/NewShop/MainPage/Necklace/Badge"));
			});
		}

		// ShopController.Buy: coins first, gems when the coins fall short, free when both prices are 0;
		// a closed item or too little money buys nothing (and the shortage is warned).
		[Theory]
		[InlineData(0, 0, true, 10, 25, ShopController.EBuyResult.FREE, 10, 25)]
		[InlineData(30, 5, true, 10, 4, ShopController.EBuyResult.FAILED_INSUFFICIENT_MONEY, 10, 4)]
		[InlineData(30, 0, false, 100, 25, ShopController.EBuyResult.FAILED_ITEM_CLOSED, 100, 25)]
		public void ItemShopChoosesTheCurrency(int price, int gemPrice, bool enabled, int coins, int gems, ShopController.EBuyResult result, int coinsAfter, int gemsAfter)
		{
			InGame(game =>
			{
				Money.totalCoin = coins;
				Money.totalGem = gems;
				var item = new ShopItemData { itemType = ShopItemData.EItemType.SLOT_UP, ID = "SLOT_UP_T", param = "1", isEnabled = enabled, price = price, gemPrice = gemPrice };
				Assert.Equal(result, ShopController.Instance.Buy(item));
				Assert.Equal(coinsAfter, Money.totalCoin);
				Assert.Equal(gemsAfter, Money.totalGem);
				Assert.Equal(ShopController.IsPurchaseSuccess(result) ? 11 : 10, Money.data.maxGrowingBody);
				Assert.Equal(result == ShopController.EBuyResult.FAILED_INSUFFICIENT_MONEY, game.Printed("ShowWarningMsg"));
			});
		}

		// NewShopController.BuyItem: a rented item is not bought again and expires after its time; an
		// owned one is equipped again for free from its detail page.
		[Fact]
		public void RentedItemsExpireAndOwnedItemsAreNotPaidTwice()
		{
			InGame(game =>
			{
				var data = Money.data;
				game.Run("tap Shop/NewShop/MainPage/Crystal", "wait 1", "tap " + Grid + "Crystal_Mold_G1", "wait 1");
				Assert.Equal(new[] { "Crystal_Mold_G1" }, data.rentingShopItemID);
				var lines = game.Run("tap " + Grid + "Crystal_Mold_G1", "wait 1");
				Assert.Contains("Try to buy item #Crystal_Mold_G1: FAILED_ALREADY_HAVE", lines);
				Assert.Equal(80, Money.totalCoin);
				lines = game.Run("wait 60");
				Assert.Contains("OnItemExpire: Crystal_Mold_G1 vs Crystal_Mold_G1", lines);
				Assert.Empty(data.rentingShopItemID);
				Assert.Empty(data.rentingShopItemExpireTime);

				game.Run("tap Shop/NewShop/MainPage/ProgPack", "wait 1", "tap " + Grid + "ProgPack_Basic1_G1", "wait 1");
				Assert.Equal("FoodPack_Basic1", data.currentFoodPatternID);
				lines = game.Run("tap " + Grid + "ProgPack_Basic1_G1", "wait 1", "show Shop/NewShop/DetailPage",
					"tap Shop/NewShop/DetailPage/UIShop_Info/buttonGroup/ButtonBuyable");
				Assert.Contains("Shop/NewShop/DetailPage/UIShop_Info/buttonGroup/ButtonBuyable: Equip", lines);
				Assert.Contains("Try to buy item #ProgPack_Basic1_G1: REEQUIPPED", lines);
				Assert.Equal(80, Money.totalCoin);
			});
		}

		// A rental kept over a quit ends on its time after the load and can be rented again.
		[Fact]
		public void RentalKeptOverAQuitEndsAndRentsAgain()
		{
			InGame(game =>
			{
				game.Run("tap Shop/NewShop/MainPage/Crystal", "wait 1", "tap " + Grid + "Crystal_Mold_G1", "wait 1", "quit");
				using (var again = Game.Restart(game.DataDir))
				{
					var lines = again.Run("wait 67", "tap Shop/NewShop/MainPage/Crystal", "wait 1", "tap " + Grid + "Crystal_Mold_G1", "wait 1");
					Assert.Contains("Try to buy item #Crystal_Mold_G1: PAY_COIN", lines);
				}
			});
		}

		// The load ages rentals by the offline time: those at or below zero are dropped.
		[Theory]
		[InlineData(45f, new[] { "B" }, new[] { 15f })]
		[InlineData(60f, new string[0], new float[0])]
		[InlineData(10f, new[] { "A", "B" }, new[] { 20f, 50f })]
		public void OfflineTimeEndsRentals(float offline, string[] left, float[] timesLeft)
		{
			InGame(game =>
			{
				var data = Money.data;
				data.rentingShopItemID.AddRange(new[] { "A", "B" });
				data.rentingShopItemExpireTime.AddRange(new[] { 30f, 60f });
				GameDataCenter.Instance.NewShopData.ParseShopItemRentingRecord(offline);
				Assert.Equal(left, data.rentingShopItemID);
				Assert.Equal(timesLeft, data.rentingShopItemExpireTime);
			});
		}
	}
}
