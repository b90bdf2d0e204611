/*
 * Holds one shared builder and fills a cache of decimal strings for ints from -100 to 1000 on
 * first use, so a repeated UI number reuses one string.
 */
using System.Globalization;
using System.Text;

namespace DraviBex.UI
{
	/// <summary>A shared StringBuilder for building UI texts, and cached strings of small numbers.</summary>
	public static class StringCache
	{
		private const int CachedMin = -100;
		private const int CachedMax = 1000;

		public static readonly StringBuilder builder = new StringBuilder(256);

		private static readonly string[] _numbers = new string[CachedMax - CachedMin + 1];

		public static string ToStringFast(this int value)
		{
			if (value < CachedMin || value > CachedMax)
			{
				return value.ToString(CultureInfo.InvariantCulture);
			}
			// Shifts the value to a zero-based slot: -100 maps to 0, 0 to 100, and 1000 to 1100,
			// the last of the 1101 slots.
			int index = value - CachedMin;
			return _numbers[index] ?? (_numbers[index] = value.ToString(CultureInfo.InvariantCulture));
		}
	}
}
