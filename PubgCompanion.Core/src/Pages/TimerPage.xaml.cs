/*
 * Keeps the timer page's content panel and ad view inside the device's safe area, based on the
 * margins reported by the device info service. Margins are applied at construction and again when
 * the page appears, when the device reports changed margins, or when an unlock event arrives. The
 * appearing and disappearing handlers are a pair: the first attaches the event handler and message
 * subscription, the second detaches them. The unlock setting decides whether the ad view or the
 * content panel takes the bottom inset.
 */
using System;
using MvvmCross.Forms.Views;
using MvvmCross.Forms.Views.Attributes;
using MvvmCross.Plugins.Messenger;
using MvvmCross.Platform;
using PubgCompanion.Core.Model.Messages;
using PubgCompanion.Core.Services;
using PubgCompanion.Core.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PubgCompanion.Core.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [MvxMasterDetailPagePresentation(MasterDetailPosition.Detail, Position = MasterDetailPosition.Detail, WrapInNavigationPage = true, NoHistory = true)]
    public partial class TimerPage : MvxContentPage<TimerViewModel>
    {
        readonly IMvxMessenger _messenger;
        readonly IAppSettings _appSettings;
        readonly IDeviceInfoService _deviceInfo;
        /// <summary>
        /// Null whenever no messenger subscription is held; set on appearing and cleared on
        /// disappearing.
        /// </summary>
        MvxSubscriptionToken _subscriptionToken;
        
        public TimerPage()
        {
            InitializeComponent();
            _messenger = Mvx.Resolve<IMvxMessenger>();
            _appSettings = Mvx.Resolve<IAppSettings>();
            _deviceInfo = Mvx.Resolve<IDeviceInfoService>();
            // Must follow InitializeComponent, since ContentPanel and AdMobView come from the
            // XAML.
            UpdateSafeAreaMargins(_deviceInfo);
        }

        private void OnPageAppearing(object sender, EventArgs e)
        {
            try
            {
                _deviceInfo.DeviceMarginsChanged += OnDeviceMarginsChanged;
                // A strong reference keeps the lambda alive while subscribed. Margins are redone
                // only when an unlock event arrives and the settings report the app unlocked.
                _subscriptionToken = _messenger.Subscribe<AppEvent>(appEvent => { if (appEvent.Event == AppEvent.OccuredEvent.UnlockApp && _appSettings.UnlockApp)  UpdateSafeAreaMargins(_deviceInfo); }, MvxReference.Strong);
                UpdateSafeAreaMargins(_deviceInfo);
            }
            catch (Exception) { }
        }

        private void OnPageDisappearing(object sender, EventArgs e)
        {
            try
            {
                _deviceInfo.DeviceMarginsChanged -= OnDeviceMarginsChanged;

                if (_subscriptionToken != null)
                {
                    _messenger.Unsubscribe<AppEvent>(_subscriptionToken);
                    // Clearing the token lets a repeated disappearing skip Unsubscribe.
                    _subscriptionToken = null;
                }
            }
            catch (Exception) { }
        }

        private void OnDeviceMarginsChanged(object sender, EventArgs e) => UpdateSafeAreaMargins(_deviceInfo);

        private void UpdateSafeAreaMargins(IDeviceInfoService deviceInfo)
        {
            var margins = deviceInfo.GetDeviceMargins();
            // If the app is locked, the ad view takes the bottom inset; if unlocked, the panel
            // takes it and the ad margin is zeroed. For margins (44, 0, 44, 34) when locked, the
            // panel padding is (44, 0, 44, 0) and the ad margin is (44, 0, 44, 34).
            if (!_appSettings.UnlockApp)
            {
                ContentPanel.Padding = new Thickness(margins.Left, 0, margins.Right, 0);
                AdMobView.Margin = new Thickness(margins.Left, 0, margins.Right, margins.Bottom);
            }
            else
            {
                ContentPanel.Padding = new Thickness(margins.Left, 0, margins.Right, margins.Bottom);
                AdMobView.Margin = new Thickness(0);
            }
        }
    }
}
