using System;
using System.Collections.Generic;

namespace DraviBex.SharedLogic.Defs
{
	/// <summary>The localization table: one row a key, one text a locale.</summary>
	[Serializable]
	public class LocalizationDefContainer
	{
		public List<LocalizationDef> LocalizationDef = new List<LocalizationDef>();
	}

	/// <summary>One localization key with its text in each locale; a missing text falls back to en_US.</summary>
	[Serializable]
	public class LocalizationDef
	{
		public string Key;
		public string ru_RU;
		public string en_US;
		public string fr_FR;
		public string it_IT;
		public string de_DE;
		public string es_ES;
		public string es_MX;
		public string pt_BR;
		public string pt_PT;
		public string ja_JP;
		public string ko_KR;
		public string zh_CN;
		public string zh_TW;
	}
}
