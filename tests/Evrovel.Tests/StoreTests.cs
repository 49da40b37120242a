/*
 * Drives the Android IStoreInterface against products and purchases registered with Host. It
 * covers product details and subscription periods, buying, the PurchaseResult for each store
 * answer, and acknowledging a purchase held at start. Host.StoreSheetAnswer decides how the
 * purchase sheet answers once and then returns to UserCancelled. That is why an unset answer
 * cancels.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Android.BillingClient.Api;
using AndroidHost;
using Evrovel.Droid;
using Evrovel.Framework;
using Evrovel.Model;
using Plugin.InAppBilling.Abstractions;
using Xamarin.Forms;
using Xunit;

namespace Evrovel.Tests
{
    public class StoreTests
    {
        /// <summary>
        /// The app is launched only after the test has registered whatever must exist at start, and
        /// DependencyService then returns the Android store.
        /// </summary>
        private static IStoreInterface LaunchStore()
        {
            Host.LaunchApp();
            return DependencyService.Get<IStoreInterface>();
        }

        /// <summary>
        /// Registers a monthly subscription with an introductory price and asks for that product
        /// alone; Single fails if the store returns none or several.
        /// </summary>
        private static async Task<InAppBillingProduct> Product(IStoreInterface store, string sku)
        {
            Host.AddProduct(sku, "subs", "Monthly", "Every feature, monthly", "$4.99", "USD", "$0.99", "P1M");
            return (await store.GetProductInfoAsync(ItemType.InAppPurchaseSubscription, new[] { sku })).Single();
        }

        [Fact]
        public async Task ProductsComeWithTheirSubscriptionPeriods()
        {
            var store = LaunchStore();
            Host.AddProduct("products.yearly", "subs", "Yearly", "Every feature, yearly", "$39.99", "USD", "", "P1Y");
            Host.AddProduct("products.weekly", "subs", "Weekly", "Every feature, weekly", "$1.99", "USD", "", "P1W");
            Host.AddProduct("products.pack", "inapp", "Pack", "A one-off pack", "$2.99", "USD");

            var monthly = await Product(store, "products.monthly");
            var products = (await store.GetProductInfoAsync(ItemType.InAppPurchaseSubscription,
                new[] { "products.yearly", "products.weekly", "products.pack" })).ToDictionary(p => p.ProductId);

            Assert.Equal(("Monthly", "Every feature, monthly", "$4.99", "USD", "$0.99"),
                (monthly.Name, monthly.Description, monthly.LocalizedPrice, monthly.CurrencyCode, monthly.LocalizedIntroductoryPrice));
            // P1M is read as 31 days and P1Y as 365, while P1W gives a null period.
            Assert.Equal(TimeSpan.FromDays(31), monthly.SubscriptionPeriod);
            Assert.Equal(TimeSpan.FromDays(365), products["products.yearly"].SubscriptionPeriod);
            Assert.Null(products["products.weekly"].SubscriptionPeriod);
            // Asked for as subscriptions, the "inapp" product is left out rather than returned.
            Assert.False(products.ContainsKey("products.pack"));
        }

        [Fact]
        public async Task APaidPurchaseIsAcknowledgedAndKept()
        {
            var store = LaunchStore();
            var product = await Product(store, "purchase.monthly");
            var historyChanged = new TaskCompletionSource<bool>();
            store.PurchaseHistoryChanged += (s, e) => historyChanged.TrySetResult(true);

            // With no answer set the sheet cancels, and a cancelled purchase adds nothing to the
            // history.
            Assert.True((await store.PurchaseAsync(product).Within()).PurchaseCancelled);
            Assert.DoesNotContain(store.PurchaseHistory, p => p.ProductId == product.ProductId);

            Host.StoreSheetAnswer = BillingResponseCode.Ok;
            // After a paid answer, PurchaseHistoryChanged must fire before the history is read.
            // The purchase is then Purchased in the store and acknowledged in billing too.
            Assert.Same(PurchaseResult.Success, await store.PurchaseAsync(product).Within());
            await historyChanged.Task.Within();
            var purchase = Assert.Single(store.PurchaseHistory, p => p.ProductId == product.ProductId);
            Assert.Equal(InAppBillingPurchase.PurchaseState.Purchased, purchase.State);
            // Queries the billing client directly, outside the store, to see that the held
            // purchase was acknowledged.
            var held = BillingClient.NewBuilder(MainActivity.Instance).Build().QueryPurchases(BillingClient.SkuType.Subs).PurchasesList;
            Assert.True(held.Single(p => p.Sku == product.ProductId).IsAcknowledged);

            Task<PurchaseResult> first = null, second = null;
            // Both purchases start inside one Host.Run, so the second begins while the first is
            // still open. The second is refused with the in-progress message, and the first then
            // gets the default cancel answer.
            Host.Run(() => (first, second) = (store.PurchaseAsync(product), store.PurchaseAsync(product)));
            Assert.Equal("Purchase is already in progress; please try again later.", (await second.Within()).DisplayError);
            Assert.True((await first.Within()).PurchaseCancelled);
        }

        [Fact]
        public async Task EachStoreAnswerGivesItsResult()
        {
            var store = LaunchStore();
            var product = await Product(store, "answers.monthly");
            // Pairs each store answer with the DisplayError it must produce. Only UserCancelled
            // counts as cancelled, and ItemAlreadyOwned gives neither an error nor a cancel.
            var answers = new[]
            {
                (BillingResponseCode.UserCancelled, (string)null),
                (BillingResponseCode.BillingUnavailable, "Please check your payment information."),
                (BillingResponseCode.ServiceUnavailable, "Please check your network connection."),
                (BillingResponseCode.ServiceTimeout, "Please check your network connection."),
                (BillingResponseCode.Error, "Please contact Evrovel."),
                (BillingResponseCode.ItemAlreadyOwned, null),
            };

            foreach (var (answer, error) in answers)
            {
                Host.StoreSheetAnswer = answer;
                var result = await store.PurchaseAsync(product).Within();
                Assert.Equal(error, result.DisplayError);
                Assert.Equal(answer == BillingResponseCode.UserCancelled, result.PurchaseCancelled);
            }
            // The answer set last in the loop does not linger, because the host goes back to
            // UserCancelled after each purchase.
            Assert.Equal(BillingResponseCode.UserCancelled, Host.StoreSheetAnswer);
        }

        [Fact]
        public void TheHistoryAtStartAcknowledgesAnEarlierPurchase()
        {
            // The product and a purchase of it exist before the app starts, so the store meets
            // that purchase while loading its history.
            Host.AddProduct("history.monthly", "subs", "Monthly", "Every feature, monthly", "$4.99", "USD", "", "P1M");
            var earlier = Host.AddPurchase("history.monthly");

            var store = LaunchStore();

            // Loading the history at start acknowledges the earlier purchase. It maps the order id
            // to TransactionId and the millisecond purchase time to a UTC date.
            Assert.True(earlier.IsAcknowledged);
            Assert.True(store.IsHistoryCurrent);
            var purchase = Assert.Single(store.PurchaseHistory, p => p.ProductId == "history.monthly");
            Assert.Equal(earlier.OrderId, purchase.TransactionId);
            Assert.Equal(DateTimeOffset.FromUnixTimeMilliseconds(earlier.PurchaseTime).UtcDateTime, purchase.TransactionDateUtc);
            Assert.Equal(InAppBillingPurchase.PurchaseState.Purchased, purchase.State);
        }
    }
}
