// Stand-in for Plugin.InAppBilling's CrossInAppBilling: the store the app talks to.
using Plugin.InAppBilling.Abstractions;

namespace Plugin.InAppBilling
{
    public static class CrossInAppBilling
    {
        public static IInAppBilling Current { get; } = new InAppBillingImplementation();

        /// <summary>
        /// For a test's own call only: the store then lists the product as owned (GetPurchasesAsync
        /// still hands it out only if the caller's verifier accepts it).
        /// </summary>
        public static void AddOwnedPurchase(string productId)
        {
            InAppBillingImplementation.AddOwned(productId);
        }
    }
}
