/*
 * Wraps a Mapsui map in a Xamarin.Forms view that shows a tiled game map with loot zones, labels
 * and spawn icons drawn over it. Setting TilesDatabase builds a tile layer, either from a local
 * MBTiles database or over HTTP, and puts it at the bottom of the layer stack. Setting MapMarker
 * rebuilds the overlay layers above it, after MapSettings has filtered the entries. Zoom is
 * exposed as the negated viewport resolution, so larger values mean closer in. Once RegisterEvents
 * has run, a viewport handler keeps the zoom between limits taken from the tile resolutions and
 * reports it through ZoomChanged.
 */
using System.Collections.Generic;
using Xamarin.Forms;
using Mapsui;
using System.Runtime.CompilerServices;
using Mapsui.Layers;
using System;
using Mapsui.Geometries;
using System.Linq;
using System.Reflection;
using Mapsui.Styles;
using System.Windows.Input;
using Mapsui.Providers;
using Mapsui.UI;
using System.Collections;
using System.ComponentModel;
using BruTile.Predefined;
using BruTile.Cache;
using System.Net.Http;
using BruTile;
using BruTile.Web;
using PubgCompanion.Core.Services;
using MvvmCross.Platform;
using PubgCompanion.Core.DependencyServices;
using PubgCompanion.Core.Helpers;
using SQLite;
using System.IO;

namespace PubgCompanion.Core.Controls
{
    public class MapsuiMap : View, IDisposable
    {
        private const string ICON_BASE_PATH = "PubgCompanion.Core.Images.";

        /// <summary>
        /// Shared by every instance and keyed by marker type, so each icon bitmap is registered
        /// with Mapsui only once per process.
        /// </summary>
        private static readonly Dictionary<string, int> BitmapIds = new Dictionary<string, int>();

        public static readonly BindableProperty TilesDatabaseProperty = BindableProperty.Create(nameof(TilesDatabase), typeof(string), typeof(MapsuiMap), defaultValue: null,
            defaultBindingMode: BindingMode.OneWay, validateValue: null, propertyChanged: OnTilesDatabaseChanged, propertyChanging: null, coerceValue: null, defaultValueCreator: null);

        public static readonly BindableProperty MapMarkerProperty = BindableProperty.Create(nameof(MapMarker), typeof(IEnumerable<Model.Data.MapEntry>), typeof(MapsuiMap), defaultValue: null,
            defaultBindingMode: BindingMode.OneWay, validateValue: null, propertyChanged: OnMapMarkerChanged, propertyChanging: null, coerceValue: null, defaultValueCreator: null);

        public static readonly BindableProperty FocusMarkerProperty = BindableProperty.Create(nameof(FocusMarker), typeof(Model.Data.MapEntry), typeof(MapsuiMap), defaultValue: null,
            defaultBindingMode: BindingMode.OneWay, validateValue: null, propertyChanged: OnFocusMarkerChanged, propertyChanging: null, coerceValue: null, defaultValueCreator: null);

        /// <summary>
        /// Keys are marker types. A false value hides entries of that type when UpdateIconLayers
        /// runs. A missing key or a true value keeps them.
        /// </summary>
        public static readonly BindableProperty MapSettingsProperty = BindableProperty.Create(nameof(MapSettings), typeof(IDictionary<string, bool>), typeof(MapsuiMap), defaultValue: null,
            defaultBindingMode: BindingMode.OneWay);

        /// <summary>
        /// Read only by the info handler, which stops when no command is bound.
        /// </summary>
        public static readonly BindableProperty MapMarkerCommandProperty = BindableProperty.Create(nameof(MapMarkerCommand), typeof(ICommand), typeof(MapsuiMap), defaultValue: null,
            defaultBindingMode: BindingMode.OneWay);

        private readonly IAppSettings _appSettings;
        private readonly ISQLiteService _databaseService;

