/*
 * A panel that shows itself in both Awake and Start, and overrides TrackPanelAnalytics to false.
 */
using UnityEngine;
using TMPro;

public class PanelDiscussion : PanelBase
{

    protected override void Awake()
    {
        base.Awake();
        Show();
    }

    protected override bool TrackPanelAnalytics => false;

    void Start()
    {
        Show();
    }

    void Update()
    {
        
    }
}
