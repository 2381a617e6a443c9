using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using Services;
using Xunit;

namespace Game.Tests
{
	public class MenusTests
	{
		const string BaseSave = "{'Body':[],'isMusicMute':false,'isSoundMute':false,'RateUsPressed':false,'TutorialProgress':7,"
			+ "'Collection':['Body_Common01_Bribelix'],'BribelixDynamicData':{'Name':'Ann','currentFeedPackID':'FoodPack_Basic','uniqueId':'ann-device'}}";

		/// <summary>A returning player's game from a save made now (edited by the test), loaded through the title.</summary>
		internal static Game Returning(Action<JObject> edit = null)
		{
			var save = JObject.Parse(BaseSave);
			save["TimeStamp"] = DateTime.Now;
			if (edit != null) edit(save);
			var dir = Game.FolderWithSave(save.ToString());
			return Game.Restart(dir);
		}

		/// <summary>Runs the body with the services stand-in up on a free port (SERVICES_URL points at it).</summary>
		internal static void WithServices(Action body)
		{
			var port = ServicesServer.FindFreePort();
			using (var services = new ServicesServer(port, Game.NewFolder(), null))
			{
				services.Start();
				Environment.SetEnvironmentVariable("SERVICES_URL", "http://127.0.0.1:" + port);
				try { body(); }
				finally { Environment.SetEnvironmentVariable("SERVICES_URL", null); }
			}
		}

		static JToken Dynamic(JObject save) { return save["BribelixDynamicData"]; }

		// F1: the research and collection pages open once unlocked (a locked one: MessageBoxesCloseByTheirButtonsOrTheMask).
		[Fact]
		public void MenuPagesOpenOnlyOnceUnlocked()
		{
			using (var game = Returning(s => { Dynamic(s)["isResearchLocked"] = false; Dynamic(s)["isCollectionLocked"] = false; }))
			{
				game.Run("tap Menu/UIGeneralMain_Collection", "wait 1");
				Assert.Equal(PressMenuController.EMenuType.Collection, PressMenuController.Instance.menuType);
				game.Run("tap Menu/UIGeneralMain_Research", "wait 1");
				Assert.Equal(PressMenuController.EMenuType.Research, PressMenuController.Instance.menuType);
				game.Run("tap Menu/UIGeneralMain_Bribelix", "wait 1");
				Assert.Equal(PressMenuController.EMenuType.None, PressMenuController.Instance.menuType);
			}
		}

		// F1: a drag on a page swipes the menu pages sideways and its release snaps them to the nearest
		// dock; from a page, a drag past 30% of the way turns to the next one.
		[Fact]
		public void DragOnAPageSnapsToTheNextPage()
		{
			using (var game = Returning())
			{
				var pages = Host.Session.Find("Menu/Pages").transform;
				game.Run("press Collection", "drag Collection -500 0", "release Collection", "wait 1");
				Assert.Equal(-720f, pages.localPosition.x);
				Assert.Equal(CameraMover.ECameraMode.Menu, CameraMover.Instance.cameraMode);
				game.Run("press Shop/ItemShop", "drag Shop/ItemShop -300 0", "release Shop/ItemShop", "wait 1");
				Assert.Equal(-1440f, pages.localPosition.x);
			}
		}

		// Menu locks after a load: the saved flags hold below the unlock length; a best length past it
		// unlocks both pages.
		[Theory]
		[InlineData(1, true)]
		[InlineData(6, false)]
		public void LoadUnlocksTheMenusOnlyPastTheLockLength(int best, bool locked)
		{
			using (var game = Returning(s =>
			{
				s["TutorialProgress"] = 2;
				Dynamic(s)["totalLengthRecord"] = best;
				Dynamic(s)["isResearchLocked"] = true;
				Dynamic(s)["isCollectionLocked"] = true;
			}))
			{
				var data = GameDataCenter.Instance.BribelixData.bribelixDynamic.data;
				Assert.Equal(locked, data.isResearchLocked);
				Assert.Equal(locked, data.isCollectionLocked);
			}
		}

