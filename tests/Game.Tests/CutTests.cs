using System.Linq;
using Xunit;
using Xunit.Abstractions;

namespace Game.Tests
{
	public class CutTests
	{
		readonly ITestOutputHelper output;
		public CutTests(ITestOutputHelper output) { this.output = output; }

		[Fact]
		public void Dev()
		{
			using (var game = new Game())
			{
				game.EnterNewGame();
				BodyController.Instance.GrowBodySequence(3);
				var lines = game.Run("wait 5", "show Bribelix", "show Cameras");
				foreach (var b in BodyController.Instance.GetComponentsInChildren<Body>()) output.WriteLine(b.name + " " + b.screenPos + " " + b.transform.position);
				var bodies = BodyController.Instance.GetComponentsInChildren<Body>();
				float y = (bodies[0].screenPos.y + bodies[1].screenPos.y) / 2 - TouchDetect.Instance.ControlCamera.transform.localPosition.y;
				output.WriteLine("cam " + TouchDetect.Instance.ControlCamera.transform.localPosition + " canSwipe " + TouchDetect.Instance.canSwipe + " y " + y);
				lines.AddRange(game.Run("swipe 200 " + y + " 500 " + y, "wait 5", "show ResultScreen", "wait 10", "show ResultScreen", "tap ResultScreen/BG/BackButton", "wait 3", "show HUD"));
				foreach (var l in game.Lines) output.WriteLine(l);
			}
		}
	}
}
