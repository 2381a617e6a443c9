using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Host;
using Socializations;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>Two players are two games in turn on one folder of server data (the graph and Parse's file).</summary>
	public class SocialTests : IDisposable
	{
		const string Alex = "100000000000001", Jamie = "100000000000002";
		const string Mail = "Social/MailBox/Pivot/Content/Scroll/Grid/MailItem(Clone)";
		readonly string stubs = Game.NewFolder();
		readonly string oldStubs = Environment.GetEnvironmentVariable("STUBS_DATA_DIR");

		public SocialTests()
		{
			Environment.SetEnvironmentVariable("STUBS_DATA_DIR", stubs);
		}

		public void Dispose()
		{
			Environment.SetEnvironmentVariable("STUBS_DATA_DIR", oldStubs);
			Environment.SetEnvironmentVariable("FACEBOOK_USER", null);
		}

		static string Row(int i) { return "Social/Panel/Friends//GUI/FacebookFriend_Result" + i; }

		/// <summary>A returning player past the tutorial with best length `best`, signed in as the graph's user `fbUser`, in play.</summary>
		static Game Player(string fbUser, int best = 0)
		{
			Environment.SetEnvironmentVariable("FACEBOOK_USER", fbUser);
			var dir = Game.FolderWithSave("{'Body':[],'isMusicMute':false,'isSoundMute':false,'RateUsPressed':false,'TutorialProgress':7,'Collection':[],'TimeStamp':'" + DateTime.Now.ToString("o")
				+ "','BribelixDynamicData':{'Name':'Ann','totalLengthRecord':" + best + ",'currentFeedPackID':'FoodPack_Basic'}}");
			return Game.Restart(dir);
		}

		static List<string> Login(Game game) { return game.Run("tap Social/Panel/Login", "wait 3"); }

		/// <summary>Parse's objects as both players' earlier logins left them; Alex's message record gets the extra columns.</summary>
		void Seed(string alexMessages = "")
		{
			File.WriteAllText(Path.Combine(stubs, "parse.json"), "{ \"Neu\": ["
				+ "{ \"objectId\": \"a1\", \"FacebookID\": \"" + Alex + "\", \"MAX_LENGTH\": 41, \"COLLECTION\": 3 },"
				+ "{ \"objectId\": \"j1\", \"FacebookID\": \"" + Jamie + "\", \"MAX_LENGTH\": 5, \"COLLECTION\": 1 } ],"
				+ "\"Neu_User\": [ { \"objectId\": \"a2\", \"FacebookID\": \"" + Alex + "\"" + alexMessages + " },"
				+ "{ \"objectId\": \"j2\", \"FacebookID\": \"" + Jamie + "\" } ] }");
		}

		// G1: the social panel's login signs in, the panel shows the player's row with its picture and the
		// friend functions instead of the login button.
		[Fact]
		public void FacebookLoginShowsThePlayerWithItsPicture()
		{
			using (var game = Player(Alex, 41))
			{
				var lines = Login(game);
				Assert.Contains(lines, l => l.StartsWith("Facebook dialog stream.publish"));
				lines = game.Run("show Social/Panel");
				Assert.Contains(Row(1) + "/UserName: Alex Kim", lines);
				Assert.Contains(Row(1) + "/Score: 41[sub]mm[/sub]", lines);
				Assert.Contains("[Social/Panel/Functions/Mail]", lines);
				Assert.DoesNotContain("[Social/Panel/Login]", lines);
				Assert.NotNull(Session.Find(Row(1) + "/Pic").GetComponent<UITexture>().mainTexture);
			}
		}

		// A graph without the user: the login fails and the panel keeps its login button.
		[Fact]
		public void LoginOfAnUnknownUserKeepsTheLoginButton()
		{
			using (var game = Player("42"))
			{
				var lines = Login(game);
				Assert.Contains("OnLoginFailed No Facebook user 42", lines);
				lines = game.Run("show Social/Panel");
				Assert.Contains("[Social/Panel/Login]", lines);
				Assert.DoesNotContain("[Social/Panel/Functions/Mail]", lines);
			}
		}

		// A4 then G1: after the new-game button built the scene again, a new game's login ends with the
		// leaderboard.
		[Fact]
		public void LoginAfterTheNewGameButtonShowsTheLeaderboard()
		{
			using (var game = new Game())
			{
				game.Run("wait 1", "tap Opening/TitlePage/NewGameButton", "wait 1");
				game.EnterNewGame();
				Login(game);
				Assert.Contains(Row(1) + "/UserName: Alex Kim", game.Run("show Social/Panel/Friends"));
			}
		}

		// A picture that can't be had: the row keeps no picture and asks again 40 s later, then every 20 s.
		[Fact]
		public void AMissingPictureIsRequestedAgainUntilItComes()
		{
			using (var game = Player(Alex))
			{
				var pictures = WWW.Servers["graph.facebook.com"];
				WWW.Servers["graph.facebook.com"] = url => null;
				var lines = Login(game);
				var pic = Session.Find(Row(1) + "/Pic").GetComponent<UITexture>();
				Assert.Contains("Error attempting to load profile image: 404 Not Found", lines);
				lines = game.Run("wait 40");
				Assert.Null(pic.mainTexture);
				Assert.Contains(lines, l => l.StartsWith("Seems not responding. request again"));
				WWW.Servers["graph.facebook.com"] = pictures;
				game.Run("wait 20");
				Assert.NotNull(pic.mainTexture);
			}
		}

		// G2: each login sends the player's best to Parse; the friend's comes back to the other player's
		// panel and to the ground, at the depth of the friend's length (plus one); from the second login on,
		// the player's own picture sits at its own row.
		[Fact]
		public void TheFriendsScoreShowsOnThePanelAndInTheGround()
		{
			using (var jamie = Player(Jamie, 1)) Login(jamie);
			using (var alex = Player(Alex, 4)) Login(alex);
			using (var jamie = Player(Jamie, 1))
			{
				Login(jamie);
				var lines = jamie.Run("wait 6", "show Social/Panel/Friends", "show Ground/FacebookFriends");
				Assert.Contains(Row(1) + "/UserName: Alex Kim", lines);
				Assert.Contains(Row(1) + "/Score: 4[sub]mm[/sub]", lines);
				Assert.Contains(Row(2) + "/UserName: Jamie Lee", lines);
				Assert.Contains(Row(2) + "/Score: 1[sub]mm[/sub]", lines);
				Assert.Contains("Ground/FacebookFriends/" + Alex + "/UserName: Alex Kim", lines);
				var depth = GroundController.Instance.GetGroundY(5);
				Assert.True(depth < GroundController.Instance.GetGroundY(2));
				Assert.Equal(depth - 106f, Session.Find("Ground/FacebookFriends/" + Alex).transform.position.y, 0);
				// The player's own, enlarged picture sits at its own row (length 1 plus one), 50 lower for its size.
				Assert.Equal(GroundController.Instance.GetGroundY(2) - 106f - 50f, Session.Find("Ground/FacebookFriends/" + Jamie).transform.position.y, 0);
				// More ids than one query takes are asked for in parts, and the caller's list stays whole.
				var ids = Enumerable.Range(0, 101).Select(i => "9" + i).Concat(new[] { Alex }).ToList();
				List<LeaderboardRecord> scores = null;
				MainThread.Run(() => Singleton<ParseManager>.Instance.RetreiveAllLeaderBoard("Neu", ids, LeaderboardSync.LeaderboardNameSet, r => scores = r));
				jamie.Run("wait 2");
				Assert.Equal(102, ids.Count);
				Assert.Single(scores, r => r.FacebookID == Alex);
			}
		}

		// G2 in the ground: the player's own, enlarged picture heads its row and pushes the friends there
		// right; a new record moves it a row down; when the leaderboard is read again (as the panel's login
		// does) before the new record was sent, it goes back to its uploaded row, enlarged again.
		[Fact]
		public void ThePlayersPictureHeadsItsRow()
		{
			File.WriteAllText(Path.Combine(stubs, "parse.json"), "{ \"Neu\": ["
				+ "{ \"objectId\": \"a1\", \"FacebookID\": \"" + Alex + "\", \"MAX_LENGTH\": 1, \"COLLECTION\": 0 },"
				+ "{ \"objectId\": \"j1\", \"FacebookID\": \"" + Jamie + "\", \"MAX_LENGTH\": 1, \"COLLECTION\": 0 } ] }");
			using (var jamie = Player(Jamie, 1))
			{
				Login(jamie);
				jamie.Run("wait 10");
				var me = Session.Find("Ground/FacebookFriends/" + Jamie).transform;
				var friend = Session.Find("Ground/FacebookFriends/" + Alex).transform;
				Assert.Equal(50f, me.localPosition.x, 0);
				Assert.Equal(250f, friend.localPosition.x, 0);
				GameDataCenter.Instance.BribelixData.bribelixDynamic.data.totalLengthRecord = 2;
				FacebookLeaderBoardFriendUI.Instance.UpdateMyScore();
				jamie.Run("wait 10");
				Assert.Equal(GroundController.Instance.GetGroundY(3) - 106f - 50f, me.position.y, 0);
				Assert.Equal(0f, friend.localPosition.x, 0);
				LeaderboardSync.Instance.GetFacebookFriendList();
				jamie.Run("wait 3");
				Assert.Equal(GroundController.Instance.GetGroundY(2) - 106f - 50f, me.position.y, 0);
				Assert.Equal(50f, me.localPosition.x, 0);
				Assert.Equal(250f, friend.localPosition.x, 0);
			}
		}

		// G2 after Facebook was disconnected (as the options' button does): a friend-list load that gets no
		// answer retries for 12 s, then gives up; a later load gets its own retries.
		[Fact]
		public void EachFriendListLoadGetsItsRetries()
		{
			using (var game = Player(Alex))
			{
				Login(game);
				FacebookHelper.instance.Logout();
				LeaderboardSync.Instance.GetFacebookFriendList();
				const string gaveUp = "Error: Get friendlist failed: retry count exceeded.";
				Assert.Contains(gaveUp, game.Run("wait 13"));
				LeaderboardSync.Instance.GetFacebookFriendList();
				Assert.DoesNotContain(gaveUp, game.Run("wait 11"));
				Assert.Contains(gaveUp, game.Run("wait 2"));
			}
		}

		// G2: a leaderboard sync sends the score, fetches the friends' scores and shows one success box, and
		// no failure box comes 30 s later.
		[Fact]
		public void ALeaderboardSyncSendsTheScore()
		{
			using (var game = Player(Alex))
			{
				Login(game);
				int from = game.Lines.Count;
				Session.Find("Social/WebService").GetComponent<FacebookLeaderBoard>().SyncLeaderboard();
				Assert.Contains(game.Lines.Skip(from), l => l.StartsWith("Facebook dialog stream.publish"));
				var lines = game.Run("wait 3", "show Popups/MessageBox", "tap Popups/MessageBox/NORMAL/Button", "wait 31", "show Popups/MessageBox");
				Assert.Equal(new[] { "Popups/MessageBox/NORMAL/Message: Sync Successed!" }, lines.Where(l => l.StartsWith("Popups/MessageBox/")));
			}
		}

		// B3 after a first-ever login: the friends' scores were read before the player's own row was made,
		// and a new record still runs the whole growth (the level-up sound comes after the record).
		[Fact]
		public void ANewRecordAfterAFirstLoginGrowsWhole()
		{
			using (var game = Player(Alex))
			{
				Login(game);
				var lines = game.Run("tap CHEAT/GrowNow", "press Bribelix/HeadParts/EatCollider", "wait 4", "release Bribelix/HeadParts/EatCollider", "wait 3");
				Assert.Contains("Update length record: 1", lines);
				Assert.Contains("Audio: 3 plays SFX_BribelixLevel", lines);
			}
		}

		// The top four: the player's own row always uses the local best (not its Parse score); friends 1-3
		// keep slots 1-3, the fourth slot goes to the fourth only when the player is above, else to the
		// player with the true rank.
		[Theory]
		[InlineData(100, 1, 1, "F30", 4)]
		[InlineData(35, 3, 3, "F30", 4)]
		[InlineData(0, 4, 6, "Alex Kim", 6)]
		public void TheTopFourKeepThePlayerInView(int best, int slot, int rank, string fourth, int fourthRank)
		{
			var friends = new[] { 10, 20, 30, 40, 50 };
			File.WriteAllText(Path.Combine(stubs, "facebook-graph.json"), "{ \"users\": [ { \"id\": \"" + Alex + "\", \"name\": \"Alex Kim\", \"friends\": ["
				+ string.Join(",", friends.Select(f => "\"" + f + "\"")) + "] }, "
				+ string.Join(",", friends.Select(f => "{ \"id\": \"" + f + "\", \"name\": \"F" + f + "\", \"friends\": [\"" + Alex + "\"] }")) + "] }");
			File.WriteAllText(Path.Combine(stubs, "parse.json"), "{ \"Neu\": [ { \"objectId\": \"a\", \"FacebookID\": \"" + Alex + "\", \"MAX_LENGTH\": 99 }, "
				+ string.Join(",", friends.Select(f => "{ \"objectId\": \"o" + f + "\", \"FacebookID\": \"" + f + "\", \"MAX_LENGTH\": " + f + " }")) + "] }");
			using (var game = Player(Alex, best))
			{
				Login(game);
				var lines = game.Run("show Social/Panel/Friends");
				Assert.Contains(Row(slot == 1 ? 2 : 1) + "/UserName: F50", lines);
				Assert.Contains(Row(slot) + "/UserName: Alex Kim", lines);
				Assert.Contains(Row(slot) + "/Rank: " + rank, lines);
				Assert.Contains(Row(slot) + "/Score: " + best + "[sub]mm[/sub]", lines);
				Assert.Contains(Row(4) + "/UserName: " + fourth, lines);
				Assert.Contains(Row(4) + "/Rank: " + fourthRank, lines);
			}
		}

		// G3: a gift sent from the friend's detail panel (once, however often pressed) comes to the other
		// player's mailbox; its picture opens the sender's panel; taking the gift adds a superball and the
		// superball button spends it.
		[Fact]
		public void AGiftBecomesASuperballThatIsSpent()
		{
			Seed();
			using (var jamie = Player(Jamie))
			{
				Login(jamie);
				var lines = jamie.Run("tap Ground/FacebookFriends/" + Alex, "wait 1", "tap Social/Detail/BG/Gift", "wait 1", "tap Social/Detail/BG/Gift", "wait 1");
				Assert.Equal("Disabled", FacebookUserInfoDetailPanel.Instance.GiftButtonSprite.sprite2D.name);
				Assert.Single(lines, l => l == "SendGiftToUser: " + Jamie + " -> " + Alex);
			}
			using (var alex = Player(Alex))
			{
				Login(alex);
				var lines = alex.Run("tap Social/Panel/Functions/Mail", "wait 1", "show Social/MailBox");
				Assert.Contains(Mail + "/Description: Super ball get!", lines);
				lines = alex.Run("tap " + Mail + "/Pic", "wait 1", "show Social/Detail");
				Assert.Contains("Social/Detail/BG/Name: Jamie Lee", lines);
				lines = alex.Run("tap Social/Detail/BG/Close", "wait 1", "tap " + Mail + "/Button", "wait 1", "show Social/Panel/Superball");
				Assert.Contains("Social/Panel/Superball/Count: 1", lines);
				lines = alex.Run("tap Social/Panel/Superball", "wait 1", "show Social/Panel/Superball");
				Assert.Contains("Use superball", lines);
				Assert.DoesNotContain("Social/Panel/Superball/Count: 1", lines);
				Assert.Equal(0, GameDataCenter.Instance.BribelixData.bribelixDynamic.data.totalSuperball);
			}
		}

		// G3 on a first-ever login: the message list is asked for before the player's record is made, and
		// comes back empty: the friend's panel sends a gift and a poke, and the mailbox counts none.
		[Fact]
		public void AFirstLoginHasEmptyMessageLists()
		{
			using (var jamie = Player(Jamie)) Login(jamie);
			using (var alex = Player(Alex))
			{
				Login(alex);
				var lines = alex.Run("tap Ground/FacebookFriends/" + Jamie, "wait 1", "tap Social/Detail/BG/Gift", "wait 1",
					"tap Social/Detail/BG/Poke", "wait 1", "show Social/Panel/Functions/Mail");
				Assert.Equal("Disabled", FacebookUserInfoDetailPanel.Instance.GiftButtonSprite.sprite2D.name);
				Assert.Contains("On poke done: True", lines);
				Assert.Contains("Social/Panel/Functions/Mail/Count: 0", lines);
			}
		}

		// A poke from the detail panel shows as sent and goes once, however often pressed; the other
		// player's mailbox pokes back, and the poke comes back to the first player's mailbox.
		[Fact]
		public void APokeShowsAsSentAndComesBack()
		{
			Seed();
			using (var jamie = Player(Jamie))
			{
				Login(jamie);
				var lines = jamie.Run("tap Ground/FacebookFriends/" + Alex, "wait 1", "tap Social/Detail/BG/Poke", "wait 1", "tap Social/Detail/BG/Poke", "wait 1");
				Assert.Equal("Disabled", FacebookUserInfoDetailPanel.Instance.PokeButtonSprite.sprite2D.name);
				Assert.Single(lines, l => l == "Poke User: " + Jamie + " -> " + Alex);
			}
			using (var alex = Player(Alex))
			{
				Login(alex);
				var lines = alex.Run("tap Social/Panel/Functions/Mail", "wait 1", "tap " + Mail + "/Button", "wait 1");
				Assert.Contains("On poke done: True", lines);
			}
			using (var jamie = Player(Jamie))
			{
				Login(jamie);
				var lines = jamie.Run("tap Social/Panel/Functions/Mail", "wait 1", "show Social/MailBox");
				Assert.Contains(Mail + "/UserName: Alex Kim", lines);
				Assert.Contains(Mail + "/Description: [FF0000]Poke! 9999", lines);
			}
		}

		// A poke to a friend who has no message record yet comes back failed.
		[Fact]
		public void APokeToAFriendWithoutARecordFails()
		{
			File.WriteAllText(Path.Combine(stubs, "parse.json"), "{ \"Neu\": [ { \"objectId\": \"j1\", \"FacebookID\": \"" + Jamie + "\", \"MAX_LENGTH\": 5 } ],"
				+ "\"Neu_User\": [ { \"objectId\": \"a2\", \"FacebookID\": \"" + Alex + "\" } ] }");
			using (var alex = Player(Alex))
			{
				Login(alex);
				var lines = alex.Run("tap Ground/FacebookFriends/" + Jamie, "wait 1", "tap Social/Detail/BG/Poke", "wait 1");
				Assert.Contains("On poke done: False", lines);
			}
		}

		// G3 after a friend left the friend list: the leaderboard read again (as the panel's login does)
		// leaves his ground picture, which opens a panel of his own and pokes him, not the user shown before.
		[Fact]
		public void AFormerFriendsPictureOpensHisOwnPanel()
		{
			Seed();
			using (var jamie = Player(Jamie))
			{
				Login(jamie);
				jamie.Run("tap Ground/FacebookFriends/" + Jamie, "wait 1", "tap Social/Detail/BG/Close", "wait 1");
				File.WriteAllText(Path.Combine(stubs, "facebook-graph.json"), "{ \"users\": [ { \"id\": \"" + Alex + "\", \"name\": \"Alex Kim\", \"friends\": [] }, "
					+ "{ \"id\": \"" + Jamie + "\", \"name\": \"Jamie Lee\", \"friends\": [] } ] }");
				LeaderboardSync.Instance.GetFacebookFriendList();
				var lines = jamie.Run("wait 3", "tap Ground/FacebookFriends/" + Alex, "wait 1", "show Social/Detail", "tap Social/Detail/BG/Poke", "wait 1");
				Assert.DoesNotContain("Social/Detail/BG/Name: Jamie Lee", lines);
				Assert.Contains("Poke User: " + Jamie + " -> " + Alex, lines);
			}
		}

		// The mailbox rows' done marks: a request is done once a gift went to the sender, a poke once it
		// was poked back; an untaken gift and the others keep their button.
		[Theory]
		[InlineData(", \"GiftReqGet\": [\"" + Jamie + "\"], \"GiftSend\": [\"" + Jamie + "\"]", "Send", true)]
		[InlineData(", \"GiftReqGet\": [\"" + Jamie + "\"]", "Send", false)]
		[InlineData(", \"PokeGet\": [\"" + Jamie + "\"], \"PokeContent\": [\"9999\"], \"PokeSend\": [\"" + Jamie + "\"]", "Poke", true)]
		[InlineData(", \"PokeGet\": [\"" + Jamie + "\"], \"PokeContent\": [\"9999\"]", "Poke", false)]
		[InlineData(", \"GiftGet\": [\"" + Jamie + "\"]", "Claim", false)]
		public void MailRowsAreDoneByWhatWasSent(string messages, string action, bool done)
		{
			Seed(messages);
			using (var alex = Player(Alex))
			{
				Login(alex);
				var lines = alex.Run("tap Social/Panel/Functions/Mail", "wait 1", "show Social/MailBox");
				Assert.Contains(Mail + "/Button/Label: " + action, lines);
				var row = Session.Find(Mail).GetComponent<MailItemController>();
				Assert.Equal(done, row.isActionDone);
				Assert.Equal(done, row.onButtonPressed == null);
			}
		}

		// Without a superball the button opens the friend list to ask for one; before the message list
		// came, the list stays hidden and the login shows, and the login's message list opens it. A
		// request reaches the friend's mailbox.
		[Fact]
		public void NoSuperballAsksAFriendForOne()
		{
			Seed();
			using (var alex = Player(Alex))
			{
				var lines = alex.Run("tap Social/Panel/Superball", "wait 1", "show Social");
				Assert.Contains("Error: empty message record!", lines);
				Assert.Contains("[Social/Panel/Login]", lines);
				Assert.DoesNotContain(lines, l => l.Contains("Content"));
				lines = Login(alex).Concat(alex.Run("show Social/MailBox")).ToList();
				Assert.Contains("Social/MailBox/Pivot/Title: REQUEST SUPERBALL", lines);
				Assert.Contains(Mail + "/UserName: Jamie Lee", lines);
				alex.Run("tap " + Mail + "/Button", "wait 1");
			}
			using (var jamie = Player(Jamie))
			{
				Login(jamie);
				var lines = jamie.Run("tap Social/Panel/Functions/Mail", "wait 1", "show Social/MailBox");
				Assert.Contains(Mail + "/Description: [FF0000]Help! Need a superball! ", lines);
			}
		}

		// G4: Google sign-in, then the leaderboard button reports the collection and the best length
		// (plus one) and shows the leaderboards.
		[Fact]
		public void GooglePlayReportsTheScores()
		{
			using (var game = Player(Alex, 41))
			{
				var lines = game.Run("tap Social/Panel/Google", "tap Social/Panel/Leaderboard", "wait 1");
				Assert.DoesNotContain("Not logged in yet", lines);
				Assert.Contains("Social.ReportScore LEADERBOARD_ID_COLLECTION: 0", lines);
				Assert.Contains("Social.ReportScore LEADERBOARD_ID_LENGTH: 42", lines);
				Assert.Contains("Social.ShowLeaderboardUI", lines);
			}
		}

		// The reports without UI (at the length label's tween end) wait for the sign-in, then send only
		// what changed; the leaderboard button signs in first when needed.
		[Fact]
		public void ReportsWithoutUIWaitForSignInAndChanges()
		{
			using (var game = Player(Alex, 41))
			{
				Func<List<string>> withoutUI = () =>
				{
					int from = game.Lines.Count;
					GameCenter.Instance.SetLeaderboardWithoutUI();
					game.Run("wait 1");
					return game.Lines.Skip(from).ToList();
				};
				Assert.DoesNotContain(withoutUI(), l => l.StartsWith("Social.ReportScore"));
				var lines = game.Run("tap Social/Panel/Leaderboard", "wait 1");
				Assert.Contains("Authenticating...", lines);
				Assert.Contains("Social.ReportScore LEADERBOARD_ID_LENGTH: 42", lines);
				Assert.Contains("SetLeaderboardWithoutUI: False", withoutUI());
				GameDataCenter.Instance.BribelixData.bribelixDynamic.data.totalLengthRecord = 50;
				lines = withoutUI();
				Assert.Contains("Social.ReportScore LEADERBOARD_ID_LENGTH: 51", lines);
				Assert.DoesNotContain("Social.ShowLeaderboardUI", lines);
			}
		}
	}
}
