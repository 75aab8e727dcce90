// Stand-in for the website's account database: a few accounts read from accounts.json.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Servers
{
    /// <summary>One account of accounts.json (keys as in the website's API).</summary>
    public class StandInAccount
    {
        public string username;
        public string password;
        public string email;
        public string uuid;
        public string role;
        public int money;
        public int techtron;
        public int level;
        public int xp;
        public int next_level_xp;
        public int previous_level_xp;
        public float hp;
        public float energy;
        public int gender;
        public SkSkinConfig skin_config;
        public JObject wardrobe;
        public List<GdbCharacterInventoryItem> inventory;
        public List<GdbCharacterQuest> character_quests;
        public Dictionary<string, string> claimed_achievements;

        public EnumUserRole Role
        {
            get { return Enum.TryParse(role, true, out EnumUserRole r) ? r : EnumUserRole.USER; }
        }

        /// <summary>The account load the game server sends after CTSLoginFromJWT.</summary>
        public RaAccountLoadResult ToLoadResult(string room, float x, float y)
        {
            CultureInfo inv = CultureInfo.InvariantCulture;
            List<GdbCharacterInventoryItem> items = inventory ?? new List<GdbCharacterInventoryItem>();
            foreach (GdbCharacterInventoryItem item in items)
            {
                item.playername ??= username;
            }
            return new RaAccountLoadResult
            {
                character = new RaAccountLoadResultCharacter
                {
                    playername = username,
                    current_x = x.ToString(inv),
                    current_y = y.ToString(inv),
                    room = room,
                    money = money.ToString(inv),
                    techtron = techtron.ToString(inv),
                    skin_config = JsonConvert.SerializeObject(skin_config ?? new SkSkinConfig()),
                    wardrobe = (JObject)(wardrobe ?? new JObject()).DeepClone(),
                    inventory = JsonConvert.SerializeObject(items),
                    roles = Role.ToString(),
                    rank = "0",
                    gender = gender.ToString(inv),
                    xp = xp.ToString(inv),
                    hp = hp.ToString(inv),
                    energy = energy.ToString(inv),
                    total_played_time = "0",
                    premium_type = "0",
                    level = level.ToString(inv),
                    next_level_xp = next_level_xp.ToString(inv),
                    previous_level_xp = previous_level_xp.ToString(inv),
                    character_quests = JArray.FromObject(character_quests ?? new List<GdbCharacterQuest>())
                }
            };
        }
    }

    /// <summary>The accounts of the file, kept in memory for the whole run.</summary>
    public class StandInAccounts
    {
        private readonly List<StandInAccount> accounts;

        public StandInAccounts(string file)
        {
            accounts = JsonConvert.DeserializeObject<List<StandInAccount>>(File.ReadAllText(file)) ?? new List<StandInAccount>();
        }

        public IReadOnlyList<StandInAccount> All
        {
            get { return accounts; }
        }

        public StandInAccount FindByLogin(string username, string password)
        {
            return accounts.FirstOrDefault(a => a.username == username && a.password == password);
        }

        public StandInAccount FindByUuid(string uuid)
        {
            return accounts.FirstOrDefault(a => a.uuid == uuid);
        }
    }
}
