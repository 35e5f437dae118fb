/*
 * Shows the master menu of a master-detail layout and pads its list so the title and the last item
 * clear the device's safe-area margins. The constructor resolves the device info service, rebuilds
 * the list's header and footer templates from its current margins, and repeats that rebuild each
 * time the service reports a change.
 */
using MvvmCross.Forms.Views.Attributes;
using MvvmCross.Forms.Views;
using MvvmCross.Platform;
using PubgCompanion.Core.Resources;
using PubgCompanion.Core.Services;
using PubgCompanion.Core.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PubgCompanion.Core.Pages
{
    [MvxMasterDetailPagePresentation(MasterDetailPosition.Detail, Position = MasterDetailPosition.Master, WrapInNavigationPage = false, NoHistory = true)]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MasterPage : MvxContentPage<MasterViewModel>
    {
        readonly IDeviceInfoService _deviceInfo;

        public MasterPage()
        {
            InitializeComponent();

            this._deviceInfo = Mvx.Resolve<IDeviceInfoService>();
            // Rebuilds both templates whenever the service reports new margins.
            this._deviceInfo.DeviceMarginsChanged += (sender, e) => 
            {
                UpdateSafeAreaMargins(_deviceInfo);
            };
            // Applies the current margins once, so the page is laid out correctly before any
            // change event arrives.
            UpdateSafeAreaMargins(_deviceInfo);
        }

        void UpdateSafeAreaMargins(IDeviceInfoService deviceInfo)
        {
            // The templates below capture these margins, so a rebuild replaces them to pick up new
            // values.
            var margins = deviceInfo.GetDeviceMargins();
            MenuListView.Header = AppResources.MasterMenu_Title;
            MenuListView.HeaderTemplate = new DataTemplate(() => new Grid
            {
                BackgroundColor = Color.Transparent,
                Padding = new Thickness(0),
                Margin = new Thickness(0),

                Children = {
                    new Label
                    {
                        Text = AppResources.MasterMenu_Title,
                        HorizontalOptions = LayoutOptions.Center,
                        FontAttributes = FontAttributes.Bold,
                        FontSize = 24,
                        Margin = new Thickness(0, margins.Top + 10, 0, 10)
                    }
                }
            });

            // A footer value is set so the footer template is used; the template never shows this
            // text.
            MenuListView.Footer = "Placeholder";
            MenuListView.FooterTemplate = new DataTemplate(() => new Grid
            {
                HeightRequest = margins.Bottom + 10,
                BackgroundColor = Color.Transparent
            });
        }
    }
}
