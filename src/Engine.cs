/*
 * Connects the client to the game server and keeps the static Account. A background task receives
 * text frames, joins them into whole messages and puts them on a concurrent queue. Update drains
 * that queue on the main thread, reads each envelope's type and data, and calls the handler that
 * Awake registered through On<T>, keyed by class name. SendClass sends with the same envelope.
 * Update also ticks energy and HP regeneration; the remaining methods push account changes to the
 * HUD, handle purchases and events, and set the camera zoom.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

/// <summary>
/// The game's centre, one in the scene: the player's account, the connection to the game server, and the
/// hand-over of each server message to the code that acts on it (on the main thread, each frame).
/// A message travels as {"type": its class name, "data": its JSON}.
/// </summary>
public partial class Engine : MonoBehaviour
{
    /// <summary>
    /// Set in Awake; other components reach the engine through it.
    /// </summary>
    public static Engine Main;
    /// <summary>
    /// Static, so it outlives scene reloads. While true, TryAutoLogin sends no stored token.
    /// </summary>
    public static bool mustNotTryAutoLoginAnymore;
    public const string KICK_SCENE = "Kick";
    public const string CRAFTABLE_ITEM_BOMB = "bomb";
    public const string CRAFTABLE_ITEM_RECHARGE_ENERGY = "recharge_energy";
    /// <summary>The kick's text, left for the kick scene's PanelKickMessage (null: the default notice).</summary>
    public static string kickMessage;

    /// <summary>
    /// Holds the stored token once TryAutoLogin has sent it.
    /// </summary>
    public string jwt;
    public bool isCursorHitEnabled;
    /// <summary>
    /// Upper zoom bound, in pixels per unit. A higher value draws the world larger.
    /// </summary>
    public float MAX_ZOOM_PIXELS_PER_UNIT = 200;
    private const float MIN_ZOOM_PIXELS_PER_UNIT = 50;
    /// <summary>
    /// One entry per map name; an entry is replaced whenever that map's counter arrives.
    /// </summary>
    public List<SkMapPlayersCounter> mapPlayersCounters = new List<SkMapPlayersCounter>();

    /// <summary>
    /// A fresh Account is created in each Awake, so a scene reload starts at 100 energy and full HP
    /// until the server's data arrives.
    /// </summary>
    private static Account account;
    private static int framesSinceGameStart;
    /// <summary>
    /// Starts at -1 so that Awake records the start time only on the first load. The frame counter
    /// keeps running across reloads.
    /// </summary>
    private static float timeAtGameStart = -1;

    private ClientWebSocket socket;
    private CancellationTokenSource socketCancellation;
    /// <summary>
    /// The receive task's thread fills it and Update drains it on the main thread. A null entry
    /// means the connection ended.
    /// </summary>
    private readonly ConcurrentQueue<string> receivedMessages = new ConcurrentQueue<string>();
    /// <summary>
    /// Makes auto-login run once, on the first Update that sees the socket open.
    /// </summary>
    private bool isConnectedHandled;
    /// <summary>
    /// Handlers keyed by message class name, filled in Awake.
    /// </summary>
    private readonly Dictionary<string, Action<string>> handlers = new Dictionary<string, Action<string>>();
    /// <summary>
    /// The player's own zoom, set only by user zoom changes and brought back by
    /// ResetRealGameAreaZoomPixelsPerUnit.
    /// </summary>
    private float realZoomPixelsPerUnit = 100;
    private float nextEnergyGainTime;
    /// <summary>
    /// Regeneration starts only when Time.time reaches this value.
    /// </summary>
    private float nextHPGainTime; // pushed HP_REGEN_COMBAT_LOCKOUT_SECONDS away by damage

    private void Awake()
    {
        Main = this;
        // Cleared so an old kick text does not carry into the next kick scene.
        kickMessage = null;
        // Energy runs from 0 to 100; the bar shows it divided by 100f.
        account = new Account { Energy = 100, HP = CommonSettings.MAX_PLAYER_HP };
        if (timeAtGameStart < 0)
        {
            timeAtGameStart = Time.realtimeSinceStartup;
        }

        // Each On<T> is keyed by typeof(T).Name, so a second registration for the same class
        // replaces the first.
        On<RaAccountLoadResult>(LoadAccount);
        On<STCJoinRoom>(JoinRoom);
        On<STCLeaveRoom>(message => RemoveCharacter(message.Username));
        On<STCSendRoomMessage>(message =>
        {
            CanvasInterface.Instance.AddCanalMessage("<b>" + message.From + "</b>: " + message.Message, EnumCanalMessageType.ROOM);
            // Someone not in this room still gets the chat line, but no bubble.
            CharacterContainer.Find(message.From)?.ShowBubble(message.Message);
        });
        On<STCSendGlobalMessage>(message => CanvasInterface.Instance.AddCanalMessage("<b>" + message.From + "</b>: " + message.Message, EnumCanalMessageType.GLOBAL));
        On<STCSendPrivateMessage>(message => CanvasInterface.Instance.AddCanalMessage("From <b>" + message.From + "</b>: " + message.Message, EnumCanalMessageType.PRIVATE_MESSAGE));
        On<STCSendPlayerHP>(SetMyHP);
        On<STCAddXP>(message => CanvasInterface.Instance.AddXPAndRefreshLabels(message.XPTotal, message.XPAdded));
        On<STCLevelUp>(LevelUp);
        On<STCKickCommand>(Kick);
        On<STCBuyAndPlaceCraftableItem>(BuyAndPlaceCraftableItem);
        // The game's info, sent as the data classes themselves (as RaAccountLoadResult is): one map's players
        // (on joining, and whenever a map's count changes; the online count is their sum), the next event's settings.
        On<SkMapPlayersCounter>(SetMapPlayersCounter);
        On<RaNextGameEventSettings>(settings => CanvasInterface.Instance.RefreshGameEventInfoContainer(settings));
        On<STCModuleQuests_UpdatePlayerQuestsProgress>(message => account.SetQuestsProgress(message.QuestsProgress));
        On<STCModuleQuests_UpdatePlayerQuestFinished>(message =>
        {
            account.SetQuestsProgress(message.QuestsProgress);
            CanvasInterface.Instance.AddXPAndRefreshLabels(message.xpTotal, message.xpAdded);
        });
        On<STCAchievementsLoadAll>(message => PanelAchievements.Instance.LoadAll(message));
        On<STCAchievementsClaimAchievement>(message => PanelAchievements.Instance.Claimed(message));
        On<STCAchievementsReadyToClaimAchievement>(message => PanelAchievements.Instance.ReadyToClaim(message));
        On<STCCharacterWonItem>(AddWonItem);
        On<STCCrafting_SuccessfullyCraftedItem>(AddCraftedItem);
        // Trades and uses were applied on this side already: only the panels that show them are redrawn.
        On<STCCommerce_BuyItemFromNPC>(message => RefreshIfMine(message.playername, PanelMerchant.Main.Refresh));
        On<STCCommerce_SellItemToNPC>(message => RefreshIfMine(message.playername, PanelMerchant.Main.Refresh));
        On<STCManualUseInventoryItem>(message => RefreshIfMine(message.playername, CanvasInterface.Instance.RefreshInventory));
        On<STCCommerce_SendExchangeOfferToPlayer>(offer => PanelExchangePlayers.Instance.ShowWithReceiveExchangeOffer(offer));
        On<STCCommerce_SendExchangeOfferDecision>(decision => PanelExchangePlayers.Instance.ShowDecision(decision));
        OnMapObjects();
        // Character messages are routed by username. Messages about players not in the room are
        // dropped by the null-conditional call.
        On<STCUpdatePosition>(message => CharacterContainer.Find(message.Username)?.UpdatePosition(message));
        On<STCSendSequencePositions>(message => CharacterContainer.Find(message.Username)?.AddSequencePositions(message.Sequence));
        On<STCThrowBall>(message => CharacterContainer.Find(message.Username)?.ThrowBall(message));
        On<STCSendPlayerSmiley>(message => CharacterContainer.Find(message.From)?.ShowEmoji(message.IndexSmiley));
        On<STCSetPosture>(message => CharacterContainer.Find(message.Playername)?.SetPosture(message.PostureId));
        On<STCApplyEffect>(message => CharacterContainer.Find(message.To)?.ApplyEffect(message));
        On<STCSendSkinConfigUpdate>(message => CharacterContainer.Find(message.Playername)?.UpdateSkinConfig(message.SkinConfig));
        On<STCWritingRoomMessage>(message => CharacterContainer.Find(message.From)?.SetIsWriting(message.IsWriting));
        On<STCSendStaffMessage>(message => CanvasInterface.Instance.AddCanalMessage(string.Format(Translate.Get("[Staff] {0}: {1}"), message.From, message.Message), EnumCanalMessageType.SYSTEM));
        On<STCSetPlayerTeam>(SetPlayerTeam);
        // The banner starts now; the duration in minutes becomes seconds, so 30 gives 1800.
        On<STCStartEvent>(message => ShowEvent(message.Name, message.DurationMinutes * 60, DateTime.Now, "The event {0} starts!"));
        // The end is shown as a start one second in the past with a zero duration.
        On<STCEndEvent>(message => ShowEvent(message.Name, 0, DateTime.Now.AddSeconds(-1), "The event {0} is finished!"));
        On<STCScoreEvent>(message => CanvasInterface.Instance.AddCanalMessage(string.Format(Translate.Get("Score of the event: {0}"), message.DataScore), EnumCanalMessageType.INFO_GAME));
        On<STCAddPointsEvent>(message => CanvasInterface.Instance.AddCanalMessage(string.Format(Translate.Get("{0} points for the team {1} ({2} in all)"), message.AddedPoints, message.TeamColor, message.TotalPoints), EnumCanalMessageType.INFO_GAME));
        On<STCMuteCommand>(message => CanvasInterface.Instance.AddCanalMessage(string.Format(Translate.Get("You are muted for {0} seconds by {1}"), message.TimeSeconds, message.From), EnumCanalMessageType.SYSTEM));
    }

    private void Start()
    {
        // Handlers registered in Awake are in place before the first Update drains any message.
        Connect();
    }

    private void Update()
    {
        framesSinceGameStart++;
        // The open state is polled on the main thread because auto-login reads PlayerPrefs, which
        // Unity allows only there.
        if (socket != null && socket.State == WebSocketState.Open && !isConnectedHandled)
        {
            isConnectedHandled = true;
            TryAutoLogin();
        }
        // Every queued message is handled in the same frame, in arrival order.
        while (receivedMessages.TryDequeue(out string text))
        {
            HandleMessage(text);
        }
        // Energy ticks whether or not the player has joined.
        if (Time.time >= nextEnergyGainTime)
        {
            nextEnergyGainTime = Time.time + CommonSettings.TIME_BETWEEN_EACH_ENERGY_GAIN_LOOP;
            account.AddEnergy(CommonSettings.AMOUNT_ENERGY_GAIN_PER_LOOP);
            CanvasInterface.Instance?.SetEnergyBar(account.Energy / 100f);
        }
        // Regeneration needs a character in the room and stops at the maximum HP. SetMyHP pushes
        // nextHPGainTime ahead on damage. Example: with a gain of 1 per loop and a sit multiplier
        // of 2, sitting restores 2 per loop.
        if (Time.time >= nextHPGainTime && account.HP < CommonSettings.MAX_PLAYER_HP && CharacterContainer.Mine)
        {
            nextHPGainTime = Time.time + CommonSettings.TIME_BETWEEN_EACH_HP_GAIN_LOOP;
            bool isSitting = CharacterContainer.Mine.GetComponent<PlatformerCharacter2DCustom>().IsSitting;
            AddMyHPFullFlow(CommonSettings.AMOUNT_HP_GAIN_PER_LOOP * (isSitting ? CommonSettings.HP_REGEN_SIT_SPEED_MULTIPLIER : 1));
        }
    }

    private void OnDestroy()
    {
        // Cancels the receive task so it queues no sentinel after the engine is gone.
        DisconnectSocket();
    }

    public static Account GetAccount()
    {
        return account;
    }

    // -------------------------------------------------- CONNECTION --------------------------------------------------

    private void Connect()
    {
        socket = new ClientWebSocket();
        socketCancellation = new CancellationTokenSource();
        // Local copies let the task keep using this socket and token after DisconnectSocket clears
        // the field or a later Connect replaces it.
        ClientWebSocket connectingSocket = socket;
        CancellationToken cancellation = socketCancellation.Token;
        // Uses a secure WebSocket only when CommonSettings.ENV is PRODUCTION.
        string scheme = CommonSettings.ENV == "PRODUCTION" ? "wss" : "ws";
        Task.Run(async () =>
        {
            try
            {
                await connectingSocket.ConnectAsync(new Uri(scheme + "://" + CommonSettings.EXTERNAL_ADRESS + ":" + CommonSettings.SOCKET_SERVER_PORT + "/"), cancellation);
            }
            catch (Exception e)
            {
                // A failed connect is only logged. The socket is then not open, so the loop is
                // skipped and the null sentinel below takes the player to the kick scene.
                Debug.LogWarning("Game server unreachable: " + e.Message);
            }
            // Receives in 64 KiB chunks. A longer message arrives as several results, appended
            // until EndOfMessage.
            byte[] buffer = new byte[64 * 1024];
            StringBuilder text = new StringBuilder();
            try
            {
                while (connectingSocket.State == WebSocketState.Open)
                {
                    WebSocketReceiveResult result = await connectingSocket.ReceiveAsync(new ArraySegment<byte>(buffer), cancellation);
                    text.Append(Encoding.UTF8.GetString(buffer, 0, result.Count));
                    if (result.EndOfMessage && result.MessageType == WebSocketMessageType.Text)
                    {
                        // A whole text message is handed to the main thread, and the builder is
                        // reset for the next one.
                        receivedMessages.Enqueue(text.ToString());
                        text.Clear();
                    }
                }
            }
            catch (Exception) when (!cancellation.IsCancellationRequested)
            {
            }
            // DisconnectSocket cancels first, so only an unexpected end of the connection queues
            // the sentinel.
            if (!cancellation.IsCancellationRequested)
            {
                receivedMessages.Enqueue(null); // the server is gone
            }
        });
    }

    public void DisconnectSocket()
    {
        if (socket == null)
        {
            return;
        }
        ClientWebSocket closingSocket = socket;
        // Clearing the field first makes SendClass refuse at once and turns a second call into a
        // no-op.
        socket = null;
        // Cancelling lets the receive loop end without queueing the kick sentinel.
        socketCancellation.Cancel();
        try
        {
            if (closingSocket.State == WebSocketState.Open)
            {
                // Waits up to one second for the close frame to be sent.
                closingSocket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, "", CancellationToken.None).Wait(1000);
            }
        }
        catch (AggregateException)
        {
            // the cancelled receive aborted the socket meanwhile
        }
        // The local copy is disposed whatever state the close left it in.
        closingSocket.Dispose();
    }

    /// <summary>
    /// Sends the message as its class name and its JSON; true when it went to an open connection.
    /// </summary>
    public bool SendClass<T>(T message)
    {
        // Returns false without throwing when there is no open connection, for example before the
        // connect finishes.
        if (socket == null || socket.State != WebSocketState.Open)
        {
            return false;
        }
        // GetType gives the runtime class, so the server sees the concrete message name even when
        // T is a base type.
        string type = message.GetType().Name;
        // The anonymous object serializes to the same {"type", "data"} envelope that HandleMessage
        // reads.
        string text = JsonConvert.SerializeObject(new { type, data = message });
        if (!IsFilteredOutOfLog(type))
        {
            Debug.Log("Sent " + text);
        }
        try
        {
            // Blocks the calling thread until the send completes.
            socket.SendAsync(new ArraySegment<byte>(Encoding.UTF8.GetBytes(text)), WebSocketMessageType.Text, true, CancellationToken.None).Wait();
            return true;
        }
        catch (Exception e)
        {
            Debug.LogWarning("Not sent: " + e.Message);
            return false;
        }
    }

    private static bool IsFilteredOutOfLog(string type)
    {
        // Entries are exact class names with no trimming. With "A, B", only A matches; B does not,
        // because its entry keeps the leading space.
        return CommonSettings.LOG_FILTER_OUT_SOCKET_CLASSES.Split(',').Contains(type);
    }

    private void TryAutoLogin()
    {
        // The empty default means no stored token, and then nothing is sent.
        string token = PlayerPrefs.GetString(Account.PLAYERPREFS_TOKEN_KEY, "");
        if (!mustNotTryAutoLoginAnymore && token != "")
        {
            jwt = token;
            SendClass(new CTSLoginFromJWT { Jwt = token });
        }
    }

    // -------------------------------------------------- SERVER MESSAGES --------------------------------------------------

    private void On<T>(Action<T> handler)
    {
        // The handler parses the data part into T only when a message arrives.
        handlers[typeof(T).Name] = data => handler(JsonConvert.DeserializeObject<T>(data));
    }

    private void HandleMessage(string text)
    {
        // The receive task's null sentinel: the connection is gone. The kick scene loads with
        // kickMessage null, so it shows the default notice.
        if (text == null)
        {
            SceneManager.LoadScene(KICK_SCENE);
            return;
        }
        JObject message = JObject.Parse(text);
        string type = (string)message["type"];
        // A type without a registered handler is still logged, unless filtered, and then ignored.
        if (!IsFilteredOutOfLog(type))
        {
            Debug.Log("Received " + text);
        }
        if (handlers.TryGetValue(type, out Action<string> handler))
        {
            // The data token is written back to text and parsed again into T by the handler.
            handler(message["data"].ToString());
        }
    }

    private void LoadAccount(RaAccountLoadResult result)
    {
        // Most numbers come as strings. The ints are parsed with the current culture, while HP and
        // energy use the invariant culture, so a decimal point is read the same everywhere.
        RaAccountLoadResultCharacter character = result.character;
        account.playername = character.playername;
        // roles must be exactly one EnumUserRole name; any other value throws and stops the
        // loading of the rest.
        account.role = Enum.Parse<EnumUserRole>(character.roles);
        account.money = int.Parse(character.money);
        account.techtron = int.Parse(character.techtron);
        account.XP = int.Parse(character.xp);
        account.Level = int.Parse(character.level);
        account.NextLevelXP = int.Parse(character.next_level_xp);
        account.PreviousLevelXP = int.Parse(character.previous_level_xp);
        account.HP = float.Parse(character.hp, CultureInfo.InvariantCulture);
        account.Energy = float.Parse(character.energy, CultureInfo.InvariantCulture);
        account.gender = int.Parse(character.gender);
        account.SkinConfig = JsonConvert.DeserializeObject<SkSkinConfig>(character.skin_config);
        account.ItemsInventory = JsonConvert.DeserializeObject<List<GdbCharacterInventoryItem>>(character.inventory);
        SvWardrobe wardrobe = new SvWardrobe();
        wardrobe.fillFromApiCall(character.wardrobe);
        // The wardrobe is filled from the API text, then exported using the role and the parsed
        // rank.
        account.Wardrobe = wardrobe.exportToSocket(account.role, int.Parse(character.rank));
        account.SetQuestsProgress(character.character_quests.ToObject<List<GdbCharacterQuest>>());
        // The pending method is read once and then cleared, so a later token login is recorded as
        // auto_jwt.
        GameAnalytics.Record("login_success", "method", AnalyticsTracker.PendingLoginMethod ?? "auto_jwt");
        AnalyticsTracker.PendingLoginMethod = null;
    }

    private void JoinRoom(STCJoinRoom join)
    {
        // While the account has no name, any join counts as the player's own, so the first join
        // after login becomes Mine.
        bool isMine = account.playername == null || join.Username == account.playername;
        if (isMine)
        {
            // Only when there is no Mine yet, that is, on entering the game rather than on
            // changing rooms.
            if (!CharacterContainer.Mine)
            {
                CanvasInterface.Instance.startJoysticksAnimation(); // entering the game: the joysticks' hint
            }
            // the login or a new room: the server sends everyone in the room again (the guest's character goes too)
            ClearRoomObjects();
            account.playername = join.Username;
            account.role = (EnumUserRole)join.Role;
            account.money = join.Money;
            account.Level = join.Level;
            account.gender = join.Gender;
            account.PremiumType = join.PremiumType;
            account.ColorEventTeam = join.ColorEventTeam;
            account.roomName = join.RoomName;
            // The room name must split into at least three underscore parts, with the coordinates
            // second and third: name_3_-1 gives roomX 3 and roomY -1.
            string[] roomParts = join.RoomName.Split('_');
            account.roomX = int.Parse(roomParts[1]);
            account.roomY = int.Parse(roomParts[2]);
            account.SkinConfig = join.SkinConfig;
            // A copy, so later ApplyEffect edits do not touch the message's array.
            account.Effects = new List<STCApplyEffect>(join.Effects ?? new STCApplyEffect[0]);
            CanvasInterface.Instance.Refresh();
            CanvasInterface.Instance.SetModeRole(account.role);
            CanvasInterface.Instance.panelTop.SetTechtron(account.techtron);
            CanvasInterface.Instance.SetLifeBar(account.HP / CommonSettings.MAX_PLAYER_HP);
            CanvasInterface.Instance.panelSpecialMapInfo.StopJail(); // the new character shows it again if it stands in the cell
            CanvasLoading.Instance?.Hide();
        }
        // Replaces any character already shown under the same name.
        RemoveCharacter(join.Username);
        GameObject go = Instantiate(RessourcesManager.Main.CharacterContainerPrefab);
        go.name = join.Username;
        go.transform.position = new Vector3(join.X, join.Y, 0);
        // Uses the prefab's component, or adds one. Its Awake has run by the time Setup is called
        // below.
        CharacterContainer character = go.GetComponent<CharacterContainer>() ?? go.AddComponent<CharacterContainer>();
        character.username = join.Username;
        if (isMine)
        {
            // Mine is set before Setup so that IsMine is true inside it.
            CharacterContainer.Mine = character;
        }
        character.Setup(join);
        PanelPlayersList.Instance?.Refresh();
    }

    /// <summary>The server's HP for the player; a drop is damage, which pauses the regeneration.</summary>
    private void SetMyHP(STCSendPlayerHP message)
    {
        // Example: at 80 HP, a message of 65 is a drop; it locks regeneration and adds -15. A rise
        // from 65 to 70 adds 5 with no lockout.
        if (message.HP < account.HP)
        {
            nextHPGainTime = Time.time + CommonSettings.HP_REGEN_COMBAT_LOCKOUT_SECONDS;
        }
        AddMyHPFullFlow(message.HP - account.HP);
    }

    private void LevelUp(STCLevelUp message)
    {
        if (message.Playername == account.playername)
        {
            account.Level = message.Level;
            account.XP = message.XP;
            account.NextLevelXP = message.NextLevelXP;
            account.PreviousLevelXP = message.PreviousLevelXP;
            CanvasInterface.Instance.RefreshLevelExpInfos();
        }
        // The level-up display runs for any player's level-up; only the player's own also updates
        // the account.
        CanvasInterface.Instance.LevelUpFromSTCLevelUp(message);
    }

    private void Kick(STCKickCommand message)
    {
        kickMessage = message.Message;
        // Disconnecting before the scene loads cancels the receive task, so it queues no sentinel.
        DisconnectSocket();
        SceneManager.LoadScene(KICK_SCENE);
    }

    /// <summary>The buyer pays; a bomb is placed for everyone in the room, a recharge refills the buyer's energy.</summary>
    private void BuyAndPlaceCraftableItem(STCBuyAndPlaceCraftableItem message)
    {
        if (message.Playername == account.playername)
        {
            account.RemoveTechtron(message.PriceTechtron);
            if (message.Type == CRAFTABLE_ITEM_RECHARGE_ENERGY)
            {
                // A recharge refills by a full 100, the top of the energy scale.
                AddMyEnergyFullFlow(100);
            }
        }
        // The bomb appears for everyone in the room, whoever bought it.
        if (message.Type == CRAFTABLE_ITEM_BOMB)
        {
            GameObject bomb = Instantiate(RessourcesManager.Main.BombPrefab);
            bomb.transform.position = new Vector3(message.Position.X, message.Position.Y, 0);
            // Adds the bomb behaviour when the prefab does not carry it.
            if (!bomb.GetComponent<CraftableItemPosableBomb>())
            {
                bomb.AddComponent<CraftableItemPosableBomb>();
            }
        }
    }

    /// <summary>The account's and the character's team.</summary>
    private void SetPlayerTeam(STCSetPlayerTeam message)
    {
        if (message.To == account.playername)
        {
            account.ColorEventTeam = message.ColorTeam;
        }
        CharacterContainer character = CharacterContainer.Find(message.To);
        if (character)
        {
            character.ColorEventTeam = message.ColorTeam;
        }
        // The chat announces every player's team change, not only the player's own.
        CanvasInterface.Instance.AddCanalMessage(string.Format(Translate.Get("{0} joins the team {1}"), message.To, message.ColorTeam), EnumCanalMessageType.INFO_GAME);
    }

    /// <summary>An event started or ended by the staff: a line in the chat log, and the event banner.</summary>
    private void ShowEvent(string name, int durationSeconds, DateTime start, string line)
    {
        CanvasInterface.Instance.AddCanalMessage(string.Format(Translate.Get(line), name), EnumCanalMessageType.INFO_GAME);
        // The "o" format gives round-trip ISO 8601 text. The event name fills both language
        // titles.
        CanvasInterface.Instance.RefreshGameEventInfoContainer(new RaNextGameEventSettings { startDateTimeStringISO8601 = start.ToString("o"), title_en = name, title_fr = name, durationSeconds = durationSeconds });
    }

    private void SetMapPlayersCounter(SkMapPlayersCounter counter)
    {
        // Example: with counters A=3 and B=5, a new A=4 replaces the old one and the total becomes
        // 9.
        mapPlayersCounters.RemoveAll(known => known.MapName == counter.MapName);
        mapPlayersCounters.Add(counter);
        CanvasInterface.Instance.SetGameCounterTotalOnlinePlayers(mapPlayersCounters.Sum(known => known.counter));
    }

    private static void RemoveCharacter(string username)
    {
        CharacterContainer character = CharacterContainer.Find(username);
        if (character)
        {
            character.gameObject.SetActive(false); // gone from the room at once, destroyed at the frame's end
            Destroy(character.gameObject);
            // The player list is redrawn only when a character was actually removed.
            PanelPlayersList.Instance?.Refresh();
        }
    }

    // -------------------------------------------------- ACCOUNT FLOWS --------------------------------------------------

    private void AddWonItem(STCCharacterWonItem won)
    {
        GdbCharacterInventoryItem item = won.inventoryItemWon;
        if (won.playername == account.playername)
        {
            // sprite_id + "" gives the id in its string form, as the chest gain's Value.
            account.AddInventoryResourceItemFrontendOnly(new[] { new SkChestGain { Type = item.type, Value = item.sprite_id + "", Quantity = item.quantity, Metadata = item.metadata } });
        }
    }

    /// <summary>The crafting table took the ingredients; the result and the price of an instant craft come with the answer.</summary>
    private void AddCraftedItem(STCCrafting_SuccessfullyCraftedItem crafted)
    {
        if (crafted.playername == account.playername)
        {
            account.RemoveMoneyFrontendOnly(crafted.moneyPaidForCraft); // first: NoMoneyException adds nothing
            account.AddInventoryResourceItemFrontendOnly(new[] { crafted.resultItem });
        }
    }

    private void RefreshIfMine(string playername, Action refresh)
    {
        if (playername == account.playername)
        {
            refresh();
        }
    }

    /// <summary>Spends the energy and shows it; false, with nothing spent, when there is not enough.</summary>
    public bool RemoveMyEnergyFullFlow(float amount)
    {
        // Example: with 30 energy, a cost of 40 returns false and leaves 30; a cost of 30 spends
        // it all, down to 0.
        if (account.Energy < amount)
        {
            return false;
        }
        account.RemoveEnergy(amount);
        CanvasInterface.Instance.SetEnergyBar(account.Energy / 100f);
        return true;
    }

    public void AddMyEnergyFullFlow(float amount)
    {
        account.AddEnergy(amount);
        CanvasInterface.Instance.SetEnergyBar(account.Energy / 100f);
    }

    public void AddMyHPFullFlow(float amount)
    {
        // Takes a signed change; SetMyHP passes a negative amount for damage.
        account.AddHP(amount);
        CanvasInterface.Instance.SetLifeBar(account.HP / CommonSettings.MAX_PLAYER_HP);
    }

    public void BuyBombByTechtron()
    {
        BuyCraftableItem(CRAFTABLE_ITEM_BOMB);
    }

    public void BuyRechargeEnergyByTechtron()
    {
        BuyCraftableItem(CRAFTABLE_ITEM_RECHARGE_ENERGY);
    }

    /// <summary>Asks the server for the item at the player's place; its reply applies the purchase.</summary>
    private void BuyCraftableItem(string type)
    {
        // Needs Mine in the room. The price and effect are applied only when the server's
        // STCBuyAndPlaceCraftableItem comes back.
        Vector3 position = CharacterContainer.Mine.transform.position;
        SendClass(new CTSBuyAndPlaceCraftableItem { Type = type, Position = new SPosition { X = position.x, Y = position.y } });
    }

    /// <summary>A guest is shown the login panel instead of the action.</summary>
    public bool IsMyPlayerGuestAndTriggerRestrictedFlowIfTrue()
    {
        // Any non-guest goes on with the action.
        if (!account.hasRole(EnumUserRole.GUEST))
        {
            return false;
        }
        CanvasInterface.Instance.panelLogin.Show();
        CanvasInterface.Instance.panelLogin.AutoFocus();
        return true;
    }

    // -------------------------------------------------- VIEW --------------------------------------------------

    public static void DisplayActionButtonIfNearby(GameObject target, Transform anchor, float maxDistance, bool isVisible, Func<bool> onAction, Sprite icon = null)
    {
        // The button counts as near only when it is visible, Mine exists and the anchor is within
        // maxDistance. FindOrCreate receives isNear, and the else branch checks that a button was
        // returned before deleting it.
        bool isNear = isVisible && CharacterContainer.Mine && Vector2.Distance(CharacterContainer.Mine.transform.position, anchor.position) <= maxDistance;
        UIMapElementActionButton actionButton = UIMapElementActionButton.FindOrCreate(target, isNear);
        if (isNear)
        {
            actionButton.name = target.name + "Action";
            actionButton.SetActionAndShow(onAction, anchor, icon);
        }
        else if (actionButton)
        {
            actionButton.HideDelete();
        }
    }

    public static float GetAverageFPSSinceGameStart()
    {
        float seconds = Time.realtimeSinceStartup - timeAtGameStart;
        // Example: 3000 frames over 60 seconds gives 50. Returns 0 before any time has passed.
        return seconds > 0 ? framesSinceGameStart / seconds : 0;
    }

    public void FocusGameView()
    {
        EventSystem.current.SetSelectedGameObject(null);
    }

    public string GetLanguageString()
    {
        // Any UI language other than French falls back to English.
        return CultureInfo.CurrentUICulture.TwoLetterISOLanguageName == "fr" ? "fr" : "en";
    }

    public void ToggleCursorHit()
    {
        isCursorHitEnabled = !isCursorHitEnabled;
    }

    public float GetGameAreaZoomPixelsPerUnit()
    {
        return Camera.main.GetComponent<PixelPerfectCamera>().assetsPixelsPerUnit;
    }

    /// <summary>
    /// The zoom is kept between its bounds; the player's own zoom (isUserZoom) is the one that ResetReal... restores;
    /// forceResetZoom clamps the camera to the map at once.
    /// </summary>
    public void SetGameAreaZoomPixelsPerUnit(float pixelsPerUnit, bool forceResetZoom = false, bool isUserZoom = false)
    {
        // Example: 300 is clamped to the maximum of 200, and 20 to the minimum of 50.
        pixelsPerUnit = Mathf.Clamp(pixelsPerUnit, MIN_ZOOM_PIXELS_PER_UNIT, MAX_ZOOM_PIXELS_PER_UNIT);
        if (isUserZoom)
        {
            realZoomPixelsPerUnit = pixelsPerUnit;
        }
        // The pixel-perfect camera takes an integer, so 150.6 becomes 151, while the orthographic
        // size below uses the unrounded value.
        Camera.main.GetComponent<PixelPerfectCamera>().assetsPixelsPerUnit = Mathf.RoundToInt(pixelsPerUnit);
        // Half the screen height in world units: 1080 pixels at 100 per unit gives 5.4.
        Camera.main.orthographicSize = Screen.height / (2f * pixelsPerUnit);
        if (forceResetZoom)
        {
            Camera.main.GetComponent<Camera2DMaxAreaView>().ForceClampCameraPosition();
        }
    }

    public void ResetRealGameAreaZoomPixelsPerUnit()
    {
        // Brings back the player's own zoom and clamps the camera to the map at once.
        SetGameAreaZoomPixelsPerUnit(realZoomPixelsPerUnit, forceResetZoom: true);
    }
}
