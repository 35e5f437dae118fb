// Stand-in for MvvmCross 5's navigation service and the view presenter interface it hands view models to.
using System;
using System.Threading.Tasks;
using MvvmCross.Core.ViewModels;
using MvvmCross.Core.Views;
using MvvmCross.Platform;
using Xamarin.Forms;

namespace MvvmCross.Core.Views
{
    // Implemented by the Forms presenter (MvvmCross.Forms), registered in Mvx by the Setup.
    public interface IMvxViewPresenter
    {
        Task Show(MvxViewModel viewModel);
    }
}

namespace MvvmCross.Core.Navigation
{
    public interface IMvxNavigationService
    {
        Task Navigate(Type viewModelType);
        Task Navigate<TViewModel>() where TViewModel : MvxViewModel;
        Task Navigate<TViewModel, TParameter>(TParameter param) where TViewModel : MvxViewModel<TParameter>;
    }

    // Builds the view model by constructor injection, prepares it with the parameter and hands it to the
    // registered IMvxViewPresenter on the main thread. The task ends when the presenter has placed the page.
    public class MvxNavigationService : IMvxNavigationService
    {
        public Task Navigate(Type viewModelType) => Show(() => (MvxViewModel)Mvx.IocConstruct(viewModelType));

        public Task Navigate<TViewModel>() where TViewModel : MvxViewModel => Navigate(typeof(TViewModel));

        public Task Navigate<TViewModel, TParameter>(TParameter param) where TViewModel : MvxViewModel<TParameter>
            => Show(() =>
            {
                var viewModel = (TViewModel)Mvx.IocConstruct(typeof(TViewModel));
                viewModel.Prepare(param);
                return viewModel;
            });

        // The view model is built on the calling thread; the page is placed on the main thread.
        static async Task Show(Func<MvxViewModel> build)
        {
            var viewModel = build();
            var presenter = Mvx.Resolve<IMvxViewPresenter>();
            if (!Device.IsInvokeRequired)
            {
                await presenter.Show(viewModel);
                return;
            }
            var shown = new TaskCompletionSource<bool>();
            Device.BeginInvokeOnMainThread(async () =>
            {
                try
                {
                    await presenter.Show(viewModel);
                    shown.SetResult(true);
                }
                catch (Exception e)
                {
                    shown.SetException(e);
                }
            });
            await shown.Task;
        }
    }
}
