/*
 * Defines item kinds for the inventory: three tables keyed by InventoryItemTypeEnum hold base
 * price, weight and stack size, and InventoryItemSetting derives its weight, stack limit, money
 * value, tier, rarity and drop ratio from its itemType and level. A setting is made by Create and
 * then refined by chained Set calls on the same instance. CreateGdbCharacterInventoryItem and
 * GetHumanReadableCharacteristicsInfo look a setting up by sprite id under the resource type
 * through CommonSettings. They turn it into a new character item or into display text, and
 * RewardSetting names one item to give.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using UnityEngine;

public static class InventoryItemTypeTables
{
    /// <summary>
    /// Base price per item type, scaled by level in MoneyValue; a type missing here is priced at 1.
    /// </summary>
    public static Dictionary<InventoryItemTypeEnum, int> BasePriceByType = new()
    {
        { InventoryItemTypeEnum.Wood, 2 },
        { InventoryItemTypeEnum.Ore, 3 },

        // ressources gathering
        { InventoryItemTypeEnum.Herb, 2 },
        { InventoryItemTypeEnum.Vegetable, 2 },
        { InventoryItemTypeEnum.Fruit, 2 },
        { InventoryItemTypeEnum.Seed, 2 },

        { InventoryItemTypeEnum.Fish, 2 },

        // crafted
        { InventoryItemTypeEnum.Potion, 10 },
        { InventoryItemTypeEnum.Equipment, 10 },
        { InventoryItemTypeEnum.Tools, 10 },

        { InventoryItemTypeEnum.Buckets, 3 },

        { InventoryItemTypeEnum.QuestItem, 1 },
        { InventoryItemTypeEnum.SmallDecoration, 1 }
    };

    /// <summary>
    /// Read by Weight; a type missing here weighs 1, and QuestItem weighs 0.
    /// </summary>
    public static Dictionary<InventoryItemTypeEnum, int> BaseWeightByType = new()
    {
        { InventoryItemTypeEnum.Wood, 2 },
        { InventoryItemTypeEnum.Ore, 3 },

        // ressources gathering
        { InventoryItemTypeEnum.Herb, 1 },
        { InventoryItemTypeEnum.Vegetable, 1 },
        { InventoryItemTypeEnum.Fruit, 1 },
        { InventoryItemTypeEnum.Seed, 1 },

        { InventoryItemTypeEnum.Fish, 2 },

        // crafted
        { InventoryItemTypeEnum.Potion, 1 },
        { InventoryItemTypeEnum.Equipment, 5 },
        { InventoryItemTypeEnum.Tools, 5 },

        { InventoryItemTypeEnum.Buckets, 3 },

        { InventoryItemTypeEnum.QuestItem, 0 },
        { InventoryItemTypeEnum.SmallDecoration, 1 }
    };

    /// <summary>
    /// Read by MaxStackableItems, which CommonUtilityInventory uses to split gains into stacks; a
    /// value of 1 puts each item in its own stack.
    /// </summary>
    public static Dictionary<InventoryItemTypeEnum, int> BaseMaxStackByType = new()
    {
        { InventoryItemTypeEnum.Wood, 100 },
        { InventoryItemTypeEnum.Ore, 50 },

        // ressources gathering
        { InventoryItemTypeEnum.Herb, 100 },
        { InventoryItemTypeEnum.Vegetable, 50 },
        { InventoryItemTypeEnum.Fruit, 50 },
        { InventoryItemTypeEnum.Seed, 100 },

        { InventoryItemTypeEnum.Fish, 50 },

        // crafted
        { InventoryItemTypeEnum.Potion, 20 },
        { InventoryItemTypeEnum.Equipment, 1 },
        { InventoryItemTypeEnum.Tools, 1 },

        { InventoryItemTypeEnum.Buckets, 20 },

        { InventoryItemTypeEnum.QuestItem, 1 },
        { InventoryItemTypeEnum.SmallDecoration, 50 }
    };
}

[Serializable]
public class InventoryItemSetting
{
    // MainDefinition
    public string InventoryItemType;
    public string Name;
    public int SpriteId;
    public int level = 1;
    /// <summary>
    /// Ceiling of level / 20, clamped to 1..5: level 1 gives 1, 20 gives 1, 21 gives 2, 0 or below
    /// gives 1, and 120 gives 5.
    /// </summary>
    public int Tier => Math.Max(1, Math.Min(5, (int)Math.Ceiling(level / 20.0)));

    // Game Mechanics
    public InventoryItemTypeEnum itemType;

    public int Weight {
        get {
            if (InventoryItemTypeTables.BaseWeightByType.ContainsKey(itemType))
            {
                return InventoryItemTypeTables.BaseWeightByType[itemType];
            }
            return 1;
        }
    }
    public int MaxStackableItems
    {
        get
        {
            if (InventoryItemTypeTables.BaseMaxStackByType.ContainsKey(itemType))
            {
                return InventoryItemTypeTables.BaseMaxStackByType[itemType];
            }
            return 1;
        }
    }
    /// <summary>
    /// The multiplier grows with every level, not by tier: 1 + level / 20. Example: Ore at level 40
    /// is 3 × 3 = 9; Equipment at level 40 is 10 × 3 × 0.5 = 15; a QuestItem stays at its base. The
    /// value is clamped to 1..1000 and rounded with Math.Round, which rounds halves to even, so
    /// Wood at level 5 (2 × 1.25 = 2.5) is worth 2.
    /// </summary>
    public int MoneyValue
    {
        get
        {
            double tierMultiplier = 1 + (level / 20.0);
            int baseMoneyValue = 1;
            if (InventoryItemTypeTables.BasePriceByType.ContainsKey(itemType))
            {
                baseMoneyValue = InventoryItemTypeTables.BasePriceByType[itemType];
            }
            double value;
            if (itemType == InventoryItemTypeEnum.Equipment)
            {
                value = (baseMoneyValue * tierMultiplier) * .5; // slow inflation for equipped items player will be forced to find new usable one after some time
            }
            else if (itemType == InventoryItemTypeEnum.QuestItem)
            {
                value = baseMoneyValue; // no inflation
            }
            else
            {
                value = (baseMoneyValue * tierMultiplier); // inflation
            }
            value = Math.Max(1.0, Math.Min(1000.0, value));
            return (int)Math.Round(value);
        }
    }
    /// <summary>
    /// Bands of 20 levels; for every integer level this matches Tier.
    /// </summary>
    public int Rarity {
        get {
            if (level <= 20)
                return 1;
            else if (level <= 40)
                return 2;
            else if (level <= 60)
                return 3;
            else if (level <= 80)
                return 4;
            else
                return 5;
        }
    }
    /// <summary>
    /// Higher rarity drops less often, from 15% at rarity 1 down to 1% at rarity 5.
    /// </summary>
    public double DropRatio
    {
        get
        {
            switch (Rarity)
            {
                case 1:
                    return 0.15;
                case 2:
                    return 0.1;
                case 3:
                    return 0.05;
                case 4:
                    return 0.03;
                case 5:
                    return 0.01;
                default:
                    return 0.1;
            }
        }
    }
    public EnumInventoryItemUsableFor usableFor;
    public string usableParam = "";

    public string recipeString;
    public CraftingTableType? craftingTableType;

    /// <summary>
    /// Stays null until SetDurabilityUsage; CreateGdbCharacterInventoryItem writes durability
    /// metadata only when it is above 0.
    /// </summary>
    public int? initialDurability = null;
    public float? percentageDurabilityForEachUse = null;

    /// <summary>
    /// When null or 0, GetHumanReadableCharacteristicsInfo prints no speed line.
    /// </summary>
    public float? speedHarvestingMultiplier0To100Percentage = null;

    public int? gatheringDurationInSeconds = null;
    /// <summary>
    /// Stays -1 until SetIsNaturalResource sets a respawn delay.
    /// </summary>
    public int naturalResourceRespawnSeconds = -1;
    public RewardSetting naturalResourceRewardSetting = null;

    public int? expiryDurationInSeconds = null;

    // harvest only
    public int? TotalTimeToGrowInSeconds = null;

    /// <summary>
    /// InventoryItemType is always resource here, which is the type that the lookups by sprite id
    /// in this class search under.
    /// </summary>
    public static InventoryItemSetting Create(string name, int spriteId, InventoryItemTypeEnum itemType, int level = 1)
    {
        string inventoryItemType = "resource";
        return new InventoryItemSetting
        {
            Name = name,
            InventoryItemType = inventoryItemType,
            SpriteId = spriteId,
            itemType = itemType,
            level = level
        };
    }

    /// <summary>
    /// Each Set method changes this instance and returns it, so calls chain after Create.
    /// </summary>
    public InventoryItemSetting SetIsUsableFor(EnumInventoryItemUsableFor usableFor = EnumInventoryItemUsableFor.None, string usableParam = "")
    {
        this.usableFor = usableFor;
        this.usableParam = usableParam;
        return this;
    }
    
    public InventoryItemSetting SetGrowthTotalSeconds(int totalTimeToGrowInSeconds)
    {
        TotalTimeToGrowInSeconds = totalTimeToGrowInSeconds;
        return this;
    }

    public InventoryItemSetting SetRecipeString(string recipeString, CraftingTableType craftingTableType)
    {
        this.recipeString = recipeString;
        this.craftingTableType = craftingTableType;
        return this;
    }

    /// <summary>
    /// The default sprite id of -1 makes the reward the item itself; the reward gives at most one
    /// item, with its rarity ratio overridden to 1.0.
    /// </summary>
    public InventoryItemSetting SetIsNaturalResource(int respawnSeconds, int gatheringDurationInSeconds, int spriteId = -1)
    {
        naturalResourceRespawnSeconds = respawnSeconds;
        this.gatheringDurationInSeconds = gatheringDurationInSeconds;
        if (spriteId == -1)
            spriteId = SpriteId;
        naturalResourceRewardSetting = new RewardSetting
        {
            SpriteId = spriteId,
            MaxQuantity = 1,
            OptionalOverrideRatioRarity = 1.0,
            InventoryItemType = "resource"
        };
        return this;
    }

    /// <summary>
    /// Durability starts at 100, which GetHumanReadableCharacteristicsInfo shows as a percentage.
    /// </summary>
    public InventoryItemSetting SetDurabilityUsage(float percentageForEachUse)
    {
        initialDurability = 100;
        percentageDurabilityForEachUse = percentageForEachUse;
        return this;
    }
    public InventoryItemSetting SetSpeedHarvestMultiplier(float percentageFaster0To100)
    {
        speedHarvestingMultiplier0To100Percentage = percentageFaster0To100;
        return this;
    }

    public InventoryItemSetting SetExpiry(int expiryDurationInSeconds)
    {
        this.expiryDurationInSeconds = expiryDurationInSeconds;
        return this;
    }

    /// <summary>
    /// The setting must exist, since a null lookup result throws at the durability check. Type and
    /// sprite id come from the setting, and quantity is not capped here. Uuid and playername are
    /// left for the caller, which AddInventoryResourceItemMemoryOnly fills in. A durable tool gets
    /// metadata like {"durability":100}.
    /// </summary>
    public static GdbCharacterInventoryItem CreateGdbCharacterInventoryItem(int spriteId, int quantity = 1)
    {
        InventoryItemSetting setting = CommonSettings.GetInventoryItemSettingForTypeAndSpriteId("resource", spriteId);
        string metadata = null;
        if (setting.initialDurability > 0)
            metadata = JsonConvert.SerializeObject(new { durability = setting.initialDurability });

        return new GdbCharacterInventoryItem
        {
            type = setting.InventoryItemType,
            sprite_id = setting.SpriteId,
            quantity = quantity,
            metadata = metadata,
        };
    }

    /// <summary>
    /// Builds one line per known trait: a harvest speed of 25 gives +25% harvesting speed, and a
    /// durability value in the item's metadata gives Durability: N%. A null item gives an empty
    /// string, and empty metadata skips the durability line.
    /// </summary>
    public static string GetHumanReadableCharacteristicsInfo(GdbCharacterInventoryItem inventoryItem)
    {
        if (inventoryItem == null)
        {
            return "";
        }
        InventoryItemSetting setting = CommonSettings.GetInventoryItemSettingForTypeAndSpriteId("resource", inventoryItem.sprite_id);
        string text = "";
        if (setting.speedHarvestingMultiplier0To100Percentage > 0f)
        {
            text += "+" + setting.speedHarvestingMultiplier0To100Percentage + "% harvesting speed\n";
        }

        if (string.IsNullOrEmpty(inventoryItem.metadata))
        {
            return text;
        }
        object obj = inventoryItem.ReadMetadataIfExists("durability", MetadataValueType.Float);
        if (obj != null)
        {
            float valueDurability = (float)obj;
            text = text + "Durability: " + valueDurability + "%\n";
        }
        return text;
    }
}

/// <summary>
/// One reward: InventoryItemType and SpriteId pick the item and MaxQuantity caps the count.
/// SetIsNaturalResource fills one in with a quantity of 1.
/// </summary>
[Serializable]
public class RewardSetting
{
    // MainDefinition
    public string InventoryItemType; // used to know which type of inventory item to search in CommonSettings.inventoryItemSettings (ex: resource)
    public int SpriteId; // used to know which specific inventory item to pick in CommonSettings.inventoryItemSettings (ex: wood)

    // Chances of reward
    public int MaxQuantity;               // maximum number of items to give
    public double OptionalOverrideRatioRarity; // between 0.0 to 1.0
}
