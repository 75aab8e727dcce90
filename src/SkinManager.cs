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

    public void SetColorsFromString(string colorsString, bool isRealColors = true) {
        if (colorsString == null || colorsString.Equals("")) return;

        string[] temp = colorsString.Split(',');

        for (int i = 0; i < temp.Length; i++) {

            var list = GetComponentsInChildren<SkinElement>().ToList().FindAll(t => t.groupId == i);

            foreach (SkinElement s in list) {
                if (isRealColors) {
                    s.SetRealColorHex(temp[i]);
                }
                else {
                    s.SetTempColorHex(temp[i]);
                }
            }

        }
    }

    public int CountColorGroups() {
        int r = 0;
        foreach (SkinElement s in GetComponentsInChildren<SkinElement>()) {
            if(s.groupId > r) {
                r = s.groupId;
            }
        }
        return r + 1;// starts 0
    }

    public void RevertRealColors() {
        foreach (SkinElement s in GetComponentsInChildren<SkinElement>()) {
            s.RevertRealColor();
        }
    }

    public void GenerateRandomTemporaryColor() {
        List<string> str = new List<string>();
        int temp = CountColorGroups();
        for (int i = 0; i < temp; i++) {
            str.Add(UtilsUnity.ToHex(UtilsUnity.ToColor(UnityEngine.Random.Range(0, 999999))));
        }
        SetColorsFromString(string.Join(",", str.ToArray()), false);
    }

    public void ApplyCurrentColorsAsReal() {
        foreach (SkinElement s in GetComponentsInChildren<SkinElement>()) {
            s.SetRealColor(s.GetComponent<SpriteRenderer>().color);
        }
    }

    public string GetCurrentColorsString() {
        return string.Join(",", GetCurrentColorsAsStringList().ToArray());
    }

    private List<string> GetCurrentColorsAsStringList() {
        List<string> list = new List<string>();

        SkinElement[] elements = GetComponentsInChildren<SkinElement>();

        int temp = CountColorGroups();
        for (int i = 0; i < temp; i++) {
            list.Add(UtilsUnity.ToHex(elements.ToList().Find(t => t.groupId == i).GetCurrentSeeingColor()));
        }

        return list;
    }

    public List<Color> GetCurrentColors() {
        List<Color> list = new List<Color>();

        SkinElement[] elements = GetComponentsInChildren<SkinElement>();

        int temp = CountColorGroups();
        for (int i = 0; i < temp; i++) {
            list.Add(elements.ToList().Find(t => t.groupId == i).GetCurrentSeeingColor());
        }

        return list;
    }

    public void ChangeValuesZInAnimation() {
    }

    public void ApplyGlobalAlpha(float floatValue) {
        foreach (SpriteRenderer s in GetComponentsInChildren<SpriteRenderer>()) {
            s.color = new Color(s.color.r, s.color.g, s.color.b, floatValue);
        }
    }

    public void ApplyGlobalTempColor(Color color) {
        foreach (SpriteRenderer s in GetComponentsInChildren<SpriteRenderer>()) {
            // check if not have special tag for dont use
            if (!s.gameObject.tag.Equals("ColorFixed")) {
                s.color = color;
            }
        }
    }

    public void ApplyIndependantScaleClips(float floatValue) {
        foreach (SpriteRenderer s in GetComponentsInChildren<SpriteRenderer>().ToList()) {
            s.transform.localScale = new Vector3(floatValue, floatValue, s.transform.localScale.z);
        }
    }
}
