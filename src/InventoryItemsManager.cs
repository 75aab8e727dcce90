using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The icons of the item table: the sprite of an item is the one at its sprite id.
/// </summary>
public class InventoryItemsManager : MonoBehaviour
{
    public static InventoryItemsManager Main;

    public List<Sprite> sprites; // one per sprite id of the item table, in its order

    private void Awake()
    {
        Main = this;
    }

    public static Sprite GetSpriteByTypeAndItemId(string type, int spriteId)
    {
        return Main && spriteId >= 0 && spriteId < Main.sprites.Count ? Main.sprites[spriteId] : null;
    }
}
