using TMPro;
using UnityEngine;

/// <summary>
/// A one-line alert across the screen (a game event starts or ends).
/// </summary>
public class PanelGameSentenceAlert : PanelBase
{
    public static PanelGameSentenceAlert Instance;
    public TextMeshProUGUI textSentence;

    protected override void Awake()
    {
        Instance = this;
        base.Awake();
    }

    public void DisplayText(string text)
    {
        textSentence.text = text;
        Show();
    }
}
