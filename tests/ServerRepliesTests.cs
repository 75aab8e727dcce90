/*
 * Checks that server replies reach the player they concern and show up in the client's visible
 * output. A second connection opened with Join sends a message class, and Play.Until polls the
 * client until the expected line appears in Seen. The last test reads the engine's private handler
 * table by reflection and compares it with the names of the STC-prefixed types in the engine's
 * assembly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using TMPro;
using Xunit;

// The replies to the staff's commands, seen by the one they concern, and the sweep: every server message is handed on.
public class ServerRepliesTests
{
    [Fact]
    public void J19_AStaffLineIsSeenByTheStaff()
    {
        using Play play = new Play("modo");
        using Other admin = play.Join("admin");
        // The sender is the other connection, not the client under test, so the line the client
        // sees proves a round trip through the server.
        admin.Send(new CTSSendStaffMessage { Message = "meeting now" });
        Assert.True(play.Until(() => play.Seen.Contains("[Staff] admin: meeting now")));
    }

    [Fact]
    public void J22_ATeamIsTheAccountsAndTheCharactersAndTheEventIsFollowedInTheLogAndTheBanner()
    {
        using Play play = new Play("animator");
        using Other admin = play.Join("admin");
        admin.Send(new CTSSetPlayerTeam { To = "animator", ColorTeam = "red" });
        // Until reports a timeout by returning false instead of throwing, so each poll is wrapped
        // in Assert.True. The character's copy of the team is asserted without waiting only after
        // the account has changed.
        Assert.True(play.Until(() => Engine.GetAccount().ColorEventTeam == "red"));
        Assert.Equal("red", CharacterContainer.Mine.ColorEventTeam);
        Assert.Contains("animator joins the team red", play.Seen);

        // The client types these commands through its own chat, so the animator role of this Play
        // decides whether they are accepted.
        play.Do("say /startevent Race 5");
        Assert.True(play.Until(() => play.Seen.Contains("The event Race starts!")));
        TextMeshProUGUI banner = CanvasInterface.Instance.goGameEventInfoContainer.GetComponentInChildren<TextMeshProUGUI>();
        Assert.Equal("<b>Race</b> is starting!", banner.text);
        play.Do("say /addpoints red 5", "say /showscore");
        Assert.True(play.Until(() => play.Seen.Contains("5 points for the team red (5 in all)") && play.Seen.Contains("Score of the event: {\"red\":5}")));
        play.Do("say /endevent");
        Assert.True(play.Until(() => play.Seen.Contains("The event Race is finished!")));
        // The short wait lets the banner catch up with the log line before its text is read.
        play.Do("wait 0.1");
        Assert.Equal("<b>Race</b> is finished!", banner.text);
    }

    [Fact]
    public void J24_AMuteIsSeenByTheMutedPlayer()
    {
        using Play play = new Play("player");
        using Other modo = play.Join("modo");
        modo.Send(new CTSMuteCommand { Username = "player", TimeSeconds = 30 });
        Assert.True(play.Until(() => play.Seen.Contains("You are muted for 30 seconds by modo")));
    }

    [Fact]
    public void J122_EveryServerMessageIsHandedOn()
    {
        using Play play = new Play();
        // GetField takes the name as a string, so renaming the handler table makes it return null
        // and the test fails with a null reference, not an assertion.
        Dictionary<string, Action<string>> handlers = (Dictionary<string, Action<string>>)typeof(Engine).GetField("handlers", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Engine.Main);
        IEnumerable<string> messages = typeof(Engine).Assembly.GetTypes().Where(type => type.Name.StartsWith("STC")).Select(type => type.Name);
        // The test passes only if every type whose name starts with STC has a handler key of the
        // same name. For example, a new STCFoo class with no handler fails here.
        Assert.DoesNotContain(messages, message => !handlers.ContainsKey(message));
    }
}
