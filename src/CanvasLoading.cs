/*
 * Drives the loading screen: Awake registers the static Instance and fills the message and version
 * labels, while Show and Hide toggle the Canvas component rather than the GameObject.
 */
using UnityEngine;
using UnityEngine.UI;

public class CanvasLoading : MonoBehaviour
{
	public static CanvasLoading Instance;
	public GameObject goMessage;
	public GameObject goTextVersion;
	public GameObject goLoadingIcon;
	public GameObject goDesktopKeyboardSchema;

	void Awake()
	{
		Instance = this;
		goMessage.GetComponent<Text>().text = Translate.Get("Loading...");
		// The version gets four decimals, so a VERSION of 1.2 reads "v1.2000".
		goTextVersion.GetComponent<Text>().text = ("v" + CommonSettings.VERSION.ToString("0.0000"));
	}

	void Start()
	{
	}

	void Update()
	{
	}

	public void SetText(string str)
	{
		goMessage.GetComponent<Text>().text = Translate.Get(str);
	}

	public void Show(string str = "", bool isLogoHidden = false)
	{
		GetComponent<Canvas>().enabled = true;

		if (goLoadingIcon) {
			goLoadingIcon.SetActive(!isLogoHidden);
		}

		if (goDesktopKeyboardSchema) {
			goDesktopKeyboardSchema.SetActive(!isLogoHidden);
		}

		// An empty str keeps the current message; unlike SetText, other text is shown as given,
		// without Translate.Get.
		if (str != "") {
			goMessage.GetComponent<Text>().text = str;
		}
	}

	public void Hide()
	{
		GetComponent<Canvas>().enabled = false;
	}
}