		// F2: the board lists every body, collected ones with their new mark; a body's page shows its
		// info (its picture, after an animated body's page), clears the mark and the badge, and shares the body.
		[Fact]
		public void CollectionBoardMarksNewBodiesAndOpensTheirPage()
		{
			using (var game = Returning(s =>
			{
				s["Collection"] = new JArray("Body_Common01_Bribelix", "Body_Common02_Bad", "Body_Leaf01", "Body_Root01");
				Dynamic(s)["newCollectionID"] = new JArray("Body_Leaf01", "Body_Root01");
			}))
			{
				var lines = game.Run("show Menu/UIGeneralMain_Collection/NewHint", "tap Menu/UIGeneralMain_Collection", "wait 1", "show Collection");
				Assert.Contains("Menu/UIGeneralMain_Collection/NewHint/Number: 2", lines);
				Assert.Contains("[Collection/Board/Grid/009]", lines);
				Assert.Contains("Collection/Board/Grid/003/NewLabel: NEW", lines);
				Assert.Contains("Collection/Board/Grid/005/NewLabel: NEW", lines);
				Assert.Equal(2, lines.Count(l => l.EndsWith("NewLabel: NEW")));
				Assert.Contains("Collection/Board/MaxPage: 2", lines);

				GameDataCenter.Instance.BodyData.BodyDataList.First(b => b.id == "Body_Common02_Bad").Image = null; // an animated body
				lines = game.Run("tap Collection/Board/Grid/001", "wait 1", "tap Popups/NewBodyPage/NewBody/CloseButton", "wait 1",
					"tap Collection/Board/Grid/003", "wait 1", "show Popups/NewBodyPage", "show Menu/UIGeneralMain_Collection/NewHint");
				Assert.True(Host.Session.Find("Popups/NewBodyPage/NewBody/Body/BodySprite").GetComponent<UI2DSprite>().enabled);
				Assert.Contains("Popups/NewBodyPage/NewBody/BodyName: Leaf part", lines);
				Assert.Contains("Popups/NewBodyPage/NewBody/Depth: Grass soil", lines);
				Assert.Contains("Popups/NewBodyPage/NewBody/NewTag: NEW", lines);
				Assert.Contains("Menu/UIGeneralMain_Collection/NewHint/Number: 1", lines);

				lines = game.Run("tap Popups/NewBodyPage/NewBody/FacebookShare", "wait 2.5", "tap Popups/NewBodyPage/NewBody/TwitterShare", "wait 2.5",
					"tap Popups/NewBodyPage/NewBody/TwitterShare", "wait 2.5");
				Assert.Contains("NativeAndroidShare: " + Path.Combine(game.DataDir, "collectionShot.png"), lines);
				Assert.Contains("Analytics event: Collection_Info_Fb/Body ID/Body_Leaf01/0", lines);
				Assert.Contains("Twitter post: I found a new body part! http://download.example/app [image, 0 bytes]", lines);

				lines = game.Run("tap Popups/NewBodyPage/NewBody/CloseButton", "wait 1", "tap Collection/Board/Next", "show Collection");
				Assert.DoesNotContain(lines, l => l.StartsWith("Popups/NewBodyPage"));
				Assert.Contains("Collection/Board/CurrentPage: 2", lines);
				Assert.DoesNotContain("Collection/Board/Grid/003/NewLabel: NEW", lines);
			}
		}

		// A locked (uncollected) body opens nothing; the arrows stay within the pages.
		[Fact]
		public void LockedBodiesAndPageEndsDoNothing()
		{
			using (var game = Returning(s => Dynamic(s)["isCollectionLocked"] = false))
			{
				var lines = game.Run("tap Menu/UIGeneralMain_Collection", "wait 1", "tap Collection/Board/Grid/004", "wait 1",
					"tap Collection/Board/Last", "tap Collection/Board/Next", "tap Collection/Board/Next", "show");
				Assert.DoesNotContain(lines, l => l.StartsWith("Popups/NewBodyPage"));
				Assert.Contains("Collection/Board/CurrentPage: 2", lines);
				Assert.Single(lines, l => l.Contains("Collection_Arrow_Right"));
				Assert.DoesNotContain(lines, l => l.Contains("Collection_Arrow_Left"));
			}
		}
	
