// Stand-in for Plugin.InAppBilling.Abstractions (Plugin.InAppBilling, not served here): the product and
// purchase types that the app's store fills in.
using System;

namespace Plugin.InAppBilling.Abstractions
{
    public class InAppBillingProduct
    {
        public string Name { get; set; }
        public string Description { get; set; }
        public string ProductId { get; set; }
        public string LocalizedPrice { get; set; }
        public string CurrencyCode { get; set; }
        public string LocalizedIntroductoryPrice { get; set; }
        public TimeSpan? SubscriptionPeriod { get; set; }
    }

    public class InAppBillingPurchase
    {
        /// <summary>
        /// Nested, so that PurchaseState in a class derived from this one means this type even
        /// where Android.BillingClient.Api, which has its own PurchaseState, is imported too.
        /// </summary>
        public enum PurchaseState
        {
            Unknown,
            Purchased,
            Failed,
        }

        public DateTime TransactionDateUtc { get; set; }
        public string TransactionId { get; set; }
        public string ProductId { get; set; }
        public bool AutoRenewing { get; set; }
        public PurchaseState State { get; set; }
    }
}
