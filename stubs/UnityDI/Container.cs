// Stand-in for the UnityDI library (outside code): a small working container with the members the
// game calls. Instances are registered under a type; BuildUp fills [Dependency] fields by type.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityDI
{
	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
	public class DependencyAttribute : Attribute
	{
	}

	/// <summary>Told once its dependencies are filled.</summary>
	public interface IDependent
	{
		void OnInjected();
	}

	public class Container
	{
		private readonly Dictionary<Type, object> _instances = new Dictionary<Type, object>();

		public Container RegisterInstance(Type type, object instance)
		{
			_instances[type] = instance;
			return this;
		}

		public Container RegisterInstance<T>(T instance) => RegisterInstance(typeof(T), instance);

		public object Resolve(Type type) => _instances.TryGetValue(type, out var instance) ? instance : null;

		public T Resolve<T>() => (T)Resolve(typeof(T));

		/// <summary>Fills the [Dependency] fields and properties of the object, private and inherited ones
		/// included; those whose type is not registered are left as they are.</summary>
		public void BuildUp(object obj)
		{
			const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
			for (var type = obj.GetType(); type != null; type = type.BaseType)
			{
				foreach (var field in type.GetFields(flags))
				{
					if (field.IsDefined(typeof(DependencyAttribute), true) && _instances.TryGetValue(field.FieldType, out var value))
						field.SetValue(obj, value);
				}
				foreach (var property in type.GetProperties(flags))
				{
					if (property.CanWrite && property.IsDefined(typeof(DependencyAttribute), true) && _instances.TryGetValue(property.PropertyType, out var value))
						property.SetValue(obj, value);
				}
			}
		}
	}

	public static class ContainerHolder
	{
		public static Container Container = new Container();
	}
}
