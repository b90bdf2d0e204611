/*
 * Drives the main menu's chest slots through a scripted player session and checks the screen text
 * and client modules that result. Each test registers won battles to fill slots, then feeds the
 * session a mix of actions, taps, waits and "screen" steps; it asserts on the returned text, often
 * split at a "top " marker so that each part lines up with one "screen" step in order. Covered are
 * timers per slot, opening and claiming, crystal and video speed-ups, the crown chest, and the
 * one-chest-at-a-time rule.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using DraviBex.ServerClientUtils;
using DraviBex.SharedLogic;
using DraviBex.SharedLogic.Modules;
using DraviBex.SharedLogicBase;
using DraviBex.SharedLogicClient;
using UnityDI;
using UnityEngine.Advertisements;
using Xunit;
using static DesertWars.Tests.PlayerSession;

namespace DesertWars.Tests
{
	public class ChestsTests
	{
		// A test's own call: a won battle is registered, as the battle's results will register it (a chest goes to a free slot).
		private static readonly Action WinBattle = () => SharedLogicCommand.BattleResultsModule.RegisterResult(new S.BattleResult { Victory = true }, false);

		/// <summary>
		/// Reads the first capture group as an int; if the pattern finds nothing, the group value
		/// is empty and int.Parse throws, so a missing line fails the test.
		/// </summary>
		private static int Number(string output, string pattern) => int.Parse(Regex.Match(output, pattern).Groups[1].Value);

		[Fact]
		public void SlotsShowEachTheirOwnState()
		{
			using (var player = new PlayerSession())
			{
				var output = player.Run(WinBattle, WinBattle, "wait 0.1", "tap ChestSlot0", "tap _openButton", "tap _closeButton", "wait 0.1", "screen");

				// A prefix only: the seconds keep ticking, so any count that starts with 5 passes.
				Assert.Contains("MainMenuScreen/ChestSlot0/ChestBlock/IsOpening/TimeLeft: 0h 0m 5", output);
				Assert.Contains("MainMenuScreen/ChestSlot1/ChestBlock/NotOpening/OpenTime: 0h 1m 0s", output);
				// Only two battles were won, so a third slot shows nothing.
				Assert.DoesNotContain("MainMenuScreen/ChestSlot2/", output);
				Assert.DoesNotContain("[Exception]", output);
			}
		}

		[Fact]
		public void ReadyChestOpensAndRevealsItsRewardsCardByCard()
		{
			using (var player = new PlayerSession())
			{
				// Later(61) is one second beyond the 0h 1m 0s open time shown in the first test,
				// so tapping ChestSlot0 afterwards finds it ready and claimable.
				var output = player.Run(WinBattle, "wait 0.1", "tap ChestSlot0", "tap _openButton", "tap _closeButton", Later(61), "wait 0.1", "screen",
					"tap ChestSlot0", "wait 0.1", "screen", "tap claimButton", "wait 0.1", "screen");
				// parts[1] is the menu before the tap, parts[2] the rewards popup with its first
				// card, parts[3] the popup after claimButton.
				var parts = output.Split("top MainMenuScreen");

				// Credits before and the amount on the first card must add up to the balance shown
				// with it, for example 100 and +20 giving 120.
				var before = Number(parts[1], @"_ingameMoney: (\d+)");
				var shown = Number(parts[2], @"rewardBlock/_amount: \+(\d+)<sprite name=money_soft>");
				Assert.Contains("RewardsPopupScreen/lootBoxName: Common chest", parts[2]);
				Assert.Equal(before + shown, Number(parts[2], @"_ingameMoney: (\d+)"));
				Assert.DoesNotContain("MainMenuScreen/ChestSlot0/", parts[2]);
				// The second card: the tokens of a car or weapon, whose count reaches what was shown.
				var tokens = Number(parts[3], @"rewardBlock/_amount: x(\d+)");
				// The pattern skips the colour tag, so only the item's shown name is kept.
				var item = Regex.Match(parts[3], @"rewardBlock/rewardName: <color=#\w+>(.+)").Groups[1].Value.Trim();
				// Single throws unless exactly one car or weapon has that localized name.
				var def = ((System.Collections.Generic.IEnumerable<BaseItem>)Module<Definitions>().CarDefs).Concat(Module<Definitions>().WeaponDefs)
					.Single(d => Module<DraviBex.Localization.LocalizationData>().Get(d.Name) == item);
				Assert.Equal(tokens, Module<MoneyModule>().Tokens(def.Id));
				Assert.DoesNotContain("[Exception]", output);
			}
		}

		[Fact]
		public void OpenNowTakesCrystalsOrOffersTheBank()
		{
			using (var player = new PlayerSession())
			{
				var output = player.Run(WinBattle, WinBattle, WinBattle, "tap ChestSlot0", "tap _openButton", "tap _openNowButton", "wait 0.1", "screen",
					"tap ChestSlot2", "tap _openButton", "tap _openNowButton", "screen", "tap _buttonB", "wait 0.1", "screen");
				// parts[1] follows the first open-now, parts[2] the refused second one, parts[3]
				// the screen after button B.
				var parts = output.Split("top ");

				Assert.Contains("RewardsPopupScreen/lootBoxName: Common chest", parts[1]);
				// Opening slot 0 at once took crystals; slot 0 is gone, so slot 2 was free to
				// start its timer.
				Assert.Contains("_realMoney: 6", parts[1]);
				Assert.Contains("GenericMessageBoxScreen/_description: Not enough crystals.", parts[2]);
				Assert.Contains("MainMenuScreen/ChestSlot2/ChestBlock/IsOpening/TimeLeft: 0h 4m 5", parts[2]);
				// Button B of the "Not enough crystals" box goes to the bank.
				Assert.StartsWith("PremiumShopScreen", parts[3]);
				Assert.DoesNotContain("[Exception]", output);
			}
		}

		[Fact]
		public void FinishedVideoTakesHalfAnHourOff()
		{
			using (var player = new PlayerSession())
			{
				var output = player.Run(WinBattle, WinBattle, WinBattle, "tap ChestSlot2", "tap _openButton", "tap _reduceTimeButton", "screen",
					() => TestAds.MakeReady("rewardedVideo"), "wait 0.1", "tap _reduceTimeButton", "wait 0.1", "screen",
					() => { TestAds.MakeReady("rewardedVideo"); TestAds.FinishNextShow(); }, "wait 0.1", "tap _reduceTimeButton", "wait 0.1", "screen");
				var parts = output.Split("top ");

				// No ad ready: the button does nothing; a skipped video gives nothing; a finished one opens the chest.
				Assert.Contains("ChestSlot2/ChestBlock/IsOpening/TimeLeft: 0h 4m 5", parts[1]);
				Assert.Contains("ChestSlot2/ChestBlock/IsOpening/TimeLeft: 0h 4m 5", parts[2]);
				Assert.Contains("Ad skipped", output);
				Assert.Contains("Ad Finished. Rewarding player...", output);
				Assert.Contains("RewardsPopupScreen/lootBoxName: Rare chest", parts[3]);
				Assert.DoesNotContain("[Exception]", output);
			}
		}

		[Fact]
		public void CrownChestOpensOnlyWithAllStars()
		{
			using (var player = new PlayerSession())
			{
				var output = player.Run(WinBattle, "wait 0.1", "screen", "tap _kingChestButton", "screen", "tap _closeButton",
					Debug(() => SharedLogicCommand.KingChestModule.DebugGetAllStars()),
					"wait 0.1", "tap _kingChestButton", "wait 0.1", "screen");
				var parts = output.Split("top ");

				Assert.Contains("KingChestWidget/_kingChestCounter: <color=#74E3E8FF>1</color>/25", parts[1]);
				Assert.Contains("SuperChestPopupScreen/_progressText: <color=#74E3E8FF>1</color>/25", parts[2]);
				Assert.Contains("RewardsPopupScreen/lootBoxName: Crown chest", parts[3]);
				Assert.Contains("KingChestWidget/_kingChestCounter: <color=#74E3E8FF>0</color>/25", parts[3]);
				Assert.DoesNotContain("[Exception]", output);
			}
		}
			[Fact]
		public void OnlyOneChestOpensAtATime()
		{
			using (var player = new PlayerSession())
			{
				var output = player.Run(WinBattle, WinBattle, "tap ChestSlot0", "tap _openButton", "tap _closeButton", "tap ChestSlot1", "tap _openButton", "wait 0.1", "screen");

				Assert.Contains("GenericMessageBoxScreen/_description: Another chest is already opening.", output);
				Assert.Contains("MainMenuScreen/ChestSlot1/ChestBlock/NotOpening/OpenTime: 0h 1m 0s", output);
				Assert.False(Module<ChestSlotsModule>().IsOpeningChest(1));
			}
		}

		[Fact]
		public void SecondVideoWithinTheCooldownTakesNothingOff()
		{
			// Each tap needs its own ready ad, so the two steps both run this.
			Action finishedVideo = () => { TestAds.MakeReady("rewardedVideo"); TestAds.FinishNextShow(); };
			using (var player = new PlayerSession())
			{
				var output = player.Run(WinBattle, WinBattle, WinBattle, "tap ChestSlot2", Later(3600), "tap _openButton", Later(-3600),
					finishedVideo, "wait 0.1", "tap _reduceTimeButton", finishedVideo, "wait 0.1", "tap _reduceTimeButton", "wait 0.1", "screen");

				// Started by a clock an hour ahead, so 1h 5m are left: the first video takes 30 minutes off, the second, within 15 s, none.
				Assert.Contains("ChestSlot2/ChestBlock/IsOpening/TimeLeft: 0h 34m 5", output);
			}
		}
	}
}
