using System;
using System.Linq;
using PRILETEC.Databases;
using UnityEngine;
using Object = UnityEngine.Object;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// The scenes of the build, made as Unity would load them: the game (0) and the reload scene.
/// Only the roots are built, with the project's own components; what they hold comes from their fields.
/// </summary>
public static class GameScene
{
    public const string GAME = "Game";
    public const string RELOAD = "#Reload";
    /// <summary>Where a character standing on the map's floor is (its centre): the floor's top is at -4.4.</summary>
    public const float FLOOR = -4f;

    // The panels and managers that the code reaches through their Instance or Main, each on its own object.
    private static readonly Type[] CanvasPanels =
    {
        typeof(ButtonTouchMainAction), typeof(ButtonTouchNearestPlayer),
        typeof(PanelUIGame), typeof(PanelMenu), typeof(PanelWardrobe), typeof(PanelWorldMap), typeof(PanelQuests),
        typeof(PanelTooltip), typeof(PanelCraftingTable), typeof(PanelMerchant), typeof(PanelPetManager), typeof(PanelRPCMessage),
        typeof(PanelSmileys), typeof(PanelPlayersList), typeof(PanelExchangePlayers), typeof(PanelGameSentenceAlert),
        typeof(PanelHelpBook), typeof(PanelAchievements), typeof(InventoryItemPreviewPanel), typeof(QuantityItemSelectionPanel),
        typeof(PanelSeedSelection), typeof(PanelRessourcesCraft), typeof(PanelDiscussion), typeof(PanelKnowledges)
    };

    private static readonly Type[] Managers =
    {
        typeof(RessourcesManager), typeof(FeaturesManager), typeof(AudioManager), typeof(ItemsManager), typeof(PlantsManager),
        typeof(ClothesManager), typeof(AndroidCustomNotificationsManager), typeof(PlayInAppReview)
    };

    /// <summary>An NPC of the map: it stands on the floor where it is placed, and players walk through it.</summary>
    private static void Npc(string name, float x)
    {
        GameObject npc = new GameObject(name);
        npc.transform.position = new Vector3(x, FLOOR, 0);
        npc.AddComponent<BoxCollider2D>().isTrigger = true;
        CharacterContainer character = npc.AddComponent<CharacterContainer>();
        character.GetComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Kinematic;
        character.username = name;
        character.isNPC = true;
    }

    public static void Register()
    {
        SceneManager.BuildScenes.Clear();
        SceneManager.BuildScenes.AddRange(new[] { GAME, RELOAD, Engine.KICK_SCENE });
        SceneManager.SceneLoadRequested = Build;
    }

