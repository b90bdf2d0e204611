/*
 * One offer card that shows the offer's name, icons, discount, countdown timer, current price and
 * pre-discount price. Clicking the card starts a purchase of the offer's bank product. SetOffer
 * stores the state and looks up the definition, and the Def setter then fills the static visuals
 * and the prices. Prices are refreshed again when the Purchaser reports that its products are
 * loaded, and the timer is refreshed every frame. Both updates do nothing until SetOffer has
 * provided a state.
 */
using System;
using DraviBex.Localization;
using DraviBex.SharedLogic;
using DraviBex.SharedLogic.Modules;
using DraviBex.ServerClientUtils;
using DraviBex.PremiumShop;
using DraviBex.UI;
using UnityDI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;


namespace DesertWars
{
    public class OfferScreenItem : MonoBehaviour, IPointerClickHandler
    {
        [Dependency] private Definitions _definitions;
        [Dependency] private LocalizationData _localizationData;
        [Dependency] private OffersModule _offersModule;
        [Dependency] private SharedTime _sharedTime;
        [Dependency] private Purchaser _purchaser;
        [Dependency] private SpritesDatabase _spritesDatabase;

        [SerializeField] private LocalizeText _name;
        [SerializeField] private Image _icon;
        [SerializeField] private Image _icon2;
        [SerializeField] private Text _timer;
        [SerializeField] private Text _price;
        [SerializeField] private Text _oldPrice;
        [SerializeField] private Text _discountText;
        [SerializeField] private bool _clickable = true;
        
        /// <summary>
        /// Null until SetOffer; Update and UpdatePrice return early while it is.
        /// </summary>
        private OfferState _state;
        private OfferDef _def;

        void Awake()
        {
            ContainerHolder.Container.BuildUp(this);
            _purchaser.OnProductsLoaded += UpdatePrice;
        }

        public void OnDestroy()
        {
            _purchaser.OnProductsLoaded -= UpdatePrice;
        }

        public void SetOffer(OfferState state)
        {
            _state = state;
            // The dictionary indexer throws for an unknown OfferId.
            Def = _definitions.OfferDefDict[state.OfferId];
        }

        /// <summary>
        /// Assigning Def without SetOffer fills names and icons but leaves prices untouched, since
        /// _state is still null.
        /// </summary>
        public OfferDef Def
        {
            get { return _def; }
            set
            {
                _def = value;
                _name.Key = _def.Name;
                if (!string.IsNullOrEmpty(_def.Icon) && _icon != null)
                {
                    _icon.sprite = _spritesDatabase.GetSprite(_def.Icon);
                }
                if (!string.IsNullOrEmpty(_def.Icon2) && _icon2 != null)
                {
                    _icon2.sprite = _spritesDatabase.GetSprite(_def.Icon2);
                }
                if (_discountText != null)
                {
                    _discountText.text = string.Format("-{0}%", _def.Discount);
                }
                UpdatePrice();
            }
        }

        public void Update()
        {
            if (_state == null)
            {
                return;
            }
            TimeSpan remain = _offersModule.RemainTime(_state, _sharedTime.Now);
            _timer.text = FormatTime(_localizationData, remain);
        }

        /// <summary>
        /// At least one full day left uses the long format with days and hours, otherwise the short
        /// format with hours, minutes and seconds: 1 d 5 h gives (1, 5), 5 h 3 min 10 s gives (5,
        /// 3, 10).
        /// </summary>
        static public string FormatTime(LocalizationData localizationData, TimeSpan remainTime)
        {
            if (remainTime.TotalDays >= 1)
            {
                return string.Format(localizationData.Get("offers_time_long"), remainTime.Days, remainTime.Hours);
            }

            return string.Format(localizationData.Get("offers_time_short"), remainTime.Hours, remainTime.Minutes, remainTime.Seconds);
        }

        void UpdatePrice()
        {
            if (_state == null)
            {
                return;
            }
            _price.text = _purchaser.GetPriceString(Def.BankId, 1);
            // Example: Discount 25 gives priceFactor 0.75 and oldPriceFactor about 1.333, so the
            // old price reads about 133% of the current one; Discount 100 makes priceFactor zero
            // and the decimal division throws.
            decimal priceFactor = (100m - Def.Discount) / 100m;
            decimal oldPriceFactor = 1m / priceFactor;
            _oldPrice.text = _purchaser.GetPriceString(Def.BankId, oldPriceFactor);
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            if (!_clickable)
            {
                return;
            }
            Buy();
        }

        /// <summary>
        /// Public so it can be wired directly, hence its own _clickable check.
        /// </summary>
        public void Buy()
        {
            if (!_clickable)
            {
                return;
            }
            _purchaser.BuyProductID(Def.BankId);
        }
    }
}
