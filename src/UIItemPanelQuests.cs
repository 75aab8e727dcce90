using TMPro;
using UnityEngine;

/// <summary>
/// One row of the quests panel.
/// </summary>
public class UIItemPanelQuests : MonoBehaviour
{
    public TextMeshProUGUI textLabel;

    private DataItemQuestsProgress questProgress;

    public void Setup(DataItemQuestsProgress questProgress)
    {
        this.questProgress = questProgress;
    }
}
