/*
 * Backs a store screen that lists unlock and tip products from the purchase service, lets the user
 * buy one by identifier or restore earlier unlocks, and reports results through dialogs. Loading,
 * purchasing and restoring all reuse one hidden progress dialog. Each gives it a new title and
 * shows it, raises AllowExecution so bound controls disable, and in a finally block hides it and
 * raises AllowExecution again. Failures are caught and published as ErrorMessage on the messenger.
 * The subscriptions that turn those messages and InAppPurchaseResponse messages into alerts exist
 * only between ViewAppeared and ViewDisappeared. Purchased flags come from IsPurchased, which
 * depends on the UnlockApp setting.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Microsoft.AppCenter.Analytics;
using MvvmCross.Core.ViewModels;
using MvvmCross.Plugins.Messenger;
using PubgCompanion.Core.Model.Data;
using PubgCompanion.Core.Model.Messages;
using PubgCompanion.Core.Resources;
using PubgCompanion.Core.Services;

namespace PubgCompanion.Core.ViewModels
{
    public class InAppPurchasingViewModel : MvxViewModel
    {
        #region Constructors

        public InAppPurchasingViewModel(IMvxMessenger messenger, IUserDialogs userDialogs,
            IAppSettings settings, IInAppPurchaseService purchaseService)
        {
            _messenger = messenger;
            _userDialogs = userDialogs;
            _settings = settings;
            _purchaseService = purchaseService;

            // One indeterminate dialog is built here without being shown. Every long operation
            // sets its Title before calling Show, so the dialog shows the title of the most recent
            // caller.
            _progressDialog = _userDialogs.Progress(new ProgressDialogConfig
            {
                Title = AppResources.ProgressDialog_Loading,
                IsDeterministic = false,
                AutoShow = false
            });

            PurchaseCommand = new MvxAsyncCommand<string>(OnPurchaseCommandExecute);
            RestoreCommand = new MvxAsyncCommand(OnRestoreCommandExecute);

            // Records one analytics event per construction, tagged with the runtime type name, so
            // a subclass reports its own name.
            Analytics.TrackEvent("Show ViewModel", new Dictionary<string, string>
            {
                {"viewModel", GetType().Name}
            });
        }

        #endregion Constructors

        #region Fields

        private readonly IMvxMessenger _messenger;
        private readonly IUserDialogs _userDialogs;
        private readonly IAppSettings _settings;
        private readonly IInAppPurchaseService _purchaseService;
        private readonly IProgressDialog _progressDialog;

        private MvxSubscriptionToken _inAppPurchaseResponseSubscriptionToken;
        private MvxSubscriptionToken _errorMessageSubscriptionToken;

        private PurchaseableProduct[] _unlockProducts;
        private PurchaseableProduct[] _tipProducts;

        #endregion Fields

        #region Properties

        /// <summary>
        /// True when the dialog is not showing, and also when it is null, because null != true.
        /// Views bind to this to block overlapping operations.
        /// </summary>
        public bool AllowExecution => _progressDialog?.IsShowing != true;

        public bool ContainsUnlockProducts => UnlockProducts != null && UnlockProducts.Length > 0;

        public bool ContainsTipProducts => TipProducts != null && TipProducts.Length > 0;

        public PurchaseableProduct[] UnlockProducts
        {
            get { return _unlockProducts; }
            set
            {
                // Equals on arrays compares references, so assigning a newly built array always
                // raises both notifications, even when its contents match the old one.
                if (Equals(_unlockProducts, value))
                {
                    return;
                }
                _unlockProducts = value;
                RaisePropertyChanged(() => ContainsUnlockProducts);
                RaisePropertyChanged(() => UnlockProducts);
            }
        }

        public PurchaseableProduct[] TipProducts
        {
            get { return _tipProducts; }
            set
            {
                if (Equals(_tipProducts, value))
                {
                    return;
                }
                _tipProducts = value;
                RaisePropertyChanged(() => ContainsTipProducts);
                RaisePropertyChanged(() => TipProducts);
            }
        }

        #endregion Properties

        #region Commands

        public MvxAsyncCommand<string> PurchaseCommand { get; }

        public MvxAsyncCommand RestoreCommand { get; }

        #endregion Commands

        #region Methods

        public override void ViewAppearing()
        {
            base.ViewAppearing();

            //No need to wait for task to complete.
            Task.Run(async () =>
            {
                // The enclosing task is never awaited, so every exception has to be handled inside
                // it. Here each one is turned into an ErrorMessage instead of being lost.
                try
                {
                    _progressDialog.Title = AppResources.ProgressDialog_LoadingProducts;
                    _progressDialog.Show();
                    RaisePropertyChanged(() => AllowExecution);

                    var unlockProducts = await _purchaseService.GetAllAvailableUnlockProductsAsync();
                    // Each product is wrapped with its localized price and purchase flag, then
                    // sorted by its position in AllProductIdentifiers. The display order is
                    // therefore fixed by that list, not by the order the service returns.
                    UnlockProducts = unlockProducts
                        .Select(p => new PurchaseableProduct(p.ProductId, p.LocalizedPrice)
                        {
                            Purchased = IsPurchased(p.ProductId)
                        })
                        .OrderBy(p => GetProductIndex(p.Identifier)).ToArray();

                    // Tips load only after the unlock call succeeds. If that call throws,
                    // TipProducts keeps its previous value.
                    var tipProducts = await _purchaseService.GetAllAvailableTipProductsAsync();
                    TipProducts = tipProducts
                        .Select(p => new PurchaseableProduct(p.ProductId, p.LocalizedPrice)
                        {
                            Purchased = IsPurchased(p.ProductId)
                        })
                        .OrderBy(p => GetProductIndex(p.Identifier)).ToArray();
                }
                catch (Exception ex)
                {
                    _messenger.Publish(new ErrorMessage(this, ex.Message, ex));
                }
                finally
                {
                    if (_progressDialog.IsShowing)
                    {
                        _progressDialog.Hide();
                    }

                    // Raised after hiding, so bound commands re-enable whether loading succeeded
                    // or failed.
                    RaisePropertyChanged(() => AllowExecution);
                }
            });
        }

        public override void ViewAppeared()
        {
            base.ViewAppeared();

            // Strong references keep these handlers registered no matter what happens to the
            // token, so ViewDisappeared has to unsubscribe with the saved tokens. A successful
            // response uses the state title and a failed one uses the error title.
            _inAppPurchaseResponseSubscriptionToken = _messenger.SubscribeOnMainThread<InAppPurchaseResponse>(response =>
            {
                _userDialogs.AlertAsync(response.Message, response.Success ? AppResources.AlertDialog_Title_State : AppResources.AlertDialog_Title_Error, AppResources.AlertDialog_Action_OK);
            }, MvxReference.Strong);

            _errorMessageSubscriptionToken = _messenger.SubscribeOnMainThread<ErrorMessage>(error =>
            {
                _userDialogs.AlertAsync(error.Message, AppResources.AlertDialog_Title_Error, AppResources.AlertDialog_Action_OK);
            }, MvxReference.Strong);
        }

        public override void ViewDisappeared()
        {
            // Once these are removed, messages published while the view is hidden produce no
            // alerts.
            _messenger.Unsubscribe<InAppPurchaseResponse>(_inAppPurchaseResponseSubscriptionToken);
            _messenger.Unsubscribe<ErrorMessage>(_errorMessageSubscriptionToken);

            base.ViewDisappeared();
        }

        private async Task OnPurchaseCommandExecute(string identifier)
        {
            try
            {
                _progressDialog.Title = AppResources.ProgressDialog_PurchaseProduct;
                _progressDialog.Show();
                RaisePropertyChanged(() => AllowExecution);

                // The identifier is checked against the unlock list first, then the tip list. An
                // identifier in neither list starts no purchase, but the purchase flags are still
                // refreshed.
                if (InAppPurchaseService.AllUnlockProductIdentifiers.Any(id => id == identifier))
                {
                    await _purchaseService.PurchaseUnlockAsync(identifier);
                }
                else if (InAppPurchaseService.AllTipProductIdentifiers.Any(id => id == identifier))
                {
                    await _purchaseService.PurchaseTipAsync(identifier);
                }

                // Re-evaluates Purchased on the existing unlock products from the current
                // UnlockApp setting, without reloading either list.
                UpdatePurchaseState();
            }
            catch (Exception ex)
            {
                _messenger.Publish(new ErrorMessage(this, ex.Message, ex));
            }
            finally
            {
                if (_progressDialog.IsShowing)
                {
                    _progressDialog.Hide();
                }

                RaisePropertyChanged(() => AllowExecution);
            }
        }

        private async Task OnRestoreCommandExecute()
        {
            try
            {
                _progressDialog.Title = AppResources.ProgressDialog_RestoringPurchases;
                _progressDialog.Show();
                RaisePropertyChanged(() => AllowExecution);

                // Restore covers unlocks only. Afterwards the flags are recomputed the same way as
                // after a purchase.
                await _purchaseService.RestoreUnlockAsync();
                UpdatePurchaseState();
            }
            catch (Exception ex)
            {
                _messenger.Publish(new ErrorMessage(this, ex.Message, ex));
            }
            finally
            {
                if (_progressDialog.IsShowing)
                {
                    _progressDialog.Hide();
                }

                RaisePropertyChanged(() => AllowExecution);
            }
        }

        private void UpdatePurchaseState()
        {
            // UnlockProducts is null until the first load assigns it, so there is nothing to
            // update yet.
            if (UnlockProducts == null)
            {
                return;
            }

            foreach (var product in UnlockProducts)
            {
                product.Purchased = IsPurchased(product.Identifier);
            }
        }

        /// <summary>
        /// Returns the identifier's zero-based position in AllProductIdentifiers, or the list's
        /// length when it is absent, so unknown products sort after known ones. For example, with
        /// five known identifiers, the third returns 2 and an unknown one returns 5. OrderBy is
        /// stable, so several unknown products keep the order the service gave them.
        /// </summary>
        private int GetProductIndex(string identifier)
        {
            var index = 0;

            foreach (var id in InAppPurchaseService.AllProductIdentifiers)
            {
                if (identifier == id)
                {
                    return index;
                }

                index++;
            }

            return index;
        }

        /// <summary>
        /// A product counts as purchased only when it matches one of the three fixed identifiers
        /// listed here and the UnlockApp setting is on. Any other identifier yields false.
        /// </summary>
        private bool IsPurchased(string product)
        {
            return (product == "com.zalvavex.pubgcompanion.unlockbronze" || product == "com.zalvavex.pubgcompanion.unlocksilver" ||
                    product == "com.zalvavex.pubgcompanion.unlockgold") && _settings.UnlockApp;
        }
        #endregion Methods
    }
}
