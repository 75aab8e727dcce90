/// <summary>
/// Holds the string keys for achievement categories, one public static field per category, each
/// value being the category word in lower case. The fields are not readonly, so any code can
/// reassign them at runtime.
/// </summary>
public static class AchievementCategoriesKeys
{
    public static string ACHIEVEMENT_CATEGORY_HARVEST = "harvest"; // harvesting, gathering resources
    public static string ACHIEVEMENT_CATEGORY_CRAFT = "craft"; // crafting, creating items, exploration
    public static string ACHIEVEMENT_CATEGORY_COMBAT = "combat"; // combat
    public static string ACHIEVEMENT_CATEGORY_EXPLORATION = "exploration"; // exploration
    public static string ACHIEVEMENT_CATEGORY_QUESTS = "quests"; // quests
    public static string ACHIEVEMENT_CATEGORY_COMMERCE = "commerce"; // commerce, trading
    public static string ACHIEVEMENT_CATEGORY_PETS = "pets"; // pets
    public static string ACHIEVEMENT_CATEGORY_SOCIAL = "social";
    public static string ACHIEVEMENT_CATEGORY_GENERAL = "general";
    public static string ACHIEVEMENT_CATEGORY_OTHER = "other"; // miscellaneous
}
