// Stand-in for the game's server: WebSocket connections, rooms, guests, login by JWT, teleports, and sending.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.WebSockets;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Servers
{
    public partial class GameServer
    {
        public const string SpawnRoom = "Map_0_0";
        public const float SpawnX = 0f;
        public const float SpawnY = 0f;

        private static readonly Assembly GameAssembly = typeof(STCJoinRoom).Assembly;

        private readonly object gate = new object();
        private readonly List<GameConnection> clients = new List<GameConnection>();
        private readonly StandInAccounts accounts;
        private readonly StandInJwt jwt;
        private readonly CancellationTokenSource stopping = new CancellationTokenSource();
        private readonly Random random = new Random();

        public GameServer(StandInAccounts accounts, StandInJwt jwt)
        {
            this.accounts = accounts;
            this.jwt = jwt;
            rules = CreateRules();
        }

        // ---------------------------------------------------------------- connections

        public async Task RunConnectionAsync(WebSocket socket)
        {
            GameConnection client = new GameConnection(socket);
            Task writer = client.RunWriterAsync();
            lock (gate)
            {
                clients.Add(client);
                client.Username = NewGuestName();
                Note(client.Username + " connected as a guest");
                JoinRoom(client, SpawnRoom, SpawnX, SpawnY);
                SendGameInfo(client);
            }
            try
            {
                string text;
                while ((text = await client.ReceiveAsync(stopping.Token)) != null)
                {
                    lock (gate)
                    {
                        Handle(client, text);
                    }
                }
            }
            catch (Exception e) when (e is WebSocketException || e is OperationCanceledException || e is ObjectDisposedException)
            {
            }
            finally
            {
                lock (gate)
                {
                    if (clients.Remove(client))
                    {
                        Note(client.Username + " disconnected");
                        LeaveRoom(client);
                    }
                }
                client.Close();
                await writer;
            }
        }

        public void Stop()
        {
            stopping.Cancel();
            lock (gate)
            {
                foreach (GameConnection client in clients)
                {
                    client.Abort();
                }
            }
        }

        private void Handle(GameConnection client, string text)
        {
            if (!clients.Contains(client))
            {
                return; // replaced by a newer login of the same account, closing
            }
            string type;
            JObject data;
            try
            {
                JObject envelope = JObject.Parse(text);
                type = (string)envelope["type"];
                data = envelope["data"] as JObject ?? new JObject();
            }
            catch (Exception e)
            {
                Note("from " + client.Username + ": not a {\"type\",\"data\"} message (" + e.Message + "): " + text);
                return;
            }
            Log("<-", client.Username, type, data.ToString(Formatting.None));
            try
            {
                switch (type)
                {
                    case "CTSLoginFromJWT":
                        Login(client, data.ToObject<CTSLoginFromJWT>());
                        break;
                    case "CTSTeleportMapCommand":
                        TeleportMap(client, data.ToObject<CTSTeleportMapCommand>());
                        break;
                    case "CTSTeleportP2PCommand":
                        TeleportP2P(client, data.ToObject<CTSTeleportP2PCommand>());
                        break;
                    case "CTSModuleQuests_UpdatePlayerQuestProgress": // these two are answered by an STC of another name
                        QuestProgress(client, data.ToObject<CTSModuleQuests_UpdatePlayerQuestProgress>());
                        break;
                    case "CTSAchievementsRequestLoadAll":
                        SendToClient(client, LoadAchievements(client));
                        break;
                    default:
                        Relay(client, type, data);
                        break;
                }
            }
            catch (Exception e)
            {
                Note(type + " from " + client.Username + " failed: " + e.GetType().Name + ": " + e.Message);
            }
        }

        // ---------------------------------------------------------------- rooms

        private IEnumerable<GameConnection> InRoom(string room)
        {
            return clients.Where(c => c.Room == room).ToList();
        }

        private GameConnection FindOnline(string username)
        {
            return string.IsNullOrEmpty(username) ? null : clients.FirstOrDefault(c => c.Username == username);
        }

        /// <summary>The client gets its own STCJoinRoom, then the others'; the others get its one.</summary>
        private void JoinRoom(GameConnection client, string room, float x, float y)
        {
            client.Room = room;
            client.X = x;
            client.Y = y;
            List<GameConnection> others = InRoom(room).Where(c => c != client).ToList();
            SendToClient(client, JoinRoomOf(client));
            foreach (GameConnection other in others)
            {
                SendToClient(client, JoinRoomOf(other));
            }
            SendTo(others, JoinRoomOf(client));
            SendMapPlayersCounter(room);
            SendRoomObjects(client);
        }

        private void LeaveRoom(GameConnection client)
        {
            if (client.Room == null)
            {
                return;
            }
            string room = client.Room;
            client.Room = null;
            SendTo(InRoom(room), new STCLeaveRoom { Username = client.Username });
            SendMapPlayersCounter(room);
        }

        private void MoveToRoom(GameConnection client, string room, float x, float y, object notice)
        {
            LeaveRoom(client);
            SendToClient(client, notice);
            JoinRoom(client, room, x, y);
        }

        private static STCJoinRoom JoinRoomOf(GameConnection c)
        {
            return new STCJoinRoom
            {
                Username = c.Username,
                ClientLanguage = "en",
                X = c.X,
                Y = c.Y,
                Money = c.Money,
                Role = (int)c.Role,
                Gender = c.Gender,
                Level = c.Level,
                PostureId = c.PostureId ?? "",
                IsSleeping = c.PostureId == "sleep",
                IsSitting = c.PostureId == "sit",
                IsRight = c.IsRight,
                CurrentEmoji = false,
                PremiumType = default(EnumPremiumType),
                ColorEventTeam = c.ColorEventTeam ?? "",
                RoomName = c.Room,
                Effects = c.Effects.ToArray(),
                SkinConfig = c.SkinConfig ?? new SkSkinConfig()
            };
        }

        private string NewGuestName()
        {
            string name;
            do
            {
                name = "Guest" + random.Next(1000, 10000);
            }
            while (FindOnline(name) != null);
            return name;
        }

        // ---------------------------------------------------------------- login and teleports

        private void Login(GameConnection client, CTSLoginFromJWT message)
        {
            SvJwtPayload payload = jwt.Verify(message?.Jwt);
            StandInAccount account = payload == null ? null : accounts.FindByUuid(payload.uuid);
            if (account == null)
            {
                Note("CTSLoginFromJWT from " + client.Username + ": token refused, nothing sent");
                return;
            }
            GameConnection previous = clients.FirstOrDefault(c => c != client && c.Username == account.username);
            if (previous != null)
            {
                Note(account.username + " logs in again: the previous connection is closed");
                LeaveRoom(previous);
                clients.Remove(previous);
                previous.Close();
            }

            LeaveRoom(client);
            client.Account = account;
            client.Username = account.username;
            client.Role = account.Role;
            client.Money = account.money;
            client.Level = account.level;
            client.Gender = account.gender;
            client.SkinConfig = account.skin_config ?? new SkSkinConfig();
            client.IsRight = true;
            client.PostureId = null;
            client.ColorEventTeam = null;
            client.Effects = new List<STCApplyEffect>();
            client.PendingOffer = null;
            client.Quests = account.character_quests ??= new List<GdbCharacterQuest>();
            client.ClaimedAchievements = account.claimed_achievements ??= new Dictionary<string, string>();
            Note(client.Username + " logged in, role " + client.Role);

            SendToClient(client, account.ToLoadResult(SpawnRoom, SpawnX, SpawnY));
            JoinRoom(client, SpawnRoom, SpawnX, SpawnY);
        }

        private void TeleportMap(GameConnection sender, CTSTeleportMapCommand command)
        {
            GameConnection target = string.IsNullOrEmpty(command.Username) ? sender : FindOnline(command.Username);
            if (target == null)
            {
                Note("CTSTeleportMapCommand: " + command.Username + " is not online, nothing sent");
                return;
            }
            string map = string.IsNullOrEmpty(command.Map) ? SpawnRoom : command.Map;
            MoveToRoom(target, map, command.X, command.Y, new STCTeleportMapCommand { Map = map, X = command.X, Y = command.Y });
        }

        private void TeleportP2P(GameConnection sender, CTSTeleportP2PCommand command)
        {
            GameConnection who = string.IsNullOrEmpty(command.UsernameFrom) ? sender : FindOnline(command.UsernameFrom);
            GameConnection to = FindOnline(command.UsernameTo);
            if (who == null || to == null)
            {
                Note("CTSTeleportP2PCommand: " + command.UsernameFrom + " or " + command.UsernameTo + " is not online, nothing sent");
                return;
            }
            string room = to.Room;
            float x = to.X;
            float y = to.Y;
            MoveToRoom(who, room, x, y, new STCTeleportP2PCommand { Map = room, X = x, Y = y, UsernameTo = to.Username, UsernameStaff = sender.Username });
        }

        // ---------------------------------------------------------------- sending (any game class, by its class name)

        /// <summary>Sends {"type":type,"data":data} to each client; type defaults to the class name of data.</summary>
        public void SendTo(IEnumerable<GameConnection> to, object data, string type = null)
        {
            type ??= data.GetType().Name;
            List<GameConnection> list = to.ToList();
            if (list.Count == 0)
            {
                return;
            }
            string json = JsonConvert.SerializeObject(data);
            string text = "{\"type\":" + JsonConvert.ToString(type) + ",\"data\":" + json + "}";
            foreach (GameConnection client in list)
            {
                client.Enqueue(text);
            }
            Log("->", string.Join(",", list.Select(c => c.Username)), type, json);
        }

        public void SendToClient(GameConnection client, object data, string type = null)
        {
            SendTo(new[] { client }, data, type);
        }

        public bool SendToPlayer(string username, object data, string type = null)
        {
            lock (gate)
            {
                GameConnection client = FindOnline(username);
                if (client != null)
                {
                    SendToClient(client, data, type);
                }
                return client != null;
            }
        }

        public void SendToRoom(string room, object data, string type = null)
        {
            lock (gate)
            {
                SendTo(InRoom(room), data, type);
            }
        }

        public void SendToAll(object data, string type = null)
        {
            lock (gate)
            {
                SendTo(clients, data, type);
            }
        }

        /// <summary>The names of the players online, by room.</summary>
        public Dictionary<string, List<string>> PlayersByRoom()
        {
            lock (gate)
            {
                return clients.Where(c => c.Room != null).GroupBy(c => c.Room).ToDictionary(g => g.Key, g => g.Select(c => c.Username).ToList());
            }
        }

        // ---------------------------------------------------------------- console

        private const string ConsoleUsage = "usage: STCName {json}   or   @username STCName {json}   (a class of the game, e.g. STCAddXP {\"To\":\"player\",\"XPTotal\":120,\"XPAdded\":20})";

        public bool HandleConsoleLine(string line)
        {
            string rest = (line ?? "").Trim();
            string username = null;
            if (rest.StartsWith("@"))
            {
                int space = rest.IndexOf(' ');
                username = space < 0 ? "" : rest.Substring(1, space - 1);
                rest = space < 0 ? "" : rest.Substring(space + 1).TrimStart();
            }
            int split = rest.IndexOf(' ');
            string typeName = split < 0 ? "" : rest.Substring(0, split);
            string json = split < 0 ? "" : rest.Substring(split + 1).Trim();
            if (typeName.Length == 0 || username == "" || !json.StartsWith("{") || !typeName.All(ch => char.IsLetterOrDigit(ch) || ch == '_'))
            {
                Console.WriteLine(ConsoleUsage);
                return false;
            }
            Type type = GameAssembly.GetType(typeName);
            if (type == null || !type.IsClass)
            {
                Console.WriteLine("[game]    " + typeName + " is not a class of the game: nothing sent");
                return false;
            }
            object data;
            try
            {
                data = JsonConvert.DeserializeObject(json, type);
            }
            catch (JsonException e)
            {
                Console.WriteLine("[game]    not a " + typeName + ": " + e.Message);
                return false;
            }
            if (username == null)
            {
                if (PlayersByRoom().Count == 0)
                {
                    Console.WriteLine("[game]    no client is connected: nothing sent");
                    return false;
                }
                SendToAll(data, typeName);
                return true;
            }
            if (!SendToPlayer(username, data, typeName))
            {
                Console.WriteLine("[game]    " + username + " is not online: nothing sent");
                return false;
            }
            return true;
        }

        // ---------------------------------------------------------------- log

        private static void Log(string direction, string who, string type, string json)
        {
            string filter = CommonSettings.LOG_FILTER_OUT_SOCKET_CLASSES ?? "";
            if (filter.Split(',').Any(name => name.Trim() == type))
            {
                return;
            }
            Console.WriteLine("[game] " + direction + " " + who + " " + type + " " + json);
        }

        private static void Note(string text)
        {
            Console.WriteLine("[game]    " + text);
        }
    }
}
