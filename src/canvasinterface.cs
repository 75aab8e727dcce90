/*
 * Drives the in-game HUD as a scene singleton: Start wires every panel, sound and recharge button,
 * FixedUpdate turns the three joysticks into movement, throw and zoom state, and Update handles
 * keyboard-layout detection, the Enter key, chat history browsing, the typing indicator and the
 * native mobile keyboard. Chat text typed in goInputMessage or the mobile keyboard goes to
 * onClickSendMessage, which strips tags and tries role-gated slash commands, each sent to the
 * server through Engine.Main.SendClass. When no command matched, the text goes out as a plain room
 * message once energy has been paid. Incoming lines arrive through AddCanalMessage, which appends
 * a timestamped, channel-coloured line to a TMP log capped at 2000 characters. A throttled event
 * banner is recomputed from the next event's start time on every frame.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using DG.Tweening;
using Newtonsoft.Json;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class CanvasInterface : MonoBehaviour
{
    /// <summary>
    /// Assigned in both Awake and Start, so if several instances exist, the last one to run either
    /// method is the one other code reaches. The internal setter keeps outside assemblies from
    /// reassigning it.
    /// </summary>
    public static CanvasInterface Instance { get; internal set; }
    
    
    /// <summary>
    /// Read through GetComponent and GetComponentInChildren. goScrollView must contain the
    /// TMP_InputField used as the chat log, and goInputMessage must contain a legacy InputField.
    /// goEnergyBar and goLifeBar need an Image whose fillAmount shows the ratio, and may also have
    /// a Text label.
    /// </summary>
    public GameObject goScrollView, goInputMessage, goButtonSendMessage, goButtonTriggerMessageField, goEnergyBar, goLifeBar;

    public GameObject goButtonRechargeEnergyTechtron;
    public GameObject goButtonLogin;

    public GameObject goTextNameMap, goTextLocal, goTextGameTotalPlayersOnline;
    /// <summary>
    /// Last value given to SetGameCounterTotalOnlinePlayers. onClickSendMessage reads it so that a
    /// non-staff /global, /world or /all goes out only while fewer than 10 players are online.
    /// </summary>
    private int gameTotalPlayersCount = 0;
    public GameObject goTextUsername;
    public GameObject goTextExperience;
    public GameObject goTextExperienceLevel;
    public GameObject goTextLevelNumber;
    public GameObject goTextExperienceNumber;
    public GameObject goImageExperienceProgress;
    public GameObject goThrowBallButton;
    public GameObject goSkillsPanel;
    public GameObject goInventoryButton, goKnowledgesButton;

    public GameObject goPanelButtonsGuest, goPanelLogin, goPanelWardrobe, goPanelTop;

    // Event Container
    public GameObject goGameEventInfoContainer;

    /// <summary>
    /// Compared with gameEventCurrentStatus so that the sentence alert for "starting" and "ending"
    /// fires once when the phase is entered, not on every banner refresh.
    /// </summary>
    private string EVENT_STATUS_STARTING = "starting";
    private string EVENT_STATUS_IN_PROGRESS = "inprogress";
    private string EVENT_STATUS_ENDING = "ending";
    private string EVENT_STATUS_ENDED = "ended";
    // KEYBOARD MOBILE
    public string currentMobileTabletMessage = "";

    // UI BUTTONS TO OPEN PANELS
    public GameObject goButtonOpenWardrobe;
    public GameObject goButtonOpenWorldMap;
    public GameObject goButtonOpenLogin;
    public GameObject goButtonOpenQuests;
    public GameObject goButtonOpenInventory;
    public GameObject goButtonOpenHelpBook;
    public GameObject goButtonOpenAchievements;
    public GameObject goButtonSoundOn, goButtonSoundOff;

    // Arrow left right
    public GameObject buttonMoveLeft;
    public GameObject buttonMoveRight;
    public GameObject buttonMoveUp;
    public GameObject mobileControls;

    /// <summary>
    /// panelLogin is used without a null check by Update, for Enter on its username and password
    /// fields, and by SetModeRole, so it must be assigned in the scene.
    /// </summary>
    public PanelButtonsGuest panelButtonsGuest;
    public PanelRegister panelRegister;
    public PanelLogin panelLogin;
    public PanelAlert panelAlert;
    /// <summary>
    /// Does nothing when no alert panel is assigned. Unity's bool conversion also treats a
    /// destroyed panel as absent.
    /// </summary>
    public void Alert(string message) {
        if(panelAlert) panelAlert.ShowWithMessage(message);
    }

    public PanelProfilPlayerCharacter panelCharacterProfil;

    public PanelSpecialMapInfo panelSpecialMapInfo;
    public PanelInventory panelInventory;
    public PanelSelectSeeds panelSelectSeeds;

    public PanelTop panelTop;

    /// <summary>
    /// FixedUpdate polls all three: the movement stick only on its horizontal axis, the throw stick
    /// on its full direction, and the zoom stick only on its vertical axis.
    /// </summary>
    public VariableJoystick variableJoystick, variableJoystickThrowBall, variableJoystickZoom;

    /// <summary>
    /// Normalized throw-stick direction from the previous FixedUpdate. A throw is triggered when
    /// the stick goes back to zero while this value is still non-zero, and the throw uses this
    /// direction.
    /// </summary>
    private Vector2 lastFrameThrowBallDirection = Vector2.zero; 
    /// <summary>
    /// Direction captured at the last throw trigger. GetThrowBallInterfaceDirection returns it
    /// until the next trigger, and it stays zero until the first throw.
    /// </summary>
    private Vector2 lastTriggerThrowBallDirection = Vector2.zero; 


    Coroutine joysticksAnimationCoroutine = null;
    public const string COLOR_SYSTEM = "purple";
    public const string COMMAND_EXCHANGE = "/exchange";
    public const string COMMAND_PRIVATE_MESSAGE = "/p";
    public const string COMMAND_PRIVATE_MESSAGE2 = "/message";
    public const string COMMAND_SLEEP = "/sleep";
    public const string COMMAND_DORMIR = "/dormir";
    public const string COMMAND_VERSION = "/version";
    public const string COMMAND_VERSION2 = "/v";
    public const string COMMAND_POSITION = "/pos";
    public const string COMMAND_FPS = "/fps";
    public const string COMMAND_STAFF_MESSAGE = "/staff";
    public const string COMMAND_GLOBAL_MESSAGE = "/global";
    public const string COMMAND_WORLD_MESSAGE = "/world";
    public const string COMMAND_ALL_MESSAGE = "/all";
    public const string COMMAND_KICK = "/kick";
    /// <summary>
    /// Scales the zoom stick's vertical value into a per-fixed-step zoom change. For example, a
    /// full push of 1.0 adds 4 pixels per unit on each FixedUpdate, and a half pull of -0.5 removes
    /// 2.
    /// </summary>
    private const int ZOOM_SPEED_MULTIPLIER_MOBILE = 4;
    public const string COMMAND_TP_P2P = "/tp";
    public const string COMMAND_TP_MAP = "/tpmap";
    public const string COMMAND_JAIL = "/jail";
    public const string COMMAND_SET_COLOR = "/setcolor <playername> red";
    public const string COMMAND_SET_COLOR2 = "/color <playername> red";
    public const string COMMAND_SET_BLUE = "/setblue";
    public const string COMMAND_SET_BLUE2 = "/blue";
    public const string COMMAND_SET_RED = "/setred";
    public const string COMMAND_SET_RED2 = "/red";
    public const string COMMAND_SET_GREEN = "/setgreen";
    public const string COMMAND_SET_GREEN2 = "/green";
    public const string COMMAND_SET_YELLOW = "/setyellow";
    public const string COMMAND_SET_YELLOW2 = "/yellow";
    public const string COMMAND_SET_MAGIC_INSECT = "/setmagicinsect";

    public const string COMMAND_SET_SIZE_BIG = "/big";
    public const string COMMAND_SET_SIZE_SMALL = "/small";
    public const string COMMAND_SET_SIZE = "/setsize <playername> 0.5";
    public const string COMMAND_SET_SIZE2 = "/size <playername> 0.5";
    public const string COMMAND_SET_OPACITY = "/setopacity";
    public const string COMMAND_SET_OPACITY2 = "/opacity";
    public const string COMMAND_SET_FLIP = "/setflip";
    public const string COMMAND_SET_FLIP2 = "/flip";

    public const string COMMAND_ADD_RPC = "/addrpc";
    public const string COMMAND_ADD_PNJ = "/addpnj";
    public const string COMMAND_ADD_BOT = "/addbot";
    public const string COMMAND_REMOVE_BOT = "/delbot";
    public const string COMMAND_RECORD_BOT = "/recordbot";
    public const string COMMAND_END_RECORD_BOT = "/endrecordbot";
    public const string COMMAND_PLAY_RECORD_BOT = "/playbot";
    public const string COMMAND_STOP_RECORD_BOT = "/stopbot";

    public const string COMMAND_SET_PLAYER_TEAM_COLOR = "/team";
    public const string COMMAND_START_EVENT = "/startevent";
    public const string COMMAND_END_EVENT = "/endevent";
    public const string COMMAND_STOP_EVENT = "/stopevent";
    public const string COMMAND_SHOW_EVENT_SCORE = "/showscore";
    public const string COMMAND_ADD_POINTS_EVENT = "/addpoints";

    public const string COMMAND_TESTING_DISCUSSION = "/testtext";
    public const string COMMAND_TESTING_XP = "/testxp";
    public const string COMMAND_TESTING_METEO = "/testmeteo";
    public const string COMMAND_RAIN_GIFT = "/raingift";

    public const string COMMAND_TRIGGER_PLAY_REVIEW = "/triggerplayreview";
    public const string COMMAND_TRIGGER_ANDROID_NOTIF = "/triggerandroidnotif";

    public const string COMMAND_GET_SKIN_SETTINGS = "/getskinsettings";
    public const string COMMAND_GET_SKIN_CONFIG = "/getskinconfig";
    /// <summary>
    /// Holds messages that were actually sent or executed, with consecutive duplicates skipped.
    /// Update browses it with the Up and Down arrows, using the index and the saved draft below.
    /// </summary>
    private readonly List<string> chatHistory = new List<string>();
    /// <summary>
    /// -1 means the player is not browsing history. Any other value indexes chatHistory, and a
    /// successful send resets it to -1.
    /// </summary>
    private int chatHistoryIndex = -1;
    /// <summary>
    /// The draft text that was in the field when browsing began. It is restored when Down moves
    /// past the newest history entry.
    /// </summary>
    private string currentEditingMessageBeforeHistory = "";

    /// <summary>
    /// Sets the singleton before any Start runs, so other components can reach Instance from their
    /// own Start.
    /// </summary>
    void Awake()
    {
        Instance = this;
    }
    /// <summary>
    /// Order matters here. The energy bar is reset first, the chat log gets its welcome text, the
    /// listeners are attached, and Refresh fills the labels from the account last. The listeners
    /// are added with AddListener, so they are attached once for each time Start runs.
    /// </summary>
    void Start()
    {
        Instance = this;
        // With ratio 0, SetEnergyBar may activate the recharge button when the account has at
        // least 10 techtron. The recharge block further down sets it inactive again.
        SetEnergyBar(0);
        // Replaces the whole chat log with the welcome text. AddCanalMessage later appends to
        // whatever this field holds.
        goScrollView.GetComponentInChildren<TMP_InputField>().text = Translate.Get("Welcome");
        goButtonSendMessage.GetComponent<Button>().onClick.AddListener(() =>
        {
            onClickSendMessage();
        });
        // Optional button. When it is assigned, it opens the native keyboard through
        // onClickTriggerMessageField.
        if(goButtonTriggerMessageField)
        {
            goButtonTriggerMessageField.GetComponentInChildren<Button>().onClick.AddListener(() =>
            {
                onClickTriggerMessageField();
            });
        }
        // The throw button does not throw. It toggles the engine's cursor-hit mode.
        goThrowBallButton.GetComponentInChildren<Button>().onClick.AddListener(() =>
        {
            Engine.Main.ToggleCursorHit();
        });

        // Guests get the login panel toggled instead of the wardrobe. For other roles the wardrobe
        // toggles first and its state is read afterwards: if it is now hidden, the zoom is reset;
        // if it is now shown, it is refreshed and the view zooms to the maximum with a forced
        // reset.
        goButtonOpenWardrobe.GetComponentInChildren<Button>().onClick.AddListener(() =>
        {
            if (Engine.GetAccount().hasRole(EnumUserRole.GUEST))
            {
                goPanelLogin.GetComponent<PanelBase>().Toggle();
                return;
            }

            goPanelWardrobe.GetComponentInChildren<PanelWardrobe>().Toggle();

            if (
                goPanelWardrobe.GetComponent<PanelWardrobe>().IsHidden()
            )
            {
                Engine.Main.ResetRealGameAreaZoomPixelsPerUnit();
                return;
            }

            goPanelWardrobe.GetComponentInChildren<PanelWardrobe>().Refresh();

            Engine.Main.SetGameAreaZoomPixelsPerUnit(Engine.Main.MAX_ZOOM_PIXELS_PER_UNIT, forceResetZoom:true);
        });

        // Each optional panel button toggles its singleton panel and then calls Refresh, even on
        // the click that hides it. A click does nothing if that panel's Instance does not exist.
        if(goButtonOpenWorldMap) {
            goButtonOpenWorldMap.GetComponentInChildren<Button>().onClick.AddListener(() =>
            {
                if(PanelWorldMap.Instance) {
                    PanelWorldMap.Instance.Toggle();
                    PanelWorldMap.Instance.Refresh();
                }
            });
        }

        if(goButtonOpenQuests) {
            goButtonOpenQuests.GetComponentInChildren<Button>().onClick.AddListener(() =>
            {
                if(PanelQuests.Instance) {
                    PanelQuests.Instance.Toggle();
                    PanelQuests.Instance.Refresh();
                }
            });
        }
        
        if(goButtonOpenInventory) {
            goButtonOpenInventory.GetComponentInChildren<Button>().onClick.AddListener(() =>
            {
                if(PanelInventory.Instance) {
                    PanelInventory.Instance.Toggle();
                    PanelInventory.Instance.Refresh();
                }
            });
        }   

        if(goButtonOpenHelpBook) {
            goButtonOpenHelpBook.GetComponentInChildren<Button>().onClick.AddListener(() =>
            {
                if(PanelHelpBook.Instance) {
                    PanelHelpBook.Instance.Toggle();
                    PanelHelpBook.Instance.Refresh();
                }
            });
        }

        if(goKnowledgesButton) {
            goKnowledgesButton.GetComponentInChildren<Button>().onClick.AddListener(() =>
            {
                // Searches the scene for a PanelKnowledges on every click. The null-conditional
                // call makes the click a no-op when there is none.
                FindFirstObjectByType<PanelKnowledges>()?.Toggle();
            });
        }

        if(goButtonOpenAchievements) {
            goButtonOpenAchievements.GetComponentInChildren<Button>().onClick.AddListener(() =>
            {
                if(PanelAchievements.Instance) {
                    PanelAchievements.Instance.Toggle();
                }
            });
        }
        
        // Button Login Toggle
        if(goButtonOpenLogin) {
            goButtonOpenLogin.GetComponentInChildren<Button>().onClick.AddListener(() =>
            {
                CanvasInterface.Instance.panelLogin.Toggle();
            });
        }

        // The two sound buttons swap with each other. Each sets the global AudioListener.volume to
        // 1 or 0 and leaves only the opposite button active.
        if(goButtonSoundOn) {
            goButtonSoundOn?.GetComponentInChildren<Button>().onClick.AddListener(() =>
            {
                AudioListener.volume = 1;
                goButtonSoundOn?.SetActive(false);
                goButtonSoundOff?.SetActive(true);
            });
        }
        if(goButtonSoundOff) {
            goButtonSoundOff?.GetComponentInChildren<Button>().onClick.AddListener(() =>
            {
                AudioListener.volume = 0;
                goButtonSoundOn?.SetActive(true);
                goButtonSoundOff?.SetActive(false);
            });
        }

        // Recharge Buttton
        if(goButtonRechargeEnergyTechtron) {
            // Spends techtron through the engine. SetEnergyBar decides whether the button is
            // visible.
            goButtonRechargeEnergyTechtron.GetComponentInChildren<Button>().onClick.AddListener(() =>
            {
                Engine.Main.BuyRechargeEnergyByTechtron();
            });
            // Starts hidden even if the SetEnergyBar(0) call above just showed it. Later
            // SetEnergyBar calls decide its visibility.
            goButtonRechargeEnergyTechtron.SetActive(false);
        }

        // Buttons inputs move for mobile
        if(mobileControls) {
            // Removed whenever it is assigned. The move and jump checks compare their button
            // references with null, and in Unity that comparison is also true for destroyed
            // objects.
            Destroy(mobileControls.gameObject);
        }

        // Fills the map label, username, placeholder, level labels and feature-gated buttons from
        // the current account.
        Refresh();
    }

    /// <summary>
    /// Keeps no coroutine handle, so calling it again while an animation runs starts a second,
    /// overlapping one.
    /// </summary>
    public void startJoysticksAnimation () 
    {
        StartCoroutine(IEAnimationJoysticks());
    }

    /// <summary>
    /// Waits 0.5 s, then switches all three joysticks five times between Fixed and Floating for 0.5
    /// s each. That is about 5.5 s in total, and the joysticks end in Floating mode.
    /// </summary>
    IEnumerator IEAnimationJoysticks()
    {
        yield return new WaitForSeconds(.5f);
        for(int i = 0; i < 5; i++)
        {
            variableJoystick.SetMode(JoystickType.Fixed);
            variableJoystickThrowBall.SetMode(JoystickType.Fixed);
            variableJoystickZoom.SetMode(JoystickType.Fixed);
            yield return new WaitForSeconds(.5f);
            variableJoystick.SetMode(JoystickType.Floating);
            variableJoystickThrowBall.SetMode(JoystickType.Floating);
            variableJoystickZoom.SetMode(JoystickType.Floating);
            yield return new WaitForSeconds(.5f);
        }
        variableJoystick.SetMode(JoystickType.Floating);
        variableJoystickThrowBall.SetMode(JoystickType.Floating);
        variableJoystickZoom.SetMode(JoystickType.Floating);
        yield return null;
    }


    /// <summary>
    /// The input text as it was at the end of the previous Update. The typing-indicator check
    /// compares its length with the current text to detect a change between empty and non-empty.
    /// </summary>
    private string previousMessageUpdate = "";

    /// <summary>
    /// IsUserWantJump resets this flag when the on-screen jump button is held.
    /// </summary>
    public bool isUserRequestToJump = false;
    /// <summary>
    /// Set by Update the first time A or W (QWERTY) or Q or Z (the other layout) is pressed outside
    /// a text field. Until then isKeyboardTypeDetectedYet stays false.
    /// </summary>
    public bool isKeyboardQwerty;
    public bool isKeyboardTypeDetectedYet;
    /// <summary>
    /// Returns KeyCode.None until the layout is detected, so left-by-letter does nothing until the
    /// first layout key press. After that it returns Q for the non-QWERTY layout and A for QWERTY.
    /// </summary>
    public KeyCode getCharKeyLeft() {
        if (!isKeyboardTypeDetectedYet)
            return KeyCode.None;

        if (!isKeyboardQwerty)
            return KeyCode.Q;
        return KeyCode.A;
    }

    /// <summary>
    /// D and S are in the same place on both layouts, so the right and down keys need no detection.
    /// </summary>
    public KeyCode getCharKeyRight()
    {
        return KeyCode.D;
    }
    /// <summary>
    /// Same detection rule as the left key: None before detection, then Z for the non-QWERTY layout
    /// and W for QWERTY.
    /// </summary>
    public KeyCode getCharKeyUp()
    {
        if (!isKeyboardTypeDetectedYet)
            return KeyCode.None;

        if (!isKeyboardQwerty)
            return KeyCode.Z;
        return KeyCode.W;
    }

    public KeyCode getCharKeyDown()
    {
        return KeyCode.S;
    }

    /// <summary>
    /// Written only in FixedUpdate from the movement joystick's dead-zoned horizontal axis, and
    /// read by IsUserWantGoLeft and IsUserWantGoRight.
    /// </summary>
    private bool isJoystickIsLeft;
    private bool isJoystickIsRight;
    /// <summary>
    /// Set for one fixed step when the throw stick triggers, and cleared at the start of the next
    /// FixedUpdate. IsUserWantThrowBall reads it.
    /// </summary>
    bool isJoystickThrowBallTriggerLastUpdate = false;

    /// <summary>
    /// True if any one source asks for left: the layout-dependent key, a held on-screen left button
    /// (which needs a UIButtonPress component), or the joystick flag.
    /// </summary>
    public bool IsUserWantGoLeft() {
        return (Input.GetKey(getCharKeyLeft()) 
        || (buttonMoveLeft != null && buttonMoveLeft.GetComponent<UIButtonPress>().Pressed)
        || this.isJoystickIsLeft);
    }

    public bool IsUserWantGoRight()
    {
        return (Input.GetKey(getCharKeyRight()) 
        || (buttonMoveRight != null && buttonMoveRight.GetComponent<UIButtonPress>().Pressed)
        || this.isJoystickIsRight);
    }
    /// <summary>
    /// Keyboard only. Neither the joysticks nor the on-screen buttons can request passing below.
    /// </summary>
    public bool IsUserWantPassBelow()
    {
        return Input.GetKey(getCharKeyDown());
    }

    /// <summary>
    /// The on-screen jump button is checked first and also clears isUserRequestToJump. Otherwise
    /// only the layout-dependent up key counts, and the joystick's vertical axis is not consulted.
    /// </summary>
    public bool IsUserWantJump()
    {
        if(buttonMoveUp != null && buttonMoveUp.GetComponent<UIButtonPress>().Pressed) {
            isUserRequestToJump = false;
            return true;
        }
        return Input.GetKey(getCharKeyUp());
    }

    /// <summary>
    /// Space or a throw-stick trigger from the most recent fixed step.
    /// </summary>
    public bool IsUserWantThrowBall() {
        return isJoystickThrowBallTriggerLastUpdate 
        ||
        Input.GetKey(KeyCode.Space);
    }

    /// <summary>
    /// Normalized, so its length is 1, or 0 before the first trigger.
    /// </summary>
    public Vector2 GetThrowBallInterfaceDirection() {
        return lastTriggerThrowBallDirection;
    }

    /// <summary>
    /// A dead zone of ±0.05 applies to the movement and zoom axes. For example, a horizontal value
    /// of -0.03 sets neither left nor right, while -0.2 sets left.
    /// </summary>
    public void FixedUpdate() {
        if(variableJoystick != null) {
            // We use threshold to avoid all joystick problem 
            isJoystickIsLeft = variableJoystick.Horizontal < -0.05f; // add a threshold to avoid bug where is not handle = 0 
            isJoystickIsRight = variableJoystick.Horizontal > 0.05f;
        }

        // The previous trigger is cleared first. Then a trigger happens in two cases, both using
        // the previous step's direction: on release, when the current direction is zero and the
        // previous one was not; or while the stick is held past 0.5 on either axis. For example,
        // holding the stick at (0.8, 0.1) triggers on every fixed step after the first, and
        // letting go triggers once more.
        if(variableJoystickThrowBall != null)
        {
            if(isJoystickThrowBallTriggerLastUpdate) {
                isJoystickThrowBallTriggerLastUpdate = false;
            }

            if(variableJoystickThrowBall.Direction == Vector2.zero && lastFrameThrowBallDirection != Vector2.zero) 
            {
                isJoystickThrowBallTriggerLastUpdate = true;
                lastTriggerThrowBallDirection = lastFrameThrowBallDirection;
            }
            else if(Math.Abs(variableJoystickThrowBall.Direction.x) > .5f || Math.Abs(variableJoystickThrowBall.Direction.y) > .5f) {
                // TO DEBOUNCE ISSUE
                if(lastFrameThrowBallDirection != Vector2.zero)
                {
                    isJoystickThrowBallTriggerLastUpdate = true;
                    lastTriggerThrowBallDirection = lastFrameThrowBallDirection;
                }
            }

            // Stored normalized. Vector2.zero.normalized stays zero, so the release test above
            // still sees a zero after the stick is let go.
            lastFrameThrowBallDirection = variableJoystickThrowBall.Direction.normalized;
        }

        // Both branches apply the same formula, and values inside ±0.05 leave the zoom unchanged.
        // For example, a vertical value of 0.25 adds 1 pixel per unit per fixed step.
        if(variableJoystickZoom != null)
        {
            if(variableJoystickZoom.Vertical < -.05f) {
                Engine.Main.SetGameAreaZoomPixelsPerUnit(Engine.Main.GetGameAreaZoomPixelsPerUnit() + ZOOM_SPEED_MULTIPLIER_MOBILE * variableJoystickZoom.Vertical, false, true);
            }
            else if(variableJoystickZoom.Vertical > 0.05f) {
                Engine.Main.SetGameAreaZoomPixelsPerUnit(Engine.Main.GetGameAreaZoomPixelsPerUnit() + ZOOM_SPEED_MULTIPLIER_MOBILE * variableJoystickZoom.Vertical, false, true);
            }
        }
    }

    /// <summary>
    /// Only a legacy UI InputField counts. A selected TMP_InputField, such as the chat log, returns
    /// false. EventSystem.current must exist.
    /// </summary>
    public static bool IsSelectedInWritableArea ()
    {
        GameObject selectedObject = EventSystem.current.currentSelectedGameObject;
        if (
            selectedObject != null
            && selectedObject.GetComponent<InputField>() != null
        )
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Picks the format from TotalHours, then fills it with the TimeSpan's component fields through
    /// Translate.Get. For example, 26 h 30 m gives "1d 2h 30m", 1 h 5 m 20 s gives "1h 5m 20s", and
    /// 45 m 10 s gives "45m 10s". The day template also receives the seconds value, but it has only
    /// three placeholders.
    /// </summary>
    public string GetCountdownTimeString(TimeSpan timeSpanCountdown)
    {
        string resultString = "";
        // More than 1 day
        if (timeSpanCountdown.TotalHours > 24)
        {
            resultString = Translate.Get("{0}d {1}h {2}m", timeSpanCountdown.Days + "", timeSpanCountdown.Hours + "", timeSpanCountdown.Minutes + "", timeSpanCountdown.Seconds + "");
        }
        // Less Than 1 Day and more than 1 hours
        else if (timeSpanCountdown.TotalHours > 1)
        {
            resultString = Translate.Get("{0}h {1}m {2}s", timeSpanCountdown.Hours + "", timeSpanCountdown.Minutes + "", timeSpanCountdown.Seconds + "");
        }
        // Under 1 hours
        else
        {
            resultString = Translate.Get("{0}m {1}s", timeSpanCountdown.Minutes + "", timeSpanCountdown.Seconds + "");
        }
        return resultString;
    }

    // Cache le GameEventInfo container
    private TextMeshProUGUI cachedGameEventTextComponent = null;
    private DateTime? cachedEventStartDateTime = null;
    private string cachedEventStartDateTimeString = null;
    private string cachedEventName = null;
    private float lastGameEventUpdateTime = 0f;
    private const float GAME_EVENT_UPDATE_INTERVAL = 0.5f; // Update toutes les 0.5 secondes
    private string lastGameEventText = null;
    
    /// <summary>
    /// Update calls this with no argument, and each of those calls is throttled to one recompute
    /// every 0.5 s. Passing new settings stores them, clears the caches and recomputes at once. The
    /// phase comes from diff = start minus now and d = the duration. For example, with d = 600:
    /// diff 120 shows "starts in"; -10 shows "starting"; -300 shows "in progress" with 5 minutes
    /// left; -580 is below -570, so it shows "ending"; -700 shows "finished".
    /// </summary>
    public void RefreshGameEventInfoContainer(RaNextGameEventSettings eventGameSettings = null)
    {
        // Si l'event change ou si c'est un refresh forcé, on reset
        bool forceRefresh = eventGameSettings != null;
        
        // Mettre à jour les settings
        if(eventGameSettings != null)
        {
            NextEventGameSettings = eventGameSettings;
            // Invalider le cache
            cachedEventStartDateTime = null;
            cachedEventStartDateTimeString = null;
            cachedEventName = null;
            lastGameEventText = null;
        }

        // Throttling : ne pas mettre à jour trop souvent sauf si forcé
        if(!forceRefresh && (Time.time - lastGameEventUpdateTime) < GAME_EVENT_UPDATE_INTERVAL)
        {
            return;
        }
        lastGameEventUpdateTime = Time.time;

        // Cache le composant text
        if(cachedGameEventTextComponent == null && goGameEventInfoContainer != null)
        {
            cachedGameEventTextComponent = goGameEventInfoContainer.GetComponentInChildren<TextMeshProUGUI>();
        }
        
        if(cachedGameEventTextComponent == null)
        {
            return;
        }


        // The fallback text. It stays when no event or start string is set, or when parsing
        // throws. It has no placeholders, so string.Format returns the translated text unchanged.
        string gameEventText = string.Format(Translate.Get("In-game events coming soon, please be patient!"));

        if(NextEventGameSettings != null && NextEventGameSettings.startDateTimeStringISO8601 != null)
        {
            // Cache les infos qui changent rarement
            if(cachedEventName == null || forceRefresh)
            {
                // Uses the French title only when the engine language is exactly "fr". Every other
                // language gets the English title.
                cachedEventName = Engine.Main.GetLanguageString() == "fr" ? NextEventGameSettings.title_fr : NextEventGameSettings.title_en;
            }
            
            try
            {
                // Cache le parsing de date
                if(!cachedEventStartDateTime.HasValue || cachedEventStartDateTimeString != NextEventGameSettings.startDateTimeStringISO8601)
                {
                    cachedEventStartDateTime = CommonUtility.ParseStringISO8601ToDateTime(NextEventGameSettings.startDateTimeStringISO8601);
                    cachedEventStartDateTimeString = NextEventGameSettings.startDateTimeStringISO8601;
                }
                
                var startDateTime = cachedEventStartDateTime.Value;
                var timeNow = DateTime.Now;
                TimeSpan diffTimeFromStart = startDateTime - timeNow;
                string countDownToStartString = GetCountdownTimeString(diffTimeFromStart);
                
                // The default label is a weekday name from the current culture plus HH:mm. Starts
                // on or before tomorrow's date become "Tomorrow", and become "Today" when less
                // than 24 h away on the same day of the year. For example, now Monday 10:00 and
                // start Monday 18:00 gives "Today at 18:00", start Tuesday 09:00 gives "Tomorrow
                // at 09:00", and start Thursday gives "Thursday at …".
                string dateText = Translate.Get("{0} at {1}", startDateTime.ToString("dddd"), startDateTime.ToString("HH:mm"));
                
                if(startDateTime.Date <= timeNow.Date.AddDays(1))
                {
                    dateText = Translate.Get("Tomorrow at {0}", startDateTime.ToString("HH:mm"));
                    if(diffTimeFromStart.TotalHours < 24 && startDateTime.DayOfYear == timeNow.DayOfYear) 
                    {
                        dateText = Translate.Get("Today at {0}", startDateTime.ToString("HH:mm"));
                    }
                }
                
                // now minus the end time, made absolute with Duration. During the event this is
                // the time left: for example, 600 s into an event of 900 s gives 300 s.
                TimeSpan diffTimeFromEnd = timeNow - startDateTime.AddSeconds(NextEventGameSettings.durationSeconds);
                TimeSpan timeDone = diffTimeFromEnd.Duration();

                if (goGameEventInfoContainer)
                {
                    if (diffTimeFromStart.TotalSeconds < 0 && diffTimeFromStart.TotalSeconds > -NextEventGameSettings.durationSeconds)
                    {
                        if(diffTimeFromStart.TotalSeconds > -30)
                        {
                            gameEventText = string.Format(Translate.Get("<b>{0}</b> is starting!"), cachedEventName, dateText, countDownToStartString);
                            // The alert fires only on the transition into "starting" or "ending".
                            // "In progress" and "finished" update the status silently, and an
                            // upcoming event resets it to null, so the next event's start alerts
                            // again.
                            if(gameEventCurrentStatus != EVENT_STATUS_STARTING) 
                            {
                                PanelGameSentenceAlert.Instance?.DisplayText(gameEventText);
                            }
                            gameEventCurrentStatus = EVENT_STATUS_STARTING;
                        }
                        else if (diffTimeFromStart.TotalSeconds < -(NextEventGameSettings.durationSeconds - 30))
                        {
                            gameEventText = string.Format(Translate.Get("<b>{0}</b> is ending!"), cachedEventName, dateText, countDownToStartString);
                            if(gameEventCurrentStatus != EVENT_STATUS_ENDING)
                            {
                                PanelGameSentenceAlert.Instance?.DisplayText(gameEventText);
                            }
                            gameEventCurrentStatus = EVENT_STATUS_ENDING;
                        }
                        else 
                        {
                            gameEventText = string.Format(Translate.Get("<b>{0}</b> is in progress, <b>{1}</b> left!"), cachedEventName, GetCountdownTimeString(timeDone));
                            gameEventCurrentStatus = EVENT_STATUS_IN_PROGRESS;
                        }
                    }
                    else if (diffTimeFromStart.TotalSeconds < 0)
                    {
                        gameEventText = string.Format(Translate.Get("<b>{0}</b> is finished!"), cachedEventName, dateText, countDownToStartString);
                        gameEventCurrentStatus = EVENT_STATUS_ENDED;
                    }
                    else
                    {
                        gameEventText = string.Format(Translate.Get("<b>{0}</b> - {1}, starts in <b>{2}</b>"), cachedEventName, dateText, countDownToStartString);
                        gameEventCurrentStatus = null; 
                    }
                }
            }
            catch(Exception e)
            {
                Debug.LogError(e);
                Debug.LogError(NextEventGameSettings?.startDateTimeStringISO8601??"");
            } 
        }

        // Mise à jour du texte seulement si différent pour éviter rebuilds inutiles
        if(lastGameEventText != gameEventText)
        {
            cachedGameEventTextComponent.text = gameEventText;
            lastGameEventText = gameEventText;
        }
    }

    string gameEventCurrentStatus = null;

    /// <summary>
    /// Set only through the argument of RefreshGameEventInfoContainer.
    /// </summary>
    private RaNextGameEventSettings NextEventGameSettings;

    // Cache the input field component to avoid repeated GetComponent calls
    private InputField cachedInputField;
    /// <summary>
    /// Set on the first Update where goInputMessage exists, even if it has no InputField. In that
    /// case cachedInputField stays null and the history and typing-indicator code stays off.
    /// </summary>
    private bool cachedInputFieldInitialized = false;

    /// <summary>
    /// Runs these steps in order: event banner, focus detection, layout detection, deselect and
    /// shortcuts, Enter, history arrows, typing indicator, mobile keyboard. previousMessageUpdate
    /// is saved last so that the next frame compares against this frame's text.
    /// </summary>
    void Update()
    {
        RefreshGameEventInfoContainer();

        // Regarde si on a une gameobject avec iun component input
        GameObject selectedObject = EventSystem.current.currentSelectedGameObject;
        // Captured once at the start of the frame. Selection changes made later in this Update,
        // such as the deselect or the Enter focus below, are seen from the next frame on.
        bool isSelectedInWritableArea =
            selectedObject != null
            && selectedObject.GetComponent<InputField>() != null
        ;

        // Si on a pas detecté le keyboard type
        if(isKeyboardTypeDetectedYet == false && !isSelectedInWritableArea)
        {
            if(Input.GetKeyDown(KeyCode.A) || Input.GetKeyDown(KeyCode.W))
            {
                isKeyboardQwerty = true;
                isKeyboardTypeDetectedYet = true;
            }
            else if(Input.GetKeyDown(KeyCode.Q) || Input.GetKeyDown(KeyCode.Z))
            {
                isKeyboardQwerty = false;
                isKeyboardTypeDetectedYet = true;
            }
        }


        // Si on est pas dans une zone de texte, on deselectionne tout
        if(!isSelectedInWritableArea)
        {
            // Outside text fields, any selected UI object is cleared every frame, so a clicked
            // button does not stay selected. R works as a shortcut for the recharge button while
            // it is visible.
            EventSystem.current.SetSelectedGameObject(null);
            if(goButtonRechargeEnergyTechtron && goButtonRechargeEnergyTechtron.activeSelf)
            {
                ShortcutManager.ListenForShortcutOnClick(goButtonRechargeEnergyTechtron, KeyCode.R);
            }
            ShortcutManager.ListenForShortcutTooltipSourceHandler();
        }
    

        // Handle Input Text Message Shortcut
        if( Input.GetKeyDown(KeyCode.Return) 
        )
        {
            // If typing in a message, send it
            if(selectedObject == goInputMessage)
            {
                onClickSendMessage();
                Engine.Main.FocusGameView();
            }
            else if(selectedObject == panelLogin.goInputUsername || selectedObject == panelLogin.goInputPassword) 
            {
                panelLogin.ClickLogin();
                Engine.Main.FocusGameView();
            }
            else 
            {
                EventSystem.current.SetSelectedGameObject(goInputMessage.gameObject, null);
            }
        }

        // Handle Message History Navigation with Up/Down arrows
        if (!cachedInputFieldInitialized && goInputMessage != null)
        {
            cachedInputField = goInputMessage.GetComponent<InputField>();
            cachedInputFieldInitialized = true;
        }
        
        if (selectedObject == goInputMessage && cachedInputField != null)
        {
            // Navigate backward in history with UP arrow
            if (Input.GetKeyDown(KeyCode.UpArrow) && chatHistory.Count > 0)
            {
                if (chatHistoryIndex == -1)
                {
                    currentEditingMessageBeforeHistory = cachedInputField.text;
                    chatHistoryIndex = chatHistory.Count - 1;
                }
                else if (chatHistoryIndex > 0)
                {
                    chatHistoryIndex--;
                }
                cachedInputField.text = chatHistory[chatHistoryIndex];
                cachedInputField.caretPosition = cachedInputField.text.Length;
            }
            // Navigate forward in history with DOWN arrow
            else if (Input.GetKeyDown(KeyCode.DownArrow) && chatHistoryIndex != -1)
            {
                chatHistoryIndex++;
                if (chatHistoryIndex >= chatHistory.Count)
                {
                    chatHistoryIndex = -1;
                    cachedInputField.text = currentEditingMessageBeforeHistory;
                }
                else
                {
                    cachedInputField.text = chatHistory[chatHistoryIndex];
                }
                cachedInputField.caretPosition = cachedInputField.text.Length;
            }
        }


        // Sends CTSWritingRoomMessage only when the text changes between empty and non-empty
        // compared with the previous frame, not on every keystroke. IsMobile is always false from
        // this path.
        if( CharacterContainer.Mine != null
        && cachedInputField != null
        )
        {
            int currentlen = cachedInputField.text.Length;
            int prevlen = this.previousMessageUpdate.Length;

            if(prevlen <= 0 && currentlen > 0)
            {
                // start writing
                CharacterContainer.Mine.SetIsWriting(true);
                Engine.Main.SendClass<CTSWritingRoomMessage>(new CTSWritingRoomMessage(){IsMobile=false,IsWriting=true});
            }
            else if (prevlen > 0 && currentlen <= 0)
            {
                // finish writing;
                CharacterContainer.Mine.SetIsWriting(false);
                Engine.Main.SendClass<CTSWritingRoomMessage>(new CTSWritingRoomMessage(){IsMobile=false,IsWriting=false});
            }
        }

        // Attention keyboard is always null in webgl/editor
        if(keyboard != null)
        {
            if (keyboard.status == TouchScreenKeyboard.Status.Done && keyboard.text != "")
            {
                currentMobileTabletMessage = keyboard.text;
                onClickSendMessage(currentMobileTabletMessage);
                keyboard.text = "";
                currentMobileTabletMessage = "";
                keyboard = null;
            }
            else
            {
                currentMobileTabletMessage = keyboard.text;
            }
        }

        // Use cached component for previousMessageUpdate update
        if(cachedInputField != null)
        {
            previousMessageUpdate = cachedInputField.text;
        }
    }

    /// <summary>
    /// Fonction appelée par les boutons Bot
    /// </summary>
    public void PrepareTemplateMessageAndFocus(string templateMessage)
    {
        goInputMessage.GetComponent<InputField>().text = templateMessage;
        goInputMessage.GetComponent<InputField>().ActivateInputField();
        goInputMessage.GetComponent<InputField>().Select();
        goInputMessage.GetComponent<InputField>().MoveTextEnd(false);
    }

    /// <summary>
    /// The ratio is expected in 0–1 and drives the fill. The label shows ratio × 100 as an
    /// unformatted number, for example 0.25 gives "25". A missing Text label throws inside the try
    /// and is ignored. The recharge button is shown at a ratio of 0.4 or below when the account has
    /// at least 10 techtron: 0.35 with 12 techtron shows it, 0.35 with 5 hides it.
    /// </summary>
    public void SetEnergyBar(float ratio)
    {
        if(goEnergyBar) 
        {
            goEnergyBar.GetComponentInChildren<Image>().fillAmount = ratio;
            try {
                goEnergyBar.GetComponentInChildren<Text>().text = (ratio * 100) + "";
            }
            catch {

            }
            if(goButtonRechargeEnergyTechtron != null)
            {
                if (ratio <= .4f && Engine.GetAccount().techtron >= 10)
                {
                    goButtonRechargeEnergyTechtron.SetActive(true);
                    return;
                }
                goButtonRechargeEnergyTechtron.SetActive(false);
            }
        }
    }
    /// <summary>
    /// Same fill and label behaviour as the energy bar, but goLifeBar must be assigned because it
    /// has no null check.
    /// </summary>
    public void SetLifeBar(float ratio)
    {
        goLifeBar.GetComponentInChildren<Image>().fillAmount = ratio;
        try {
            goLifeBar.GetComponentInChildren<Text>().text = (ratio * 100) + "";
        }
        catch {
            
        }
    }
    private TouchScreenKeyboard keyboard = null;
    /// <summary>
    /// Opens the native keyboard prefilled with the mirrored draft: single line, autocorrected,
    /// limited to 500 characters, with a localized placeholder. Update polls the returned keyboard,
    /// and this method always returns true.
    /// </summary>
    public bool onClickTriggerMessageField()
    {
        keyboard = TouchScreenKeyboard.Open(currentMobileTabletMessage, TouchScreenKeyboardType.Default, autocorrection: true, multiline: false, secure: false, alert: true, Translate.Get("Write your message here"), characterLimit: 500);
        return true;
    }

    public void FreeSomeone(string username)
    {
        // Sends a teleport command that moves the named user to one fixed map and position, with
        // no role check on this side.
        Engine.Main.SendClass<CTSTeleportMapCommand>(new CTSTeleportMapCommand(){Username=username, Map="Map_-2_0", X=7.106f, Y=0.714f});
    }

    /// <summary>
    /// Returns true when a command ran or the message was sent. Commands run before the energy
    /// check, so a matched command still returns true when energy removal fails, but in that case
    /// the input is not cleared and nothing is added to history. An empty message after trimming
    /// and tag stripping returns false and leaves the field as it is.
    /// </summary>
    public bool onClickSendMessage(string optionalOverrideMessage = null)
    {
        string message = goInputMessage.GetComponent<InputField>().text.Trim();
        if (optionalOverrideMessage != null)
        {
            message = optionalOverrideMessage.Trim();
        }

        // Remove Xml Tags <></>
        message = Regex.Replace(message, "<[^>]*>", string.Empty);

        if (message.Length == 0)
        {
            return false;
        }

        bool commandExecuted = false;

        // Splits on single spaces, so repeated spaces give empty tokens: "/p  bob hi" gives ["/p",
        // "", "bob", "hi"] and an empty recipient. Split always returns at least one element.
        List<string> splittedMessage = message.Split(' ').ToList();
        
        string sentence = "";
        if(splittedMessage.Count > 0) {
            sentence = splittedMessage[0];
        }

        string newMessage;

        // The possible messages command are executed only by staff members
        if (
            Engine.GetAccount().role == EnumUserRole.MODO
            || Engine.GetAccount().role == EnumUserRole.SUPERMODO
            || Engine.GetAccount().role == EnumUserRole.ADMIN
            || Engine.GetAccount().role == EnumUserRole.ANIMATOR
        )
        {
            switch (splittedMessage[0])
            {
                case COMMAND_STAFF_MESSAGE:
                    newMessage = message.Replace(splittedMessage[0] + " ", "");
                    Engine.Main.SendClass(new CTSSendStaffMessage() { Message = newMessage });
                    commandExecuted = true;
                    break;
                case COMMAND_ADD_BOT:
                    newMessage = message.Replace(splittedMessage[0] + " ", "");
                    Engine.Main.SendClass(new CTSAddBotRoom() { Playername = newMessage });
                    commandExecuted = true;
                    break;
                case COMMAND_REMOVE_BOT:
                    newMessage = message.Replace(splittedMessage[0] + " ", "");
                    Engine.Main.SendClass(new CTSRemoveBotRoom() { Playername = newMessage });
                    commandExecuted = true;
                    break;
                // Both aliases only write the account's skin config as JSON to the Unity console.
                case COMMAND_ADD_RPC:
                case COMMAND_ADD_PNJ:
                    Debug.Log(JsonConvert.SerializeObject(Engine.GetAccount().SkinConfig));
                    commandExecuted = true;
                    break;
                    
                // Each of these four cases sends the same CTSRemoveBotRoom message, with the rest
                // of the text as the player name.
                case COMMAND_RECORD_BOT:
                    newMessage = message.Replace(splittedMessage[0] + " ", "");
                    Engine.Main.SendClass(new CTSRemoveBotRoom() { Playername = newMessage });
                    commandExecuted = true;
                    break;
                case COMMAND_END_RECORD_BOT:
                    newMessage = message.Replace(splittedMessage[0] + " ", "");
                    Engine.Main.SendClass(new CTSRemoveBotRoom() { Playername = newMessage });
                    commandExecuted = true;
                    break;
                case COMMAND_PLAY_RECORD_BOT:
                    newMessage = message.Replace(splittedMessage[0] + " ", "");
                    Engine.Main.SendClass(new CTSRemoveBotRoom() { Playername = newMessage });
                    commandExecuted = true;
                    break;
                case COMMAND_STOP_RECORD_BOT:
                    newMessage = message.Replace(splittedMessage[0] + " ", "");
                    Engine.Main.SendClass(new CTSRemoveBotRoom() { Playername = newMessage });
                    commandExecuted = true;
                    break;
            }
        }

        // The next possible messages commands message calls actions for everyone
        int minSizeCommands = 2;
        int minSizeCommandsStrictly = 3;

        // The configured command table gets the full text first, then a match on the first token
        // for the sender's role. A non-null result counts as executed without clearing a match
        // from the block above.
        ChatCommandSettings.SetCurrentUserCommand(message);
        commandExecuted = ChatCommandSettings.TryExecuteAnyMatchingCommand(sentence, Engine.GetAccount().role) != null || commandExecuted;

        // The roles nest: admin is inside moderator, which is inside staff. ANIMATOR is staff
        // only, and ADMINTECH is in none of these groups.
        EnumUserRole currentRole = Engine.GetAccount().role;
        bool isAdmin = currentRole == EnumUserRole.ADMIN;
        bool isModerator = isAdmin || currentRole == EnumUserRole.SUPERMODO || currentRole == EnumUserRole.MODO;
        bool isStaff = isModerator || currentRole == EnumUserRole.ANIMATOR;

        // Admin only commands
        if (isAdmin)
        {
            // These admin commands run only on this client: a test Android notification, the
            // in-app review flow, or the skin config JSON written to the console.
            switch (splittedMessage[0])
            {
                case COMMAND_TRIGGER_ANDROID_NOTIF:
                    AndroidCustomNotificationsManager.TriggerTestNotification();
                    commandExecuted = true;
                    break;
                case COMMAND_TRIGGER_PLAY_REVIEW:
                    PlayInAppReview.GetInstance().DisplayReviewRequestFlow();
                    commandExecuted = true;
                    break;
                case COMMAND_GET_SKIN_SETTINGS:
                case COMMAND_GET_SKIN_CONFIG:
                    {
                        var jsonSetting = JsonConvert.SerializeObject(Engine.GetAccount().SkinConfig);
                        Debug.Log("Skin Settings JSON below:");
                        Debug.Log(jsonSetting);
                        commandExecuted = true;
                    }
                    break;
            }
        }

        // Moderator/Admin commands
        if (isModerator)
        {
            switch (splittedMessage[0])
            {
                case COMMAND_TP_P2P:
                    // Needs "/tp from to". With fewer tokens, the List indexer throws
                    // ArgumentOutOfRangeException, which nothing in this method catches.
                    Engine.Main.SendClass(new CTSTeleportP2PCommand() { UsernameFrom = splittedMessage[1], UsernameTo = splittedMessage[2] });
                    commandExecuted = true;
                    break;
                case COMMAND_TP_MAP:
                    // Sends "/tpmap user map" as a teleport to position 0, 0 on that map.
                    Engine.Main.SendClass(new CTSTeleportMapCommand() { Username = splittedMessage[1], Map = splittedMessage[2], X = 0, Y = 0 });
                    commandExecuted = true;
                    break;
                case COMMAND_SET_BLUE:
                case COMMAND_SET_BLUE2:
                    if(splittedMessage.Count < minSizeCommands) {
                        splittedMessage.Insert(1, Engine.GetAccount().playername);
                    }
                    // The colour effects send a hex string: blue #0000FF, red #FF0000, green
                    // #00FF00, yellow #FFFF00.
                    Engine.Main.SendClass(new CTSApplyEffect() { Username=splittedMessage[1], characterEffect = new CharacterEffect(){ EffectType = ApplyEffectType.SET_COLOR, stringValue="#0000FF"}});
                    commandExecuted = true;
                    break;
                case COMMAND_SET_RED:
                case COMMAND_SET_RED2:
                    if(splittedMessage.Count < minSizeCommands) {
                        splittedMessage.Insert(1, Engine.GetAccount().playername);
                    }
                    Engine.Main.SendClass(new CTSApplyEffect() { Username=splittedMessage[1], characterEffect = new CharacterEffect(){ EffectType = ApplyEffectType.SET_COLOR, stringValue="#FF0000"}});
                    commandExecuted = true;
                    break;
                case COMMAND_SET_GREEN2:
                case COMMAND_SET_GREEN:
                    if(splittedMessage.Count < minSizeCommands) {
                        splittedMessage.Insert(1, Engine.GetAccount().playername);
                    }
                    Engine.Main.SendClass(new CTSApplyEffect() { Username=splittedMessage[1], characterEffect = new CharacterEffect(){ EffectType = ApplyEffectType.SET_COLOR, stringValue="#00FF00"}});
                    commandExecuted = true;
                    break;
                case COMMAND_SET_YELLOW2:
                case COMMAND_SET_YELLOW:
                    if(splittedMessage.Count < minSizeCommands) {
                        splittedMessage.Insert(1, Engine.GetAccount().playername);
                    }
                    Engine.Main.SendClass(new CTSApplyEffect() { Username=splittedMessage[1], characterEffect = new CharacterEffect(){ EffectType = ApplyEffectType.SET_COLOR, stringValue="#FFFF00"}});
                    commandExecuted = true;
                    break;
                case COMMAND_SET_MAGIC_INSECT:
                    if(splittedMessage.Count < minSizeCommands) {
                        splittedMessage.Insert(1, Engine.GetAccount().playername);
                    }
                    Engine.Main.SendClass(new CTSApplyEffect() { Username=splittedMessage[1], characterEffect = new CharacterEffect(){ EffectType = ApplyEffectType.SET_MAGIC_INSECT}});
                    commandExecuted = true;
                    break;
                case COMMAND_SET_SIZE_BIG:
                    if(splittedMessage.Count < minSizeCommands) {
                        splittedMessage.Insert(1, Engine.GetAccount().playername);
                    }
                    // /big sets the size factor to 2.0 and /small sets it to 0.25, for the target
                    // or for the sender.
                    Engine.Main.SendClass(new CTSApplyEffect() { Username=splittedMessage[1], characterEffect = new CharacterEffect(){ EffectType = ApplyEffectType.SET_SIZE, floatValue=2.0f}});
                    commandExecuted = true;
                    break;
                case COMMAND_SET_SIZE_SMALL:
                    if(splittedMessage.Count < minSizeCommands) {
                        splittedMessage.Insert(1, Engine.GetAccount().playername);
                    }
                    Engine.Main.SendClass(new CTSApplyEffect() { Username=splittedMessage[1], characterEffect = new CharacterEffect(){ EffectType = ApplyEffectType.SET_SIZE, floatValue=0.25f}});
                    commandExecuted = true;
                    break;
                case COMMAND_SET_OPACITY:
                case COMMAND_SET_OPACITY2:
                    if(splittedMessage.Count < minSizeCommandsStrictly) {
                        splittedMessage.Insert(1, Engine.GetAccount().playername);
                    }
                    // float.Parse uses the current culture, so whether "0.5" or "0,5" is accepted
                    // depends on the device locale. A value that is not a number throws
                    // FormatException.
                    Engine.Main.SendClass(new CTSApplyEffect() { Username=splittedMessage[1], characterEffect = new CharacterEffect(){ EffectType = ApplyEffectType.SET_OPACITY, floatValue=float.Parse(splittedMessage[2])}});
                    commandExecuted = true;
                    break;
                case COMMAND_SET_FLIP:
                case COMMAND_SET_FLIP2:
                    if(splittedMessage.Count < minSizeCommands) {
                        splittedMessage.Insert(1, Engine.GetAccount().playername);
                    }
                    Engine.Main.SendClass(new CTSApplyEffect() { Username=splittedMessage[1], characterEffect = new CharacterEffect(){ EffectType = ApplyEffectType.SET_FLIP_VERTICAL}});
                    commandExecuted = true;
                    break;
            }
        }

        // Exec Moderator/Admin/Animator commands
        if (isStaff)
        {
            // Staff versions of /all, /world and /global send at once, whatever the player count.
            // The everyone-switch below then sees commandExecuted and does not send a second time.
            switch (splittedMessage[0])
            {
                case COMMAND_ALL_MESSAGE:
                case COMMAND_WORLD_MESSAGE:
                case COMMAND_GLOBAL_MESSAGE:
                    //Global
                    newMessage = message.Replace(splittedMessage[0] + " ", "");
                    Engine.Main.SendClass<CTSSendGlobalMessage>(new CTSSendGlobalMessage() { Message = newMessage });
                    commandExecuted = true;
                    break;
                case COMMAND_KICK:
                    // The reason is whatever follows "/kick name ". A bare "/kick bob" matches no
                    // trailing space, so the reason sent is "/kick bob".
                    newMessage = message.Replace(splittedMessage[0] + " " + splittedMessage[1] + " ", "");
                    Engine.Main.SendClass<CTSKickCommand>(new CTSKickCommand() { To = splittedMessage[1], Message=newMessage});
                    commandExecuted = true;
                    break;
                case COMMAND_SET_PLAYER_TEAM_COLOR:
                    Engine.Main.SendClass<CTSSetPlayerTeam>(new CTSSetPlayerTeam() { To = splittedMessage[1], ColorTeam = splittedMessage[2]});
                    commandExecuted = true;
                    break;
                case COMMAND_STOP_EVENT:
                case COMMAND_END_EVENT:
                    Engine.Main.SendClass<CTSEndEvent>(new CTSEndEvent() {});
                    commandExecuted = true;
                    break;
                case COMMAND_START_EVENT:
                    // Takes "/startevent Name Minutes". The name is a single token, and
                    // Convert.ToInt32 throws on a non-numeric duration.
                    Engine.Main.SendClass<CTSStartEvent>(new CTSStartEvent() { Name = splittedMessage[1], DurationMinutes = Convert.ToInt32(splittedMessage[2])});
                    commandExecuted = true;
                    break;
                case COMMAND_SHOW_EVENT_SCORE:
                    Engine.Main.SendClass<CTSScoreEvent>(new CTSScoreEvent() {});
                    commandExecuted = true;
                    break;
                case COMMAND_ADD_POINTS_EVENT:
                    // The argument order is "/addpoints teamColor points".
                    Engine.Main.SendClass<CTSAddPointsEvent>(new CTSAddPointsEvent() { AddedPoints = Convert.ToInt32(splittedMessage[2]), ToTeamColor = splittedMessage[1]});
                    commandExecuted = true;
                    break;
            
            }
        }

        // Execute a World Message
        switch (splittedMessage[0])
        {
            case COMMAND_ALL_MESSAGE:
            case COMMAND_WORLD_MESSAGE:
            case COMMAND_GLOBAL_MESSAGE:
                // Non-staff global messages go out only while fewer than 10 players are online: 9
                // sends the global message, 10 breaks out. In that case commandExecuted stays
                // false, so the text, command word included, is sent as a normal room message.
                if(commandExecuted || gameTotalPlayersCount >= 10)
                    break;
                //Global
                newMessage = message.Replace(splittedMessage[0] + " ", "");
                Engine.Main.SendClass(new CTSSendGlobalMessage() { Message = newMessage });
                commandExecuted = true;
                break;
            case COMMAND_PRIVATE_MESSAGE:
            case COMMAND_PRIVATE_MESSAGE2:
                // Private Message
                if (splittedMessage.Count < 2) break; // no recipient
                newMessage = message.Trim().Replace(splittedMessage[0] + " " + splittedMessage[1] + " ", "");
                Engine.Main.SendClass(new CTSSendPrivateMessage() { To = splittedMessage[1], Message = newMessage });
                AddCanalMessage("To <b>" + splittedMessage[1] + "</b>: " + newMessage, EnumCanalMessageType.PRIVATE_MESSAGE);
                commandExecuted = true;
                break;
            case COMMAND_EXCHANGE:
                // Exchange
                if (splittedMessage.Count < 2) break; // no recipient
                // A self-exchange is refused with an error line. It still counts as executed, so
                // the text is not sent to the room.
                if (splittedMessage[1] == Engine.GetAccount().playername)
                {
                    AddCanalMessage("You cannot exchange with yourself!", EnumCanalMessageType.ERROR);
                    commandExecuted = true;
                    break;
                }

                Engine.Main.SendClass<CTSCommerce_SendExchangeOfferToPlayer>(new CTSCommerce_SendExchangeOfferToPlayer() { playerNameDestOffer = splittedMessage[1] });
                // Opens the exchange panel at once, with an empty offer on both sides and all
                // acceptance flags false, and shows the inventory next to it.
                // PanelExchangePlayers.Instance and PanelInventory.Instance must both exist.
                PanelExchangePlayers.Instance.ShowWithReceiveExchangeOffer(new STCCommerce_SendExchangeOfferToPlayer()
                {
                    isDestAcceptingCurrentOffer = false,
                    isDestDecliningCurrentOffer = false,
                    isSenderAcceptingCurrentOffer = false,
                    isSenderDecliningCurrentOffer = false,
                    itemsDestOffer = new GdbCharacterInventoryItem[] { },
                    itemsSenderOffer = new GdbCharacterInventoryItem[] { },
                    moneyDestOffer = 0,
                    moneySenderOffer = 0,
                    playerNameDestOffer = splittedMessage[1],
                    playerNameSenderOffer = Engine.GetAccount().playername
                });
                PanelInventory.Instance.Show();
                PanelInventory.Instance.Refresh();
                commandExecuted = true;
                break;
            case COMMAND_SLEEP:
            case COMMAND_DORMIR:
            case "zzzzzzzz":
            case "zzzzzzz":
            case "zzzzzz":
            case "zzzzzzzzz":
            case "zzzzzzzzzz":
            case "zzzzzzzzzzz":
            case "zzzzzzzzzzzz":
            case "zzzzzzzzzzzzz":
            case "zzzzzzzzzzzzzz":
            case "/zzzzzzz":
            case "/zzzzzz":
            case "zzzzz":
            case "/zzzzz":
            case "!zzzzz":
            case "zzzz":
            case "/zzzz":
            case "!zzzz":
            case "zzz":
            case "/zzz":
            case "!zzz":
            case "zz":
            case "ZZ":
            case "Zzz":
            case "ZZz":
            case "ZZZ":
            case "ZZzz":
            case "ZZZZ":
                // Every listed alias requests the same "sleep" posture from the server.
                Engine.Main.SendClass<CTSSetPosture>(new CTSSetPosture() { PostureId = "sleep" });
                commandExecuted = true;
                break;
            case "/sit":
            case "/assis":
            case "/asseoir":
            case "/sasseoir":
            case "/assi":
                Engine.Main.SendClass<CTSSetPosture>(new CTSSetPosture() { PostureId = "sit" });
                commandExecuted = true;
                break;
            case COMMAND_VERSION:
            case COMMAND_VERSION2:
                AddCanalMessage("Client Version: " + CommonSettings.VERSION, EnumCanalMessageType.INFO_GAME);
                commandExecuted = true;
                break;
            case COMMAND_POSITION:
                // Requires CharacterContainer.Mine and prints the character's x and y with three
                // decimals.
                string playerPosition = "Character Position: " + CharacterContainer.Mine.transform.position.x.ToString("0.000") + " " + CharacterContainer.Mine.transform.position.y.ToString("0.000");
                AddCanalMessage(playerPosition, EnumCanalMessageType.INFO_GAME);
                commandExecuted = true;
                break;
            case COMMAND_FPS:
                float averageFps = Engine.GetAverageFPSSinceGameStart();
                AddCanalMessage("Average FPS: " + averageFps.ToString("0.00"), EnumCanalMessageType.INFO_GAME);
                commandExecuted = true;
                break;

        }

        // Consume energy, then send the message and clear the input
        if (
            Engine.Main.RemoveMyEnergyFullFlow(CommonSettings.AMOUNT_ENERGY_SEND_MESSAGE)
        )
        {
            // Send Normal message
            if (!commandExecuted)
            {
                // Sends the trimmed, tag-stripped text.
                Engine.Main.SendClass(new CTSSendRoomMessage() { Message = message });
                commandExecuted = true;
            }

            if (commandExecuted)
            {
                if (!string.IsNullOrEmpty(message))
                {
                    // Add to the chat history if it's not empty and differs from the last message
                    if (chatHistory.Count == 0 || chatHistory[chatHistory.Count - 1] != message)
                    {
                        chatHistory.Add(message);
                    }
                }
                chatHistoryIndex = -1;
                currentEditingMessageBeforeHistory = "";
                // Cleared even when the message came from the mobile-keyboard override.
                goInputMessage.GetComponent<InputField>().text = "";
            }
        }
        return commandExecuted;
    }

    public void SetGameCounterTotalOnlinePlayers(int gameTotalPlayers)
    {
        this.gameTotalPlayersCount = gameTotalPlayers;
        if(goTextGameTotalPlayersOnline) {
            // Written as a plain integer through String.Format.
            goTextGameTotalPlayersOnline.GetComponentInChildren<TextMeshProUGUI>().text = String.Format("{0}", gameTotalPlayers);
        }
    }

    internal void SetTechtron(int techtron)
    {
        panelTop.SetTechtron(techtron);
    }

    /// <summary>
    /// Maximum length of the chat log text, markup included. AddCanalMessage trims the oldest lines
    /// above this size.
    /// </summary>
    private const int MaxLength = 2000;

    /// <summary>
    /// The scroll position is checked before appending, then the line is added and a sound plays.
    /// The log is scrolled to the bottom only if it was already within 5 units of the bottom, or
    /// shorter than the viewport. For example, with content 900 high and a viewport of 300, the
    /// bottom is at 600: a position of 597 gives 602 ≥ 600, so it scrolls, while 400 keeps the
    /// user's position.
    /// </summary>
    public void AddCanalMessage(string str, EnumCanalMessageType canal = EnumCanalMessageType.ROOM)
    {
        bool isScrollMaxNecessary = false;

        // CHECK IF IN SCROLLVIEW SCROLLED TO LOW
        TMP_InputField chatLogField = goScrollView.GetComponentInChildren<TMP_InputField>();
        TMP_Text tmpText = chatLogField.textComponent;
        RectTransform rectTextArea = chatLogField.textViewport;
            
        Debug.Log("DebugStep1 ");
        Debug.Log(tmpText.rectTransform.anchoredPosition.y);
        Debug.Log(tmpText.preferredHeight - rectTextArea.rect.height);
        Debug.Log(tmpText.preferredHeight);
        Debug.Log(rectTextArea.rect.height);
        float marginError = 5;
        if(tmpText.rectTransform.anchoredPosition.y + marginError >= tmpText.preferredHeight - rectTextArea.rect.height || tmpText.preferredHeight < rectTextArea.rect.height)
        {
            // we are scrolled down, so we should keep same scroll position
            isScrollMaxNecessary = true;
        }

        DateTime theTime = DateTime.Now;
        // Local time in 24-hour form, two digits each, for example "09:05 ".
        string timeHourString = String.Format("{0:D2}:{1:D2} ",theTime.Hour, theTime.Minute);



        // Each new line is a newline, a grey time stamp, and the text wrapped in the channel's
        // colour tag. The channel text is inserted as given.
        string finalmsg =
        goScrollView.GetComponentInChildren<TMP_InputField>().text
        + "\n" + "<color=#888888>" + timeHourString + "</color>" + "<color=" + GetColorCanal(canal) + ">" + str + "</color>";
        
        // If message too long
        int difOvermax = finalmsg.Length - MaxLength;
        // Keeps the last 2000 characters, then drops everything up to and including the first
        // "</color>\n" so that the log starts on a whole line. For example, 2150 characters drops
        // the first 150, then the partial line that remains.
        if(finalmsg.Length > MaxLength)
        {
            finalmsg = finalmsg.Substring(difOvermax, MaxLength);
            // Cut also at the first remaining line
            string[] cutCharsPattern = {"</color>\n"};
            int indexStart = finalmsg.IndexOf(cutCharsPattern[0]);
            finalmsg = finalmsg.Substring(indexStart + cutCharsPattern[0].Length,finalmsg.Length - indexStart - cutCharsPattern[0].Length);
        }

        // Set af the final message
        goScrollView.GetComponentInChildren<TMP_InputField>().text = finalmsg;
        // Room and far-away room lines play one sound. Every other channel plays the global-or-DM
        // sound.
        PlaySfxByCanal(canal);

        // Deferred to a coroutine because preferredHeight reflects the new text only after TMP has
        // processed it.
        if(isScrollMaxNecessary) {            
            StartCoroutine(IEScrollMax());
        }
    }

    void PlaySfxByCanal(EnumCanalMessageType canal) {
        switch(canal) {
            case EnumCanalMessageType.ROOM:
            case EnumCanalMessageType.ROOM_FAR_AWAY:
            AudioManager.Instance.PlaySfx(EnumSfx.MESSAGE_BUBBLE_ROOM);
            break;
            default:
            AudioManager.Instance.PlaySfx(EnumSfx.MESSAGE_GLOBAL_OR_DM);
            break;
        }

    }
    /// <summary>
    /// Channels not listed keep the default #FFF. TMP colour tags accept both hex values and colour
    /// names.
    /// </summary>
    string GetColorCanal(EnumCanalMessageType canal)
    {
        string colorCanal = "#FFF";
        switch (canal)
        {
            case EnumCanalMessageType.ROOM:
                colorCanal = "#FFF";
                break;
            case EnumCanalMessageType.ROOM_FAR_AWAY:
                colorCanal = "#E5D9FF";
                break;
            case EnumCanalMessageType.GLOBAL:
                colorCanal = "orange";
                break;
            case EnumCanalMessageType.INFO_GAME:
                colorCanal = "#0075A0";
                break;
            case EnumCanalMessageType.PRIVATE_MESSAGE:
                colorCanal = "#00A7E5";
                break;
            case EnumCanalMessageType.ERROR:
                colorCanal = "red";
                break;
            case EnumCanalMessageType.SYSTEM:
                colorCanal = COLOR_SYSTEM;
                break;
        }
        return colorCanal;
    }


    /// <summary>
    /// Waits one fixed step, then moves the text to content height minus viewport height. For
    /// example, 900 − 300 places the text at 600, which shows the last lines.
    /// </summary>
    IEnumerator IEScrollMax()
    {
        // we wait for render
        yield return new WaitForFixedUpdate();
        TMP_InputField chatLogField = goScrollView.GetComponentInChildren<TMP_InputField>();
        TMP_Text tmpText = chatLogField.textComponent;
        RectTransform rectTextArea = chatLogField.textViewport;
        // we set scrollView position to the max
        tmpText.rectTransform.anchoredPosition = new Vector2(tmpText.rectTransform.anchoredPosition.x, tmpText.preferredHeight - rectTextArea.rect.height);
    }

    public void Refresh()
    {
        // Needs goTextNameMap, goTextUsername, the experience objects, goInventoryButton,
        // goKnowledgesButton, goSkillsPanel and FeaturesManager.Instance, none of which are
        // null-checked.
        goTextNameMap.GetComponent<Text>().text = GenerateMapLabel(Engine.GetAccount().roomName);
        goTextUsername.GetComponent<Text>().text = Engine.GetAccount().playername;
        if (goInputMessage)
        {
            goInputMessage.GetComponent<InputField>().placeholder.GetComponent<Text>().text = Translate.Get("Press Enter to write your message, then Enter again to send it...");
        }
        RefreshLevelExpInfos();

        // Feature flags decide whether the inventory and knowledges buttons and the skills bar are
        // shown.
        goInventoryButton.SetActive(FeaturesManager.Instance.InventoryEnabled);
        goKnowledgesButton.SetActive(FeaturesManager.Instance.KnowledgesPanelEnabled);
        goSkillsPanel.SetActive(FeaturesManager.Instance.SkillsBarEnabled);

        // Reactivates the guest-button and login GameObjects. SetModeRole hides them for non-guest
        // roles through the panels' Hide methods.
        goPanelButtonsGuest.SetActive(true);
        goPanelLogin.SetActive(true);
        goTextLocal.SetActive(false);
    }

    /// <summary>
    /// Expects "Name_X_Y": for example, "Forest_3_1" becomes the translated "Forest" followed by "
    /// [3, 1]". A null name gives an empty label, and fewer than three parts throws
    /// IndexOutOfRangeException.
    /// </summary>
    private string GenerateMapLabel(string roomName)
    {
        if(roomName == null) {
            return "";
        }
        string[] splittedString = roomName.Split('_');
        string nameMap = Translate.Get(splittedString[0]);
        nameMap += " [" + splittedString[1] + ", " + splittedString[2] + "]";
        return nameMap;
    }

    /// <summary>
    /// The top panel is always shown. GUEST shows the guest buttons and the login button. Every
    /// other role, whether listed or not, falls to the same branch, which hides the guest buttons,
    /// the login panel and the login button.
    /// </summary>
    internal void SetModeRole(EnumUserRole role)
    {
        panelTop.Show();
        switch (role)
        {
            case EnumUserRole.GUEST:
                panelButtonsGuest.Show();
                if(goButtonOpenLogin) goButtonOpenLogin.SetActive(true);
                break;
            case EnumUserRole.AUTHENTICATED:
            case EnumUserRole.ADMINTECH:
            case EnumUserRole.ADMIN:
            case EnumUserRole.SUPERMODO:
            case EnumUserRole.MODO:
            default:
                panelButtonsGuest.Hide();
                panelLogin.Hide();
                if(goButtonOpenLogin) goButtonOpenLogin.SetActive(false);
                break;
        }
    }

    /// <summary>
    /// Any non-zero gain is announced in the chat, negative values included. The total then
    /// replaces the account XP before the labels are refreshed.
    /// </summary>
    internal void AddXPAndRefreshLabels(int xPTotal, int xPAdded = 0)
    {
        if(xPAdded != 0) {
            AddCanalMessage( String.Format(Translate.Get("You just received {0} XP"), xPAdded), EnumCanalMessageType.INFO_GAME);
        }
        Engine.GetAccount().XP = xPTotal;
        RefreshLevelExpInfos();
    }

    internal void RefreshLevelExpInfos()
    {
        goTextExperience.GetComponent<Text>().text = Engine.GetAccount().XP + " Exp.";
        if(goTextExperienceNumber){
            goTextExperienceNumber.GetComponent<Text>().text = Engine.GetAccount().XP + "";
        }
        goTextExperienceLevel.GetComponent<Text>().text = String.Format( Translate.Get("Level {0}"), Engine.GetAccount().Level);

        if(goTextLevelNumber){
            goTextLevelNumber.GetComponent<Text>().text = Engine.GetAccount().Level + "";
        }

        float progressRatio = 0;
        try
        {
            // Progress within the current level. For example, with the previous threshold at 100,
            // the next at 300 and 250 XP, this gives 150 / 200 = 0.75. The values are floats, so a
            // zero span between thresholds yields NaN or infinity instead of an exception.
            progressRatio = (Engine.GetAccount().XP * 1f - Engine.GetAccount().PreviousLevelXP * 1f) / (Engine.GetAccount().NextLevelXP * 1f - Engine.GetAccount().PreviousLevelXP * 1f);
        }
        catch { }
        goImageExperienceProgress.GetComponent<Image>().fillAmount = progressRatio;

    }


    internal void LevelUpFromSTCLevelUp(STCLevelUp sData)
    {
        // Level 0 is not announced.
        if (sData.Level != 0) AddCanalMessage( String.Format(Translate.Get("Player {0} just reached the level {1}!"),sData.Playername, sData.Level), EnumCanalMessageType.INFO_GAME);
    }
    
    
    /// <summary>
    /// Same test as IsSelectedInWritableArea: true only while a legacy InputField is the selected
    /// object.
    /// </summary>
    public static bool IsUserBusyWithInterfaceInputfield()
    {
        GameObject selectedObject = EventSystem.current.currentSelectedGameObject;
        if (
            selectedObject != null
            && selectedObject.GetComponent<InputField>() != null
        )
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Inverts the EventSystem's default pointer hit test, so it is true when the pointer is over
    /// no UI object.
    /// </summary>
    public static bool IsUserPointerNotOverUI() {
        return !EventSystem.current.IsPointerOverGameObject();
    }

    // Inventory

    internal void RefreshInventory()
    {
        // Delegates to the inventory singleton, which must exist.
        PanelInventory.Instance.Refresh();
    }
}
