/*
 * Picks the screen for a chosen map: the map view when it can open at once, otherwise the download
 * view, each given the map identifier.
 */
using Microsoft.AppCenter.Analytics;
using MvvmCross.Core.Navigation;
using MvvmCross.Core.ViewModels;
using Newtonsoft.Json;
using PubgCompanion.Core.DependencyServices;
using PubgCompanion.Core.Services;
using System.Linq;
using System.Threading.Tasks;

namespace PubgCompanion.Core.ViewModels
{
    public class MapSelectionViewModel : MvxViewModel
    {
        private readonly IMvxNavigationService _navigationService;
        private readonly ISQLiteService _databaseService;

        public IAppSettings Settings { get; }

        public MvxAsyncCommand<string> ShowMapPageCommand { get; }

        public MapSelectionViewModel(IAppSettings appSettings, IMvxNavigationService navigationService, ISQLiteService databaseService)
        {
            _navigationService = navigationService;
            _databaseService = databaseService;
            Settings = appSettings;

            ShowMapPageCommand = new MvxAsyncCommand<string>(OnShowMapPageCommandExecute);
        }

        private async Task OnShowMapPageCommandExecute(string identifier)
        {
            // && binds tighter than ||, so online mode alone is enough. Offline, the identifier
            // must be in the JSON list CompleteMaps, which MapViewModel.Prepare fills, and the map
            // database must exist. The list is parsed again on every tap.
            if (Settings.UseOnlineMode ||
                JsonConvert.DeserializeObject<string[]>(Settings.CompleteMaps).Contains(identifier) && _databaseService.DatabaseExists(Database.Map, identifier))
            {
                await _navigationService.Navigate<MapViewModel, string>(identifier);
            }
            else
            {
                await _navigationService.Navigate<DownloadMapViewModel, string>(identifier);
            }
        }
    }
}
