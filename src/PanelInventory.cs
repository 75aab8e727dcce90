using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The player's inventory: a grid of the account's items.
/// </summary>
public class PanelInventory : PanelBase
{
    public static PanelInventory Instance;
    public GameObject goGridLayout;

    protected override void Awake()
    {
        Instance = this;
        base.Awake();
    }

    public void Refresh()
    {
    }

    public static void FillUpGameObjectGridLayoutWithGdbCharacterInventoryItems(GameObject goGridLayout, List<GdbCharacterInventoryItem> items, string mode, Func<GameObject, bool> onCellAction)
    {
    }
}
