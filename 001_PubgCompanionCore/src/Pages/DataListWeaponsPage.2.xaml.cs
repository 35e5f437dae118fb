using DLToolkit.Forms.Controls;
using MvvmCross.Forms.Views;
using MvvmCross.Forms.Views.Attributes;
using PubgCompanion.Core.Controls;
using PubgCompanion.Core.Converters;
using PubgCompanion.Core.Extensions;
using PubgCompanion.Core.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PubgCompanion.Core.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [MvxTabbedPagePresentation(TabbedPosition.Tab, WrapInNavigationPage = false)]
    public partial class DataListWeaponsPage : MvxContentPage<DataListWeaponsViewModel>
    {
        public DataListWeaponsPage()
        {
            InitializeComponent();
        }

        private static string Translate(string key)
        {
            // Reuses the XAML markup extension from code, passing a null service provider, so it
            // gets no XAML context.
            return (string)((IMarkupExtension)new TranslateExtension { Text = key }).ProvideValue(null);
        }

        /// <summary>
        /// The loading label is added before the ad view in the same row, so the ad draws over it.
        /// </summary>
        private void InitializeComponent()
        {
            var resources = new ResourceDictionary();
            Resources = resources;
            resources.Add("WeaponHighlightConverter", new WeaponHighlightConverter());
            resources.Add("ValueDifferenceConverter", new ValueDifferenceConverter());
            resources.Add("PercentageDifferenceConverter", new PercentageDifferenceConverter());

            var commandButtonStyle = new Style(typeof(Button));

            var disabledTrigger = new Trigger(typeof(Button))
            {
                Property = VisualElement.IsEnabledProperty,
                Value = false
            };
            disabledTrigger.Setters.Add(new Setter { Property = VisualElement.BackgroundColorProperty, Value = Color.Transparent });
            commandButtonStyle.Triggers.Add(disabledTrigger);

            var enabledTrigger = new Trigger(typeof(Button))
            {
                Property = VisualElement.IsEnabledProperty,
                Value = true
            };
            enabledTrigger.Setters.Add(new Setter { Property = VisualElement.BackgroundColorProperty, Value = Color.Transparent });
            commandButtonStyle.Triggers.Add(enabledTrigger);

            commandButtonStyle.Setters.Add(new Setter { Property = VisualElement.BackgroundColorProperty, Value = Color.Transparent });
            commandButtonStyle.Setters.Add(new Setter { Property = View.MarginProperty, Value = new Thickness(0d) });
            commandButtonStyle.Setters.Add(new Setter { Property = VisualElement.HeightRequestProperty, Value = -1d });
            resources.Add("CommandButton", commandButtonStyle);

            var darkBackgroundColor = (Color)Application.Current.Resources["DarkBackgroundColor"];

            Title = Translate("DataListWeaponsPage_Title");
            BackgroundColor = darkBackgroundColor;
            Icon = "Weapon.png";

            var grid = new Grid { RowSpacing = 0d };
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1d, GridUnitType.Star) });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            var searchBar = new SearchBar();
            Grid.SetRow(searchBar, 0);
            searchBar.SetBinding(SearchBar.TextProperty, "Filter");
            searchBar.SetBinding(SearchBar.SearchCommandProperty, "SearchCommand");
            searchBar.BackgroundColor = darkBackgroundColor;
            searchBar.Placeholder = Translate("SearchBar_Placeholder");
            grid.Children.Add(searchBar);

            DataListView = new FlowListView();
            Grid.SetRow(DataListView, 1);
            DataListView.SetValue(FlowListView.FlowColumnExpandProperty, FlowColumnExpand.ProportionalFirst);
            DataListView.SetValue(FlowListView.FlowColumnMinWidthProperty, 340d);
            DataListView.SeparatorVisibility = SeparatorVisibility.None;
            DataListView.HasUnevenRows = true;
            DataListView.SetBinding(FlowListView.FlowItemsSourceProperty, "Data");
            DataListView.IsGroupingEnabled = true;
            DataListView.BackgroundColor = darkBackgroundColor;

            var groupHeaderLoader = new cb();
            var groupHeaderTemplate = new DataTemplate(groupHeaderLoader.LoadDataTemplate);
            groupHeaderLoader.parentValues = new object[] { groupHeaderTemplate, DataListView, grid, this };
            groupHeaderLoader.root = this;
            DataListView.GroupHeaderTemplate = groupHeaderTemplate;

            var columnLoader = new cc();
            var columnTemplate = new DataTemplate(columnLoader.LoadDataTemplate);
            columnLoader.parentValues = new object[] { columnTemplate, DataListView, grid, this };
            columnLoader.root = this;
            DataListView.SetValue(FlowListView.FlowColumnTemplateProperty, columnTemplate);
            grid.Children.Add(DataListView);

            AdMobView = new AdMobView();

            var loadingLabel = new Label();
            Grid.SetRow(loadingLabel, 2);
            loadingLabel.SetBinding(Label.TextProperty, new Binding("LoadingMessage", source: AdMobView));
            loadingLabel.SetBinding(VisualElement.HeightRequestProperty, new Binding("HeightRequest", source: AdMobView));
            loadingLabel.VerticalTextAlignment = TextAlignment.Center;
            loadingLabel.HorizontalTextAlignment = TextAlignment.Center;
            loadingLabel.LineBreakMode = LineBreakMode.NoWrap;
            grid.Children.Add(loadingLabel);

            Grid.SetRow(AdMobView, 2);
            AdMobView.HorizontalOptions = LayoutOptions.FillAndExpand;
            grid.Children.Add(AdMobView);

            Content = grid;
        }
    }
}
