/*
 * Builds growth and reward settings for seed ids and returns the one that matches a requested id.
 * GetPlantExtraSetting first asks CommonSettings for the "resource" inventory item setting of that
 * id and returns null if there is none. It then builds a new list of three seed entries on every
 * call, gives all three that one item's grow time, and picks the match with List.Find. SeedsList
 * is shared static state that names the same three seed ids. README reads these members and calls
 * both lookups, and it keeps none of the results.
 */
using System.Collections.Generic;
using UnityEngine;


public class CommonPlantsSeedsSettings
{
    #region KeySettingsToReproduceInScene

    /// <summary>
    /// Public, static and mutable, so every caller shares it. It holds the same three ids that
    /// GetPlantExtraSetting builds entries for. A seed added here without a matching entry there
    /// gets null from that lookup.
    /// </summary>
    public static List<EnumRessourcesSpriteId> SeedsList = new List<EnumRessourcesSpriteId>
    {
        EnumRessourcesSpriteId.SEED_ECALYPTUS,
        EnumRessourcesSpriteId.SEED_TOMATO,
        EnumRessourcesSpriteId.SEED_TREE_WOOD
    };
    private static void README()
    {
        PlantExtraSetting plantExtraSetting = GetPlantExtraSetting(EnumRessourcesSpriteId.SEED_ECALYPTUS);

        List<EnumRessourcesSpriteId> seedsKeyList = SeedsList;
        CommonSettings.GetNPCMerchantItemsForSale("Kiro");
    }
    #endregion KeySettingsToReproduceInScene

    #region TWEAK

