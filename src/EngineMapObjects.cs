using System;
using System.Linq;
using UnityEngine;

/// <summary>
/// The Engine's part for the map's objects: the room's state and the server's replies handed to the resources,
/// plots, ornaments, wild pets, the public chest and the gifts, and the player's teleports.
/// When the player joins a room, what the scene showed of the previous one goes; the server then sends the room's
/// state: one STCSendInfoRoom_* message per wild pet, ornament and gift, the plots in one, and the chest's availability.
/// </summary>
public partial class Engine
{
    private void OnMapObjects()
    {
        On<STCCharacterStartHarvestingResource>(m => InteractiveNaturalResource.FindByPredictablePrefabId(m.predictablePrefabId)?.SetHarvestingFromServer(m.username, m.toolSpriteId));
        On<STCCharacterCancelHarvestingResource>(m => InteractiveNaturalResource.FindByPredictablePrefabId(m.predictablePrefabId)?.ClearHarvesting());
        On<STCCharacterPickUpResource>(PickUpResource);
        On<STCSendInfoRoom_InteractiveDecors>(SetPlotsInRoom);
        On<STCDecors_PlantSeedOnInteractiveDecor>(PlantSeed);
        On<STCDecors_HarvestInteractiveDecor>(HarvestPlot);
        On<STCSendInfoRoom_StickyDecoration>(m => StickyDecorationPrefab.CreateStickyDecoration(m.idsid, m.spriteId, m.x, m.y, m.createdBy, m.rotation, ParseDate(m.createdAt)));
        On<STCCharacterPlaceStickyDecoration>(m => StickyDecorationPrefab.CreateStickyDecoration(null, m.spriteId, m.x, m.y, m.username, m.rotation, ParseDate(m.createdAt)));
        On<STCCharacterRemoveStickyDecoration>(m => StickyDecorationPrefab.RemoveStickyDecoration(m.idsid));
        On<STCSendInfoRoom_WildPets>(SetWildPet);
        On<STCPetAttackAction>(m => PetContainer.Find(m.DbID)?.ThrowBallAnim(m));
        On<STCSendPetGotHit>(PetGotHit);
        On<STCFeedPet>(m => PetContainer.Find(int.Parse(m.petId))?.ApplyFeedServer(m));
        On<STCSendInfoRoom_PublicChest>(m => SetChestsAvailability(m.IsAvailable));
        On<STCOpenChest>(OpenChest);
        On<STCSendInfoRoom_RoomServerPrefab>(AddRoomServerPrefab);
        On<STCRoomServerPrefabPlayerInteract>(RoomServerPrefabInteracted);
        On<STCTeleportMapCommand>(m => MoveMine(m.X, m.Y));
        On<STCTeleportP2PCommand>(m => MoveMine(m.X, m.Y));
    }

    /// <summary>The server's pets are wild: they have no owner (a newly made pet's prefab owner slot, if it holds one, goes).</summary>
    private static void SetWildPet(STCSendInfoRoom_WildPets data)
    {
        bool isNew = !PetContainer.Find(data.IdDb);
        PetContainer pet = PetContainer.Instantiate(data);
        if (isNew && pet.owner)
        {
            Destroy(pet.owner.gameObject);
        }
        pet.SetOwner(null);
    }

    /// <summary>
    /// The room's objects and players shown so far go, made inactive at once so that the new room's state finds
    /// none of them.
    /// </summary>
    private static void ClearRoomObjects()
    {
        Component[] shown = FindObjectsByType<PetContainer>().Where(pet => pet.IsWild()).Cast<Component>()
            .Concat(FindObjectsByType<RoomServerPrefab>()).Concat(FindObjectsByType<StickyDecorationPrefab>())
            .Concat(FindObjectsByType<CharacterContainer>().Where(c => !c.isNPC)).ToArray();
        foreach (Component component in shown)
        {
            component.gameObject.SetActive(false);
            Destroy(component.gameObject);
        }
    }

    /// <summary>The room's planted plots; the others are empty.</summary>
    private static void SetPlotsInRoom(STCSendInfoRoom_InteractiveDecors room)
    {
        foreach (PlayerPlant plant in FindObjectsByType<PlayerPlant>())
        {
            plant.HarvestOrResetFrontendOnly();
        }
        PlantsManager.SetInteractiveDecorsInRoom(room.InteractiveDecors);
    }

    /// <summary>A teleport: the player is placed at once; the new room's STCJoinRoom follows.</summary>
    private static void MoveMine(float x, float y)
    {
        if (CharacterContainer.Mine)
        {
            CharacterContainer.Mine.transform.position = new Vector3(x, y, 0);
        }
    }

