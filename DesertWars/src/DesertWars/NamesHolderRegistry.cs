/*
 * Maps integer unit ids to display names. Registering an id twice, or removing or looking up an id
 * that is missing, logs an error and does not throw. A missing name reads as "Undefined".
 */
using System.Collections.Generic;
using UnityEngine;

namespace DesertWars
{
	public class NamesHolderRegistry
	{
		/// <summary>
		/// Compares ids by value and hashes each id to itself.
		/// </summary>
		private class NamesHolderEqualityComparer : IEqualityComparer<int>
		{
			#region IEqualityComparer implementation

			public bool Equals (int x, int y)
			{
				return x == y;
			}

			public int GetHashCode (int obj)
			{
				return obj;
			}

			#endregion
		}

		private Dictionary<int, string> _namesHolder = new Dictionary<int, string>(new NamesHolderEqualityComparer());
		
		public void RegisterUnit(int unitId, string name)
		{
			if(_namesHolder.ContainsKey(unitId))
			{
				Debug.LogError("Unit with id " + unitId + " already registered");
				return;
			}
			
			_namesHolder.Add(unitId, name);
		}
		
		public void UnregisterUnit(int unitId)
		{
			if(!_namesHolder.ContainsKey(unitId))
			{
				Debug.LogError("No unit with id " + unitId + ". Can't unregister name");
				return;
			}
			
			_namesHolder.Remove(unitId);
		}
		
		public string GetUnitName(int unitId)
		{
			if(!_namesHolder.ContainsKey(unitId))
			{
				Debug.LogError("No unit registered with id " + unitId);
				return "Undefined";
			}
			
			return _namesHolder[unitId];
		}
	}
}
