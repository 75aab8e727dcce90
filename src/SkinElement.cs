/*
 * Keeps a sprite's committed real color apart from a temporary preview color, so callers can tint
 * a skin part and later restore it; groupId places the part in a color group and positionZ feeds
 * SkinManager's sorting order.
 */
using UnityEngine;

public class SkinElement : MonoBehaviour {
    private Color realColor;
    private Color tempColor;
    private SpriteRenderer spriteRenderer;
    public int groupId;

    public float positionZ;

    private void Awake() {
        spriteRenderer = GetComponent<SpriteRenderer>();
        // The renderer's authored color becomes the real color, so RevertRealColor restores it
        // until SetRealColor replaces it.
        realColor = spriteRenderer.color;
        updateZ();
    }

    void Start () {
        spriteRenderer = GetComponent<SpriteRenderer>();
        realColor = spriteRenderer.color;
        updateZ();
    }
	
	void Update () {
        updateZ();
	}

    private void LateUpdate() {
        updateZ();
    }

    private void FixedUpdate() {
        updateZ();
    }

    private void updateZ() {
    }

    public void SetRealColorHex(string c) {
        SetRealColor(UtilsUnity.HexToColor(c));
    }

    private void ApplyRealColor() {
        GetComponent<SpriteRenderer>().color = realColor;
    }

    public void SetTempColorHex(string c) {
        // Only the renderer changes and realColor stays untouched, which is what lets
        // RevertRealColor undo this tint.
        tempColor = UtilsUnity.HexToColor(c);
        GetComponent<SpriteRenderer>().color = tempColor;
    }

    public void RevertRealColor() {
        ApplyRealColor();
    }

    public void SetRealColor(Color c) {
        realColor = c;
        ApplyRealColor();
    }

    internal Color GetRealColor() {
        return realColor;
    }

    internal Color GetCurrentSeeingColor() {
        return GetComponent<SpriteRenderer>().color;
    }
}
