using System;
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

		/// <summary>A new game whose member and purchase services answer on a free port.</summary>
		static void InGame(Action<Game> body)
		{
			using (var services = new ServicesServer(ServicesServer.FindFreePort(), null, null))
			{
				services.Start();
				Environment.SetEnvironmentVariable("SERVICES_URL", services.BaseUrl.TrimEnd('/'));
				try
				{
					using (var game = new Game())
					{
						game.EnterNewGame();
						body(game);
					}
				}
				finally { Environment.SetEnvironmentVariable("SERVICES_URL", null); }
			}
		}

		// E1: a category lists its items; buying takes the price, marks the item equipped, applies its
		// effect and shows a hat on the creature; too little money offers the IAP page.
		[Fact]
		public void ShopBuysAnItemAndOffersTheIAPPageWhenMoneyRunsShort()
		{
			InGame(game =>
			{
				var lines = game.Run("tap Shop/NewShop/MainPage/Costume", "wait 1", "show Shop/NewShop/SubPage");
				Assert.Contains(Grid + "Costume_Hat_G1/Buttons/Buy/Price: 40", lines);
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

		// E6: the money label, the category badges and the item shop's affordable count follow the coins.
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
			});
		}
	}
}
