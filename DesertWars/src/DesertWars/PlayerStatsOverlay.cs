/*
 * Runs the top HUD bar. It shows the player name, both currencies, level and experience, the
 * honor-point rating within the current league, and a "coolness" bar for the active car. Awake
 * injects the dependencies. Start subscribes to the module events, wires the buttons and draws the
 * first values, and OnDestroy undoes those subscriptions. The back button and the Escape key share
 * BackButton, which goes back one screen or, on the main menu, asks whether to quit the game.
 */
using System;
using System.Globalization;
using DarkTonic.MasterAudio;
using DraviBex;
using DraviBex.Localization;
using DraviBex.ServerClientUtils;
using DraviBex.SharedLogic;
using DraviBex.SharedLogic.Modules;
using DraviBex.UI;
using DraviBex.Utils;
using TMPro;
using UnityDI;
using UnityEngine;
using UnityEngine.UI;

namespace DesertWars
{
    public class PlayerStatsOverlay : MonoBehaviour
    {
        [Dependency] private DesertWarsConfig _config;
        [Dependency] private RequestQueue _requestQueue;
        [Dependency] private Gui _gui;
        [Dependency] private MoneyModule _moneyModule;
        [Dependency] private ExperienceModule _experienceModule;
        [Dependency] private LocalizationData _localizationData;
        [Dependency] private CarsModule _carsModule;
        [Dependency] private WeaponsModule _weaponsModule;
        [Dependency] private DefinitionsContainer _defs;
        [Dependency] private PlayerIdentity _playerIdentity;
        [Dependency] private DesertWarsLeaderboardModule _desertWarsLeaderboardModule;

        [SerializeField] private TextMeshProUGUI _caption;
        [SerializeField] private TextMeshProUGUI _cups;

        [Header("Money")] [SerializeField] private TextMeshProUGUI _ingameMoney;
        [SerializeField] private TextMeshProUGUI _realMoney;

        [Header("Exp")] [SerializeField] private TextMeshProUGUI _levelText;
        [SerializeField] private TextMeshProUGUI _expText;
        [SerializeField] private Image _expBar;
        [SerializeField] private DiagonalCutSlider _expSlider;
        [SerializeField] private DiagonalCutSlider _coolnessSlider;
        [SerializeField] private DiagonalCutSlider _leagueSlider;

        [Header("Buttons")] [SerializeField] private Button _addMoneyButton;
        [SerializeField] private Button _chatButton;
        [SerializeField] private Button _profileButton;
        [SerializeField] private Button _levelButton;
        [SerializeField] private Button _backButton;
        [SerializeField] private Button _ratingButton;
        [SerializeField] private Button _settingsButton;
        
        /// <summary>
        /// This holds the maximum of the coolness scale as last computed by CalculateCarCoolness.
        /// It is the best hit points plus the best damage over all definitions.
        /// </summary>
        private float _maxCoolness;
        /// <summary>
        /// The handler is kept in a field so that OnDestroy can unsubscribe the same delegate
        /// instance. A fresh lambda there would not match this one.
        /// </summary>
        private Action<string> _calculateCoolness;
        
        private void Awake()
        {
            ContainerHolder.Container.BuildUp(this);
        }
        

        /// <summary>
        /// Subscriptions come first and the initial refresh calls come after them. That way the bar
        /// shows current values before any change event has fired.
        /// </summary>
        private void Start()
        {
            _playerIdentity.OnPlayerNameChanged.Subscribe(OnPlayerNameUpdate);
            _moneyModule.OnIngameChanged.Subscribe(OnMoneyUpdate);
            _moneyModule.OnRealChanged.Subscribe(OnMoneyUpdate);
            _experienceModule.OnExperienceChanged.Subscribe(UpdateExp);
            _experienceModule.OnLevelUp.Subscribe(LevelUp);
            
            // The car argument is ignored, and the coolness is always recomputed from the active
            // car.
            _calculateCoolness = (car) => {
                CalculateCarCoolness();
            };
            
            _carsModule.OnCarChanged.Subscribe(_calculateCoolness);
            _gui.OnChangeScreen += ShowBackButton;
            _addMoneyButton.onClick.AddListener(OpenBankScreen);

            _chatButton.onClick.AddListener(OpenChat);
            _profileButton.onClick.AddListener(OpenProfile);
            _levelButton.onClick.AddListener((OpenProfile));

            _backButton.onClick.AddListener(BackButton);
            _ratingButton.onClick.AddListener(OpenLeaderboard);
            _settingsButton.onClick.AddListener(OpenSettings);

            _desertWarsLeaderboardModule.OnHonorPointsChanged.Subscribe(OnHonorPointsChanged);
            
            UpdateMoney();
            UpdateExp();
            OnPlayerNameUpdate();
            // The initial button state matches the main menu: back hidden, settings shown.
            // ShowBackButton changes it on later screen changes.
            _backButton.gameObject.SetActive(false);
            _settingsButton.gameObject.SetActive(true);
            
            // Added after the specific handlers, so each button plays the click sound after its
            // own action runs.
            foreach (var button in GetComponentsInChildren<Button>(true))
            {
                button.onClick.AddListener((() => MasterAudio.PlaySound("UiClick")));
            }
            
            CalculateCarCoolness();
            OnHonorPointsChanged();
        }

