using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One button of the wardrobe: "-1" takes the cloth off, a cloth id puts it on, a colour sets the skin colour.
/// Gloves and shoes go in pairs: the left one's category dresses both sides.
/// </summary>
public class UIButtonClothItemInventory : MonoBehaviour
{
    public Button button;
    public Image image;

    private EnumClothType clothType;
    private string idOrColour;

    private void Awake()
    {
        button.onClick.AddListener(Select);
    }

    public void Setup(EnumClothType type, string idOrColour)
    {
        clothType = type;
        this.idOrColour = idOrColour;
        name = type + "_" + idOrColour;
        if (type == EnumClothType.SKIN_COLOR)
        {
            image.sprite = ClothesManager.Main.circleColorSelector;
            image.color = UtilsUnity.HexToColor(idOrColour);
        }
        else if (idOrColour != "-1")
        {
            image.sprite = ClothesManager.Main.getClothSpriteById(type, int.Parse(idOrColour));
        }
    }

    private void Select()
    {
        Account account = Engine.GetAccount();
        if (clothType == EnumClothType.SKIN_COLOR)
        {
            account.SetNewClothe(clothType, idOrColour);
        }
        else
        {
            int clothId = int.Parse(idOrColour);
            if (clothType == EnumClothType.LEFT_GLOVE) account.SkinConfig.rightGloveId = clothId;
            if (clothType == EnumClothType.LEFT_SHOE) account.SkinConfig.rightShoeId = clothId;
            account.SetNewClothe(clothType, clothId);
        }
        Engine.Main.FocusGameView();
    }
}
