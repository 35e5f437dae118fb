/*
 * Reserves vertical space for a banner ad and shrinks to zero height once the app is unlocked. The
 * unlock flag comes from IAppSettings, resolved through MvvmCross when the control is built. The
 * view then listens on the messenger for AppEvent messages so it can collapse later. AdSize and
 * LoadingMessage store strings and raise PropertyChanged only when the new value differs from the
 * old one ignoring case.
 */
using MvvmCross.Platform;
using MvvmCross.Plugins.Messenger;
using PubgCompanion.Core.Model.Messages;
using PubgCompanion.Core.Services;
using Xamarin.Forms;

namespace PubgCompanion.Core.Controls
{
    public class AdMobView : ContentView
    {
        #region Constructors

        public AdMobView()
        {
            var appSettings = Mvx.Resolve<IAppSettings>();

            if (!appSettings.UnlockApp)
            {
                // While the app is locked, phones get 60 units of height and every other idiom
                // gets 90.
                HeightRequest = Device.Idiom == TargetIdiom.Phone ? 60 : 90;
            }
            else
            {
                HeightRequest = 0;
            }

            // The token returned by Subscribe is discarded, so MvxReference.Strong is what keeps
            // this handler registered. A weak subscription would lapse once the unreferenced token
            // was collected.
            Mvx.Resolve<IMvxMessenger>().Subscribe<AppEvent>((e) =>
            {
                // The collapse needs both the event kind and the stored setting. An UnlockApp
                // event while UnlockApp is still false leaves the height unchanged.
                if (e.Event == AppEvent.OccuredEvent.UnlockApp && appSettings.UnlockApp)
                {
                    HeightRequest = 0;
                    // Requests a fresh layout so the zero height is applied right away.
                    ForceLayout();
                }
            }, MvxReference.Strong);
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// The ad unit id of the banner.
        /// </summary>
        public const string _AdMobBannerKey = "<admob-banner-ad-unit-id>";

        public string AdSize
        {
            get
            {
                return _adSize;
            }
            set
            {
                // Values that differ only in letter case count as equal, so they are neither
                // stored nor announced.
                if (string.Equals(_adSize, value, System.StringComparison.OrdinalIgnoreCase))
                {
                    return;
                }

                _adSize = value;
                OnPropertyChanged(nameof(AdSize));
            }
        }

        public string LoadingMessage
        {
            get
            {
                return _loadingMessage;
            }
            set
            {
                if (string.Equals(_loadingMessage, value, System.StringComparison.OrdinalIgnoreCase))
                {
                    return;
                }

                _loadingMessage = value;
                OnPropertyChanged(nameof(LoadingMessage));
            }
        }

        #endregion

        #region Variables

        /// <summary>
        /// The default text comes from the app's resource strings.
        /// </summary>
        private string _loadingMessage = PubgCompanion.Core.Resources.AppResources.LoadingAds_Text;
        private string _adSize;

        #endregion
    }
}