        private Map _nativeMap;
        /// <summary>
        /// Set while OnViewportChanged is clamping, so a resolution change raised during the clamp
        /// is not handled a second time.
        /// </summary>
        private bool _zoomChanging;

        public string TilesDatabase
        {
            get { return (string)GetValue(TilesDatabaseProperty); }
            set
            {
                // An equal value returns early. A new value goes through SetValue, which also runs
                // the propertyChanged callback registered for it, here OnTilesDatabaseChanged.
                if (string.Equals(TilesDatabase, value))
                    return;

                SetValue(TilesDatabaseProperty, value);
                OnPropertyChanged(nameof(TilesDatabase));
            }
        }

        public IEnumerable<Model.Data.MapEntry> MapMarker
        {
            get { return (IEnumerable<Model.Data.MapEntry>)GetValue(MapMarkerProperty); }
            set
            {
                if (Equals(MapMarker, value))
                    return;

                SetValue(MapMarkerProperty, value);
                OnPropertyChanged(nameof(MapMarker));
            }
        }

        public Model.Data.MapEntry FocusMarker
        {
            get { return (Model.Data.MapEntry)GetValue(FocusMarkerProperty); }
            set
            {
                if (Equals(FocusMarker, value))
                    return;

                SetValue(FocusMarkerProperty, value);
                OnPropertyChanged(nameof(FocusMarker));
            }
        }

        public IDictionary<string, bool> MapSettings
        {
            get { return (IDictionary<string, bool>)GetValue(MapSettingsProperty); }
            set
            {
                if (Equals(MapSettings, value))
                    return;

                SetValue(MapSettingsProperty, value);
                OnPropertyChanged(nameof(MapSettings));
            }
        }

        public ICommand MapMarkerCommand
        {
            get { return (ICommand)GetValue(MapMarkerCommandProperty); }
            set
            {
                if (Equals(MapMarkerCommand, value))
                    return;

                SetValue(MapMarkerCommandProperty, value);
                OnPropertyChanged(nameof(MapMarkerCommand));
            }
        }

        public Xamarin.Forms.Color BackColor
        {
            get
            {
                if (NativeMap == null)
                    return default(Xamarin.Forms.Color);

                // The native colour channels run from 0 to 255 and are scaled by 1/255 down to the
                // 0 to 1 range.
                var r = 0.003921569f * NativeMap.BackColor.R;
                var g = 0.003921569f * NativeMap.BackColor.G;
                var b = 0.003921569f * NativeMap.BackColor.B;
                var a = 0.003921569f * NativeMap.BackColor.A;

                return new Xamarin.Forms.Color(r, g, b, a);
            }
            set
            {
                if (EqualityComparer<Xamarin.Forms.Color>.Default.Equals(BackColor, value))
                    return;

                // Each 0 to 1 channel is scaled back to 0 to 255 and rounded by Convert.ToInt32.
                // For example, 0.5 becomes 127.5, which rounds to 128.
                var r = Convert.ToInt32(255 * value.R);
                var g = Convert.ToInt32(255 * value.G);
                var b = Convert.ToInt32(255 * value.B);
                var a = Convert.ToInt32(255 * value.A);

                NativeMap.BackColor = new Mapsui.Styles.Color(r, g, b, a);
                OnPropertyChanged(nameof(BackColor));
            }
        }

        public Map NativeMap
        {
            get { return _nativeMap; }
            private set
            {
                // BackColor and the zoom values are all read from the map, so a new map
                // re-announces them as well as itself.
                if (Equals(_nativeMap, value))
                    return;

                _nativeMap = value;
                OnPropertyChanged(nameof(BackColor));
                OnPropertyChanged(nameof(CurrentZoomValue));
                OnPropertyChanged(nameof(MinimumZoomLevel));
                OnPropertyChanged(nameof(MaximumZoomLevel));
                OnPropertyChanged(nameof(NativeMap));
            }
        }

