/*
 * Shows the player's clothes in one of two layouts, chosen in Start by whether goGridLayout is
 * assigned. With a grid, category buttons set currentClothType and call Refresh. Refresh clears
 * the grid and adds one inventory button per cloth ID, taken from the account's wardrobe list, or
 * from every existing ID of that type once UnlockAll has set isUnlockedAll. Without a grid, fixed
 * left, right and hide buttons change the haircut, T-shirt and pants directly on the account, then
 * return focus to the game view. Hiding the panel resets the game area zoom.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class PanelWardrobe : PanelBase
{
    public GameObject goTshirtButtonLeft;
    public GameObject goTshirtButtonRight;
    public GameObject goTshirtButtonHide;
    public GameObject goTshirtLabel;
    public GameObject goPantButtonLeft;
    public GameObject goPantButtonRight;
    public GameObject goPantButtonHide;
    public GameObject goPantLabel;
    public GameObject goHaircupButtonLeft;
    public GameObject goHaircupButtonRight;
    public GameObject goHaircupButtonHide;
    public GameObject goHaircupLabel;
    public GameObject goGridLayout;
    public GameObject goButtonSkinColorCategory;
    public GameObject goButtonTattoosCategory;
    public GameObject goButtonHatsCategory;
    public GameObject goButtonHairsCategory;
    public GameObject goButtonGlassesCategory;
    public GameObject goButtonCapesCategory;
    public GameObject goButtonTShirtCategory;
    public GameObject goButtonGlovesCategory;
    public GameObject goButtonPantsCategory;
    public GameObject goButtonShoesCategory;
    
    /// <summary>
    /// Category that a Refresh shows before any category button has been clicked.
    /// </summary>
    private EnumClothType currentClothType = EnumClothType.HAIRCUP;
    /// <summary>
    /// Set only by UnlockAll and never cleared here. While true, Refresh ignores ownership for
    /// every category that reads a wardrobe list.
    /// </summary>
    private bool isUnlockedAll = false;

    /// <summary>
    /// Returns IDs "1" up to count minus one for the matching ClothesManager entry. Index 0 is
    /// skipped because it is the None entry. For example, 5 entries give "1" through "4", and 0 or
    /// 1 entries give an empty list.
    /// </summary>
    private List<string> GetExistingClothesList(EnumClothType clothType)
    {
        var counter = ClothesManager.Main.clothesTypes.Find(delegate (ClothTypeSetting clothes) { return clothes.ClothType == clothType; }).clothes.Count;

        List<string> res = new List<string>();
        // ID 0 == None, iteratore starts at = 1
        for (int i = 1; i < counter; i++)
        {
            res.Add(i.ToString());
        }
        return res;
    }

    public override void OnHide()
    {
        base.OnHide();

        // The check lets the panel hide without error when no Engine instance exists.
        if (Engine.Main)
            Engine.Main.ResetRealGameAreaZoomPixelsPerUnit();
    }

    /// <summary>
    /// Does nothing in the compact layout, where goGridLayout is unassigned.
    /// </summary>
    public void Refresh()
    {
        if (goGridLayout)
        {
            // Old buttons are removed first, so each call replaces the grid instead of appending
            // to it.
            UtilsUnity.DeleteAllChildren(goGridLayout);
            List<string> list = null;
            switch (currentClothType)
            {
                case EnumClothType.HAT:
                    list = Engine.GetAccount().Wardrobe.hats;
                    if (isUnlockedAll) list = GetExistingClothesList(EnumClothType.HAT);
                    break;
                case EnumClothType.HAIRCUP:
                    list = Engine.GetAccount().Wardrobe.haircups;
                    if (isUnlockedAll) list = GetExistingClothesList(EnumClothType.HAIRCUP);
                    break;
                case EnumClothType.GLASSES:
                    list = Engine.GetAccount().Wardrobe.glasses;
                    if (isUnlockedAll) list = GetExistingClothesList(EnumClothType.GLASSES);
                    break;
                case EnumClothType.CAPE:
                    list = Engine.GetAccount().Wardrobe.capes;
                    if (isUnlockedAll) list = GetExistingClothesList(EnumClothType.CAPE);
                    break;
                case EnumClothType.TSHIRT:
                    list = Engine.GetAccount().Wardrobe.tshirts;
                    if (isUnlockedAll) list = GetExistingClothesList(EnumClothType.TSHIRT);
                    break;
                // Both glove sides read the same owned gloves list. The category button only ever
                // selects LEFT_GLOVE.
                case EnumClothType.LEFT_GLOVE:
                    list = Engine.GetAccount().Wardrobe.gloves;
                    if (isUnlockedAll) list = GetExistingClothesList(EnumClothType.LEFT_GLOVE);
                    break;
                case EnumClothType.RIGHT_GLOVE:
                    list = Engine.GetAccount().Wardrobe.gloves;
                    if (isUnlockedAll) list = GetExistingClothesList(EnumClothType.RIGHT_GLOVE);
                    break;
                case EnumClothType.PANTS:
                    list = Engine.GetAccount().Wardrobe.pants;
                    if (isUnlockedAll) list = GetExistingClothesList(EnumClothType.PANTS);
                    break;
                // As with gloves, both shoe sides share the owned shoes list, and the button
                // selects LEFT_SHOE.
                case EnumClothType.LEFT_SHOE:
                    list = Engine.GetAccount().Wardrobe.shoes;
                    if (isUnlockedAll) list = GetExistingClothesList(EnumClothType.LEFT_SHOE);
                    break;
                case EnumClothType.RIGHT_SHOE:
                    list = Engine.GetAccount().Wardrobe.shoes;
                    if (isUnlockedAll) list = GetExistingClothesList(EnumClothType.RIGHT_SHOE);
                    break;
                // Tattoos always list every existing ID, whether or not they are owned and
                // whatever isUnlockedAll is.
                case EnumClothType.TATTOO_FACE:
                    list = GetExistingClothesList(EnumClothType.TATTOO_FACE);
                    break;
                case EnumClothType.SKIN_COLOR:
                    // Skin colors come from a fixed enabled list. ToList copies it, so the grid
                    // never holds the settings array itself.
                    list = CommonSettings.SKIN_COLORS_ENABLED_LIST.ToList<string>();
                    break;
            }

            // The list stays null for a type with no case here, and no buttons are then built.
            if (list != null)
            {
                // Starting at -1 adds one leading button with ID "-1", the none choice. For
                // example, owned hats ["3","7"] give buttons "-1", "3" and "7". Skin colors start
                // at 0, so they have no such button.
                int startIndex = -1;
                if (currentClothType == EnumClothType.SKIN_COLOR)
                {
                    // Dont add NONE for skin colors
                    startIndex = 0;
                }
                
                for (int i = startIndex; i < list.Count; i++)
                {
                    GameObject go = Instantiate(RessourcesManager.Main.UIButtonClothItemInventory);
                    go.GetComponent<UIButtonClothItemInventory>().Setup(currentClothType, i == -1 ? "-1" : list[i]);
                    
                    // Admins get a tooltip with the cloth ID and its chest level. The none button
                    // and skin colors get no tooltip. int.Parse throws if an ID is not an integer.
                    if (currentClothType != EnumClothType.SKIN_COLOR && i > -1 && Engine.GetAccount().hasRole(EnumUserRole.ADMIN))
                    {
                        var clothId = list[i];
                        go.GetComponent<TooltipSourceHandler>().text = string.Format("Cloth ID: {0}\nRequired Level for Chest: {1}", clothId, CommonSettings.getLevelForChestCloth(currentClothType, int.Parse(clothId)));
                    }

                    // SetParent keeps world scale by default, which can change the local scale, so
                    // it is reset to 1 after the button joins the grid's layout.
                    go.transform.SetParent(goGridLayout.transform);
                    go.transform.localScale = new Vector3(1, 1, 1);
                }
            }
        }
    }

    private void Update()
    {
    }

    // Use this for initialization
    void Start()
    {
        // The presence of goGridLayout selects the layout. In the grid layout every category
        // button is optional and null-checked. Each button assigns its type and then refreshes, so
        // the type must be set before Refresh runs.
        if (goGridLayout)
        {
            if (goButtonTattoosCategory)
            {
                goButtonTattoosCategory.GetComponent<Button>().onClick.AddListener(() => { currentClothType = EnumClothType.TATTOO_FACE; Refresh(); });
            }

            if (goButtonHatsCategory)
            {
                goButtonHatsCategory.GetComponent<Button>().onClick.AddListener(() => { currentClothType = EnumClothType.HAT; Refresh(); });
            }
            
            if (goButtonHairsCategory)
            {
                goButtonHairsCategory.GetComponent<Button>().onClick.AddListener(() => { currentClothType = EnumClothType.HAIRCUP; Refresh(); });
            }

            if (goButtonGlassesCategory)
            {
                goButtonGlassesCategory.GetComponent<Button>().onClick.AddListener(() => { currentClothType = EnumClothType.GLASSES; Refresh(); });
            }

            if (goButtonCapesCategory)
            {
                goButtonCapesCategory.GetComponent<Button>().onClick.AddListener(() => { currentClothType = EnumClothType.CAPE; Refresh(); });
            }

            if (goButtonTShirtCategory)
            {
                goButtonTShirtCategory.GetComponent<Button>().onClick.AddListener(() => { currentClothType = EnumClothType.TSHIRT; Refresh(); });
            }

            if (goButtonGlovesCategory)
            {
                goButtonGlovesCategory.GetComponent<Button>().onClick.AddListener(() => { currentClothType = EnumClothType.LEFT_GLOVE; Refresh(); });
            }

            if (goButtonPantsCategory)
            {
                goButtonPantsCategory.GetComponent<Button>().onClick.AddListener(() => { currentClothType = EnumClothType.PANTS; Refresh(); });
            }

            if (goButtonShoesCategory)
            {
                goButtonShoesCategory.GetComponent<Button>().onClick.AddListener(() => { currentClothType = EnumClothType.LEFT_SHOE; Refresh(); });
            }

            if (goButtonSkinColorCategory)
            {
                goButtonSkinColorCategory.GetComponent<Button>().onClick.AddListener(() => { currentClothType = EnumClothType.SKIN_COLOR; Refresh(); });
            }
            
            
        }
        else
        {
            // The compact layout has no null checks. Every label and button field used below must
            // be assigned, or Start throws.
            goTshirtLabel.GetComponent<Text>().text = Translate.Get("Tshirt");
            goPantLabel.GetComponent<Text>().text = Translate.Get("Pants");
            goHaircupLabel.GetComponent<Text>().text = Translate.Get("Haircup");


            // -1 and +1 step back or forward through that cloth type on the account. Focus then
            // returns to the game view.
            goHaircupButtonLeft.GetComponent<Button>().onClick.AddListener(() => { Engine.GetAccount().SetNextOrPreviousCloth(EnumClothType.HAIRCUP, -1); Engine.Main.FocusGameView(); });
            goHaircupButtonRight.GetComponent<Button>().onClick.AddListener(() => { Engine.GetAccount().SetNextOrPreviousCloth(EnumClothType.HAIRCUP, +1); Engine.Main.FocusGameView(); });
            goTshirtButtonLeft.GetComponent<Button>().onClick.AddListener(() => { Engine.GetAccount().SetNextOrPreviousCloth(EnumClothType.TSHIRT, -1); Engine.Main.FocusGameView(); });
            goTshirtButtonRight.GetComponent<Button>().onClick.AddListener(() => { Engine.GetAccount().SetNextOrPreviousCloth(EnumClothType.TSHIRT, +1); Engine.Main.FocusGameView(); });
            goPantButtonLeft.GetComponent<Button>().onClick.AddListener(() => { Engine.GetAccount().SetNextOrPreviousCloth(EnumClothType.PANTS, -1); Engine.Main.FocusGameView(); });
            goPantButtonRight.GetComponent<Button>().onClick.AddListener(() => { Engine.GetAccount().SetNextOrPreviousCloth(EnumClothType.PANTS, +1); Engine.Main.FocusGameView(); });

            // Hide buttons pass -1 to SetNewClothe, the same ID that the grid uses for its none
            // button.
            goTshirtButtonHide.GetComponent<Button>().onClick.AddListener(() => { Engine.GetAccount().SetNewClothe(EnumClothType.TSHIRT, -1); Engine.Main.FocusGameView(); });
            goPantButtonHide.GetComponent<Button>().onClick.AddListener(() => { Engine.GetAccount().SetNewClothe(EnumClothType.PANTS, -1); Engine.Main.FocusGameView(); });
            goHaircupButtonHide.GetComponent<Button>().onClick.AddListener(() => { Engine.GetAccount().SetNewClothe(EnumClothType.HAIRCUP, -1); Engine.Main.FocusGameView(); });
        }
    }

    internal void UnlockAll()
    {
        // The flag is set before Refresh so the grid that is already shown switches at once to all
        // existing IDs.
        isUnlockedAll = true;
        Refresh();
    }
}
