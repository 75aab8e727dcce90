using System;

/// <summary>
/// The server's clock, in UTC as the server sends its dates.
/// </summary>
public static class TimeServer
{
    public static DateTime GetTimeServerNow()
    {
        return DateTime.UtcNow;
    }
}
