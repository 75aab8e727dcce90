/*
 * Drives the full running game through Play to check map objects end to end. Each test starts a
 * fresh game, usually logged in, and then walks, clicks, presses keys or pushes room messages with
 * SendToRoom. It then waits with Until for the client's objects, inventory, panels or log to
 * change. The helpers below wrap the repeated steps. Logged and play.Sent both search the Log list
 * that Play fills from Debug messages. Tests about the wild pet first go through Pet, which waits
 * for the pet whose id is 1.
 */
using System;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;
using Object = UnityEngine.Object;

// The map's objects: resources, plots, wild pets, the world map, ornaments, the public chest, gifts and the jail.
// The player walks to them (an ornament's placer is placed by its position); the game time runs with frames where no reply is awaited.
public class MapObjectsTests
{

    /// <summary>
    /// Puts Mine at (x, y) and stops physics from moving it, then runs one frame so the new
    /// position is in place before the test goes on. Simulation is not switched back on, so the
    /// character stays parked for the rest of the test.
    /// </summary>
    private static void Park(Play play, float x, float y)
    {
        CharacterContainer.Mine.transform.position = new Vector3(x, y, 0);
        foreach (Rigidbody2D body in CharacterContainer.Mine.GetComponents<Rigidbody2D>())
        {
            // With simulation off, the physics step no longer moves the character away from the
            // position set above.
            body.simulated = false;
        }
        play.Host.Frame();
    }

    /// <summary>
    /// Runs frames until their summed length reaches seconds, without waiting in real time as Until
    /// does. The count is seconds divided by Host.FRAME_SECONDS, rounded up.
    /// </summary>
    private static void Frames(Play play, float seconds)
    {
        for (float t = 0; t < seconds; t += Host.FRAME_SECONDS)
        {
            play.Host.Frame();
        }
    }

    /// <summary>
    /// Sums the quantity of every inventory entry with this sprite id, so split stacks count
    /// together and a missing item gives 0.
    /// </summary>
    private static int Count(int spriteId) => Engine.GetAccount().ItemsInventory.Where(i => i.sprite_id == spriteId).Sum(i => i.quantity);

    /// <summary>
    /// The lock is the same one Play.Logged takes when it adds lines to this list, so the search
    /// never runs while a line is being added.
    /// </summary>
    private static bool Logged(Play play, string start)
    {
        lock (play.Log)
        {
            return play.Log.Exists(line => line.StartsWith(start));
        }
    }

    /// <summary>
    /// Returns null when no object of type T exists; Unity objects convert to bool, so tests check
    /// for absence with Assert.False.
    /// </summary>
    private static T Find<T>() where T : Object => Object.FindFirstObjectByType<T>();

    /// <summary>
    /// The action button is named after its object plus "Action". If no T is on the map, Find
    /// returns null and this throws.
    /// </summary>
    private static string ActionButtonOf<T>() where T : Component => "click " + Find<T>().name + "Action";

    /// <summary>
    /// Sends data to the clients in room Map_0_0 through the game server, so a test can make up a
    /// room update.
    /// </summary>
    private static void SendToRoom(Play play, object data) => play.Host.Servers.Game.SendToRoom("Map_0_0", data);

    [Fact]
    public void J54_HarvestingAResourceBringsItsItem()
    {
        using Play play = new Play("player");
        // The resource stands near x = 3, where its action button is offered.
        play.WalkTo(3f);
        play.Do(ActionButtonOf<InteractiveNaturalResource>());
        // The harvest takes game time, so five seconds of frames pass before the inventory is
        // checked.
        Frames(play, 5);
        Assert.True(play.Until(() => Count(56) == 1));
        Assert.Contains("You won 1 x Iron Rock", play.Seen);
        // One more frame lets the map react to the pick-up before the button is checked.
        play.Host.Frame();
        Assert.False(UIMapElementActionButton.FindOrCreate(Find<InteractiveNaturalResource>().gameObject));
    }

