/*
 * Runs the client from start-up through a Play host. Do drives the UI by path with "type",
 * "click", "key" and "show", Seen collects visible text and alerts, and Log collects engine output
 * such as opened URLs. Account state is read through Engine.GetAccount. The login token lives in
 * PlayerPrefs, which carries over to a new host when its file path is restored.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// Start and connection: log in, guest, register, website, menu, log out, reload, the disconnected screen, loading.
public class StartTests
{
    [Fact]
    public void J1_LogInWithAWrongPasswordThenTheRightOne()
    {
        using Play play = new Play();
        play.Do("type panelLogin/goInputUsername player", "type panelLogin/goInputPassword wrong", "click panelLogin/goButtonLogin");
        // A failed login leaves the client on the guest account it started with.
        Assert.True(play.Until(() => play.Seen.Contains("[alert] Error wrong login information! Try again!")));
        Assert.True(Engine.GetAccount().hasRole(EnumUserRole.GUEST));

        // Pressing Return in the password field submits the login the same way the button does.
        play.Do("type panelLogin/goInputPassword player", "key Return");
        Assert.True(play.Until(() => Engine.GetAccount().role == EnumUserRole.USER && CanvasInterface.Instance.panelLogin.IsHidden()));
        play.Do("show Canvas/goTextUsername");
        Assert.Contains("goTextUsername: player", play.Seen);
        Assert.Equal(250, Engine.GetAccount().money);
        // A successful login stores a non-empty token; because the GetString default is "", a
        // missing key fails this check too.
        Assert.NotEqual("", PlayerPrefs.GetString(Account.PLAYERPREFS_TOKEN_KEY, ""));
    }

    [Fact]
    public void J1_AStoredTokenLogsInAgainOnTheNextStart()
    {
        // The empty block logs in as admin and then disposes, leaving the token written in
        // PlayerPrefs.
        using (new Play("admin"))
        {
        }
        // The prefs path is kept across Reset and set back, so the new host reads the same prefs
        // file.
        string prefs = PlayerPrefs.FilePath;
        EngineLoop.Reset();
        Engine.mustNotTryAutoLoginAnymore = false; // a new start of the program
        PlayerPrefs.FilePath = prefs;
        using Host host = new Host(new System.IO.StringWriter(), "127.0.0.1", 0, 0, true);
        // The loop allows up to 300 steps of 0.02 s, about 6 seconds of game time, for the
        // auto-login to raise the role to admin.
        for (int i = 0; i < 300 && Engine.GetAccount().role != EnumUserRole.ADMIN; i++)
        {
            host.RunSeconds(0.02f);
        }
        Assert.Equal("admin", Engine.GetAccount().playername);
    }

    [Fact]
    public void J2_J3_AGuestPlaysAndTheWardrobeAsksForTheLogin()
    {
        using Play play = new Play();
        PanelLogin login = CanvasInterface.Instance.panelLogin;
        play.Do("click panelLogin/goButtonGuest");
        Assert.True(login.IsHidden());

        play.Do("click Canvas/goButtonOpenWardrobe");
        Assert.False(login.IsHidden());
        play.Do("click panelButtonsGuest/goButtonLogin");
        Assert.True(login.IsHidden());
    }

    [Fact]
    public void J4_J5_RegisterAndWebsiteOpenTheSite()
    {
        using Play play = new Play();
        play.Do("click panelLogin/goButtonRegister", "click panelButtonsGuest/goButtonRegister", "click panelLogin/goButtonSite", "click PanelMenu/goButtonWebsite");
        // Each address is reached from two buttons, so two OpenURL lines are expected per address.
        Assert.Equal(2, play.Log.FindAll(line => line == "OpenURL: " + CommonSettings.REAL_WEBSITE_BASE_URL + "/register").Count);
        Assert.Equal(2, play.Log.FindAll(line => line == "OpenURL: " + CommonSettings.REAL_WEBSITE_BASE_URL + "/").Count);
    }

    [Fact]
    public void J6_MenuTogglesFullScreenAndQuits()
    {
        using Play play = new Play();
        PanelMenu menu = Object.FindFirstObjectByType<PanelMenu>();
        play.Do("click PanelMenu/goExternalButtonOpener");
        Assert.False(menu.IsHidden());
        play.Do("click PanelMenu/goButtonFullScreen");
        Assert.Equal(FullScreenMode.FullScreenWindow, Screen.fullScreenMode);
        play.Do("click PanelMenu/goButtonFullScreen");
        Assert.Equal(FullScreenMode.Windowed, Screen.fullScreenMode);
        // Execute returns the command's result directly, and the quit button is expected to give
        // false.
        Assert.False(play.Host.Execute("click PanelMenu/goButtonQuit"));
    }

    [Fact]
    public void J7_J8_LogOutReloadsTheGameAsAGuest()
    {
        using Play play = new Play("player");
        play.Do("click PanelMenu/goButtonLogout");
        // The default "x" distinguishes a removed key from an emptied one: the token key must
        // still be present with an empty value.
        Assert.Equal("", PlayerPrefs.GetString(Account.PLAYERPREFS_TOKEN_KEY, "x"));
        // The null-conditional reads tolerate the moment during the reload when no account exists
        // yet.
        Assert.True(play.Until(() => SceneManager.GetActiveScene().name == GameScene.GAME && Engine.GetAccount()?.playername?.StartsWith("Guest") == true));
        Assert.Equal(EnumUserRole.GUEST, Engine.GetAccount().role);
    }

    [Fact]
    public void J9_TheServerClosingShowsTheDisconnectedScreenAndItsReload()
    {
        using Play play = new Play("player");
        // The returned connection is not disposed; this second session with the same account is
        // what makes the server close the first one.
        play.Join("player"); // the same account elsewhere: the server closes this connection
        // PanelKickMessage.Instance converts to true only once the kick panel exists.
        Assert.True(play.Until(() => PanelKickMessage.Instance));
        play.Do("show goKickMessage");
        Assert.Contains("Server disconnected you!", play.Seen);
        play.Do("click goReloadGameButton");
        // The wait requires both the scene and its interface, so the reload is complete before the
        // test ends.
        Assert.True(play.Until(() => SceneManager.GetActiveScene().name == GameScene.GAME && CanvasInterface.Instance));
    }

    [Fact]
    public void J107_TheLoadingScreenShowsUntilTheRoomIsJoined()
    {
        using Play play = new Play();
        play.Do("show CanvasLoading");
        Assert.Contains("goMessage: Loading...", play.Seen);
        Assert.Contains("goTextVersion: v1.1012", play.Seen);
        // After the room is joined the loading canvas is disabled, yet show can still read its
        // texts.
        Assert.False(CanvasLoading.Instance.GetComponent<Canvas>().enabled);
    }
}
