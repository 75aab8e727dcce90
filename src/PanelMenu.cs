/*
 * Game menu panel that starts hidden and is shown or hidden by the external opener button. It
 * wires the website, logout, quit and full-screen buttons, skipping any optional one that is not
 * assigned. Logout clears the stored token and the JWT-login flag and reloads through the
 * "#Reload" scene, so the next start does not reuse the old session.
 */
using RESTClient;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;


public class PanelMenu : PanelBase
{

    public GameObject goButtonWebsite;
    public GameObject goButtonLogout;
    public GameObject goExternalButtonOpener;
    public GameObject goButtonQuit;
    public GameObject goButtonFullScreen;

    // Start is called before the first frame update
    void Start()
    {
        Hide();

        goButtonWebsite.GetComponentInChildren<Text>().text =  Translate.Get("Website");
        goButtonWebsite.GetComponent<Button>().onClick.AddListener(() =>
        {
            Application.OpenURL(CommonSettings.REAL_WEBSITE_BASE_URL + "/");
            Hide();
        });

        if (goButtonLogout)
        {
            goButtonLogout.GetComponentInChildren<Text>().text = Translate.Get("Logout");
            goButtonLogout.GetComponent<Button>().onClick.AddListener(() =>
            {
                // Clearing both PlayerPrefs entries before the scene reload means the reload
                // starts without the saved login.
                PlayerPrefs.SetString(Account.PLAYERPREFS_TOKEN_KEY, "");
                PlayerPrefs.SetInt(Account.PLAYERPREFS_WAS_LOGGED_IN_WITH_JWT_KEY,0);
                SceneManager.LoadScene("#Reload");
            });
        }

        if (goButtonQuit)
        {
            goButtonQuit.GetComponentInChildren<Text>().text = Translate.Get("Quit");
            goButtonQuit.GetComponent<Button>().onClick.AddListener(() =>
            {
                Application.Quit();
            });
        }

        if (goButtonFullScreen)
        {
            goButtonFullScreen.GetComponentInChildren<Text>().text = Translate.Get("FullScreen On/Off");
            goButtonFullScreen.GetComponent<Button>().onClick.AddListener(() =>
            {
                // Any mode other than FullScreenWindow, including exclusive full screen, switches
                // to FullScreenWindow; only FullScreenWindow switches back to Windowed.
                if(Screen.fullScreenMode != FullScreenMode.FullScreenWindow)
                {
                    Screen.fullScreenMode = FullScreenMode.FullScreenWindow;
                    return;
                }
                Screen.fullScreenMode = FullScreenMode.Windowed;

            } );
        }

        goExternalButtonOpener.GetComponentInChildren<Button>().onClick.AddListener(() =>
        {
            Toggle();
        });

        
    }

    // Update is called once per frame
    void Update()
    {

    }
}