    [Fact]
    public void J55_WalkingAwayCancelsTheHarvest()
    {
        using Play play = new Play("player");
        play.WalkTo(3f);
        play.Do(ActionButtonOf<InteractiveNaturalResource>());
        // Waiting for the server's start reply makes the walk below cancel a harvest that really
        // started.
        Assert.True(play.Until(() => Logged(play, "Received {\"type\":\"STCCharacterStartHarvestingResource\"")));
        // Moving one unit away, to x = 2, must send the cancel.
        play.WalkTo(2f);
        Assert.True(play.Sent("CTSCharacterCancelHarvestingResource"));
        // More game time passes here than the harvest test lets pass before its item arrives, so a
        // harvest that was still running would have sent its pick-up by now.
        Frames(play, 6);
        Assert.False(play.Sent("CTSCharacterPickUpResource"));
        Assert.False(UIMapElementActionProgress.FindOrCreate(Find<InteractiveNaturalResource>().gameObject));
    }

    [Fact]
    public void J112_AnotherPlayersHarvestShowsAndTakesTheResource()
    {
        using Play play = new Play("player");
        using Other other = play.Join("player2");
        // The other player's messages name the resource by its predictable id, the same one each
        // client works out for it.
        InteractiveNaturalResource resource = Find<InteractiveNaturalResource>();
        string id = resource.GetPredictableMultiplayerUniqueId();
        other.Send(new CTSCharacterStartHarvestingResource { username = "player2", predictablePrefabId = id, resourceSpriteId = 56, toolSpriteId = -1 });
        // The progress of another player's harvest is shown on this client too.
        Assert.True(play.Until(() => UIMapElementActionProgress.FindOrCreate(resource.gameObject)));
        play.WalkTo(3f);
        // While someone else harvests, Mine gets no action button even when standing beside the
        // resource.
        Assert.False(UIMapElementActionButton.FindOrCreate(resource.gameObject));
        other.Send(new CTSCharacterPickUpResource { username = "player2", predictablePrefabId = id, resourceSpriteId = 56 });
        // The other player's pick-up removes the progress bar here.
        Assert.True(play.Until(() => !UIMapElementActionProgress.FindOrCreate(resource.gameObject)));
        play.Do("wait 0.1");
        Assert.False(UIMapElementActionButton.FindOrCreate(resource.gameObject));
        // The item went to the other player, so Mine's count stays 0.
        Assert.Equal(0, Count(56));
    }

    [Fact]
    public void J57_J56_HarvestingTheRipePlotThenPlantingASeed()
    {
        using Play play = new Play("player");
        PlayerPlant plot = Find<PlayerPlant>();
        // The plot starts fully grown, at progress 1.
        Assert.Equal(1f, plot.GetGrowthProgress());
        play.WalkTo(-3f);
        play.Do(ActionButtonOf<PlayerPlant>());
        // Harvesting yields two items and resets the progress to 0, so the next click on the plot
        // offers planting.
        Assert.True(play.Until(() => Count(11) == 2));
        Assert.Contains("You won 2 x Green Leaf", play.Seen);
        Assert.Equal(0f, plot.GetGrowthProgress());

        play.Do(ActionButtonOf<PlayerPlant>());
        Assert.False(PanelSeedSelection.Instance.IsHidden());
        // Clicking the first seed cell closes the panel and sends the planting.
        play.Do("click goItemsCellsContainer/UIInventoryItem(Clone)");
        Assert.True(PanelSeedSelection.Instance.IsHidden());
        Assert.True(play.Until(() => plot.IsGrowing()));
        Assert.Equal(4, Count(0));
    }

    [Fact]
    public void J56_AGuestIsShownTheLoginPanelInsteadOfPlanting()
    {
        using Play play = new Play();
        PlayerPlant plot = Find<PlayerPlant>();
        // An empty list of planted plots for the room leaves the plot empty, so a click on it
        // would ask for planting.
        SendToRoom(play, new STCSendInfoRoom_InteractiveDecors { InteractiveDecors = new STCDecors_PlantSeedOnInteractiveDecor[0] });
        Assert.True(play.Until(() => plot.GetGrowthProgress() == 0));
        play.WalkTo(-3f);
        play.Do(ActionButtonOf<PlayerPlant>());
        // A guest gets the login panel; the seed panel stays closed and no planting request is
        // sent.
        Assert.False(CanvasInterface.Instance.panelLogin.IsHidden());
        Assert.True(PanelSeedSelection.Instance.IsHidden());
        Assert.False(play.Sent("CTSDecors_PlantSeedItemOnInteractiveDecor"));
    }

