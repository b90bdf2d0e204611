/*
 * Adds a notification to the profile through a shared-logic command, then shows the head of the
 * queue in a message box. Confirming the box removes that notification and shows the next one, so
 * boxes appear one after another until the queue is empty.
 */
using DraviBex.Localization;
using DraviBex.SharedLogic;
using DraviBex.SharedLogic.Modules;
using DraviBex.SharedLogicClient;
using DraviBex.UI;
using UnityDI;

namespace DesertWars
{
    /// <summary>Queues notifications in the profile and shows them one at a time.</summary>
    public class DesertWarsNotificationsManager
    {
        [Dependency] private NotificationModule _notificationModule;
        [Dependency] private LocalizationData _localizationData;
        [Dependency] private Definitions _definitions;

        private bool _showing;

        public void AddNotification(NotificationType type, string contentId)
        {
            // Dependencies are injected here, on each call, before the fields below are used.
            ContainerHolder.Container.BuildUp(this);
            SharedLogicCommand.NotificationModule.AddNotification(new S.NotificationContainer { Type = type, ContentId = contentId });
            ShowNext();
        }

        private void ShowNext()
        {
            var notification = _notificationModule.GetNotification();
            // While a box is open, a new notification only waits in the queue; the open box's OK
            // handler will reach it.
            if (_showing || notification == null)
            {
                return;
            }
            _showing = true;
            GenericMessageBoxScreen.Show(new GenericMessageBoxDef
            {
                Icon = "message_box_info",
                Caption = _localizationData.Get("unlock"),
                Description = _localizationData.Get(ItemName(notification.ContentId)),
                ButtonALabel = _localizationData.Get("common_ok"),
                ButtonAAction = () =>
                {
                    // The flag is cleared before ShowNext, or the next queued item would not open.
                    _showing = false;
                    SharedLogicCommand.NotificationModule.RemoveNotification();
                    ShowNext();
                }
            });
        }

        private string ItemName(string itemId)
        {
            CarDef carDef;
            if (_definitions.CarDefDict.TryGetValue(itemId, out carDef))
            {
                return carDef.Name;
            }
            WeaponDef weaponDef;
            // An id that is neither a car nor a weapon is passed to the localization unchanged.
            return _definitions.WeaponDefDict.TryGetValue(itemId, out weaponDef) ? weaponDef.Name : itemId;
        }
    }
}
