using System.Collections.Generic;
using UnityEngine;

namespace DraviBex.UI
{
	public static class GameObjectExtensions
	{
		/// <summary>SetActive only when the state changes.</summary>
		public static void SetActiveFast(this GameObject gameObject, bool value)
		{
			if (gameObject.activeSelf != value)
			{
				gameObject.SetActive(value);
			}
		}

		/// <summary>SetActive on the component's object.</summary>
		public static void SetActive(this Component component, bool value)
		{
			component.gameObject.SetActive(value);
		}

		/// <summary>The first descendant of that name, inactive ones included; null if none.</summary>
		public static GameObject FindInChildren(this GameObject gameObject, string name)
		{
			foreach (Transform child in gameObject.transform)
			{
				if (child.name == name)
				{
					return child.gameObject;
				}
				var found = child.gameObject.FindInChildren(name);
				if (found != null)
				{
					return found;
				}
			}
			return null;
		}

		/// <summary>GetComponentsInChildren without the object's own components.</summary>
		public static T[] GetComponentsInChildrenExceptParent<T>(this GameObject gameObject)
		{
			var result = new List<T>();
			foreach (Transform child in gameObject.transform)
			{
				result.AddRange(child.GetComponentsInChildren<T>());
			}
			return result.ToArray();
		}
	}
}