    public static void Build(string name, int buildIndex)
    {
        if (name == RELOAD)
        {
            new GameObject("Reload").AddComponent<ReloadScene>();
            return;
        }
        if (name == Engine.KICK_SCENE)
        {
            new GameObject("KickScene").AddComponent<KickScene>();
            new GameObject("Canvas").AddComponent<PanelKickMessage>();
            return;
        }

        GameObject camera = new GameObject("Main Camera");
        camera.tag = "MainCamera";
        camera.AddComponent<Camera>();
        camera.AddComponent<PixelPerfectCamera>();
        camera.AddComponent<Camera2DMaxAreaView>();
        new GameObject("EventSystem").AddComponent<EventSystem>();
        // The map's floor, sides and top, on the layer that the characters stand on.
        GameObject ground = new GameObject("Ground");
        ground.layer = (int)LayerManager.SpecialLayers.Ground;
        float width = CommonSettings.MAP_X_SIZE_FLOAT, height = CommonSettings.MAP_Y_SIZE_FLOAT;
        foreach (float[] box in new[] { new[] { 0, 0.5f - height / 2, width, 1 }, new[] { -0.5f - width / 2, 0, 1, height }, new[] { 0.5f + width / 2, 0, 1, height },
            new[] { 0, 0.5f + height / 2, width, 1 } })
        {
            BoxCollider2D side = ground.AddComponent<BoxCollider2D>();
            side.offset = new Vector2(box[0], box[1]);
            side.size = new Vector2(box[2], box[3]);
        }
        foreach (Type manager in Managers)
        {
            new GameObject(manager.Name).AddComponent(manager);
        }
        // The clothes' sprites the scene's ClothesManager holds, per type (index 0 is "none").
        ClothesManager.Main.clothesTypes = new[] { (EnumClothType.HAT, 6), (EnumClothType.HAIRCUP, 44), (EnumClothType.GLASSES, 9), (EnumClothType.CAPE, 6),
            (EnumClothType.TSHIRT, 17), (EnumClothType.LEFT_GLOVE, 7), (EnumClothType.PANTS, 12), (EnumClothType.LEFT_SHOE, 8), (EnumClothType.TATTOO_FACE, 4) }
            .Select(t => new ClothTypeSetting { ClothType = t.Item1, clothes = Enumerable.Range(0, t.Item2).Select(i => Sprite.Create(null, new Rect(0, 0, 32, 32), Vector2.zero)).ToList() }).ToList();
        // A quest NPC of the map.
        Npc("Nova", 2.25f);
        new GameObject("InventoryItemsManager").AddComponent<InventoryItemsManager>();
        // The character prefab holds nothing: CharacterContainer adds what a character carries.
        RessourcesManager.Main.CharacterContainerPrefab = new GameObject("CharacterContainerPrefab");
        // The scene's emoji sprites: plain stand-ins, the art is not here.
        RessourcesManager.Main.spritesEmojis.AddRange(Enumerable.Range(0, 8).Select(i => Sprite.Create(null, new Rect(0, 0, 32, 32), new Vector2(0.5f, 0.5f))));
        new GameObject("Engine").AddComponent<Engine>();
        GameObject loading = new GameObject("CanvasLoading");
        loading.AddComponent<Canvas>();
        loading.AddComponent<CanvasLoading>();

        GameObject canvas = new GameObject("Canvas");
        canvas.AddComponent<Canvas>();
        canvas.SetActive(false); // its panels wake once they hold their close button and resize corner, as their prefabs do
        CanvasInterface canvasInterface = canvas.AddComponent<CanvasInterface>();
        foreach (Type panel in CanvasPanels.Where(panel => !Object.FindObjectsByType<MonoBehaviour>().Concat(canvas.GetComponentsInChildren<MonoBehaviour>(true)).Any(panel.IsInstanceOfType)))
        {
            GameObject go = new GameObject(panel.Name);
            go.transform.SetParent(canvas.transform);
            go.AddComponent(panel);
        }
        foreach (PanelBase panel in canvas.GetComponentsInChildren<PanelBase>(true))
        {
            GameObject close = new GameObject("ButtonClose");
            close.transform.SetParent(panel.transform, false);
            close.AddComponent<ButtonClose>();
            close.AddComponent<Button>();
            GameObject corner = new GameObject("ResizeAnchor");
            corner.transform.SetParent(panel.transform, false);
            Rect area = panel.GetComponent<RectTransform>().rect;
            corner.transform.localPosition = new Vector3(area.xMax, area.yMin, 0); // bottom right, anchored there
            ((RectTransform)corner.transform).anchorMin = ((RectTransform)corner.transform).anchorMax = new Vector2(1, 0);
            corner.AddComponent<ResizeAnchor>();
        }
        canvas.SetActive(true);
        // The map's crafting table and merchant NPC, on either side of the spawn (0, 0).
        MapObject("CraftTable", 1.5f, FLOOR).AddComponent<InteractiveCraftTable>().craftingTableType = CraftingTableType.AlchemyTable;
        Npc("Kiro", -1.5f);
        // A scene's references: the canvas's panel objects are the panels themselves.
        canvasInterface.goPanelLogin = canvasInterface.panelLogin.gameObject;
        canvasInterface.goPanelButtonsGuest = canvasInterface.panelButtonsGuest.gameObject;
        canvasInterface.goPanelTop = canvasInterface.panelTop.gameObject;
        canvasInterface.goPanelWardrobe = Object.FindFirstObjectByType<PanelWardrobe>().gameObject;
        GiveTheGameComponents(canvasInterface);
        BuildMapObjects();
    }

