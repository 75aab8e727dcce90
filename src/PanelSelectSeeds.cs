/*
 * Refresh rebuilds a row of cells from the account's stack inventory, one cell for each
 * SEED_ECALUPTOS stack.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class PanelSelectSeeds : PanelBase
{
    public GameObject goContent;
    /// <summary>
    /// Holds the components of the cells created by the latest Refresh and is cleared along with
    /// those cells.
    /// </summary>
    List<UIStackPlantSeed> stacks;
    float margin = 5f;

    void Start()
    {
        CanvasInterface.Instance.panelSelectSeeds = this;
        Hide();

        stacks = new List<UIStackPlantSeed>();
    }

    void Update()
    {

    }

    internal void Refresh()
    {
        // i counts only matching stacks, so cells stay side by side even when other stacks sit
        // between them.
        int i = 0;
        Log.show("Refresh()", EnumLogLevel.NORMAL);
        UtilsUnity.DeleteAllChildren(goContent); // the previous refresh's cells
        stacks.Clear();
        foreach (var stack in Engine.GetAccount().StacksInventory)
        {
            if (stack.ItemId == EnumItemId.SEED_ECALUPTOS)
            {
                Log.show("AddStack(stack, i);", EnumLogLevel.NORMAL);
                AddStack(stack, i);
                i++;
            }
        }
    }

    private void AddStack(SkInventoryStack stack, int indexX)
    {
        var go = Instantiate(RessourcesManager.Main.UIStackPlantSeed);
        go.transform.SetParent(goContent.transform);
        // Cells are placed left to right every 105 units. For example, index 2 gives x = 105 * 2 +
        // 5 = 215, and every cell sits at y = -5.
        go.transform.localPosition = new Vector2((100 + margin) * indexX + margin, 0 - margin); ;
        stacks.Add(go.GetComponent<UIStackPlantSeed>());
    }
}
