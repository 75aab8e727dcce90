using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using TMPro;
using UnityEngine;
using Object = UnityEngine.Object;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Unity's part for one player: the scene, the frames, the player's input as typed commands, and what the
/// screen would show (the chat log, alerts, and on request the texts under an object).
/// </summary>
public class Host : IDisposable
{
    public const float FRAME_SECONDS = 1f / 60f;

    public const string HELP = "Commands: say <text> | type <object> <text> | click <object> | key <KeyCode> | hold <KeyCode> | release <KeyCode>"
        + " | wait <seconds> | show <object> | server <STCName> {json} | server @<player> <STCName> {json} | help | quit"
        + "\n<object> is a name or a path such as panelLogin/goInputUsername.";

    public StandInServers Servers { get; private set; }
    private readonly TextWriter screen;
    private string printedChatLog = "";
    private string printedAlert;

    /// <param name="host">the game server's address (a setting; 127.0.0.1 here)</param>
    /// <param name="startServers">start the stand-in servers in this process, unless their ports are taken</param>
    public Host(TextWriter screen, string host, int gamePort, int apiPort, bool startServers)
    {
        this.screen = screen;
        if (startServers)
        {
            try
            {
                Servers = new StandInServers(gamePort, apiPort);
                Servers.Start();
                gamePort = Servers.GamePort;
                apiPort = Servers.ApiPort;
            }
            catch (IOException)
            {
                Servers = null;
                screen.WriteLine("The stand-in servers already run on these ports: joining them.");
            }
        }
        CommonSettings.ENV = "DEVELOPMENT";
        CommonSettings.EXTERNAL_ADRESS = host;
        CommonSettings.EXTERNAL_ADRESS_2 = host;
        CommonSettings.SOCKET_SERVER_PORT = gamePort;
        CommonSettings.API_WEBSITE_BASE_URL = "http://" + host + ":" + apiPort + "/api/";
        GameScene.Register();
        UnityEngine.SceneManagement.SceneManager.LoadScene(0);
        Frame();
    }

    public void Frame()
    {
        EngineLoop.Frame(FRAME_SECONDS);
        PrintScreen();
    }

    /// <summary>Frames in real time, so that the servers' answers arrive as they would.</summary>
    public void RunSeconds(float seconds)
    {
        for (float t = 0; t < seconds && !EngineLoop.QuitRequested; t += FRAME_SECONDS)
        {
            Frame();
            System.Threading.Thread.Sleep((int)(FRAME_SECONDS * 1000));
        }
    }

    /// <summary>Runs one typed command; false for quit.</summary>
    public bool Execute(string line)
    {
        string[] words = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
        string rest = words.Length > 1 ? line.Trim().Substring(words[0].Length).Trim() : "";
        switch (words.Length > 0 ? words[0] : "")
        {
            case "":
                break;
            case "say":
                Type(CanvasInterface.Instance.goInputMessage, rest);
                PressAndRelease(KeyCode.Return);
                break;
            case "type":
                Type(Require(words[1]), words.Length > 2 ? words[2] : "");
                Frame();
                break;
            case "click":
                Click(Require(rest));
                break;
            case "key":
                PressAndRelease(Enum.Parse<KeyCode>(rest));
                break;
            case "hold":
                Input.PressKey(Enum.Parse<KeyCode>(rest));
                Frame();
                break;
            case "release":
                Input.ReleaseKey(Enum.Parse<KeyCode>(rest));
                Frame();
                break;
            case "wait":
                RunSeconds(float.Parse(rest, System.Globalization.CultureInfo.InvariantCulture));
                break;
            case "show":
                Show(Require(rest));
                break;
            case "server":
                if (Servers == null || !Servers.HandleConsoleLine(rest))
                {
                    screen.WriteLine("Not sent: the stand-in servers run in another process, or the line is not \"STCName {json}\".");
                }
                break;
            case "quit":
                return false;
            default:
                screen.WriteLine(HELP);
                break;
        }
        return !EngineLoop.QuitRequested;
    }

