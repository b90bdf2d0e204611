/*
 * Message payloads for DesertWarsChestModule's shared commands, one class per command, with
 * properties named after its parameters.
 */
namespace S
{
	using MessagePack;
	using DraviBex.SharedLogicBase;

	[MessagePackObject]
	public class DesertWarsChestModule_BuyChestByTag
	{
		[Key(1)] public string chestTag { get; set; }
	}

	[MessagePackObject]
	public class DesertWarsChestModule_DebugGiveReward
	{
		[Key(1)] public string rewardId { get; set; }
	}
}
