/*
 * Keeps one WeaponState per weapon definition, where a null UpgradeId means the weapon is locked
 * and any other value names the installed upgrade level. Upgrade levels are chained through the
 * _weaponUpgradeDefs list: the first entry with a matching ItemId is the unlock upgrade, and the
 * next one is found by Level + 1. UnlockWeapon pays for and installs that first upgrade. Later
 * levels arrive through TryToInstallUpgrade, which also schedules a change notice and has
 * CarsModule refresh weapon parameters. The query methods combine this state with token counts
 * from MoneyModule to pick candidates and report what can be unlocked or upgraded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DesertWars;
using MessagePack;
using DraviBex.Serialization;
using DraviBex.SharedLogicBase;
using UnityDI;

namespace DraviBex.SharedLogic.Modules
{
	[MessagePackObject(false)]
	public class WeaponsModuleState
	{
		[global::MessagePack.Key(0)]
		public List<WeaponState> WeaponStates = new List<WeaponState>();
	}

	[MessagePackObject(false)]
	public class WeaponState
	{
		[global::MessagePack.Key(1)]
		public string WeaponId;
		/// <summary>
		/// Null means locked; otherwise this is a key into _weaponUpgradeDefsDict.
		/// </summary>
		[global::MessagePack.Key(2)]
		public string UpgradeId;
	}

	[Serializable]
	public class WeaponUpgradeDef : UpgradeDef
	{
		public int UIDamage;
		public float Damage;
		public float ShootingPeriod;
		public float PhysImpulse;
		public int MinDistance;
		public int MaxDistance;
		public int Ammo;
		public float ReloadTime;
	}

	[Serializable]
	public class WeaponDef : BaseItem
	{
		public F3DFXType WeaponType;
		public CrosshairType CrosshairType;
		public String Script;
		public Int32 Tier;
		public float LockTime;
		public bool IsDefault;
	}

	public class WeaponsModule : SharedLogicModule<WeaponsModuleState>
	{
		/// <summary>
		/// List order matters: GetFirstUpgrade takes the first upgrade whose ItemId matches, not
		/// the lowest Level.
		/// </summary>
		[GooglePageRef("Weapons")]
		[Dependency]
		private List<WeaponDef> _weaponDefs;

		[GooglePageRef("WeaponUpgrades")]
		[Dependency]
		private List<WeaponUpgradeDef> _weaponUpgradeDefs;

		/// <summary>
		/// Dictionaries serve id lookups, while the lists serve ordered scans.
		/// </summary>
		[Dependency]
		private Dictionary<string, WeaponUpgradeDef> _weaponUpgradeDefsDict;

		[Dependency]
		private Dictionary<string, WeaponDef> _weaponDefsDict;

		[Dependency]
		private Dictionary<string, CarDef> _carDefs;

		[Dependency]
		private CarsModule _carsModule;

		[Dependency]
		private MoneyModule _moneyModule;

		[Dependency]
		private ExperienceModule _experienceModule;

		public ScheduledAction OnWeaponsChanged;
		public ScheduledAction OnFailedToUnlock;
		public ScheduledAction OnUnlock;

		public WeaponsModule()
		{
			OnWeaponsChanged = new ScheduledAction(ScheduledActionCaller);
			OnUnlock = new ScheduledAction(ScheduledActionCaller);
			OnFailedToUnlock = new ScheduledAction(ScheduledActionCaller);
		}

		/// <summary>
		/// Creates one entry per weapon definition. Default weapons start unlocked at their first
		/// upgrade, and a default weapon with no upgrades throws here.
		/// </summary>
		public override void MakeDefaultState()
		{
			State = new WeaponsModuleState { WeaponStates = new List<WeaponState>() };
			foreach (var weaponDef in _weaponDefs)
			{
				State.WeaponStates.Add(new WeaponState
				{
					UpgradeId = weaponDef.IsDefault ? GetFirstUpgrade(weaponDef.Id).Id : null,
					WeaponId = weaponDef.Id
				});
			}
		}


		public override Int32 MakeDefaultStatePriority => 2;

		/// <summary>
		/// An unknown weapon id leaves the state unchanged but still schedules the change event and
		/// the car refresh. SingleOrDefault throws if two states share the id.
		/// </summary>
		internal void TryToInstallUpgrade(String weaponId, String upgradeId)
		{
			var weaponState = State.WeaponStates.SingleOrDefault(x => x.WeaponId == weaponId);
			if (weaponState != null)
				weaponState.UpgradeId = upgradeId;
			OnWeaponsChanged.Schedule();
			_carsModule.UpdateWeaponsParams();
		}

		/// <summary>
		/// Returns null when no weapon matches. For level 0 it picks the locked weapon of that
		/// rarity with the most tokens. For higher levels it picks the weapon at that level with
		/// the smallest shortfall.
		/// </summary>
		public String GetClosestToUpgrade(Int32 rarity, Int32 upgradeLevel)
		{
			String toUpgrade = null;
			if (upgradeLevel == 0)
			{
				var found =
					State.WeaponStates.Where(c =>
							c.UpgradeId == null && _weaponDefsDict[c.WeaponId].Rarity == rarity)
						.OrderByDescending(c => _moneyModule.Tokens(c.WeaponId));
				var state = found.FirstOrDefault();
				if (state != null)
				{
					toUpgrade = state.WeaponId;
				}
			}
			else
			{
				var found =
					State.WeaponStates.Where(c =>
							_weaponDefsDict[c.WeaponId].Rarity == rarity && c.UpgradeId != null &&
							_weaponUpgradeDefsDict[c.UpgradeId].Level == upgradeLevel)
						.OrderBy(c => GetNextOrLastUpgrade(c.WeaponId).TokenPrice - _moneyModule.Tokens(c.WeaponId));

				var state = found.FirstOrDefault();
				if (state != null)
				{
					toUpgrade = state.WeaponId;
				}
			}

			return toUpgrade;
		}

		/// <summary>
		/// Adds held tokens to the TokenPrice of every upgrade of this weapon up to the installed
		/// level. With 10 held and installed level 2, levels priced 20 and 40 give 70. Locked
		/// weapons return held tokens only.
		/// </summary>
		public Int32 TotalTokens(String weaponId)
		{
			var tokens = _moneyModule.Tokens(weaponId);
			var curWeapon = State.WeaponStates.First(w => w.WeaponId == weaponId);
			if (curWeapon.UpgradeId != null)
			{
				var upgrade = _weaponUpgradeDefsDict[curWeapon.UpgradeId];
				var upgradesList = _weaponUpgradeDefs.Where(u => u.Level <= upgrade.Level && u.ItemId == weaponId);
				foreach (WeaponUpgradeDef installedUpgrade in upgradesList)
				{
					tokens += installedUpgrade.TokenPrice;
				}
			}

			return tokens;
		}

		// null - если ничего не установлено
		public WeaponUpgradeDef GetUpgrade(String weaponId)
		{
			var state = State.WeaponStates.FirstOrDefault(x => x.WeaponId == weaponId);
			return state.UpgradeId == null ? null : _weaponUpgradeDefsDict[state.UpgradeId];
		}

		// Возвращает либо следующий апгрейд, либо текущий уже установленный
		public WeaponUpgradeDef GetNextOrLastUpgrade(String weaponId)
		{
			// With nothing installed, the result falls through to the first upgrade.
			var currentUpgrade = GetUpgrade(weaponId);
			if (currentUpgrade != null)
			{
				var nextUpgrade = _weaponUpgradeDefs.FirstOrDefault(x =>
					x.ItemId == currentUpgrade.ItemId && x.Level == currentUpgrade.Level + 1);
				return nextUpgrade ?? currentUpgrade;
			}

			return GetFirstUpgrade(weaponId);
		}

		/// <summary>
		/// Compares by reference. It is true only when no Level + 1 definition exists, and it is
		/// false for a locked weapon, since null never equals the first upgrade.
		/// </summary>
		public Boolean IsLastUpgradeInstalled(String weaponId) 
			=> GetUpgrade(weaponId) == GetNextOrLastUpgrade(weaponId);

		/// <summary>
		/// Returns the state list itself, so changes made by a caller alter the module's state.
		/// </summary>
		public List<WeaponState> GetCurrentWeapons() => State.WeaponStates;

		[SharedCommand]
		internal void UnlockWeapon(String weaponId)
		{
			var state = GetWeaponStateByWeaponId(weaponId);
			if (state.UpgradeId != null)
				return;

			var def = GetFirstUpgrade(weaponId);

			if (!MoneyModule.Buy(OnFailedToUnlock, _moneyModule, def.IngamePrice, def.RealPrice,
				new KeyValuePair<string, int>(weaponId, def.TokenPrice)))
				return;

			_experienceModule.AddExperience(def.ExpGain);
			TryToInstallUpgrade(weaponId, def.Id);
			OnUnlock.Schedule();
		}

		public WeaponUpgradeDef GetFirstUpgrade(String weaponId)
		{
			var upgrade = _weaponUpgradeDefs.FirstOrDefault(x => x.ItemId == weaponId);
			if (upgrade == null)
				throw new Exception($"Weapon with id {weaponId} has no any upgrades");

			return upgrade;
		}

		public Boolean IsWeaponUnlocked(String weaponId) =>
			State.WeaponStates.First(c => c.WeaponId == weaponId).UpgradeId != null;

		WeaponState GetWeaponStateByWeaponId(String weaponId)
			=> State.WeaponStates.First(c => c.WeaponId == weaponId);

		public WeaponDef GetDefById(String weaponId)
			=> _weaponDefs.First(c => c.Id == weaponId);

		public String GetDefaultWeaponId() => _weaponDefs.First(c => c.IsDefault).Id;

		/// <summary>
		/// Ids of locked weapons whose tokens reach the first upgrade's TokenPrice; empty when
		/// there are none.
		/// </summary>
		public String[] HasWeaponReadyForUnlock() =>
		State.WeaponStates.Where(c => c.UpgradeId == null && _moneyModule.Tokens(c.WeaponId) >= GetFirstUpgrade(c.WeaponId).TokenPrice).
		ToArray().Select(x => x.WeaponId).ToArray();

		/// <summary>
		/// Also covers locked weapons, checked against their first upgrade, and fully upgraded
		/// ones, checked against the installed upgrade's price.
		/// </summary>
		public Boolean HasWeaponReadyForUpgrade() =>
		State.WeaponStates.Any(w => _moneyModule.Tokens(w.WeaponId) >= GetNextOrLastUpgrade(w.WeaponId).TokenPrice);
	}
}

namespace S
{
	[MessagePackObject(false)]
	public class WeaponsModule_UnlockWeapon
	{
		/// <summary>
		/// Key 1 carries the weapon id passed to UnlockWeapon.
		/// </summary>
		[global::MessagePack.Key(1)]
		public string weaponId { get; set; }
	}
}
