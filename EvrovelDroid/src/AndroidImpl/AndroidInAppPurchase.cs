/*
 * Converts an Android Purchase into the plugin's purchase record: transaction time, order id, SKU,
 * auto-renew flag and mapped state. Update lets a later report of the same purchase advance its
 * time and state.
 */
using Android.BillingClient.Api;
using Plugin.InAppBilling.Abstractions;
using System;

namespace Evrovel.Droid.AndroidImpl
{
    public class AndroidInAppPurchase : InAppBillingPurchase
    {
        public AndroidInAppPurchase(Purchase androidPurchase)
        {
            if (androidPurchase == null)
            {
                throw new ArgumentNullException(nameof(androidPurchase));
            }

            // PurchaseTime is milliseconds since the Unix epoch. For example, 86,400,000 becomes
            // UnixEpoch plus one day.
            TransactionDateUtc = DateTime.UnixEpoch + TimeSpan.FromMilliseconds(androidPurchase.PurchaseTime);
            TransactionId = androidPurchase.OrderId;
            ProductId = androidPurchase.Sku;
            AutoRenewing = androidPurchase.IsAutoRenewing;
            State = GetPurchaseState(androidPurchase);
        }

        /// <summary>
        /// Update only moves forward. A report that is older or has the same timestamp leaves both
        /// time and state unchanged. ProductId, TransactionId and AutoRenewing are never changed
        /// here.
        /// </summary>
        public void Update(Purchase androidPurchase)
        {
            var transactionDate = DateTime.UnixEpoch + TimeSpan.FromMilliseconds(androidPurchase.PurchaseTime);
            if (TransactionDateUtc < transactionDate)
            {
                TransactionDateUtc = transactionDate;
                State = GetPurchaseState(androidPurchase);
            }
        }

        /// <summary>
        /// Purchased maps to Purchased, Pending maps to the plugin's Failed, and every other
        /// Android state maps to Unknown.
        /// </summary>
        private static PurchaseState GetPurchaseState(Purchase androidPurchase)
        {
            switch (androidPurchase.PurchaseState)
            {
                case Android.BillingClient.Api.PurchaseState.Purchased:
                    return PurchaseState.Purchased;
                case Android.BillingClient.Api.PurchaseState.Pending:
                    return PurchaseState.Failed;
                default:
                    return PurchaseState.Unknown;
            }
        }
    }
}
