/*
 * Keeps the clothing ids a character owns, one string list per slot. fillFromApiCall replaces each
 * list with values parsed from comma-separated strings in a JSON object. exportToSocket copies the
 * lists into a new SkWardrobe and adds frame ids for admins and for ranks 1 to 3 without touching
 * the stored lists.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Random = UnityEngine.Random;

public class SvWardrobe
{
    /// <summary>
    /// These strings also serve as the property names that fillFromApiCall reads from the JSON
    /// object.
    /// </summary>
    public const string DB_CLOTH_TYPE_CHARACTER_WARDROBE_HAT = "hat";
    public const string DB_CLOTH_TYPE_CHARACTER_WARDROBE_HAIRCUP = "haircup";
    public const string DB_CLOTH_TYPE_CHARACTER_WARDROBE_GLASSES = "glasses";
    public const string DB_CLOTH_TYPE_CHARACTER_WARDROBE_CAPE = "cape";
    public const string DB_CLOTH_TYPE_CHARACTER_WARDROBE_TSHIRT = "tshirt";
    public const string DB_CLOTH_TYPE_CHARACTER_WARDROBE_GLOVES = "gloves";
    public const string DB_CLOTH_TYPE_CHARACTER_WARDROBE_PANT = "pant";
    public const string DB_CLOTH_TYPE_CHARACTER_WARDROBE_SHOES = "shoes";

    /// <summary>
    /// The lists start empty, so ToString and exportToSocket work before any fill; fillFromApiCall
    /// swaps in new list instances instead of clearing these.
    /// </summary>
    public List<string> hats = new List<string>();
    public List<string> haircups = new List<string>();
    public List<string> glasses = new List<string>();
    public List<string> capes = new List<string>();
    public List<string> tshirts = new List<string>();
    public List<string> gloves = new List<string>();
    public List<string> pants = new List<string>();
    public List<string> shoes = new List<string>();

    // jobj => "wardrobe"
    public void fillFromApiCall(JObject jObjectWardrobe)
    {
        hats = getValuesPerClothType(jObjectWardrobe, DB_CLOTH_TYPE_CHARACTER_WARDROBE_HAT);
        haircups = getValuesPerClothType(jObjectWardrobe, DB_CLOTH_TYPE_CHARACTER_WARDROBE_HAIRCUP);
        glasses = getValuesPerClothType(jObjectWardrobe, DB_CLOTH_TYPE_CHARACTER_WARDROBE_GLASSES);
        capes = getValuesPerClothType(jObjectWardrobe, DB_CLOTH_TYPE_CHARACTER_WARDROBE_CAPE);
        tshirts = getValuesPerClothType(jObjectWardrobe, DB_CLOTH_TYPE_CHARACTER_WARDROBE_TSHIRT);
        gloves = getValuesPerClothType(jObjectWardrobe, DB_CLOTH_TYPE_CHARACTER_WARDROBE_GLOVES);
        pants = getValuesPerClothType(jObjectWardrobe, DB_CLOTH_TYPE_CHARACTER_WARDROBE_PANT);
        shoes = getValuesPerClothType(jObjectWardrobe, DB_CLOTH_TYPE_CHARACTER_WARDROBE_SHOES);
    }

    /// <summary>
    /// A missing key or an empty string gives a new empty list; otherwise the value is split on
    /// commas without trimming, so "1, 2,,3" yields "1", " 2", "" and "3".
    /// </summary>
    private List<string> getValuesPerClothType(JObject jObjectWardrobe, string clothTypeKey)
    {
        if (jObjectWardrobe[clothTypeKey] != null && (string)jObjectWardrobe[clothTypeKey] != "")
        {
            return ((string)jObjectWardrobe[clothTypeKey]).Split(',').ToList();
        }
        return new List<string>();
    }

    /// <summary>
    /// exportToSocket adds each of these minus 1, as a string: 6 becomes "5", 13 becomes "12" and
    /// 10 becomes "9".
    /// </summary>
    public const int KING_HAT_ANIMATE_FRAME_ID       = 6;
    public const int KING_TSHIRT_ANIMATE_FRAME_ID    = 13;
    public const int KING_PANTS_ANIMATE_FRAME_ID     = 10 ;

    /// <summary>
    /// Works on copies, so the added entries never reach the stored lists. ADMIN is checked first,
    /// so an admin ranked 2 gets the hat, tshirt and pants entries once each. A rank of 0 or less,
    /// or above 3, adds nothing. Add does not check for duplicates.
    /// </summary>
    public SkWardrobe exportToSocket(EnumUserRole role, int rank)
    {
        var localHats = new List<string>(hats);
        var localHaircups = new List<string>(haircups);
        var localGlasses = new List<string>(glasses);
        var localCapes = new List<string>(capes);
        var localTshirts = new List<string>(tshirts);
        var localGloves = new List<string>(gloves);
        var localPants = new List<string>(pants);
        var localShoes = new List<string>(shoes);

        if (role == EnumUserRole.ADMIN)
        {
            localHats.Add($"{KING_HAT_ANIMATE_FRAME_ID - 1}");
            localTshirts.Add($"{KING_TSHIRT_ANIMATE_FRAME_ID - 1}");
            localPants.Add($"{KING_PANTS_ANIMATE_FRAME_ID - 1}");
        }
        // Top 3 Player Of the Day
        else if (rank > 0 && rank <= 3)
        {
            // Players who are not admins and are ranked 1 to 3 receive only the hat entry.
            localHats.Add($"{KING_HAT_ANIMATE_FRAME_ID - 1}");
        }

        return new SkWardrobe()
        {
            hats = localHats,
            haircups = localHaircups,
            glasses = localGlasses,
            capes= localCapes,
            tshirts = localTshirts,
            gloves = localGloves,
            pants = localPants,
            shoes = localShoes
        };
    }
     
    public override string ToString()
    {
        // Groups are joined with no separator between them, so the output looks like "hats:
        // 1,2haircups: 3glasses: ...", and an empty list contributes only its label.
        return "hats: " + String.Join(",", hats.ToArray()) +
                "haircups: " + String.Join(",", haircups.ToArray()) +
                "glasses: " + String.Join(",", glasses.ToArray()) +
                "capes: " + String.Join(",", capes.ToArray()) +
                "tshirts: " + String.Join(",", tshirts.ToArray()) +
                "gloves: " + String.Join(",", gloves.ToArray()) +
                "pants: " + String.Join(",", pants.ToArray()) +
                "shoes: " + String.Join(",", shoes.ToArray());
    }
}
