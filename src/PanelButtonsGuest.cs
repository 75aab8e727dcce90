/*
 * Guest buttons panel, shown and registered with CanvasInterface at Start; Login toggles the login
 * panel and Register opens the website's /register page.
 */
using UnityEngine;
using UnityEngine.UI;

public class PanelButtonsGuest : PanelBase
{
	public GameObject goButtonLogin;
	public GameObject goButtonRegister;

	void Start()
	{
		CanvasInterface.Instance.panelButtonsGuest = this;
		Show();
		// An error while labelling the login button is swallowed, so the rest of Start still runs.
		try
		{
			goButtonLogin.GetComponentInChildren<Text>().text = Translate.Get("Login");
		}
		catch
		{
		}
		goButtonRegister.GetComponentInChildren<Text>().text = Translate.Get("Register");

		goButtonLogin.GetComponent<Button>().onClick.AddListener(() =>
		{
			Debug.Log("Test");
			CanvasInterface.Instance.panelLogin.Toggle();
			return;
		});

		goButtonRegister.GetComponentInChildren<Button>().onClick.AddListener(() =>
		{
			Application.OpenURL(CommonSettings.REAL_WEBSITE_BASE_URL + "/register");
		});
	}

	void Update()
	{

	}
}
