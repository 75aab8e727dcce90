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

    public const string HELP = "Commands: say <text> | type <object> <text> | click <object> | key <KeyCode> | hold <KeyCode|object> | release <KeyCode|object>"
        + " | hover <object> | drag <object> <x> <y> | joystick <object> <x> <y> <seconds> | keyboard <text> | link <object> <shown text>"
        + " | wait <seconds> | show <object> | server <STCName> {json} | server @<player> <STCName> {json} | help | quit"
        + "\n<object> is a name or a path such as panelLogin/goInputUsername.";

    public StandInServers Servers { get; private set; }
    private readonly TextWriter screen;
    private string printedChatLog = "";
    private string printedAlert;
    private GameObject hovered;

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
            case "release":
                // A key, or a UI object pressed and released as a finger does (pointer down, up).
                bool hold = words[0] == "hold";
                if (Enum.TryParse(rest, out KeyCode key))
                {
                    (hold ? (Action<KeyCode>)Input.PressKey : Input.ReleaseKey)(key);
                }
                else if (hold)
                {
                    GameObject pressed = Require(rest);
                    Send<IPointerDownHandler>(pressed, Pointer(pressed), (h, p) => h.OnPointerDown(p));
                }
                else
                {
                    GameObject lifted = Require(rest);
                    Send<IPointerUpHandler>(lifted, Pointer(lifted), (h, p) => h.OnPointerUp(p));
                }
                Frame();
                break;
            case "hover":
                Hover(Require(rest));
                break;
            case "drag":
                string[] by = words[2].Split(' ');
                Drag(Require(words[1]), new Vector2(Number(by[0]), Number(by[1])));
                break;
            case "joystick":
                string[] move = words[2].Split(' ');
                Joystick joystick = Require(words[1]).GetComponent<Joystick>();
                joystick.SetInput(new Vector2(Number(move[0]), Number(move[1])));
                RunSeconds(Number(move[2]));
                joystick.SetInput(Vector2.zero);
                Frame();
                break;
            case "keyboard":
                TouchScreenKeyboard keyboard = TouchScreenKeyboard.Opened ?? throw new ArgumentException("No on-screen keyboard is open");
                keyboard.text = rest;
                keyboard.status = TouchScreenKeyboard.Status.Done;
                TouchScreenKeyboard.Opened = null; // Done closes it
                Frame();
                break;
            case "link":
                ClickLink(Require(words[1]), words.Length > 2 ? words[2] : "");
                break;
            case "wait":
                RunSeconds(Number(rest));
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

    private static float Number(string text)
    {
        return float.Parse(text, System.Globalization.CultureInfo.InvariantCulture);
    }

    /// <summary>Where the object is on the screen: an object of a canvas is there already; one of the map, through the camera.</summary>
    private static Vector2 ScreenPoint(GameObject go)
    {
        return go.GetComponentInParent<Canvas>() ? (Vector2)go.transform.position : (Vector2)Camera.main.WorldToScreenPoint(go.transform.position);
    }

    private static PointerEventData Pointer(GameObject go)
    {
        return new PointerEventData(EventSystem.current) { position = ScreenPoint(go), pointerCurrentRaycast = new RaycastResult { gameObject = go } };
    }

    /// <summary>A pointer event to the handlers of the nearest object, from this one up, that has one, as Unity's event system sends it.</summary>
    private static void Send<T>(GameObject go, PointerEventData pointer, Action<T, PointerEventData> call) where T : IEventSystemHandler
    {
        T nearest = go.GetComponentInParent<T>();
        foreach (T handler in nearest != null ? ((Component)(object)nearest).GetComponents<T>() : new T[0])
        {
            call(handler, pointer);
        }
    }

    /// <summary>The pointer moves onto the object (exit from the last one, enter on this one), and the mouse with it.</summary>
    private void Hover(GameObject go)
    {
        PointerEventData pointer = Pointer(go);
        if (hovered)
        {
            Send<IPointerExitHandler>(hovered, pointer, (h, p) => h.OnPointerExit(p));
        }
        hovered = go;
        Input.mousePosition = pointer.position;
        Send<IPointerEnterHandler>(go, pointer, (h, p) => h.OnPointerEnter(p));
        Frame();
    }

    /// <summary>A finger's drag by (x, y) on the screen in ten frames: down, begin drag, drag, end drag, up; the mouse follows it, held.</summary>
    private void Drag(GameObject go, Vector2 by)
    {
        PointerEventData pointer = Pointer(go);
        Vector2 from = pointer.position;
        Input.mousePosition = from;
        Input.SetMouseButton(0, true);
        Send<IPointerDownHandler>(go, pointer, (h, p) => h.OnPointerDown(p));
        Send<IBeginDragHandler>(go, pointer, (h, p) => h.OnBeginDrag(p));
        Frame();
        for (int step = 1; step <= 10; step++)
        {
            pointer.position = from + by * step / 10f;
            Input.mousePosition = pointer.position;
            Send<IDragHandler>(go, pointer, (h, p) => h.OnDrag(p));
            Frame();
        }
        Send<IEndDragHandler>(go, pointer, (h, p) => h.OnEndDrag(p));
        Send<IPointerUpHandler>(go, pointer, (h, p) => h.OnPointerUp(p));
        Input.SetMouseButton(0, false);
        Frame();
    }

    /// <summary>A click on the link of a text, found by its shown text, at the middle of its first character.</summary>
    private void ClickLink(GameObject go, string shownText)
    {
        TMP_Text text = go.GetComponentInChildren<TMP_Text>();
        TMP_LinkInfo link = text.textInfo.linkInfo.FirstOrDefault(l => l.GetLinkText() == shownText);
        if (link.GetLinkText() != shownText)
        {
            throw new ArgumentException("No link " + shownText + " in " + go.name);
        }
        TMP_CharacterInfo first = text.textInfo.characterInfo[link.linkTextfirstCharacterIndex];
        PointerEventData pointer = Pointer(text.gameObject);
        pointer.position = text.transform.TransformPoint((first.bottomLeft + first.topRight) / 2);
        Send<IPointerClickHandler>(text.gameObject, pointer, (h, p) => h.OnPointerClick(p));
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
