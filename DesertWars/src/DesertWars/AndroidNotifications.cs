using UnityEngine;

namespace DesertWars
{
    /// <summary>Push notifications: a notification is only written as a log line.</summary>
    public class AndroidNotifications
    {
        public bool NotificationsEnabled { get; set; } = true;

        public void SendNotification(string title, string text, int delay)
        {
            Debug.Log(NotificationsEnabled
                ? "Notification (in " + delay + "): " + title + " - " + text
                : "Notifications are off, not sent: " + title);
        }
    }
}
