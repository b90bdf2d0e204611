/*
 * Message payloads for ChestSlotsModule's shared commands. Each class name joins the module with
 * one of its [SharedCommand] methods, and its properties match that method's parameters by name.
 * Keys start at 1, and the class is empty when the command has no parameters.
 */
namespace S
{
	using MessagePack;
	using DraviBex.SharedLogicBase;

	[MessagePackObject]
	public class ChestSlotsModule_AddChest
	{
	}

	[MessagePackObject]
	public class ChestSlotsModule_StartOpeningChest
	{
		[Key(1)] public int slotIndex { get; set; }
	}

	[MessagePackObject]
	public class ChestSlotsModule_TryOpenChest
	{
		[Key(1)] public int slotIndex { get; set; }
		[Key(2)] public bool isPremium { get; set; }
	}

	[MessagePackObject]
	public class ChestSlotsModule_TryInstantOpenAndGiveRewardsFromChest
	{
		[Key(1)] public int slotIndex { get; set; }
		[Key(2)] public bool isPremium { get; set; }
	}

	[MessagePackObject]
	public class ChestSlotsModule_ReduceTimeByAd
	{
		[Key(1)] public int slotIndex { get; set; }
	}

	[MessagePackObject]
	public class ChestSlotsModule_DebugOpenChestByTag
	{
		[Key(1)] public string tag { get; set; }
	}
}
