/*
 * Settings screen for SettingsViewModel, shown by MvvmCross as the detail pane inside a navigation
 * page and kept out of back history.
 */
using MvvmCross.Forms.Views.Attributes;
using MvvmCross.Forms.Views;
using PubgCompanion.Core.ViewModels;
using Xamarin.Forms.Xaml;

namespace PubgCompanion.Core.Pages
{
    [MvxMasterDetailPagePresentation(
         MasterDetailPosition.Detail,
         Position = MasterDetailPosition.Detail,
         WrapInNavigationPage = true,
         NoHistory = true)]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SettingsPage : MvxContentPage<SettingsViewModel>
    {
        public SettingsPage()
        {
            // Builds the controls from the compiled XAML before anything uses them.
            InitializeComponent();
        }
    }
}
