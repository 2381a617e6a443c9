using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Host;
using Xunit;

namespace Game.Tests
{
	public class CutTests
	{
		const string Touch = "Cameras/Camera/TouchDetect";
		const string Pot = "ResultScreen/BG/Pot";

		static BribelixDynamic Dynamic { get { return GameDataCenter.Instance.BribelixData.bribelixDynamic; } }

		static Body Segment(int index) { return Session.Find("Bribelix/BodyParts/Body/" + index).GetComponent<Body>(); }

		/// <summary>
		/// A returning player past the tutorial with 100 coins, the given worm tokens, the collection and the
		/// segments (id, seconds left to grow, mold status), in the soil view where a swipe cuts.
		/// </summary>
		static Game Returning(int tokens, string[] collection, params (string id, int growing, string mold)[] bodies)
		{
			var body = string.Join(",", bodies.Select((b, i) => "{'ID':'" + b.id + "','index':" + i + ",'growingTimeLeft':" + b.growing
				+ ",'moldStatus':'" + b.mold + "','moldTimeLeft':1000,'rottenTimeLeft':2000}"));
			var dir = Game.FolderWithSave("{'Body':[" + body + "],'isMusicMute':false,'isSoundMute':false,'RateUsPressed':false,'TutorialProgress':7,"
				+ "'Collection':['" + string.Join("','", collection.Where(c => c.Length > 0)) + "'],'TimeStamp':'" + DateTime.Now.ToString("o") + "','BribelixDynamicData':{'Name':'Ann',"
				+ "'totalCoin':100,'totalGem':25,'totalWormTokens':" + tokens + ",'totalLengthRecord':" + bodies.Length
				+ ",'currentFeedPackID':'FoodPack_Basic','currentFoodPatternID':'FoodPack_Basic1','isResearchLocked':false,'isCollectionLocked':false}}");
			var game = Game.Restart(dir);
			game.Run("press " + Touch, "drag " + Touch + " 0 400", "wait 0.5", "release " + Touch, "wait 2");
			return game;
		}

		static Game Mature(int tokens = 0)
		{
			return Returning(tokens, new[] { "Body_Leaf01" }, ("Body_Leaf01", 0, "NORMAL"), ("Body_Leaf02", 0, "NORMAL"), ("Body_Root01", 0, "NORMAL"));
		}

		/// <summary>A swipe from x0 to x1 at the height y of the segments' screen positions (screen y plus the camera's), on the screen.</summary>
		static List<string> Swipe(Game game, float y, float x0 = 100, float x1 = 600, float dy = 0)
		{
			float at = y - TouchDetect.Instance.ControlCamera.transform.localPosition.y;
			Assert.InRange(at, 0, UnityEngine.Screen.height);
			return game.Run(string.Format(CultureInfo.InvariantCulture, "swipe {0} {1} {2} {3}", x0, at, x1, at + dy));
		}

		/// <summary>A swipe between segments index-1 and index, then the whole result sequence.</summary>
		static List<string> CutAt(Game game, int index)
		{
			float y = (Segment(index - 1).screenPos.y + Segment(index).screenPos.y) / 2;
			var lines = Swipe(game, y);
			for (int i = 0; i < 30; i++) lines.AddRange(game.Run("wait 0.5", "show ResultScreen/BG/PopupBody"));
			lines.AddRange(game.Run("show ResultScreen"));
			return lines;
		}

