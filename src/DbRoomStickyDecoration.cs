using SQLite;

/// <summary>
/// No unique constraint covers RoomName plus IDSID.
/// </summary>
[Table("room_sticky_decors")]
public class DbRoomStickyDecoration
{
    [PrimaryKey, AutoIncrement, Indexed] public int Id { get; set; }
    public string RoomName { get; set; } // mostly used to uniquely identify the DbRoomStickyDecoration

    public string IDSID { get; set; } // IDSID is the identifier of the object in the game, it is used to uniquely identify the object in the room  (ex: TX_TILE_12_91)

    public int SpriteId { get; set; }

    /// <summary>
    /// Float positions, unlike the string PosX and PosY in DbRoomServerPrefab.
    /// </summary>
    public float PosX { get; set; }
    public float PosY { get; set; }
    public float Rotation { get; set; }

    public string CreatedBy { get; set; }
    public string CreatedAt { get; set; }
}