    [Fact]
    public void J111_J58_TheRoomsPlotStateShowsTheGrowth()
    {
        using Play play = new Play("player");
        PlayerPlant plot = Find<PlayerPlant>();
        // The planted time is sent as a UTC string, 15 seconds back, so the plot is already
        // part-grown when it arrives.
        string plantedAt = DateTime.UtcNow.AddSeconds(-15).ToString("yyyy-MM-dd HH:mm:ss");
        STCDecors_PlantSeedOnInteractiveDecor growing = new STCDecors_PlantSeedOnInteractiveDecor { Username = "player2", IDSID = "PLOT_0", RessourceSpriteId = EnumRessourcesSpriteId.SEED_ECALYPTUS, PlantedAt = plantedAt };
        SendToRoom(play, new STCSendInfoRoom_InteractiveDecors { InteractiveDecors = new[] { growing } });
        Assert.True(play.Until(() => plot.IsGrowing()));
        play.WalkTo(-3f);
        play.Do("show goProgressBarText");
        // Real time passes between sending and reading, so the regex allows 49 to 59 percent and
        // 10 to 19 seconds. If 15 seconds give about 50 percent, the grow time is about 30
        // seconds, which leaves about 15.
        Assert.Matches(@"goProgressBarText: (49|5\d)% • 1\ds", play.Seen);
        // With precision 1, both sides are rounded to one decimal, so any scale that rounds to 0.4
        // passes.
        Assert.Equal(0.375f, plot.goSpritePlant.transform.localScale.x, 1);

        growing.RessourceSpriteId = (EnumRessourcesSpriteId)999; // a seed without settings: the plot stays, without a grow time
        SendToRoom(play, new STCSendInfoRoom_InteractiveDecors { InteractiveDecors = new[] { growing } });
        // The plot stops growing, and the log must show no exception once the unknown seed has
        // been handled.
        Assert.True(play.Until(() => !plot.IsGrowing()));
        play.Do("wait 0.1");
        Assert.DoesNotContain(play.Log, line => line.Contains("Exception: "));
    }

    [Fact]
    public void J59_TheLegacySeedPanelTogglesOnAPlotClick()
    {
        using Play play = new Play("player");
        // The flag is set directly, so the click reaches the legacy seed panel.
        FeaturesManager.Instance.SeedsEnabled = true;
        // The first click opens the panel and the second closes it again.
        play.Do("click PlayerPlant");
        Assert.False(CanvasInterface.Instance.panelSelectSeeds.IsHidden());
        Assert.False(Logged(play, "System.NullReferenceException"));
        play.Do("click PlayerPlant");
        Assert.True(CanvasInterface.Instance.panelSelectSeeds.IsHidden());
    }

    /// <summary>
    /// Waits for the wild pet with id 1 and runs one frame so its Start has run before the pet is
    /// moved.
    /// </summary>
    private static PetContainer Pet(Play play)
    {
        Assert.True(play.Until(() => PetContainer.Find(1)));
        PetContainer pet = PetContainer.Find(1);
        play.Host.Frame(); // its Start: its collider
        pet.transform.position = new Vector3(0, 5, 0); // where no other object of the map is
        return pet;
    }

    [Fact]
    public void J67_MagicBallsHitAWildPetUntilItGoes()
    {
        using Play play = new Play("player");
        PetContainer pet = Pet(play);
        // Throws at most ten balls and stops once the pet is dead, so the test does not rely on
        // exact damage.
        for (int hits = 0; hits < 10 && !pet.IsDead(); hits++)
        {
            MagicBall ball = Object.Instantiate(RessourcesManager.Main.MagicBallPrefab).GetComponent<MagicBall>();
            ball.SetOwner("player");
            ball.ThrowRightSide(true, pet.transform.position, Vector2.zero);
            // The number of hit replies is taken before waiting, so the wait below only passes on
            // a reply to this ball.
            int replies = play.Log.Count(line => line.StartsWith("Received {\"type\":\"STCSendPetGotHit\""));
            Assert.True(play.Until(() => play.Log.Count(line => line.StartsWith("Received {\"type\":\"STCSendPetGotHit\"")) > replies));
            if (hits == 0)
            {
                // After the first hit the life is between 10 and 69 out of 70, and the pet now
                // targets the thrower.
                Assert.Matches(@"^[1-6]\d / 70$", pet.goLifeText.GetComponentInChildren<UnityEngine.UI.Text>().text);
                Assert.True(pet.IsTargetingPlayer("player"));
            }
        }
        // A dead pet leaves the map, and its floating damage numbers go too.
        Assert.True(play.Until(() => !PetContainer.Find(1) && !Find<UICanvasHPDamage>()));
    }

