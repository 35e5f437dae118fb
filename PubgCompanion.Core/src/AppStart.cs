using MvvmCross.Core.Navigation;
using MvvmCross.Core.ViewModels;
using PubgCompanion.Core.ViewModels;

namespace PubgCompanion.Core
{
	/// <summary>
	/// Shows the side menu and, as the detail, the first menu entry: the map selection.
	/// </summary>
	public class AppStart : IMvxAppStart
	{
		private readonly IMvxNavigationService _navigationService;

		public AppStart(IMvxNavigationService navigationService)
		{
			_navigationService = navigationService;
		}

		public void Start(object hint = null)
		{
			_navigationService.Navigate<MasterViewModel>();
			_navigationService.Navigate<MapSelectionViewModel>();
		}
	}
}
