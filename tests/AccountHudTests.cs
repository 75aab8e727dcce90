/*
 * Each test opens a Play session, sometimes with a second client from Join, drives it with text
 * commands through Do, and waits for a condition with Until. It then checks the account from
 * Engine.GetAccount against what CanvasInterface and the panels show. Run and NextHPGain advance
 * game time by calling Host.Frame, at sixty frames per game second, so timing checks need no real
 * waiting. Values such as energy, HP and techtron are often set on the account directly, or pushed
 * as server messages through "server" commands, to reach a case quickly.
 */
using System;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// The HUD that follows the account: energy, techtron, life, XP and level, players online, the event banner, the kick.
public class AccountHudTests
{
    /// <summary>Game time without waiting: frames one after the other.</summary>
    private static void Run(Play play, float seconds)
    {
        // Runs seconds × 60 frames, for example 2.2 s gives about 132 frames and 0.1 s about 6; a
        // fraction of a frame rounds up, since the loop runs while i is below the product.
        for (int i = 0; i < seconds * 60; i++)
        {
            play.Host.Frame();
        }
    }

    private static string Me => Engine.GetAccount().playername;

    /// <summary>
    /// Reads the fill of the first Image under the bar object, so a bar must keep its fill Image as
    /// its first Image child.
    /// </summary>
    private static float Bar(GameObject bar) => bar.GetComponentInChildren<Image>().fillAmount;

    /// <summary>Runs until the next regeneration (the loop's phase is then known).</summary>
    private static void NextHPGain(Play play)
    {
        float hp = Engine.GetAccount().HP;
        // Stops after 120 frames (two seconds by Run's rate) even if HP never changes, so a
        // missing gain shows up in the caller's assertion rather than as a hang.
        for (int i = 0; i < 120 && Engine.GetAccount().HP == hp; i++)
        {
            play.Host.Frame();
        }
    }

    [Fact]
    public void J37_J99_LinesRunTheEnergyShortThenItComesBackAndKeyRRecharges()
    {
        using Play play = new Play("admin");
        InputField input = CanvasInterface.Instance.goInputMessage.GetComponent<InputField>();
        // Keeps saying lines until one is refused; the loop ends as soon as the input field holds
        // text, and 400 tries bound it.
        for (int i = 0; i < 400 && input.text == ""; i++)
        {
            play.Do("say line" + i);
        }
        Assert.NotEqual("", input.text); // the line stays: not sent
        Assert.DoesNotContain(play.Log, line => line.Contains("\"" + input.text + "\""));
        // The refused line is the one whose cost was more than the energy left, so energy is now
        // below a message's cost.
        Assert.True(Engine.GetAccount().Energy < CommonSettings.AMOUNT_ENERGY_SEND_MESSAGE);
        // The bar shows energy divided by 100, for example 3 energy gives 0.03.
        Assert.Equal(Engine.GetAccount().Energy / 100f, Bar(CanvasInterface.Instance.goEnergyBar));

        // Waits for regeneration to lift the bar back to at least 2%, which shows energy comes
        // back on its own.
        Assert.True(play.Until(() => Bar(CanvasInterface.Instance.goEnergyBar) >= 0.02f));
        Assert.True(CanvasInterface.Instance.goButtonRechargeEnergyTechtron.activeSelf);
        play.Do("key R");
        // The recharge fills energy to 100 and leaves 90 techtron, and the request goes out as a
        // buy-and-place message.
        Assert.True(play.Until(() => Engine.GetAccount().Energy == 100 && Engine.GetAccount().techtron == 90));
        Assert.True(play.Sent("CTSBuyAndPlaceCraftableItem"));
    }

