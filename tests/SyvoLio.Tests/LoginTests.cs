/*
 * Covers sign-in, sign-out, biometric login, the registration link and the session time-out. Tests
 * drive the app through the harness and steer or observe the platform side through static members:
 * WebAuthenticator takes the credentials and records requests to the identity endpoints,
 * CrossFingerprint returns a preset outcome, CookieManager records its calls and CrossToastPopUp
 * keeps the toasts shown. UserInfo asks the identity server's userinfo endpoint whether an access
 * token is still accepted. Biometric tests turn the setting on through the Settings page and
 * always turn it off again in finally, because the flag is saved in app properties that later
 * tests would otherwise see.
 */
using System.Net;
using System.Net.Http.Headers;
using Acr.UserDialogs;
using Plugin.Fingerprint;
using Plugin.Fingerprint.Abstractions;
using Plugin.Toast;
using SyvoLio.ViewModels;
using SyvoLio.Views;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xunit;

namespace SyvoLio.Tests
{
    public class LoginTests
    {
        /// <summary>
        /// The toast shown when a logout completes; tests wait for it as the sign that logout
        /// finished.
        /// </summary>
        const string LoggedOut = "You've successfully logged out";

        [Fact]
        public void LogInKeepsTokensAndEmployeeIdAndShowsMenuWithTabs()
        {
            var master = Harness.LogIn();

            Assert.Equal("E10001", SecureStorage.GetAsync("EmployeeId").Result);
            // Only the presence of an access token is checked, not its value.
            Assert.False(string.IsNullOrEmpty(SecureStorage.GetAsync("access_token").Result));
            Assert.True(App.IsUserLoggedIn);
            Assert.IsType<TabbarPage>(((NavigationPage)master.Detail).CurrentPage);
        }

        [Fact]
        public void RefusedSignInLeavesUserOnLoginPage()
        {
            Harness.Start();
            // The credentials are set before the command runs; the wrong password makes the
            // sign-in fail.
            WebAuthenticator.UserName = "jordan";
            WebAuthenticator.Password = "wrong";
            var login = (LoginPage)Harness.Shown;
            var viewModel = (LoginPageViewModel)login.BindingContext;
            // Counted before the command so Skip(asked) looks only at requests this test caused.
            var asked = WebAuthenticator.Requests.Count;

            viewModel.LoginCommand.Execute(null);

            // The larger limit passed to WaitUntil leaves time for the full sign-in round trip.
            Assert.True(Harness.WaitUntil(() => !viewModel.IsLoggingIn, 30));
            // The last request must be an authorize call, showing the app did reach the identity
            // server before being refused.
            Assert.Contains("/idp/connect/authorize", WebAuthenticator.Requests.Skip(asked).Last().AbsolutePath);
            // The same login page instance still being MainPage shows no navigation took place.
            Assert.Same(login, Application.Current.MainPage);
            Assert.False(UserDialogs.IsLoading);
        }

        [Fact]
        public void LogOutFromMenuSignsOutClearsCookiesAndShowsLoginPage()
        {
            var master = Harness.LogIn();
            Harness.WaitUntil(() => !UserDialogs.IsLoading);
            // The token is kept so the test can later confirm the server no longer accepts it.
            var accessToken = SecureStorage.GetAsync("access_token").Result;
            // Recorded cookie calls and toasts are cleared so the assertions see only what logout
            // does; the lock keeps the toast list from being changed while it is cleared.
            Android.Webkit.CookieManager.Instance.Calls.Clear();
            lock (CrossToastPopUp.Shown) CrossToastPopUp.Shown.Clear();

            // The tap recognizer sits on the label's parent, not on the label itself.
            Tap(Descendants(master.Master).OfType<Label>().Single(l => l.Text == "Log Out").Parent);

            Assert.True(Harness.WaitUntil(() => CrossToastPopUp.Shown.Any(t => t.Message == LoggedOut), 30));
            Assert.IsType<LoginPage>(Harness.Shown);
            Assert.False(App.IsUserLoggedIn);
            Assert.Null(SecureStorage.GetAsync("access_token").Result);
            Assert.Null(SecureStorage.GetAsync("refresh_token").Result);
            // Order matters: all cookies removed, then session cookies, then a flush.
            Assert.Equal(new[] { "RemoveAllCookie", "RemoveSessionCookie", "Flush" }, Android.Webkit.CookieManager.Instance.Calls);
            Assert.EndsWith("/idp/connect/endsession", WebAuthenticator.Requests.Last().AbsolutePath);
            // A 401 for the old token shows the end-session call invalidated it on the server.
            Assert.Equal(HttpStatusCode.Unauthorized, UserInfo(accessToken));

            // Register Your Account opens over the menu page: the app still counts as logged out
            Tap(Descendants(Harness.Shown).OfType<Label>().Single(l => l.Text == "Register Your Account").Parent);
            // The registration page is pushed modally on the MasterPage's navigation even though
            // the login page is what shows.
            Assert.True(Harness.WaitUntil(() => master.Navigation.ModalStack.LastOrDefault() is UsingAccountURLPage));
            // Of the two property keys, only the logged-out one may be present.
            Assert.Equal((true, false), (Application.Current.Properties.ContainsKey("Is_App_LoggedOut"), Application.Current.Properties.ContainsKey("Is_App_LoggedIn")));
        }