		// F3: sound and music toggles are saved and come back after a restart.
		[Fact]
		public void OptionTogglesSurviveARestart()
		{
			string dir;
			using (var game = Returning())
			{
				game.Run("tap Menu/Option", "wait 1", "tap Option/Panel/Sound", "tap Option/Panel/Music", "quit");
				dir = game.DataDir;
			}
			using (var game = Game.Restart(dir))
			{
				Assert.True(AudioManager.Instance.isSoundMute);
				Assert.True(AudioManager.Instance.isMusicMute);
				Assert.Equal("SoundOff", Host.Session.Find("Option/Panel/Sound").GetComponent<UI2DSprite>().sprite2D.name);
				game.Run("tap Menu/Option", "wait 1", "tap Option/Panel/Sound");
				Assert.False(AudioManager.Instance.isSoundMute);
			}
		}

		// F3: the page links, and linking the Facebook account through the prompt to the member service,
		// on a save that a new game wrote (with no uid): the uid signed in at the start goes in the next save.
		[Fact]
		public void OptionsOpenThePagesAndLinkFacebook()
		{
			WithServices(() =>
			{
				string dir;
				using (var game = new Game())
				{
					game.EnterNewGame();
					game.Run("quit");
					dir = game.DataDir;
				}
				using (var game = Game.Restart(dir))
				{
					var lines = game.Run("tap Menu/Option", "wait 1", "tap Option/Panel/FacebookPage", "tap Option/Panel/TwitterPage",
						"tap Option/Panel/Facebook", "wait 1", "show Popups/MessageBox", "tap Popups/MessageBox/TWO_BUTTONS/OKButton", "wait 3",
						"tap Menu/Option", "wait 1", "show Option");
					Assert.Contains("OpenURL: " + ConstValue.FACEBOOK_LINK, lines);
					Assert.Contains("OpenURL: " + ConstValue.TWITTER_LINK, lines);
					Assert.Contains("Popups/MessageBox/TWO_BUTTONS/Message: Link your Facebook account to see your friends?", lines);
					Assert.Contains(lines, l => l.StartsWith("[LOGIN] Connect Success!"));
					Assert.Contains("[Option/Panel/FacebookLinked]", lines);
					Assert.DoesNotContain("[Option/Panel/Facebook]", lines);
					lines = game.Run("tap Option/Panel/FacebookLinked", "show Option");
					Assert.Contains("Analytics event: Option_Facebook/Disconnect//0", lines);
					Assert.Contains("[Option/Panel/Facebook]", lines);
					game.Run("quit");
					Assert.NotEmpty((string)Dynamic(JObject.Parse(File.ReadAllText(Path.Combine(dir, "Save.txt"))))["uniqueId"]);
				}
			});
		}

		// F3: the old device sends its save and shows the code; a new device types it, confirms and
		// receives the save, which it keeps after the restart the link ends with.
		[Fact]
		public void DeviceLinkMovesTheSaveByItsCode()
		{
			WithServices(() =>
			{
				string code;
				using (var game = Returning(s => Dynamic(s)["Name"] = "Old"))
				{
					var lines = game.Run("tap Menu/Option", "wait 1", "tap Option/Panel/LinkDevice", "wait 1",
						"tap Option/LinkDevice/Choose/Old", "wait 3", "show Option/LinkDevice");
					code = lines.Single(l => l.StartsWith("Option/LinkDevice/Generate/Code: ")).Split(' ')[1];
					Assert.Contains(lines, l => l.StartsWith("Option/LinkDevice/Generate/Timer: Code expires in"));
				}
				using (var game = Returning(s => Dynamic(s)["Name"] = "New"))
				{
					var lines = game.Run("tap Menu/Option", "wait 1", "tap Option/Panel/LinkDevice", "wait 1", "tap Option/LinkDevice/Choose/New",
						"type Option/LinkDevice/Input/Code " + code, "tap Option/LinkDevice/Input/Ok", "wait 2", "show Option/LinkDevice",
						"tap Option/LinkDevice/Confirm/Ok", "wait 3", "show Option/LinkDevice");
					Assert.Contains("Option/LinkDevice/Confirm/Data: Old: length 1mm", lines);
					Assert.Contains("Option/LinkDevice/Confirm/Message: Your save is on this device now.", lines);
					Assert.Equal("Old", GameDataCenter.Instance.BribelixData.bribelixDynamic.data.Name);
					Assert.Equal("ann-device", GameDataCenter.Instance.BribelixData.bribelixDynamic.data.uniqueId);
					lines = game.Run("tap Option/LinkDevice/Confirm/Ok", "wait 2", "tap Opening", "wait 3");
					Assert.Contains(lines, l => l.StartsWith("Continue to load data:") && l.Contains("\"Name\":\"Old\""));
				}
			});
		}

