// Stand-in for the game's server: the game's info each client is kept up to date with, sent as the game's data
// classes themselves: each map's players (SkMapPlayersCounter) and the next event (RaNextGameEventSettings).
using System;
using System.Linq;

namespace Servers
{
    public partial class GameServer
    {
        /// <summary>On connecting: every map's players and the next event.</summary>
        private void SendGameInfo(GameConnection client)
        {
            foreach (string room in clients.Where(c => c.Room != null).Select(c => c.Room).Distinct())
            {
                SendToClient(client, new SkMapPlayersCounter { MapName = room, counter = InRoom(room).Count() });
            }
            SendToClient(client, NextGameEvent());
        }

        /// <summary>To everyone, when a player joins or leaves the room.</summary>
        private void SendMapPlayersCounter(string room)
        {
            SendTo(clients, new SkMapPlayersCounter { MapName = room, counter = InRoom(room).Count() });
        }

        /// <summary>The stand-in's own schedule: a snowball battle every day at 20:00 (local time), for an hour.</summary>
        private static RaNextGameEventSettings NextGameEvent()
        {
            DateTime start = DateTime.Today.AddHours(20);
            if (DateTime.Now > start.AddHours(1))
            {
                start = start.AddDays(1);
            }
            return new RaNextGameEventSettings
            {
                startDateTimeStringISO8601 = start.ToString("o"),
                title_en = "Snowball battle",
                title_fr = "Bataille de boules de neige",
                durationSeconds = 3600
            };
        }
    }
}
