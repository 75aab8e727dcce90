/*
 * Exercises the HUD through play.Do clicks, drags and shows, reading state from AudioListener,
 * panel visibility, panel transforms and the play.Seen log. Guest and logged-in sessions differ in
 * which buttons and panels are shown.
 */
using UnityEngine;
using Xunit;

// The HUD's labels and sound, the panels' show, close, drag and resize, the alert box.
public class HudTests
{
    [Fact]
    public void J44_SoundOffAndOn()
    {
        using Play play = new Play();
        // The sound buttons set the global AudioListener volume to 0 and back to 1.
        play.Do("click Canvas/goButtonSoundOff");
        Assert.Equal(0, AudioListener.volume);
        play.Do("click Canvas/goButtonSoundOn");
        Assert.Equal(1, AudioListener.volume);
    }

    [Fact]
    public void J46_LabelsAndButtonsFollowTheRole()
    {
        using Play play = new Play();
        // A guest session shows the map name label and the login button.
        play.Do("show Canvas/goTextNameMap");
        Assert.Contains("goTextNameMap: Map [0, 0]", play.Seen);
        Assert.True(CanvasInterface.Instance.goButtonOpenLogin.activeSelf);

        using Play player = new Play("player");
        // Once a second Play logs in as "player", the login button and the guest button panel are
        // hidden.
        Assert.False(CanvasInterface.Instance.goButtonOpenLogin.activeSelf);
        Assert.True(CanvasInterface.Instance.panelButtonsGuest.IsHidden());
    }

    [Fact]
    public void J103_J106_AlertShowsAndItsButtonCloses()
    {
        using Play play = new Play();
        // The short wait lets the alert appear, and it is logged with an "[alert] " prefix.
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
        CanvasInterface.Instance.panelLogin.Show();
        play.Do("click panelLogin/ButtonClose");
        Assert.True(CanvasInterface.Instance.panelLogin.IsHidden());
    }

    [Fact]
    public void J104_APanelIsDraggedByThePointer()
    {
        using Play play = new Play();
        Vector3 before = CanvasInterface.Instance.panelLogin.transform.localPosition;
        // The panel's local position moves by exactly the drag offset.
        play.Do("drag panelLogin 50 20");
        Assert.Equal(before + new Vector3(50, 20, 0), CanvasInterface.Instance.panelLogin.transform.localPosition);
    }

    [Fact]
    public void J104_APanelIsDraggedByItsTextButNotByItsButton()
    {
        using Play play = new Play("player");
        play.Do("key I");
        Transform panel = CanvasInterface.Instance.panelInventory.transform;
        Vector3 moved = panel.localPosition + new Vector3(50, 20, 0);
        // Dragging the panel's money text moves the whole panel, while dragging its close button
        // leaves the panel where it is.
        play.Do("drag panelInventory/goMoneyText 50 20");
        Assert.Equal(moved, panel.localPosition);
        play.Do("drag panelInventory/ButtonClose 50 20");
        Assert.Equal(moved, panel.localPosition);
    }

    [Fact]
    public void J105_ACornerResizesItsPanelButNotBelowItsFirstSize()
    {
        using Play play = new Play();
        RectTransform panel = CanvasInterface.Instance.panelLogin.GetComponent<RectTransform>();
        // Growing by 100 each way and then dragging 300 back would shrink the panel below its
        // starting size, so it is clamped at 100 by 100.
        play.Do("drag panelLogin/ResizeAnchor 100 -100");
        Assert.True(panel.sizeDelta.x > 100 && panel.sizeDelta.y > 100);
        play.Do("drag panelLogin/ResizeAnchor -300 300");
        Assert.Equal(new Vector2(100, 100), panel.sizeDelta);

        panel.GetComponentInChildren<ResizeAnchor>().corner = ResizeAnchor.ResizeCorner.BottomLeft; // a corner on the left, over many drag events
        Vector3 before = panel.localPosition;
        // If the 100-unit drag to the left widens the panel from 100 to 200, its x must drop by
        // the full 100, summed over all the drag events.
        play.Do("drag panelLogin/ResizeAnchor -100 0");
        Assert.Equal(before.x - (panel.sizeDelta.x - 100), panel.localPosition.x, 2); // moved by the whole growth, not the last event's
    }
}
