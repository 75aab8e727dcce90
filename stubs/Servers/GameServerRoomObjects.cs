// Stand-in for the game's server: the objects of each room (wild pets, gifts, plots, ornaments, the public chest),
// plain data of its own, sent to a player who joins the room, and the fixes of the replies that change them.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Servers
{
    public partial class GameServer
    {
        private const int RespawnSecondsWhenUnknown = 30;
        private const float FriendshipPerMeal = 10f;

        private class RoomObjects
        {
            public readonly List<STCSendInfoRoom_WildPets> Pets = new List<STCSendInfoRoom_WildPets>();
            public readonly List<STCSendInfoRoom_RoomServerPrefab> Gifts = new List<STCSendInfoRoom_RoomServerPrefab>();
            public readonly Dictionary<string, STCDecors_PlantSeedOnInteractiveDecor> Plots = new Dictionary<string, STCDecors_PlantSeedOnInteractiveDecor>();
            public readonly List<STCSendInfoRoom_StickyDecoration> StickyDecorations = new List<STCSendInfoRoom_StickyDecoration>();
            public bool IsChestOpened;
        }

        private readonly Dictionary<string, RoomObjects> roomObjects = new Dictionary<string, RoomObjects>();

        /// <summary>A room's objects; the spawn room starts with a wild pet, a gift and a ripe plot (the scene's PLOT_0).</summary>
        private RoomObjects ObjectsOf(string room)
        {
            if (!roomObjects.TryGetValue(room, out RoomObjects objects))
            {
                objects = roomObjects[room] = new RoomObjects();
                if (room == SpawnRoom)
                {
                    objects.Pets.Add(new STCSendInfoRoom_WildPets
                    {
                        IdDb = 1, Seed = 7, CreatedAt = DateTime.UtcNow, InitialX = 0f, InitialY = 2f, XP = 150,
                        SkinSettings = "#8B5A2B,#F5DEB3", CurrentHP = GameFormula.GetPetLifeFromXP(150), FriendlyPercentage = 90f,
                        FavFoodItems = new[] { Food((int)EnumRessourcesSpriteId.RED_MUSHROOM) },
                        UsualFoodItems = new[] { Food((int)EnumRessourcesSpriteId.GREEN_LEAF) }
                    });
                    objects.Gifts.Add(new STCSendInfoRoom_RoomServerPrefab { GOSID = "GIFT_0", PosX = -4.5f, PosY = -4f });
                    objects.Plots["PLOT_0"] = new STCDecors_PlantSeedOnInteractiveDecor
                    {
                        Username = "player2", IDSID = "PLOT_0", RessourceSpriteId = EnumRessourcesSpriteId.SEED_ECALYPTUS,
                        PlantedAt = DateTime.UtcNow.AddDays(-1).ToString("yyyy-MM-dd HH:mm:ss")
                    };
                }
            }
            return objects;
        }

        private static GdbCharacterInventoryItem Food(int spriteId)
        {
            return new GdbCharacterInventoryItem { type = "resource", sprite_id = spriteId, quantity = 1 };
        }

        /// <summary>Each pet, gift and ornament in its own message, the plots in one, then the chest.</summary>
        private void SendRoomObjects(GameConnection client)
        {
            RoomObjects objects = ObjectsOf(client.Room);
            foreach (object item in objects.Pets.Cast<object>().Concat(objects.Gifts).Concat(objects.StickyDecorations))
            {
                SendToClient(client, item);
            }
            SendToClient(client, new STCSendInfoRoom_InteractiveDecors { InteractiveDecors = objects.Plots.Values.ToArray() });
            SendToClient(client, new STCSendInfoRoom_PublicChest { IsAvailable = !objects.IsChestOpened });
        }

        private static double NextRespawnTimestamp(int resourceSpriteId)
        {
            int seconds = CommonSettings.GetInventoryItemSettingForTypeAndSpriteId("resource", resourceSpriteId)?.naturalResourceRespawnSeconds ?? -1;
            return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() / 1000.0 + (seconds > 0 ? seconds : RespawnSecondsWhenUnknown);
        }

        /// <summary>The chest gives once: later openings get nothing.</summary>
        private void OpenChest(Relayed r)
        {
            RoomObjects objects = ObjectsOf(r.Sender.Room);
            if (objects.IsChestOpened)
            {
                NothingSent(r, "CTSOpenChest: the chest of " + r.Sender.Room + " is already opened");
                return;
            }
            objects.IsChestOpened = true;
            ((STCOpenChest)r.Stc).Gains = new[] { Gain(EnumRessourcesSpriteId.STONE, 2), Gain((EnumRessourcesSpriteId)15, 3) };
        }

        private static SkChestGain Gain(EnumRessourcesSpriteId spriteId, int quantity)
        {
            return new SkChestGain { Type = "resource", Value = ((int)spriteId).ToString(), Quantity = quantity };
        }

        private void NothingSent(Relayed r, string why)
        {
            r.Recipients = new List<GameConnection>();
            Note(why + ", nothing sent");
        }

        private void PlantSeed(Relayed r)
        {
            CTSDecors_PlantSeedItemOnInteractiveDecor cts = (CTSDecors_PlantSeedItemOnInteractiveDecor)r.Cts;
            RoomObjects objects = ObjectsOf(r.Sender.Room);
            if (cts.IDSID == null || cts.gdbCharacterInventoryItem == null || objects.Plots.ContainsKey(cts.IDSID))
            {
                NothingSent(r, "CTSDecors_PlantSeedItemOnInteractiveDecor: no free plot " + cts.IDSID + " or no seed");
                return;
            }
            STCDecors_PlantSeedOnInteractiveDecor plot = (STCDecors_PlantSeedOnInteractiveDecor)r.Stc;
            plot.RessourceSpriteId = (EnumRessourcesSpriteId)cts.gdbCharacterInventoryItem.sprite_id;
            plot.PlantedAt = CommonUtility.GetUTCNowStringDB();
            objects.Plots[cts.IDSID] = plot;
        }

        /// <summary>A ripe plot gives two green leaves and is free again.</summary>
        private void HarvestPlot(Relayed r)
        {
            string idsid = ((CTSDecors_TryHarvestInteractiveDecor)r.Cts).IDSID ?? "";
            RoomObjects objects = ObjectsOf(r.Sender.Room);
            objects.Plots.TryGetValue(idsid, out STCDecors_PlantSeedOnInteractiveDecor plot);
            int? growSeconds = plot == null ? null : CommonSettings.GetInventoryItemSettingForTypeAndSpriteId("resource", (int)plot.RessourceSpriteId)?.TotalTimeToGrowInSeconds;
            if (plot == null || CommonUtility.CalculateSecondsFromNowUTCAndDateTime(CommonUtility.ConvertStringDateTimeDBToDateTime(plot.PlantedAt)) < (growSeconds ?? 0))
            {
                NothingSent(r, "CTSDecors_TryHarvestInteractiveDecor: plot " + idsid + " is not ripe");
                return;
            }
            objects.Plots.Remove(idsid);
            ((STCDecors_HarvestInteractiveDecor)r.Stc).Rewards = new[] { Gain(EnumRessourcesSpriteId.GREEN_LEAF, 2) };
        }

        private void KeepStickyDecoration(string room, STCCharacterPlaceStickyDecoration placed)
        {
            ObjectsOf(room).StickyDecorations.Add(new STCSendInfoRoom_StickyDecoration
            {
                idsid = CTSCharacterPlaceStickyDecoration.GeneratePredictableUuidFromData(new CTSCharacterPlaceStickyDecoration
                {
                    username = placed.username, spriteId = placed.spriteId, x = placed.x, y = placed.y, rotation = placed.rotation
                }),
                spriteId = placed.spriteId, x = placed.x, y = placed.y, rotation = placed.rotation, createdAt = placed.createdAt, createdBy = placed.username
            });
        }

        /// <summary>The damage is the game's own roll, so the server confirms what the thrower saw; at 0 the pet goes.</summary>
        private void PetGotHit(Relayed r)
        {
            STCSendPetGotHit hit = (STCSendPetGotHit)r.Stc;
            RoomObjects objects = ObjectsOf(r.Sender.Room);
            STCSendInfoRoom_WildPets pet = objects.Pets.FirstOrDefault(p => p.IdDb == hit.DbID);
            if (pet == null)
            {
                NothingSent(r, "CTSSendPetGotHit: no pet " + hit.DbID + " in " + r.Sender.Room);
                return;
            }
            MagicBallHitResult roll = GameFormula.RollPlayerMagicBallHit(r.Sender.Level, GameFormula.GetLevelFromXP(pet.XP), pet.IdDb, pet.Seed, (int)pet.CurrentHP, r.Sender.Username);
            pet.CurrentHP = Math.Max(0f, pet.CurrentHP - roll.Damage);
            hit.CurrentHP = pet.CurrentHP;
            if (pet.CurrentHP <= 0)
            {
                objects.Pets.Remove(pet);
            }
        }

        private void FeedPet(Relayed r)
        {
            STCFeedPet feed = (STCFeedPet)r.Stc;
            STCSendInfoRoom_WildPets pet = ObjectsOf(r.Sender.Room).Pets.FirstOrDefault(p => p.IdDb.ToString() == feed.petId);
            if (pet == null)
            {
                NothingSent(r, "CTSFeedPet: no pet " + feed.petId + " in " + r.Sender.Room);
                return;
            }
            pet.FriendlyPercentage = Math.Min(100f, pet.FriendlyPercentage + FriendshipPerMeal);
            feed.friendlyPercentage = pet.FriendlyPercentage;
            feed.xp = pet.XP;
            feed.favFoodItems = pet.FavFoodItems;
        }

        /// <summary>The first player to take a gift gets an ornament; the gift is gone for the room.</summary>
        private void TakeGift(Relayed r)
        {
            STCRoomServerPrefabPlayerInteract taken = (STCRoomServerPrefabPlayerInteract)r.Stc;
            if (ObjectsOf(r.Sender.Room).Gifts.RemoveAll(g => g.GOSID == taken.GOSID) == 0)
            {
                NothingSent(r, "CTSRoomServerPrefabPlayerInteract: no gift " + taken.GOSID + " in " + r.Sender.Room);
                return;
            }
            taken.Gains = new[] { Gain((EnumRessourcesSpriteId)96, 1) };
        }
    }
}
