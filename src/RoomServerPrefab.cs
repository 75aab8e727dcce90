/*
 * A base for room objects tracked by a string id. SetEssentialsInfos stores the id and type, and
 * MyCharacterInteracts sends that id with the account's room and player names. isMyCharacterNearBy
 * tests the local character's distance.
 */
using UnityEngine;

public class RoomServerPrefab : MonoBehaviour
{
    private string GOSID;
    private SkRoomServerPrefabTypeId ItemMapTypeId;

    public void SetEssentialsInfos(string id, SkRoomServerPrefabTypeId ItemMapTypeId)
    {
        this.GOSID = id;
        this.ItemMapTypeId = ItemMapTypeId;
    }

    public string GetGOSID()
    {
        return GOSID;
    }

    public void MyCharacterInteracts()
    {
        // GOSID stays null until SetEssentialsInfos has run, so that call must come first.
        Engine.Main.SendClass(new CTSRoomServerPrefabPlayerInteract()
        {
            GOSID = GOSID,
            roomName = Engine.GetAccount().roomName,
            playername = Engine.GetAccount().playername
        });
    }

    public bool isMyCharacterNearBy(float distance = 0.5f)
    {
        // Returns false when there is no local character.
        if (CharacterContainer.Mine && CharacterContainer.Mine.IsNear(transform.position, distance))
        {
            return true;
        }

        return false;
    }
}
