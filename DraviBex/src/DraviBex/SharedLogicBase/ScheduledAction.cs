/*
 * Deferred events for the shared logic: Schedule on a ScheduledAction, with zero, one or two
 * arguments, queues a closure on the ScheduledActionCaller given to its constructor, and Flush
 * later runs the queued closures in the order they were added. Arguments are fixed when Schedule
 * is called, while the subscriber list is read only when a closure runs.
 */
using System;
using System.Collections.Generic;

namespace DraviBex.SharedLogicBase
{
	/// <summary>
	/// Queue of module events raised during a command. Scheduling only queues the call; the
	/// subscribers run when the logic flushes the queue once the command is done.
	/// </summary>
	public class ScheduledActionCaller
	{
		private readonly Queue<Action> _queue = new Queue<Action>();

		public void Add(Action call) => _queue.Enqueue(call);

		public void Clear() => _queue.Clear();

		/// <summary>
		/// Handlers run here may schedule further calls; those join the same queue and run in this
		/// flush, because the loop stops only when the queue is empty.
		/// </summary>
		public void Flush()
		{
			while (_queue.Count > 0)
				_queue.Dequeue()();
		}
	}

	public class ScheduledAction
	{
		private readonly ScheduledActionCaller _caller;
		private event Action Handlers;

		public ScheduledAction(ScheduledActionCaller caller) => _caller = caller;

		public void Subscribe(Action handler) => Handlers += handler;

		public void Unsubscribe(Action handler) => Handlers -= handler;

		public void Schedule()
		{
			_caller.Add(() =>
			{
				// With no subscriber the event is null, so the queued call does nothing.
				if (Handlers != null)
					Handlers();
			});
		}
	}

	public class ScheduledAction<T>
	{
		private readonly ScheduledActionCaller _caller;
		private event Action<T> Handlers;

		public ScheduledAction(ScheduledActionCaller caller) => _caller = caller;

		public void Subscribe(Action<T> handler) => Handlers += handler;

		public void Unsubscribe(Action<T> handler) => Handlers -= handler;

		public void Schedule(T arg)
		{
			_caller.Add(() =>
			{
				if (Handlers != null)
					Handlers(arg);
			});
		}
	}

	public class ScheduledAction<T1, T2>
	{
		private readonly ScheduledActionCaller _caller;
		private event Action<T1, T2> Handlers;

		public ScheduledAction(ScheduledActionCaller caller) => _caller = caller;

		public void Subscribe(Action<T1, T2> handler) => Handlers += handler;

		public void Unsubscribe(Action<T1, T2> handler) => Handlers -= handler;

		public void Schedule(T1 arg1, T2 arg2)
		{
			_caller.Add(() =>
			{
				if (Handlers != null)
					Handlers(arg1, arg2);
			});
		}
	}
}
