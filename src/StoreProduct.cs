using UnityEngine;

/// <summary>
/// Contains all the common members across all the platform implementation of the
/// store system.
/// </summary>
public class StoreProduct 
{
    public RealMoneyStoreRewardType rewardType;
    public int rewardAmount;

    #region Attributes
    public string productIdentifier { get; set; }       // Product Id
    public string title { get; set; }                   // Title ( localized )
    public string description { get; set; }             // Description ( localized )      
    public string price { get; set; }                   // Price without currency symbol
    public string currencySymbol { get; set; }           // Currency symbol
    public string currencyCode { get; set; }            // Currency code
    public string formattedPrice { get; set; }          // Price with the currency symbol
    public bool IsValid { get; set; }                   // Is a valid product? 
    #endregion

    /// <summary>
    /// Creates an StoreProduct 
    /// </summary>
    /// <param name="inProduct">Product to convert</param>
    /// <returns>A product that follows the StoreProduct definition</returns>
    public static StoreProduct CreateProduct(GoogleSkuInfo inProduct, StoreItemProperties properties, RealMoneyStoreRewardType rewardType = RealMoneyStoreRewardType.NONE)
    {
        StoreProduct product = new StoreProduct();

        product.productIdentifier = inProduct.productId;

#if UNITY_ANDROID
        product.title = inProduct.title;
        product.description = inProduct.description;
        product.price = inProduct.price;
        product.currencySymbol = inProduct.price.Substring(inProduct.price.Length -1);

        if (product.currencySymbol != "$")
        {
            product.currencySymbol = " ";
        }

        product.currencyCode = string.Empty;
        product.formattedPrice = inProduct.price.Substring(0, inProduct.price.Length - 1);
        product.IsValid = true;
#endif
        if (properties != null)
        {
            product.rewardType = properties.realMoneyRewardType;
            product.rewardAmount = properties.realMoneyReward;
        }
        else
        {
            product.rewardType = rewardType;
            product.rewardAmount = 0;
        }

        if (GameManager.DEBUG_ENABLED)
        {
            Debug.Log("Product created" + inProduct.productId);
            Debug.Log(string.Format("Product INFO: \nTitle: {0} \nDescription: {1} \nPrice: {2} \nID: {3}", inProduct.title, inProduct.description,inProduct.price,inProduct.productId));
        }



        return product;
    }

    public static StoreProduct CreateProduct(string itemId, StoreItemProperties properties, RealMoneyStoreRewardType rewardType = RealMoneyStoreRewardType.NONE)
    {
        StoreProduct product = new StoreProduct();

        if (properties != null)
        {
            product.productIdentifier = properties.iosStoreId;
            product.title = properties.title;
            product.description = properties.description;
            product.price = properties.price.ToString();
            product.currencySymbol = "$";
            product.currencyCode = "USD";
            product.formattedPrice = "NONE";
            product.IsValid = true;
            product.rewardType = properties.realMoneyRewardType;
            product.rewardAmount = properties.realMoneyReward;
        }
        else
        {
            product.productIdentifier = itemId;
            product.title = string.Empty;
            product.description = string.Empty;
            product.price = string.Empty;
            product.currencySymbol = "$";
            product.currencyCode = "USD";
            product.formattedPrice = "NONE";
            product.IsValid = true;
            product.rewardType = rewardType;
            product.rewardAmount = 0;
        }

     

        if(GameManager.DEBUG_ENABLED)
        Debug.Log("Product created" + product.productIdentifier);

        return product;
    }
}