    [Fact]
    public void J37_EnergyIsSpentToItsLastPointAndTheRechargeButtonShowsAtFortyPercentWithTenTechtron()
    {
        using Play play = new Play("admin");
        Account account = Engine.GetAccount();
        account.Energy = CommonSettings.AMOUNT_ENERGY_THROW_BALL;
        // Spending exactly the energy left succeeds and leaves 0.
        Assert.True(Engine.Main.RemoveMyEnergyFullFlow(CommonSettings.AMOUNT_ENERGY_THROW_BALL));
        Assert.Equal(0, account.Energy);
        account.Energy = CommonSettings.AMOUNT_ENERGY_THROW_BALL - 0.01f;
        // Being 0.01 short fails, and the energy is left as it was.
        Assert.False(Engine.Main.RemoveMyEnergyFullFlow(CommonSettings.AMOUNT_ENERGY_THROW_BALL));
        Assert.Equal(CommonSettings.AMOUNT_ENERGY_THROW_BALL - 0.01f, account.Energy);

        GameObject button = CanvasInterface.Instance.goButtonRechargeEnergyTechtron;
        account.techtron = 10;
        // With 10 techtron the button shows at 40% and hides at 41%. With 9 techtron it stays
        // hidden even at 10%.
        CanvasInterface.Instance.SetEnergyBar(0.4f);
        Assert.True(button.activeSelf);
        CanvasInterface.Instance.SetEnergyBar(0.41f);
        Assert.False(button.activeSelf);
        account.techtron = 9;
        CanvasInterface.Instance.SetEnergyBar(0.1f);
        Assert.False(button.activeSelf);
    }

    [Fact]
    public void J38_TheShopRechargesAndPlacesABombForTheRoomAndTheCounterDrops()
    {
        using Play play = new Play("admin");
        using Other other = play.Join();
        Engine.GetAccount().Energy = 30;
        // A recharge from 30 energy ends at 100 energy and 90 techtron.
        play.Do("click PanelRessourcesCraft/goButtonRechargeEnergy");
        Assert.True(play.Until(() => Engine.GetAccount().techtron == 90));
        Assert.Equal(100, Engine.GetAccount().Energy);

        play.Do("click PanelRessourcesCraft/goButtonPlaceBomb");
        // The bomb costs the 50 techtron that the other client reads as PriceTechtron: 90 − 50 =
        // 40.
        Assert.True(play.Until(() => Engine.GetAccount().techtron == 40 && UnityEngine.Object.FindObjectsByType<CraftableItemPosableBomb>().Length == 1));
        play.Do("show panelTop");
        Assert.Contains("goTechtronAmount: 40", play.Seen);
        Assert.Equal(50, (int)other.Wait(m => (string)m["data"]["Type"] == Engine.CRAFTABLE_ITEM_BOMB)["data"]["PriceTechtron"]);
    }

    [Fact]
    public void J36_AnotherPlayersBombPushesTheCharacterAwayAndCostsItNothing()
    {
        using Play play = new Play("player");
        using Other other = play.Join("admin");
        Vector3 start = CharacterContainer.Mine.transform.position;
        // The bomb lands one unit to the right of the character.
        other.Send(new CTSBuyAndPlaceCraftableItem { Type = Engine.CRAFTABLE_ITEM_BOMB, Position = new SPosition { X = start.x + 1, Y = start.y } });
        Assert.True(play.Until(() => UnityEngine.Object.FindObjectsByType<CraftableItemPosableBomb>().Length == 1));
        // The player's techtron stays at 5, so a bomb placed by someone else charges only its
        // owner.
        Assert.Equal(5, Engine.GetAccount().techtron);
        float before = CharacterContainer.Mine.transform.position.x;
        Run(play, 2.2f);
        Assert.Empty(UnityEngine.Object.FindObjectsByType<CraftableItemPosableBomb>());
        // After 2.2 s the bomb is gone, and the character has moved more than 0.1 to the left,
        // away from where the bomb was.
        Assert.True(CharacterContainer.Mine.transform.position.x < before - 0.1f);
    }

    [Fact]
    public void J39_TheServersHPShowsAndADropPausesRegenerationForTheLockout()
    {
        using Play play = new Play();
        play.Do("server @" + Me + " STCSendPlayerHP {\"HP\":40}");
        Assert.True(play.Until(() => Engine.GetAccount().HP == 40));
        Assert.Equal(0.4f, Bar(CanvasInterface.Instance.goLifeBar));
        // Regeneration stays off until the lockout after a drop has passed: nothing is gained 0.1
        // s before it ends, and one gain comes within 0.2 s after.
        Run(play, CommonSettings.HP_REGEN_COMBAT_LOCKOUT_SECONDS - 0.1f);
        Assert.Equal(40, Engine.GetAccount().HP);
        Run(play, 0.2f);
        Assert.Equal(40 + CommonSettings.AMOUNT_HP_GAIN_PER_LOOP, Engine.GetAccount().HP);
        // Compared to three decimals, so float rounding in the fill does not fail the check.
        Assert.Equal(0.41f, Bar(CanvasInterface.Instance.goLifeBar), 3);
    }

