/*
 * Shows one car or weapon upgrade and lets the player unlock, start, speed up or finish it.
 * ShowUpgrade fills the item stats, token progress and prices from the upgrade definition and the
 * player's current owned upgrade. It then calls Update at once. Update runs every frame and, from
 * UpgradesModule.CurrentUpgrade and SharedTime, moves _upgradeMode between buying, in-progress and
 * completed, then switches the buttons to match. While enabled, the screen listens for upgrade
 * conflicts, which close it, for running out of money, which opens a currency dialog, and for
 * token changes, which redraw it.
 */
using System;
using System.Globalization;
using System.Linq;
using DarkTonic.MasterAudio;
using DraviBex.Localization;
using DraviBex.ServerClientUtils;
using DraviBex.SharedLogic;
using DraviBex.SharedLogic.Modules;
using DraviBex.SharedLogicClient;
using DraviBex.UI;
using TMPro;
using UnityDI;
using UnityEngine;
using UnityEngine.UI;

namespace DesertWars
{
    public class UpgradeScreen : MonoBehaviour
    {
        [Dependency] private Gui _gui;
        [Dependency] private LocalizationData _localizationData;
        [Dependency] private SpritesDatabase _spritesDatabase;
        [Dependency] private Definitions _definitions;
        [Dependency] private UpgradesModule _upgradesModule;
        [Dependency] private SharedTime _sharedTime;
        [Dependency] private CarsModule _carsModule;
        [Dependency] private WeaponsModule _weaponsModule;
        [Dependency] private MoneyModule _moneyModule;
        [Dependency] private Rarity _rarity;
        [Dependency] private DialogUtils _dialogUtils;

        [Header("Item stats")]
        [SerializeField] private Image _itemIcon;
        [SerializeField] private TextMeshProUGUI _itemName;
        [SerializeField] private TextMeshProUGUI _speed;
        [SerializeField] private TextMeshProUGUI _armour;
        [SerializeField] private TextMeshProUGUI _damage;
        [SerializeField] private TextMeshProUGUI _reloading;

        [Header("Upgrade Info")]
        [SerializeField] private TextMeshProUGUI _upgradeCaption;
        [SerializeField] private TextMeshProUGUI _upgradeDuration;
        [SerializeField] private TextMeshProUGUI _upgradeCostIngame;
        [SerializeField] private TextMeshProUGUI _upgradeCostTokens;
        [SerializeField] private TextMeshProUGUI _speedUpPrice;
        [SerializeField] private TextMeshProUGUI _upgradeLevel;
        [SerializeField] private Image _upgradeSlider;
        
        [Header("Buttons")]
        [SerializeField] private GameObject _upgradeButton;
        [SerializeField] private GameObject _speedUpButton;
        [SerializeField] private GameObject _completeButton;
        [SerializeField] private GameObject _buyTokensButton;
        [SerializeField] private GameObject _tokensHintTxt;
        [SerializeField] private GameObject _readyToUnlock;
        [SerializeField] private TextMeshProUGUI _upgradeButtonTxt;

        [Header("Colorize with rarity")]
        [SerializeField] private Image[] _rarityImages;
        [SerializeField] private TextMeshProUGUI[] _rarityTexts;

        /// <summary>
        /// Set by ShowUpgrade and read by Update, StartUpgrade and ShowTokenShop, so ShowUpgrade
        /// has to run before the first frame.
        /// </summary>
        private UpgradeInfo _currentUpgradeInfo;
        private System.Collections.Generic.List<UpgradeDef> _upgradeDefs;
        /// <summary>
        /// Reset to UpgradeBuy on every ShowUpgrade call; only Update and ShowUpgradeCompleted move
        /// it forward.
        /// </summary>
        private UpgradeMode _upgradeMode;

        private void Awake()
        {
            ContainerHolder.Container.BuildUp(this);

            foreach (var button in GetComponentsInChildren<Button>(true))
                button.onClick.AddListener(() => MasterAudio.PlaySound("UiClick"));
        }

        /// <summary>
        /// Subscriptions exist only while the screen is enabled and are removed in OnDisable, so a
        /// hidden screen neither redraws nor opens dialogs.
        /// </summary>
        private void OnEnable()
        {
            _upgradesModule.OnUpgradeConflict.Subscribe(OnUpgradeConflict);
            _moneyModule.OnOutOfMoney.Subscribe(OnOutOfMoney);
            _moneyModule.OnTokenChanged.Subscribe(ShowUpgrade);
        }

