/*
 * Checks the settings, language, name, profile and data-deletion flows by typing lines into
 * PlayerSession. Several tests call Run twice on one session: the second Run starts the game again
 * on the same data path, so whatever it shows had to be saved by the first run. Actions placed
 * between lines change container state while the game runs, for example turning off
 * Config.UseLocalState to reach the server-backed delete path. Assertions read the screen dump,
 * PlayerPrefs and modules resolved from the container.
 */
using System;
using DraviBex.ClientConfig;
using DraviBex.Localization;
using DraviBex.SharedLogic.Modules;
using DraviBex.SharedLogicClient;
using UnityDI;
using UnityEngine;
using Xunit;

namespace DesertWars.Tests
{
	public class SettingsTests
	{
		[Fact]
		public void VolumesAreKeptAndAppliedAfterARestart()
		{
			using (var player = new PlayerSession())
			{
				player.Run("tap _settingsButton", "press SettingsScreen.SetSoundVolume -20", "press SettingsScreen.SetMusicVolume -40");

				Assert.Equal(-100f, PlayerPrefs.GetFloat("Music"));

				// A second start on the same data path. The sliders must come back from what the
				// first run saved.
				var output = player.Run("tap _settingsButton", "screen");

				Assert.Contains("SettingsScreen/_soundVolume: -20", output);
				Assert.Contains("SettingsScreen/_musicVolume: -40", output);
			}
		}

		[Fact]
		public void ChosenLanguageIsTheLocaleAfterARestart()
		{
			using (var player = new PlayerSession())
			{
				// The tapped language item is the one that yields ru_RU. The "screen" line dumps
				// the settings after the switch within the same run.
				var first = player.Run("tap _settingsButton", "press SettingsScreen.ShowLanguageScreen", "tap _languageItem(Clone)/Button", "screen");

				Assert.Equal("ru_RU", ContainerHolder.Container.Resolve<LocalizationData>().CurrentLocale);
				// Labels that are already on screen are localized again right away, without a
				// restart.
				Assert.Contains("SettingsScreen/_googlePlayStatus: Google Play Игры: выкл.", first);

				var second = player.Run("tap _settingsButton", "screen");

				// The locale comes back after the restart without being chosen again.
				Assert.Equal("ru_RU", ContainerHolder.Container.Resolve<LocalizationData>().CurrentLocale);
				Assert.Contains("SettingsScreen/_language/m_CaptionText: Русский", second);
			}
		}

		[Fact]
		public void InputAndQualityChoicesAreKept()
		{
			using (var player = new PlayerSession())
			{
				// The joystick choice and the low-quality toggle are set in one run and read back
				// in the next.
				player.Run("tap _settingsButton", "press SettingsScreen.SetJoystick true", "tap QualityLow");

				var output = player.Run("tap _settingsButton", "screen");

				// Each pair is exclusive: joystick on means buttons off, and low quality on means
				// high off.
				Assert.Contains("SettingsScreen/_inputJoystick: on", output);
				Assert.Contains("SettingsScreen/_inputButtons: off", output);
				Assert.Contains("SettingsTab/QualityLow: on", output);
				Assert.Contains("SettingsTab/QualityHigh: off", output);
			}
		}

		[Fact]
		public void NewNameShowsInTheHeaderAndTheSettings()
		{
			using (var player = new PlayerSession())
			{
				// The name is quoted so that its space stays inside one argument. Ok both applies
				// the name and closes the dialog.
				var output = player.Run("tap _settingsButton", "press SettingsScreen.OnClickChangeName",
					"press InputField.set_text \"Sand Fox\"", "press ChangeNameScreen.Ok", "screen");

				Assert.Contains("PlayerStatsOverlay/_caption: Sand Fox", output);
				Assert.Contains("SettingsScreen/_playerName: Sand Fox", output);
				// The change-name screen must be closed by the time of the dump.
				Assert.DoesNotContain("screen ChangeNameScreen", output);
			}
		}

		[Fact]
		public void ProfileShowsTheStatisticsAndMoney()
		{
			using (var player = new PlayerSession())
			{
				// The statistics are added before the game reads its first line, so the profile
				// screen opens on them.
				var output = player.Run(() =>
				{
					SharedLogicCommand.GameStatisticsModule.AddKill();
					SharedLogicCommand.GameStatisticsModule.AddKill();
					SharedLogicCommand.GameStatisticsModule.AddKill();
					SharedLogicCommand.GameStatisticsModule.AddDeath();
					SharedLogicCommand.GameStatisticsModule.AddDeath();
					SharedLogicCommand.GameStatisticsModule.AddTravelledDistance(16093);
					SharedLogicCommand.GameStatisticsModule.AddPlayedGames();
				}, "press MainMenuScreen.OpenProfile", "screen");

				var name = ContainerHolder.Container.Resolve<PlayerIdentity>().PlayerName;
				Assert.Contains("top ProfileScreen", output);
				Assert.Contains("ProfileScreen/_playerName: " + name, output);
				Assert.Contains("ProfileScreen/_level: 1", output);
				Assert.Contains("ProfileScreen/_cups: 0", output);
				Assert.Contains("ProfileScreen/_totalKills: 3", output);
				Assert.Contains("ProfileScreen/_totalDeaths: 2", output);
				// Worked example: 3 kills / 2 deaths = 1.50, printed with two decimals.
				Assert.Contains("ProfileScreen/_killDeathCoeff: 1.50", output);
				// The 16093 distance is shown as 10.0 mi, with one decimal.
				Assert.Contains("ProfileScreen/_travelledDistance: 10.0 mi", output);
				Assert.Contains("ProfileScreen/_playedGames: 1", output);
				// 100 credits and 10 crystals are the starting balances, as at first start.
				Assert.Contains("ProfileScreen/_credits: 100", output);
				Assert.Contains("ProfileScreen/_crystalls: 10", output);
			}
		}

