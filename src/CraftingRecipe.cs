/*
 * Serializable recipe data holding rarity, ingredient list, result item, allowed table types and
 * an instant-craft price that defaults to 1.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class CraftingRecipe
{
    public string recipeId;
    public string recipeName;
    public RecipeRarity rarity;
    public List<GdbCharacterInventoryItem> ingredients;
    public GdbCharacterInventoryItem resultItem;
    public CraftingTableType[] craftingTableTypes;
    public int priceForInstantCraft = 1;
    
    /// <summary>
    /// Sets the price and returns this same instance, so calls can chain.
    /// </summary>
    public CraftingRecipe SetPriceForCraft(int priceForInstantCraft)
    {
        this.priceForInstantCraft = priceForInstantCraft;
        return this;
    }
}