        /// <summary>
        /// The resolution is negated so that zooming in gives a larger value. A resolution of 10
        /// gives -10 and a resolution of 5 gives -5. With no map or viewport the value is 0.
        /// </summary>
        public double CurrentZoomValue => NativeMap?.Viewport?.Resolution * -1 ?? 0;

        /// <summary>
        /// The farthest-out limit is half the coarsest resolution, negated. If the coarsest
        /// resolution is 1000, the limit is -500. With no map or resolutions the value is 0.
        /// </summary>
        public double MinimumZoomLevel => NativeMap?.Resolutions?.Max() / 2 * -1 ?? 0;

        /// <summary>
        /// The closest-in limit is the finest resolution divided by 2.5, negated. If the finest
        /// resolution is 10, the limit is -4. With no map or resolutions the value is 1.
        /// </summary>
        public double MaximumZoomLevel => NativeMap?.Resolutions?.Min() / 2.5 * -1 ?? 1;

        /// <summary>
        /// Receives the clamped zoom value, in the same negated units as CurrentZoomValue.
        /// </summary>
        public event ZoomChangedEventHandler ZoomChanged;

        public MapsuiMap()
        {
            // Both services come from the MvvmCross container, so it must be set up before this
            // control is created.
            _appSettings = Mvx.Resolve<IAppSettings>();
            _databaseService = Mvx.Resolve<ISQLiteService>();

            NativeMap = new Map();
        }

        /// <summary>
        /// Pairs with UnregisterEvents, which detaches the same two handlers.
        /// </summary>
        public void RegisterEvents()
        {
            NativeMap.Info += OnNativeMapInfo;
            NativeMap.Viewport.ViewportChanged += OnViewportChanged;

            // The direct call applies the zoom limits to the starting resolution and raises
            // ZoomChanged once, before any user interaction.
            OnViewportChanged(NativeMap, new PropertyChangedEventArgs(nameof(NativeMap.Viewport.Resolution)));
        }

        public void UnregisterEvents()
        {
            NativeMap.Info -= OnNativeMapInfo;
            NativeMap.Viewport.ViewportChanged -= OnViewportChanged;
        }

        public void UpdateIconLayers()
        {
            // Every overlay of the last build is registered for info queries and the tile layer is
            // not, so the overlays are removed from both lists, wherever the tile layer stands; with
            // no markers the method then returns.
            foreach (var layer in NativeMap.InfoLayers.ToList())
            {
                NativeMap.Layers.Remove(layer);
                NativeMap.InfoLayers.Remove(layer);
            }

            // The overlays have already been cleared at this point, so a null or empty marker set
            // leaves only the tile layer.
            if (MapMarker == null || !MapMarker.Any())
                return;

            var mapEntries = MapMarker.ToList();
            // Filtering works on a copy, so the bound MapMarker collection is never changed.
            if (MapSettings != null && MapSettings.Count > 0)
            {
                foreach (var settingsPair in MapSettings.Where(p => !p.Value))
                {
                    mapEntries.RemoveAll(e => e.Type == settingsPair.Key);
                }
            }

            var entries = mapEntries.ToArray();
            var allLayers = new List<Layer>();

            // Layers are added in this order, so zones sit lowest, labels above them and icons on
            // top. A circle layer and the label layer are added even when they hold no features.
            allLayers.AddRange(GenerateCircleZoneLayers(entries, "mid_loot_areas", Mapsui.Styles.Color.Yellow));
            allLayers.AddRange(GenerateCircleZoneLayers(entries, "high_loot_areas", Mapsui.Styles.Color.Red));
            allLayers.AddRange(GenerateLabelLayers(entries, "label"));

            allLayers.AddRange(GenerateIconLayers(entries, "boat_spawns"));
            allLayers.AddRange(GenerateIconLayers(entries, "car_spawns"));
            allLayers.AddRange(GenerateIconLayers(entries, "high_car_spawns"));
            allLayers.AddRange(GenerateIconLayers(entries, "high_gun_loot"));

            foreach (var layer in allLayers)
            {
                NativeMap.Layers.Add(layer);
                NativeMap.InfoLayers.Add(layer);
            }

            // Forces the map to redraw with the new layer set.
            NativeMap.ViewChanged(true);
        }

