// Stand-in for the game's server: one connected client, its WebSocket and the player it plays.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using System.Threading.Channels;
using System.Threading.Tasks;

namespace Servers
{
    public class GameConnection
    {
        private readonly WebSocket socket;
        private readonly Channel<string> outbox = Channel.CreateUnbounded<string>(new UnboundedChannelOptions { SingleReader = true });

        public GameConnection(WebSocket socket)
        {
            this.socket = socket;
        }

        // The player: a guest until CTSLoginFromJWT, then the account.
        public string Username;
        public EnumUserRole Role = EnumUserRole.GUEST;
        public StandInAccount Account;
        public string Room;
        public float X;
        public float Y;
        public bool IsRight = true;
        public string PostureId;
        public string ColorEventTeam;
        public int Money;
        public int Level = 1;
        public int Gender;
        public SkSkinConfig SkinConfig = new SkSkinConfig();
        public List<STCApplyEffect> Effects = new List<STCApplyEffect>();
        public STCCommerce_SendExchangeOfferToPlayer PendingOffer;
        public List<GdbCharacterQuest> Quests = new List<GdbCharacterQuest>();
        public Dictionary<string, string> ClaimedAchievements = new Dictionary<string, string>(); // uuid -> when

        public bool IsStaff
        {
            get
            {
                return Role == EnumUserRole.ADMIN || Role == EnumUserRole.MODO || Role == EnumUserRole.SUPERMODO
                    || Role == EnumUserRole.ANIMATOR || Role == EnumUserRole.ADMINTECH;
            }
        }

        /// <summary>Queues one text frame; the writer sends the frames in order.</summary>
        public void Enqueue(string text)
        {
            outbox.Writer.TryWrite(text);
        }

        /// <summary>Sends what is queued, then closes the socket.</summary>
        public void Close()
        {
            outbox.Writer.TryComplete();
        }

        public void Abort()
        {
            outbox.Writer.TryComplete();
            socket.Abort();
        }

        public async Task RunWriterAsync()
        {
            try
            {
                await foreach (string text in outbox.Reader.ReadAllAsync())
                {
                    await socket.SendAsync(Encoding.UTF8.GetBytes(text), WebSocketMessageType.Text, true, CancellationToken.None);
                }
                if (socket.State == WebSocketState.Open || socket.State == WebSocketState.CloseReceived)
                {
                    await socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, "", CancellationToken.None);
                }
            }
            catch (Exception e) when (e is WebSocketException || e is ObjectDisposedException || e is OperationCanceledException)
            {
            }
        }

        /// <summary>The next whole text message, or null when the client closed.</summary>
        public async Task<string> ReceiveAsync(CancellationToken cancel)
        {
            byte[] buffer = new byte[8192];
            using (MemoryStream message = new MemoryStream())
            {
                while (true)
                {
                    WebSocketReceiveResult result = await socket.ReceiveAsync(buffer, cancel);
                    if (result.MessageType == WebSocketMessageType.Close)
                    {
                        return null;
                    }
                    message.Write(buffer, 0, result.Count);
                    if (result.EndOfMessage)
                    {
                        return Encoding.UTF8.GetString(message.GetBuffer(), 0, (int)message.Length);
                    }
                }
            }
        }
    }
}
