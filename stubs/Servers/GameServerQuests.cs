// Stand-in for the game server's quests and achievements modules: each player's quest progress, and a few
// achievements of its own reached from the player's level and finished quests.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Servers
{
    public partial class GameServer
    {
        private const string QuestInProgress = "IN_PROGRESS";

        private static readonly List<GdbAchievement> Achievements = new List<GdbAchievement>
        {
            GdbAchievement.Create("Apprentice", SvCharacterStatsKeyStats.LEVEL_REACHED, 2, AchievementCategoriesKeys.ACHIEVEMENT_CATEGORY_GENERAL).setNameFR("Apprenti"),
            GdbAchievement.Create("Adventurer", SvCharacterStatsKeyStats.LEVEL_REACHED, 10, AchievementCategoriesKeys.ACHIEVEMENT_CATEGORY_GENERAL).setNameFR("Aventurier"),
            GdbAchievement.Create("Helpful", SvCharacterStatsKeyStats.QUESTS_COMPLETED, 1, AchievementCategoriesKeys.ACHIEVEMENT_CATEGORY_QUESTS).setNameFR("Serviable")
        };

        // What a claimed achievement gives: three stones.
        private static readonly SkChestGain[] AchievementGains = { new SkChestGain { Type = "resource", Value = ((int)EnumRessourcesSpriteId.STONE).ToString(), Quantity = 3 } };

        private static GdbCharacterQuest SetQuestStep(GameConnection player, string key, string questUuid, int stepId, string status)
        {
            GdbCharacterQuest quest = player.Quests.Find(q => q.quest_global_key == key);
            if (quest == null)
            {
                quest = new GdbCharacterQuest { uuid = Guid.NewGuid().ToString(), playername = player.Username, quest_uuid = questUuid, quest_global_key = key };
                player.Quests.Add(quest);
            }
            quest.quest_step_id = stepId;
            quest.status = status;
            return quest;
        }

        private void QuestProgress(GameConnection sender, CTSModuleQuests_UpdatePlayerQuestProgress cts)
        {
            SetQuestStep(sender, cts.questGlobalKey, cts.questUuid, cts.questStepId, QuestInProgress);
            SendToClient(sender, new STCModuleQuests_UpdatePlayerQuestsProgress { QuestsProgress = sender.Quests });
        }

        /// <summary>The whole progress, the quest's XP (once) and the achievements it unlocks.</summary>
        private void QuestFinished(GameConnection sender, CTSModuleQuests_UpdatePlayerQuestFinished cts, STCModuleQuests_UpdatePlayerQuestFinished stc)
        {
            bool wasFinished = sender.Quests.Exists(q => q.quest_global_key == cts.questGlobalKey && q.status == GdbCharacterQuest.STATUS_FINISHED);
            List<string> unlockedBefore = Achievements.Where(a => IsUnlocked(sender, a)).Select(a => a.uuid).ToList();
            SetQuestStep(sender, cts.questGlobalKey, cts.questUuid, cts.questStepId, GdbCharacterQuest.STATUS_FINISHED);
            RaQuests quest = QuestsManager.GetQuestByKey(cts.questGlobalKey);
            JToken rewards = quest == null ? null : QuestsManager.GetQuestSettings(quest)["rewards"];
            stc.QuestsProgress = sender.Quests;
            stc.rewards = rewards?.ToString(Formatting.None);
            stc.xpAdded = wasFinished || rewards == null ? 0 : (int)rewards["level_xp_gain"];
            stc.xpTotal = (sender.Account?.xp ?? 0) + stc.xpAdded;
            if (sender.Account != null)
            {
                sender.Account.xp = stc.xpTotal;
            }
            foreach (GdbAchievement achievement in Achievements.Where(a => IsUnlocked(sender, a) && !unlockedBefore.Contains(a.uuid)))
            {
                SendToClient(sender, new STCAchievementsReadyToClaimAchievement
                {
                    playername = sender.Username,
                    achievement_uuid = achievement.uuid,
                    achievement = SkAchievement.FromGdb(achievement),
                    characterAchievement = CharacterAchievement(sender, achievement)
                });
            }
        }

        private static ulong Stat(GameConnection player, string key)
        {
            if (key == SvCharacterStatsKeyStats.LEVEL_REACHED)
            {
                return (ulong)player.Level;
            }
            return (ulong)player.Quests.Count(q => q.status == GdbCharacterQuest.STATUS_FINISHED);
        }

        private static bool IsUnlocked(GameConnection player, GdbAchievement achievement)
        {
            return Stat(player, achievement.stat_target_key) >= achievement.stat_target_value;
        }

        private static SkCharacterAchievement CharacterAchievement(GameConnection player, GdbAchievement achievement)
        {
            bool isUnlocked = IsUnlocked(player, achievement);
            string claimedAt = player.ClaimedAchievements.TryGetValue(achievement.uuid, out string at) ? at : "";
            return new SkCharacterAchievement
            {
                uuid = player.Username + "_" + achievement.uuid,
                playername = player.Username,
                achievement_uuid = achievement.uuid,
                progress = (int)Math.Min(Stat(player, achievement.stat_target_key), achievement.stat_target_value),
                state = claimedAt != "" ? "claimed" : isUnlocked ? "unlocked" : "in_progress",
                unlocked_at = isUnlocked ? CommonUtility.ConvertDateTimeToISO8601String(DateTime.UtcNow) : "",
                reward_claimed_at = claimedAt
            };
        }

        private static STCAchievementsLoadAll LoadAchievements(GameConnection player)
        {
            return new STCAchievementsLoadAll
            {
                playername = player.Username,
                achievements = Achievements.Select(a => SkAchievement.FromGdb(a)).ToList(),
                characterAchievements = Achievements.Select(a => CharacterAchievement(player, a)).ToList(),
                characterStats = new[] { SvCharacterStatsKeyStats.LEVEL_REACHED, SvCharacterStatsKeyStats.QUESTS_COMPLETED }
                    .Select(key => new SkCharacterStat { uuid = player.Username + "_" + key, playername = player.Username, stat_key = key, stat_value = Stat(player, key) }).ToList()
            };
        }

        /// <summary>An unlocked achievement is claimed once, for its gains.</summary>
        private static void ClaimAchievement(GameConnection player, STCAchievementsClaimAchievement stc)
        {
            GdbAchievement achievement = Achievements.Find(a => a.uuid == stc.achievement_uuid);
            if (achievement == null || !IsUnlocked(player, achievement) || player.ClaimedAchievements.ContainsKey(achievement.uuid))
            {
                stc.success = false;
                stc.message = "This achievement cannot be claimed.";
                return;
            }
            player.ClaimedAchievements[achievement.uuid] = CommonUtility.ConvertDateTimeToISO8601String(DateTime.UtcNow);
            stc.success = true;
            stc.gains = AchievementGains;
            stc.characterAchievement = CharacterAchievement(player, achievement);
            stc.message = "Achievement claimed: " + achievement.name;
        }
    }
}
