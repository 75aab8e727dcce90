using UnityEngine;

using System;
using System.Linq;

/// <summary>
/// Controller attached to a harvestable natural resource.
/// Responsibilities:
/// - Toggle availability state according to the server respawn time.
/// - Detect proximity of player character (Mine).
/// - Display a progress UI while harvesting.
/// </summary>
public class InteractiveNaturalResource : MonoBehaviour {
    const float DISTANCE_MAX = 0.5f;

    public GameObject particles;
    public GameObject goResourceSprite;
    public EnumRessourcesSpriteId resourceGainSpriteId;

    private bool isAvailable = false;
    
    
    private DateTime? gatherStartTime;
    private DateTime? gatherEndTime;
    private DateTime? nextServerRespawnTime;

    // Harvesting state (set by server broadcasts)
    private bool isHarvesting = false;
    private string harvestingByUsername = null;
    private float harvestingDuration = 0f;
    private DateTime? harvestingStartTime = null;

    /// <summary>
    /// Finds an InteractiveNaturalResource by its predictableId.
    /// Used by opponents to pick up resources gathered by other players.
    /// </summary>
    /// <param name="predictablePrefabId">The predictableId to search for.</param>
    /// <returns>The InteractiveNaturalResource if found, null otherwise.</returns>
    public static InteractiveNaturalResource FindByPredictablePrefabId(string predictablePrefabId) {
        InteractiveNaturalResource[] allResources = UnityEngine.Object.FindObjectsByType<InteractiveNaturalResource>();
        
        foreach (InteractiveNaturalResource resource in allResources) {
            string resourcePredictablePrefabId = resource.GetPredictableMultiplayerUniqueId();
            if (resourcePredictablePrefabId == predictablePrefabId) {
                return resource;
            }
        }
        
        return null;
    }

    void Awake() {
        SetAvailability(true);
    }

    private bool TryPickUpResource() {
       

        if (isAvailable) {
            
            int spriteIdUsedTool = getSpriteIdUsedTool();
            float duration = GetGatheringDuration(spriteIdUsedTool);
            
            

            if (duration < 0f) {
                //nothing to do
                return false;
            }

            // Get tool sprite for display
            UnityEngine.Sprite toolSprite = GetToolSprite(spriteIdUsedTool);

            // Wear out the tool durability when harvest starts (only from local user)
            if (spriteIdUsedTool >= 0 && Engine.GetAccount() != null) {
                GdbCharacterInventoryItemLocalManager.UpdateToolDurabilityOnHarvestStart(
                    Engine.GetAccount().ItemsInventory, 
                    spriteIdUsedTool
                );
                // Refresh inventory UI if it's open
                PanelInventory.Instance?.Refresh();
            }

            // Send harvest start message to server
            Engine.Main.SendClass(new CTSCharacterStartHarvestingResource {
                username = Engine.GetAccount().playername,
                predictablePrefabId = GetPredictableMultiplayerUniqueId(),
                resourceSpriteId = (int)this.resourceGainSpriteId,
                toolSpriteId = getSpriteIdUsedTool()
            });

            // analytics
            GameAnalytics.Record("harvest_start", "item", (int)this.resourceGainSpriteId);

            // Get or create progress UI
            UIMapElementActionProgress progressUI = UIMapElementActionProgress.FindOrCreate(this.gameObject, true);

            // Set action and show (with tool icon)
            progressUI.SetActionAndShow(TryPickUpResource, this.transform, toolSprite);

            progressUI.StartGathering(duration, OnGatheringComplete,toolSprite);


            // not pick up yet, wait previous animation
            return false;
        } else {
            return true;
        }

        

    }

    private void OnGatheringComplete() {
        // Send pickup message to server
        Engine.Main.SendClass(new CTSCharacterPickUpResource {
            username = Engine.GetAccount().playername,
            predictablePrefabId = GetPredictableMultiplayerUniqueId(),
            resourceSpriteId = (int)this.resourceGainSpriteId
        });

        // Reset UI
        CleanupProgressUI();
    }