        [Fact]
        public void BiometricLogInAfterLogOutSignsInFromKeptRefreshToken()
        {
            Harness.Start();
            // With biometric login off, the biometric button is hidden on a fresh start.
            Assert.False(((LoginPage)Harness.Shown).FindByName<Button>("buttonBiometric").IsVisible);
            try
            {
                var master = TurnOnBiometricInSettings();
                var refreshToken = SecureStorage.GetAsync("refresh_token").Result;
                ((MasterPageViewModel)master.BindingContext).LogoutCommand.Execute(null);
                Assert.True(Harness.WaitUntil(() => !App.IsUserLoggedIn && Harness.Shown is LoginPage, 30));
                // With biometric login on, logout keeps the refresh token so the biometric sign-in
                // can use it.
                Assert.Equal(refreshToken, SecureStorage.GetAsync("refresh_token").Result);
                var button = Harness.Shown.FindByName<Button>("buttonBiometric");
                Assert.True(button.IsVisible);
                CrossFingerprint.Outcome = FingerprintAuthenticationResultStatus.Succeeded;

                button.SendClicked();

                // A different MasterPage instance shows that a fresh sign-in built a new menu
                // rather than showing the old one again.
                Assert.True(Harness.WaitUntil(() => Application.Current.MainPage is MasterPage shown && shown != master, 30));
                Assert.True(App.IsUserLoggedIn);
                // The biometric sign-in must exchange the refresh token for a new one.
                Assert.NotEqual(refreshToken, SecureStorage.GetAsync("refresh_token").Result);
                Assert.Equal(HttpStatusCode.OK, UserInfo(SecureStorage.GetAsync("access_token").Result));
            }
            finally
            {
                TurnOffBiometric();
            }
        }

        [Fact]
        public void FailedBiometricCheckLeavesUserOnLoginPage()
        {
            try
            {
                // Logging in and turning biometric login on leaves a stored refresh token before
                // Start brings up the login page.
                TurnOnBiometricInSettings();
                var refreshToken = SecureStorage.GetAsync("refresh_token").Result;
                Harness.Start();
                var login = (LoginPage)Harness.Shown;
                var viewModel = (LoginPageViewModel)login.BindingContext;
                // Counted before the click so the wait can see that a new fingerprint check was
                // asked for.
                var asked = CrossFingerprint.Requests.Count;
                CrossFingerprint.Outcome = FingerprintAuthenticationResultStatus.Failed;

                login.FindByName<Button>("buttonBiometric").SendClicked();

                Assert.True(Harness.WaitUntil(() => CrossFingerprint.Requests.Count > asked && !viewModel.IsLoggingIn));
                // The pause gives any late navigation time to happen before checking that none
                // did.
                Thread.Sleep(500);
                Assert.Same(login, Application.Current.MainPage);
                Assert.Equal(refreshToken, SecureStorage.GetAsync("refresh_token").Result);
            }
            finally
            {
                TurnOffBiometric();
            }
        }

