/*
 * Async in-app billing split into unlock and tip products: both can be listed and bought by
 * identifier, but only unlocks restored.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Plugin.InAppBilling;
using Plugin.InAppBilling.Abstractions;

namespace PubgCompanion.Core.Services
{
    public interface IInAppPurchaseService
    {
        Task<IEnumerable<InAppBillingProduct>> GetAllAvailableUnlockProductsAsync();
        Task<IEnumerable<InAppBillingProduct>> GetAllAvailableTipProductsAsync();
        Task PurchaseUnlockAsync(string identifier);
        Task PurchaseTipAsync(string identifier);
        Task RestoreUnlockAsync();
    }
}
