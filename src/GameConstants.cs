/// <summary>
/// Holds a shared string naming the resource inventory item type.
/// </summary>
internal class GameConstants
{
	public static readonly string INVENTORY_ITEM_TYPE_RESSOURCE = "RESSOURCE";
}
