/*
 * Drives the app's store purchases through the cross-platform in-app billing plugin: it lists the
 * unlock and tip products, buys either kind, and restores earlier unlock purchases. Each public
 * operation opens its own store connection and closes it in a finally block, so an early return or
 * a caught billing exception still disconnects. Callers get no result from the purchase and
 * restore methods; the outcome, success or a localized error text, is published as an
 * InAppPurchaseResponse on the messenger instead. Buying or restoring an unlock product goes
 * through MarkProductAsPurchased, which persists the unlock in app settings and broadcasts an
 * UnlockApp AppEvent.
 */
using MvvmCross.Plugins.Messenger;
using Plugin.InAppBilling;
using Plugin.InAppBilling.Abstractions;
using PubgCompanion.Core.Model.Messages;
using PubgCompanion.Core.Resources;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Microsoft.AppCenter.Analytics;

namespace PubgCompanion.Core.Services
{
    public class InAppPurchaseService : IInAppPurchaseService
    {
        /// <summary>
        /// Persistent settings where a successful unlock is recorded; MarkProductAsPurchased is the
        /// only writer here.
        /// </summary>
        private readonly IAppSettings _settings;
        private readonly IMvxMessenger _messenger;
        /// <summary>
        /// Passed to every PurchaseAsync and GetPurchasesAsync call, so purchases the billing
        /// plugin returns have gone through this verifier.
        /// </summary>
        private readonly IInAppBillingVerifyPurchase _verifyPurchase;

        /// <summary>
        /// These static arrays may refer to the constants declared below them because constants are
        /// resolved at compile time, not in field-initialization order.
        /// </summary>
        public static string[] AllProductIdentifiers = new[]
        {
            UNLOCK_BRONZE_IDENTIFIER,
            UNLOCK_SILVER_IDENTIFIER,
            UNLOCK_GOLD_IDENTIFIER,
            TIP_BRONZE_IDENTIFIER,
            TIP_SILVER_IDENTIFIER,
            TIP_GOLD_IDENTIFIER
        };

        public static string[] AllUnlockProductIdentifiers = new[]
        {
            UNLOCK_BRONZE_IDENTIFIER,
            UNLOCK_SILVER_IDENTIFIER,
            UNLOCK_GOLD_IDENTIFIER
        };

        public static string[] AllTipProductIdentifiers = new[]
        {
            TIP_BRONZE_IDENTIFIER,
            TIP_SILVER_IDENTIFIER,
            TIP_GOLD_IDENTIFIER
        };

        /// <summary>
        /// Every store identifier is this prefix plus a tier suffix; the unlock and tip arrays and
        /// MarkProductAsPurchased compare against the full strings.
        /// </summary>
        public const string IDENTIFIER_PREFIX = "com.zalvavex.pubgcompanion.";
        public const string UNLOCK_BRONZE_IDENTIFIER = IDENTIFIER_PREFIX + "unlockbronze";
        public const string UNLOCK_SILVER_IDENTIFIER = IDENTIFIER_PREFIX + "unlocksilver";
        public const string UNLOCK_GOLD_IDENTIFIER = IDENTIFIER_PREFIX + "unlockgold";
        public const string TIP_BRONZE_IDENTIFIER = IDENTIFIER_PREFIX + "tipbronze";
        public const string TIP_SILVER_IDENTIFIER = IDENTIFIER_PREFIX + "tipsilver";
        public const string TIP_GOLD_IDENTIFIER = IDENTIFIER_PREFIX + "tipgold";

        public InAppPurchaseService(IAppSettings settings,
                                    IMvxMessenger messenger,
                                    IInAppBillingVerifyPurchase verifyPurchase)
        {
            _settings = settings;
            _messenger = messenger;
            _verifyPurchase = verifyPurchase;
        }

        /// <summary>
        /// Returns null, not an empty list, when the store cannot be reached or raises a billing
        /// exception, so callers must check for null.
        /// </summary>
        public async Task<IEnumerable<InAppBillingProduct>> GetAllAvailableUnlockProductsAsync()
        {
            return await GetAllAvailableProductsAsync(AllUnlockProductIdentifiers);
        }

