using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The icons of the item table: the sprite of an item is the one at its sprite id.
/// </summary>
public static class InventoryItemsManager
{
    private static Dictionary<string, Sprite> sprites = new Dictionary<string, Sprite>();

    public static Sprite GetSpriteByTypeAndItemId(string type, int spriteId)
    {
        string key = type + "_" + spriteId;
        if (!sprites.TryGetValue(key, out Sprite sprite))
        {
            sprite = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), new Vector2(0.5f, 0.5f));
            sprite.name = key;
            sprites[key] = sprite;
        }
        return sprite;
    }
}
