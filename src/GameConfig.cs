/// <summary>
/// Two public static int settings, both 10; not readonly, so assignable at runtime.
/// </summary>
public class GameConfig
{
    public static int MAX_PLAYERS_ONLINE_FOR_GLOBAL_CRAFTING_MESSAGE_SUCCESS = 10;
    public static int MAX_PLAYERS_ONLINE_FOR_FAR_AWAY_CANAL_MESSAGE = 10;
}
