using UnityEngine;

/// <summary>
/// A plain data holder filled by the constructor. All fields stay public and can be changed
/// afterwards.
/// </summary>
public class PlayPhoneProduct
{
    public string id;               // Product ID
    public string sku;              // SKU
    public string title;            // Product title
    public string description;      // Product description
    public int rewardAmount;        // Amount of coins/crystals to give on purchase
    public string price;            // User locale price
    public string currencySymbol;   // Currency symbol for the user's locale
    
    public PlayPhoneProduct(string id, string sku, string title, string description, int rewardAmount, string price, string currencySymbol)
    {
        this.id = id;
        this.sku = sku;
        this.title = title;
        this.description = description;
        this.rewardAmount = rewardAmount;
        this.price = price;
        this.currencySymbol = currencySymbol;
    }
}

// PlayPhone only has one index for all the possible items
public class StoreManagerPlayPhone : StoreManagerBase
{
    /// <summary>
    /// Uses StoreManagerBase unchanged, including its immediate-grant Purchase and armory-based
    /// Refresh.
    /// </summary>
    public StoreManagerPlayPhone()
        : base()
    {
    }
}
