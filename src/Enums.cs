/*
 * Declares the game's enums: user roles and the role sets used by commands, chat channel kinds,
 * sound effects, clothing slots, item uses and types, crafting tables, item sprite ids, effect
 * kinds, and Unity tag and layer names. A member without an initializer takes the previous
 * member's value plus one, starting from 0, so inserting or moving a member renumbers every member
 * after it.
 */
using System;

// The game's enums. Numbers are given only where the code forces them (see the comments).

public enum EnumUserRole
{
    /// <summary>
    /// GUEST is 0 and ADMINTECH is 7, in the order written.
    /// </summary>
    GUEST,
    USER,
    AUTHENTICATED,
    ANIMATOR,
    MODO,
    SUPERMODO,
    ADMIN,
    ADMINTECH
}

public enum EnumMultipleRoles
{
    ALL,
    ADMIN_MODO_ANIMATOR = ALL, // the commands name this set, the constructor of ChatCommandSettings reads it as ALL
    /// <summary>
    /// Counting resumes from the alias's 0, so ADMIN_MODO is 1, ADMIN 2, ADMIN_ANIMATOR 3, EVERYONE
    /// 4 and EVERYONE_EXCEPT_GUEST 5; the value 0 has two names, and ToString on it may return
    /// either one.
    /// </summary>
    ADMIN_MODO,
    ADMIN,
    ADMIN_ANIMATOR,
    EVERYONE,
    EVERYONE_EXCEPT_GUEST
}

public enum EnumCanalMessageType
{
    ROOM,
    ROOM_FAR_AWAY,
    GLOBAL,
    INFO_GAME,
    PRIVATE_MESSAGE,
    ERROR,
    SYSTEM
}

public enum EnumSfx
{
    OPEN_PANEL,
    CLOSE_PANEL,
    OPEN_CRAFTING_TABLE,
    OPEN_CRAFTING_TABLE_ANVIL,
    BUTTON_ACTION_CLICK,
    CRAFT_FAILED,
    CRAFT_SUCCESS,
    SPEND_MONEY_COIN_BUY_STUFF,
    WON_COIN,
    DAMAGE_MONSTER,
    ENTER_WATER,
    WATER_SPLASH,
    CHARACTER_JUMP,
    MESSAGE_BUBBLE_ROOM,
    MESSAGE_GLOBAL_OR_DM
}

public enum EnumClothType
{
    HAT,
    HAIRCUP,
    GLASSES,
    CAPE,
    TSHIRT,
    LEFT_GLOVE,
    RIGHT_GLOVE,
    PANTS,
    LEFT_SHOE,
    RIGHT_SHOE,
    TATTOO_FACE,
    SKIN_COLOR
}

public enum EnumInventoryItemUsableFor
{
    None = 0, // an item that never called SetIsUsableFor keeps 0
    /// <summary>
    /// Counting goes on from None, so SetPlayerEffectColor is 1 and ChristmasDecoration is 9.
    /// </summary>
    SetPlayerEffectColor,
    HealLife,
    Transparency,
    ChangeCharacterSpeed,
    SizeUp,
    Teleportation,
    RegenEnergy,
    SizeDown,
    ChristmasDecoration
}

public enum InventoryItemTypeEnum
{
    Wood,
    Ore,
    Herb,
    Vegetable,
    Fruit,
    Seed,
    Fish,
    Potion,
    Equipment,
    Tools,
    Buckets,
    QuestItem,
    SmallDecoration
}

public enum CraftingTableType
{
    CraftingTable,
    AlchemyTable,
    AnvilTable,
    StickyDecorationTable
}

public enum RecipeRarity
{
    Common,
    Uncommon,
    Rare,
    Epic,
    Legendary
}

public enum MetadataValueType
{
    Float,
    Int,
    String
}

public enum EnumTargetType
{
    resource // compared with the items' type strings
}

public enum EnumItemId
{
    SEED_ECALUPTOS
}

public enum EnumLogLevel
{
    NORMAL
}

public enum EnumPremiumType
{
}

public enum ApplyEffectType
{
    SET_COLOR,
    SET_SIZE,
    SET_OPACITY,
    SET_RESET,
    SET_FLIP_VERTICAL,
    SET_MAGIC_INSECT
}

public enum SkSpecialCommand
{
}

public enum SkRoomServerPrefabTypeId
{
}

/// <summary>
/// Sprite ids of the item table (CommonSettings.GetServerInventoryItemSettings): the value is the item's position there.
/// </summary>
public enum EnumRessourcesSpriteId
{
    NONE = -1,
    SEED_ECALYPTUS = 0,
    RED_MUSHROOM = 2,
    STONE = 3,
    YOUNG_ORANGE_FLOWER = 4,
    GREEN_LEAF = 11,
    FLOWER_STEM = 12,
    SEED_TOMATO = 14,
    WOOD_RESOURCE = 15,
    SEED_TREE_WOOD = 16,
    BUCKET_EMPTY = 42,
    BUCKET_FULL = 43,
    RESOURCES_INTER__ROCK_BREAKER__IN_BAG__BASIC = 45,
    RESOURCES_INTER__ROCK_BREAKER__IN_BAG__METAL = 48,
    RESOURCES_INTER__ROCK_BREAKER__IN_BAG__CRYSTAL = 51,
    RESOURCES_INTER__ROCK_BREAKER__IN_BAG__DIAMOND = 54,
    BONE = 140,
    /// <summary>
    /// Counting resumes after BONE's 140: WOOD_PLANK_RESOURCE is 141, and so on up to LOG_RESOURCE
    /// at 146.
    /// </summary>
    WOOD_PLANK_RESOURCE,
    FEATHER_RESOURCE,
    STRING,
    FIRE_RESOURCE,
    STICK_RESOURCE,
    LOG_RESOURCE
}

public class TagManager
{
    public enum Tags
    {
        Water,
        JumpUpAllowed,
        PaintBucket
    }
}

public class LayerManager
{
    public enum SpecialLayers
    {
        /// <summary>
        /// These are Unity layer indices (0 to 31); a LayerMask for one of them is 1 shifted left
        /// by that index, so 1024 for Ground.
        /// </summary>
        Default = 0,
        Passover = 8,
        Spawner = 9,
        Ground = 10 // the map's floor and sides
    }
}
