// Stand-in for UTNotifications: keeps the scheduled local notifications in a public list, shows none.
using System;
using System.Collections.Generic;

namespace UTNotifications
{
    public class LocalNotification
    {
        public int id;
        public string title;
        public string text;
        public int triggerInSeconds;
        public int repeatIntervalSeconds;
        public DateTime scheduledAt;
    }

    public class ReceivedNotification
    {
        public int id;
    }

    public class Manager
    {
        private static Manager _instance;

        public static Manager Instance
        {
            get { return _instance ??= new Manager(); }
        }

        // Not UTNotifications API: the notifications waiting to fire, one per id.
        public readonly List<LocalNotification> ScheduledNotifications = new List<LocalNotification>();

        public bool Initialized { get; private set; }

        public event Action<ReceivedNotification> OnNotificationClicked;

        public bool Initialize(bool willHandleReceivedNotifications, int startId = 0, bool incrementalId = false)
        {
            // The arguments are ignored here and initialisation always succeeds, so startId and
            // incrementalId have no effect.
            Initialized = true;
            return true;
        }

        public void ScheduleNotification(int triggerInSeconds, string title, string text, int id)
        {
            Schedule(triggerInSeconds, 0, title, text, id);
        }

        public void ScheduleNotificationRepeating(int firstTriggerInSeconds, int intervalSeconds, string title, string text, int id)
        {
            Schedule(firstTriggerInSeconds, intervalSeconds, title, text, id);
        }

        public void CancelAllNotifications()
        {
            ScheduledNotifications.Clear();
        }

        // A notification with the id of one already scheduled replaces it.
        private void Schedule(int triggerInSeconds, int intervalSeconds, string title, string text, int id)
        {
            ScheduledNotifications.RemoveAll(n => n.id == id);
            ScheduledNotifications.Add(new LocalNotification
            {
                id = id,
                title = title,
                text = text,
                triggerInSeconds = triggerInSeconds,
                repeatIntervalSeconds = intervalSeconds,
                scheduledAt = DateTime.Now
            });
        }
    }
}
