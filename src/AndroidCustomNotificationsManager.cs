using UnityEngine;
using System;

public class AndroidCustomNotificationsManager : MonoBehaviour
{
    private static AndroidCustomNotificationsManager _Instance;

    /// <summary>
    /// Channel identifiers passed as the first argument of SetNotification.
    /// </summary>
    public const string ANDROID_NOTIF_CHANNEL_GENERAL_INFO = "channel_general_info";
    public const string ANDROID_NOTIF_CHANNEL_ACTION_REMINDER = "channel_action_reminder";
    public const string ANDROID_NOTIF_CHANNEL_WEEKLY_BOX_REMINDER = "channel_weekly_box_reminder";
    public const string ANDROID_NOTIF_CHANNEL_PARTY_REMINDER = "channel_party_reminder";

    // Start is called before the first frame update
    void Start()
    {
        // The instance is only assigned in Start, so GetInstance returns null until this object
        // has started.
        _Instance = this;
        SetupAllNotifications(); // once, as the game starts
    }

    private static AndroidCustomNotificationsManager GetInstance()
    {
        return _Instance;
    }

    /// <summary>
    /// If we add a new notification type please make sure to update the notification settings panel text
    /// </summary>
    public void SetupAllNotifications()
    {
        DateTime todayDate  = DateTime.Today;
        // Next Sunday (today counts if it is Sunday) at 11:44, run through
        // convertFromFRTZToLocalTZ, then pushed a week later if that moment has already passed.
        DateTime nextSunday = CommonUtility.GetNextWeekdayIncludingToday(todayDate, DayOfWeek.Sunday);

        CommonUtility.add7DaysIfLocalDateTimeIsPast(
            CommonUtility.convertFromFRTZToLocalTZ(
            CommonUtility.SetTimeInDateTime(
                nextSunday,
                11,
                44,
                0,
                0
            )));
    }

    // For developers to test a notification worked and was received
    public static void TriggerTestNotification()
    {
        // Fires ten seconds from now on the party reminder channel, passing null for the repeat
        // interval.
        AndroidCustomNotificationsManager.GetInstance().SetNotification(AndroidCustomNotificationsManager.ANDROID_NOTIF_CHANNEL_PARTY_REMINDER, "Test Notification", "Text Description Notification", System.DateTime.Now.AddSeconds(10), null);
    }

    public int SetNotification(string ANDROID_NOTIF_CHANNEL_TYPE, string Title, string Text, DateTime FireTime, int? daysRepeatInterval = 7)
    {
        // Always returns 0 regardless of its arguments.
        return 0;
    }


}