        private void OnDisable()
        {
            _upgradesModule.OnUpgradeConflict.Unsubscribe(OnUpgradeConflict);
            _moneyModule.OnOutOfMoney.Unsubscribe(OnOutOfMoney);
            _moneyModule.OnTokenChanged.Unsubscribe(ShowUpgrade);
        }
        
        /// <summary>
        /// Any conflict closes this screen; the upgrade info passed in is ignored.
        /// </summary>
        private void OnUpgradeConflict(UpgradeInfo upgradeInfo)
        {
            Close();
        }

        public void ShowTokenShop()
        {
            // Passing false and then the item id opens the token pack screen filtered to packs for
            // this item.
            var tokenPacksScreen = _gui.Show<TokenPacksScreen>(GuiScreenType.TokenPacks, false);
            tokenPacksScreen.ShowPacksForItemId(_currentUpgradeInfo.Def.ItemId);
        }

        /// <summary>
        /// Handler for token changes: it redraws the current upgrade, choosing the car or weapon
        /// definition list to match the upgrade type.
        /// </summary>
        private void ShowUpgrade()
        {
            if (_currentUpgradeInfo.Def.UpgradeType == UpgradeType.Car)
                ShowUpgrade(_currentUpgradeInfo, _definitions.CarUpgradeDefs);
            else ShowUpgrade(_currentUpgradeInfo, _definitions.WeaponUpgradeDefs);
        }

