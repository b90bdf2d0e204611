/*
 * Runs shared-logic modules on a TestProfile, with no game UI: commands go through the
 * SharedLogicCommand alias, and Reload checks what survives a save and load. The second test
 * builds a profile from one serialized module state and reads the level derived from it.
 */
using DraviBex.SharedLogic.Modules;
using Xunit;
using Cmd = DraviBex.SharedLogicClient.SharedLogicCommand;

namespace DesertWars.Tests
{
	public class SharedLogicTests
	{
		/// <summary>
		/// xUnit builds a new instance for each test, so each test starts from a fresh profile.
		/// </summary>
		private readonly TestProfile _game = new TestProfile();

		private MoneyModule Money => _game.Module<MoneyModule>();
		private ChestSlotsModule Slots => _game.Module<ChestSlotsModule>();

		[Fact]
		public void ProfileSurvivesSaveAndReload()
		{
			Cmd.BattleResultsModule.RegisterResult(new S.BattleResult { Victory = true, Destroyed = 1 }, false);
			Cmd.ChestSlotsModule.StartOpeningChest(0);
			var ingame = Money.Ingame;
			var name = _game.Module<PlayerIdentity>().PlayerName;

			// Reload saves and loads the profile. Each value taken before it must read the same
			// afterwards.
			_game.Reload();

			Assert.Equal(ingame, Money.Ingame);
			Assert.Equal(name, _game.Module<PlayerIdentity>().PlayerName);
			Assert.True(Slots.IsOpeningChest(0));
			// The single victory left one star on the king chest.
			Assert.Equal(1, _game.Module<KingChestModule>().Stars);
		}

		[Fact]
		public void AtTheLastLevelTheLevelBarIsFull()
		{
			var profile = new S.UserProfile();
			// The state is stored under the module's name as MessagePack bytes, the same form a
			// saved profile holds.
			profile.ModuleStates["ExperienceModule"] = MessagePack.MessagePackSerializer.Serialize(new ExperienceModuleState { Experience = 1000 });
			var experience = new TestProfile(profile).Module<ExperienceModule>();

			Assert.Equal(5, experience.Level);
			// At the last level the progress is pinned at 1 instead of going past the end.
			Assert.Equal(1f, experience.LevelUpProgress);
		}
	}
}
