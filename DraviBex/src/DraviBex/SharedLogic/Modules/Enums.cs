using MessagePack;

namespace DraviBex.SharedLogic.Modules
{
	/// <summary>Soft money is also called Ingame, hard money Real.</summary>
	public enum MoneyType
	{
		Ingame = 0,
		Soft = 0,
		Real = 1,
		Hard = 1,
		real = 1,
		Token = 2
	}

	public enum UpgradeType
	{
		Car,
		Weapon
	}

	public enum RewardType
	{
	}

	public enum NotificationType
	{
		ItemUnlock
	}

	/// <summary>The state of a module that keeps nothing.</summary>
	[MessagePackObject]
	public class EmptyState
	{
	}

	[System.Serializable]
	public class BotPreset
	{
	}
}

namespace DesertWars
{
	/// <summary>The weapon's visual preset.</summary>
	public enum F3DFXType
	{
		Vulcan,
		ShotGun
	}

	public enum CrosshairType
	{
		Default,
		LockOn
	}
}

/// <summary>The tutorial's steps, in the order they are taken.</summary>
public enum TutorialStep
{
	WaitingBattleOpen,
	PowerSlideAndBoost,
	GetChest,
	GoToGarage,
	TapForShotgun,
	Finished
}
