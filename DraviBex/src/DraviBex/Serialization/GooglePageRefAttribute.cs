using System;

namespace DraviBex.Serialization
{
	/// <summary>Names the definitions sheet that a field is read from.</summary>
	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
	public class GooglePageRefAttribute : Attribute
	{
		public GooglePageRefAttribute(string pageName)
		{
			PageName = pageName;
		}

		public string PageName { get; }
	}
}
