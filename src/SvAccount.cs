using System;

/// <summary>
/// Account helpers shared with the server.
/// </summary>
public static class SvAccount
{
    public static string GenerateUuid()
    {
        return Guid.NewGuid().ToString();
    }
}