    private void CancelLocalHarvesting() {
        Engine.Main.SendClass(new CTSCharacterCancelHarvestingResource {
            username = Engine.GetAccount().playername,
            predictablePrefabId = GetPredictableMultiplayerUniqueId()
        });

        // Cleanup progress UI
        CleanupProgressUI();

        // Reset harvesting state
        ResetHarvestingState();

        // analytics
        GameAnalytics.Record("harvest_cancel");
    }

    private void Update() {
        // Check for server respawn timeout
        if (!isAvailable && nextServerRespawnTime.HasValue && TimeServer.GetTimeServerNow() >= nextServerRespawnTime.Value) {
            SetAvailability(true);
            nextServerRespawnTime = null;
        }

        // Cancel harvesting if local player moves too far away
        if (Engine.GetAccount() != null && isHarvesting && harvestingByUsername == Engine.GetAccount().playername) {
            if (CharacterContainer.Mine != null) {
                float distance = UnityEngine.Vector2.Distance(CharacterContainer.Mine.transform.position, transform.position);
                if (distance > DISTANCE_MAX) {
                    CancelLocalHarvesting();
                }
            }
        }

        // Update progress UI during harvest if harvesting
        if (isHarvesting && harvestingStartTime.HasValue) {
            TimeSpan elapsed = TimeServer.GetTimeServerNow() - harvestingStartTime.Value;
            float elapsedSeconds = (float)elapsed.TotalSeconds;

            if (elapsedSeconds < harvestingDuration) {
                float progress = Mathf.Clamp01(elapsedSeconds / harvestingDuration);
                UpdateHarvestingProgressUI(progress);
            }
            // If progress >= duration, server will send pickup message with predictableId
        }


        // take in count harvesting
        bool isAvailableAction = this.isAvailable && !isHarvesting;
        Engine.DisplayActionButtonIfNearby(gameObject, this.transform, DISTANCE_MAX,
            isAvailableAction, TryPickUpResource, null);


    }


    /// <summary>
    /// Returns a deterministic string ID based on the prefab's position.
    /// This ID can be used to identify the same prefab across all clients in multiplayer.
    /// The ID is based on position rounded to 4 decimal places to ensure consistency.
    /// </summary>
    /// <returns>A deterministic string identifier for this prefab instance</returns>
    public string GetPredictableMultiplayerUniqueId() {
        // Convert position to a deterministic string ID
        // Round to 4 decimal places to ensure consistency across clients
        int x = Mathf.RoundToInt(this.transform.position.x * 10000f);
        int y = Mathf.RoundToInt(this.transform.position.y * 10000f);
        int z = Mathf.RoundToInt(this.transform.position.z * 10000f);

        return $"{x}_{y}_{z}";
    }

    /// <summary>
    /// Sets the availability state of this natural resource.
    /// When false, the resource is disabled (particles and sprites hidden).
    /// </summary>
    /// <param name="isAvailable">True to make the resource available, false to disable it.</param>
    internal void SetAvailability(bool isAvailable) {
        this.isAvailable = isAvailable;

        if (particles != null) {
            particles.SetActive(isAvailable);
        }

        if (goResourceSprite != null) {
            goResourceSprite.SetActive(isAvailable);
        }
    }


    public int getSpriteIdUsedTool() {
        int[] toolSpriteIds = {
            (int)EnumRessourcesSpriteId.RESOURCES_INTER__ROCK_BREAKER__IN_BAG__DIAMOND ,// best
            (int)EnumRessourcesSpriteId.RESOURCES_INTER__ROCK_BREAKER__IN_BAG__CRYSTAL ,
            (int)EnumRessourcesSpriteId.RESOURCES_INTER__ROCK_BREAKER__IN_BAG__METAL ,
            (int)EnumRessourcesSpriteId.RESOURCES_INTER__ROCK_BREAKER__IN_BAG__BASIC // worst
          };
                
        // try best -> less 
        foreach (int toolSpriteId in toolSpriteIds) {
            if (Engine.GetAccount().ItemsInventory.Find(item => item.sprite_id == toolSpriteId) != null) {
                return toolSpriteId;
            }
        }

        return -1;


    }


    


