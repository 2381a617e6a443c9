using System;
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
		internal static Game Returning(Action<JObject> edit = null, string dir = null)
		{
			var save = JObject.Parse(BaseSave);
			save["TimeStamp"] = DateTime.Now;
			if (edit != null) edit(save);
			dir = dir ?? Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(dir);
			File.WriteAllText(Path.Combine(dir, "Save.txt"), save.ToString());
			return Restart(dir);
		}

		/// <summary>The game started again on a data folder with a save: the title's tap loads it.</summary>
		internal static Game Restart(string dir)
		{
			var game = new Game(dir);
			game.Run("wait 1", "tap Opening", "wait 3");
			return game;
		}

		/// <summary>Runs the body with the services stand-in up on a free port (SERVICES_URL points at it).</summary>
		internal static void WithServices(Action body)
		{
			var port = ServicesServer.FindFreePort();
			using (var services = new ServicesServer(port, Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N")), null))
			{
				services.Start();
				Environment.SetEnvironmentVariable("SERVICES_URL", "http://127.0.0.1:" + port);
				try { body(); }
				finally { Environment.SetEnvironmentVariable("SERVICES_URL", null); }
			}
		}

		static JToken Dynamic(JObject save) { return save["BribelixDynamicData"]; }

		// F1: the research and collection pages are locked on a new game (the tutorial's first step) and
		// open once unlocked.
		[Fact]
		public void MenuPagesOpenOnlyOnceUnlocked()
		{
			using (var game = new Game())
			{
				game.EnterNewGame();
				var lines = game.Run("tap Menu/UIGeneralMain_Collection", "wait 1", "show Popups/MessageBox");
				Assert.Contains("Popups/MessageBox/NORMAL/Message: Reach length 5 to unlock this.", lines);
				Assert.Equal(PressMenuController.EMenuType.None, PressMenuController.Instance.menuType);
			}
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
		// info and clears the mark and the badge.
		[Fact]
		public void CollectionBoardMarksNewBodiesAndOpensTheirPage()
		{
			using (var game = Returning(s =>
			{
				s["Collection"] = new JArray("Body_Common01_Bribelix", "Body_Leaf01", "Body_Root01");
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

				lines = game.Run("tap Collection/Board/Grid/003", "wait 1", "show Popups/NewBodyPage", "show Menu/UIGeneralMain_Collection/NewHint");
				Assert.Contains("Popups/NewBodyPage/NewBody/BodyName: Leaf part", lines);
				Assert.Contains("Popups/NewBodyPage/NewBody/Depth: Grass soil", lines);
				Assert.Contains("Popups/NewBodyPage/NewBody/NewTag: NEW", lines);
				Assert.Contains("Menu/UIGeneralMain_Collection/NewHint/Number: 1", lines);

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
			using (var game = Restart(dir))
			{
				Assert.True(AudioManager.Instance.isSoundMute);
				Assert.True(AudioManager.Instance.isMusicMute);
				Assert.Equal("SoundOff", Host.Session.Find("Option/Panel/Sound").GetComponent<UI2DSprite>().sprite2D.name);
				game.Run("tap Menu/Option", "wait 1", "tap Option/Panel/Sound");
				Assert.False(AudioManager.Instance.isSoundMute);
			}
		}

		// F3: the page links, and linking the Facebook account through the prompt to the member service.
		[Fact]
		public void OptionsOpenThePagesAndLinkFacebook()
		{
			WithServices(() =>
			{
				using (var game = Returning())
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
	}
}