		// Link code errors: an unknown code and a code used once already are refused with the error.
		[Fact]
		public void DeviceLinkRefusesWrongAndUsedCodes()
		{
			WithServices(() =>
			{
				string code;
				using (var game = Returning())
				{
					var lines = game.Run("tap Menu/Option", "wait 1", "tap Option/Panel/LinkDevice", "wait 1", "tap Option/LinkDevice/Choose/Old", "wait 3", "show Option/LinkDevice");
					code = lines.Single(l => l.StartsWith("Option/LinkDevice/Generate/Code: ")).Split(' ')[1];
				}
				foreach (var attempt in new[] { Tuple.Create("WRONG123", true), Tuple.Create(code, false), Tuple.Create(code, true) })
					using (var game = Returning())
					{
						var lines = game.Run("tap Menu/Option", "wait 1", "tap Option/Panel/LinkDevice", "wait 1", "tap Option/LinkDevice/Choose/New",
							"type Option/LinkDevice/Input/Code " + attempt.Item1, "tap Option/LinkDevice/Input/Ok", "wait 2", "show Option/LinkDevice");
						Assert.Equal(attempt.Item2, lines.Contains("Option/LinkDevice/Confirm/Message: The code is wrong or has expired."));
					}
			});
		}

		// The old device's error dialog retries: its OK runs the old-device flow again once the service answers.
		[Fact]
		public void DeviceLinkOldDeviceRetriesAfterAnError()
		{
			var port = ServicesServer.FindFreePort();
			Environment.SetEnvironmentVariable("SERVICES_URL", "http://127.0.0.1:" + port);
			try
			{
				using (var game = Returning())
				{
					var lines = game.Run("tap Menu/Option", "wait 1", "tap Option/Panel/LinkDevice", "wait 1", "tap Option/LinkDevice/Choose/Old", "wait 3", "show Option/LinkDevice");
					Assert.Contains("Option/LinkDevice/Confirm/Message: Something went wrong. Please try again.", lines);
					using (var services = new ServicesServer(port, Game.NewFolder(), null))
					{
						services.Start();
						lines = game.Run("tap Option/LinkDevice/Confirm/Ok", "wait 3", "show Option/LinkDevice");
						Assert.Contains(lines, l => l.StartsWith("Option/LinkDevice/Generate/Code: "));
					}
				}
			}
			finally { Environment.SetEnvironmentVariable("SERVICES_URL", null); }
		}
	
		static BribelixDynamicData Data { get { return GameDataCenter.Instance.BribelixData.bribelixDynamic.data; } }

		/// <summary>
		/// One more body segment the player's way: the cheat's grow-now, then the mouth held open until a
		/// food is eaten; then the new body page and any rate-us popup closed, the tutorial popups read,
		/// and a drag back up from the soil.
		/// </summary>
		static List<string> Grow(Game game)
		{
			int count = BodyController.Instance.bodyCount;
			var lines = new List<string>();
			for (int t = 0; t < 20 && BodyController.Instance.bodyCount == count; t++)
				lines.AddRange(game.Run("tap CHEAT/GrowNow", "press Bribelix/HeadParts/EatCollider", "wait 1.5", "release Bribelix/HeadParts/EatCollider", "wait 0.5"));
			Assert.Equal(count + 1, BodyController.Instance.bodyCount);
			lines.AddRange(game.Run("wait 4", "tap Popups/NewBodyPage/NewBody/CloseButton", "wait 1", "tap Popups/RateReminder/Root/No", "wait 2", "show Tutorial",
				"tap Tutorial/PopupPanel", "wait 2", "tap Tutorial/PopupPanel", "wait 2",
				"press Cameras/Camera/TouchDetect", "drag Cameras/Camera/TouchDetect 0 -1500", "wait 0.5", "release Cameras/Camera/TouchDetect", "wait 3"));
			return lines;
		}

