/*
 * Holds the quest definitions, parsed once from the embedded JSON, and matches them to the current
 * account's progress by quest_global_key. A quest with no progress entry counts as new, at step 1.
 * A quest whose entry is not finished counts as pending, at its stored step. Steps are JSON tokens
 * looked up by step_id. A step with objective_step_id sends the player to the NPC of that other
 * step, and GetNPCToTalkTo and GetNPCDiscussionCurrentQuestList use this to decide which NPCs
 * bring up a quest.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

/// <summary>
/// The quests: their definitions (steps, NPCs, rewards) and the player's progress in them.
/// A quest starts at step 1; a step is spoken by its npc_name, and one with an objective_step_id sends the player
/// to the NPC of that step.
/// </summary>
public static class QuestsManager
{
    public class QuestState
    {
        public RaQuests quest;
        public int playerQuestStepId;
    }

    private const string QUESTS_JSON = @"[
    { 'quest_global_key': 'welcome_to_the_village', 'uuid': '2b0e6a52-5f0c-4d51-9a0e-7d1c2f3a4b01',
      'settings': { 'rewards': { 'level_xp_gain': '50', 'xp_percentage': '0', 'items': [] } },
      'steps': [
        { 'step_id': 1, 'npc_name': 'Nova', 'message': 'Hello %playername%! I am Nova. Would you help an old gardener?',
          'options': [ { 'message': 'Of course!', 'consequence': { 'next_step_id': 2 } } ] },
        { 'step_id': 2, 'npc_name': 'Nova', 'message': 'The seeds grow best near the water. Keep that in mind, and come back when you are ready.',
          'options': [ { 'message': 'I am ready.', 'consequence': { 'finish_quest': true } } ] } ] },
    { 'quest_global_key': 'a_letter_for_kiro', 'uuid': '2b0e6a52-5f0c-4d51-9a0e-7d1c2f3a4b02',
      'settings': { 'rewards': { 'level_xp_gain': '80', 'xp_percentage': '0', 'items': [] } },
      'steps': [
        { 'step_id': 1, 'npc_name': 'Nova', 'message': 'Could you bring this letter to Kiro, the merchant?',
          'options': [ { 'message': 'I will bring it.', 'consequence': { 'next_step_id': 2 } } ] },
        { 'step_id': 2, 'npc_name': 'Nova', 'message': '%npc_target_name% is waiting for the letter.', 'objective_step_id': 3 },
        { 'step_id': 3, 'npc_name': 'Kiro', 'message': 'A letter from Nova! Thank you, %playername%.',
          'options': [ { 'message': 'Here it is.', 'consequence': { 'finish_quest': true } } ] } ] }
]";

    /// <summary>
    /// This runs in the static initializer, so a parse failure shows up as a type initialization
    /// exception on the class's first use.
    /// </summary>
    private static readonly List<RaQuests> quests = JsonConvert.DeserializeObject<List<RaQuests>>(QUESTS_JSON);

    private static GdbCharacterQuest GetProgress(RaQuests quest)
    {
        // Returns null when there is no account, no progress list, or no entry for this quest.
        // Callers treat null as not started.
        return Engine.GetAccount()?.GetQuestsProgress()?.Find(progress => progress.quest_global_key == quest.quest_global_key);
    }

    public static List<DataItemQuestsProgress> GetOnlyNewAvailableOrPendingQuests()
    {
        List<DataItemQuestsProgress> list = new List<DataItemQuestsProgress>();
        foreach (RaQuests quest in quests)
        {
            GdbCharacterQuest progress = GetProgress(quest);
            if (progress == null || progress.status != GdbCharacterQuest.STATUS_FINISHED)
            {
                // For example, with no progress the entry is step 1 and isNew is true. With
                // unfinished progress at step 2, it is step 2 and isNew is false.
                list.Add(new DataItemQuestsProgress { quest = quest, questStepId = progress?.quest_step_id ?? 1, isNew = progress == null });
            }
        }
        return list;
    }

    public static JToken GetQuestStep(RaQuests quest, int stepId)
    {
        // Returns null when no step has this id.
        return quest.steps.FirstOrDefault(step => (int)step["step_id"] == stepId);
    }

    /// <summary>The NPC the player has to talk to at this step: the one of its objective, else its speaker.</summary>
    public static string GetNPCToTalkTo(RaQuests quest, int stepId)
    {
        JToken step = GetQuestStep(quest, stepId);
        // For example, step 2 of a_letter_for_kiro has objective_step_id 3, so it returns step 3's
        // npc_name, Kiro. Step 1 has no objective, so it returns its own speaker, Nova.
        return (string)(step["objective_step_id"] != null ? GetQuestStep(quest, (int)step["objective_step_id"]) : step)["npc_name"];
    }

    public static QuestState GetQuestState(string questKey, string npcName)
    {
        RaQuests quest = GetQuestByKey(questKey);
        // As elsewhere, the step falls back to 1 when the account has no progress for the quest.
        return new QuestState { quest = quest, playerQuestStepId = GetProgress(quest)?.quest_step_id ?? 1 };
    }

    public static RaQuests GetQuestByKey(string questKey)
    {
        return quests.Find(quest => quest.quest_global_key == questKey);
    }

    public static JToken GetQuestSettings(RaQuests quest)
    {
        return quest.settings;
    }

    /// <summary>The new or pending quests whose current step this NPC speaks, or whose objective it is.</summary>
    public static List<RaQuests> GetNPCDiscussionCurrentQuestList(string npcName)
    {
        // A quest matches when the NPC is either the speaker of the current step or its objective.
        // For example, at step 2 of a_letter_for_kiro, the quest appears in both Nova's list and
        // Kiro's.
        return GetOnlyNewAvailableOrPendingQuests()
            .Where(item => (string)GetQuestStep(item.quest, item.questStepId)["npc_name"] == npcName || GetNPCToTalkTo(item.quest, item.questStepId) == npcName)
            .Select(item => item.quest).ToList();
    }
}
