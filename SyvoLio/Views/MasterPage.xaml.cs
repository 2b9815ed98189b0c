/*
 * Builds the app's main drawer shell in code. The detail area is a navigation page that wraps a
 * tab page. The company picker lists that tab page's Employers. Each drawer row is a cell built
 * here, and tapping a row sends its menu item to a command on the drawer list's binding context.
 * Drawer open and close changes are routed to MasterPageChanged.
 */
using SyvoLio.Views;
using Rg.Plugins.Popup.Enums;
using Rg.Plugins.Popup.Events;
using System.Net.Http.Headers;
using UserDialogs = Acr.UserDialogs.UserDialogs;

using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace SyvoLio.Views
{    
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MasterPage : MasterDetailPage, Interfaces.IViewEvent
    {
        
        #region Methods
        #region Public
        #region Constructors

        public MasterPage()
        {
            InitializeComponent();
            // The DataTemplate calls CreateMenuItemCell once for each row it realizes, so every
            // row gets its own views and tap recognizer.
            navigationDrawerList.ItemTemplate = new DataTemplate(CreateMenuItemCell);
            page = new TabbarPage();
            // Wrapping the tab page in a NavigationPage gives it a navigation bar. The cast
            // expects the resource to hold a Color.
            Detail = new NavigationPage(page) { BarBackgroundColor= (Color)App.Current.Resources["NavigationBarTextColor"] };
            
            // The tab page has to exist before this line, because the picker reads its items from
            // that page.
            companyPicker.ItemsSource = page.Employers;

            this.IsPresentedChanged += MasterPageChanged;
        }
      


        #endregion Constructors       
        #endregion Public

        #region Private

        private object CreateMenuItemCell()
        {
            var itemTap = new TapGestureRecognizer();
            // The "." path passes the row's own menu item as the command parameter.
            itemTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
            // Setting the list as the source makes the command come from the list's BindingContext
            // rather than from the menu item bound to the row.
            itemTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.SelectedMenuCommand", source: navigationDrawerList));

            var icon = new Image
            {
                WidthRequest = 20,
                HeightRequest = 20,
                VerticalOptions = LayoutOptions.Center
            };
            icon.SetBinding(Image.SourceProperty, new Binding("Icon"));

            var title = new Label();
            title.SetBinding(Label.TextProperty, new Binding("Title"));
            title.FontSize = 12;
            title.FontFamily = (string)App.Current.Resources["Regular"];
            title.VerticalOptions = LayoutOptions.Center;
            title.VerticalTextAlignment = TextAlignment.Center;
            title.TextColor = (Color)App.Current.Resources["AppTextColor"];

            var itemRow = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Margin = new Thickness(20, 10, 0, 5),
                Spacing = 20
            };
            itemRow.GestureRecognizers.Add(itemTap);
            itemRow.Children.Add(icon);
            itemRow.Children.Add(title);

            var separator = new BoxView
            {
                HeightRequest = 1,
                BackgroundColor = (Color)App.Current.Resources["BoxViewColor"],
                HorizontalOptions = LayoutOptions.FillAndExpand
            };

            var container = new StackLayout
            {
                HeightRequest = 50,
                BackgroundColor = (Color)App.Current.Resources["NavigationBarTextColor"]
            };
            container.Children.Add(itemRow);
            container.Children.Add(separator);

            // A fresh ViewCell is returned on every call, so rows never share views.
            return new ViewCell { View = container };
        }

        #endregion Private
        #endregion Methods
    }
}
