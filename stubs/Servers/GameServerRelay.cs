// Stand-in for the game's server: answers each CTS* message with its STC* counterpart (a general copier plus a
// short table of per-message fixes), and routes it to the room, a target player, the staff or everyone.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json.Linq;

namespace Servers
{
    public partial class GameServer
    {
        private enum Route
        {
            Room,       // the sender's room, the sender included
            Target,     // the target player only
            TargetRoom, // the target's room
            All,        // every client
            Staff,      // every client whose role is staff
            Self        // the sender only
        }

        private class Rule
        {
            public Route Route = Route.Room;
            public string TargetField;                   // the CTS field that names the target player
            public string Reply;                         // the STC class, when its name is not the CTS one's
            public string[] Renames = new string[0];     // "CtsField>StcField" for names that differ
            public Action<Relayed> Fix;                  // last touches, and what the server keeps
        }

        private class Relayed
        {
            public GameConnection Sender;
            public GameConnection Target;
            public object Cts;
            public object Stc;
            public List<GameConnection> Recipients;      // set by a Fix to replace the route
        }

        // STC fields that name the sender, and the ones that name its room.
        private static readonly string[] SenderFields = { "From", "Username", "Playername", "playername", "username", "UsernameStaff", "playerNameSenderOffer" };
        private static readonly string[] RoomFields = { "RoomName", "roomName", "nameroom" };

        // CTS fields that name a target player, for messages without a rule.
        private static readonly string[] TargetFields = { "To", "UsernameTo", "playerNameDestOffer" };

        private readonly Dictionary<string, Rule> rules;
        private readonly Dictionary<string, int> teamPoints = new Dictionary<string, int>();
        private string eventName; // the event the staff started last

