using UnityEngine;

/// <summary>
/// The player's achievements.
/// </summary>
public class PanelAchievements : PanelBase
{
    public static PanelAchievements Instance;

    protected override void Awake()
    {
        Instance = this;
        base.Awake();
    }
}
