// Stand-in for Xamarin.Essentials: SecureStorage (kept in LocalApplicationData/SyvoLio/securestorage.json, so values
// last across restarts), Connectivity (network state set by the caller), VersionTracking, AppInfo, Browser (records
// what it opens), WebAuthenticator (signs in against the sign-in server with the user name and password a caller set),
// PermissionException and Platform.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Threading.Tasks;
using Plugins;

namespace Xamarin.Essentials
{
    public static class SecureStorage
    {
        private const string FileName = "securestorage.json";

        public static Task<string> GetAsync(string key)
        {
            return Task.FromResult(LocalStore.Use(FileName, values => (values.TryGetValue(key, out var value) ? value : null, false)));
        }

        public static Task SetAsync(string key, string value)
        {
            if (value == null)
                throw new ArgumentNullException(nameof(value));
            LocalStore.Use(FileName, values => { values[key] = value; return (true, true); });
            return Task.CompletedTask;
        }

        public static bool Remove(string key)
        {
            return LocalStore.Use(FileName, values => { var removed = values.Remove(key); return (removed, removed); });
        }

        public static void RemoveAll()
        {
            LocalStore.Use(FileName, values => { values.Clear(); return (true, true); });
        }
    }

    public enum NetworkAccess
    {
        Unknown,
        None,
        Local,
        ConstrainedInternet,
        Internet
    }

    public static class Connectivity
    {
        // What the phone's network is doing; a caller sets it (a real phone would report it).
        public static NetworkAccess NetworkAccess { get; set; } = NetworkAccess.Internet;
    }

    public static class AppInfo
    {
        private static readonly AssemblyName entry = (Assembly.GetEntryAssembly() ?? typeof(AppInfo).Assembly).GetName();

        // Android reads these from the package; here they come from the entry assembly unless a caller sets them.
        public static string PackageName { get; set; } = entry.Name;

        public static string VersionString { get; set; } = $"{entry.Version?.Major ?? 1}.{entry.Version?.Minor ?? 0}";

        public static string BuildString { get; set; } = (entry.Version?.Build ?? 0).ToString();
    }

    public static class VersionTracking
    {
        private const string FileName = "versiontracking.json";

        public static bool IsFirstLaunchEver { get; private set; }

        public static bool IsFirstLaunchForCurrentVersion { get; private set; }

        public static void Track()
        {
            var version = AppInfo.VersionString;
            LocalStore.Use(FileName, values =>
            {
                var versions = values.TryGetValue("versions", out var list) ? list.Split('|').ToList() : new List<string>();
                IsFirstLaunchEver = versions.Count == 0;
                IsFirstLaunchForCurrentVersion = !versions.Contains(version);
                if (IsFirstLaunchForCurrentVersion)
                    values["versions"] = string.Join("|", versions.Append(version));
                return (true, IsFirstLaunchForCurrentVersion);
            });
        }
    }

    public enum BrowserLaunchMode
    {
        SystemPreferred,
        External
    }

    public static class Browser
    {
        // Every address the app asked the browser to open, in order.
        public static List<string> OpenedUris { get; } = new List<string>();

        public static Task OpenAsync(string uri, BrowserLaunchMode launchMode)
        {
            lock (OpenedUris)
            {
                OpenedUris.Add(uri);
            }
            return Task.CompletedTask;
        }
    }

    public class WebAuthenticatorResult
    {
        public WebAuthenticatorResult(Uri uri)
        {
            Read(uri.Query, Properties);
            Read(uri.Fragment, Properties);
        }

        public Dictionary<string, string> Properties { get; } = new Dictionary<string, string>();

        public string Get(string key)
        {
            return Properties.TryGetValue(key, out var value) ? value : null;
        }

        // Adds the name=value pairs of a query or fragment.
        internal static void Read(string part, IDictionary<string, string> into)
        {
            foreach (var pair in part.TrimStart('?', '#').Split('&', StringSplitOptions.RemoveEmptyEntries))
            {
                var at = pair.IndexOf('=');
                into[Unescape(at < 0 ? pair : pair.Substring(0, at))] = at < 0 ? string.Empty : Unescape(pair.Substring(at + 1));
            }
        }

        private static string Unescape(string text)
        {
            return Uri.UnescapeDataString(text.Replace('+', ' '));
        }
    }

    public static class WebAuthenticator
    {
        // What "the user types" on the sign-in page.
        public static string UserName { get; set; }

        public static string Password { get; set; }

        // Every address the app sent the user to, in order.
        public static List<Uri> Requests { get; } = new List<Uri>();

        // Posts the page's form (the url's query plus user name and password) and follows nothing: a 302 back to
        // callbackUrl ends the sign-in, anything else means the user gave up.
        public static async Task<WebAuthenticatorResult> AuthenticateAsync(Uri url, Uri callbackUrl)
        {
            lock (Requests)
            {
                Requests.Add(url);
            }
            var form = new Dictionary<string, string>();
            WebAuthenticatorResult.Read(url.Query, form);
            form["username"] = UserName ?? string.Empty;
            form["password"] = Password ?? string.Empty;
            string location;
            try
            {
                using (var client = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false }))
                using (var response = await client.PostAsync(url.GetLeftPart(UriPartial.Path), new FormUrlEncodedContent(form)))
                {
                    location = (int)response.StatusCode == 302 ? response.Headers.Location?.OriginalString : null;
                }
            }
            catch (HttpRequestException ex)
            {
                throw new TaskCanceledException(ex.Message, ex);
            }
            if (location == null || !location.StartsWith(callbackUrl.OriginalString.TrimEnd('/'), StringComparison.OrdinalIgnoreCase))
                throw new TaskCanceledException();
            return new WebAuthenticatorResult(new Uri(location));
        }
    }

    public class PermissionException : UnauthorizedAccessException
    {
        public PermissionException(string message) : base(message)
        {
        }
    }

    public static class Platform
    {
        public static object CurrentActivity { get; private set; }

        public static void Init(object activity, object bundle)
        {
            CurrentActivity = activity;
        }

        // Generic over the grant array so the Android head's Permission[] is taken without Android types; no
        // permission request is ever left waiting in this stand-in, so there is nothing to hand the result to.
        public static void OnRequestPermissionsResult<T>(int requestCode, string[] permissions, T[] grantResults)
        {
        }
    }
}
