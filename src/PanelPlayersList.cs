/*
 * Lists the player names in the scene. Awake publishes Instance, and Refresh rebuilds the text
 * from every CharacterContainer it finds.
 */
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;

public class PanelPlayersList : MonoBehaviour
{
    public static PanelPlayersList Instance;

    public GameObject goPlayersListContainer;
    public GameObject goPlayersListText;

    private void Awake()
    {
        Instance = this;
    }

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    internal void Refresh()
    {
        if (goPlayersListText != null)
        {
            string playersText = "";
            // The search runs on every Refresh call, so the list reflects the characters present
            // at that moment.
            CharacterContainer[] allCharacters = GameObject.FindObjectsByType<CharacterContainer>();
            foreach (var player in allCharacters)
            {
                // Each name is followed by a newline; for example, characters "A" and "B" give
                // "A\nB\n".
                playersText += player.GetUsername()+"\n";
            }
            goPlayersListText.GetComponent<Text>().text = playersText;
        }

    }
}
