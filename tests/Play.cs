/*
 * Starts one player's game through Host and records what it does: Screen collects the text the
 * Host writes, and Log collects Debug messages, among them the Sent and Received lines that tests
 * search. Do, Until and WalkTo drive the game. Other is a second client that speaks raw JSON over
 * a WebSocket to the same game server. Parallel test runs are turned off because Play resets
 * shared static state: the engine loop, PlayerPrefs and the Debug event. Dispose unhooks the log
 * handler and stops the host.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// One player's game from the start, as the start program runs it, on stand-in servers of its own (free ports).
/// </summary>
public sealed class Play : IDisposable
{
    public readonly StringWriter Screen = new StringWriter();
    /// <summary>
    /// Debug.MessageLogged adds to this list; every reader and writer locks it.
    /// </summary>
    public readonly List<string> Log = new List<string>();
    public readonly Host Host;

    /// <summary>
    /// The engine loop is reset and the log handler hooked before the host starts, so its startup
    /// messages are caught. A new temporary PlayerPrefs file means nothing saved by an earlier test
    /// carries over.
    /// </summary>
    public Play(string login = null)
    {
        EngineLoop.Reset();
        Debug.MessageLogged += Logged;
        Engine.mustNotTryAutoLoginAnymore = false;
        PlayerPrefs.FilePath = Path.GetTempFileName();
        PlayerPrefs.DeleteAll();
        Host = new Host(Screen, "127.0.0.1", 0, 0, true);
        // Waits until an account exists; without a login it stays a guest.
        Assert.True(Until(() => Engine.GetAccount().playername != null));
        if (login != null)
        {
            // The login uses the same text as both username and password.
            Do("type panelLogin/goInputUsername " + login, "type panelLogin/goInputPassword " + login, "click panelLogin/goButtonLogin");
            Assert.True(Until(() => Engine.GetAccount().playername == login && !Engine.GetAccount().hasRole(EnumUserRole.GUEST)));
        }
    }

    public string Seen => Screen.ToString();

    public void Do(params string[] commands)
    {
        foreach (string command in commands)
        {
            Host.Execute(command);
        }
    }

    /// <summary>Runs frames in real time until the condition holds (false after the seconds).</summary>
    public bool Until(Func<bool> condition, float seconds = 5)
    {
        // Checks the condition, then runs 0.05 seconds; with the default 5 seconds that is 100
        // checks, plus one last check at the end.
        for (float waited = 0; waited < seconds; waited += 0.05f)
        {
            if (condition())
            {
                return true;
            }
            Host.RunSeconds(0.05f);
        }
        return condition();
    }

    /// <summary>Walks Mine along the floor with the arrow keys, once it has landed, until it stands at x.</summary>
    public void WalkTo(float x)
    {
        // Walking starts only once Mine stands within 0.01 of the floor.
        Assert.True(Until(() => CharacterContainer.Mine && Mathf.Abs(CharacterContainer.Mine.transform.position.y - GameScene.FLOOR) < 0.01f));
        string key = x > CharacterContainer.Mine.transform.position.x ? "RightArrow" : "LeftArrow";
        Do("hold " + key);
        // Stops within 0.2 of x, or after 600 frames, and then releases the key.
        for (int frame = 0; frame < 600 && Mathf.Abs(CharacterContainer.Mine.transform.position.x - x) > 0.2f; frame++)
        {
            Host.Frame();
        }
        Do("release " + key);
    }

    /// <summary>Another player on the same servers: a plain client of the wire protocol.</summary>
    public Other Join(string login = null)
    {
        // Join returns only once this client shows the other player's character.
        Other other = new Other(Host.Servers, login);
        Assert.True(Until(() => other.Name != null && CharacterContainer.Find(other.Name)));
        return other;
    }

    private void Logged(string text, LogType type)
    {
        lock (Log)
        {
            Log.Add(text);
        }
    }

    public bool Sent(string type)
    {
        lock (Log)
        {
            // Matches the start of a logged JSON line, so type must be the whole type name.
            return Log.Exists(line => line.StartsWith("Sent {\"type\":\"" + type + "\""));
        }
    }

    public void Dispose()
    {
        Debug.MessageLogged -= Logged;
        Host.Dispose();
    }
}

public sealed class Other : IDisposable
{
    private readonly ClientWebSocket socket = new ClientWebSocket();
    /// <summary>
    /// The receive thread fills this queue and nothing removes from it, so Wait searches every
    /// message since the connection was made.
    /// </summary>
    public readonly ConcurrentQueue<JObject> Received = new ConcurrentQueue<JObject>();
    public string Name;

    public Other(StandInServers servers, string login)
    {
        // The receive thread starts before the login, so the join message that follows it is not
        // missed.
        socket.ConnectAsync(new Uri(servers.GameUrl), CancellationToken.None).Wait();
        new Thread(Receive) { IsBackground = true }.Start();
        if (login != null)
        {
            // Logs in through the HTTP API to get a JWT, which is then sent over the socket.
            string reply = new HttpClient().PostAsync(servers.ApiBaseUrl + "auth/login?from=game",
                new StringContent(JsonConvert.SerializeObject(new { username = login, password = login, hwid = "1" }))).Result.Content.ReadAsStringAsync().Result;
            Send(new CTSLoginFromJWT { Jwt = (string)JObject.Parse(reply)["result"]["jwt"] });
            Wait(m => (string)m["type"] == "STCJoinRoom" && (string)m["data"]["Username"] == login);
        }
        // A guest's name comes from the first join message.
        Name = login ?? (string)Wait(m => (string)m["type"] == "STCJoinRoom")["data"]["Username"];
    }

    public void Send(object message)
    {
        // Each message is wrapped as {type, data}, with the C# class name as its type.
        string text = JsonConvert.SerializeObject(new { type = message.GetType().Name, data = message });
        socket.SendAsync(new ArraySegment<byte>(Encoding.UTF8.GetBytes(text)), WebSocketMessageType.Text, true, CancellationToken.None).Wait();
    }

    /// <summary>The first message received (since the start) that fits, within 5 seconds.</summary>
    public JObject Wait(Func<JObject, bool> fits)
    {
        // 100 tries of 50 ms give the 5 seconds.
        for (int i = 0; i < 100; i++)
        {
            JObject found = Received.FirstOrDefault(fits);
            if (found != null)
            {
                return found;
            }
            Thread.Sleep(50);
        }
        throw new TimeoutException("No such message; received: " + string.Join("\n", Received));
    }

    public JObject Wait(string type)
    {
        return Wait(m => (string)m["type"] == type);
    }

    /// <summary>
    /// Adds up the received parts until EndOfMessage, then parses the text as one JSON object.
    /// </summary>
    private void Receive()
    {
        byte[] buffer = new byte[65536];
        StringBuilder text = new StringBuilder();
        try
        {
            while (socket.State == WebSocketState.Open)
            {
                WebSocketReceiveResult result = socket.ReceiveAsync(new ArraySegment<byte>(buffer), CancellationToken.None).Result;
                text.Append(Encoding.UTF8.GetString(buffer, 0, result.Count));
                if (result.EndOfMessage)
                {
                    Received.Enqueue(JObject.Parse(text.ToString()));
                    text.Clear();
                }
            }
        }
        catch (Exception e) when (e is AggregateException || e is ObjectDisposedException) // closed, or disposed by the test
        {
        }
    }

    public void Dispose()
    {
        // Disposing the socket ends the receive loop through the exception caught there.
        socket.Dispose();
    }
}
