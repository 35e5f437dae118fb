/*
 * Shows one map chosen by an identifier string. Prepare sets the title and tile database path,
 * points the entry repository at that map and records the map as complete in the settings. Each
 * time the view appears, all entries are reloaded and the per-type toggles in MapSettings are
 * rebuilt from the entry types and the stored settings. Two grouped boolean properties read and
 * set several toggle keys at once, and closing the settings popup merges the toggles back into
 * stored settings.
 */
using Acr.UserDialogs;
using Microsoft.AppCenter.Analytics;
using MvvmCross.Core.ViewModels;
using Newtonsoft.Json;
using PubgCompanion.Core.Helpers;
using PubgCompanion.Core.Model.Data;
using PubgCompanion.Core.Repositories;
using PubgCompanion.Core.Services;
using System.Collections.Generic;
using System.Linq;

namespace PubgCompanion.Core.ViewModels
{
    public class MapViewModel : MvxViewModel<string>
    {
        #region Fields

        private readonly IAppSettings _appSettings;
        private readonly IUserDialogs _userDialogs;
        private readonly IMapEntryDatabaseRepository _mapEntryDatabaseRepository;

        #endregion Fields

        #region Properties

        private string _title;
        public string Title
        {
            get { return _title; }
            private set
            {
                if (string.Equals(_title, value))
                    return;

                _title = value;
                RaisePropertyChanged(nameof(Title));
            }
        }

        private string _pathToMapTilesDatabase;
        public string PathToMapTilesDatabase
        {
            get { return _pathToMapTilesDatabase; }
            private set
            {
                if (string.Equals(_pathToMapTilesDatabase, value))
                    return;

                _pathToMapTilesDatabase = value;
                RaisePropertyChanged(nameof(PathToMapTilesDatabase));
            }
        }

        private MapEntry[] _mapEntries;
        public MapEntry[] MapEntries
        {
            get { return _mapEntries; }
            private set
            {
                if (Equals(_mapEntries, value))
                    return;

                _mapEntries = value;
                RaisePropertyChanged(nameof(MapEntries));
            }
        }

        private MapEntry _mapFocusEntry;
        public MapEntry MapFocusEntry
        {
            get { return _mapFocusEntry; }
            private set
            {
                if (Equals(_mapFocusEntry, value))
                    return;

                _mapFocusEntry = value;
                RaisePropertyChanged(nameof(MapFocusEntry));
            }
        }

        public bool ShowMapZoomSlider => _appSettings.ShowMapZoomSlider;

        public SafeDictionary<string, bool> MapSettings { get; }

        private bool _showMapSettingsPopup;
        public bool ShowMapSettingsPopup
        {
            get { return _showMapSettingsPopup; }
            private set
            {
                if (_showMapSettingsPopup == value)
                    return;

                _showMapSettingsPopup = value;
                RaisePropertyChanged(nameof(ShowMapSettingsPopup));
            }
        }

        /// <summary>
        /// True only when both loot area keys are true. Setting it writes the same value to both
        /// keys and raises changes for the dictionary and both group properties, so every bound
        /// toggle refreshes.
        /// </summary>
        public bool MapSettingsLootAreas
        {
            get { return MapSettings["high_loot_areas"] && MapSettings["mid_loot_areas"]; }
            set
            {
                if (MapSettingsLootAreas == value)
                    return;

                MapSettings["high_loot_areas"] = MapSettings["mid_loot_areas"] = value;

                RaisePropertyChanged(nameof(MapSettings));
                RaisePropertyChanged(nameof(MapSettingsMarker));
                RaisePropertyChanged(nameof(MapSettingsLootAreas));
            }
        }

        /// <summary>
        /// Same pattern over the four marker keys: it is true only when all four are true, so a
        /// single key switched off makes it false. Setting it overwrites all four keys.
        /// </summary>
        public bool MapSettingsMarker
        {
            get { return MapSettings["high_gun_loot"] && MapSettings["high_car_spawns"] && MapSettings["car_spawns"] && MapSettings["boat_spawns"]; }
            set
            {
                if (MapSettingsMarker == value)
                    return;

                MapSettings["high_gun_loot"] = MapSettings["high_car_spawns"] = MapSettings["car_spawns"] = MapSettings["boat_spawns"] = value;

                RaisePropertyChanged(nameof(MapSettings));
                RaisePropertyChanged(nameof(MapSettingsLootAreas));
                RaisePropertyChanged(nameof(MapSettingsMarker));
            }
        }

        #endregion Properties