    /// <summary>
    /// The game's own components that the scene's objects and the prefabs hold in Unity (the stand-in's blank objects
    /// make the engine's only): the touch buttons, the HUD's panel buttons' tooltip and shortcut key (keys that no other
    /// control reads), the NPC dialogue's link clicks, the item preview's cell, and each prefab's own, the prefabs kept
    /// under an inactive holder, out of the scene as assets are.
    /// </summary>
    private static void GiveTheGameComponents(CanvasInterface canvasInterface)
    {
        foreach ((GameObject button, string text, KeyCode key) in new[] { (canvasInterface.goButtonOpenInventory, "Inventory", KeyCode.I),
            (canvasInterface.goButtonOpenWorldMap, "World map", KeyCode.M), (canvasInterface.goButtonOpenQuests, "Quests", KeyCode.J),
            (canvasInterface.goButtonOpenHelpBook, "Help book", KeyCode.H), (canvasInterface.goButtonOpenAchievements, "Achievements", KeyCode.K),
            (canvasInterface.goButtonOpenWardrobe, "Wardrobe", KeyCode.C) })
        {
            TooltipSourceHandler handler = button.AddComponent<TooltipSourceHandler>();
            handler.text = text;
            handler.keyCodeShortcut = key;
        }
        PanelRPCMessage.Instance.goTextRPC.AddComponent<TextLinkClick>();
        foreach (GameObject button in new[] { canvasInterface.buttonMoveLeft, canvasInterface.buttonMoveRight, canvasInterface.buttonMoveUp })
        {
            button.AddComponent<UIButtonPress>();
        }
        GameObject previewCell = new GameObject("UIInventoryItem");
        previewCell.transform.SetParent(InventoryItemPreviewPanel.Instance.goMainContainer.transform, false);
        previewCell.AddComponent<UIInventoryItem>();
        GameObject prefabs = new GameObject("Prefabs");
        prefabs.SetActive(false);
        RessourcesManager r = RessourcesManager.Main;
        foreach ((GameObject prefab, Type component) in new[] { (r.PetContainerPrefab, typeof(PetContainer)), (r.MagicBallPrefab, typeof(MagicBall)),
            (r.GiftInteractiveMapItemPrefab, typeof(PrefabInteractiveGiftMap)), (r.StickyDecorationPrefab, typeof(StickyDecorationPrefab)),
            (r.UIButtonClothItemInventory, typeof(UIButtonClothItemInventory)), (r.UIItemPanelQuests, typeof(UIItemPanelQuests)), (r.UICellWorldMap, typeof(UICellMap)),
            (r.UIMapElementActionButton, typeof(UIMapElementActionButton)), (r.UIMapElementActionProgress, typeof(UIMapElementActionProgress)),
            (r.UIInventoryItem, typeof(UIInventoryItem)), (r.UICraftingRecipeItem, typeof(UICraftingRecipeItem)), (r.UIStackPlantSeed, typeof(UIStackPlantSeed)),
            (r.UICanvasHPDamage, typeof(UICanvasHPDamage)) })
        {
            prefab.transform.SetParent(prefabs.transform, false);
            prefab.AddComponent(component);
        }
        r.UIButtonClothItemInventory.AddComponent<TooltipSourceHandler>();
        // the magic ball's trigger circle and kinematic body
        r.MagicBallPrefab.AddComponent<CircleCollider2D>().isTrigger = true;
        r.MagicBallPrefab.AddComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Kinematic;
        GameObject petSkin = new GameObject("Skin");
        petSkin.transform.SetParent(r.PetContainerPrefab.transform, false);
        petSkin.AddComponent<SkinManager>();
    }

