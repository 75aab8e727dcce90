using UnityEngine;

/// <summary>
/// The exchange of items and money between two players.
/// </summary>
public class PanelExchangePlayers : PanelBase
{
    public static PanelExchangePlayers Instance;

    protected override void Awake()
    {
        Instance = this;
        base.Awake();
    }

    public void ShowWithReceiveExchangeOffer(STCCommerce_SendExchangeOfferToPlayer offer)
    {
        Show();
    }
}
