/*
 * Shows one premium subscription pack in the shop. It uses the view, price and purchaser members
 * of PremiumShopItemBase. The view shows a "+3 free days" label, the duration with the matching
 * day word, and a border color: rarity 0 normally, rarity 3 when this pack is the active
 * subscription. Buying is refused while another subscription is active.
 */
using DraviBex;
using DraviBex.PremiumShop;
using DraviBex.SharedLogic.Modules;
using DraviBex.UI;
using TMPro;
using UnityDI;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;

namespace DesertWars
{
    public class PremiumShopItem : PremiumShopItemBase
    {
        [SerializeField] private TMPro.TextMeshProUGUI _freeLabel;
        [SerializeField] private Image _border;

        private PremiumPackDef _def;
        
        public PremiumPackDef Def
        {
            set
            {
                _def = value;
                UpdatePrice();
                UpdateView();
            }
        }

        protected override void UpdateView()
        {
            if (_def == null)
            {
                return;
            }

            // The shared StringCache builder is cleared first. The free label then becomes "+3 "
            // followed by the "n_free" format filled with the genitive day word.
            StringCache.builder.Length = 0;
            StringCache.builder.Append("+3 ");
            StringCache.builder.ConcatFormat(_loc.Get("n_free"), _loc.Get("day_genetiv"));
            _freeLabel.SetText(StringCache.builder);

            // Only a duration of exactly 1 takes the nominative form, for example "1 day". Other
            // counts such as 7 use the plural form.
            var durationString = _def.Duration != 1 ? _loc.Get("day_plural") : _loc.Get("day_nominativ");
            
            Name.text = $"{_def.Duration} {durationString} <br><size=28><color=#FCCA4AFF>PREMIUM</color></size>";
            Icon.sprite = _spritesDatabase.GetSprite(_def.Icon);

            _border.color = _rarity.GetRarity(0).Color;
            SubscriptionInfo activeSubscriptionInfo = _purchaser.GetActiveSubscriptionInfo();
            if (activeSubscriptionInfo != null && activeSubscriptionInfo.getProductId() == _def.Id)
            {
                _border.color = _rarity.GetRarity(3).Color;
            }
        }

        protected override void UpdatePrice()
        {
            if (_def == null)
            {
                return;
            }

            if (Price == null)
            {
                return;
            }
            
            // The price splits into amount and currency at spaces. For example, "2.99 EUR" becomes
            // a colored "2.99" followed by "EUR".
            string[] priceParts = _purchaser.GetPriceString(_def.Id).Split(" ".ToCharArray());
            Price.text = string.Format("<color=#74E3E8FF>{0}</color> {1}", priceParts[0], priceParts[1]);
        }

        public override void OnClickBuy()
        {
            if (!_clickable)
            {
                return;
            }

            if (Price == null)
            {
                return;
            }

            // With an active subscription, buying the same pack again does nothing, and buying a
            // different pack shows an error message instead. A purchase starts only when no
            // subscription is active.
            SubscriptionInfo activeSubscriptionInfo = _purchaser.GetActiveSubscriptionInfo();
            if (activeSubscriptionInfo != null)
            {
                if (activeSubscriptionInfo.getProductId() == _def.Id)
                {
                    return;
                }

                var messageBox = new GenericMessageBoxDef
                {
                    Description = _loc.Get("subscription_change_error"),
                    ButtonALabel = "OK"
                };
                GenericMessageBoxScreen.Show(messageBox);
                return;
            }
            
            _purchaser.BuyProductID(_def.Id);
        }
    }
}
