// Joins the app for the tests as a user runs it: the server stand-in on a free loopback port, the app's two settings
// pointed at it, and the app started by the Android launcher stand-in. Device stores and temp files go to a folder of the run.
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using Xamarin.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SyvoLio.Tests
{
    /// <summary>
    /// Its static constructor runs once, before the first test that uses it, so every test shares
    /// one server and one folder.
    /// </summary>
    public static class Harness
    {
        /// <summary>
        /// The process id keeps the folders of concurrent test runs apart.
        /// </summary>
        public static readonly string Folder = Path.Combine(Path.GetTempPath(), "syvolio-tests-" + Environment.ProcessId);
        public static readonly string ServerAddress;
        static readonly Process server;

        static Harness()
        {
            // Points the app's device stores and temp files into the run's folder.
            Directory.CreateDirectory(Path.Combine(Folder, "tmp"));
            Environment.SetEnvironmentVariable("HOME", Path.Combine(Folder, "home"));
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(Folder, "data"));
            Environment.SetEnvironmentVariable("TMPDIR", Path.Combine(Folder, "tmp"));
            // Port 0 makes the OS pick a free port. The listener is stopped so the server can bind
            // that port.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            ServerAddress = $"http://127.0.0.1:{port}";
            Environment.SetEnvironmentVariable("SYVOLIO_API_BASE", ServerAddress);
            Environment.SetEnvironmentVariable("SYVOLIO_AUTHORITY", ServerAddress + "/idp");

            // BaseDirectory ends in bin/<configuration>/<framework>/. The trailing separator is
            // trimmed so Parent is the configuration folder, and the server is then taken from the
            // same configuration.
            var configuration = new DirectoryInfo(AppContext.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar)).Parent.Name;
            var serverFolder = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../../../stubs/Server/bin", configuration, "net10.0"));
            server = Process.Start(new ProcessStartInfo("dotnet", $"SyvoLio.Server.dll --urls {ServerAddress}")
            {
                WorkingDirectory = serverFolder,
                RedirectStandardOutput = true,
                UseShellExecute = false
            });
            // Errors are ignored because the server may already have exited.
            AppDomain.CurrentDomain.ProcessExit += (s, e) => { try { server.Kill(); } catch { } };
            using var http = new HttpClient();
            // The server is ready once its identity provider's discovery document answers (up to
            // 30 s).
            WaitUntil(() => { try { return http.GetAsync(ServerAddress + "/idp/.well-known/openid-configuration").Result.IsSuccessStatusCode; } catch { return false; } }, 30);
        }

        /// <summary>
        /// An exception counts as not yet. After the deadline the condition is checked once more,
        /// so one that comes true at the very end still passes. It polls every 50 ms.
        /// </summary>
        public static bool WaitUntil(Func<bool> condition, double seconds = 15)
        {
            var until = DateTime.UtcNow.AddSeconds(seconds);
            while (DateTime.UtcNow < until)
            {
                try { if (condition()) return true; } catch { }
                Thread.Sleep(50);
            }
            return condition();
        }

        // Starts the app afresh through the launcher (SplashActivity, MainActivity, App) and returns the activity in front.
        public static Android.App.Activity Start()
        {
            // A new process: the app's shared state starts empty.
            foreach (var field in typeof(SyvoLio.Utility.ExtensionUtility).GetFields(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static))
                field.SetValue(null, field.FieldType.IsValueType ? Activator.CreateInstance(field.FieldType) : null);
            App.IsUserLoggedIn = false;
            // A fresh popup navigation, so popups left from an earlier test are not counted.
            Rg.Plugins.Popup.Services.PopupNavigation.Instance = new Rg.Plugins.Popup.Services.PopupNavigation();
            return AndroidLauncher.Launcher.Launch(TimeSpan.FromSeconds(30));
        }

        public static Page Shown => AndroidLauncher.Launcher.ShownPage();

        // Starts the app and signs in on LoginPage as that user of the server's seed; returns once the menu page shows.
        public static SyvoLio.Views.MasterPage LogIn(string user = "jordan", string password = "Jordan#2026")
        {
            Start();
            Xamarin.Essentials.WebAuthenticator.UserName = user;
            Xamarin.Essentials.WebAuthenticator.Password = password;
            var login = (SyvoLio.Views.LoginPage)Shown;
            // Cleared so the wait below sees this login's "Initializing..." rather than an earlier
            // one. The lock guards against app threads adding texts.
            lock (Acr.UserDialogs.UserDialogs.LoadingTexts) Acr.UserDialogs.UserDialogs.LoadingTexts.Clear();
            ((System.Windows.Input.ICommand)login.BindingContext.GetType().GetProperty("LoginCommand").GetValue(login.BindingContext)).Execute(null);
            Assert.True(WaitUntil(() => Application.Current.MainPage is SyvoLio.Views.MasterPage, 30), "the menu page did not show");
            // The tabs load the employee's data once the menu page shows ("Initializing..."); wait for it to end.
            WaitUntil(() => { lock (Acr.UserDialogs.UserDialogs.LoadingTexts) return Acr.UserDialogs.UserDialogs.LoadingTexts.LastOrDefault() == "Initializing..." && !Acr.UserDialogs.UserDialogs.IsLoading; }, 30);
            return (SyvoLio.Views.MasterPage)Application.Current.MainPage;
        }
    }
}
