/*
 * Starts the game twice on one data path and checks the main menu of a first start: starting
 * balances, level, the strength slider's fill, and a generated player name that must come back
 * after the restart.
 */
using System.Linq;
using System.Reflection;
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
				// The strength bar's corner, as wide as the bar's whole width, fills by the strength's share.
				var strength = Regex.Match(first, @"_coolnessSlider/_points: (\d+) / (\d+)");
				// The corner image is a private field, so reflection reads its fillAmount.
				var slider = UnityEngine.Object.FindObjectsOfType<DiagonalCutSlider>().Single(s => s.name == "_coolnessSlider");
				var corner = (UnityEngine.UI.Image)typeof(DiagonalCutSlider).GetField("_corner", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(slider);
				// Example: a dump of 30 / 120 expects a fillAmount of 0.25, compared to 3 decimal
				// places.
				Assert.Equal(int.Parse(strength.Groups[1].Value) / float.Parse(strength.Groups[2].Value), corner.fillAmount, 3);
				// The generated name is "Player" followed by digits. An empty match means no name
				// was shown.
				var name = Regex.Match(first, @"PlayerStatsOverlay/_caption: (Player\d+)").Groups[1].Value;
				Assert.NotEmpty(name);

				// A restart on the same data path, which must show the same name.
				var second = player.Run("screen");

				Assert.Contains("PlayerStatsOverlay/_caption: " + name, second);
			}
		}
	}
}
