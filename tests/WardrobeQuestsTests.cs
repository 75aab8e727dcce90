/*
 * Exercises the wardrobe, quests, achievements, help book and notification helpers through a
 * logged-in Play. Has checks whether an object exists at a scene path, which is how the tests
 * detect grid entries named CATEGORY_id, with -1 meaning the empty choice. RPCText reads the NPC
 * dialogue, whose TextMeshPro links join an action and a key with a double underscore. The tests
 * click those links by label or call OnClickLink with the link id. Skin changes are checked both
 * in the local account and in the CTSSendSkinConfigUpdate messages they produce.
 */
using System;
using System.Linq;
using Newtonsoft.Json.Linq;
using TMPro;
using UnityEngine;
using Xunit;

// The wardrobe and the skin, the quests and their NPC, the achievements, the help book, notifications and review.
public class WardrobeQuestsTests
{
    /// <summary>
    /// A null result from Host.Find means no object exists at that path.
    /// </summary>
    private static bool Has(string path) => Host.Find(path) != null;

    /// <summary>
    /// The property reads the text afresh on every access, so it reflects the dialogue after the
    /// latest click.
    /// </summary>
    private static string RPCText => PanelRPCMessage.Instance.goTextRPC.GetComponent<TextMeshProUGUI>().text;

    [Fact]
    public void J63_J64_APlayerOpensTheWardrobeAndBrowsesACategory()
    {
        using Play play = new Play("player");
        PanelWardrobe wardrobe = UnityEngine.Object.FindFirstObjectByType<PanelWardrobe>();
        play.Do("click Canvas/goButtonOpenWardrobe");
        Assert.False(wardrobe.IsHidden());
        // Opening the wardrobe zooms the game area to its maximum.
        Assert.Equal(Engine.Main.MAX_ZOOM_PIXELS_PER_UNIT, Engine.Main.GetGameAreaZoomPixelsPerUnit());
        // The player owns haircups 1 and 2, so the grid holds the -1 entry and those two, and
        // nothing past 2.
        Assert.True(Has("goGridLayout/HAIRCUP_-1") && Has("goGridLayout/HAIRCUP_2") && !Has("goGridLayout/HAIRCUP_3"));

        play.Do("click PanelWardrobe/goButtonTShirtCategory");
        // Switching category replaces the grid, so the haircup entries are gone.
        Assert.True(Has("goGridLayout/TSHIRT_-1") && Has("goGridLayout/TSHIRT_2") && !Has("goGridLayout/HAIRCUP_2"));
        // The same button closes the wardrobe.
        play.Do("click Canvas/goButtonOpenWardrobe");
        Assert.True(wardrobe.IsHidden());
    }

    [Fact]
    public void J64_J65_AllClothesForAnAdminAndGlovesWornInPairs()
    {
        using Play play = new Play("admin");
        play.Do("say /allclothes");
        // /allclothes lists clothes beyond those owned, reaching haircup 43.
        Assert.True(Has("goGridLayout/HAIRCUP_43"));
        // The tooltip gives the cloth id and its required level on two lines.
        Assert.Equal("Cloth ID: 10\nRequired Level for Chest: 2", Host.Find("goGridLayout/HAIRCUP_10").GetComponent<TooltipSourceHandler>().text);

        // Choosing only the left glove sets both glove ids to 3.
        play.Do("click PanelWardrobe/goButtonGlovesCategory", "click goGridLayout/LEFT_GLOVE_3");
        Assert.Equal(3, Engine.GetAccount().SkinConfig.leftGloveId);
        Assert.Equal(3, Engine.GetAccount().SkinConfig.rightGloveId);
    }

    [Fact]
    public void J65_PuttingOnAndRemovingAClothTellsTheRoom()
    {
        using Play play = new Play("player");
        using Other other = play.Join("player2");
        play.Do("click Canvas/goButtonOpenWardrobe", "click PanelWardrobe/goButtonTShirtCategory", "click goGridLayout/TSHIRT_2");
        Assert.Equal(2, Engine.GetAccount().SkinConfig.tshirtId);
        // The other player receives the new skin config carrying the same tshirt id.
        Assert.Equal(2, (int)other.Wait("STCSendSkinConfigUpdate")["data"]["SkinConfig"]["tshirtId"]);

        play.Do("click goGridLayout/TSHIRT_-1");
        Assert.Equal(-1, Engine.GetAccount().SkinConfig.tshirtId);
        // The wait matches on the -1 value, so the first update cannot satisfy it.
        other.Wait(m => (string)m["type"] == "STCSendSkinConfigUpdate" && (int)m["data"]["SkinConfig"]["tshirtId"] == -1);
    }

