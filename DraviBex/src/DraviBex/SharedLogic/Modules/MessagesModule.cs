/*
 * Records when a message was last sent to each Facebook id and blocks another one to the same id
 * while its cooldown runs. State keeps at most one entry per id, since registering removes the old
 * one before adding the new.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MessagePack;
using DraviBex.SharedLogicBase;

namespace DraviBex.SharedLogic.Modules
{
	[MessagePackObject(false)]
	public class MessagesModuleState
	{
		[Key(0)]
		public readonly List<SentMessage> SentMessages = new List<SentMessage>();
	}

	[MessagePackObject(false)]
	public class SentMessage
	{
		[Key(1)]
		public string ToFacebookId;

		[Key(2)]
		public long Timestamp;
	}
}

namespace S
{
    [MessagePackObject(false)]
    public class MessagesModule_RegisterMessage
    {
        [Key(1)]
        public string fbId { get; set; }
    }
}

namespace DraviBex.SharedLogic.Modules
{
	public class MessagesModule : SharedLogicModule<MessagesModuleState>
	{
		/// <summary>
		/// 0.1 minutes, that is six seconds after the recorded send time.
		/// </summary>
		private readonly TimeSpan _cooldown = TimeSpan.FromMinutes(0.1f);

		/// <summary>
		/// An id never messaged gets DateTime.MinValue, so it is never in cooldown.
		/// </summary>
		public DateTime CooldownEndTimestamp(string toFacebookId)
		{
			var message = State.SentMessages.FirstOrDefault(x => x.ToFacebookId == toFacebookId);
			if (message == null)
			{
				return DateTime.MinValue;
			}
			// Timestamp holds DateTime ticks, so it is rebuilt with the DateTime tick constructor
			// before adding the cooldown.
			return new DateTime(message.Timestamp) + _cooldown;
		}

		public bool IsInCooldown(string toFacebookId)
		{
			// Compared with the current command's timestamp; the cooldown ends exactly at the
			// returned time.
			return CooldownEndTimestamp(toFacebookId) > CommandTimestamp;
		}

		[SharedCommand]
		internal void RegisterMessage(string fbId)
		{
			if (IsInCooldown(fbId))
			{
				throw new Exception("You can't send anything to user during cooldown period");
			}

			//remove existing messages to this player
			for (var i = State.SentMessages.Count - 1; i >= 0; i--)
			{
				// Walks backwards so RemoveAt does not shift entries still to be checked.
				if (State.SentMessages[i].ToFacebookId == fbId)
				{
					State.SentMessages.RemoveAt(i);
				}
			}

			// The send time stored is the command timestamp.
			State.SentMessages.Add(new SentMessage
				{
					Timestamp = CommandTimestamp.Ticks,
					ToFacebookId = fbId
				});
		}
	}
}
