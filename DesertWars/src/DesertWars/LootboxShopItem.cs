/*
 * Shows one chest offer in the shop and buys it. Setting Def stores the ChestDef and fills in the
 * localized name and description, and a locale change refills them through UpdateView. The icon
 * and the hard-currency price are set only when a caller passes an index to UpdatePrice. A buy
 * click goes to the shared-logic chest module by the def's tag, and any rewards it returns open a
 * ChestPopupScreen.
 */
using DraviBex.Localization;
using DraviBex.SharedLogic.Modules;
using DraviBex.SharedLogicClient;
using DraviBex.UI;
using UnityDI;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace DesertWars
{
    public class LootboxShopItem : MonoBehaviour
    {
        [Dependency] protected SpritesDatabase _spritesDatabase;
        [Dependency] protected LocalizationData _loc;
        [Dependency] private ChestSlotsModule _chestSlotsModule;
        [Dependency] private Gui _gui;
        [Dependency] private MoneyModule _moneyModule;

        [SerializeField] protected TextMeshProUGUI Name;
        [SerializeField] protected TextMeshProUGUI Price;
        [SerializeField] protected TextMeshProUGUI Description;
        [SerializeField] protected Image Icon;
        [SerializeField] protected GameObject _bestOffer;
        
        [SerializeField] protected bool _clickable = true;

        private ChestDef _def;

        public ChestDef Def
        {
            set
            {
                _def = value;
                UpdateView();
            }
        }
        
        /// <summary>
        /// Dependencies are injected before anything else here because the locale subscription
        /// below needs _loc. The best-offer marker always starts hidden, and every child button,
        /// including inactive ones, gets a click sound.
        /// </summary>
        private void Awake()
        {
            ContainerHolder.Container.BuildUp(this);

            _loc.OnChangeLocale += UpdateView;
            _bestOffer.SetActive(false);
            
            foreach (var button in GetComponentsInChildren<Button>(true))
            {
                button.onClick.AddListener((() => DarkTonic.MasterAudio.MasterAudio.PlaySound("UiClick")));
            }
        }

        /// <summary>
        /// An item with no def yet, such as the scene template, has nothing to show.
        /// </summary>
        private void UpdateView()
        {
            if (_def == null)
            {
                return;
            }

            Name.text = _loc.Get(_def.Name);
            // The description key is the def name plus a suffix. For example, "gold_chest" is
            // looked up as "gold_chest_description".
            Description.text = _loc.Get(_def.Name + "_description");
        }

        /// <summary>
        /// The index picks the icon sprite by plain concatenation. Index 2 gives "chest_02" and
        /// index 10 gives "chest_010". A tile without a Price label gets neither icon nor price.
        /// </summary>
        public void UpdatePrice(int index)
        {
            if (_def == null)
            {
                return;
            }

            if (Price == null)
            {
                return;
            }

            Icon.sprite = _spritesDatabase.GetSprite("chest_0" + index);
            Price.text =
                string.Format("<color=#74E3E8FF>{0}</color> <sprite name=\"money_hard\">",
                    _def.ImmediatelyOpenCost);
        }

        public void OnClickBuy()
        {
            if (!_clickable)
            {
                return;
            }

            if (Price == null)
            {
                return;
            }

            // The purchase is decided by the shared logic. A null result means nothing was bought,
            // so no popup is shown.
            var rewards = SharedLogicCommand.DesertWarsChestModule.BuyChestByTag(_def.Tag);
            if (rewards == null)
            {
                return;
            }

            var screen = _gui.Show<ChestPopupScreen>(GuiScreenType.Tooltip);
            screen.ShowRewards(_def, rewards);
        }

        /// <summary>
        /// Unsubscribes from the locale event so that the localization data keeps no reference to
        /// this destroyed item.
        /// </summary>
        private void OnDestroy()
        {
            _loc.OnChangeLocale -= UpdateView;
        }
    }
}