    [Fact]
    public void J67_OneThrownBallHitsOnce()
    {
        using Play play = new Play("player");
        PetContainer pet = Pet(play);
        // Parking the character on the pet makes the Space throw hit at once.
        Park(play, pet.transform.position.x, pet.transform.position.y);
        play.Do("wait 0.1", "key Space", "wait 0.5"); // a throw waits 50 ms after the character is made
        // The ball overlaps the pet for several frames but must report exactly one hit.
        Assert.Equal(1, play.Log.Count(line => line.StartsWith("Sent {\"type\":\"CTSSendPetGotHit\"")));
    }

    [Fact]
    public void J68_HoveringAPetShowsItsLevelAndLife()
    {
        using Play play = new Play("player");
        PetContainer pet = Pet(play);
        // Moving the mouse onto the pet's screen point shows its info panel on the next frame.
        Input.mousePosition = Camera.main.WorldToScreenPoint(pet.transform.position);
        play.Host.Frame();
        Assert.True(pet.goPanelPetInfo.activeSelf);
        Assert.Equal("2", pet.goTextLevel.GetComponent<UnityEngine.UI.Text>().text);
        Assert.Equal("70 / 70", pet.goLifeText.GetComponentInChildren<UnityEngine.UI.Text>().text);
        Input.mousePosition = Vector3.zero;
        play.Host.Frame();
        // With the mouse at the screen origin, away from the pet, the panel hides again.
        Assert.False(pet.goPanelPetInfo.activeSelf);
    }

    [Fact]
    public void J69_J70_J115_J71_ThePetManagerFeedsThenCaptures()
    {
        using Play play = new Play("player");
        PetContainer pet = Pet(play);
        // Clicking the pet opens the pet manager.
        play.Do("click " + pet.name);
        PanelPetManager manager = PanelPetManager.Instance;
        Assert.False(manager.IsHidden());
        Assert.Equal("Level: 2", manager.goLevel.GetComponent<TMPro.TextMeshProUGUI>().text);
        // The capture button stays hidden until the pet is fully friendly.
        Assert.False(manager.goCaptureButton.activeSelf);

        // Feeding reaches 100 percent in a single reply, which fills the bar to 1 and shows the
        // capture button.
        play.Do("click goButtonActionWithText");
        Assert.True(play.Until(() => pet.petData.FriendlyPercentage == 100));
        Assert.Equal(1f, manager.goContainerFriendlyProgressBar.GetComponent<UnityEngine.UI.Image>().fillAmount);
        Assert.True(manager.goCaptureButton.activeSelf);

        play.Do("click goCaptureButton");
        Assert.True(manager.IsHidden());
        // Capturing closes the panel, and the pet is no longer wild.
        Assert.False(pet.IsWild());
    }

    [Fact]
    public void J69_AFeedClickSendsOneFeedAfterThePanelRefreshes()
    {
        using Play play = new Play("player");
        PetContainer pet = Pet(play);
        // The panel is opened and fed at once; the second feed click waits for the reply to
        // arrive.
        play.Do("click " + pet.name, "click goButtonActionWithText");
        Assert.True(play.Until(() => pet.petData.FriendlyPercentage == 100)); // the reply refreshes the panel
        play.Do("click goButtonActionWithText");
        // Two clicks must give exactly two feed messages, so no click sends twice after the panel
        // refreshes.
        Assert.Equal(2, play.Log.Count(line => line.StartsWith("Sent {\"type\":\"CTSFeedPet\"")));
    }

    [Fact]
    public void J71_ACapturedPetsInfoLeavesThePlayersCharacter()
    {
        using Play play = new Play("player");
        PetContainer pet = Pet(play);
        // Another player's feed reply brings the pet to 100 percent without Mine feeding it.
        SendToRoom(play, new STCFeedPet { petId = "1", username = "player2", friendlyPercentage = 100, favFoodItems = pet.petData.FavFoodItems });
        play.Do("click " + pet.name);
        Assert.True(play.Until(() => PanelPetManager.Instance.goCaptureButton.activeSelf));
        play.Do("click goCaptureButton");
        SendToRoom(play, pet.petData); // as on re-entering the room
        play.Do("wait 0.3");
        // After capturing, the pet's info arriving again must leave Mine's character in place.
        Assert.True(CharacterContainer.Mine);
    }

