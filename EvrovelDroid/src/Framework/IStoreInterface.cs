using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Evrovel.Model;
using Plugin.InAppBilling.Abstractions;

namespace Evrovel.Framework
{
    /// <summary>
    /// The app store: its products, purchases and the user's purchase history.
    /// </summary>
    public interface IStoreInterface
    {
        Task<IEnumerable<InAppBillingProduct>> GetProductInfoAsync(ItemType itemType, string[] productIds);
        event EventHandler PurchaseHistoryChanged;
        IList<InAppBillingPurchase> PurchaseHistory { get; }
        bool IsHistoryCurrent { get; }
        Task<PurchaseResult> PurchaseAsync(InAppBillingProduct sku);
        void RefreshPurchaseHistory();
    }
}
