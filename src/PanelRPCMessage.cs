/*
 * Shows NPC dialogue and quest conversations as TextMeshPro rich text, and turns clicks on the
 * embedded link tags back into quest actions. ShowCurrentQuestsListNPC lists an NPC's quests as
 * links. ShowQuestDiscussion renders one quest step with its answer options as links. OnClickLink
 * reads the clicked link id's prefix to open, advance or finish a quest. The show methods write
 * currentQuest and currentNpcName and OnClickLink reads them, so step and finish links only work
 * after a quest discussion has been shown.
 */
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

// Panel in the middle of the screen, under the chat panel (on the left), ingame roleplaying message feature.
public class PanelRPCMessage : PanelBase
{
    /// <summary>
    /// Each link id is one of these prefixes followed by an argument, either a quest global key or
    /// a step id. OnClickLink strips the prefix with Replace to get that argument back.
    /// </summary>
    public static string LINK_ID_OPEN_QUEST = "OpenQuest__";
    public static string LINK_ID_OPEN_NEXT_STEP_QUEST = "consequence_next_step_id__";
    public static string LINK_ID_FINISH_QUEST = "FinishQuest__";

    /// <summary>
    /// Set in Awake, so it holds the most recently awakened panel.
    /// </summary>
    public static PanelRPCMessage Instance;
    public GameObject goTextRPC;
    /// <summary>
    /// These hold the quest and NPC of the conversation on screen. OnClickLink reads them to build
    /// server messages and to render the next step.
    /// </summary>
    public RaQuests currentQuest;
    public string currentNpcName;

    void Start()
    {
        var TextRPC = goTextRPC.GetComponent<TextMeshProUGUI>();
        TextRPC.text = "";
    }

    void Update()
    {

    }

    protected override void Awake()
    {
        Instance = this;
        Hide();
        base.Awake();
    }

    /// <summary>
    /// Shows plain text with no option links, and a null text leaves the panel empty. currentQuest
    /// is not changed, so links from an earlier quest discussion still act on that quest.
    /// </summary>
    public void ShowDiscussion(string text)
    {
        Show();

        var TextRPC = goTextRPC.GetComponent<TextMeshProUGUI>();
        TextRPC.text = text ?? "";
    }

    /// <summary>
    /// Show the quest discussion in the RPC message panel
    /// </summary>
    /// <param name="quest"></param>
    /// <param name="npcName"></param>
    /// <param name="stepId"></param>
    public void ShowQuestDiscussion(RaQuests quest, string npcName, int stepId = 1)
    {
        // Renders the step text followed by one link line per usable option, replacing whatever
        // the panel showed before.
        Show();

        // These are stored before rendering so that links clicked in this discussion act on this
        // quest and NPC.
        currentQuest = quest;
        currentNpcName = npcName;

        // Get quest step
        var step = QuestsManager.GetQuestStep(currentQuest, stepId);
        // Find the right step at the beginning (speaker vs target NPC)
        if (step["npc_name"].ToString() != npcName && step["objective_step_id"] != null)
        {
            // Another NPC is speaking
            var objectiveStepId = int.Parse(step["objective_step_id"].ToString());
            // If the requested step belongs to another NPC, the step named by its
            // objective_step_id is shown instead. For example, step 3 spoken by NPC A, opened
            // while talking to NPC B, with objective_step_id 5, renders step 5. int.Parse throws
            // if that value is not an integer.
            step = QuestsManager.GetQuestStep(currentQuest, objectiveStepId);
        }
        // The target name is taken from the step actually shown, after any redirect.
        string npc_target_name = QuestsManager.GetNPCToTalkTo(currentQuest, (int)step["step_id"]);


        var TextRPC = goTextRPC.GetComponent<TextMeshProUGUI>();
        TextRPC.text = formatMessage((string)step["message"], currentNpcName, npc_target_name) + "\n\n";

        // Options are checked in order. An option with next_step_id becomes a step link even if it
        // also has finish_quest. One with only finish_quest becomes a finish link carrying the
        // quest key, and one with neither is left out.
        if (step["options"] != null)
        {
            foreach (var option in step["options"])
            {
                Debug.Log("DebugStep10 ");
                Debug.Log(Log.print_r(option));
                if (option["consequence"]["next_step_id"] != null)
                {
                    // Add the option to the message
                    TextRPC = goTextRPC.GetComponent<TextMeshProUGUI>();
                    TextRPC.text += "\n" + "<b>" + " >> " + "<color=#65FE98>" + "<link=\"" + LINK_ID_OPEN_NEXT_STEP_QUEST + option["consequence"]["next_step_id"] +"\">" + option["message"] + "</link>" + "</color></b>";
                }
                else if (option["consequence"]["finish_quest"] != null)
                {
                    // Add the option to the message
                    TextRPC = goTextRPC.GetComponent<TextMeshProUGUI>();
                    TextRPC.text += "\n" + "<b>" + " >> " + "<color=#65FE98>" + "<link=\"" + LINK_ID_FINISH_QUEST + quest.quest_global_key + "\">" + option["message"] + "</link>" + "</color></b>";
                }
            }
        }
    }

