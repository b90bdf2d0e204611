/*
 * Shows one chest reward as an icon and a number. Draw injects dependencies into this component,
 * picks the icon from the reward's item type and prints the amount with invariant culture, so the
 * digits do not change with the device locale.
 */
using DraviBex.Chests;
using DraviBex.Localization;
using DraviBex.SharedLogic.Modules;
using DraviBex.UI;
using System.Globalization;
using UnityDI;
using UnityEngine;
using UnityEngine.UI;


namespace DesertWars
{
    public class QuestRewardDrawer : ChestsRewardDrawer
    {
        [Dependency]
        protected LocalizationData _localizationData;
        [Dependency]
        protected SpritesDatabase _spritesDatabase;
        [SerializeField]
        protected Sprite _softIcon;
        [SerializeField]
        protected Sprite _hardIcon;
        [SerializeField]
        protected Sprite _tokenIcon;
        [SerializeField]
        protected Image _icon;
        [SerializeField]
        protected Text _amount;

        public override void Draw(ChestsRewardDef chestsRewardDef)
        {
            // Injection runs on every Draw rather than once, so dependencies are filled even when
            // Draw is the first call made on the component.
            ContainerHolder.Container.BuildUp(this);
            // Only the three listed type strings are handled; any other type leaves the icon and
            // amount text as they were, for example from the prefab or an earlier Draw.
            switch (chestsRewardDef.ItemType)
            {
                case "ingame":
                    _icon.sprite = _softIcon;
                    _amount.text = chestsRewardDef.Amount.ToString(CultureInfo.InvariantCulture);
                    break;
                case "real":
                    _icon.sprite = _hardIcon;
                    _amount.text = chestsRewardDef.Amount.ToString(CultureInfo.InvariantCulture);
                    break;
                case "tokens":
                    _icon.sprite = _tokenIcon;
                    _amount.text = chestsRewardDef.Amount.ToString(CultureInfo.InvariantCulture);
                    break;
            }
        }
    }
}
