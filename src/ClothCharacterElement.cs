/*
 * Sets the sprite for one cloth slot. An id below 1 clears the SpriteRenderer. Any other id is
 * looked up through ClothesManager, with right shoes and gloves mapped to their left counterparts.
 */
using UnityEngine;

public class ClothCharacterElement : MonoBehaviour
{
    public EnumClothType clothType;

    private void Start()
    {

    }

    private void Update()
    {

    }

    public void setClothId(int clothId)
    {
        if(clothId < 1)
        {
            gameObject.GetComponent <SpriteRenderer>().sprite = null;
            return;
        }

        EnumClothType clothTypeBySide = clothType;

        // Right-side items reuse the left-side sprites; e.g. RIGHT_SHOE with id 3 is fetched as
        // (LEFT_SHOE, 3).
        if(clothTypeBySide == EnumClothType.RIGHT_SHOE)
        {
            clothTypeBySide = EnumClothType.LEFT_SHOE;
        }
        if(clothTypeBySide == EnumClothType.RIGHT_GLOVE)
        {
            clothTypeBySide = EnumClothType.LEFT_GLOVE;
        }

        Sprite sprite = ClothesManager.Main.getClothSpriteById(clothTypeBySide, clothId);

        gameObject.GetComponent<SpriteRenderer>().sprite = sprite;
    }
}
