/*
 * Implements the app's store interface on the Android billing library. It queries product details,
 * runs one purchase at a time and keeps an in-memory history of acknowledged subscriptions. Every
 * call gets a connected client from BillingClientManager, which registers this object as the
 * purchases-updated listener, so purchase outcomes arrive in OnPurchasesUpdated rather than from
 * the launch call. _purchaseTask links PurchaseAsync to that callback: when it is null, the
 * callback treats the update as external and refreshes the whole history. Listeners learn of
 * history changes through PurchaseHistoryChanged.
 */
using Android.App;
using Android.BillingClient.Api;
using Evrovel.Framework;
using Evrovel.Model;
using Plugin.InAppBilling.Abstractions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Evrovel.Droid.AndroidImpl
{
    public sealed class AndroidStoreInterface : Java.Lang.Object, IStoreInterface, IPurchasesUpdatedListener
    {
        /// <summary>
        /// Non-null only while PurchaseAsync is waiting for a flow result. It is completed by
        /// OnPurchasesUpdated, and every read and write goes through _purchaseTaskLocker.
        /// </summary>
        private TaskCompletionSource<BillingResult> _purchaseTask;
        private readonly object _purchaseTaskLocker = new object();
        /// <summary>
        /// Rebuilt wholesale by RefreshPurchaseHistory under _purchaseHistoryLocker.
        /// OnPurchasesUpdated appends to it or updates entries in place.
        /// </summary>
        private readonly List<AndroidInAppPurchase> _purchaseHistory = new List<AndroidInAppPurchase>();
        private readonly object _purchaseHistoryLocker = new object();

        private readonly BillingClientManager _billingClientManager;

        public AndroidStoreInterface()
        {
            _billingClientManager = new BillingClientManager(this);

            // RefreshPurchaseHistory is async void, so construction starts the load and returns at
            // once. IsHistoryCurrent stays false until the load finishes.
            RefreshPurchaseHistory();
        }

        public async Task<IEnumerable<InAppBillingProduct>> GetProductInfoAsync(ItemType itemType, string[] productIds)
        {
            var billingClient = await _billingClientManager.GetBillingClient();
            if (billingClient == null)
            {
                // Returns null rather than an empty list when no connected client is available;
                // the query failure path below does the same.
                return null;
            }

            // Subscriptions are queried as "subs". Every other item type is queried as "inapp".
            var androidItemType = itemType == ItemType.InAppPurchaseSubscription ? "subs" : "inapp";

            var skuDetailsParams = SkuDetailsParams.NewBuilder()
                .SetSkusList(productIds)
                .SetType(androidItemType)
                .Build();
            var result = await billingClient.QuerySkuDetailsAsync(skuDetailsParams);
            if (result.Result.ResponseCode == BillingResponseCode.Ok)
            {
                return result.SkuDetails.Select(sku => new AndroidInAppBillingProduct(sku)).ToList();
            }
            else
            {
                Logger.LogWarning($"Product Request failed; continuing without products. Code: {result.Result.ResponseCode} | Message: {result.Result.DebugMessage}");
                return null;
            }
        }

        public event EventHandler PurchaseHistoryChanged;

        /// <summary>
        /// Returns a read-only copy taken at call time, so later changes to the history do not
        /// appear in it.
        /// </summary>
        public IList<InAppBillingPurchase> PurchaseHistory => _purchaseHistory.Cast<InAppBillingPurchase>().ToList().AsReadOnly();

        /// <summary>
        /// Set true only after a refresh has finished rebuilding the list. It is false before the
        /// first refresh and while a rebuild is under way.
        /// </summary>
        public bool IsHistoryCurrent { get; private set; }

        public async Task<PurchaseResult> PurchaseAsync(InAppBillingProduct sku)
        {
            Logger.Breadcrumb(() => sku?.ProductId ?? "");

            var billingClient = await _billingClientManager.GetBillingClient();
            if (billingClient == null)
            {
                Logger.LogWarning("Android store is offline");
                return new PurchaseResult
                {
                    DisplayError = "Android Store is Offline, please try again later."
                };
            }

            // The cast requires a product built by GetProductInfoAsync. Any other
            // InAppBillingProduct throws InvalidCastException, and a null sku throws when
            // SkuDetails is read.
            var skuDetails = ((AndroidInAppBillingProduct)sku).SkuDetails;

            var mainActivity = MainActivity.Instance;

            var purchaseTask = new TaskCompletionSource<BillingResult>();

            // Only one purchase may be outstanding. A second caller gets an error result straight
            // away, and no flow is launched for it.
            lock (_purchaseTaskLocker)
            {
                if (_purchaseTask != null)
                {
                    // already have one
                    Logger.LogWarning("Purchase already in progress.");
                    return new PurchaseResult
                    {
                        DisplayError = "Purchase is already in progress; please try again later."
                    };
                }

                _purchaseTask = purchaseTask;
            }

            BillingResult billingResult = null;
            try
            {
                var billingFlowParams = BillingFlowParams.NewBuilder()
                    .SetSkuDetails(skuDetails)
                    .Build();
                // The launch result only says whether the flow started. The real outcome arrives
                // later in OnPurchasesUpdated, which completes purchaseTask.
                billingResult = billingClient.LaunchBillingFlow(mainActivity, billingFlowParams);
                if (billingResult.ResponseCode == BillingResponseCode.Ok)
                {
                    Logger.LogInfo("Waiting for Transaction to process.");
                    // This wait happens only when the launch succeeded. Otherwise the launch
                    // result itself is mapped to a PurchaseResult below.
                    billingResult = await purchaseTask.Task;
                    Logger.LogInfo("Transaction has been processed.");
                }
            }
            finally
            {
                // Clearing the task in finally lets later purchases start even if the launch
                // throws. It also makes callbacks that arrive afterwards count as external
                // updates, which refresh the history.
                lock (_purchaseTaskLocker)
                {
                    _purchaseTask = null;
                }
            }

            // Null here means the callback finished with a null result: an Ok response with other
            // than one purchase, or a Pending or Unspecified purchase state.
            if (billingResult == null)
            {
                return new PurchaseResult
                {
                    DisplayError = "Please contact Evrovel."
                };
            }

            var billingCode = Enum.GetName(typeof(BillingResponseCode), billingResult.ResponseCode);
            Logger.LogInfo($"Billing Response: Code: {billingCode} | Message {billingResult.DebugMessage}");

            switch (billingResult.ResponseCode)
            {
                case BillingResponseCode.Ok:
                // ItemAlreadyOwned is reported as success because the user already holds the item.
                case BillingResponseCode.ItemAlreadyOwned:
                    return PurchaseResult.Success;
                case BillingResponseCode.UserCancelled:
                    return new PurchaseResult
                    {
                        PurchaseCancelled = true
                    };
                case BillingResponseCode.BillingUnavailable:
                    return new PurchaseResult
                    {
                        DisplayError = "Please check your payment information."
                    };
                case BillingResponseCode.ServiceUnavailable:
                case BillingResponseCode.ServiceDisconnected:
                case BillingResponseCode.ServiceTimeout:
                    return new PurchaseResult
                    {
                        DisplayError = "Please check your network connection."
                    };
                default:
                    return new PurchaseResult
                    {
                        DisplayError = "Please contact Evrovel."
                    };
            }
        }

        /// <summary>
        /// Async void, so callers cannot await it; completion is signalled only by
        /// PurchaseHistoryChanged. Only subscription purchases are queried.
        /// </summary>
        public async void RefreshPurchaseHistory()
        {
            Logger.Breadcrumb();

            var billingClient = await _billingClientManager.GetBillingClient();
            if (billingClient == null)
            {
                Logger.LogWarning("Android Store is offline");
                return;
            }

            // A null result or a null list is treated as no purchases, so the history is cleared
            // to empty.
            var androidPurchases = billingClient.QueryPurchases(BillingClient.SkuType.Subs)?.PurchasesList;
            if (androidPurchases == null)
                androidPurchases = new List<Purchase>();

            var ackPurchased = new List<Purchase>();
            foreach (var androidPurchase in androidPurchases)
            {
                if (androidPurchase == null)
                    continue;

                // A purchase enters the history only if it was already acknowledged or is
                // acknowledged successfully now. Failed acknowledgements are logged and left out,
                // and the next refresh tries them again.
                if (androidPurchase.IsAcknowledged)
                {
                    ackPurchased.Add(androidPurchase);
                }
                else
                {
                    Logger.LogInfo("Non-acknowledged purchase found");
                    var billingResult = await AcknowledgePurchase(billingClient, androidPurchase);
                    switch (billingResult?.ResponseCode)
                    {
                        case BillingResponseCode.Ok:
                        case BillingResponseCode.ItemAlreadyOwned:
                            ackPurchased.Add(androidPurchase);
                            break;
                        default:
                            Logger.LogException(
                                new InvalidOperationException($"Cannot acknowledge purchase: {billingResult?.ResponseCode} | {billingResult?.DebugMessage}"));
                            break;
                    }
                }
            }

            // IsHistoryCurrent is false while the list is cleared and refilled. The lock keeps two
            // overlapping refreshes from interleaving their rebuilds.
            lock (_purchaseHistoryLocker)
            {
                IsHistoryCurrent = false;

                _purchaseHistory.Clear();
                foreach (var androidInAppPurchase in ackPurchased)
                {
                    var purchase = new AndroidInAppPurchase(androidInAppPurchase);
                    _purchaseHistory.Add(purchase);
                }

                IsHistoryCurrent = true;
            }
            // The count is read outside the lock, and the event fires after every completed
            // refresh, even when the contents did not change.
            Logger.LogInfo($"Updated purchase history, count {_purchaseHistory.Count}");

            // fire event
            PurchaseHistoryChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Acknowledges the purchase by its token and returns the raw result, leaving the caller to
        /// decide whether the code means success.
        /// </summary>
        private async Task<BillingResult> AcknowledgePurchase(BillingClient billingClient, Purchase purchase)
        {
            var ackPurchaseParams = AcknowledgePurchaseParams.NewBuilder().SetPurchaseToken(purchase.PurchaseToken)
                .Build();
            var billingResult = await billingClient.AcknowledgePurchaseAsync(ackPurchaseParams);

            var billingCode = Enum.GetName(typeof(BillingResponseCode), billingResult.ResponseCode);
            Logger.LogInfo("Purchase Acknowledged - Code: " + billingCode + " | Message " + billingResult.DebugMessage);
            return billingResult;
        }

        /// <summary>
        /// Async void listener callback from the billing client. All exits, including the early
        /// offline return, pass through the finally block, which either completes the waiting
        /// purchase or refreshes the history.
        /// </summary>
        public async void OnPurchasesUpdated(BillingResult result, IList<Purchase> purchases)
        {
            var updatedHistory = false;
            try
            {
                var resultName = Enum.GetName(typeof(BillingResponseCode), result.ResponseCode);
                var msg = $"OnPurchasesUpdated(): Code: {resultName} | Purchase Count: {purchases?.Count} | Message {result.DebugMessage}";
                Logger.LogInfo(msg);

                var billingClient = await _billingClientManager.GetBillingClient();
                if (billingClient == null)
                {
                    Logger.LogWarning("Android store is offline");
                    return;
                }

                // More than one purchase is logged here. In the Ok branch below, any count other
                // than one also nulls the result, which PurchaseAsync reports as "Please contact
                // Evrovel."
                if (purchases?.Count > 1)
                {
                    Logger.LogException(new InvalidOperationException(msg));
                }

                if (result.ResponseCode == BillingResponseCode.Ok)
                {
                    if (purchases == null || purchases.Count() != 1)
                    {
                        Logger.LogException(new InvalidOperationException(msg));
                        result = null;
                    }
                    else
                    {
                        var androidPurchase = purchases.FirstOrDefault();
                        Logger.LogInfo(
                            $"Purchase Updated: SKU: {androidPurchase.Sku} | Auto-Renewing: {androidPurchase.IsAutoRenewing} | State: {androidPurchase.PurchaseState} | Ack: {androidPurchase.IsAcknowledged}");

                        switch (androidPurchase.PurchaseState)
                        {
                            case PurchaseState.Purchased:
                                if (!androidPurchase.IsAcknowledged)
                                {
                                    // The acknowledgement result replaces the flow result. For
                                    // example, a ServiceTimeout during acknowledgement makes
                                    // PurchaseAsync return the network-connection message.
                                    result = await AcknowledgePurchase(billingClient, androidPurchase);
                                }

                                // Matches on both product id and order id. More than one match
                                // starts a fire-and-forget full refresh; exactly one is advanced
                                // by Update, which only applies newer timestamps; no match appends
                                // a new record.
                                var transactions = _purchaseHistory.Where(p => p.ProductId == androidPurchase.Sku && p.TransactionId == androidPurchase.OrderId).ToList();
                                if (transactions.Count > 1)
                                {
                                    Logger.LogWarning(
                                        $"Multiple complete transactions exist in Purchase List; Refreshing...");
                                    RefreshPurchaseHistory();
                                }
                                else if (transactions.Count == 1)
                                {
                                    Logger.LogInfo($"Updating existing purchase");
                                    transactions[0].Update(androidPurchase);
                                    updatedHistory = true;
                                }
                                else
                                {
                                    var purchase = new AndroidInAppPurchase(androidPurchase);
                                    _purchaseHistory.Add(purchase);
                                    updatedHistory = true;

                                    Logger.LogInfo($"Adding purchase to purchase history: {purchase}");
                                }
                                break;
                            // Both states null the result, so a waiting PurchaseAsync returns
                            // "Please contact Evrovel."
                            case PurchaseState.Pending:
                            case PurchaseState.Unspecified:
                                Logger.LogException(new InvalidOperationException($"{msg} | Purchase state unspecified."));
                                result = null;
                                break;
                            default:
                                break;
                        }
                    }
                }
            }
            finally
            {
                // With no purchase waiting, the update is treated as coming from elsewhere and the
                // whole history is refreshed. Otherwise the waiting PurchaseAsync receives the
                // result, which after an early offline return is still the original callback
                // result.
                lock (_purchaseTaskLocker)
                {
                    if (_purchaseTask == null)
                    {
                        // assume this was an update
                        RefreshPurchaseHistory();
                    }
                    else
                    {
                        Logger.LogInfo("Notifying purchase queue consumer.");
                        _purchaseTask?.TrySetResult(result);
                    }
                }

                // Fires only for changes made directly in this callback; a refresh started above
                // raises its own event.
                if (updatedHistory)
                {
                    Logger.LogInfo($"Updated purchase history, count {_purchaseHistory.Count}");
                    PurchaseHistoryChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }
    }
}
