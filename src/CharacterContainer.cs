/*
 * Builds and drives one character in the room. Awake assembles the collider, two probe points, a
 * Skin child with one sprite part per EnumClothType, an Animator and the platformer movement.
 * Engine sets Mine for the local player and then calls Setup, which makes the character either
 * take input or become kinematic and replayed. While Mine moves, it samples its position every
 * SNAPSHOT_SECONDS, batches the samples and sends them through Engine.Main.SendClass. Other
 * characters queue the positions they receive and walk toward each one in turn in Replay, while
 * looks, postures, bubbles and thrown balls are applied from server messages that Engine routes by
 * name.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The component of every character in the room: the player's own (Mine), the other players' and the NPCs'.
/// It builds what the character's prefab carries (body, feet and head marks, skin, movement). Mine takes the input
/// and sends its moves; the others' characters replay the moves, throws, postures and looks the server hands on.
/// </summary>
[RequireComponent(typeof(Rigidbody2D), typeof(BoxCollider2D))]
public class CharacterContainer : MonoBehaviour
{
    /// <summary>
    /// The local player's character. Engine.JoinRoom assigns it before calling Setup, so IsMine
    /// already answers correctly inside Setup. It is false for every character until then.
    /// </summary>
    public static CharacterContainer Mine;

    /// <summary>
    /// The collider is 2 × 0.4 = 0.8 units tall. The probes sit at ±0.4, on its bottom and top
    /// edges. The name label and the bubbles are placed at multiples of this value.
    /// </summary>
    private const float HALF_HEIGHT = 0.4f;
    private const float SNAPSHOT_SECONDS = 0.1f; // Mine's position is taken this often while it moves
    /// <summary>
    /// At one snapshot every 0.1 s, a character moving steadily sends a batch about every half
    /// second.
    /// </summary>
    private const int SEQUENCE_LENGTH = 5; // snapshots sent together
    /// <summary>
    /// At 60 frames per second this is at most 0.25 units per frame toward the next queued point.
    /// </summary>
    private const float REPLAY_SPEED = 15f; // units per second of the others' characters along their positions
    /// <summary>
    /// How long a thrown ball lives before DestroyLater removes it.
    /// </summary>
    private const float BALL_SECONDS = 3f;
    /// <summary>
    /// Radius within which another non-NPC player is offered by ShowNearestPlayer.
    /// </summary>
    private const float NEAREST_PLAYER_DISTANCE = 2f;

    public string username;
    public bool isNPC;
    public string ColorEventTeam;
    public GameObject goShadow;
    public GameObject goWriting;

    private PlatformerCharacter2DCustom character;
    private Transform skin;
    private SkinManager skinManager;
    private GameObject bubble;
    private GameObject emoji;
    /// <summary>
    /// Mine's snapshots that have not been sent yet. SendSequence empties it after each send.
    /// </summary>
    private readonly List<SequencePosition> sequence = new List<SequencePosition>();
    /// <summary>
    /// Points a remote character still has to walk through, in the order they arrived. Replay works
    /// only on the head of the queue.
    /// </summary>
    private readonly Queue<Vector3> replayPositions = new Queue<Vector3>();
    /// <summary>
    /// Position at the last sample. Setup seeds it with the spawn point, so standing still after
    /// spawning sends nothing.
    /// </summary>
    private Vector3 lastSnapshot;
    private float nextSnapshotTime;
    /// <summary>
    /// True from the first sample that differs until a sample finds Mine still. That still sample
    /// triggers one full SendPosition.
    /// </summary>
    private bool isMoving;

    /// <summary>A merchant NPC (one with items for sale) opens its shop from the action button near it.</summary>
    private bool TryOpenMerchant()
    {
        // Opens the shop for this NPC's GameObject, with the items listed for its username.
        PanelMerchant.Main.OpenShowAndSetup(gameObject, CommonSettings.GetNPCMerchantItemsForSale(username));
        return true;
    }

    public static CharacterContainer Find(string playername)
    {
        // Scans every CharacterContainer in the scene and returns the first one with a matching
        // username, or null. JoinRoom removes any character with the same name before creating
        // one, so a name maps to at most one character.
        return FindObjectsByType<CharacterContainer>().FirstOrDefault(character => character.username == playername);
    }

    public static IEnumerable<CharacterContainer> FindAllNPCS()
    {
        // The Where is deferred, so the scene is searched again each time the result is
        // enumerated.
        return FindObjectsByType<CharacterContainer>().Where(character => character.isNPC);
    }

    private void Awake()
    {
        // A box 0.5 units wide and 0.8 units tall.
        GetComponent<BoxCollider2D>().size = new Vector2(0.5f, 2 * HALF_HEIGHT);
        // Probe points half a height below and above the centre, on the box's bottom and top
        // edges.
        AddChild("GroundCheck", transform).localPosition = Vector3.down * HALF_HEIGHT;
        AddChild("CeilingCheck", transform).localPosition = Vector3.up * HALF_HEIGHT;
        // Every visual part goes under Skin. UpdateSide and the flip effects can then mirror the
        // whole look by scaling this one transform.
        skin = AddChild("Skin", transform);
        skinManager = skin.gameObject.AddComponent<SkinManager>();
        // One child per EnumClothType value, named after it. UpdateSkinConfig later finds each
        // part through its ClothCharacterElement.clothType.
        foreach (EnumClothType type in System.Enum.GetValues(typeof(EnumClothType)))
        {
            GameObject part = AddChild(type.ToString(), skin).gameObject;
            part.AddComponent<SpriteRenderer>();
            // The SKIN_COLOR part goes in group 0 and every cloth part in group 1.
            part.AddComponent<SkinElement>().groupId = type == EnumClothType.SKIN_COLOR ? 0 : 1;
            part.AddComponent<ClothCharacterElement>().clothType = type;
        }
        gameObject.AddComponent<Animator>();
        character = gameObject.AddComponent<PlatformerCharacter2DCustom>();
        // As the prefab sets it: the ground is every layer but the one the characters walk on (Default).
        typeof(PlatformerCharacter2DCustom).GetField("m_WhatIsGround", BindingFlags.NonPublic | BindingFlags.Instance)
            .SetValue(character, (LayerMask)~(1 << (int)LayerManager.SpecialLayers.Default));
        // The typing indicator comes from the prefab and stays hidden until SetIsWriting(true).
        goWriting.SetActive(false);
    }

    private static Transform AddChild(string name, Transform parent)
    {
        Transform child = new GameObject(name).transform;
        // Passing false keeps the child's local transform at identity, so the caller's
        // localPosition is relative to the parent.
        child.SetParent(parent, false);
        return child;
    }

    /// <summary>
    /// The joining player's name, side, posture, look and effects. Mine takes the input; the others' characters
    /// are placed by the server's messages only.
    /// </summary>
    public void Setup(STCJoinRoom join)
    {
        username = join.Username;
        ColorEventTeam = join.ColorEventTeam;
        // Seeds the snapshot baseline with the spawn point, so the first sample counts only real
        // movement.
        lastSnapshot = transform.position;
        // The name label sits 0.8 units below the character's centre.
        AddAbove(RessourcesManager.Main.UICharacterPlayername, -2 * HALF_HEIGHT).GetComponentInChildren<Text>().text = username;
        UpdateSide(join.IsRight);
        character.SetIsSitting(join.IsSitting);
        FallAsleep(join.IsSleeping);
        UpdateSkinConfig(join.SkinConfig);
        // A null list counts as empty. Only the looks are applied here; the account's effect list
        // is left alone, because JoinRoom already copies join.Effects into it.
        foreach (STCApplyEffect effect in join.Effects ?? new STCApplyEffect[0])
        {
            ApplyLook(effect.characterEffect);
        }
        if (IsMine())
        {
            gameObject.AddComponent<Platformer2DUserControlCustom>();
            return;
        }
        // Other players are moved only by Replay. Being kinematic, they are not pushed by physics,
        // and as triggers they do not block Mine.
        GetComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Kinematic;
        GetComponent<BoxCollider2D>().isTrigger = true;
        gameObject.AddComponent<CharacterRemote>();
    }

    private void Update()
    {
        // Runs every frame for merchant NPCs, but the button shows only while Mine is within 1
        // unit.
        if (isNPC && CommonSettings.GetNPCMerchantItemsForSale(username).Count > 0)
        {
            Engine.DisplayActionButtonIfNearby(gameObject, transform, 1f, true, TryOpenMerchant);
        }
        // Non-local characters only replay. Everything below runs for Mine alone.
        if (!IsMine())
        {
            Replay();
            return;
        }
        // Example: Mine moves from t=0. Samples at 0, 0.1, 0.2, 0.3 and 0.4 fill the list to 5,
        // and it is sent at 0.4. If Mine stands still at 0.5, SendPosition finds the list empty
        // and sends only the CTSUpdatePosition.
        if (Time.time >= nextSnapshotTime)
        {
            nextSnapshotTime = Time.time + SNAPSHOT_SECONDS;
            // Unity's Vector3 equality allows a tiny tolerance, so a negligible drift is not
            // counted as movement.
            if (transform.position != lastSnapshot)
            {
                AddSnapshotSequencePositionToQueue();
                isMoving = true;
            }
            else if (isMoving)
            {
                isMoving = false;
                SendPosition(); // it stopped: its last moves, and where it rests
            }
            if (sequence.Count >= SEQUENCE_LENGTH)
            {
                SendSequence();
            }
        }
        ShowNearestPlayer();
    }

    /// <summary>The camera follows Mine, kept within the map.</summary>
    private void LateUpdate()
    {
        if (IsMine())
        {
            // Keeps the camera's own z and follows only x and y. The clamp then pulls the camera
            // back inside the map area.
            Camera.main.transform.position = new Vector3(transform.position.x, transform.position.y, Camera.main.transform.position.z);
            Camera.main.GetComponent<Camera2DMaxAreaView>().ForceClampCameraPosition(false);
        }
    }

    /// <summary>A click on a player's character opens its profile.</summary>
    private void OnMouseUpAsButton()
    {
        // An NPC shows its quest list instead of a player profile.
        if (isNPC)
        {
            PanelRPCMessage.Instance.ShowCurrentQuestsListNPC(username);
        }
        else
        {
            CanvasInterface.Instance.panelCharacterProfil.ShowProfile(username);
        }
    }

    /// <summary>The touch button acts on the nearest other player, when one is near Mine.</summary>
    private void ShowNearestPlayer()
    {
        // Nothing to drive when the scene has no touch button.
        if (!ButtonTouchNearestPlayer.Instance)
        {
            return;
        }
        // Leaves out this character and NPCs, keeps players within 2 units, and takes the closest.
        // The result is null when none qualify.
        CharacterContainer nearest = FindObjectsByType<CharacterContainer>()
            .Where(other => other != this && !other.isNPC && other.IsNear(transform.position, NEAREST_PLAYER_DISTANCE))
            .OrderBy(other => Vector2.Distance(other.transform.position, transform.position)).FirstOrDefault();
        if (nearest)
        {
            // Touching the button reuses the click handler, so it opens what a click on that
            // character would. This runs each frame, so the captured target is refreshed as
            // players move.
            ButtonTouchNearestPlayer.Instance.SetActionAndShow(() => { nearest.OnMouseUpAsButton(); return true; }, nearest.username);
        }
        else
        {
            ButtonTouchNearestPlayer.Instance.Hide();
        }
    }

    public string GetUsername()
    {
        return username;
    }

    public bool IsMine()
    {
        // Reference comparison with the static Mine.
        return this == Mine;
    }

    public bool IsNear(Vector3 position, float distance)
    {
        return Vector2.Distance(transform.position, position) <= distance;
    }

    public void RefreshQuestInfoIfNPC()
    {
    }

    // -------------------------------------------------- LOOKS --------------------------------------------------

    public void SetIsWriting(bool isWriting)
    {
        goWriting.SetActive(isWriting);
    }

    /// <summary>The cloth ids in the order of EnumClothType; the skin colour tints the body.</summary>
    public void UpdateSkinConfig(SkSkinConfig skinConfig)
    {
        // Cloth parts index this array by (int)clothType. Its order must therefore follow the
        // numeric values of the cloth entries in EnumClothType; SKIN_COLOR is filtered out below
        // and never looked up.
        int[] clothIds = { skinConfig.hatId, skinConfig.haircupId, skinConfig.glassesId, skinConfig.capeId, skinConfig.tshirtId, skinConfig.leftGloveId,
            skinConfig.rightGloveId, skinConfig.pantId, skinConfig.leftShoeId, skinConfig.rightShoeId, skinConfig.tattooId };
        foreach (ClothCharacterElement cloth in GetComponentsInChildren<ClothCharacterElement>().Where(cloth => cloth.clothType != EnumClothType.SKIN_COLOR))
        {
            cloth.setClothId(clothIds[(int)cloth.clothType]);
        }
        // The skin colour string is applied after the clothes.
        skinManager.SetColorsFromString(skinConfig.skinColor);
    }

    public void UpdateSide(bool isFacingRight)
    {
        character.IsFacingRight = isFacingRight;
        // A negative x scale on Skin mirrors every part at once. y is kept so a vertical flip
        // survives turning around.
        skin.localScale = new Vector3(isFacingRight ? 1 : -1, skin.localScale.y, 1);
    }

    public void SetPosture(string postureId)
    {
        // Any id other than "sit" or "sleep" clears both postures. This includes the null that
        // Replay passes.
        character.SetIsSitting(postureId == "sit");
        FallAsleep(postureId == "sleep");
    }

    public void FallAsleep(bool isSleeping)
    {
        character.SetIsSleeping(isSleeping);
    }

    public void enableShadow(bool isGrounded)
    {
        goShadow.SetActive(isGrounded);
    }

    /// <summary>An effect on this character; Mine's effects in force, one per type, are kept in the account.</summary>
    public void ApplyEffect(STCApplyEffect effect)
    {
        ApplyEffectType type = effect.characterEffect.EffectType;
        if (IsMine())
        {
            // SET_RESET clears every kept effect. Any other type replaces the kept effect of the
            // same type, so the list holds at most one effect per type. Example: two SET_SIZE
            // effects in a row leave only the second.
            Engine.GetAccount().Effects.RemoveAll(kept => type == ApplyEffectType.SET_RESET || kept.characterEffect.EffectType == type);
            if (type != ApplyEffectType.SET_RESET)
            {
                Engine.GetAccount().Effects.Add(effect);
            }
        }
        // The look is applied to every character, Mine included.
        ApplyLook(effect.characterEffect);
    }

    private void ApplyLook(CharacterEffect effect)
    {
        switch (effect.EffectType)
        {
            case ApplyEffectType.SET_COLOR:
                ColorUtility.TryParseHtmlString(effect.stringValue, out Color color); // a colour name or code, as /color takes
                skinManager.ApplyGlobalTempColor(color);
                break;
            case ApplyEffectType.SET_SIZE:
                skinManager.ApplyIndependantScaleClips(effect.floatValue);
                break;
            case ApplyEffectType.SET_OPACITY:
                skinManager.ApplyGlobalAlpha(effect.floatValue);
                break;
            case ApplyEffectType.SET_FLIP_VERTICAL:
                // Forces y to -1 whatever its value; x keeps the facing side.
                skin.localScale = new Vector3(skin.localScale.x, -1, 1);
                break;
            // Restores the real colours, a scale of 1 and an upright y, and keeps the facing side
            // in x.
            case ApplyEffectType.SET_RESET:
                skinManager.RevertRealColors();
                skinManager.ApplyIndependantScaleClips(1);
                skin.localScale = new Vector3(skin.localScale.x, 1, 1);
                break;
        }
    }

    public void ShowBubble(string message)
    {
        // Only one bubble is kept per character: the previous one goes before the new one is
        // placed 1.2 units above.
        Destroy(bubble);
        bubble = AddAbove(RessourcesManager.Main.BubblePrefab, 3 * HALF_HEIGHT);
        bubble.GetComponentInChildren<Text>().text = message;
        // The time on screen is the message length times the per-character seconds, but never
        // below the minimum. Each timer destroys only the bubble it was started with.
        StartCoroutine(DestroyLater(bubble, Mathf.Max(CommonSettings.MINIMUM_BUBBLE_SECONDS_WAITING_TIME_BEFORE_HIDE, message.Length * CommonSettings.BUBBLE_SECONDS_WAITING_PER_CHAR)));
    }

    public void ShowEmoji(int indexSmiley)
    {
        Destroy(emoji);
        emoji = AddAbove(RessourcesManager.Main.UICharacterEmoji, 3 * HALF_HEIGHT);
        // An index out of range gives a null sprite instead of throwing.
        emoji.GetComponentInChildren<Image>().sprite = RessourcesManager.Main.spritesEmojis.ElementAtOrDefault(indexSmiley);
        StartCoroutine(DestroyLater(emoji, CommonSettings.MINIMUM_BUBBLE_SECONDS_WAITING_TIME_BEFORE_HIDE));
    }

    private GameObject AddAbove(GameObject prefab, float height)
    {
        GameObject go = Instantiate(prefab);
        go.transform.SetParent(transform, false);
        // Local offset above the character's centre, so the object follows the character as its
        // child.
        go.transform.localPosition = Vector3.up * height;
        return go;
    }

    private static IEnumerator DestroyLater(GameObject go, float seconds)
    {
        yield return new WaitForSeconds(seconds);
        Destroy(go);
    }

    // -------------------------------------------------- THROW --------------------------------------------------

    /// <summary>The throw's animation, then this player's ball from (x, y) along (dirX, dirY) after delay milliseconds.</summary>
    public void ThrowBallAnim(float x, float y, bool isFacingRight, float dirX, float dirY, int delay)
    {
        UpdateSide(isFacingRight);
        character.PlayThrowBall();
        // The delay comes in milliseconds: 250 becomes a 0.25 s wait before the ball appears.
        StartCoroutine(ThrowBall(new Vector2(x, y), isFacingRight, new Vector2(dirX, dirY), delay / 1000f));
    }

    private IEnumerator ThrowBall(Vector2 position, bool isFacingRight, Vector2 direction, float delay)
    {
        yield return new WaitForSeconds(delay);
        MagicBall ball = Instantiate(RessourcesManager.Main.MagicBallPrefab).GetComponent<MagicBall>();
        // The ball's collider is made a trigger.
        ball.GetComponent<CircleCollider2D>().isTrigger = true;
        ball.ThrowRightSide(isFacingRight, position, direction);
        ball.SetOwner(username);
        // The ball has no parent; this character's coroutine destroys it after 3 seconds.
        StartCoroutine(DestroyLater(ball.gameObject, BALL_SECONDS));
    }

    /// <summary>Another player's throw (Mine has thrown its own already).</summary>
    public void ThrowBall(STCThrowBall throwBall)
    {
        if (!IsMine())
        {
            // A delay of 0 makes the remote throw's ball appear at once.
            ThrowBallAnim(throwBall.X, throwBall.Y, throwBall.IsRightDirection, throwBall.DirX, throwBall.DirY, 0);
        }
    }

    // -------------------------------------------------- POSITION --------------------------------------------------

    /// <summary>Mine's position now, after the snapshots not sent yet.</summary>
    public void SendPosition()
    {
        if (!IsMine())
        {
            return;
        }
        // Pending snapshots go first, so the server gets the moves in order before the resting
        // position.
        SendSequence();
        // The horizontal speed is sent as a magnitude; the facing side travels separately as
        // isRight.
        Vector2 velocity = GetComponent<Rigidbody2D>().linearVelocity;
        Engine.Main.SendClass(new CTSUpdatePosition
        {
            Username = username, X = transform.position.x, Y = transform.position.y, Ground = character.IsGrounded,
            vSpeed = velocity.y, Speed = Mathf.Abs(velocity.x), isRight = character.IsFacingRight
        });
    }

    public void AddSnapshotSequencePositionToQueue()
    {
        if (!IsMine())
        {
            return;
        }
        // Advancing the baseline here lets the next sample compare against this point.
        lastSnapshot = transform.position;
        sequence.Add(new SequencePosition { X = lastSnapshot.x, Y = lastSnapshot.y });
    }

    private void SendSequence()
    {
        // Sends nothing for an empty list. ToArray copies the points before Clear empties the
        // list.
        if (sequence.Count > 0)
        {
            Engine.Main.SendClass(new CTSSendSequencePositions { Username = username, Sequence = sequence.ToArray() });
            sequence.Clear();
        }
    }

    /// <summary>Another player's position, reached after the ones before it.</summary>
    public void UpdatePosition(STCUpdatePosition position)
    {
        // The point is queued behind any pending sequence points rather than jumped to.
        // AddSequencePositions ignores it for Mine.
        AddSequencePositions(new[] { new SequencePosition { X = position.X, Y = position.Y } });
        if (!IsMine())
        {
            UpdateSide(position.isRight);
        }
    }

    public void AddSequencePositions(SequencePosition[] positions)
    {
        if (!IsMine())
        {
            foreach (SequencePosition position in positions)
            {
                replayPositions.Enqueue(new Vector3(position.X, position.Y));
            }
        }
    }

    /// <summary>Another player's character goes along its positions, facing its way; moving ends its posture.</summary>
    private void Replay()
    {
        if (replayPositions.Count == 0)
        {
            return;
        }
        Vector3 target = replayPositions.Peek();
        // The character turns only when the horizontal gap exceeds 0.01, so a purely vertical move
        // keeps its facing.
        if (Mathf.Abs(target.x - transform.position.x) > 0.01f)
        {
            UpdateSide(target.x > transform.position.x);
        }
        // Each frame that has a target clears sit and sleep.
        SetPosture(null);
        // MoveTowards never overshoots, so the character lands exactly on the target once the
        // remaining distance is under one frame's step.
        transform.position = Vector3.MoveTowards(transform.position, target, REPLAY_SPEED * Time.deltaTime);
        if (transform.position == target)
        {
            // A point leaves the queue only on arrival. Each point therefore takes at least one
            // frame, however close together the points are.
            replayPositions.Dequeue();
        }
    }
}