        private Dictionary<string, Rule> CreateRules()
        {
            return new Dictionary<string, Rule>
            {
                ["CTSSendGlobalMessage"] = new Rule { Route = Route.All },
                ["CTSSendStaffMessage"] = new Rule { Route = Route.Staff },
                ["CTSSendPrivateMessage"] = new Rule { Route = Route.Target, TargetField = "To" },
                ["CTSKickCommand"] = new Rule { Route = Route.Target, TargetField = "To" },
                ["CTSMuteCommand"] = new Rule { Route = Route.Target, TargetField = "Username", Renames = new[] { "Username>To" } },
                ["CTSApplyEffect"] = new Rule
                {
                    Route = Route.TargetRoom, TargetField = "Username", Renames = new[] { "Username>To" },
                    Fix = r => KeepEffect(r.Target, (STCApplyEffect)r.Stc)
                },
                ["CTSSetPlayerTeam"] = new Rule
                {
                    Route = Route.TargetRoom, TargetField = "To",
                    Fix = r => r.Target.ColorEventTeam = ((STCSetPlayerTeam)r.Stc).ColorTeam
                },
                ["CTSThrowBall"] = new Rule { Renames = new[] { "DirectionX>DirX", "DirectionY>DirY" } },
                ["CTSAddPointsEvent"] = new Rule
                {
                    Renames = new[] { "ToTeamColor>TeamColor" },
                    Fix = r => AddTeamPoints((STCAddPointsEvent)r.Stc)
                },
                ["CTSOpenChest"] = new Rule { Route = Route.Room, Fix = OpenChest }, // the client sends it without To
                ["CTSDecors_PlantSeedItemOnInteractiveDecor"] = new Rule { Reply = "STCDecors_PlantSeedOnInteractiveDecor", Fix = PlantSeed },
                ["CTSDecors_TryHarvestInteractiveDecor"] = new Rule { Reply = "STCDecors_HarvestInteractiveDecor", Fix = HarvestPlot },
                ["CTSSendPetGotHit"] = new Rule { Fix = PetGotHit },
                ["CTSFeedPet"] = new Rule { Fix = FeedPet },
                ["CTSRoomServerPrefabPlayerInteract"] = new Rule { Fix = TakeGift },
                ["CTSStartEvent"] = new Rule { Fix = r => eventName = ((STCStartEvent)r.Stc).Name },
                ["CTSEndEvent"] = new Rule { Fix = r => ((STCEndEvent)r.Stc).Name ??= eventName },
                ["CTSScoreEvent"] = new Rule { Route = Route.Self, Fix = r => ((STCScoreEvent)r.Stc).DataScore = JObject.FromObject(teamPoints).ToString(Newtonsoft.Json.Formatting.None) },
                ["CTSModuleQuests_UpdatePlayerQuestFinished"] = new Rule
                {
                    Route = Route.Self,
                    Fix = r => QuestFinished(r.Sender, (CTSModuleQuests_UpdatePlayerQuestFinished)r.Cts, (STCModuleQuests_UpdatePlayerQuestFinished)r.Stc)
                },
                ["CTSUpdatePosition"] = new Rule
                {
                    Fix = r =>
                    {
                        CTSUpdatePosition p = (CTSUpdatePosition)r.Cts;
                        r.Sender.X = p.X;
                        r.Sender.Y = p.Y;
                        r.Sender.IsRight = p.isRight;
                    }
                },
                ["CTSSetPosture"] = new Rule { Fix = r => r.Sender.PostureId = ((CTSSetPosture)r.Cts).PostureId },
                ["CTSSendSkinConfigUpdate"] = new Rule
                {
                    Fix = r =>
                    {
                        SkSkinConfig skin = ((CTSSendSkinConfigUpdate)r.Cts).SkinConfig ?? new SkSkinConfig();
                        r.Sender.SkinConfig = skin;
                        if (r.Sender.Account != null)
                        {
                            r.Sender.Account.skin_config = skin;
                        }
                    }
                },
                ["CTSAchievementsClaimAchievement"] = new Rule { Route = Route.Self, Fix = r => ClaimAchievement(r.Sender, (STCAchievementsClaimAchievement)r.Stc) },
                ["CTSCharacterPickUpResource"] = new Rule
                {
                    Fix = r =>
                    {
                        STCCharacterPickUpResource stc = (STCCharacterPickUpResource)r.Stc;
                        stc.characterWonItem = new STCCharacterWonItem
                        {
                            playername = r.Sender.Username,
                            roomName = r.Sender.Room,
                            inventoryItemWon = NewItem(r.Sender, ((CTSCharacterPickUpResource)r.Cts).resourceSpriteId),
                            isFrontendAnimationDisplayed = true,
                            isFrontendHasFoundMessageDisplayed = true,
                            isFrontendHasWonMessageDisplayed = true
                        };
                        stc.nextRespawnServerTimestamp = NextRespawnTimestamp(((CTSCharacterPickUpResource)r.Cts).resourceSpriteId);
                    }
                },
                ["CTSCrafting_SuccessfullyCraftedItem"] = new Rule
                {
                    Fix = r =>
                    {
                        STCCrafting_SuccessfullyCraftedItem stc = (STCCrafting_SuccessfullyCraftedItem)r.Stc;
                        stc.resultItem = new SkChestGain { Type = "resource", Value = stc.resultItemSpriteId.ToString(), Quantity = 1 };
                        // An instant craft costs the recipe's price, taken from the player's money; refused when short.
                        stc.moneyPaidForCraft = ((CTSCrafting_SuccessfullyCraftedItem)r.Cts).hasPaidForCraft
                            ? Enum.GetValues<CraftingTableType>().SelectMany(ServerGameSettingsManager.GetServerRecipes).First(recipe => recipe.recipeName == stc.recipeName).priceForInstantCraft : 0;
                        if (r.Sender.Money < stc.moneyPaidForCraft)
                        {
                            Note("CTSCrafting_SuccessfullyCraftedItem: " + r.Sender.Username + " has not " + stc.moneyPaidForCraft + " money, nothing sent");
                            r.Recipients = new List<GameConnection>();
                            return;
                        }
                        r.Sender.Money -= stc.moneyPaidForCraft;
                    }
                },
                ["CTSCharacterPlaceStickyDecoration"] = new Rule
                {
                    Fix = r =>
                    {
                        ((STCCharacterPlaceStickyDecoration)r.Stc).createdAt = DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss.fffZ");
                        KeepStickyDecoration(r.Sender.Room, (STCCharacterPlaceStickyDecoration)r.Stc);
                    }
                },
                ["CTSCommerce_SendExchangeOfferToPlayer"] = new Rule
                {
                    Route = Route.Target, TargetField = "playerNameDestOffer",
                    Fix = r =>
                    {
                        r.Sender.PendingOffer = (STCCommerce_SendExchangeOfferToPlayer)r.Stc;
                        r.Target.PendingOffer = (STCCommerce_SendExchangeOfferToPlayer)r.Stc;
                    }
                },
                ["CTSCommerce_SendExchangeOfferDecision"] = new Rule
                {
                    Fix = r => ExchangeDecision(r.Sender, (CTSCommerce_SendExchangeOfferDecision)r.Cts, r)
                },
                ["CTSBuyAndPlaceCraftableItem"] = new Rule { Fix = BuyCraftableItem },
                // The merchant's trades move the player's money as they do in the game.
                ["CTSCommerce_BuyItemFromNPC"] = new Rule { Fix = r => r.Sender.Money -= Price(((CTSCommerce_BuyItemFromNPC)r.Cts).gain, "BUY") },
                ["CTSCommerce_SellItemToNPC"] = new Rule { Fix = r => r.Sender.Money += Price(((CTSCommerce_SellItemToNPC)r.Cts).gain, "SELL") }
            };
        }

