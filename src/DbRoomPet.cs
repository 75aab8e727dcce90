/*
 * Row of the room_pets table for one pet, with its position, health, feeding state and the players
 * fighting it. Lists are stored as JSON text. Each Get method deserializes a fresh copy, and each
 * Set method serializes it back, storing null for a null or empty list. The internal properties
 * wrap these methods.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using SQLite;

[Table("room_pets")]
public class DbRoomPet
{
    [PrimaryKey, AutoIncrement] public int Id { get; set; }

    [Indexed] public int RoomId { get; set; }

    public string WorldName { get; set; }
    public int TileX { get; set; }
    public int TileY { get; set; }
    public string Race { get; set; }

    public string SkinConfig { get; set; }
    public float HP { get; set; }
    public float CurrentHP { get; set; }
    public DateTime CreatedAt { get; set; }
    public float InitialX { get; set; }
    public float InitialY { get; set; }
    public int Seed { get; set; }
    
    
    public int XP { get; internal set; } = 0; // Could be to handle level up later, new stats, etc
    public DateTime LastFoodFedAt { get; set; }
    
    public float FriendlyPercentage { get; set; } // Satisfaction: it indicates the mood of the pet
    public float FullPercentage { get; set; } // it indicates if the pet is full or hungry
    public string FavFoodItemsJson { get; set; } = null;
    public string UsualFoodItemsJson { get; set; } = null;

    /// <summary>
    /// GetAggroPlayers moves this value into AggroPlayersJson and clears it the first time the JSON
    /// list is read while empty.
    /// </summary>
    public string CurrentPlayernameTarget { get; internal set; } // it indicates if the pet is targeted by a player, to attack it. -- PrimaryTarget is the same as this. --- Deprecated. This was replaced by AggroPlayersJson

    // AGGRO PLAYERS
    public string AggroPlayersJson { get; set; }

    /// <summary>
    /// Reading can change the row: when the JSON is empty and the old single target is set, that
    /// target becomes a one-entry list, is written to AggroPlayersJson and is cleared, in memory
    /// only until the row is saved. Malformed JSON or a JSON null yields an empty list.
    /// </summary>
    public List<string> GetAggroPlayers()
    {
        // If AggroPlayersJson is null, fall back to CurrentPlayernameTarget for backward compatibility
        if (string.IsNullOrEmpty(AggroPlayersJson))
        {
            if (!string.IsNullOrEmpty(CurrentPlayernameTarget))
            {
                var list = new List<string> { CurrentPlayernameTarget };
                AggroPlayersJson = JsonConvert.SerializeObject(list);
                CurrentPlayernameTarget = null;
                return list;
            }
            return new List<string>();
        }
        try
        {
            return JsonConvert.DeserializeObject<List<string>>(AggroPlayersJson) ?? new List<string>();
        }
        catch
        {
            return new List<string>();
        }
    }
    public void SetAggroPlayers(List<string> value)
    {
        // An empty list is stored as null, not as [], so it reads back through the empty branch of
        // GetAggroPlayers.
        AggroPlayersJson = value != null && value.Count > 0 ? JsonConvert.SerializeObject(value) : null;
    }
    /// <summary>
    /// Each get builds a new list, so editing the returned list changes nothing stored; change it
    /// and assign it back.
    /// </summary>
    internal List<string> AggroPlayers
    {
        get => GetAggroPlayers();
        set => SetAggroPlayers(value);
    }
    /// <summary>
    /// The first aggro entry counts as the primary target; null when the list is empty.
    /// </summary>
    internal string PrimaryTarget
    {
        get
        {
            var aggro = GetAggroPlayers();
            return aggro.Count > 0 ? aggro[0] : null;
        }
    }
    public string GetPrimaryTarget()
    {
        return PrimaryTarget;
    }
    /// <summary>
    /// Checks the raw strings without deserializing, so it does not run the migration done in
    /// GetAggroPlayers.
    /// </summary>
    internal bool HasBeenInteractedWith
    {
        get
        {
            return !string.IsNullOrEmpty(AggroPlayersJson) || !string.IsNullOrEmpty(CurrentPlayernameTarget);
        }
    }
    public bool GetHasBeenInteractedWith()
    {
        return HasBeenInteractedWith;
    }

    // Helper for getting/setting arrays
    public GdbCharacterInventoryItem[] GetFavFoodItems()
    {
        // Empty, malformed or JSON-null text all give an empty array, never null.
        if (string.IsNullOrEmpty(FavFoodItemsJson))
            return new GdbCharacterInventoryItem[0];
        try
        {
            return JsonConvert.DeserializeObject<GdbCharacterInventoryItem[]>(FavFoodItemsJson) ?? new GdbCharacterInventoryItem[0];
        }
        catch
        {
            return new GdbCharacterInventoryItem[0];
        }
    }
    public void SetFavFoodItems(GdbCharacterInventoryItem[] value)
    {
        // Null or empty arrays are stored as null, so they read back as an empty array.
        FavFoodItemsJson = value != null && value.Length > 0 ? JsonConvert.SerializeObject(value) : null;
    }
    public GdbCharacterInventoryItem[] GetUsualFoodItems()
    {
        if (string.IsNullOrEmpty(UsualFoodItemsJson))
            return new GdbCharacterInventoryItem[0];
        try
        {
            return JsonConvert.DeserializeObject<GdbCharacterInventoryItem[]>(UsualFoodItemsJson) ?? new GdbCharacterInventoryItem[0];
        }
        catch
        {
            return new GdbCharacterInventoryItem[0];
        }
    }
    public void SetUsualFoodItems(GdbCharacterInventoryItem[] value)
    {
        UsualFoodItemsJson = value != null && value.Length > 0 ? JsonConvert.SerializeObject(value) : null;
    }
    internal GdbCharacterInventoryItem[] FavFoodItems
    {
        get => GetFavFoodItems();
        set => SetFavFoodItems(value);
    }
    internal GdbCharacterInventoryItem[] UsualFoodItems
    {
        get => GetUsualFoodItems();
        set => SetUsualFoodItems(value);
    }
}
