/*
 * Defines the serializable achievement messages exchanged between client and server, along with
 * the "Sk" shapes a client receives in place of stored records and a few small payloads for
 * chests, skins, wardrobe, map counts, quest progress and ball hits. The three FromGdb converters
 * copy a stored Gdb record into its Sk counterpart. On the way they localize achievement texts and
 * turn each DateTime into an ISO 8601 string. An unset DateTime (default value) becomes "" instead
 * of a formatted year-one date. Apart from these converters the classes are plain field containers
 * with no behaviour.
 */
using System;
using System.Collections.Generic;



[Serializable]
public class CTSAchievementsRequestLoadAll
{
    /// <summary>
    /// Asks the server for every achievement-related record of one player.
    /// </summary>
    public string playername;
}

[Serializable]
public class STCAchievementsLoadAll
{
    /// <summary>
    /// Answers the load request with the achievement definitions, the player's achievement records
    /// and the player's stats, each already converted to its Sk form.
    /// </summary>
    public string playername;
    public List<SkAchievement> achievements;
    public List<SkCharacterAchievement> characterAchievements;
    public List<SkCharacterStat> characterStats;
}

[Serializable]
public class CTSAchievementsClaimAchievement
{
    /// <summary>
    /// Claim request carrying the achievement uuid together with a list of gains.
    /// </summary>
    public string playername;
    public string achievement_uuid;
    public SkChestGain[] gains;
}

[Serializable]
public class STCAchievementsClaimAchievement
{
	/// <summary>
	/// Claim result: success and message report the outcome, and characterAchievement carries the
	/// player's record as returned with the result.
	/// </summary>
	public string nameroom;
    public string playername;
    public string achievement_uuid;
    public SkChestGain[] gains;
    public bool success;
    public string message;
    public SkCharacterAchievement characterAchievement;
}

[Serializable]
public class STCAchievementsReadyToClaimAchievement
{
    /// <summary>
    /// Pairs an achievement definition with one player's record of it under the same
    /// achievement_uuid.
    /// </summary>
    public string playername;
    public string achievement_uuid;
    public SkAchievement achievement;
    public SkCharacterAchievement characterAchievement;
}

// Skinnable classes

// Achievement - uuid,name,description,stat_target_key,stat_target_value,category,created,updated
[Serializable]
public class SkAchievement
{
    public string uuid;
    public string name;
    public string description;
    public string stat_target_key;
    public ulong stat_target_value;
    public string category;
    public string type;
    public string config_json;
    public string is_active;
    public string created;
    public string updated;

    /// <summary>
    /// Returns null for a null record. Only name and description go through the language choice, so
    /// asking for "fr" when name_fr is empty still yields the English name. Both dates use the
    /// default-to-"" rule.
    /// </summary>
    public static SkAchievement FromGdb(GdbAchievement gdb, string language = "en")
    {
        if (gdb == null) return null;
        
        return new SkAchievement
        {
            uuid = gdb.uuid,
            name = gdb.GetLocalizedName(language),
            description = gdb.GetLocalizedDescription(language),
            stat_target_key = gdb.stat_target_key,
            stat_target_value = gdb.stat_target_value,
            category = gdb.category,
            type = gdb.type,
            config_json = gdb.config_json,
            is_active = gdb.is_active,
            created = gdb.created != default ? CommonUtility.ConvertDateTimeToISO8601String(gdb.created) : "",
            updated = gdb.updated != default ? CommonUtility.ConvertDateTimeToISO8601String(gdb.updated) : ""
        };
    }
}

// Character Achievement - uuid,playername,achievement_uuid,progress,state,unlocked_at,reward_claimed_at, created, modified
[Serializable]
public class SkCharacterAchievement
{
    public string uuid;
    public string playername;
    public string achievement_uuid;
    public int progress;
    public string state;
    public string unlocked_at;
    public string reward_claimed_at;
    public string created;
    public string modified;

