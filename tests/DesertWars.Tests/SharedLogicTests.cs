using System;
using System.Linq;
using DraviBex.SharedLogic.Modules;
using DraviBex.SharedLogicBase;
using DraviBex.SharedLogicClient;
using Xunit;
using Cmd = DraviBex.SharedLogicClient.SharedLogicCommand;

namespace DesertWars.Tests
{
	public class SharedLogicTests
	{
		private readonly TestProfile _game = new TestProfile();

		private MoneyModule Money => _game.Module<MoneyModule>();
		private ChestSlotsModule Slots => _game.Module<ChestSlotsModule>();

		private static void GiveTokens(string id, int count) => PlayerSession.Debug(() => Cmd.MoneyModule.DebugAddTokens(id, count))();

		[Fact]
		public void NewProfileStartsWithTheDefaults()
		{
			Assert.Equal(100, Money.Ingame);
			Assert.Equal(10, Money.Real);
			Assert.Equal(4, Slots.GetChestSlotsInfo().Count);
			Assert.All(Slots.GetChestSlotsInfo(), s => Assert.False(s.HasChest));
			Assert.StartsWith("Player", _game.Module<PlayerIdentity>().PlayerName);
			Assert.Equal("Sedan", _game.Module<CarsModule>().ActiveCarId);
		}

		[Fact]
		public void WonBattleGivesMoneyChestStarAndQuestProgress()
		{
			var kills = _game.Module<QuestModule>().QuestStates().First(q => q.Id == "kills_quest_1").Completed;
			var ingameChanged = 0;
			Money.OnIngameChanged.Subscribe(() => ingameChanged++);

			Cmd.BattleResultsModule.RegisterResult(new S.BattleResult { Victory = true, Destroyed = 2, Collected = 1 }, false);

			Assert.True(Money.Ingame > 100);
			Assert.True(ingameChanged > 0);
			Assert.True(Slots.GetSlotInfo(0).HasChest);
			Assert.Equal(1, _game.Module<KingChestModule>().Stars);
			Assert.Equal(kills + 2, _game.Module<QuestModule>().QuestStates().First(q => q.Id == "kills_quest_1").Completed);
		}

		[Fact]
		public void ChestOpensOnlyWhenItsTimeIsUp()
		{
			Cmd.ChestSlotsModule.AddChest();
			Assert.True(Cmd.ChestSlotsModule.StartOpeningChest(0));
			Assert.Empty(Cmd.ChestSlotsModule.TryOpenChest(0, false) ?? new System.Collections.Generic.List<ChestsRewardDef>());
			Assert.True(Slots.GetSlotInfo(0).HasChest);

			_game.Time.Offset = Slots.RemainingToOpenTime(0, _game.Time.Now, false) + TimeSpan.FromSeconds(1);
			var rewards = Cmd.ChestSlotsModule.TryOpenChest(0, false);

			Assert.NotEmpty(rewards);
			Assert.False(Slots.GetSlotInfo(0).HasChest);
		}

		[Fact]
		public void ChestIsBoughtForCrystalsAndRefusedWithoutThem()
		{
			var chest = _game.Defs.ChestDefs.First(c => c.Tag == "chest_rare");
			var rewards = Cmd.DesertWarsChestModule.BuyChestByTag(chest.Tag);
			Assert.NotEmpty(rewards);
			Assert.Equal(10 - chest.ImmediatelyOpenCost, Money.Real);

			var shortage = 0;
			Money.OnOutOfMoney.Subscribe((type, count) => shortage = count);
			while (Money.Real >= chest.ImmediatelyOpenCost)
				Cmd.DesertWarsChestModule.BuyChestByTag(chest.Tag);
			var real = Money.Real;

			var refused = Cmd.DesertWarsChestModule.BuyChestByTag(chest.Tag);

			Assert.True(refused == null || refused.Count == 0);
			Assert.Equal(real, Money.Real);
			Assert.Equal(chest.ImmediatelyOpenCost - real, shortage);
		}