		// C1: a swipe cuts the body there; the segments drop into the pot, pop up with their price, the
		// coins and worm tokens are paid, new bodies join the collection; back moves the pot down and
		// play goes on with the shorter body.
		[Fact]
		public void SwipeCutsTheBodyAndThePotPaysForTheSegments()
		{
			using (var game = Mature())
			{
				Session.Find("ResultScreen/Cutter").GetComponent<CutController>().closeUpOffset = new UnityEngine.Vector3(40, 0, 0);
				var lines = CutAt(game, 1);
				Assert.Contains("ShowSlash: 1", lines);
				Assert.Contains("ResultScreen/BG/PopupBody/ScoreHintLabel(Clone): +8", lines);
				Assert.Contains("ResultScreen/BG/PopupBody/ScoreHintLabel(Clone): +12", lines);
				Assert.Contains("ResultScreen/BG/Pot/ScorePanel/Money/Number: 20", lines);
				Assert.Contains("ResultScreen/BG/Pot/ScorePanel/LengthLabel/Number: 2", lines);
				Assert.Equal(120, Dynamic.totalCoin);
				Assert.Equal(2, Dynamic.data.totalWormTokens);
				Assert.Contains("Body_Root01", CollectionController.Instance.BodydataCollection.Keys);
				Assert.Equal(new[] { "Body_Leaf02", "Body_Root01" }, Dynamic.data.newCollectionID);

				lines = game.Run("tap ResultScreen/BG/BackButton", "wait 3", "show");
				Assert.Equal(1, BodyController.Instance.bodyCount);
				Assert.DoesNotContain(lines, l => l.StartsWith("ResultScreen/BG"));
				Assert.Contains("HUD/TotalBodyScore/coinScoreLabel: 120", lines);

				// The next slash shows the close-up at the same offset, not shifted once more.
				foreach (var dy in new[] { " 0 400", " 0 -400" }) game.Run("press " + Touch, "drag " + Touch + dy, "wait 0.5", "release " + Touch, "wait 2");
				Assert.Contains("ShowSlash: 0", Swipe(game, Segment(0).screenPos.y + 1));
				Assert.Equal(40f, Session.Find("ResultScreen/Cutter/Sfx_CloseUp(Clone)").transform.localPosition.x);
			}
		}

		// E6 on the result screen: its money label counts up to the player's coins after the cut, whether the
		// one coin (worth 50) is worth more or less than the cut pays, then follows them (here the cheat's 1000).
		[Theory]
		[InlineData("Body_Leaf02", 108)]
		[InlineData("Body_Crystal", 180)]
		public void ResultMoneyLabelFollowsTheCoins(string cut, int coins)
		{
			using (var game = Returning(0, new[] { "Body_Leaf01" }, ("Body_Leaf01", 0, "NORMAL"), (cut, 0, "NORMAL")))
			{
				var lines = CutAt(game, 1);
				Assert.Equal(coins, Dynamic.totalCoin);
				Assert.Equal("ResultScreen/BG/MoneyLabel: " + coins, lines.Last(l => l.StartsWith("ResultScreen/BG/MoneyLabel: ")));
				Assert.Contains("ResultScreen/BG/MoneyLabel: " + (coins + 1000), game.Run("tap CHEAT/MoneyPlus1000", "show ResultScreen/BG"));
			}
		}
			// C2: the result screen's shares, with the best length plus one: Facebook posts when signed in (the
		// stand-in signs in its user); Twitter asks for its sign-in first and posts on the next tap.
		[Fact]
		public void ResultSharesPostToFacebookAndTwitter()
		{
			using (var game = Mature())
			{
				Facebook.FB.Login("", null);
				CutAt(game, 2);
				var lines = game.Run("tap " + Pot + "/SocialPanel/FacebookButton", "wait 3", "tap " + Pot + "/SocialPanel/TwitterButton", "wait 3",
					"tap " + Pot + "/SocialPanel/TwitterButton", "wait 1");
				Facebook.FB.Logout();
				Assert.Contains(lines, l => l.StartsWith("Facebook post: ") && l.Contains(" 4mm ") && l.EndsWith("[http://link.example/game]"));
				Assert.Contains(lines, l => l.StartsWith("Twitter post: ") && l.Contains(" 4mm "));
			}
		}

