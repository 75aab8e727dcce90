/*
 * Sends chat lines and commands through play.Do and checks what an Other connection receives from
 * the server, the lines the client shows in play.Seen, and which messages the client sends or
 * refuses to send. Room, private and world messages each have their own receiver and their own log
 * format, and some commands depend on the role or on the online count.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

// The chat and the commands everyone types.
public class ChatTests
{
    [Fact]
    public void J10_J14_ARoomLineReachesTheRoomAndTheLogAndCostsEnergy()
    {
        using Play play = new Play();
        using Other other = play.Join();
        // The room line reaches the other as STCSendRoomMessage, appears in the log as "name:
        // text", and leaves the input field empty.
        play.Do("say hello there");
        Assert.Equal("hello there", (string)other.Wait("STCSendRoomMessage")["data"]["Message"]);
        Assert.True(play.Until(() => play.Seen.Contains(Engine.GetAccount().playername + ": hello there")));
        Assert.Equal("", CanvasInterface.Instance.goInputMessage.GetComponent<InputField>().text);

        other.Send(new CTSSendRoomMessage { Message = "hi back" });
        Assert.True(play.Until(() => play.Seen.Contains(other.Name + ": hi back")));
    }

    [Fact]
    public void J10_AnEmptyLineAndALineWithoutEnergySendNothing()
    {
        using Play play = new Play();
        // A line of blanks and a line made only of empty rich-text tags both count as empty, so
        // onClickSendMessage returns false.
        Assert.False(CanvasInterface.Instance.onClickSendMessage("   "));
        Assert.False(CanvasInterface.Instance.onClickSendMessage("<b></b>"));

        // With 0.5 energy the send cost is not covered. The call returns false and leaves energy
        // at 0.5 instead of spending part of it.
        Engine.GetAccount().Energy = 0.5f;
        Assert.False(Engine.Main.RemoveMyEnergyFullFlow(CommonSettings.AMOUNT_ENERGY_SEND_MESSAGE));
        Assert.Equal(0.5f, Engine.GetAccount().Energy);
    }

    [Fact]
    public void J11_TypingIsToldToTheRoom()
    {
        using Play play = new Play();
        using Other other = play.Join();
        // Typing three letters without sending tells the room that IsWriting is true.
        play.Do("type Canvas/goInputMessage hel");
        Assert.True((bool)other.Wait("STCWritingRoomMessage")["data"]["IsWriting"]);
    }

    [Fact]
    public void J12_UpAndDownWalkThroughTheSentLines()
    {
        using Play play = new Play();
        // With "draft" in the field, Up shows "second" and Up again shows "first". Two Downs then
        // step past "second" back to the unsent draft.
        play.Do("say first", "say second", "type Canvas/goInputMessage draft", "key UpArrow");
        InputField input = CanvasInterface.Instance.goInputMessage.GetComponent<InputField>();
        Assert.Equal("second", input.text);
        play.Do("key UpArrow");
        Assert.Equal("first", input.text);
        play.Do("key DownArrow", "key DownArrow");
        Assert.Equal("draft", input.text);
    }

    [Fact]
    public void J13_ReturnFocusesTheChatField()
    {
        using Play play = new Play();
        play.Do("key Return");
        Assert.Equal(CanvasInterface.Instance.goInputMessage, EventSystem.current.currentSelectedGameObject);
    }

    [Fact]
    public void J15_APrivateMessageGoesToItsReceiverOnly()
    {
        using Play play = new Play();
        using Other other = play.Join();
        // The sender's log shows "To name: text" and the receiver's shows "From name: text".
        play.Do("say /p " + other.Name + " secret words");
        Assert.Equal("secret words", (string)other.Wait("STCSendPrivateMessage")["data"]["Message"]);
        Assert.Contains("To " + other.Name + ": secret words", play.Seen);

        other.Send(new CTSSendPrivateMessage { To = Engine.GetAccount().playername, Message = "psst" });
        Assert.True(play.Until(() => play.Seen.Contains("From " + other.Name + ": psst")));
    }

    [Fact]
    public void J16_AWorldMessageReachesEveryMapOnlyWhileFewArePlaying()
    {
        using Play play = new Play();
        using Other other = play.Join();
        play.Do("say /world hello all");
        Assert.Equal("hello all", (string)other.Wait("STCSendGlobalMessage")["data"]["Message"]);
        Assert.True(play.Until(() => play.Seen.Contains(Engine.GetAccount().playername + ": hello all")));

        // With ten players online, "/all" is not taken as a world command: the whole line, slash
        // included, goes out as a room message.
        CanvasInterface.Instance.SetGameCounterTotalOnlinePlayers(10);
        play.Do("say /all too many");
        Assert.Equal("/all too many", (string)other.Wait(m => (string)m["type"] == "STCSendRoomMessage")["data"]["Message"]);
    }

    [Fact]
    public void J17_VersionPositionAndFps()
    {
        using Play play = new Play();
        play.Do("say /version", "say /pos", "say /fps");
        Assert.Contains("Client Version: 1.1012", play.Seen);
        Assert.Contains("Character Position: ", play.Seen);
        Assert.Contains("Average FPS: ", play.Seen);
    }

    [Fact]
    public void J18_CommandListsFollowTheRole()
    {
        using Play play = new Play("player");
        // For a player, the user list shows "/p player" but not /kick, and "/commandsadmin" prints
        // no admin commands.
        play.Do("say /commandsuser");
        Assert.Contains("--------- Commands available --------", play.Seen);
        Assert.Contains("/p player", play.Seen);
        Assert.DoesNotContain("/kick", play.Seen);
        play.Do("say /commandsadmin");
        Assert.DoesNotContain("/allclothes", play.Seen);
    }

    [Fact]
    public void J83_AnExchangeWithOneselfIsRefused()
    {
        using Play play = new Play("player");
        // The exchange is refused on the client with a log line, so no exchange offer is sent.
        play.Do("say /exchange player");
        Assert.Contains("You cannot exchange with yourself!", play.Seen);
        Assert.False(play.Sent("CTSCommerce_SendExchangeOfferToPlayer"));
    }
}
