/*
 * Quest list panel. Start sets Instance and hides the panel, so Instance is null until Start runs.
 * Refresh clears the grid and adds one UIItemPanelQuests entry for each new, available or pending
 * quest.
 */
using System.Collections.Generic;
using UnityEngine;

public class PanelQuests : PanelBase
{
    public static PanelQuests Instance;

    public GameObject goGridLayout;

    // Start is called before the first frame update
    void Start()
    {
        Instance = this;
        Hide();

    }

    // Update is called once per frame
    void Update()
    {
        
    }

    internal void Refresh()
    {
        if (goGridLayout)
        {

            // Removing old entries first means each refresh shows only the current list.
            UtilsUnity.DeleteAllChildren(goGridLayout);

            List<DataItemQuestsProgress> ListQuestsToDisplay = QuestsManager.GetOnlyNewAvailableOrPendingQuests();


            for (int i = 0; i < ListQuestsToDisplay.Count; i++)
            {
                GameObject goUIItemPanelQuests = GameObject.Instantiate(RessourcesManager.Main.UIItemPanelQuests);
                goUIItemPanelQuests.GetComponent<UIItemPanelQuests>().Setup(ListQuestsToDisplay[i]);
                goUIItemPanelQuests.transform.SetParent(goGridLayout.transform);
                // Setting the scale to one after reparenting keeps entries from inheriting a
                // different scale from the prefab instance.
                goUIItemPanelQuests.transform.localScale = new Vector3(1, 1, 1);
            }
        }
    }
}
