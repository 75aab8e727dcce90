/*
 * Logs in as "player", whose account starts with 250 money, four Heal Potions and ten Wood among
 * its items. It works those items through the inventory, the item preview, the quantity panel, the
 * crafting table, the merchant and the exchange panel by clicking named objects. Checks read the
 * account's inventory and money, the TextMeshPro labels, and the messages the client sent. The
 * crafting table is reached by walking to x = 1.5 and the merchant by walking to x = -1.5, then
 * clicking their action buttons.
 */
using System.Linq;
using Newtonsoft.Json.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The inventory, its preview, use and discard; the crafting table; the merchant; the exchange between players;
// the shortcut keys and the tooltip.
public class InventoryTests
{
    /// <summary>
    /// The account's quantity of one resource sprite id, as CommonUtilityInventory totals it.
    /// Sprite 24 is the stack that drops from 4 to 3 when a Heal Potion is used or sold.
    /// </summary>
    private static int Quantity(int spriteId) => CommonUtilityInventory.GetTotalItemQuantity(Engine.GetAccount().ItemsInventory, "resource", spriteId);

    /// <summary>
    /// Reads a TextMeshProUGUI label, so it fails on objects that carry only a legacy Text.
    /// </summary>
    private static string Text(GameObject go) => go.GetComponent<TextMeshProUGUI>().text;

    [Fact]
    public void J47_TheInventoryShowsTheAccountsItemsAndMoney()
    {
        using Play play = new Play("player");
        // The grid has one cell per inventory entry, the money label reads 250, and the Heal
        // Potion cell shows 4.
        play.Do("click goButtonOpenInventory", "show panelInventory");
        Assert.False(PanelInventory.Instance.IsHidden());
        Assert.Equal(Engine.GetAccount().ItemsInventory.Count, PanelInventory.Instance.goGridLayout.transform.childCount);
        Assert.Contains("goMoneyText: 250", play.Seen);
        Assert.Equal("4", Text(Host.Find("panelInventory/Heal Potion").GetComponent<UIInventoryItem>().goTextQuantity));
    }

    [Fact]
    public void J47_AWonItemJoinsTheInventory()
    {
        using Play play = new Play("player");
        // The server command delivers STCCharacterWonItem for "player" with two of sprite 3. A
        // "Stone" cell must appear and the count must reach 2.
        play.Do("click goButtonOpenInventory", "server @player STCCharacterWonItem {\"playername\":\"player\",\"inventoryItemWon\":{\"type\":\"resource\",\"sprite_id\":3,\"quantity\":2}}");
        Assert.True(play.Until(() => Host.Find("panelInventory/Stone")));
        Assert.Equal(2, Quantity(3));
    }

    [Fact]
    public void J48_ACellOpensItsItemsPreview()
    {
        using Play play = new Play("player");
        // The Heal Potion preview reads "4x 12" and has a Use button. Selecting Wood hides that
        // button.
        play.Do("click goButtonOpenInventory", "click panelInventory/Heal Potion");
        InventoryItemPreviewPanel preview = InventoryItemPreviewPanel.Instance;
        Assert.True(preview.IsVisible());
        Assert.Equal("Heal Potion", Text(preview.goItemName));
        Assert.Equal("4x 12", Text(preview.goItemValuePerUnitText));
        Assert.True(preview.goUseButton.activeSelf);
        play.Do("click panelInventory/Wood");
        Assert.False(preview.goUseButton.activeSelf);
    }

    [Fact]
    public void J49_UsingAHealPotionHealsAndSpendsOne()
    {
        using Play play = new Play("player");
        // HP is lowered to 20 so the heal can be seen. One potion brings HP to the maximum, drops
        // the stack from 4 to 3 in the account and in the cell label, closes the preview and sends
        // CTSManualUseInventoryItem.
        Engine.GetAccount().HP = 20;
        play.Do("click goButtonOpenInventory", "click panelInventory/Heal Potion", "click InventoryItemPreviewPanel/goUseButton");
        Assert.Equal(CommonSettings.MAX_PLAYER_HP, Engine.GetAccount().HP);
        Assert.Equal(3, Quantity(24));
        Assert.False(InventoryItemPreviewPanel.Instance.IsVisible());
        Assert.True(play.Sent("CTSManualUseInventoryItem"));
        Assert.Equal("3", Text(Host.Find("panelInventory/Heal Potion").GetComponent<UIInventoryItem>().goTextQuantity));
    }

