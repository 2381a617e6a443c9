using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Holoville.HOTween;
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

		/// <summary>A returning player past the tutorial with 25 gems whose body holds the given segments, still growing; no spawns.</summary>
		static Game Returning(params string[] bodies)
		{
			var body = string.Join(",", bodies.Select((id, i) => "{'ID':'" + id + "','index':" + i + ",'growingTimeLeft':100,'moldTimeLeft':1000,'rottenTimeLeft':2000}"));
			var dir = Game.FolderWithSave("{'Body':[" + body + "],'isMusicMute':false,'isSoundMute':false,'RateUsPressed':false,'TutorialProgress':7,"
				+ "'Collection':[],'TimeStamp':'" + DateTime.Now.ToString("o") + "','BribelixDynamicData':{'Name':'Ann','totalLengthRecord':" + bodies.Length
				+ ",'totalGem':25,'currentFeedPackID':'FoodPack_Basic','currentFoodPatternID':'FoodPack_Basic1','isResearchLocked':false,'isCollectionLocked':false}}");
			var game = Game.Restart(dir);
			StopSpawns();
			return game;
		}

		/// <summary>No food but the test's own: the spawner paused, the flying foods finished.</summary>
		static void StopSpawns()
		{
			FeedSpawnController.Instance.Pause();
			foreach (var fly in Flying)
			{
				HOTween.Kill(fly.transform);
				fly.Finish();
			}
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
				Assert.All(flies, f => Assert.Contains(f.feedData.id, new[] { "FoodRegular_Small", "FoodGrow_Small", "FoodVolumeUp" }));
				// 720 across in the food's 4 seconds: 90 in half a second, short of the mouth's edge at x -40.
				var fly = flies.First(f => f.transform.localPosition.x < -140 && f.collider.enabled); // not knocked back
				float x = fly.transform.localPosition.x;
				game.Run("wait 0.5");
				Assert.Equal(90f, fly.transform.localPosition.x - x, 0);
			}
		}

		// B1: a pattern fetched while the spawner is paused (a body grown or cut meanwhile) waits for the
		// resume, every stream of it; the pattern dice reads the filled columns, skipping an empty one.
		[Fact]
		public void PatternFetchedWhilePausedWaitsForTheResume()
		{
			using (var game = Returning())
			{
				var spawner = FeedSpawnController.Instance;
				spawner.OnBodyCountChange(null);
				game.Run("wait 3");
				Assert.Empty(Flying);
				spawner.FetchLevelPattern(new FoodpackPatternProgressionData { FoodPack = "FoodPack_Basic1", BasicFood = "FoodRegular_Small", Level = 1,
					Pattern2 = "P_Zigzag", Pattern2Prob = "100", SpawnRate = 0.5f, SpeedMultiplier = 1, Special1 = "SP_Power", Special1Spawn = 1 });
				Assert.Equal("P_Zigzag", spawner.transform.Find("0").GetComponent<FeedSpawn>().subPatternName);
				game.Run("wait 3");
				Assert.Empty(Flying);
				spawner.Resume();
				game.Run("wait 3");
				Assert.NotEmpty(Flying);
			}
		}

		// B1: a level table spawns each food by its weight; the pool's ResetAll takes back the flies out
		// and leaves the idle ones filed once.
		[Fact]
		public void LevelTableSpawnsByWeightAndPoolResetTakesBackTheFliesOut()
		{
			using (var game = Returning())
			{
				var level = new GameObject("Level").AddComponent<FeedSpawn>();
				level.transform.parent = FeedSpawnController.Instance.transform;
				level.SetFeedSpawnByFoodPackLevelData(FeedSpawnController.Instance, new FoodPackProgressionData { SpawnRate = 100, FoodRegular_Small = 1, FoodRegular_Medium = 1 });
				UnityEngine.Random.seed = 5;
				int small = 0;
				for (int i = 0; i < 200; i++)
				{
					level.CheckFeedSpawn();
					if (level.feedToSpawn.id == "FoodRegular_Small") small++;
				}
				Assert.InRange(small, 80, 120);
				var pool = FoodPoolController.Instance;
				foreach (var fly in Flying.Take(10))
				{
					HOTween.Kill(fly.transform);
					fly.Finish();
				}
				pool.ResetAll();
				Assert.Equal(0, pool.FlyCount);
				Assert.Equal(pool.transform.childCount, pool._availableItemDict.Values.Sum(l => l.Count));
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
				Assert.InRange(Vector3.Distance(new Vector3(-360, 200, 0), fly.transform.localPosition), 0f, 0.5f);
				game.Run("wait 0.8");
				Assert.InRange(Vector3.Distance(new Vector3(-120, 260, 0), fly.transform.localPosition), 0f, 0.5f);
			}
		}

		// B2: food meeting the shut mouth is knocked back; pressed, the mouth opens and eats what comes,
		// counted in the HUD and in the eat gauge.
		[Fact]
		public void PressedMouthEatsFoodCountedInTheHud()
		{
			using (var game = new Game())
			{
				game.EnterNewGame();
				var lines = game.Run("wait 3");
				Assert.Contains(lines, l => l.EndsWith("plays SFX_FoodHit"));
				lines = game.Run("press " + Mouth, "wait 3", "release " + Mouth, "show HUD/Hud/FoodEatenPanel");
				Assert.Contains(lines, l => l.EndsWith("plays SFX_BribelixEat"));
				int eaten = int.Parse(lines.Single(l => l.StartsWith("HUD/Hud/FoodEatenPanel/FoodRegular_Small/Count: ")).Split(' ').Last());
				Assert.InRange(eaten, 1, Data.maxFoodCapacity);
				Assert.InRange(HudController.Instance.eatGauge.currentEatingCount, 1, eaten + 1);
			}
		}

		// Eat gauge: maxFoodCapacity foods keep the mouth shut; each recovery interval gives back
		// foodRecoveryAmount, and below capacity the mouth opens again.
		[Fact]
		public void FullEatGaugeKeepsTheMouthShutUntilItRecovers()
		{
			using (var game = Returning())
			{
				var gauge = HudController.Instance.eatGauge;
				for (int i = 0; i < Data.maxFoodCapacity; i++) gauge.OnFoodEaten(null);
				Assert.True(HeadController.Instance.IsEatGaugeFull);
				game.Run("press " + Mouth, "wait 1", "release " + Mouth);
				Assert.Equal(0f, HeadController.Instance.GetCurrentRatio());
				game.Run("wait " + Data.foodRecoveryInterval);
				Assert.Equal(Data.maxFoodCapacity - Data.foodRecoveryAmount, gauge.currentEatingCount);
				Assert.False(HeadController.Instance.IsEatGaugeFull);
				game.Run("press " + Mouth, "wait 1");
				Assert.Equal(0.8f, HeadController.Instance.GetCurrentRatio(), 2);
			}
		}

		// Eat gauge in real time: ticks with nothing to recover still count, the full-recovery estimate
		// counts the time to the next tick once, and a pause recovers its ticks and keeps the next one on time.
		[Fact]
		public void EatGaugeRecoversOnTimeThroughAPause()
		{
			using (var game = Returning())
			{
				var gauge = HudController.Instance.eatGauge;
				float interval = Data.foodRecoveryInterval;
				game.Run("wait " + 2.5f * interval);
				for (int i = 0; i < 3; i++) gauge.OnFoodEaten(null);
				float left = gauge.GetEatGaugeAllRecoverTime();
				Assert.InRange(left, 2 * interval, 3 * interval);
				game.Run("pause", "wait " + 1.3f * interval, "resume");
				left -= 1.3f * interval + 2 * Engine.FrameStep;
				Assert.InRange(gauge.GetEatGaugeAllRecoverTime(), left - 0.1f, left + 0.1f);
				game.Run("wait " + (left - 0.2f));
				Assert.Equal(1, gauge.currentEatingCount);
				game.Run("wait 0.4");
				Assert.Equal(0, gauge.currentEatingCount);
			}
		}

		// Resting: a mouth held open maxOpenDuration (5 s) closes and refuses to open for
		// restingTimeForOpeningOverMax (2 s), then opens again.
		[Fact]
		public void MouthHeldOpenTooLongRests()
		{
			using (var game = Returning())
			{
				var head = HeadController.Instance;
				game.Run("press " + Mouth, "wait 5.5", "release " + Mouth);
				Assert.True(head.IsInRestingCD);
				float ratio = head.GetCurrentRatio();
				var lines = game.Run("press " + Mouth, "wait 0.5", "release " + Mouth);
				Assert.Contains("ShowWarningMsg", lines);
				Assert.True(head.GetCurrentRatio() < ratio);
				game.Run("wait 1.5");
				Assert.False(head.IsInRestingCD);
				game.Run("press " + Mouth, "wait 1");
				Assert.Equal(0.8f, head.GetCurrentRatio(), 2);
			}
		}

		// B3: enough food fills the level's grow bar: the first level's body grows with its effects, the
		// record rises and the length label counts it once the camera is back at the head, which eats again.
		[Fact]
		public void EatenPointsGrowANewSegment()
		{
			using (var game = new Game())
			{
				game.EnterNewGame();
				var lines = game.Run("wait 3", "press " + Mouth, "wait 4", "release " + Mouth, "wait 6");
				Assert.Contains("Update length record: 1", lines);
				Assert.Equal("Body_Leaf01", Segment(0).bodyData.id);
				Assert.Equal(BodyController.Instance.bodyCount, Data.totalLengthRecord);
				lines = game.Run("show Popups/NewBodyPage", "tap Popups/NewBodyPage/NewBody/CloseButton", "wait 1");
				Assert.Contains("Popups/NewBodyPage/NewBody/BodyName: Leaf part", lines);
				// The camera rests on the new segment, on its soil, until the fast scroll takes it back to the head.
				Assert.Equal(Segment(0).transform.position.y, Session.Find("Cameras/Camera").transform.position.y, 1);
				int length = BodyController.Instance.bodyCount + 1;
				lines = game.Run("tap Cameras/Camera/FastScroll/Root", "wait 3", "show HUD/ScorePanel", "press " + Mouth, "wait 1.5");
				Assert.Contains("HUD/ScorePanel/LengthPanel/LengthLabel/Label: " + length, lines);
				Assert.Contains("Audio: 0 plays SFX_BribelixOpen", lines);
				Assert.Contains("Audio: 1 plays SFX_BribelixEat", lines);
			}
		}

		// Grow bar: each food adds its GrowPoint, never below 0; reaching the level's GrowBar grows a
		// segment and empties the bar. Past the level table's end its last row counts (GrowBar 5).
		[Theory]
		[InlineData(0, new[] { 1, 1 }, 2, 0)]
		[InlineData(0, new[] { 1, 2 }, 0, 1)]
		[InlineData(0, new[] { 2, -5 }, 0, 0)]
		[InlineData(7, new[] { 3, 1 }, 4, 7)]
		[InlineData(7, new[] { 3, 2 }, 0, 8)]
		public void GrowPointsFillTheLevelsGrowBar(int bodies, int[] points, int left, int count)
		{
			using (var game = Returning(Enumerable.Repeat("Body_Leaf01", bodies).ToArray()))
			{
				foreach (int point in points)
				{
					var fly = new GameObject().AddComponent<FoodFly>();
					fly.feedData = GameDataCenter.Instance.FeedData.GetFeedDataByID("FoodRegular_Small");
					fly.feedData.staticData.GrowPoint = point;
					BodyController.Instance.OnFeedEaten(fly);
				}
				Assert.Equal(left, Data.eatenPoint);
				Assert.Equal(count, BodyController.Instance.bodyCount);
			}
		}

		// Mutation roll: a dice of 0..99 against the rates summed from the last mutation back (plus the
		// item bonus); a rate of 100 always mutates, 0 never; past the table the last row rolls.
		[Theory]
		[InlineData(1, 100, 0, 0, "Body_Gold")]
		[InlineData(1, 0, 0, 0, "Body_Leaf02")]
		[InlineData(2, 100, 100, 0, "Body_Crystal")]
		[InlineData(2, 0, 0, 100, "Body_Crystal")]
		[InlineData(9, 0, 0, 0, "Body_Stone01")]
		public void MutationRollPicksTheBody(int level, int rateA, int rateB, int bonus, string body)
		{
			using (var game = Returning())
			{
				var rows = GameDataCenter.Instance.BribelixData.bribelixLevel.levelDataList;
				var row = rows[Math.Min(level, rows.Count - 1)];
				row.MutationRateA = rateA;
				row.MutationRateB = rateB;
				ItemEffectManager.Instance.dynamicData.mutationRateDicePlus = bonus;
				for (int i = 0; i < 20; i++)
					Assert.Equal(body, GameDataCenter.Instance.BribelixData.bribelixLevel.GetBodyDataByLevel(level).id);
			}
		}

		// B4: a segment grows on its timer with a countdown; taps within CLICK_LOCK_DURATION take one second
		// off; grow up now with too few gems warns and leaves it growing, confirmed it spends the gems and finishes it.
		[Fact]
		public void GrowingSegmentCountsDownBoostsAndGrowsUpNow()
		{
			using (var game = Returning("Body_Leaf01"))
			{
				var body = Segment(0);
				var lines = game.Run("show Bribelix/BodyParts/Body/0");
				Assert.Contains("Bribelix/BodyParts/Body/0/CD/Label: " + TimeSpan.FromSeconds(body._growingTimeLeft).ToString("mm\\:ss"), lines);
				Assert.Contains("Bribelix/BodyParts/Body/0/GrowUpNOWButton/Price: 10", lines);
				float left = body._growingTimeLeft;
				game.Run("tap Bribelix/BodyParts/Body/0", "tap Bribelix/BodyParts/Body/0");
				Assert.Equal(left - 1, body._growingTimeLeft);
				Data.totalGem = 5;
				lines = game.Run("tap Bribelix/BodyParts/Body/0/GrowUpNOWButton/Button", "wait 1", "tap Popups/MessageBox/NORMAL/Button", "show Shop/Warning");
				Assert.Contains("Shop/Warning/Label: Need more coin/gem!", lines);
				Assert.True(body.IsGrowing);
				Data.totalGem = 25;
				lines = game.Run("tap Bribelix/BodyParts/Body/0/GrowUpNOWButton/Button", "wait 1", "show Popups/MessageBox",
					"tap Popups/MessageBox/NORMAL/Button", "wait 1");
				Assert.Contains("Popups/MessageBox/NORMAL/Message: Grow up now?", lines);
				Assert.False(body.IsGrowing);
				Assert.Equal(15, Data.totalGem);
			}
		}

		// B3: segments tailed within one coin animation each pay their own price (TotalBodyScore).
		[Fact]
		public void TailedSegmentsEachPayTheirPrice()
		{
			using (var game = Returning("Body_Leaf01", "Body_Root01"))
			{
				int coins = Data.totalCoin;
				TotalBodyScore.Instance.PlayTailBodyScore(Segment(0).gameObject);
				game.Run("wait 0.5");
				TotalBodyScore.Instance.PlayTailBodyScore(Segment(1).gameObject);
				game.Run("wait 2");
				Assert.Equal(coins + 5 + 12, Data.totalCoin);
			}
		}

		// Length cap: a body grown to maxBodyLength shows the CAP hint and the mouth refuses until "length up" is bought;
		// then it grows on past the level table's six rows, the next segment on its own soil.
		[Fact]
		public void BodyAtItsMaxLengthShutsTheMouthUntilLengthUp()
		{
			using (var game = Returning(Enumerable.Repeat("Body_Leaf01", 6).ToArray()))
			{
				Data.maxBodyLength = 7;
				FeedOpenMouth(game, "FoodGrow_Small");
				game.Run("wait 6", "tap Popups/NewBodyPage/NewBody/CloseButton", "wait 1", "tap Cameras/Camera/FastScroll/Root", "wait 3");
				StopSpawns(); // the growing effect's end resumed them
				var lines = game.Run("press " + Mouth, "wait 1", "release " + Mouth, "show Bribelix/HeadParts/HeadHint");
				Assert.Contains("[Bribelix/HeadParts/HeadHint/CAP]", lines);
				Assert.Equal(0f, HeadController.Instance.GetCurrentRatio());
				lines = game.Run("tap Shop/ItemShop/Items/Grid/2ITEM_LENGTH_UP_5", "wait 1", "tap Shop/ItemShop/DetailBox/BG/OK", "wait 1", "show Bribelix/HeadParts/HeadHint");
				Assert.DoesNotContain("[Bribelix/HeadParts/HeadHint/CAP]", lines);
				FeedOpenMouth(game, "FoodGrow_Small");
				game.Run("wait 3");
				Assert.Equal(8, BodyController.Instance.bodyCount);
				Assert.Same(GroundController.Instance.GetSoilFromLength(7), Segment(7).soil);
			}
		}

		// Growing time: a new segment takes its level's GrowingTime, the last row's past the table.
		[Theory]
		[InlineData(0, 10)]
		[InlineData(3, 40)]
		[InlineData(7, 60)]
		public void SegmentGrowsForItsLevelsTime(int bodies, int time)
		{
			using (var game = Returning(Enumerable.Repeat("Body_Leaf01", bodies).ToArray()))
			{
				var body = BodyController.Instance.TailBody(GameDataCenter.Instance.BodyData.GetDataFromBodyID("Body_Leaf01")).GetComponent<Body>();
				Assert.Equal(time, body._fullGrowingTime);
				Assert.Equal(time, body._growingTimeLeft);
			}
		}

		/// <summary>The state a function food changes, in the form of the expectation's first word.</summary>
		static string State(string kind)
		{
			switch (kind)
			{
				case "head": return "head " + Data.currentHeadSpeedFactor + (Session.Find("Bribelix/HeadParts/HeadSFX/ICE/Ice_Feet").activeSelf ? " ice" : "");
				case "food": return "food " + Data.currentFoodSpeedFactor;
				case "spawns": return "spawns " + string.Join(" ", FeedSpawnController.Instance.GetComponentsInChildren<FeedSpawn>().Select(f => f.name));
				default: return "pattern " + FeedSpawnController.Instance.currentPatternData.FoodPack;
			}
		}

		// B5: a ruby eaten grows a segment at once (GrowBodySequence), emptying the grow bar.
		[Fact]
		public void RubyGrowsASegmentAtOnce()
		{
			using (var game = Returning())
			{
				var lines = FeedOpenMouth(game, "FoodGrow_Small");
				Assert.Contains("EatFunctionFood: GrowBody, 1, 0", lines);
				Assert.Equal(1, BodyController.Instance.bodyCount);
				Assert.Equal(0, Data.eatenPoint);
			}
		}

		// Function foods: the food's function names the effect; timed ones end after their duration.
		[Theory]
		[InlineData("FoodVolumeUp", "head 2", "head 1")]
		[InlineData("FoodBodySpeedDown", "head 0.5 ice", "head 1")]
		[InlineData("FoodSpeedUp", "food 2", "food 1")]
		[InlineData("FoodChangePack", "spawns FoodRegular_Large FoodGrow_Small", "spawns 0 0SP1")]
		[InlineData("FoodStar", "pattern FoodPack_Star", "pattern FoodPack_Basic1")]
		public void FunctionFoodCastsItsEffect(string food, string during, string after)
		{
			using (var game = Returning())
			{
				string kind = during.Split(' ')[0];
				FeedOpenMouth(game, food);
				Assert.Equal(during, State(kind));
				game.Run("wait 10");
				Assert.Equal(after, State(kind));
			}
		}

		// B6: a bomb eaten brings the revive offer (free at one segment); taking it revives, the body stays.
		[Fact]
		public void BombBringsTheReviveOfferAndFreeReviveGoesOn()
		{
			using (var game = Returning("Body_Leaf01"))
			{
				var lines = FeedOpenMouth(game, "FoodBomb_1");
				Assert.Contains("Eat Bomb: 1", lines);
				lines = game.Run("wait 3", "show HUD/Revive");
				Assert.Contains("HUD/Revive/Root/Condition: Revive for free", lines);
				Assert.Contains("[HUD/Revive/Root/Confirm]", lines);
				lines = game.Run("tap HUD/Revive/Root/Confirm", "wait 2", "show HUD/Revive");
				Assert.DoesNotContain("[HUD/Revive/Root/Confirm]", lines);
				Assert.Equal(1, BodyController.Instance.bodyCount);
				Assert.Equal("", Data.isWaitingBombDecisionOfParam);
				Assert.True(TouchDetect.Instance.canPress);

				// A second shake (another bomb or ice) started while one bounces leaves the camera where it was.
				var camera = TouchDetect.Instance.ControlCamera.transform;
				float y = camera.localPosition.y;
				HeadAnimationTriggers.Instance.OnBombShake();
				game.Run("wait 0.5");
				HeadAnimationTriggers.Instance.OnBombShake();
				game.Run("wait 3");
				Assert.Equal(y, camera.localPosition.y, 2);

				// The bomb put the idle hint away; the next touch brings it back, and it shows after a rest in the soil.
				const string touch = "Cameras/Camera/TouchDetect";
				game.Run("press " + touch, "drag " + touch + " 0 400", "wait 0.5", "release " + touch, "wait 11");
				Assert.Equal(CameraMover.ECameraMode.Soil, CameraMover.Instance.cameraMode);
				Assert.True(TouchDetect.Instance.IdleHint.activeSelf);
			}
		}

		// Revive choices by the level's Revive: cancel lets the bomb cut; the video (AD) revives; the
		// unpaid purchase (IAP) leaves the decision open; a karma bomb cuts with no offer.
		[Theory]
		[InlineData("FoodBomb_1", 1, "Cancel", 0, "")]
		[InlineData("FoodBomb_1", 2, "Confirm", 2, "")]
		[InlineData("FoodBomb_1", 3, "Confirm", 3, "1")]
		[InlineData("FoodKarmaBomb", 1, null, 0, "")]
		public void ReviveChoiceEndsAsTheCodeSays(string bomb, int bodies, string choice, int left, string pending)
		{
			using (var game = Returning(Enumerable.Repeat("Body_Leaf01", bodies).ToArray()))
			{
				FeedOpenMouth(game, bomb);
				var lines = game.Run("wait 3", "show HUD/Revive");
				Assert.Equal(choice != null, lines.Contains("[HUD/Revive/Root/Confirm]"));
				if (choice != null) game.Run("tap HUD/Revive/Root/" + choice);
				game.Run("wait 5");
				Assert.Equal(left, BodyController.Instance.bodyCount);
				Assert.Equal(pending, Data.isWaitingBombDecisionOfParam);
			}
		}
	}
}
