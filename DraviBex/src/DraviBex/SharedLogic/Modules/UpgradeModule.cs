/*
 * Tracks at most one car or weapon upgrade in progress, stored as a definition id plus the start
 * time in ticks. BuyUpgrade charges the price and records the start. SpeedUpUpgrade charges the
 * speed-up price and zeroes the start, so the upgrade counts as finished. Once the command time
 * passes the end time, UseReadyUpgrade passes the upgrade to the cars or weapons module, clears
 * the slot, and awards experience and quest progress. The timing properties all derive from the
 * start ticks plus the definition's Duration in seconds, and results reach listeners through
 * scheduled actions.
 */
using System;
using System.Collections.Generic;
using MessagePack;
using DraviBex.SharedLogicBase;
using UnityDI;

namespace DraviBex.SharedLogic.Modules
{
	[MessagePackObject(false)]
	public class UpgradesModuleState
	{
		/// <summary>
		/// Null means no upgrade is running; otherwise it holds an id that resolves in either the
		/// car or the weapon definition dictionary.
		/// </summary>
		[global::MessagePack.Key(1)] public string CurrentUpgrade = null;
		/// <summary>
		/// DateTime ticks taken from the command that started the upgrade; SpeedUpUpgrade sets it
		/// to 0.
		/// </summary>
		[global::MessagePack.Key(2)] public long UpgradeBeginTimestamp = 0;
	}

	/// <summary>
	/// The only constructors take car or weapon definitions, so a constructed Def is always one of
	/// those two; a default instance has a null Def.
	/// </summary>
	public struct UpgradeInfo
	{
		public UpgradeDef Def;

		public UpgradeInfo(CarUpgradeDef def) => Def = def;

		public UpgradeInfo(WeaponUpgradeDef def) => Def = def;
	}

	public class UpgradesModule : SharedLogicModule<UpgradesModuleState>
	{
		[Dependency] private CarsModule _carsModule;
		[Dependency] private WeaponsModule _weaponsModule;
		[Dependency] private MoneyModule _moneyModule;

		[Dependency] private Dictionary<string, CarUpgradeDef> _carUpgradeDefs;
		[Dependency] private Dictionary<string, WeaponUpgradeDef> _weaponUpgradeDefs;
		[Dependency] private QuestModule _questModule;
		[Dependency] private ExperienceModule _experienceModule;

		public ScheduledAction OnFailedToBuy;
		public ScheduledAction<UpgradeInfo> OnUpgradeConflict;
		public ScheduledAction<UpgradeInfo> OnUpgradeStarted;
		public ScheduledAction<UpgradeInfo> OnUpgradeFinished;


		public UpgradesModule()
		{
			OnFailedToBuy = new ScheduledAction(ScheduledActionCaller);
			OnUpgradeConflict = new ScheduledAction<UpgradeInfo>(ScheduledActionCaller);
			OnUpgradeStarted = new ScheduledAction<UpgradeInfo>(ScheduledActionCaller);
			OnUpgradeFinished = new ScheduledAction<UpgradeInfo>(ScheduledActionCaller);
		}

		/// <summary>
		/// The definition lookup runs first, so an unknown id throws before the conflict check or
		/// any charge.
		/// </summary>
		[SharedCommand]
		internal void BuyUpgrade(string upgradeInfo)
		{
			var def = GetUpgradeDefById(upgradeInfo);
			// While another upgrade is running, the conflict event carries the requested upgrade,
			// not the running one, and nothing is charged.
			if (ModuleState.CurrentUpgrade != null)
			{
				var upgrade = new UpgradeInfo();
				switch (def.UpgradeType)
				{
					case UpgradeType.Car:
						upgrade = new UpgradeInfo((CarUpgradeDef)def);
						break;
					case UpgradeType.Weapon:
						upgrade = new UpgradeInfo((WeaponUpgradeDef)def);
						break;
				}
				OnUpgradeConflict.Schedule(upgrade);
				return;
			}
			var buyTokenParams = new KeyValuePair<string, int>(def.ItemId, def.TokenPrice);
			if (!MoneyModule.Buy(OnFailedToBuy, _moneyModule, def.IngamePrice, def.RealPrice, buyTokenParams))
				return;

			// The state changes only after Buy succeeds, so a failed purchase leaves no upgrade
			// recorded.
			ModuleState.CurrentUpgrade = def.Id;
			ModuleState.UpgradeBeginTimestamp = CommandTimestamp.Ticks;
			OnUpgradeStarted.Schedule(CurrentUpgrade.Value);
		}

		/// <summary>
		/// Zeroing the start makes the begin time DateTime.MinValue, so the end is year 1 plus
		/// Duration and IsUpgradeCompleted returns true for any real command time.
		/// </summary>
		[SharedCommand]
		internal void SpeedUpUpgrade()
		{
			if (CurrentUpgrade == null)
				return;

			if (!MoneyModule.Buy(OnFailedToBuy, _moneyModule, 0, CurrentUpgrade.Value.Def.SpeedUpRealPrice))
				return;

			ModuleState.UpgradeBeginTimestamp = 0;
		}