        /// <summary>
        /// The level-up time is not used. The message reads the level from the experience module at
        /// the time it is shown.
        /// </summary>
        private void LevelUp(System.DateTime levelUpTime)
        {
            var dataDef = new GenericMessageBoxDef
            {
                Icon = "message_box_info",
                Caption = _localizationData.Get("Congratulations"),
                Description = _localizationData.Format("levelup_message", _experienceModule.Level),
                ButtonALabel = _localizationData.Get("common_ok"),
                ButtonAAction = () => { }
            };
            GenericMessageBoxScreen.Show(dataDef);
        }

        /// <summary>
        /// The league slider is optional. When present, it spans from the current league's minimum
        /// to its maximum honor points. For example, with 1300 points in a league covering 1000 to
        /// 2000, the slider sits at 30%.
        /// </summary>
        private void OnHonorPointsChanged()
        {
            _cups.SetText(_localizationData.Format("player_stats_rating", _desertWarsLeaderboardModule.HonorPoints));
            if (_leagueSlider != null)
            {
                _leagueSlider.OnValueChange(_desertWarsLeaderboardModule.HonorPoints,
                    _desertWarsLeaderboardModule.GetMinHonorPointsForLeague(_desertWarsLeaderboardModule.League),
                    _desertWarsLeaderboardModule.GetMaxHonorPointForLeague(_desertWarsLeaderboardModule.League));
            }
        }

        private void OnMoneyUpdate()
        {
            UpdateMoney();
        }

        /// <summary>
        /// Each module is null-checked before unsubscribing. RemoveAllListeners also drops the
        /// click-sound listeners that Start added.
        /// </summary>
        private void OnDestroy()
        {
            if (_moneyModule != null)
            {
                _moneyModule.OnIngameChanged.Unsubscribe(OnMoneyUpdate);
                _moneyModule.OnRealChanged.Unsubscribe(OnMoneyUpdate);
            }

            if (_experienceModule != null)
            {
                _experienceModule.OnExperienceChanged.Unsubscribe(UpdateExp);
                _experienceModule.OnLevelUp.Unsubscribe(LevelUp);
            }

            if (_carsModule != null)
            {
                _carsModule.OnCarChanged.Unsubscribe(_calculateCoolness);
            }
            
            if (_gui != null)
            {
                _gui.OnChangeScreen -= ShowBackButton;
            }

            if (_playerIdentity != null)
            {
                _playerIdentity.OnPlayerNameChanged.Unsubscribe(OnPlayerNameUpdate);
            }

            _addMoneyButton.onClick.RemoveAllListeners();
            _chatButton.onClick.RemoveAllListeners();
            _profileButton.onClick.RemoveAllListeners();
            _levelButton.onClick.RemoveAllListeners();
            _backButton.onClick.RemoveAllListeners();
            _ratingButton.onClick.RemoveAllListeners();
            _settingsButton.onClick.RemoveAllListeners();
            _desertWarsLeaderboardModule.OnHonorPointsChanged.Unsubscribe(OnHonorPointsChanged);
        }

        /// <summary>
        /// Recomputes coolness every time the overlay becomes active again, on top of the
        /// OnCarChanged subscription. It is skipped when no cars module was injected.
        /// </summary>
        private void OnEnable()
        {
            if (_carsModule != null)
            {
                CalculateCarCoolness();
            }
        }

        /// <summary>
        /// Current coolness is the active car upgrade's hit points plus the main weapon upgrade's
        /// damage. A car with no weapon upgrade id uses the weapon's first upgrade. The maximum
        /// combines the highest hit points and the highest damage found among all definitions, even
        /// if they belong to different items. For example, 300 HP plus 50 damage against 600 plus
        /// 150 puts the slider at 350 on a scale of 0 to 750.
        /// </summary>
        private void CalculateCarCoolness()
        {
            CarState car = _carsModule.ActiveCarClone;
            var carUpgradeDef = _defs.Defs.CarUpgradeDefDict[car.UpgradeId];
            var weaponUpgradeDef = string.IsNullOrEmpty(car.MainWeaponUpgradeId)
                ? _weaponsModule.GetFirstUpgrade(car.MainWeaponId)
                : _defs.Defs.WeaponUpgradeDefDict[car.MainWeaponUpgradeId]; 

            float currentCoolness = carUpgradeDef.HitPoints + weaponUpgradeDef.Damage;
            
            //current max mechine HP
            float maxHP = 0;
            for (int i = 0; i < _defs.Defs.CarUpgradeDefs.Count; i++)
            {
                var health = _defs.Defs.CarUpgradeDefs[i].HitPoints;
                if (health > maxHP)
                {
                    maxHP = health;
                }
            }
            //current best weapon
            
            float maxDamage = 0;
            for (int i = 0; i < _defs.Defs.WeaponUpgradeDefs.Count; i++)
            {
                var damage = _defs.Defs.WeaponUpgradeDefs[i].Damage;
                if (damage >= maxDamage)
                {
                    maxDamage = damage;
                }
            }
            
            _maxCoolness = maxHP + maxDamage;

            if (_coolnessSlider != null)
            {
                _coolnessSlider.OnValueChange(currentCoolness, 0, _maxCoolness);
            }
        }
        
