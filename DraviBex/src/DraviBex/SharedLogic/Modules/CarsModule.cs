using System;
using System.Collections.Generic;
using System.Linq;
using MessagePack;
using DraviBex.Serialization;
using DraviBex.SharedLogicBase;
using UnityDI;

namespace DraviBex.SharedLogic.Modules
{
	[MessagePackObject(false)]
	public class CarsModuleState
	{
		[global::MessagePack.Key(0)]
		public List<CarState> Cars = new List<CarState>();
		[global::MessagePack.Key(1)]
		public string ActiveCarId;
	}

	/// <summary>
	/// An unlocked car with its installed upgrade and its main weapon; also sent to the other
	/// players when the car spawns.
	/// </summary>
	[MessagePackObject(false)]
	public class CarState
	{
		[global::MessagePack.Key(1)]
		public string CarId;
		[global::MessagePack.Key(2)]
		public string UpgradeId;
		[global::MessagePack.Key(3)]
		public string MainWeaponId;
		[global::MessagePack.Key(4)]
		public string MainWeaponUpgradeId;
	}

	/// <summary>
	/// Only unlocked cars have a state entry; each car keeps its own main weapon.
	/// </summary>
	public class CarsModule : SharedLogicModule<CarsModuleState>
	{
		[GooglePageRef("Cars")]
		[Dependency]
		private List<CarDef> _carDefs;

		[Dependency]
		private Dictionary<string, CarDef> _carDefsDict;

		[GooglePageRef("CarUpgrades")]
		[Dependency]
		private List<CarUpgradeDef> _carUpgradeDefs;

		[Dependency]
		private Dictionary<string, CarUpgradeDef> _carUpgradeDefsDict;

		[Dependency]
		private Dictionary<string, WeaponDef> _weaponDefsDict;

		[Dependency]
		private Dictionary<string, WeaponUpgradeDef> _weaponUpgradeDefsDict;

		[Dependency]
		private WeaponsModule _weaponsModule;

		[Dependency]
		private MoneyModule _moneyModule;

		[Dependency]
		private ExperienceModule _experienceModule;

		public ScheduledAction<string> OnCarChanged;
		public ScheduledAction<string> OnWeaponChanged;
		public ScheduledAction OnUnlock;

		public CarsModule()
		{
			OnCarChanged = new ScheduledAction<string>(ScheduledActionCaller);
			OnWeaponChanged = new ScheduledAction<string>(ScheduledActionCaller);
			OnUnlock = new ScheduledAction(ScheduledActionCaller);
		}

		/// <summary>
		/// Made after the weapons, whose state gives the upgrade of each default main weapon.
		/// </summary>
		public override Int32 MakeDefaultStatePriority => 3;

		public override void MakeDefaultState()
		{
			// Default cars start unlocked at their first upgrade; the first one is driven.
			State = new CarsModuleState { Cars = new List<CarState>() };
			foreach (var carDef in _carDefs.Where(c => c.IsDefault))
			{
				State.Cars.Add(new CarState
				{
					CarId = carDef.Id,
					UpgradeId = GetFirstUpgrade(carDef.Id).Id,
					MainWeaponId = carDef.DefaultMainWeapon,
					MainWeaponUpgradeId = GetWeaponUpgradeId(carDef.DefaultMainWeapon)
				});
			}
			var firstCar = State.Cars.FirstOrDefault();
			State.ActiveCarId = firstCar != null ? firstCar.CarId : null;
		}

		public String ActiveCarId => State.ActiveCarId;

		public CarState ActiveCarClone => CloneMessagePackObject(ActiveCar);

		public WeaponDef CurrentMainWeapon => _weaponDefsDict[ActiveCar.MainWeaponId];

		public CarUpgradeDef CurrentCarUpgrade => _carUpgradeDefsDict[ActiveCar.UpgradeId];

		/// <summary>
		/// A main weapon that is not unlocked counts at its first upgrade.
		/// </summary>
		public WeaponUpgradeDef CurrentWeaponUpgrade => string.IsNullOrEmpty(ActiveCar.MainWeaponUpgradeId)
			? _weaponsModule.GetFirstUpgrade(ActiveCar.MainWeaponId)
			: _weaponUpgradeDefsDict[ActiveCar.MainWeaponUpgradeId];

		CarState ActiveCar => GetCarState(State.ActiveCarId);

		CarState GetCarState(String carId) => State.Cars.FirstOrDefault(c => c.CarId == carId);

		String GetWeaponUpgradeId(String weaponId)
		{
			var upgrade = _weaponsModule.GetUpgrade(weaponId);
			return upgrade != null ? upgrade.Id : null;
		}

		public Boolean IsCarUnlocked(String carId) => GetCarState(carId) != null;

		public Boolean IsWeaponEquippedOnCurrentCar(String weaponId) => ActiveCar.MainWeaponId == weaponId;

		/// <summary>
		/// A locked car shows its default main weapon.
		/// </summary>
		public String GetMainWeaponIdByCarId(String carId)
		{
			var carState = GetCarState(carId);
			if (carState != null && carState.MainWeaponId != null)
				return carState.MainWeaponId;
			return _carDefsDict[carId].DefaultMainWeapon;
		}

		internal void TryToInstallUpgrade(String carId, String upgradeId)
		{
			var carState = State.Cars.SingleOrDefault(x => x.CarId == carId);
			if (carState == null)
				return;
			carState.UpgradeId = upgradeId;
			// Stats of the driven car changed.
			if (carId == State.ActiveCarId)
				OnCarChanged.Schedule(carId);
		}