    [Fact]
    public void J65_TheLegacyButtonsStepThroughTheOwnedClothesAndWrap()
    {
        using Play play = new Play("player");
        // With goGridLayout null, this panel built in code is driven in this test by its step and
        // hide buttons instead of the grid.
        PanelWardrobe legacy = new GameObject("LegacyWardrobe").AddComponent<PanelWardrobe>();
        legacy.goGridLayout = null;
        // The short wait lets the new component initialise before its buttons are clicked.
        play.Do("wait 0.05", "click LegacyWardrobe/goHaircupButtonRight");
        Assert.Equal(1, Engine.GetAccount().SkinConfig.haircupId); // 2 is the last owned: the step wraps to 1
        play.Do("click LegacyWardrobe/goHaircupButtonLeft");
        // Stepping left from 1 wraps back to 2, the other end of the owned list.
        Assert.Equal(2, Engine.GetAccount().SkinConfig.haircupId);
        play.Do("click LegacyWardrobe/goPantButtonHide");
        // Hide sets the pant id to -1, the empty choice.
        Assert.Equal(-1, Engine.GetAccount().SkinConfig.pantId);
        // Three clicks give three updates, so each step or hide is sent at once.
        Assert.Equal(3, play.Log.Count(line => line.StartsWith("Sent {\"type\":\"CTSSendSkinConfigUpdate\"")));
    }

    [Fact]
    public void J66_ASkinColourIsChosenAndSent()
    {
        using Play play = new Play("player");
        play.Do("click Canvas/goButtonOpenWardrobe", "click PanelWardrobe/goButtonSkinColorCategory");
        // Unlike the clothes, the skin colour grid has no -1 entry; its entries are keyed by the
        // colour's hex string.
        Assert.False(Has("goGridLayout/SKIN_COLOR_-1"));
        play.Do("click goGridLayout/SKIN_COLOR_#B28C65");
        Assert.Equal("#B28C65", Engine.GetAccount().SkinConfig.skinColor);
        // The log line holds the JSON that was sent, so the colour appears quoted under skinColor.
        Assert.Contains(play.Log, line => line.StartsWith("Sent {\"type\":\"CTSSendSkinConfigUpdate\"") && line.Contains("\"skinColor\":\"#B28C65\""));
    }

    [Fact]
    public void J118_OwnedClothesComeWithTheLoginAndAnAdminHasTheKingsOnes()
    {
        using Play play = new Play("player");
        // The owned haircups arrive with the login as strings.
        Assert.Equal(new[] { "1", "2" }, Engine.GetAccount().Wardrobe.haircups);
        Assert.Empty(Engine.GetAccount().Wardrobe.hats);

        using Play admin = new Play("admin");
        // A second Play in the same test logs in as admin, and Engine.GetAccount now returns that
        // account.
        Assert.Contains("5", Engine.GetAccount().Wardrobe.hats);
        Assert.Contains("12", Engine.GetAccount().Wardrobe.tshirts);
    }

    [Fact]
    public void J72_TheQuestListShowsTheNewQuests()
    {
        using Play play = new Play("player");
        play.Do("click Canvas/goButtonOpenQuests", "show PanelQuests");
        Assert.False(PanelQuests.Instance.IsHidden());
        // Each quest line in Seen reads the key, the status in brackets, then the current
        // objective.
        Assert.Contains("welcome_to_the_village (New): talk to Nova", play.Seen);
        Assert.Contains("a_letter_for_kiro (New): talk to Nova", play.Seen);
    }