        /// <summary>CTSX -> STCX: copies the fields of the same name, fills sender and room, applies the rule.</summary>
        private void Relay(GameConnection sender, string type, JObject data)
        {
            rules.TryGetValue(type ?? "", out Rule rule);
            Type stcType = type != null && type.StartsWith("CTS") ? GameType(rule?.Reply ?? "STC" + type.Substring(3)) : null;
            if (stcType == null)
            {
                Note(type + " has no STC counterpart: nothing sent");
                return;
            }
            Type ctsType = GameType(type);
            object cts = ctsType == null ? null : data.ToObject(ctsType);
            JObject source = cts == null ? data : JObject.FromObject(cts);

            if (rule == null)
            {
                rule = new Rule();
                string targetField = TargetFields.FirstOrDefault(f => source.Property(f) != null);
                if (targetField != null)
                {
                    rule.Route = Route.Target;
                    rule.TargetField = targetField;
                }
            }

            Relayed relayed = new Relayed { Sender = sender, Cts = cts };
            if (rule.TargetField != null)
            {
                string targetName = (string)source.GetValue(rule.TargetField, StringComparison.OrdinalIgnoreCase);
                relayed.Target = FindOnline(targetName);
                if (relayed.Target == null)
                {
                    Note(type + ": target " + (targetName ?? "(none)") + " is not online, nothing sent");
                    return;
                }
            }

            relayed.Stc = Copy(source, stcType, rule, sender, relayed.Target);
            rule.Fix?.Invoke(relayed);
            SendTo(relayed.Recipients ?? Recipients(rule.Route, sender, relayed.Target), relayed.Stc, stcType.Name);
        }

        private static object Copy(JObject source, Type stcType, Rule rule, GameConnection sender, GameConnection target)
        {
            JObject stc = new JObject();
            foreach (FieldInfo field in stcType.GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                JToken value = source.GetValue(field.Name, StringComparison.OrdinalIgnoreCase);
                if (SenderFields.Contains(field.Name))
                {
                    value = sender.Username;
                }
                else if (RoomFields.Contains(field.Name))
                {
                    // A message shown in the target's room names that room.
                    value = rule.Route == Route.TargetRoom ? target.Room : sender.Room;
                }
                if (value != null && value.Type != JTokenType.Null)
                {
                    stc[field.Name] = value.DeepClone();
                }
            }
            foreach (string rename in rule.Renames)
            {
                string[] pair = rename.Split('>');
                JToken value = source.GetValue(pair[0], StringComparison.OrdinalIgnoreCase);
                if (value != null && value.Type != JTokenType.Null)
                {
                    stc[pair[1]] = value.DeepClone();
                }
            }
            return stc.ToObject(stcType);
        }

