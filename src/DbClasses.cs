/*
* This file contains the database classes for the server.
*/
using System;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SQLite;
using System.Collections.Generic;
using UnityEngine;

[Table("users")]
public class DbUser
{
    /// <summary>
    /// SQLite fills Id on insert, so a new DbUser should leave it at 0 until it is stored.
    /// </summary>
    [PrimaryKey, AutoIncrement, Indexed]
    public int Id { get; set; }
    /// <summary>
    /// The index speeds lookups by name but is not declared unique, so duplicate usernames are not
    /// stopped here.
    /// </summary>
    [Indexed]
    public string Username { get; set; }
    public string Password { get; set; }
    public DateTime LastLogin { get; set; }
    public float CurrentX { get; set; }
    public float CurrentY { get; set; }
    public string Room { get; set; }
    public int Money { get; set; }
    public int Techtron { get; set; }
    public int Role { get; set; }
    public string SkinConfig { get; set; }
    public int Gender { get; set; }
    public int XP { get; set; }
    /// <summary>
    /// The setter is internal, so code outside this assembly can read HP but not assign it; the
    /// same applies to Energy and IsPVPMode.
    /// </summary>
    public float HP { get; internal set; }
    public float Energy { get; internal set; }
    public bool IsPVPMode { get; internal set; }
}

[Table("user_inventories")]
public class DbUserInventory
{
    [PrimaryKey, AutoIncrement, Indexed]
    public int Id { get; set; }
    /// <summary>
    /// Indexed so that all of one user's inventory rows can be fetched by this value.
    /// </summary>
    [Indexed]
    public int UserId { get; set; }
    public string ContainerId { get; set; }
    public int ItemId { get; set; }
    public int Quantity { get; set; }
}

public class GdbModels {}

[Serializable]
public class GdbCharacterQuest
{
    /// <summary>
    /// Value of status that marks a finished quest record.
    /// </summary>
    public static string STATUS_FINISHED = "FINISHED";

    public string uuid;
    public string playername;
    public string quest_uuid;
    /// <summary>
    /// Current step within the quest's steps array.
    /// </summary>
    public int quest_step_id;
    public string quest_global_key;
    public string status;
}

[Serializable]
public class GdbCharacterStat
{
    public string uuid;
    public string playername;
    public string stat_key;
    /// <summary>
    /// Lifetime counter for one stat_key of one player; as a ulong it can never go negative.
    /// </summary>
    public ulong stat_value;
    public DateTime created;
    public DateTime modified;
}

[Serializable]
public class GdbCharacterDailyStat
{
    /// <summary>
    /// Daily variant of the stat counter, keyed additionally by stat_date.
    /// </summary>
    public string uuid;
    public string playername;
    public string stat_key;
    public DateTime stat_date;
    public ulong stat_value;
    public DateTime created;
    public DateTime modified;
}

[Serializable]
public class GdbCharacterEvent
{
    public ulong id;
    public string playername;
    public string event_key;
    /// <summary>
    /// Nullable, so an event may carry no numeric value at all.
    /// </summary>
    public long? event_value;
    public string meta;
    public string source;
    public DateTime created_at;
}

[Serializable]
public class GdbCharacterAchievement
{
    public string uuid;
    public string playername;
    public string achievement_uuid;
    public int progress;
    public string state;
    /// <summary>
    /// Left at default(DateTime) while unset; SkCharacterAchievement.FromGdb turns that default
    /// into "".
    /// </summary>
    public DateTime unlocked_at;
    public DateTime reward_claimed_at;
    public DateTime created;
    public DateTime modified;
}

[Serializable]
public class GdbAchievement
{
    public string uuid;
    public string name;
    public string name_fr;
    public string description;
    public string description_fr;
    /// <summary>
    /// The achievement targets the stat named here reaching stat_target_value.
    /// </summary>
    public string stat_target_key;
    public ulong stat_target_value;
    public string category;
    public string type;
    public string config_json;
    /// <summary>
    /// Kept as a string; Create stores "1".
    /// </summary>
    public string is_active;
    public DateTime created;
    public DateTime updated;