    /// <summary>
    /// Replaces %playername% with the account's player name and %npc_target_name% with the given
    /// target, both in bold. A null message throws.
    /// </summary>
    public string formatMessage(string message, string npcName, string npc_target_name)
    {
        return message.Replace("%playername%", "<b>" + Engine.GetAccount().playername + "</b>")
            .Replace("%npc_target_name%", "<b>" + npc_target_name + "</b>");
    }

    /// <summary>
    /// The link prefix selects the action, and each of the three checks tests its own prefix
    /// independently.
    /// </summary>
    public void OnClickLink(int linkIndex, string linkId)
    {
        Debug.Log("DebugStep11 OnClickLink");
        Debug.Log(linkIndex);
        Debug.Log(linkId);
        // Check the link id
        if (linkId.StartsWith(LINK_ID_OPEN_QUEST))
        {
            // Open the quest
            var args = linkId.Replace(LINK_ID_OPEN_QUEST, "");
            // The clicked key and the current NPC give the quest and the player's current step, so
            // reopening a quest resumes at that step.
            var questState = QuestsManager.GetQuestState(args, currentNpcName);

            ShowQuestDiscussion(questState.quest, currentNpcName, questState.playerQuestStepId);
        }

        if (linkId.StartsWith(LINK_ID_OPEN_NEXT_STEP_QUEST))
        {
            // int.Parse throws if the text after the prefix is not an integer. The server is sent
            // the progress first, then the next step is drawn locally without waiting for a reply.
            var nextQuestStepId = int.Parse(linkId.Replace(LINK_ID_OPEN_NEXT_STEP_QUEST, ""));
            Engine.Main.SendClass(new CTSModuleQuests_UpdatePlayerQuestProgress()
            {
                questGlobalKey = currentQuest.quest_global_key,
                questStepId = nextQuestStepId,
                questUuid = currentQuest.uuid,
            });
            GameAnalytics.Record("quest_progress", "quest", currentQuest.quest_global_key, "step", nextQuestStepId);

            ShowQuestDiscussion(currentQuest, currentNpcName, nextQuestStepId);
        }

        if (linkId.StartsWith(LINK_ID_FINISH_QUEST))
        {
            var questKey = linkId.Replace(LINK_ID_FINISH_QUEST, "");
            var quest = QuestsManager.GetQuestByKey(questKey);
            if (quest != null)
            {
                var questSettings = QuestsManager.GetQuestSettings(quest);
                if (questSettings != null)
                {

                    var rewards = questSettings["rewards"];
                    var levelXPGain = int.Parse(rewards["level_xp_gain"].ToString());
                    var xpPercentage = int.Parse(rewards["xp_percentage"].ToString());
                    foreach (var item in rewards["items"])
                    {
                        var itemKeyId = item["item_key_id"].ToString();
                        var quantity = int.Parse(item["quantity"].ToString());
                    }
                }
            }

            // The finish message is built from currentQuest rather than from the quest looked up
            // by key, so it depends on the discussion still holding that quest.
            Engine.Main.SendClass(new CTSModuleQuests_UpdatePlayerQuestFinished()
            {
                questGlobalKey = currentQuest.quest_global_key,
                questUuid = currentQuest.uuid,
                questStepId = 9999,
            });
        }
    }

    /// <summary>
    /// Lists the NPC's current quests as links made of OpenQuest__ and the quest global key. A null
    /// or empty list shows only the header. This sets currentNpcName but not currentQuest.
    /// </summary>
    internal void ShowCurrentQuestsListNPC(string npcName)
    {
        Show();

        currentNpcName = npcName;

        // Show the current quests list
        var quests = QuestsManager.GetNPCDiscussionCurrentQuestList(npcName);

        var TextRPC = goTextRPC.GetComponent<TextMeshProUGUI>();
        TextRPC.text = "Quests List: \n\n";

        if (quests != null && quests.Count > 0)
        {
            foreach (var quest in quests)
            {
                TextRPC = goTextRPC.GetComponent<TextMeshProUGUI>();
                TextRPC.text += "\n" + "<b>" + " >> " + "<color=#65FE98>" + "<link=\"" + LINK_ID_OPEN_QUEST + quest.quest_global_key + "\">" + quest.quest_global_key + "</link>" + "</color></b>";
            }
        }
    }
}
