/*
 * Writes messages to the Unity console prefixed with their level, and turns any object into
 * indented JSON text through Newtonsoft.Json.
 */
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// Debug log helpers.
/// </summary>
public static class Log
{
    public static void show(string message, EnumLogLevel level)
    {
        Debug.Log("[" + level + "] " + message);
    }

    public static string print_r(object o)
    {
        return JsonConvert.SerializeObject(o, Formatting.Indented);
    }
}
