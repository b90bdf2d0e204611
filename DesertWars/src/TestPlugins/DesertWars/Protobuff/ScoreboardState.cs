using System.Collections.Generic;
using MessagePack;

namespace TestPlugins.DesertWars.Protobuff
{
	/// <summary>Every unit in the room; a team's score is the barrels its units hold.</summary>
	[MessagePackObject]
	public class ScoreboardState
	{
		[Key(1)] public List<ScoreboardPlayerState> Players { get; set; } = new List<ScoreboardPlayerState>();
		[Key(2)] public int AlphaScore { get; set; }
		[Key(3)] public int BetaScore { get; set; }
	}

	/// <summary>
	/// UnitId is the actor number of a player and the car's view id for a bot; Items holds the view
	/// ids of the barrels the unit carries.
	/// </summary>
	[MessagePackObject]
	public class ScoreboardPlayerState
	{
		[Key(1)] public int UnitId { get; set; }
		[Key(2)] public Team Team { get; set; }
		[Key(3)] public int Kills { get; set; }
		[Key(4)] public int Deaths { get; set; }
		[Key(5)] public List<int> Items { get; set; } = new List<int>();
	}
}
