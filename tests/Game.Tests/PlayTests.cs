using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Host;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class PlayTests
	{
		const string Mouth = "Bribelix/HeadParts/EatCollider";

		static BribelixDynamicData Data { get { return GameDataCenter.Instance.BribelixData.bribelixDynamic.data; } }

		static List<FoodFly> Flying
		{
			get { return FoodPoolController.Instance.GetComponentsInChildren<FoodFly>().Where(f => f.isFlying).ToList(); }
		}

		static Body Segment(int index) { return Session.Find("Bribelix/BodyParts/Body/" + index).GetComponent<Body>(); }

		/// <summary>A returning player past the tutorial whose body holds the given segments, still growing.</summary>
		static Game Returning(params string[] bodies)
		{
			var dir = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(dir);
			var body = string.Join(",", bodies.Select((id, i) => "{'ID':'" + id + "','index':" + i + ",'growingTimeLeft':100,'moldTimeLeft':1000,'rottenTimeLeft':2000}"));
			File.WriteAllText(Path.Combine(dir, "Save.txt"), "{'Body':[" + body + "],'isMusicMute':false,'isSoundMute':false,'TutorialProgress':7,"
				+ "'Collection':[],'TimeStamp':'" + DateTime.Now.ToString("o") + "','BribelixDynamicData':{'Name':'Ann','totalLengthRecord':" + bodies.Length
				+ ",'currentFeedPackID':'FoodPack_Basic','currentFoodPatternID':'FoodPack_Basic1','isResearchLocked':false,'isCollectionLocked':false}}");
			var game = new Game(dir);
			game.Run("wait 1", "tap Opening", "wait 3");
			return game;
		}

		/// <summary>Sends one food of the table across the band at mid height, with the mouth held open, until it has passed.</summary>
		static List<string> FeedOpenMouth(Game game, string foodId)
		{
			var lines = game.Run("press " + Mouth, "wait 1");
			FeedController.Instance.GenerateFly(GameDataCenter.Instance.FeedData.GetFeedDataByID(foodId), 0.5f);
			lines.AddRange(game.Run("wait 2.5", "release " + Mouth));
			return lines;
		}

		// B1: the first level's pattern sends its basic food and special from the pool across the band.
		[Fact]
		public void FoodSpawnsByTheLevelPatternAndFlies()
		{
			using (var game = new Game())
			{
				game.EnterNewGame();
				game.Run("wait 3");
				Assert.Equal(1, FeedSpawnController.Instance.currentPatternData.Level);
				var flies = Flying;
				Assert.NotEmpty(flies);
				Assert.All(flies, f => Assert.Contains(f.feedData.id, new[] { "FoodRegular_Small", "FoodGrow_Small" }));
				var fly = flies[0];
				float x = fly.transform.localPosition.x;
				game.Run("wait 0.5");
				Assert.InRange(fly.transform.localPosition.x - x, 80f, 100f);
			}
		}

		// PathSpeed: a food with a named path goes node by node, each leg taking its element's time.
		[Fact]
		public void PathFoodGoesNodeByNodeOnItsSpeeds()
		{
			using (var game = Returning())
			{
				FeedController.Instance.GenerateFly(GameDataCenter.Instance.FeedData.GetFeedDataByID("FoodRegular_Large"), 0.5f);
				var fly = Flying.Single(f => f.feedData.id == "FoodRegular_Large");
				game.Run("wait 0.82");
				Assert.Equal(new Vector3(-360, 200, 0), fly.transform.localPosition);
				game.Run("wait 0.8");
				Assert.Equal(new Vector3(-120, 260, 0), fly.transform.localPosition);
			}
		}
	}
}
