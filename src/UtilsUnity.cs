using System;
using System.Globalization;
using UnityEngine;

/// <summary>
/// Helpers on Unity's types, called as static methods or as extensions.
/// </summary>
public static class UtilsUnity
{
    public static void DeleteAllChildren(this GameObject go)
    {
        for (int i = go.transform.childCount - 1; i >= 0; i--)
        {
            UnityEngine.Object.Destroy(go.transform.GetChild(i).gameObject);
        }
    }

    /// <summary>"#RRGGBB", as HexToColor reads it back.</summary>
    public static string ToHex(Color c)
    {
        return "#" + ToByte(c.r).ToString("X2") + ToByte(c.g).ToString("X2") + ToByte(c.b).ToString("X2");
    }

    /// <summary>A colour from an int 0..999999, read as its decimal digits in pairs (red, green, blue).</summary>
    public static Color ToColor(int value)
    {
        value = Mathf.Abs(value) % 1000000;
        return new Color(value / 10000 / 99f, value / 100 % 100 / 99f, value % 100 / 99f, 1f);
    }

    public static Color HexToColor(string hex)
    {
        hex = hex.Trim().TrimStart('#');
        float r = int.Parse(hex.Substring(0, 2), NumberStyles.HexNumber) / 255f;
        float g = int.Parse(hex.Substring(2, 2), NumberStyles.HexNumber) / 255f;
        float b = int.Parse(hex.Substring(4, 2), NumberStyles.HexNumber) / 255f;
        float a = hex.Length >= 8 ? int.Parse(hex.Substring(6, 2), NumberStyles.HexNumber) / 255f : 1f;
        return new Color(r, g, b, a);
    }

    public static string colorToHtmlCode(this Color c)
    {
        return ToHex(c);
    }

    /// <summary>The same point on every client for the same seed: within a rectangle of half-sizes a, b around center.</summary>
    public static Vector2 GeneratePositionRandomFrom(Vector2 center, float a, float b, int seed)
    {
        System.Random random = new System.Random(seed);
        return new Vector2(center.x + (float)(random.NextDouble() * 2 - 1) * a, center.y + (float)(random.NextDouble() * 2 - 1) * b);
    }

    public static Vector2 PositionBetween(Vector2 v, float minX, float maxX, float minY, float maxY)
    {
        return new Vector2(Mathf.Clamp(v.x, minX, maxX), Mathf.Clamp(v.y, minY, maxY));
    }

    /// <summary>Unix seconds rounded down to a multiple of roundSeconds.</summary>
    public static int GetLastTimestampRoundedFromDateTime(this DateTime dateTime, int roundSeconds)
    {
        int timestamp = (int)new DateTimeOffset(DateTime.SpecifyKind(dateTime, DateTimeKind.Utc)).ToUnixTimeSeconds();
        return timestamp - timestamp % roundSeconds;
    }

    public static Vector2 xy(this Vector3 v)
    {
        return new Vector2(v.x, v.y);
    }

    private static int ToByte(float f)
    {
        return Mathf.Clamp(Mathf.RoundToInt(f * 255f), 0, 255);
    }
}
