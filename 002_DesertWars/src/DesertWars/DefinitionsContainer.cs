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

		public void OnBeforeSerialize ()
		{
		}

		/// <summary>
		/// Forwards Unity's deserialization callback so _definitions can rebuild derived data after
		/// its serialized fields load.
		/// </summary>
		public void OnAfterDeserialize ()
		{
			_definitions.OnAfterDeserialize ();
		}

		[ContextMenu("Get all chars")]
		public void GetAllChars()
		{
			var hset = new HashSet<char>();
			var hset2 = new HashSet<char>();
			var hset3 = new HashSet<char>();
			// Entries before index 13 are skipped, so with 13 or fewer entries all three files are
			// written empty. Every locale string must be non-null.
			for (int i = 13; i < _localizationDefContainer.LocalizationDef.Count; i++)
			{
				var locDef = _localizationDefContainer.LocalizationDef[i];
				// Cased scripts add both lower and upper forms; for example, "Go" adds g, o, G and
				// O. Case conversion uses the current culture.
				hset.UnionWith(locDef.ru_RU.ToLower());
				hset.UnionWith(locDef.ru_RU.ToUpper());
				hset.UnionWith(locDef.en_US.ToLower());
				hset.UnionWith(locDef.en_US.ToUpper());
				hset.UnionWith(locDef.fr_FR.ToLower());
				hset.UnionWith(locDef.fr_FR.ToUpper());
				hset.UnionWith(locDef.it_IT.ToLower());
				hset.UnionWith(locDef.it_IT.ToUpper());
				hset.UnionWith(locDef.de_DE.ToLower());
				hset.UnionWith(locDef.de_DE.ToUpper());
				hset.UnionWith(locDef.es_ES.ToLower());
				hset.UnionWith(locDef.es_ES.ToUpper());
				hset.UnionWith(locDef.es_MX.ToLower());
				hset.UnionWith(locDef.es_MX.ToUpper());
				hset.UnionWith(locDef.pt_BR.ToLower());
				hset.UnionWith(locDef.pt_BR.ToUpper());
				hset.UnionWith(locDef.pt_PT.ToLower());
				hset.UnionWith(locDef.pt_PT.ToUpper());
				// Japanese, Korean and Chinese go into separate sets as given, with no case
				// folding.
				hset2.UnionWith(locDef.ja_JP);
				hset2.UnionWith(locDef.ko_KR);
				hset3.UnionWith(locDef.zh_CN);
				hset3.UnionWith(locDef.zh_TW);
			}
			var chars = hset.ToArray();
			var charsStr = new string(chars);
			Debug.Log(hset.Count + " chars");
			Debug.Log(charsStr);
			var path = Application.dataPath + "/" + "chars.txt";

			Debug.Log(path);
			// Writes under the Assets folder when run in the editor, overwriting any existing
			// file.
			System.IO.File.WriteAllText(path, charsStr);

			var chars2 = hset2.ToArray();
			var charsStr2 = new string(chars2);
			Debug.Log(hset2.Count + " jp kr chars");
			Debug.Log(charsStr2);
			var path2 = Application.dataPath + "/" + "jp_kr_chars.txt";

			Debug.Log(path2);
			System.IO.File.WriteAllText(path2, charsStr2);

			var chars3 = hset3.ToArray();
			var charsStr3 = new string(chars3);
			Debug.Log(hset3.Count + " cn chars");
			Debug.Log(charsStr3);
			var path3 = Application.dataPath + "/" + "cn_chars.txt";

			Debug.Log(path3);
			System.IO.File.WriteAllText(path3, charsStr3);
		}
	}
}
