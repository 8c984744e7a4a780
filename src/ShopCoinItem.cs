using UnityEngine;

/// <summary>
/// One coin pack row: its coins and its store price tier (0..7, as PurchaseInappHandler.Purchase
/// maps them to skus).
/// </summary>
public class ShopCoinItem : MonoBehaviour {
    public UILabel lbCoin;
    public UILabel lbPrice;
    public int coin;
    public int cost;

    public void SetItem(int coin, int cost)
    {
        this.coin = coin;
        this.cost = cost;
        lbCoin.text = coin + "";
        lbPrice.text = PriceText(cost) + "$";
        transform.localScale = Vector3.one;
    }

    // The dollar price of each tier, the same as the sku Purchase picks for it.
    private static string PriceText(int cost)
    {
        switch (cost)
        {
            case 1: return "2.99";
            case 2: return "5.99";
            case 3: return "9.99";
            case 4: return "29.99";
            case 5: return "49.99";
            case 6: return "99.99";
            case 7: return "199.99";
            default: return "0.99";
        }
    }

    /// <summary>
    /// The row's buy button. The coins are added once the store reports the purchase.
    /// </summary>
    public void Buy()
    {
        PurchaseInappHandler.IntEvent bought = new PurchaseInappHandler.IntEvent();
        bought.AddListener(AddCoin);
        PurchaseInappHandler.instance.Purchase(bought, this, cost, coin);
    }

    private void AddCoin(ShopCoinItem item, int packCost, int packCoin)
    {
        GameData.instance.coin += packCoin;
    }
}