    [Fact]
    public void J73_J74_J117_J75_TalkToTheNPCAndClickTheLinksOfAQuestItsStepAndItsFinish()
    {
        using Play play = new Play("player");
        play.Do("click Nova");
        // Clicking the NPC lists its quests as links whose id names the action and the quest key.
        Assert.Contains("<link=\"OpenQuest__welcome_to_the_village\">", RPCText);

        play.Do("link goTextRPC welcome_to_the_village");
        Assert.Contains("Hello <b>player</b>! I am Nova.", RPCText);
        // Answer links carry the next step id as their consequence.
        Assert.Contains("<link=\"consequence_next_step_id__2\">Of course!</link>", RPCText);

        play.Do("link goTextRPC Of course!");
        Assert.Contains("<link=\"FinishQuest__welcome_to_the_village\">", RPCText);
        // The progress reaching step 2 confirms that the step change was stored.
        Assert.True(play.Until(() => Engine.GetAccount().GetQuestsProgress().Exists(q => q.quest_step_id == 2)));
        play.Do("click Canvas/goButtonOpenQuests", "show PanelQuests");
        Assert.Contains("welcome_to_the_village (In progress): talk to Nova", play.Seen);

        play.Do("link goTextRPC I am ready.");
        // Finishing grants XP, and 290 is the expected total after the 50 XP reward.
        Assert.True(play.Until(() => Engine.GetAccount().XP == 290));
        Assert.Equal(GdbCharacterQuest.STATUS_FINISHED, Engine.GetAccount().GetQuestsProgress().Single(q => q.quest_global_key == "welcome_to_the_village").status);
        // The finish also unlocks the Helpful achievement, which is reported in Seen.
        Assert.True(play.Until(() => play.Seen.Contains("You just received 50 XP") && play.Seen.Contains("Achievement unlocked: Helpful")));
        // A finished quest drops out of the list of new or pending quests.
        Assert.DoesNotContain(QuestsManager.GetOnlyNewAvailableOrPendingQuests(), q => q.quest.quest_global_key == "welcome_to_the_village");
    }

    [Fact]
    public void J73_AQuestSendsThePlayerToAnotherNPCWhoSpeaksItsObjective()
    {
        using Play play = new Play("player");
        // Kiro has nothing to say before the letter quest reaches the step that targets him.
        Assert.Empty(QuestsManager.GetNPCDiscussionCurrentQuestList("Kiro"));
        PanelRPCMessage.Instance.ShowCurrentQuestsListNPC("Nova");
        // Calling OnClickLink with the link id skips finding the link by its label.
        PanelRPCMessage.Instance.OnClickLink(0, "OpenQuest__a_letter_for_kiro");
        PanelRPCMessage.Instance.OnClickLink(0, "consequence_next_step_id__2");
        Assert.Contains("<b>Kiro</b> is waiting for the letter.", RPCText); // the step's target NPC
        // Kiro's list fills only once the new progress is in place, so it is polled.
        Assert.True(play.Until(() => QuestsManager.GetNPCDiscussionCurrentQuestList("Kiro").Count == 1));

        PanelRPCMessage.Instance.ShowCurrentQuestsListNPC("Kiro");
        PanelRPCMessage.Instance.OnClickLink(0, "OpenQuest__a_letter_for_kiro");
        // Kiro's discussion now shows the step's text together with a finish link.
        Assert.Contains("A letter from Nova! Thank you, <b>player</b>.", RPCText);
        Assert.Contains("FinishQuest__a_letter_for_kiro", RPCText);
    }

    [Fact]
    public void J117_ProgressSentByTheServerReplacesTheOldOne()
    {
        using Play play = new Play("player");
        // HandleConsoleLine injects a raw server message addressed to player. Its progress list
        // replaces the stored one, so the finished letter quest drops out and one new or pending
        // quest remains.
        play.Host.Servers.HandleConsoleLine("@player STCModuleQuests_UpdatePlayerQuestsProgress {\"QuestsProgress\":[{\"quest_global_key\":\"a_letter_for_kiro\",\"quest_step_id\":9999,\"status\":\"FINISHED\"}]}");
        Assert.True(play.Until(() => QuestsManager.GetOnlyNewAvailableOrPendingQuests().Count == 1));
        // Nova's list then holds only the welcome quest.
        Assert.Equal("welcome_to_the_village", QuestsManager.GetNPCDiscussionCurrentQuestList("Nova").Single().quest_global_key);
    }

