/*
 * Wraps an Android billing SkuDetails in the plugin's product type. The constructor copies title,
 * description, currency code, localized price, product id and introductory price, and turns the
 * subscription period string into an approximate TimeSpan.
 */
using Android.BillingClient.Api;
using System;
using Plugin.InAppBilling.Abstractions;

namespace Evrovel.Droid.AndroidImpl
{
    public class AndroidInAppBillingProduct : InAppBillingProduct
    {
        public SkuDetails SkuDetails { get; }

        public AndroidInAppBillingProduct(SkuDetails sku)
        {
            // The original SkuDetails is kept because PurchaseAsync casts the product back to this
            // type and needs it to launch the billing flow.
            SkuDetails = sku ?? throw new ArgumentNullException(nameof(sku));

            Name = sku.Title;
            Description = sku.Description;
            CurrencyCode = sku.PriceCurrencyCode;
            LocalizedPrice = sku.Price;
            ProductId = sku.Sku;
            LocalizedIntroductoryPrice = sku.IntroductoryPrice;
            SubscriptionPeriod = GetPeriod(sku.SubscriptionPeriod);
        }

        /// <summary>
        /// Only three-character periods such as "P3M" are understood: a single digit at index 1 and
        /// a unit letter at index 2. For "P3M" the count is 3 and the unit is "m", giving 93 days.
        /// "P12M" has length 4, and "P1W" has an unhandled unit, so both yield null.
        /// </summary>
        private TimeSpan? GetPeriod(string subscriptionPeriod)
        {
            // https://en.wikipedia.org/wiki/ISO_8601#Durations
            if (subscriptionPeriod?.Length != 3)
            {
                return null;
            }

            // Because only index 1 is parsed, the count can only be 0–9.
            if (!int.TryParse(subscriptionPeriod[1].ToString(), out int period))
            {
                return null;
            }

            var periodSpan = subscriptionPeriod[2].ToString().ToLower();
            switch (periodSpan)
            {
                case "h":
                    return TimeSpan.FromHours(period);
                case "d":
                    return TimeSpan.FromDays(period);
                case "m":
                    return TimeSpan.FromDays(period * 31); // not accurate, but close
                case "y":
                    return TimeSpan.FromDays(period * 365);
                default:
                    return null;
            }
        }
    }
}