    /// <summary>The harvester's item arrives; the resource shows again at the server's respawn time (Unix seconds).</summary>
    private static void PickUpResource(STCCharacterPickUpResource message)
    {
        InteractiveNaturalResource resource = InteractiveNaturalResource.FindByPredictablePrefabId(message.predictablePrefabId);
        if (resource)
        {
            resource.ClearHarvesting();
            resource.SetServerNextRespawnTime(DateTime.UnixEpoch.AddSeconds(message.nextRespawnServerTimestamp));
        }
        GdbCharacterInventoryItem won = message.characterWonItem?.inventoryItemWon;
        if (won != null)
        {
            ReceiveGains(message.characterWonItem.playername, new[] { new SkChestGain { Type = won.type, Value = won.sprite_id.ToString(), Quantity = won.quantity, Metadata = won.metadata } });
        }
    }

    /// <summary>A seed planted: the planter's seed is used up.</summary>
    private static void PlantSeed(STCDecors_PlantSeedOnInteractiveDecor plot)
    {
        PlantsManager.SetInteractiveDecorsInRoom(new[] { plot });
        if (plot.Username == account.playername)
        {
            account.RemoveInventoryItemFrontendOnly(plot.RessourceSpriteId, 1);
        }
    }

    private static void HarvestPlot(STCDecors_HarvestInteractiveDecor message)
    {
        InteractiveDecorSID.Find(message.IDSID)?.GetComponent<PlayerPlant>().HarvestOrResetFrontendOnly();
        ReceiveGains(message.Playername, message.Rewards);
    }

    private static DateTime? ParseDate(string iso8601)
    {
        return string.IsNullOrEmpty(iso8601) ? null : CommonUtility.ParseStringISO8601ToDateTime(iso8601);
    }

    /// <summary>A hit confirmed: the pet turns on its attacker, takes the server's life, and goes at 0.</summary>
    private static void PetGotHit(STCSendPetGotHit hit)
    {
        PetContainer pet = PetContainer.Find(hit.DbID);
        if (pet == null)
        {
            return;
        }
        pet.SetCurrentPlayernameTarget(hit.From);
        pet.SetActualServerConfirmedLife(hit.CurrentHP);
        if (hit.CurrentHP <= 0)
        {
            pet.ForceDisappears();
        }
    }

    private static void SetChestsAvailability(bool isAvailable)
    {
        foreach (InteractivePublicChest chest in FindObjectsByType<InteractivePublicChest>())
        {
            chest.SetAvailability(isAvailable);
        }
    }

    private static void OpenChest(STCOpenChest message)
    {
        SetChestsAvailability(false);
        ReceiveGains(message.Username, message.Gains);
    }

    /// <summary>A gift of the room, made from the gift prefab unless it is already shown.</summary>
    private static void AddRoomServerPrefab(STCSendInfoRoom_RoomServerPrefab info)
    {
        if (FindObjectsByType<RoomServerPrefab>().Any(prefab => prefab.GetGOSID() == info.GOSID))
        {
            return;
        }
        GameObject go = Instantiate(RessourcesManager.Main.GiftInteractiveMapItemPrefab);
        go.transform.position = new Vector3(info.PosX, info.PosY, 0);
        go.GetComponent<PrefabInteractiveGiftMap>().SetEssentialsInfos(info.GOSID, info.PrefabTypeId);
    }

    private static void RoomServerPrefabInteracted(STCRoomServerPrefabPlayerInteract message)
    {
        RoomServerPrefab prefab = FindObjectsByType<RoomServerPrefab>().FirstOrDefault(p => p.GetGOSID() == message.GOSID);
        if (prefab)
        {
            Destroy(prefab.gameObject);
        }
        ReceiveGains(message.playername, message.Gains);
    }

    /// <summary>What the player won is added to the inventory and told in the chat; others' gains are theirs.</summary>
    private static void ReceiveGains(string playername, SkChestGain[] gains)
    {
        if (playername != account.playername || gains == null)
        {
            return;
        }
        account.AddInventoryResourceItemFrontendOnly(gains);
        foreach (SkChestGain gain in gains)
        {
            string name = CommonSettings.GetInventoryItemSettingForTypeAndSpriteId(gain.Type, int.Parse(gain.Value))?.Name ?? gain.Type;
            CanvasInterface.Instance.AddCanalMessage(string.Format(Translate.Get("You won {0} x {1}"), gain.Quantity, name), EnumCanalMessageType.INFO_GAME);
        }
    }
}
