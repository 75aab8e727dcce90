// Stand-in for the game's two servers, started together on 127.0.0.1 only: the game server (WebSocket on
// gamePort, path "/") and the website API (HTTP on apiPort, POST /api/auth/login).
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.WebSockets;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Servers;

public class StandInServers : IDisposable
{
    private readonly StandInAccounts accounts;
    private readonly StandInJwt jwt = new StandInJwt();
    private readonly GameServer game;
    private readonly WebsiteApi api;
    private WebApplication gameApp;
    private WebApplication apiApp;

    /// <param name="gamePort">port of the game server (0: any free port, read GamePort after Start)</param>
    /// <param name="apiPort">port of the website API (0: any free port, read ApiPort after Start)</param>
    /// <param name="accountsFile">the accounts; default: accounts.json beside this assembly</param>
    public StandInServers(int gamePort, int apiPort, string accountsFile = null)
    {
        GamePort = gamePort;
        ApiPort = apiPort;
        accountsFile ??= Path.Combine(Path.GetDirectoryName(typeof(StandInServers).Assembly.Location), "accounts.json");
        accounts = new StandInAccounts(accountsFile);
        game = new GameServer(accounts, jwt);
        api = new WebsiteApi(accounts, jwt);
    }

    public int GamePort { get; private set; }

    public int ApiPort { get; private set; }

    public string ApiBaseUrl
    {
        get { return "http://127.0.0.1:" + ApiPort + "/api/"; }
    }

    public string GameUrl
    {
        get { return "ws://127.0.0.1:" + GamePort + "/"; }
    }

    /// <summary>The game server: send any game class to a player, a room or everyone.</summary>
    public GameServer Game
    {
        get { return game; }
    }

    public StandInAccounts Accounts
    {
        get { return accounts; }
    }

    public void Start()
    {
        gameApp = CreateApp(GamePort);
        gameApp.UseWebSockets();
        gameApp.Run(async context =>
        {
            if (context.Request.Path != "/" || !context.WebSockets.IsWebSocketRequest)
            {
                context.Response.StatusCode = 404;
                return;
            }
            using (WebSocket socket = await context.WebSockets.AcceptWebSocketAsync())
            {
                await game.RunConnectionAsync(socket);
            }
        });
        apiApp = CreateApp(ApiPort);
        apiApp.Run(api.HandleAsync);

        gameApp.StartAsync().GetAwaiter().GetResult();
        apiApp.StartAsync().GetAwaiter().GetResult();
        GamePort = new Uri(gameApp.Urls.First()).Port;
        ApiPort = new Uri(apiApp.Urls.First()).Port;
        Console.WriteLine("[game]    listening on " + GameUrl);
        Console.WriteLine("[api]     listening on " + ApiBaseUrl + " (accounts: " + string.Join(", ", accounts.All.Select(a => a.username + " " + a.role)) + ")");
    }

    public bool HandleConsoleLine(string line)
    {
        return game.HandleConsoleLine(line);
    }

    public void Dispose()
    {
        game.Stop();
        foreach (WebApplication app in new[] { gameApp, apiApp })
        {
            if (app != null)
            {
                app.StopAsync().GetAwaiter().GetResult();
                ((IAsyncDisposable)app).DisposeAsync().AsTask().GetAwaiter().GetResult();
            }
        }
        gameApp = null;
        apiApp = null;
    }

    private static WebApplication CreateApp(int port)
    {
        WebApplicationBuilder builder = WebApplication.CreateEmptyBuilder(new WebApplicationOptions());
        builder.WebHost.UseKestrelCore();
        builder.WebHost.ConfigureKestrel(options => options.Listen(IPAddress.Loopback, port));
        return builder.Build();
    }
}
