using Android.Content;
using MvvmCross.Core.ViewModels;
using MvvmCross.Forms.Droid.Platform;
using MvvmCross.Platform;
using MvvmCross.Platform.Platform;
using Plugin.Settings;
using PubgCompanion.Core;
using PubgCompanion.Core.DependencyServices;
using Xamarin.Forms;

namespace PubgCompanion.Droid
{
    /// <summary>
    /// Run by MvvmCross from the splash screen: creates MvxApp and FormsApp, and registers in Mvx
    /// what the Android side provides.
    /// </summary>
    public class Setup : MvxFormsAndroidSetup
    {
        public Setup(Context applicationContext)
            : base(applicationContext)
        { }

        protected override MvxApplication CreateApp() => new MvxApp();

        protected override Application CreateFormsApplication() => new FormsApp();

        protected override IMvxTrace CreateDebugTrace() => new DebugTrace();

        /// <summary>
        /// Registered before MvxApp.Initialize, which resolves both.
        /// </summary>
        protected override void InitializeFirstChance()
        {
            Mvx.RegisterSingleton(CrossSettings.Current);
            Mvx.RegisterSingleton(DependencyService.Get<ILocalizeService>());
        }
    }
}
