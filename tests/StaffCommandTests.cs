/*
 * Drives staff chat commands from the client under test and checks what other connections receive.
 * Do types lines into the chat, Other.Wait blocks until a matching JSON message arrives and
 * returns it, and Received holds everything that connection got. Each message is read as a JObject
 * with its payload under "data", so the field names must match the server's JSON exactly.
 */
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The commands of the staff (moderators, animators, admins), as they reach the other players through the server.
public class StaffCommandTests
{
    [Fact]
    public void J19_AStaffLineReachesTheStaffAndNotTheRoom()
    {
        using Play play = new Play("admin");
        using Other modo = play.Join("modo");
        using Other player = play.Join("player");
        play.Do("say /staff meeting now");
        // The moderator is staff, so Wait returns the first STCSendStaffMessage that reaches them.
        Assert.Equal("meeting now", (string)modo.Wait("STCSendStaffMessage")["data"]["Message"]);
        play.Do("say plain line");
        // Waiting for the plain line first means the check on Received below covers the staff
        // line, which was sent earlier.
        player.Wait(m => (string)m["data"]["Message"] == "plain line");
        // The test fails if the player got the staff message type or its text under any other
        // type.
        Assert.DoesNotContain(player.Received, m => (string)m["type"] == "STCSendStaffMessage" || (string)m["data"]["Message"] == "meeting now");
    }

    [Fact]
    public void J20_BotCommandsAreSent()
    {
        using Play play = new Play("admin");
        using Other player = play.Join("player");
        play.Do("say /addbot Bob", "say plain line");
        // The first room message the player receives must be the plain line, which shows that
        // /addbot was consumed as a command.
        Assert.Equal("plain line", (string)player.Wait("STCSendRoomMessage")["data"]["Message"]); // the command is not chat
        // Sent inspects what the client itself sent, because the bot commands produce nothing the
        // other player is checked for here.
        Assert.True(play.Sent("CTSAddBotRoom"));
        play.Do("say /delbot Bob");
        Assert.True(play.Sent("CTSRemoveBotRoom"));
    }

    [Fact]
    public void J21_J23_J24_KickJailAndMuteReachTheirTarget()
    {
        using Play play = new Play("modo");
        using Other player = play.Join("player");
        play.Do("say /kick player go away");
        JObject kick = player.Wait("STCKickCommand");
        Assert.Equal("go away", (string)kick["data"]["Message"]);
        Assert.Equal("modo", (string)kick["data"]["From"]);

        play.Do("say /jail player");
        // The jail is observed through the teleport message it produces, with a fixed map name.
        Assert.Equal("Map_-2_0", (string)player.Wait("STCTeleportMapCommand")["data"]["Map"]);
        play.Do("say /mute player 30");
        // TimeSeconds arrives as a JSON number and is cast to float to compare with 30.
        Assert.Equal(30f, (float)player.Wait("STCMuteCommand")["data"]["TimeSeconds"]);
        play.Do("say /mute player"); // the time left out takes its default, the target stays
        // The wait matches on both type and value, so the earlier 30-second mute cannot satisfy
        // it.
        player.Wait(m => (string)m["type"] == "STCMuteCommand" && (float)m["data"]["TimeSeconds"] == 60f);
    }

    [Fact]
    public void J22_TeamsAndEventsAreSent()
    {
        using Play play = new Play("animator");
        using Other player = play.Join("player");
        play.Do("say /team player red");
        Assert.Equal("red", (string)player.Wait("STCSetPlayerTeam")["data"]["ColorTeam"]);
        play.Do("say /addpoints red 5");
        Assert.Equal(5, (int)player.Wait("STCAddPointsEvent")["data"]["AddedPoints"]);
    }

    [Fact]
    public void J25_ATeleportMovesThePlayerToAnotherMap()
    {
        using Play play = new Play("modo");
        using Other player = play.Join("player");
        play.Do("say /tpmap player Map_1_0");
        Assert.Equal("Map_1_0", (string)player.Wait("STCTeleportMapCommand")["data"]["Map"]);
        // Find returns a Unity object, whose implicit bool is false when it is missing, so the
        // wait ends once the teleported player's character is gone from this room.
        Assert.True(play.Until(() => !CharacterContainer.Find("player")));
    }

    [Fact]
    public void J26_AColourIsAppliedToTheTargetForTheRoom()
    {
        using Play play = new Play("modo");
        using Other player = play.Join("player");
        play.Do("say /blue player");
        JObject effect = player.Wait("STCApplyEffect");
        Assert.Equal("player", (string)effect["data"]["To"]);
        // The colour travels as a string in characterEffect.stringValue, while the opacity below
        // travels as floatValue.
        Assert.Equal("#0000FF", (string)effect["data"]["characterEffect"]["stringValue"]);
        play.Do("say /opacity player 0.5");
        player.Wait(m => (string)m["type"] == "STCApplyEffect" && (float)m["data"]["characterEffect"]["floatValue"] == 0.5f);
    }

    [Fact]
    public void J26_APlayerCannotChangeALook()
    {
        using Play play = new Play("player");
        using Other other = play.Join("player2");
        play.Do("say /blue player2");
        // Without staff rights, the command text goes to the room as ordinary chat.
        Assert.Equal("/blue player2", (string)other.Wait("STCSendRoomMessage")["data"]["Message"]);
        Assert.DoesNotContain(other.Received, m => (string)m["type"] == "STCApplyEffect");
    }

    [Fact]
    public void J28_TheProfileMenuFillsTheChatWithACommand()
    {
        using Play play = new Play("modo");
        using Other player = play.Join("player");
        CanvasInterface.Instance.panelCharacterProfil.ShowProfile("player");
        play.Do("click panelCharacterProfil/goGridLayout");
        // The assertions only require the input to start with a slash and name the player, so any
        // command entry of the profile menu passes.
        Assert.StartsWith("/", CanvasInterface.Instance.goInputMessage.GetComponent<InputField>().text);
        Assert.Contains("player", CanvasInterface.Instance.goInputMessage.GetComponent<InputField>().text);
    }
}
