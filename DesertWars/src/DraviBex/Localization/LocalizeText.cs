/*
 * Puts the localized text of its key on the object's Text, else on its TMP text, and refreshes it
 * whenever the locale changes while the object is enabled.
 */
using TMPro;
using UnityDI;
using UnityEngine;
using UnityEngine.UI;

namespace DraviBex.Localization
{
	/// <summary>Shows the text of its key on the Text or TMP text of its object, again on each locale change.</summary>
	public class LocalizeText : MonoBehaviour
	{
		[SerializeField] private string _key;

		[Dependency] private LocalizationData _localizationData;

		private bool _subscribed;

		public string Key
		{
			get { return _key; }
			set
			{
				_key = value;
				// Takes effect at once, with no wait for a locale change.
				Apply();
			}
		}

		private void Awake()
		{
			ContainerHolder.Container.BuildUp(this);
		}

		private void OnEnable()
		{
			// The flag stops a second subscription and stops unsubscribing when none was made.
			if (_localizationData != null && !_subscribed)
			{
				_localizationData.OnChangeLocale += Apply;
				_subscribed = true;
			}
			Apply();
		}

		private void OnDisable()
		{
			if (_subscribed)
			{
				_localizationData.OnChangeLocale -= Apply;
				_subscribed = false;
			}
		}

		private void Apply()
		{
			if (_localizationData == null)
			{
				// This retries the injection in case Awake ran before the container held the data.
				ContainerHolder.Container.BuildUp(this);
			}
			if (_localizationData == null || string.IsNullOrEmpty(_key))
			{
				return;
			}
			var text = _localizationData.Get(_key);
			var uiText = GetComponent<Text>();
			if (uiText != null)
			{
				uiText.text = text;
				return;
			}
			// With neither text component present, a TextMeshProUGUI is added, so the text always
			// has somewhere to show.
			var tmpText = GetComponent<TMP_Text>() ?? gameObject.AddComponent<TextMeshProUGUI>();
			tmpText.text = text;
		}
	}
}
