/*
 * Schedules local Android notifications from game timers: slot timers on each unlocked zone's
 * first boat, the reset at noon and midnight, bottle slots and boat upgrades. Update accumulates a
 * time delta and runs CheckAvoidNotif about once per second. That check clears the scheduled flag
 * when any of these events is under 10 seconds away. While the flag is clear and notifications are
 * enabled in Options, ClearAll, CancelAll and SetNotifications run to rebuild the schedule. Ids
 * separate the groups: 5 for the reset, 10 upward for slots, 50 upward for bottles and 80 plus the
 * zone index for upgrades.
 */
using UnityEngine;
using Area730.Notifications;
using System;

public static class NotificationsManager
{

    /// <summary>
    /// Accumulates deltas and is reset to 0 after each check.
    /// </summary>
    private static float timer = 0;
    /// <summary>
    /// Starts false, so the first Update with notifications enabled schedules everything.
    /// </summary>
    private static bool scheduled = false;

    public static void Update(float deltaTime)
    {
        timer += deltaTime;
        if(timer > 1)
        {
            CheckAvoidNotif();
            timer = 0;
        }
        // While scheduled stays true nothing is rebuilt; only CheckAvoidNotif clearing it leads to
        // a new pass.
        if (!scheduled && Options.notificationsEnabled.content)
        {
            ClearAll();
            CancelAll();
            SetNotifications();
        }
    }

    public static void SetNotifications()
    {
        SetNewNPCPricesNotifications();
        SetNewResetNotifications();
        SetBottlesNotifications();
        SetConstructionNotification();

        scheduled = true;
    }

    /// <summary>
    /// When an event is within 10 seconds it clears scheduled and returns, so the next Update
    /// rebuilds the schedule from fresh timers. Every slot loop starts at index 1, skipping slot 0.
    /// </summary>
    public static void CheckAvoidNotif()
    {
        for (int j = 0; j < GeneralStats.GetZonesUnlocked(); j++)
        {
            BoatMeta bC = GeneralStats.zoneMetas[j].boats[0];
            for (int i = 1; i < bC.slots.Length; i++)
            {
                if (bC.slots[i].timerStartPref.content > 0)
                {
                    // Remaining seconds are start + duration - now; a start of 1000, duration of
                    // 300 and now of 1295 give 5, which triggers a reschedule.
                    int timeLeft = (int)(bC.slots[i].timerStartPref.content + bC.slots[i].timerLeftPref.content - GeneralStats.NowSeconds());
                    if (timeLeft > 0 && timeLeft < 10)
                    {
                        scheduled = false;
                        return;
                    }
                }
            }
        }

        TimeSpan timeToChange;
        // Time to the next noon or midnight; at 10:30:15 this is TimeSpan(1, 29, 45), which ends
        // exactly at 12:00:00.
        if (DateTime.Now.Hour < 12)
        {
            timeToChange = new TimeSpan(11 - DateTime.Now.Hour, 59 - DateTime.Now.Minute, 60 - DateTime.Now.Second);
        }
        else
        {
            timeToChange = new TimeSpan(23 - DateTime.Now.Hour, 59 - DateTime.Now.Minute, 60 - DateTime.Now.Second);
        }
        if (timeToChange.TotalSeconds > 0 && timeToChange.TotalSeconds < 10)
        {
            scheduled = false;
            return;
        }

        for (int j = 0; j < GeneralStats.GetZonesUnlocked(); j++)
        {
            BoatMeta bC = GeneralStats.zoneMetas[j].boats[0];
            for (int i = 1; i < bC.slots.Length; i++)
            {
                if (bC.slots[i].timerStartPref.content > 0)
                {
                    int timeLeft = (int)(bC.slots[i].timerStartPref.content + bC.slots[i].timerLeftPref.content - GeneralStats.NowSeconds());
                    if (timeLeft > 0 && timeLeft < 10)
                    {
                        scheduled = false;
                        return;
                    }
                }
            }
        }

        for (int j = 0; j < GeneralStats.GetZonesUnlocked(); j++)
        {
            BoatMeta bC = GeneralStats.zoneMetas[j].boats[0];

            // -1 when no upgrade has started, so it never falls inside the window.
            int timeLeftConstruction = bC.upgradeStart.content > 0 ? (int)(bC.upgradeStart.content + bC.UpgradeTime() - GeneralStats.NowSeconds()) : -1;
            if (timeLeftConstruction > 0 && timeLeftConstruction < 10)
            {
                scheduled = false;
                return;
            }
        }
    }

