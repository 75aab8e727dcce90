using System.Collections.Generic;
using Newtonsoft.Json.Linq;

/// <summary>
/// The quests: their definitions (steps, NPCs, rewards) and the player's progress in them.
/// </summary>
public static class QuestsManager
{
    public class QuestState
    {
        public RaQuests quest;
        public int playerQuestStepId;
    }

    public static List<DataItemQuestsProgress> GetOnlyNewAvailableOrPendingQuests()
    {
        return new List<DataItemQuestsProgress>();
    }

    public static JToken GetQuestStep(RaQuests quest, int stepId)
    {
        return null;
    }

    public static QuestState GetQuestState(string questKey, string npcName)
    {
        return null;
    }

    public static RaQuests GetQuestByKey(string questKey)
    {
        return null;
    }

    public static JToken GetQuestSettings(RaQuests quest)
    {
        return null;
    }

    public static List<RaQuests> GetNPCDiscussionCurrentQuestList(string npcName)
    {
        return new List<RaQuests>();
    }
}
