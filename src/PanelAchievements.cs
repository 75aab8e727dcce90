/*
 * Keeps two lists, the achievement definitions and the player's records of them, and rebuilds the
 * grid from both whenever either changes. Opening the panel asks the server for everything, and
 * LoadAll replaces both lists from the reply. Claimed and ReadyToClaim change one record at a time
 * through SetCharacterAchievement; ReadyToClaim also adds a definition the list lacks, so that its
 * row can show.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The player's achievements, loaded from the server each time the panel opens: one row each with its progress;
/// an unlocked one not yet claimed is claimed by clicking its row.
/// </summary>
public class PanelAchievements : PanelBase
{
    public static PanelAchievements Instance;
    public GameObject goGridLayout;

    private List<SkAchievement> achievements = new List<SkAchievement>();
    private List<SkCharacterAchievement> characterAchievements = new List<SkCharacterAchievement>();

    protected override void Awake()
    {
        Instance = this;
        base.Awake();
    }

    public override void OnShow()
    {
        base.OnShow();
        Engine.Main.SendClass(new CTSAchievementsRequestLoadAll { playername = Engine.GetAccount().playername });
    }

    public void LoadAll(STCAchievementsLoadAll message)
    {
        achievements = message.achievements ?? new List<SkAchievement>();
        characterAchievements = message.characterAchievements ?? new List<SkCharacterAchievement>();
        Refresh();
    }

    public void Refresh()
    {
        UtilsUnity.DeleteAllChildren(goGridLayout);
        foreach (SkAchievement achievement in achievements)
        {
            SkCharacterAchievement mine = characterAchievements.Find(c => c.achievement_uuid == achievement.uuid);
            // Claimable only when unlocked_at is set and reward_claimed_at is empty; with no
            // record, mine is null, the first test is false, and the second is never evaluated, so
            // reward_claimed_at is not read on null.
            bool isClaimable = !string.IsNullOrEmpty(mine?.unlocked_at) && string.IsNullOrEmpty(mine.reward_claimed_at);
            GameObject row = new GameObject(achievement.uuid);
            row.transform.SetParent(goGridLayout.transform);
            // The description is itself a format string that takes the target as {0}: a
            // description of "Reach {0}" with a target of 10 and no record gives "Reach 10 (0/10)"
            // after the name.
            row.AddComponent<TextMeshProUGUI>().text = string.Format("<b>{0}</b>: {1} ({2}/{3}){4}", achievement.name,
                string.Format(achievement.description ?? "", achievement.stat_target_value), mine?.progress ?? 0, achievement.stat_target_value,
                isClaimable ? " " + Translate.Get("Claim!") : !string.IsNullOrEmpty(mine?.reward_claimed_at) ? " " + Translate.Get("Claimed") : "");
            if (isClaimable)
            {
                // The foreach variable is fresh on each pass, so each button sends its own row's
                // uuid.
                row.AddComponent<Button>().onClick.AddListener(() => Engine.Main.SendClass(new CTSAchievementsClaimAchievement
                {
                    playername = Engine.GetAccount().playername,
                    achievement_uuid = achievement.uuid,
                }));
            }
        }
    }

    private void SetCharacterAchievement(SkCharacterAchievement characterAchievement)
    {
        // Removing before adding keeps one record per achievement uuid here.
        characterAchievements.RemoveAll(c => c.achievement_uuid == characterAchievement.achievement_uuid);
        characterAchievements.Add(characterAchievement);
        Refresh();
    }

    public void Claimed(STCAchievementsClaimAchievement message)
    {
        if (message.success)
        {
            SetCharacterAchievement(message.characterAchievement);
            Engine.GetAccount().AddInventoryResourceItemFrontendOnly(message.gains ?? new SkChestGain[0]);
        }
        // The server's message is shown either way; on failure it goes to the error channel and
        // nothing else changes.
        CanvasInterface.Instance.AddCanalMessage(message.message, message.success ? EnumCanalMessageType.INFO_GAME : EnumCanalMessageType.ERROR);
    }

    public void ReadyToClaim(STCAchievementsReadyToClaimAchievement message)
    {
        if (!achievements.Exists(a => a.uuid == message.achievement.uuid))
        {
            achievements.Add(message.achievement);
        }
        SetCharacterAchievement(message.characterAchievement);
        CanvasInterface.Instance.AddCanalMessage(Translate.Get("Achievement unlocked: {0}", message.achievement.name), EnumCanalMessageType.INFO_GAME);
    }
}
