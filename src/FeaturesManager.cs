using UnityEngine;

/// <summary>
/// Which parts of the game are switched on.
/// </summary>
public class FeaturesManager : MonoBehaviour
{
    public static FeaturesManager Instance;

    public bool InventoryEnabled = true;
    public bool KnowledgesPanelEnabled = true;
    public bool SkillsBarEnabled = true;
    public bool ThrowBallEnabled = true;
    public bool SeedsEnabled = false; // the legacy seed panel on a plot click

    private void Awake()
    {
        Instance = this;
    }
}