		// F4 (and F7's name variable): a new game runs the tutorial table from GAME_START to the end: its
		// popups, the probed press and buttons, the gifts at lengths 1 and 4, the menu locks.
		[Fact]
		public void NewGameRunsTheTutorialToTheEnd()
		{
			using (var game = new Game())
			{
				var lines = game.EnterNewGame("Bob");
				lines.AddRange(game.Run("show Tutorial", "tap Tutorial/PopupPanel", "wait 2", "show Tutorial", "tap Tutorial/PopupPanel", "wait 2", "show Tutorial"));
				Assert.Contains("Tutorial/PopupPanel/ContentDock/TutorialPopup(Clone)/Text: Hi Bob! I'm so hungry.", lines);
				Assert.Contains("Tutorial/PopupPanel/ContentDock/TutorialPopup(Clone)/Text: Press and hold on me to open my mouth. Let go to close it.", lines);
				Assert.Contains("Tutorial/ClickMask/MaskDock/TutorialClickMask(Clone)/Text: Press here to open the mouth!", lines);
				Assert.True(Data.isResearchLocked && Data.isCollectionLocked);
				int coins = Data.totalCoin;

				lines = Grow(game);
				Assert.Contains("Tutorial/PopupPanel/ContentDock/TutorialPopup(Clone)/Text: A new body segment! It grows in the soil.", lines);
				Assert.Equal(coins + 10, Data.totalCoin);
				Grow(game);
				Grow(game);
				Assert.Equal(3, TutorialController.Instance.tutorialProgress);
				lines = Grow(game);
				Assert.Contains("Tutorial/PopupPanel/ContentDock/TutorialPopup(Clone)/Text: You are getting long! The lab and the collection are open now.", lines);
				Assert.Equal(coins + 30, Data.totalCoin);
				Assert.False(Data.isResearchLocked || Data.isCollectionLocked);

				lines = game.Run("show Tutorial", "tap Menu/UIGeneralMain_Research", "wait 2", "show Tutorial", "tap Shop/NewShop/MainPage/ProgPack", "wait 2",
					"show Tutorial", "tap Tutorial/PopupPanel", "wait 2", "tap Tutorial/PopupPanel", "wait 2", "show Tutorial", "quit");
				Assert.Contains("Tutorial/ClickMask/MaskDock/TutorialClickMask(Clone)/Text: Tap the lab.", lines);
				Assert.Contains("Tutorial/ClickMask/MaskDock/TutorialClickMask(Clone)/Text: Tap food packs.", lines);
				Assert.Contains("Tutorial/PopupPanel/ContentDock/TutorialPopup(Clone)/Text: Better food makes you grow longer.", lines);
				Assert.DoesNotContain(lines.Skip(lines.LastIndexOf("Tutorial/PopupPanel/ContentDock/TutorialPopup(Clone)/Text: Better food makes you grow longer.") + 1), l => l.StartsWith("Tutorial/"));
				Assert.Equal(7, TutorialController.Instance.tutorialProgress);
				Assert.Contains("\"TutorialProgress\":7", File.ReadAllText(Path.Combine(game.DataDir, "Save.txt")));
			}
		}

		// Tutorial progress after a load: a step resumes from its fallback; GAME_START shows only the
		// first step; a finished tutorial shows nothing.
		[Theory]
		[InlineData(1, 0, "Hi Ann! I'm so hungry.")]
		[InlineData(4, 3, null)]
		[InlineData(7, 7, null)]
		public void SavedTutorialProgressResumesFromItsFallback(int saved, int resumed, string popup)
		{
			using (var game = Returning(s => s["TutorialProgress"] = saved))
			{
				var lines = game.Run("show Tutorial");
				Assert.Equal(resumed, TutorialController.Instance.tutorialProgress);
				Assert.Equal(popup != null, lines.Contains("Tutorial/PopupPanel/ContentDock/TutorialPopup(Clone)/Text: " + popup));
				Assert.Equal(saved == 7, game.Printed("Warning: Tutorial completed"));
			}
		}

