using SQLite;

/// <summary>
/// The table has no unique constraint, so RoomName plus IDSID is not enforced as unique.
/// </summary>
[Table("room_interactive_decors")]
public class DbRoomInteractiveDecor
{
    [PrimaryKey, AutoIncrement, Indexed] public int Id { get; set; }
    public string RoomName { get; set; } // mostly used to uniquely identify the DbRoomInteractiveDecor

    public string IDSID { get; set; } // IDSID is the identifier of the object in the game, it is used to uniquely identify the object in the room (ex: CHEST_0 for building or TX_TILE_12_91 for decors)

    public string KeyType { get; set; }
    public string KeyValue { get; set; }
    public string KeyValue2 { get; set; }
    public string KeyValue3 { get; set; }
    public string KeyValue4 { get; set; }
    public string KeyValue5 { get; set; }
    public string KeyValue6 { get; set; }

    public string Metadata { get; set; }
    public string OwnedBy { get; set; } // such as player_building. Useful for creating random buildings related to a character in the room.
    // of course this does not prevent player from editing/deleting other ppl random buildings
    public string LastUpdateAt { get; set; }
    public string CreatedBy { get; set; }
    public string CreatedAt { get; set; }
}
