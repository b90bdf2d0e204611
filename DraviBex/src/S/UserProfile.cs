using System.Collections.Generic;
using MessagePack;

namespace S
{
	/// <summary>The player's profile: each module's state, keyed by the module's class name.</summary>
	[MessagePackObject]
	public class UserProfile
	{
		[Key(0)]
		public Dictionary<string, byte[]> ModuleStates { get; set; } = new Dictionary<string, byte[]>();
	}

	/// <summary>One profile command: its id and its packed arguments.</summary>
	[MessagePackObject]
	public class CommandContainer
	{
		[Key(0)]
		public int CommandId { get; set; }

		[Key(1)]
		public byte[] CommandData { get; set; }
	}
}
