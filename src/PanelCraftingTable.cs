using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class PanelCraftingTable : PanelBase
{
    public static PanelCraftingTable Instance;
    
    [Header("Recipes Container")]
    public GameObject goRecipesContainer; // Container where recipe items will be instantiated
    
    [Header("Mini Game UI")]
    public GameObject goMiniGameContainer;
    public GameObject goMiniGameBar;
    public GameObject goMiniGameCursor;
    public GameObject goMiniGameGreenZone;
    public GameObject goMiniGameYellowZone;
    public GameObject goMiniGameRedZone;
    public GameObject goButtonCraft;
    public GameObject goButtonPayForCraft;
    public GameObject goTextPriceForInstantCraft;
    public GameObject goMiniGameResultText;
    public GameObject goPityCounterText; // Shows current progress (0-100%)
    
    // Mini game state
    private bool isMiniGameActive = false;
    private float cursorPosition = 0f; // 0 to 1
    private float cursorSpeed = 1f; // Speed of cursor movement
    private bool isMovingRight = true;
    private CraftingRecipe currentRecipe;
    private float craftProgress = 0f; // 0 to 100 (progress percentage, internal pity counter)
    private Coroutine resetCoroutine;
    
    // Zone positions (0 to 1) - will be randomized
    private float greenZoneStart = 0.4f;
    private float greenZoneEnd = 0.6f;
    private float yellowZoneStart = 0.3f; // Extended zone
    private float yellowZoneEnd = 0.7f; // Extended zone
    private float greenZoneWidth = 0.2f; // Width of green zone (calculated from rarity)
    private float yellowZoneExtension = 0.1f; // How much yellow zone extends beyond green
    
    // Zone width settings (based on recipe rarity)
    private const float BAR_WIDTH = 200f; // Base width of the mini game bar
    private const float ZONE_MARGIN = 0f; // No margin - zones must stay within bar
    
    // All available recipes
    List<CraftingRecipe> availableRecipes = new List<CraftingRecipe>();
    
    private CraftingTableType currentCraftingTableType = CraftingTableType.CraftingTable;
    private GameObject currentGameObjectCraftingTable = null;
    
    protected override void Awake()
    {
        Instance = this;
        base.Awake();
        
        // Hide panel by default
        Hide();
    }
    
    void Start()
    {
        Hide(); // Ensure panel is hidden by default
        
        // Setup craft button
        if (goButtonCraft != null)
        {
            Button btn = goButtonCraft.GetComponent<Button>();
            if (btn != null)
            {
                btn.onClick.RemoveAllListeners();
                btn.onClick.AddListener(() => OnCraftButtonClicked());
            }
            // Initially hide craft button - will be shown when mini game starts
            goButtonCraft.SetActive(false);
        }

        // Setup pay for craft button
        if (goButtonPayForCraft != null)
        {
            Button btn = goButtonPayForCraft.GetComponent<Button>();
            if (btn != null)
            {
                btn.onClick.RemoveAllListeners();
                btn.onClick.AddListener(() => OnPayForCraftButtonClicked());
            }
            // Initially hide pay for craft button - will be shown when mini game starts
            goButtonPayForCraft.SetActive(false);
        }
        
        // Initialize mini game bar (visible by default)
        if (goMiniGameBar != null)
        {
            goMiniGameBar.SetActive(true);
        }
        
        if (goMiniGameCursor != null)
        {
            goMiniGameCursor.SetActive(true); // Show cursor by default
            RectTransform cursorRect = goMiniGameCursor.GetComponent<RectTransform>();
            if (cursorRect != null)
            {
                cursorRect.anchorMin = new Vector2(0f, cursorRect.anchorMin.y);
                cursorRect.anchorMax = new Vector2(0f, cursorRect.anchorMax.y);
                cursorRect.anchoredPosition = new Vector2(100f, cursorRect.anchoredPosition.y);
                cursorPosition = 0.5f;
            }
        }
        
        // Hide pity counter initially (shown when mini game starts)
        if (goPityCounterText != null)
        {
            goPityCounterText.SetActive(false);
        }
        
        // Initialize recipes list
        RefreshRecipes();
    }
    
    public override void OnShow()
    {
        base.OnShow();
        
        MoveToScreenCenter();
        RefreshRecipes();
        ResetMiniGame();

        if (currentCraftingTableType == CraftingTableType.AnvilTable)
        {
            AudioManager.Instance.PlaySfx(EnumSfx.OPEN_CRAFTING_TABLE_ANVIL);
        }
        else
        {
            AudioManager.Instance.PlaySfx(EnumSfx.OPEN_CRAFTING_TABLE);
        }
    }
    
    public override void OnHide()
    {
        AudioManager.Instance?.PlaySfx(EnumSfx.CLOSE_PANEL);
        
        base.OnHide();
        StopMiniGame();
    }
    
    /// <summary>
    /// Show crafting table panel for the specified crafting table type.
    /// </summary>
    public void ShowWith(CraftingTableType craftingTableType, GameObject goTarget)
    {
        currentCraftingTableType = craftingTableType;
        currentGameObjectCraftingTable = goTarget;
        Show();
        RefreshRecipes();
    }
    
    /// <summary>
    /// Refresh the recipes display based on current crafting table type.
    /// </summary>
    public void RefreshRecipes()
    {
        if (goRecipesContainer == null)
            return;
        
        // Clear existing recipe items
        UtilsUnity.DeleteAllChildren(goRecipesContainer);
        
        // Get recipes for current crafting table type
        availableRecipes = ServerGameSettingsManager.GetServerRecipes(currentCraftingTableType);
        
        // Create recipe items for each recipe
        foreach (CraftingRecipe recipe in availableRecipes)
        {
            GameObject goRecipeItem = Object.Instantiate(RessourcesManager.Main.UICraftingRecipeItem);
            goRecipeItem.transform.SetParent(goRecipesContainer.transform);
            goRecipeItem.transform.localScale = Vector3.one;
            
            UICraftingRecipeItem recipeItem = goRecipeItem.GetComponent<UICraftingRecipeItem>();
            if (recipeItem != null)
            {
                recipeItem.SetupWithRecipe(recipe, OnRecipeCraftClicked);
                
                // Check if player has required ingredients
                bool hasIngredients = HasRequiredIngredients(recipe);
                recipeItem.UpdateCraftButtonState(hasIngredients);
            }
        }
    }
    
    /// <summary>
    /// Called when a recipe's craft button is clicked.
    /// </summary>
    public void OnRecipeCraftClicked(CraftingRecipe recipe)
    {
        if (recipe == null)
            return;
        
        // Check if player has required ingredients
        if (!HasRequiredIngredients(recipe))
        {
            ShowResult("Missing required ingredients!", Color.red);
            if (resetCoroutine != null)
            {
                StopCoroutine(resetCoroutine);
            }
            resetCoroutine = StartCoroutine(ResetAfterDelay(2f));
            return;
        }
        
        AudioManager.Instance.PlaySfx(EnumSfx.OPEN_CRAFTING_TABLE_ANVIL);
        
        // Start mini game for selected recipe
        currentRecipe = recipe;
        StartMiniGame(recipe);
    }
    
    /// <summary>
    /// Start the mini game for crafting.
    /// </summary>
    private void StartMiniGame(CraftingRecipe recipe)
    {
        if (recipe == null)
            return;
        
        // Cancel any pending reset coroutine when starting a new mini game
        if (resetCoroutine != null)
        {
            StopCoroutine(resetCoroutine);
            resetCoroutine = null;
        }
        
        isMiniGameActive = true;

        // Calculate zone difficulty based on rarity (like ark's mining taskbar)
        // Harder recipes = smaller green zone, larger yellow zone extension
        float rarityMultiplier = GetRarityMultiplier(recipe.rarity);
        greenZoneWidth = 0.3f - (0.15f * rarityMultiplier);
        greenZoneWidth = Mathf.Clamp(greenZoneWidth, 0.05f, 0.4f);
        yellowZoneExtension = 0.1f + (0.05f * rarityMultiplier);
        
        // Cursor speed also scales with rarity (harder = faster)
        cursorSpeed = 1f + (0.5f * rarityMultiplier);
        
        // Show mini game components
        if (goMiniGameGreenZone != null)
            goMiniGameGreenZone.SetActive(true);
        if (goMiniGameYellowZone != null)
            goMiniGameYellowZone.SetActive(true);
        if (goMiniGameRedZone != null)
            goMiniGameRedZone.SetActive(true);
        if (goButtonCraft != null)
            goButtonCraft.SetActive(true);
        if (goButtonPayForCraft != null)
            goButtonPayForCraft.SetActive(true);

        if (goTextPriceForInstantCraft != null)
        {
            goTextPriceForInstantCraft.SetActive(true);
            goTextPriceForInstantCraft.GetComponent<TextMeshProUGUI>().text = "-" + currentRecipe.priceForInstantCraft.ToString();
        }
            
        if (goMiniGameResultText != null)
            goMiniGameResultText.SetActive(true);
        
        // Initialize/Reset progress
        craftProgress = 0f;
        if (goPityCounterText != null)
            goPityCounterText.SetActive(true);
        
        UpdateProgressDisplay();
        
        // Clear result text
        ShowResult("0/3", Color.white);
        
        // Randomize cursor position and zone positions
        TeleportCursorAndReorganizeZones();
    }
    
    /// <summary>
    /// Stop the mini game.
    /// </summary>
    private void StopMiniGame()
    {
        isMiniGameActive = false;
        
        // Cancel any pending reset coroutine
        if (resetCoroutine != null)
        {
            StopCoroutine(resetCoroutine);
            resetCoroutine = null;
        }
        
        // Hide craft button
        if (goButtonCraft != null)
            goButtonCraft.SetActive(false);

        // Hide pay for craft button
        if (goButtonPayForCraft != null)
            goButtonPayForCraft.SetActive(false);
        
        // Hide zones but keep bar visible (bar is visible by default)
        if (goMiniGameGreenZone != null)
            goMiniGameGreenZone.SetActive(false);
        if (goMiniGameYellowZone != null)
            goMiniGameYellowZone.SetActive(false);
        if (goMiniGameRedZone != null)
            goMiniGameRedZone.SetActive(false);
    }
    
    /// <summary>
    /// Reset the mini game to initial state.
    /// </summary>
    private void ResetMiniGame()
    {
        StopMiniGame();
        currentRecipe = null;
        craftProgress = 0f; // Reset progress on complete reset
        
        // Hide result text
        if (goMiniGameResultText != null)
            goMiniGameResultText.SetActive(false);
        
        if (goMiniGameCursor != null)
        {
            RectTransform cursorRect = goMiniGameCursor.GetComponent<RectTransform>();
            if (cursorRect != null)
            {
                cursorPosition = 0.5f;
                isMovingRight = true;
                cursorRect.anchorMin = new Vector2(0f, cursorRect.anchorMin.y);
                cursorRect.anchorMax = new Vector2(0f, cursorRect.anchorMax.y);
                cursorRect.anchoredPosition = new Vector2(100f, cursorRect.anchoredPosition.y);
            }
        }
        
        if (goPityCounterText != null)
            goPityCounterText.SetActive(false);
        
        UpdateProgressDisplay();
    }
    
    /// <summary>
    /// Called when craft button is clicked.
    /// </summary>
    private void OnCraftButtonClicked()
    {
        if (!isMiniGameActive || currentRecipe == null)
            return;
        
        AudioManager.Instance.PlaySfx(EnumSfx.OPEN_CRAFTING_TABLE_ANVIL);
        // Record analytics: craft attempt
        GameAnalytics.Record("craft_attempt", "recipe", currentRecipe.recipeName);
        
        // Check cursor position and determine result
        CraftResult result = CheckCraftResult();
        
        if (result == CraftResult.Success)
        {
            // Success: increment pity counter
            OnCraftSuccess();
        }
        else if (result == CraftResult.PartialSuccess)
        {
            // Partial success: 50% chance to craft
            OnCraftPartialSuccess();
        }
        else
        {
            // Total failure: lose pity, reset mini game
            OnCraftFailure();
        }
    }
    
    /// <summary>
    /// Check cursor position and determine craft result.
    /// </summary>
    private CraftResult CheckCraftResult()
    {
        // Clamp cursor position to 0-1 range
        float clampedCursorPos = Mathf.Clamp01(cursorPosition);
        
        // Check if cursor is in green zone
        if (clampedCursorPos >= greenZoneStart && clampedCursorPos <= greenZoneEnd)
        {
            // Full success!
            AudioManager.Instance.PlaySfx(EnumSfx.BUTTON_ACTION_CLICK);
            return CraftResult.Success;
        }
        // Check if cursor is in yellow zone (but not green)
        else if (clampedCursorPos >= yellowZoneStart && clampedCursorPos <= yellowZoneEnd)
        {
            // Partial success - 50% chance
            AudioManager.Instance.PlaySfx(EnumSfx.BUTTON_ACTION_CLICK);
            return CraftResult.PartialSuccess;
        }
        else
        {
            // Total failure
            return CraftResult.Failure;
        }
    }
    
    /// <summary>
    /// Called when craft is successful.
    /// </summary>
    private void OnCraftSuccess()
    {
        // Increment progress by 33.33% (3 consecutive successes = 100%)
        craftProgress += 33.33f;
        
        // Floor to get number of consecutive successes: 33.33 → 1, 66.66 → 2, 99.99 → 3
        int successCount = Mathf.FloorToInt(craftProgress / 33.33f);
        if (successCount >= 3 || craftProgress >= 99f)
        {
            // Reach 100% - craft complete!
            craftProgress = 100f;
            OnCraftComplete(false);
        }
        else
        {
            ShowResult(string.Format("{0}/3", successCount), Color.green);
            UpdateProgressDisplay();
            
            // Randomize for next attempt
            TeleportCursorAndReorganizeZones();
        }
    }
    
    /// <summary>
    /// Called when partial success occurs (50% chance to craft).
    /// </summary>
    private void OnCraftPartialSuccess()
    {
        // 50% chance to succeed
        if (Random.Range(0f, 1f) < 0.5f)
        {
            OnCraftSuccess();
        }
        else
        {
            OnCraftTotalFailure();
        }
    }
    
    /// <summary>
    /// Called when craft fails (cursor not in yellow zone).
    /// Progress resets to 0%.
    /// </summary>
    private void OnCraftFailure()
    {
        OnCraftTotalFailure();
    }
    
    /// <summary>
    /// Called when craft totally fails.
    /// </summary>
    private void OnCraftTotalFailure()
    {
        AudioManager.Instance.PlaySfx(EnumSfx.CRAFT_FAILED);
        // Record analytics: craft fail
        GameAnalytics.Record("craft_fail", "recipe", currentRecipe != null ? currentRecipe.recipeName : "");
        
        // Reset progress to 0% completely
        craftProgress = 0f;
        isMiniGameActive = false;
        
        ShowResult("Failed", Color.red);
        UpdateProgressDisplay();
        
        // Reset after delay
        if (resetCoroutine != null)
        {
            StopCoroutine(resetCoroutine);
        }
        
        resetCoroutine = StartCoroutine(ResetAfterDelay(2f));
    }
    
    /// <summary>
    /// Called when pay for craft button is clicked - instantly succeed.
    /// </summary>
    private void OnPayForCraftButtonClicked()
    {
        if (!isMiniGameActive || currentRecipe == null)
            return;
        
        // Check if player has required ingredients
        if (!HasRequiredIngredients(currentRecipe))
        {
            ShowResult("Missing required ingredients!", Color.red);
            if (resetCoroutine != null)
            {
                StopCoroutine(resetCoroutine);
            }
            resetCoroutine = StartCoroutine(ResetAfterDelay(2f));
            return;
        }
        
        OnCraftComplete(true);
    }
    
    /// <summary>
    /// Called when the craft is complete (by mini game or by paying).
    /// </summary>
    private void OnCraftComplete(bool hasPaidForCraft = false)
    {
        isMiniGameActive = false;
        
        // Check if player still has required ingredients (in case inventory changed)
        if (HasRequiredIngredients(currentRecipe))
        {
            AudioManager.Instance.PlaySfx(EnumSfx.CRAFT_SUCCESS);
            ShowResult("Success", Color.green);
            RemoveIngredientsFromInventory(currentRecipe);
            string goName = currentGameObjectCraftingTable != null ? currentGameObjectCraftingTable.name : "";
            Engine.Main.SendClass(new CTSCrafting_SuccessfullyCraftedItem
            {
                recipeName = currentRecipe.recipeName,
                goTargetCraftingTable = goName,
                resultItemSpriteId = currentRecipe.resultItem.sprite_id,
                hasPaidForCraft = hasPaidForCraft
            });
        }
        else
        {
            ShowResult("Missing required ingredients!", Color.red);
        }
        
        // Refresh recipes to update button states
        RefreshRecipes();
        
        if (resetCoroutine != null)
        {
            StopCoroutine(resetCoroutine);
        }

        resetCoroutine = StartCoroutine(ResetAfterDelay(2f));
    }
    
    /// <summary>
    /// Show result text in mini game.
    /// </summary>
    private void ShowResult(string message, Color color)
    {
        if (goMiniGameResultText != null)
        {
            goMiniGameResultText.SetActive(true);
            TextMeshProUGUI textComponent = goMiniGameResultText.GetComponent<TextMeshProUGUI>();
            if (textComponent != null)
            {
                textComponent.text = message;
                textComponent.color = color;
            }
        }
    }
    
    /// <summary>
    /// Update progress display and color based on current progress.
    /// </summary>
    private void UpdateProgressDisplay()
    {
        if (goPityCounterText != null)
        {
            TextMeshProUGUI textComponent = goPityCounterText.GetComponent<TextMeshProUGUI>();
            if (textComponent != null)
            {
                // Display progress percentage
                textComponent.text = string.Format("{0:F0}%", craftProgress);
                
                // Change color based on progress thresholds
                if (craftProgress >= 100f)
                {
                    textComponent.color = Color.green; // Complete
                }
                else if (craftProgress >= 66f)
                {
                    textComponent.color = Color.yellow; // Close to completion
                }
                else
                {
                    textComponent.color = Color.white; // Default
                }
            }
        }
    }
    
    /// <summary>
    /// Randomize cursor and zone positions (teleport to random locations).
    /// </summary>
    private void TeleportCursorAndReorganizeZones()
    {
        if (goMiniGameCursor == null || goMiniGameBar == null)
            return;
        
        // Random cursor position (0 to 1)
        cursorPosition = Random.Range(0f, 1f);
        isMovingRight = Random.Range(0f, 1f) < 0.5f; // Random direction
        
        // Update cursor position
        RectTransform cursorRect = goMiniGameCursor.GetComponent<RectTransform>();
        if (cursorRect != null)
        {
            cursorRect.anchorMin = new Vector2(0f, cursorRect.anchorMin.y);
            cursorRect.anchorMax = new Vector2(0f, cursorRect.anchorMax.y);
            // Position in pixels: cursorPosition (0-1) * BAR_WIDTH = pixel position from left
            cursorRect.anchoredPosition = new Vector2(BAR_WIDTH * cursorPosition, cursorRect.anchoredPosition.y);
        }
        
        // Randomize green zone position (within the bar, accounting for zone width)
        float minGreenZoneStart = 0f; // Start at bar's left edge
        float maxGreenZoneStart = 1f - greenZoneWidth; // Ensure green zone fits within bar's right edge
        greenZoneStart = Random.Range(minGreenZoneStart, maxGreenZoneStart);
        greenZoneEnd = greenZoneStart + greenZoneWidth;
        
        // Ensure zones are within 0-1 bounds with proper width
        greenZoneStart = Mathf.Clamp01(greenZoneStart);
        greenZoneEnd = Mathf.Clamp01(greenZoneEnd);
        
        // Make sure green zone maintains its width after clamping
        if (greenZoneEnd - greenZoneStart < greenZoneWidth)
        {
            // If clamping broke the width, adjust end
            greenZoneEnd = Mathf.Min(1f, greenZoneStart + greenZoneWidth);
        }
        
        // Yellow zone extends beyond green zone (clamped to bar bounds)
        float yellowZoneStartCalc = greenZoneStart - yellowZoneExtension;
        float yellowZoneEndCalc = greenZoneEnd + yellowZoneExtension;
        yellowZoneStart = Mathf.Clamp01(yellowZoneStartCalc);
        yellowZoneEnd = Mathf.Clamp01(yellowZoneEndCalc);
        
        // Ensure yellow zone always contains green zone (after clamping, adjust if needed)
        // If yellow zone start was clamped, ensure it doesn't go beyond green zone start
        if (greenZoneStart < yellowZoneStart)
        {
            yellowZoneStart = greenZoneStart;
        }
        // If yellow zone end was clamped, ensure it doesn't go before green zone end
        if (greenZoneEnd > yellowZoneEnd)
        {
            yellowZoneEnd = greenZoneEnd;
        }
        
        // Final clamp and validation to ensure all zones are within bar bounds
        greenZoneStart = Mathf.Clamp01(greenZoneStart);
        greenZoneEnd = Mathf.Clamp01(greenZoneEnd);
        yellowZoneStart = Mathf.Clamp01(yellowZoneStart);
        yellowZoneEnd = Mathf.Clamp01(yellowZoneEnd);
        
        // Final check: ensure yellow zone always contains green zone
        if (greenZoneStart < yellowZoneStart)
        {
            yellowZoneStart = greenZoneStart;
        }
        if (greenZoneEnd > yellowZoneEnd)
        {
            yellowZoneEnd = greenZoneEnd;
        }
        
        // Update zone visuals
        UpdateZoneVisuals();
    }
    
    /// <summary>
    /// Update zone UI visuals.
    /// </summary>
    private void UpdateZoneVisuals()
    {
        if (goMiniGameBar == null)
            return;
        
        RectTransform barRect = goMiniGameBar.GetComponent<RectTransform>();
        if (barRect == null)
            return;
        
        // Update green zone with predefined width (margins based on relative percentage)
        if (goMiniGameGreenZone != null)
        {
            RectTransform greenRect = goMiniGameGreenZone.GetComponent<RectTransform>();
            if (greenRect != null)
            {
                greenRect.anchorMin = new Vector2(0f, greenRect.anchorMin.y);
                greenRect.anchorMax = new Vector2(0f, greenRect.anchorMax.y);
                
                float greenZoneStartClamped = Mathf.Clamp01(greenZoneStart);
                float greenZoneEndClamped = Mathf.Clamp01(greenZoneEnd);
                
                // Position: start position as percentage of bar width
                // Size: zone width as percentage of bar width
                float zoneWidth = BAR_WIDTH * (greenZoneEndClamped - greenZoneStartClamped);
                float zonePosition = BAR_WIDTH * greenZoneStartClamped;
                
                greenRect.anchoredPosition = new Vector2(zonePosition, greenRect.anchoredPosition.y);
                greenRect.sizeDelta = new Vector2(zoneWidth, greenRect.sizeDelta.y);
            }
        }
        
        // Update yellow zone with extended range (always contains green zone, with predefined width)
        if (goMiniGameYellowZone != null)
        {
            RectTransform yellowRect = goMiniGameYellowZone.GetComponent<RectTransform>();
            if (yellowRect != null)
            {
                yellowRect.anchorMin = new Vector2(0f, yellowRect.anchorMin.y);
                yellowRect.anchorMax = new Vector2(0f, yellowRect.anchorMax.y);
                
                // Position: start position as percentage of bar width
                // Size: zone width as percentage of bar width
                float yellowZoneStartClamped = Mathf.Clamp01(yellowZoneStart);
                float yellowZoneEndClamped = Mathf.Clamp01(yellowZoneEnd);
                
                float yellowZoneWidth = BAR_WIDTH * (yellowZoneEndClamped - yellowZoneStartClamped);
                float yellowPosition = BAR_WIDTH * yellowZoneStartClamped;
                
                // Yellow zone was already ensured to contain green zone in calculation above
                yellowRect.anchoredPosition = new Vector2(yellowPosition, yellowRect.anchoredPosition.y);
                yellowRect.sizeDelta = new Vector2(yellowZoneWidth, yellowRect.sizeDelta.y);
            }
        }
        
        // Update red zone (the whole bar is red)
        if (goMiniGameRedZone != null)
        {
            RectTransform redRect = goMiniGameRedZone.GetComponent<RectTransform>();
            if (redRect != null)
            {
                redRect.anchorMin = new Vector2(0f, redRect.anchorMin.y);
                redRect.anchorMax = new Vector2(0f, redRect.anchorMax.y);
                redRect.anchoredPosition = new Vector2(0f, redRect.anchoredPosition.y);
                redRect.sizeDelta = new Vector2(BAR_WIDTH, redRect.sizeDelta.y);
            }
        }
    }
    
    /// <summary>
    /// Get rarity difficulty multiplier (like ark's mining taskbar speed).
    /// Higher values = harder difficulty (smaller green zone, faster cursor).
    /// </summary>
    private float GetRarityMultiplier(RecipeRarity rarity)
    {
        switch (rarity)
        {
            case RecipeRarity.Common:
                return 0.5f; // Easiest
            case RecipeRarity.Uncommon:
                return 0.75f;
            case RecipeRarity.Rare:
                return 1.0f; // Medium difficulty
            case RecipeRarity.Epic:
                return 1.25f;
            case RecipeRarity.Legendary:
                return 1.5f; // Hardest
            default:
                return 1.0f;
        }
    }
    
    private IEnumerator ResetAfterDelay(float delay)
    {
        yield return new WaitForSeconds(delay);
    
        if (resetCoroutine != null)
        {
            ResetMiniGame();
            resetCoroutine = null;
        }
    }
    
    void Update()
    {
        // Move cursor ping-pong style when mini game is active
        if (isMiniGameActive)
        {
            if (isMovingRight)
            {
                cursorPosition += cursorSpeed * Time.deltaTime;
                if (cursorPosition >= 1f)
                {
                    cursorPosition = 1f;
                    isMovingRight = false;
                }
            }
            else
            {
                cursorPosition -= cursorSpeed * Time.deltaTime;
                if (cursorPosition <= 0f)
                {
                    cursorPosition = 0f;
                    isMovingRight = true;
                }
            }
            
            // Clamp cursor position
            cursorPosition = Mathf.Clamp01(cursorPosition);
            
            // Update cursor visual position in pixels
            if (goMiniGameCursor != null && goMiniGameBar != null)
            {
                RectTransform barRect = goMiniGameBar.GetComponent<RectTransform>();
                RectTransform cursorRect = goMiniGameCursor.GetComponent<RectTransform>();
                if (barRect != null && cursorRect != null)
                {
                    cursorRect.anchorMin = new Vector2(0f, cursorRect.anchorMin.y);
                    cursorRect.anchorMax = new Vector2(0f, cursorRect.anchorMax.y);
                    // Position in pixels: cursorPosition (0-1) * BAR_WIDTH = pixel position from left
                    float cursorPixelPos = BAR_WIDTH * cursorPosition;
                    cursorRect.anchoredPosition = new Vector2(cursorPixelPos, cursorRect.anchoredPosition.y);
                }
            }
        }
    }

    /// <summary>
    /// Check if player has all required ingredients for the recipe.
    /// </summary>
    private bool HasRequiredIngredients(CraftingRecipe recipe)
    {
        if (recipe == null || recipe.ingredients == null)
            return false;

        Account account = Engine.GetAccount();
        if (account == null || account.ItemsInventory == null)
            return false;

        return CommonUtilityInventory.HasRequiredIngredients(account.ItemsInventory, recipe.ingredients);
    }

    /// <summary>
    /// Remove ingredients from player's inventory after successful craft.
    /// </summary>
    private void RemoveIngredientsFromInventory(CraftingRecipe recipe)
    {
        if (recipe == null || recipe.ingredients == null)
            return;

        Account account = Engine.GetAccount();
        if (account == null || account.ItemsInventory == null)
            return;

        CommonUtilityInventory.RemoveIngredientsFromInventory(account.ItemsInventory, recipe.ingredients);
        
        // Refresh inventory UI if it exists
        PanelInventory.Instance?.Refresh();
    }

    /// <summary>
    /// Result of craft attempt.
    /// </summary>
    private enum CraftResult
    {
        Success,        // Cursor in green zone - full success
        PartialSuccess, // Cursor in yellow zone - 50% chance
        Failure         // Cursor outside zones - total failure
    }

}
