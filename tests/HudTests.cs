using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

// The HUD's labels and sound, the panels' show, close, drag and resize, the alert box.
public class HudTests
{
    [Fact]
    public void J44_SoundOffAndOn()
    {
        using Play play = new Play();
        play.Do("click Canvas/goButtonSoundOff");
        Assert.Equal(0, AudioListener.volume);
        play.Do("click Canvas/goButtonSoundOn");
        Assert.Equal(1, AudioListener.volume);
    }

    [Fact]
    public void J46_LabelsAndButtonsFollowTheRole()
    {
        using Play play = new Play();
        play.Do("show Canvas/goTextNameMap");
        Assert.Contains("goTextNameMap: Map [0, 0]", play.Seen);
        Assert.True(CanvasInterface.Instance.goButtonOpenLogin.activeSelf);

        using Play player = new Play("player");
        Assert.False(CanvasInterface.Instance.goButtonOpenLogin.activeSelf);
        Assert.True(CanvasInterface.Instance.panelButtonsGuest.IsHidden());
    }

    [Fact]
    public void J103_J106_AlertShowsAndItsButtonCloses()
    {
        using Play play = new Play();
        CanvasInterface.Instance.Alert("Careful!");
        play.Do("wait 0.1");
        Assert.Contains("[alert] Careful!", play.Seen);
        play.Do("click panelAlert/goButtonPrimary");
        Assert.True(PanelAlert.Instance.IsHidden());
    }

    [Fact]
    public void J103_ACloseButtonHidesItsPanel()
    {
        using Play play = new Play();
        GameObject go = new GameObject("PanelWithClose");
        GameObject close = new GameObject("Close");
        close.transform.SetParent(go.transform);
        close.AddComponent<ButtonClose>();
        close.AddComponent<Button>();
        PanelBase panelBase = go.AddComponent<PanelBase>();
        panelBase.Show();
        play.Do("click PanelWithClose/Close");
        Assert.True(panelBase.IsHidden());
    }

    [Fact]
    public void J104_APanelIsDraggedByThePointer()
    {
        using Play play = new Play();
        PanelBase panel = CanvasInterface.Instance.panelLogin;
        Vector3 before = panel.transform.localPosition;
        PointerEventData data = new PointerEventData(EventSystem.current) { position = new Vector2(100, 100), pointerCurrentRaycast = new RaycastResult { gameObject = panel.gameObject } };
        panel.OnBeginDrag(data);
        data.position = new Vector2(150, 120);
        panel.OnDrag(data);
        panel.OnEndDrag(data);
        Assert.NotEqual(before, panel.transform.localPosition);
    }

    [Fact]
    public void J105_ACornerResizesItsPanelButNotBelowItsFirstSize()
    {
        using Play play = new Play();
        GameObject go = new GameObject("ResizablePanel");
        go.transform.SetParent(CanvasInterface.Instance.transform);
        go.GetComponent<RectTransform>().sizeDelta = new Vector2(200, 150);
        GameObject corner = new GameObject("Corner");
        corner.transform.SetParent(go.transform);
        ResizeAnchor anchor = corner.AddComponent<ResizeAnchor>();
        anchor.corner = ResizeAnchor.ResizeCorner.BottomRight;
        go.AddComponent<PanelBase>();

        PointerEventData data = new PointerEventData(EventSystem.current) { position = new Vector2(100, -75) };
        anchor.OnBeginDrag(data);
        data.position = new Vector2(300, -300);
        anchor.OnDrag(data);
        Vector2 size = go.GetComponent<RectTransform>().sizeDelta;
        Assert.True(size.x > 200 && size.y > 150);

        data.position = new Vector2(0, 0);
        anchor.OnDrag(data);
        Assert.Equal(new Vector2(200, 150), go.GetComponent<RectTransform>().sizeDelta);
    }
}