    [Fact]
    public void J115_AFeedResultShowsTheNewFavouriteFoods()
    {
        using Play play = new Play("player");
        PetContainer pet = Pet(play);
        play.Do("click " + pet.name);
        // Two new favourite foods arrive in another player's feed reply.
        GdbCharacterInventoryItem[] favourites = { new GdbCharacterInventoryItem { type = "resource", sprite_id = 3, quantity = 1 }, new GdbCharacterInventoryItem { type = "resource", sprite_id = 4, quantity = 1 } };
        SendToRoom(play, new STCFeedPet { petId = "1", username = "player2", friendlyPercentage = 95, favFoodItems = favourites });
        Assert.True(play.Until(() => pet.petData.FriendlyPercentage == 95));
        // Counts the active UIInventoryItem components under the food container, the container
        // itself included.
        Assert.Equal(3, PanelPetManager.Instance.goContainerFoodItems.GetComponentsInChildren<UIInventoryItem>().Length);
    }

    [Fact]
    public void J114_AWildPetAttacksAndTakesTheServersLife()
    {
        using Play play = new Play("player");
        PetContainer pet = Pet(play);
        Assert.Equal(2, pet.GetLevel());
        // An attack order for pet 1 on player makes the client spawn a magic ball owned by that
        // pet.
        SendToRoom(play, new STCPetAttackAction { DbID = 1, TargetPlayername = "player" });
        Assert.True(play.Until(() => Object.FindObjectsByType<MagicBall>().Any(ball => ball.OwnerPetDBId == 1)));
        // A JSON round trip gives a separate copy, so setting CurrentHP leaves the pet's own data
        // as it was until the message arrives.
        STCSendInfoRoom_WildPets refreshed = JsonConvert.DeserializeObject<STCSendInfoRoom_WildPets>(JsonConvert.SerializeObject(pet.petData));
        refreshed.CurrentHP = 30;
        SendToRoom(play, refreshed);
        // The shown life follows the server's value, 30 of 70.
        Assert.True(play.Until(() => pet.goLifeText.GetComponentInChildren<UnityEngine.UI.Text>().text == "30 / 70"));
    }

    [Fact]
    public void J76_TheWorldMapTravelsToAnotherMap()
    {
        using Play play = new Play("player");
        using Other other = play.Join("player2");
        // Waits for the pet so its removal after the trip can be checked.
        Pet(play);
        play.Do("click Canvas/goButtonOpenWorldMap");
        // The world map shows 20 map cells.
        Assert.Equal(20, Object.FindObjectsByType<UICellMap>().Length);
        play.Do("click Map_2_3");
        // On failure, the message lists the logged lines about teleporting.
        Assert.False(play.Sent("CTSTeleportMapCommand"), string.Join("\n", play.Log.Where(l => l.Contains("Teleport"))));
        play.Do("click Map_1_0");
        // The trip is over once the account's room is Map_1_0 and Mine has been created again.
        Assert.True(play.Until(() => Engine.GetAccount().roomName == "Map_1_0" && CharacterContainer.Mine));
        Assert.True(PanelWorldMap.Instance.IsHidden());
        play.Do("wait 0.2", "show Canvas/goTextNameMap");
        Assert.Contains("Map [1, 0]", play.Seen);
        // The old room's other player, pet and gift are all gone from the new map.
        Assert.False(CharacterContainer.Find("player2"));
        Assert.False(PetContainer.Find(1));
        Assert.False(Find<PrefabInteractiveGiftMap>());
    }

