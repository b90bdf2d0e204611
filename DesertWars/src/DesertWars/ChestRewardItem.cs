/*
 * Draws one reward tile from a chest. Awake wires a button that leaves the rewards popup and opens
 * the car or weapon picker on the rewarded item. UpdateReward resets the tile, fills it by reward
 * type and restarts its intro animation. Update pulses the glow's alpha every frame.
 */
using DraviBex.Localization;
using DraviBex.SharedLogic;
using DraviBex.SharedLogic.Modules;
using DraviBex.UI;
using System.Linq;
using System.Text;
using TMPro;
using UnityDI;
using UnityEngine;
using UnityEngine.UI;


namespace DesertWars
{
	public class ChestRewardItem : MonoBehaviour
	{
		[Dependency]
		private Gui _gui;
		[Dependency]
		private LocalizationData _localizationData;
		[Dependency]
		private SpritesDatabase _spritesDatabase;
		[Dependency]
		private Definitions _definitions;
		[Dependency]
		private Definitions _defs;
		[Dependency]
		private Rarity _rarity;

		[SerializeField]
		private Image _blur;
		[SerializeField]
		private Image _overlay;
		[SerializeField]
		private Image _glow;
		[SerializeField]
		private GameObject _upgrade;
		[SerializeField]
		private Button _goToGarageButton;
		[SerializeField]
		private Image _carTokenIcon;
		[SerializeField]
		private Image _weaponTokenIcon;
		[SerializeField]
		private Image _softIcon;
		[SerializeField]
		private Image _border;
		[SerializeField]
		private TextMeshProUGUI _amount;

		public GameObject content;

		private ChestsRewardDef _def;
		private Animator animator;

		/// <summary>
		/// The builder has a fixed capacity of 64 characters, which is enough for a plus sign and
		/// an amount.
		/// </summary>
		private readonly StringBuilder _stringBuilder = new StringBuilder(64, 64);

		private void Awake()
		{
			ContainerHolder.Container.BuildUp(this);

			animator = GetComponent<Animator>();
			// Hides the enclosing RewardsPopupScreen, then opens the car setup screen on the car
			// or main-gun picker, depending on which dictionary holds the reward's item id.
			_goToGarageButton.onClick.AddListener(() =>
			{
				var popup = GetComponentInParent<RewardsPopupScreen>().gameObject;
				_gui.Hide(popup, false);

				if (_definitions.CarDefDict.ContainsKey(_def.ItemId))
				{
					CarSelectScreen carSelectScreen = _gui.Show<SetupCarScreen>(GuiScreenType.Screen, false).DoChangeCar();
					carSelectScreen.OnSelect(_def.ItemId, true);
				}
				else if (_definitions.WeaponDefDict.ContainsKey(_def.ItemId))
				{
					WeaponSelectScreen weaponSelectScreen = _gui.Show<SetupCarScreen>(GuiScreenType.Screen, false).DoChangeMainGun();
					weaponSelectScreen.OnSelect(_def.ItemId, true);
				}
			});
		}

		public void UpdateReward(ChestsRewardDef def, bool upgradable)
		{
			_def = def;
			// Every icon is hidden first so that a reused tile shows only the icon for its current
			// reward.
			_stringBuilder.Length = 0;
			_carTokenIcon.gameObject.SetActive(false);
			_weaponTokenIcon.gameObject.SetActive(false);
			_softIcon.gameObject.SetActive(false);
			// Disabling the Button component makes taps do nothing on tiles that cannot be
			// upgraded.
			_goToGarageButton.enabled = upgradable;
			_upgrade.SetActiveFast(upgradable);
			switch (def.ItemType)
			{
				// Soft currency uses neutral white framing and no glow.
				case "ingame":
					_softIcon.gameObject.SetActive(true);
					_border.color = Color.white;
					_blur.color = Color.white;
					_overlay.color = Color.white;
					_stringBuilder.ConcatFormat("+{0}", def.Amount);
					_amount.SetText(_stringBuilder);
					_glow.enabled = false;
					break;
				// For this type, every icon stays hidden and the colours, amount and glow keep
				// their previous values.
				case "real":
					break;
				case "tokens":
					_glow.enabled = upgradable;
					// The item id is looked up among cars first and then among weapons. The rarity
					// colour of the found item tints the border, the overlay and the car icon, and
					// the blur gets the same colour at 0.6 alpha.
					BaseItem item = _defs.CarDefs.FirstOrDefault(c => c.Id == def.ItemId);
					
					if (item == null)
					{
						item = _defs.WeaponDefs.FirstOrDefault(w => w.Id == def.ItemId);
						var weaponSprite = _spritesDatabase.GetSprite(item.Icon);

						_weaponTokenIcon.gameObject.SetActive(true);
						_weaponTokenIcon.sprite = weaponSprite;
					}
					else
					{
						var sprite = _spritesDatabase.GetSprite(item.Icon);

						_carTokenIcon.gameObject.SetActive(true);
						_carTokenIcon.sprite = sprite;
					}
					var color = _rarity.GetRarity(item.Rarity).Color;
					_border.color = color;
					_overlay.color = color;
					_carTokenIcon.color = color;
					color.a = 0.6f;
					_blur.color = color;
					_stringBuilder.ConcatFormat("+{0}", def.Amount);
					_amount.SetText(_stringBuilder);

					break;
				default:
					break;
			}
			// Restarts the intro animation from its beginning on layer 0 each time the tile is
			// filled.
			animator.Play("small_reward_anim", 0, 0);
		}

		private void Update()
		{
			var color = _glow.color;
			// PingPong over 0.5 divided by 0.5 sweeps the alpha from 0 to 1 and back once per
			// second. At 0.75 s, for example, it gives 0.25 / 0.5 = 0.5.
			color.a = Mathf.PingPong(Time.time, 0.5f) / 0.5f;
			_glow.color = color;
		}
	}
}