    [Fact]
    public void J50_DiscardingTakesTheTypedQuantityCappedAtTheStackAndRefusesZero()
    {
        using Play play = new Play("player");
        play.Do("click goButtonOpenInventory", "click panelInventory/Wood", "click InventoryItemPreviewPanel/goDeleteButton");
        GameObject confirm = QuantityItemSelectionPanel.Instance.goConfirmButton;
        // Typing 0 hides the confirm button. Typing 30 is capped to the 10 Wood in the stack.
        // Typing 2 shows confirm again, and confirming leaves 10 - 2 = 8 in the account and in the
        // preview's cell.
        play.Do("type QuantityItemSelectionPanel/goQuantityInputField 0");
        Assert.False(confirm.activeSelf);
        play.Do("type QuantityItemSelectionPanel/goQuantityInputField 30");
        Assert.Equal("10", QuantityItemSelectionPanel.Instance.goQuantityInputField.GetComponent<InputField>().text);
        play.Do("type QuantityItemSelectionPanel/goQuantityInputField 2");
        Assert.True(confirm.activeSelf);
        play.Do("click QuantityItemSelectionPanel/goConfirmButton");
        Assert.Equal(8, Quantity(15));
        Assert.True(play.Sent("CTSManualRemoveInventoryItem"));
        Assert.Equal("8", Text(InventoryItemPreviewPanel.Instance.goMainContainer.GetComponentInChildren<UIInventoryItem>().goTextQuantity));
    }

    [Fact]
    public void J51_TheCraftingTableOpensFromItsActionButtonWithItsRecipes()
    {
        using Play play = new Play("player");
        play.WalkTo(1.5f);
        play.Do("click CraftTableAction");
        Assert.False(PanelCraftingTable.Instance.IsHidden());
        // The table lists its recipes in this order.
        Assert.Equal(new[] { "Transparency Potion", "Size Up Potion", "Size down Potion" },
            PanelCraftingTable.Instance.goRecipesContainer.GetComponentsInChildren<UICraftingRecipeItem>().Select(row => row.GetRecipe().recipeName));
    }

    [Fact]
    public void J52_ThreeHitsInTheGreenCraftTheRecipe_WithoutIngredientsItIsRefused()
    {
        using Play play = new Play("player");
        PanelCraftingTable table = PanelCraftingTable.Instance;
        play.WalkTo(1.5f);
        play.Do("click CraftTableAction", "click UICraftingRecipeItem(Clone)");
        RectTransform cursor = table.goMiniGameCursor.GetComponent<RectTransform>();
        RectTransform green = table.goMiniGameGreenZone.GetComponent<RectTransform>();
        // Each round waits until the cursor's x lies within the green zone, from its x to x plus
        // its width, then presses craft. Three hits in a row make a success.
        for (int hit = 0; hit < 3; hit++)
        {
            Assert.True(play.Until(() => cursor.anchoredPosition.x >= green.anchoredPosition.x && cursor.anchoredPosition.x <= green.anchoredPosition.x + green.sizeDelta.x));
            play.Do("click PanelCraftingTable/goButtonCraft");
        }
        // Success gives one item of sprite 29 and uses two Heal Potions (4 to 2), while money
        // stays at 250 because the mini-game is not paid.
        Assert.Equal("Success", Text(table.goMiniGameResultText));
        Assert.True(play.Until(() => Quantity(29) == 1));
        Assert.Equal(2, Quantity(24));
        Assert.Equal(250, Engine.GetAccount().money);

        // The second recipe's own craft button is refused, because its ingredients are missing.
        table.goRecipesContainer.transform.GetChild(1).GetComponent<UICraftingRecipeItem>().goButtonCraft.GetComponent<Button>().onClick.Invoke();
        Assert.Equal("Missing required ingredients!", Text(table.goMiniGameResultText));
    }

