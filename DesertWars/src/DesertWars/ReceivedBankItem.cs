/*
 * Fills one bank card entry from its definition. The id is looked up among the bank card
 * definitions. The name key goes to the localized text, the icon comes from the sprite database
 * and the currency icon follows the money type.
 */
using System.Linq;
using DraviBex.Localization;
using DraviBex.SharedLogic;
using DraviBex.SharedLogic.Modules;
using DraviBex.UI;
using UnityDI;
using UnityEngine;
using UnityEngine.UI;

namespace DesertWars
{
    public class ReceivedBankItem : MonoBehaviour
    {
        [Dependency]
        private Definitions _definitions;
        [Dependency]
        private SpritesDatabase _spritesDatabase;

        [SerializeField]
        private LocalizeText _name;
        [SerializeField]
        private Image _image;

        [SerializeField]
        private Image CurrencyIcon;
        [SerializeField]
        private Sprite CurrencyIngame;
        [SerializeField]
        private Sprite CurrencyReal;

        public void ShowBankItem(string id)
        {
            ContainerHolder.Container.BuildUp(this);

            // The id is expected to match a bank card definition, because the result is
            // dereferenced on the next line.
            var bankCardsDef = _definitions.BankCardsDefs.FirstOrDefault(x => x.Id == id);
            _name.Key = bankCardsDef.Name;
            // An empty icon name keeps whatever sprite the prefab already shows.
            if (!string.IsNullOrEmpty(bankCardsDef.Icon))
            {
                _image.sprite = _spritesDatabase.GetSprite(bankCardsDef.Icon);
            }
            // Only MoneyType.real selects the real-currency sprite; any other money type shows the
            // in-game one.
            CurrencyIcon.sprite = bankCardsDef.MoneyType == MoneyType.real ? CurrencyReal : CurrencyIngame;
        }
    }
}
