/*
 * Detail page for LegalContentViewModel, shown in the master-detail detail pane inside a
 * navigation page, with its XAML compiled at build time.
 */
using PubgCompanion.Core.ViewModels;
using MvvmCross.Forms.Views.Attributes;
using MvvmCross.Forms.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PubgCompanion.Core.Pages
{
    [MvxMasterDetailPagePresentation(MasterDetailPosition.Detail, Position = MasterDetailPosition.Detail, WrapInNavigationPage = true)]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LegalContentPage : MvxContentPage<LegalContentViewModel>
    {
		public LegalContentPage ()
		{
			// Builds the controls declared in the matching XAML; named elements are only usable
			// after this call.
			InitializeComponent ();
		}
	}
}