		// Tutorial triggers: a step with a length condition waits for its trigger with a length at least
		// its own; a step naming ShowSmallCanvas / ShowFullCanvas goes on to its next function; the probed
		// click of a step goes on to the functions queued after its click mask.
		[Theory]
		[InlineData("ShowSmallCanvas", "PopupBGTextOnly")]
		[InlineData("ShowFullCanvas", "PopupBG")]
		public void TutorialStepsWaitForTheirTriggerAndRunTheirFunctions(string canvas, string bg)
		{
			using (var game = Returning(s => { s["TutorialProgress"] = 3; Dynamic(s)["isResearchLocked"] = true; Dynamic(s)["isCollectionLocked"] = false; }))
			{
				var tutorial = TutorialController.Instance;
				var step = GameDataCenter.Instance.TutorialData.tutorialList[3];
				step.completeFunction = new List<string> { canvas, "UnlockShop" };
				GameDataCenter.Instance.TutorialData.tutorialList[4].completeFunction = new List<string> { "ShowClickMask", "LockCollection" };
				tutorial.Trigger(TutorialController.ETutorialTriggerTiming.GROWING_EFFECT_FINISHED, new Dictionary<string, string> { { "Length", "3" } });
				tutorial.Trigger(TutorialController.ETutorialTriggerTiming.NEW_BODY_PAGE_CLOSE, new Dictionary<string, string> { { "Length", "4" } });
				game.Run("wait 1");
				Assert.Equal(3, tutorial.tutorialProgress);
				tutorial.Trigger(TutorialController.ETutorialTriggerTiming.GROWING_EFFECT_FINISHED, new Dictionary<string, string> { { "Length", "5" } });
				game.Run("wait 1");
				Assert.Equal(bg, Host.Session.Find("Tutorial/PopupPanel/BG").GetComponent<UI2DSprite>().sprite2D.name);
				Assert.False(Data.isResearchLocked);
				Assert.Equal(4, tutorial.tutorialProgress);
				game.Run("tap Menu/UIGeneralMain_Research", "wait 1");
				Assert.True(Data.isCollectionLocked);
				Assert.Equal(5, tutorial.tutorialProgress);
			}
		}
	
		// F5: the collection board's title follows the collection count; an item that needs a title
		// stays locked below it.
		[Theory]
		[InlineData(2, "Sprout", true)]
		[InlineData(3, "Gardener", false)]
		[InlineData(8, "Master digger", false)]
		public void TitleFollowsTheCollectionCount(int collected, string title, bool glassesLocked)
		{
			var ids = new[] { "Body_Common01_Bribelix", "Body_Leaf01", "Body_Leaf02", "Body_Root01", "Body_Root02", "Body_Stone01", "Body_Gold", "Body_Crystal" };
			using (var game = Returning(s => s["Collection"] = new JArray(ids.Take(collected))))
			{
				Assert.Contains("Collection/TitleLabel: " + title, game.Run("show Collection"));
				Assert.Equal(glassesLocked, TitleManager.Instance.isItemLocked(GameDataCenter.Instance.NewShopData.GetShopItemData("Costume_Glass_G1").UnlockTitle));
			}
		}