    /// <summary>
    /// One of each object a map holds, on the floor under the spawn (0,0) but apart: a plot, a natural resource (Iron Rock),
    /// the public chest, a paint bucket, bouncy ground, water, a platform to drop through, an ornament area and a jail
    /// zone (around the jail point of /jail, the release point above it). The wild pets and the gifts come from the server.
    /// </summary>
    private static void BuildMapObjects()
    {
        PlantsManager.Main.plants = CommonPlantsSeedsSettings.SeedsList.Select(seed => new PlantSpritesSetting
        {
            ResourcesSpriteId = seed,
            Steps = Enumerable.Range(0, 4).Select(step => new PlantStepSetting()).ToList()
        }).ToList();
        GameObject plot = MapObject("PlayerPlant", -3f, FLOOR);
        plot.AddComponent<PlayerPlant>().GetComponent<InteractiveDecorSID>().IDSID = "PLOT_0";
        plot.AddComponent<BoxCollider2D>().isTrigger = true;
        MapObject("NaturalResource", 3f, FLOOR).AddComponent<InteractiveNaturalResource>().resourceGainSpriteId = (EnumRessourcesSpriteId)56;
        MapObject("PublicChest", 4.5f, FLOOR).AddComponent<InteractivePublicChest>();
        // What a character's feet meet on the floor (its ground check): paint, a spring and water, on the ground layer.
        GameObject bucket = FloorZone("PaintBucket", -8.8f, 0.6f);
        bucket.tag = "PaintBucket";
        bucket.AddComponent<BucketPrefab>().color = Color.red;
        FloorZone("BouncyGround", 5.4f, 0.5f).GetComponent<BoxCollider2D>().bounciness = 2;
        FloorZone("Water", -6f, 1f).tag = "Water";
        // A platform above the floor that a jump passes up through and Down drops through (the Passover layer).
        GameObject platform = MapObject("Platform", -7.5f, -2.8f);
        platform.layer = (int)LayerManager.SpecialLayers.Passover;
        platform.AddComponent<BoxCollider2D>().size = new Vector2(1.6f, 0.2f);
        GameObject ornamentArea = MapObject("OrnamentArea", -5f, 1f);
        ornamentArea.AddComponent<PolygonColliderToMesh>();
        ornamentArea.GetComponent<PolygonCollider2D>().points = new[] { new Vector2(-1.5f, -1f), new Vector2(1.5f, -1f), new Vector2(1.5f, 1f), new Vector2(-1.5f, 1f) };
        ornamentArea.GetComponent<PolygonCollider2D>().isTrigger = true;
        ornamentArea.AddComponent<StickyDecorationCollider>();
        // The jail: a cell from the floor up to a ledge, where /jail puts a player (7.106, -1.214); the release
        // point (7.106, 0.714) is on the ledge. The ground check finds it, so it is on the characters' ground layer.
        GameObject jail = MapObject("Jail", 7.106f, -2.35f);
        jail.tag = "Jail";
        jail.layer = (int)LayerManager.SpecialLayers.Ground;
        BoxCollider2D jailCell = jail.AddComponent<BoxCollider2D>();
        jailCell.size = new Vector2(2f, 4.1f);
        jailCell.isTrigger = true;
        GameObject ledge = MapObject("JailLedge", 7.106f, -0.1f);
        ledge.layer = (int)LayerManager.SpecialLayers.Ground;
        ledge.AddComponent<BoxCollider2D>().size = new Vector2(2.4f, 0.4f);
    }

    /// <summary>A trigger zone on the floor's top, on the ground layer, where a character's ground check meets it.</summary>
    private static GameObject FloorZone(string name, float x, float width)
    {
        GameObject zone = MapObject(name, x, -4.3f);
        zone.layer = (int)LayerManager.SpecialLayers.Ground;
        BoxCollider2D box = zone.AddComponent<BoxCollider2D>();
        box.size = new Vector2(width, 0.2f);
        box.isTrigger = true;
        return zone;
    }

    private static GameObject MapObject(string name, float x, float y)
    {
        GameObject go = new GameObject(name);
        go.transform.position = new Vector3(x, y, 0);
        return go;
    }
}
