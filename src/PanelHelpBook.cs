using TMPro;
using UnityEngine;

/// <summary>
/// The help book: the commands the player's role can type in the chat.
/// </summary>
public class PanelHelpBook : PanelBase
{
    public static PanelHelpBook Instance;
    public TextMeshProUGUI textHelp;

    protected override void Awake()
    {
        Instance = this;
        base.Awake();
    }

    public void Refresh()
    {
        Account account = Engine.GetAccount();
        string text = Translate.Get("Commands you can type in the chat:");
        foreach (ChatCommandSettings command in ChatCommandSettings.GetCommandsListFor(account.role, false, true))
        {
            text += "\n" + command.GetDefaultTemplateWithValues(account.playername);
        }
        textHelp.text = text;
    }
}
