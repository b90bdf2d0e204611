/*
 * Empty payloads for KingChestModule's two commands, which take no parameters.
 */
namespace S
{
	using MessagePack;
	using DraviBex.SharedLogicBase;

	[MessagePackObject]
	public class KingChestModule_TryOpenChest
	{
	}

	[MessagePackObject]
	public class KingChestModule_DebugGetAllStars
	{
	}
}
