/*
 * Treats every child SkinElement and SpriteRenderer of a skin as one unit: it sets their sorting
 * order, alpha, tint and scale together. It also reads and writes per-group colors as a
 * comma-separated hex string whose i-th entry belongs to groupId i. Colors can be applied as real
 * or only temporary, then reverted or committed, so a random preview can be discarded or kept.
 */
using 
System.Collections;
using 
System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json.Linq;
using System.Linq;

public class SkinManager : MonoBehaviour {
    private int layerOrder = 999;

    void Start () {
		
	}

    /// <summary>
    /// Each child renderer gets layerBase minus its element's rounded positionZ, so a larger
    /// positionZ draws further back; for example, base 100 and positionZ 2.4 give order 98, and a
    /// renderer without a SkinElement gets layerBase itself.
    /// </summary>
    public void SetGlobalLayer(int layerBase) {
        layerOrder = layerBase;

        var renderers = GetComponentsInChildren<SpriteRenderer>().ToList();
        foreach (var spriteRenderer in renderers) {
            var skinElement = spriteRenderer.GetComponent<SkinElement>();

            int positionZ = 0; 
            if (skinElement != null) {
                positionZ = -Mathf.RoundToInt(skinElement.positionZ);
            }

            spriteRenderer.sortingOrder = layerBase + positionZ ;

        }
    }

    public void SimulateRun() {
        GetComponent<Animator>().SetFloat("Speed", 2f);
    }

    /// <summary>
    /// Entry i colors every SkinElement whose groupId is i; extra entries match no element, and
    /// groups past the last entry keep their color. isRealColors chooses between committing the
    /// color and only previewing it.
    /// </summary>
    public void SetColorsFromString(string colorsString, bool isRealColors = true) {
        if (colorsString == null || colorsString.Equals("")) return;

        string[] colors = colorsString.Split(',');

        for (int i = 0; i < colors.Length; i++) {

            var list = GetComponentsInChildren<SkinElement>().ToList().FindAll(t => t.groupId == i);

            foreach (SkinElement s in list) {
                if (isRealColors) {
                    s.SetRealColorHex(colors[i]);
                }
                else {
                    s.SetTempColorHex(colors[i]);
                }
            }

        }
    }

    /// <summary>
    /// The count is the highest groupId plus one, so ids 0, 1 and 3 count as four groups, and no
    /// elements gives 1.
    /// </summary>
    public int CountColorGroups() {
        int maxGroupId = 0;
        foreach (SkinElement s in GetComponentsInChildren<SkinElement>()) {
            if(s.groupId > maxGroupId) {
                maxGroupId = s.groupId;
            }
        }
        return maxGroupId + 1;// starts 0
    }

    public void RevertRealColors() {
        foreach (SkinElement s in GetComponentsInChildren<SkinElement>()) {
            s.RevertRealColor();
        }
    }

    /// <summary>
    /// One random color per group is applied only as a temporary color, so RevertRealColors can
    /// discard it or ApplyCurrentColorsAsReal can keep it.
    /// </summary>
    public void GenerateRandomTemporaryColor() {
        List<string> colors = new List<string>();
        int colorGroupsCount = CountColorGroups();
        for (int i = 0; i < colorGroupsCount; i++) {
            colors.Add(UtilsUnity.ToHex(UtilsUnity.ToColor(UnityEngine.Random.Range(0, 999999))));
        }
        SetColorsFromString(string.Join(",", colors.ToArray()), false);
    }

    /// <summary>
    /// Commits whatever each renderer currently shows, temporary colors included, as that element's
    /// real color.
    /// </summary>
    public void ApplyCurrentColorsAsReal() {
        foreach (SkinElement s in GetComponentsInChildren<SkinElement>()) {
            s.SetRealColor(s.GetComponent<SpriteRenderer>().color);
        }
    }

    public string GetCurrentColorsString() {
        return string.Join(",", GetCurrentColorsAsStringList().ToArray());
    }

    /// <summary>
    /// Each group's color comes from the first element found with that groupId, in groupId order,
    /// matching the format SetColorsFromString reads.
    /// </summary>
    private List<string> GetCurrentColorsAsStringList() {
        List<string> list = new List<string>();

        SkinElement[] elements = GetComponentsInChildren<SkinElement>();

        int colorGroupsCount = CountColorGroups();
        for (int i = 0; i < colorGroupsCount; i++) {
            list.Add(UtilsUnity.ToHex(elements.ToList().Find(t => t.groupId == i).GetCurrentSeeingColor()));
        }

        return list;
    }

    public List<Color> GetCurrentColors() {
        List<Color> list = new List<Color>();

        SkinElement[] elements = GetComponentsInChildren<SkinElement>();

        int colorGroupsCount = CountColorGroups();
        for (int i = 0; i < colorGroupsCount; i++) {
            list.Add(elements.ToList().Find(t => t.groupId == i).GetCurrentSeeingColor());
        }

        return list;
    }

    public void ChangeValuesZInAnimation() {
    }

    /// <summary>
    /// Sets alpha on every child renderer, including ones without a SkinElement, while keeping each
    /// one's RGB.
    /// </summary>
    public void ApplyGlobalAlpha(float floatValue) {
        foreach (SpriteRenderer s in GetComponentsInChildren<SpriteRenderer>()) {
            s.color = new Color(s.color.r, s.color.g, s.color.b, floatValue);
        }
    }

    /// <summary>
    /// Renderers on objects tagged ColorFixed keep their color; the tint bypasses SkinElement, so
    /// realColor is untouched and RevertRealColors can restore elements that have one.
    /// </summary>
    public void ApplyGlobalTempColor(Color color) {
        foreach (SpriteRenderer s in GetComponentsInChildren<SpriteRenderer>()) {
            // check if not have special tag for dont use
            if (!s.gameObject.tag.Equals("ColorFixed")) {
                s.color = color;
            }
        }
    }

    /// <summary>
    /// Sets the x and y local scale of each renderer's transform to the same value while keeping z.
    /// </summary>
    public void ApplyIndependantScaleClips(float floatValue) {
        foreach (SpriteRenderer s in GetComponentsInChildren<SpriteRenderer>().ToList()) {
            s.transform.localScale = new Vector3(floatValue, floatValue, s.transform.localScale.z);
        }
    }
}
