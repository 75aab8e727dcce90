using SQLite;
using UnityEngine;
using UnityEngine.SceneManagement;
using TMPro;
using Newtonsoft.Json.Linq;

public class RaAccountLoadResult
{
	public RaAccountLoadResultCharacter character;
}

public class RaAccountLoadResultCharacter
{
	public string playername;
	public string current_x;
	public string current_y;
	public string room;
	public string money;
	public string techtron;
	public string skin_config;
	public JObject wardrobe;
	public string inventory;
	public string roles;
	public string rank;
	public string gender;
	public string xp;
	public string hp; // health points
	public string energy;
	public string total_played_time;
	public string premium_type;
	public string level;
	public string next_level_xp;
	public string previous_level_xp;
	public JArray character_quests;
}


public class RaAccountAddGain
{
	// wardrobe are all all items/clothes that have been unlocked
	public JObject wardrobe;
}

[System.Serializable]
public class RaQuests
{
	public string quest_global_key;
	public string uuid;
	public JObject settings; // rewards: level_xp_gain, xp_percentage, items [{item_key_id, quantity}]
	public JArray steps; // step_id, npc_name, message, options [{message, consequence {next_step_id | finish_quest}}], objective_step_id
}

[System.Serializable]
public class RaNextGameEventSettings
{
	public string startDateTimeStringISO8601;
	public string title_fr;
	public string title_en;
	public int durationSeconds;
}
