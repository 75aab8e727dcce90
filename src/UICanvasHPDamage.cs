using TMPro;
using UnityEngine;

/// <summary>
/// The damage number that pops up over a hit pet.
/// </summary>
public class UICanvasHPDamage : MonoBehaviour
{
    public TextMeshProUGUI textDamage;

    public void Setup(Vector3 worldPosition, float damage, int critTier, float popupScale)
    {
        transform.position = worldPosition;
        transform.localScale = Vector3.one * popupScale;
        textDamage.text = Mathf.RoundToInt(damage).ToString() + (critTier > 0 ? "!" : "");
    }
}