        #region Commands

        public MvxCommand ShowMapSettingsCommand { get; }
        public MvxCommand HideMapSettingsCommand { get; }

        #endregion Commands

        public MapViewModel(IAppSettings appSettings, IUserDialogs userDialogs, IMapEntryDatabaseRepository mapEntryDatabaseRepository)
        {
            _appSettings = appSettings;
            _userDialogs = userDialogs;
            _mapEntryDatabaseRepository = mapEntryDatabaseRepository;

            MapSettings = new SafeDictionary<string, bool>(true);

            ShowMapSettingsCommand = new MvxCommand(OnShowMapSettingsCommandExecute);
            HideMapSettingsCommand = new MvxCommand(OnHideMapSettingsCommandExecute);
        }

        public override void Prepare(string parameter)
        {
            Analytics.TrackEvent("Show ViewModel", new Dictionary<string, string>
            {
                { "viewModel", $"{GetType().Name}->{parameter}" },
                { "online mode", _appSettings.UseOnlineMode.ToString() }
            });

            // Capitalises the first character only, so an identifier "desert" gives the title
            // "Desert". An empty identifier would make the index throw, so the identifier must
            // hold at least one character.
            Title = parameter[0].ToString().ToUpper() + parameter.Substring(1);
            PathToMapTilesDatabase = parameter;

            // The repository must be set to this map before ViewAppeared calls GetAll.
            _mapEntryDatabaseRepository.Setup(parameter);

            // Adding the identifier to CompleteMaps lets MapSelectionViewModel open this view
            // directly next time, as long as the map database also exists. The Contains check
            // keeps duplicates out of the list.
            var completeMaps = JsonConvert.DeserializeObject<string[]>(_appSettings.CompleteMaps).ToList();
            if (!completeMaps.Contains(parameter))
            {
                completeMaps.Add(parameter);
                _appSettings.CompleteMaps = JsonConvert.SerializeObject(completeMaps.ToArray());
            }
        }

        public override void ViewAppeared()
        {
            base.ViewAppeared();

            // firstLoad is true on every appearance, so the toggles are rebuilt from stored
            // settings each time the view shows.
            UpdateMapEntries(true);
        }

        /// <summary>
        /// Raises changes for both group properties and the dictionary, so bindings read them again
        /// after keys change outside the group setters.
        /// </summary>
        public void InvokeMapSettingsGroupChanged()
        {
            RaisePropertyChanged(nameof(MapSettingsLootAreas));
            RaisePropertyChanged(nameof(MapSettingsMarker));
            RaisePropertyChanged(nameof(MapSettings));
        }

        private void OnShowMapSettingsCommandExecute()
        {
            ShowMapSettingsPopup = true;
        }

        private void OnHideMapSettingsCommandExecute()
        {
            // Stored settings are written only when the popup closes, not on each toggle. This map's
            // keys are merged into them, so the keys of other maps keep their values.
            var storedSettings = JsonConvert.DeserializeObject<Dictionary<string, bool>>(_appSettings.MapSettings);
            foreach (var pair in MapSettings)
                storedSettings[pair.Key] = pair.Value;
            _appSettings.MapSettings = JsonConvert.SerializeObject(storedSettings);
            ShowMapSettingsPopup = false;
        }

        private void UpdateMapEntries(bool firstLoad = false)
        {
            var mapEntries = _mapEntryDatabaseRepository.GetAll().ToArray();

            if (firstLoad)
                UpdateMapSettings(mapEntries);

            // MapEntries is set after MapSettings, so the toggles are already in place when the
            // change for the entries is raised.
            MapEntries = mapEntries;
        }

        /// <summary>
        /// Keys come from the entry types on this map, and each starts as true. Stored values
        /// override only keys that exist here, so keys stored for other maps are not added.
        /// Example: types car_spawns and boat_spawns with stored {car_spawns: false, x: true} give
        /// car_spawns false and boat_spawns true, and no x key.
        /// </summary>
        private void UpdateMapSettings(MapEntry[] mapEntries)
        {
            MapSettings.Clear();

            foreach (var entries in mapEntries.GroupBy(e => e.Type))
            {
                MapSettings.Add(entries.Key, true);
            }

            foreach (var pair in JsonConvert.DeserializeObject<Dictionary<string, bool>>(_appSettings.MapSettings))
            {
                if (MapSettings.ContainsKey(pair.Key))
                {
                    MapSettings[pair.Key] = pair.Value;
                }
            }

            InvokeMapSettingsGroupChanged();
        }
    }
}
