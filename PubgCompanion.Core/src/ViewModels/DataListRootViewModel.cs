/*
 * Root view model that, on its first appearance, opens six data-list tab view models and only then
 * runs the base appearance logic. Construction logs an analytics event with the runtime type name.
 * Once the loaded flag is set, later appearances skip navigation and go straight to the base call.
 */
namespace PubgCompanion.Core.ViewModels
{
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using Microsoft.AppCenter.Analytics;
    using MvvmCross.Core.Navigation;
    using MvvmCross.Core.ViewModels;

    public class DataListRootViewModel : MvxViewModel
    {
        /// <summary>
        /// Used only by ShowTabViewModels to open the tabs.
        /// </summary>
        private readonly IMvxNavigationService _navigationService;
        private bool _viewModelIsLoaded;

        public DataListRootViewModel(IMvxNavigationService navigationService)
        {
            this._navigationService = navigationService;

            // GetType gives the runtime type, so a subclass is logged under its own name.
            Analytics.TrackEvent("Show ViewModel", new Dictionary<string, string>
            {
                { "viewModel", this.GetType().Name }
            });
        }

        /// <summary>
        /// _viewModelIsLoaded is set only after every tab navigation has finished.
        /// base.ViewAppearing runs after that wait.
        /// </summary>
        public override async void ViewAppearing()
        {
            if (!this._viewModelIsLoaded)
            {
                await this.ShowTabViewModels();
                // If any navigation throws, this line is skipped and the next appearance tries
                // again.
                this._viewModelIsLoaded = true;
            }

            base.ViewAppearing();
        }
        
        private async Task ShowTabViewModels()
        {
            // Opens the six tab view models in parallel and waits for all of them.
            await Task.WhenAll(
                this._navigationService.Navigate<DataListWeaponsViewModel>(),
                this._navigationService.Navigate<DataListAmmunitionsViewModel>(),
                this._navigationService.Navigate<DataListAttachmentsViewModel>(),
                this._navigationService.Navigate<DataListItemsViewModel>(),
                this._navigationService.Navigate<DataListVehiclesViewModel>(),
                this._navigationService.Navigate<DataListEquipmentsViewModel>());
        }
    }
}