    [Fact]
    public void J39_ARaiseIsNoDamageSittingRegeneratesFasterAndHPStopsAtItsMaximum()
    {
        using Play play = new Play();
        play.Do("server @" + Me + " STCSendPlayerHP {\"HP\":50}");
        Assert.True(play.Until(() => Engine.GetAccount().HP == 50));
        // Waits out the lockout from the first drop, so only the effect of the raise that follows
        // is measured.
        Run(play, CommonSettings.HP_REGEN_COMBAT_LOCKOUT_SECONDS);
        play.Do("server @" + Me + " STCSendPlayerHP {\"HP\":90}");
        // A raise from 50 to 90 starts no lockout: regeneration continues at once.
        Assert.True(play.Until(() => Engine.GetAccount().HP >= 90));
        NextHPGain(play);
        float hp = Engine.GetAccount().HP;
        // Starting just after a gain, 2.5 loop lengths hold exactly two gains, whatever the loop's
        // phase was before.
        Run(play, 2.5f * CommonSettings.TIME_BETWEEN_EACH_HP_GAIN_LOOP);
        Assert.Equal(hp + 2 * CommonSettings.AMOUNT_HP_GAIN_PER_LOOP, Engine.GetAccount().HP);

        CharacterContainer.Mine.GetComponent<PlatformerCharacter2DCustom>().IsSitting = true;
        NextHPGain(play);
        hp = Engine.GetAccount().HP;
        Run(play, 2.5f * CommonSettings.TIME_BETWEEN_EACH_HP_GAIN_LOOP);
        // Sitting multiplies the gain per loop by the sit multiplier, with the same two-gain
        // window.
        Assert.Equal(hp + 2 * CommonSettings.AMOUNT_HP_GAIN_PER_LOOP * CommonSettings.HP_REGEN_SIT_SPEED_MULTIPLIER, Engine.GetAccount().HP);
        Run(play, 10 * CommonSettings.TIME_BETWEEN_EACH_HP_GAIN_LOOP);
        // Ten more loops are enough to reach the maximum, and HP stops there with a full bar.
        Assert.Equal(CommonSettings.MAX_PLAYER_HP, Engine.GetAccount().HP);
        Assert.Equal(1f, Bar(CanvasInterface.Instance.goLifeBar));
    }

    [Fact]
    public void J40_J109_AnXPGainIsToldAndShown()
    {
        using Play play = new Play("admin");
        play.Do("server @admin STCAddXP {\"To\":\"admin\",\"XPTotal\":9500,\"XPAdded\":500}");
        // A gain is announced with the amount added, while the text shows the total.
        Assert.True(play.Until(() => play.Seen.Contains("You just received 500 XP")));
        play.Do("show Canvas/goTextExperience");
        Assert.Contains("goTextExperience: 9500 Exp.", play.Seen);
        Assert.Equal(0.75f, CanvasInterface.Instance.goImageExperienceProgress.GetComponent<Image>().fillAmount);
    }

    [Fact]
    public void J41_J108_ALevelUpIsToldToTheRoomAndOnlyTheOwnOneChangesTheAccount()
    {
        using Play play = new Play("admin");
        using Other other = play.Join("player");
        play.Do("server STCLevelUp {\"Playername\":\"player\",\"Level\":4,\"XP\":400,\"NextLevelXP\":700,\"PreviousLevelXP\":400}");
        Assert.True(play.Until(() => play.Seen.Contains("Player player just reached the level 4!")));
        // Another player's level-up is announced to the room, but the own account keeps its level
        // of 20.
        Assert.Equal(20, Engine.GetAccount().Level);

        play.Do("server STCLevelUp {\"Playername\":\"admin\",\"Level\":21,\"XP\":10000,\"NextLevelXP\":12000,\"PreviousLevelXP\":10000}");
        Assert.True(play.Until(() => play.Seen.Contains("Player admin just reached the level 21!")));
        play.Do("show Canvas/goTextExperienceLevel");
        Assert.Contains("goTextExperienceLevel: Level 21", play.Seen);
        // The own level-up takes the new level and the NextLevelXP from the message.
        Assert.Equal(12000, Engine.GetAccount().NextLevelXP);
        // The progress bar is empty because the XP sent equals PreviousLevelXP.
        Assert.Equal(0f, CanvasInterface.Instance.goImageExperienceProgress.GetComponent<Image>().fillAmount);
    }

