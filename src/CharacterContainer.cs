using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// The component of every character in the room: the player's own (Mine), the other players' and the NPCs'.
/// </summary>
public class CharacterContainer : MonoBehaviour
{
    public static CharacterContainer Mine;

    public string username;
    public bool isNPC;

    /// <summary>A merchant NPC (one with items for sale) opens its shop from the action button near it.</summary>
    private void Update()
    {
        if (isNPC && CommonSettings.GetNPCMerchantItemsForSale(username).Count > 0)
        {
            Engine.DisplayActionButtonIfNearby(gameObject, transform, 1f, true, TryOpenMerchant);
        }
    }

    private bool TryOpenMerchant()
    {
        PanelMerchant.Main.OpenShowAndSetup(gameObject, CommonSettings.GetNPCMerchantItemsForSale(username));
        return true;
    }

    public static CharacterContainer Find(string playername)
    {
        return FindObjectsByType<CharacterContainer>().FirstOrDefault(character => character.username == playername);
    }

    public static IEnumerable<CharacterContainer> FindAllNPCS()
    {
        return FindObjectsByType<CharacterContainer>().Where(character => character.isNPC);
    }

    public string GetUsername()
    {
        return username;
    }

    public bool IsMine()
    {
        return this == Mine;
    }

    public bool IsNear(Vector3 position, float distance)
    {
        return Vector2.Distance(transform.position, position) <= distance;
    }

    public void RefreshQuestInfoIfNPC()
    {
    }

    public void SetIsWriting(bool isWriting)
    {
    }

    public void UpdateSkinConfig(SkSkinConfig skinConfig)
    {
    }

    public void UpdateSide(bool isFacingRight)
    {
        GetComponent<PlatformerCharacter2DCustom>().IsFacingRight = isFacingRight;
    }

    public void ThrowBallAnim(float x, float y, bool isFacingRight, float dirX, float dirY, int delay)
    {
    }

    public void FallAsleep(bool isSleeping)
    {
    }

    public void SendPosition()
    {
    }

    public void AddSnapshotSequencePositionToQueue()
    {
    }

    public void enableShadow(bool isGrounded)
    {
    }

    private void OnMouseUpAsButton() { if (isNPC) PanelRPCMessage.Instance.ShowCurrentQuestsListNPC(username); }
}