		/// <summary>
		/// Called after a weapon upgrade so that every car carries the installed upgrade of its
		/// main weapon.
		/// </summary>
		internal void UpdateWeaponsParams()
		{
			foreach (var carState in State.Cars)
				carState.MainWeaponUpgradeId = GetWeaponUpgradeId(carState.MainWeaponId);
		}

		public String GetClosestToUpgrade(Int32 rarity, Int32 upgradeLevel)
		{
			// Level 0 means locked cars in the game of this rarity, most owned tokens first.
			if (upgradeLevel == 0)
			{
				var lockedCar = _carDefs.Where(c => c.IsInGame && c.Rarity == rarity && !IsCarUnlocked(c.Id))
					.OrderByDescending(c => _moneyModule.Tokens(c.Id))
					.FirstOrDefault();
				return lockedCar != null ? lockedCar.Id : null;
			}

			// Otherwise cars at this exact level, fewest tokens still missing for the next level
			// first.
			var unlockedCar = State.Cars.Where(c =>
					_carDefsDict[c.CarId].Rarity == rarity && _carUpgradeDefsDict[c.UpgradeId].Level == upgradeLevel)
				.OrderBy(c => GetNextOrLastUpgrade(c.CarId).TokenPrice - _moneyModule.Tokens(c.CarId))
				.FirstOrDefault();
			return unlockedCar != null ? unlockedCar.CarId : null;
		}

		/// <summary>
		/// Tokens held plus token prices of all installed levels up to the current one.
		/// </summary>
		public Int32 TotalTokens(String carId)
		{
			var tokens = _moneyModule.Tokens(carId);
			var upgrade = GetUpgrade(carId);
			if (upgrade != null)
			{
				foreach (var installedUpgrade in _carUpgradeDefs.Where(u => u.Level <= upgrade.Level && u.ItemId == carId))
					tokens += installedUpgrade.TokenPrice;
			}

			return tokens;
		}

		// null for a locked car
		public CarUpgradeDef GetUpgrade(String carId)
		{
			var state = GetCarState(carId);
			return state == null || state.UpgradeId == null ? null : _carUpgradeDefsDict[state.UpgradeId];
		}

		// The next upgrade, or the installed one at the highest level
		public CarUpgradeDef GetNextOrLastUpgrade(String carId)
		{
			var currentUpgrade = GetUpgrade(carId);
			if (currentUpgrade != null)
			{
				var nextUpgrade = _carUpgradeDefs.FirstOrDefault(x =>
					x.ItemId == currentUpgrade.ItemId && x.Level == currentUpgrade.Level + 1);
				return nextUpgrade ?? currentUpgrade;
			}

			return GetFirstUpgrade(carId);
		}

		public CarUpgradeDef GetFirstUpgrade(String carId)
		{
			// The first def in list order for this car is taken as its first level.
			var upgrade = _carUpgradeDefs.FirstOrDefault(x => x.ItemId == carId);
			if (upgrade == null)
				throw new Exception($"Car with id {carId} has no any upgrades");

			return upgrade;
		}

		public String[] HasCarReadyForUnlock() =>
			_carDefs.Where(c => c.IsInGame && !IsCarUnlocked(c.Id) && _moneyModule.Tokens(c.Id) >= GetFirstUpgrade(c.Id).TokenPrice)
				.Select(c => c.Id).ToArray();

		public Boolean HasCarReadyForUpgrade() =>
			State.Cars.Any(c => _moneyModule.Tokens(c.CarId) >= GetNextOrLastUpgrade(c.CarId).TokenPrice);

		//================== Commands ========================\\

		[SharedCommand]
		internal void SetActiveCar(String carId)
		{
			if (!IsCarUnlocked(carId))
				return;

			State.ActiveCarId = carId;
			OnCarChanged.Schedule(carId);
		}

		/// <summary>
		/// Mounts an unlocked weapon on the driven car.
		/// </summary>
		[SharedCommand]
		internal void SetActiveWeapon(String weaponId)
		{
			if (!_weaponsModule.IsWeaponUnlocked(weaponId))
				return;

			var carState = ActiveCar;
			carState.MainWeaponId = weaponId;
			carState.MainWeaponUpgradeId = GetWeaponUpgradeId(weaponId);
			OnWeaponChanged.Schedule(weaponId);
			// Stats of the driven car changed.
			OnCarChanged.Schedule(State.ActiveCarId);
		}

		[SharedCommand]
		internal void UnlockCar(String carId)
		{
			// Already unlocked cars are ignored, so repeating the command never charges twice.
			if (IsCarUnlocked(carId))
				return;

			var def = GetFirstUpgrade(carId);

			if (!MoneyModule.Buy(null, _moneyModule, def.IngamePrice, def.RealPrice,
				new KeyValuePair<string, int>(carId, def.TokenPrice)))
				return;

			_experienceModule.AddExperience(def.ExpGain);
			var mainWeaponId = _carDefsDict[carId].DefaultMainWeapon;
			State.Cars.Add(new CarState
			{
				CarId = carId,
				MainWeaponId = mainWeaponId,
				MainWeaponUpgradeId = GetWeaponUpgradeId(mainWeaponId)
			});
			TryToInstallUpgrade(carId, def.Id);
			OnUnlock.Schedule();
		}
	}
}

namespace S
{
	[MessagePackObject(false)]
	public class CarsModule_SetActiveCar
	{
		[global::MessagePack.Key(1)]
		public string carId { get; set; }
	}

	[MessagePackObject(false)]
	public class CarsModule_SetActiveWeapon
	{
		[global::MessagePack.Key(1)]
		public string weaponId { get; set; }
	}

	[MessagePackObject(false)]
	public class CarsModule_UnlockCar
	{
		[global::MessagePack.Key(1)]
		public string carId { get; set; }
	}
}
