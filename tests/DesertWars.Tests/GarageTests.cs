/*
 * Walks the garage's car, weapon and upgrade screens through a player session and checks what they
 * show and what the client modules hold afterwards. Each test first gives item tokens through a
 * debug command, opens the garage, then presses screen methods and taps buttons by name; "screen"
 * steps add the current screen's text to the output. The asserts join both sides: screen lines
 * such as levels, prices and balances, and module state such as the active car, unlocks, token
 * counts and the running upgrade. Balances across tests are consistent with a start of 100
 * credits, seen where nothing is spent.
 */
using System;
using System.Linq;
using System.Reflection;
using DraviBex.SharedLogic.Modules;
using DraviBex.SharedLogicBase;
using DraviBex.SharedLogicClient;
using UnityDI;
using Xunit;
using static DesertWars.Tests.PlayerSession;

namespace DesertWars.Tests
{
	public class GarageTests
	{
		/// <summary>
		/// Wraps the debug token command as a step, so it runs in order with the screen steps.
		/// </summary>
		private static Action Tokens(string itemId, int count) => Debug(() => SharedLogicCommand.MoneyModule.DebugAddTokens(itemId, count));

		private const string OpenCars = "press DesertWars.MainMenuScreen.OpenGarage";

		[Fact]
		public void SelectedCarShowsItsStatsAndEquipChangesTheMenuCar()
		{
			using (var player = new PlayerSession())
			{
				// Police is unlocked with its ten tokens before Sedan is chosen, so the list ends
				// with both cars and Equip switches away from Police.
				var output = player.Run(Tokens("Police", 10), OpenCars, "press SetupCarScreen.ChangeCar",
					"press CarSelectScreen.OnSelect Police false", "tap _lockByTokensButton",
					"press CarSelectScreen.OnSelect Sedan false", "screen", "press CarSelectScreen.Equip");

				Assert.Contains("CarSelectScreen/_name: Sedan", output);
				Assert.Contains("CarSelectScreen/_level: 2", output);
				Assert.Contains("CarSelectScreen/_speed: 60", output);
				Assert.Contains("CarSelectScreen/_armour: 100", output);
				Assert.Contains("CarSelectScreen/_upgradeCostSoft: <sprite name=money_soft> 50", output);
				Assert.Equal(4, UnityEngine.Object.FindObjectsOfType<ItemView>().Length);
				Assert.Equal("Sedan", Module<CarsModule>().ActiveCarId);
				// The car model spawned last is the last child of the menu car.
				Assert.Equal("Sedan(Clone)", SetupCarScreen.CurrentCar.transform.GetChild(SetupCarScreen.CurrentCar.transform.childCount - 1).name);
				Assert.DoesNotContain("[Exception]", output);
			}
		}

		[Fact]
		public void CarUnlockIsRefusedWithTokenPacksUntilTokensSuffice()
		{
			using (var player = new PlayerSession())
			{
				// No tokens given, so the unlock button offers token packs instead.
				var refused = player.Run(OpenCars, "press SetupCarScreen.ChangeCar", "press CarSelectScreen.OnSelect Police false",
					"tap _lockByTokensButton", "screen");

				Assert.Contains("_lockByTokensButtonText: Get cards", refused);
				Assert.Contains("_lockByTokensText: 0/10", refused);
				Assert.Contains("screen TokenPacksScreen", refused);
				Assert.False(Module<CarsModule>().IsCarUnlocked("Police"));

				// A second run on the same session: modules keep what the first run left.
				var accepted = player.Run(Tokens("Police", 10), OpenCars, "press SetupCarScreen.ChangeCar",
					"press CarSelectScreen.OnSelect Police false", "tap _lockByTokensButton", "screen");

				Assert.True(Module<CarsModule>().IsCarUnlocked("Police"));
				Assert.Equal("Police", Module<CarsModule>().ActiveCarId);
				// The unlock spends all ten tokens.
				Assert.Equal(0, Module<MoneyModule>().Tokens("Police"));
				Assert.Contains("PlayerStatsOverlay/_ingameMoney: 20", accepted);
				Assert.DoesNotContain("[Exception]", refused + accepted);
			}
		}

