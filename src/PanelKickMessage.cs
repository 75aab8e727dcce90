/*
 * Shows the message a player sees after being disconnected. Start fills the text from
 * Engine.kickMessage, labels and wires the optional reload button, and only then publishes itself
 * as Instance, so Instance stays null until Start has run.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class PanelKickMessage : MonoBehaviour
{
    public static PanelKickMessage Instance;
    public GameObject goKickMessage;
    public GameObject goReloadGameButton;

    // Start is called before the first frame update
    void Start()
    {
        
        SetMessage(Engine.kickMessage);

        // The reload button is optional, and when it is assigned, clicking it loads the "#Reload"
        // scene.
        if(goReloadGameButton)
        {
            goReloadGameButton.GetComponentInChildren<Text>().text = Translate.Get("Reload");
            goReloadGameButton.GetComponent<Button>().onClick.AddListener(() =>
            {
                SceneManager.LoadScene("#Reload");
            });
        }

        Instance = this;
    }

    // Update is called once per frame
    void Update()
    {

    }


    /// <summary>
    /// Translates the given text when it is non-empty; for null or "" it shows the translated
    /// default disconnect message instead.
    /// </summary>
    public void SetMessage(string text = null)
    {
        if(text != null && text != "")
        {
            goKickMessage.GetComponentInChildren<Text>().text = Translate.Get(text);
            return;
        }
        goKickMessage.GetComponentInChildren<Text>().text = Translate.Get("Server disconnected you!");
    }
    
}
