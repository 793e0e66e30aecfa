// Stand-in for the in-app billing plugin: there is no store, so every purchase answers unpaid unless a test says otherwise.
using System;
using System.Collections.Generic;
using System.Linq;

public static class IAP
{
    // Set only by a test's own call: purchases and consumes then succeed.
    public static bool PurchasesSucceed;

    // Purchases the store still holds unconsumed; empty unless a test adds some.
    public static List<GooglePurchase> androidPurchasedItems = new List<GooglePurchase>();

    public static void init(string androidPublicKey)
    {
    }

    // This stand-in plays the Google store, so the Android ids are the ones returned.
    public static void requestProductData(string[] iosProductIdentifiers, string[] androidSkus, Action<List<IAPProduct>> completionHandler)
    {
        completionHandler(androidSkus.Select(sku => new IAPProduct { productId = sku }).ToList());
    }

    public static void purchaseConsumableProduct(string productId, Action<bool, IAPTransaction, string> completionHandler)
    {
        if (!PurchasesSucceed)
        {
            completionHandler(false, null, "Purchase of " + productId + " was not paid");
            return;
        }

        GoogleIABManager.RaisePurchaseCompleteAwaitingVerification("{\"productId\":\"" + productId + "\"}", string.Empty);
        completionHandler(true, new IAPTransaction { ProductId = productId }, null);
    }

    public static void consumeProduct(string productId, Action<bool, IAPTransaction, string> completionHandler)
    {
        if (!PurchasesSucceed)
        {
            completionHandler(false, null, "Consume of " + productId + " failed");
            return;
        }

        // A new list, since the game may be iterating the old one.
        androidPurchasedItems = androidPurchasedItems.Where(purchase => purchase.productId != productId).ToList();
        completionHandler(true, new IAPTransaction { ProductId = productId }, null);
    }
}
