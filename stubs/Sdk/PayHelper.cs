// Stand-in for the pay SDK bridge (PayHelper). Nothing is paid: Buy answers unpaid, so the game's
// PurchaseSuccess is never called, and no earlier purchase is owned.
using UnityEngine;

public class PayHelper
{
    public static PayHelper Instance = new PayHelper();

    public void Buy(string sku)
    {
        Debug.Log("PayHelper.Buy(" + sku + "): unpaid");
    }

    public void StartOwnedPurchases()
    {
    }
}
