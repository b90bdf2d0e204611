using System.Collections.Generic;
using Random = UnityEngine.Random;

namespace DraviBex.Utils
{
    public static class ListExtensions
    {
        /// <summary>A random element of the list; throws when the list is empty.</summary>
        public static T RandomElement<T>(this IList<T> list)
        {
            return list[Random.Range(0, list.Count)];
        }
    }
}
