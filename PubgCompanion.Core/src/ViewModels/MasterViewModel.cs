/*
 * Drives the side menu: it builds the menu items, navigates when one is selected, then clears the
 * selection and closes the master pane. Items marked locked lead to the in-app purchase view until
 * the app is unlocked. An unlock message rebuilds the list so the real targets appear. On iOS the
 * master-detail gesture is switched off when the view appears.
 */
using Microsoft.AppCenter.Analytics;
using MvvmCross.Core.Navigation;
using MvvmCross.Core.ViewModels;
using MvvmCross.Platform;
using MvvmCross.Plugins.Messenger;
using PubgCompanion.Core.DependencyServices;
using PubgCompanion.Core.Model.Messages;
using PubgCompanion.Core.Resources;
using PubgCompanion.Core.Services;
using System.Collections.Generic;
using Xamarin.Forms;

namespace PubgCompanion.Core.ViewModels
{
    public class MasterViewModel : MvxViewModel
    {
        #region Fields

        private readonly IAppSettings _settings;
        private readonly IVersionService _versionService;

        #endregion Fields

        #region Properties

        private IEnumerable<MenuItem> _menu;
        public IEnumerable<MenuItem> Menu
        {
            get { return _menu; }
            set
            {
                if (Equals(_menu, value))
                    return;

                _menu = value;
                RaisePropertyChanged(nameof(Menu));
            }
        }

        private MenuItem _selectedMenuItem;
        public MenuItem SelectedMenuItem
        {
            get { return _selectedMenuItem; }
            // After SetProperty stores a new item, the selection command runs. That command sets
            // this property back to null, which re-enters the setter and runs the command with
            // null, where it returns at once. Clearing the selection lets the same item be chosen
            // again.
            set
            {
                if (Equals(_selectedMenuItem, value))
                    return;

                if (SetProperty(ref _selectedMenuItem, value))
                    OnSelectedChangedCommand.Execute(value);
            }
        }

        #endregion Properties

        #region Commands

        public MvxCommand<MenuItem> OnSelectedChangedCommand { get; }

        #endregion Commands

        public MasterViewModel(IMvxMessenger messenger, IAppSettings settings, IMvxNavigationService navigationService, IVersionService versionService)
        {
            _settings = settings;
            _versionService = versionService;

            BuildMenu();

            OnSelectedChangedCommand = new MvxCommand<MenuItem>(item =>
            {
                if (item == null)
                    return;

                navigationService.Navigate(item.ViewModelType);

                SelectedMenuItem = null;
                
                // The master pane is closed whether the master-detail page is the main page itself
                // or the current page of a navigation page.
                if (Application.Current.MainPage is MasterDetailPage mdp)
                    mdp.IsPresented = false;
                else if (Application.Current.MainPage is NavigationPage np)
                    if (np.CurrentPage is MasterDetailPage innerMdp)
                        innerMdp.IsPresented = false;
            });

            messenger.Subscribe<AppEvent>(e =>
            {
                // The menu is rebuilt only when the unlock setting is already true, so locked
                // items then point to their real view models. MvxReference.Strong makes the
                // messenger hold this handler strongly.
                if (e.Event == AppEvent.OccuredEvent.UnlockApp && Mvx.Resolve<IAppSettings>().UnlockApp)
                    BuildMenu();
            }, MvxReference.Strong);
        }

        public override void ViewAppeared()
        {
            base.ViewAppeared();

            if (Device.RuntimePlatform == Device.iOS)
            {
                if (Application.Current.MainPage is MasterDetailPage mdp)
                    mdp.IsGestureEnabled = false;
                else if (Application.Current.MainPage is NavigationPage np)
                    if (np.CurrentPage is MasterDetailPage innerMdp)
                        innerMdp.IsGestureEnabled = false;
            }
        }

        private void BuildMenu()
        {
            // Only the data list entry is marked locked by default. The information entry carries
            // the app version as its description.
            Menu = new[]
            {
                GetMenuItem<MapSelectionViewModel>(false, "Map.png", AppResources.MapSelectionPage_Title),
                GetMenuItem<TimerViewModel>(false, "Timer.png", AppResources.TimerPage_Title),
                GetMenuItem<DataListRootViewModel>(true, "Database.png", AppResources.DataListRootPage_Title),
                GetMenuItem<SettingsViewModel>(false, "Settings.png", AppResources.SettingsPage_Title),
                GetMenuItem<InformationViewModel>(false, "Info.png", AppResources.InformationPage_Title, _versionService.GetAppVersion())
            };
        }

        private MenuItem GetMenuItem<TViewModel>(bool defaultLocked, string icon, string title, string description = null)
        {
            // Locked items keep their icon and title but lead to InAppPurchasingViewModel, and
            // their description gets a lock prefix. For example, a null description gives just the
            // lock symbol and the localized locked text, while "abc" gives that text, a colon and
            // "abc".
            if (defaultLocked && !_settings.UnlockApp)
                return new MenuItem
                {
                    Icon = icon,
                    Title = title,
                    Description = !string.IsNullOrEmpty(description) ? $"🔒 {AppResources.MasterViewModel_Locked}: " + description : $"🔒 {AppResources.MasterViewModel_Locked}",
                    ViewModelType = typeof(InAppPurchasingViewModel)
                };

            return new MenuItem
            {
                Icon = icon,
                Title = title,
                Description = description,
                ViewModelType = typeof(TViewModel)
            };
        }
    }

    /// <summary>
    /// ViewModelType is passed to the navigation service when the item is selected; Description may
    /// be null.
    /// </summary>
    public class MenuItem
    {
        public string Icon { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public System.Type ViewModelType { get; set; }
    }
}
