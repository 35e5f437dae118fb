/*
 * Positions the map page's ad view, zoom slider and settings popup around the device's safe-area
 * insets, and keeps the zoom slider and the map in step. Appearing attaches the margin-change
 * handler, an app-event subscription, the map's events and a view-model listener, and disappearing
 * detaches each of them, so the two handlers must run in pairs. Margins are recomputed at
 * construction, on appearing, on a device margin change and on an unlock event. Two flags record
 * which side started a zoom change so that the other side does not echo it back.
 */
using System;
using System.ComponentModel;

using MvvmCross.Forms.Views;
using MvvmCross.Forms.Views.Attributes;
using MvvmCross.Plugins.Messenger;
using MvvmCross.Platform;
using PubgCompanion.Core.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using MvvmCross.Core.ViewModels;
using PubgCompanion.Core.Model.Messages;
using PubgCompanion.Core.ViewModels;

namespace PubgCompanion.Core.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [MvxMasterDetailPagePresentation(MasterDetailPosition.Detail, Position = MasterDetailPosition.Detail, WrapInNavigationPage = true, NoHistory = true)]
    public partial class MapPage : MvxContentPage<MapViewModel>
    {
        private readonly IMvxMessenger _messenger;
        private readonly IAppSettings _appSettings;
        private readonly IDeviceInfoService _deviceInfo;
        /// <summary>
        /// Set on appearing and cleared on disappearing; with MvxReference.Strong the messenger
        /// keeps the handler alive until the token is unsubscribed.
        /// </summary>
        private MvxSubscriptionToken _subscriptionToken;
        /// <summary>
        /// These flags stop the slider and the map from looping through each other's change
        /// handlers.
        /// </summary>
        private bool _changeBySlider = false;
        private bool _changeByMap = false;

        public MapPage()
        {
            InitializeComponent();

            _messenger = Mvx.Resolve<IMvxMessenger>();
            _appSettings = Mvx.Resolve<IAppSettings>();
            _deviceInfo = Mvx.Resolve<IDeviceInfoService>();

            // Margins are applied here so that the first layout is correct before the page
            // appears.
            UpdateSafeAreaMargins(_deviceInfo);
        }

        private void OnPageAppearing(object sender, EventArgs e)
        {
            try
            {
                _deviceInfo.DeviceMarginsChanged += OnDeviceMarginsChanged;
                _subscriptionToken = _messenger.Subscribe<AppEvent>(appEvent =>
                {
                    // Only the unlock event with the setting now on recomputes the margins, which
                    // switches to the layout without the ad inset.
                    if(appEvent.Event == AppEvent.OccuredEvent.UnlockApp)
                    {
                        if(_appSettings.UnlockApp)
                        {
                            UpdateSafeAreaMargins(_deviceInfo);
                        }
                    }
                }, MvxReference.Strong);

                MapsuiMap.RegisterEvents();

                ViewModel.PropertyChanged += OnViewModelPropertyChanged;

                // Margin changes made while the page was hidden were not observed, because the
                // handler was detached, so the margins are refreshed here.
                UpdateSafeAreaMargins(_deviceInfo);
            }
            catch (Exception)
            {

            }
        }

        private void OnPageDisappearing(object sender, EventArgs e)
        {
            try
            {
                _deviceInfo.DeviceMarginsChanged -= OnDeviceMarginsChanged;
                ViewModel.PropertyChanged -= OnViewModelPropertyChanged;
                MapsuiMap.UnregisterEvents();

                // The token stays null if the page never appeared or if appearing threw before
                // subscribing.
                if (_subscriptionToken != null)
                {
                    _messenger.Unsubscribe<AppEvent>(_subscriptionToken);
                    _subscriptionToken = null;
                }
            }
            catch(Exception)
            {

            }
        }

        private void OnDeviceMarginsChanged(object sender, EventArgs e)
        {
            UpdateSafeAreaMargins(_deviceInfo);
        }

        private void UpdateSafeAreaMargins(IDeviceInfoService deviceInfo)
        {
            var margins = deviceInfo.GetDeviceMargins();

            // While locked, the ad view takes the bottom inset and the other views keep a fixed
            // bottom gap. Once unlocked, they take that inset themselves. With a left inset of 44
            // and a bottom inset of 34, the slider gets 59,0,59,15 while locked and 59,0,59,49
            // once unlocked.
            if(!_appSettings.UnlockApp)
            {
                AdMobView.Margin = new Thickness(margins.Left, 0, margins.Right, margins.Bottom);
                ZoomSlider.Margin = new Thickness(15 + margins.Left, 0, 15 + margins.Right, 15);
                SettingsPopupFrame.Margin = new Thickness(20 + margins.Left, 20, 20 + margins.Right, 20);
            }
            else
            {
                AdMobView.Margin = new Thickness(0);
                ZoomSlider.Margin = new Thickness(15 + margins.Left, 0, 15 + margins.Right, 15 + margins.Bottom);
                SettingsPopupFrame.Margin = new Thickness(20 + margins.Left, 20, 20 + margins.Right, 20 + margins.Bottom);
            }
        }

        private void OnZoomSliderValueChanged(object sender, ValueChangedEventArgs e)
        {
            if (sender is Slider slider && !_changeByMap)
            {
                try
                {
                    // If navigating the map raises a zoom change, OnMapZoomChanged sees this flag
                    // and returns. The finally block clears the flag even if navigation throws.
                    _changeBySlider = true;

                    MapsuiMap.NativeMap.NavigateTo(slider.Value * -1);
                    MapsuiMap.NativeMap.ViewChanged(true);
                }
                finally
                {
                    _changeBySlider = false;
                }
            }
        }

        private void OnMapZoomChanged(object sender, double zoom)
        {
            if (_changeBySlider)
            {
                return;
            }

            try
            {
                _changeByMap = true;

                // Any ValueChanged raised by this assignment is ignored by the slider handler
                // while _changeByMap is set.
                ZoomSlider.Value = zoom;
            }
            finally
            {
                _changeByMap = false;
            }
        }

        private void OnMapSettingsSwitchChanged(object sender, ToggledEventArgs e)
        {
            ViewModel.InvokeMapSettingsGroupChanged();
        }

        private void OnViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Icon layers are rebuilt when the settings object is replaced or when the popup
            // closes, but not when it opens.
            if (e.PropertyName == nameof(MapViewModel.MapSettings) ||
                (e.PropertyName == nameof(MapViewModel.ShowMapSettingsPopup) && !ViewModel.ShowMapSettingsPopup))
            {
                MapsuiMap.UpdateIconLayers();
            }
        }
    }
}
