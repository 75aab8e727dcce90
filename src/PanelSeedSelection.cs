/*
 * Lets the player pick a seed from the inventory for a given plant. OpenForSelection rebuilds the
 * cell list each time it opens. Clicking a cell plants that inventory item into the plant object
 * passed in and hides the panel.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class PanelSeedSelection : PanelBase
{
    public static PanelSeedSelection Instance;
    public GameObject goItemsCellsContainer;
    public GameObject goHelpTextWhenNoSeeds;

    protected override void Awake()
    {
        Instance = this;
        base.Awake();
        Hide();
    }

    void Start()
    {
        Hide();
    }

    void Update()
    {

    }

    public void OpenForSelection(GameObject goPlayerPlant)
    {
        Show();

        // Delete items if present
        if (goItemsCellsContainer)
        {
            goItemsCellsContainer.DeleteAllChildren();
        }

        // Generate seeds list
        int[] seeds = CommonPlantsSeedsSettings.SeedsList.Select(v => (int)v).ToArray();
        // Get the online player seeds (only SEED type and resource seeds)
        List<GdbCharacterInventoryItem> availableSeeds = Engine.GetAccount().ItemsInventory
                .FindAll(item => item.type == "resource" && seeds.Contains(item.sprite_id));

        // With no seeds the help text is shown and no cells are created. The container was already
        // emptied above, so cells from an earlier opening do not remain.
        if (availableSeeds.Count == 0)
        {
            if (goHelpTextWhenNoSeeds) goHelpTextWhenNoSeeds.SetActive(true);
            return;
        }

        if (goHelpTextWhenNoSeeds) goHelpTextWhenNoSeeds.SetActive(false);

        foreach (var inventoryItem in availableSeeds)
        {
            GameObject goCell = Instantiate(RessourcesManager.Main.UIInventoryItem);
            goCell.transform.SetParent(goItemsCellsContainer.transform);
            goCell.transform.localScale = Vector3.one;
            goCell.GetComponent<UIInventoryItem>().Setup(inventoryItem.type, inventoryItem.quantity, inventoryItem.sprite_id, inventoryItem.metadata, true);

            // The foreach variable is scoped to each iteration, so each button plants its own
            // item.
            goCell.GetComponentInChildren<Button>().onClick.AddListener(() =>
            {

                // Add the seed to the plant
                goPlayerPlant.GetComponent<PlayerPlant>().PlantSeed(inventoryItem);

                // Hide panel
                Hide();
            });
        }
    }
}