        private void Update()
        {
            // Escape acts as the back button only when no dialog is open and the tutorial has
            // finished. This keeps it from closing dialogs or skipping tutorial steps.
            if (Input.GetKeyDown(KeyCode.Escape) && !_gui.AnyVisibleDialog && Tutorial.CurrentStep == TutorialStep.Finished)
            {
                BackButton();
            }
        }

        private void UpdateExp()
        {
            _levelText.SetText(_localizationData.Format("player_stats_level", _experienceModule.Level));

            // Uses TextMeshPro's numeric SetText overload. For example, 120 of 300 shows as "EXP
            // 120/300", and the slider runs from 0 to NextLevelExp.
            _expText.SetText("EXP {0}/{1}", _experienceModule.Exp, _experienceModule.NextLevelExp);

            _expSlider.OnValueChange(_experienceModule.Exp, 0, _experienceModule.NextLevelExp);
        }

        private void UpdateMoney()
        {
            // The invariant culture keeps the number format the same whatever the device locale
            // is.
            _ingameMoney.text = _moneyModule.Ingame.ToString(CultureInfo.InvariantCulture);
            _realMoney.text = _moneyModule.Real.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// The argument is not used, and the name is always read from the player identity. The
        /// default value lets Start call this without an argument.
        /// </summary>
        private void OnPlayerNameUpdate(string newName = null)
        {
            _caption.text = _playerIdentity.PlayerName;
        }

        /// <summary>
        /// Runs on every screen change. The main menu is recognized only by the GameObject name
        /// "MainMenuScreen". Any other top screen, or none at all, shows the back button and hides
        /// settings.
        /// </summary>
        void ShowBackButton(Component from, Component to)
        {
            if (_gui.TopScreen != null && _gui.TopScreen.name == "MainMenuScreen")
            {
                _backButton.gameObject.SetActive(false);
                _settingsButton.gameObject.SetActive(true);
            }
            else
            {
                _backButton.gameObject.SetActive(true);
                _settingsButton.gameObject.SetActive(false);
            }
        } 
        
        /// <summary>
        /// Goes back only when a non-main-menu screen is on top. On the main menu, or with no top
        /// screen, it asks for confirmation and quits the application on "Yes".
        /// </summary>
        public void BackButton()
        {
            if (_gui.TopScreen != null && _gui.TopScreen.name != "MainMenuScreen")
            {
                _gui.GoBack();
            }
            else
            {
                var messageBox = new GenericMessageBoxDef
                {
                    Icon = "message_box_assert",
                    Caption = _localizationData.Get("Exit"),
                    Description = _localizationData.Get("ExitFromGameConfirm"),
                    ButtonALabel = _localizationData.Get("Yes"),
                    ButtonAAction = () => { Application.Quit(); },
                    ButtonBLabel = "No",
                    ButtonBAction = () => { }
                };
                GenericMessageBoxScreen.Show(messageBox);
            }
        }

        /// <summary>
        /// The method is static, so it cannot use the injected _gui and resolves Gui from the
        /// container instead. It opens the premium shop on its crystals tab.
        /// </summary>
        public static void OpenBankScreen()
        {
            var gui = ContainerHolder.Container.Resolve<Gui>();
            var screen = gui.Show<PremiumShopScreen>();

            screen.ShowCrystalsScreen();
        }

        void OpenSettings()
        {
            _gui.Show<SettingsScreen>();
        }

        void OpenLeaderboard()
        {
            // In local-state mode the leaderboard is not opened, and a plain message box asks to
            // turn that mode off instead.
            if (_config.UseLocalState)
            {
                MessageBoxDef def = new MessageBoxDef();
                def.Caption = "Offline mode";
                def.Description = "Please disable offline mode in config";
                def.ButtonALabel = "OK";
                def.ButtonAAction = () => { };
                MessageBoxScreen.Show(def);
                return;
            }

            _gui.Show<DesertWarsLeaderboard>();
        }
        
        /// <summary>
        /// Both the profile and the level buttons lead here, and both show the same level hint box.
        /// </summary>
        void OpenProfile()
        {
            var dataDef = new GenericMessageBoxDef
            {
                Icon = "message_box_info",
                Caption = _localizationData.Get("Level"),
                Description = _localizationData.Get("levelup_hint"),
                ButtonALabel = _localizationData.Get("common_ok"),
                ButtonAAction = () => { }
            };
            GenericMessageBoxScreen.Show(dataDef);
        }
        
        public void OpenChat()
        {
            _gui.Show<ChatScreen>();
        }
        
        
    }
}
