/*
 * Keeps a queue of notifications ordered by type and serves them one at a time: AddNotification
 * inserts and re-sorts, GetNotification reads the head, and RemoveNotification drops it. Callers
 * read with GetNotification and then send RemoveNotification to move on.
 */
using System.Linq;
using System.Collections.Generic;
using DraviBex.SharedLogicBase;
using MessagePack;

namespace S
{
    /// <summary>
    /// What a notification shows: its type, which sets queue order, plus a content id and amount.
    /// </summary>
    [MessagePackObject(false)]
    public class NotificationContainer
    {
        [Key(0)]
        public DraviBex.SharedLogic.Modules.NotificationType Type;

        [Key(1)]
        public string ContentId;

        [Key(2)]
        public int ContentAmount;
    }
}

namespace DraviBex.SharedLogic.Modules
{
    public class NotificationModule : SharedLogicModule<NotificationModuleState>
    {
        //================== Commands ========================\\

        [SharedCommand]
        internal void AddNotification(S.NotificationContainer notification)
        {
            State.ActiveNotifications.Add(notification);
            // OrderBy is stable, so notifications of equal type stay in the order they were added
            // and the lowest type value comes first.
            State.ActiveNotifications = State.ActiveNotifications.OrderBy(x => (int)x.Type).ToList();
        }

        public S.NotificationContainer GetNotification()
        {
            if (State.ActiveNotifications.Count > 0)
            {
                var notification = State.ActiveNotifications[0];
                // The head goes through CloneMessagePackObject before it is returned; an empty
                // queue gives null.
                return CloneMessagePackObject(notification);
            }

            return null;
        }

        [SharedCommand]
        internal void RemoveNotification()
        {
            // Removing from an empty queue is a no-op.
            if (State.ActiveNotifications.Count == 0) return;

            var notification = State.ActiveNotifications[0];
            State.ActiveNotifications.Remove(notification);
        }
    }
}

namespace S
{
    [MessagePackObject(false)]
    public class NotificationModule_AddNotification
    {
        [Key(1)]
        public NotificationContainer notification { get; set; }
    }
}

namespace S
{
    [MessagePackObject(false)]
    public class NotificationModule_RemoveNotification
    {
    }
}