		[Fact]
		public void WeaponIsUnlockedAndEquippedOnTheActiveCar()
		{
			using (var player = new PlayerSession())
			{
				var output = player.Run(Tokens("ShotGun", 2), OpenCars, "press SetupCarScreen.MainGun",
					"press WeaponSelectScreen.OnSelect ShotGun false", "tap _lockByTokensButton", "screen");

				Assert.True(Module<WeaponsModule>().IsWeaponUnlocked("ShotGun"));
				Assert.Equal("ShotGun", Module<CarsModule>().ActiveCarClone.MainWeaponId);
				Assert.Equal("ShotGun", SetupCarScreen.GarageCar.GetComponentInChildren<Forge3D.F3DFXController>().weaponDef.Id);
				Assert.Contains("WeaponSelectScreen/_name: Shotgun", output);
				Assert.Contains("PlayerStatsOverlay/_ingameMoney: 40", output);
				Assert.DoesNotContain("[Exception]", output);
			}
		}

		[Fact]
		public void UpgradeIsBoughtSpedUpAndInstalled()
		{
			using (var player = new PlayerSession())
			{
				// With 100 credits at the start, the Sedan upgrade priced at 50 leaves the 50
				// asserted below.
				var output = player.Run(Tokens("Sedan", 10), OpenCars, "press SetupCarScreen.ChangeCar", "press CarSelectScreen.Upgrade",
					"press UpgradeScreen.StartUpgrade", "screen", "press UpgradeScreen.SpeedUpUpgrade",
					"press CarSelectScreen.Upgrade", "screen", "press UpgradeScreen.CompleteUpgrade", "screen");

				Assert.Contains("PlayerStatsOverlay/_ingameMoney: 50", output);
				// Caught while the timer still runs, anywhere from 00:00:00 to 00:00:59.
				Assert.Matches(@"UpgradeScreen/_upgradeDuration: 00:00:[0-5]\d", output);
				// ShortOfCrystalsTheSpeedUpLeadsToTheBank ends on 1 crystal after taking 9,
				// implying a start of 10, so this speed-up costs 3.
				Assert.Contains("PlayerStatsOverlay/_realMoney: 7", output);
				Assert.Contains("UpgradeScreen/_upgradeDuration: 00:00:00", output);
				Assert.Equal("Sedan_2", Module<CarsModule>().GetUpgrade("Sedan").Id);
				Assert.Null(Module<UpgradesModule>().CurrentUpgrade);
				Assert.Contains("CarSelectScreen/_level: 3", output);
				Assert.DoesNotContain("[Exception]", output);
			}
		}