    /// <summary>
    /// Sets harvesting state from server broadcast when another player starts harvesting.
    /// </summary>
    /// <param name="username">The player who is harvesting</param>
    /// <param name="toolSpriteId">The tool being used</param>
    internal void SetHarvestingFromServer(string username, int toolSpriteId) {
        // Get duration for visual progress
        float duration = GetGatheringDuration(toolSpriteId);
        if (duration < 0f) {
            duration = 2f; // Default fallback
        }

        // Set harvesting state locally for visual display
        DateTime startTime = TimeServer.GetTimeServerNow();
        isHarvesting = true;
        harvestingByUsername = username;
        harvestingDuration = duration;
        harvestingStartTime = startTime;

        // Only show progress UI if it's not the local player (local player already handles it)
        if (Engine.GetAccount() == null || username != Engine.GetAccount().playername) {
            // Get tool sprite for display
            UnityEngine.Sprite toolSprite = GetToolSprite(toolSpriteId);

            // Get or create progress UI
            UIMapElementActionProgress progressUI = UIMapElementActionProgress.FindOrCreate(this.gameObject, true);

            // Set action and show (with tool icon)
            progressUI.SetActionAndShow(null, this.transform, toolSprite);

            // Hide progress bar - synchronized with server, no individual client animation
            if (progressUI.gameObjectContainerProgressBar != null) {
                progressUI.gameObjectContainerProgressBar.SetActive(false);
            }

            // Update initial progress display (0%)
            UpdateHarvestingProgressUI(0f);
        }
    }

    /// <summary>
    /// Clears harvesting state when server sends pickup message.
    /// </summary>
    internal void ClearHarvesting() {
        ResetHarvestingState();
        CleanupProgressUI();
    }

    /// <summary>
    /// Updates the progress UI during harvesting (called every frame during harvest).
    /// </summary>
    private void UpdateHarvestingProgressUI(float progress) {
        UIMapElementActionProgress progressUI = UIMapElementActionProgress.FindOrCreate(this.gameObject, false);
        if (progressUI != null && progressUI.gameObjectContainerProgressBar != null && progressUI.gameObjectContainerProgressBar.activeSelf) {
            // Update progress bar
            if (progressUI.gameObjectProgressBar != null) {
                UnityEngine.UI.Image progressImage = progressUI.gameObjectProgressBar.GetComponent<UnityEngine.UI.Image>();
                if (progressImage != null) {
                    progressImage.fillAmount = progress;
                }
            }

            // Update progress text (shows percentage)
            if (progressUI.gameObjectProgressText != null) {
                TMPro.TextMeshProUGUI progressTMPText = progressUI.gameObjectProgressText.GetComponent<TMPro.TextMeshProUGUI>();
                if (progressTMPText != null) {
                    progressTMPText.text = Mathf.RoundToInt(progress * 100f).ToString() + "%";
                } else {
                    UnityEngine.UI.Text progressLegacyText = progressUI.gameObjectProgressText.GetComponent<UnityEngine.UI.Text>();
                    if (progressLegacyText != null) {
                        progressLegacyText.text = Mathf.RoundToInt(progress * 100f).ToString() + "%";
                    }
                }
            }
        }
    }

    /// <summary>
    /// Sets the server-authoritative next respawn timestamp for this resource.
    /// </summary>
    /// <param name="nextRespawnTimestamp">The server-calculated timestamp when the resource will respawn.</param>
    internal void SetServerNextRespawnTime(DateTime nextRespawnTimestamp) {
       
        try {
            UnityEngine.Debug.Log($"[SetServerNextRespawnTime] ENTRY - Parameter received");
            UnityEngine.Debug.Log($"[SetServerNextRespawnTime] nextRespawnTimestamp: {nextRespawnTimestamp}");
            
            this.nextServerRespawnTime = nextRespawnTimestamp;
            UnityEngine.Debug.Log($"[SetServerNextRespawnTime] nextServerRespawnTime assigned");
            
            UnityEngine.Debug.Log($"[SetServerNextRespawnTime] About to call TimeServer.GetTimeServerNow()");
            var currentServerTime = TimeServer.GetTimeServerNow();
            UnityEngine.Debug.Log($"[SetServerNextRespawnTime] currentServerTime: {currentServerTime}");
            
            var timeCheck = currentServerTime >= nextRespawnTimestamp;
            UnityEngine.Debug.Log($"[SetServerNextRespawnTime] currentServerTime >= nextRespawnTimestamp: {timeCheck}");
            
            // Check if we've already passed the respawn time (using synchronized server time)
            if (timeCheck) {
                UnityEngine.Debug.Log($"[SetServerNextRespawnTime] Time has passed, setting availability to true");
                SetAvailability(true);
                nextServerRespawnTime = null;
                UnityEngine.Debug.Log($"[SetServerNextRespawnTime] Availability set and nextServerRespawnTime cleared");
            } else {
                UnityEngine.Debug.Log($"[SetServerNextRespawnTime] Time has not passed, setting availability to false");
                SetAvailability(false);
                UnityEngine.Debug.Log($"[SetServerNextRespawnTime] Availability set to false");
            }
            
            UnityEngine.Debug.Log($"[SetServerNextRespawnTime] EXIT - Function completed successfully");
        } catch (System.Exception ex) {
            UnityEngine.Debug.LogError($"[SetServerNextRespawnTime] EXCEPTION: {ex.Message}");
            UnityEngine.Debug.LogError($"[SetServerNextRespawnTime] StackTrace: {ex.StackTrace}");
            throw; // Re-throw to see the error
        }
    }

