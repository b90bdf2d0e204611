/*
 * Drives the car selection screen: it lists each in-game car as an ItemView, shows the selected
 * car's stats, token progress and upgrade state, and sends unlock, equip and upgrade commands.
 * Selecting a view runs OnSelect, which loads the car model in the garage and calls FullRedraw,
 * which re-sets every item and then UpdateButtons. OnEnable and OnDisable attach and detach the
 * module event handlers, and OnDisable puts the garage model back to the active car. UpdateButtons
 * must have run for the selected car before Upgrade or StartUpgrade, because both read
 * _currUpgradeDef and _nextUpgrade.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DarkTonic.MasterAudio;

using System;
using UnityDI;
using DraviBex.UI;
using DraviBex.SharedLogic;
using DraviBex.SharedLogic.Modules;
using DraviBex.Localization;
using DraviBex.ServerClientUtils;
using DraviBex.SharedLogicClient;
using Random = UnityEngine.Random;

namespace DesertWars
{
	public class CarSelectScreen : MonoBehaviour
	{
		[Dependency]
		CarsModule             _carsModule;
		[Dependency]
		private MoneyModule          _moneyModule;
		[Dependency]
		private Gui                  _gui;
		[Dependency]
		private LocalizationData     _localizationData;
		[Dependency]
		private SpritesDatabase      _spriteDatabase;
		[Dependency]
		private SharedTime           _sharedTime;
		[Dependency]
		private Rarity               _rarity;
		[Dependency]
		private UpgradesModule       _upgradesModule;
		[Dependency]
		private Definitions          _definitions;
		[Dependency]
		private DialogUtils          _dialogUtils;


		[SerializeField]
		private Image                _abilityIcon;
		[SerializeField]
		private TMPro.TextMeshProUGUI _speed;
		[SerializeField]
		private TMPro.TextMeshProUGUI _armour;

		[Header("LockByTokens")]
		[SerializeField]
		private Button _lockByTokensButton;
		[SerializeField]
		private TMPro.TextMeshProUGUI _lockByTokensButtonText;
		[SerializeField]
		private TMPro.TextMeshProUGUI _lockByTokensText;

		[SerializeField]
		private TMPro.TextMeshProUGUI _upgradeCost;
		[SerializeField]
		private TMPro.TextMeshProUGUI _upgradeCostSoft;
		[SerializeField]
		private Image _upgradeSliderFill;
		[SerializeField]
		private GameObject _upgradeReanyAnim;
		[SerializeField]
		private TMPro.TextMeshProUGUI _upgradeButtonText;
		[SerializeField]
		private TMPro.TextMeshProUGUI _upgradeTime;
		[SerializeField]
		private GameObject _upgradeSlider;

		[Header("Things to color with rarity")]
		[SerializeField]
		private Image[]               _rarityImages;
		[SerializeField]
		private TMPro.TextMeshProUGUI[] _rarityTexts;

		[Header("Colors")]
		[SerializeField]
		private Color _locked;
		[SerializeField]
		private Color _unlocked;

		[Header("Actions")]
		[SerializeField]
		private Button  _upgradeButton;
		[SerializeField]
		private Button _equipButton;
		[SerializeField]
		private Button _equippedButton;

		[Header("Text Fields")]
		[SerializeField]

		private TMPro.TextMeshProUGUI _description;
		[SerializeField]
		private TMPro.TextMeshProUGUI _name;
		[SerializeField]
		private TMPro.TextMeshProUGUI _level;
		[SerializeField]
		private List<GameObject>     _buttons;
		[SerializeField]
		private ItemView            _itemViewPrefab;
		[SerializeField]
		private Transform           _container;
		[SerializeField]
		private RectTransform     _scrollRectTransform;
		[SerializeField]
		private GridLayoutGroup   _grid;
		[SerializeField]
		private float             wideScreenScrollXPos;

		/// <summary>
		/// Holds the in-game cars in the same order as _definitions.CarDefs. FullRedraw depends on
		/// this order because it matches items by index.
		/// </summary>
		private List<ItemView>      _items               = new List<ItemView>();
		/// <summary>
		/// Reused every frame by Update to build the countdown text.
		/// </summary>
		private readonly StringBuilder _stringBuilder    = new StringBuilder(64);

		/// <summary>
		/// Set by UpdateButtons for the selected car. When no upgrade is owned, this falls back to
		/// the car's first upgrade.
		/// </summary>
		private CarUpgradeDef       _currUpgradeDef;
		private CarUpgradeDef       _nextUpgrade;

		Resolution res;

		ItemView _selectedItemView;

		/// <summary>
		/// The RectTransform of the selected item. SetupGrid scrolls the single-row layout so this
		/// item sits at the viewport centre; OnDisable sets it back to null.
		/// </summary>
		public RectTransform target;

		/// <summary>
		/// Remembered before the token packs dialog opens, so OnScreenChanged can select the same
		/// car again on return.
		/// </summary>
		private ItemView _selectedBeforeBuyTokens;


		private void Awake()
		{
			// Fills the [Dependency] fields. This has to happen before _definitions is read below.
			ContainerHolder.Container.BuildUp(this);

			res = Screen.currentResolution;
			foreach (var car in _definitions.CarDefs)
			{
				if (!car.IsInGame)
					continue;
				// Creates one view per car whose IsInGame is set; cars that are not in game get no
				// view.
				var item = Instantiate(_itemViewPrefab, _container, false);
				item.Setup(_definitions.CarDefDict[car.Id]);
				item.OnSelect += OnSelect;
				_items.Add(item);
			}

			// Needs at least one in-game car, or _items[0] has no element. Selecting here sets
			// target before SetupGrid positions the grid.
			OnSelect(_items[0]);
			SetupGrid();

			// Passing true also finds inactive buttons, so hidden buttons play the click sound as
			// well.
			Button[] buttons = GetComponentsInChildren<Button>(true);

			foreach (var button in buttons)
			{
				button.onClick.AddListener (() => MasterAudio.PlaySound ("UiClick"));
			}

			_lockByTokensButton.onClick.AddListener (UnlockCar);
		}

		private void OnEnable ()
		{
			_carsModule.OnCarChanged.Subscribe (OnCarChanged);
			_carsModule.OnUnlock.Subscribe (UpdateButtons);
			_moneyModule.OnTokenChanged.Subscribe(FullRedraw);
			_moneyModule.OnOutOfMoney.Subscribe (OnOutOfMoney); 
			_upgradesModule.OnUpgradeStarted.Subscribe(OnCarUpgradeStarted);
			_upgradesModule.OnUpgradeFinished.Subscribe(OnCarUpgradeFinished);
			_gui.OnChangeScreen += OnScreenChanged;


			// Each time the screen opens, the active car is selected again, or the first car if
			// none of the views matches it.
			var item = _items.FirstOrDefault(i => i.ItemId == _carsModule.ActiveCarId);
			OnSelect(item != null ? item : _items[0]);
		}

		private void OnDisable ()
		{
			// When the player browsed to another car without equipping it, the garage model and
			// the redraw go back to the active car.
			if (_selectedItemView.ItemId != _carsModule.ActiveCarId)
				OnCarChanged(_carsModule.ActiveCarId);
			
			_carsModule.OnCarChanged.Unsubscribe (OnCarChanged);
			_carsModule.OnUnlock.Unsubscribe (UpdateButtons);
			_moneyModule.OnTokenChanged.Unsubscribe(FullRedraw);
			_moneyModule.OnOutOfMoney.Unsubscribe (OnOutOfMoney); 
			_upgradesModule.OnUpgradeStarted.Unsubscribe(OnCarUpgradeStarted);
			_upgradesModule.OnUpgradeFinished.Unsubscribe(OnCarUpgradeFinished);

			if (_gui != null)
				_gui.OnChangeScreen -= OnScreenChanged;

			target = null;
		}

		private void FullRedraw()
		{
			var index = 0;
			// Uses the same IsInGame filter as Awake, so index stays in step with _items.
			foreach (var car in _definitions.CarDefs)
			{
				if (!car.IsInGame)
					continue;
				_items[index].Setup(_definitions.CarDefDict[car.Id]);
				index++;
			}

			UpdateButtons();
		}

		private void SetupGrid()
		{
			// A ratio below 1.45 (4:3 is about 1.33) gives two rows with scrolling turned off. A
			// 16:9 screen, about 1.78, gives one scrolling row with width 2. Above 1.85, for
			// example 2.17, the width comes from wideScreenScrollXPos.
			var screenRatio = (float) Screen.width / Screen.height;
			var twoRowGrid = screenRatio < 1.45f;
			_grid.constraintCount = twoRowGrid ? 2: 1;
			_grid.CalculateLayoutInputVertical();
			RectTransform gridRT = _grid.GetComponent<RectTransform>();

			ScrollRect scrollRect = _scrollRectTransform.GetComponent<ScrollRect>();
			scrollRect.enabled = !twoRowGrid;

			if ( twoRowGrid )
			{
				gridRT.anchorMin = new Vector2( 0.5f, 0.5f );
				gridRT.anchorMax = new Vector2( 0.5f, 0.5f );
				gridRT.pivot = new Vector2( 0.5f, 0.5f );
				gridRT.SetParent( _scrollRectTransform );
				gridRT.anchoredPosition = Vector2.zero;

				var scrollSize = _scrollRectTransform.sizeDelta;
				// Height fits two rows: top padding, two cells and one gap between them.
				scrollSize.y = _grid.padding.top + _grid.cellSize.y * 2 + _grid.spacing.y;
				_scrollRectTransform.sizeDelta = scrollSize;

			}
			else
			{
				gridRT.anchorMin = new Vector2( 0f, 1f );
				gridRT.anchorMax = new Vector2( 0f, 1f );
				gridRT.pivot = new Vector2( 0f, 1f );
				gridRT.SetParent( scrollRect.viewport );

				var scrollSize = _scrollRectTransform.sizeDelta;

				if (screenRatio > 1.85)
				{
					scrollSize.x = wideScreenScrollXPos;
				}
				else
				{
					scrollSize.x =  2f;
				}
				scrollSize.y = _grid.padding.top + _grid.cellSize.y;
				_scrollRectTransform.sizeDelta = scrollSize;
				if ( target == null )
				{
					gridRT.anchoredPosition = Vector2.zero;
				}
				else
				{
					var index = _items.IndexOf( target.GetComponent<ItemView>() );
					var viewportCenter = _scrollRectTransform.rect.width / 2f; // center

					// Example: cell 200, spacing 20, index 3, viewport 800 wide gives
					// 600+60-400=260. The grid moves left by 260, so the item's left edge lands at
					// x=400, the viewport centre.
					var xPos = _grid.cellSize.x * index + _grid.spacing.x * index - viewportCenter;

					gridRT.anchoredPosition = new Vector2( -xPos, 0.0f );
				}
			}

			scrollRect.content.anchoredPosition = Vector2.zero;
		}

		void OnScreenChanged(Component from, Component to)
		{
			// Only a return from TokenPacksScreen brings back the selection saved in
			// ShowNotEnoughTokens.
			if (from != null && from.GetType() == typeof(TokenPacksScreen))
			{
				OnSelect(_selectedBeforeBuyTokens);
			}
		}

		void ShowNotEnoughTokens()
		{
			_selectedBeforeBuyTokens = _selectedItemView;
			var screen =_gui.Show<TokenPacksScreen>(GuiScreenType.Dialog);
			// Opens the token packs that belong to the selected car.
			screen.ShowPacksForItemId(_selectedItemView.ItemId);
		}

		private void Update()
		{
			// Updates text only while an upgrade is running for the selected car. Once the
			// remaining time is negative, the button shows the completed label instead of the
			// countdown.
			if (_upgradesModule.CurrentUpgrade.HasValue)
			{
				var currentUpgrade = _upgradesModule.CurrentUpgrade.Value;
				if (currentUpgrade.Def.ItemId == _selectedItemView.ItemId)
				{
					TimeSpan remainTime = _upgradesModule.RemainUpgradeTime(_sharedTime.Now);
					if (remainTime.TotalSeconds < 0)
					{
						_upgradeButtonText.text = _localizationData.Get("upgrade_completed");
					}
					else
					{
						// Clears the builder so the previous frame's text is not kept.
						_stringBuilder.Length = 0;
						_stringBuilder.Append(OfferScreenItem.FormatTime(_localizationData, remainTime));

						_upgradeTime.SetText(_stringBuilder); //; tmpro hack
					}
				}
			}
		}

		private void OnCarUpgradeStarted (UpgradeInfo info)
		{
			// Changes only the selected view, and sets the flag only if the started upgrade is for
			// that car.
			_selectedItemView.SetUpgradeInProgress(info.Def.ItemId == _selectedItemView.ItemId);
		}

		private void OnCarUpgradeFinished (UpgradeInfo info)
		{
			// Clears the in-progress flag on whichever view matches the finished car. The full
			// redraw then refreshes the stats and the buttons.
			var item = _items.FirstOrDefault(i => i.ItemId == info.Def.ItemId);
			if (item != null)
			{
				item.SetUpgradeInProgress(false);
			}
				
			FullRedraw();	
		}

		public void Equip()
		{
			// Sends the equip command, then loads the same model on the menu background car under
			// the "MenuBackgroundCar" layer.
			SharedLogicCommand.CarsModule.SetActiveCar(_selectedItemView.ItemId);
			SetupCarBody (SetupCarScreen.CurrentCar, _selectedItemView.ItemId, "MenuBackgroundCar");
		}

		private void OnSelect (ItemView itemView)
		{
			for (int i = 0; i < _items.Count; i++)
			{
				// Exactly the passed view is marked Selected; every other view is cleared.
				_items[i].Selected = _items[i] == itemView;
			}

			_selectedItemView = itemView;

			// The item id must be a CarType name, or Enum.Parse throws ArgumentException.
			CarType carType = (CarType)System.Enum.Parse(typeof(CarType), itemView.ItemId);
			GarageCameraController.instance.SetCarSelectionPreset(carType);

			target = itemView.GetComponent<RectTransform> ();

			OnCarChanged (itemView.ItemId);
		}

		public void OnSelect(string itemId, bool highlight = false)
		{
			var item = _items.FirstOrDefault(i => i.ItemId == itemId);
			// Sets the highlight first, then runs the normal selection path.
			item.HighLight(highlight);
			OnSelect(item);
		}

		private void UpdateButtons ()
		{
			var carDef = _definitions.CarDefDict[_selectedItemView.ItemId];
			_description.text = _localizationData.Get (carDef.Description);
			_name.text = _localizationData.Get (carDef.Name);

			// Hides every listed button. The code below then turns on only the ones that apply to
			// the selected car.
			for (int i = 0; i < _buttons.Count; i++)
			{
				_buttons[i].SetActive(false);
			}

			if (_carsModule.IsCarUnlocked(_selectedItemView.ItemId))
			{
				_equippedButton.gameObject.SetActive(_carsModule.ActiveCarId == _selectedItemView.ItemId);
				_equipButton.gameObject.SetActive(_carsModule.ActiveCarId != _selectedItemView.ItemId);
			}


			// Shows the current upgrade's stats, or the first upgrade's stats while the car owns
			// none.
			_currUpgradeDef = _carsModule.GetUpgrade(_selectedItemView.ItemId) ?? _carsModule.GetFirstUpgrade(_selectedItemView.ItemId);
			_nextUpgrade = _carsModule.GetNextOrLastUpgrade(_selectedItemView.ItemId);
			var tokens = _moneyModule.Tokens(_selectedItemView.ItemId);
			_upgradeCost.text = string.Format("{0}/{1}", tokens, _nextUpgrade.TokenPrice);
			_upgradeCostSoft.text = "<sprite name=money_soft> " + _nextUpgrade.IngamePrice.ToStringFast();
			// Example: 30 tokens against a price of 50 gives 0.6. With 60 tokens the value clamps
			// to 1, which turns on _upgradeReanyAnim.
			float amount = Mathf.Clamp01((float)tokens/_nextUpgrade.TokenPrice);
			_upgradeSliderFill.fillAmount = amount;
			_upgradeReanyAnim.SetActive(amount >= 1f);

			_abilityIcon.sprite = _spriteDatabase.GetSprite("ability_" + _selectedItemView.ItemId.ToLower());
			_armour.text = _currUpgradeDef.HitPoints.ToStringFast();
			_speed.text = _currUpgradeDef.Speed.ToStringFast();
			// The shown level is one higher than the stored level, so level 0 reads "1".
			_level.text = (_currUpgradeDef.Level + 1).ToStringFast();

			// Only a locked car shows the token unlock button and its token counter.
			if (!_carsModule.IsCarUnlocked (_selectedItemView.ItemId)) {
				_lockByTokensButton.gameObject.SetActive (true);
				_lockByTokensText.text = string.Format ("{0}/{1}", tokens, _nextUpgrade.TokenPrice);
			}

			_upgradeButtonText.text = _carsModule.IsCarUnlocked(_selectedItemView.ItemId) ? _localizationData.Get("toUpgrade") : _localizationData.Get("unlock");
			// The unlock button uses the _locked colour and a buy-tokens label while tokens are
			// below the price.
			_lockByTokensButton.targetGraphic.color = tokens < _nextUpgrade.TokenPrice ? _locked : _unlocked;
			_lockByTokensButtonText.text = tokens < _nextUpgrade.TokenPrice ? _localizationData.Get("toBuyTokens") : _localizationData.Get ("unlock");

			_rarity.ColorElements(carDef.Rarity, _rarityImages);
			_rarity.ColorElements(carDef.Rarity, _rarityTexts);

			var currentUpgrade = _upgradesModule.CurrentUpgrade;
			// The slider and the timer never show at once: the timer appears only while this car
			// is upgrading.
			_upgradeSlider.gameObject.SetActiveFast(!currentUpgrade.HasValue || currentUpgrade.Value.Def.ItemId != carDef.Id);
			_upgradeTime.gameObject.SetActiveFast(currentUpgrade.HasValue && currentUpgrade.Value.Def.ItemId == carDef.Id);
			if (currentUpgrade.HasValue)
			{
				if (currentUpgrade.Value.Def.ItemId == carDef.Id)
				{
					// While this car is upgrading, this text replaces the upgrade or unlock label
					// set above.
					_upgradeButtonText.text = _localizationData.Get("upgrade_speed_up");
				}
			}
		}

		void OnCarChanged (string carId)
		{
			// Loads the browsed car onto the garage model under the "Car" layer, then redraws.
			SetupCarBody (SetupCarScreen.GarageCar, carId, "Car");
			FullRedraw ();
		}

		void SetupCarBody (BodyChanger car, string carId, string layerName)
		{
			var carDef = _definitions.CarDefDict [carId];

			car.LoadCarModel (carDef);

			var carLayer = LayerMask.NameToLayer(layerName);
			
			
			// Includes inactive children, so every part of the loaded model gets the layer.
			var children = car.GetComponentsInChildren<Transform> (true);
			for (var i = 0; i < children.Length; i++)
			{
				children [i].gameObject.layer = carLayer;
			}

			// Gives the car's effects controller the weapon definition of the car's main weapon.
			var fx = car.GetComponentInChildren<Forge3D.F3DFXController>();

			var mainWeaponId = _carsModule.GetMainWeaponIdByCarId(carId);

			var weaponDef = _definitions.WeaponDefDict[mainWeaponId];

			fx.weaponDef = weaponDef;
		}

		void UnlockCar()
		{
			// A car unlocks once its tokens reach the price of the next-or-last upgrade. Unlocking
			// saves the unlock-shown flag and equips the car right away.
			CarUpgradeDef nextUpgrade = _carsModule.GetNextOrLastUpgrade (_selectedItemView.ItemId);
			if (_moneyModule.Tokens (_selectedItemView.ItemId) >= nextUpgrade.TokenPrice) {
				SharedLogicCommand.CarsModule.UnlockCar (_selectedItemView.ItemId);
				PlayerPrefsExtended.SetBool ("ITEM_UNLOCK_SHOWN_" + _selectedItemView.ItemId, true);
				Equip ();
			} else {
				ShowNotEnoughTokens ();
			}
		}

		public void Upgrade() {
			CarUpgradeDef nextUpgrade = _carsModule.GetNextOrLastUpgrade (_selectedItemView.ItemId);
			// A locked car follows the same unlock path as UnlockCar.
			if (!_carsModule.IsCarUnlocked (_selectedItemView.ItemId)) {
				if (_moneyModule.Tokens (_selectedItemView.ItemId) >= nextUpgrade.TokenPrice) {
					SharedLogicCommand.CarsModule.UnlockCar (_selectedItemView.ItemId);
					PlayerPrefsExtended.SetBool ("ITEM_UNLOCK_SHOWN_" + _selectedItemView.ItemId, true);
					Equip ();
				} else {
					ShowNotEnoughTokens ();
				}
			} else {
				if (_upgradesModule.CurrentUpgrade != null) {
					// The running upgrade belongs to an item that is not a car. Depending on
					// tokens, this shows the conflict dialog or the token packs.
					if (!_definitions.CarDefDict.ContainsKey (_upgradesModule.CurrentUpgrade.Value.Def.ItemId)) {
						if (_moneyModule.Tokens (_selectedItemView.ItemId) >= nextUpgrade.TokenPrice) {
							
							_dialogUtils.ShowUpgradeConflict(new UpgradeInfo(nextUpgrade));
						} else {
							ShowNotEnoughTokens();
						}
						return;
					}

					// When the running upgrade is for this car, the UpgradeScreen opens. Upgrades
					// for other cars lead to the conflict dialog or the token packs.
					if (_definitions.CarDefDict [_upgradesModule.CurrentUpgrade.Value.Def.ItemId].Id == _currUpgradeDef.ItemId) {
						UpgradeScreen upgradeScreen = _gui.Show<UpgradeScreen>(GuiScreenType.Dialog);
						upgradeScreen.ShowUpgrade (new UpgradeInfo (nextUpgrade), _definitions.CarUpgradeDefs);
					} else {
						if (_moneyModule.Tokens (_selectedItemView.ItemId) >= nextUpgrade.TokenPrice) {
							_dialogUtils.ShowUpgradeConflict(new UpgradeInfo(nextUpgrade));
						} else {
							ShowNotEnoughTokens ();
						}
					}
				} else {
					// With no upgrade running, the UpgradeScreen opens for the next upgrade.
					UpgradeScreen upgradeScreen = _gui.Show<UpgradeScreen>(GuiScreenType.Dialog);
					upgradeScreen.ShowUpgrade (new UpgradeInfo (nextUpgrade), _definitions.CarUpgradeDefs);
				}

			}		
		}

		private void OnOutOfMoney (MoneyType moneyType, int shortage)
		{
			// Reacts only when this screen is on top and no dialog is showing.
			if (_gui.AnyVisibleDialog || _gui.TopScreen.GetType() != typeof(CarSelectScreen))
				return;
			if (moneyType == MoneyType.Soft)
			{
				// Converts hard currency to cover the soft shortfall, then calls StartUpgrade
				// again as the continuation.
				_dialogUtils.ConvertHardToSoft(shortage, StartUpgrade);
			} 
			else if (moneyType == MoneyType.Hard) {
				_dialogUtils.GoToPremiumShop();
			}
		}


		public void StartUpgrade()
		{
			// Buys the next upgrade of the last redrawn car, so UpdateButtons must have run for the
			// selected car.
			SharedLogicCommand.UpgradesModule.BuyUpgrade(_nextUpgrade.Id);
		}
	}
}
