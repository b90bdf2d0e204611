using MessagePack;

namespace TestPlugins.DesertWars.Protobuff
{
	/// <summary>
	/// What the room's plugin sends (event 10, MessagePack bytes under key 0): exactly one part is
	/// set.
	/// </summary>
	[MessagePackObject]
	public class DesertWarsServerMessage
	{
		[Key(1)] public InitPlayer InitPlayer { get; set; }
		[Key(2)] public ScoreboardState ScoreboardState { get; set; }
		[Key(3)] public Skirmish Skirmish { get; set; }
		[Key(4)] public SpawnPlayer SpawnPlayer { get; set; }
		[Key(5)] public PrepareToStart PrepareToStart { get; set; }
		[Key(6)] public StartMatch StartMatch { get; set; }
		[Key(7)] public SpawnPickable SpawnPickable { get; set; }
		[Key(8)] public CountdownStart CountdownStart { get; set; }
		[Key(9)] public CountdownTick CountdownTick { get; set; }
		[Key(10)] public CountdownCancel CountdownCancel { get; set; }
		[Key(11)] public FinishMatch FinishMatch { get; set; }
	}

	/// <summary>To the joiner only: reset the HUD and the battle results.</summary>
	[MessagePackObject]
	public class InitPlayer
	{
	}

	/// <summary>The room waits for players.</summary>
	[MessagePackObject]
	public class Skirmish
	{
	}

	/// <summary>
	/// A unit takes its seat: PlayerId is the actor number of a player, or the view id of a bot's
	/// car; SpawnPointIndex counts within that team's points.
	/// </summary>
	[MessagePackObject]
	public class SpawnPlayer
	{
		[Key(1)] public int PlayerId { get; set; }
		[Key(2)] public Team Team { get; set; }
		[Key(3)] public int SpawnPointIndex { get; set; }
	}

	/// <summary>The room closes and the start countdown runs.</summary>
	[MessagePackObject]
	public class PrepareToStart
	{
	}

	[MessagePackObject]
	public class StartMatch
	{
	}

	/// <summary>The master client drops a new barrel.</summary>
	[MessagePackObject]
	public class SpawnPickable
	{
	}

	/// <summary>Team holds enough barrels: its countdown to the win starts.</summary>
	[MessagePackObject]
	public class CountdownStart
	{
		[Key(1)] public Team Team { get; set; }
	}

	/// <summary>One a second while the countdown runs; Time is the seconds left.</summary>
	[MessagePackObject]
	public class CountdownTick
	{
		[Key(1)] public Team Team { get; set; }
		[Key(2)] public int Time { get; set; }
	}

	[MessagePackObject]
	public class CountdownCancel
	{
	}

	[MessagePackObject]
	public class FinishMatch
	{
		[Key(1)] public Team Winner { get; set; }
	}
}