    /// <summary>
    /// Returns null in two cases: the inventory lookup finds nothing, or the id is not one of the
    /// three seeds. For example, BONE may have an inventory setting, but Find still returns null
    /// for it.
    /// </summary>
    public static PlantExtraSetting GetPlantExtraSetting(EnumRessourcesSpriteId spriteRessourceId)
    {
        // The grow time comes from the requested id's item and is copied into all three entries.
        // Only the entry that matches that id is returned, so each result carries its own seed's
        // grow time.
        InventoryItemSetting inventoryItemSettingForTypeAndSpriteId = CommonSettings.GetInventoryItemSettingForTypeAndSpriteId("resource", (int)spriteRessourceId);
        if (inventoryItemSettingForTypeAndSpriteId == null)
        {
            return null;
        }
        // A new list and new objects are built on each call. Changes a caller makes to a returned
        // setting therefore never reach later calls.
        List<PlantExtraSetting> plantExtraSettings = new List<PlantExtraSetting>();
        plantExtraSettings.Add(new PlantExtraSetting()
        {
            KeySeedPlant = EnumRessourcesSpriteId.SEED_ECALYPTUS,
            TotalTimeToGrowInSeconds = (int)inventoryItemSettingForTypeAndSpriteId.TotalTimeToGrowInSeconds,
            GainsSettings = new RewardSetting[]
            {
                new RewardSetting
                {
                    // Each RewardSetting is its own row. BONE appears twice, once with MaxQuantity
                    // 1 at ratio 0.75 and once with MaxQuantity 2 at ratio 0.52.
                    SpriteId = (int)EnumRessourcesSpriteId.BONE,
                    MaxQuantity = 1,
                    OptionalOverrideRatioRarity = 0.75,
                    InventoryItemType = "resource"
                },
                new RewardSetting
                {
                    SpriteId = (int)EnumRessourcesSpriteId.BONE,
                    MaxQuantity = 2,
                    OptionalOverrideRatioRarity = 0.52,
                    InventoryItemType = "resource"
                },
                new RewardSetting
                {
                    SpriteId = (int)EnumRessourcesSpriteId.WOOD_RESOURCE,
                    MaxQuantity = 2,
                    OptionalOverrideRatioRarity = 0.8,
                    InventoryItemType = "resource"
                },
                new RewardSetting
                {
                    SpriteId = (int)EnumRessourcesSpriteId.WOOD_PLANK_RESOURCE,
                    MaxQuantity = 2,
                    OptionalOverrideRatioRarity = 0.8,
                    InventoryItemType = "resource"
                },
                new RewardSetting
                {
                    SpriteId = (int)EnumRessourcesSpriteId.FEATHER_RESOURCE,
                    MaxQuantity = 1,
                    OptionalOverrideRatioRarity = 0.8,
                    InventoryItemType = "resource"
                }
            }
        });
        // The tomato entry has four reward rows; STRING repeats the 1-at-0.75 and 2-at-0.52
        // pattern.
        plantExtraSettings.Add(new PlantExtraSetting()
        {
            KeySeedPlant = EnumRessourcesSpriteId.SEED_TOMATO,
            TotalTimeToGrowInSeconds = (int)inventoryItemSettingForTypeAndSpriteId.TotalTimeToGrowInSeconds,
            GainsSettings = new RewardSetting[]
            {
                new RewardSetting
                {
                    SpriteId = (int)EnumRessourcesSpriteId.STRING,
                    MaxQuantity = 1,
                    OptionalOverrideRatioRarity = 0.75,
                    InventoryItemType = "resource"
                },
                new RewardSetting
                {
                    SpriteId = (int)EnumRessourcesSpriteId.STRING,
                    MaxQuantity = 2,
                    OptionalOverrideRatioRarity = 0.52,
                    InventoryItemType = "resource"
                },
                new RewardSetting
                {
                    SpriteId = (int)EnumRessourcesSpriteId.FIRE_RESOURCE,
                    MaxQuantity = 2,
                    OptionalOverrideRatioRarity = 0.8,
                    InventoryItemType = "resource"
                },
                new RewardSetting
                {
                    SpriteId = (int)EnumRessourcesSpriteId.FEATHER_RESOURCE,
                    MaxQuantity = 1,
                    OptionalOverrideRatioRarity = 0.8,
                    InventoryItemType = "resource"
                }
            }
        });
        // The tree wood entry has three reward rows; STICK_RESOURCE repeats the same two-tier
        // pattern.
        plantExtraSettings.Add(new PlantExtraSetting()
        {
            KeySeedPlant = EnumRessourcesSpriteId.SEED_TREE_WOOD,
            TotalTimeToGrowInSeconds = (int)inventoryItemSettingForTypeAndSpriteId.TotalTimeToGrowInSeconds,
            GainsSettings = new RewardSetting[]
            {
                new RewardSetting
                {
                    SpriteId = (int)EnumRessourcesSpriteId.STICK_RESOURCE,
                    MaxQuantity = 1,
                    OptionalOverrideRatioRarity = 0.75,
                    InventoryItemType = "resource"
                },
                new RewardSetting
                {
                    SpriteId = (int)EnumRessourcesSpriteId.STICK_RESOURCE,
                    MaxQuantity = 2,
                    OptionalOverrideRatioRarity = 0.52,
                    InventoryItemType = "resource"
                },
                new RewardSetting
                {
                    SpriteId = (int)EnumRessourcesSpriteId.LOG_RESOURCE,
                    MaxQuantity = 2,
                    OptionalOverrideRatioRarity = 0.8,
                    InventoryItemType = "resource"
                }
            }
        });

        // Find returns the first entry whose KeySeedPlant equals the id, or null when none does.
        // If two entries shared a key, the earlier one would win.
        return plantExtraSettings.Find(item => item.KeySeedPlant == spriteRessourceId);
    }

    /// <summary>
    /// Plain holder for one seed's key, its grow time in whole seconds and its reward rows.
    /// </summary>
    public class PlantExtraSetting
    {
        public EnumRessourcesSpriteId KeySeedPlant;
        public int TotalTimeToGrowInSeconds;
        public RewardSetting[] GainsSettings;
    }

    #endregion TWEAK
}