    [Fact]
    public void J77_J78_J79_J80_AnOrnamentIsPlacedRotatedAndConfirmed()
    {
        using Play play = new Play("player2");
        // Parked at x = -3, the ornament appears close by, between -6.5 and -3.5.
        Park(play, -3f, 0f);
        // Opens the preview of item 96 straight from the inventory, without going through the
        // inventory panel.
        InventoryItemPreviewPanel.Instance.ShowWithItem(Engine.GetAccount().ItemsInventory.Find(item => item.sprite_id == 96));
        play.Do("click goUseButton");
        StickyDecorationPrefab ornament = Find<StickyDecorationPrefab>();
        Assert.True(ornament.goConfirmPositionButton.activeSelf);
        Assert.InRange(ornament.transform.position.x, -6.5f, -3.5f);
        // The item leaves the inventory as soon as the ornament is being placed.
        Assert.Equal(0, Count(96));

        // One click turns the ornament 45 degrees.
        play.Do("click goRotateButton");
        Assert.Equal(45f, ornament.goStickyDecoration.transform.eulerAngles.z, 1);
        EventTrigger rotate = ornament.goRotateButton.GetComponent<EventTrigger>();
        // Pressing with null pointer data and holding for 0.25 seconds of frames adds another 18
        // degrees, from 45 to 63.
        rotate.OnPointerDown(null);
        Frames(play, 0.25f);
        rotate.OnPointerUp(null);
        Assert.Equal(63f, ornament.goStickyDecoration.transform.eulerAngles.z, 1);

        // Drags with the left mouse button, from the ornament to (-5, 1.5), one frame per step.
        Input.mousePosition = Camera.main.WorldToScreenPoint(ornament.transform.position);
        Input.SetMouseButton(0, true);
        play.Host.Frame();
        Input.mousePosition = Camera.main.WorldToScreenPoint(new Vector3(-5f, 1.5f, 0));
        play.Host.Frame();
        Input.SetMouseButton(0, false);
        play.Host.Frame();
        Vector3 placed = ornament.transform.position;
        // The drop lands within 0.2 of x = -5.
        Assert.InRange(placed.x, -5.2f, -4.8f);

        play.Do("click goConfirmPositionButton");
        // Confirming replaces the draft ornament with a new one made from the server's reply.
        Assert.True(play.Until(() => Find<StickyDecorationPrefab>() && Find<StickyDecorationPrefab>() != ornament));
        StickyDecorationPrefab confirmed = Find<StickyDecorationPrefab>();
        Assert.False(confirmed.goConfirmPositionButton.activeSelf);
        Assert.Equal("player2", confirmed.GetUsername());
        // The confirmed ornament keeps the exact position and rotation of the draft.
        Assert.Equal(placed, confirmed.transform.position);
        Assert.Equal(63f, confirmed.goStickyDecoration.transform.eulerAngles.z, 1);

        // Hovering the ornament shows who placed it.
        Input.mousePosition = Camera.main.WorldToScreenPoint(placed);
        play.Host.Frame();
        Assert.StartsWith("Placed by <b>player2</b>\non <b>", PanelTooltip.Instance.goText.GetComponent<TMPro.TextMeshProUGUI>().text);
    }

    [Fact]
    public void J77_AnOrnamentCannotBeUsedWhereNoAreaTakesIt()
    {
        using Play play = new Play("player2");
        // Destroy takes effect at the end of a frame, so one frame runs before the item is used.
        Object.Destroy(Find<StickyDecorationCollider>().gameObject);
        play.Host.Frame();
        InventoryItemPreviewPanel.Instance.ShowWithItem(Engine.GetAccount().ItemsInventory.Find(item => item.sprite_id == 96));
        play.Do("click goUseButton");
        Assert.Contains("This item can't be used in this room", play.Seen);
        Assert.False(Find<StickyDecorationPrefab>());
        // Nothing is sent to the server, so there is nothing to use up there.
        Assert.Equal(1, Count(96)); // kept, and not used up on the server
        Assert.False(play.Sent("CTSManualUseInventoryItem"));
    }

    [Fact]
    public void J113_TheRoomsOrnamentsAreShownAndRemoved()
    {
        using Play play = new Play("player");
        // One room ornament message creates an ornament at the given x and y.
        SendToRoom(play, new STCSendInfoRoom_StickyDecoration { idsid = "x", spriteId = 97, x = -5, y = 1, rotation = 90, createdBy = "admin", createdAt = "2026-01-02T03:04:05.000Z" });
        Assert.True(play.Until(() => Find<StickyDecorationPrefab>()));
        StickyDecorationPrefab ornament = Find<StickyDecorationPrefab>();
        Assert.Equal(new Vector3(-5, 1, 0), ornament.transform.position);
        // Removal names the ornament by its decoration id.
        SendToRoom(play, new STCCharacterRemoveStickyDecoration { idsid = ornament.GetDecorationId() });
        Assert.True(play.Until(() => !Find<StickyDecorationPrefab>()));
    }