        private void OnNativeMapInfo(object sender, InfoEventArgs e)
        {
            // Only icon features carry an Entry attribute, so taps on labels or zone polygons stop
            // here.
            var feature = e.Feature?["Entry"];
            if (feature == null)
                return;

            var command = MapMarkerCommand;
            if (command == null)
                return;
        }

        private void OnViewportChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only resolution changes are handled. Pans and other viewport changes are ignored.
            if (string.Equals(e.PropertyName, nameof(NativeMap.Viewport.Resolution)))
            {
                if (_zoomChanging)
                    return;

                try
                {
                    _zoomChanging = true;

                    // Worked example with limits -500 and -4: a resolution of 1000 gives -1000,
                    // which is below -500, so the map navigates to resolution 500. A resolution of
                    // 2 gives -2, which is above -4, so the map navigates to resolution 4. A
                    // resolution of 100 stays unchanged.
                    var currentZoom = NativeMap.Viewport.Resolution * -1;
                    if (currentZoom < MinimumZoomLevel)
                    {
                        currentZoom = MinimumZoomLevel;
                        NativeMap.NavigateTo(currentZoom * -1);
                        NativeMap.ViewChanged(true);
                    }
                    else if (currentZoom > MaximumZoomLevel)
                    {
                        currentZoom = MaximumZoomLevel;
                        NativeMap.NavigateTo(currentZoom * -1);
                        NativeMap.ViewChanged(true);
                    }

                    // The event fires for every handled resolution change, whether or not it was
                    // clamped.
                    ZoomChanged?.Invoke(this, currentZoom);
                }
                finally
                {
                    // Cleared in finally, so an exception thrown while navigating cannot leave
                    // later zoom changes ignored.
                    _zoomChanging = false;
                }
            }
        }

