/*
 * On start, fills the right and left arrow labels with the translations of textRight and textLeft,
 * using the first TextMeshProUGUI under each object.
 */
using UnityEngine;

public class PrefabDecorDirectionArrows : MonoBehaviour
{
    public GameObject goTextRight;
    public GameObject goTextLeft;

    public string textRight;
    public string textLeft;

    void Start()
    {
        goTextRight?.GetComponentInChildren<TMPro.TextMeshProUGUI>()?.SetText(Translate.Get(textRight));
        goTextLeft?.GetComponentInChildren<TMPro.TextMeshProUGUI>()?.SetText(Translate.Get(textLeft));
    }

    // Update is called once per frame
    void Update()
    {

    }
}
