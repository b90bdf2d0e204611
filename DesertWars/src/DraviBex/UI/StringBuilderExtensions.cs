/*
 * Appends numbers and formatted values to a caller's StringBuilder and returns that same builder,
 * so calls chain. Concat goes through ToStringFast in StringCache, so small ints reuse cached
 * strings. Each ConcatFormat overload boxes its arguments into one object array and formats them
 * through a single private helper.
 */
using System.Globalization;
using System.Text;

namespace DraviBex.UI
{
	/// <summary>Appends to a StringBuilder in place, for texts set with TMP_Text.SetText(StringBuilder).</summary>
	public static class StringBuilderExtensions
	{
		public static StringBuilder Concat(this StringBuilder builder, int value)
		{
			return builder.Append(value.ToStringFast());
		}

		public static StringBuilder ConcatFormat<A>(this StringBuilder builder, string format, A arg1)
		{
			return AppendFormat(builder, format, arg1);
		}

		public static StringBuilder ConcatFormat<A, B>(this StringBuilder builder, string format, A arg1, B arg2)
		{
			return AppendFormat(builder, format, arg1, arg2);
		}

		public static StringBuilder ConcatFormat<A, B, C>(this StringBuilder builder, string format, A arg1, B arg2, C arg3)
		{
			return AppendFormat(builder, format, arg1, arg2, arg3);
		}

		public static StringBuilder ConcatFormat<A, B, C, D>(this StringBuilder builder, string format, A arg1, B arg2, C arg3, D arg4)
		{
			return AppendFormat(builder, format, arg1, arg2, arg3, arg4);
		}

		/// <summary>
		/// The invariant culture keeps number text the same on every device: 1.5 prints as "1.5",
		/// never as "1,5".
		/// </summary>
		private static StringBuilder AppendFormat(StringBuilder builder, string format, params object[] args)
		{
			return builder.AppendFormat(CultureInfo.InvariantCulture, format, args);
		}
	}
}
