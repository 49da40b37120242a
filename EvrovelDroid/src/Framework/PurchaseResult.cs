namespace Evrovel.Framework
{
    /// <summary>
    /// The outcome of a purchase: Success, cancelled by the user, or an error to show.
    /// </summary>
    public class PurchaseResult
    {
        public static PurchaseResult Success { get; } = new PurchaseResult();

        public string DisplayError { get; set; }
        public bool PurchaseCancelled { get; set; }
    }
}
