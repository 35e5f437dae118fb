// Stand-in for MvvmCross 5's Forms view presenter: finds the page of a view model, binds it and places it
// by its presentation attribute.
using System;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading.Tasks;
using MvvmCross.Core.ViewModels;
using MvvmCross.Core.Views;
using MvvmCross.Forms.Views;
using MvvmCross.Forms.Views.Attributes;
using Xamarin.Forms;

namespace MvvmCross.Forms.Presenters
{
    public class MvxFormsPagePresenter : IMvxViewPresenter
    {
        readonly Application _application;

        public MvxFormsPagePresenter(Application application) { _application = application; }

        /// <summary>
        /// In this stub, Show takes the view model already built and returns a Task, whereas the
        /// MvvmCross 5 presenter's Show takes an MvxViewModelRequest and returns nothing.
        /// </summary>
        public Task Show(MvxViewModel viewModel)
        {
            var pageType = PageTypeFor(viewModel.GetType());
            Page page;
            try
            {
                page = (Page)Activator.CreateInstance(pageType);
            }
            catch (TargetInvocationException e)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
            page.BindingContext = viewModel;

            var masterDetail = pageType.GetCustomAttribute<MvxMasterDetailPagePresentationAttribute>();
            var tabbed = pageType.GetCustomAttribute<MvxTabbedPagePresentationAttribute>();
            if (masterDetail?.Position == MasterDetailPosition.Master)
            {
                MasterDetail(page);
                return Task.CompletedTask;
            }
            if (masterDetail != null)
            {
                var root = MasterDetail(null);
                if (!masterDetail.NoHistory && root.Detail is NavigationPage navigation)
                    return navigation.PushAsync(page);
                root.Detail = masterDetail.WrapInNavigationPage ? new NavigationPage(page) : page;
                return Task.CompletedTask;
            }
            if (tabbed != null)
            {
                ShownTabbedPage().Children.Add(tabbed.WrapInNavigationPage
                    ? new NavigationPage(page) { Title = page.Title, IconImageSource = page.IconImageSource }
                    : page);
                return Task.CompletedTask;
            }
            var current = _application.MainPage is MasterDetailPage m ? m.Detail : _application.MainPage;
            return current is NavigationPage nav
                ? nav.PushAsync(page)
                : _application.MainPage.Navigation.PushModalAsync(new NavigationPage(page));
        }

        // The MasterDetailPage that is the main page, made (with placeholders) when there is none.
        MasterDetailPage MasterDetail(Page master)
        {
            if (_application.MainPage is MasterDetailPage root)
            {
                if (master != null)
                    root.Master = master;
                return root;
            }
            root = new MasterDetailPage
            {
                Master = master ?? new ContentPage { Title = " " }, // a master needs a non-empty title
                Detail = new ContentPage()
            };
            _application.MainPage = root;
            return root;
        }

        // The TabbedPage shown as the detail (or inside the detail's NavigationPage), or as the main page.
        TabbedPage ShownTabbedPage()
        {
            var page = _application.MainPage is MasterDetailPage root ? root.Detail : _application.MainPage;
            if (page is NavigationPage navigation)
                page = navigation.CurrentPage;
            return page as TabbedPage ?? throw new InvalidOperationException("No TabbedPage is shown to take a tab.");
        }

        // The page class bound to the view model type (MvxContentPage<TViewModel> or MvxTabbedPage<TViewModel>),
        // else the one named like the view model with "Page" for "ViewModel", in the view model's assembly.
        static Type PageTypeFor(Type viewModelType)
        {
            var pages = viewModelType.Assembly.GetTypes()
                .Where(t => typeof(Page).IsAssignableFrom(t) && !t.IsAbstract && !t.ContainsGenericParameters)
                .ToList();
            var name = viewModelType.Name.EndsWith("ViewModel", StringComparison.Ordinal)
                ? viewModelType.Name.Substring(0, viewModelType.Name.Length - "ViewModel".Length) + "Page"
                : null;
            return pages.FirstOrDefault(t => BindsTo(t, viewModelType))
                ?? pages.FirstOrDefault(t => t.Name == name)
                ?? throw new InvalidOperationException("No page found for " + viewModelType.FullName);
        }

        static bool BindsTo(Type pageType, Type viewModelType)
        {
            for (var b = pageType.BaseType; b != null; b = b.BaseType)
                if (b.IsGenericType
                    && (b.GetGenericTypeDefinition() == typeof(MvxContentPage<>) || b.GetGenericTypeDefinition() == typeof(MvxTabbedPage<>))
                    && b.GetGenericArguments()[0] == viewModelType)
                    return true;
            return false;
        }
    }
}
