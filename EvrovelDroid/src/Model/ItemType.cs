namespace Evrovel.Model
{
    /// <summary>
    /// The kind of a store product.
    /// </summary>
    public enum ItemType
    {
        InAppPurchase,
        InAppPurchaseSubscription,
    }
}
