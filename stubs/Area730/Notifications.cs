// Stand-in for Area730's Android Notifications plug-in, not its code: written from the game's calls.
// The device's local notifications: scheduled ones are kept in a list for a test to see.
using System;
using System.Collections.Generic;

namespace Area730.Notifications
{
    public static class AndroidNotifications
    {
        /// <summary>Notifications scheduled and not cancelled, in order; one per id, as on the device.</summary>
        public static readonly List<Notification> scheduled = new List<Notification>();

        /// <summary>Builders made in the Unity editor, by name: there are none here.</summary>
        public static NotificationBuilder GetNotificationBuilderByName(string name) { return null; }
        public static void scheduleNotification(Notification notification)
        {
            scheduled.RemoveAll(n => n.id == notification.id);
            scheduled.Add(notification);
        }
        public static void cancelAll() { scheduled.Clear(); }
        /// <summary>Clears shown notifications from the tray: none are shown here.</summary>
        public static void clearAll() { }
    }

    public class Notification
    {
        public int id;
        public string title, body, ticker, smallIcon, largeIcon, sound, group, color;
        public TimeSpan delay, interval;
        public bool alertOnlyOnce, autoCancel, repeating;
        public long[] vibratePattern;
        public int defaults;
        internal Notification Copy() { return (Notification)MemberwiseClone(); }
        public override string ToString() { return title + ": " + body + " (in " + delay + ")"; }
    }

    public class NotificationBuilder
    {
        readonly Notification n = new Notification();

        public NotificationBuilder(int id, string title, string body) { n.id = id; n.title = title; n.body = body; }
        public NotificationBuilder setVibrate(long[] pattern) { n.vibratePattern = pattern; return this; }
        public NotificationBuilder setAlertOnlyOnce(bool value) { n.alertOnlyOnce = value; return this; }
        public NotificationBuilder setDelay(TimeSpan delay) { n.delay = delay; return this; }
        public NotificationBuilder setSmallIcon(string icon) { n.smallIcon = icon; return this; }
        public NotificationBuilder setLargeIcon(string icon) { n.largeIcon = icon; return this; }
        public NotificationBuilder setAutoCancel(bool value) { n.autoCancel = value; return this; }
        public NotificationBuilder setGroup(string group) { n.group = group; return this; }
        public NotificationBuilder setColor(string color) { n.color = color; return this; }
        public NotificationBuilder setTicker(string ticker) { n.ticker = ticker; return this; }
        public NotificationBuilder setDefaults(int defaults) { n.defaults = defaults; return this; }
        public NotificationBuilder setRepeating(bool value) { n.repeating = value; return this; }
        public NotificationBuilder setInterval(TimeSpan interval) { n.interval = interval; return this; }
        public NotificationBuilder setSound(string sound) { n.sound = sound; return this; }
        public Notification build() { return n.Copy(); }
    }
}