        private static void OnTilesDatabaseChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            // A null database name leaves the map as it is.
            if (bindable is MapsuiMap mapsuiMap && newvalue != null)
            {
                var tileLayer = mapsuiMap.GetTileLayer(newvalue.ToString());
                tileLayer.Attribution = null;
                // The in-memory tile cache keeps between 64 and 128 tiles.
                tileLayer.MemoryCache.MaxTiles = 128;
                tileLayer.MemoryCache.MinTiles = 64;
                // The new tile layer replaces the old one at the bottom, below the overlays.
                if (mapsuiMap.NativeMap.Layers.FirstOrDefault() is TileLayer oldTileLayer)
                    mapsuiMap.NativeMap.Layers.Remove(oldTileLayer);
                mapsuiMap.NativeMap.Layers.Insert(0, tileLayer);
                // The tile layer brings the resolutions, so the zoom limits derived from them are
                // re-announced, the minimum first, as a slider needs it below its maximum.
                mapsuiMap.OnPropertyChanged(nameof(MinimumZoomLevel));
                mapsuiMap.OnPropertyChanged(nameof(MaximumZoomLevel));
                // Index 1 selects the second resolution, or the last one when there are fewer than
                // two. Dividing it by 1.75 opens the map slightly closer in than that level.
                mapsuiMap.NativeMap.NavigateTo(GetMaxVisibleResolution(mapsuiMap.NativeMap.Resolutions, true, 1) / 1.75);
            }
        }

        private TileLayer GetTileLayer(string identifier)
        {
            // HTTP tiles are used only in online mode and only when no local database exists for
            // this identifier. Otherwise the local MBTiles file at the service's path is read.
            if (_appSettings.UseOnlineMode && !_databaseService.DatabaseExists(Database.Map, identifier))
            {
                // The online source serves PNG tiles in a global Mercator schema with zoom levels
                // 0 to 6. The identifier is placed into the tile address template.
                return new TileLayer(new HttpTileSource(
                 new GlobalMercator("png", 0, 6), new TileRequest("https://tiles.example/pubg-map/" + identifier + "/{z}/{x}-{y}.png"), "PUBG Map"));
            }
            else
            {
                return new TileLayer(new MbTilesTileSource(new SQLiteConnectionString(_databaseService.GetDatabasePath(Database.Map, identifier), true)));
            }
        }

        private static void OnMapMarkerChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (bindable is MapsuiMap mapsuiMap)
            {
                // Any change to the marker set, including a change to null, rebuilds the overlays.
                mapsuiMap.UpdateIconLayers();
            }
        }

        private static void OnFocusMarkerChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            // Clearing the focus leaves the view where it is.
            if (newvalue == null)
                return;

            if (bindable is MapsuiMap mapsuiMap)
            {
                if (newvalue is Model.Data.MapEntry entry)
                {
                    mapsuiMap.NativeMap.NavigateTo(new Mapsui.Geometries.Point(entry.Longitude, entry.Latitude));
                    // Centres on the entry first, then zooms to the last resolution in the list.
                    mapsuiMap.NativeMap.NavigateTo(mapsuiMap.NativeMap.Resolutions.Last());
                }
            }
        }

        private static double GetMinVisibleResolution(IReadOnlyList<double> resolutions, bool useZoomFilter, int index = -1)
        {
            if (index < 0 || !useZoomFilter)
                return 0;

            if (resolutions.Count <= index)
            {
                return resolutions.First();
            }

            return resolutions[index];
        }

        /// <summary>
        /// With the filter off or a negative index, the result is double.MaxValue, meaning no upper
        /// bound. An index past the end falls back to the last resolution.
        /// </summary>
        private static double GetMaxVisibleResolution(IReadOnlyList<double> resolutions, bool useZoomFilter, int index = -1)
        {
            if (index < 0 || !useZoomFilter)
                return double.MaxValue;

            if (resolutions.Count <= index)
            {
                return resolutions.Last();
            }

            return resolutions[index];
        }

        /// <summary>
        /// Always returns a single layer named after the upper-cased type, for example
        /// MID_LOOT_AREAS, even when no entries match. The fill reuses the colour at alpha 64 of
        /// 255, so zones are mostly see-through behind a solid 2-wide outline.
        /// </summary>
        private IEnumerable<Layer> GenerateCircleZoneLayers(Model.Data.MapEntry[] entries, string type, Mapsui.Styles.Color color, double minVisible = 0, double maxVisible = double.MaxValue)
        {
            var result = new List<Layer>();

            var name = type.ToUpper();
            result.Add(new Layer(name)
            {
                Name = name,
                DataSource = new MemoryProvider(GetCirclePolygons(entries, type)),
                MinVisible = minVisible,
                MaxVisible = maxVisible,
                Style = new VectorStyle
                {
                    Fill = new Mapsui.Styles.Brush(new Mapsui.Styles.Color(color.R, color.G, color.B, 64)),
                    Outline = new Mapsui.Styles.Pen(color, 2)
                }
            });

            return result;
        }

        private IEnumerable<Layer> GenerateLabelLayers(Model.Data.MapEntry[] entries, string type, double minVisible = 0, double maxVisible = double.MaxValue)
        {
            var result = new List<Layer>();

            var name = type.ToUpper();
            result.Add(new Layer(name)
            {
                Name = name,
                DataSource = new MemoryProvider(GetLabelFeatures(entries, type)),
                MinVisible = minVisible,
                MaxVisible = maxVisible,
                Style = null,
            });

            return result;
        }

        private IEnumerable<Layer> GenerateIconLayers(Model.Data.MapEntry[] entries, string type, double minVisible = 0, double maxVisible = double.MaxValue)
        {
            var result = new List<Layer>();

            var name = type.ToUpper();
            var iconFeatures = GetIconFeatures(entries, type);
            // Unlike zones and labels, an icon type with no matching entries adds no layer at all.
            if (iconFeatures.Any())
            {
                var layer = new Layer(name)
                {
                    Name = name,
                    DataSource = new MemoryProvider(iconFeatures),
                    Style = GetSymbolStyle(type),
                    MinVisible = minVisible,
                    MaxVisible = maxVisible
                };
                result.Add(layer);
            }

            return result;
        }

        private IEnumerable<Polygon> GetCirclePolygons(IEnumerable<Model.Data.MapEntry> entries, string type)
        {
            var result = new List<Polygon>();

            foreach (var entry in entries.Where(e => e.Type == type))
            {
                var polygon = new Polygon();
                const int numberOfPoints = 32;

                // Runs from 0 to 32 inclusive, giving 33 vertices, so the last vertex repeats the
                // first and closes the ring. For an entry at (100, 50) with radius 10, i = 0 gives
                // (110, 50), i = 8 gives (100, 60), and i = 32 returns to about (110, 50).
                for (var i = 0; i <= numberOfPoints; i++)
                {
                    polygon.ExteriorRing.Vertices.Add(new Mapsui.Geometries.Point(
                        entry.Longitude + entry.Radius * Math.Cos(2 * Math.PI * i / numberOfPoints),
                        entry.Latitude + entry.Radius * Math.Sin(2 * Math.PI * i / numberOfPoints)));
                }
                result.Add(polygon);
            }

            return result;
        }

        private Features GetLabelFeatures(IEnumerable<Model.Data.MapEntry> entries, string type)
        {
            var result = new Features();

            foreach (var entry in entries.Where(e => e.Type == type))
            {
                var lblFeature = new Feature
                {
                    Geometry = new Mapsui.Geometries.Point(entry.Longitude, entry.Latitude),
                    ["Label"] = entry.Identifier,
                    ["Type"] = type
                };
                lblFeature.Styles.Add(new LabelStyle
                {
                    Text = entry.Name,
                    Font = { Size = 14 },
                    ForeColor = Mapsui.Styles.Color.White,
                    BackColor = null,
                    Halo = new Mapsui.Styles.Pen(Mapsui.Styles.Color.Black, 2),
                    HorizontalAlignment = LabelStyle.HorizontalAlignmentEnum.Center,
                });

                result.Add(lblFeature);
            }

            return result;
        }

        private Features GetIconFeatures(IEnumerable<Model.Data.MapEntry> entries, string type)
        {
            var result = new Features();

            foreach (var entry in entries.Where(e => e.Type == type))
            {
                var iconFeature = new Feature
                {
                    Geometry = new Mapsui.Geometries.Point(entry.Longitude, entry.Latitude),
                    ["Entry"] = entry,
                    ["Type"] = type
                };

                result.Add(iconFeature);
            }

            return result;
        }

        private SymbolStyle GetSymbolStyle(string type)
        {
            // The resource name is built from the type, for example
            // PubgCompanion.Core.Images.boat_spawns.png. Its bitmap is registered once and reused by
            // every rebuild.
            if (!BitmapIds.TryGetValue(type, out var bitmapId))
            {
                // The resource is looked up in the assembly that contains MvxApp.
                Stream markerStream = typeof(MvxApp).GetTypeInfo().Assembly.GetManifestResourceStream($"{ICON_BASE_PATH}{type}.png");
                BitmapIds[type] = bitmapId = BitmapRegistry.Instance.Register(markerStream);
            }

            // Each icon is drawn at half its bitmap size and offset 36 units on the y axis from
            // its point.
            return new SymbolStyle
            {
                BitmapId = bitmapId,
                SymbolScale = 0.5,
                SymbolOffset = new Offset(0, 36),
            };
        }

        public void Dispose()
        {
            // Clearing the map re-announces the dependent properties. Their getters then return
            // their defaults: a default colour, 0, 0 and 1.
            NativeMap = null;
        }
    }
}
