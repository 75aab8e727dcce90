/*
 * Gathers prefabs, a texture, audio clips, sprites and volume levels set in the inspector into one
 * component that other code reaches through the static Main. Awake sets Main. The only method
 * reads item icons from ItemsManager.Main rather than from the sprite fields here.
 */
using Newtonsoft.Json;
using PRILETEC.Databases;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class  RessourcesManager : MonoBehaviour
{
	/// <summary>
	/// Whichever instance runs Awake last replaces the earlier one. Main stays null until one has
	/// run.
	/// </summary>
	public static RessourcesManager Main;
	#region RESSOURCES
	public Texture2D CursorShotTexture2D;

	public GameObject CharacterContainerPrefab;
	public GameObject PetContainerPrefab;
	public GameObject MagicBallPrefab;
	public GameObject BubblePrefab;
	public GameObject GiftInteractiveMapItemPrefab;
	public GameObject PrefabGameAreaMapActionButton;
	public GameObject BombPrefab;
	public GameObject StickyDecorationPrefab;
	public GameObject UIButtonClose;
	public GameObject UIStackInventory;
	public GameObject UIStackPlantSeed;
	public GameObject UICanvasGainItem;
	public GameObject UIButtonClothItemInventory;
	public GameObject UIItemPanelQuests;
	public GameObject UICellWorldMap;
	public GameObject UIButtonItemPanelSmileys;
	public GameObject UICanvasHPDamage;
	public GameObject UIButtonAdaptableSize;
	public GameObject UIMapElementActionButton;
	public GameObject UIMapElementActionProgress;
	public GameObject UIInventoryItem;
	public GameObject UICraftingRecipeItem;
	public GameObject UICharacterPlayername;
	public GameObject UICharacterEmoji;

	public AudioClip SoundNewJoinerInRoom;
	public AudioClip SoundMessage;
	public AudioClip SoundWalk;
	public AudioClip SoundFoliage;
	public AudioClip SoundJump;
	public AudioClip SoundThrowBall;
	public AudioClip SoundBurp;
	public AudioClip SoundLove;
	public AudioClip SoundFart;
	public AudioClip SoundHahaha;
	public AudioClip SoundPouahaha;
	public AudioClip SoundYo;
	public AudioClip SoundAPlus;
	public AudioClip SoundBlaBleuBlaBleuShort;

	public Sprite SpriteTechtron;
	public Sprite SpriteMoney;

	public Sprite SPRITE_MAKE_ACTION_HAND_CIRCLED;
	public Sprite SPRITE_HAND_RECEIVE_MONEY;
	public Sprite SPRITE_SEED;
	public Sprite SPRITE_BASKET;
	public Sprite SPRITE_WATERING;
	public Sprite SPRITE_CUT_WOOD;
	public Sprite SPRITE_CHAT_BUBBLE;
	public Sprite SPRITE_CONVERSATION;
	public Sprite SPRITE_BUY;
	public Sprite SPRITE_SELL;
	public Sprite SPRITE_BAG;
	public Sprite SPRITE_BUY_CARD;
	public Sprite SPRITE_COINS;

	public List<Sprite> spritesEmojis;

	#endregion RESSOURCES

	#region Sound
	public float VolumeEffect;
	public float VolumeMusic;
	public float VolumeTchat;
	public float VolumeAmbient;

	#endregion
	private void Awake()
	{
		// Unity runs Awake on a scene's objects before any of their Start methods, so other
		// components can read Main from Start.
		Main = this;
	}
	// Start is called before the first frame update
	void Start()
	{

	}

	// Update is called once per frame
	void Update()
	{

	}

	internal static Sprite GetSpriteFromItemID(EnumItemId itemId)
	{
		// Item icons are set up in ItemsManager's settings, not on this component, so this call
		// needs ItemsManager.Main to be set.
		return ItemsManager.Main.GetSetting(itemId).Icon;
	}
}