    /// <summary>A name, or a path of names from any object down its children.</summary>
    public static GameObject Find(string path)
    {
        string[] names = path.Split('/');
        foreach (Transform start in Object.FindObjectsByType<Transform>().Where(t => t.name == names[0]))
        {
            Transform found = start;
            for (int i = 1; i < names.Length && found != null; i++)
            {
                Transform parent = found; // the nearest of the same name, e.g. a panel's own button before its cells'
                found = found.GetComponentsInChildren<Transform>(true).Where(t => t.name == names[i] && t != parent).OrderBy(Depth).FirstOrDefault();
            }
            if (found != null)
            {
                return found.gameObject;
            }
        }
        return null;
    }

    private static int Depth(Transform t)
    {
        return t.parent == null ? 0 : 1 + Depth(t.parent);
    }

    private GameObject Require(string path)
    {
        return Find(path) ?? throw new ArgumentException("No object " + path);
    }

    /// <summary>An object of the map (with a collider) is clicked with the mouse; a UI object is pressed and released.</summary>
    private void Click(GameObject go)
    {
        if (go.GetComponents<Collider2D>().Length > 0)
        {
            Input.mousePosition = Camera.main.WorldToScreenPoint(go.transform.position);
            Input.SetMouseButton(0, true);
            Frame();
            Input.SetMouseButton(0, false);
            Frame();
            return;
        }
        EventTrigger trigger = go.GetComponents<EventTrigger>().FirstOrDefault();
        trigger?.OnPointerDown(new PointerEventData(EventSystem.current));
        EventSystem.current?.SetSelectedGameObject(null); // the press takes the focus from a text field, as in Unity
        go.GetComponentInChildren<Button>().onClick.Invoke();
        trigger?.OnPointerUp(new PointerEventData(EventSystem.current));
        Frame();
    }

    private static void Type(GameObject go, string text)
    {
        InputField inputField = go.GetComponent<InputField>();
        if (inputField != null)
        {
            inputField.text = text;
        }
        else
        {
            go.GetComponentInChildren<TMP_InputField>().text = text;
        }
        EventSystem.current.SetSelectedGameObject(go);
    }

    private void PressAndRelease(KeyCode key)
    {
        Input.PressKey(key);
        Frame();
        Input.ReleaseKey(key);
        Frame();
    }

    private void Show(GameObject go)
    {
        CanvasGroup group = go.GetComponent<CanvasGroup>();
        screen.WriteLine("[" + go.name + "]" + (go.activeInHierarchy ? "" : " (inactive)") + (group != null && group.alpha == 0 ? " (hidden)" : "")
            + (go.GetComponents<Collider2D>().Length > 0 ? " at " + go.transform.position : "")); // a body in the map: where it is
        foreach (Text text in go.GetComponentsInChildren<Text>(true))
        {
            screen.WriteLine("  " + text.name + ": " + text.text);
        }
        foreach (TMP_Text text in go.GetComponentsInChildren<TMP_Text>(true))
        {
            screen.WriteLine("  " + text.name + ": " + StripTags(text.text));
        }
        foreach (InputField field in go.GetComponentsInChildren<InputField>(true))
        {
            screen.WriteLine("  " + field.name + ": " + field.text);
        }
    }

    private void PrintScreen()
    {
        if (CanvasInterface.Instance)
        {
            string chatLog = CanvasInterface.Instance.goScrollView.GetComponentInChildren<TMP_InputField>().text;
            if (chatLog != printedChatLog)
            {
                string[] printed = printedChatLog.Split('\n');
                string[] lines = chatLog.Split('\n');
                int firstNew = lines.Length - 1;
                while (firstNew > 0 && !(lines[firstNew - 1] == printed[printed.Length - 1]))
                {
                    firstNew--;
                }
                foreach (string line in lines.Skip(firstNew))
                {
                    screen.WriteLine(StripTags(line));
                }
                printedChatLog = chatLog;
            }
        }
        PanelAlert alert = PanelAlert.Instance;
        string alertText = alert && !alert.IsHidden() ? alert.goAlertMessage.GetComponent<Text>().text : null;
        if (alertText != printedAlert && alertText != null)
        {
            screen.WriteLine("[alert] " + alertText);
        }
        printedAlert = alertText;
    }

    private static string StripTags(string text)
    {
        return Regex.Replace(text ?? "", "</?(color|b|i|u|s|link|size|sprite)(=[^>]*)?>", "");
    }

    public void Dispose()
    {
        Engine.Main?.DisconnectSocket();
        Servers?.Dispose();
    }
}
