using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One cell of the world map: its name, its players and its picture. A click on a map travels there (to its spawn).
/// </summary>
public class UICellMap : MonoBehaviour
{
    public Image image;
    public TextMeshProUGUI textLabel;

    private string mapName;

    public void Setup(string worldName, int tileX, int tileY, bool isExist, int playersCount, bool isCurrentPlayerMap, Sprite image)
    {
        mapName = CommonUtility.ConvertToRoomSceneName(worldName, tileX, tileY);
        this.image.sprite = image;
        textLabel.text = isExist ? (isCurrentPlayerMap ? "<b>" + mapName + "</b>" : mapName) + "\n" + playersCount : "";
        gameObject.SetActive(true);
        gameObject.name = mapName;
        GetComponentInChildren<Button>().onClick.AddListener(() =>
        {
            if (isExist)
            {
                Engine.Main.SendClass(new CTSTeleportMapCommand { Username = Engine.GetAccount().playername, Map = mapName, X = 0, Y = 0 });
                PanelWorldMap.Instance.Hide();
            }
        });
    }
}
