// Stand-in for MvvmCross 5's Forms application and pages: the page's ViewModel is its BindingContext, and
// its appearing/disappearing reach the view model.
using MvvmCross.Core.ViewModels;
using Xamarin.Forms;

namespace MvvmCross.Forms.Platform
{
    public class MvxFormsApplication : Application
    {
    }
}

namespace MvvmCross.Forms.Views
{
    public class MvxContentPage<TViewModel> : ContentPage where TViewModel : MvxViewModel
    {
        public TViewModel ViewModel
        {
            get => BindingContext as TViewModel;
            set => BindingContext = value;
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            OnPropertyChanged(nameof(ViewModel));
        }

        protected override void OnAppearing()
        {
            ViewModel?.ViewAppearing();
            base.OnAppearing();
            ViewModel?.ViewAppeared();
        }

        protected override void OnDisappearing()
        {
            // In this stub only ViewDisappeared reaches the view model, whereas MvvmCross 5 pages
            // also call ViewDisappearing.
            base.OnDisappearing();
            ViewModel?.ViewDisappeared();
        }
    }

    public class MvxTabbedPage<TViewModel> : TabbedPage where TViewModel : MvxViewModel
    {
        public TViewModel ViewModel
        {
            get => BindingContext as TViewModel;
            set => BindingContext = value;
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            OnPropertyChanged(nameof(ViewModel));
        }

        protected override void OnAppearing()
        {
            ViewModel?.ViewAppearing();
            base.OnAppearing();
            ViewModel?.ViewAppeared();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            ViewModel?.ViewDisappeared();
        }
    }
}
