using System;
using System.Globalization;
using System.IO;
using System.Linq;
using Services;
using Xunit;

namespace Game.Tests
{
	public class OpeningTests
	{
		static string SaveFile(Game game) { return Path.Combine(game.DataDir, "Save.txt"); }

		// A1, and GameData.Preload: only a save whose dynamic data holds a name is a returning player.
		[Theory]
		[InlineData("{\"BribelixDynamicData\":{\"Name\":\"\",\"totalLengthRecord\":41}}", "New game")]
		[InlineData("{\"BribelixDynamicData\":{\"Name\":\"Ann\",\"totalLengthRecord\":41}}", "Best 42mm")]
		public void StartShowsTheBestLengthOnlyForANamedSave(string save, string text)
		{
			using (var game = new Game(Game.FolderWithSave(save)))
			{
				var lines = game.Run("wait 1", "show Opening");
				Assert.Contains("Opening/LengthLabel: " + text, lines);
				Assert.NotNull(GameDataCenter.Instance.TutorialData);
				Assert.NotEmpty(LocalizationManager.Instance.rawDatarow);
			}
		}

		// A2: title, intro skipped by a press, naming with the default name, the game starts; quit saves the name.
		[Fact]
		public void NewGameNamesThePlayerAndStartsTheGame()
		{
			using (var game = new Game())
			{
				var lines = game.EnterNewGame("Zed");
				Assert.Contains("[OPENING.NAMING] Default Name: Bribelix", lines);
				Assert.Contains("StartGame New", lines);
				Assert.Equal("Zed", GameDataCenter.Instance.BribelixData.bribelixDynamic.data.Name);
				game.Run("quit");
				Assert.Contains("\"Name\":\"Zed\"", File.ReadAllText(SaveFile(game)));
			}
		}

		// The opening's steps: the intro's own end event brings the title back (no press needed); a tap
		// then opens the naming page, and taps while naming do nothing.
		[Fact]
		public void TheIntroEndsByItsAnimationEventAndNamingIgnoresTaps()
		{
			using (var game = new Game())
			{
				game.Run("wait 1", "tap Opening/TitlePage", "wait 1");
				Assert.False(Host.Session.Find("Opening/TitlePage").activeSelf);
				game.Run("wait 6");
				Assert.True(Host.Session.Find("Opening/TitlePage").activeSelf);
				Assert.False(Host.Session.Find("Opening/OpeningAnimation").activeSelf);
				Assert.Equal("SFX_Intro4", AudioManagerChannel(6));
				var lines = game.Run("tap Opening", "wait 1", "tap Opening", "wait 1");
				Assert.Contains("OnBackgroundClick: Status=Naming", lines);
				Assert.True(Host.Session.Find("Opening/Naming").activeSelf);
				Assert.DoesNotContain("StartGame New", lines);
			}
		}

		static string AudioManagerChannel(int channel)
		{
			return Host.Session.Find("Managers/AudioManager/" + channel).GetComponent<UnityEngine.AudioSource>().clip.name;
		}

		// A3: a returning player signs in, logs in (or fails to, with the services stopped), and the save
		// is loaded with the time it was closed.
		[Theory]
		[InlineData(true)]
		[InlineData(false)]
		public void ReturningPlayerLogsInAndLoadsTheSave(bool servicesUp)
		{
			string dir;
			using (var game = new Game())
			{
				game.EnterNewGame("Ann");
				game.Run("quit");
				dir = game.DataDir;
			}
			var save = File.ReadAllText(Path.Combine(dir, "Save.txt"));
			var hourAgo = DateTime.Now.AddHours(-1).ToString("s");
			File.WriteAllText(Path.Combine(dir, "Save.txt"), System.Text.RegularExpressions.Regex.Replace(save, "\"TimeStamp\":\"[^\"]*\"", "\"TimeStamp\":\"" + hourAgo + "\""));

			var port = ServicesServer.FindFreePort();
			using (var services = new ServicesServer(port, Path.Combine(dir, "stubs"), null))
			{
				if (servicesUp) services.Start();
				Environment.SetEnvironmentVariable("SERVICES_URL", "http://127.0.0.1:" + port);
				try
				{
					using (var game = new Game(dir))
					{
						var lines = game.Run("wait 1", "tap Opening", "wait 3");
						Assert.Contains(lines, l => l.StartsWith(servicesUp ? "[LOGIN] Login Success" : "[LOGIN] Login Failed"));
						var offline = float.Parse(lines.First(l => l.StartsWith("_timeDifferenceToSave: ")).Split(' ')[1], CultureInfo.InvariantCulture);
						Assert.InRange(offline, 3600f, 3700f);
						Assert.Equal("Ann", GameDataCenter.Instance.BribelixData.bribelixDynamic.data.Name);
						Assert.True(SaveDataCenter.Instance.isLoaded);
						Assert.False(Host.Session.Find("Opening/TitlePage").activeSelf);
					}
				}
				finally { Environment.SetEnvironmentVariable("SERVICES_URL", null); }
			}
		}

		// A4: the new-game button deletes the save and builds the scene again, on the new-game path.
		[Fact]
		public void NewGameButtonDeletesTheSaveAndRestarts()
		{
			using (var game = new Game(Game.FolderWithSave("{\"BribelixDynamicData\":{\"Name\":\"Ann\"}}")))
			{
				var lines = game.Run("wait 1", "tap Opening/TitlePage/NewGameButton", "wait 1", "show Opening");
				Assert.False(File.Exists(SaveFile(game)));
				Assert.Contains("Opening/LengthLabel: New game", lines);
			}
		}

		// A5
		[Fact]
		public void OurGamesButtonOpensItsLink()
		{
			using (var game = new Game())
			{
				var lines = game.Run("wait 1", "tap Opening/TitlePage/OurGameButton");
				Assert.Contains(lines, l => l.Contains("OpenURL: http://redirect.example/OurGamesRedirect.html?game=General"));
			}
		}
	}
}