		// C3: with worm tokens a length booster takes its price and the body grows by its length once the
		// screen closes; a booster dearer than the tokens is refused and nothing changes.
		[Fact]
		public void LengthBoosterGrowsTheBodyWithTokensAndRefusesWithout()
		{
			using (var game = Mature(tokens: 1))
			{
				CutAt(game, 1);
				Assert.Equal(3, Dynamic.data.totalWormTokens);
				game.Run("tap " + Pot + "/SocialPanel/Boosters/Booster3", "wait 5");
				Assert.Equal(3, Dynamic.data.totalWormTokens);
				Assert.Equal(1, BodyController.Instance.bodyCount);

				var lines = game.Run("tap " + Pot + "/SocialPanel/Boosters/Booster2", "wait 10", "show ResultScreen");
				Assert.Equal(0, Dynamic.data.totalWormTokens);
				Assert.Contains("FastGrowAfterFinish", lines);
				Assert.Equal(4, BodyController.Instance.bodyCount);
				Assert.DoesNotContain(lines, l => l.StartsWith("ResultScreen/BG"));
			}
		}

		// C3, F7: below the boosters' open length (3) their lock mask says the length they need.
		[Fact]
		public void LockedBoostersSayTheLengthTheyNeed()
		{
			using (var game = Returning(0, new[] { "Body_Leaf01" }, ("Body_Leaf01", 0, "NORMAL"), ("Body_Leaf02", 0, "NORMAL")))
				Assert.Contains(Pot + "/SocialPanel/Boosters/Mask/Text: Reach length 3 to unlock.", CutAt(game, 1));
		}
			// Which segment a swipe hits: the first one, from the head down, whose screen height lies below the
		// swipe, and only for a sideways swipe that crosses the body (above the first one, with the camera
		// dragged up from the soil view's top, and below the last one, with it dragged down).
		[Theory]
		[InlineData(0, 100, 600, 0, 0)]
		[InlineData(2, 600, 100, 0, 2)]
		[InlineData(3, 100, 600, 0, -1)]
		[InlineData(1, 100, 300, 0, -1)]
		[InlineData(1, 300, 420, 300, -1)]
		public void SwipeSlashesTheFirstSegmentBelowIt(int gap, float x0, float x1, float dy, int slashed)
		{
			using (var game = Mature())
			{
				if (gap == 0 || gap == 3) game.Run("press " + Touch, "drag " + Touch + (gap == 0 ? " 0 -400" : " 0 400"), "wait 0.5", "release " + Touch, "wait 2");
				float y = gap == 0 ? Segment(0).screenPos.y + 1 : gap == 3 ? Segment(2).screenPos.y - 1
					: (Segment(gap - 1).screenPos.y + Segment(gap).screenPos.y) / 2;
				var lines = Swipe(game, y, x0, x1, dy);
				if (slashed < 0) Assert.DoesNotContain(lines, l => l.StartsWith("ShowSlash"));
				else Assert.Contains("ShowSlash: " + slashed, lines);
			}
		}

		// The money of a cut segment: a grown one pays its selling price; a growing one pays the immature
		// price and a rotten one the rotten price, but only once their bad or dead body is in the collection
		// (the first one is a new collection entry and pays nothing). A body not yet collected becomes new.
		[Theory]
		[InlineData(0, "NORMAL", "", 8, "Body_Leaf02")]
		[InlineData(0, "NORMAL", "Body_Leaf02", 8, null)]
		[InlineData(100, "NORMAL", "Body_Common02_Bad", 1, null)]
		[InlineData(100, "NORMAL", "", 0, "Body_Common02_Bad")]
		[InlineData(0, "ROTTEN", "Body_Common03_Dead", 2, null)]
		public void CutSegmentPaysByItsState(int growing, string mold, string collected, int money, string newBody)
		{
			using (var game = Returning(0, new[] { "Body_Leaf01", collected }, ("Body_Leaf01", 0, "NORMAL"), ("Body_Leaf02", growing, mold)))
			{
				Assert.Equal(mold == "ROTTEN", Segment(1).IsRotten);
				CutAt(game, 1);
				Assert.Equal(100 + money, Dynamic.totalCoin);
				Assert.Equal(newBody == null ? new string[0] : new[] { newBody }, Dynamic.data.newCollectionID);
			}
		}
	}
}
