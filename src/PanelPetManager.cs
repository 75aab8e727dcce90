using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Handles one pet at a time. It lists the food to feed it and shows friendship as a fill bar. The
/// capture button appears at 100.
/// </summary>
public class PanelPetManager : PanelBase
{
    public static PanelPetManager Instance;
    
    public GameObject goLevel;
    public GameObject goContainerFoodItems;
    public GameObject goContainerFriendlyProgressBar;
    public GameObject goCaptureButton;

    private PetContainer currentPet;
    
    // Pool for UI elements
    private List<GameObject> pooledFoodItems = new List<GameObject>();
    
    protected override void Awake()
    {
        // Ensure the panel is hidden immediately on awake
        Instance = this;
        base.Awake();
        Hide();
    }
    
    // Start is called before the first frame update
    void Start()
    {
        // Hide panel on start
        Hide();
        
        // Clear any existing children from containers in the editor
        if (goContainerFoodItems != null)
        {
            // Removes children placed in the editor. Pooled items created later are kept between
            // refreshes.
            UtilsUnity.DeleteAllChildren(goContainerFoodItems);
        }
        // Capture: the pet follows the player from now on.
        goCaptureButton.GetComponentInChildren<Button>().onClick.AddListener(() =>
        {
            currentPet.SetOwner(CharacterContainer.Mine);
            Hide();
        });
    }
    
    public void ShowWithPet(PetContainer pet)
    {
        if (pet == null)
        {
            Debug.LogWarning("PanelPetManager: Cannot show panel with null pet");
            return;
        }
        
        // currentPet must be set before Refresh, which returns early when it is null.
        currentPet = pet;
        Refresh();
        Show();
    }
    
    public void Refresh()
    {
        if (currentPet == null)
        {
            return;
        }
        
        // Update level display
        if (goLevel != null)
        {
            TMPro.TextMeshProUGUI tmpLevelText = goLevel.GetComponent<TMPro.TextMeshProUGUI>();
            UnityEngine.UI.Text legacyLevelText = goLevel.GetComponent<UnityEngine.UI.Text>();
            
            int level = currentPet.GetLevel();
            string levelString = "Level: " + level;
            
            if (tmpLevelText != null)
            {
                tmpLevelText.text = levelString;
            }
            else if (legacyLevelText != null)
            {
                legacyLevelText.text = levelString;
            }
        }
        
        // Clear and populate food items
        RefreshFoodItems();
        
        // Update friendly progress bar
        RefreshFriendlyProgressBar();
    }
    
    private void RefreshFoodItems()
    {
        if (goContainerFoodItems == null)
        {
            return;
        }
        
        // Get pet food items from pet data (combine usual and fav food items)
        List<GdbCharacterInventoryItem> petFoodItems = currentPet?.petData?.UsualFoodItems.ToList();
        
        petFoodItems.AddRange(currentPet.petData?.FavFoodItems);
        
        // Hide all pooled items first
        foreach (GameObject item in pooledFoodItems)
        {
            if (item != null)
            {
                item.SetActive(false);
            }
        }
        
        // Use pooled items or instantiate new ones
        for (int i = 0; i < petFoodItems.Count; i++)
        {
            GameObject itemObj;
            
            // Get or create item from pool
            if (i < pooledFoodItems.Count)
            {
                itemObj = pooledFoodItems[i];
                itemObj.SetActive(true);
            }
            else
            {
                // Instantiate and add to pool
                itemObj = GameObject.Instantiate(RessourcesManager.Main.UIInventoryItem);
                itemObj.transform.SetParent(goContainerFoodItems.transform);
                // Scale is reset to one after reparenting so items are not shrunk or stretched by
                // the container.
                itemObj.transform.localScale = Vector3.one;
                pooledFoodItems.Add(itemObj);
            }
            
            // Get the inventory item data from the pet's food list
            GdbCharacterInventoryItem foodItem = petFoodItems[i];
            
            if (foodItem != null)
            {            
                // Setup UI item - pass quantity 1 for selection and only allow SELECT button
                GdbCharacterInventoryItem tempItem = new GdbCharacterInventoryItem()
                {
                    type = foodItem.type,
                    sprite_id = foodItem.sprite_id,
                    quantity = 1,
                    metadata = ""
                };
                
                itemObj.GetComponent<UIInventoryItem>().Setup(
                    tempItem.type, 
                    tempItem.quantity, 
                    tempItem.sprite_id, 
                    tempItem.metadata,
                    true // onSelection only
                );
  
                itemObj.GetComponent<UIInventoryItem>().SetupButtonAction(
                    RessourcesManager.Main.SPRITE_MAKE_ACTION_HAND_CIRCLED, 
                    (GameObject gameObject) =>
                    {
                        // currentPet is read at click time, not when the button is built.
                        Engine.Main.SendClass(new CTSFeedPet()
                        {
                            foodGiven = tempItem,
                            petId = currentPet.DBId.ToString()
                        });
                        
                        return true;
                    }, 
                    "Feed"
                );
            }
            else
            {
                Debug.LogWarning($"PanelPetManager: InventoryItemSetting not found for itemId {foodItem?.sprite_id}, skipping display");
                itemObj.SetActive(false);
            }
        }
    }
    
    private void RefreshFriendlyProgressBar()
    {

        
        if (goContainerFriendlyProgressBar == null)
        {
            return;
        }
        
        // Get friendly percentage from pet data (0-100), default to 0 if not available
        float friendlyPercentage = currentPet?.petData?.FriendlyPercentage ?? 0f;
        
        // Find the FilledBar image component (should be set to Filled type in editor)
        Image progressBarImage = goContainerFriendlyProgressBar.GetComponent<Image>();
        // Looks on the bar object first, then in its children.
        if (progressBarImage == null)
        {
            progressBarImage = goContainerFriendlyProgressBar.GetComponentInChildren<Image>();
        }
        
        if (progressBarImage != null)
        {
            // Normalize percentage (0-100) to fill amount (0-1)
            // FillAmount ranges from 0 to 1, so divide by 100
            progressBarImage.fillAmount = Mathf.Clamp01(friendlyPercentage / 100f);
        }

        //If more than 100, we can capture the pet
        if(friendlyPercentage >= 100)
        {
            goCaptureButton?.SetActive(true);
        }
        else
        {
            goCaptureButton?.SetActive(false);
        }
    }
    
    public override void OnHide()
    {
        base.OnHide();
        // Clear reference when hiding
        currentPet = null;
    }
}
