/*
 * Base of the chest logic, holding the chest, pool and reward defs and handing the reward and pool
 * lists to subclasses as IEnumerable. Both commands cast this module to DesertWarsChestModule and
 * pass a ChestDef to its GiveChest, returning the list of rewards it gives back, so they only work
 * when the instance is that subclass.
 */
using System.Collections.Generic;
using System.Linq;
using MessagePack;
using DraviBex.SharedLogicBase;
using UnityDI;

namespace DraviBex.SharedLogic.Modules
{
	[MessagePackObject(false)]
	public class ChestModuleState
	{
		[global::MessagePack.Key(0)]
		public Dictionary<string, Dictionary<string, int>> PoolWeightMods;
	}

	public abstract class ChestModule : SharedLogicModule<ChestModuleState>
	{
		[Dependency] private List<ChestsRewardPoolListDef> _rewardPoolListDefs;
		[Dependency] private List<ChestsRewardPoolDef> _rewardPoolDefs;
		[Dependency] private List<ChestsRewardDef> _chestsRewardDefs;
		[Dependency] private List<ChestDef> _chestDefs;
		[Dependency] private Dictionary<string, ChestDef> _chestDefsDict;

		protected IEnumerable<ChestsRewardPoolListDef> RewardPoolListDefs => _rewardPoolListDefs;
		protected IEnumerable<ChestsRewardPoolDef> RewardPoolDefs => _rewardPoolDefs;
		protected IEnumerable<ChestsRewardDef> RewardDefs => _chestsRewardDefs;

		public abstract ChestsRewardDef GiveRewardToPlayer(ChestsRewardDef rewardDef);

		[SharedCommand]
		internal List<ChestsRewardDef> GiveChestById(string chestId)
		{
			// An unknown chestId throws from the dictionary indexer.
			return ((DesertWarsChestModule)this).GiveChest(_chestDefsDict[chestId]);
		}

		[SharedCommand]
		internal List<ChestsRewardDef> GiveChestByRarity(int chestRarity)
		{
			var chestModule = (DesertWarsChestModule)this;
			// The first chest in list order with this rarity is used, and First throws when there
			// is none; its tag is then resolved through GetChestByTag.
			var chestTag = _chestDefs.First(c => c.ChestRarity == chestRarity).Tag;
			return chestModule.GiveChest(chestModule.GetChestByTag(chestTag));
		}
	}
}

namespace S
{
	using MessagePack;

	[MessagePackObject(false)]
	public class ChestModule_GiveChestById
	{
		[global::MessagePack.Key(1)]
		public string chestId { get; set; }
	}

	[MessagePackObject(false)]
	public class ChestModule_GiveChestByRarity
	{
		[global::MessagePack.Key(1)]
		public int chestRarity { get; set; }
	}
}
