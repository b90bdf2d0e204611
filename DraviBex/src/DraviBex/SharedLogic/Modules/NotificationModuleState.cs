/*
 * MessagePack state holding a list of notification containers, which starts as an empty list
 * rather than null.
 */
namespace DraviBex.SharedLogic.Modules
{
    [MessagePack.MessagePackObject(false)]
    public class NotificationModuleState
    {
        [MessagePack.Key(0)] public System.Collections.Generic.List<S.NotificationContainer> ActiveNotifications = new System.Collections.Generic.List<S.NotificationContainer>();
    }
}