        public async Task<IEnumerable<InAppBillingProduct>> GetAllAvailableTipProductsAsync()
        {
            return await GetAllAvailableProductsAsync(AllTipProductIdentifiers);
        }

        /// <summary>
        /// Unlock products are not consumed, unlike tips, so the store keeps them as owned and
        /// RestoreUnlockAsync can find them again later.
        /// </summary>
        public async Task PurchaseUnlockAsync(string identifier)
        {
            try
            {
                IInAppBilling billing = CrossInAppBilling.Current;

                Analytics.TrackEvent("Purchase unlock started", new Dictionary<string, string>
                {
                    { "identifier", identifier }
                });
                // A failed connection publishes a store error and returns; the finally block still
                // calls DisconnectAsync.
                bool connected = await billing.ConnectAsync();
                if (!connected)
                {
                    _messenger.Publish(new InAppPurchaseResponse(this, false, AppResources.InAppPurchase_ErrorConnectingStore));
                    return;
                }

                InAppBillingPurchase purchase = await billing.PurchaseAsync(identifier, ItemType.InAppPurchase, "apppayload", _verifyPurchase);
                // A null purchase, for example when the store returns nothing, is reported as a
                // purchase error and nothing is recorded.
                if (purchase == null)
                {
                    _messenger.Publish(new InAppPurchaseResponse(this, false, AppResources.InAppPurchase_ErrorPurchasingProduct));
                    return;
                }

                // For an unlock identifier this always yields true; any other identifier, such as
                // a tip id passed by mistake, yields false and the activation error is published.
                bool success = MarkProductAsPurchased(identifier);
                if (success)
                    _messenger.Publish(new InAppPurchaseResponse(this, true, AppResources.InAppPurchase_PurchaseSuccessful));
                else
                    _messenger.Publish(new InAppPurchaseResponse(this, false, AppResources.InAppPurchase_ErrorPurchaseActivation));

                // Logged after either success or activation-error outcomes, but not after the
                // early returns above or a caught exception.
                Analytics.TrackEvent("Purchase unlock finished", new Dictionary<string, string>
                {
                    { "identifier", identifier }
                });
            }
            catch (InAppBillingPurchaseException iape)
            {
                _messenger.Publish(new InAppPurchaseResponse(this, false, iape.Message));
            }
            finally
            {
                IInAppBilling billing = CrossInAppBilling.Current;
                await billing.DisconnectAsync();
            }
        }

        public async Task PurchaseTipAsync(string identifier)
        {
            try
            {
                IInAppBilling billing = CrossInAppBilling.Current;

                Analytics.TrackEvent("Purchase tip started", new Dictionary<string, string>
                {
                    { "identifier", identifier }
                });
                bool connected = await billing.ConnectAsync();
                if (!connected)
                {
                    _messenger.Publish(new InAppPurchaseResponse(this, false, AppResources.InAppPurchase_ErrorConnectingStore));
                    return;
                }

                InAppBillingPurchase purchase = await billing.PurchaseAsync(identifier, 
                    ItemType.InAppPurchase, "apppayload", _verifyPurchase);
                if (purchase == null)
                {
                    _messenger.Publish(new InAppPurchaseResponse(this, false, AppResources.InAppPurchase_ErrorPurchasingProduct));
                    return;
                }

                // On platforms other than iOS the tip purchase is consumed right away, which lets
                // the same tip product be bought again; on iOS this step is skipped.
                if (Device.RuntimePlatform != Device.iOS)
                {
                    InAppBillingPurchase consumedPurchase = await billing.ConsumePurchaseAsync(purchase.ProductId, purchase.PurchaseToken);
                    // If consumption returns null the payment went through but is reported as an
                    // activation error rather than success.
                    if (consumedPurchase == null)
                    {
                        _messenger.Publish(new InAppPurchaseResponse(this, false, AppResources.InAppPurchase_ErrorPurchaseActivation)); ;
                        return;
                    }
                }

                _messenger.Publish(new InAppPurchaseResponse(this, true, AppResources.InAppPurchase_PurchaseSuccessful));
                Analytics.TrackEvent("Purchase tip finished", new Dictionary<string, string>
                {
                    { "identifier", identifier }
                });
            }
            catch (InAppBillingPurchaseException iape)
            {
                _messenger.Publish(new InAppPurchaseResponse(this, false, iape.Message));
            }
            finally
            {
                IInAppBilling billing = CrossInAppBilling.Current;
                await billing.DisconnectAsync();
            }
        }

