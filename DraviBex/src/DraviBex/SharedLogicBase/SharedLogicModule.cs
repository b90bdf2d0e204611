using System;
using MessagePack;

namespace DraviBex.SharedLogicBase
{
	/// <summary>Marks a module method that runs as a profile command.</summary>
	[AttributeUsage(AttributeTargets.Method)]
	public class SharedCommandAttribute : Attribute
	{
		public SharedCommandAttribute()
		{
		}

		public SharedCommandAttribute(string name)
		{
		}
	}

	public static class SharedLogicSettings
	{
		/// <summary>Debug commands run only when this is set; off in release and on the server.</summary>
		public static bool IsDebug;
	}

	public interface ISharedLogicModule
	{
		object StateObject { get; set; }
		Type StateType { get; }
		int MakeDefaultStatePriority { get; }
		void MakeDefaultState();
	}

	/// <summary>
	/// A piece of the shared logic that owns one part of the profile. The logic that creates it
	/// hands it the event queue and the time of the running command.
	/// </summary>
	public abstract class SharedLogicModule<TState> : ISharedLogicModule where TState : class, new()
	{
		private readonly SharedLogicContext _context;

		protected SharedLogicModule()
		{
			_context = SharedLogicContext.Creating ?? new SharedLogicContext();
		}

		protected TState State { get; set; }

		protected ScheduledActionCaller ScheduledActionCaller => _context.Caller;

		protected DateTime CommandTimestamp => _context.CommandTimestamp;

		public virtual int MakeDefaultStatePriority => 0;

		public virtual void MakeDefaultState()
		{
			State = new TState();
		}

		protected T CloneMessagePackObject<T>(T obj) =>
			MessagePackSerializer.Deserialize<T>(MessagePackSerializer.Serialize(obj));

		object ISharedLogicModule.StateObject
		{
			get => State;
			set => State = (TState)value;
		}

		Type ISharedLogicModule.StateType => typeof(TState);
	}

	/// <summary>What the modules of one logic share: the event queue and the command time.</summary>
	public class SharedLogicContext
	{
		[ThreadStatic]
		internal static SharedLogicContext Creating;

		public readonly ScheduledActionCaller Caller = new ScheduledActionCaller();
		public DateTime CommandTimestamp = DateTime.UtcNow;
	}
}
