/*
 * Row of the rooms table: a room's indexed name, world name, tile coordinates and last public
 * chest opening.
 */
using System;
using SQLite;

[Table("rooms")]
public class DbRoom
{
    [PrimaryKey, AutoIncrement] public int Id { get; set; }

    [Indexed]
    public string Name { get; set; }

    public int TileX { get; set; }
    public int TileY { get; set; }
    public string WorldName { get; set; }

    public DateTime LastPublicChestOpened { get; set; }
}
