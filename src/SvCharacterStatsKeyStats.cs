/*
 * Maps string stat keys to English and French achievement texts. Public static readonly fields
 * hold the key strings, grouped by theme. A private dictionary, built once when the class is first
 * used, pairs each key with a nested two-language record. GetAchievementDisplayString looks a key
 * up and picks one language. Keys ending in an underscore are separate entries of their own, and
 * only one of them has text in the dictionary.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Static class with no instances; its only state is the key fields and the lookup table, neither
/// reassigned after type initialization.
/// </summary>
public static class SvCharacterStatsKeyStats
{
    // Pet related stats
    public static readonly string PETS_FEEDED = "pets_fed";
    /// <summary>
    /// Same text as PETS_FEEDED plus a trailing underscore; unlike the other _SUFFIX keys it has
    /// its own dictionary entry, whose two texts match those of PETS_FEEDED.
    /// </summary>
    public static readonly string PETS_FEEDED_SUFFIX = "pets_fed_";

    // Chest related stats
    public static readonly string CHESTS_OPENED = "chests_opened";

    // Item usage stats
    public static readonly string INVENTORY_ITEMS_MANUALLY_USED = "inventory_items_manually_used";
    /// <summary>
    /// This key and the other underscore-ended keys below have no dictionary entry, so
    /// GetAchievementDisplayString returns null for them.
    /// </summary>
    public static readonly string INVENTORY_ITEMS_MANUALLY_USED_SUFFIX = "inventory_items_manually_used_";
    /// <summary>
    /// Paired with a _SUFFIX key on the next line; the plain key has display text and the suffixed
    /// one does not.
    /// </summary>
    public static readonly string INVENTORY_ITEMS_MANUALLY_REMOVED = "inventory_items_manually_removed";
    /// <summary>
    /// Lookups match the whole key, so a string built by appending anything to this prefix also
    /// finds no entry and yields null.
    /// </summary>
    public static readonly string INVENTORY_ITEMS_MANUALLY_REMOVED_SUFFIX = "inventory_items_manually_removed_";

    // Decoration related stats
    public static readonly string STICKY_DECORATIONS_PLACED = "sticky_decorations_placed";
    /// <summary>
    /// Suffix variant with no text: GetAchievementDisplayString(STICKY_DECORATIONS_PLACED_SUFFIX)
    /// returns null.
    /// </summary>
    public static readonly string STICKY_DECORATIONS_PLACED_SUFFIX = "sticky_decorations_placed_";

    // Plant related stats
    public static readonly string SEEDS_PLANTED_SUFFIX = "seeds_planted_";
    /// <summary>
    /// Declared after its suffix variant, unlike the other pairs; the order of these constants does
    /// not matter as long as all of them stay above the dictionary.
    /// </summary>
    public static readonly string SEEDS_PLANTED = "seeds_planted";

    // Trade related stats
    public static readonly string TRADES_COMPLETED_BETWEEN_PLAYERS = "trades_completed_between_players";

    // Combat related stats
    public static readonly string MONSTERS_KILLED = "monsters_killed";
    /// <summary>
    /// Keys are static readonly rather than const, so they cannot be used as switch case labels or
    /// attribute arguments; compare them with == or Equals instead.
    /// </summary>
    public static readonly string PLAYER_DEATHS = "player_deaths";
    /// <summary>
    /// Its English template reads "{0} monster damage dealt"; the {0} slot takes whatever value the
    /// caller formats into it.
    /// </summary>
    public static readonly string MONSTER_DAMAGE_DEALT = "monster_damage_dealt";
    /// <summary>
    /// Separate from TIMES_HIT_BY_WILD_PETS below: one is named for an amount of damage and the
    /// other for a number of hits, and nothing in this class links them.
    /// </summary>
    public static readonly string DAMAGE_TAKEN_FROM_WILD_PETS = "damage_taken_from_wild_pets";

    // Progress related stats
    public static readonly string LEVEL_REACHED = "level_reached";
    /// <summary>
    /// XP_GAINED and TOTAL_XP_EARNED further down are distinct keys with distinct texts.
    /// </summary>
    public static readonly string XP_GAINED = "xp_gained";
    public static readonly string QUESTS_COMPLETED = "quests_completed";
    /// <summary>
    /// UNIQUE_ITEMS_COLLECTED_FROM_REWARDS near the end is a different key with a different text.
    /// </summary>
    public static readonly string ITEMS_COLLECTED_FROM_REWARDS = "items_collected_from_rewards";

    // Crafting related stats
    public static readonly string ITEMS_CRAFTED = "items_crafted";
    /// <summary>
    /// The crafting suffix keys in this group have no display text; only the plain keys resolve.
    /// </summary>
    public static readonly string ITEMS_CRAFTED_SUFFIX = "items_crafted_";
    public static readonly string ITEMS_ADDED_TO_INVENTORY = "items_added_to_inventory";
    public static readonly string ITEMS_ADDED_TO_INVENTORY_SUFFIX = "items_added_to_inventory_";
    public static readonly string ITEMS_REMOVED_FROM_INVENTORY = "items_removed_from_inventory";
    public static readonly string ITEMS_REMOVED_FROM_INVENTORY_SUFFIX = "items_removed_from_inventory_";
    /// <summary>
    /// Its English template, formatted with 7, gives "7 items lost in crafting".
    /// </summary>
    public static readonly string ITEMS_LOST_IN_CRAFTING = "items_lost_in_crafting";
    public static readonly string ITEMS_LOST_IN_CRAFTING_SUFFIX = "items_lost_in_crafting_";

    // Harvesting related stats
    public static readonly string PLANTS_HARVESTED = "plants_harvested";
    public static readonly string ORES_HARVESTED = "ores_harvested";
    public static readonly string RESOURCES_HARVESTED = "resources_harvested";
    /// <summary>
    /// Suffix variant without dictionary text, so a lookup returns null.
    /// </summary>
    public static readonly string RESOURCES_HARVESTED_SUFFIX = "resources_harvested_";

    // Social related stats
    public static readonly string PLAYERS_MET = "players_met";
    /// <summary>
    /// Distinct from TRADES_COMPLETED_BETWEEN_PLAYERS; both appear in the table, each with its own
    /// text.
    /// </summary>
    public static readonly string TRADES_COMPLETED = "trades_completed";
    public static readonly string GIFTS_SENT = "gifts_sent";
    public static readonly string GIFTS_RECEIVED = "gifts_received";

    // Login/Game time stats
    public static readonly string TIME_PLAYED_MINUTES = "time_played_minutes";
    /// <summary>
    /// The templates in both languages keep the same single {0} slot, so one argument serves either
    /// language.
    /// </summary>
    public static readonly string DAYS_LOGGED_IN = "days_logged_in";
    public static readonly string GAME_LOGINS_COUNT = "game_logins_count";

    // Location stats
    public static readonly string ROOMS_VISITED = "rooms_visited";
    /// <summary>
    /// ROOMS_VISITED and UNIQUE_ROOMS_VISITED are separate keys alongside this one.
    /// </summary>
    public static readonly string ROOMS_CREATED = "rooms_created";

    // Money related stats
    public static readonly string MONEY_EARNED = "money_earned";
    public static readonly string MONEY_EARNED_FROM_SELLING_TO_NPC = "money_earned_from_selling_to_npc";
    public static readonly string SOLD_ITEMS_TO_NPC = "sold_items_to_npc";
    public static readonly string MONEY_SPENT_ON_NPC_PURCHASES = "money_spent_on_npc_purchases";
    /// <summary>
    /// The techtron earned and spent pair is kept separate from the money keys above.
    /// </summary>
    public static readonly string TECHTRON_EARNED = "techtron_earned";
    public static readonly string TECHTRON_SPENT_ON_CRAFTABLE_ITEMS = "techtron_spent_on_craftable_items";

    // Message related stats
    public static readonly string ROOM_MESSAGES_SENT = "room_messages_sent";
    public static readonly string PRIVATE_MESSAGES_SENT = "private_messages_sent";
    public static readonly string SMILEYS_SENT = "smileys_sent";

    // Combat related stats
    public static readonly string WILD_PETS_HIT = "wild_pets_hit";
    /// <summary>
    /// A second block under the same heading as the earlier combat keys; all four key strings
    /// differ from the earlier ones, so no dictionary key collides.
    /// </summary>
    public static readonly string WILD_PETS_DEFEATED = "wild_pets_defeated";
    public static readonly string TIMES_HIT_BY_WILD_PETS = "times_hit_by_wild_pets";
    public static readonly string DAMAGE_DEALT_TO_WILD_PETS = "damage_dealt_to_wild_pets";
    
    // NPC related stats

    public static readonly string ITEMS_BOUGHT_FROM_NPC = "items_bought_from_npc";
    /// <summary>
    /// Suffix variant with no display text.
    /// </summary>
    public static readonly string ITEMS_BOUGHT_FROM_NPC_SUFFIX = "items_bought_from_npc_";

    // Room decoration stats
    public static readonly string CRAFTABLE_ITEMS_PLACED_IN_ROOMS = "craftable_items_placed_in_rooms";
    /// <summary>
    /// Suffix variant with no display text.
    /// </summary>
    public static readonly string CRAFTABLE_ITEMS_PLACED_IN_ROOMS_SUFFIX = "craftable_items_placed_in_rooms_";
    public static readonly string ROOM_SWITCHES = "room_switches";

    // Inventory and potion usage stats
    public static readonly string TELEPORTATION_POTIONS_USED = "teleportation_potions_used";
    /// <summary>
    /// POTIONS_USED and TELEPORTATION_POTIONS_USED are independent keys; nothing here adds one into
    /// the other.
    /// </summary>
    public static readonly string POTIONS_USED = "potions_used";
    public static readonly string POTIONS_USED_SUFFIX = "potions_used_";
    public static readonly string HARVESTING_TOOLS_USED = "harvesting_tools_used";
    /// <summary>
    /// Suffix variant with no display text.
    /// </summary>
    public static readonly string HARVESTING_TOOLS_USED_SUFFIX = "harvesting_tools_used_";

    // Game loop stats
    public static readonly string GAME_SESSIONS_STARTED = "game_sessions_started";
    public static readonly string GAME_SESSIONS_COMPLETED = "game_sessions_completed";

    // Level and XP progression stats
    public static readonly string MAX_LEVEL_REACHED = "max_level_reached";
    /// <summary>
    /// Its English template is "{0} total XP earned", apart from the "{0} XP gained" text of
    /// XP_GAINED.
    /// </summary>
    public static readonly string TOTAL_XP_EARNED = "total_xp_earned";

    // Quest and achievement stats
    public static readonly string UNIQUE_ITEMS_COLLECTED_FROM_REWARDS = "unique_items_collected_from_rewards";

    // Room diversity stats
    public static readonly string UNIQUE_ROOMS_VISITED = "unique_rooms_visited";

    /// <summary>
    /// The static initializer builds this after all the key fields above, because static
    /// initializers run in textual order; if it were moved above them, every key would still be
    /// null and Add would throw. The collection initializer calls Add, so two keys with equal text
    /// would throw ArgumentException during type initialization and make the whole class unusable.
    /// The default comparer makes lookups ordinal and case-sensitive, so "Pets_Fed" finds nothing.
    /// </summary>
    private static readonly Dictionary<string, AchievementDisplayString> AchievementDisplayStrings = new()
    {
        // Pet related stats
        { PETS_FEEDED, new AchievementDisplayString("{0} pets fed", "{0} animaux nourris") },
        { PETS_FEEDED_SUFFIX, new AchievementDisplayString("{0} pets fed", "{0} animaux nourris") },

        // Chest related stats
        { CHESTS_OPENED, new AchievementDisplayString("{0} chests opened", "{0} coffres ouverts") },

        // Item usage stats
        { INVENTORY_ITEMS_MANUALLY_USED, new AchievementDisplayString("{0} inventory items manually used", "{0} objets d'inventaire utilisés manuellement") },
        { INVENTORY_ITEMS_MANUALLY_REMOVED, new AchievementDisplayString("{0} inventory items manually removed", "{0} objets d'inventaire retirés manuellement") },

        // Decoration related stats
        { STICKY_DECORATIONS_PLACED, new AchievementDisplayString("{0} sticky decorations placed", "{0} décorations collantes placées") },

        // Plant related stats
        { SEEDS_PLANTED, new AchievementDisplayString("{0} seeds planted", "{0} graines plantées") },

        // Trade related stats
        { TRADES_COMPLETED_BETWEEN_PLAYERS, new AchievementDisplayString("{0} trades completed between players", "{0} échanges complétés entre joueurs") },

        // Combat related stats
        { MONSTERS_KILLED, new AchievementDisplayString("{0} monsters killed", "{0} monstres tués") },
        { PLAYER_DEATHS, new AchievementDisplayString("{0} player deaths", "{0} morts du joueur") },
        { MONSTER_DAMAGE_DEALT, new AchievementDisplayString("{0} monster damage dealt", "{0} dégâts infligés aux monstres") },
        { DAMAGE_TAKEN_FROM_WILD_PETS, new AchievementDisplayString("{0} damage taken from wild pets", "{0} dégâts reçus des animaux sauvages") },

        // Progress related stats
        { LEVEL_REACHED, new AchievementDisplayString("Level {0} reached", "Niveau {0} atteint") },
        { XP_GAINED, new AchievementDisplayString("{0} XP gained", "{0} XP gagnés") },
        { QUESTS_COMPLETED, new AchievementDisplayString("{0} quests completed", "{0} quêtes complétées") },
        { ITEMS_COLLECTED_FROM_REWARDS, new AchievementDisplayString("{0} items collected from rewards", "{0} objets collectés depuis les récompenses") },

        // Crafting related stats
        { ITEMS_CRAFTED, new AchievementDisplayString("{0} items crafted", "{0} objets fabriqués") },
        { ITEMS_ADDED_TO_INVENTORY, new AchievementDisplayString("{0} items added to inventory", "{0} objets ajoutés à l'inventaire") },
        { ITEMS_REMOVED_FROM_INVENTORY, new AchievementDisplayString("{0} items removed from inventory", "{0} objets retirés de l'inventaire") },
        { ITEMS_LOST_IN_CRAFTING, new AchievementDisplayString("{0} items lost in crafting", "{0} objets perdus en fabrication") },

        // Harvesting related stats
        { PLANTS_HARVESTED, new AchievementDisplayString("{0} plants harvested", "{0} plantes récoltées") },
        { ORES_HARVESTED, new AchievementDisplayString("{0} ores harvested", "{0} minerais récoltés") },
        { RESOURCES_HARVESTED, new AchievementDisplayString("{0} resources harvested", "{0} ressources récoltées") },

        // Social related stats
        { PLAYERS_MET, new AchievementDisplayString("{0} players met", "{0} joueurs rencontrés") },
        { TRADES_COMPLETED, new AchievementDisplayString("{0} trades completed", "{0} échanges complétés") },
        { GIFTS_SENT, new AchievementDisplayString("{0} gifts sent", "{0} cadeaux envoyés") },
        { GIFTS_RECEIVED, new AchievementDisplayString("{0} gifts received", "{0} cadeaux reçus") },

        // Login/Game time stats
        { TIME_PLAYED_MINUTES, new AchievementDisplayString("{0} minutes played", "{0} minutes jouées") },
        { DAYS_LOGGED_IN, new AchievementDisplayString("{0} days logged in", "{0} jours de connexion") },
        { GAME_LOGINS_COUNT, new AchievementDisplayString("{0} game logins", "{0} connexions au jeu") },

        // Location stats
        { ROOMS_VISITED, new AchievementDisplayString("{0} rooms visited", "{0} salles visitées") },
        { ROOMS_CREATED, new AchievementDisplayString("{0} rooms created", "{0} salles créées") },

        // Money related stats
        { MONEY_EARNED, new AchievementDisplayString("{0} money earned", "{0} argent gagné") },
        { MONEY_EARNED_FROM_SELLING_TO_NPC, new AchievementDisplayString("{0} money earned from selling to NPC", "{0} argent gagné en vendant au PNJ") },
        { SOLD_ITEMS_TO_NPC, new AchievementDisplayString("{0} items sold to NPC", "{0} objets vendus au PNJ") },
        { MONEY_SPENT_ON_NPC_PURCHASES, new AchievementDisplayString("{0} money spent on NPC purchases", "{0} argent dépensé en achats PNJ") },
        { TECHTRON_EARNED, new AchievementDisplayString("{0} techtron earned", "{0} techtron gagnés") },
        { TECHTRON_SPENT_ON_CRAFTABLE_ITEMS, new AchievementDisplayString("{0} techtron spent on craftable items", "{0} techtron dépensés en objets fabriquables") },

        // Message related stats
        { ROOM_MESSAGES_SENT, new AchievementDisplayString("{0} room messages sent", "{0} messages de salle envoyés") },
        { PRIVATE_MESSAGES_SENT, new AchievementDisplayString("{0} private messages sent", "{0} messages privés envoyés") },
        { SMILEYS_SENT, new AchievementDisplayString("{0} smileys sent", "{0} smileys envoyés") },

        // Combat related stats
        { WILD_PETS_HIT, new AchievementDisplayString("{0} wild pets hit", "{0} animaux sauvages touchés") },
        { WILD_PETS_DEFEATED, new AchievementDisplayString("{0} wild pets defeated", "{0} animaux sauvages vaincus") },
        { TIMES_HIT_BY_WILD_PETS, new AchievementDisplayString("{0} times hit by wild pets", "{0} fois touché par des animaux sauvages") },
        { DAMAGE_DEALT_TO_WILD_PETS, new AchievementDisplayString("{0} damage dealt to wild pets", "{0} dégâts infligés aux animaux sauvages") },

        // NPC related stats
        { ITEMS_BOUGHT_FROM_NPC, new AchievementDisplayString("{0} items bought from NPC", "{0} objets achetés au PNJ") },

        // Room decoration stats
        { CRAFTABLE_ITEMS_PLACED_IN_ROOMS, new AchievementDisplayString("{0} craftable items placed in rooms", "{0} objets fabriquables placés dans les salles") },
        { ROOM_SWITCHES, new AchievementDisplayString("{0} room switches", "{0} changements de salle") },

        // Inventory and potion usage stats
        { TELEPORTATION_POTIONS_USED, new AchievementDisplayString("{0} teleportation potions used", "{0} potions de téléportation utilisées") },
        { POTIONS_USED, new AchievementDisplayString("{0} potions used", "{0} potions utilisées") },
        { HARVESTING_TOOLS_USED, new AchievementDisplayString("{0} harvesting tools used", "{0} outils de récolte utilisés") },

        // Game loop stats
        { GAME_SESSIONS_STARTED, new AchievementDisplayString("{0} game sessions started", "{0} sessions de jeu démarrées") },
        { GAME_SESSIONS_COMPLETED, new AchievementDisplayString("{0} game sessions completed", "{0} sessions de jeu complétées") },

        // Level and XP progression stats
        { MAX_LEVEL_REACHED, new AchievementDisplayString("Max level {0} reached", "Niveau maximum {0} atteint") },
        { TOTAL_XP_EARNED, new AchievementDisplayString("{0} total XP earned", "{0} XP total gagnés") },

        // Quest and achievement stats
        { UNIQUE_ITEMS_COLLECTED_FROM_REWARDS, new AchievementDisplayString("{0} unique items collected from rewards", "{0} objets uniques collectés depuis les récompenses") },

        // Room diversity stats
        { UNIQUE_ROOMS_VISITED, new AchievementDisplayString("{0} unique rooms visited", "{0} salles uniques visitées") }
    };

    /// <summary>
    /// Returns the French template only when language is exactly "fr"; "FR", "fr-FR" or any other
    /// value, including the default "en", returns English. Example: ("chests_opened", "fr") gives
    /// "{0} coffres ouverts", with the placeholder still in it, and string.Format on that with 3
    /// would give "3 coffres ouverts". A null statKey makes TryGetValue throw
    /// ArgumentNullException.
    /// </summary>
    public static string GetAchievementDisplayString(string statKey, string language = "en")
    {
        // Matches the whole key, so a suffix key with text appended to it finds no entry.
        if (AchievementDisplayStrings.TryGetValue(statKey, out var displayString))
        {
            // The string == operator compares ordinally and is case-sensitive.
            return language == "fr" ? displayString.FR : displayString.EN;
        }
        // A caller that passes this result straight to string.Format would get
        // ArgumentNullException, so the null must be checked first.
        return null; // Return null if no display string is defined for this stat key
    }

    /// <summary>
    /// Private, so callers only ever receive the chosen string, never the pair itself.
    /// </summary>
    private class AchievementDisplayString
    {
        /// <summary>
        /// Settable properties, but the class is private and the table never changes them after
        /// construction.
        /// </summary>
        public string EN { get; set; }
        public string FR { get; set; }

        /// <summary>
        /// Takes English first and French second; swapping the arguments in a table entry would
        /// swap the languages shown.
        /// </summary>
        public AchievementDisplayString(string en, string fr)
        {
            EN = en;
            FR = fr;
        }
    }
}