    public string GetLocalizedName(string language = "en")
    {
        // French is used only when "fr" is requested and a French name exists, so an empty name_fr
        // falls back to English. A null English name becomes "", so the result is never null.
        if (language == "fr" && !string.IsNullOrEmpty(name_fr)) return name_fr;
        return name ?? "";
    }

    public string GetLocalizedDescription(string language = "en")
    {
        if (language == "fr" && !string.IsNullOrEmpty(description_fr)) return description_fr;
        return description ?? "";
    }

    public static GdbAchievementBuilder Create(string name, string stat_target_key, ulong stat_target_value, string category)
    {
        // The uuid is derived only from key and target, so key "K" with target 100 gives
        // "K_TARGET_100", and the same pair always yields the same uuid.
        string uuid = $"{stat_target_key}_TARGET_{stat_target_value}";
        // Both descriptions come from the stat key's display strings, one per language; the French
        // name stays null until setNameFR is called.
        string description = SvCharacterStatsKeyStats.GetAchievementDisplayString(stat_target_key, "en");
        string description_fr = SvCharacterStatsKeyStats.GetAchievementDisplayString(stat_target_key, "fr");
        var achievement = new GdbAchievement
        {
            uuid = uuid,
            name = name,
            description = description,
            description_fr = description_fr,
            stat_target_key = stat_target_key,
            stat_target_value = stat_target_value,
            category = category,
            type = "general",
            config_json = "{}",
            is_active = "1",
            created = DateTime.UtcNow,
            updated = DateTime.UtcNow
        };

        return new GdbAchievementBuilder(achievement);
    }
}

// Builder
public class GdbAchievementBuilder
{
    /// <summary>
    /// Wraps one achievement and mutates it in place; Build and the implicit conversion return that
    /// same object, so a setNameFR call made after Build still changes it.
    /// </summary>
    private GdbAchievement _achievement;
    public GdbAchievementBuilder(GdbAchievement achievement)
    {
        _achievement = achievement;
    }

    public GdbAchievementBuilder setNameFR(string frenchName)
        {
            // Returns this so the call chains after Create, and the result can be assigned
            // straight to a GdbAchievement.
            _achievement.name_fr = frenchName;
            return this;
        }

    public GdbAchievement Build() => _achievement;
    /// <summary>
    /// Lets a builder stand wherever a GdbAchievement is expected without calling Build; a null
    /// builder throws NullReferenceException.
    /// </summary>
    public static implicit operator GdbAchievement(GdbAchievementBuilder builder) => builder._achievement;
}

[System.Serializable]
public class GdbCharacterInventoryItem
{
    public string uuid;
    public string playername;
    public string type; // "resource", "recipe"
    public int sprite_id;
    public int quantity;
    public string metadata;
    public int order_index;

    public static GdbCharacterInventoryItem OneRessourceItem(EnumRessourcesSpriteId sprite_id)
    {
        // Casts the enum to its int sprite id and defers to the int overload.
        return OneRessourceItem((int)sprite_id);
    }

    public static GdbCharacterInventoryItem OneRessourceItem(int sprite_id)
    {
        // Returns null when no "resource" setting exists for the sprite id. The setting found is
        // used only as that check and is not passed on.
        var ResourceSetting = CommonSettings.GetInventoryItemSettingForTypeAndSpriteId("resource", sprite_id);
        if (ResourceSetting == null) return null;

        // Otherwise builds a single unit, quantity 1.
        return InventoryItemSetting.CreateGdbCharacterInventoryItem(sprite_id, 1);
    }


    public object ReadMetadataIfExists(string MetadataInventoryItemKey, MetadataValueType valueType)
    {
        return ReadMetadataIfExists(this.metadata, MetadataInventoryItemKey, valueType);
    }


