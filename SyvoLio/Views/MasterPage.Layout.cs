/*
 * Builds the drawer side of the page in code: a header with the bound first name and a home tap, a
 * bound menu list, an employer picker shown by a bound flag, and a footer of links, log-out and
 * version. Bindings resolve against the autowired view model, and tap and picker events go to the
 * page's handlers.
 */
using Plugin.Media;
using Prism.Common;
using Prism.Mvvm;
using Xamarin.Forms;
using Xamarin.Essentials;
using SyvoLio.Interfaces;
using SyvoLio.ViewModels;
using SyvoLio.Resources;
using SyvoLio.Views.Popup;
using SyvoLio.Utility.CustomControl;
using Xamarin.Forms.Xaml;
using Plugin.XamarinFormsSaveOpenPDFPackage;
using Application = Xamarin.Forms.Application;

namespace SyvoLio.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MasterPage : MasterDetailPage, IViewEvent
    {
        /// <summary>
        /// Throws if the key is missing or holds another type.
        /// </summary>
        private static T GetResource<T>(string key)
        {
            return (T)Application.Current.Resources[key];
        }

        private void InitializeComponent()
        {
            ViewModelLocator.SetAutowireViewModel(this, true);
            Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.SetUseSafeArea(this, true);
            IsPresented = false;

            // Header with the user's first name and the home shortcut
            var firstNameLabel = new Label
            {
                FontFamily = GetResource<string>("Bold"),
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(20, 30, 10, 0),
                FontAttributes = FontAttributes.Bold,
                TextColor = GetResource<Color>("NavigationBarTextColor"),
                FontSize = 20
            };
            firstNameLabel.SetBinding(Label.TextProperty, "FirstName");
            Grid.SetColumn(firstNameLabel, 0);

            var homeImage = new Image
            {
                Source = "home_white",
                Margin = Device.RuntimePlatform == Device.Android
                    ? new Thickness(20, 40, 10, 20)
                    : Device.RuntimePlatform == Device.iOS
                        ? new Thickness(20, 50, 15, 20)
                        : new Thickness()
            };
            Grid.SetColumn(homeImage, 1);
            var homeTap = new TapGestureRecognizer();
            homeTap.Tapped += HomeImageTapped;
            homeImage.GestureRecognizers.Add(homeTap);

            var headerGrid = new Grid
            {
                HeightRequest = 93,
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(7, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(3, GridUnitType.Star) }
                },
                BackgroundColor = GetResource<Color>("TabBackgroundColor")
            };
            headerGrid.Children.Add(firstNameLabel);
            headerGrid.Children.Add(homeImage);

            // Menu entries
            navigationDrawerList = new ListView
            {
                VerticalOptions = LayoutOptions.Start,
                HasUnevenRows = true,
                SeparatorVisibility = SeparatorVisibility.None,
                BackgroundColor = GetResource<Color>("NavigationBarTextColor")
            };
            navigationDrawerList.SetBinding(ListView.ItemsSourceProperty, "MenuItemsSource");
            navigationDrawerList.ItemTemplate = new DataTemplate(new MenuItemTemplate { root = this }.LoadDataTemplate);

            var menuListLayout = new StackLayout();
            menuListLayout.SetBinding(VisualElement.HeightRequestProperty, "ListHeight");
            menuListLayout.Children.Add(navigationDrawerList);

            // Employer switcher
            var switchEmployerLabel = new Label
            {
                Text = AppResources.Switch_Employer,
                Style = GetResource<Style>("BoldFontStyle")
            };

            var downArrowImage = new Image
            {
                Source = "downarrow",
                WidthRequest = 25,
                Aspect = Aspect.AspectFit,
                Margin = new Thickness(0, 0, 5, 0),
                HorizontalOptions = LayoutOptions.End
            };
            Grid.SetColumn(downArrowImage, 0);

            companyPicker = new CustomPicker
            {
                HeightRequest = 40,
                Title = AppResources.Change_Company,
                FontSize = 12,
                TextColor = GetResource<Color>("AppTextColor"),
                FontFamily = GetResource<string>("Regular"),
                BackgroundColor = Color.Transparent,
                VerticalOptions = LayoutOptions.Start
            };
            Grid.SetColumn(companyPicker, 0);
            companyPicker.SetValue(CustomPicker.PlaceholderProperty, AppResources.Change_Company);
            companyPicker.SetBinding(Picker.ItemsSourceProperty, "ChangeCompanyList");
            Xamarin.Forms.PlatformConfiguration.iOSSpecific.Picker.SetUpdateMode(companyPicker, Xamarin.Forms.PlatformConfiguration.iOSSpecific.UpdateMode.WhenFinished);
            companyPicker.SelectedIndexChanged += EmployeePickerChanged;

            var pickerGrid = new Grid
            {
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Star }
                },
                BackgroundColor = GetResource<Color>("NavigationBarTextColor")
            };
            pickerGrid.Children.Add(downArrowImage);
            pickerGrid.Children.Add(companyPicker);

            var pickerFrame = new Frame
            {
                Margin = new Thickness(0, 0, 8, 0),
                Padding = new Thickness(3),
                HasShadow = false,
                BorderColor = GetResource<Color>("FrameBorderColor"),
                Content = pickerGrid
            };

            var switchEmployerLayout = new StackLayout
            {
                VerticalOptions = LayoutOptions.Start,
                Spacing = 10,
                Padding = new Thickness(30, 0, 0, 5)
            };
            switchEmployerLayout.SetBinding(VisualElement.IsVisibleProperty, "SwitchEmployerIsVisible");
            switchEmployerLayout.Children.Add(switchEmployerLabel);
            switchEmployerLayout.Children.Add(pickerFrame);

            // Footer with links, log-out and version
            termsofuse = new Label
            {
                Text = AppResources.Terms_Of_Use,
                HorizontalOptions = LayoutOptions.End,
                VerticalTextAlignment = TextAlignment.Center,
                FontSize = 12,
                TextDecorations = TextDecorations.Underline,
                FontFamily = GetResource<string>("Regular"),
                TextColor = GetResource<Color>("BlueTextColor")
            };
            Grid.SetColumn(termsofuse, 0);
            var termsTap = new TapGestureRecognizer();
            termsTap.Tapped += TermsofuseTapped;
            termsofuse.GestureRecognizers.Add(termsTap);

            var separatorLabel = new Label
            {
                Text = "|",
                HorizontalOptions = LayoutOptions.Center,
                VerticalTextAlignment = TextAlignment.Center,
                FontSize = 12,
                FontFamily = GetResource<string>("Regular"),
                TextColor = GetResource<Color>("BlueTextColor")
            };
            Grid.SetColumn(separatorLabel, 1);

            privacyStatement = new Label
            {
                Text = AppResources.Privacy_Statement,
                HorizontalOptions = LayoutOptions.Start,
                VerticalTextAlignment = TextAlignment.Center,
                FontSize = 12,
                TextDecorations = TextDecorations.Underline,
                FontFamily = GetResource<string>("Regular"),
                TextColor = GetResource<Color>("BlueTextColor")
            };
            Grid.SetColumn(privacyStatement, 2);
            var privacyTap = new TapGestureRecognizer();
            privacyTap.Tapped += PrivacyStatement_Tapped;
            privacyStatement.GestureRecognizers.Add(privacyTap);

            var linksGrid = new Grid
            {
                Margin = new Thickness(10, 0, 0, 0),
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(4, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(5, GridUnitType.Star) }
                },
                ColumnSpacing = 2
            };
            linksGrid.Children.Add(termsofuse);
            linksGrid.Children.Add(separatorLabel);
            linksGrid.Children.Add(privacyStatement);

            var logoutLabel = new Label
            {
                Text = AppResources.LogOut,
                HeightRequest = 40,
                HorizontalOptions = LayoutOptions.Center,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalOptions = LayoutOptions.Center,
                FontSize = 12,
                FontFamily = GetResource<string>("Regular"),
                TextColor = GetResource<Color>("AppTextColor")
            };

            var logoutFrame = new Frame
            {
                Margin = new Thickness(30, 20, 15, 10),
                Padding = new Thickness(5, 0, 5, 5),
                CornerRadius = 2,
                HasShadow = false,
                BackgroundColor = GetResource<Color>("NavigationBarTextColor"),
                BorderColor = GetResource<Color>("NavigationBarColor"),
                Content = logoutLabel
            };
            var logoutTap = new TapGestureRecognizer();
            logoutTap.SetBinding(TapGestureRecognizer.CommandProperty, "LogoutCommand");
            logoutFrame.GestureRecognizers.Add(logoutTap);

            var versionLabel = new Label
            {
                Margin = new Thickness(0, 0, 0, 4),
                HorizontalOptions = LayoutOptions.Center,
                FontSize = 9,
                FontFamily = GetResource<string>("Regular"),
                TextColor = GetResource<Color>("VersionTextColor")
            };
            versionLabel.SetBinding(Label.TextProperty, "VersionBuildNumber");

            var footerLayout = new StackLayout
            {
                VerticalOptions = LayoutOptions.EndAndExpand,
                Spacing = 0
            };
            footerLayout.Children.Add(linksGrid);
            footerLayout.Children.Add(logoutFrame);
            footerLayout.Children.Add(versionLabel);

            var drawerContent = new StackLayout();
            drawerContent.Children.Add(menuListLayout);
            drawerContent.Children.Add(switchEmployerLayout);
            drawerContent.Children.Add(footerLayout);

            var drawerFrame = new Frame
            {
                CornerRadius = 2,
                Margin = new Thickness(20),
                Padding = new Thickness(4),
                VerticalOptions = LayoutOptions.FillAndExpand,
                HasShadow = false,
                BackgroundColor = GetResource<Color>("NavigationBarTextColor"),
                Content = drawerContent
            };

            var masterLayout = new StackLayout
            {
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            masterLayout.Children.Add(headerGrid);
            masterLayout.Children.Add(drawerFrame);

            Master = new ContentPage
            {
                Title = "☰",
                BackgroundColor = GetResource<Color>("AppBackgroundColor"),
                IconImageSource = "Menu.png",
                Content = masterLayout
            };
        }

        private ListView navigationDrawerList;
        private CustomPicker companyPicker;
        private Label termsofuse;
        private Label privacyStatement;
        private TabbarPage page;

        /// <summary>
        /// Menu item template: the cells come from the page's CreateMenuItemCell.
        /// </summary>
        private class MenuItemTemplate
        {
            public MasterPage root;

            /// <summary>
            /// Each cell comes from the owning page, so root must be set before the list uses this
            /// template.
            /// </summary>
            public object LoadDataTemplate()
            {
                return root.CreateMenuItemCell();
            }
        }
    }
}
