/*
 * Launcher activity showing the splash layout while MvvmCross starts. It then opens
 * FormsApplicationActivity.
 */
using Android.Content;
using Android.App;
using Android.Content.PM;
using Android.OS;
using MvvmCross.Droid.Views;
using PubgCompanion.Droid;
using Xamarin.Forms;

namespace PubgCompanion.Droid
{
    /// <summary>
    /// NoHistory drops the splash from the back stack, so Back from the app does not return to it.
    /// </summary>
    [Activity(
        Label = "PUBG-Companion",
        Icon = "@mipmap/ic_launcher",
        RoundIcon = "@mipmap/ic_launcher_round",
        MainLauncher = true,
        Theme = "@style/AppTheme.Splash",
        NoHistory = true,
        ScreenOrientation = ScreenOrientation.Portrait,
        Name = "com.ZalvaVex.PubgCompanion.SplashScreen",
        Exported = true)]
    public class SplashScreen : MvxSplashScreenActivity
    {
        public SplashScreen()
            : base(Resource.Layout.SplashScreen)
        { }

		// Launches the startup task
		protected override void TriggerFirstNavigate()
		{
            // starts application
			StartActivity(typeof(FormsApplicationActivity));
            base.TriggerFirstNavigate();
        }

        protected override void OnCreate(Bundle bundle)
        {
            // Xamarin.Forms is initialized before base.OnCreate starts MvvmCross setup, so
            // Forms-based services are ready when setup uses them.
            Forms.Init(this, bundle);
            base.OnCreate(bundle);
        }
    }
}
