/*
 * Drives the settings screen: audio-mixer volume sliders persisted in PlayerPrefs, a language
 * dropdown plus per-locale buttons, Google Play login, notifications, input mode, graphics quality
 * toggles and account deletion. Awake shows the first tab; Start then injects dependencies, loads
 * current state into the controls and wires listeners. The public methods are UI handlers that
 * write changes back to the services, the mixer or PlayerPrefs. The subscriptions made in Start
 * are removed in OnDestroy.
 */
using System;
using DarkTonic.MasterAudio;
using DraviBex.ClientConfig;
using DraviBex.Localization;
using DraviBex.QualitySwitcher;
using DraviBex.ServerClientUtils;
using DraviBex.SharedLogic.Modules;
using DraviBex.UI;
using TMPro;
using UnityDI;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace DesertWars
{
	public class SettingsScreen : TabPanel
	{
		[Dependency] private AndroidNotifications _androidNotifications;
		[Dependency] private PlayerIdentity _playerIdentity;
		[Dependency] private LocalizationData _localization;
		[Dependency] private GooglePlayLoginIntegration _googlePlayLoginIntegration;
		[Dependency] private QualitySettingsManager _qualitySettingsManager;
		[Dependency] private AudioMixerSettingsLoader _audioMixerLoader;
		[Dependency] private LevelInitializer _levelInitializer;
		[Dependency] private SpritesDatabase _spritesDatabase;
		[Dependency] private RequestQueue _requestQueue;

		public const string MusicKey = "Music";
		public const string SoundsKey = "Sounds";
		public const string SoundsKeyNormalized = "SoundsNormalized";
		public const string InputKey = "Input";

		[Header("Sound and music")]
		[SerializeField] private AudioMixer _audioMixer;

		[SerializeField] private Slider _soundVolume;
		[SerializeField] private Slider _musicVolume;

		[Header("Player name")]
		[SerializeField] private Text _playerName;

		[Header("Language")]
		[SerializeField] private Dropdown _language;
		[SerializeField] private Transform _languageContainer;
		[SerializeField] private LanguageItem _languageItem;

		[Header("Google play")]
		[SerializeField] private LocalizeText _googlePlayStatus;
		[SerializeField] private LocalizeText _googlePlayButtonLabel;

		[Header("Notifications")]
		[SerializeField] private Toggle _notifications;

		[Header("Input")]
		[SerializeField] private Toggle _inputButtons;
		[SerializeField] private Toggle _inputJoystick;

		[Header("Graphics quality")]
		[SerializeField] private Toggle[] _qualityToggles;

		private AudioMixerGroup _soundsGroup;
		private AudioMixerGroup _musicGroup;
		/// <summary>
		/// Sliders span minVolume..maxVolume in mixer units, where maxVolume keeps its default of
		/// 0; reaching the bottom writes muteVolume instead (see SetSoundVolume).
		/// </summary>
		private float minVolume = -40;
		private float maxVolume;
		private float muteVolume = -100;

		[Dependency] private Gui _gui;

		private void Start()
		{
			// Must come first: the [Dependency] fields stay null until the container fills them,
			// and everything below uses them.
			ContainerHolder.Container.BuildUp(this);

			float soundVolume;
			_audioMixer.GetFloat(SoundsKey, out soundVolume);
			_soundVolume.maxValue = maxVolume;
			_soundVolume.minValue = minVolume;
			// The range is set before the value, so the slider clamps against -40..0; a stored
			// mute value of -100 therefore shows as the minimum -40.
			_soundVolume.value = soundVolume;

			float musicVolume;
			_audioMixer.GetFloat(MusicKey, out musicVolume);
			_musicVolume.maxValue = maxVolume;
			_musicVolume.minValue = minVolume;
			_musicVolume.value = musicVolume;

			_playerName.text = _playerIdentity.PlayerName;
			_playerIdentity.OnPlayerNameChanged.Subscribe(OnPlayerNameChanged);

			// Options follow the order of _localization.Languages, so LocaleIndex is also the
			// dropdown index of the current locale.
			_language.options.Clear();
			foreach (var locale in _localization.Languages)
			{
				_language.options.Add(new Dropdown.OptionData
				{
					text = _localization.Get(locale)
				});
			}
			_language.captionText.text = _localization.Get(_localization.CurrentLocale);
			_language.value = LocaleIndex;

			for (int i = 0; i < _localization.Languages.Count; i++)
			{
				var locale = _localization.Languages[i];

				// One button per locale is cloned from the _languageItem template; passing false
				// keeps the template's local layout under the container.
				var languageInstance = Instantiate(_languageItem, _languageContainer, false);

				languageInstance.Flag.sprite = _spritesDatabase.GetSprite(locale);
				languageInstance.Name.text = _localization.Get(locale);
				languageInstance.LanguageId = i;
				// The handler reads languageInstance.LanguageId instead of i, because every
				// closure shares the single for variable, while languageInstance is a new local on
				// each pass.
				languageInstance.Button.onClick.AddListener(() =>
				{
					var newLocale = _localization.Languages[languageInstance.LanguageId];
					_localization.CurrentLocale = newLocale;
				});
			}


			// The template is hidden only after cloning, so the clones, copied while it was
			// active, stay visible.
			_languageItem.gameObject.SetActive(false);

			_googlePlayLoginIntegration.OnStateChanged += UpdateGooglePlayState;
			// Called once here so the labels match the current state without waiting for
			// OnStateChanged.
			UpdateGooglePlayState();

			_notifications.isOn = _androidNotifications.NotificationsEnabled;

			#region Input
			// InputKey holds 0 for buttons and 1 for joystick; with no saved value, 0 selects
			// buttons.
			int input = PlayerPrefs.GetInt(InputKey, 0);
			_inputButtons.isOn = input == 0;
			_inputJoystick.isOn = input == 1;

			#endregion
			#region Graphics quality

			var currentQuality = _qualitySettingsManager.CurrentQuality;
			for (int i = 0; i < _qualityToggles.Length; i++)
			{
				// A per-pass copy of i, so each handler keeps its own level. Capturing i directly
				// would give every handler the final value, _qualityToggles.Length.
				var qualityLevel = i;

				_qualityToggles[i].isOn = i == currentQuality;
				_qualityToggles[i].onValueChanged.AddListener(isOn =>
				{
					// A toggle turning off also raises onValueChanged with false; only the one
					// turning on applies its level.
					if (isOn)
					{
						_qualitySettingsManager.SetQualityByUserChoice(qualityLevel);
					}
				});
			}
			#endregion


			// Passing true includes inactive children, so buttons on hidden tabs also get the
			// click sound.
			var buttons = GetComponentsInChildren<Button>(true);
			foreach (var button in buttons)
			{
				button.onClick.AddListener(() =>
				{
					MasterAudio.PlaySound("UiClick");
				});
			}
		}

		private void UpdateGooglePlayState()
		{
			_googlePlayStatus.Key = _googlePlayLoginIntegration.LoggedIn ? "google_play_games_enabled" : "google_play_games_disabled";
			_googlePlayButtonLabel.Key = _googlePlayLoginIntegration.LoggedIn ? "google_play_games_disable" : "google_play_games_enable";
		}

		public void OnClickGooglePlay()
		{
			// Logout refreshes the labels right away; the login branch leaves the refresh to the
			// OnStateChanged subscription made in Start.
			if (_googlePlayLoginIntegration.LoggedIn)
			{
				_googlePlayLoginIntegration.Logout();
				UpdateGooglePlayState();
			}
			else
			{
				_googlePlayLoginIntegration.Login(true);
			}
		}

		public void SetLanguageIndex(int selectedIndex)
		{
			var locale = _localization.Languages[_language.value];
			_localization.CurrentLocale = locale;
		}

		/// <summary>
		/// Matches the dropdown option order built in Start.
		/// </summary>
		private int LocaleIndex { get { return _localization.Languages.IndexOf(_localization.CurrentLocale); } }


		//unsub event
		private void OnDestroy()
		{
			// Both subscriptions from Start are dropped so the services stop calling into this
			// destroyed screen.
			_playerIdentity.OnPlayerNameChanged.Unsubscribe(OnPlayerNameChanged);
			_googlePlayLoginIntegration.OnStateChanged -= UpdateGooglePlayState;
		}

		private void OnPlayerNameChanged(string newName)
		{
			_playerName.text = newName;
		}

		public void Close()
		{
			_gui.Hide(this.gameObject);
		}

		public void SetSoundVolume(float volume)
		{
			// At the slider minimum the mixer gets muteVolume: -40 writes -100, while -10 writes
			// -10 unchanged. The normalized position is stored separately and also sets
			// MasterAudio's master level; for -10 over -40..0 it is 0.75.
			float value = Mathf.Approximately(volume, minVolume) ? muteVolume : volume;
			_audioMixer.SetFloat(SoundsKey, value);
			PlayerPrefs.SetFloat(SoundsKey, value);
			PlayerPrefs.SetFloat(SoundsKeyNormalized, _soundVolume.normalizedValue);

			MasterAudio.MasterVolumeLevel = _soundVolume.normalizedValue;
		}

		public void SetMusicVolume(float volume)
		{
			// Same mute mapping as for sound, but music keeps no normalized copy and leaves
			// MasterAudio alone.
			float value = Mathf.Approximately(volume, minVolume) ? muteVolume : volume;
			_audioMixer.SetFloat(MusicKey, value);
			PlayerPrefs.SetFloat(MusicKey, value);
		}

		public void OnClickChangeName()
		{
			_gui.Show<ChangeNameScreen>(GuiScreenType.Settings);
		}

		public void ToggleNotifications()
		{
			_androidNotifications.NotificationsEnabled = _notifications.isOn;
		}

		public void SendTestNotification()
		{
			_androidNotifications.SendNotification("Title", "Description", 7000);
		}

		public void SetButtons(bool isOn)
		{
			// Only the toggle turning on writes, so the other toggle switching off cannot
			// overwrite the choice. Save writes PlayerPrefs to disk at once.
			if (isOn) { PlayerPrefs.SetInt(InputKey, 0); PlayerPrefs.Save(); }

		}

		public void SetJoystick(bool isOn)
		{
			if (isOn) { PlayerPrefs.SetInt(InputKey, 1); PlayerPrefs.Save(); }
		}

		public void ToUClick()
		{
			Application.OpenURL("http://games.example/terms-of-use/");
		}

		public void PPClick()
		{
			Application.OpenURL("http://games.example/privacy-policy/");
		}

		public void DeleteData()
		{
			var config = ContainerHolder.Container.Resolve<Config>();
			// In local-state mode there is no server player to delete, so a notice is shown and
			// nothing is sent or cleared.
			if (config.UseLocalState)
			{
				// can't delete player if we have no player
				MessageBoxDef def = new MessageBoxDef();

				def.Caption = "Offline mode";
				def.Description = "Please disable offline mode in config";
				def.ButtonALabel = "OK";
				def.ButtonAAction = () => { };

				MessageBoxScreen.Show(def);
				return;
			}
			DeleteDataConfirmationScreen screen = _gui.Show<DeleteDataConfirmationScreen>(GuiScreenType.DeleteDataDialog);
			screen.OnConfirm = () => {
				


				// Runs only after confirmation. When the request callback fires, all PlayerPrefs
				// are wiped, including the volume and input keys this screen writes, and then a
				// restart prompt appears.
				_requestQueue.SendRequest("DeleteUser", new S.Request
				{
					DeleteUserRequest = new S.DeleteUserRequest
					{
					}
				}, (r, d) =>
				{
						PlayerPrefs.DeleteAll();
						ShowRestartDialog();
				});
			};
		}

		private void ShowRestartDialog()
		{
			GenericMessageBoxDef def = new GenericMessageBoxDef();

			def.Icon = "message_box_assert";
			def.Caption = _localization.Get("attention");
			def.Description = _localization.Get("please_restart");

			GenericMessageBoxScreen.Show(def);
		}

		public void Awake()
		{
			// Runs before Start, so the first tab is showing before setup. tabs needs at least one
			// element, and ShowLanguageScreen needs two.
			ShowSettingsScreen();
		}

		public void ShowSettingsScreen()
		{
			ShowTab(tabs[0]);
		}

		public void ShowLanguageScreen()
		{
			ShowTab(tabs[1]);
		}

		public void Play()
		{
			_levelInitializer.LoadLevel();
		}
	}
}
