/*
 * Holds the serialized game definitions and localization table as a Unity component and exposes
 * them through read-only properties. After Unity deserializes the component, the callback is
 * passed on to the definitions object. An editor context-menu command collects every distinct
 * character used in the localization rows into three groups: cased European-script languages,
 * Japanese plus Korean, and Chinese. It writes each group to its own text file under the data
 * path.
 */
using System.Collections.Generic;
using DraviBex.SharedLogic;
using DraviBex.SharedLogic.Defs;
using UnityEngine;
using DraviBex.SharedLogic.Modules;
using TestPlugins.DesertWars.Protobuff;
using System.Linq;
using UnityDI;
using DraviBex.Utils;

namespace DesertWars
{
	public class DefinitionsContainer : MonoBehaviour, ISerializationCallbackReceiver
	{
		[SerializeField]
		Definitions _definitions;

		[SerializeField]
		LocalizationDefContainer _localizationDefContainer;

		public Definitions Defs { get { return _definitions; } }
		public LocalizationDefContainer LocalizationDefContainer { get { return _localizationDefContainer; } }

		/// <summary>
		/// Empty because the interface requires it; nothing has to be prepared before Unity
		/// serializes.
		/// </summary>
		public void OnBeforeSerialize ()
		{
		}

		public void OnAfterDeserialize ()
		{
			// Lets the Definitions object run its own post-deserialization step each time this
			// component is loaded.
			_definitions.OnAfterDeserialize ();
		}

		[ContextMenu("Get all chars")]
		public void GetAllChars()
		{
			var casedChars = new HashSet<char>();
			var japaneseKoreanChars = new HashSet<char>();
			var chineseChars = new HashSet<char>();
			// Rows before index 13 are skipped. For every remaining row, each locale field read
			// below must be non-null, or ToLower or UnionWith throws.
			for (int i = 13; i < _localizationDefContainer.LocalizationDef.Count; i++)
			{
				var locDef = _localizationDefContainer.LocalizationDef[i];
				// Both the lower and the upper case forms go into the set, so a letter that
				// appears only in lowercase in the text still gets its capital.
				casedChars.UnionWith(locDef.ru_RU.ToLower());
				casedChars.UnionWith(locDef.ru_RU.ToUpper());
				casedChars.UnionWith(locDef.en_US.ToLower());
				casedChars.UnionWith(locDef.en_US.ToUpper());
				casedChars.UnionWith(locDef.fr_FR.ToLower());
				casedChars.UnionWith(locDef.fr_FR.ToUpper());
				casedChars.UnionWith(locDef.it_IT.ToLower());
				casedChars.UnionWith(locDef.it_IT.ToUpper());
				casedChars.UnionWith(locDef.de_DE.ToLower());
				casedChars.UnionWith(locDef.de_DE.ToUpper());
				casedChars.UnionWith(locDef.es_ES.ToLower());
				casedChars.UnionWith(locDef.es_ES.ToUpper());
				casedChars.UnionWith(locDef.es_MX.ToLower());
				casedChars.UnionWith(locDef.es_MX.ToUpper());
				casedChars.UnionWith(locDef.pt_BR.ToLower());
				casedChars.UnionWith(locDef.pt_BR.ToUpper());
				casedChars.UnionWith(locDef.pt_PT.ToLower());
				casedChars.UnionWith(locDef.pt_PT.ToUpper());
				japaneseKoreanChars.UnionWith(locDef.ja_JP);
				japaneseKoreanChars.UnionWith(locDef.ko_KR);
				chineseChars.UnionWith(locDef.zh_CN);
				chineseChars.UnionWith(locDef.zh_TW);
			}
			// HashSet enumeration order is unspecified, so the characters in each file are in no
			// particular order.
			var casedText = new string(casedChars.ToArray());
			Debug.Log(casedChars.Count + " chars");
			Debug.Log(casedText);
			var casedPath = Application.dataPath + "/" + "chars.txt";

			Debug.Log(casedPath);
			System.IO.File.WriteAllText(casedPath, casedText);

			var japaneseKoreanText = new string(japaneseKoreanChars.ToArray());
			Debug.Log(japaneseKoreanChars.Count + " jp kr chars");
			Debug.Log(japaneseKoreanText);
			var japaneseKoreanPath = Application.dataPath + "/" + "jp_kr_chars.txt";

			Debug.Log(japaneseKoreanPath);
			System.IO.File.WriteAllText(japaneseKoreanPath, japaneseKoreanText);

			var chineseText = new string(chineseChars.ToArray());
			Debug.Log(chineseChars.Count + " cn chars");
			Debug.Log(chineseText);
			var chinesePath = Application.dataPath + "/" + "cn_chars.txt";

			Debug.Log(chinesePath);
			System.IO.File.WriteAllText(chinesePath, chineseText);
		}
	}
}
