using UnityEngine;

/// <summary>
/// The help book.
/// </summary>
public class PanelHelpBook : PanelBase
{
    public static PanelHelpBook Instance;

    protected override void Awake()
    {
        Instance = this;
        base.Awake();
    }

    public void Refresh()
    {
    }
}
