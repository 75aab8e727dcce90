using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One button of the wardrobe: "-1" takes the cloth off, a cloth id puts it on, a colour sets the skin colour.
/// </summary>
public class UIButtonClothItemInventory : MonoBehaviour
{
    public Button button;

    private EnumClothType clothType;
    private string idOrColour;

    public void Setup(EnumClothType type, string idOrColour)
    {
        clothType = type;
        this.idOrColour = idOrColour;
    }
}
