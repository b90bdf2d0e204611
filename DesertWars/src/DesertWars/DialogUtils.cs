/*
 * Builds the message boxes shown when weapon tokens, credits or crystals run short, and opens the
 * upgrade conflict dialog. Each public method injects its dependencies itself before use. It then
 * shows a box whose buttons either do nothing or open the premium shop at the matching page.
 */
using System;
using DraviBex.Localization;
using DraviBex.SharedLogic.Modules;
using DraviBex.SharedLogicClient;
using DraviBex.UI;
using UnityDI;

namespace DesertWars
{
    /// <summary>Message boxes shared by the garage and upgrade screens.</summary>
    public class DialogUtils
    {
        [Dependency] private Gui _gui;
        [Dependency] private LocalizationData _localizationData;

        public void WhereToGetWeaponTokensHint()
        {
            ContainerHolder.Container.BuildUp(this);
            GenericMessageBoxScreen.Show(new GenericMessageBoxDef
            {
                Icon = "message_box_info",
                Caption = _localizationData.Get("NotEnoughCards"),
                Description = _localizationData.Get("weapon_tokens_hint"),
                ButtonALabel = _localizationData.Get("common_ok"),
                ButtonAAction = () => { },
                ButtonBLabel = _localizationData.Get("open"),
                ButtonBAction = () => _gui.Show<PremiumShopScreen>(GuiScreenType.Dialog, false).ShowChestsScreen()
            });
        }

        /// <summary>Offers the crystals that cover a shortage of credits; onConverted runs after a conversion.</summary>
        public void ConvertHardToSoft(int shortage, Action onConverted)
        {
            ContainerHolder.Container.BuildUp(this);
            // Rounds up, so the crystals always cover the shortage: with a Hard2Soft of 100, a
            // shortfall of 250 gives (250 + 99) / 100 = 3 crystals, which buy 300 credits.
            int crystals = (shortage + MoneyModule.Hard2Soft - 1) / MoneyModule.Hard2Soft;
            // The text states both the crystals spent and the credits they buy, and the credits
            // can exceed the shortage.
            GenericMessageBoxScreen.Show(new GenericMessageBoxDef
            {
                Icon = "message_box_assert",
                Caption = _localizationData.Get("attention"),
                Description = string.Format(_localizationData.Get("convert_hard_to_soft"), crystals, crystals * MoneyModule.Hard2Soft),
                ButtonALabel = _localizationData.Get("common_cancel"),
                ButtonAAction = () => { },
                ButtonBLabel = _localizationData.Get("common_ok"),
                ButtonBAction = () =>
                {
                    // onConverted runs only when the command reports success; after a failed
                    // conversion nothing further is called.
                    if (SharedLogicCommand.MoneyModule.ConvertHardToSoft(crystals))
                    {
                        onConverted();
                    }
                }
            });
        }

        public void GoToPremiumShop()
        {
            ContainerHolder.Container.BuildUp(this);
            // The NotEnoughMoney text takes the localized currency name as its format argument.
            GenericMessageBoxScreen.Show(new GenericMessageBoxDef
            {
                Icon = "message_box_assert",
                Description = string.Format(_localizationData.Get("NotEnoughMoney"), _localizationData.Get("bank_real_genetiv")),
                ButtonALabel = _localizationData.Get("common_cancel"),
                ButtonAAction = () => { },
                ButtonBLabel = _localizationData.Get("GoToBank"),
                ButtonBAction = () => _gui.Show<PremiumShopScreen>(GuiScreenType.Dialog, false).ShowCrystalsScreen()
            });
        }

        public void ShowUpgradeConflict(UpgradeInfo requested)
        {
            ContainerHolder.Container.BuildUp(this);
            // Opens as a dialog and hands the requested upgrade to the screen to show.
            _gui.Show<UpgradeConflictScreen>(GuiScreenType.Dialog).ShowUpgrade(requested);
        }
    }
}
