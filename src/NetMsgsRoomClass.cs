/*
 * Declares the message payloads of the room layer. Following the classes' own comments, CTS types
 * travel from client to server and STC types from server to one client or to a group. Most STC
 * types echo the fields of a matching CTS type and add the sender's name and often the room name,
 * so receivers know who acted and where. The messages cover movement, chat, effects, harvesting,
 * sticky decorations, pets, NPC trade and player exchanges, crafting, planting, quests, team
 * events, staff commands and login. Inventory items travel as whole GdbCharacterInventoryItem
 * objects, including their metadata JSON text.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using SQLite;
using Newtonsoft.Json;
using TMPro;
using UnityEngine.UI;
using Newtonsoft.Json.Linq;

// -------------------------------------------------- MESSAGES --------------------------------------------------


[Serializable] public class CTSAddBotRoom
{
	public string Playername;
}

[Serializable] public class CTSRemoveBotRoom
{
	public string Playername;
}

[Serializable] public class CTSApplyEffect
{
	// CLIENT TO SERVER
	public string Username; // Target of the effect (not necessarily the player who sent the message)
	/// <summary>
	/// The effect to apply; the same class is the payload of STCApplyEffect, and STCJoinRoom
	/// carries an array of those.
	/// </summary>
	public CharacterEffect characterEffect;
}

[Serializable] public class CharacterEffect
{
	// CLIENT TO SERVER
	public ApplyEffectType EffectType;
	/// <summary>
	/// Holds a float and a string slot side by side, next to EffectType.
	/// </summary>
	public Single floatValue;
	public string stringValue;
}

[Serializable] public class CTSBuyAndPlaceCraftableItem
{
	/// <summary>
	/// The client sends only a position and a type; STCBuyAndPlaceCraftableItem returns these with
	/// Playername and the PriceTechtron charged.
	/// </summary>
	public SPosition Position;
	public string Type;
}

[Serializable] public class CTSOpenChest
{
	// FROM CLIENT TO SERVER
	public string To; // Username
	public string Data; // Could be a chest type "chest_type_1"
}

[Serializable] public class CTSSendPrivateMessage
{
	// FROM CLIENT TO SERVER
	public string To;  // Receiver's username
	public string Message;
}

[Serializable] public class CTSSendRoomMessage
{
	// FROM CLIENT TO SERVER
	public string Message;
}

[Serializable] public class CTSSetPosture
{
	/// <summary>
	/// Only the posture id is sent; STCSetPosture adds the Playername it applies to.
	/// </summary>
	public string PostureId;
}

[Serializable] public class CTSSendSkinConfigUpdate
{
	/// <summary>
	/// The player name travels inside the body, and STCSendSkinConfigUpdate repeats the same two
	/// fields.
	/// </summary>
	public string Playername;
	public SkSkinConfig SkinConfig;
}

[Serializable] public class CTSThrowBall
{
	/// <summary>
	/// Damage is sent as a string. The direction fields are named DirectionX and DirectionY here
	/// but DirX and DirY in STCThrowBall, so copying between the two has to map them by hand.
	/// </summary>
	public string BallType;
	public string Damage;
	public Single X;
	public Single Y;
	public Boolean IsRightDirection;
	public Single DirectionY;
	public Single DirectionX;
}

[Serializable] public class CTSUpdatePosition
{
	// FROM CLIENT TO SERVER
	public string Username;
	/// <summary>
	/// Mirrored field-for-field by STCUpdatePosition; AnimName carries an Int32.
	/// </summary>
	public Single X;
	public Single Y;
	public Int32 AnimName;
	public Boolean Ground;
	public Single vSpeed;
	public Single Speed;
	public Boolean isRight;
}

[Serializable] public class CTSWritingRoomMessage
{
	// FROM CLIENT TO SERVER
	public string From;
	/// <summary>
	/// IsWriting switches the typing state on or off for From in RoomName; STCWritingRoomMessage
	/// repeats the same fields.
	/// </summary>
	public string RoomName;
	public string Message;
	public Boolean IsMobile;
	public Boolean IsWriting;
}

[Serializable] public class STCApplyEffect
{
	// FROM SERVER TO CLIENT
	public string RoomName;
	/// <summary>
	/// Adds the room, the sender and the target to the client-sent CharacterEffect.
	/// </summary>
	public string From;
	public string To;
	public CharacterEffect characterEffect;
}

[Serializable] public class STCBuyAndPlaceCraftableItem
{
	/// <summary>
	/// PriceTechtron is the amount reported for the placement, echoed alongside the sender's
	/// Position and Type.
	/// </summary>
	public string Playername;
	public string Type;
	public SPosition Position;
	public int PriceTechtron;
}

[Serializable] public class STCJoinRoom
{
	// FROM SERVER TO CLIENT
	public string Username;
	/// <summary>
	/// Snapshot of one player's visible state for a room: position, facing, posture, team colour,
	/// premium type, skin and effects. CurrentEmoji is a Boolean here.
	/// </summary>
	public string ClientLanguage;
	public Single X;
	public Single Y;
	public int Money;
	public int Role;
	public int Gender;
	public int Level;
	public string PostureId;
	public Boolean IsSleeping;
	public Boolean IsSitting;
	public Boolean IsRight;
	public Boolean CurrentEmoji;
	public EnumPremiumType PremiumType;
	public string ColorEventTeam;
	public string RoomName;
	public STCApplyEffect[] Effects;
	public SkSkinConfig SkinConfig;
}

[Serializable] public class STCLeaveRoom
{
	// FROM SERVER TO CLIENT
	public string Username;
}

[Serializable] public class STCLevelUp
{
	// FROM SERVER TO CLIENT GROUP
	public string Playername;
	/// <summary>
	/// Level comes with XP and the XP thresholds of the next and previous levels in one message.
	/// </summary>
	public int Level; //new level
	public int XP;
	public int NextLevelXP;
	public int PreviousLevelXP;
}

[Serializable] public class STCOpenChest
{
	// FROM SERVER TO CLIENT
	public string Username;
	/// <summary>
	/// Gains lists every reward of the opened chest in SkChestGain form.
	/// </summary>
	public SkChestGain[] Gains;
}

[Serializable] public class STCSetPosture
{
	public string Playername;
	public string PostureId;
}

[Serializable] public class STCThrowBall
{
	/// <summary>
	/// Same content as CTSThrowBall plus the thrower's Username, with direction under DirX/DirY.
	/// </summary>
	public string Username;
	public string BallType;
	public string Damage;
	public Single X;
	public Single Y;
	public Boolean IsRightDirection;
	public Single DirX;
	public Single DirY;
}

[Serializable] public class STCUpdatePosition
{
	// FROM SERVER TO CLIENT
	public string Username;
	public Single X;
	public Single Y;
	public Int32 AnimName;
	public Boolean Ground;
	public Single vSpeed;
	public Single Speed;
	public Boolean isRight;
}

[Serializable] public class CTSSendSequencePositions
{
	// FROM CLIENT TO SERVER
	public string Username;
	/// <summary>
	/// A batch of positions sent in one message; STCSendSequencePositions relays it to the group
	/// under the same Username.
	/// </summary>
	public SequencePosition[] Sequence;
}

[Serializable] public class STCSendSequencePositions
{
	// FROM SERVER TO CLIENT GROUP
	public string Username;
	public SequencePosition[] Sequence;
}

[Serializable] public class STCAddXP
{
	// FROM SERVER TO CLIENT
	public string From;
	public string To;
	/// <summary>
	/// Carries both the XP total and the amount just added, plus sender and receiver.
	/// </summary>
	public int XPTotal;
	public int XPAdded;
}

[Serializable] public class STCSendPlayerSmiley
{
	// FROM SERVER TO CLIENT
	public string From;
	public string To;
	public int IndexSmiley;
}

[Serializable] public class STCSendPlayerHP
{
	// FROM SERVER TO CLIENT
	public Single HP;
}

[Serializable] public class STCSendSkinConfigUpdate
{
	public string Playername;
	public SkSkinConfig SkinConfig;
}

[Serializable] public class CTSManualRemoveInventoryItem
{
	/// <summary>
	/// The whole inventory item object is sent, metadata included, not only an id.
	/// </summary>
	public GdbCharacterInventoryItem GdbCharacterInventoryItem;
}

[Serializable] public class CTSManualUseInventoryItem
{
	/// <summary>
	/// Usage metadata is its own JSON string, separate from the item's metadata field;
	/// STCManualUseInventoryItem adds playername and roomName.
	/// </summary>
	public string jsonInventoryItemUsageMetadata;
	public GdbCharacterInventoryItem inventoryItemUsed;
}

[Serializable] public class STCManualUseInventoryItem
{
	public string playername;
	public string roomName;
	public string jsonInventoryItemUsageMetadata;
	public GdbCharacterInventoryItem inventoryItemUsed;
}

[Serializable] public class CTSCharacterEnterWater
{
	public string username;
}

[Serializable] public class STCCharacterWonItem
{
	public string playername;
	public string roomName;
	public GdbCharacterInventoryItem inventoryItemWon;
	/// <summary>
	/// Three flags tell the client which parts of the win presentation to show: animation, "has
	/// found" message and "has won" message.
	/// </summary>
	public bool isFrontendAnimationDisplayed;
	public bool isFrontendHasFoundMessageDisplayed;
	public bool isFrontendHasWonMessageDisplayed;
}

[Serializable] public class CTSCharacterPickUpResource
{
	public string username;
	public string predictablePrefabId;
	public int resourceSpriteId;
}

[Serializable] public class CTSCharacterCancelHarvestingResource
{
	public string username;
	public string predictablePrefabId;
}

[Serializable] public class STCCharacterCancelHarvestingResource
{
	public string username;
	public string roomName;
	public string predictablePrefabId;
}

[Serializable] public class CTSCharacterStartHarvestingResource
{
	/// <summary>
	/// Starts harvesting: toolSpriteId is the same kind of sprite id that
	/// UpdateToolDurabilityOnHarvestStart selects tools by. predictablePrefabId ties start, cancel
	/// and pick-up messages to one resource object.
	/// </summary>
	public string username;
	public string predictablePrefabId;
	public int resourceSpriteId;
	public int toolSpriteId;
}

[Serializable] public class STCCharacterStartHarvestingResource
{
	public string username;
	public string roomName;
	public string predictablePrefabId;
	public int toolSpriteId;
}
[Serializable] public class STCCharacterPickUpResource
{
	public string username;
	public string roomName;
	public string predictablePrefabId;
	/// <summary>
	/// The next respawn time is a double server timestamp, and characterWonItem nests the full win
	/// message.
	/// </summary>
	public double nextRespawnServerTimestamp;
	public STCCharacterWonItem characterWonItem;
}

[Serializable] public class CTSCharacterPlaceStickyDecoration {
	public string username;
	public string roomName;
	public int spriteId;
	public float x;
	public float y;
	public float rotation;

	/// <summary>
	/// Joins username, spriteId, x, y and rotation with underscores, for example "u1_12_1.5_-3_90".
	/// The same inputs always give the same string, and two placements identical in all five values
	/// collide. Float interpolation uses the current culture, so the decimal separator can be a
	/// comma. A null data argument throws NullReferenceException.
	/// </summary>
	public static string GeneratePredictableUuidFromData(CTSCharacterPlaceStickyDecoration data)
	{
		return $"{data.username}_{data.spriteId}_{data.x}_{data.y}_{data.rotation}";
	}
}

[Serializable] public class STCCharacterPlaceStickyDecoration {
	public string username;
	public string roomName;
	public int spriteId;
	public float x;
	public float y;
	public float rotation;
	public string createdAt;
}

[Serializable] public class STCCharacterRemoveStickyDecoration {
	public string roomName;
	/// <summary>
	/// Removal names the decoration only by idsid within roomName.
	/// </summary>
	public string idsid;
}

[Serializable] public class STCSendInfoRoom_StickyDecoration {
	/// <summary>
	/// One decoration already in the room, with its creator and creation time as strings.
	/// </summary>
	public string idsid;
	public int spriteId;
	public float x;
	public float y;
	public float rotation;
	public string createdAt;
	public string createdBy;
}

[Serializable] public class CTSFeedPet
{
	/// <summary>
	/// Food is sent as a full inventory item; STCFeedPet answers with the pet's xp, friendly and
	/// full percentages and favourite foods.
	/// </summary>
	public string petId;
	public GdbCharacterInventoryItem foodGiven;
}

[Serializable] public class STCFeedPet
{
	public string petId;
	public string username;
	public string roomName;
	public int xp;
	public float friendlyPercentage;
	public float fullPercentage;
	public GdbCharacterInventoryItem[] favFoodItems;
	public GdbCharacterInventoryItem foodGiven;
}

[Serializable] public class CTSCommerce_BuyItemFromNPC
{
	/// <summary>
	/// gain describes the bought item or currency in SkChestGain form; the reply echoes it with
	/// playername.
	/// </summary>
	public string npcName;
	public SkChestGain gain;
}

[Serializable] public class STCCommerce_BuyItemFromNPC
{
	public string npcName;
	public string playername;
	public SkChestGain gain;
}

[Serializable] public class CTSCommerce_SellItemToNPC
{
	/// <summary>
	/// quantityToRemove is separate from gain.Quantity, so the amount taken from the inventory need
	/// not match the gain's amount.
	/// </summary>
	public string npcName;
	public SkChestGain gain;
	public int quantityToRemove;
}

[Serializable] public class STCCommerce_SellItemToNPC
{
	public string npcName;
	public string playername;
	public SkChestGain gain;
}

[Serializable] public class CTSCommerce_SendExchangeOfferToPlayer
{
	/// <summary>
	/// Holds both sides of a trade: items and money the sender gives and items and money asked of
	/// the destination player. All four state flags start false.
	/// </summary>
	public string playerNameDestOffer;
	public GdbCharacterInventoryItem[] itemsDestOffer;
	public GdbCharacterInventoryItem[] itemsSenderOffer;
	public int moneyDestOffer;
	public int moneySenderOffer;
	public Boolean isDestDecliningCurrentOffer = false; // to false reset current trade
	public Boolean isDestAcceptingCurrentOffer = false;
	public Boolean isSenderDecliningCurrentOffer = false;
	public Boolean isSenderAcceptingCurrentOffer = false;
}

[Serializable] public class STCCommerce_SendExchangeOfferToPlayer {
	/// <summary>
	/// Server relay of an offer, adding playerNameSenderOffer so the destination knows who proposed
	/// it.
	/// </summary>
	public string playerNameSenderOffer;
	public string playerNameDestOffer;
	public GdbCharacterInventoryItem[] itemsDestOffer;
	public GdbCharacterInventoryItem[] itemsSenderOffer;
	public int moneyDestOffer;
	public int moneySenderOffer;
	public Boolean isDestDecliningCurrentOffer = false; // to false reset current trade
	public Boolean isDestAcceptingCurrentOffer = false;
	public Boolean isSenderDecliningCurrentOffer = false;
	public Boolean isSenderAcceptingCurrentOffer = false;
}

[Serializable] public class CTSCommerce_SendExchangeOfferDecision {
	/// <summary>
	/// Accept and decline are two separate flags rather than one value.
	/// </summary>
	public Boolean isOfferAccepted;
	public Boolean isOfferDeclined;
}

[Serializable] public class STCCommerce_SendExchangeOfferDecision {
	/// <summary>
	/// Final outcome of an exchange, repeating both parties and the traded items and money so each
	/// client can apply the result.
	/// </summary>
	public Boolean isOfferCancelled;
	public Boolean isOfferAccepted;
	public string playerNameDestOffer;
	public string playerNameSenderOffer;
	public GdbCharacterInventoryItem[] itemsDestOffer;
	public GdbCharacterInventoryItem[] itemsSenderOffer;
	public int moneyDestOffer;
	public int moneySenderOffer;
}

[Serializable] public class CTSCrafting_SuccessfullyCraftedItem {
	/// <summary>
	/// hasPaidForCraft is reported by the client; the reply states moneyPaidForCraft as an int.
	/// </summary>
	public string recipeName;
	public int resultItemSpriteId;
	public string goTargetCraftingTable;
	public Boolean hasPaidForCraft;
}

[Serializable] public class STCCrafting_SuccessfullyCraftedItem
{
	/// <summary>
	/// Returns the crafted result both as an SkChestGain and as a bare sprite id, with the table
	/// and room it happened in.
	/// </summary>
	public string playername;
	public string goTargetCraftingTable;
	public string roomName;
	public string recipeName;
	public SkChestGain resultItem;
	public int resultItemSpriteId;
	public int moneyPaidForCraft;
}

[Serializable] public class CTSDecors_PlantSeedItemOnInteractiveDecor
{
	/// <summary>
	/// Targets a plot by IDSID and sends the seed as a full inventory item.
	/// </summary>
	public string IDSID;
	public GdbCharacterInventoryItem gdbCharacterInventoryItem;
}

[Serializable] public class CTSDecors_TryHarvestInteractiveDecor
{
	/// <summary>
	/// Only the plot IDSID is sent; STCDecors_HarvestInteractiveDecor returns the Rewards and the
	/// harvesting Playername.
	/// </summary>
	public string IDSID;
}

[Serializable] public class STCDecors_HarvestInteractiveDecor
{
	public SkChestGain[] Rewards;
	public string IDSID;
	public string Playername;
}

[Serializable] public class STCDecors_PlantSeedOnInteractiveDecor
{
	public string Username;
	public string IDSID;
	/// <summary>
	/// Also used as the array element of STCSendInfoRoom_InteractiveDecors; PlantedAt travels as a
	/// string.
	/// </summary>
	public EnumRessourcesSpriteId RessourceSpriteId;
	public string PlantedAt;
}

[Serializable]
public class SockModule_Quests
{
	public string To;   // Username
	public string Data; // Could be a chest type "chest_type_1"
}

[Serializable]
public class CTSModuleQuests_UpdatePlayerQuestProgress
{
	/// <summary>
	/// Same three fields as the finished message; only the type tells progress from completion.
	/// </summary>
	public string questUuid;
	public string questGlobalKey;
	public int questStepId;
}

[Serializable]
public class CTSModuleQuests_UpdatePlayerQuestFinished
{
	public string questUuid;
	public string questGlobalKey;
	public int questStepId;
}

[Serializable]
public class STCModuleQuests_UpdatePlayerQuestFinished
{
	/// <summary>
	/// Carries the full list of quest records, the XP added and total, and rewards as a single
	/// string.
	/// </summary>
	public List<GdbCharacterQuest> QuestsProgress;
	public int xpAdded;
	public int xpTotal;
	public string rewards;
}

[Serializable]
public class STCModuleQuests_UpdatePlayerQuestsProgress
{
	public List<GdbCharacterQuest> QuestsProgress;
}

[Serializable] public class CTSAddPointsEvent
{
	/// <summary>
	/// Adds points to one team, named by colour.
	/// </summary>
	public string ToTeamColor;
	public int AddedPoints;
}

[Serializable] public class CTSEndEvent
{
	public string Name;
}

[Serializable] public class CTSSetPlayerTeam
{
	public string To;
	public string ColorTeam;
}

[Serializable] public class CTSStartEvent
{
	/// <summary>
	/// Event length is given in whole minutes.
	/// </summary>
	public string Name;
	public int DurationMinutes;
}

[Serializable] public class STCAddPointsEvent
{
	public string From;
	public string TeamColor;
	public int AddedPoints; // Points added in this transaction
	public int TotalPoints;  // Points for this team after this transaction
}

[Serializable] public class STCEndEvent
{
	public string Name;
	public string From;
}

[Serializable] public class STCStartEvent
{
	public string Name;
	public int DurationMinutes;
	public string From;
}

[Serializable] public class STCScoreEvent
{
	public string Name;
	public string DataScore; // serialized score (see STCScoreEventTeamColor in Event class)
}

[Serializable] public class STCSetPlayerTeam
{
	public string From;
	public string To;
	public string ColorTeam;
}

/// <summary>
/// Carries no fields; sending the message type alone is the request.
/// </summary>
[Serializable] public class CTSScoreEvent
{}

[Serializable] public class CTSKickCommand
{
	public string To;
	public string Message;
}

[Serializable] public class CTSMuteCommand
{
	public string Username;
	public Single TimeSeconds; // durée du mute en secondes
}

[Serializable] public class CTSSendStaffMessage
{
	public string Message;
}	

[Serializable] public class CTSSpecialCommand
{
	public SkSpecialCommand SpecialCommandEnum;
}

[Serializable] public class CTSTeleportMapCommand
{
	// de MJ à serveur vers map
	public string Username;
	/// <summary>
	/// Teleports Username to a map position; STCTeleportMapCommand drops the name and keeps map and
	/// coordinates.
	/// </summary>
	public string Map;
	public Single X;
	public Single Y;
}

[Serializable] public class CTSTeleportP2PCommand
{
	// de MJ à serveur vers le joueur
	public string UsernameFrom;
	/// <summary>
	/// Teleports one player to another; the reply gives the resolved Map, X and Y with both names.
	/// </summary>
	public string UsernameTo;
}

[Serializable] public class STCKickCommand
{
	public string From;
	public string Message;
}

[Serializable] public class STCMuteCommand
{
	public string From;
	public string To;
	public Single TimeSeconds;
}

[Serializable] public class STCSendStaffMessage
{
	public string From;
	public string Message;
}

[Serializable] public class STCTeleportMapCommand
{
	// de serveur vers joueur
	public string Map;
	public Single X;
	public Single Y;
}

[Serializable] public class STCTeleportP2PCommand
{
	//de MJ vers joueur
	public string Map;
	public Single X;
	public Single Y;
	public string UsernameTo;
	public string UsernameStaff;
}

[Serializable] public class SPosition
{
	/// <summary>
	/// Same two fields as SequencePosition, kept as separate types.
	/// </summary>
	public Single X;
	public Single Y;
}

[Serializable] public class SequencePosition
{
	public Single X;
	public Single Y;
}

[Serializable] public class CTSLoginFromJWT
{
	// FROM CLIENT TO SERVER
	public string Jwt;
}

[Serializable] public class CTSSendGlobalMessage
{
	// FROM CLIENT TO SERVER
	public string Message;
}

[Serializable] public class CTSSendPlayerSmiley
{
	// FROM CLIENT TO SERVER
	public string From;
	public int IndexSmiley;
}

[Serializable] public class CTSSendPetGotHit
{
	// FROM CLIENT TO SERVER
	public int DbID;
	public string From;
}

[Serializable] public class CTSRoomServerPrefabPlayerInteract
{
	// FROM CLIENT TO SERVER
	public string GOSID;
	public string roomName;
	public string playername;
}

[Serializable] public class STCSendInfoRoom_WildPets
{
	// FROM SERVER TO CLIENT
	public int IdDb;
	public int Seed;
	/// <summary>
	/// CreatedAt is a DateTime here, unlike the string timestamps in other messages; Seed and
	/// SkinSettings come with it.
	/// </summary>
	public DateTime CreatedAt;
	public Single InitialX;
	public Single InitialY;
	public int XP;
	public string SkinSettings; // colours in hex, separated by commas
	public Single CurrentHP;
	public Single FriendlyPercentage;
	public GdbCharacterInventoryItem[] FavFoodItems;
	public GdbCharacterInventoryItem[] UsualFoodItems;
}

[Serializable] public class STCPetAttackAction
{
	// FROM SERVER TO CLIENT
	public int DbID; // the pet that attacks
	/// <summary>
	/// DbID is the attacking pet, with a target player name and a target pet id both present.
	/// </summary>
	public string TargetPlayername;
	public int TargetPetDbId;
}

[Serializable] public class STCSendPetGotHit
{
	// FROM SERVER TO CLIENT GROUP
	public int DbID;
	public string From;
	public Single CurrentHP; // confirmed by the server, 0 when the pet is gone
}

[Serializable] public class STCRoomServerPrefabPlayerInteract
{
	// FROM SERVER TO CLIENT GROUP
	public string GOSID;
	public string roomName;
	public string playername;
	public SkChestGain[] Gains;
}

[Serializable] public class STCSendInfoRoom_RoomServerPrefab
{
	// FROM SERVER TO CLIENT
	public string GOSID;
	/// <summary>
	/// Type id and position of one server prefab in the room.
	/// </summary>
	public SkRoomServerPrefabTypeId PrefabTypeId;
	public Single PosX;
	public Single PosY;
}

[Serializable] public class STCSendInfoRoom_InteractiveDecors
{
	// FROM SERVER TO CLIENT: the room's planted plots, the others are empty
	public STCDecors_PlantSeedOnInteractiveDecor[] InteractiveDecors;
}

[Serializable] public class STCSendInfoRoom_PublicChest
{
	// FROM SERVER TO CLIENT
	public Boolean IsAvailable;
}

[Serializable] public class STCSendRoomMessage
{
	// FROM SERVER TO CLIENT GROUP
	public string From;
	public string Message;
}

[Serializable] public class STCSendGlobalMessage
{
	// FROM SERVER TO ALL CLIENTS
	public string From;
	public string Message;
}

[Serializable] public class STCSendPrivateMessage
{
	// FROM SERVER TO CLIENT
	public string From;
	public string To;
	public string Message;
}

[Serializable] public class STCWritingRoomMessage
{
	// FROM SERVER TO CLIENT GROUP
	public string From;
	public string RoomName;
	public string Message;
	public Boolean IsMobile;
	public Boolean IsWriting;
}