    /// <summary>
    /// Gets the gathering duration for this resource type in seconds, applying tool speed multiplier.
    /// </summary>
    /// <param name="toolSpriteId">Optional tool sprite ID to apply speed bonus. If not provided, no bonus is applied.</param>
    /// <returns>Gathering duration in seconds with tool speed bonus applied, or -1 if error.</returns>
    private float GetGatheringDuration(int toolSpriteId = -1) {
        // Get base gathering duration from resource
        InventoryItemSetting itemSetting = CommonSettings.GetInventoryItemBySpriteId("resource", (int)this.resourceGainSpriteId);
        if (itemSetting == null) {
            UnityEngine.Debug.LogError($"InventoryItemSetting not found for resource sprite id: {(int)this.resourceGainSpriteId}");
            return -1f;
        }

        float baseDurationInSeconds = itemSetting.gatheringDurationInSeconds.HasValue && itemSetting.gatheringDurationInSeconds.Value > 0
            ? itemSetting.gatheringDurationInSeconds.Value
            : 2f;
        
        // Get tool speed multiplier if tool sprite ID is provided
        float toolSpeedMultiplier = 0f;
        if (toolSpriteId >= 0) {
            InventoryItemSetting toolSetting = CommonSettings.GetInventoryItemBySpriteId("resource", toolSpriteId);
            toolSpeedMultiplier = toolSetting?.speedHarvestingMultiplier0To100Percentage ?? 0f;
        }
        
        // Apply formula: durationSeconds = (baseDurationInSeconds) / (1 + toolSpeedMultiplier/100)
        // Example: 5.0f / (1f + 20f/100f) = 5.0f / 1.2f = 4.166666 seconds
        float adjustedDuration = baseDurationInSeconds / (1f + toolSpeedMultiplier / 100f);
        
        return adjustedDuration;
    }


    /// <summary>
    /// Gets the sprite for the tool used to harvest, handling special cases like hands.
    /// </summary>
    /// <param name="toolSpriteId">The tool sprite ID (-1 if no tool/hands)</param>
    /// <returns>The sprite for the tool, or null if using hands</returns>
    private UnityEngine.Sprite GetToolSprite(int toolSpriteId) {
        // If toolSpriteId is -1, it means the player is using their hands (no tool)
        if (toolSpriteId <= -1) {
            return null; // Hands case - no sprite available
        }

        return InventoryItemsManager.GetSpriteByTypeAndItemId("resource", toolSpriteId);
    }

    private void CleanupProgressUI() {
        // Get progress UI if it exists
        UIMapElementActionProgress progressUI = UIMapElementActionProgress.FindOrCreate(this.gameObject, false);

        if (progressUI != null) {
            // Stop gathering (locks UI)
            progressUI.StopGathering();

            // Destroy UI component properly (callback already cleared in StopGathering)
            UnityEngine.Object.Destroy(progressUI.gameObject);
        }
    }

    private void ResetHarvestingState() {
        isHarvesting = false;
        harvestingByUsername = null;
        harvestingDuration = 0f;
        harvestingStartTime = null;
    }
}
