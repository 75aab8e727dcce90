using SQLite;

[Table("room_pet_spawnables")]
public class DbRoomPetSpawnable
{
    [PrimaryKey,
     AutoIncrement,
     Indexed]
    public int Id { get; set; }
    
    /// <summary>
    /// Unlike DbRoomPet.RoomId, this column is not indexed.
    /// </summary>
    public int RoomId { get; set; }

    public string Race { get; set; }
    public float RatePercentage { get; set; }

    public string SkinConfig { get; set; }

    /// <summary>
    /// minimum level to spawn randomly for more diversity
    /// </summary>
    public int MinLevel { get; set; }
    
    /// <summary>
    /// maximum level to spawn randomly for more diversity
    /// </summary>
    public int MaxLevel { get; set; }
}
