/*
 * Shows one inventory item and lets the player use it or start deleting it. ShowWithItem looks up
 * the item's settings by type and sprite id, fills the preview and the texts, and remembers the
 * item. Hide forgets it, so IsVisible, IsShowingItem and using an item all depend on that
 * reference. RefreshWithUpdatedItem redraws or closes an open panel after the item changes. Using
 * an item applies an effect chosen by its usableFor setting, removes one unit locally, tells the
 * server, and closes the panel.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;


public class InventoryItemPreviewPanel : MonoBehaviour
{
	public static InventoryItemPreviewPanel Instance;
    public GameObject goMainContainer;
    public GameObject goUseButton;
    public GameObject goDeleteButton;
    public GameObject goCloseButton;
    public GameObject goItemName;
    public GameObject goItemDescription;
    public GameObject goItemWeightText;
    public GameObject goItemValueText;
    public GameObject goItemWeightPerUnitText;
    public GameObject goItemValuePerUnitText;
    /// <summary>
    /// Holds the shown item, or null while hidden; it is set at the end of ShowWithItem and cleared
    /// by Hide.
    /// </summary>
    private GdbCharacterInventoryItem currentDisplayedItem;

    void Awake()
    {
    	Instance = this;
    	// The panel starts closed with no item remembered; this needs goMainContainer to be
    	// assigned.
    	Hide();
    }

	void Start()
	{
		// Each button is optional, and its Button may sit on the object or on a child; a missing
		// one simply gets no listener.
		if (goCloseButton != null)
		{
			Button closeButton = goCloseButton.GetComponentInChildren<Button>();
			if (closeButton != null)
			{
				closeButton.onClick.AddListener(() => Hide());
			}
		}
		if (goDeleteButton != null)
		{
			Button deleteButton = goDeleteButton.GetComponentInChildren<Button>();
			if (deleteButton != null)
			{
				deleteButton.onClick.AddListener(() => OnDeleteButtonClicked());
			}
		}
		if (goUseButton != null)
		{
			Button useButton = goUseButton.GetComponentInChildren<Button>();
			if (useButton != null)
			{
				useButton.onClick.AddListener(() => useInventoryItem());
			}
		}
	}


	public void ShowWithItem(GdbCharacterInventoryItem item)
	{
		// Opening a preview first closes any quantity selection panel.
		QuantityItemSelectionPanel.Instance?.Hide();
		// Settings must match both type and sprite id, and unlike useInventoryItem this method
		// expects a match to exist.
		InventoryItemSetting itemSettings = ServerGameSettingsManager.GetServerInventoryItems().Find(v => v.InventoryItemType == item.type && v.SpriteId == item.sprite_id);
		goMainContainer.GetComponentInChildren<UIInventoryItem>().Setup(itemSettings.InventoryItemType,item.quantity,itemSettings.SpriteId,item.metadata,true);	
		if (goUseButton != null)
		{
			// The use button appears only for items whose usableFor is not None.
			goUseButton.SetActive(itemSettings.usableFor != EnumInventoryItemUsableFor.None);
		}
		goMainContainer.SetActive(true);
		goItemName.GetComponent<TextMeshProUGUI>().text = itemSettings.Name.ToString();
		goItemDescription.GetComponent<TextMeshProUGUI>().text = InventoryItemSetting.GetHumanReadableCharacteristicsInfo(item);
		
		// Debug log to inspect item metadata content
		Debug.Log("Inventory Item Metadata: " + item.metadata);
		// Totals are the per-unit setting times quantity: weight 3 and quantity 4 show 12, and the
		// per-unit label below reads "4x 3".
		int totalWeight = itemSettings.Weight * item.quantity;
		if (goItemWeightText != null)
		{
		goItemWeightText.GetComponent<TextMeshProUGUI>().text = totalWeight.ToString();
		}
		int totalValue = itemSettings.MoneyValue * item.quantity;
		if (goItemValueText != null)
		{
		goItemValueText.GetComponent<TextMeshProUGUI>().text = totalValue.ToString();
		}
		if (goItemWeightPerUnitText != null)
		{
		goItemWeightPerUnitText.GetComponent<TextMeshProUGUI>().text = $"{item.quantity}x {itemSettings.Weight}";
		}
		if (goItemValuePerUnitText != null)
		{
		goItemValuePerUnitText.GetComponent<TextMeshProUGUI>().text = $"{item.quantity}x {itemSettings.MoneyValue}";
		}
		
		// Store current item reference for refreshing
		currentDisplayedItem = item;
	}
	
	public void Hide()
	{
		// Clearing the item makes IsVisible false and makes useInventoryItem return early.
		goMainContainer.SetActive(false);
		currentDisplayedItem = null;
	}

	public bool IsShowingItem(GdbCharacterInventoryItem item)
	{
		if (currentDisplayedItem == null || item == null)
		{
			return false;
		}

		// Items are compared by uuid, not by reference, so a null item or an empty uuid on either
		// side never matches.
		if (string.IsNullOrEmpty(currentDisplayedItem.uuid) || string.IsNullOrEmpty(item.uuid))
		{
			return false;
		}

		return currentDisplayedItem.uuid == item.uuid;
	}

	public bool IsVisible()
	{
		// A missing container counts as hidden.
		return goMainContainer != null && goMainContainer.activeSelf && currentDisplayedItem != null;
	}

	public GdbCharacterInventoryItem GetCurrentDisplayedItem()
	{
		return currentDisplayedItem;
	}

	public void RefreshWithUpdatedItem(GdbCharacterInventoryItem updatedItem)
	{
		// A quantity above zero redraws an open panel, while null or zero closes it, for example
		// after the last unit is deleted; a closed panel stays closed either way.
		if (updatedItem != null && updatedItem.quantity > 0)
		{
			if (IsVisible())
			{
				ShowWithItem(updatedItem);
			}
			return;
		}

		if (IsVisible())
		{
			Hide();
		}
	}


	private void OnDeleteButtonClicked()
	{
	    // Deletion goes through the quantity selection panel with the shown item; nothing happens
	    // if that panel does not exist.
	    if(QuantityItemSelectionPanel.Instance != null){
			QuantityItemSelectionPanel.Instance?.ShowWithItem(currentDisplayedItem);	        
	    }
	}

	private void useInventoryItem()
	{
		if (currentDisplayedItem == null)
		{
			return;
		}
		
		InventoryItemSetting itemSettings = ServerGameSettingsManager.GetServerInventoryItems().Find(v => v.InventoryItemType == currentDisplayedItem.type && v.SpriteId == currentDisplayedItem.sprite_id);
		if (itemSettings == null)
		{
			return;
		}
        // The server is told about a single unit, built from the shown item's type and sprite id
        // under the player's name.
        var item = new GdbCharacterInventoryItem();
        item.playername = Engine.GetAccount().playername;
        item.type = currentDisplayedItem.type;
        item.sprite_id = currentDisplayedItem.sprite_id;
        item.quantity = 1;
        // usableParam is passed as a string for SetPlayerEffectColor and is read with float.Parse
        // for the heal, energy, speed, transparency and size cases, where unreadable text throws
        // before anything is consumed.
        switch (itemSettings.usableFor)
        {
                case EnumInventoryItemUsableFor.SetPlayerEffectColor:
                    Engine.Main.SendClass(new CTSApplyEffect(){ Username = Engine.GetAccount().playername, characterEffect = new CharacterEffect() { EffectType = ApplyEffectType.SET_COLOR, stringValue = itemSettings.usableParam }});
                    break;
                case EnumInventoryItemUsableFor.HealLife:
                    Engine.Main.AddMyHPFullFlow(float.Parse(itemSettings.usableParam));
                    break;
                case EnumInventoryItemUsableFor.RegenEnergy:
                    Engine.Main.AddMyEnergyFullFlow(float.Parse(itemSettings.usableParam));
                    break;
                case EnumInventoryItemUsableFor.ChangeCharacterSpeed:
                    float newSpeed = float.Parse(itemSettings.usableParam);
                    // The speed is kept on the account and also applied to the local character
                    // when one exists.
                    Engine.GetAccount().customSpeed = newSpeed;
                    
                    if (CharacterContainer.Mine != null)
                    {
                        CharacterContainer.Mine.GetComponentInChildren<PlatformerCharacter2DCustom>().SetSpeed(newSpeed);
                    }
                    break;
                case EnumInventoryItemUsableFor.Transparency:
                    Engine.Main.SendClass(new CTSApplyEffect(){ Username = Engine.GetAccount().playername, characterEffect = new CharacterEffect() { EffectType = ApplyEffectType.SET_OPACITY, floatValue = float.Parse(itemSettings.usableParam) }});
                    break;
                case EnumInventoryItemUsableFor.SizeUp:
                    Engine.Main.SendClass(new CTSApplyEffect(){ Username = Engine.GetAccount().playername, characterEffect = new CharacterEffect() { EffectType = ApplyEffectType.SET_SIZE, floatValue = float.Parse(itemSettings.usableParam) }});
                    break;
                // SizeUp and SizeDown build identical SET_SIZE messages from their own
                // usableParam.
                case EnumInventoryItemUsableFor.SizeDown:
                    Engine.Main.SendClass(new CTSApplyEffect(){ Username = Engine.GetAccount().playername, characterEffect = new CharacterEffect() { EffectType = ApplyEffectType.SET_SIZE, floatValue = float.Parse(itemSettings.usableParam) }});
                    break;
				// The world map only opens here, but the unit is still consumed below.
				case EnumInventoryItemUsableFor.Teleportation:
					PanelWorldMap.Instance.Show();
					PanelWorldMap.Instance.Refresh();
					break;
				// This is the only case that returns early: with no sticky collider in the room,
				// nothing is consumed or sent.
				case EnumInventoryItemUsableFor.ChristmasDecoration:
					// Check if there's at least one collider for the sticky decoration to stick to
					if (!StickyDecorationCollider.HasAnyStickyDecorationCollider())
					{
						CanvasInterface.Instance.AddCanalMessage("This item can't be used in this room", EnumCanalMessageType.SYSTEM);
						return; // not used: kept, and nothing sent
					}
					// Create a new sticky decoration based on the inventory item
					// Use the sprite_id directly as it should match EnumRessourcesSpriteId
					GameObject stickyDecoration = StickyDecorationPrefab.CreateStickyDecoration(
						currentDisplayedItem.uuid,
						currentDisplayedItem.sprite_id,
						0f, // relX
						0f, // relY
						Engine.GetAccount().playername, // stickedToPlayerName
						0f, // rotation
						null // placedDate (now - no duration limit)
					);
					// Enable editor mode for the new sticky decoration
					if (stickyDecoration != null)
					{
						Debug.Log("Setting editor mode enabled for sticky decoration");
						StickyDecorationPrefab stickyComponent = stickyDecoration.GetComponentInChildren<StickyDecorationPrefab>();
						stickyComponent.SetEditorModeEnabled(true);
					}
					// Position it near the player
					Vector2 posToAdd = StickyDecorationCollider.GetClosestPointInsideAnyCollider(
						new Vector2(CharacterContainer.Mine.transform.position.x, CharacterContainer.Mine.transform.position.y)
					);
					// The decoration keeps its own z and takes x and y from the collider point
					// closest to the player.
					stickyDecoration.transform.position = new Vector3(posToAdd.x, posToAdd.y, stickyDecoration.transform.position.z);
					
					// Hide the inventory panel
					PanelInventory.Instance.Hide();
					break;
				case EnumInventoryItemUsableFor.None:
					// Do nothing for items that are not usable
					break;
        }
		// The unit is removed locally before the server message goes out, and the panel then
		// closes and forgets the item.
		Engine.GetAccount().RemoveInventoryItemFrontendOnly((EnumRessourcesSpriteId)currentDisplayedItem.sprite_id, 1);
		Engine.Main.SendClass(new CTSManualUseInventoryItem(){ jsonInventoryItemUsageMetadata = null, inventoryItemUsed = item});
		Hide();
	}
	void Update()
	{

	}
}
