/*
 * NPC shop panel. OpenShowAndSetup stores the NPC object, shows the panel, and calls Refresh.
 * Refresh fills the buy grid from the NPC's sale list and the sell grid from the player's
 * inventory, attaching TryBuyItem and TrySellItem as the cell callbacks. Both trades update money
 * and inventory on the client first and then send a message naming the NPC by its GameObject name.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.UI;

public class PanelMerchant : PanelBase
{
    public static PanelMerchant Main;
    public GameObject goItemsCellsContainerToBuy;
    public GameObject goItemsCellsContainerToSell;
    public GameObject goMoneyText;
    GameObject goTarget;
    int TOTAL_CELLS_PER_ROW = 7;

    /// <summary>
    /// base.Awake runs first, then the static Main is bound so other code can reach the shop.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
        //Bind the singleton var.
        Main = this;
    }

    // Start is called before the first frame update
    void Start()
    {  

    }

    // Update is called once per frame
    void Update()
    {

    }


    public void OpenShowAndSetup(GameObject goTargetNPC, List<GdbCharacterInventoryItem> itemsToBuy)
    {
        goTarget = goTargetNPC;
        Show();
        Refresh();
    }

    public void Refresh()
    {
        // This runs before the null checks: with no account, null + "" gives an empty string
        // rather than an exception.
        goMoneyText.GetComponent<TMPro.TextMeshProUGUI>().text = Engine.GetAccount()?.money + "";

        // Without an account, inventory, or target NPC, the grids are left as they were.
        if (Engine.GetAccount() == null || Engine.GetAccount().ItemsInventory == null || goTarget == null)
        {
            return;
        }
        //TO BUY
        List<GdbCharacterInventoryItem> itemsForSaleToPlayer = CommonSettings.GetNPCMerchantItemsForSale(GetCurrentNPCName());
        // The sale list is looked up by the NPC's character username, not its GameObject name.
        PanelInventory.FillUpGameObjectGridLayoutWithGdbCharacterInventoryItems(goItemsCellsContainerToBuy, itemsForSaleToPlayer, "BUY", TryBuyItem);

        //TO SELL 
        List<GdbCharacterInventoryItem> pInventory = Engine.GetAccount().ItemsInventory;
        PanelInventory.FillUpGameObjectGridLayoutWithGdbCharacterInventoryItems(goItemsCellsContainerToSell, pInventory, "SELL", TrySellItem);

    }


    public string GetCurrentNPCName()
    {
        return goTarget?.GetComponent<CharacterContainer>().GetUsername();
    }

    /// <summary>
    /// Component.name is the GameObject's name; this is the identifier sent to the server in trade
    /// messages.
    /// </summary>
    public string GetCurrentNPCTargetGameObjectName()
    {
        return goTarget?.GetComponent<CharacterContainer>()?.name;
    }

    public bool TryBuyItem(GameObject gameOBjectItem)
    {
        UIInventoryItem uiInventoryItem = gameOBjectItem.GetComponent<UIInventoryItem>();
        SkChestGain gain = uiInventoryItem.GetSkChestGain();
        try
        {

            // The price comes from the item type, the numeric item id parsed from Value, and the
            // "BUY" mode; only NoMoneyException is handled in this method.
            int price = CommonSettings.GetInventoryItemPrice(gain.Type, int.Parse(gain.Value), "BUY");
            // If this throws NoMoneyException, the inventory add, sound and server message below
            // are all skipped.
            Engine.GetAccount().RemoveMoneyFrontendOnly(price);
            Engine.GetAccount().AddInventoryResourceItemFrontendOnly(new SkChestGain[] { gain });
            AudioManager.Instance.PlaySfx(EnumSfx.SPEND_MONEY_COIN_BUY_STUFF);

            Engine.Main.SendClass(new CTSCommerce_BuyItemFromNPC()
            {
                npcName = GetCurrentNPCTargetGameObjectName(),
                gain = uiInventoryItem.GetSkChestGain()
            });
            GameAnalytics.Record("shop_buy", "item", gain.Value, "item_type", gain.Type, "price", price);
            GameAnalytics.RecordOnce("ga_once_first_purchase", "first_purchase", "item", gain.Value);
        }
        catch (NoMoneyException)
        {
            PanelAlert.Instance?.ShowWithMessage(Translate.Get("Not enough money!"));
            GameAnalytics.Record("shop_buy_fail", "reason", "no_money");
        }

        // The panel closes after every purchase attempt, whether it succeeded or not.
        Hide();
        return false;
    }

    public bool TrySellItem(GameObject gameObjectItem)
    {
        UIInventoryItem uiInventoryItem = gameObjectItem.GetComponent<UIInventoryItem>();
        SkChestGain gain = uiInventoryItem.GetSkChestGain();
        // Quantity is lowered on the gain object before the price lookup and the server message.
        gain.Quantity--;

        int price = CommonSettings.GetInventoryItemPrice(gain.Type, int.Parse(gain.Value), "SELL");
        Engine.GetAccount().AddMoneyFrontendOnly(price);
        AudioManager.Instance.PlaySfx(EnumSfx.WON_COIN);
        // Exactly one unit is removed, keyed by the parsed Value cast to EnumRessourcesSpriteId.
        Engine.GetAccount().RemoveInventoryItemFrontendOnly((EnumRessourcesSpriteId)int.Parse(gain.Value),1);


        Engine.Main.SendClass(new CTSCommerce_SellItemToNPC()
        {
            npcName = GetCurrentNPCTargetGameObjectName(),
            quantityToRemove = 1,
            gain = uiInventoryItem.GetSkChestGain()
        });

        GameAnalytics.Record("shop_sell", "item", gain.Value, "price", price);

        // Unlike buying, selling leaves the panel open, so several items can be sold in a row.
        return false;
    }
}
