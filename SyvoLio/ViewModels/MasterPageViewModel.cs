/*
 * Drives the app's side menu: it builds the menu entries, turns a tapped entry into navigation,
 * and runs logout. The menu command closes the flyout and stores the current tab index in
 * ExtensionUtility.tabbarIndex before navigating. Logout and page disappearance both go through
 * ClearApplicationStoreCache. That method wipes Application.Current.Properties but keeps the
 * biometric flag and employee id, and it resets the shared ExtensionUtility state. While the page
 * is visible, a "Timeout" message from MessagingCenter can start a full logout or just an OpenID
 * sign-out. The subscription is made in OnAppearing and removed in OnDisappearing.
 */
using SyvoLio.Interfaces;
using Prism.AppModel;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Acr.UserDialogs;
using Xamarin.Forms;
using SyvoLio.Utility;
using SyvoLio.Views;
using SyvoLio.Services;
using SyvoLio.Resources;

namespace SyvoLio.ViewModels
{
    /// <summary>
    /// Implements IPageLifecycleAware so that Prism calls OnAppearing and OnDisappearing, which
    /// manage the timeout subscription.
    /// </summary>
    public class MasterPageViewModel : ViewModelBase, IPageLifecycleAware
    {
        private readonly INavigationService navigationService;
        private readonly IRestService restService;
        private readonly IPageDialogService pageDialogService;
        private readonly IDependencyService dependencyService;
        private readonly IOpenIDOperation openIDOperation;
        private readonly IUserDialogs userDialogs;

        private bool switchEmployerIsVisible;
        public bool SwitchEmployerIsVisible
        {
            get { return switchEmployerIsVisible; }
            set { SetProperty(ref switchEmployerIsVisible, value); }
        }

        private string listHeight;
        public string ListHeight
        {
            get { return listHeight; }
            set { SetProperty(ref listHeight, value); }
        }

        private List<MasterPageList> menuItemsSource;
        public List<MasterPageList> MenuItemsSource
        {
            get { return menuItemsSource; }
            set { SetProperty(ref menuItemsSource, value); }
        }

        private System.Collections.ObjectModel.ObservableCollection<string> changeCompanyList;
        public System.Collections.ObjectModel.ObservableCollection<string> ChangeCompanyList
        {
            get { return changeCompanyList; }
            set { SetProperty(ref changeCompanyList, value); }
        }

        private int comapnySelectedIndex;
        public int ComapnySelectedIndex
        {
            get { return comapnySelectedIndex; }
            set { SetProperty(ref comapnySelectedIndex, value); }
        }

        private string comapnySelectedItem;
        public string ComapnySelectedItem
        {
            get { return comapnySelectedItem; }
            set { SetProperty(ref comapnySelectedItem, value); }
        }

        private string versionBuildNumber;
        public string VersionBuildNumber
        {
            get { return versionBuildNumber; }
            set { SetProperty(ref versionBuildNumber, value); }
        }

        private string firstName;
        public string FirstName
        {
            get { return firstName; }
            set { SetProperty(ref firstName, value); }
        }

        private DelegateCommand<MasterPageList> selectedMenuCommand;
        /// <summary>
        /// Created lazily on first access, so the view always binds to the same command instance.
        /// </summary>
        public DelegateCommand<MasterPageList> SelectedMenuCommand => selectedMenuCommand ?? (selectedMenuCommand = new DelegateCommand<MasterPageList>((obj) =>
        {
            ExecuteSelectedMenuCommand(obj);
        }));