    [Fact]
    public void J119_J81_ThePublicChestOpensOnceWithItsGains()
    {
        using Play play = new Play("player");
        GameObject chest = Find<InteractivePublicChest>().gameObject;
        // The chest's button appears once Mine stands near x = 4.5.
        play.WalkTo(4.5f);
        Assert.True(play.Until(() => UIMapElementActionButton.FindOrCreate(chest)));
        play.Do(ActionButtonOf<InteractivePublicChest>());
        // The chest's gains are added to both stacks at once.
        Assert.True(play.Until(() => Count(3) == 2 && Count(15) == 13));
        Assert.Contains("You won 3 x Wood", play.Seen);
        play.Do("wait 0.1");
        // After one opening the chest offers no button again.
        Assert.False(UIMapElementActionButton.FindOrCreate(chest));
    }

    [Fact]
    public void J119_J82_AMapGiftIsPickedUpWithE()
    {
        using Play play = new Play("player");
        Assert.True(play.Until(() => Find<PrefabInteractiveGiftMap>()));
        // The room starts with gift GIFT_0.
        Assert.Equal("GIFT_0", Find<PrefabInteractiveGiftMap>().GetGOSID());
        // Mine stands near the first gift, and the second gift arrives far away at x = 4.5.
        play.WalkTo(-4.5f);
        SendToRoom(play, new STCSendInfoRoom_RoomServerPrefab { GOSID = "GIFT_1", PosX = 4.5f, PosY = -4f });
        Assert.True(play.Until(() => Object.FindObjectsByType<PrefabInteractiveGiftMap>().Length == 2));
        play.Do("wait 0.1");
        Assert.True(ButtonTouchMainAction.Instance.gameObject.activeSelf); // a far gift leaves the near one's action
        // E picks up the near gift only: item 96 arrives and one gift is left.
        play.Do("key E");
        Assert.True(play.Until(() => Count(96) == 1 && Object.FindObjectsByType<PrefabInteractiveGiftMap>().Length == 1));
    }

    [Fact]
    public void J85_J86_TheJailCountsDownThenReleases()
    {
        using Play play = new Play("modo");
        PanelSpecialMapInfo jail = CanvasInterface.Instance.panelSpecialMapInfo;
        play.Do("say /jail modo");
        Assert.True(play.Until(() => !jail.IsHidden()));
        play.Do("show panelSpecialMapInfo");
        Assert.Contains("you must wait here for 300 seconds", play.Seen);
        // The release button stays hidden during the countdown.
        Assert.False(jail.goMainButtonAdaptableSize.activeSelf);
        // 300 one-second frames run the countdown without waiting in real time.
        for (int second = 0; second < 300; second++)
        {
            EngineLoop.Frame(1f);
        }
        play.Do("show panelSpecialMapInfo");
        Assert.Contains("You can now make a release request.", play.Seen);

        // Asking for release closes the notice and moves Mine to Map_-2_0, near x = 7.106.
        play.Do("click goMainButtonAdaptableSize");
        Assert.True(jail.IsHidden());
        Assert.True(play.Until(() => Engine.GetAccount().roomName == "Map_-2_0" && CharacterContainer.Mine));
        Assert.Equal(7.106f, CharacterContainer.Mine.transform.position.x, 2);
        play.Do("wait 0.5");
        Assert.True(jail.IsHidden()); // on the ledge, out of the cell
    }

    [Fact]
    public void J85_TheJailNoticeGoesWhenAModeratorFrees()
    {
        using Play play = new Play("modo");
        PanelSpecialMapInfo jail = CanvasInterface.Instance.panelSpecialMapInfo;
        play.Do("say /jail modo");
        Assert.True(play.Until(() => !jail.IsHidden()));
        play.Do("say /free modo");
        // Once freed, Mine stands above y = 0 and the notice is gone; the later wait checks that
        // it stays hidden.
        Assert.True(play.Until(() => CharacterContainer.Mine && CharacterContainer.Mine.transform.position.y > 0 && jail.IsHidden()));
        play.Do("wait 0.5");
        Assert.True(jail.IsHidden());
    }
}
