using System;
using System.Linq;
using DraviBex.ServerClientUtils;
using DraviBex.SharedLogic;
using MessagePack;

namespace DraviBex.SharedLogicClient
{
	/// <summary>
	/// Runs the client's profile commands on the local shared logic, at the time of the shared
	/// clock, and hands back the module's result.
	/// </summary>
	public class CommandProcessor
	{
		private readonly SharedLogicCore _sharedLogic;
		private readonly SharedTime _sharedTime;

		public CommandProcessor(SharedLogicCore sharedLogic, SharedTime sharedTime)
		{
			_sharedLogic = sharedLogic;
			_sharedTime = sharedTime;
		}

		/// <summary>Raised after each command with the profile it changed, so that it can be kept.</summary>
		public event Action<S.UserProfile> OnProfileChanged;

		public T ExecuteCommand<T>(byte[] data, Action<T> onResult)
		{
			var container = MessagePackSerializer.Deserialize<S.CommandContainer>(data);
			var result = _sharedLogic.ProcessCommand<T>(container, _sharedTime.Now);
			if (OnProfileChanged != null)
			{
				OnProfileChanged(_sharedLogic.Profile);
			}
			if (onResult != null)
			{
				onResult(result);
			}
			return result;
		}

		/// <summary>
		/// Sends a command given as its payload: payload S.Module_Method goes through
		/// SharedLogicCommand.Module.Method, its members passed by parameter name.
		/// </summary>
		public static TResult Process<TResult, TCommand>(TCommand command)
		{
			var name = typeof(TCommand).Name;
			var split = name.IndexOf('_');
			var method = typeof(SharedLogicCommand).GetNestedType(name.Substring(0, split)).GetMethod(name.Substring(split + 1));
			var args = method.GetParameters().Select(p => typeof(TCommand).GetProperty(p.Name).GetValue(command)).ToArray();
			return (TResult)method.Invoke(null, args);
		}
	}
}
