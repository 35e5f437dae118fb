// Stand-in for Plugin.InAppBilling's Android store: products are listed for the ids asked, a
// purchase is never paid, and only purchases a test added are owned. Nothing is signed and no
// signature is accepted.
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Plugin.InAppBilling.Abstractions;

namespace Plugin.InAppBilling
{
    public class InAppBillingImplementation : IInAppBilling
    {
        private static readonly List<InAppBillingPurchase> Owned = new List<InAppBillingPurchase>();

        internal InAppBillingImplementation()
        {
        }

        internal static void AddOwned(string productId)
        {
            lock (Owned)
                Owned.Add(new InAppBillingPurchase(productId, productId + ".token"));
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

        public Task<InAppBillingPurchase> ConsumePurchaseAsync(string productId, string purchaseToken)
        {
            lock (Owned)
            {
                var purchase = Owned.FirstOrDefault(p => p.ProductId == productId && p.PurchaseToken == purchaseToken);
                if (purchase != null)
                    Owned.Remove(purchase);
                return Task.FromResult(purchase);
            }
        }

        /// <summary>The owned purchases that the caller's verifier accepts (the store signs nothing).</summary>
        public async Task<IEnumerable<InAppBillingPurchase>> GetPurchasesAsync(ItemType itemType, IInAppBillingVerifyPurchase verifyPurchase)
        {
            InAppBillingPurchase[] owned;
            lock (Owned)
                owned = Owned.ToArray();

            var accepted = new List<InAppBillingPurchase>();
            foreach (var purchase in owned)
            {
                var signedData = $"{{\"productId\":\"{purchase.ProductId}\",\"purchaseToken\":\"{purchase.PurchaseToken}\"}}";
                if (verifyPurchase == null || await verifyPurchase.VerifyPurchase(signedData, string.Empty, purchase.ProductId, purchase.PurchaseToken))
                    accepted.Add(purchase);
            }
            return accepted;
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