		[SharedCommand]
		internal void UseReadyUpgrade()
		{
			// The upgrade is captured before the slot is cleared, because CurrentUpgrade returns
			// null afterwards.
			var upgrade = CurrentUpgrade.Value;
			if (!IsUpgradeCompleted(CommandTimestamp))
				return;
			InstallUpgradeNow(upgrade);
			ModuleState.CurrentUpgrade = null;
			OnFinishUpgrade(upgrade);
			_experienceModule.AddExperience(upgrade.Def.ExpGain);
			// A car upgrade advances tutorial_quest_5 and a weapon upgrade advances
			// tutorial_quest_6, each by one.
			if (upgrade.Def.UpgradeType == UpgradeType.Car)
			{
				_questModule.IncrementQuestById("tutorial_quest_5", 1);
			}

			if (upgrade.Def.UpgradeType == UpgradeType.Weapon)
			{
				_questModule.IncrementQuestById("tutorial_quest_6", 1);
			}
		}

		/// <summary>
		/// A null Def installs nothing, and any type other than Car or Weapon throws.
		/// </summary>
		private void InstallUpgradeNow(UpgradeInfo info)
		{
			var upgrade = info.Def;
			if (upgrade != null)
				switch (upgrade.UpgradeType)
				{
					case UpgradeType.Car:
						_carsModule.TryToInstallUpgrade(upgrade.ItemId, upgrade.Id);
						break;
					case UpgradeType.Weapon:
						_weaponsModule.TryToInstallUpgrade(upgrade.ItemId, upgrade.Id);
						break;
					default: throw new NotImplementedException("Upgrade not implemented for " + upgrade.UpgradeType);
				}
		}

		private void OnFinishUpgrade(UpgradeInfo info)
		{
			OnUpgradeFinished.Schedule(info);
		}

		/// <summary>
		/// Rebuilt from the stored id on every read, so each access performs a dictionary lookup.
		/// </summary>
		public UpgradeInfo? CurrentUpgrade
		{
			get
			{
				if (ModuleState.CurrentUpgrade == null)
					return null;

				var def = GetUpgradeDefById(ModuleState.CurrentUpgrade);
				switch (def.UpgradeType)
				{
					case UpgradeType.Car: return new UpgradeInfo((CarUpgradeDef)def);
					case UpgradeType.Weapon: return new UpgradeInfo((WeaponUpgradeDef)def);
					default: throw new NotImplementedException();
				}
			}
		}

		public Boolean IsUpgradeCompleted(DateTime time)
		{
			var endTime = UpgradeEndTimestamp;
			// The comparison is strict, so an end time equal to the given time still counts as
			// running.
			return endTime < time;
		}

		/// <summary>
		/// For example, a begin time of 10:00:00 with a Duration of 90 gives 10:01:30. Reading it
		/// with no upgrade running throws, because Value is read on a null Nullable.
		/// </summary>
		public DateTime UpgradeEndTimestamp =>
			UpgradeBeginTimestamp + TimeSpan.FromSeconds(CurrentUpgrade.Value.Def.Duration);

		public DateTime UpgradeBeginTimestamp => new DateTime(ModuleState.UpgradeBeginTimestamp);

		/// <summary>
		/// Negative once the end time has passed.
		/// </summary>
		public TimeSpan RemainUpgradeTime(DateTime time) => UpgradeEndTimestamp - time;

		public TimeSpan UpgradeDuration => TimeSpan.FromSeconds(CurrentUpgrade.Value.Def.Duration);

		public TimeSpan GetTimeSinceUpgradeBegin(DateTime time) => time - UpgradeBeginTimestamp;

		/// <summary>
		/// With a 90 second Duration, 45 seconds in gives 0.5. The value is not clamped, so it
		/// exceeds 1 after the end time.
		/// </summary>
		public float GetNormalizedUpgradeTime(DateTime time) =>
			(float)GetTimeSinceUpgradeBegin(time).TotalSeconds / (float)UpgradeDuration.TotalSeconds;

		UpgradesModuleState ModuleState => State;

		/// <summary>
		/// Car definitions are checked first, so an id present in both dictionaries resolves to the
		/// car definition.
		/// </summary>
		UpgradeDef GetUpgradeDefById(string id)
		{
			if (_carUpgradeDefs.ContainsKey(id))
				return _carUpgradeDefs[id];
			if (_weaponUpgradeDefs.ContainsKey(id))
				return _weaponUpgradeDefs[id];
			throw new Exception($"Upgrade '{id}' not found");
		}
	}
}

namespace S
{
	[MessagePackObject(false)]
	public class UpgradesModule_BuyUpgrade
	{
		/// <summary>
		/// Key 1 carries the upgrade id passed to BuyUpgrade.
		/// </summary>
		[global::MessagePack.Key(1)]
		public string upgradeInfo { get; set; }
	}

	[MessagePackObject(false)]
	public class UpgradesModule_SpeedUpUpgrade
	{
	}

	[MessagePackObject(false)]
	public class UpgradesModule_UseReadyUpgrade
	{
	}
}
