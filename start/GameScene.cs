using System;
using System.Linq;
using PRILETEC.Databases;
using UnityEngine;
using Object = UnityEngine.Object;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

/// <summary>
/// The scenes of the build, made as Unity would load them: the game (0) and the reload scene.
/// Only the roots are built, with the project's own components; what they hold comes from their fields.
/// </summary>
public static class GameScene
{
    public const string GAME = "Game";
    public const string RELOAD = "#Reload";

    // The panels and managers that the code reaches through their Instance or Main, each on its own object.
    private static readonly Type[] CanvasPanels =
    {
        typeof(ButtonTouchMainAction), typeof(ButtonTouchNearestPlayer),
        typeof(PanelUIGame), typeof(PanelMenu), typeof(PanelWardrobe), typeof(PanelWorldMap), typeof(PanelQuests),
        typeof(PanelTooltip), typeof(PanelCraftingTable), typeof(PanelMerchant), typeof(PanelPetManager), typeof(PanelRPCMessage),
        typeof(PanelSmileys), typeof(PanelPlayersList), typeof(PanelExchangePlayers), typeof(PanelGameSentenceAlert),
        typeof(PanelHelpBook), typeof(PanelAchievements), typeof(InventoryItemPreviewPanel), typeof(QuantityItemSelectionPanel),
        typeof(PanelSeedSelection), typeof(PanelRessourcesCraft)
    };

    private static readonly Type[] Managers =
    {
        typeof(RessourcesManager), typeof(FeaturesManager), typeof(AudioManager), typeof(ItemsManager), typeof(PlantsManager),
        typeof(ClothesManager), typeof(AndroidCustomNotificationsManager), typeof(PlayInAppReview)
    };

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
        // The map's floor and sides, on the layer that the characters stand on.
        GameObject ground = new GameObject("Ground");
        ground.layer = (int)LayerManager.SpecialLayers.Ground;
        float width = CommonSettings.MAP_X_SIZE_FLOAT, height = CommonSettings.MAP_Y_SIZE_FLOAT;
        foreach (float[] box in new[] { new[] { 0, 0.5f - height / 2, width, 1 }, new[] { -0.5f - width / 2, 0, 1, height }, new[] { 0.5f + width / 2, 0, 1, height } })
        {
            BoxCollider2D side = ground.AddComponent<BoxCollider2D>();
            side.offset = new Vector2(box[0], box[1]);
            side.size = new Vector2(box[2], box[3]);
        }
        foreach (Type manager in Managers)
        {
            new GameObject(manager.Name).AddComponent(manager);
        }
        // The scene's emoji sprites: plain stand-ins, the art is not here.
        RessourcesManager.Main.spritesEmojis.AddRange(Enumerable.Range(0, 8).Select(i => Sprite.Create(null, new Rect(0, 0, 32, 32), new Vector2(0.5f, 0.5f))));
        new GameObject("Engine").AddComponent<Engine>();
        GameObject loading = new GameObject("CanvasLoading");
        loading.AddComponent<Canvas>();
        loading.AddComponent<CanvasLoading>();

        GameObject canvas = new GameObject("Canvas");
        canvas.AddComponent<Canvas>();
        CanvasInterface canvasInterface = canvas.AddComponent<CanvasInterface>();
        foreach (Type panel in CanvasPanels.Where(panel => !Object.FindObjectsByType<MonoBehaviour>().Any(panel.IsInstanceOfType)))
        {
            GameObject go = new GameObject(panel.Name);
            go.transform.SetParent(canvas.transform);
            go.AddComponent(panel);
        }
        // A scene's references: the canvas's panel objects are the panels themselves.
        canvasInterface.goPanelLogin = canvasInterface.panelLogin.gameObject;
        canvasInterface.goPanelButtonsGuest = canvasInterface.panelButtonsGuest.gameObject;
        canvasInterface.goPanelTop = canvasInterface.panelTop.gameObject;
        canvasInterface.goPanelWardrobe = Object.FindFirstObjectByType<PanelWardrobe>().gameObject;
    }
}
