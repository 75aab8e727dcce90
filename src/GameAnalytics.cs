using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Game analytics: each event is recorded to the log with its key/value pairs. No analytics service is joined.
/// </summary>
public static class GameAnalytics
{
    public static void Record(string eventName, params object[] keyValues)
    {
        Debug.Log("[analytics] " + eventName + (keyValues.Length > 0 ? " " + string.Join(" ", keyValues) : ""));
    }

    /// <summary>Records the event only the first time for this device, remembered under onceKey in PlayerPrefs.</summary>
    public static void RecordOnce(string onceKey, string eventName, params object[] keyValues)
    {
        if (PlayerPrefs.GetInt(onceKey, 0) == 1)
        {
            return;
        }
        PlayerPrefs.SetInt(onceKey, 1);
        Record(eventName, keyValues);
    }
}

/// <summary>
/// What the next login's analytics event carries.
/// </summary>
public static class AnalyticsTracker
{
    public static string PendingLoginMethod;
}
