using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class ButtonActionTechtron : MonoBehaviour
{
    public Text goTechtronText;
    public Text goShortcutText;

    public int TechtronRequired;
    public KeyCode keyboardShortcut;

    // Start is called before the first frame update
    void Start()
    {
        // Labels are set once at Start; later changes to these fields are not shown.
        goTechtronText.text = TechtronRequired + "";
        goShortcutText.text = keyboardShortcut + "";
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
