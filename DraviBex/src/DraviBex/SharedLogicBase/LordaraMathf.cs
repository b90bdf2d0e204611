using System;
using System.Collections.Generic;

namespace DraviBex.SharedLogicBase
{
	/// <summary>Integer and float helpers that give the same results on the client and the server.</summary>
	public static class LordaraMathf
	{
		public static int Max(int a, int b) => a > b ? a : b;

		public static int Min(int a, int b) => a < b ? a : b;

		public static int Clamp(int value, int min, int max) => value < min ? min : value > max ? max : value;

		public static float Clamp(float value, float min, float max) => value < min ? min : value > max ? max : value;

		public static int RoundToInt(float value) => (int)Math.Round(value, MidpointRounding.ToEven);
	}

	public static class RandomExtensions
	{
		/// <summary>Weighted choice from a value drawn beforehand in [0, 1), so that the client and the
		/// server pick alike from the same draw.</summary>
		public static T ChooseByPredefinedRandom<T>(this IEnumerable<T> items, Func<T, int> weight, float random)
		{
			var list = new List<T>(items);
			var total = 0;
			foreach (var item in list)
				total += Math.Max(0, weight(item));
			var point = random * total;
			foreach (var item in list)
			{
				point -= Math.Max(0, weight(item));
				if (point < 0)
					return item;
			}
			return list.Count > 0 ? list[list.Count - 1] : default;
		}
	}
}
