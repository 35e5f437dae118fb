using Acr.UserDialogs;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using MvvmCross.Forms.Droid.Views;
using MvvmCross.Platform;
using Plugin.CurrentActivity;
using PubgCompanion.Core.Services;

namespace PubgCompanion.Droid
{
    /// <summary>
    /// Hosts FormsApp, started by the splash screen.
    /// </summary>
    [Activity(ScreenOrientation = ScreenOrientation.Portrait)]
    public class FormsApplicationActivity : MvxFormsAppCompatActivity
    {
        /// <summary>
        /// Dialogs and the current activity are set up before FormsApp is loaded. KeepScreenActive is
        /// read only here, so a change applies at the next start.
        /// </summary>
        protected override void OnCreate(Bundle bundle)
        {
            UserDialogs.Init(this);
            CrossCurrentActivity.Current.Init(this, bundle);
            base.OnCreate(bundle);

            if (Mvx.Resolve<IAppSettings>().KeepScreenActive)
            {
                Window.AddFlags(WindowManagerFlags.KeepScreenOn);
            }

            var metrics = Resources.DisplayMetrics;
            Mvx.Resolve<IDeviceInfoService>().SetDeviceValues(new Xamarin.Forms.Thickness(0), metrics.WidthPixels / metrics.Density, metrics.HeightPixels / metrics.Density);
        }
    }
}
