/*
 * Backs the information screen. It exposes the app version and three commands: one opens the
 * in-app purchase view, one has the version service open the developer's site and one opens
 * settings. An analytics event is logged when it is constructed.
 */
using Microsoft.AppCenter.Analytics;
using MvvmCross.Core.Navigation;
using MvvmCross.Core.ViewModels;
using PubgCompanion.Core.DependencyServices;
using System.Collections.Generic;

namespace PubgCompanion.Core.ViewModels
{
    public class InformationViewModel : MvxViewModel
    {
        #region Fields

        private readonly IVersionService _versionService;

        #endregion Fields

        #region Properties

        /// <summary>
        /// Read from the service on each access; no change is ever raised for it.
        /// </summary>
        public string Version => _versionService.GetAppVersion();

        #endregion Properties

        #region Commands

        public MvxCommand ShowInAppPurchasesCommand { get; }
        public MvxCommand ShowMoreFromDeveloperCommand { get; }
        public MvxCommand SettingsCommand { get; }

        #endregion Commands

        public InformationViewModel(IVersionService versionService, IMvxNavigationService navigationService)
        {
            _versionService = versionService;

            ShowInAppPurchasesCommand = new MvxCommand(async () => await navigationService.Navigate<InAppPurchasingViewModel>());
            ShowMoreFromDeveloperCommand = new MvxCommand(versionService.LaunchDeveloperSiteUrl);
            SettingsCommand = new MvxCommand(() => navigationService.Navigate<SettingsViewModel>());

            Analytics.TrackEvent("Show ViewModel", new Dictionary<string, string>
            {
                { "viewModel", GetType().Name }
            });
        }
    }
}
