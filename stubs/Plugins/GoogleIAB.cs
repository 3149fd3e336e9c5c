// Stand-in for the Prime31 Google IAB (Android billing) plugin: offline, logs what it is asked and answers unpaid.
// init -> billingSupportedEvent; queryInventory -> queryInventorySucceededEvent with no purchase and the asked skus
// as products; purchaseProduct -> purchaseFailedEvent; consumeProduct -> consumePurchaseFailedEvent. Only a test's
// own call to GoogleIAB.CompletePurchaseForTest makes a purchase succeed. Every answer comes on a later frame.
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// A purchase as the billing service reports it. Only the product id is read by the game.
/// </summary>
public class GooglePurchase
{
    public string productId { get; private set; }

    internal GooglePurchase(string productId)
    {
        this.productId = productId;
    }
}

/// <summary>
/// A product as the billing service lists it. The price is a plain number string: StoreManagerAndroid parses it
/// with float.Parse after a purchase (StoreManagerAndroid.cs:256), and StoreProduct cuts its last character.
/// </summary>
public class GoogleSkuInfo
{
    public string productId { get; private set; }
    public string title { get; private set; }
    public string description { get; private set; }
    public string price { get; private set; }

    internal GoogleSkuInfo(string productId, string title, string description, string price)
    {
        this.productId = productId;
        this.title = title;
        this.description = description;
        this.price = price;
    }
}

public static class GoogleIAB
{
    // The price every stand-in product has.
    private const string PRICE = "0.99";

    // Purchases asked for whose answer has not been given yet.
    private static readonly List<string> m_pendingPurchases = new List<string>();

    // Products whose purchase a test completed and that are not consumed yet.
    private static readonly List<string> m_ownedProducts = new List<string>();

    public static void init(string publicKey)
    {
        Log("init " + publicKey);
        UnityEngine.Engine.Post(GoogleIABManager.RaiseBillingSupported);
    }

    public static void setAutoVerifySignatures(bool shouldVerify)
    {
        Log("setAutoVerifySignatures " + shouldVerify);
    }

    public static void queryInventory(string[] skus)
    {
        Log("queryInventory " + (skus == null ? "" : string.Join(",", skus)));

        List<GoogleSkuInfo> products = new List<GoogleSkuInfo>();
        if (skus != null)
        {
            foreach (string sku in skus)
            {
                products.Add(new GoogleSkuInfo(sku, sku, sku, PRICE));
            }
        }

        // Nothing was ever paid, so the inventory holds no purchase.
        UnityEngine.Engine.Post(() => GoogleIABManager.RaiseQueryInventorySucceeded(new List<GooglePurchase>(), products));
    }

    public static void purchaseProduct(string sku)
    {
        Log("purchaseProduct " + sku);
        m_pendingPurchases.Add(sku);

        UnityEngine.Engine.Post(() =>
        {
            // A test may have completed this purchase in the meantime; then it is not answered as failed.
            if (m_pendingPurchases.Remove(sku))
                GoogleIABManager.RaisePurchaseFailed("Purchase of " + sku + " not paid (offline billing stand-in)");
        });
    }

    public static void consumeProduct(string sku)
    {
        Log("consumeProduct " + sku);

        UnityEngine.Engine.Post(() =>
        {
            if (m_ownedProducts.Remove(sku))
                GoogleIABManager.RaiseConsumePurchaseSucceeded(new GooglePurchase(sku));
            else
                GoogleIABManager.RaiseConsumePurchaseFailed("Product " + sku + " is not owned (offline billing stand-in)");
        });
    }

    /// <summary>
    /// TEST HOOK: completes a purchase of sku as if it had been paid. If the game's purchase of sku is still waiting
    /// for its answer, it gets this success instead of the failure. purchaseSucceededEvent comes on the next frame,
    /// and the product is owned until consumed. Nothing in the game or the host calls this.
    /// </summary>
    public static void CompletePurchaseForTest(string sku)
    {
        Log("CompletePurchaseForTest " + sku);
        m_pendingPurchases.Remove(sku);
        m_ownedProducts.Add(sku);

        UnityEngine.Engine.Post(() => GoogleIABManager.RaisePurchaseSucceeded(new GooglePurchase(sku)));
    }

    internal static void Log(string message)
    {
        UnityEngine.Debug.Log("[GoogleIAB] " + message);
    }
}

public static class GoogleIABManager
{
    public static event Action billingSupportedEvent;
#pragma warning disable 0067 // the offline stand-in never raises these, but the game subscribes to them
    public static event Action<string> billingNotSupportedEvent;
    public static event Action<string> queryInventoryFailedEvent;
#pragma warning restore 0067
    public static event Action<List<GooglePurchase>, List<GoogleSkuInfo>> queryInventorySucceededEvent;
    public static event Action<GooglePurchase> purchaseSucceededEvent;
    public static event Action<string> purchaseFailedEvent;
    public static event Action<GooglePurchase> consumePurchaseSucceededEvent;
    public static event Action<string> consumePurchaseFailedEvent;

    internal static void RaiseBillingSupported()
    {
        GoogleIAB.Log("-> billingSupportedEvent");
        if (billingSupportedEvent != null)
            billingSupportedEvent();
    }

    internal static void RaiseQueryInventorySucceeded(List<GooglePurchase> purchases, List<GoogleSkuInfo> products)
    {
        GoogleIAB.Log("-> queryInventorySucceededEvent " + purchases.Count + " purchases, " + products.Count + " products");
        if (queryInventorySucceededEvent != null)
            queryInventorySucceededEvent(purchases, products);
    }

    internal static void RaisePurchaseSucceeded(GooglePurchase purchase)
    {
        GoogleIAB.Log("-> purchaseSucceededEvent " + purchase.productId);
        if (purchaseSucceededEvent != null)
            purchaseSucceededEvent(purchase);
    }

    internal static void RaisePurchaseFailed(string error)
    {
        GoogleIAB.Log("-> purchaseFailedEvent " + error);
        if (purchaseFailedEvent != null)
            purchaseFailedEvent(error);
    }

    internal static void RaiseConsumePurchaseSucceeded(GooglePurchase purchase)
    {
        GoogleIAB.Log("-> consumePurchaseSucceededEvent " + purchase.productId);
        if (consumePurchaseSucceededEvent != null)
            consumePurchaseSucceededEvent(purchase);
    }

    internal static void RaiseConsumePurchaseFailed(string error)
    {
        GoogleIAB.Log("-> consumePurchaseFailedEvent " + error);
        if (consumePurchaseFailedEvent != null)
            consumePurchaseFailedEvent(error);
    }
}
