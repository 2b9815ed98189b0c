/*
 * Drives the login page through three commands: browser sign-in through the OpenID operation,
 * biometric sign-in that trades the refresh token kept in secure storage for new tokens, and
 * opening the registration page. Both sign-in paths share the IsLoggingIn flag to ignore a second
 * tap while one is running. On success both end in ShowMasterPage, which records the logged-in
 * state, registers the device and replaces the navigation stack with the master page. Errors are
 * written to the console and reported to App Center Crashes, not shown to the user.
 */
using System;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Microsoft.AppCenter.Crashes;
using Plugin.Fingerprint;
using Plugin.Fingerprint.Abstractions;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using SyvoLio.Interfaces;
using SyvoLio.Resources;
using SyvoLio.Services;
using SyvoLio.Utility;
using SyvoLio.Views;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace SyvoLio.ViewModels
{
    /// <summary>
    /// Login, page model.
    /// </summary>
    public class LoginPageViewModel : ViewModelBase
    {
        private readonly IOpenIDOperation openIDOperation;
        private readonly IUserDialogs userDialogs;

        /// <summary>
        /// True while a sign-in runs; both sign-in commands check it first, and the page can bind
        /// to it.
        /// </summary>
        private bool isLoggingIn;
        public bool IsLoggingIn
        {
            get { return isLoggingIn; }
            set { SetProperty(ref isLoggingIn, value); }
        }

        private DelegateCommand loginCommand;
        public DelegateCommand LoginCommand => loginCommand ??= new DelegateCommand(async () => await ExecuteLoginCommand());

        private DelegateCommand biometricLoginCommand;
        public DelegateCommand BiometricLoginCommand => biometricLoginCommand ??= new DelegateCommand(async () => await ExecuteBiometricLoginCommand());

        private DelegateCommand registrationCommand;
        public DelegateCommand RegistrationCommand => registrationCommand ??= new DelegateCommand(async () => await ExecuteRegistrationCommand());

        public LoginPageViewModel(INavigationService navigationService, IRestService restService, IPageDialogService pageDialogService, IUserDialogs userDialogs, IOpenIDOperation openIDOperation)
            : base(navigationService, restService, pageDialogService, userDialogs)
        {
            this.userDialogs = userDialogs;
            this.openIDOperation = openIDOperation;
        }

        private async Task ExecuteLoginCommand()
        {
            if (IsLoggingIn)
                return;
            IsLoggingIn = true;
            try
            {
                // Navigation happens only when LoginAsync returns true; a false result leaves the
                // user on the login page.
                if (await openIDOperation.LoginAsync(userDialogs))
                    await ShowMasterPage();
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.StackTrace);
                Crashes.TrackError(ex);
            }
            IsLoggingIn = false;
        }

        /// <summary>
        /// Signs in again from the kept refresh token once the fingerprint (or face) check succeeds.
        /// </summary>
        private async Task ExecuteBiometricLoginCommand()
        {
            if (IsLoggingIn)
                return;
            try
            {
                var result = await CrossFingerprint.Current.AuthenticateAsync(new AuthenticationRequestConfiguration(AppResources.Authentication, AppResources.Authenticate_Access));
                // A failed or cancelled biometric check returns before IsLoggingIn is set, so the
                // flag needs no reset on this path.
                if (!result.Authenticated)
                    return;
                IsLoggingIn = true;
                await openIDOperation.GetRefreshToken(await SecureStorage.GetAsync("refresh_token"));
                // Success is judged by whether an access token is now stored, not by a result from
                // the refresh call.
                if (!string.IsNullOrEmpty(await SecureStorage.GetAsync("access_token")))
                    await ShowMasterPage();
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.StackTrace);
                Crashes.TrackError(ex);
            }
            IsLoggingIn = false;
        }

        private async Task ShowMasterPage()
        {
            App.IsUserLoggedIn = true;
            // The flag is also saved to the app's persisted properties, so it outlasts this run of
            // the app.
            Application.Current.Properties["Is_App_LoggedIn"] = true;
            await Application.Current.SavePropertiesAsync();
            await RegisterIDbyDevice();
            // The leading slash makes this an absolute URI, so Prism resets the stack and going
            // back cannot return to the login page.
            await NavigationService.NavigateAsync("/" + nameof(MasterPage));
        }

        private async Task ExecuteRegistrationCommand()
        {
            var navigationParam = new NavigationParameters { { "IsRegisterAccount", true }, { "myaccounturl", Constants.REGISTER_ACCOUNT_LINK } };
            await NavigationService.NavigateAsync(nameof(UsingAccountURLPage), navigationParam);
        }
    }
}