    [Fact]
    public void J42_J121_PlayersOnlineAndPerMapFollowJoinsAndLeaves()
    {
        using Play play = new Play();
        TextMeshProUGUI total = CanvasInterface.Instance.goTextGameTotalPlayersOnline.GetComponentInChildren<TextMeshProUGUI>();
        // Not in a using statement, because it is disposed partway through the test to make that
        // player leave.
        Other other = play.Join();
        Assert.True(play.Until(() => total.text == "2"));
        Assert.Equal(2, PanelWorldMap.Instance.GetPlayersCounterFromMap("Map", 0, 0));
        play.Do("server SkMapPlayersCounter {\"MapName\":\"Map_1_0\",\"counter\":3}");
        // A counter of 3 for Map_1_0 adds to the 2 already in the game: 2 + 3 = 5.
        Assert.True(play.Until(() => total.text == "5"));
        // Map_1_0 is read back as map "Map" at 1, 0.
        Assert.Equal(3, PanelWorldMap.Instance.GetPlayersCounterFromMap("Map", 1, 0));

        other.Dispose();
        // The leaving player lowers both the total (5 − 1 = 4) and the counter of the map it was
        // in (2 − 1 = 1).
        Assert.True(play.Until(() => total.text == "4"));
        Assert.Equal(1, PanelWorldMap.Instance.GetPlayersCounterFromMap("Map", 0, 0));
    }

    [Fact]
    public void J43_TheNextEventIsAnnouncedAndItsStartIsAlerted()
    {
        using Play play = new Play();
        TextMeshProUGUI banner = CanvasInterface.Instance.goGameEventInfoContainer.GetComponentInChildren<TextMeshProUGUI>();
        // Before any event message is sent, the banner already announces a Snowball battle.
        Assert.True(play.Until(() => banner.text.Contains("Snowball battle")));

        // A start 5 s in the past with a 600 s duration means the event is already running when
        // the message arrives.
        string start = DateTime.Now.AddSeconds(-5).ToString("o");
        play.Do("server RaNextGameEventSettings {\"startDateTimeStringISO8601\":\"" + start + "\",\"title_en\":\"Treasure hunt\",\"durationSeconds\":600}");
        Assert.True(play.Until(() => banner.text == "<b>Treasure hunt</b> is starting!"));
        // The alert panel shows the same text as the banner and is visible.
        Assert.Equal(banner.text, PanelGameSentenceAlert.Instance.textSentence.text);
        Assert.False(PanelGameSentenceAlert.Instance.IsHidden());
    }

    [Fact]
    public void J116_J9_AKickShowsItsTextAndALaterDisconnectionTheDefault()
    {
        using Play play = new Play("player");
        using Other modo = play.Join("modo");
        modo.Send(new CTSKickCommand { To = "player", Message = "Be nice to the others {all}" });
        Assert.True(play.Until(() => PanelKickMessage.Instance));
        play.Do("show goKickMessage");
        Assert.Contains("goKickMessage: Be nice to the others {all}", play.Seen); // a brace is text, not a format

        play.Do("click goReloadGameButton");
        // Reload brings the game scene back with the player's character, before the disconnection
        // is tested.
        Assert.True(play.Until(() => SceneManager.GetActiveScene().name == GameScene.GAME && CharacterContainer.Mine));
        play.Host.Servers.Game.Stop(); // the server closes the connection
        Assert.True(play.Until(() => SceneManager.GetActiveScene().name == Engine.KICK_SCENE && PanelKickMessage.Instance));
        play.Do("show goKickMessage");
        // A disconnection with no kick shows the default text, not the earlier kick's message.
        Assert.Contains("goKickMessage: Server disconnected you!", play.Seen);
    }
}
