using System;
using System.IO;
using System.Linq;
using Host;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Game.Tests
{
	public class SaveTests
	{
		static Game Growing(float left, double offlineSeconds = 0)
		{
			return MenusTests.Returning(s =>
			{
				s["Body"] = JArray.Parse("[{'ID':'Body_Leaf01','index':0,'growingTimeLeft':" + left + ",'moldTimeLeft':5000,'rottenTimeLeft':9000}]");
				s["TimeStamp"] = DateTime.Now.AddSeconds(-offlineSeconds);
			});
		}

		static Body Segment { get { return Session.Find("Bribelix/BodyParts/Body/0").GetComponent<Body>(); } }

		static JObject SaveOf(Game game) { return JObject.Parse(File.ReadAllText(Path.Combine(game.DataDir, "Save.txt"))); }

		// F8: leaving the app saves, and so does quitting; the next start loads the save and catches the
		// growing body up by the time the game was closed.
		[Fact]
		public void SavesOnPauseAndQuitAndLoadsWithTheOfflineTime()
		{
			string dir;
			using (var game = Growing(100))
			{
				var file = Path.Combine(game.DataDir, "Save.txt");
				File.Delete(file);
				game.Run("wait 1", "pause");
				Assert.True(File.Exists(file));
				game.Run("resume", "wait 1");
				File.Delete(file);
				game.Run("quit");
				var saved = SaveOf(game);
				Assert.InRange((float)saved["Body"][0]["growingTimeLeft"], 90f, 100f);
				saved["TimeStamp"] = DateTime.Now.AddSeconds(-50);
				File.WriteAllText(file, saved.ToString());
				dir = game.DataDir;
			}
			using (var game = Game.Restart(dir))
			{
				Assert.True(Segment.IsGrowing);
				Assert.InRange(Segment._growingTimeLeft, 40f, 50f);
			}
		}

		// Offline catch-up: a body whose time ran out while closed is grown at load.
		[Fact]
		public void ABodyWhoseTimeRanOutOfflineLoadsGrown()
		{
			using (var game = Growing(100, 3600))
			{
				Assert.False(Segment.IsGrowing);
				Assert.Equal(0f, Segment._growingTimeLeft);
			}
		}

		// The save's sections come back as they were saved (round trip through a quit).
		[Fact]
		public void SaveSectionsRoundTrip()
		{
			using (var game = MenusTests.Returning(s =>
			{
				s["Collection"] = new JArray("Body_Common01_Bribelix", "Body_Leaf02");
				s["TutorialProgress"] = 4;
				s["isSoundMute"] = true;
				s["RateUsPressed"] = true;
				s["BribelixDynamicData"]["totalCoin"] = 321;
				s["Body"] = JArray.Parse("[{'ID':'Body_Root01','index':0,'growingTimeLeft':500,'moldTimeLeft':5000,'rottenTimeLeft':9000}]");
			}))
			{
				game.Run("quit");
				var saved = SaveOf(game);
				Assert.Equal(new[] { "Body_Common01_Bribelix", "Body_Leaf02" }, saved["Collection"].Select(t => (string)t).OrderBy(x => x));
				Assert.Equal(3, (int)saved["TutorialProgress"]);
				Assert.True((bool)saved["isSoundMute"]);
				Assert.False((bool)saved["isMusicMute"]);
				Assert.True((bool)saved["RateUsPressed"]);
				Assert.Equal(321, (int)saved["BribelixDynamicData"]["totalCoin"]);
				Assert.Equal("Ann", (string)saved["BribelixDynamicData"]["Name"]);
				Assert.Equal("Body_Root01", (string)saved["Body"].Single()["ID"]);
			}
		}

		// A save missing a section reports it and loads the others.
		[Theory]
		[InlineData("Collection", "Error: Unknown key: Collection")]
		[InlineData("Body", "Error: Unknown key: body")]
		public void AMissingSectionIsReportedAndTheOthersLoad(string section, string error)
		{
			using (var game = MenusTests.Returning(s => { s.Remove(section); s["isSoundMute"] = true; s["TutorialProgress"] = 4; }))
			{
				Assert.True(game.Printed(error));
				Assert.True(AudioManager.Instance.isSoundMute);
				Assert.Equal(3, TutorialController.Instance.tutorialProgress);
				Assert.True(SaveDataCenter.Instance.isLoaded);
			}
		}

		// The save is only made while the game runs; the inspector's load toggle loads once.
		[Fact]
		public void TheTitleNeverSavesAndTheLoadToggleLoadsOnce()
		{
			using (var game = new Game())
			{
				game.Run("wait 1", "pause", "resume", "quit");
				Assert.False(File.Exists(Path.Combine(game.DataDir, "Save.txt")));
			}
			using (var game = Growing(100))
			{
				var lines = game.Run("set Managers/SaveDataCenter SaveDataCenter isTestingLoad true", "wait 1");
				Assert.Single(lines, l => l.StartsWith("Continue to load data: "));
			}
		}

		// F9: leaving the app schedules the three local notifications and stops the body's countdown;
		// coming back clears them and hands the paused time to the body's timer.
		[Fact]
		public void PauseHandsThePausedTimeToTimersAndSchedulesNotifications()
		{
			using (var game = Growing(100))
			{
				var lines = game.Run("wait 1", "pause");
				var alarms = lines.Where(l => l.StartsWith("Android com.macaronics.notification.AlarmReceiver.startAlarm(Bribelix, Bribelix, ")).ToList();
				Assert.Equal(3, alarms.Count);
				Assert.EndsWith(", 259200)", alarms[0]);
				Assert.EndsWith(", 2628000)", alarms[2]);
				float left = Segment._growingTimeLeft;
				game.Run("wait 30");
				Assert.Equal(left, Segment._growingTimeLeft);
				lines = game.Run("resume");
				Assert.Contains("Android com.macaronics.notification.AlarmReceiver.cancelAlarm()", lines);
				Assert.InRange(Segment._growingTimeLeft, left - 31f, left - 28f);
			}
		}
	}
}
