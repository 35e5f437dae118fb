namespace PubgCompanion.Core.Pages
{
    using MvvmCross.Forms.Views;
    using MvvmCross.Forms.Views.Attributes;
    using PubgCompanion.Core.ViewModels;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    [MvxTabbedPagePresentation(TabbedPosition.Tab, WrapInNavigationPage = false)]
    public partial class DataListWeaponsPage : MvxContentPage<DataListWeaponsViewModel>
    {
        public DataListWeaponsPage()
        {
            // Must run first, since DataListView is only set once the XAML is loaded.
            InitializeComponent();

            DataListView.GroupHeaderTemplate = new DataTemplate(() =>
            {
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

                return new ViewCell { View = stackLayout };
            });
        }

        /// <summary>
        /// Page resources win; application resources are the fallback.
        /// </summary>
        private object FindResource(string key)
        {
            object value;
            if (Resources != null && Resources.TryGetValue(key, out value))
                return value;

            return Application.Current.Resources[key];
        }
    }
}
