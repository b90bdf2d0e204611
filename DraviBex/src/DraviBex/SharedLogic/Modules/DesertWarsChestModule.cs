/*
 * Turns chest definitions into granted rewards. GiveChest makes one weighted roll per pool-list
 * entry of the chest, adding a per-reward bonus that grows each time the reward is not picked and
 * resets when it is. GiveRewardToPlayer credits a copy of each chosen reward through MoneyModule,
 * first resolving the dynamic token types to a concrete weapon or car id. GetChestByTag picks the
 * chest variant that matches the player's level. The results are merged by item and returned with
 * in-game currency first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MessagePack;
using DraviBex.SharedLogicBase;
using UnityDI;

namespace DraviBex.SharedLogic.Modules { 
	public class DesertWarsChestModule : ChestModule{
		[Dependency] private RandomModule _randomModule;
        [Dependency] private PropertyModule _propertyModule;
        [Dependency] private MoneyModule _moneyModule;

        [Dependency] private Dictionary<string, WeaponDef> _weaponDefsDict;
        [Dependency] private List<ChestDef> _chestDefs;
        [Dependency] protected List<ChestsRewardDef> _rewardDefs;
        [Dependency] private ChestSlotsModule _chestSlotsModule;
        [Dependency] private WeaponsModule _weaponsModule;
        [Dependency] private CarsModule _carsModule;
        [Dependency] private ExperienceModule _experienceModule;
        [Dependency] private List<WeaponDef> _weaponDefs;
        [Dependency] private List<CarDef> _carDefs;

        public override void MakeDefaultState()
        {
			base.MakeDefaultState();
			State.PoolWeightMods = new Dictionary<string, Dictionary<string, int>>();
		}

		public override ChestsRewardDef GiveRewardToPlayer(ChestsRewardDef rewardDef)
		{
			// The shared definition is copied so that resolving ItemId and ItemType below leaves
			// the table entry unchanged; any type not listed grants nothing and returns the copy
			// as is.
			rewardDef = rewardDef.Copy();
			switch (rewardDef.ItemType)
			{
				case "ingame":
					_moneyModule.AddIngame(rewardDef.Amount);
					break;
				case "real":
					_moneyModule.AddReal(rewardDef.Amount);
					break;

				case "tokens":
					_moneyModule.AddTokens(rewardDef.ItemId, rewardDef.Amount);
					break;

				case "weapon_tokens_min":
					string mintoken_weapon_id = null;
					int minWeaponTokens = Int32.MaxValue;
					// Chooses the weapon of this rarity with the fewest total tokens, keeping the
					// first one in list order on ties. If no weapon has the rarity, the id stays
					// null.
					for (int i = 0; i < _weaponDefs.Count; i++)
					{
						if (_weaponDefs[i].Rarity != rewardDef.Rarity) continue;
						var totalTokens = _weaponsModule.TotalTokens(_weaponDefs[i].Id);
						if (totalTokens < minWeaponTokens)
						{
							minWeaponTokens = totalTokens;
							mintoken_weapon_id = _weaponDefs[i].Id;
						}
					}
					rewardDef.ItemId = mintoken_weapon_id;
					rewardDef.ItemType = "tokens";
					_moneyModule.AddTokens(mintoken_weapon_id, rewardDef.Amount);
					break;
				case "weapon_tokens_max":
					string maxtoken_weapon_id = null;
					int maxWeaponTokens = Int32.MinValue;
					for (int i = 0; i < _weaponDefs.Count; i++)
					{
						if (_weaponDefs[i].Rarity != rewardDef.Rarity) continue;
						var totalTokens = _weaponsModule.TotalTokens(_weaponDefs[i].Id);
						if (totalTokens > maxWeaponTokens)
						{
							maxWeaponTokens = totalTokens;
							maxtoken_weapon_id = _weaponDefs[i].Id;
						}
					}
					rewardDef.ItemId = maxtoken_weapon_id;
					rewardDef.ItemType = "tokens";
					_moneyModule.AddTokens(maxtoken_weapon_id, rewardDef.Amount);
					break;
				case "weapon_tokens_min_to_upgrade":
					var closestToUpgrade = _weaponsModule.GetClosestToUpgrade(rewardDef.Rarity, rewardDef.Tier);
					if (closestToUpgrade == null)
					{
						// When no weapon is close to an upgrade, this falls back to the
						// fewest-tokens choice.
						goto case "weapon_tokens_min";
					}
					rewardDef.ItemId = closestToUpgrade;
					rewardDef.ItemType = "tokens";
					_moneyModule.AddTokens(closestToUpgrade, rewardDef.Amount);
					break;


				case "car_tokens_min":
					string mintoken_car_id = null;
					int minCarTokens = Int32.MaxValue;
					for (int i = 0; i < _carDefs.Count; i++)
					{
						// Cars that are not in game are skipped as well as other rarities; the max
						// and min loops otherwise match the weapon ones.
						if (_carDefs[i].Rarity != rewardDef.Rarity || _carDefs[i].IsInGame == false) continue;
						var totalTokens = _carsModule.TotalTokens(_carDefs[i].Id);
						if (totalTokens < minCarTokens)
						{
							minCarTokens = totalTokens;
							mintoken_car_id = _carDefs[i].Id;
						}
					}
					rewardDef.ItemId = mintoken_car_id;
					rewardDef.ItemType = "tokens";
					_moneyModule.AddTokens(mintoken_car_id, rewardDef.Amount);
					break;
				case "car_tokens_max":
					string maxtoken_car_id = null;
					int maxCarTokens = Int32.MinValue;
					for (int i = 0; i < _carDefs.Count; i++)
					{
						if (_carDefs[i].Rarity != rewardDef.Rarity || _carDefs[i].IsInGame == false) continue;
						var totalTokens = _carsModule.TotalTokens(_carDefs[i].Id);
						if (totalTokens > maxCarTokens)
						{
							maxCarTokens = totalTokens;
							maxtoken_car_id = _carDefs[i].Id;
						}
					}
					rewardDef.ItemId = maxtoken_car_id;
					rewardDef.ItemType = "tokens";
					_moneyModule.AddTokens(maxtoken_car_id, rewardDef.Amount);
					break;
				case "car_tokens_min_to_upgrade":
					var closestCarToUpgrade = _carsModule.GetClosestToUpgrade(rewardDef.Rarity, rewardDef.Tier);
					if (closestCarToUpgrade == null)
					{
						goto case "car_tokens_min";
					}
					rewardDef.ItemId = closestCarToUpgrade;
					rewardDef.ItemType = "tokens";
					_moneyModule.AddTokens(closestCarToUpgrade, rewardDef.Amount);
					break;
			}

			return rewardDef;
		}


        [SharedCommand]
		internal List<ChestsRewardDef> BuyChestByTag(string chestTag){
			var def = GetChestByTag(chestTag);

			if (!MoneyModule.Buy(null, _moneyModule, 0, def.ImmediatelyOpenCost))
			{
				return null;
			}
			return GiveChest(def);
        }

        internal List<ChestsRewardDef> GiveChestByTag(string chestTag){
			var def = GetChestByTag(chestTag);
			return GiveChest(def);
		}

		internal List<ChestsRewardDef> GiveChest(ChestDef chestDef){

			// Each matching pool-list row gives one roll, so a pool listed twice is rolled twice.
			var chestRewardPoolsDefs = RewardPoolListDefs.Where(x => x.Tag == chestDef.PoolListId);

			var rewards = new List<ChestsRewardDef>();

			foreach (var chestRewardPoolsDef in chestRewardPoolsDefs)
			{
				var poolId = chestRewardPoolsDef.RewardPoolId;

				var poolValues = RewardPoolDefs.Where(x => x.Tag == poolId);

				if (!State.PoolWeightMods.ContainsKey(poolId))
				{
					State.PoolWeightMods[poolId] = new Dictionary<string, int>();
				}

				foreach (var val in poolValues)
				{
					if (!State.PoolWeightMods[poolId].ContainsKey(val.RewardId))
					{
						State.PoolWeightMods[poolId][val.RewardId] = 0;
					}
				}

				// The effective weight is the base RewardWeight plus the stored bonus. Example: A
				// and B each weigh 10 with bonus 0. A is picked, so after the update below A is 0
				// and B is 1, and the next roll weighs A at 10 and B at 11.
				var rewardId = poolValues.ChooseByPredefinedRandom(x => x.RewardWeight + State.PoolWeightMods[poolId][x.RewardId], _randomModule.Random()).RewardId;

				var reward = RewardDefs.FirstOrDefault(x => {
					return x.Id == rewardId;
				});

				// Every entry of the pool gains 1 and the picked one is then reset to 0, so
				// rewards that are passed over grow more likely on later rolls.
				foreach (var val in poolValues)
				{
					State.PoolWeightMods[poolId][val.RewardId]++;
				}

				State.PoolWeightMods[poolId][rewardId] = 0;

				var givenReward = GiveRewardToPlayer(reward);

				if (givenReward != null)
				{
					// Merging matches on ItemId alone, adding amounts into the first entry with
					// that id.
					var r_repeated = rewards.FirstOrDefault(r => r.ItemId == givenReward.ItemId);
					if (r_repeated != null)
					{
						r_repeated.Amount += givenReward.Amount;
					}
					else
					{
						rewards.Add(givenReward);
					}
				}
			}

			// OrderBy is stable, so in-game currency comes first and the others keep their roll
			// order.
			return rewards.OrderBy(r => r.ItemType == "ingame" ? 0 : 1).ToList();
        }

		public ChestDef GetChestByTag(string chestTag){

			// Example: variants at levels 1, 5 and 10. A player at level 7 gets level 5, a player
			// at 12 gets level 10, and a player below 1 throws. An unknown tag also throws.
			var chestInfos = _chestDefs.Where(c => c.Tag == chestTag).OrderBy(c => c.Level).ToList();

			var chestDefs = chestInfos.Any() ? chestInfos : throw new Exception($"Chest def with tag '{chestTag}' not found");
			int lvl = _experienceModule.Level;
			for (int i = 0; i < chestDefs.Count; i++)
			{
				if (lvl < chestDefs[i].Level)
				{
					if (i == 0)
					{
						throw new Exception($"Chest def with tag '{chestTag}' has no variants for player lvl '{_experienceModule.Level}'");
					}
					return chestDefs[i - 1];
				}
			}

			return chestDefs[chestDefs.Count - 1];

		}

		[SharedCommand]
		internal void DebugGiveReward(string rewardId)
		{
			if (!SharedLogicSettings.IsDebug)
			{
				return;
			}

			// First throws when no reward has this id.
			var reward = _rewardDefs.First(r => r.Id == rewardId);
			GiveRewardToPlayer(reward);
		}
	}
}
