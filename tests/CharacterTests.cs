/*
 * Drives the client's characters through a Play session: keys, touch controls and chat commands go
 * in through play.Do, and Run advances game time frame by frame. The tests then check Mine's
 * transform and components, the objects found in the scene, and the messages an Other connection
 * received. Other objects join the same room as further players, and what they Send reaches the
 * client through the server, so their characters, balls, bombs and effects show up in the scene.
 * Most movement tests start from Landed, because positions and jump heights are measured from the
 * floor at y = -4.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The characters in the room: Mine's moves, jumps, throws, postures and emojis by keys and touch, the zones and the
// bomb, the camera, and the others' characters as the server hands them on.
public class CharacterTests
{
    /// <summary>Game time without waiting (for what happens in this client only).</summary>
    private static void Run(Play play, float seconds)
    {
        // t grows by Host.FRAME_SECONDS per frame, so the frame count is seconds divided by the
        // frame length, rounded up. Because t is a float sum, rounding can add one frame when
        // seconds is an exact multiple.
        for (float t = 0; t < seconds; t += Host.FRAME_SECONDS)
        {
            play.Host.Frame();
        }
    }

    /// <summary>Mine, once it has fallen from the spawn point onto the map's floor (and 50 ms have passed, as a jump needs).</summary>
    private static Transform Landed(Play play)
    {
        // 1.2 s of frames lets the fall from the spawn point finish. The floor check below, to two
        // decimals, stops every calling test early if the landing height ever differs from -4.
        Run(play, 1.2f);
        play.Do("wait 0.1");
        Assert.Equal(-4f, CharacterContainer.Mine.transform.position.y, 2);
        return CharacterContainer.Mine.transform;
    }

    private static Color BodyColor(CharacterContainer character)
    {
        // Reads the colour of the child part whose cloth type is SKIN_COLOR, which is where
        // effects and skin configs show the body colour. First throws if a character has no such
        // part.
        return character.GetComponentsInChildren<ClothCharacterElement>().First(part => part.clothType == EnumClothType.SKIN_COLOR).GetComponent<SpriteRenderer>().color;
    }

    private static bool Received(Other other, string type, System.Func<JToken, bool> fits)
    {
        // Matches on the message's "type" string and passes only its "data" object to the
        // predicate, so predicates index data fields directly.
        return other.Received.Any(m => (string)m["type"] == type && fits(m["data"]));
    }

    /// <summary>
    /// Holding right for 0.3 s of frames should carry Mine between 2 and 4 units along x. The last
    /// entry of the position sequence relayed to the other must also be past x = 2.
    /// </summary>
    [Fact]
    public void J29_WalkingMovesMineEitherWayAndTheOthersSeeIt()
    {
        using Play play = new Play();
        using Other other = play.Join();
        Transform mine = Landed(play);
        play.Do("hold RightArrow");
        Run(play, 0.3f);
        play.Do("release RightArrow");
        Assert.InRange(mine.position.x, 2f, 4f);
        Assert.True(play.Until(() => Received(other, "STCSendSequencePositions", data => (float)data["Sequence"].Last["X"] > 2)));

        // 0.6 s to the left undoes the 0.3 s to the right and more, leaving x below zero. It also
        // turns Mine to face left, which shows as an x scale of -1 on the Skin child.
        play.Do("hold LeftArrow");
        Run(play, 0.6f);
        play.Do("release LeftArrow");
        Assert.True(mine.position.x < 0);
        Assert.False(mine.GetComponent<PlatformerCharacter2DCustom>().IsFacingRight);
        Assert.Equal(-1, mine.Find("Skin").localScale.x);
        // Lets Mine come to rest, so the position the server holds matches mine.position.
        Run(play, 0.2f);
        using Other later = new Other(play.Host.Servers, null); // joins after the walk: finds Mine where it rests
        // A connection opened only now receives STCJoinRoom for each character already in the
        // room. The entry for Mine must carry its resting x.
        Assert.Equal(mine.position.x, (float)later.Wait(m => (string)m["type"] == "STCJoinRoom" && (string)m["data"]["Username"] == Engine.GetAccount().playername)["data"]["X"], 2);

        float x = mine.position.x;
        // While the chat field holds typed text, the held arrow key is not taken as movement, so x
        // stays where it was.
        play.Do("type Canvas/goInputMessage hello", "hold RightArrow");
        Run(play, 0.3f);
        Assert.Equal(x, mine.position.x);
    }

    /// <summary>
    /// Holding up for 0.05 s starts the jump, then 120 frames follow while the highest y is kept.
    /// top &gt; -2 means Mine rose more than 2 units above the floor at -4, and it must end back on
    /// the floor. At least two STCUpdatePosition messages must reach the other: the top and the
    /// landing.
    /// </summary>
    [Fact]
    public void J30_J34_AJumpRisesAndLandsAndItsTopAndLandingAreSent()
    {
        using Play play = new Play();
        using Other other = play.Join();
        Transform mine = Landed(play);
        play.Do("hold UpArrow");
        Run(play, 0.05f);
        play.Do("release UpArrow");
        float top = mine.position.y;
        for (int i = 0; i < 120; i++)
        {
            play.Host.Frame();
            top = Mathf.Max(top, mine.position.y);
        }
        Assert.True(top > -2);
        Assert.Equal(-4f, mine.position.y, 2);
        Assert.True(play.Until(() => other.Received.Count(m => (string)m["type"] == "STCUpdatePosition") >= 2));
    }

    [Fact]
    public void J31_SpaceThrowsABallThatTheOthersSeeAndNotWithoutEnergy()
    {
        using Play play = new Play();
        using Other other = play.Join();
        Landed(play);
        play.Do("key Space");
        // Space spawns a MagicBall owned by Mine, sends CTSThrowBall, and the server passes the
        // throw on with Mine's name.
        MagicBall ball = Object.FindFirstObjectByType<MagicBall>();
        Assert.Equal(Engine.GetAccount().playername, ball.OwnerPlayername);
        Assert.True(play.Sent("CTSThrowBall"));
        Assert.Equal(Engine.GetAccount().playername, (string)other.Wait("STCThrowBall")["data"]["Username"]);

        // The other's throw adds one ball under its name. A count of two shows that the
        // STCThrowBall echoing Mine's own throw spawned nothing more.
        other.Send(new CTSThrowBall { X = 1, Y = -4, DirectionX = -1 });
        Assert.True(play.Until(() => Object.FindObjectsByType<MagicBall>().Any(b => b.OwnerPlayername == other.Name)));
        Assert.Equal(2, Object.FindObjectsByType<MagicBall>().Length); // Mine's own throw came back and was not thrown again

        // With energy set to 1, a later Space after 0.3 s adds no ball, so the count stays at two.
        Engine.GetAccount().Energy = 1;
        Run(play, 0.3f);
        play.Do("key Space");
        Assert.Equal(2, Object.FindObjectsByType<MagicBall>().Length);
    }

    [Fact]
    public void J32_SitAndSleepUntilMineMoves()
    {
        using Play play = new Play();
        using Other other = play.Join();
        Landed(play);
        PlatformerCharacter2DCustom mine = CharacterContainer.Mine.GetComponent<PlatformerCharacter2DCustom>();
        // "/sit" typed as a chat line sets the sitting posture, and the server relays it as
        // STCSetPosture with PostureId "sit".
        play.Do("say /sit");
        Assert.True(play.Until(() => mine.IsSitting));
        Assert.Equal("sit", (string)other.Wait("STCSetPosture")["data"]["PostureId"]);
        // Pressing and releasing right within one Do call is enough movement to end sitting. After
        // that, "zzz" sent as a plain line puts Mine to sleep.
        play.Do("hold RightArrow", "release RightArrow");
        Assert.False(mine.IsSitting);
        play.Do("say zzz");
        Assert.True(play.Until(() => mine.IsSleeping));
    }

    [Fact]
    public void J33_AClickedEmojiShowsOverMine()
    {
        using Play play = new Play();
        // Child index 1 of the smiley grid should use emoji sprite 1. Its button is invoked
        // directly, without a pointer click.
        Sprite smile = RessourcesManager.Main.spritesEmojis[1];
        Object.FindFirstObjectByType<PanelSmileys>().goGridLayout.transform.GetChild(1).GetComponentInChildren<Button>().onClick.Invoke();
        Assert.True(play.Until(() => CharacterContainer.Mine.GetComponentsInChildren<Image>().Any(image => image.sprite == smile)));
    }

    [Fact]
    public void J35_AnotherPlayersCharacterInTheWaterSendsNothingForMine()
    {
        using Play play = new Play("player");
        using Other other = play.Join();
        CharacterContainer theirs = CharacterContainer.Find(other.Name);
        // Moves the other player's character to x = -6, where the next test finds water. Only
        // Mine's own entry into water should produce CTSCharacterEnterWater, so none is sent
        // during the following 0.5 s.
        other.Send(new CTSUpdatePosition { X = -6, Y = -4 });
        Assert.True(play.Until(() => theirs.transform.position.x == -6));
        Run(play, 0.5f);
        Assert.False(play.Sent("CTSCharacterEnterWater"));
    }

    [Fact]
    public void J35_TheMapsWaterAndBouncyGroundActOnMine()
    {
        using Play play = new Play("player");
        Transform mine = Landed(play);
        Account account = Engine.GetAccount();
        // a second stack of empty buckets: the first one found is filled
        account.ItemsInventory.Add(new GdbCharacterInventoryItem { type = "resource", sprite_id = (int)EnumRessourcesSpriteId.BUCKET_EMPTY, quantity = 1 });
        // A blue colour effect is put in place so the water's reset can be seen: Effects empties
        // once the server's reset comes back.
        account.Effects.Add(new STCApplyEffect { characterEffect = new CharacterEffect { EffectType = ApplyEffectType.SET_COLOR, stringValue = "#0000FF" } });
        // At x = -6 Mine enters water. That sends CTSCharacterEnterWater and turns an empty bucket
        // into a full one.
        play.WalkTo(-6f);
        Assert.True(play.Sent("CTSCharacterEnterWater"));
        Assert.Contains(account.ItemsInventory, item => item.sprite_id == (int)EnumRessourcesSpriteId.BUCKET_FULL);
        Assert.True(play.Until(() => account.Effects.Count == 0)); // the reset came back from the server

        // At x = 5.4 the ground bounces Mine, so 0.2 s later it is more than 1 unit above the
        // floor.
        play.WalkTo(5.4f);
        Run(play, 0.2f);
        Assert.True(mine.position.y > -3);
    }

    [Fact]
    public void J29_DownDropsMineThroughThePlatformThatAJumpPassed()
    {
        using Play play = new Play();
        Transform mine = Landed(play);
        // From x = -7.5, a 0.2 s jump reaches a platform that lets Mine pass upward, and Mine
        // lands on it at y = -2.3 within 3 s.
        play.WalkTo(-7.5f);
        play.Do("hold UpArrow");
        Run(play, 0.2f);
        play.Do("release UpArrow");
        Run(play, 3f);
        Assert.Equal(-2.3f, mine.position.y, 2); // on the platform
        // A 0.1 s press of down lets Mine fall back through that platform to the floor at -4
        // within 1 s.
        play.Do("hold DownArrow");
        Run(play, 0.1f);
        play.Do("release DownArrow");
        Run(play, 1f);
        Assert.Equal(-4f, mine.position.y, 2);
    }

    [Fact]
    public void J36_APlacedBombPushesMineAway()
    {
        using Play play = new Play();
        using Other other = play.Join("admin");
        Transform mine = Landed(play);
        float x = mine.position.x;
        // An admin connection buys and places a bomb 1 unit to Mine's right, at Mine's height.
        // After 2.5 s the bomb is gone and Mine has been pushed left by more than 1 unit from
        // where it stood.
        other.Send(new CTSBuyAndPlaceCraftableItem { Position = new SPosition { X = x + 1, Y = mine.position.y }, Type = "bomb" });
        Assert.True(play.Until(() => Object.FindFirstObjectByType<CraftableItemPosableBomb>()));
        Run(play, 2.5f);
        Assert.True(mine.position.x < x - 1);
        Assert.Null(Object.FindFirstObjectByType<CraftableItemPosableBomb>());
    }

    [Fact]
    public void J45_J95_TheZoomJoystickZoomsAndTheCameraFollowsMine()
    {
        using Play play = new Play();
        Transform mine = Landed(play);
        // Pushing the zoom joystick up for 0.5 s must raise the pixels per unit past 120.
        CanvasInterface.Instance.variableJoystickZoom.SetInput(Vector2.up);
        Run(play, 0.5f);
        CanvasInterface.Instance.variableJoystickZoom.SetInput(Vector2.zero);
        Assert.True(Engine.Main.GetGameAreaZoomPixelsPerUnit() > 120);

        play.Do("hold RightArrow");
        Run(play, 0.5f);
        play.Do("release RightArrow");
        Assert.True(Camera.main.transform.position.x > 1);
        // The camera follows Mine past x = 1 but stops where its right edge meets the map's edge.
        // orthographicSize is half the view height; times width over height it gives half the view
        // width. The bound is therefore half the map width minus that, plus 0.01 of slack. For
        // example, a 20-unit map with a view 8 units half-wide gives a bound of 2.01.
        Assert.True(Camera.main.transform.position.x < CommonSettings.MAP_X_SIZE_FLOAT / 2 - Camera.main.orthographicSize * Screen.width / Screen.height + 0.01f);
    }

    [Fact]
    public void J93_TouchButtonsAndTheJoystickMoveMine()
    {
        using Play play = new Play();
        Transform mine = Landed(play);
        UIButtonPress right = CanvasInterface.Instance.buttonMoveRight.GetComponent<UIButtonPress>();
        // OnPointerDown and OnPointerUp are called with null events. Holding for 0.2 s plus 0.1 s
        // of coasting leaves x between 1 and 3.
        right.OnPointerDown(null);
        Run(play, 0.2f);
        right.OnPointerUp(null);
        Run(play, 0.1f);
        Assert.InRange(mine.position.x, 1f, 3f);

        // The move joystick held left for 0.4 s takes x below zero.
        CanvasInterface.Instance.variableJoystick.SetInput(Vector2.left);
        Run(play, 0.4f);
        CanvasInterface.Instance.variableJoystick.SetInput(Vector2.zero);
        Assert.True(mine.position.x < 0);

        // The up button is pressed and not released. 0.2 s later Mine is more than 1 unit above
        // the floor.
        CanvasInterface.Instance.buttonMoveUp.GetComponent<UIButtonPress>().OnPointerDown(null);
        Run(play, 0.2f);
        Assert.True(mine.position.y > -3);
    }

    [Fact]
    public void J94_TheThrowJoystickThrowsItsWay()
    {
        using Play play = new Play();
        Landed(play);
        // The throw joystick pointed right throws a ball at once. The ball found after 0.05 s must
        // travel more than 0.5 units right during the next 0.1 s.
        CanvasInterface.Instance.variableJoystickThrowBall.SetInput(Vector2.right);
        Run(play, 0.05f);
        MagicBall ball = Object.FindFirstObjectByType<MagicBall>();
        float x = ball.transform.position.x;
        Run(play, 0.1f);
        Assert.True(ball.transform.position.x > x + 0.5f);
        Assert.True(play.Sent("CTSThrowBall"));
    }

    [Fact]
    public void J96_TheTouchMainActionButtonRunsItsAction()
    {
        using Play play = new Play();
        bool ran = false;
        // The callback registered here is what the button's click must run.
        ButtonTouchMainAction.Instance.SetActionAndShow(() => ran = true);
        play.Do("click ButtonTouchMainAction");
        Assert.True(ran);
    }

    [Fact]
    public void J97_J28_TheNearestPlayerButtonAndAClickOnACharacterOpenItsProfile()
    {
        using Play play = new Play();
        using Other other = play.Join();
        Landed(play);
        // With the other still at its join position, the nearest-player button stays hidden.
        // Moving it to x = 1, near Mine, shows the button with its name.
        Assert.False(ButtonTouchNearestPlayer.Instance.gameObject.activeSelf);
        other.Send(new CTSUpdatePosition { X = 1, Y = -4 });
        Assert.True(play.Until(() => ButtonTouchNearestPlayer.Instance.gameObject.activeSelf));
        Assert.Equal(other.Name, ButtonTouchNearestPlayer.Instance.GetComponentInChildren<Text>().text);
        PanelProfilPlayerCharacter profile = CanvasInterface.Instance.panelCharacterProfil;
        play.Do("click ButtonTouchNearestPlayer");
        Assert.False(profile.IsHidden());
        Assert.Equal(other.Name, profile.goTextUsername.GetComponentInChildren<Text>().text);

        profile.Hide();
        // The second route clicks the other's character on screen. The mouse goes to its world
        // position converted to screen coordinates, is pressed for one frame and released on the
        // next, and that must reopen the hidden profile.
        Input.mousePosition = Camera.main.WorldToScreenPoint(CharacterContainer.Find(other.Name).transform.position);
        Input.SetMouseButton(0, true);
        play.Host.Frame();
        Input.SetMouseButton(0, false);
        play.Host.Frame();
        Assert.False(profile.IsHidden());
    }

    [Fact]
    public void J98_TheJoysticksBlinkWhenThePlayerEntersTheGame()
    {
        using Play play = new Play();
        // Samples the three joysticks at 1.1, 1.6 and 6.1 s after the start. Each is expected in a
        // particular mode at that moment of the blinking.
        Run(play, 1.1f);
        Assert.Equal(JoystickType.Floating, CanvasInterface.Instance.variableJoystick.Mode);
        Run(play, 0.5f);
        Assert.Equal(JoystickType.Fixed, CanvasInterface.Instance.variableJoystickZoom.Mode);
        Run(play, 4.5f);
        Assert.Equal(JoystickType.Floating, CanvasInterface.Instance.variableJoystickThrowBall.Mode);
    }

    [Fact]
    public void J110_TheOthersJoinMoveAndLeave()
    {
        using Play play = new Play();
        // Not in a using block, because disposing it mid-test is how the other player leaves.
        Other other = play.Join();
        CharacterContainer theirs = CharacterContainer.Find(other.Name);
        Assert.False(theirs.IsMine());
        Assert.Equal(other.Name, theirs.GetComponentInChildren<Text>().text);
        // A sequence of two positions must end on its last one, (-3, -4). Moving leftwards leaves
        // the character facing left.
        other.Send(new CTSSendSequencePositions { Sequence = new[] { new SequencePosition { X = -1, Y = -2 }, new SequencePosition { X = -3, Y = -4 } } });
        Assert.True(play.Until(() => theirs.transform.position == new Vector3(-3, -4)));
        Assert.False(theirs.GetComponent<PlatformerCharacter2DCustom>().IsFacingRight);
        // isRight sets the facing within a single position update.
        other.Send(new CTSUpdatePosition { X = 2, Y = -4, isRight = true });
        Assert.True(play.Until(() => theirs.transform.position == new Vector3(2, -4)));
        other.Dispose();
        // Find's result is tested as a Unity object, so a destroyed character counts as absent.
        Assert.True(play.Until(() => !CharacterContainer.Find(other.Name)));
    }

    [Fact]
    public void J110_TheLooksPosturesTypingBubblesAndEmojisOfEachCharacter()
    {
        using Play play = new Play("admin");
        using Other other = play.Join("player");
        // From an admin, "/blue" turns Mine's body blue and leaves exactly one effect on the
        // account.
        play.Do("say /blue");
        Assert.True(play.Until(() => BodyColor(CharacterContainer.Mine) == new Color(0, 0, 1)));
        Assert.Single(Engine.GetAccount().Effects);

        CharacterContainer theirs = CharacterContainer.Find(other.Name);
        Sprite hat = ClothesManager.Main.getClothSpriteById(EnumClothType.HAT, 1);
        // The skin config gives the other's character hat 1 and a red body.
        other.Send(new CTSSendSkinConfigUpdate { SkinConfig = new SkSkinConfig { hatId = 1, skinColor = "#FF0000" } });
        Assert.True(play.Until(() => BodyColor(theirs) == Color.red));
        Assert.Contains(theirs.GetComponentsInChildren<SpriteRenderer>(), part => part.sprite == hat);
        other.Send(new CTSApplyEffect { Username = other.Name, characterEffect = new CharacterEffect { EffectType = ApplyEffectType.SET_OPACITY, floatValue = 0.5f } });
        Assert.True(play.Until(() => BodyColor(theirs).a == 0.5f));
        // SET_RESET removes the 0.5 opacity and brings back the skin config's red rather than a
        // default colour.
        other.Send(new CTSApplyEffect { Username = other.Name, characterEffect = new CharacterEffect { EffectType = ApplyEffectType.SET_RESET } });
        Assert.True(play.Until(() => BodyColor(theirs) == Color.red));

        // Posture, writing indicator, message bubble and smiley index 2 must each show on the
        // other's character.
        other.Send(new CTSSetPosture { PostureId = "sleep" });
        Assert.True(play.Until(() => theirs.GetComponent<PlatformerCharacter2DCustom>().IsSleeping));
        other.Send(new CTSWritingRoomMessage { IsWriting = true });
        Assert.True(play.Until(() => theirs.goWriting.activeSelf));
        other.Send(new CTSSendRoomMessage { Message = "hello room" });
        Assert.True(play.Until(() => theirs.GetComponentsInChildren<Text>().Any(text => text.text == "hello room")));
        other.Send(new CTSSendPlayerSmiley { IndexSmiley = 2 });
        Assert.True(play.Until(() => theirs.GetComponentsInChildren<Image>().Any(image => image.sprite == RessourcesManager.Main.spritesEmojis[2])));
    }

    [Fact]
    public void J120_ThePlayersListFollowsTheLoginJoinsAndLeaves()
    {
        using Play play = new Play("player");
        Text list = PanelPlayersList.Instance.goPlayersListText.GetComponent<Text>();
        // The list is split on newlines, empty entries are dropped and the names are sorted, so
        // the map's two NPCs come before "player".
        Assert.Equal(new[] { "Kiro", "Nova", "player" }, list.text.Split('\n', System.StringSplitOptions.RemoveEmptyEntries).OrderBy(name => name)); // the map's NPCs too
        // Not in a using block, so it can be disposed to leave mid-test.
        Other other = play.Join("player2");
        Assert.Contains("player2", list.text);
        other.Dispose();
        Assert.True(play.Until(() => !list.text.Contains("player2")));
    }

    [Fact]
    public void J26_AColourGivenByItsNameColoursTheCharacter()
    {
        using Play play = new Play("modo");
        // From a moderator, "/color" turns Mine's body red.
        play.Do("say /color");
        Assert.True(play.Until(() => BodyColor(CharacterContainer.Mine) == Color.red));
    }
}
