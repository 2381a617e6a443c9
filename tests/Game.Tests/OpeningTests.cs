using Xunit;

namespace Game.Tests
{
	public class OpeningTests
	{
		[Fact]
		public void OurGamesButtonOpensItsLink()
		{
			using (var game = new Game())
			{
				var lines = game.Run("tap OurGameButton");
				Assert.Contains(lines, l => l.Contains("OpenURL: http://redirect.example/OurGamesRedirect.html?game=General"));
			}
		}
	}
}
