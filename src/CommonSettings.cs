/*
 * Static game configuration plus the lookup tables built from it: version and network settings,
 * map, energy and HP timing constants, clothing tiers by level, merchant stock, and the full
 * inventory item catalog. The catalog is built once, on first demand, by
 * GetServerInventoryItemSettings, which also fills a dictionary keyed by (item type, sprite id).
 * Every lookup helper goes through that dictionary, so no explicit initialisation call is needed
 * before using them. Monster rewards flow from a RewardSetting list into
 * GetGainsFromRewardsSettings, which rolls each unit against the catalog's drop ratio. Pricing,
 * carry weight and time-text helpers are small pure functions over these values.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Text;
using System.Linq;
using UnityEngine.UI;
using Newtonsoft.Json;
using System.IO;
using System.IO.Compression;
using UnityEngine.Networking;
using DG.Tweening;
using TMPro;

/// <summary>
/// Holder for shared settings; every member is static, so values are read and changed through the
/// class name and any change is seen by every caller in the process.
/// </summary>
public class CommonSettings
{
    /// <summary>
    /// Stack caps per item category. HEAVY_ITEM, RARE_ITEM and UNIQUE_ITEM share the value 1, so
    /// they compare equal, and converting 1 back to a name cannot tell them apart; cast to int to
    /// use the cap itself.
    /// </summary>
    public enum MaxStackableItemsEnum
    {
        // DONT GO BACKWARD ON THESE NUMBERS !

        HEAVY_ITEM = 1,
        RARE_ITEM = 1,
        UNIQUE_ITEM = 1,

        /// <summary>
        /// Members are not declared in value order: 100, then 50, then 200. Compare their int
        /// values, not their position.
        /// </summary>
        LIGHT_AND_EASY_TO_GET_MANY = 100,

        HEAVY_AND_EASY_TO_GET_MANY = 50,

        SUPERLIGHT_AND_EASY_TO_GET_MANY = 200
    }

    // PRODUCTION ------------------------------------------------
    
    public static float VERSION = 1.1012f;
    /// <summary>
    /// Versions are plain floats compared as numbers, so 1.1012 counts as newer than 1.1008. The
    /// gap between the two is the range of client versions the server still accepts under this
    /// setting.
    /// </summary>
    public static float SERVER_MINIMUM_CLIENT_REQUIRED_VERSION = 1.1008f; // MAX_VERION_CLIENT

    public static string ENV = "PRODUCTION"; // DEVELOPMENT - TESTING - STAGING - PRODUCTION
    
    /// <summary>
    /// Base for website API calls. It ends with a slash, so a relative path joined by plain
    /// concatenation needs no leading slash.
    /// </summary>
    public static string API_WEBSITE_BASE_URL = "https://www.game.example/api/";

    /// <summary>
    /// Two host names for the game server connection, kept as separate settings so either can be
    /// chosen.
    /// </summary>
    public static string EXTERNAL_ADRESS = "servergamesecure.game.example";
    public static string EXTERNAL_ADRESS_2 = "servergamesecure2.game.example";


    /// <summary>
    /// Site root without a trailing slash, unlike the API base above. A path added to it must start
    /// with one.
    /// </summary>
    public static string REAL_WEBSITE_BASE_URL = "https://www.game.example";
    
    /// <summary>
    /// File path of the .pfx certificate for the server's TLS socket. It is read together with the
    /// password setting that follows.
    /// </summary>
    public static string SERVERGAME_PATH_PFX_TLS_WSS = "c://cert.pfx";
    public static string SERVERGAME_PASSWORD_PFX_TLS_WSS = "<PFX_PASSWORD>";

    /// <summary>
    /// Comma-separated with no spaces, so splitting on ',' gives exact class names with no trimming
    /// needed.
    /// </summary>
    public static string LOG_FILTER_OUT_SOCKET_CLASSES = "CTSSendSequencePositions,STCSendSequencePositions,CTSUpdatePosition,STCUpdatePosition,STCSendPlayerHP";
    
    /// <summary>
    /// Listening port for the socket server. It must match on client and server builds for them to
    /// connect.
    /// </summary>
    public static int SOCKET_SERVER_PORT = 9875;


    // -----------------------------------------------------------

    public static float MAP_X_SIZE_FLOAT = 19.2f;
    /// <summary>
    /// Map size in world units, 19.2 by 10.8. That is a 16:9 ratio (19.2 / 10.8 ≈ 1.78).
    /// </summary>
    public static float MAP_Y_SIZE_FLOAT = 10.8f;

    /// <summary>
    /// Margin, in the same units as the map size, used when a character is placed on the map.
    /// </summary>
    public static float MARGIN_WHEN_CHARACTER_APPEARS_ON_MAP = 0.1f;

    /// <summary>
    /// Layer names held as strings, so a name that does not match a layer in the project is not
    /// caught at compile time.
    /// </summary>
    public static string LAYER_PETS = "Pets";
    public static string LAYER_PLAYERS = "Players";
    public static string LAYER_BEHIND_PLAYERS = "BehindPlayers";

    /// <summary>
    /// Energy regenerates 2 points every 0.25 s, which is 8 points per second.
    /// </summary>
    public static float AMOUNT_ENERGY_GAIN_PER_LOOP = 2;
    public static float TIME_BETWEEN_EACH_ENERGY_GAIN_LOOP = 0.25f;

    /// <summary>
    /// Action costs in energy points. A ball throw at 5 equals 0.625 s of regeneration at 8 per
    /// second. A message or a jump at 1 each equals 0.125 s.
    /// </summary>
    public static float AMOUNT_ENERGY_THROW_BALL = 5;
    public static float AMOUNT_ENERGY_SEND_MESSAGE = 1;
    public static float AMOUNT_ENERGY_JUMP = 1;

    /// <summary>
    /// HP regenerates 1 point per second, so going from 0 to MAX_PLAYER_HP (100) takes 100 s.
    /// </summary>
    public static float TIME_BETWEEN_EACH_HP_GAIN_LOOP = 1f;
    public static float AMOUNT_HP_GAIN_PER_LOOP = 1;

    /// <summary>
    /// Sitting doubles the regeneration rate, so a full refill drops from 100 s to 50 s.
    /// </summary>
    public static float HP_REGEN_SIT_SPEED_MULTIPLIER = 2f;

    /// <summary>Seconds after last damage before passive HP regeneration resumes (combat lockout).</summary>
    public static float HP_REGEN_COMBAT_LOCKOUT_SECONDS = 8f;

    /// <summary>
    /// Upper bound for player HP. The Heal Potion's effect value "100" in the catalog equals this
    /// number.
    /// </summary>
    public static float MAX_PLAYER_HP = 100f;

    /// <summary>
    /// 3600 seconds, one hour, as the interval between XP events.
    /// </summary>
    public static int CONST_SECONDS_BETWEEN_XP = 3600;

    /// <summary>
    /// 300 seconds, five minutes, between atmosphere changes.
    /// </summary>
    public static int TIME_SECONDS_BETWEEN_ATMO_CHANGE = 300;

    /// <summary>
    /// Signed 16-bit range, -32768 to 32767, stored in int fields for sorting-order values.
    /// </summary>
    public static int MAX_ORDER_IN_LAYER = Int16.MaxValue;
    public static int MIN_ORDER_IN_LAYER = Int16.MinValue;

    /// <summary>
    /// 2147483647, the largest 32-bit signed int.
    /// </summary>
    public static int MAX_INT_UNITY = Int32.MaxValue;


    /// <summary>
    /// Type tag string for player plants. It is matched by exact text, so the casing matters.
    /// </summary>
    public static string INTERACTIVE_DECOR_TYPE_PLAYERPLANT = "PLAYER_PLANT";


    /// <summary>
    /// Unlike the other settings this is a const, so its value is fixed at compile time.
    /// GetMaxWeight clamps levels to it.
    /// </summary>
    public const int MAX_LEVEL_PLAYER = 5;

    /// <summary>
    /// Skin tone hex values available in the game character settings.
    /// </summary>
    public static string[] SKIN_COLORS_ENABLED_LIST = new string[] {
        "#F3C2A9", "#FFBFA5", "#F3C2B6", "#FFD9CC", "#B28C65", "#FFBFB2", "#BF997F", "#A98F71", 
        "#D09B6B", "#D08F68", "#987968", "#796044", "#795244", "#664435", "#554435", "#3C3335"
    };


    /// <summary>
    /// At 0.15 s per character, a text needs more than 66 characters (10 / 0.15 ≈ 66.7) before its
    /// per-character time passes the 10 s minimum.
    /// </summary>
    public static float MINIMUM_BUBBLE_SECONDS_WAITING_TIME_BEFORE_HIDE = 10f;
    public static float BUBBLE_SECONDS_WAITING_PER_CHAR = 0.15f;

    /// <summary>
    /// Cell grid bounds, inclusive: x from -2 to 2 gives 5 columns, and y from 0 to 3 gives 4 rows,
    /// 20 cells in all.
    /// </summary>
    public static int MIN_MAP_CELL_X = -2;
    public static int MAX_MAP_CELL_X = 2;

    public static int MIN_MAP_CELL_Y = 0;
    public static int MAX_MAP_CELL_Y = 3;

    /// <summary>
    /// Names follow "Map_{x}_{y}". Only 10 of the 20 grid cells appear: all of row 0, x -2..0 on
    /// row 1, and only x 0 on rows 2 and 3.
    /// </summary>
    public static List<string> ENABLED_MAP_TILES_NAMES_LIST = new List<string>()
    {
        "Map_-2_0",
        "Map_-1_0",
        "Map_0_0",
        "Map_1_0",
        "Map_2_0",

        "Map_-2_1",
        "Map_-1_1",
        "Map_0_1",

        "Map_0_2",

        "Map_0_3",
    };

    /// <summary>
    /// Rolls a fresh random set of rewards on each call, so two calls for the same monster can
    /// return different gains.
    /// </summary>
    public static List<SkChestGain> GetMonstersRewardsByMonsterType(string monstername)
    {
        return GetGainsFromRewardsSettings(GetMonstersRewardsSettingsByMonsterType(monstername));
    }


    /// <summary>
    /// Shared reward table. Each entry allows up to MaxQuantity units, and each unit is rolled on
    /// its own in GetGainsFromRewardsSettings. No entry sets OptionalOverrideRatioRarity, so the
    /// catalog's DropRatio applies.
    /// </summary>
    public static List<RewardSetting> MONSTERS_REWARDS_BASICS_RESSOURCES = new List<RewardSetting>()
    {
        new RewardSetting()
        {
            // The lookup only succeeds when this string equals the InventoryItemType stored on the
            // catalog entry. Without a match, no unit of this entry can ever drop.
            InventoryItemType = "resource",
            SpriteId = (int)EnumRessourcesSpriteId.RED_MUSHROOM,
            MaxQuantity = 3,
        },
        new RewardSetting()
        {
            InventoryItemType = "resource",
            SpriteId = (int)EnumRessourcesSpriteId.YOUNG_ORANGE_FLOWER,
            MaxQuantity = 1,
        },
        new RewardSetting()
        {
            InventoryItemType = "resource",
            SpriteId = (int)EnumRessourcesSpriteId.GREEN_LEAF,
            MaxQuantity = 2,
        },
        new RewardSetting()
        {
            InventoryItemType = "resource",
            SpriteId = (int)EnumRessourcesSpriteId.FLOWER_STEM,
            MaxQuantity = 2,
        },
        new RewardSetting()
        {
            InventoryItemType = "resource",
            SpriteId = (int)EnumRessourcesSpriteId.STONE,
            MaxQuantity = 1,
        },
    };


    /// <summary>
    /// Build the set of obtainable monster rewards.
    /// Currently only the generic basic resources.
    /// </summary>
    public static List<RewardSetting> GetMonstersRewardsSettingsByMonsterType(string monstername)
    {

        // A new list is built per call, so a caller adding to the result does not grow the shared
        // basic-resources list object.
        var complete = new List<RewardSetting>();

        // Generic resources always available
        complete.AddRange(MONSTERS_REWARDS_BASICS_RESSOURCES);

        // The result currently holds the same five entries, in table order, for every monster
        // name.
        return complete;
    }



    /// <summary>
    /// Clothing ids grouped by level: the list at index i holds the ids for level i + 1. An empty
    /// inner list means that level has no item of this type. A type with no case returns an empty
    /// outer list. The lists are rebuilt on every call, so callers may change them freely.
    /// </summary>
    public static
    List<List<int>> getChestClothes(EnumClothType clothType)
    {
        var clothesIds = new List<List<int>>();
        // There is no default branch. Any other cloth type falls through with clothesIds still
        // empty.
        switch (clothType)
        {
            // Hats have levels 1, 4 and 5 filled. Levels 2 and 3 exist but are empty.
            case EnumClothType.HAT:
                clothesIds.Add(new List<int>() { 1 });
                clothesIds.Add(new List<int>());
                clothesIds.Add(new List<int>());
                clothesIds.Add(new List<int>() { 2, 3 });
                clothesIds.Add(new List<int>() { 4});

                break;
            // Only three levels are defined here, so asking for level 4 or 5 runs past the list
            // and yields an empty list from getChestClothesPerLevel.
            case EnumClothType.HAIRCUP:
                clothesIds.Add(new List<int>() { 1,2,3,4,5,6,7,8,9});
                clothesIds.Add(new List<int>() { 10, 11,12,13,14,20,24,25,26,27 });
                clothesIds.Add(new List<int>() { 15,16,17,18,19,21,22,23,28,29,30,31,32,33,34,35,36,37,38,39,40,41,42,43 });

                break;
            case EnumClothType.GLASSES:
                clothesIds.Add(new List<int>() { 1 });
                clothesIds.Add(new List<int>() { 2, 3 });
                clothesIds.Add(new List<int>() { 4, 5 });
                clothesIds.Add(new List<int>() { 6, 7 });
                clothesIds.Add(new List<int>() { 8 });
                break;
            // Capes exist only at level 5. Levels 1 to 4 are present as empty lists so that index
            // 4 still maps to level 5.
            case EnumClothType.CAPE:
                clothesIds.Add(new List<int>() { });
                clothesIds.Add(new List<int>() { });
                clothesIds.Add(new List<int>() { });
                clothesIds.Add(new List<int>() { });
                clothesIds.Add(new List<int>() { 1, 2, 3, 4, 5 });
                break;
            case EnumClothType.TSHIRT:
                clothesIds.Add(new List<int>() { 1, 2,4,5 });
                clothesIds.Add(new List<int>() { 3,6,7,8,9,10 });
                clothesIds.Add(new List<int>() { 11,13});
                clothesIds.Add(new List<int>() { 14, 15,16});
                break;
            case EnumClothType.LEFT_GLOVE:
                clothesIds.Add(new List<int>() { 1 });
                clothesIds.Add(new List<int>() { 2,3 });
                clothesIds.Add(new List<int>() { 4 });
                clothesIds.Add(new List<int>() { 5,6 });
                break;
            case EnumClothType.PANTS:
                clothesIds.Add(new List<int>() { 1,2,3,4,11});
                clothesIds.Add(new List<int>() { 5,6,7});
                clothesIds.Add(new List<int>() { 8,10});
                break;
            // Ids are not ordered by level: ids 4 and 5 are level 1, while ids 1 and 2 are level
            // 4.
            case EnumClothType.LEFT_SHOE:
                clothesIds.Add(new List<int>() { 4,5 });
                clothesIds.Add(new List<int>() { 6,7 });
                clothesIds.Add(new List<int>() { });
                clothesIds.Add(new List<int>() { 1,2});
                clothesIds.Add(new List<int>() { 3});
                break;

        }

        return clothesIds;
    }



    /// <summary>
    /// Returns the id list for one level. Out-of-range levels give an empty list instead of
    /// throwing.
    /// </summary>
    public static
    List<int> getChestClothesPerLevel(EnumClothType clothType, int level = 1)
    {
        // Levels below 1 are treated as level 1. For example, level 0 for HAT returns { 1 }.
        if (level < 1) { level = 1; }
        var ret = getChestClothes(clothType);
        // Guards the index. For HAIRCUP with level 4, index 3 is not below Count 3, so the empty
        // fallback is returned.
        if (level - 1 < ret.Count && ret[level - 1] != null)
        {
            return ret[level - 1];
        }

        // The fallback is a new list, so callers can add to it without affecting anything shared.
        return new List<int>();
    }

    /// <summary>
    /// Reverse lookup from a cloth id to its level, scanning levels from 1 upward and returning the
    /// first that contains the id. For example, HAIRCUP id 20 sits at index 1, giving level 2, and
    /// LEFT_SHOE id 1 sits at index 3, giving level 4.
    /// </summary>
    public static int
    getLevelForChestCloth(EnumClothType clothType, int clothId = -1)
    {
        var clothesByLevel = getChestClothes(clothType);
        for (int i = 0; i < clothesByLevel.Count; i++)
        {
            if (clothesByLevel[i].Contains(clothId))
            {
                return i + 1; // level is 1-based
            }
        }
        // Not found. This is also the result for the default id -1 (no list contains it) and for
        // cloth types with no case.
        return -1;
    }



    /// <summary>
    /// Return the list of items that an NPC keeper sells.
    /// </summary>
    public static List<GdbCharacterInventoryItem> GetNPCMerchantItemsForSale(string npcName)
    {
        // A fresh list per call. A name that matches no case returns it empty.
        var items = new List<GdbCharacterInventoryItem>();
        // String switch with exact, case-sensitive matching, so "kiro" matches nothing.
        switch (npcName)
        {
            case "Kiro":
                items.Add(GdbCharacterInventoryItem.OneRessourceItem(EnumRessourcesSpriteId.STONE));
                break;
            case "Lumin":
                items.Add(GdbCharacterInventoryItem.OneRessourceItem(EnumRessourcesSpriteId.SEED_ECALYPTUS));
                items.Add(GdbCharacterInventoryItem.OneRessourceItem(EnumRessourcesSpriteId.SEED_TOMATO));
                items.Add(GdbCharacterInventoryItem.OneRessourceItem(EnumRessourcesSpriteId.SEED_TREE_WOOD));
                break;
            case "Pastel":
                items.Add(GdbCharacterInventoryItem.OneRessourceItem(EnumRessourcesSpriteId.RED_MUSHROOM));
                items.Add(GdbCharacterInventoryItem.OneRessourceItem(EnumRessourcesSpriteId.YOUNG_ORANGE_FLOWER));
                break;
        }
        return items;
    }


    /// <summary>
    /// Catalog index keyed by (item type, sprite id). It stays null until
    /// GetServerInventoryItemSettings runs, and only that method assigns it.
    /// </summary>
    private static Dictionary<(string type, int spriteId), InventoryItemSetting> _cachedInventoryItemLookup;

    /// <summary>
    /// Returns the index, building the catalog first if needed.
    /// </summary>
    private static Dictionary<(string type, int spriteId), InventoryItemSetting> GetInventoryItemLookupDictionary()
    {
        if (_cachedInventoryItemLookup is not null) return _cachedInventoryItemLookup;
        // The return value is discarded. The call is made for its side effect of assigning
        // _cachedInventoryItemLookup.
        GetServerInventoryItemSettings();
        return _cachedInventoryItemLookup;
    }

    /// <summary>
    /// Returns null when no catalog entry has this exact type and sprite id. Its result is the same
    /// as GetInventoryItemSettingForTypeAndSpriteId's.
    /// </summary>
    public static InventoryItemSetting GetInventoryItemBySpriteId(string type, int spriteId)
    {
        var dict = GetInventoryItemLookupDictionary();
        var key = (type, spriteId);
        return dict.TryGetValue(key, out var item) ? item : null;
    }


    /// <summary>
    /// 24 × 60 × 60 = 86400.
    /// </summary>
    public static int SECONDS_ONE_DAY = 86400;

    /// <summary>
    /// 30 days = 2,592,000 s. Static field initialisers run in textual order, so SECONDS_ONE_DAY
    /// must stay declared above this line or this would compute 0.
    /// </summary>
    public static int ORNAMENT_EXPIRY_AFTER_SECONDS = SECONDS_ONE_DAY * 30;

    /// <summary>
    /// Catalog cache. It stays null until the first build and is then returned as-is by later
    /// calls.
    /// </summary>
    private static List<InventoryItemSetting> _cachedInventoryItemSettings;
    /// <summary>
    /// Builds the item catalog once and caches it. Sprite ids are not written by hand: each entry
    /// takes the running counter i, so the first entry is 0, the next 1, and so on. Inserting,
    /// removing or reordering an entry renumbers every entry after it, which changes what any
    /// stored (type, id) pair refers to.
    /// </summary>
    public static List<InventoryItemSetting> GetServerInventoryItemSettings()
    {
        // Later calls return the same list instance, so changes made by a caller stay in the
        // cache.
        if (_cachedInventoryItemSettings is not null) return _cachedInventoryItemSettings;

        var inventoryItemSettingList = new List<InventoryItemSetting>();

        // (!) dont diverge from Sprite index in SI_ItemFrameManager !
        int i = 0;

        // i++ passes the current value and then increments, so this entry gets id 0.
        // SetGrowthTotalSeconds gives this seed a 30 s growth time.
        inventoryItemSettingList.Add(InventoryItemSetting.Create("Seed Ecalyptus", i++, InventoryItemTypeEnum.Seed, 50).SetGrowthTotalSeconds(30));
        inventoryItemSettingList.Add(InventoryItemSetting.Create("Monstago Leaf", i++, InventoryItemTypeEnum.Herb, 1));
        inventoryItemSettingList.Add(InventoryItemSetting.Create("Red Mushroom", i++, InventoryItemTypeEnum.Vegetable, 2));
        inventoryItemSettingList.Add(InventoryItemSetting.Create("Stone", i++, InventoryItemTypeEnum.Ore, 1));
        inventoryItemSettingList.Add(InventoryItemSetting.Create("Young Orange Flower", i++, InventoryItemTypeEnum.Herb, 1));
        inventoryItemSettingList.Add(InventoryItemSetting.Create("Empty Bucket", i++, InventoryItemTypeEnum.Buckets, 1));
        // SetIsUsableFor takes the effect parameter as a string whatever the effect is: a hex
        // colour here, a number as text for heal, size or speed, and an empty string where none is
        // needed.
        inventoryItemSettingList.Add(InventoryItemSetting.Create("Green Paint Bucket", i++, InventoryItemTypeEnum.Buckets, 1).SetIsUsableFor(EnumInventoryItemUsableFor.SetPlayerEffectColor, "#00FF00"));
        inventoryItemSettingList.Add(InventoryItemSetting.Create("Pink Paint Bucket", i++, InventoryItemTypeEnum.Buckets, 1).SetIsUsableFor(EnumInventoryItemUsableFor.SetPlayerEffectColor, "#FF00E6"));
        inventoryItemSettingList.Add(InventoryItemSetting.Create("Blue Paint Bucket", i++, InventoryItemTypeEnum.Buckets, 1).SetIsUsableFor(EnumInventoryItemUsableFor.SetPlayerEffectColor, "#0000FF"));

        inventoryItemSettingList.Add(InventoryItemSetting.Create("White Flower", i++, InventoryItemTypeEnum.Herb, 2));

        inventoryItemSettingList.Add(InventoryItemSetting.Create("Dirt Pile", i++, InventoryItemTypeEnum.Ore, 1));



        inventoryItemSettingList.Add(InventoryItemSetting.Create("Green Leaf", i++, InventoryItemTypeEnum.Herb, 1));
        inventoryItemSettingList.Add(InventoryItemSetting.Create("Flower Stem", i++, InventoryItemTypeEnum.Herb, 1));
        inventoryItemSettingList.Add(InventoryItemSetting.Create("Tomato", i++, InventoryItemTypeEnum.Vegetable, 1));




        // Seed growth times double along the seed entries: 30 s, then 60 s here, then 120 s for
        // the tree seed.
        inventoryItemSettingList.Add(InventoryItemSetting.Create("Tomato Seed", i++, InventoryItemTypeEnum.Seed,1).SetGrowthTotalSeconds(60));

        inventoryItemSettingList.Add(InventoryItemSetting.Create("Wood", i++, InventoryItemTypeEnum.Wood, 1));

        inventoryItemSettingList.Add(InventoryItemSetting.Create("Tree Wood Seed", i++, InventoryItemTypeEnum.Seed, 1).SetGrowthTotalSeconds(120));




        inventoryItemSettingList.Add(InventoryItemSetting.Create("Red Potion", i++, InventoryItemTypeEnum.Potion, 1));
        inventoryItemSettingList.Add(InventoryItemSetting.Create("Orange Potion", i++, InventoryItemTypeEnum.Potion, 1));
        inventoryItemSettingList.Add(InventoryItemSetting.Create("Green Potion", i++, InventoryItemTypeEnum.Potion, 2));
        inventoryItemSettingList.Add(InventoryItemSetting.Create("Teal Potion", i++, InventoryItemTypeEnum.Potion, 2));
        inventoryItemSettingList.Add(InventoryItemSetting.Create("Blue Potion", i++, InventoryItemTypeEnum.Potion, 3));
        inventoryItemSettingList.Add(InventoryItemSetting.Create("Dark Blue Potion", i++, InventoryItemTypeEnum.Potion, 3));
        inventoryItemSettingList.Add(InventoryItemSetting.Create("Pink Potion", i++, InventoryItemTypeEnum.Potion, 2));

        // Its heal value "100" equals MAX_PLAYER_HP.
        inventoryItemSettingList.Add(InventoryItemSetting.Create("Heal Potion", i++, InventoryItemTypeEnum.Potion, 4).SetIsUsableFor(EnumInventoryItemUsableFor.HealLife, "100"));



        inventoryItemSettingList.Add(InventoryItemSetting.Create("Brown Potion", i++, InventoryItemTypeEnum.Potion, 1));


        inventoryItemSettingList.Add(InventoryItemSetting.Create("Experience Potion", i++, InventoryItemTypeEnum.Potion, 5));


        inventoryItemSettingList.Add(InventoryItemSetting.Create("Red Jug", i++, InventoryItemTypeEnum.Potion, 1));

        inventoryItemSettingList.Add(InventoryItemSetting.Create("Gold Ring Flask", i++, InventoryItemTypeEnum.Potion, 5));




        // The recipe is kept as text along with the table type it is crafted on. SetRecipeString
        // is given the string unchanged.
        inventoryItemSettingList.Add(InventoryItemSetting.Create("Transparency Potion", i++, InventoryItemTypeEnum.Potion, 4).SetIsUsableFor(EnumInventoryItemUsableFor.Transparency, "0.5").SetRecipeString("2x@24+2x@33",CraftingTableType.AlchemyTable));

        inventoryItemSettingList.Add(InventoryItemSetting.Create("Speed Potion", i++, InventoryItemTypeEnum.Potion, 1).SetIsUsableFor(EnumInventoryItemUsableFor.ChangeCharacterSpeed, "10.010"));
        inventoryItemSettingList.Add(InventoryItemSetting.Create("Size Up Potion", i++, InventoryItemTypeEnum.Potion, 1).SetIsUsableFor(EnumInventoryItemUsableFor.SizeUp, "1.25").SetRecipeString("2x@24+2x@19", CraftingTableType.AlchemyTable));

        inventoryItemSettingList.Add(InventoryItemSetting.Create("Pink Swirly Potion", i++, InventoryItemTypeEnum.Potion, 2));


        // Teleportation takes no parameter, so an empty string is passed.
        inventoryItemSettingList.Add(InventoryItemSetting.Create("Teleportation Potion", i++, InventoryItemTypeEnum.Potion, 3).SetIsUsableFor(EnumInventoryItemUsableFor.Teleportation, ""));

        inventoryItemSettingList.Add(InventoryItemSetting.Create("Energy Potion", i++, InventoryItemTypeEnum.Potion, 2).SetIsUsableFor(EnumInventoryItemUsableFor.RegenEnergy, "100"));

        inventoryItemSettingList.Add(InventoryItemSetting.Create("Size down Potion", i++, InventoryItemTypeEnum.Potion, 2).SetIsUsableFor(EnumInventoryItemUsableFor.SizeDown, "0.25").SetRecipeString("2x@24+2x@17", CraftingTableType.AlchemyTable));



        inventoryItemSettingList.Add(InventoryItemSetting.Create("Moon Potion", i++, InventoryItemTypeEnum.Potion, 2));

        inventoryItemSettingList.Add(InventoryItemSetting.Create("Blue Triangle", i++, InventoryItemTypeEnum.Potion, 2));
        inventoryItemSettingList.Add(InventoryItemSetting.Create("Light Blue Flask", i++, InventoryItemTypeEnum.Potion, 1));






        inventoryItemSettingList.Add(InventoryItemSetting.Create("Yellow Sand Pile", i++, InventoryItemTypeEnum.Ore, 1));
        inventoryItemSettingList.Add(InventoryItemSetting.Create("Beige Sand Pile", i++, InventoryItemTypeEnum.Ore, 1));
        inventoryItemSettingList.Add(InventoryItemSetting.Create("Grey Plate", i++, InventoryItemTypeEnum.Ore, 1));


        inventoryItemSettingList.Add(InventoryItemSetting.Create("Empty Wooden Bucket", i++, InventoryItemTypeEnum.Buckets, 1));
        inventoryItemSettingList.Add(InventoryItemSetting.Create("Full Water Bucket", i++, InventoryItemTypeEnum.Buckets, 1));

        // Tool tiers halve durability use step by step (2, 1, 0.5, 0.25) while the harvest
        // multiplier rises (20, 30, 50, 75). Axe, pickaxe and sword share the values within a
        // tier.
        inventoryItemSettingList.Add(InventoryItemSetting.Create("Wooden Axe", i++, InventoryItemTypeEnum.Tools, 1).SetDurabilityUsage(2f).SetSpeedHarvestMultiplier(20));
        inventoryItemSettingList.Add(InventoryItemSetting.Create("Wooden Pickaxe", i++, InventoryItemTypeEnum.Tools, 1).SetDurabilityUsage(2f).SetSpeedHarvestMultiplier(20));
        inventoryItemSettingList.Add(InventoryItemSetting.Create("Wooden Sword", i++, InventoryItemTypeEnum.Tools, 1).SetDurabilityUsage(2f).SetSpeedHarvestMultiplier(20));

        inventoryItemSettingList.Add(InventoryItemSetting.Create("Iron Axe", i++, InventoryItemTypeEnum.Tools, 1).SetDurabilityUsage(1f).SetSpeedHarvestMultiplier(30));
        inventoryItemSettingList.Add(InventoryItemSetting.Create("Iron Pickaxe", i++, InventoryItemTypeEnum.Tools, 1).SetDurabilityUsage(1f).SetSpeedHarvestMultiplier(30));
        inventoryItemSettingList.Add(InventoryItemSetting.Create("Iron Sword", i++, InventoryItemTypeEnum.Tools, 2).SetDurabilityUsage(1f).SetSpeedHarvestMultiplier(30));

        inventoryItemSettingList.Add(InventoryItemSetting.Create("Gold Axe", i++, InventoryItemTypeEnum.Tools, 3).SetDurabilityUsage(0.5f).SetSpeedHarvestMultiplier(50));
        inventoryItemSettingList.Add(InventoryItemSetting.Create("Gold Pickaxe", i++, InventoryItemTypeEnum.Tools, 3).SetDurabilityUsage(0.5f).SetSpeedHarvestMultiplier(50));

        inventoryItemSettingList.Add(InventoryItemSetting.Create("Gold Sword", i++, InventoryItemTypeEnum.Tools, 3).SetDurabilityUsage(0.5f).SetSpeedHarvestMultiplier(50));

        inventoryItemSettingList.Add(InventoryItemSetting.Create("Diamond Axe", i++, InventoryItemTypeEnum.Tools, 5).SetDurabilityUsage(0.25f).SetSpeedHarvestMultiplier(75));
        inventoryItemSettingList.Add(InventoryItemSetting.Create("Diamond Pickaxe", i++, InventoryItemTypeEnum.Tools, 5).SetDurabilityUsage(0.25f).SetSpeedHarvestMultiplier(75));
        inventoryItemSettingList.Add(InventoryItemSetting.Create("Diamond Sword", i++, InventoryItemTypeEnum.Tools, 5).SetDurabilityUsage(0.25f).SetSpeedHarvestMultiplier(75));



        // Marks the item as a natural resource with three integer settings, -1 in the last
        // position for every such entry here.
        inventoryItemSettingList.Add(InventoryItemSetting.Create("Iron Rock", i++, InventoryItemTypeEnum.Ore, 1).SetIsNaturalResource(30,5,-1));



        inventoryItemSettingList.Add(InventoryItemSetting.Create("Gold Rock", i++, InventoryItemTypeEnum.Ore, 1).SetIsNaturalResource(60, 10, -1));
        inventoryItemSettingList.Add(InventoryItemSetting.Create("Emerald Rock", i++, InventoryItemTypeEnum.Ore, 1).SetIsNaturalResource(120, 20, -1));
        inventoryItemSettingList.Add(InventoryItemSetting.Create("Orange Rock", i++, InventoryItemTypeEnum.Ore, 1).SetIsNaturalResource(80, 5, -1));


        inventoryItemSettingList.Add(InventoryItemSetting.Create("Diamond Gem", i++, InventoryItemTypeEnum.Ore, 2).SetIsNaturalResource(100, 15, -1));


        inventoryItemSettingList.Add(InventoryItemSetting.Create("Orange Gem", i++, InventoryItemTypeEnum.Ore, 2).SetIsNaturalResource(80, 5, -1));
        inventoryItemSettingList.Add(InventoryItemSetting.Create("Green Gem", i++, InventoryItemTypeEnum.Ore, 2).SetIsNaturalResource(80, 10, -1));




        inventoryItemSettingList.Add(InventoryItemSetting.Create("Purple Crystal Cluster", i++, InventoryItemTypeEnum.Ore, 3));



        inventoryItemSettingList.Add(InventoryItemSetting.Create("Grey Rock Cluster", i++, InventoryItemTypeEnum.Ore, 1));
        inventoryItemSettingList.Add(InventoryItemSetting.Create("Red Ore Pile", i++, InventoryItemTypeEnum.Ore, 2));
        inventoryItemSettingList.Add(InventoryItemSetting.Create("Green Ore Pile", i++, InventoryItemTypeEnum.Ore, 2).SetIsNaturalResource(100, 10, -1));
        inventoryItemSettingList.Add(InventoryItemSetting.Create("Red Crystal Cluster", i++, InventoryItemTypeEnum.Ore, 3));
        inventoryItemSettingList.Add(InventoryItemSetting.Create("Cyan Egg Diamond", i++, InventoryItemTypeEnum.Ore, 2));
        inventoryItemSettingList.Add(InventoryItemSetting.Create("Brown Ore Pile", i++, InventoryItemTypeEnum.Ore, 1));

        inventoryItemSettingList.Add(InventoryItemSetting.Create("Jade Ore", i++, InventoryItemTypeEnum.Ore, 2).SetIsNaturalResource(80, 10, -1));

        inventoryItemSettingList.Add(InventoryItemSetting.Create("Blue Ore", i++, InventoryItemTypeEnum.Ore, 2));
        inventoryItemSettingList.Add(InventoryItemSetting.Create("Pink Ore", i++, InventoryItemTypeEnum.Ore, 2));
        inventoryItemSettingList.Add(InventoryItemSetting.Create("Black Ore", i++, InventoryItemTypeEnum.Ore, 2));
        inventoryItemSettingList.Add(InventoryItemSetting.Create("Brown Ore", i++, InventoryItemTypeEnum.Ore, 2));
        inventoryItemSettingList.Add(InventoryItemSetting.Create("Cyan Triangular Gem", i++, InventoryItemTypeEnum.Ore, 3));




        inventoryItemSettingList.Add(InventoryItemSetting.Create("Iron Ingot", i++, InventoryItemTypeEnum.Ore, 2));
        inventoryItemSettingList.Add(InventoryItemSetting.Create("Gold Ingot", i++, InventoryItemTypeEnum.Ore, 3));
        inventoryItemSettingList.Add(InventoryItemSetting.Create("Emerald Ingot", i++, InventoryItemTypeEnum.Ore, 3));


        inventoryItemSettingList.Add(InventoryItemSetting.Create("Copper Ingot", i++, InventoryItemTypeEnum.Ore, 2));
        inventoryItemSettingList.Add(InventoryItemSetting.Create("Dark Black Ingot", i++, InventoryItemTypeEnum.Ore, 2));
        inventoryItemSettingList.Add(InventoryItemSetting.Create("Amethyst Ingot", i++, InventoryItemTypeEnum.Ore, 4));
        inventoryItemSettingList.Add(InventoryItemSetting.Create("Jade Ingot", i++, InventoryItemTypeEnum.Ore, 4));
        inventoryItemSettingList.Add(InventoryItemSetting.Create("Bronze Ingot", i++, InventoryItemTypeEnum.Ore, 2));
        inventoryItemSettingList.Add(InventoryItemSetting.Create("Light Gold Ingot", i++, InventoryItemTypeEnum.Ore, 3));
        inventoryItemSettingList.Add(InventoryItemSetting.Create("Dark Black Iron Ingot", i++, InventoryItemTypeEnum.Ore, 2));
        inventoryItemSettingList.Add(InventoryItemSetting.Create("Copper Ingot Alt", i++, InventoryItemTypeEnum.Ore, 2));
        inventoryItemSettingList.Add(InventoryItemSetting.Create("Blue Ocean Ingot", i++, InventoryItemTypeEnum.Ore, 2));
        inventoryItemSettingList.Add(InventoryItemSetting.Create("Aluminium Ingot", i++, InventoryItemTypeEnum.Ore, 2));
        inventoryItemSettingList.Add(InventoryItemSetting.Create("Diamond Ingot", i++, InventoryItemTypeEnum.Ore, 2));
        inventoryItemSettingList.Add(InventoryItemSetting.Create("Red Ingot", i++, InventoryItemTypeEnum.Ore, 2));
        inventoryItemSettingList.Add(InventoryItemSetting.Create("Olive Green Ingot", i++, InventoryItemTypeEnum.Ore, 2));
        inventoryItemSettingList.Add(InventoryItemSetting.Create("Gold Ingot Row2", i++, InventoryItemTypeEnum.Ore, 3));
        inventoryItemSettingList.Add(InventoryItemSetting.Create("Blue Ingot", i++, InventoryItemTypeEnum.Ore, 2));
        inventoryItemSettingList.Add(InventoryItemSetting.Create("Gold Ingot Row2 Alt", i++, InventoryItemTypeEnum.Ore, 3));
        inventoryItemSettingList.Add(InventoryItemSetting.Create("Brown Ingot", i++, InventoryItemTypeEnum.Ore, 2));


        // Each ornament in this run shares the same pattern: the ChristmasDecoration use with an
        // empty parameter, a recipe for StickyDecorationTable, and an expiry of
        // ORNAMENT_EXPIRY_AFTER_SECONDS (30 days). They differ in the fourth Create argument and
        // in the recipe string.
        inventoryItemSettingList.Add(InventoryItemSetting.Create("Teal Ornament", i++, InventoryItemTypeEnum.SmallDecoration, 2)
           .SetIsUsableFor(EnumInventoryItemUsableFor.ChristmasDecoration, "")
           .SetRecipeString("10x@15+1x@6",CraftingTableType.StickyDecorationTable)
           .SetExpiry(ORNAMENT_EXPIRY_AFTER_SECONDS));

        inventoryItemSettingList.Add(InventoryItemSetting.Create("Yellow Ornament", i++, InventoryItemTypeEnum.SmallDecoration, 2)
            .SetIsUsableFor(EnumInventoryItemUsableFor.ChristmasDecoration, "")
            .SetRecipeString("10x@15+1x@6", CraftingTableType.StickyDecorationTable)
            .SetExpiry(ORNAMENT_EXPIRY_AFTER_SECONDS));

        inventoryItemSettingList.Add(InventoryItemSetting.Create("Orange Ornament", i++, InventoryItemTypeEnum.SmallDecoration, 2)
            .SetIsUsableFor(EnumInventoryItemUsableFor.ChristmasDecoration, "")
            .SetRecipeString("10x@15+1x@6", CraftingTableType.StickyDecorationTable)
            .SetExpiry(ORNAMENT_EXPIRY_AFTER_SECONDS));

        inventoryItemSettingList.Add(InventoryItemSetting.Create("Red Ornament", i++, InventoryItemTypeEnum.SmallDecoration, 2)
            .SetIsUsableFor(EnumInventoryItemUsableFor.ChristmasDecoration, "")
            .SetRecipeString("10x@15+1x@6", CraftingTableType.StickyDecorationTable)
            .SetExpiry(ORNAMENT_EXPIRY_AFTER_SECONDS));

        inventoryItemSettingList.Add(InventoryItemSetting.Create("Dark Grey Ornament", i++, InventoryItemTypeEnum.SmallDecoration, 2)
            .SetIsUsableFor(EnumInventoryItemUsableFor.ChristmasDecoration, "")
            .SetRecipeString("10x@15+1x@6", CraftingTableType.StickyDecorationTable)
            .SetExpiry(ORNAMENT_EXPIRY_AFTER_SECONDS));

        inventoryItemSettingList.Add(InventoryItemSetting.Create("Lime Green Ornament", i++, InventoryItemTypeEnum.SmallDecoration, 2)
            .SetIsUsableFor(EnumInventoryItemUsableFor.ChristmasDecoration, "")
            .SetRecipeString("10x@15+1x@6", CraftingTableType.StickyDecorationTable)
            .SetExpiry(ORNAMENT_EXPIRY_AFTER_SECONDS));

        inventoryItemSettingList.Add(InventoryItemSetting.Create("Light Blue Ornament", i++, InventoryItemTypeEnum.SmallDecoration, 2)
            .SetIsUsableFor(EnumInventoryItemUsableFor.ChristmasDecoration, "")
            .SetRecipeString("10x@15+1x@6", CraftingTableType.StickyDecorationTable)
            .SetExpiry(ORNAMENT_EXPIRY_AFTER_SECONDS));

        inventoryItemSettingList.Add(InventoryItemSetting.Create("Red Ornament Row2", i++, InventoryItemTypeEnum.SmallDecoration, 2)
            .SetIsUsableFor(EnumInventoryItemUsableFor.ChristmasDecoration, "")
            .SetRecipeString("10x@15+1x@6", CraftingTableType.StickyDecorationTable)
            .SetExpiry(ORNAMENT_EXPIRY_AFTER_SECONDS));

        inventoryItemSettingList.Add(InventoryItemSetting.Create("Gold Ornament Row2 Alt2", i++, InventoryItemTypeEnum.SmallDecoration, 3)
            .SetIsUsableFor(EnumInventoryItemUsableFor.ChristmasDecoration, "")
            .SetRecipeString("10x@15+1x@6", CraftingTableType.StickyDecorationTable)
            .SetExpiry(ORNAMENT_EXPIRY_AFTER_SECONDS));

        inventoryItemSettingList.Add(InventoryItemSetting.Create("Orange Red Ornament", i++, InventoryItemTypeEnum.SmallDecoration, 1)
            .SetIsUsableFor(EnumInventoryItemUsableFor.ChristmasDecoration, "")
            .SetRecipeString("10x@15+1x@6", CraftingTableType.StickyDecorationTable)
            .SetExpiry(ORNAMENT_EXPIRY_AFTER_SECONDS));

        inventoryItemSettingList.Add(InventoryItemSetting.Create("Purple Ornament", i++, InventoryItemTypeEnum.SmallDecoration, 1)
            .SetIsUsableFor(EnumInventoryItemUsableFor.ChristmasDecoration, "")
            .SetRecipeString("10x@15+1x@6", CraftingTableType.StickyDecorationTable)
            .SetExpiry(ORNAMENT_EXPIRY_AFTER_SECONDS));

        inventoryItemSettingList.Add(InventoryItemSetting.Create("Olive Green Ornament", i++, InventoryItemTypeEnum.SmallDecoration, 1)
            .SetIsUsableFor(EnumInventoryItemUsableFor.ChristmasDecoration, "")
            .SetRecipeString("10x@15+1x@6", CraftingTableType.StickyDecorationTable)
            .SetExpiry(ORNAMENT_EXPIRY_AFTER_SECONDS));

        inventoryItemSettingList.Add(InventoryItemSetting.Create("Teal Ornament", i++, InventoryItemTypeEnum.SmallDecoration, 1)
            .SetIsUsableFor(EnumInventoryItemUsableFor.ChristmasDecoration, "")
            .SetRecipeString("10x@15+1x@6", CraftingTableType.StickyDecorationTable)
            .SetExpiry(ORNAMENT_EXPIRY_AFTER_SECONDS));

        inventoryItemSettingList.Add(InventoryItemSetting.Create("Purple Ornament Alt", i++, InventoryItemTypeEnum.SmallDecoration, 1)
            .SetIsUsableFor(EnumInventoryItemUsableFor.ChristmasDecoration, "")
            .SetRecipeString("10x@15+1x@6", CraftingTableType.StickyDecorationTable)
            .SetExpiry(ORNAMENT_EXPIRY_AFTER_SECONDS));

        inventoryItemSettingList.Add(InventoryItemSetting.Create("Pink Red Ornament", i++, InventoryItemTypeEnum.SmallDecoration, 1)
            .SetIsUsableFor(EnumInventoryItemUsableFor.ChristmasDecoration, "")
            .SetRecipeString("10x@15+1x@6", CraftingTableType.StickyDecorationTable)
            .SetExpiry(ORNAMENT_EXPIRY_AFTER_SECONDS));

        inventoryItemSettingList.Add(InventoryItemSetting.Create("Green Ornament Alt", i++, InventoryItemTypeEnum.SmallDecoration, 1)
            .SetIsUsableFor(EnumInventoryItemUsableFor.ChristmasDecoration, "")
            .SetRecipeString("10x@15+1x@6", CraftingTableType.StickyDecorationTable)
            .SetExpiry(ORNAMENT_EXPIRY_AFTER_SECONDS));

        inventoryItemSettingList.Add(InventoryItemSetting.Create("White Silver Ornament", i++, InventoryItemTypeEnum.SmallDecoration, 1)
            .SetIsUsableFor(EnumInventoryItemUsableFor.ChristmasDecoration, "")
            .SetRecipeString("10x@15+1x@6", CraftingTableType.StickyDecorationTable)
            .SetExpiry(ORNAMENT_EXPIRY_AFTER_SECONDS));

        inventoryItemSettingList.Add(InventoryItemSetting.Create("Red Heart Ornament Yellow Border", i++, InventoryItemTypeEnum.SmallDecoration, 1)
            .SetIsUsableFor(EnumInventoryItemUsableFor.ChristmasDecoration, "")
            .SetRecipeString("10x@15+1x@8", CraftingTableType.StickyDecorationTable)
            .SetExpiry(ORNAMENT_EXPIRY_AFTER_SECONDS));

        inventoryItemSettingList.Add(InventoryItemSetting.Create("Yellow Ornament Alt2", i++, InventoryItemTypeEnum.SmallDecoration, 1)
            .SetIsUsableFor(EnumInventoryItemUsableFor.ChristmasDecoration, "")
            .SetRecipeString("10x@15+1x@8", CraftingTableType.StickyDecorationTable)
            .SetExpiry(ORNAMENT_EXPIRY_AFTER_SECONDS));

        inventoryItemSettingList.Add(InventoryItemSetting.Create("Grey Angel Ornament Alt", i++, InventoryItemTypeEnum.SmallDecoration, 1)
            .SetIsUsableFor(EnumInventoryItemUsableFor.ChristmasDecoration, "")
            .SetRecipeString("10x@15+1x@8", CraftingTableType.StickyDecorationTable)
            .SetExpiry(ORNAMENT_EXPIRY_AFTER_SECONDS));

        inventoryItemSettingList.Add(InventoryItemSetting.Create("Green Thin Ornament", i++, InventoryItemTypeEnum.SmallDecoration, 1)
            .SetIsUsableFor(EnumInventoryItemUsableFor.ChristmasDecoration, "")
            .SetRecipeString("10x@15+1x@8", CraftingTableType.StickyDecorationTable)
            .SetExpiry(ORNAMENT_EXPIRY_AFTER_SECONDS));

        inventoryItemSettingList.Add(InventoryItemSetting.Create("Bue Moon Ornament", i++, InventoryItemTypeEnum.SmallDecoration, 1)
            .SetIsUsableFor(EnumInventoryItemUsableFor.ChristmasDecoration, "")
            .SetRecipeString("10x@15+1x@7", CraftingTableType.StickyDecorationTable)
            .SetExpiry(ORNAMENT_EXPIRY_AFTER_SECONDS));

        inventoryItemSettingList.Add(InventoryItemSetting.Create("Heart Ornament", i++, InventoryItemTypeEnum.SmallDecoration, 1)
            .SetIsUsableFor(EnumInventoryItemUsableFor.ChristmasDecoration, "")
            .SetRecipeString("10x@15+1x@7", CraftingTableType.StickyDecorationTable)
            .SetExpiry(ORNAMENT_EXPIRY_AFTER_SECONDS));

        inventoryItemSettingList.Add(InventoryItemSetting.Create("Blue Gift Box Ornament", i++, InventoryItemTypeEnum.SmallDecoration, 1)
            .SetIsUsableFor(EnumInventoryItemUsableFor.ChristmasDecoration, "")
            .SetRecipeString("10x@15+1x@7", CraftingTableType.StickyDecorationTable)
            .SetExpiry(ORNAMENT_EXPIRY_AFTER_SECONDS));

        inventoryItemSettingList.Add(InventoryItemSetting.Create("Light Blue Ornament Angel", i++, InventoryItemTypeEnum.SmallDecoration, 1)
            .SetIsUsableFor(EnumInventoryItemUsableFor.ChristmasDecoration, "")
            .SetRecipeString("10x@15+1x@8", CraftingTableType.StickyDecorationTable)
            .SetExpiry(ORNAMENT_EXPIRY_AFTER_SECONDS));

        inventoryItemSettingList.Add(InventoryItemSetting.Create("Teal Snowflake Ornament", i++, InventoryItemTypeEnum.SmallDecoration, 1)
            .SetIsUsableFor(EnumInventoryItemUsableFor.ChristmasDecoration, "")
            .SetRecipeString("10x@15+1x@8", CraftingTableType.StickyDecorationTable)
            .SetExpiry(ORNAMENT_EXPIRY_AFTER_SECONDS));

        inventoryItemSettingList.Add(InventoryItemSetting.Create("Blue Ornament Stars", i++, InventoryItemTypeEnum.SmallDecoration, 1)
            .SetIsUsableFor(EnumInventoryItemUsableFor.ChristmasDecoration, "")
            .SetRecipeString("10x@15+1x@8", CraftingTableType.StickyDecorationTable)
            .SetExpiry(ORNAMENT_EXPIRY_AFTER_SECONDS));

        inventoryItemSettingList.Add(InventoryItemSetting.Create("Gold Ornament Snowflake", i++, InventoryItemTypeEnum.SmallDecoration, 1)
            .SetIsUsableFor(EnumInventoryItemUsableFor.ChristmasDecoration, "")
            .SetRecipeString("10x@15+1x@8", CraftingTableType.StickyDecorationTable)
            .SetExpiry(ORNAMENT_EXPIRY_AFTER_SECONDS));

        inventoryItemSettingList.Add(InventoryItemSetting.Create("Brown Ornament Chevron", i++, InventoryItemTypeEnum.SmallDecoration, 1)
            .SetIsUsableFor(EnumInventoryItemUsableFor.ChristmasDecoration, "")
            .SetRecipeString("10x@15+1x@8", CraftingTableType.StickyDecorationTable)
            .SetExpiry(ORNAMENT_EXPIRY_AFTER_SECONDS));

        inventoryItemSettingList.Add(InventoryItemSetting.Create("Green Christmas Tree Ornament", i++, InventoryItemTypeEnum.SmallDecoration, 1)
            .SetIsUsableFor(EnumInventoryItemUsableFor.ChristmasDecoration, "")
            .SetRecipeString("10x@15+1x@8", CraftingTableType.StickyDecorationTable)
            .SetExpiry(ORNAMENT_EXPIRY_AFTER_SECONDS));

        inventoryItemSettingList.Add(InventoryItemSetting.Create("Green Christmas Tree2 Ornament", i++, InventoryItemTypeEnum.SmallDecoration, 1)
            .SetIsUsableFor(EnumInventoryItemUsableFor.ChristmasDecoration, "")
            .SetRecipeString("10x@15+1x@8", CraftingTableType.StickyDecorationTable)
            .SetExpiry(ORNAMENT_EXPIRY_AFTER_SECONDS));

        inventoryItemSettingList.Add(InventoryItemSetting.Create("Green Bell Ornament Flower", i++, InventoryItemTypeEnum.SmallDecoration, 1)
            .SetIsUsableFor(EnumInventoryItemUsableFor.ChristmasDecoration, "")
            .SetRecipeString("10x@15+1x@8", CraftingTableType.StickyDecorationTable)
            .SetExpiry(ORNAMENT_EXPIRY_AFTER_SECONDS));

        inventoryItemSettingList.Add(InventoryItemSetting.Create("Teal Ornament Stripes", i++, InventoryItemTypeEnum.SmallDecoration, 1)
            .SetIsUsableFor(EnumInventoryItemUsableFor.ChristmasDecoration, "")
            .SetRecipeString("10x@15+1x@8", CraftingTableType.StickyDecorationTable)
            .SetExpiry(ORNAMENT_EXPIRY_AFTER_SECONDS));

        inventoryItemSettingList.Add(InventoryItemSetting.Create("Purple Flower Ornament", i++, InventoryItemTypeEnum.SmallDecoration, 1)
            .SetIsUsableFor(EnumInventoryItemUsableFor.ChristmasDecoration, "")
            .SetRecipeString("10x@15+1x@8", CraftingTableType.StickyDecorationTable)
            .SetExpiry(ORNAMENT_EXPIRY_AFTER_SECONDS));

        inventoryItemSettingList.Add(InventoryItemSetting.Create("Pink Star Ornament", i++, InventoryItemTypeEnum.SmallDecoration, 1)
            .SetIsUsableFor(EnumInventoryItemUsableFor.ChristmasDecoration, "")
            .SetRecipeString("10x@15+1x@8", CraftingTableType.StickyDecorationTable)
            .SetExpiry(ORNAMENT_EXPIRY_AFTER_SECONDS));

        inventoryItemSettingList.Add(InventoryItemSetting.Create("Green Ornament Swirl", i++, InventoryItemTypeEnum.SmallDecoration, 1)
            .SetIsUsableFor(EnumInventoryItemUsableFor.ChristmasDecoration, "")
            .SetRecipeString("10x@15+1x@8", CraftingTableType.StickyDecorationTable)
            .SetExpiry(ORNAMENT_EXPIRY_AFTER_SECONDS));

        inventoryItemSettingList.Add(InventoryItemSetting.Create("Green Bell Ornament Star", i++, InventoryItemTypeEnum.SmallDecoration, 1)
            .SetIsUsableFor(EnumInventoryItemUsableFor.ChristmasDecoration, "")
            .SetRecipeString("10x@15+1x@8", CraftingTableType.StickyDecorationTable)
            .SetExpiry(ORNAMENT_EXPIRY_AFTER_SECONDS));

        inventoryItemSettingList.Add(InventoryItemSetting.Create("Orange Red Bow", i++, InventoryItemTypeEnum.SmallDecoration, 1)
            .SetIsUsableFor(EnumInventoryItemUsableFor.ChristmasDecoration, "")
            .SetRecipeString("10x@15+1x@8", CraftingTableType.StickyDecorationTable)
            .SetExpiry(ORNAMENT_EXPIRY_AFTER_SECONDS));

        inventoryItemSettingList.Add(InventoryItemSetting.Create("Holly Sprig Berries", i++, InventoryItemTypeEnum.SmallDecoration, 1)
            .SetIsUsableFor(EnumInventoryItemUsableFor.ChristmasDecoration, "")
            .SetRecipeString("10x@15+1x@8", CraftingTableType.StickyDecorationTable)
            .SetExpiry(ORNAMENT_EXPIRY_AFTER_SECONDS));

        // This entry and the four after it carry no recipe string. They keep only the use and the
        // expiry.
        inventoryItemSettingList.Add(InventoryItemSetting.Create("Blue Gift Box Orange Ribbon", i++, InventoryItemTypeEnum.SmallDecoration, 1)
            .SetIsUsableFor(EnumInventoryItemUsableFor.ChristmasDecoration, "")
            .SetExpiry(ORNAMENT_EXPIRY_AFTER_SECONDS));

        inventoryItemSettingList.Add(InventoryItemSetting.Create("Orange Balloon", i++, InventoryItemTypeEnum.SmallDecoration, 1)
            .SetIsUsableFor(EnumInventoryItemUsableFor.ChristmasDecoration, "")
            .SetExpiry(ORNAMENT_EXPIRY_AFTER_SECONDS));

        inventoryItemSettingList.Add(InventoryItemSetting.Create("Orange Yellow Firecracker", i++, InventoryItemTypeEnum.SmallDecoration, 1)
            .SetIsUsableFor(EnumInventoryItemUsableFor.ChristmasDecoration, "")
            .SetExpiry(ORNAMENT_EXPIRY_AFTER_SECONDS));

        inventoryItemSettingList.Add(InventoryItemSetting.Create("Martini Glass Olive", i++, InventoryItemTypeEnum.SmallDecoration, 1)
            .SetIsUsableFor(EnumInventoryItemUsableFor.ChristmasDecoration, "")
            .SetExpiry(ORNAMENT_EXPIRY_AFTER_SECONDS));


        inventoryItemSettingList.Add(InventoryItemSetting.Create("Yellow Candle Flame", i++, InventoryItemTypeEnum.SmallDecoration, 1)
            .SetIsUsableFor(EnumInventoryItemUsableFor.ChristmasDecoration, "")
            .SetExpiry(ORNAMENT_EXPIRY_AFTER_SECONDS));

        // The list is cached before the index is built, so during the loop below the list cache is
        // already set while the index is still being filled.
        _cachedInventoryItemSettings = inventoryItemSettingList;

        // Populate fast lookup dictionary (O(1) queries by type+spriteId)
        _cachedInventoryItemLookup = new Dictionary<(string, int), InventoryItemSetting>();
        // Indexer assignment overwrites instead of throwing on a repeated key. Since every sprite
        // id here is unique, each (type, id) key is unique too.
        foreach (var item in inventoryItemSettingList)
        {
            var key = (item.InventoryItemType, item.SpriteId);
            _cachedInventoryItemLookup[key] = item;
        }

        return _cachedInventoryItemSettings;

    }


    /// <summary>
    /// Returns the catalog entry for a (type, sprite id) pair, or null if there is none. The first
    /// call triggers the catalog build.
    /// </summary>
    public static InventoryItemSetting GetInventoryItemSettingForTypeAndSpriteId(string skChestGain_TYPE_, int frameId)
    {
        var dict = GetInventoryItemLookupDictionary();
        var key = (skChestGain_TYPE_, frameId);
        return dict.TryGetValue(key, out var item) ? item : null;
    }

    /// <summary>
    /// Callers must pass a (type, id) pair that exists in the catalog, because the lookup result is
    /// used directly. "SELL" gives a tenth of MoneyValue. Any other mode, including "BUY" and the
    /// default "NONE", gives the full value. The mode is compared by exact, case-sensitive string.
    /// </summary>
    public static int GetInventoryItemPrice(string skChestGain_TYPE_, int frameId, string mode_BUY_or_SELL_or_NONE = "NONE")
    {
        var invSetting = GetInventoryItemSettingForTypeAndSpriteId(skChestGain_TYPE_, frameId);
        double price = 0;
        if (mode_BUY_or_SELL_or_NONE == "SELL")
        {
            // Math.Round defaults to rounding halves to even. For example, 45 / 10 = 4.5 rounds to
            // 4, and 55 / 10 = 5.5 rounds to 6. A value of 3 gives 0.3, which rounds to 0 and is
            // then raised to the floor of 1.
            price = Math.Max(Math.Round(invSetting.MoneyValue / 10.0), 1);
        } else
        {
            price = invSetting.MoneyValue;
        }


        // The value is a whole number by this point, so the cast only changes its type.
        return (int)price;
    }


    /// <summary>
    /// Carry capacity: a base of 1000 plus 160 per level, with the level clamped to
    /// 1..MAX_LEVEL_PLAYER.
    /// </summary>
    public static int GetMaxWeight(int playerLevel)
    {
        int CONST_WEIGHT_IF_NAKED = 1000;
        int CONST_WEIGHT_EACH_LEVEL = 160;

        // Clamps the level to 1..5. For example, level 0 or below counts as 1, and level 9 counts
        // as 5.
        int playerLevelClamped = Math.Max(1, Math.Min(playerLevel, MAX_LEVEL_PLAYER));

        // Level 1 gives 1000 + 160 = 1160. Level 5 gives 1000 + 800 = 1800, the most it can
        // return.
        int finalWeight = CONST_WEIGHT_IF_NAKED + (playerLevelClamped * CONST_WEIGHT_EACH_LEVEL);
        return finalWeight;
    }

    /// <summary>
    /// Compact countdown text with no spaces, and zero components left out. For example, 3725 s
    /// gives "1h2m5s", 3605 gives "1h5s", 3600 gives "1h", 125 gives "2m5s", and 45 gives "45s".
    /// Zero or negative input gives "0s".
    /// </summary>
    public static string FormatTimeRemaining(int totalSeconds)
    {
        if (totalSeconds <= 0) return "0s";
        
        // Integer division splits the total. For 3725: 3725 / 3600 = 1 hour, (3725 % 3600) / 60 =
        // 125 / 60 = 2 minutes, and 3725 % 60 = 5 seconds.
        int hours = totalSeconds / 3600;
        int minutes = (totalSeconds % 3600) / 60;
        int seconds = totalSeconds % 60;
        
        var result = new System.Text.StringBuilder();
        
        if (hours > 0)
        {
            result.Append(hours).Append("h");
            // Once hours are shown, minutes and seconds are added only when non-zero. That is why
            // 3605 skips the minutes and prints "1h5s".
            if (minutes > 0 || seconds > 0)
            {
                if (minutes > 0) result.Append(minutes).Append("m");
                if (seconds > 0) result.Append(seconds).Append("s");
            }
        }
        else if (minutes > 0)
        {
            // Reached only when hours are 0 and minutes are non-zero. The seconds are still left
            // out when they are zero, so 120 gives "2m".
            result.Append(minutes).Append("m");
            if (seconds > 0) result.Append(seconds).Append("s");
        }
        else
        {
            // Reached only for totals under 60 s, so seconds are printed even though this branch
            // would also cover a zero value.
            result.Append(seconds).Append("s");
        }
        
        return result.ToString();
    }

    /// <summary>
    /// For each setting, runs MaxQuantity separate trials. Each passes when a uniform draw is at
    /// most the drop ratio, and the number of passes becomes the quantity. For example, MaxQuantity
    /// 3 with ratio 0.5 averages 1.5 units and yields nothing with probability 0.125. Settings with
    /// no passes are left out, so the result may be empty.
    /// </summary>
    public static List<SkChestGain> GetGainsFromRewardsSettings(List<RewardSetting> rewardsSettings)
    {
        // A local switch. When true, every trial passes regardless of the draw.
        bool CHEAT_MAGIC_MODE = false;

        var ret = new List<SkChestGain>();

        // A new generator is created on every call and shared by all trials in that call.
        System.Random rng = new System.Random();
        foreach (var rewardSetting in rewardsSettings)
        {
            int xQuantityPassed = 0;
            for (int i = 0; i < rewardSetting.MaxQuantity; i++)
            {
                // The same lookup repeats on every trial. If the item is missing from the catalog,
                // no trial can pass, so the setting adds nothing.
                var invItem = CommonSettings.GetInventoryItemSettingForTypeAndSpriteId(rewardSetting.InventoryItemType, rewardSetting.SpriteId);

                if (invItem != null)
                {
                    // NextDouble returns a value in [0, 1), so a ratio of 1 or more always passes.
                    double rng_dbl = rng.NextDouble();
                    double ratio_drop = invItem.DropRatio;
                    // Only a positive override replaces the catalog ratio. Zero or a negative
                    // value keeps DropRatio.
                    if (rewardSetting.OptionalOverrideRatioRarity > 0) { ratio_drop = rewardSetting.OptionalOverrideRatioRarity; }
                    if (rng_dbl <= ratio_drop || CHEAT_MAGIC_MODE)
                    {
                        xQuantityPassed++;
                    }
                }
            }

            if (xQuantityPassed > 0)
            {
                // The output is always typed "resource" whatever the setting's InventoryItemType,
                // and the sprite id is stored as text in Value.
                ret.Add(new SkChestGain()
                {
                    Quantity = xQuantityPassed,
                    Type = "resource",
                    Value = $"{rewardSetting.SpriteId}"
                });
            }
        }

        // Gains keep the order of the input settings, with zero-quantity ones removed.
        return ret;
    }
}
