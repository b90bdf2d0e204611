using System;
using DraviBex.Localization;
using DraviBex.UI;
using UnityDI;

namespace DesertWars
{
    /// <summary>
    /// Leaving a battle: the confirm dialog of the back button, which reports the exit, and the plain
    /// return to the menu after a finished match.
    /// </summary>
    public static class BackButtonHandler
    {
        public static event Action OnExitToMenu = () => { };
        public static event Action OnExitGame = () => { };

        public static void ExitToMainMenuNow()
        {
            ContainerHolder.Container.Resolve<MenuInitializer>().GotoMainMenu();
        }

        public static void ExitToMenuDialog()
        {
            var localization = ContainerHolder.Container.Resolve<LocalizationData>();
            GenericMessageBoxScreen.Show(new GenericMessageBoxDef
            {
                Icon = "message_box_important",
                Caption = localization.Get("Exit"),
                Description = localization.Get("ExitFromGameConfirm"),
                ButtonALabel = localization.Get("Yes"),
                ButtonAAction = () =>
                {
                    OnExitToMenu();
                    ExitToMainMenuNow();
                },
                ButtonBLabel = localization.Get("common_cancel"),
                ButtonBAction = () => { }
            });
        }
    }
}
