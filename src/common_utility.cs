/*
 * Static helpers in three groups: date conversions between a fixed France offset, UTC, local time,
 * ISO 8601 and a plain database string; in-place changes to a character inventory list that split
 * quantities into stacks; and building or parsing room names shaped world_x_y. The inventory
 * methods edit the list and its items directly and return nothing. HasRequiredIngredients sums
 * stacks through GetTotalItemQuantity, and RemoveIngredientsFromInventory removes through
 * RemoveInventoryItemMemoryOnly.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using SQLite;
using UnityEngine;

public class CommonUtility
{
    /// <summary>
    /// Adds seven days once when the date is behind DateTime.Now, so a date more than a week old
    /// stays behind. Example: with now at Monday 10:00, last Sunday 10:00 becomes next Sunday
    /// 10:00.
    /// </summary>
    public static DateTime add7DaysIfLocalDateTimeIsPast(DateTime dateTime)
    {
        if (DateTime.Now > dateTime)
        {
            dateTime = dateTime.AddDays(7);
        }
        return dateTime;
    }
    /// <summary>
    /// Goes through UTC in two steps: subtract the fixed France offset, then add the local offset.
    /// Example: 12:00 France time is 11:00 UTC, and on a machine at UTC+3 it returns 14:00.
    /// </summary>
    public static DateTime convertFromFRTZToLocalTZ(DateTime dateTimeFranceTimeZone)
    {
        // 1. convert France time to UTC time
        DateTime dateTimeUTC = GetDateTimeUTCFromFRConverted(dateTimeFranceTimeZone);

        // 2. convert UTC time to local time
        DateTime dateTimeLocal = GetDateTimeLocalFromUTCConverted(dateTimeUTC);
        return dateTimeLocal;
    }
    /// <summary>
    /// RoundtripKind keeps the zone of the text: a trailing Z gives Utc Kind, an explicit offset
    /// gives Local, and no zone gives Unspecified. It pairs with ConvertDateTimeToISO8601String,
    /// whose "o" format writes that zone back.
    /// </summary>
    public static DateTime ParseStringISO8601ToDateTime(string dateTimeString)
    {
        return DateTime.Parse(dateTimeString, null, DateTimeStyles.RoundtripKind);
    }
    public static string ConvertDateTimeToISO8601String(DateTime dateTime)
    {
        return dateTime.ToString("o");
    }
    public static string GetISO8601FormatString()
    {
        return "yyyy-MM-ddTHH:mm:sszz";
    }
    public static DateTime GetDateTimeLocalFromUTCConverted(DateTime dateTimeUTC)
    {
        return dateTimeUTC.AddHours(GetLocalTimeZoneUTCDiff().Hours);
    }
    public static DateTime GetDateTimeUTCFromFRConverted(DateTime dateTimeFranceTimeZone)
    {
        return dateTimeFranceTimeZone.AddHours(-GetFranceTimeZoneUTCDiff().Hours);
    }
    public static TimeSpan GetFranceTimeZoneUTCDiff()
    {
        return new TimeSpan(1, 0, 0);
    }
    public static TimeSpan GetLocalTimeZoneUTCDiff()
    {
        // The local zone's offset at the moment of the call.
        return TimeZoneInfo.Local.GetUtcOffset(DateTime.Now);
    }

    public static DateTime SetTimeInDateTime(DateTime dateTime, int hours, int minutes = 0, int seconds = 0, int milliseconds = 0)
    {
        TimeSpan timeSpan = new TimeSpan(0, hours, minutes, seconds, milliseconds);
        dateTime = dateTime.Date + timeSpan;
        return dateTime;
    }

    /// <summary>
    /// Example: from a Wednesday (3) asking for Monday (1), (1 - 3 + 7) % 7 = 5 days are added;
    /// asking for the same weekday adds 0, so today counts. The +7 keeps the value non-negative
    /// before the modulo, and the time of day of start is kept.
    /// </summary>
    public static DateTime GetNextWeekdayIncludingToday(DateTime start, DayOfWeek day)
    {
        int daysToAdd = ((int)day - (int)start.DayOfWeek + 7) % 7;
        return start.AddDays(daysToAdd);
    }

    public static string GetUTCNowStringDB()
    {
        return DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss");
    }

    public static string ConvertToRoomSceneName(string mapSuffixName = "Map", int tileX = 0, int tileY = 0)
    {
        return $"{mapSuffixName}_{tileX}_{tileY}";
    }

    public static string ConvertToRoomNameNicelyFormatted(string roomName = null)
    {
        if (string.IsNullOrEmpty(roomName))
            return "Somewhere";
        string[] nameParts = roomName.Split('_');
        string realName = nameParts[0];
        int x = int.Parse(nameParts[1]);
        int y = int.Parse(nameParts[2]);
        return $"{realName} [{x}, {y}]";
    }

    /// <summary>
    /// Reads the exact DB pattern with the invariant culture. With isUTCToLocal the text is taken
    /// as UTC, and because AdjustToUniversal is not set the result comes back converted to local
    /// time with Local Kind; without it the clock values are kept with Unspecified Kind.
    /// </summary>
    public static DateTime ConvertStringDateTimeDBToDateTime(string dateTime, bool isUTCToLocal = false)
    {
        CultureInfo provider = CultureInfo.InvariantCulture;
        return DateTime.ParseExact(dateTime, "yyyy-MM-dd HH:mm:ss", provider, isUTCToLocal ? DateTimeStyles.AssumeUniversal : DateTimeStyles.None);
    }

    public static double CalculateSecondsBetweenDateTimes(DateTime dtBefore, DateTime dtAfter)
    {
        TimeSpan timeSpan = dtAfter - dtBefore;
        return timeSpan.TotalSeconds;
    }

    public static double CalculateSecondsFromNowUTCAndDateTime(DateTime dtBefore)
    {
        return CalculateSecondsBetweenDateTimes(dtBefore, DateTime.UtcNow);
    }
}

public class CommonUtilityInventory
{
    /// <summary>
    /// Merges chest gains into the list. Only resource, techtron and money gains are handled and
    /// others are skipped; Value must parse as an integer sprite id or int.Parse throws.
    /// </summary>
    public static void AddInventoryResourceItemMemoryOnly(System.Collections.Generic.List<GdbCharacterInventoryItem> ItemsInventory, string playername, SkChestGain[] gains)
    {
        foreach (SkChestGain skChestGain in gains)
        {
            if (skChestGain.Type == "resource" || skChestGain.Type == "techtron" || skChestGain.Type == "money")
            {
                int itemSpriteId = int.Parse(skChestGain.Value);
                string itemType = skChestGain.Type;
                int requestedQuantity = skChestGain.Quantity;
                string metadata = skChestGain.Metadata ?? "";

                // Currencies live in one stack capped at 999 and any excess is dropped: with 990
                // held and 20 gained, 9 are added and 11 are lost.
                if (itemType == "techtron" || itemType == "money")
                {
                    int maxQuantitiesForSpecialCurrencies = 999;
                    GdbCharacterInventoryItem existingItem = ItemsInventory.FirstOrDefault(item => item.type == itemType && item.sprite_id == itemSpriteId);

                    if (existingItem != null)
                    {
                        int availableSpace = maxQuantitiesForSpecialCurrencies - existingItem.quantity;
                        if (availableSpace > 0)
                        {
                            int quantityToStack = Math.Min(requestedQuantity, availableSpace);
                            existingItem.quantity += quantityToStack;
                        }
                    }
                    else
                    {
                        int quantityToCreate = Math.Min(requestedQuantity, maxQuantitiesForSpecialCurrencies);
                        GdbCharacterInventoryItem gdbCharacterInventoryItem = new GdbCharacterInventoryItem
                        {
                            uuid = SvAccount.GenerateUuid(),
                            playername = playername,
                            type = itemType,
                            metadata = metadata,
                            quantity = quantityToCreate,
                            sprite_id = itemSpriteId
                        };
                        ItemsInventory.Add(gdbCharacterInventoryItem);
                    }
                }
                else
                {
                    // With no setting found the stack limit falls back to 1. Existing stacks are
                    // topped up first, then new ones are created. Example: limit 50, stacks of 45
                    // and 50, gain 60: the first takes 5, the second is full, and new stacks of 50
                    // and 5 are added.
                    InventoryItemSetting itemSetting = CommonSettings.GetInventoryItemBySpriteId(itemType, itemSpriteId);
                    int maxStackable = itemSetting?.MaxStackableItems ?? 1;

                    List<GdbCharacterInventoryItem> existingStacks = ItemsInventory
                        .Where(item => item.type == itemType && item.sprite_id == itemSpriteId)
                        .ToList();

                    int remainingQuantityToGive = requestedQuantity;

                    foreach (GdbCharacterInventoryItem existingItem in existingStacks)
                    {
                        if (remainingQuantityToGive <= 0) break;

                        int availableSpace = maxStackable - existingItem.quantity;
                        if (availableSpace > 0)
                        {
                            int quantityToStack = Math.Min(remainingQuantityToGive, availableSpace);
                            existingItem.quantity += quantityToStack;
                            remainingQuantityToGive -= quantityToStack;
                        }
                    }

                    while (remainingQuantityToGive > 0)
                    {
                        int quantityForThisStack = Math.Min(remainingQuantityToGive, maxStackable);
                        GdbCharacterInventoryItem newItem = InventoryItemSetting.CreateGdbCharacterInventoryItem(itemSpriteId, quantityForThisStack);
                        newItem.uuid = SvAccount.GenerateUuid();
                        newItem.playername = playername;

                        // Metadata goes only on newly created stacks; quantity merged into an
                        // existing stack keeps that stack's metadata.
                        if (!string.IsNullOrEmpty(metadata))
                        {
                            newItem.metadata = metadata;
                        }

                        ItemsInventory.Add(newItem);
                        remainingQuantityToGive -= quantityForThisStack;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Removes across all stacks of one type and sprite id. When the request meets or exceeds the
    /// total, every matching stack is removed and no shortfall is reported; otherwise the smallest
    /// stacks are drained first. Example: stacks of 10, 3 and 7 with 5 to remove: the 3 stack is
    /// deleted and the 7 becomes 5.
    /// </summary>
    public static void RemoveInventoryItemMemoryOnly(List<GdbCharacterInventoryItem> ItemsInventory, string itemType, int spriteIdInt, int quantityToRemove)
    {
        List<GdbCharacterInventoryItem> allMatchingItems = ItemsInventory
                .Where(item => item.type == itemType && item.sprite_id == spriteIdInt)
                .ToList();

        int totalMatching = allMatchingItems.Sum(item => item.quantity);
        int remainingToRemove = totalMatching - quantityToRemove;

        if (remainingToRemove <= 0)
        {
            ItemsInventory.RemoveAll(item => item.type == itemType && item.sprite_id == spriteIdInt);
        }
        else
        {
            List<GdbCharacterInventoryItem> sortedStacks = allMatchingItems.OrderBy(item => item.quantity).ToList();

            int quantityLeftToDeduct = quantityToRemove;
            foreach (GdbCharacterInventoryItem item in sortedStacks)
            {
                if (quantityLeftToDeduct <= 0) break;

                int deductFromThisStack = Math.Min(quantityLeftToDeduct, item.quantity);
                item.quantity -= deductFromThisStack;
                quantityLeftToDeduct -= deductFromThisStack;

                if (item.quantity <= 0)
                {
                    ItemsInventory.Remove(item);
                }
            }
        }
    }

    public static int GetTotalItemQuantity(System.Collections.Generic.List<GdbCharacterInventoryItem> ItemsInventory, string itemType, int spriteId)
    {
        if (ItemsInventory == null)
            return 0;
        return ItemsInventory.Where(item => item.type == itemType && item.sprite_id == spriteId).Sum(item => item.quantity);
    }
    
    /// <summary>
    /// Null lists give false, and an empty requirement list gives true. Each entry is compared on
    /// its own with the total over all stacks, so two entries for the same item are not added
    /// together.
    /// </summary>
    public static bool HasRequiredIngredients(System.Collections.Generic.List<GdbCharacterInventoryItem> ItemsInventory, System.Collections.Generic.List<GdbCharacterInventoryItem> requiredIngredients)
    {
        if (requiredIngredients == null || ItemsInventory == null)
            return false;
        foreach (GdbCharacterInventoryItem required in requiredIngredients)
        {
            int totalAvailable = GetTotalItemQuantity(ItemsInventory, required.type, required.sprite_id);
            if (totalAvailable < required.quantity)
            {
                return false;
            }
        }
        return true;
    }
    /// <summary>
    /// Does not check amounts first; an item that runs short has all its stacks removed by
    /// RemoveInventoryItemMemoryOnly.
    /// </summary>
    public static void RemoveIngredientsFromInventory(List<GdbCharacterInventoryItem> ItemsInventory, List<GdbCharacterInventoryItem> requiredIngredients)
    {
        if (requiredIngredients == null || ItemsInventory == null)
            return;
        foreach (GdbCharacterInventoryItem required in requiredIngredients)
        {
            RemoveInventoryItemMemoryOnly(ItemsInventory, required.type, required.sprite_id, required.quantity);
        }
    }
}

public class RoomNameInfoData
{
    public string worldName;
    public int tileX;
    public int tileY;

    public string GetRoomKeyName()
    {
        return worldName + "_" + tileX + "_" + tileY;
    }

    /// <summary>
    /// Parses world_x_y and swallows any exception, so fields set before a failure keep their
    /// values and the rest stay null or 0. For example, Map alone gives worldName Map with tiles 0,
    /// 0. GetRoomKeyName rebuilds the same format.
    /// </summary>
    public RoomNameInfoData(string roomName)
    {
        try
        {
            string[] nameParts = roomName.Split('_');
            worldName = nameParts[0];
            tileX = int.Parse(nameParts[1]);
            tileY = int.Parse(nameParts[2]);
        }
        catch (Exception)
        {
        }  
    }
}
