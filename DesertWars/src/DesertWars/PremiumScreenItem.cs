/*
 * Shows one premium pack as a clickable tile with a localized name, an icon and a store price, and
 * buys it through the purchaser. The price is set once when Def is assigned and again whenever the
 * store reports that products have loaded. This keeps a tile created before the catalog arrived
 * from staying without a price.
 */
using DraviBex.Localization;
using DraviBex.PremiumShop;
using DraviBex.SharedLogic.Modules;
using DraviBex.UI;
using UnityDI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace DesertWars
{
    public class PremiumScreenItem : MonoBehaviour, IPointerClickHandler
    {
        [Dependency] private Purchaser _purchaser;
        [Dependency] private PremiumModule _premiumModule;
        [Dependency] private SpritesDatabase _spritesDatabase;

        [SerializeField] private LocalizeText Name;
        [SerializeField] private Text Price;
        [SerializeField] private Image Icon;

        [SerializeField] private bool _clickable = true;
        
        private PremiumPackDef _def;

        public void Awake()
        {
            ContainerHolder.Container.BuildUp(this);
            _purchaser.OnProductsLoaded += UpdatePrice;
        }

        public void OnDestroy()
        {
            _purchaser.OnProductsLoaded -= UpdatePrice;
        }

        void UpdatePrice()
        {
            if (_def == null)
            {
                return;
            }

            if (Price == null)
            {
                return;
            }

            // Until products are loaded, the price shows whatever the purchaser returns for this
            // id at that time.
            Price.text = _purchaser.GetPriceString(_def.Id);
        }

        /// <summary>
        /// Name is given a localization key rather than text, so LocalizeText resolves the display
        /// string itself.
        /// </summary>
        public PremiumPackDef Def
        {
            set
            {
                _def = value;
                Name.Key = _def.Name;
                Icon.sprite = _spritesDatabase.GetSprite(_def.Icon);
                UpdatePrice();
            }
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
            
            _purchaser.BuyProductID(_def.Id);
        }

        /// <summary>
        /// A click anywhere on the tile buys, and goes through the same checks as the buy button.
        /// </summary>
        public void OnPointerClick(PointerEventData eventData)
        {
            if (!_clickable)
            {
                return;
            }

            if (Price == null)
            {
                return;
            }
            
            OnClickBuy();
        }


    }
}