    [Fact]
    public void J53_PayingCraftsAtOnceForTheRecipesPrice()
    {
        using Play play = new Play("player");
        play.WalkTo(1.5f);
        // Paying skips the mini-game and reports success straight away.
        play.Do("click CraftTableAction", "click UICraftingRecipeItem(Clone)", "click PanelCraftingTable/goButtonPayForCraft");
        Assert.Equal("Success", Text(PanelCraftingTable.Instance.goMiniGameResultText));
        Assert.True(play.Until(() => Quantity(29) == 1));
        play.Do("click PanelCraftingTable/goButtonPayForCraft", "wait 0.5"); // again before the table resets: the craft is done
        Assert.Equal(1, Quantity(29));
        // Money goes from 250 to 249 for the single paid craft, and sprite 33 ends at 2.
        Assert.Equal(249, Engine.GetAccount().money);
        Assert.Equal(2, Quantity(33));
    }

    [Fact]
    public void J53_WithoutMoneyThePaidCraftIsRefused()
    {
        using Play play = new Play();
        // Money is zeroed on the server's account before logging in through the panel, so the
        // client loads 0.
        play.Host.Servers.Accounts.All.First(account => account.username == "player").money = 0;
        play.Do("type panelLogin/goInputUsername player", "type panelLogin/goInputPassword player", "click panelLogin/goButtonLogin");
        Assert.True(play.Until(() => Engine.GetAccount().playername == "player"));
        play.WalkTo(1.5f);
        play.Do("click CraftTableAction", "click UICraftingRecipeItem(Clone)", "click PanelCraftingTable/goButtonPayForCraft", "wait 0.5");
        // No STCCrafting_SuccessfullyCraftedItem message appears in the log, and no item of sprite
        // 29 is made.
        Assert.DoesNotContain(play.Log, line => line.StartsWith("Received {\"type\":\"STCCrafting_SuccessfullyCraftedItem\""));
        Assert.Equal(0, Quantity(29));
    }

    [Fact]
    public void J60_TheMerchantOpensFromItsActionButtonWithItsStockAndTheInventory()
    {
        using Play play = new Play("player");
        play.WalkTo(-1.5f);
        play.Do("click KiroAction");
        PanelMerchant merchant = PanelMerchant.Main;
        Assert.False(merchant.IsHidden());
        Assert.Equal("250", Text(merchant.goMoneyText));
        // The merchant's stock is only Stone. The sell side has one cell per inventory entry.
        Assert.Equal(new[] { "Stone" }, merchant.goItemsCellsContainerToBuy.GetComponentsInChildren<UIInventoryItem>().Select(cell => cell.name));
        Assert.Equal(Engine.GetAccount().ItemsInventory.Count, merchant.goItemsCellsContainerToSell.transform.childCount);
    }

    [Fact]
    public void J61_BuyingTakesThePrice_WithoutEnoughMoneyItAlerts()
    {
        using Play play = new Play("player");
        play.WalkTo(-1.5f);
        play.Do("click KiroAction", "click goItemsCellsContainerToBuy/Stone");
        // Stone costs 3: money goes from 250 to 247, one Stone is added, the panel closes and the
        // purchase is sent.
        Assert.Equal(247, Engine.GetAccount().money);
        Assert.Equal(1, Quantity(3));
        Assert.True(PanelMerchant.Main.IsHidden());
        Assert.True(play.Sent("CTSCommerce_BuyItemFromNPC"));

        // With 2 money, which is below the price of 3, the purchase raises an alert and changes
        // neither money nor Stone.
        Engine.GetAccount().money = 2;
        play.Do("click KiroAction", "click goItemsCellsContainerToBuy/Stone");
        Assert.Contains("[alert] Not enough money!", play.Seen);
        Assert.Equal(2, Engine.GetAccount().money);
        Assert.Equal(1, Quantity(3));
    }

    [Fact]
    public void J62_SellingGivesATenthOfTheValueAndTheMerchantShowsIt()
    {
        using Play play = new Play("player");
        play.WalkTo(-1.5f);
        play.Do("click KiroAction", "click goItemsCellsContainerToSell/Heal Potion");
        // Selling one Heal Potion raises money from 250 to 251 and lowers the stack from 4 to 3.
        // Both the merchant's money label and the sell cell show the new values.
        Assert.Equal(251, Engine.GetAccount().money);
        Assert.Equal(3, Quantity(24));
        Assert.True(play.Until(() => Text(PanelMerchant.Main.goMoneyText) == "251"));
        Assert.Equal("3", Text(Host.Find("goItemsCellsContainerToSell/Heal Potion").GetComponent<UIInventoryItem>().goTextQuantity));
    }

