// Stand-in for Plugin.InAppBilling.Abstractions: only the types and members this app names.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Plugin.InAppBilling.Abstractions
{
    public enum ItemType
    {
        /// <summary>
        /// Only InAppPurchase exists in this stub, whereas the plugin also has Subscription.
        /// </summary>
        InAppPurchase
    }

    public interface IInAppBilling
    {
        Task<bool> ConnectAsync();

        Task DisconnectAsync();

        Task<IEnumerable<InAppBillingProduct>> GetProductInfoAsync(ItemType itemType, params string[] productIds);

        Task<InAppBillingPurchase> PurchaseAsync(string productId, ItemType itemType, string payload, IInAppBillingVerifyPurchase verifyPurchase);

        Task<InAppBillingPurchase> ConsumePurchaseAsync(string productId, string purchaseToken);

        Task<IEnumerable<InAppBillingPurchase>> GetPurchasesAsync(ItemType itemType, IInAppBillingVerifyPurchase verifyPurchase);
    }

    public interface IInAppBillingVerifyPurchase
    {
        Task<bool> VerifyPurchase(string signedData, string signature, string productId = null, string transactionId = null);
    }

    public class InAppBillingProduct
    {
        internal InAppBillingProduct(string productId, string localizedPrice)
        {
            ProductId = productId;
            LocalizedPrice = localizedPrice;
        }

        public string ProductId { get; }
        public string LocalizedPrice { get; }
    }

    /// <summary>The store stand-in hands out none: nothing is bought.</summary>
    public class InAppBillingPurchase
    {
        internal InAppBillingPurchase()
        {
        }

        public string ProductId { get; }
        public string PurchaseToken { get; }
    }

    /// <summary>
    /// Unlike the plugin's exception, this one carries no PurchaseError telling why the purchase
    /// failed.
    /// </summary>
    public class InAppBillingPurchaseException : Exception
    {
    }
}
