/*
 * Shows a grid of emoji buttons, one for each sprite in RessourcesManager.Main.spritesEmojis.
 * Clicking one sends the emoji's index and the player's name to the server. The panel is shown in
 * Awake, filled in Start and left out of panel analytics.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class PanelSmileys : PanelBase
{
    public GameObject goGridLayout;


    protected override void Awake()
    {
        base.Awake();

        Show();
    }

    protected override bool TrackPanelAnalytics => false;

    void Start()
    {
        Refresh();
    }

    void Update()
    {

    }

    public void Refresh()
    {
        if (goGridLayout)
        {
            // Clearing the grid first means calling Refresh again does not duplicate buttons.
            goGridLayout.DeleteAllChildren();
            for (int i = 0; i < RessourcesManager.Main.spritesEmojis.Count; i++)
            {
                var go = Instantiate(RessourcesManager.Main.UIButtonItemPanelSmileys);
                go.GetComponentInChildren<Image>().sprite = RessourcesManager.Main.spritesEmojis[i];
                // Each iteration needs its own copy, because otherwise the lambda would capture
                // the shared loop variable i and every button would send the final count.
                int smileyIndex = i;
                go.GetComponentInChildren<Button>().onClick.AddListener(() =>
                {
                    Engine.Main.SendClass(new CTSSendPlayerSmiley
                    {
                        From = Engine.GetAccount().playername,
                        IndexSmiley = smileyIndex
                    });
                });
                go.transform.SetParent(goGridLayout.transform);
                go.transform.localScale = new Vector3(1, 1, 1);
            }
        }
    }
}
