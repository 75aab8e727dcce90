/*
 * Alert panel built on PanelBase: Start registers it with CanvasInterface, sets translated
 * placeholder and button labels, and makes both buttons hide the panel.
 */
using UnityEngine;
using UnityEngine.UI;

public class PanelAlert : PanelBase
{
	public GameObject goButtonPrimary;
	public GameObject goButtonSecondary;
	public GameObject goAlertMessage;
	public static PanelAlert Instance;

	void Start()
	{
		// Instance is set in Start, not Awake, so it stays null until this Start has run.
		Instance = this;
		CanvasInterface.Instance.panelAlert = this;
		if (goAlertMessage)
		{
			goAlertMessage.GetComponent<Text>().text = Translate.Get("Lorem ipsum dolor sit amet, consectetur adipiscing elit, sed do eiusmod tempor incididunt ut labore et dolore magna aliqua.");
		}
		if (goButtonPrimary)
		{
			goButtonPrimary.GetComponentInChildren<Text>().text = Translate.Get("Ok");
			goButtonPrimary.GetComponent<Button>().onClick.AddListener(() =>
			{
				Hide();
			});
		}
		if (goButtonSecondary)
		{
			goButtonSecondary.GetComponentInChildren<Text>().text = Translate.Get("Close");
			goButtonSecondary.GetComponent<Button>().onClick.AddListener(() =>
			{
				Hide();
			});
		}
	}

	void Update()
	{
		
	}

	/// <summary>
	/// The message is shown as given, without Translate.Get, and then Show makes the panel visible.
	/// </summary>
	public void ShowWithMessage(string message)
	{
		if (goAlertMessage)
		{
			goAlertMessage.GetComponent<Text>().text = message;
		}
		Show();
	}

}