        private DelegateCommand logoutCommand;
        public DelegateCommand LogoutCommand => logoutCommand ?? (logoutCommand = new DelegateCommand(()=> {
            ExecuteLogoutCommand();
        }));
        /// <summary>
        /// The store cleanup is called without await, so it can still be running after construction
        /// returns. It runs in login mode: it sets Is_App_LoggedIn and drops the biometric flag if
        /// the saved employee id has changed.
        /// </summary>
        public MasterPageViewModel(INavigationService navigationService, IDependencyService dependencyService, IOpenIDOperation openIDOperation, IUserDialogs userDialogs, IRestService restService, IPageDialogService pageDialogService)
            : base(navigationService, restService, pageDialogService, userDialogs)
        {
            this.navigationService = navigationService;
            this.restService = restService;
            this.pageDialogService = pageDialogService;
            this.userDialogs = userDialogs;
            this.dependencyService = dependencyService;
            this.openIDOperation = openIDOperation;

            SetAppVersion();
            MenuItemsSource = GetMasterPageLists();
            ListHeight = "310";
            ClearApplicationStoreCache();
        }
        /// <summary>
        /// Only signs out of the OpenID session. Tokens, cookies and stored properties are left in
        /// place. Used by the "force_close" timeout message.
        /// </summary>
        private async Task ClearOidcCache()
        {
            await openIDOperation.LogoutAsync();
        }
        private void SetAppVersion()
        {
            // Combines localized labels with the platform's version and build strings into one
            // display line.
            VersionBuildNumber = AppResources.Version + " " + AppInfo.VersionString + " " + AppResources.Build + " " + AppInfo.BuildString;
        }
       
      
        /// <summary>
        /// Closes the flyout first. If the detail stack shows the transaction filter over the tab
        /// bar, or the tab bar itself, it records which tab is selected so that tab can be restored
        /// later. The entry's title is matched case-insensitively against the same resource strings
        /// that GetMasterPageLists uses. A title with no match does not navigate.
        /// </summary>
        async Task ExecuteSelectedMenuCommand(MasterPageList obj)
        {
            var mdp = Application.Current.MainPage as MasterPage;
            mdp.IsPresented = false;
            if (Application.Current.MainPage is MasterPage masterpage &&
               masterpage.Detail is NavigationPage navigationPage &&
               navigationPage.CurrentPage is TransactionFilterPage transactionFilter &&
               navigationPage.RootPage is TabbarPage tabbarPage)
            {
                var currentPage = tabbarPage.CurrentPage;
                ExtensionUtility.tabbarIndex = tabbarPage.Children.IndexOf(currentPage);
            }
            else if (Application.Current.MainPage is MasterPage masterpage2 &&
                masterpage2.Detail is NavigationPage navigationPage2 &&
                navigationPage2.CurrentPage is TabbarPage tabbarPage2)
            {
                var currentPage = tabbarPage2.CurrentPage;
                ExtensionUtility.tabbarIndex = tabbarPage2.Children.IndexOf(currentPage);
            }

            if (obj.Title.Equals(AppResources.Using_My_Account, StringComparison.InvariantCultureIgnoreCase))
            {
                await NavigationService.NavigateAsync(nameof(UsingMyAccountPage));
            }
            else if (obj.Title.Equals(AppResources.My_profile, StringComparison.InvariantCultureIgnoreCase))
            {
                await NavigationService.NavigateAsync(nameof(ProfilePage));
            }
            else if (obj.Title.Equals(AppResources.Settings, StringComparison.InvariantCultureIgnoreCase))
            {
                await NavigationService.NavigateAsync(nameof(SettingsPage));
            }
            else if (obj.Title.Equals(AppResources.Contact_Us, StringComparison.InvariantCultureIgnoreCase))
            {
                await NavigationService.NavigateAsync(nameof(ContactUsPage));
            }
            else if (obj.Title.Equals(AppResources.Provide_App_Feedback, StringComparison.InvariantCultureIgnoreCase))
            {
                await NavigationService.NavigateAsync(nameof(FeedbackPage));
            }
            else if (obj.Title.Equals(AppResources.View_HSA, StringComparison.InvariantCultureIgnoreCase))
            {
                await NavigationService.NavigateAsync(nameof(ViewStatementPage));
            }
        }
        /// <summary>
        /// Order: reset the shared first-run and tab flags, show a loading dialog, and clear stored
        /// properties in logout mode. Then remove tokens, clear web cookies through the platform
        /// service, and end the OpenID session. Any failure in these steps is reported to App
        /// Center. Navigation to LoginPage and the success toast still run afterwards.
        /// </summary>
        async Task ExecuteLogoutCommand()
        {
            ExtensionUtility.firstTime = true;
            ExtensionUtility.tabbarIndex = 0;
            userDialogs.ShowLoading(AppResources.Logging_Out);
            try
            {
                await ClearApplicationStoreCache(true);
                ClearingAccessandRefreshToken();
                dependencyService.Get<IClearCookies>().Clear();
                await openIDOperation.LogoutAsync();
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.StackTrace);
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex.InnerException);
            }
            App.IsUserLoggedIn = false;
            await navigationService.NavigateAsync(nameof(LoginPage));
            userDialogs.HideLoading();
            ShowLongToast("You've successfully logged out");
        }
        /// <summary>
        /// With biometric login on, only the access token is removed. The refresh token stays so
        /// the user can sign back in biometrically.
        /// </summary>
        void ClearingAccessandRefreshToken()
        {
            if(Application.Current.Properties.ContainsKey("Is_Biometric_On"))
            {
                SecureStorage.Remove("access_token");
            }
            else
            {
            SecureStorage.Remove("access_token");
            SecureStorage.Remove("refresh_token");
            }
        }
        /// <summary>
        /// Example: Properties holds EmployeeId "A" and secure storage holds "B" while not logging
        /// out. The biometric flag is removed, so after Clear nothing is restored. If the flag
        /// survives as true, it and the secure-storage employee id are written back after the wipe.
        /// In logout mode the employee comparison is skipped.
        /// </summary>
        async Task ClearApplicationStoreCache(bool isLogout = false)
        {
            var isBiometric = false;
            var empId = await SecureStorage.GetAsync("EmployeeId");
            if (!isLogout && Application.Current.Properties.ContainsKey("EmployeeId"))
            {
                var lastEmpId = (string)Application.Current.Properties["EmployeeId"];
                if (lastEmpId != empId && Application.Current.Properties.ContainsKey("Is_Biometric_On"))
                {
                    Application.Current.Properties.Remove("Is_Biometric_On");
                }
            }
            if (Application.Current.Properties.ContainsKey("Is_Biometric_On"))
            {
                isBiometric = (bool)Application.Current.Properties["Is_Biometric_On"];
            }
            // Every other stored property is discarded here. Only the biometric flag, the employee
            // id and the logged-in or logged-out marker are written back below.
            Application.Current.Properties.Clear();
            if (isBiometric)
            {
                Application.Current.Properties["Is_Biometric_On"] = true;
                Application.Current.Properties["EmployeeId"] = await SecureStorage.GetAsync("EmployeeId");
            }
            if (isLogout)
                Application.Current.Properties["Is_App_LoggedOut"] = true;
            else
                Application.Current.Properties["Is_App_LoggedIn"] = true;
            // Persists the rebuilt property set so the markers survive an app restart.
            await Application.Current.SavePropertiesAsync();
            // Resets shared filter, transaction and message state so the next session starts
            // without cached data.
            ExtensionUtility.IsStartFilterApplied = false;
            ExtensionUtility.IsEndFilterApplied = false;
            ExtensionUtility.IsFromFilter = false;
            ExtensionUtility.transactions = null;
            ExtensionUtility.messages = null;
            ExtensionUtility.IsBackUsingAccount = false;
        }

        /// <summary>
        /// Each entry's Title is also the key that ExecuteSelectedMenuCommand matches on. A new
        /// entry therefore needs a matching branch there.
        /// </summary>
        public List<MasterPageList> GetMasterPageLists()
        {
            return new List<MasterPageList>
            {
                new MasterPageList { Title = AppResources.My_profile, Icon ="myprofile.png" },
                new MasterPageList { Title = AppResources.Using_My_Account, Icon ="usingaccount.png"},
                new MasterPageList { Title = AppResources.Contact_Us, Icon ="contactus.png"},
                new MasterPageList { Title = AppResources.Provide_App_Feedback, Icon ="feedback.png"},
                new MasterPageList { Title = AppResources.Settings, Icon ="settings.png"},
                new MasterPageList { Title = AppResources.View_HSA, Icon ="viewstatement.png"}
            };
        }

        /// <summary>
        /// Clears the store in logout mode when the user is no longer logged in, and otherwise in
        /// login mode. It then stops listening for timeouts.
        /// </summary>
        public void OnDisappearing()
        {
            ClearApplicationStoreCache(!App.IsUserLoggedIn);
            MessagingCenter.Unsubscribe<string>(this, "Timeout");
        }

        public void OnAppearing()
        {
            // A "true" sender runs the full logout. "force_close" only ends the OpenID session.
            // Any other value is ignored.
            MessagingCenter.Subscribe<string>(this, "Timeout", (sender) =>
            {
                if (sender == "true")
                {
                    ExecuteLogoutCommand();
                }
                else if (sender == "force_close")
                {
                    ClearOidcCache();
                }
            });
        }
    }

    /// <summary>
    /// One side-menu row. Title is shown in the menu and is also used to choose where to navigate.
    /// Icon takes the image file names given in GetMasterPageLists.
    /// </summary>
    public class MasterPageList
    {
        public string Title { get; set; }
        public ImageSource Icon { get; set; }
    }

}
