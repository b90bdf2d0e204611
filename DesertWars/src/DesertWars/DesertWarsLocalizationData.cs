/*
 * Picks the active locale. A value saved under the CurrentLocale preference wins and is used
 * exactly as stored. Otherwise the device's system language is mapped to a locale code, and
 * unmapped languages fall back to en_US.
 */
using UnityDI;
using UnityEngine;
using DraviBex.Localization;

namespace DesertWars
{
	public class DesertWarsLocalizationData : LocalizationData
	{
		private const string DefaultLanguage = "en_US";

		protected override void ChooseCurrentLocale ()
		{
			var locale = PlayerPrefs.GetString ("CurrentLocale", "IsNotSet");
			if (locale == "IsNotSet")
			{
				// Both Chinese values map to zh_CN, Catalan maps to es_ES and Portuguese maps to
				// pt_PT, so es_MX and pt_BR can only come from a saved preference.
				switch (Application.systemLanguage)
				{
				case SystemLanguage.Chinese:
				case SystemLanguage.ChineseSimplified:
					CurrentLocale = "zh_CN";
					break;
				case SystemLanguage.ChineseTraditional:
					CurrentLocale = "zh_TW";
					break;
				case SystemLanguage.French:
					CurrentLocale = "fr_FR";
					break;
				case SystemLanguage.German:
					CurrentLocale = "de_DE";
					break;
				case SystemLanguage.Japanese:
					CurrentLocale = "ja_JP";
					break;
				case SystemLanguage.Korean:
					CurrentLocale = "ko_KR";
					break;
				case SystemLanguage.Portuguese:
					CurrentLocale = "pt_PT";
					break;
				case SystemLanguage.Russian:
					CurrentLocale = "ru_RU";
					break;
				case SystemLanguage.Catalan:
				case SystemLanguage.Spanish:
					CurrentLocale = "es_ES";
					break;
				default:
					CurrentLocale = DefaultLanguage;
					break;
				}
			}
			else
			{
				CurrentLocale = locale;
			}
		}
	}
}