        public async Task RestoreUnlockAsync()
        {
            try
            {
                IInAppBilling billing = CrossInAppBilling.Current;

                // Restoring needs no identifier: it asks the store for every owned in-app purchase
                // and activates whichever ones are unlock products.
                Analytics.TrackEvent("Restore unlock purchases");
                bool connected = await billing.ConnectAsync();
                if (!connected)
                {
                    _messenger.Publish(new InAppPurchaseResponse(this, false, AppResources.InAppPurchase_ErrorConnectingStore));
                    return;
                }

                IEnumerable<InAppBillingPurchase> purchases = await billing.GetPurchasesAsync(ItemType.InAppPurchase, _verifyPurchase);
                // An empty list is treated as a failure, so a user with nothing to restore sees
                // the restore error rather than a neutral message.
                if (purchases == null || !purchases.Any())
                {
                    _messenger.Publish(new InAppPurchaseResponse(this, false, AppResources.InAppPurchase_ErrorRestoringProducts));
                    return;
                }

                // Success means at least one returned purchase was an unlock product; e.g. a list
                // holding only an unconsumed tip marks nothing and ends in the restore-activation
                // error.
                bool success = false;
                foreach (InAppBillingPurchase purchase in purchases)
                {
                    bool purchaseSuccess = MarkProductAsPurchased(purchase.ProductId);

                    if (purchaseSuccess)
                        success = true;
                }

                if (success)
                    _messenger.Publish(new InAppPurchaseResponse(this, true, AppResources.InAppPurchase_RestoreSuccessful));
                else
                    _messenger.Publish(new InAppPurchaseResponse(this, false, AppResources.InAppPurchase_ErrorRestoreActivation));
            }
            catch (InAppBillingPurchaseException iape)
            {
                _messenger.Publish(new InAppPurchaseResponse(this, false, iape.Message));
            }
            finally
            {
                IInAppBilling billing = CrossInAppBilling.Current;
                await billing.DisconnectAsync();
            }
        }

        /// <summary>
        /// Shared by both product listings; identifiers come in as an array and are forwarded
        /// unchanged to GetProductInfoAsync.
        /// </summary>
        private async Task<IEnumerable<InAppBillingProduct>> GetAllAvailableProductsAsync(params string[] identifiers)
        {
            try
            {
                IInAppBilling billing = CrossInAppBilling.Current;
                bool connected = await billing.ConnectAsync();
                if (!connected)
                {
                    _messenger.Publish(new InAppPurchaseResponse(this, false, AppResources.InAppPurchase_ErrorConnectingStore));
                    // Returning inside try still runs the finally block, so the connection is
                    // closed before the null reaches the caller.
                    return null;
                }

                var receivedProducts = await billing.GetProductInfoAsync(ItemType.InAppPurchase, identifiers);
                return receivedProducts;
            }
            catch (InAppBillingPurchaseException iape)
            {
                _messenger.Publish(new InAppPurchaseResponse(this, false, iape.Message));
            }
            finally
            {
                IInAppBilling billing = CrossInAppBilling.Current;
                await billing.DisconnectAsync();
            }

            // Reached only after a caught billing exception, since every path through the try
            // block returns earlier.
            return null;
        }

        /// <summary>
        /// Tip identifiers and unknown ids fall through and return false without touching settings
        /// or publishing anything.
        /// </summary>
        private bool MarkProductAsPurchased(string identifier)
        {
            bool success = false;
            if (identifier == UNLOCK_BRONZE_IDENTIFIER ||
                identifier == UNLOCK_SILVER_IDENTIFIER ||
                identifier == UNLOCK_GOLD_IDENTIFIER)
            {
                // The value of an assignment expression is the assigned value, so success becomes
                // true here regardless of how the settings property stores it.
                success = _settings.UnlockApp = true;
                // Broadcast after the setting is written, so listeners reacting to UnlockApp see
                // the app already marked as unlocked.
                _messenger.Publish(new AppEvent(this, AppEvent.OccuredEvent.UnlockApp));
            }

            return success;
        }
    }
}
