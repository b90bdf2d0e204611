using System.Text.RegularExpressions;
using Xunit;

namespace DesertWars.Tests
{
	public class StartTests
	{
		[Fact]
		public void GameOpensOnTheMainMenuAndKeepsItsProfile()
		{
			using (var player = new PlayerSession())
			{
				var first = player.Run("screen");

				Assert.Contains("top MainMenuScreen", first);
				Assert.Contains("PlayerStatsOverlay/_ingameMoney: 100", first);
				Assert.Contains("PlayerStatsOverlay/_realMoney: 10", first);
				Assert.Contains("PlayerStatsOverlay/_levelText: 1", first);
				var name = Regex.Match(first, @"PlayerStatsOverlay/_caption: (Player\d+)").Groups[1].Value;
				Assert.NotEmpty(name);

				var second = player.Run("screen");

				Assert.Contains("PlayerStatsOverlay/_caption: " + name, second);
			}
		}
	}
}
