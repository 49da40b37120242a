/*
 * Lazily builds one BillingClient and keeps it connected, attaching the purchases listener to each
 * new client. Connecting is asynchronous: GetBillingClient starts the connection and awaits
 * _connectTask, which OnBillingSetupFinished completes. A disconnect drops the client, so the next
 * call builds and connects a new one.
 */
using Android.BillingClient.Api;
using Evrovel.Framework;
using System;
using System.Threading.Tasks;

namespace Evrovel.Droid.AndroidImpl
{
    public class BillingClientManager : Java.Lang.Object, IBillingClientStateListener
    {
        private readonly IPurchasesUpdatedListener _purchasesUpdatedListener;

        private BillingClient _billingClient;
        /// <summary>
        /// Replaced on every new connection attempt and completed by the setup callback.
        /// </summary>
        private TaskCompletionSource<BillingResult> _connectTask;
        private readonly object _locker = new object();

        public BillingClientManager(IPurchasesUpdatedListener purchasesUpdatedListener)
        {
            _purchasesUpdatedListener = purchasesUpdatedListener ?? throw new ArgumentNullException(nameof(purchasesUpdatedListener));
        }

        public async Task<BillingClient> GetBillingClient()
        {
            lock (_locker)
            {
                // A ready client is reused. Otherwise a new task and client are created together
                // under the lock, so the setup callback completes the task that belongs to this
                // attempt.
                if (_billingClient != null && _billingClient.IsReady)
                {
                    // all good
                    return _billingClient;
                }

                _connectTask = new TaskCompletionSource<BillingResult>();

                _billingClient = BillingClient.NewBuilder(MainActivity.Instance)
                    .EnablePendingPurchases() // required or app will crash
                    .SetListener(_purchasesUpdatedListener)
                    .Build();
            }

            // no need to protect this in a lock, just one caller goes here at a time when _billingClient is null || connection is lost
            _billingClient.StartConnection(this);
            // A non-Ok setup result yields null, which the store interface treats as the store
            // being offline.
            var result = await _connectTask.Task;
            if (result.ResponseCode == BillingResponseCode.Ok)
            {
                return _billingClient;
            }
            else
            {
                Logger.LogWarning($"Billing library connection issue: {result.ResponseCode}");
                return null;
            }
        }

        void IBillingClientStateListener.OnBillingSetupFinished(BillingResult billingResult)
        {
            // TrySetResult means a repeated setup callback for the same task does nothing instead
            // of throwing.
            _connectTask.TrySetResult(billingResult);
        }

        void IBillingClientStateListener.OnBillingServiceDisconnected()
        {
            lock (_locker)
            {
                // Dropping the client makes the next GetBillingClient call build and connect a
                // fresh one.
                _billingClient = null;
            }
        }
    }
}
