using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using DraviBex.SharedLogicBase.Sources;
using MessagePack;
using UnityDI;

namespace DraviBex.SharedLogicBase.Sources
{
	public interface IGameDefinitions
	{
	}
}

namespace DraviBex.SharedLogicBase
{
	/// <summary>
	/// Builds every module of the logic over one profile: finds the module classes (a subclass
	/// serves in place of its base), fills their [Dependency] fields with the other modules and the
	/// definitions, and loads each state from the profile or makes its default.
	/// </summary>
	public abstract class SharedLogicDefault<TDefs> where TDefs : IGameDefinitions
	{
		private readonly S.UserProfile _profile;
		private readonly SharedLogicContext _context = new SharedLogicContext();
		private readonly Container _container = new Container();
		private readonly List<ISharedLogicModule> _modules = new List<ISharedLogicModule>();

		protected SharedLogicDefault(S.UserProfile profile, TDefs defs)
		{
			_profile = profile;
			RegisterDefinitions(defs);

			var moduleTypes = GetType().Assembly.GetTypes()
				.Where(t => !t.IsAbstract && IsModuleType(t)).ToList();
			moduleTypes.RemoveAll(t => moduleTypes.Any(other => other != t && t.IsAssignableFrom(other)));
			SharedLogicContext.Creating = _context;
			try
			{
				foreach (var type in moduleTypes)
				{
					var module = (ISharedLogicModule)Activator.CreateInstance(type, true);
					_modules.Add(module);
					for (var t = type; IsModuleType(t); t = t.BaseType)
						_container.RegisterInstance(t, module);
				}
			}
			finally
			{
				SharedLogicContext.Creating = null;
			}

			foreach (var module in _modules)
			{
				_container.BuildUp(module);
				var dependent = module as IDependent;
				if (dependent != null)
					dependent.OnInjected();
			}

			foreach (var module in _modules.OrderBy(m => m.MakeDefaultStatePriority))
			{
				byte[] data;
				if (_profile.ModuleStates.TryGetValue(module.GetType().Name, out data))
					module.StateObject = MessagePackSerializer.Deserialize(module.StateType, data);
				else
					module.MakeDefaultState();
			}
			SaveStates();
			_context.Caller.Clear();
		}

		public S.UserProfile Profile => _profile;

		/// <summary>Holds the modules (each also under its base module types) and the definitions.</summary>
		public Container Container => _container;

		public T GetModule<T>() => _container.Resolve<T>();

		/// <summary>Runs one command at the given time, keeps the states in the profile, then
		/// raises the events that the command scheduled.</summary>
		public T ProcessCommand<T>(S.CommandContainer command, DateTime timestamp)
		{
			_context.CommandTimestamp = timestamp;
			T result;
			try
			{
				result = ProcessAutoCommand<T>(command);
			}
			finally
			{
				SaveStates();
			}
			_context.Caller.Flush();
			return result;
		}

		protected abstract T ProcessAutoCommand<T>(S.CommandContainer autoCommand);

		private void SaveStates()
		{
			foreach (var module in _modules)
				_profile.ModuleStates[module.GetType().Name] = MessagePackSerializer.Serialize(module.StateType, module.StateObject);
		}

		private void RegisterDefinitions(TDefs defs)
		{
			for (var type = defs.GetType(); type != null && type != typeof(object); type = type.BaseType)
				_container.RegisterInstance(type, defs);
			foreach (var field in defs.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
			{
				if (typeof(IEnumerable).IsAssignableFrom(field.FieldType) && field.FieldType.IsGenericType)
					_container.RegisterInstance(field.FieldType, field.GetValue(defs));
			}
		}

		private static bool IsModuleType(Type type)
		{
			for (var t = type; t != null; t = t.BaseType)
			{
				if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(SharedLogicModule<>))
					return t != type;
			}
			return false;
		}
	}
}
