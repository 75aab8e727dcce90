using SQLite;

[Table("room_interactive_server_prefabs")]
public class DbRoomServerPrefab
{
    [PrimaryKey, AutoIncrement, Indexed] public int Id { get; set; }
    public int RoomId { get; set; }
    public string RoomName { get; set; }  // used to avoid a bunch of SQL JOIN calls, we simply save the roomname

    public string GOSID { get; set; }
    public int PrefabTypeId { get; set; }

    /// <summary>
    /// Positions are stored as text, unlike the float positions in DbRoomStickyDecoration.
    /// </summary>
    public string PosX { get; set; }
    public string PosY { get; set; }

    /// <summary>
    /// RandIndex allows to generate multiple random items in the same room, by using the same prefab, but with a different random index, so it will generate a different item.
    /// It's a way to reuse the same prefab multiple times, while still having unique items in the room.
    /// This is required because GOSID is unique per room, so if we want to spawn multiple items of the same type, we need a way to differentiate them.
    /// </summary>
    public int RandIndex { get; set; } // ex: resources_ore_2, resources_ore_18
    public string Origin { get; set; } // founded by ?

    public string CreatedBy { get; set; }
    /// <summary>
    /// Stored as text, like the other room tables.
    /// </summary>
    public string CreatedAt { get; set; }
}
