using System;
using System.Diagnostics;
using System.IO;
using System.Text.RegularExpressions;
using Xunit;

namespace DesertWars.Tests
{
	/// <summary>The game started as the Player starts it: a process reading commands from standard input.</summary>
	public class StartTests : IDisposable
	{
		private readonly string _data = Path.Combine(Path.GetTempPath(), "desertwars-" + Guid.NewGuid().ToString("N"));

		public void Dispose()
		{
			if (Directory.Exists(_data))
				Directory.Delete(_data, true);
		}

		private string RunPlayer(params string[] commands)
		{
			var start = new ProcessStartInfo("dotnet", $"\"{Path.Combine(AppContext.BaseDirectory, "Player.dll")}\" --data \"{_data}\"")
			{
				RedirectStandardInput = true,
				RedirectStandardOutput = true,
				WorkingDirectory = AppContext.BaseDirectory
			};
			using (var player = Process.Start(start))
			{
				player.StandardInput.Write(string.Join("\n", commands) + "\n");
				player.StandardInput.Close();
				var output = player.StandardOutput.ReadToEnd();
				Assert.True(player.WaitForExit(60000));
				return output;
			}
		}

		[Fact]
		public void GameOpensOnTheMainMenuAndKeepsItsProfile()
		{
			var first = RunPlayer("screen");

			Assert.Contains("top MainMenuScreen", first);
			Assert.Contains("PlayerStatsOverlay/_ingameMoney: 100", first);
			Assert.Contains("PlayerStatsOverlay/_realMoney: 10", first);
			Assert.Contains("PlayerStatsOverlay/_levelText: 1", first);
			var name = Regex.Match(first, @"PlayerStatsOverlay/_caption: (Player\d+)").Groups[1].Value;
			Assert.NotEmpty(name);

			var second = RunPlayer("screen");

			Assert.Contains("PlayerStatsOverlay/_caption: " + name, second);
		}

		[Fact]
		public void SettingsButtonShowsTheSettingsOnTop()
		{
			var output = RunPlayer("tap _settingsButton", "screen");

			Assert.Contains("top SettingsScreen", output);
			Assert.DoesNotContain("[Exception]", output);
		}
	}
}
