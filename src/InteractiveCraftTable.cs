/*
 * Each frame passes TryOpenCraftTable to Engine.DisplayActionButtonIfNearby; that callback opens
 * PanelCraftingTable with this object's craftingTableType and GameObject.
 */
using UnityEngine;

public class InteractiveCraftTable : MonoBehaviour
{
    public CraftingTableType craftingTableType;

    void Start()
    {

    }

    private bool TryOpenCraftTable()
    {
        PanelCraftingTable.Instance.ShowWith(craftingTableType, gameObject);
        // Reports success every time, since this method has no failing path.
        return true;
    }

    // Update is called once per frame
    void Update()
    {
        Engine.DisplayActionButtonIfNearby(gameObject, transform, 0.5f, true, TryOpenCraftTable);
    }
}
