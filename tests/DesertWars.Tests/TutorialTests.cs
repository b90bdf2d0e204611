using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using DraviBex.ServerClientUtils;
using DraviBex.SharedLogic.Modules;
using DraviBex.SharedLogicClient;
using UnityDI;
using Xunit;
using static DesertWars.Tests.PlayerSession;

namespace DesertWars.Tests
{
	public class TutorialTests
	{
		// A test's own call: the step where the first battle leaves the tutorial, with that battle's chest in a slot.
		private static readonly Action AfterFirstBattle = () =>
		{
			SharedLogicCommand.TutorialModule.SetStep(TutorialStep.GetChest);
			SharedLogicCommand.BattleResultsModule.RegisterResult(new S.BattleResult { Victory = true }, false);
		};

		private static Action Record(List<TutorialStep> steps) => () => steps.Add(Module<TutorialModule>().CurrentStep);

		private static Tutorial ShotgunPointer() =>
			UnityEngine.Object.FindObjectsOfType<ItemView>().Single(v => v.ItemId == "ShotGun").GetComponent<Tutorial>();

		// A test's own call: the tutorial is on (the config's default keeps it off).
		private static readonly Action TutorialOn = () => Module<DesertWarsConfig>().DisableTutorial = false;

		[Fact]
		public void FirstPlayRunsTheTutorialMissionAndLeavesForTheNormalMode()
		{
			using (var player = new PlayerSession())
			{
				var output = player.Run(TutorialOn, "press MainMenuScreen.Play", "wait 3", "screen",
					// The rings: straight on, a touch of left when asked, then straight again.
					"axis Vertical 1", "wait 3", "axis Horizontal -0.5", "wait 0.3", "axis Horizontal 0", "wait 1",
					"axis Horizontal 0.5", "wait 0.3", "axis Horizontal 0", "wait 5",
					// The bot takes its barrel and is shot; then the player drives over the barrel it dropped.
					"axis Vertical 0", "wait 20", "axis Vertical 1", "wait 2.5", "axis Vertical 0", "wait 5", "screen",
					"tap _buttonA", "wait 1");
				Assert.Contains("TutorialMissionHud/Step: Hold the accelerator to drive.", output);
				var stats = Regex.Matches(output, @"Analytics: TutorialStep step=(\w+)").Select(m => m.Groups[1].Value);
				Assert.Equal(new[] { "Started", "Finished_Rings", "Killed_Enemy", "Collected_Cube", "To_Battle" }, stats);
				Assert.Contains("GenericMessageBoxScreen/_caption: Training complete", output);
				Assert.Contains("HUD/BarrelCounter/Count: 10", output);
				Assert.True(Module<TutorialModule>().TutorialMissionFinished);
				Assert.Equal(GameMode.GrabPoints, GameModePicker.GameMode);
				Assert.DoesNotContain("[Exception]", output);
			}
		}

		// A test's own call: the local car reports ten barrels to the server, as its pickup trigger would.
		private static readonly Action TenBarrels = () =>
		{
			foreach (var itemId in Enumerable.Range(100, 10))
			{
				PhotonServerInterface.SendMessageToServer(new TestPlugins.DesertWars.Protobuff.DesertWarsClientMessage
				{
					OnPickupItem = new TestPlugins.DesertWars.Protobuff.PickupItemEvent { ItemId = itemId, PlayerPhotonViewId = 1001 }
				});
			}
		};

		[Fact]
		public void TheFirstBattleTakesTheTutorialOnToItsChest()
		{
			using (var player = new PlayerSession())
			{
				var steps = new List<TutorialStep>();
				player.Run(Record(steps), "press MainMenuScreen.Play", "wait 6", Record(steps), TenBarrels, "wait 16", Record(steps));

				Assert.Equal(new[] { TutorialStep.WaitingBattleOpen, TutorialStep.PowerSlideAndBoost, TutorialStep.GetChest }, steps);
			}
		}

		[Fact]
		public void MenuStepsLeadFromTheFirstChestThroughTheGarageToTheShotgun()
		{
			using (var player = new PlayerSession())
			{
				var steps = new List<TutorialStep>();
				var pointer = new List<bool>();
				var output = player.Run(AfterFirstBattle, "wait 0.1", "tap ChestSlot0", "tap _openButton", "tap _closeButton", Record(steps),
					Later(61), "wait 0.1", "tap ChestSlot0", "wait 0.1", Record(steps),
					"press DesertWars.MainMenuScreen.OpenGarage", "press SetupCarScreen.MainGun", Record(steps), () => pointer.Add(ShotgunPointer().enabled),
					"press WeaponSelectScreen.OnSelect ShotGun false", Record(steps), () => pointer.Add(ShotgunPointer().enabled),
					"tap _lockByTokensButton", "press WeaponSelectScreen.OnSelect Vulcan false", "press WeaponSelectScreen.OnSelect ShotGun false",
					Record(steps), () => pointer.Add(ShotgunPointer().enabled));

				// Closing the chest before it is got keeps the step; the rewards end it, and the shotgun's tokens come with the next.
				Assert.Equal(new[] { TutorialStep.GetChest, TutorialStep.GoToGarage, TutorialStep.TapForShotgun, TutorialStep.Finished, TutorialStep.Finished }, steps);
				Assert.Equal(new[] { true, false, false }, pointer);
				Assert.True(Module<WeaponsModule>().IsWeaponUnlocked("ShotGun"));
				Assert.DoesNotContain("[Exception]", output);
			}
		}
	}
}
