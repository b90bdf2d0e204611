using System;

namespace DraviBex.ServerClientUtils
{
	/// <summary>The clock that the client and the shared logic agree on: UTC plus the offset to the
	/// server's time.</summary>
	public class SharedTime
	{
		public TimeSpan Offset;

		public DateTime Now => DateTime.UtcNow + Offset;
	}
}