    [Fact]
    public void J75_AnUnlockedAchievementIsClaimedOnce()
    {
        using Play play = new Play("player");
        play.Do("click Canvas/goButtonOpenAchievements");
        // Each grid entry is named after its achievement's category and target.
        Assert.True(play.Until(() => Has("PanelAchievements/goGridLayout/quests_completed_TARGET_1")));
        play.Do("show PanelAchievements");
        // Each line reads name, description, progress and claim state, with "Claim!" while it can
        // be claimed and "Claimed" afterwards.
        Assert.Contains("Helpful: 1 quests completed (0/1)", play.Seen);
        Assert.Contains("Apprentice: Level 2 reached (2/2) Claim!", play.Seen);

        // Stones are summed over every inventory stack of that sprite, so the reward shows as a
        // rise of 3 however the stacks are laid out.
        int stones = Engine.GetAccount().ItemsInventory.Where(i => i.sprite_id == (int)EnumRessourcesSpriteId.STONE).Sum(i => i.quantity);
        play.Do("click PanelAchievements/goGridLayout/level_reached_TARGET_2");
        Assert.True(play.Until(() => play.Seen.Contains("Achievement claimed: Apprentice")));
        Assert.Equal(stones + 3, Engine.GetAccount().ItemsInventory.Where(i => i.sprite_id == (int)EnumRessourcesSpriteId.STONE).Sum(i => i.quantity));
        play.Do("show PanelAchievements");
        Assert.Contains("Apprentice: Level 2 reached (2/2) Claimed", play.Seen);

        // A second claim sent straight to the server is refused, and the stone count stays the
        // same.
        Engine.Main.SendClass(new CTSAchievementsClaimAchievement { playername = "player", achievement_uuid = "level_reached_TARGET_2" });
        Assert.True(play.Until(() => play.Seen.Contains("This achievement cannot be claimed.")));
        Assert.Equal(stones + 3, Engine.GetAccount().ItemsInventory.Where(i => i.sprite_id == (int)EnumRessourcesSpriteId.STONE).Sum(i => i.quantity));
    }

    [Fact]
    public void J87_TheHelpBookListsTheCommandsOfTheRole()
    {
        using Play play = new Play("player");
        play.Do("click Canvas/goButtonOpenHelpBook");
        string text = PanelHelpBook.Instance.textHelp.text;
        Assert.False(PanelHelpBook.Instance.IsHidden());
        // Only the player role's commands appear: /sit is listed, while the admin command
        // /allclothes is not.
        Assert.Contains("/sit", text);
        Assert.DoesNotContain("/allclothes", text);
    }

    [Fact]
    public void J88_J89_TheKnowledgesButtonFollowsItsFlagAndTheDiscussionPanelStaysShown()
    {
        using Play play = new Play("player");
        Assert.True(CanvasInterface.Instance.goKnowledgesButton.activeSelf);
        FeaturesManager.Instance.KnowledgesPanelEnabled = false;
        // Refresh re-reads the cleared flag, and only then is the knowledges button hidden.
        CanvasInterface.Instance.Refresh();
        Assert.False(CanvasInterface.Instance.goKnowledgesButton.activeSelf);

        // The discussion panel is still shown after the refresh.
        Assert.False(UnityEngine.Object.FindFirstObjectByType<PanelDiscussion>().IsHidden());
    }

    [Fact]
    public void J90_J92_AnAdminTriggersTheTestNotificationAndTheReview()
    {
        using Play play = new Play("admin");
        // The wait gives deferred work a chance to throw before the log is scanned for exceptions.
        play.Do("say /triggerandroidnotif", "say /triggerplayreview", "wait 0.1");
        Assert.DoesNotContain(play.Log, line => line.Contains("Exception: "));
        // Neither command is sent to the room as chat.
        Assert.False(play.Sent("CTSSendRoomMessage"));
    }

    [Fact]
    public void J91_TheWeeklyReminderFallsOnSundayAt1144()
    {
        using Play play = new Play();
        // Setting up the notifications must complete without throwing before the date helpers are
        // checked.
        UnityEngine.Object.FindFirstObjectByType<AndroidCustomNotificationsManager>().SetupAllNotifications();
        DateTime friday = new DateTime(2026, 12, 18);
        // From a Friday, the next Sunday is two days later, and SetTimeInDateTime sets it to
        // 11:44.
        Assert.Equal(new DateTime(2026, 12, 20, 11, 44, 0), CommonUtility.SetTimeInDateTime(CommonUtility.GetNextWeekdayIncludingToday(friday, DayOfWeek.Sunday), 11, 44));
        // Because today counts, a Sunday returns itself.
        Assert.Equal(friday.AddDays(2), CommonUtility.GetNextWeekdayIncludingToday(friday.AddDays(2), DayOfWeek.Sunday));
    }
}