		// F6: a newly dug body that asks for a rating shows the reminder (play stops meanwhile); its
		// answer is saved, and only "rate" keeps it from showing again.
		[Theory]
		[InlineData("Yes", true)]
		[InlineData("No", false)]
		[InlineData("BG", false)]
		public void RateUsAnswerSticksAfterARestart(string answer, bool rated)
		{
			string[] showGold = { "tap Menu/UIGeneralMain_Collection", "wait 1", "tap Collection/Board/Grid/008", "wait 1",
				"set Popups/NewBodyPage NewBodyPage isNewInSoil true", "tap Popups/NewBodyPage/NewBody/CloseButton", "wait 1", "show Popups/RateReminder" };
			string dir;
			using (var game = Returning(s => s["Collection"] = new JArray("Body_Common01_Bribelix", "Body_Gold")))
			{
				var lines = game.Run(showGold);
				Assert.Contains("Popups/RateReminder/Root/Message: Do you like Bribelix? Please rate us!", lines);
				Assert.Equal(0f, UnityEngine.Time.timeScale);
				lines = game.Run("tap Popups/RateReminder/Root/" + answer, "wait 1", "show Popups/RateReminder", "quit");
				Assert.Equal(rated, lines.Contains("OpenURL: " + RateReminder.RATE_URL));
				Assert.DoesNotContain(lines, l => l.StartsWith("Popups/RateReminder/Root/"));
				Assert.Equal(1f, UnityEngine.Time.timeScale);
				dir = game.DataDir;
			}
			using (var game = Game.Restart(dir))
			{
				Assert.Equal(rated, RateReminder.Instance.isRateusPressed);
				Assert.Equal(!rated, game.Run(showGold).Contains("Popups/RateReminder/Root/Message: Do you like Bribelix? Please rate us!"));
			}
		}

		// F7: labels show their text, texts take the player's name, and the text follows the locale.
		[Fact]
		public void TextsFollowTheLocaleWithTheirVariables()
		{
			using (var game = Returning(s => s["TutorialProgress"] = 0))
			{
				var lines = game.Run("show Menu", "show Tutorial", "set Managers/LocalizationManager LocalizationManager locale Koeran",
					"tap Tutorial/PopupPanel", "wait 2", "tap Tutorial/PopupPanel", "wait 2", "tap Menu/UIGeneralMain_Research", "wait 1", "show Popups/MessageBox");
				Assert.Contains("Menu/UIGeneralMain_Research/Label: Lab", lines);
				Assert.Contains("Tutorial/PopupPanel/ContentDock/TutorialPopup(Clone)/Text: Hi Ann! I'm so hungry.", lines);
				Assert.Contains("Popups/MessageBox/NORMAL/Message: 길이 5에 도달하면 열립니다.", lines);
			}
		}

		// A label's replacements: "#" names a variable of the table (an unknown one changes nothing),
		// anything else is put in as written.
		[Theory]
		[InlineData("#LOCK_LENGTH", "Reach length 7 to unlock this.")]
		[InlineData("#UNKNOWN", "Reach length [length] to unlock this.")]
		[InlineData("9", "Reach length 9 to unlock this.")]
		public void LocalizedTextReplacesItsVariables(string replacement, string text)
		{
			using (var game = new Game())
			{
				LocalizationManager.Instance.variableReplaceDict["#LOCK_LENGTH"] = "7";
				var label = Host.Session.Find("Menu/UIGeneralMain_Research/Label").GetComponent<LocalizedText>();
				label.TextID = "Menu_Locked";
				label.replaceList = new List<ReplaceTextPair> { new ReplaceTextPair { OldString = "[length]", NewString = replacement } };
				label.SetText();
				Assert.Contains("Menu/UIGeneralMain_Research/Label: " + text, game.Run("show Menu"));
			}
		}
	
		// F10: the screenshot frame shows the name, the shot is written to the device, then shared by
		// the device's share and by Twitter (which signs in first).
		[Fact]
		public void ScreenshotIsTakenAndShared()
		{
			using (var game = Returning())
			{
				var lines = game.Run("tap Menu/Screenshot", "show Popups/ScreenShot", "wait 1", "show Popups/ScreenShot", "tap Popups/ScreenShot/Root/Facebook",
					"wait 3", "tap Popups/ScreenShot/Root/Twitter", "wait 3", "tap Popups/ScreenShot/Root/Twitter", "wait 3", "tap Popups/ScreenShot/Root/Close", "show Popups/ScreenShot");
				var file = Path.Combine(game.DataDir, "ScreenShotRT.png");
				Assert.Contains("Popups/ScreenShot/Frame/Name: Ann", lines);
				Assert.True(File.Exists(file));
				Assert.True(Host.Session.Find("Menu").activeSelf);
				Assert.Contains("NativeAndroidShare: " + file, lines);
				Assert.Contains(lines, l => l.StartsWith("Android com.unity3d.player.UnityPlayer.currentActivity.startActivity("));
				Assert.Contains("Twitter post: Look at my Bribelix! http://download.example/app [image, 0 bytes]", lines);
				Assert.Single(lines, "[Popups/ScreenShot/Root/Close]");
			}
		}

