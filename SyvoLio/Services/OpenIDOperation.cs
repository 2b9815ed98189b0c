/*
 * Signs a user in and out against an OpenID Connect provider with IdentityModel's OidcClient,
 * keeps the resulting tokens in Xamarin.Essentials SecureStorage, and renews them from a refresh
 * token. The DI constructor takes the configured OidcClient from a parameterless instance. On
 * Android, LoginAsync first calls LogoutAsync when the "Is_App_LoggedIn" property exists. The
 * stored keys are shared across methods: LogoutAsync reads "IdentityToken" as its hint, and
 * GetRefreshToken overwrites "refresh_token" and "access_token".
 */
using Acr.UserDialogs;
using IdentityModel.OidcClient;
using IdentityModel.OidcClient.Browser;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Prism.Navigation;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

using SyvoLio.Resources;
using SyvoLio.ViewModels;
using IdentityModel.OidcClient.Results;
using Newtonsoft.Json;
using Plugin.Badge.Abstractions;
using Prism.Services;
using SyvoLio.Interfaces;
using SyvoLio.Utility;

namespace SyvoLio.Services
{
    public class OpenIDOperation : ViewModelBase, IOpenIDOperation
    {

        /// <summary>
        /// Set only by LoginAsync, to the most recent login result.
        /// </summary>
        LoginResult _result;
        OidcClient _client;
        /// <summary>
        /// Each instance has its own lazy HttpClient. The parameterless constructor creates it by
        /// setting BaseAddress, and LoginAsync sets its bearer header.
        /// </summary>
        private Lazy<HttpClient> _apiClient = new Lazy<HttpClient>(() => new HttpClient());
        IUserDialogs _userDialogs;

        public OpenIDOperation()
        {
            var browser = DependencyService.Get<IBrowser>();
            // The offline_access scope asks for the refresh token that GetRefreshToken later
            // spends. Login and logout both return to the same custom-scheme callback.
            var options = new OidcClientOptions
            {
                Authority = Constants.AUTHORITY,

                ClientId = "<client-id>",
                Scope = "openid profile solvetro.netcore.api offline_access",
                RedirectUri = "syvolioclient://callback",
                PostLogoutRedirectUri = "syvolioclient://callback",
                ClientSecret = "<client-secret>",
                Browser = new WebAuthenticatorBrowser()
            };
            _client = new OidcClient(options);
          
            _apiClient.Value.BaseAddress = new Uri($"{Constants.API_BASE_ADDRESS}/api/Screens/HomeScreen/");
        }


        public OpenIDOperation(INavigationService navigationService, IUserDialogs userDialogs, IRestService restService, IPageDialogService pageDialogService) : base(navigationService, restService, pageDialogService, userDialogs)
        {
            _userDialogs = userDialogs;
            // The temporary instance is used only for its OidcClient, so both constructors share
            // one option set. Its HttpClient and base address are not carried over.
            _client = new OpenIDOperation()._client;
        }

        public async Task<bool> LoginAsync(
            IUserDialogs userDialogs)
        {
            // Nothing in this method cancels the token, so the login waits for the browser flow to
            // finish. The source is disposed in finally.
            CancellationTokenSource cts = new CancellationTokenSource();

            CancellationToken ct = cts.Token;
            try
            {

                ExtensionUtility.isBrowserOpen = true;

                // Ending the earlier provider session goes through LogoutAsync, which also removes
                // this marker.
                if (Application.Current.Properties.ContainsKey("Is_App_LoggedIn") && Device.RuntimePlatform == "Android")
                {
                    userDialogs.ShowLoading(AppResources.Logging_out_previous_session);
                    await LogoutAsync();
                }
               
                // The device id is sent to the authorization endpoint as an extra front-channel
                // "DeviceId" parameter.
                var deviceToken = Plugin.DeviceInfo.CrossDeviceInfo.Current.Id;
                Dictionary<string, string> dict = new Dictionary<string, string>();
                dict.Add("DeviceId", deviceToken);

                userDialogs.ShowLoading(AppResources.Logging_In);
                userDialogs.HideLoading();

                _result = await _client.LoginAsync(new LoginRequest
                {
                    FrontChannelExtraParameters = dict
                }, ct);
                userDialogs.ShowLoading(AppResources.Logging_In);

                // Returns false without writing anything, so previously stored tokens stay as they
                // were.
                if (_result.IsError)
                {
                    userDialogs.HideLoading();
                    return false;
                }

                // Missing values are stored as "none", and the access token as an empty string, so
                // every key exists after a successful login. EmployeeId comes from the "deeid"
                // claim.
                await SecureStorage.SetAsync("IdentityToken", _result?.IdentityToken ?? "none");
                await SecureStorage.SetAsync("refresh_token", _result?.RefreshToken ?? "none");
                await SecureStorage.SetAsync("EmployeeId", _result?.User.Claims.FirstOrDefault(x => x.Type == "deeid")?.Value ?? "none");
                await SecureStorage.SetAsync("access_token", _result?.AccessToken ?? "");
                _apiClient.Value.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", _result?.AccessToken ?? "");

                userDialogs.HideLoading();
                return true;
            }
            catch (Exception ex)
            {
                userDialogs.HideLoading();
                Crashes.TrackError(ex.InnerException);
                Crashes.TrackError(ex);
                Analytics.TrackEvent(ErrorLogResources.GetLogin_OIDC + "EmployeeId");
                return false;
            }
            finally
            {
                cts.Dispose();
            }
        }

        public async Task<bool> LogoutAsync()
        {
            try
            {
                // The marker is removed before the provider is called, so it is cleared even when
                // the logout then fails.
                if (Application.Current.Properties.ContainsKey("Is_App_LoggedIn"))
                    Application.Current.Properties.Remove("Is_App_LoggedIn");

                ExtensionUtility.isBrowserOpen = true;

                var identityToken = await SecureStorage.GetAsync("IdentityToken");
                LogoutRequest request = new LogoutRequest
                {
                    IdTokenHint = identityToken,

                    BrowserDisplayMode = DisplayMode.Hidden
                };
                var result = await _client.LogoutAsync(request);
                if (result.IsError)
                {
                    return false;
                }
                return true;
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex.InnerException);
                Crashes.TrackError(ex);
                Analytics.TrackEvent(ErrorLogResources.GetLogin_OIDC + "EmployeeId");
                return false;
            }

        }


        public async Task GetRefreshToken(string currentRefreshToken)
        {
            // A null or empty refresh token leaves storage and navigation untouched.
            if (!string.IsNullOrEmpty(currentRefreshToken))
            {
                var refreshResult = await _client.RefreshTokenAsync(currentRefreshToken);
                // Only the access and refresh tokens are removed here. IdentityToken and
                // EmployeeId remain stored when the user is sent back to LoginPage.
                if (refreshResult.IsError)
                {
                    Xamarin.Essentials.SecureStorage.Remove("access_token");
                    Xamarin.Essentials.SecureStorage.Remove("refresh_token");
                    await NavigationService.NavigateAsync("LoginPage");
                }
                else
                {
                    // Uses the same "none" and empty-string fallbacks as LoginAsync.
                    await SecureStorage.SetAsync("refresh_token", refreshResult?.RefreshToken ?? "none");
                    await SecureStorage.SetAsync("access_token", refreshResult?.AccessToken ?? "");
                    Console.WriteLine($"\n\n");
                }
            }
        }
    }
}
