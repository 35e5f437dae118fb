/*
 * Builds, in code, a page that lists weapons as cards in a grouped, multi-column list, with a
 * search bar above it and an ad banner below it. InitializeComponent creates the layout, the page
 * resources and the two view fields, so the constructor calls it before setting the group header
 * template. Cards are built per item by CreateWeaponCard, which reads its converters from the page
 * resources added in InitializeComponent. The list's left and right safe-area insets, and the
 * banner's while the app is locked, are updated from IDeviceInfoService at start, on each margin
 * change and on the unlock event.
 */
using System;
using DLToolkit.Forms.Controls;
using MvvmCross.Forms.Views;
using MvvmCross.Forms.Views.Attributes;
using MvvmCross.Platform;
using MvvmCross.Plugins.Messenger;
using PubgCompanion.Core.Controls;
using PubgCompanion.Core.Converters;
using PubgCompanion.Core.Extensions;
using PubgCompanion.Core.Model.Messages;
using PubgCompanion.Core.Services;
using PubgCompanion.Core.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PubgCompanion.Core.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [MvxTabbedPagePresentation(TabbedPosition.Tab, WrapInNavigationPage = false)]
    public partial class DataListWeaponsPage : MvxContentPage<DataListWeaponsViewModel>
    {
        /// <summary>
        /// Null until InitializeComponent assigns it, like AdMobView below.
        /// </summary>
        private FlowListView DataListView;
        private AdMobView AdMobView;

		public DataListWeaponsPage()
        {
            // Must run first, since DataListView is only set once the page is built.
            InitializeComponent();

            // Each header row shows the group key's category in bold, followed by its short form.
            DataListView.GroupHeaderTemplate = new DataTemplate(() =>
            {
                // The background colour is looked up each time a header is built, from the page
                // resources first and then from the application resources.
                var stackLayout = new StackLayout
                {
                    BackgroundColor = (Color)FindResource("DarkBackgroundColor"),
                    Orientation = StackOrientation.Horizontal,
                    Margin = new Thickness(0),
                    Padding = new Thickness(10, 0)
                };

                var lbCategory = new Label { VerticalOptions = LayoutOptions.Center, FontAttributes = FontAttributes.Bold };
                // Each header's binding context is the group, so the path goes through its Key.
                lbCategory.SetBinding(Label.TextProperty, "Key.Category");
                stackLayout.Children.Add(lbCategory);

                var lbCategoryShort = new Label { VerticalOptions = LayoutOptions.Center };
                // StringFormat "({0})" wraps the short form in brackets, e.g. "AR" shows as
                // "(AR)".
                lbCategoryShort.SetBinding(Label.TextProperty, new Binding("Key.ShortCategory", BindingMode.Default, null, null, "({0})"));
                stackLayout.Children.Add(lbCategoryShort);

                // A list group header has to be a cell, so the row is wrapped in a ViewCell.
                return new ViewCell { View = stackLayout };
            });

            // Resolved once and captured by both handlers below and by the first margin update.
            var deviceInfo = Mvx.Resolve<IDeviceInfoService>();

            // A strong reference keeps this handler alive even though the returned token is not
            // kept.
            Mvx.Resolve<IMvxMessenger>().Subscribe<AppEvent>(e =>
            {
                // The setting is read again, so an unlock event re-applies the margins only when
                // the app is actually unlocked.
                if (e.Event == AppEvent.OccuredEvent.UnlockApp && Mvx.Resolve<IAppSettings>().UnlockApp)
                {
                    UpdateSafeAreaMargins(deviceInfo);
                }
            }, MvxReference.Strong);

            deviceInfo.DeviceMarginsChanged += (object sender, EventArgs e) =>
            {
                UpdateSafeAreaMargins(deviceInfo);
            };

            // Apply the current insets now, since the handlers only run on later changes.
            UpdateSafeAreaMargins(deviceInfo);
        }

        /// <summary>
        /// Reads the current insets each time, so it can run at any moment. For example, insets of
        /// 44 on the left and 34 on the right give the list a margin of (44, 0, 34, 0).
        /// </summary>
        void UpdateSafeAreaMargins(IDeviceInfoService deviceInfo)
        {
            var margins = deviceInfo.GetDeviceMargins();

            // While the app is locked the banner also gets the side insets; once unlocked it is
            // left unchanged.
            if (!Mvx.Resolve<IAppSettings>().UnlockApp)
            {
                AdMobView.Margin = new Thickness(margins.Left, 0, margins.Right, 0);
            }

            // Only the left and right insets are applied; top and bottom are always zero.
            DataListView.Margin = new Thickness(margins.Left, 0, margins.Right, 0);
        }

        private static string Translate(string key)
        {
            // Reuses the XAML markup extension from code, passing a null service provider, so it
            // gets no XAML context.
            return (string)new TranslateExtension { Text = key }.ProvideValue(null);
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

            var columnTemplate = new DataTemplate(CreateWeaponCard);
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

        /// <summary>
        /// One weapon card, like the cards of the other lists. While two weapons are picked, each
        /// stat also shows its difference to the other weapon, coloured by WeaponHighlightConverter.
        /// Tapping the card picks the weapon.
        /// </summary>
        private View CreateWeaponCard()
        {
            // These are the page resources added in InitializeComponent, so no card can be built
            // before it has run.
            var highlightConverter = (IValueConverter)Resources["WeaponHighlightConverter"];
            var valueConverter = (IValueConverter)Resources["ValueDifferenceConverter"];
            var percentageConverter = (IValueConverter)Resources["PercentageDifferenceConverter"];

            var grid = new Grid();
            // Nine rows: name, category, description, five stat lines and the ammo line. The image
            // in column 0 spans all of them.
            for (var row = 0; row < 9; row++)
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            var image = new DatabaseImage { WidthRequest = 72, HeightRequest = 72, Margin = new Thickness(0, 5) };
            image.SetBinding(DatabaseImage.DatabaseSourceProperty, "Image");
            grid.Children.Add(image, 0, 0);
            Grid.SetRowSpan(image, 9);

            // Centred label in column 1, coloured by the highlight converter, which gets the whole
            // item with "Text" as its parameter.
            Label AddLabel(int row, string path, double fontSize, FontAttributes attributes = FontAttributes.None)
            {
                var label = new Label { FontSize = fontSize, FontAttributes = attributes, HorizontalOptions = LayoutOptions.Center };
                label.SetBinding(Label.TextProperty, path);
                label.SetBinding(Label.TextColorProperty, new Binding(".", converter: highlightConverter, converterParameter: "Text"));
                grid.Children.Add(label, 1, row);
                return label;
            }

            AddLabel(0, "Name", 14, FontAttributes.Bold);
            AddLabel(1, "Category", 12);
            AddLabel(2, "Description", 12).LineBreakMode = LineBreakMode.WordWrap;

            // Paths are derived from the stat name. For "Damage", the value binds to Damage, the
            // differences bind to DamageDifference and DamagePercentageDifference, and the caption
            // uses the key "DataListWeaponsPage_Label_Damage". The whole line is hidden while
            // hasPath is false.
            void AddStat(int row, string stat, string hasPath)
            {
                var line = new StackLayout { Orientation = StackOrientation.Horizontal };
                line.SetBinding(IsVisibleProperty, hasPath);
                line.Children.Add(new Label { Text = Translate("DataListWeaponsPage_Label_" + stat), FontSize = 12, FontAttributes = FontAttributes.Bold });

                var value = new Label { FontSize = 12 };
                value.SetBinding(Label.TextProperty, stat);
                value.SetBinding(Label.TextColorProperty, new Binding(".", converter: highlightConverter, converterParameter: "Text"));
                line.Children.Add(value);

                // First the absolute difference, then the percentage. Both are visible only while
                // ShouldCompare is true, and both pass the stat name to the highlight converter
                // instead of "Text".
                foreach (var difference in new[] { new Binding(stat + "Difference", converter: valueConverter), new Binding(stat + "PercentageDifference", converter: percentageConverter) })
                {
                    var label = new Label { FontSize = 12 };
                    label.SetBinding(Label.TextProperty, difference);
                    label.SetBinding(Label.TextColorProperty, new Binding(".", converter: highlightConverter, converterParameter: stat));
                    label.SetBinding(IsVisibleProperty, "ShouldCompare");
                    line.Children.Add(label);
                }

                grid.Children.Add(line, 1, row);
            }

            AddStat(3, "Damage", "HasDamage");
            AddStat(4, "Range", "HasRange");
            AddStat(5, "Capacity", "HasCapacity");
            AddStat(6, "MagazineSize", "HasMagazineSize");
            AddStat(7, "AttachmentSlots", "HasAttachmentSlots");

            // The ammo type has no difference labels, so it is built here rather than through
            // AddStat.
            var ammoType = new StackLayout { Orientation = StackOrientation.Horizontal };
            ammoType.SetBinding(IsVisibleProperty, "HasAmmoType");
            ammoType.Children.Add(new Label { Text = Translate("DataListWeaponsPage_Label_AmmoType"), FontSize = 12, FontAttributes = FontAttributes.Bold });
            var ammoTypeValue = new Label { FontSize = 12 };
            ammoTypeValue.SetBinding(Label.TextProperty, "AmmoType");
            ammoTypeValue.SetBinding(Label.TextColorProperty, new Binding(".", converter: highlightConverter, converterParameter: "Text"));
            ammoType.Children.Add(ammoTypeValue);
            grid.Children.Add(ammoType, 1, 8);

            // A width of 324 plus a margin of 8 on each side makes 340, the minimum column width
            // set on the list.
            var card = new Frame { WidthRequest = 324, HorizontalOptions = LayoutOptions.Center, Margin = 8, Padding = 10, CornerRadius = 5, Content = grid };
            // Uses the same converter with no parameter, so the whole card's colour depends on the
            // item.
            card.SetBinding(BackgroundColorProperty, new Binding(".", converter: highlightConverter));

            var tap = new TapGestureRecognizer();
            // The binding context of a card is the weapon item, so the command is bound through
            // the page's view model instead, with the item itself as the parameter.
            tap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("ViewModel.SelectWeaponCommand", source: this));
            tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, ".");
            card.GestureRecognizers.Add(tap);

            return card;
        }

        /// <summary>
        /// Page resources win; application resources are the fallback.
        /// </summary>
        private object FindResource(string key)
        {
            object value;
            // Resources may be null when no page dictionary has been assigned yet, and the lookup
            // then goes straight to the application.
            if (Resources != null && Resources.TryGetValue(key, out value))
                return value;

            return Application.Current.Resources[key];
        }
    }
}