    /// <summary>
    /// Returns null when metadata is null or empty, when parsing fails (any exception in the block
    /// is swallowed), when the key is absent, or when the value does not parse as the requested
    /// type. Example: with {"durability": 42.5}, Float returns a boxed 42.5f, while Int fails on
    /// "42.5" and returns null. The result is boxed, so callers must cast it.
    /// </summary>
    public static object ReadMetadataIfExists(string metadata, string MetadataInventoryItemKey, MetadataValueType valueType)
    {
        if (!string.IsNullOrEmpty(metadata))
        {
            try
            {
                var jsonMetaData = JObject.Parse(metadata);
                if (jsonMetaData[MetadataInventoryItemKey] != null)
                {
                    string value = jsonMetaData[MetadataInventoryItemKey].ToString();
                    switch (valueType)
                    {
                        case MetadataValueType.Float:
                            if (float.TryParse(value, out float fValue))
                                return fValue;
                            break;
                        case MetadataValueType.Int:
                            if (int.TryParse(value, out int iValue))
                                return iValue;
                            break;
                        case MetadataValueType.String:
                            return value;
                    }
                }
            }
            catch { }
        }
        return null;
    }

    /// <summary>
    /// Missing or unparseable metadata yields a fresh empty object, so the next UpdateMetadata
    /// replaces invalid text instead of failing.
    /// </summary>
    public JObject GetMetadataObjectForUpdate()
    {
        if (string.IsNullOrEmpty(this.metadata))
        {
            return new JObject();
        }
        try
        {
            return JObject.Parse(this.metadata);
        }
        catch
        {
            return new JObject();
        }
    }
    /// <summary>
    /// Read-modify-write of one key: other keys are kept, this one is added or overwritten, and the
    /// whole object is written back as JSON text.
    /// </summary>
    public void UpdateMetadata(string MetadataInventoryItemKey, object value)
    {
        var metadataObject = GetMetadataObjectForUpdate();
        metadataObject[MetadataInventoryItemKey] = JToken.FromObject(value);
        this.metadata = metadataObject.ToString();
    }
}

/// <summary>
/// Static helpers that change a player's inventory list in memory; nothing here stores the change.
/// </summary>
public class GdbCharacterInventoryItemLocalManager
{

    /// <summary>
    /// Change the durability of the tool that is going to be used.
    /// If there are several tools for the same item, the first one will be used (with the lowest durability percentage)
    /// <param name="inventoryItems">Player private inventory</param>
    /// <param name="toolSpriteId">id that is the tool</param>
    /// </summary>
    public static void UpdateToolDurabilityOnHarvestStart(List<GdbCharacterInventoryItem> inventoryItems, int toolSpriteId)
    {

        var toolConfiguration = CommonSettings.GetInventoryItemSettingForTypeAndSpriteId("resource", toolSpriteId);

        // Does nothing when the tool has no "resource" setting or its wear per use is missing or
        // not positive.
        if (toolConfiguration == null || !toolConfiguration.percentageDurabilityForEachUse.HasValue || toolConfiguration.percentageDurabilityForEachUse <= 0f)
        {
            return;
        }

        // Only "resource" stacks with the tool's sprite id can be worn down.
        var toolInstances = inventoryItems
            .Where(item => item.sprite_id == toolSpriteId && item.type == "resource")
            .ToList();

        if (toolInstances.Count == 0)
        {
            return;
        }

        GdbCharacterInventoryItem selectedTool = null;
        // Starting at float.MaxValue ensures the first tool read always becomes the selection.
        var lowestDurability = float.MaxValue;

        foreach (var tool in toolInstances)
        {
            var durability = 100f;
            // A tool without readable durability counts as 100; the boxed float or the boxed
            // fallback is cast back to float.
            durability = (float)(tool.ReadMetadataIfExists("durability", MetadataValueType.Float) ?? durability);
            // The strict comparison keeps the earlier item on ties: durabilities 80, missing
            // (100), 80 select the first 80.
            if (durability < lowestDurability)
            {
                lowestDurability = durability;
                selectedTool = tool;
            }
        }

        if (selectedTool == null)
        {
            return;
        }

        // Worked example: 80 minus a 15 per-use wear gives 65; 10 minus 15 would give -5 and is
        // clamped to 0.
        var newDurability = lowestDurability - toolConfiguration.percentageDurabilityForEachUse.Value;
        if (newDurability < 0f)
        {
            newDurability = 0f;
        }

        // The selected object is mutated in place, so the caller's list sees the new durability
        // through the same reference.
        selectedTool.UpdateMetadata("durability", newDurability);
    }
}
