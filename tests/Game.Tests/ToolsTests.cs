using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Host;
using Services;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class ToolsTests
	{
		const string Fetcher = "set Tools/GoogleDocFetcher GoogleDocFetcher ";

		/// <summary>The game with the spreadsheet service on a free port, answering from Resources/Data (or the given folder's Data).</summary>
		static void WithSheets(Action<Game, ServicesServer> body, string resources = null)
		{
			var dir = Game.NewFolder();
			using (var services = new ServicesServer(ServicesServer.FindFreePort(), Path.Combine(dir, "stubs"), resources ?? UnityEngine.Resources.RootDirectory))
			{
				services.Start();
				Environment.SetEnvironmentVariable("SERVICES_URL", services.BaseUrl.TrimEnd('/'));
				try
				{
					using (var game = new Game(dir)) body(game, services);
				}
				finally { Environment.SetEnvironmentVariable("SERVICES_URL", null); }
			}
		}

		// H1: goUpdate fetches the selected sheet; its data center then holds the served rows.
		[Fact]
		public void GoUpdateFetchesTheSheetIntoItsDataCenter()
		{
			WithSheets((game, services) =>
			{
				game.Run("wait 0.5");
				var before = GameDataCenter.Instance.FeedData.FeedDataList;
				game.Run(Fetcher + "type Food", Fetcher + "goUpdate true", "wait 0.5");
				string error;
				var served = services.Sheets.ReadRows("Food", out error);
				var after = GameDataCenter.Instance.FeedData.FeedDataList;
				Assert.NotSame(before, after);
				Assert.Equal(served.Select(r => (string)r["id"]), after.Select(d => d.id));
				Assert.False(GoogleDocFetcher.Instance.goUpdate);
			});
		}

		// Sheet chaining: "All" in the sync list walks every sheet in declared order but Treasure and
		// Environment, one request each, and its end reports success once.
		[Fact]
		public void SyncAllChainsThroughTheSheetsAndEndsWithOneSuccess()
		{
			WithSheets((game, services) =>
			{
				var lines = game.Run("wait 0.5", "set Tools/SyncData UIPopupList value All", "tap Tools/SyncData/SyncButton", "wait 2", "show Popups/MessageBox");
				var sheets = lines.Where(l => l.StartsWith("Connecting to webservice")).Select(l => l.Split(' ').Last()).ToList();
				var expected = Enum.GetNames(typeof(GoogleDocFetcher.ESheetType)).Except(new[] { "Treasure", "Environment", "All" });
				Assert.Equal(expected, sheets);
				Assert.Single(lines, l => l.EndsWith("Message: Sync Successed!"));
				Assert.DoesNotContain(lines, l => l.StartsWith("WWW failed"));
			});
		}

		// Failure path: a sheet the service does not know (All fetched alone) fails the fetch, the
		// sync box says so, and no data center changes.
		[Fact]
		public void AnUnknownSheetReportsFailure()
		{
			WithSheets((game, services) =>
			{
				game.Run("wait 0.5", "set Tools/SyncData UIPopupList value Title", "tap Tools/SyncData/SyncButton", "wait 0.5");
				var titles = GameDataCenter.Instance.TitleData.titleDataList;
				var lines = game.Run(Fetcher + "type All", Fetcher + "goUpdate true", "wait 0.5", "show Popups/MessageBox");
				Assert.Contains("WWW failed: 404 Not Found", lines);
				Assert.Contains(lines, l => l.EndsWith("Message: Sync Failed!"));
				Assert.Same(titles, GameDataCenter.Instance.TitleData.titleDataList);
			});
		}

		// H1: a FoodPack sheet holding a pack with no shop row syncs; the new pack shows as free and is bought for nothing.
		[Fact]
		public void ANewFoodPackWithoutAShopRowSyncs()
		{
			var resources = Game.NewFolder();
			Directory.CreateDirectory(Path.Combine(resources, "Data"));
			var packs = File.ReadAllText(Path.Combine(UnityEngine.Resources.RootDirectory, "Data", "FoodPackData.prefab.json"));
			File.WriteAllText(Path.Combine(resources, "Data", "FoodPackData.prefab.json"),
				packs.Replace("\"feedPackList\": [", "\"feedPackList\": [ { \"id\": \"FoodPack_New\", \"feedDataIDList\": [] },"));
			WithSheets((game, services) =>
			{
				var lines = game.Run("wait 0.5", "set Tools/SyncData UIPopupList value FoodPack", "tap Tools/SyncData/SyncButton", "wait 1",
					"show Popups/MessageBox", "show Shop/ItemShop/FoodPacks");
				Assert.Contains(lines, l => l.EndsWith("Message: Sync Successed!"));
				Assert.Contains("Shop/ItemShop/FoodPacks/Grid/1FOODPACK_FoodPack_New/CoinPriceLabel: FREE", lines);
				lines = game.Run("tap Popups/MessageBox/NORMAL/Button", "tap Shop/ItemShop/FoodPacks/Grid/1FOODPACK_FoodPack_New", "wait 1",
					"tap Shop/ItemShop/DetailBox/BG/OK", "wait 3", "show Shop/ItemShop/FoodPacks");
				Assert.Contains("Shop/ItemShop/FoodPacks/Grid/1FOODPACK_FoodPack_New/CoinPriceLabel: EQUIPPED", lines);
			}, resources);
		}

		// H2: each inspector toggle, set, does once what its Update says and clears itself.
		[Fact]
		public void TogglesRunOnceAndClearThemselves()
		{
			using (var game = new Game())
			{
				game.Run("wait 0.5");
				int bodies = BodyController.Instance.bodyCount;
				Toggle(game, "Bribelix/BodyParts", "BodyControllerTest", "isTestTailBody");
				Assert.Equal(bodies + 1, BodyController.Instance.bodyCount);

				Toggle(game, "Feed/FeedSpawnController", "FeedSpawnControllerTest", "IsFetchFeedPackData");
				Assert.Equal(GameDataCenter.Instance.FeedPackData.feedPackList[0].feedDataIDList,
					FeedSpawnController.Instance.GetComponentsInChildren<FeedSpawn>().Select(f => f.name));

				var grid = Session.Find("Social/MailBox/Pivot/Content/Scroll/Grid").transform;
				Toggle(game, "Social/MailBox", "MailBoxControllerTest", "isSendTestMail");
				Assert.Equal(1, grid.childCount);
				grid.GetChild(0).GetComponent<MailItemController>().isActionDone = true;
				Toggle(game, "Social/MailBox", "MailBoxControllerTest", "isClearReadMail");
				Assert.Equal(0, grid.childCount);

				Toggle(game, "Ground/FacebookFriends", "FacebookLeaderBoardFriendUITest", "isRefreshTestData");
				Toggle(game, "Ground/FacebookFriends", "FacebookLeaderBoardFriendUITest", "isFireTestData");
				Assert.NotNull(Session.Find("Ground/FacebookFriends").transform.Find("100001"));

				Toggle(game, "Managers/SaveDataCenter", "SaveDataCenter", "isTestingSave");
				Assert.True(File.Exists(Path.Combine(game.DataDir, "Save.txt")));

				File.WriteAllText(Path.Combine(DataFolder.Stubs, "parse.json"),
					"{ \"Neu_User\": [ { \"objectId\": \"t1\", \"FacebookID\": \"900001\", \"GiftReqGet\": [\"900002\"] } ] }");
				game.Run("set Social/ServerMessageManager ServerMessageManager testMyID 900001", "set Social/ServerMessageManager ServerMessageManager testTargetID 900002");
				// Before any message list: claiming a gift that isn't there fails; a gift to a player with no record fails quietly.
				int superballs = GameDataCenter.Instance.BribelixData.bribelixDynamic.data.totalSuperball;
				var lines = Toggle(game, "Social/ServerMessageManager", "ServerMessageManager", "isTestGetGift");
				Assert.Contains("get gift. success? False", lines);
				Assert.DoesNotContain(lines, l => l.Contains("Exception"));
				Assert.Equal(superballs, GameDataCenter.Instance.BribelixData.bribelixDynamic.data.totalSuperball);
				lines = Toggle(game, "Social/ServerMessageManager", "ServerMessageManager", "isTestSendingGift");
				Assert.Contains(lines, l => l.EndsWith("receiver 900002 not found!"));
				Assert.DoesNotContain(lines, l => l.Contains("Exception"));
				Toggle(game, "Social/ServerMessageManager", "ServerMessageManager", "isTestGetGiftList");
				Assert.Equal(new[] { "900002" }, ServerMessageManager.Instance.messageIDDictionary[ServerMessageManager.EMessageType.GIFT_REQ_GET]);

				lines = Toggle(game, "Social/WebService", "FacebookLeaderBoardAndroid", "isTestSend");
				Assert.Single(lines, l => l.StartsWith("Facebook dialog stream.publish"));
			}
		}

		// H3: the editor helpers run in the scene: SpriteRenderer2UI2DSprite scans its renderers and turns each
		// into a UI2DSprite of the sprite's scaled size; UITweenSync rewinds its enabled tweens.
		[Fact]
		public void EditorHelpersConvertSpritesAndRewindTweens()
		{
			using (var game = new Game())
			{
				var sprite = Session.Find("Tools/Helpers/Sprite");
				var renderer = sprite.GetComponent<SpriteRenderer>();
				var size = renderer.sprite.bounds.size;
				Toggle(game, "Tools/Helpers", "SpriteRenderer2UI2DSprite", "isGoScan");
				Toggle(game, "Tools/Helpers", "SpriteRenderer2UI2DSprite", "isGoTransform");
				var u2d = sprite.GetComponent<UI2DSprite>();
				Assert.Same(renderer.sprite, u2d.sprite2D);
				Assert.Equal((int)size.x, u2d.width);
				Assert.Equal((int)size.y, u2d.height);
				Assert.Null(sprite.GetComponent<SpriteRenderer>());

				var tween = sprite.GetComponent<TweenScale>(); // playing, 100 s long, half way
				tween.duration = 100f;
				tween.enabled = true;
				tween.tweenFactor = 0.5f;
				Toggle(game, "Tools/Helpers", "UITweenSync", "isSync");
				Assert.InRange(tween.tweenFactor, 0f, 0.01f);
			}
		}

		/// <summary>Sets the component's toggle, runs half a second and checks that the toggle cleared itself.</summary>
		static List<string> Toggle(Game game, string path, string component, string field)
		{
			var lines = game.Run(string.Join(" ", "set", path, component, field, "true"), "wait 0.5");
			var target = Session.Find(path).GetComponent(component);
			Assert.False((bool)target.GetType().GetField(field).GetValue(target));
			return lines;
		}
	}
}
