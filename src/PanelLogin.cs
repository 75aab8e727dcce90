/*
 * Runs the login form. Start registers the panel with CanvasInterface and translates the labels.
 * ClickLogin starts a coroutine that posts the typed credentials as JSON to the auth/login
 * endpoint and hands the reply to RequestAuthLoginCompleted. On success, the JWT is stored in
 * Engine.Main and PlayerPrefs and sent to the game server, and the panel hides once the account no
 * longer has the GUEST role. The login button is deactivated while a request is pending and
 * reactivated on failure, after five seconds, or when login completes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;
using RESTClient;
using UnityEngine;
using UnityEngine.EventSystems;

public class PanelLogin : PanelBase
{
    public GameObject goButtonLogin;
    public GameObject goButtonRegister;
    public GameObject goButtonGuest;
    public GameObject goButtonSite;

    public GameObject goInputUsername;
    public GameObject goInputPassword;

    public GameObject goTitle;

    // Start is called before the first frame update
    void Start()
    {
        // Registering here lets CanvasInterface reach this panel, but only after Start has run.
        CanvasInterface.Instance.panelLogin = this;

        goButtonLogin.GetComponentInChildren<UnityEngine.UI.Text>().text = Translate.Get("Login");
        goButtonLogin.GetComponentInChildren<UnityEngine.UI.Button>().onClick.AddListener(() =>
        {
            ClickLogin();
        });

        goButtonRegister.GetComponentInChildren<UnityEngine.UI.Text>().text = Translate.Get("Register");
        goButtonRegister.GetComponentInChildren<UnityEngine.UI.Button>().onClick.AddListener(() =>
        {
            Application.OpenURL(CommonSettings.REAL_WEBSITE_BASE_URL + "/register");
            GameAnalytics.Record("register_click");
        });

        if(goTitle)
        {
            goTitle.GetComponentInChildren<UnityEngine.UI.Text>().text = Translate.Get("Login");
        }

        // The guest button only closes the panel, so the player keeps whatever account state is
        // already in place, with no request sent.
        if (goButtonGuest)
        {
            goButtonGuest.GetComponentInChildren<UnityEngine.UI.Text>().text = Translate.Get("Guest");
            goButtonGuest.GetComponentInChildren<UnityEngine.UI.Button>().onClick.AddListener(() =>
            {
                Hide();
                GameAnalytics.Record("login_guest_click");
            });
        }

        if (goButtonSite)
        {
            goButtonSite.GetComponentInChildren<UnityEngine.UI.Button>().onClick.AddListener(() =>
            {
                Application.OpenURL(CommonSettings.REAL_WEBSITE_BASE_URL + "/");
                GameAnalytics.Record("open_website");
            } );
        }

        goInputUsername.GetComponentInChildren<UnityEngine.UI.InputField>().placeholder.GetComponent<UnityEngine.UI.Text>().text = Translate.Get("Playername or Email");
        goInputPassword.GetComponentInChildren<UnityEngine.UI.InputField>().placeholder.GetComponent<UnityEngine.UI.Text>().text = Translate.Get("Password");

    }

    // Update is called once per frame
    void Update()
    {
 
    }

    /// <summary>
    /// Puts keyboard focus on the username field so the player can type right away.
    /// </summary>
    internal void AutoFocus()
    {
        EventSystem.current.SetSelectedGameObject(goInputUsername, null);
    }

    internal void ClickLogin()
    {
        GameAnalytics.Record("login_attempt", "method", "manual_jwt");
        // RequestAuthLoginCompleted is the callback that receives the HTTP result once the
        // coroutine finishes.
        StartCoroutine(CallAuthLogin(RequestAuthLoginCompleted));
    }

    IEnumerator CallAuthLogin(Action<IRestResponse<string>> callback = null)
    {
        // Hiding the button during the request stops a second click from starting a parallel
        // login.
        goButtonLogin.SetActive(false);

        string uri = CommonSettings.API_WEBSITE_BASE_URL + "auth/login?from=game";

        RestRequest request = new RestRequest(uri, Method.POST);
        Debug.Log(uri);
        request.AddHeader("Content-Type", "application/json");
        request.AddHeader("Game-Client-Version", CommonSettings.VERSION + "");
        request.AddHeader("Game-Client-Language", Engine.Main.GetLanguageString());


        // The hwid is a random number from 1000 to 9999998 (Next excludes its upper bound)
        // followed by a fixed suffix, so it changes on every attempt.
        var body = new
        {
            username = goInputUsername.GetComponent<UnityEngine.UI.InputField>().text,
            password = goInputPassword.GetComponent<UnityEngine.UI.InputField>().text,
            hwid = new System.Random().Next(1000, 9999999).ToString()+"LOGINJWT"
        };

        request.AddBody(Newtonsoft.Json.JsonConvert.SerializeObject(body), "text/plain; charset=UTF-8");


        // Execution pauses here until the request has finished sending and a reply or error is
        // available.
        yield return request.Request.Send();

        request.GetText(callback);
    }


    void RequestAuthLoginCompleted(IRestResponse<string> response)
    {
    
        // On any HTTP error, the button comes back and the status code is logged and recorded as
        // the failure reason.
        if (response.IsError)
        {
            Debug.LogError("Request error: " + response.StatusCode);
            goButtonLogin.SetActive(true);
            GameAnalytics.Record("login_auth_fail", "reason", "http_" + response.StatusCode);
        }
        else
        {
    

            Debug.Log("Completed");

            var jsonResponse = JsonConvert.DeserializeObject<JsonResponse>(response.Content);

            // A successful HTTP reply can still carry status "NOK" for bad credentials; in that
            // case result is never read and the player can retry.
            if (jsonResponse.status == "NOK")
            {
                Debug.LogError("Wrong login information!");
                CanvasInterface.Instance.AddCanalMessage(Translate.Get("Error wrong login information! Try again!"), EnumCanalMessageType.ERROR);
                CanvasInterface.Instance.Alert(Translate.Get("Error wrong login information! Try again!"));
                GameAnalytics.Record("login_auth_fail", "reason", "wrong_credentials");
                goButtonLogin.SetActive(true);
                return;
            }


 
            string jwt = jsonResponse.result.jwt;

            Engine.Main.jwt = jwt;
            // This is the same key that the menu's logout button clears.
            PlayerPrefs.SetString(Account.PLAYERPREFS_TOKEN_KEY, jwt);
            CanvasInterface.Instance.AddCanalMessage(Translate.Get("Identifying..."), EnumCanalMessageType.SYSTEM);

            Engine.mustNotTryAutoLoginAnymore = true;

            Engine.Main.SendClass(new CTSLoginFromJWT()
            {
                Jwt = jwt
            });

            AnalyticsTracker.PendingLoginMethod = "manual_jwt";
            // Both coroutines run side by side: the button reappears after five seconds even if
            // the role check is still waiting.
            StartCoroutine(IEWaitingForLogin());
            StartCoroutine(AutoReactiveLoginButton());
        }
    }

    IEnumerator AutoReactiveLoginButton()
    {
        yield return new WaitForSeconds(5);
        goButtonLogin.SetActive(true);
    }

    IEnumerator IEWaitingForLogin()
    {

        // Polls once per fixed update with no time limit, so the panel stays open until the server
        // changes the account's role away from GUEST.
        while(Engine.GetAccount().hasRole(EnumUserRole.GUEST))
        {
            yield return new WaitForFixedUpdate();
        }

        goButtonLogin.SetActive(true);
        Hide();
    }
}

/// <summary>
/// Matches a reply shaped as {"status": ..., "result": {"jwt": ...}}, read with Newtonsoft.Json.
/// </summary>
internal class JsonResponse
{
    public JsonResponseResultAuthLogin result;
    public string status;
}

internal class JsonResponseResultAuthLogin
{
    public string jwt;
}
