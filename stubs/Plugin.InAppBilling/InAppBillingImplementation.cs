// Stand-in for Plugin.InAppBilling's Android store where nothing was bought: products are listed
// for the ids asked, a purchase is never paid and nothing is owned. Nothing is signed and no
// signature is accepted.
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Plugin.InAppBilling.Abstractions;

namespace Plugin.InAppBilling
{
    public class InAppBillingImplementation : IInAppBilling
    {
        internal InAppBillingImplementation()
        {
        }

        public Task<bool> ConnectAsync()
        {
            return Task.FromResult(true);
        }

        public Task DisconnectAsync()
        {
            return Task.CompletedTask;
        }

        public Task<IEnumerable<InAppBillingProduct>> GetProductInfoAsync(ItemType itemType, params string[] productIds)
        {
            // This store has no prices to offer.
            IEnumerable<InAppBillingProduct> products = productIds.Select(id => new InAppBillingProduct(id, "n/a")).ToArray();
            return Task.FromResult(products);
        }

        /// <summary>The purchase is not paid: the store hands back no purchase.</summary>
        public Task<InAppBillingPurchase> PurchaseAsync(string productId, ItemType itemType, string payload, IInAppBillingVerifyPurchase verifyPurchase)
        {
            return Task.FromResult<InAppBillingPurchase>(null);
        }

        /// <summary>Nothing was bought, so nothing is consumed.</summary>
        public Task<InAppBillingPurchase> ConsumePurchaseAsync(string productId, string purchaseToken)
        {
            return Task.FromResult<InAppBillingPurchase>(null);
        }

        /// <summary>Nothing was bought: no purchases.</summary>
        public Task<IEnumerable<InAppBillingPurchase>> GetPurchasesAsync(ItemType itemType, IInAppBillingVerifyPurchase verifyPurchase)
        {
            return Task.FromResult(Enumerable.Empty<InAppBillingPurchase>());
        }

        public static class InAppBillingSecurity
        {
            /// <summary>Decodes nothing: the text comes back as it was given.</summary>
            public static string TransformString(string key, int i)
            {
                return key;
            }

            /// <summary>No signature passes.</summary>
            public static bool VerifyPurchase(string publicKey, string signedData, string signature)
            {
                return false;
            }
        }
    }
}