		// F11: seven taps within three seconds open the cheat panel (slower taps start the count
		// again); its buttons add coins and grow now.
		[Fact]
		public void SevenQuickTapsOpenTheCheatPanel()
		{
			using (var game = Returning())
			{
				var camera = Host.Session.Find("Cameras/Camera").transform;
				var cheat = Host.Session.Find("CHEAT").transform.position;
				for (int i = 0; i < 6; i++) game.Run("tap Menu/CheatCorner", "wait 0.2");
				game.Run("wait 3", "tap Menu/CheatCorner");
				Assert.NotEqual(cheat, camera.position);
				for (int i = 0; i < 6; i++) game.Run("tap Menu/CheatCorner", "wait 0.2");
				Assert.Equal(cheat, camera.position);

				int coins = Data.totalCoin;
				var lines = game.Run("tap CHEAT/MoneyPlus", "tap CHEAT/MoneyPlus1000", "tap CHEAT/GrowNow", "show HUD/TotalBodyScore");
				Assert.Equal(coins + 101000, Data.totalCoin);
				Assert.Contains("HUD/TotalBodyScore/coinScoreLabel: " + (coins + 101000), lines);
				Assert.Equal(99999, Data.eatenPoint);
			}
		}

		// F12: a message box closes by its button or by the mask (not in the first moment it shows); a
		// two-button box ignores the mask, and its No runs the caller's choice.
		[Fact]
		public void MessageBoxesCloseByTheirButtonsOrTheMask()
		{
			const string Mask = "HUD/Hud/MaskPanel/Black";
			using (var game = Returning(s => Dynamic(s)["isResearchLocked"] = true))
			{
				var lines = game.Run("tap Menu/UIGeneralMain_Research", "tap " + Mask, "wait 1", "show Popups/MessageBox");
				Assert.Contains("Popups/MessageBox/NORMAL/Message: Reach length 5 to unlock this.", lines);
				Assert.Equal(PressMenuController.EMenuType.None, PressMenuController.Instance.menuType);
				lines = game.Run("tap " + Mask, "wait 1", "show Popups/MessageBox", "show HUD/Hud/MaskPanel");
				Assert.DoesNotContain(lines, l => l.StartsWith("Popups/MessageBox") || l.StartsWith("[HUD/Hud/MaskPanel"));
				lines = game.Run("tap Menu/UIGeneralMain_Research", "wait 1", "tap Popups/MessageBox/NORMAL/Button", "wait 1", "show Popups/MessageBox");
				Assert.DoesNotContain(lines, l => l.StartsWith("Popups/MessageBox"));

				lines = game.Run("tap Menu/Option", "wait 1", "tap Option/Panel/Facebook", "wait 1", "tap " + Mask, "wait 1", "show Popups/MessageBox");
				Assert.Contains("Popups/MessageBox/TWO_BUTTONS/Message: Link your Facebook account to see your friends?", lines);
				lines = game.Run("tap Popups/MessageBox/TWO_BUTTONS/NoButton", "wait 1", "show Popups/MessageBox", "show Option");
				Assert.DoesNotContain(lines, l => l.StartsWith("Popups/MessageBox"));
				Assert.Contains("Option/Panel/Title: Options", lines);
			}
		}

		// F13: the events the menus log reach the analytics stand-in, each overload with its parts.
		[Fact]
		public void AnalyticsEventsReachTheStandIn()
		{
			using (var game = Returning())
			{
				var lines = game.Run("tap Menu/Option", "wait 1", "tap Option/Panel/LinkDevice", "wait 1", "tap Option/LinkDevice/Choose/New");
				Assert.Contains("Analytics event: Press_Icon_Option/Length/1/0", lines);
				Assert.Contains("Analytics event: Option_Link/Enter//0", lines);
				Assert.Contains("Analytics event: Option_NewDevice/Click//0", lines);
			}
		}
	}
}
