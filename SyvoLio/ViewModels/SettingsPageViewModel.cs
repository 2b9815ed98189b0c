/*
 * Backs the settings page: shows version text, opens the device's app settings through a platform
 * service, and reads the notification status. The back command rebuilds the master page's detail
 * as a new tab bar page and selects the tab stored in ExtensionUtility.tabbarIndex. It also sets
 * two ExtensionUtility flags that mark the return as coming through the account path.
 */
using System;
using System.Threading.Tasks;
using Acr.UserDialogs;
using SyvoLio.Interfaces;
using SyvoLio.Services;
using SyvoLio.Utility;
using SyvoLio.Views;
using Microsoft.AppCenter.Crashes;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using Xamarin.Forms;
using DependencyService = Xamarin.Forms.DependencyService;

namespace SyvoLio.ViewModels
{
    public class SettingsPageViewModel:ViewModelBase
    {
        #region Properties
        //Commands
        private string versionBuildNumber;
        private DelegateCommand backCommand;
        private DelegateCommand settingsCommand;
        /// <summary>
        /// Property to load the version information in UI
        /// </summary>
        public string VersionBuildNumber { get => versionBuildNumber; set => SetProperty(ref versionBuildNumber, value); }

        //Command to go back to home page
        public DelegateCommand BackCommand => backCommand ?? (backCommand = new DelegateCommand(async () => await ExecuteBackCommand()));

        //Comand to open settings
        public DelegateCommand SettingsCommand => settingsCommand ?? (settingsCommand = new DelegateCommand(ExecuteSettingsCommand));
        #endregion

        #region Constructors and Destructors
        /// <summary>
        /// No setup of its own; VersionBuildNumber stays null until something assigns it.
        /// </summary>
        public SettingsPageViewModel(INavigationService navigationService, IRestService restService, IPageDialogService pageDialogService, IUserDialogs userDialogs) : base(navigationService, restService, pageDialogService, userDialogs)
        {

        }
        #endregion

        #region Methods
        /// <summary>
        /// Method to navigate back to home page as tap on back button from setting page
        /// </summary>
        public async Task ExecuteBackCommand()
        {
            TabbarPage tabbarPage = null;
            try
            {
                /// Navigates to the tab bar page
                var mdp = Application.Current.MainPage as MasterPage;
                // A new tab bar page replaces whatever detail stack existed. If MainPage is not a
                // MasterPage, the cast gives null and this line throws into the catch below.
                mdp.Detail = new NavigationPage(new TabbarPage());

                var x = Application.Current.MainPage;

                // Walks MainPage to Detail to CurrentPage to reach the tab bar page just created.
                if (x is MasterPage masterpage)
                {
                    x = masterpage.Detail;
                    if (x is NavigationPage navigationPage)
                    {
                        x = navigationPage.CurrentPage;
                        if (x is TabbarPage)
                        {
                            tabbarPage = x as TabbarPage;
                            ExtensionUtility.FromusingMyAccount = true;
                            ExtensionUtility.IsBackUsingAccount = true;
                            // Selects the tab recorded in tabbarIndex. An index outside Children
                            // throws and is caught below.
                            tabbarPage.CurrentPage = tabbarPage.Children[ExtensionUtility.tabbarIndex];
                        }
                    }

                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.StackTrace);
                Crashes.TrackError(ex);
                Crashes.TrackError(ex.InnerException);
            }
        }

        /// <summary>
        /// Method to open settings in Android
        /// </summary>
        private void ExecuteSettingsCommand()
        {
            // Resolves the platform implementation on each call rather than holding it in a field.
            DependencyService.Get<IAppSettingsHelper>().OpenAppSettings();
        }

        public bool GetNotificationState()
        {
            // Returns whatever the platform helper reports for notifications. Nothing is cached
            // here.
            return DependencyService.Get<IAppSettingsHelper>().GettNotificationStatus();
        }
        #endregion
    }
}