		[Fact]
		public void AnUpgradeInstalledWhileTheListIsClosedLeavesNoTileBlinking()
		{
			using (var player = new PlayerSession())
			{
				var blinking = new string[0];
				// Reads each tile's private upgrade marker by reflection and lists the tiles where
				// it is enabled; GetField returning null would throw here.
				Func<string[]> blinks = () => UnityEngine.Object.FindObjectsOfType<ItemView>().Where(v => ((UnityEngine.Behaviour)typeof(ItemView)
					.GetField("_upgradeInProgress", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(v)).enabled).Select(v => v.ItemId).ToArray();
				// The upgrade is sped up while the list is open, then the list is closed, the
				// upgrade installed by a direct command, and the list opened again.
				player.Run(Tokens("Sedan", 10), OpenCars, "press SetupCarScreen.ChangeCar", "press CarSelectScreen.Upgrade",
					"press UpgradeScreen.StartUpgrade", "press UpgradeScreen.SpeedUpUpgrade", (Action)(() => blinking = blinks()), "tap _backButton",
					(Action)(() => SharedLogicCommand.UpgradesModule.UseReadyUpgrade()), "press SetupCarScreen.ChangeCar");

				Assert.Equal(new[] { "Sedan" }, blinking);
				Assert.Equal("Sedan_2", Module<CarsModule>().GetUpgrade("Sedan").Id);
				Assert.Empty(blinks());
			}
		}

		[Fact]
		public void ShortOfCreditsTheUpgradeConvertsCrystalsAndBuys()
		{
			using (var player = new PlayerSession())
			{
				// Unlocking the Hummer first spends credits, so the Sedan upgrade is short and the
				// Attention box offers crystals; button B accepts.
				var output = player.Run(Tokens("Hummer", 20), Tokens("Sedan", 10), OpenCars, "press SetupCarScreen.ChangeCar",
					"press CarSelectScreen.OnSelect Hummer false", "tap _lockByTokensButton", "press CarSelectScreen.OnSelect Sedan false",
					"press CarSelectScreen.Upgrade", "press UpgradeScreen.StartUpgrade", "screen", "tap _buttonB", "screen");

				Assert.Contains("GenericMessageBoxScreen/_caption: Attention", output);
				Assert.Equal("Sedan_2", Module<UpgradesModule>().CurrentUpgrade.Value.Def.Id);
				Assert.Equal(6, Module<MoneyModule>().Real);
				Assert.Equal(10, Module<MoneyModule>().Ingame);
				Assert.DoesNotContain("[Exception]", output);
			}
		}

		[Fact]
		public void ShortOfCrystalsTheSpeedUpLeadsToTheBank()
		{
			using (var player = new PlayerSession())
			{
				// Takes 9 crystals, leaving too few for the speed-up.
				var output = player.Run(Tokens("Sedan", 10), Debug(() => SharedLogicCommand.MoneyModule.DebugAddHard(-9)), OpenCars,
					"press SetupCarScreen.ChangeCar", "press CarSelectScreen.Upgrade", "press UpgradeScreen.StartUpgrade",
					"press UpgradeScreen.SpeedUpUpgrade", "screen", "tap _buttonB", "screen");

				Assert.Contains("GenericMessageBoxScreen/_buttonBLabel: Go to bank", output);
				Assert.Contains("screen PremiumShopScreen", output);
				// Measured against the real clock: the upgrade still has time left.
				Assert.True(Module<UpgradesModule>().RemainUpgradeTime(DateTime.UtcNow).TotalSeconds > 0);
				Assert.Equal(1, Module<MoneyModule>().Real);
				Assert.DoesNotContain("[Exception]", output);
			}
		}

		[Fact]
		public void SecondUpgradeWhileOneRunsShowsTheConflict()
		{
			using (var player = new PlayerSession())
			{
				// Vulcan has enough tokens, so only the Sedan upgrade already running stands in
				// the way.
				var output = player.Run(Tokens("Sedan", 10), Tokens("Vulcan", 10), OpenCars, "press SetupCarScreen.ChangeCar",
					"press CarSelectScreen.Upgrade", "press UpgradeScreen.StartUpgrade", "press UpgradeScreen.Close",
					"tap _backButton", "press SetupCarScreen.MainGun", "press WeaponSelectScreen.Upgrade", "screen");

				Assert.Contains("screen UpgradeConflictScreen", output);
				Assert.Contains("UpgradeConflictScreen/_currentItemName: Sedan", output);
				Assert.Contains("UpgradeConflictScreen/_newItemName: Vulcan", output);
				Assert.Equal("Sedan_2", Module<UpgradesModule>().CurrentUpgrade.Value.Def.Id);
				Assert.Equal(10, Module<MoneyModule>().Tokens("Vulcan"));
				Assert.DoesNotContain("[Exception]", output);
			}
		}

		[Fact]
		public void UpgradeIsNotInstalledBeforeItsTimerEnds()
		{
			using (var player = new PlayerSession())
			{
				// CompleteUpgrade comes straight after the start, while the timer is still
				// running.
				var output = player.Run(Tokens("Sedan", 10), OpenCars, "press SetupCarScreen.ChangeCar", "press CarSelectScreen.Upgrade",
					"press UpgradeScreen.StartUpgrade", "press UpgradeScreen.CompleteUpgrade", "screen");

				Assert.Equal("Sedan_1", Module<CarsModule>().GetUpgrade("Sedan").Id);
				Assert.Equal("Sedan_2", Module<UpgradesModule>().CurrentUpgrade.Value.Def.Id);
				Assert.Contains("CarSelectScreen/_upgradeButtonText: Speed up", output);
				Assert.DoesNotContain("[Exception]", output);
			}
		}

		[Fact]
		public void WeaponUpgradeShortOfCardsShowsTheHintAndTakesNothing()
		{
			using (var player = new PlayerSession())
			{
				// Nine tokens, one fewer than the ten given in
				// SecondUpgradeWhileOneRunsShowsTheConflict.
				var output = player.Run(Tokens("Vulcan", 9), OpenCars, "press SetupCarScreen.MainGun", "press WeaponSelectScreen.Upgrade",
					"press UpgradeScreen.StartUpgrade", "screen");

				Assert.Contains("GenericMessageBoxScreen/_caption: Not enough cards", output);
				Assert.DoesNotContain("screen UpgradeScreen", output);
				Assert.Null(Module<UpgradesModule>().CurrentUpgrade);
				Assert.Equal(9, Module<MoneyModule>().Tokens("Vulcan"));
				Assert.Equal(100, Module<MoneyModule>().Ingame);
				Assert.DoesNotContain("[Exception]", output);
			}
		}
	}
}
