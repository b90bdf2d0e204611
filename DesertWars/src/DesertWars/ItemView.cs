/*
 * Shows one car or weapon as a selectable cell in a list. Awake injects the game modules and
 * resets the visual states. One of two Setup overloads then fills the icon, rarity colours, stat
 * widget, lock state, level, equipped mark and upgrade blink from those modules. Lock and Unlock
 * pick the button skin and store it in _lastButtonType, so the Equipped setter can put it back
 * when the item is unequipped. Both pointer clicks and OnClick pass the cell itself to OnSelect.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.EventSystems;
using DraviBex.UI;
using DraviBex.Localization;
using System;
using DraviBex.SharedLogic.Modules;
using UnityDI;
using DraviBex.SharedLogic;
using System.Globalization;

namespace DesertWars
{
    public class ItemView : MonoBehaviour, IPointerClickHandler
    {
        /// <summary>
        /// These fields are filled by BuildUp in Awake, and Setup reads them without null checks
        /// except for _localization.
        /// </summary>
        [Dependency] private LocalizationData _localization;
        [Dependency] private LockerModule _lockerModule;
        [Dependency] private PropertyModule _propertyModule;
        [Dependency] private MoneyModule _moneyModule;
        [Dependency] private WeaponsModule _weaponsModule;
        [Dependency] private CarsModule _carsModule;
        [Dependency] protected UpgradesModule _upgradesModule;
        [Dependency] private SpritesDatabase _spritesDatabase;
        [Dependency] private DefinitionsContainer _definitions;

        [SerializeField] private TextMeshProUGUI _name = null;
        [SerializeField] private TextMeshProUGUI _upgradeLevel = null;
        [SerializeField] private TextMeshProUGUI _tier = null;
        [SerializeField] private Image _selected = null;
        [SerializeField] private Image _equipped = null;
        [SerializeField] private Image _icon = null;
        [SerializeField] private Image _abilityIcon = null;
        [SerializeField] private TextMeshProUGUI _dpsIcon = null;
        [SerializeField] private Material _lockedMaterial = null;
        [SerializeField] private FlexibleUIButton _button = null;
        [SerializeField] private LootboxContentDescription[] _rarityContainers = null;
        [SerializeField] private Image[] _rarityImages = null;
        [SerializeField] private SpecWidget _ability = null;

        [Header("States")]
        [SerializeField] private CanvasGroup _lockedState = null;
        [SerializeField] private CanvasGroup _readyToUnlockState = null;
        [SerializeField] private PlanetCommander.ImageBlinkAlpha _upgradeInProgress = null;
        [SerializeField] private Image _upgradeLevelIcon;
        [SerializeField] private GameObject _highlight;

        [SerializeField]
        private Color _defaultUpgradeSignColor;
        [SerializeField]
        private Color _readyUpgradeSignColor;

        /// <summary>
        /// Starts as an empty lambda so that invoking it with no subscribers does not throw a null
        /// reference.
        /// </summary>
        public Action<ItemView> OnSelect = x => { };

        public string ItemId;

        /// <summary>
        /// Remembers the Equip or Locked skin most recently applied by Unlock or Lock, so that
        /// setting Equipped to false can restore it.
        /// </summary>
        FlexibleButtonType _lastButtonType;
        int _levelValue;
        void Awake()
        {
            // Injection has to happen before any Setup call, since Setup dereferences these
            // modules directly.
            UnityDI.ContainerHolder.Container.BuildUp(this);
            // The cell shows as locked until Setup decides otherwise.
            _lockedState.gameObject.SetActiveFast(true);
            _upgradeInProgress.enabled = false;
            _highlight.SetActive(false);
        }


        public virtual void Setup(CarDef def)
        {
            ItemId = def.Id;

            // If the dependency has not been injected yet, it is resolved from the container on
            // demand.
            if (_localization == null)
                _localization = UnityDI.ContainerHolder.Container.Resolve<LocalizationData>();

            _abilityIcon.enabled = true;
            _dpsIcon.enabled = false;

            Sprite sprite = _spritesDatabase.GetSprite(def.Icon);
            if (sprite != null)
            {
                _icon.sprite = sprite;
            }

            for (int i = 0; i < _rarityImages.Length; i++)
            {
                // def.Rarity is used as an index into _rarityContainers, so it must be within that
                // array's range. Every rarity image gets the same colour.
                _rarityImages[i].color = _rarityContainers[def.Rarity].Color;
            }

            // Cars do not use the tier badge, so its whole parent object is hidden.
            _tier.transform.parent.gameObject.SetActiveFast(false);

            // A car with no upgrade yet falls back to its first upgrade, so the health stat always
            // has a value to show.
            var currentUpgrade = _carsModule.GetUpgrade(def.Id) ?? _carsModule.GetFirstUpgrade(def.Id);
            var nextUpgrade = _carsModule.GetNextOrLastUpgrade(def.Id);

            var tokens = _moneyModule.Tokens(def.Id);
            // Readiness means the owned tokens cover the next upgrade's price. For example, 40
            // tokens against a price of 50 gives false, and the ready overlay stays hidden.
            bool isReadyToUnlock = tokens >= nextUpgrade.TokenPrice;
            _readyToUnlockState.SetActive(isReadyToUnlock);

            _ability.Show(
                _localization.Get("Health")
                , currentUpgrade.HitPoints,
                _spritesDatabase.GetSprite("ability_" + def.Id.ToLower()));

            // Only unlocked items tint the upgrade sign by readiness. Locked ones always use the
            // default colour.
            if (_carsModule.IsCarUnlocked(ItemId))
            {
                Unlock();

                _upgradeLevelIcon.color = isReadyToUnlock ? _readyUpgradeSignColor : _defaultUpgradeSignColor;
            }
            else
            {
                Lock();
                _upgradeLevelIcon.color = _defaultUpgradeSignColor;
            }

            // Level is shown as one-based by GetUpgradeLevel.
            Level = GetUpgradeLevel(ItemId);

            // This must come after Lock or Unlock, because the Equipped setter falls back to the
            // _lastButtonType they just stored.
            Equipped = _carsModule.ActiveCarId == ItemId;

            var upgrade = _upgradesModule.CurrentUpgrade;
            // The blink is turned on only when the upgrade currently running in the module targets
            // this item.
            SetUpgradeInProgress(upgrade != null && upgrade.Value.Def.ItemId == ItemId);
        }

        public virtual void Setup(WeaponDef def)
        {
            ItemId = def.Id;

            if (_localization == null)
                _localization = UnityDI.ContainerHolder.Container.Resolve<LocalizationData>();

            _abilityIcon.enabled = false;
            _dpsIcon.enabled = true;
            

            Sprite sprite = _spritesDatabase.GetSprite(def.Icon);
            if (sprite != null)
            {
                _icon.sprite = sprite;
            }

            for (int i = 0; i < _rarityImages.Length; i++)
            {
                _rarityImages[i].color = _rarityContainers[def.Rarity].Color;
            }
            // Only weapons tint the DPS icon, using the same rarity colour as the frame.
            _dpsIcon.color = _rarityContainers[def.Rarity].Color;


            var currentUpgrade = _weaponsModule.GetUpgrade(def.Id) ?? _weaponsModule.GetFirstUpgrade(def.Id);
            var nextUpgrade = _weaponsModule.GetNextOrLastUpgrade(def.Id);

            var tokens = _moneyModule.Tokens(def.Id);
            bool isReadyToUnlock = tokens >= nextUpgrade.TokenPrice;
            _readyToUnlockState.SetActive(isReadyToUnlock);

            // Mathf.RoundToInt sends halves to the even neighbour, so 12.5 shows as 12 and 13.5
            // shows as 14.
            _ability.Show(
                _localization.Get("damage")
                , Mathf.RoundToInt(currentUpgrade.UIDamage),
                _spritesDatabase.GetSprite("aim-icon"));

            if (_weaponsModule.IsWeaponUnlocked(ItemId))
            {
                Unlock();

                _upgradeLevelIcon.color = isReadyToUnlock ? _readyUpgradeSignColor : _defaultUpgradeSignColor;
            }
            else
            {
                Lock();
                _upgradeLevelIcon.color = _defaultUpgradeSignColor;
            }

            Level = GetUpgradeLevel(ItemId);

            // A weapon counts as equipped only when it is mounted on the active car.
            Equipped = _carsModule.IsWeaponEquippedOnCurrentCar(ItemId);

            var upgrade = _upgradesModule.CurrentUpgrade;
            SetUpgradeInProgress(upgrade != null && upgrade.Value.Def.ItemId == def.Id);
        }


        
        void Unlock()
        {
            _lockedState.SetActive(false);
            _upgradeLevelIcon.gameObject.SetActive(true);

            _button.buttonType = FlexibleButtonType.Equip;
            _lastButtonType = FlexibleButtonType.Equip;
            _button.OnSkinUI();

            // Restores the sprite's normal material, undoing the locked look set by Lock.
            _icon.material = _icon.defaultMaterial;
        }

        void Lock()
        {
            _lockedState.SetActive(true);
            _upgradeLevelIcon.gameObject.SetActive(false);

            _button.buttonType = FlexibleButtonType.Locked;
            _lastButtonType = FlexibleButtonType.Locked;
            _button.OnSkinUI();

            // The locked look comes from swapping the icon's material rather than its sprite.
            _icon.material = _lockedMaterial;
        }

        int GetUpgradeLevel(string itemId)
        {
            UpgradeDef upgradeDef;
            // Ids found in the car definitions are read as cars. Any other id is read as a weapon.
            if (_definitions.Defs.CarDefDict.ContainsKey(itemId))
            {
                upgradeDef = _carsModule.GetUpgrade(itemId);
            }
            else
            {
                upgradeDef = _weaponsModule.GetUpgrade(itemId);
            }

            // Levels are displayed one-based: no upgrade shows 1, and an upgrade with Level 2
            // shows 3.
            return upgradeDef == null ? 1 : 1 + upgradeDef.Level;
        }

        public void SetUpgradeInProgress(bool isInProgress)
        {
            _upgradeInProgress.enabled = isInProgress;
        }

        public bool Selected
        {
            get
            {
                return _selected.enabled;
            }
            set
            {
                _selected.enabled = value;
            }
        }

        public bool Equipped
        {
            get
            {
                return _equipped.enabled;
            }
            set
            {
                _equipped.enabled = value;

                // While equipped, the button shows InUse. When unequipped, it returns to the Equip
                // or Locked skin chosen by the last Lock or Unlock.
                _button.buttonType = value ? FlexibleButtonType.InUse : _lastButtonType;
                _button.OnSkinUI();
            }
        }

        public int Level
        {
            get
            {
                return _levelValue;
            }
            set
            {
                _levelValue = value;
                // Invariant culture keeps the digits the same regardless of the device locale.
                _upgradeLevel.text = value.ToString(CultureInfo.InvariantCulture);
            }
        }

        /// <summary>
        /// Pointer clicks and OnClick both end up in the same OnSelect callback.
        /// </summary>
        public void OnPointerClick(PointerEventData eventData)
        {
            OnSelect(this);
        }

        /// <summary>
        /// Entry point for wiring the cell up as a button-style click target, with the same effect
        /// as a pointer click.
        /// </summary>
        public void OnClick()
        {
            OnSelect(this);
        }

        /// <summary>
        /// SetActiveFast is used here, while Awake and OnDisable clear the highlight with
        /// SetActive.
        /// </summary>
        public void HighLight(bool show)
        {
            _highlight.SetActiveFast(show);
        }

        private void OnDisable()
        {
            // Clears the highlight so that a cell which is re-enabled does not keep an outdated
            // highlighted state.
            _highlight.SetActive(false);
        }
    }
}
