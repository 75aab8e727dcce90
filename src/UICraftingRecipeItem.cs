/*
 * Fills one recipe row of a crafting list with the recipe's name, each ingredient, and the result
 * item, all built from the shared inventory-item prefab. For each ingredient it shows the player's
 * held quantity next to the required amount. SetupWithRecipe stores the recipe and a callback, and
 * the craft button wired in Start invokes that callback with the recipe. Setup alone fills the
 * display without giving the button anything to do, and UpdateCraftButtonState lets the caller
 * toggle the button's interactability and text color.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using System.Collections.Generic;
using System;

public class UICraftingRecipeItem : MonoBehaviour {
    public GameObject goRecipeName;
    public GameObject goIngredientsContainer;
    public GameObject goResultItemContainer;
    public GameObject goButtonCraft;
    public GameObject goButtonCraftText;

    private CraftingRecipe currentRecipe;
    private Action<CraftingRecipe> onCraftCallback;

    /// <summary>
    /// Listeners are removed before adding, so a click fires the callback once even if the button
    /// already carried listeners.
    /// </summary>
    void Start() {
        // Setup craft button listener
        if (goButtonCraft != null) {
            var button = goButtonCraft.GetComponent<Button>();
            if (button != null) {
                button.onClick.RemoveAllListeners();
                button.onClick.AddListener(() => OnCraftButtonClicked());
            }
        }
    }

    /// <summary>
    /// Only updates visuals; clicks still do nothing until SetupWithRecipe sets currentRecipe and
    /// the callback.
    /// </summary>
    public void Setup(string recipeName, List<GdbCharacterInventoryItem> ingredients, GdbCharacterInventoryItem resultItem) {
        // Display recipe name
        if (goRecipeName != null) {
            TextMeshProUGUI nameText = goRecipeName.GetComponent<TextMeshProUGUI>();
            if (nameText != null) {
                nameText.text = recipeName;
            }
        }

        // Display ingredients
        DisplayIngredients(ingredients);

        // Display result item
        DisplayResultItem(resultItem);
    }

    public void SetupWithRecipe(CraftingRecipe recipe, Action<CraftingRecipe> onCraft) {
        // A null recipe leaves the previous recipe, callback and display unchanged.
        if (recipe == null) {
            return;
        }

        currentRecipe = recipe;
        onCraftCallback = onCraft;
        Setup(recipe.recipeName, recipe.ingredients, recipe.resultItem);
    }

    private void DisplayIngredients(List<GdbCharacterInventoryItem> ingredients) {
        if (goIngredientsContainer == null) {
            return;
        }

        // Clear existing ingredient displays
        UtilsUnity.DeleteAllChildren(goIngredientsContainer);

        // Clearing happens before this check, so a null or empty ingredient list leaves the
        // container empty rather than showing old ingredients.
        if (ingredients == null || ingredients.Count == 0) {
            return;
        }

        Account account = Engine.GetAccount();

        // Create UI items for each ingredient
        foreach (var ingredient in ingredients) {
            // Get player's reserve quantity (0 if none)
            int reserveQuantity = 0;
            // Without an account or inventory the held quantity stays 0, so every ingredient shows
            // as not held.
            if (account != null && account.ItemsInventory != null) {
                reserveQuantity = CommonUtilityInventory.GetTotalItemQuantity(account.ItemsInventory, ingredient.type, ingredient.sprite_id);
            }

            // Instantiate new UI item
            GameObject goRequiredItem = GameObject.Instantiate(RessourcesManager.Main.UIInventoryItem);
            RectTransform rtRequiredItem = goRequiredItem.GetComponent<RectTransform>();
            // Passing false keeps the prefab's local layout instead of its world position, and the
            // centered anchors with a zero position place it in the middle of its layout slot.
            rtRequiredItem.SetParent(goIngredientsContainer.GetComponent<RectTransform>(), false);
            rtRequiredItem.localScale = Vector3.one;
            rtRequiredItem.anchorMin = new Vector2(0.5f, 0.5f);
            rtRequiredItem.anchorMax = new Vector2(0.5f, 0.5f);
            rtRequiredItem.anchoredPosition = Vector2.zero;

            // Setup the inventory item (reserve quantity = icon displayed, required quantity = color indicator)
            UIInventoryItem uiInventoryItem = goRequiredItem.GetComponent<UIInventoryItem>();
            if (uiInventoryItem != null) {
                // The displayed count is the player's holdings, while the recipe's quantity goes
                // separately to SetupAvailability.
                uiInventoryItem.Setup(ingredient.type, reserveQuantity, ingredient.sprite_id, ingredient.metadata, true);
                uiInventoryItem.SetupAvailability(ingredient.quantity);
            }
        }
    }

    private void DisplayResultItem(GdbCharacterInventoryItem resultItem) {
        // Unlike the ingredients, a null result returns before clearing, so the previous result
        // item stays visible.
        if (resultItem == null || goResultItemContainer == null) {
            return;
        }

        // Clear existing result items
        UtilsUnity.DeleteAllChildren(goResultItemContainer);

        // Instantiate the result item
        GameObject goResultItem = GameObject.Instantiate(RessourcesManager.Main.UIInventoryItem);
        RectTransform rtResultItem = goResultItem.GetComponent<RectTransform>();
        rtResultItem.SetParent(goResultItemContainer.GetComponent<RectTransform>(), false);
        rtResultItem.localScale = Vector3.one;
        rtResultItem.anchorMin = new Vector2(0.5f, 0.5f);
        rtResultItem.anchorMax = new Vector2(0.5f, 0.5f);
        rtResultItem.anchoredPosition = Vector2.zero;
        rtResultItem.sizeDelta = new Vector2(80, 80); // Slightly larger for result

        // Setup the inventory item
        UIInventoryItem uiInventoryItem = goResultItem.GetComponent<UIInventoryItem>();
        if (uiInventoryItem != null) {
            // Here the count shown is the recipe's output quantity, not the player's holdings.
            uiInventoryItem.Setup(resultItem.type, resultItem.quantity, resultItem.sprite_id, true);
        }
    }

    private void OnCraftButtonClicked() {
        // Clicks before SetupWithRecipe, or after Setup alone, do nothing because the recipe or
        // callback is null.
        if (currentRecipe != null && onCraftCallback != null) {
            onCraftCallback(currentRecipe);
        }
    }

    public CraftingRecipe GetRecipe() {
        return currentRecipe;
    }

    /// <summary>
    /// Updates the visual state of the craft button based on whether the player has enough ingredients.
    /// </summary>
    public void UpdateCraftButtonState(bool canCraft) {
        // With no button object assigned, neither interactability nor text color changes, even if
        // a text object is set.
        if (goButtonCraft != null) {
            Button button = goButtonCraft.GetComponent<Button>();
            if (button != null) {
                button.interactable = canCraft;
            }

            // Update text color to indicate availability
            if (goButtonCraftText != null) {
                TextMeshProUGUI buttonText = goButtonCraftText.GetComponent<TextMeshProUGUI>();
                if (buttonText != null) {
                    buttonText.color = canCraft ? Color.white : Color.gray;
                }
            }
        }
    }
}
