using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using DraviBex.SharedLogic.Defs;
using UnityEngine;

namespace DraviBex.Localization
{
	/// <summary>
	/// The texts of the current locale. Init takes the table and picks the locale; a key the table
	/// lacks gives the key itself, a text the locale lacks gives the en_US one.
	/// </summary>
	public class LocalizationData
	{
		public const string DefaultLocale = "en_US";
		private const string CurrentLocaleKey = "CurrentLocale";

		private static readonly Dictionary<string, FieldInfo> _localeFields = new Dictionary<string, FieldInfo>();
		private static readonly FieldInfo _defaultField = typeof(LocalizationDef).GetField(DefaultLocale);

		private readonly Dictionary<string, LocalizationDef> _texts = new Dictionary<string, LocalizationDef>(StringComparer.Ordinal);
		private readonly List<string> _languages = new List<string>();
		private string _currentLocale = DefaultLocale;
		private FieldInfo _currentField = _defaultField;

		public event Action OnChangeLocale;

		static LocalizationData()
		{
			foreach (var field in typeof(LocalizationDef).GetFields())
			{
				if (field.FieldType == typeof(string) && field.Name != "Key")
				{
					_localeFields[field.Name] = field;
				}
			}
		}

		public LocalizationData()
		{
			foreach (var field in typeof(LocalizationDef).GetFields())
			{
				if (_localeFields.ContainsKey(field.Name))
				{
					_languages.Add(field.Name);
				}
			}
		}

		/// <summary>The locale codes of the table's columns.</summary>
		public List<string> Languages
		{
			get { return _languages; }
		}

		/// <summary>Setting it saves the choice in PlayerPrefs and raises OnChangeLocale.</summary>
		public string CurrentLocale
		{
			get { return _currentLocale; }
			set
			{
				var locale = string.IsNullOrEmpty(value) ? DefaultLocale : value;
				PlayerPrefs.SetString(CurrentLocaleKey, locale);
				if (locale == _currentLocale)
				{
					return;
				}
				_currentLocale = locale;
				FieldInfo localeField;
				_currentField = _localeFields.TryGetValue(locale, out localeField) ? localeField : _defaultField;
				if (OnChangeLocale != null)
				{
					OnChangeLocale();
				}
			}
		}

		/// <summary>Called once by the composition root with DefinitionsContainer.LocalizationDefContainer.</summary>
		public void Init(LocalizationDefContainer container)
		{
			_texts.Clear();
			if (container != null && container.LocalizationDef != null)
			{
				foreach (var def in container.LocalizationDef)
				{
					if (def != null && !string.IsNullOrEmpty(def.Key))
					{
						_texts[def.Key] = def;
					}
				}
			}
			ChooseCurrentLocale();
		}

		protected virtual void ChooseCurrentLocale()
		{
			CurrentLocale = PlayerPrefs.GetString(CurrentLocaleKey, DefaultLocale);
		}

		public string Get(string key)
		{
			LocalizationDef def;
			if (!_texts.TryGetValue(key, out def))
			{
				return key;
			}
			var text = (string)_currentField.GetValue(def);
			if (string.IsNullOrEmpty(text))
			{
				text = def.en_US;
			}
			return string.IsNullOrEmpty(text) ? key : text;
		}

		/// <summary>Get(key) with {0}-style placeholders filled.</summary>
		public string Format(string key, params object[] args)
		{
			return string.Format(CultureInfo.InvariantCulture, Get(key), args);
		}
	}
}
