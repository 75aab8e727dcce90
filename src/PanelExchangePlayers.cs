/*
 * Shows a trade offer that the server sends between two players: one line with both names and
 * their money, then a grid of items for each side, then the panel opens. Accept and Decline each
 * send the player's decision to the server, but the panel stays open. It closes only when the
 * server's decision message reaches ShowDecision, which also posts the outcome to the chat as a
 * game info message.
 */
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The exchange of items and money between two players: the offer as it stands, accepted or declined by either
/// side; the decision closes it.
/// </summary>
public class PanelExchangePlayers : PanelBase
{
    public static PanelExchangePlayers Instance;
    public GameObject goTextOffer;
    public GameObject goGridItemsSenderOffer;
    public GameObject goGridItemsDestOffer;
    public GameObject goButtonAccept;
    public GameObject goButtonDecline;

    protected override void Awake()
    {
        Instance = this;
        base.Awake();
        // The listeners are added once, in Awake. Each click sends one decision message and leaves
        // the panel open, waiting for ShowDecision.
        goButtonAccept.GetComponent<Button>().onClick.AddListener(() => SendDecision(true));
        goButtonDecline.GetComponent<Button>().onClick.AddListener(() => SendDecision(false));
    }

    public void ShowWithReceiveExchangeOffer(STCCommerce_SendExchangeOfferToPlayer offer)
    {
        goTextOffer.GetComponent<TextMeshProUGUI>().text = string.Format(Translate.Get("Exchange between {0} ({1} money) and {2} ({3} money)"),
            offer.playerNameSenderOffer, offer.moneySenderOffer, offer.playerNameDestOffer, offer.moneyDestOffer);
        FillUpOffer(goGridItemsSenderOffer, offer.itemsSenderOffer);
        FillUpOffer(goGridItemsDestOffer, offer.itemsDestOffer);
        Show();
    }

    public void ShowDecision(STCCommerce_SendExchangeOfferDecision decision)
    {
        string text = decision.isOfferAccepted ? "The exchange between {0} and {1} is accepted!" : "The exchange between {0} and {1} is declined!";
        CanvasInterface.Instance.AddCanalMessage(string.Format(Translate.Get(text), decision.playerNameSenderOffer, decision.playerNameDestOffer), EnumCanalMessageType.INFO_GAME);
        Hide();
    }

    private static void FillUpOffer(GameObject goGridLayout, GdbCharacterInventoryItem[] items)
    {
        // A null item array becomes an empty list, so that side's grid is simply cleared. Mode
        // "NONE" gives the cells the bag sprite, and the callback only returns false, so a click
        // on a cell does nothing.
        PanelInventory.FillUpGameObjectGridLayoutWithGdbCharacterInventoryItems(goGridLayout, (items ?? new GdbCharacterInventoryItem[0]).ToList(), "NONE", goCell => false);
    }

    private void SendDecision(bool isAccepted)
    {
        // The two flags are always set as opposites of each other.
        Engine.Main.SendClass(new CTSCommerce_SendExchangeOfferDecision { isOfferAccepted = isAccepted, isOfferDeclined = !isAccepted });
    }
}