        private IEnumerable<GameConnection> Recipients(Route route, GameConnection sender, GameConnection target)
        {
            switch (route)
            {
                case Route.Target:
                    return new[] { target };
                case Route.TargetRoom:
                    return InRoom(target.Room);
                case Route.All:
                    return clients.ToList();
                case Route.Staff:
                    return clients.Where(c => c.IsStaff).ToList();
                case Route.Self:
                    return new[] { sender };
                default:
                    return InRoom(sender.Room);
            }
        }

        private static Type GameType(string name)
        {
            Type type = GameAssembly.GetType(name);
            return type != null && type.IsClass ? type : null;
        }

        // ---------------------------------------------------------------- the fixes that keep state

        private static void KeepEffect(GameConnection target, STCApplyEffect effect)
        {
            if (effect.characterEffect == null)
            {
                return;
            }
            if (effect.characterEffect.EffectType == ApplyEffectType.SET_RESET)
            {
                target.Effects.Clear();
                return;
            }
            target.Effects.RemoveAll(e => e.characterEffect.EffectType == effect.characterEffect.EffectType);
            target.Effects.Add(effect);
        }

        private void AddTeamPoints(STCAddPointsEvent stc)
        {
            string team = stc.TeamColor ?? "";
            teamPoints[team] = (teamPoints.TryGetValue(team, out int total) ? total : 0) + stc.AddedPoints;
            stc.TotalPoints = teamPoints[team];
        }

        private static GdbCharacterInventoryItem NewItem(GameConnection owner, int spriteId)
        {
            return new GdbCharacterInventoryItem { uuid = Guid.NewGuid().ToString(), playername = owner.Username, type = "resource", sprite_id = spriteId, quantity = 1 };
        }

        private static int Price(SkChestGain gain, string mode) => CommonSettings.GetInventoryItemPrice(gain.Type, int.Parse(gain.Value), mode);

        /// <summary>The price (the shop's labels: a bomb 50 techtron, an energy recharge 10) is taken from the account; refused when short.</summary>
        private static void BuyCraftableItem(Relayed r)
        {
            STCBuyAndPlaceCraftableItem stc = (STCBuyAndPlaceCraftableItem)r.Stc;
            stc.PriceTechtron = stc.Type == Engine.CRAFTABLE_ITEM_BOMB ? 50 : 10;
            if (r.Sender.Account == null || r.Sender.Account.techtron < stc.PriceTechtron)
            {
                Note("CTSBuyAndPlaceCraftableItem: " + r.Sender.Username + " has not " + stc.PriceTechtron + " techtron, nothing sent");
                r.Recipients = new List<GameConnection>();
                return;
            }
            r.Sender.Account.techtron -= stc.PriceTechtron;
        }

        /// <summary>The decision names no one: it completes the pending offer between the sender and its partner.</summary>
        private void ExchangeDecision(GameConnection sender, CTSCommerce_SendExchangeOfferDecision cts, Relayed r)
        {
            STCCommerce_SendExchangeOfferToPlayer offer = sender.PendingOffer;
            r.Recipients = new List<GameConnection>();
            if (offer == null)
            {
                Note("CTSCommerce_SendExchangeOfferDecision: " + sender.Username + " has no pending offer, nothing sent");
                return;
            }
            STCCommerce_SendExchangeOfferDecision stc = (STCCommerce_SendExchangeOfferDecision)r.Stc;
            stc.isOfferCancelled = cts.isOfferDeclined;
            stc.isOfferAccepted = cts.isOfferAccepted;
            stc.playerNameSenderOffer = offer.playerNameSenderOffer;
            stc.playerNameDestOffer = offer.playerNameDestOffer;
            stc.itemsSenderOffer = offer.itemsSenderOffer;
            stc.itemsDestOffer = offer.itemsDestOffer;
            stc.moneySenderOffer = offer.moneySenderOffer;
            stc.moneyDestOffer = offer.moneyDestOffer;
            foreach (string name in new[] { offer.playerNameSenderOffer, offer.playerNameDestOffer })
            {
                GameConnection party = FindOnline(name);
                if (party != null)
                {
                    r.Recipients.Add(party);
                    if (cts.isOfferAccepted || cts.isOfferDeclined)
                    {
                        party.PendingOffer = null;
                    }
                }
            }
        }
    }
}
