using TMPro;
using UnityEngine;

/// <summary>
/// One row of the quests panel: the quest, new or in progress, and the NPC to talk to.
/// </summary>
public class UIItemPanelQuests : MonoBehaviour
{
    public TextMeshProUGUI textLabel;

    private DataItemQuestsProgress questProgress;

    public void Setup(DataItemQuestsProgress questProgress)
    {
        this.questProgress = questProgress;
        textLabel.text = string.Format("<b>{0}</b> ({1}): {2}", questProgress.quest.quest_global_key,
            Translate.Get(questProgress.isNew ? "New" : "In progress"),
            Translate.Get("talk to {0}", QuestsManager.GetNPCToTalkTo(questProgress.quest, questProgress.questStepId)));
    }
}
