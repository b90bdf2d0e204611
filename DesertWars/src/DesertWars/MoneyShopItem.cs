/*
 * Shows one pack of hard currency in the bank and starts its store purchase. The store items come
 * from PremiumShopItemBase, including _purchaser, _spritesDatabase, the text fields and
 * _clickable. Setting Def refreshes the title and icon first and then the store price.
 */
using DraviBex.SharedLogic.Modules;
using DraviBex.UI;
using UnityEngine;
using TMPro;

namespace DesertWars
{
    public class MoneyShopItem : PremiumShopItemBase
    {
        private BankCardsDef _def;
        
        public BankCardsDef Def
        {
            set
            {
                _def = value;
                UpdateView();
                UpdatePrice();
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
            
            // The store price string is split on spaces into amount and currency; priceParts[1]
            // throws IndexOutOfRangeException if the string has no space.
            string[] priceParts = _purchaser.GetPriceString(_def.Id).Split(new char[]
            {
                ' '
            });
            // For example, "4.99 USD" becomes a colored "4.99" followed by "USD".
            Price.text = string.Format("<color=#74E3E8FF>{0}</color> {1}", priceParts[0], priceParts[1]);
        }

        protected override void UpdateView()
        {
            if (_def == null)
            {
                return;
            }

            // The StringBuilder is shared through StringCache, so it is cleared before it is
            // reused. The title is the currency sprite followed by the amount, for example
            // "<sprite name=money_hard> 500".
            StringCache.builder.Length = 0;
            StringCache.builder.ConcatFormat("<sprite name=money_hard> {0}", _def.Amount);
            Name.SetText(StringCache.builder);
            // Sprite names are looked up in lower case, so an Icon of "Bank_Big" resolves to
            // "bank_big".
            Icon.sprite = _spritesDatabase.GetSprite(_def.Icon.ToLower());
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
            
            // The purchase goes to the store through the purchaser by the def's product id. No
            // currency is credited here.
            _purchaser.BuyProductID(_def.Id);
        }


    }
}
