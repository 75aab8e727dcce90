/*
 * Profile panel for a chosen player. Start registers it with CanvasInterface and hides it.
 * ShowProfile stores the username, sets the label, shows the panel and calls Refresh. Refresh
 * rebuilds a grid with one button per chat command allowed for the current account's role. Each
 * button prefills the chat with that command's template for the stored username and then closes
 * the panel.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PanelProfilPlayerCharacter : PanelBase
{
    public GameObject goTextUsername;
    GameObject goButtonAddFriend;
    GameObject goButtonPrivateMessage;
    public GameObject goGridLayout;

    string Username;
    

    // Start is called before the first frame update
    void Start()
    {
        CanvasInterface.Instance.panelCharacterProfil = this;
        Hide();
    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// The friend and private-message buttons are labeled and given empty click handlers only when
    /// assigned.
    /// </summary>
    public void ShowProfile(string username)
    {
        //SHOW IT 
        Username = username;
        if (goTextUsername)
        {
            goTextUsername.GetComponentInChildren<Text>().text = Username;
        }

        if (goButtonAddFriend)
        {
            goButtonAddFriend.GetComponentInChildren<Text>().text = Translate.Get("Add as Friend");
            goButtonAddFriend.GetComponent<Button>().onClick.AddListener(() =>
            {

            });
        }

        if (goButtonPrivateMessage)
        {
            goButtonPrivateMessage.GetComponentInChildren<Text>().text = Translate.Get("Send Private Message");
            goButtonPrivateMessage.GetComponent<Button>().onClick.AddListener(() =>
            {

            });
        }



        Show();

        Refresh();
    }

    internal void Refresh()
    {

        if (goGridLayout)
        {

            // Clearing the grid first keeps repeated refreshes from stacking duplicate buttons.
            UtilsUnity.DeleteAllChildren(goGridLayout);

            // isMe is true when the profile shown belongs to the logged-in player, which changes
            // the command list returned below.
            bool isMe = Username == Engine.GetAccount().playername;

            Debug.Log("DebugStep5 ");
            Debug.Log(isMe);
            Debug.Log(Username);
            Debug.Log(Engine.GetAccount().playername);

            List<ChatCommandSettings> commands = ChatCommandSettings.GetCommandsListFor(Engine.GetAccount().role,true, isMe);

            for (int i = 0; i < commands.Count; i++)
            {
                ChatCommandSettings command = commands[i];
                GameObject goSelectionObject = GameObject.Instantiate(RessourcesManager.Main.UIButtonAdaptableSize);
                goSelectionObject.GetComponentInChildren<Text>().text = command.GetCommandBase();
                goSelectionObject.transform.SetParent(goGridLayout.transform);
                goSelectionObject.transform.localScale = new Vector3(1, 1, 1);
                if (goSelectionObject)
                {
                    // command is declared inside the loop body, so each button's lambda captures
                    // its own command, not the last one.
                    goSelectionObject.GetComponent<Button>().onClick.AddListener(() =>
                    {
                        // Username is read when the button is clicked, so it uses the profile
                        // currently shown.
                        CanvasInterface.Instance.PrepareTemplateMessageAndFocus(command.GetDefaultTemplateWithValues(Username));
                        Hide();
                    });
                }
            }
        }
    }
}
