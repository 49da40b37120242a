// Stand-in for Android.BillingClient.Api (Google Play Billing, Xamarin.Android.Google.BillingClient, not served
// here): a Play Store that answers unpaid. Its catalogue and the user's earlier purchases come from
// AndroidHost.Host; only a test's own call makes it pay.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AndroidHost;
using Android.App;
using Android.Content;

namespace Android.BillingClient.Api
{
    public enum BillingResponseCode
    {
        ServiceTimeout = -3,
        FeatureNotSupported = -2,
        ServiceDisconnected = -1,
        Ok = 0,
        UserCancelled = 1,
        ServiceUnavailable = 2,
        BillingUnavailable = 3,
        ItemUnavailable = 4,
        DeveloperError = 5,
        Error = 6,
        ItemAlreadyOwned = 7,
        ItemNotOwned = 8,
    }

    public enum PurchaseState
    {
        Unspecified = 0,
        Purchased = 1,
        Pending = 2,
    }

    public interface IPurchasesUpdatedListener
    {
        void OnPurchasesUpdated(BillingResult result, IList<Purchase> purchases);
    }

    public interface IBillingClientStateListener
    {
        void OnBillingSetupFinished(BillingResult billingResult);
        void OnBillingServiceDisconnected();
    }

    public class BillingResult
    {
        internal BillingResult(BillingResponseCode responseCode, string debugMessage = "")
        {
            ResponseCode = responseCode;
            DebugMessage = debugMessage;
        }

        public BillingResponseCode ResponseCode { get; }
        public string DebugMessage { get; }
    }

    public class SkuDetails
    {
        internal SkuDetails(string sku, string type, string title, string description, string price, string priceCurrencyCode, string introductoryPrice, string subscriptionPeriod)
        {
            (Sku, Type, Title, Description, Price, PriceCurrencyCode, IntroductoryPrice, SubscriptionPeriod) =
                (sku, type, title, description, price, priceCurrencyCode, introductoryPrice, subscriptionPeriod);
        }

        public string Sku { get; }
        public string Type { get; }
        public string Title { get; }
        public string Description { get; }
        public string Price { get; }
        public string PriceCurrencyCode { get; }
        public string IntroductoryPrice { get; }

        /// <summary>
        /// An ISO 8601 period such as P1M.
        /// </summary>
        public string SubscriptionPeriod { get; }
    }

    public class Purchase
    {
        public string OrderId { get; internal set; }
        public string Sku { get; internal set; }
        public string PurchaseToken { get; internal set; }

        /// <summary>
        /// Milliseconds since 1970.
        /// </summary>
        public long PurchaseTime { get; internal set; }
        public PurchaseState PurchaseState { get; internal set; }
        public bool IsAutoRenewing { get; internal set; }
        public bool IsAcknowledged { get; internal set; }
    }

    public class QuerySkuDetailsResult
    {
        public BillingResult Result { get; internal set; }
        public IList<SkuDetails> SkuDetails { get; internal set; }
    }

    public class PurchasesResult
    {
        public IList<Purchase> PurchasesList { get; internal set; }
    }

    public class SkuDetailsParams
    {
        internal string[] Skus { get; private set; }
        internal string SkuType { get; private set; }

        public static Builder NewBuilder() => new Builder();

        public class Builder
        {
            private readonly SkuDetailsParams _params = new SkuDetailsParams();

            public Builder SetSkusList(IList<string> skus)
            {
                _params.Skus = skus.ToArray();
                return this;
            }

            public Builder SetType(string type)
            {
                _params.SkuType = type;
                return this;
            }

            public SkuDetailsParams Build() => _params;
        }
    }

    public class BillingFlowParams
    {
        internal SkuDetails SkuDetails { get; private set; }

        public static Builder NewBuilder() => new Builder();

        public class Builder
        {
            private readonly BillingFlowParams _params = new BillingFlowParams();

            public Builder SetSkuDetails(SkuDetails skuDetails)
            {
                _params.SkuDetails = skuDetails;
                return this;
            }

            public BillingFlowParams Build() => _params;
        }
    }

    public class AcknowledgePurchaseParams
    {
        internal string PurchaseToken { get; private set; }

        public static Builder NewBuilder() => new Builder();

        public class Builder
        {
            private readonly AcknowledgePurchaseParams _params = new AcknowledgePurchaseParams();

            public Builder SetPurchaseToken(string purchaseToken)
            {
                _params.PurchaseToken = purchaseToken;
                return this;
            }

            public AcknowledgePurchaseParams Build() => _params;
        }
    }