        [Fact]
        public void RegisterYourAccountLinkOpensRegistrationPage()
        {
            Harness.Start();

            Tap(Descendants(Harness.Shown).OfType<Label>().Single(l => l.Text == "Register Your Account").Parent);

            var page = Assert.IsType<UsingAccountURLPage>(Application.Current.MainPage.Navigation.ModalStack.Last());
            var viewModel = (UsingAccountURLPageViewModel)page.BindingContext;
            Assert.Equal("Register Your Account", viewModel.PageTitle);
            // The view model is expected to hold the registration link constant, with the
            // open-in-browser button hidden.
            Assert.Equal(SyvoLio.Utility.Constants.REGISTER_ACCOUNT_LINK, viewModel.SelectedWebLink);
            Assert.False(viewModel.IsOpenBrowserVisible);
        }

        /// <summary>
        /// 599 seconds is just under ten minutes and 601 just over, so the two cases sit on either
        /// side of the limit.
        /// </summary>
        [Theory]
        [InlineData(599, false)]
        [InlineData(601, true)]
        public void ResumingAfterMoreThanTenMinutesAsleepLogsOut(int secondsAsleep, bool loggedOut)
        {
            Harness.LogIn();
            Harness.WaitUntil(() => !UserDialogs.IsLoading);
            lock (CrossToastPopUp.Shown) CrossToastPopUp.Shown.Clear();

            // Sending the task back puts the app to sleep, which records SleepTime; overwriting
            // that private field by reflection sets how long the app seems to have slept.
            Android.App.Activity.Resumed.MoveTaskToBack(true);
            typeof(App).GetField("SleepTime", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                .SetValue(Application.Current, DateTime.Now.AddSeconds(-secondsAsleep));
            // Resuming makes the app compare the current time with SleepTime.
            Android.App.Activity.BringTaskToFront();

            // When no logout is expected, only a short wait of 3 is spent before accepting that
            // the toast never came.
            Assert.Equal(loggedOut, Harness.WaitUntil(() => CrossToastPopUp.Shown.Any(t => t.Message == LoggedOut), loggedOut ? 30 : 3));
            Assert.Equal(loggedOut, Harness.Shown is LoginPage);
            Assert.Equal(!loggedOut, App.IsUserLoggedIn);
        }

        // Logs in, opens Settings from the menu and turns the biometric switch on, as the user does.
        static MasterPage TurnOnBiometricInSettings()
        {
            // Availability is set before login so the Settings switch can become enabled.
            CrossFingerprint.Availability = FingerprintAvailability.Available;
            var master = Harness.LogIn();
            Harness.WaitUntil(() => !UserDialogs.IsLoading);
            var menu = (MasterPageViewModel)master.BindingContext;
            menu.SelectedMenuCommand.Execute(menu.MenuItemsSource.Single(m => m.Title == "Settings"));
            Assert.True(Harness.WaitUntil(() => Harness.Shown is SettingsPage));
            var biometricSwitch = Harness.Shown.FindByName<Switch>("biomeric_switch");
            // The switch turns enabled only after availability has been checked, so it is toggled
            // only then.
            Assert.True(Harness.WaitUntil(() => biometricSwitch.IsEnabled));
            biometricSwitch.IsToggled = true;
            return master;
        }

        static void TurnOffBiometric()
        {
            CrossFingerprint.Availability = FingerprintAvailability.NoFingerprint;
            CrossFingerprint.Outcome = FingerprintAuthenticationResultStatus.Canceled;
            // Saving after the removal writes it to the stored properties, so a later Start does
            // not find the flag.
            Application.Current.Properties.Remove("Is_Biometric_On");
            Application.Current.SavePropertiesAsync().Wait();
        }

        /// <summary>
        /// Single requires exactly one tap recognizer on the element.
        /// </summary>
        static void Tap(Element element) =>
            ((View)element).GestureRecognizers.OfType<TapGestureRecognizer>().Single().SendTapped(element);

        /// <summary>
        /// Walks logical children depth-first, each child before its own descendants, and leaves
        /// out the element itself.
        /// </summary>
        static IEnumerable<Element> Descendants(Element element) =>
            element.LogicalChildren.SelectMany(child => new[] { child }.Concat(Descendants(child)));

        // What the sign-in stand-in says of an access token.
        static HttpStatusCode UserInfo(string accessToken)
        {
            using var http = new HttpClient();
            http.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);
            // Only the status code is returned: 200 when the token is accepted and 401 when it has
            // been revoked.
            return http.GetAsync(Harness.ServerAddress + "/idp/connect/userinfo").Result.StatusCode;
        }
    }
}
