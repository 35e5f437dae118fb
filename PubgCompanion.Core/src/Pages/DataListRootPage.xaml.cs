/*
 * Tabbed page bound to DataListRootViewModel, which MvvmCross shows as the detail pane of a
 * master-detail layout, inside a navigation page.
 */
using MvvmCross.Forms.Views.Attributes;
using MvvmCross.Forms.Views;

using PubgCompanion.Core.ViewModels;
using PubgCompanion.Core.Extensions;

using Xamarin.Forms.Xaml;

namespace PubgCompanion.Core.Pages
{
    [MvxMasterDetailPagePresentation(
        MasterDetailPosition.Detail,
        Position = MasterDetailPosition.Detail,
        WrapInNavigationPage = true,
        NoHistory = true)]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DataListRootPage : MvxTabbedPage<DataListRootViewModel>
    {
        public DataListRootPage()
        {
            // Builds the compiled XAML layout; it must run before any named element is used.
            InitializeComponent();
        }
    }
}