    public static void SetNewResetNotifications()
    {
        TimeSpan timeToChange;
        if (DateTime.Now.Hour < 12)
        {
            timeToChange = new TimeSpan(11 - DateTime.Now.Hour, 59 - DateTime.Now.Minute, 60 - DateTime.Now.Second);
        }else
        {
            timeToChange = new TimeSpan(23 - DateTime.Now.Hour, 59 - DateTime.Now.Minute, 60 - DateTime.Now.Second);
        }
        // Scheduled only when more than 10 seconds away, the complement of the window checked in
        // CheckAvoidNotif.
        if(timeToChange.TotalSeconds > 10)
        {
            BuildCustomNotification(5, Localization.GetText("notifications", 0), Localization.GetText("notifications", 1), timeToChange);
        }
    }

    /// <summary>
    /// Schedules slot notifications with ids from 10. Each further timer must be more than 5 hours
    /// times the number already scheduled, and more than 10 seconds away. Slots are taken in visit
    /// order, not sorted: remaining times of 2 h, 3 h and 7 h schedule 2 h, skip 3 h (not above 5
    /// h) and schedule 7 h.
    /// </summary>
    public static void SetNewNPCPricesNotifications()
    {
        int currId = 10;
        int count = 0;
        for (int j = 0; j < GeneralStats.GetZonesUnlocked(); j++)
        {
            BoatMeta bC = GeneralStats.zoneMetas[j].boats[0];
            for (int i = 1; i < bC.slots.Length; i++)
            {
                if (bC.slots[i].timerStartPref.content > 0)
                {
                    int timeLeft = (int)(bC.slots[i].timerStartPref.content + bC.slots[i].timerLeftPref.content - GeneralStats.NowSeconds());
                    if (timeLeft > 0 && (timeLeft / 60f / 60f) > (5 * count))
                    {
                        if(timeLeft > 10)
                        {
                            SetNewNPCPriceNotification(currId, new TimeSpan(0, 0, (int)(bC.slots[i].timerStartPref.content + bC.slots[i].timerLeftPref.content - GeneralStats.NowSeconds())));
                            count++;

                            currId++;
                        }
                    }
                }
            }
        }
    }

    public static void SetConstructionNotification()
    {
        for (int j = 0; j < GeneralStats.GetZonesUnlocked(); j++)
        {
            BoatMeta bC = GeneralStats.zoneMetas[j].boats[0];

            int timeLeftConstruction = bC.upgradeStart.content > 0 ? (int)(bC.upgradeStart.content + bC.UpgradeTime() - GeneralStats.NowSeconds()) : -1;
            // At most one upgrade notification per zone, with id 80 + j.
            if (timeLeftConstruction > 10)
            {
                BuildCustomNotification(80 + j, Localization.GetText("notifications", 6), Localization.GetText("notifications", 7), new TimeSpan(0, 0, timeLeftConstruction));
            }
        }
    }

    /// <summary>
    /// Uses the same 5-hour spacing over three bottle slots with ids from 50; nothing is scheduled
    /// if BottleSlots.instance is null.
    /// </summary>
    public static void SetBottlesNotifications()
    {
        int currId = 50;
        int count = 0;
        if (BottleSlots.instance != null)
        {
            for (int i = 0; i < 3; i++)
            {
                long timeLeft = BottleSlots.instance.TimeLeftSlot(i);
                if (timeLeft > 0 && ((timeLeft / 60f / 60f) > (5 * count)))
                {
                    if(timeLeft > 10)
                    {
                        SetNewBotleNotification(currId, new TimeSpan(0, 0, (int)timeLeft));
                        count++;

                        currId++;
                    }
                }
            }
        }
    }

    public static void SetNewBotleNotification(int idBase, TimeSpan delay)
    {
        BuildCustomNotification(idBase, Localization.GetText("notifications", 4), Localization.GetText("notifications", 5), delay);
    }

    public static void SetNewNPCPriceNotification(int idBase, TimeSpan delay)
    {
        BuildCustomNotification(idBase, Localization.GetText("notifications", 2), Localization.GetText("notifications", 3), delay);
    }

