/*
 * A page whose binding context is UsedSoftwareViewModel; MvvmCross shows it as the detail of the
 * side-menu page, wrapped in a navigation page, with its XAML compiled at build.
 */
using PubgCompanion.Core.ViewModels;
using MvvmCross.Forms.Views.Attributes;
using MvvmCross.Forms.Views;
using Xamarin.Forms.Xaml;

namespace PubgCompanion.Core.Pages
{
    [MvxMasterDetailPagePresentation(MasterDetailPosition.Detail, Position = MasterDetailPosition.Detail, WrapInNavigationPage = true)]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UsedSoftwarePage : MvxContentPage<UsedSoftwareViewModel>
    {
        public UsedSoftwarePage()
        {
            InitializeComponent();
        }
    }
}
