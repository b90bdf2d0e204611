/*
 * Runs the garage's weapon list and detail panel. Awake builds one ItemView per weapon definition,
 * and the order of _items matches the order of _definitions.WeaponDefs. Selection goes through
 * OnSelect, which updates the garage car's effects controller and calls FullRedraw, which sets up
 * every item again and then UpdateButtons. UpdateButtons fills in the stats, token progress,
 * unlock/equip/upgrade buttons and upgrade timer. Module events subscribed in OnEnable and dropped
 * in OnDisable trigger redraws when tokens, weapons or upgrades change. Player actions go out as
 * SharedLogicCommand calls, or open hint and conflict dialogs when tokens are short.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using DarkTonic.MasterAudio;
using Forge3D;
using DraviBex;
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
    public class WeaponSelectScreen : MonoBehaviour
    {
        [Dependency]
        private CarsModule _carsModule;

        [Dependency]
        private WeaponsModule _weaponsModule;

        [Dependency]
        private MoneyModule _moneyModule;

        [Dependency]
        private Gui _gui;

        [Dependency]
        private SharedTime _sharedTime;

        [Dependency]
        private LocalizationData _localizationData;

        [Dependency]
        private Rarity _rarity;

        [Dependency]
        private TutorialModule _tutorialModule;

        [Dependency]
        private UpgradesModule _upgradesModule;

        [Dependency]
        private Definitions _definitions;

        [Dependency]
        private DialogUtils _dialogUtils;

        /// <summary>
        /// Both are set by UpdateButtons for the selected weapon. The first is its current upgrade
        /// (or the first one when none is owned); the second is the next, or else the last,
        /// upgrade. Upgrade and StartUpgrade read them.
        /// </summary>
        private WeaponUpgradeDef _upgradeDef;
        private WeaponUpgradeDef _nextUpgradeDef;

        [SerializeField]
        private TextMeshProUGUI _damage;
        [SerializeField]
        private TextMeshProUGUI _range;

        [Header("Things to color with rarity")]
        [SerializeField]
        private Image[] _rarityImages;
        [SerializeField]
        private TextMeshProUGUI[] _rarityTexts;

        [Header("LockByTokens")]
        [SerializeField]
        private Button _lockByTokensButton;
        [SerializeField]
        private TextMeshProUGUI _lockByTokensButtonText;
        [SerializeField]
        private TextMeshProUGUI _lockByTokensText;
        [SerializeField]
        private TextMeshProUGUI _upgradeCost;
        [SerializeField]
        private TextMeshProUGUI _upgradeCostSoft;

        [SerializeField]
        private GameObject _upgradeSlider;
        [SerializeField]
        private Image _upgradeSliderFill;
        [SerializeField]
        private GameObject _upgradeReanyAnim;

        [SerializeField]
        private TextMeshProUGUI _upgradeButtonText;
        [SerializeField]
        private TextMeshProUGUI _upgradeTime;

        Resolution res;

        [Header("Item")]
        [SerializeField]
        private ItemView _itemViewPrefab;
        [SerializeField]
        private Transform _container;
        [SerializeField]
        private RectTransform _scrollRectTransform;
        [SerializeField]
        private GameObject _infoContainer;
        [SerializeField]
        private GridLayoutGroup _grid;

        /// <summary>
        /// Set only in OnSelect. Awake selects the first item, so the later handlers that read it
        /// always have one.
        /// </summary>
        private ItemView _selectedItemView;

        /// <summary>
        /// Becomes the scroll area's sizeDelta.x on non-tablet screens wider than 1.85:1. Other
        /// non-tablet screens use 2.
        /// </summary>
        [SerializeField]
        private float wideScreenScrollXPos;

        [Header("Text Fields")]
        [SerializeField]
        private TextMeshProUGUI _description;
        [SerializeField]
        private TextMeshProUGUI _name;
        [SerializeField]
        private TextMeshProUGUI _level;

        [SerializeField]
        private List<GameObject> _buttons;

        [Header("Colors")]
        [SerializeField]
        private Color _locked;
        [SerializeField]
        private Color _unlocked;

        [Header("Actions")]
        [SerializeField]
        private Button _upgradeButton;
        [SerializeField]
        private Button _equipButton;
        /// <summary>
        /// _items is filled in the same order as _definitions.WeaponDefs. FullRedraw pairs the two
        /// lists by index.
        /// </summary>
        [SerializeField]
        private Button _equippedButton; private List<ItemView> _items = new List<ItemView>();

        /// <summary>
        /// Cleared and refilled by Update on every frame that shows the upgrade timer.
        /// </summary>
        private StringBuilder _stringBuilder = new StringBuilder(64);

        private void Awake()
        {
            // Fills the [Dependency] fields. Every module used below needs this to have run first.
            ContainerHolder.Container.BuildUp(this);

            _lockByTokensButton.onClick.AddListener(UnlockWeapon);
            _lockByTokensButtonText.text = _localizationData.Get("Locked");

            res = Screen.currentResolution;
            List<WeaponDef> defs = _definitions.WeaponDefs;
            for (int i = 0; i < defs.Count; i++)
            {
                ItemView itemView = Instantiate(_itemViewPrefab, _container, false);
                itemView.Setup(_definitions.WeaponDefDict[defs[i].Id]);
                itemView.OnSelect += OnSelect;
                _items.Add(itemView);
            }
            // Needs at least one weapon definition, or the index throws. It runs before SetupGrid
            // because it sets target, which SetupGrid reads.
            OnSelect(_items[0]);
            SetupGrid();

            // Passing true includes inactive children, so buttons that are hidden now also play
            // the click sound, as do any buttons inside the item views created above.
            Button[] buttons = GetComponentsInChildren<Button>(true);
            foreach (Button b in buttons)
            {
                b.onClick.AddListener(delegate
                {
                    MasterAudio.PlaySound("UiClick");
                });

            }
        }

        private void SetupGrid()
        {
            // Examples: 1024x768 is 1.33, a tablet with a constraint count of 2. 1920x1080 is
            // 1.78, a single scrolling line. 2340x1080 is 2.17 and also gets the wide-screen
            // width.
            float ratio = (float)Screen.width / Screen.height;
            bool isTablet = ratio < 1.45f;
            if (isTablet)
            {
                _grid.constraintCount = 2;
            }
            else
            {
                _grid.constraintCount = 1;
            }

            _grid.CalculateLayoutInputVertical();

            RectTransform gridRect = _grid.GetComponent<RectTransform>();
            ScrollRect scrollRect = _scrollRectTransform.GetComponent<ScrollRect>();
            // On tablets scrolling is turned off and the grid is centred directly in the scroll
            // rect.
            scrollRect.enabled = !isTablet;

            if (isTablet)
            {
                gridRect.anchorMin = new Vector2(0.5f, 0.5f);
                gridRect.anchorMax = new Vector2(0.5f, 0.5f);
                gridRect.pivot = new Vector2(0.5f, 0.5f);

                gridRect.SetParent(_scrollRectTransform);

                gridRect.anchoredPosition = Vector2.zero;

                Vector2 size = _scrollRectTransform.sizeDelta;

                // Height fits two rows: with top padding 10, cells 200 high and spacing 20, it is
                // 10 + 400 + 20 = 430.
                size.y = _grid.padding.top + _grid.cellSize.y * 2 + _grid.spacing.y;
                _scrollRectTransform.sizeDelta = size;
            }
            else
            {
                gridRect.anchorMin = new Vector2(0, 1);
                gridRect.anchorMax = new Vector2(0, 1);
                gridRect.pivot = new Vector2(0f, 1f);

                // Non-tablet layout: the grid is anchored top-left inside the scroll viewport, and
                // the area is one cell row high.
                gridRect.SetParent(scrollRect.viewport);
                Vector2 size = _scrollRectTransform.sizeDelta;

                if (ratio > 1.85)
                {
                    size.x = wideScreenScrollXPos;
                }
                else
                {
                    size.x = 2;
                }
                size.y = _grid.padding.top + _grid.cellSize.y;
                _scrollRectTransform.sizeDelta = size;

                if (target == null)
                {
                    gridRect.anchoredPosition = Vector2.zero;
                }
                else
                {
                    int equippedItemIndex = _items.IndexOf(target.GetComponent<ItemView>());
                    float viewWidth = _scrollRectTransform.rect.width / 2f;
                    // Moves the target item's left edge to the middle of the view. Example: index
                    // 3, cells 200, spacing 20, half-view 300 gives 660 - 300 = 360, so x becomes
                    // -360. A target that is not in _items gives index -1.
                    float offset = _grid.cellSize.x * equippedItemIndex + _grid.spacing.x * equippedItemIndex - viewWidth;
                    gridRect.anchoredPosition = new Vector2(-offset, 0);
                }
            }
            // The scroll content is reset to its origin whichever layout branch ran.
            scrollRect.content.anchoredPosition = Vector2.zero;
        }

        private void OnWeaponsUpgradeStarted(UpgradeInfo info)
        {
            // Only the selected item is touched: it is flagged when the started upgrade is for it,
            // and unflagged otherwise.
            _selectedItemView.SetUpgradeInProgress(info.Def.ItemId == _selectedItemView.ItemId);
        }

        private void Start()
        {
            // The garage's weapons are reached: the tutorial goes on to the shotgun.
            if (_tutorialModule.CurrentStep == TutorialStep.GoToGarage)
            {
                SharedLogicCommand.TutorialModule.NextStep();
            }
            // Checked after the possible advance above, so on the same Start the shotgun's
            // tutorial pointer can already be enabled.
            if (_tutorialModule.CurrentStep == TutorialStep.TapForShotgun)
            {
                ItemView shotgunItemView = _items.FirstOrDefault((i) => i.ItemId == "ShotGun");
                if (shotgunItemView != null)
                {
                    shotgunItemView.GetComponent<Tutorial>().enabled = true;
                }
            }
        }

        private void UnlockWeapon()
        {
            // The unlock price is the token price of the next-or-last upgrade definition.
            WeaponUpgradeDef weaponUpgradeDef = _weaponsModule.GetNextOrLastUpgrade(_selectedItemView.ItemId);
            if (_moneyModule.Tokens(_selectedItemView.ItemId) >= weaponUpgradeDef.TokenPrice)
            {
                SharedLogicCommand.WeaponsModule.UnlockWeapon(_selectedItemView.ItemId);
                PlayerPrefsExtended.SetBool("ITEM_UNLOCK_SHOWN_" + _selectedItemView.ItemId, true);
                // The newly unlocked weapon is equipped right away.
                Equip();
            }
            else
            {
                ShowNotEnoughTokens();
            }
        }

        public void Upgrade()
        {
            WeaponUpgradeDef weaponUpgradeDef = _weaponsModule.GetNextOrLastUpgrade(_selectedItemView.ItemId);
            // Locked weapons are unlocked and equipped when tokens suffice, or else get the token
            // hint. For unlocked weapons, the upgrade screen opens when no upgrade is running, or
            // when the running one is for this weapon. A running upgrade of any other item leads
            // to the conflict dialog when tokens suffice, and to the token hint otherwise.
            if (!_weaponsModule.IsWeaponUnlocked(_selectedItemView.ItemId))
            {
                if (_moneyModule.Tokens(_selectedItemView.ItemId) >= weaponUpgradeDef.TokenPrice)
                {
                    SharedLogicCommand.WeaponsModule.UnlockWeapon(_selectedItemView.ItemId);
                    PlayerPrefsExtended.SetBool("ITEM_UNLOCK_SHOWN_" + _selectedItemView.ItemId, true);
                    Equip();
                }
                else
                {
                    _dialogUtils.WhereToGetWeaponTokensHint();
                }
            }
            else
            {
                if (_upgradesModule.CurrentUpgrade != null)
                {
                    if (_definitions.WeaponDefDict.ContainsKey(_upgradesModule.CurrentUpgrade.Value.Def.ItemId))
                    {
                        // _upgradeDef belongs to the selected weapon, as set by the last
                        // UpdateButtons.
                        if (_definitions.WeaponDefDict[_upgradesModule.CurrentUpgrade.Value.Def.ItemId].Id == _upgradeDef.ItemId)
                        {
                            UpgradeScreen upgradeScreen = _gui.Show<UpgradeScreen>(GuiScreenType.MiddleScreen);
                            upgradeScreen.ShowUpgrade(new UpgradeInfo(weaponUpgradeDef), _definitions.WeaponUpgradeDefs);
                        }
                        else
                        {
                            if (_moneyModule.Tokens(_selectedItemView.ItemId) >= weaponUpgradeDef.TokenPrice)
                            {
                                _dialogUtils.ShowUpgradeConflict(new UpgradeInfo(weaponUpgradeDef));
                            }
                            else
                            {
                                _dialogUtils.WhereToGetWeaponTokensHint();
                            }
                        }
                    }
                    else
                    {
                        // A running upgrade whose item is not in the weapon dictionary is handled
                        // the same way as one for another weapon.
                        if (_moneyModule.Tokens(_selectedItemView.ItemId) >= weaponUpgradeDef.TokenPrice)
                        {
                            _dialogUtils.ShowUpgradeConflict(new UpgradeInfo(weaponUpgradeDef));
                        }
                        else
                        {
                            _dialogUtils.WhereToGetWeaponTokensHint();
                        }
                    }
                }
                else
                {
                    UpgradeScreen upgradeScreen = _gui.Show<UpgradeScreen>(GuiScreenType.MiddleScreen);
                    upgradeScreen.ShowUpgrade(new UpgradeInfo(weaponUpgradeDef), _definitions.WeaponUpgradeDefs);
                }
            }
        }

        private void OnOutOfMoney(MoneyType moneyType, int shortage)
        {
            // Reacts only while this screen is on top and no dialog is visible.
            if (_gui.AnyVisibleDialog || _gui.TopScreen.GetType() != typeof(WeaponSelectScreen))
            {
                return;
            }
            if (moneyType == MoneyType.Soft)
            {
                // For a soft-money shortage it offers to convert hard money to cover the shortage,
                // with StartUpgrade passed as the callback.
                _dialogUtils.ConvertHardToSoft(shortage, StartUpgrade);
            }
            else if (moneyType == MoneyType.Hard)
            {
                _dialogUtils.GoToPremiumShop();
            }
        }

        public void StartUpgrade()
        {
            // Uses the _nextUpgradeDef set by the last UpdateButtons, so it buys the next upgrade
            // of whichever weapon was selected then.
            SharedLogicCommand.UpgradesModule.BuyUpgrade(_nextUpgradeDef.Id);
        }

        private void OnWeaponsUpgradeFinished(UpgradeInfo info)
        {
            ItemView itemView = _items.FirstOrDefault((i) => i.ItemId == info.Def.ItemId);
            if (itemView != null)
            {
                itemView.SetUpgradeInProgress(false);
            }

            // Every item is redrawn, not only the finished one.
            FullRedraw();
        }

        private void FullRedraw()
        {
            List<WeaponDef> defs = _definitions.WeaponDefs;
            // Relies on WeaponDefs keeping the order and count it had in Awake, because items and
            // definitions are paired by index.
            for (int i = 0; i < _items.Count; i++)
            {
                _items[i].Setup(_definitions.WeaponDefDict[defs[i].Id]);
            }
            UpdateButtons();
        }

        private void OnEnable()
        {
            // Each subscription here is matched by an Unsubscribe in OnDisable.
            _moneyModule.OnTokenChanged.Subscribe(FullRedraw);
            _carsModule.OnWeaponChanged.Subscribe(OnWeaponChanged);
            _weaponsModule.OnWeaponsChanged.Subscribe(FullRedraw);
            _moneyModule.OnOutOfMoney.Subscribe(OnOutOfMoney);
            _upgradesModule.OnUpgradeFinished.Subscribe(OnWeaponsUpgradeFinished);
            _upgradesModule.OnUpgradeStarted.Subscribe(OnWeaponsUpgradeStarted);

            // Each time the screen is shown, the active car's main weapon is reselected. This
            // replaces Awake's choice of item 0 and refreshes the panel and camera.
            ItemView itemView = _items.FirstOrDefault((i) => i.ItemId == _carsModule.ActiveCarClone.MainWeaponId);
            OnSelect(itemView);
        }

        private void OnDisable()
        {            
            // If the player leaves while browsing a weapon that is not equipped, the effects
            // controller and panel are reset to the equipped weapon before the handlers are
            // dropped.
            if (_selectedItemView.ItemId != _carsModule.CurrentMainWeapon.Id)
            {
                OnWeaponChanged(_carsModule.CurrentMainWeapon.Id);
            }
            _moneyModule.OnTokenChanged.Unsubscribe(FullRedraw);
            _carsModule.OnWeaponChanged.Unsubscribe(OnWeaponChanged);
            _weaponsModule.OnWeaponsChanged.Unsubscribe(FullRedraw);
            _moneyModule.OnOutOfMoney.Unsubscribe(OnOutOfMoney);
            _upgradesModule.OnUpgradeFinished.Unsubscribe(OnWeaponsUpgradeFinished);
            _upgradesModule.OnUpgradeStarted.Unsubscribe(OnWeaponsUpgradeStarted);
        }

        private void OnSelect(ItemView itemView)
        {
            for (int i = 0; i < _items.Count; i++)
            {
                // Exactly the passed item ends up selected. A null argument would deselect every
                // item.
                _items[i].Selected = (_items[i] == itemView);
            }

            _selectedItemView = itemView;
            // The tap on the shotgun ends the tutorial and its pointer.
            if (_tutorialModule.CurrentStep == TutorialStep.TapForShotgun && itemView.ItemId == "ShotGun")
            {
                itemView.GetComponent<Tutorial>().enabled = false;
                SharedLogicCommand.TutorialModule.NextStep();
            }
            // Redraws the panel for the new selection and points the garage camera at
            // SetupCarScreen.GarageCar._weaponRight.
            OnWeaponChanged(_selectedItemView.ItemId);
            GarageCameraController.instance.SetWeaponSelectionCam(SetupCarScreen.GarageCar._weaponRight);
            // SetupGrid reads target to scroll to the selected item. In the code shown, SetupGrid
            // runs only from Awake, so later selections do not scroll.
            target = itemView.GetComponent<RectTransform>();
        }

        public void OnSelect(string itemId, bool highlight = false)
        {
            // Expects an id that is present in _items.
            ItemView item = _items.FirstOrDefault((i) => i.ItemId == itemId);
            item.HighLight(highlight);
            OnSelect(item);
        }

        private void OnWeaponChanged(string weaponId)
        {
            WeaponDef weaponDef = _weaponsModule.GetDefById(weaponId);
            // Gives the weapon definition to the F3DFXController found under the garage car, then
            // redraws.
            F3DFXController fxController = SetupCarScreen.GarageCar.GetComponentInChildren<F3DFXController>();
            fxController.weaponDef = weaponDef;
            FullRedraw();
        }

        private void UpdateButtons()
        {
            WeaponDef def = _definitions.WeaponDefDict[_selectedItemView.ItemId];
            _description.text = _localizationData.Get(def.Description);
            _name.text = _localizationData.Get(def.Name);

            for (int i = 0; i < _buttons.Count; i++)
            {
                // Every listed button is hidden first. Equip or Equipped is shown again only for
                // unlocked weapons, and the lock button only for locked ones.
                _buttons[i].SetActive(false);
            }

            if (_weaponsModule.IsWeaponUnlocked(_selectedItemView.ItemId))
            {
                _equippedButton.gameObject.SetActive(_selectedItemView.Equipped);
                _equipButton.gameObject.SetActive(!_selectedItemView.Equipped);
            }

            // Shows the current level's stats, or the first level's stats when no upgrade is owned
            // yet.
            _upgradeDef = _weaponsModule.GetUpgrade(_selectedItemView.ItemId) ?? _weaponsModule.GetFirstUpgrade(_selectedItemView.ItemId);

            _nextUpgradeDef = _weaponsModule.GetNextOrLastUpgrade(_selectedItemView.ItemId);

            int tokenCount = _moneyModule.Tokens(_selectedItemView.ItemId);
            _upgradeCost.text = $"{tokenCount}/{_nextUpgradeDef.TokenPrice}";
            _upgradeCostSoft.text = "<sprite name=money_soft> " + _nextUpgradeDef.IngamePrice.ToStringFast();

            // Examples: 12 of 20 tokens gives 0.6. 25 of 20 is clamped to 1, which also turns on
            // the ready animation.
            float progress = Mathf.Clamp01((float)tokenCount / _nextUpgradeDef.TokenPrice);
            _upgradeSliderFill.fillAmount = progress;
            _upgradeReanyAnim.SetActive(progress >= 1);

            _damage.text = _upgradeDef.UIDamage.ToStringFast();

            StringCache.builder.Length = 0;
            StringCache.builder.ConcatFormat("{0} m", _upgradeDef.MaxDistance);
            _range.SetText(StringCache.builder);

            // The stored level starts at 0 and is shown starting at 1.
            _level.text = (_upgradeDef.Level + 1).ToStringFast();

            if (!_weaponsModule.IsWeaponUnlocked(_selectedItemView.ItemId))
            {
                _lockByTokensButton.gameObject.SetActive(true);
                _lockByTokensText.text = $"{tokenCount}/{_nextUpgradeDef.TokenPrice}";
            }

            _upgradeButtonText.text = _weaponsModule.IsWeaponUnlocked(_selectedItemView.ItemId) ? _localizationData.Get("toUpgrade") : _localizationData.Get("unlock");

            // The label and the colour come from the same test: fewer tokens than the price gives
            // "NotEnoughCards" and the _locked colour.
            _lockByTokensButtonText.text = tokenCount < _nextUpgradeDef.TokenPrice ? _localizationData.Get("NotEnoughCards") : _localizationData.Get("unlock");
            _lockByTokensButton.targetGraphic.color = tokenCount < _nextUpgradeDef.TokenPrice ? _locked : _unlocked;
            _rarity.ColorElements(def.Rarity, _rarityImages);
            _rarity.ColorElements(def.Rarity, _rarityTexts);

            UpgradeInfo? upgradeInfo = _upgradesModule.CurrentUpgrade;
            // The slider and the timer never show together. The timer shows only while the running
            // upgrade is for this weapon, and then the button text is changed to speed-up,
            // replacing the text set above.
            _upgradeSlider.gameObject.SetActiveFast(upgradeInfo == null || upgradeInfo.Value.Def.ItemId != def.Id);
            _upgradeTime.gameObject.SetActiveFast(upgradeInfo != null && upgradeInfo.Value.Def.ItemId == def.Id);
            if (upgradeInfo != null)
            {
                if (upgradeInfo.Value.Def.ItemId == def.Id)
                {
                    _upgradeButtonText.text = _localizationData.Get("upgrade_speed_up");
                }
            }
        }

        public void Equip()
        {
            SharedLogicCommand.CarsModule.SetActiveWeapon(_selectedItemView.ItemId);
        }

        private void ShowNotEnoughTokens()
        {
            _dialogUtils.WhereToGetWeaponTokensHint();
        }

        /// <summary>
        /// Set by OnSelect and read by SetupGrid to position the grid.
        /// </summary>
        public RectTransform target;

        void Update()
        {           
            // Only while the running upgrade is for the selected weapon. Once the remaining time
            // drops below zero, the button reads completed and the timer text is no longer
            // updated.
            if (_upgradesModule.CurrentUpgrade != null)
            {
                if (_upgradesModule.CurrentUpgrade.Value.Def.ItemId == _selectedItemView.ItemId)
                {
                    TimeSpan timeSpan = _upgradesModule.RemainUpgradeTime(_sharedTime.Now);
                    if (timeSpan.TotalSeconds < 0)
                    {
                        _upgradeButtonText.text = _localizationData.Get("upgrade_completed");
                    }
                    else
                    {
                        _stringBuilder.Length = 0;
                        _stringBuilder.Append(OfferScreenItem.FormatTime(_localizationData, timeSpan));

                        _upgradeTime.SetText(_stringBuilder);
                    }
                }
            }
        }
    }
}
