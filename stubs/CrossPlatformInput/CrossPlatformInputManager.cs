// Stand-in for Unity Standard Assets' CrossPlatformInputManager (UnityStandardAssets.CrossPlatformInput): virtual axes
// that the touch controls register and move. An axis with no virtual axis registered, or whose virtual axis rests at
// zero, reads the engine's Input.GetAxis, which the Player's `axis` command sets.
using System.Collections.Generic;
using UnityEngine;

namespace UnityStandardAssets.CrossPlatformInput
{
	public static class CrossPlatformInputManager
	{
		private static readonly Dictionary<string, VirtualAxis> _axes = new Dictionary<string, VirtualAxis>();

		public static bool AxisExists(string name) => _axes.ContainsKey(name);

		public static void RegisterVirtualAxis(VirtualAxis axis)
		{
			if (_axes.ContainsKey(axis.name))
			{
				Debug.LogError("There is already a virtual axis named " + axis.name + " registered.");
				return;
			}
			_axes.Add(axis.name, axis);
		}

		public static VirtualAxis VirtualAxisReference(string name) => _axes.TryGetValue(name, out var axis) ? axis : null;

		public static float GetAxis(string name)
		{
			if (_axes.TryGetValue(name, out var axis) && axis.GetValue != 0f)
			{
				return axis.GetValue;
			}
			return Input.GetAxis(name);
		}

		public class VirtualAxis
		{
			private float _value;

			public VirtualAxis(string name)
			{
				this.name = name;
			}

			public string name { get; }

			public float GetValue => _value;

			public void Update(float value) => _value = value;

			public void Remove()
			{
				if (_axes.TryGetValue(name, out var axis) && axis == this)
				{
					_axes.Remove(name);
				}
			}
		}
	}
}
