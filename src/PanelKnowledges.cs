using UnityEngine;

/// <summary>
/// Has no behaviour of its own; everything comes from PanelBase.
/// </summary>
public class PanelKnowledges : PanelBase
{
    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
}