        public void ShowUpgrade<T>(UpgradeInfo upgradeInfo, System.Collections.Generic.List<T> upgrades)
            where T : UpgradeDef
        {
            // The mode goes back to buying here; the Update call at the end of this method
            // promotes it again if this upgrade is already running.
            _upgradeMode = UpgradeMode.UpgradeBuy;
            _currentUpgradeInfo = upgradeInfo;
            _completeButton.SetActive(false);

            _itemIcon.sprite = UpgradeUtils.GetItemIcon(upgradeInfo.Def, _spritesDatabase, _definitions);
            _itemName.text = UpgradeUtils.GetItemName(upgradeInfo.Def, _localizationData, _definitions);
            // Armour and speed rows are for cars only, and damage and reload rows are for weapons
            // only; their parent objects are toggled so that labels hide along with values.
            _armour.transform.parent.gameObject.SetActiveFast(upgradeInfo.Def.UpgradeType == UpgradeType.Car);
            _speed.transform.parent.gameObject.SetActiveFast(upgradeInfo.Def.UpgradeType == UpgradeType.Car);
            _buyTokensButton.SetActiveFast(upgradeInfo.Def.UpgradeType == UpgradeType.Car);
            _damage.transform.parent.gameObject.SetActiveFast(upgradeInfo.Def.UpgradeType == UpgradeType.Weapon);
            _reloading.transform.parent.gameObject.SetActiveFast(upgradeInfo.Def.UpgradeType == UpgradeType.Weapon);

            TimeSpan duration = TimeSpan.FromSeconds(upgradeInfo.Def.Duration);
            _upgradeDuration.text = OfferScreenItem.FormatTime(_localizationData, duration);
            _upgradeCostIngame.text = upgradeInfo.Def.IngamePrice.ToString();
            var tokenPrice = upgradeInfo.Def.TokenPrice;
            
            // This first visibility is overwritten by the Update call at the end, which also
            // considers the mode and the token balance.
            _upgradeButton.SetActive(tokenPrice > 0);
            _upgradeCostTokens.text = _moneyModule.Tokens(upgradeInfo.Def.ItemId) + " / " + tokenPrice;
            _speedUpPrice.text = upgradeInfo.Def.SpeedUpRealPrice.ToString(CultureInfo.InvariantCulture);
            
            // Looks for the same item one level lower. For example, a Def at level 3 finds the
            // level-2 entry. If no entry is found, this is the item's first level, so the screen
            // uses the "unlock" wording.
            var prevUpgrade = upgrades.FirstOrDefault(x => x.ItemId == upgradeInfo.Def.ItemId && x.Level == upgradeInfo.Def.Level - 1);
            _upgradeCaption.text = prevUpgrade != null ? _localizationData.Get("toUpgrade") : _localizationData.Get("unlock");
            _upgradeButtonTxt.text = prevUpgrade != null ? _localizationData.Get("toUpgrade") : _localizationData.Get("unlock");
            
            // The tokens hint shows when unlocking or when the player has fewer tokens than the
            // price.
            _tokensHintTxt.SetActiveFast(prevUpgrade == null || _moneyModule.Tokens(upgradeInfo.Def.ItemId) < upgradeInfo.Def.TokenPrice);
            // Fill is tokens divided by price, clamped to 0..1. For example, 30 of 40 tokens gives
            // 0.75, and 50 of 40 clamps to 1, which also shows the ready-to-unlock marker.
            var sliderValue = Mathf.Clamp01(_moneyModule.Tokens(upgradeInfo.Def.ItemId) / (float)upgradeInfo.Def.TokenPrice);
            _upgradeSlider.fillAmount = sliderValue;
            _readyToUnlock.SetActive(sliderValue >= 1);
            
            switch (upgradeInfo.Def.UpgradeType)
            {
                case UpgradeType.Car:
                    // The buy-tokens button is decided here only for unlocking, then decided again
                    // in Update.
                    _buyTokensButton.SetActiveFast(prevUpgrade == null);
                    var currentCarUpgrade = upgradeInfo.Def as CarUpgradeDef;
                    // Shows the level one above the previous entry, or 1 when unlocking.
                    _upgradeLevel.text = prevUpgrade != null ? (prevUpgrade.Level + 1).ToStringFast() : 1.ToStringFast();

                    // Compares against the upgrade the player owns, or against the item's first
                    // upgrade if none is owned.
                    var baseUpgrade = _carsModule.GetUpgrade(upgradeInfo.Def.ItemId) ??
                                      _carsModule.GetFirstUpgrade(upgradeInfo.Def.ItemId);
                    var incHitpoints = baseUpgrade == null ? 0 : currentCarUpgrade.HitPoints - baseUpgrade.HitPoints;
                    // The base value comes first and any increase follows in green. For example,
                    // base 100 and target 120 HitPoints gives "100 + 20", while an increase of 0
                    // or less shows just "100".
                    _armour.text = incHitpoints <= 0 ? baseUpgrade.HitPoints + "" : $"{baseUpgrade.HitPoints} + <color=#00F46DFF>{incHitpoints}</color>";
                    // Speed shows only the base value, with no increase.
                    _speed.text = baseUpgrade.Speed + "";
                    _rarity.ColorElements(_definitions.CarDefDict[upgradeInfo.Def.ItemId].Rarity, _rarityImages);
                    _rarity.ColorElements(_definitions.CarDefDict[upgradeInfo.Def.ItemId].Rarity, _rarityTexts);
                    break;
                case UpgradeType.Weapon:
                    _buyTokensButton.SetActiveFast(false);
                    _upgradeLevel.text = prevUpgrade != null ? (prevUpgrade.Level + 1).ToStringFast() : 1.ToStringFast();

                    // Weapon stats compare the module's next (or last) upgrade with the owned or
                    // first one, not with upgradeInfo.Def itself.
                    var nextWeaponUpgrade = _weaponsModule.GetNextOrLastUpgrade(upgradeInfo.Def.ItemId);
                    var previousUpgrade = _weaponsModule.GetUpgrade(upgradeInfo.Def.ItemId) ??
                                      _weaponsModule.GetFirstUpgrade(upgradeInfo.Def.ItemId);
                    var incDamage = previousUpgrade == null ? 0 : nextWeaponUpgrade.UIDamage - previousUpgrade.UIDamage;
                    var incReloadTime = nextWeaponUpgrade.ReloadTime - previousUpgrade.ReloadTime;
                    _damage.text = incDamage <= 0 ? previousUpgrade.UIDamage + "" : $"{previousUpgrade.UIDamage} + <color=#00F46DFF>{incDamage}</color>";
                    // Reload uses the same format as damage: a positive difference is appended in
                    // green, otherwise only the base reload time shows.
                    _reloading.text = incReloadTime <= 0 ? previousUpgrade.ReloadTime + "" : $"{previousUpgrade.ReloadTime} + <color=#00F46DFF>{incReloadTime}</color>";
                    _rarity.ColorElements(_definitions.WeaponDefDict[upgradeInfo.Def.ItemId].Rarity, _rarityImages);
                    _rarity.ColorElements(_definitions.WeaponDefDict[upgradeInfo.Def.ItemId].Rarity, _rarityTexts);
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            // Applies mode and button rules right away, so the first frame already shows the right
            // buttons.
            Update();
        }

        private void Update()
        {
            // Only reacts when the running upgrade is the one this screen shows; for any other
            // item the mode stays as ShowUpgrade set it.
            if (_upgradesModule.CurrentUpgrade != null && _upgradesModule.CurrentUpgrade.Value.Def.Id == _currentUpgradeInfo.Def.Id)
            {
                // A negative remaining time means the running upgrade has finished. The label is
                // pinned to zero, and completion is entered only once.
                if (_upgradesModule.RemainUpgradeTime(_sharedTime.Now).TotalSeconds < 0)
                {
                    _upgradeDuration.text = OfferScreenItem.FormatTime(_localizationData, TimeSpan.FromSeconds(0));
                    if (_upgradeMode != UpgradeMode.UpgradeCompleted)
                    {
                        ShowUpgradeCompleted();
                    }
                }
                else
                {
                    _upgradeDuration.text = OfferScreenItem.FormatTime(_localizationData, _upgradesModule.RemainUpgradeTime(_sharedTime.Now));
                    // Set every frame while the timer runs, so the speed-up button replaces the
                    // upgrade button.
                    _upgradeMode = UpgradeMode.UpgradeInProgress;
                    _upgradeCaption.text = _localizationData.Get("upgrade_caption");
                }
            }

            _completeButton.SetActiveFast(_upgradeMode == UpgradeMode.UpgradeCompleted);
            _speedUpButton.SetActiveFast(_upgradeMode == UpgradeMode.UpgradeInProgress);
            _upgradeButton.SetActiveFast(_upgradeMode == UpgradeMode.UpgradeBuy);

            // For cars, the upgrade button needs enough tokens, and otherwise the buy-tokens
            // button shows instead. For weapons, the upgrade button always shows in buy mode, and
            // StartUpgrade checks the tokens.
            if (_currentUpgradeInfo.Def.UpgradeType == UpgradeType.Car)
            {
                _upgradeButton.SetActiveFast(_upgradeMode == UpgradeMode.UpgradeBuy && _moneyModule.Tokens(_currentUpgradeInfo.Def.ItemId) >= _currentUpgradeInfo.Def.TokenPrice);
                _buyTokensButton.SetActiveFast(_upgradeMode == UpgradeMode.UpgradeBuy && _moneyModule.Tokens(_currentUpgradeInfo.Def.ItemId) < _currentUpgradeInfo.Def.TokenPrice);
            }
            else
            {
                if (_upgradeMode == UpgradeMode.UpgradeBuy)
                    _upgradeButton.SetActiveFast(true);
                _buyTokensButton.SetActiveFast(false);
            }
        }

        public void ShowUpgradeCompleted()
        {
            _upgradeMode = UpgradeMode.UpgradeCompleted;
        }

        public void CompleteUpgrade()
        {
            // Claims the finished upgrade through shared logic, then closes.
            SharedLogicCommand.UpgradesModule.UseReadyUpgrade();
            Close();
        }

        public void StartUpgrade()
        {
            switch (_currentUpgradeInfo.Def.UpgradeType)
            {
                case UpgradeType.Car:
                    // Cars are sent straight to BuyUpgrade, because Update hides their button
                    // unless tokens cover the price.
                    SharedLogicCommand.UpgradesModule.BuyUpgrade(_currentUpgradeInfo.Def.Id);
                    break;
                case UpgradeType.Weapon:
                    // With too few weapon tokens, the screen closes and a hint dialog about
                    // getting tokens opens instead of a purchase.
                    if (_moneyModule.Tokens(_currentUpgradeInfo.Def.ItemId) >= _currentUpgradeInfo.Def.TokenPrice)
                    {
                        SharedLogicCommand.UpgradesModule.BuyUpgrade(_currentUpgradeInfo.Def.Id);
                    }
                    else
                    {
                        _gui.Close(gameObject);
                        _dialogUtils.WhereToGetWeaponTokensHint();
                    }
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        public void SpeedUpUpgrade()
        {
            // Closes before sending the speed-up command.
            Close();
            SharedLogicCommand.UpgradesModule.SpeedUpUpgrade();
        }

        private void OnOutOfMoney(MoneyType moneyType, int shortage)
        {
            // A soft-currency shortage offers to convert hard currency for the missing amount and
            // passes StartUpgrade as the retry. A hard-currency shortage opens the premium shop.
            if (moneyType == MoneyType.Soft)
                _dialogUtils.ConvertHardToSoft(shortage, StartUpgrade);
            else if (moneyType == MoneyType.Hard)
                _dialogUtils.GoToPremiumShop();
        }

        public void Close()
        {
            _gui.Close(gameObject);
        }

        /// <summary>
        /// Update maps each mode to one visible button: UpgradeBuy to upgrade or buy-tokens,
        /// UpgradeInProgress to speed-up, and UpgradeCompleted to complete.
        /// </summary>
        public enum UpgradeMode {
            UpgradeBuy, 
            UpgradeInProgress, 
            UpgradeCompleted
        }
        
    }
}