    /// <summary>
    /// Returns null for a null record. An unset unlocked_at or reward_claimed_at comes out as "",
    /// so a client can tell "not yet" from a real date by checking for the empty string.
    /// </summary>
    public static SkCharacterAchievement FromGdb(GdbCharacterAchievement gdb)
    {
        if (gdb == null) return null;
        return new SkCharacterAchievement
        {
            uuid = gdb.uuid,
            playername = gdb.playername,
            achievement_uuid = gdb.achievement_uuid,
            progress = gdb.progress,
            state = gdb.state,
            unlocked_at = gdb.unlocked_at != default ? CommonUtility.ConvertDateTimeToISO8601String(gdb.unlocked_at) : "",
            reward_claimed_at = gdb.reward_claimed_at != default ? CommonUtility.ConvertDateTimeToISO8601String(gdb.reward_claimed_at) : "",
            created = gdb.created != default ? CommonUtility.ConvertDateTimeToISO8601String(gdb.created) : "",
            modified = gdb.modified != default ? CommonUtility.ConvertDateTimeToISO8601String(gdb.modified) : ""
        };
    }
}

// Character Stat - uuid, playername, stat_key, stat_value, created, modified
[Serializable]
public class SkCharacterStat
{
    public string uuid;
    public string playername;
    public string stat_key;
    public ulong stat_value;
    public string created;
    public string modified;

    /// <summary>
    /// Returns null for a null record. stat_value is copied unchanged as a ulong, and created and
    /// modified follow the same default-to-"" rule.
    /// </summary>
    public static SkCharacterStat FromGdb(GdbCharacterStat gdb)
    {
        if (gdb == null) return null;
        return new SkCharacterStat
        {
            uuid = gdb.uuid,
            playername = gdb.playername,
            stat_key = gdb.stat_key,
            stat_value = gdb.stat_value,
            created = gdb.created != default ? CommonUtility.ConvertDateTimeToISO8601String(gdb.created) : "",
            modified = gdb.modified != default ? CommonUtility.ConvertDateTimeToISO8601String(gdb.modified) : ""
        };
    }
}

[Serializable]
public class SkChestGain
{
    /// <summary>
    /// Value is a string for every Type, so a resource's sprite id arrives as text and has to be
    /// parsed by whoever applies the gain.
    /// </summary>
    public string Type; // "resource", "techtron" or "money"
    public string Value; // the sprite id for a resource
    public int Quantity;
    public string Metadata;
}

[Serializable]
public class SkSkinConfig
{
    /// <summary>
    /// One item id per equipment slot; gloves and shoes have separate left and right ids, while
    /// skinColor is kept as a string.
    /// </summary>
    public int hatId;
    public int haircupId;
    public int glassesId;
    public int capeId;
    public int tshirtId;
    public int leftGloveId;
    public int rightGloveId;
    public int pantId;
    public int leftShoeId;
    public int rightShoeId;
    public int tattooId;
    public string skinColor;
}

[Serializable]
public class SkWardrobe
{
    /// <summary>
    /// Lists of item identifiers per clothing category; gloves and shoes each have a single list,
    /// unlike the left/right slots in SkSkinConfig.
    /// </summary>
    public List<string> hats;
    public List<string> haircups;
    public List<string> glasses;
    public List<string> capes;
    public List<string> tshirts;
    public List<string> gloves;
    public List<string> pants;
    public List<string> shoes;
}

[Serializable]
public class SkInventoryStack
{
    public EnumItemId ItemId;
}

[Serializable]
public class SkMapPlayersCounter
{
    public string MapName;
    public int counter;
}

[Serializable]
public class DataItemQuestsProgress
{
    /// <summary>
    /// Holds the full quest definition alongside the player's current step id within its steps.
    /// </summary>
    public RaQuests quest;
    public int questStepId;
    public bool isNew; // no progress yet
}

[Serializable]
public class MagicBallHitResult
{
    /// <summary>
    /// Result of one ball hit: the damage amount, a crit tier and the scale of the popup shown for
    /// it.
    /// </summary>
    public float Damage;
    public int CritTier;
    public float PopupScale;
}