		[Fact]
		public void WeaponUnlocksWithItsTokens()
		{
			var weapons = _game.Module<WeaponsModule>();
			var price = weapons.GetFirstUpgrade("ShotGun").TokenPrice;
			Cmd.WeaponsModule.UnlockWeapon("ShotGun");
			Assert.False(weapons.IsWeaponUnlocked("ShotGun"));

			GiveTokens("ShotGun", price);
			Cmd.WeaponsModule.UnlockWeapon("ShotGun");

			Assert.True(weapons.IsWeaponUnlocked("ShotGun"));
			Assert.Equal(0, Money.Tokens("ShotGun"));
		}

		[Fact]
		public void UpgradeIsBoughtThenInstalledWhenReady()
		{
			var cars = _game.Module<CarsModule>();
			var upgrades = _game.Module<UpgradesModule>();
			var next = _game.Defs.CarUpgradeDefs.First(u => u.ItemId == "Sedan" && u.Level == 2);
			GiveTokens("Sedan", next.TokenPrice);

			Cmd.UpgradesModule.BuyUpgrade(next.Id);
			Assert.Equal(100 - next.IngamePrice, Money.Ingame);
			Cmd.UpgradesModule.UseReadyUpgrade();
			Assert.NotEqual(next.Id, cars.GetUpgrade("Sedan").Id);

			_game.Time.Offset = upgrades.RemainUpgradeTime(_game.Time.Now) + TimeSpan.FromSeconds(1);
			Cmd.UpgradesModule.UseReadyUpgrade();

			Assert.Equal(next.Id, cars.GetUpgrade("Sedan").Id);
			Assert.Null(upgrades.CurrentUpgrade);
		}

		[Fact]
		public void HardMoneyConvertsToSoft()
		{
			Assert.True(Cmd.MoneyModule.ConvertHardToSoft(2));
			Assert.Equal(100 + 2 * MoneyModule.Hard2Soft, Money.Ingame);
			Assert.Equal(8, Money.Real);
			Assert.False(Cmd.MoneyModule.ConvertHardToSoft(9));
			Assert.Equal(8, Money.Real);
		}

		[Fact]
		public void ActiveCarChangesAndTellsTheClient()
		{
			var cars = _game.Module<CarsModule>();
			string changed = null;
			cars.OnCarChanged.Subscribe(id => changed = id);
			GiveTokens("Police", _game.Defs.CarUpgradeDefs.First(u => u.ItemId == "Police").TokenPrice);
			Cmd.CarsModule.UnlockCar("Police");

			Cmd.CarsModule.SetActiveCar("Police");

			Assert.Equal("Police", cars.ActiveCarId);
			Assert.Equal("Police", changed);
		}

		[Fact]
		public void ProfileSurvivesSaveAndReload()
		{
			Cmd.BattleResultsModule.RegisterResult(new S.BattleResult { Victory = true, Destroyed = 1 }, false);
			Cmd.ChestSlotsModule.StartOpeningChest(0);
			var ingame = Money.Ingame;
			var name = _game.Module<PlayerIdentity>().PlayerName;

			_game.Reload();

			Assert.Equal(ingame, Money.Ingame);
			Assert.Equal(name, _game.Module<PlayerIdentity>().PlayerName);
			Assert.True(Slots.IsOpeningChest(0));
			Assert.Equal(1, _game.Module<KingChestModule>().Stars);
		}

		[Fact]
		public void PayloadFormGoesThroughTheSameCommandPath()
		{
			var quest = _game.Module<QuestModule>().QuestStates().First();
			var completed = quest.Completed;
			CommandProcessor.Process<object, S.QuestModule_IncrementQuestById>(new S.QuestModule_IncrementQuestById { questId = quest.Id, delta = 1 });
			Assert.Equal(completed + 1, _game.Module<QuestModule>().QuestStates().First(q => q.Id == quest.Id).Completed);
		}
	}
}