    /// <summary>
    /// Shared builder for all game notifications. It chains the settings (empty vibration pattern,
    /// alert once, delay, icons, auto-cancel, group, color) and passes the built notification to
    /// the plugin's scheduler.
    /// </summary>
    public static void BuildCustomNotification(int _id, string _title, string _body, TimeSpan _delay)
    {
        bool autoCancel = true;
        NotificationBuilder nB = new NotificationBuilder(_id,_title, _body);
        nB.setVibrate(new long[] { }).setAlertOnlyOnce(true).setDelay(_delay).setSmallIcon("ic_stat").setLargeIcon("ic_launcher").setAutoCancel(autoCancel).setGroup("com.fendalor.sailorcats.DEFAULT").setColor("#B30000");
        AndroidNotifications.scheduleNotification(nB.build());
    }

    /// <summary>
    /// Builds a fixed sample notification with id 1, delivered after 3 seconds; the other samples
    /// below also use id 1.
    /// </summary>
    public static void CustomizedNotification()
    {
        int notificationId = 1;
        string notificationTitle = "New notification";
        string notificationBody = "You have some unfinished business!";
        TimeSpan notificationDelay = new TimeSpan(0, 0, 3);
        bool autoCancel = true;

        // create a notification builder
        NotificationBuilder nb = new NotificationBuilder(notificationId,
        notificationTitle, notificationBody);
        // use its builder-style setters to customize the notification
        nb.setVibrate(new long[] { }).setTicker("New notification from your app!").setDefaults(-1).setAlertOnlyOnce(true).setDelay(notificationDelay).setAutoCancel(autoCancel).setGroup("Group 1").setColor("#B30000");
        // schedule the notification to be delivered
        AndroidNotifications.scheduleNotification(nb.build());

    }

    public static void RepetitiveNotification()
    {
        // send a repeating notification every 10 minutes to start in 5 minutes from now
        int notificationId = 1;
        string notificationTitle = "New repeating notification";
        string notificationBody = "You have some unfinished business!";
        TimeSpan notificationDelay = new TimeSpan(0, 5, 0);
        TimeSpan notificationInterval = new TimeSpan(0, 10, 0);
        // create a notification builder
        NotificationBuilder nb = new NotificationBuilder(notificationId, notificationTitle, notificationBody);
        // use its builder-style setters to customize the notification
        nb.setVibrate(new long[] { })
        .setDelay(notificationDelay)
        .setRepeating(true)
        .setInterval(notificationInterval);
        // schedule the notification to be delivered
        AndroidNotifications.scheduleNotification(nb.build());
    }

    public static void CustomIconsAndSound()
    {
        // send the notification with custom icons and sound
        int notificationId = 1;
        string notificationTitle = "Custom icon and sound";
        string notificationBody = "You have some unfinished business!";
        TimeSpan notificationDelay = new TimeSpan(0, 5, 0);
        // create a notification builder
        NotificationBuilder nb = new NotificationBuilder(notificationId,
        notificationTitle, notificationBody);
        // use its builder-style setters to customize the notification
        nb.setVibrate(new long[] { })
        .setDelay(notificationDelay)
        .setSmallIcon("mySmallIcon") // the icon file (SmallIcon.png) goes in the Plugins/Android/res/drawable folder
       .setLargeIcon("myLargeIcon") // the icon file (LargeIcon.png) goes in the Plugins/Android/res/drawable folder
        .setSound("mySound"); // the sound file (sound.mp3) goes in the Plugins/Android/res/raw folder
        // schedule the notification to be delivered
        AndroidNotifications.scheduleNotification(nb.build());
    }

    /// <summary>
    /// Looks up a builder by name; when none is found an error is logged and nothing is scheduled.
    /// </summary>
    public static void ScheduleCreatedInEditor(string notificationName)
    {
        // get the notification builder object by notification name
        NotificationBuilder nb = AndroidNotifications.GetNotificationBuilderByName(notificationName);
        Debug.Log("#### BUILDER CREATED");
        if (nb != null)
        {
            // build it
            Notification notification = nb.build();
            // schedule the notification
            AndroidNotifications.scheduleNotification(notification);
            Debug.Log("#### NOTIFICATION SCHEDULED ");
        }
        else
        {
            Debug.LogError("Notification with name " + notificationName + " wasn't found");
        }
    }

    public static void CancelAll()
    {
        AndroidNotifications.cancelAll();
    }

    public static void ClearAll()
    {
        AndroidNotifications.clearAll();
    }
}
