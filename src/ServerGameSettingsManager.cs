/*
 * Builds the crafting recipes for one table type from the item settings, which are fetched once
 * and then cached. Every item with a non-empty recipe string and the same table type yields one
 * recipe. Its id is the item's sprite id, its result is that item, and its ingredients are parsed
 * from the recipe string.
 */
using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// The item table and the crafting recipes as the server knows them. The recipes come from the items'
/// recipe strings "Nx@spriteId+Nx@spriteId" (ingredients) and their crafting table type.
/// </summary>
public static class ServerGameSettingsManager
{
    private static List<InventoryItemSetting> serverInventoryItems;

    public static List<InventoryItemSetting> GetServerInventoryItems()
    {
        // Lazy cache: if the settings call returns null, it is simply made again on the next call.
        if (serverInventoryItems == null)
        {
            serverInventoryItems = CommonSettings.GetServerInventoryItemSettings();
        }
        return serverInventoryItems;
    }

    public static List<CraftingRecipe> GetServerRecipes(CraftingTableType craftingTableType)
    {
        List<CraftingRecipe> recipes = new List<CraftingRecipe>();
        foreach (InventoryItemSetting setting in GetServerInventoryItems())
        {
            if (string.IsNullOrEmpty(setting.recipeString) || setting.craftingTableType != craftingTableType)
            {
                continue;
            }
            // The rarity is shifted down by one, so a setting Rarity of 1 becomes the enum value
            // 0.
            recipes.Add(new CraftingRecipe
            {
                recipeId = setting.SpriteId.ToString(),
                recipeName = setting.Name,
                rarity = (RecipeRarity)(setting.Rarity - 1),
                ingredients = setting.recipeString.Split('+').Select(part =>
                {
                    // For example, "2x@14+1x@7" splits on '+' into "2x@14" and "1x@7". Splitting
                    // "2x@14" on "x@" gives ["2", "14"], and the sprite id 14 and count 2 are then
                    // passed in that order.
                    string[] quantityAndSprite = part.Trim().Split("x@");
                    // A part without "x@" or with non-numeric pieces throws, so one malformed
                    // recipe string stops the whole list.
                    return InventoryItemSetting.CreateGdbCharacterInventoryItem(int.Parse(quantityAndSprite[1]), int.Parse(quantityAndSprite[0]));
                }).ToList(),
                resultItem = InventoryItemSetting.CreateGdbCharacterInventoryItem(setting.SpriteId),
                craftingTableTypes = new[] { craftingTableType }
            });
        }
        return recipes;
    }
}
