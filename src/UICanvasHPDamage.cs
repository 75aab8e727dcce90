using System.Collections;
using TMPro;
using UnityEngine;

/// <summary>
/// The damage number that pops up over a hit pet, for a second.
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

    private IEnumerator Start()
    {
        yield return new WaitForSeconds(1f);
        Destroy(transform.root.gameObject);
    }
}