    /// <summary>
    /// The app's connection to the store.
    /// </summary>
    public class BillingClient
    {
        private IPurchasesUpdatedListener _listener;

        public static class SkuType
        {
            public const string Inapp = "inapp";
            public const string Subs = "subs";
        }

        public bool IsReady { get; private set; }

        public static Builder NewBuilder(Context context) => new Builder();

        public class Builder
        {
            private readonly BillingClient _client = new BillingClient();

            public Builder EnablePendingPurchases() => this;

            public Builder SetListener(IPurchasesUpdatedListener listener)
            {
                _client._listener = listener;
                return this;
            }

            public BillingClient Build() => _client;
        }

        /// <summary>
        /// Sets IsReady and calls OnBillingSetupFinished with Ok before returning, so setup never
        /// fails and OnBillingServiceDisconnected is never called; the real client binds to the
        /// Play service and reports the result later, possibly as an error.
        /// </summary>
        public void StartConnection(IBillingClientStateListener listener)
        {
            IsReady = true;
            listener.OnBillingSetupFinished(new BillingResult(BillingResponseCode.Ok));
        }

        public Task<QuerySkuDetailsResult> QuerySkuDetailsAsync(SkuDetailsParams skuDetailsParams) =>
            Task.FromResult(new QuerySkuDetailsResult
            {
                Result = new BillingResult(BillingResponseCode.Ok),
                SkuDetails = PlayStore.Catalogue.Where(s => s.Type == skuDetailsParams.SkuType && skuDetailsParams.Skus.Contains(s.Sku)).ToList(),
            });

        /// <summary>
        /// Opens the store sheet. The user's answer reaches the listener later: unpaid, unless a
        /// test made the store pay.
        /// </summary>
        public BillingResult LaunchBillingFlow(Activity activity, BillingFlowParams billingFlowParams)
        {
            var answer = PlayStore.SheetAnswer;
            // The answer is read, then reset to UserCancelled, so a test's Ok pays for the next
            // sheet only; every later sheet is unpaid until a test sets it again.
            PlayStore.SheetAnswer = BillingResponseCode.UserCancelled;
            var purchases = answer == BillingResponseCode.Ok ? new List<Purchase> { PlayStore.AddPurchase(billingFlowParams.SkuDetails.Sku, false) } : null;
            Host.Post(() => _listener.OnPurchasesUpdated(new BillingResult(answer), purchases));
            return new BillingResult(BillingResponseCode.Ok);
        }

        /// <summary>
        /// A purchase is left out only when its SKU is in the catalogue under the other type; a
        /// purchase whose SKU is not in the catalogue at all is returned for both "inapp" and
        /// "subs". Google Play Billing returns only the purchases of the type asked for.
        /// </summary>
        public PurchasesResult QueryPurchases(string skuType) =>
            new PurchasesResult { PurchasesList = PlayStore.Purchases.Where(p => PlayStore.Catalogue.All(s => s.Sku != p.Sku || s.Type == skuType)).ToList() };

        public Task<BillingResult> AcknowledgePurchaseAsync(AcknowledgePurchaseParams acknowledgePurchaseParams)
        {
            var purchase = PlayStore.Purchases.FirstOrDefault(p => p.PurchaseToken == acknowledgePurchaseParams.PurchaseToken);
            if (purchase == null)
            {
                return Task.FromResult(new BillingResult(BillingResponseCode.ItemNotOwned, "Unknown purchase token"));
            }
            purchase.IsAcknowledged = true;
            return Task.FromResult(new BillingResult(BillingResponseCode.Ok));
        }
    }

    /// <summary>
    /// The store's side: its catalogue, the purchases it holds and the user's next answer on the sheet.
    /// </summary>
    internal static class PlayStore
    {
        public static readonly List<SkuDetails> Catalogue = new List<SkuDetails>();
        public static readonly List<Purchase> Purchases = new List<Purchase>();
        public static BillingResponseCode SheetAnswer = BillingResponseCode.UserCancelled;

        public static Purchase AddPurchase(string sku, bool acknowledged)
        {
            var purchase = new Purchase
            {
                OrderId = $"GPA.{Purchases.Count + 1:0000}",
                Sku = sku,
                PurchaseToken = Guid.NewGuid().ToString("N"),
                PurchaseTime = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(),
                PurchaseState = PurchaseState.Purchased,
                IsAutoRenewing = true,
                IsAcknowledged = acknowledged,
            };
            Purchases.Add(purchase);
            return purchase;
        }
    }
}
