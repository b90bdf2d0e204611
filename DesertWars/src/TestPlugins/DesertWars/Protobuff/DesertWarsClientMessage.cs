using MessagePack;

namespace TestPlugins.DesertWars.Protobuff
{
	/// <summary>
	/// What a client reports to the room's plugin (event 11, MessagePack bytes): exactly one part
	/// is set.
	/// </summary>
	[MessagePackObject]
	public class DesertWarsClientMessage
	{
		[Key(1)] public PickupItemEvent OnPickupItem { get; set; }
		[Key(2)] public PickupItemEvent OnDropItem { get; set; }
		[Key(3)] public RegisterDeath RegisterDeath { get; set; }
	}

	/// <summary>ItemId is the barrel's view id; PlayerPhotonViewId the picking car's (unset on a drop).</summary>
	[MessagePackObject]
	public class PickupItemEvent
	{
		[Key(1)] public int ItemId { get; set; }
		[Key(2)] public int PlayerPhotonViewId { get; set; }
	}

	/// <summary>Both ids are car view ids.</summary>
	[MessagePackObject]
	public class RegisterDeath
	{
		[Key(1)] public int KillerId { get; set; }
		[Key(2)] public int VictimId { get; set; }
	}
}
