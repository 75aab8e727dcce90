using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

/// <summary>
/// The player's inventory: a grid of the account's items and its money. A cell opens the item's preview.
/// </summary>
public class PanelInventory : PanelBase
{
    public static PanelInventory Instance;
    public GameObject goGridLayout;
    public GameObject goMoneyText;

    protected override void Awake()
    {
        Instance = this;
        base.Awake();
    }

    public void Refresh()
    {
        Account account = Engine.GetAccount();
        goMoneyText.GetComponent<TextMeshProUGUI>().text = account.money + "";
        List<GdbCharacterInventoryItem> items = account.ItemsInventory;
        // The cells follow the items' order, so a cell's place in the grid names its item.
        FillUpGameObjectGridLayoutWithGdbCharacterInventoryItems(goGridLayout, items, "NONE", goCell =>
        {
            InventoryItemPreviewPanel.Instance.ShowWithItem(items[goCell.transform.GetSiblingIndex()]);
            return true;
        });
        InventoryItemPreviewPanel preview = InventoryItemPreviewPanel.Instance;
        preview.RefreshWithUpdatedItem(items.Find(preview.IsShowingItem));
    }

    /// <summary>
    /// One UIInventoryItem cell per item, named after the item, with its price for the mode ("BUY", "SELL" or "NONE")
    /// on the button that hands the cell to onCellAction.
    /// </summary>
    public static void FillUpGameObjectGridLayoutWithGdbCharacterInventoryItems(GameObject goGridLayout, List<GdbCharacterInventoryItem> items, string mode, Func<GameObject, bool> onCellAction)
    {
        UtilsUnity.DeleteAllChildren(goGridLayout);
        RessourcesManager resources = RessourcesManager.Main;
        Sprite actionSprite = mode == "BUY" ? resources.SPRITE_BUY : mode == "SELL" ? resources.SPRITE_SELL : resources.SPRITE_BAG;
        foreach (GdbCharacterInventoryItem item in items)
        {
            GameObject goCell = Instantiate(resources.UIInventoryItem);
            goCell.name = CommonSettings.GetInventoryItemSettingForTypeAndSpriteId(item.type, item.sprite_id).Name;
            goCell.transform.SetParent(goGridLayout.transform, false);
            goCell.transform.localScale = Vector3.one;
            UIInventoryItem cell = goCell.GetComponent<UIInventoryItem>();
            cell.Setup(item.type, item.quantity, item.sprite_id, item.metadata);
            cell.SetupButtonAction(actionSprite, onCellAction, CommonSettings.GetInventoryItemPrice(item.type, item.sprite_id, mode) + "");
        }
    }
}
