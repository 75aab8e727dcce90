/*
 * Reads the settings, sends the engine's console output to start.log unless --verbose is given,
 * and drives one Host from the main thread. A background thread queues console lines. The main
 * loop takes at most one command per pass, runs it, then runs one real-time frame, so the game
 * keeps running while nothing is typed.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Threading;
using UnityEngine;

/// <summary>
/// Starts the stand-in servers (unless they already run) and one player's game, runs its frames in real time and
/// reads the player's commands from the console. The engine's log goes to start.log (--verbose: to the console).
/// Settings: --host (GAME_SERVER_HOST, 127.0.0.1), --port (GAME_SERVER_PORT, 9875), --api-port (GAME_API_PORT, 9876),
/// --prefs (UNITY_PLAYERPREFS_PATH, playerprefs.json), --no-servers.
/// </summary>
public static class Program
{
    public static int Main(string[] args)
    {
        string host = Setting(args, "--host", "GAME_SERVER_HOST", "127.0.0.1");
        int gamePort = int.Parse(Setting(args, "--port", "GAME_SERVER_PORT", "9875"));
        int apiPort = int.Parse(Setting(args, "--api-port", "GAME_API_PORT", "9876"));
        PlayerPrefs.FilePath = Setting(args, "--prefs", "UNITY_PLAYERPREFS_PATH", "playerprefs.json");

        // Captured before the redirect below, so Host's screen stays on the real console while
        // later Console.WriteLine output goes to the log.
        TextWriter screen = Console.Out;
        if (Array.IndexOf(args, "--verbose") < 0)
        {
            // Synchronized because console output may come from the servers' connection tasks as
            // well as this thread.
            Console.SetOut(TextWriter.Synchronized(new StreamWriter("start.log") { AutoFlush = true }));
        }

        BlockingCollection<string> commands = new BlockingCollection<string>();
        // Background, so a thread still blocked in ReadLine does not keep the process alive after
        // Main returns.
        Thread reader = new Thread(() =>
        {
            string line;
            while ((line = Console.In.ReadLine()) != null)
            {
                commands.Add(line);
            }
            // End of input, such as a closed pipe, becomes quit and ends the loop.
            commands.Add("quit");
        }) { IsBackground = true };

        using (Host game = new Host(screen, host, gamePort, apiPort, Array.IndexOf(args, "--no-servers") < 0))
        {
            screen.WriteLine(Host.HELP);
            reader.Start();
            while (!EngineLoop.QuitRequested)
            {
                // TryTake does not block, so frames keep running while no command waits.
                if (commands.TryTake(out string command))
                {
                    try
                    {
                        if (!game.Execute(command))
                        {
                            break;
                        }
                    }
                    catch (Exception e)
                    {
                        // A failing command, such as an unknown object, is reported and the loop
                        // goes on.
                        screen.WriteLine("Error: " + e.Message);
                    }
                }
                game.RunSeconds(Host.FRAME_SECONDS);
            }
        }
        return 0;
    }

    private static string Setting(string[] args, string option, string environmentVariable, string defaultValue)
    {
        int index = Array.IndexOf(args, option);
        // An option given last with no value falls through: "--port" alone gives GAME_SERVER_PORT,
        // or else 9875.
        if (index >= 0 && index + 1 < args.Length)
        {
            return args[index + 1];
        }
        return Environment.GetEnvironmentVariable(environmentVariable) ?? defaultValue;
    }
}