    [Fact]
    public void J83_AnExchangeOfferReachesTheOtherPlayer()
    {
        using Play play = new Play("player");
        using Other other = play.Join("player2");
        play.Do("say /exchange player2");
        // "/exchange player2" opens the exchange and inventory panels and fills the inventory grid
        // even though it was never opened. The offer reaches player2 with "player" as the sender.
        Assert.False(PanelExchangePlayers.Instance.IsHidden());
        Assert.False(PanelInventory.Instance.IsHidden());
        Assert.Equal(Engine.GetAccount().ItemsInventory.Count, PanelInventory.Instance.goGridLayout.transform.childCount); // filled, not opened before
        Assert.Equal("250", Text(PanelInventory.Instance.goMoneyText));
        Assert.Equal("player", (string)other.Wait("STCCommerce_SendExchangeOfferToPlayer")["data"]["playerNameSenderOffer"]);
    }

    [Fact]
    public void J84_AnOfferFromAnotherPlayerIsShownAndItsAcceptanceToBoth()
    {
        using Play play = new Play("player");
        using Other other = play.Join("player2");
        // player2's offer shows both names with 0 money. Accepting hides the panel, logs the
        // acceptance and sends isOfferAccepted true back to player2.
        other.Send(new CTSCommerce_SendExchangeOfferToPlayer { playerNameDestOffer = "player" });
        PanelExchangePlayers panel = PanelExchangePlayers.Instance;
        Assert.True(play.Until(() => !panel.IsHidden()));
        Assert.Contains("Exchange between player2 (0 money) and player (0 money)", Text(panel.goTextOffer));
        play.Do("click PanelExchangePlayers/goButtonAccept");
        Assert.True(play.Until(() => play.Seen.Contains("The exchange between player2 and player is accepted!")));
        Assert.True(panel.IsHidden());
        Assert.True((bool)other.Wait("STCCommerce_SendExchangeOfferDecision")["data"]["isOfferAccepted"]);
    }

    [Fact]
    public void J99_KeyRClicksTheRechargeButtonOnceItShows()
    {
        using Play play = new Play("player");
        int clicks = 0;
        CanvasInterface.Instance.goButtonRechargeEnergyTechtron.GetComponentInChildren<Button>().onClick.AddListener(() => clicks++);
        // R does nothing while the recharge button is hidden. Giving 10 techtron and spending 70
        // energy makes the button show, and R then clicks it once.
        play.Do("key R");
        Assert.Equal(0, clicks);
        Engine.GetAccount().techtron = 10;
        Engine.Main.RemoveMyEnergyFullFlow(70);
        play.Do("key R");
        Assert.Equal(1, clicks);
    }

    [Fact]
    public void J100_J101_AShortcutKeyClicksItsButtonUnlessAFieldIsBeingTyped()
    {
        using Play play = new Play("player");
        play.Do("type Canvas/goInputMessage hello", "key I");
        Assert.True(PanelInventory.Instance.IsHidden());
        Engine.Main.FocusGameView();
        play.Do("key I");
        Assert.False(PanelInventory.Instance.IsHidden());
    }

    [Fact]
    public void J102_HoveringShowsTheTooltipAndLeavingHidesIt()
    {
        using Play play = new Play("player");
        // Hovering the quests button shows "Quests". Hovering the NPC Nova, which has no tooltip,
        // hides the tooltip.
        play.Do("hover goButtonOpenQuests");
        Assert.False(PanelTooltip.Instance.IsHidden());
        Assert.Equal("Quests", Text(PanelTooltip.Instance.goText));
        play.Do("hover Nova");
        Assert.True(PanelTooltip.Instance.IsHidden());
    }

    [Fact]
    public void J102_AnOpenInventorysSlotShowsItsTooltip()
    {
        using Play play = new Play("player");
        // The 0.2 s wait lets the grid fill. The slot's tooltip puts the name and the quantity in
        // bold.
        play.Do("click goButtonOpenInventory", "wait 0.2", "hover panelInventory/Heal Potion");
        Assert.Equal("<b>Heal Potion</b>\nQuantity: <b>4</b>", Text(PanelTooltip.Instance.goText));
    }
}
