/*
 * Builds a grid of world map cells covering the coordinate range in CommonSettings. Each cell
 * shows whether its scene is enabled, how many players are on it, whether it is the player's
 * current room, and an optional sprite. Cells are named "Map_x_y". Start stores the static
 * Instance and hides the panel.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class MapTileItem
{
    // Absolute coordinates
    public int tileX;
    public int tileY;
    
    public Sprite image;
}

public class PanelWorldMap : PanelBase
{
    public static PanelWorldMap Instance;
    public GameObject goGridLayout;

    void Start()
    {
        // Instance is assigned before Hide, so other code can reach the panel while it is hidden.
        Instance = this;
        Hide();
    }

    void Update()
    {
    }

    [Header("Map Tile Items")]
    public MapTileItem[] mapTileItems = { };

    public void Refresh()
    {
        if (goGridLayout)
        {
            UtilsUnity.DeleteAllChildren(goGridLayout);

            var gridLayoutGroup = goGridLayout.GetComponentInChildren<GridLayoutGroup>();

            // One column per X value. For example, MIN -2 and MAX 2 give 2 + 2 + 1 = 5 columns.
            var gridLayoutWidth = System.Math.Abs(CommonSettings.MIN_MAP_CELL_X) + System.Math.Abs(CommonSettings.MAX_MAP_CELL_X) + 1;

            gridLayoutGroup.constraint = GridLayoutGroup.Constraint.FixedColumnCount;
            gridLayoutGroup.constraintCount = gridLayoutWidth;

            // Rows run from the highest Y down, so the highest Y is the top row. The fixed column
            // count wraps each run of X values into its own row.
            for (int cellY = CommonSettings.MAX_MAP_CELL_Y; cellY >= CommonSettings.MIN_MAP_CELL_Y; cellY--)
            {
                for (int cellX = CommonSettings.MIN_MAP_CELL_X; cellX <= CommonSettings.MAX_MAP_CELL_X; cellX++)
                {
                    GameObject UICellWorld = Instantiate(RessourcesManager.Main.UICellWorldMap);

                    var worldName = "Map";

                    var isExist = IsSceneExists(worldName, cellX, cellY);
                    var playersCount = GetPlayersCounterFromMap(worldName, cellX, cellY);
                    var isCurrentPlayerMap = GetMapNameFromCoordinates(worldName, cellX, cellY) == Engine.GetAccount().roomName;
                    // The first tile item with matching coordinates supplies the sprite, otherwise
                    // the image is null.
                    var uiCellImage = mapTileItems.FirstOrDefault(item => item.tileX == cellX && item.tileY == cellY)?.image;
                    UICellWorld.GetComponent<UICellMap>().Setup(worldName, cellX, cellY, isExist, playersCount, isCurrentPlayerMap, uiCellImage);
                    UICellWorld.transform.SetParent(goGridLayout.transform);
                    UICellWorld.transform.localScale = new Vector3(1, 1, 1);
                }
            }
        }
    }

    public string GetMapNameFromCoordinates(string worldName, int tileX, int tileY)
    {
        // For example, ("Map", -1, 2) gives "Map_-1_2".
        return $"{worldName}_{tileX}_{tileY}";
    }

    public int GetPlayersCounterFromMap(string worldName, int tileX, int tileY)
    {
        var mapName = GetMapNameFromCoordinates(worldName, tileX, tileY);
        // Returns 0 when no counter entry exists for the map name.
        var mapPlayerCounter = Engine.Main.mapPlayersCounters.Find(delegate (SkMapPlayersCounter item) { return item.MapName == mapName; });
        if (mapPlayerCounter != null)
            return mapPlayerCounter.counter;

        return 0;
    }

    public bool IsSceneExists(string worldName, int tileX, int tileY)
    {
        var mapNameID = GetMapNameFromCoordinates(worldName, tileX, tileY);

        // A tile exists only if its name is in the enabled list.
        if (CommonSettings.ENABLED_MAP_TILES_NAMES_LIST.Contains(mapNameID))
        {
            return true;
        }

        return false;
    }
}
