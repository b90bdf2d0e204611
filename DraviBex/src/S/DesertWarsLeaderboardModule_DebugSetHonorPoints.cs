/*
 * Message payload carrying the points argument of the debug honor-points command.
 */
namespace S
{
	using MessagePack;
	using DraviBex.SharedLogicBase;

	[MessagePackObject]
	public class DesertWarsLeaderboardModule_DebugSetHonorPoints
	{
		[Key(1)] public int points { get; set; }
	}
}
