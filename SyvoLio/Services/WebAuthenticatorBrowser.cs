using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using IdentityModel.OidcClient.Browser;
using Xamarin.Essentials;

namespace SyvoLio.Services
{
    /// <summary>
    /// The OidcClient browser: runs the sign-in (and sign-out) page through Xamarin.Essentials' WebAuthenticator.
    /// </summary>
    public class WebAuthenticatorBrowser : IBrowser
    {
        /// <summary>
        /// Only TaskCanceledException becomes UserCancel; any other failure of the authenticator
        /// reaches the caller.
        /// </summary>
        public async Task<BrowserResult> InvokeAsync(BrowserOptions options, CancellationToken cancellationToken = default)
        {
            try
            {
                var result = await WebAuthenticator.AuthenticateAsync(new Uri(options.StartUrl), new Uri(options.EndUrl));

                return new BrowserResult
                {
                    ResultType = BrowserResultType.Success,
                    Response = ToResponseUrl(options.EndUrl, result)
                };
            }
            catch (TaskCanceledException)
            {
                return new BrowserResult
                {
                    ResultType = BrowserResultType.UserCancel
                };
            }
        }

        /// <summary>
        /// Builds the redirect URL the sign-in page answered with, from the parameters the authenticator returned.
        /// </summary>
        static string ToResponseUrl(string endUrl, WebAuthenticatorResult result)
        {
            // A property with a null value becomes "key=", and a missing result or property list
            // gives no parameters.
            var parameters = result?.Properties?.Select(p => $"{Uri.EscapeDataString(p.Key)}={Uri.EscapeDataString(p.Value ?? string.Empty)}")
                ?? Enumerable.Empty<string>();
            return $"{endUrl}#{string.Join("&", parameters)}";
        }
    }
}
