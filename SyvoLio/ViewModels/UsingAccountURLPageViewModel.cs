/*
 * Shows an account web link in one of two modes chosen by navigation parameters: the registration
 * mode sets its own title and hides the open-in-browser action, and any other navigation shows the
 * "using my account" title with that action visible. The link arrives through the "myaccounturl"
 * parameter and is opened in the system's preferred browser. The page can also be closed from
 * elsewhere by sending the "CloseUsingAccountPage" message through MessagingCenter.
 */
using System;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Prism.AppModel;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using SyvoLio.Resources;
using SyvoLio.Services;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace SyvoLio.ViewModels
{
    public class UsingAccountURLPageViewModel : ViewModelBase
    {
        private readonly IApplicationStore ApplicationStore;
        private readonly IUserDialogs userDialogs;
        /// <summary>
        /// Stays at its previous value, null on first use, when navigation supplies no
        /// "myaccounturl".
        /// </summary>
        private string selectedWebLink; 
        public string SelectedWebLink
        {
            get { return selectedWebLink; }
            set { SetProperty(ref selectedWebLink, value); }
        }

        private bool isOpenBrowserVisible;
        public bool IsOpenBrowserVisible
        {
            get { return isOpenBrowserVisible; }
            set { SetProperty(ref isOpenBrowserVisible, value); }
        }

        private string pageTitle;
        public string PageTitle
        {
            get { return pageTitle; }
            set { SetProperty(ref pageTitle, value); }
        }

        private DelegateCommand backCommand;
        public DelegateCommand BackCommand => backCommand ?? (backCommand = new DelegateCommand(async () => await ExecuteBackCommand()));

        private DelegateCommand openBrowserCommand;

        public DelegateCommand OpenBrowserCommand => openBrowserCommand ?? (openBrowserCommand = new DelegateCommand(async () => await ExecuteOpenBrowserCommand()));

        public UsingAccountURLPageViewModel(INavigationService navigationService, IRestService restService, IUserDialogs userDialogs, IPageDialogService pageDialogService, IApplicationStore applicationStore) : base(navigationService, restService, pageDialogService, userDialogs)
        {
            ApplicationStore = applicationStore;
            this.userDialogs = userDialogs;

            // Subscribed once per view model instance; any string-typed sender of this message
            // triggers a back navigation, which is started but not awaited.
            MessagingCenter.Subscribe<string>(this, "CloseUsingAccountPage", (sender) =>
            {
                NavigationService.GoBackAsync();
            });
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            // Only the presence of the key matters; its value is never read.
            if (parameters.ContainsKey("IsRegisterAccount"))
            {
                PageTitle = AppResources.Register_Your_Account;
                IsOpenBrowserVisible = false;
            }
            else
            {
                PageTitle = AppResources.Using_My_Account;
                IsOpenBrowserVisible = true;
            }
            if (parameters.ContainsKey("myaccounturl"))
            {
                SelectedWebLink = (string)parameters["myaccounturl"];
            }
        }
        private async Task ExecuteBackCommand()
        {
            await NavigationService.GoBackAsync();
        }

        private async Task ExecuteOpenBrowserCommand()
        {
            // Opens the current SelectedWebLink with BrowserLaunchMode.SystemPreferred, which lets
            // the platform choose an in-app browser where it offers one.
            await Browser.OpenAsync(SelectedWebLink, BrowserLaunchMode.SystemPreferred);
        }
    }
}