		[Fact]
		public void NotificationsFollowTheToggleAndGooglePlayStaysSignedOut()
		{
			using (var player = new PlayerSession())
			{
				// The toggle is tapped twice, and a test notification is sent after each tap. The
				// first send happens with notifications off and the second with them back on.
				var output = player.Run("tap _settingsButton",
					"tap _notifications", "press SettingsScreen.ToggleNotifications", "press SettingsScreen.SendTestNotification",
					"tap _notifications", "press SettingsScreen.ToggleNotifications", "press SettingsScreen.SendTestNotification",
					"press SettingsScreen.OnClickGooglePlay", "screen");

				// The toggle opens on the notifications' state, so the first tap turns them off.
				Assert.True(output.IndexOf("Notifications are off, not sent: Title") < output.IndexOf("Notification (in 7000): Title - Description"));
				Assert.Contains("Notifications are off, not sent: Title", output);
				Assert.Contains("Notification (in 7000): Title - Description", output);
				Assert.Contains("SettingsScreen/_notifications: on", output);
				// Pressing the sign-in button leaves the service signed out and the button still
				// reads Sign in.
				Assert.Contains("SettingsScreen/_googlePlayStatus: Google Play Games: off", output);
				Assert.Contains("SettingsScreen/_googlePlayButtonLabel: Sign in", output);
			}
		}

		[Fact]
		public void DeleteDataIsRefusedWhileTheProfileIsLocal()
		{
			using (var player = new PlayerSession())
			{
				// The profile is local by default, so DeleteData only shows the offline message.
				var output = player.Run("tap _settingsButton", "press SettingsScreen.DeleteData", "screen");

				Assert.Contains("MessageBoxScreen/_caption: Offline mode", output);
				Assert.DoesNotContain("screen DeleteDataConfirmationScreen", output);
			}
		}

		[Fact]
		public void ConfirmedDeleteAsksTheServerThenClearsPrefsAndAsksForARestart()
		{
			using (var player = new PlayerSession())
			{
				// Setting the joystick writes the "Input" pref, which shows later whether prefs
				// were cleared. UseLocalState is turned off in the running game so DeleteData goes
				// on to its confirmation. Typing "Confirm" enables the button, and "wait 0.5"
				// leaves time for the server's answer.
				var output = player.Run("tap _settingsButton", "press SettingsScreen.SetJoystick true",
					new Action(() => { ContainerHolder.Container.Resolve<Config>().UseLocalState = false; }),
					"press SettingsScreen.DeleteData", "press TMP_InputField.set_text Confirm", "tap confirm", "wait 0.5", "screen");

				Assert.Contains("GenericMessageBoxScreen", output);
				Assert.Contains("Please restart the game.", output);
				// The pref written earlier in the same run is gone after the delete.
				Assert.False(PlayerPrefs.HasKey("Input"));
			}
		}

		[Fact]
		public void DeleteNeedsTheWordConfirm()
		{
			using (var player = new PlayerSession())
			{
				// "confirmed" is typed first, then "Confirm", then an empty text. A tap is
				// attempted only after the first and the last of these.
				var output = player.Run("tap _settingsButton", "press SettingsScreen.SetJoystick true",
					new Action(() => { ContainerHolder.Container.Resolve<Config>().UseLocalState = false; }),
					"press SettingsScreen.DeleteData", "press TMP_InputField.set_text confirmed", "tap confirm",
					"press TMP_InputField.set_text Confirm", "press TMP_InputField.set_text \"\"", "tap confirm", "wait 0.5", "screen");

				// Refused for the longer word and again once the word is erased.
				Assert.Equal(2, System.Text.RegularExpressions.Regex.Matches(output, "error: tap: no active interactable button confirm").Count);
				Assert.DoesNotContain("Please restart the game.", output);
				// Nothing was cleared, so the joystick choice saved as 1 is still there.
				Assert.Equal(1, PlayerPrefs.GetInt("Input"));
			}
		}
	}
}
