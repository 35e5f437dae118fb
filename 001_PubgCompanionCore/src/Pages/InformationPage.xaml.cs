using MvvmCross.Forms.Views;
using PubgCompanion.Core.ViewModels;

using Xamarin.Forms.Xaml;

namespace PubgCompanion.Core.Pages
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class InformationPage : MvxContentPage<InformationViewModel>
	{
	}
}
