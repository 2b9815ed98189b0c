// Stand-in for the Android system's part in starting the app (the home screen's launcher and the activity manager):
// it finds the app's launcher activity, starts it as a tap on the icon does, and tells which page the app shows.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Xml.Linq;
using Android.App;
using Android.Content;
using Xamarin.Forms;
using XApplication = Xamarin.Forms.Application;

namespace AndroidLauncher
{
    public static class Launcher
    {
        static string dataDir;

        /// <summary>The app's private data folder, as Android gives each app: cache/ is its temp folder, files/ its
        /// documents folder (Path.GetTempPath() and the documents folder in .NET). Taken in the temp folder of the first call.</summary>
        public static string DataDir => dataDir ??= Path.Combine(Path.GetTempPath(), "android-data", Package);

        /// <summary>The package the app runs as: the manifest's.</summary>
        public static string Package => XDocument.Load(Path.Combine(AppContext.BaseDirectory, "AndroidManifest.xml")).Root.Attribute("package")?.Value;

        /// <summary>Starts the app afresh (any running activities are finished first) and returns the activity in front
        /// once the app shows a page, or whatever is in front when the timeout passes.</summary>
        public static Activity Launch(TimeSpan timeout)
        {
            List<Activity> running;
            lock (Activity.BackStack) running = Activity.BackStack.ToList();
            running.ForEach(a => a.Finish());
            MessagingCenter.ClearSubscribers();

            Xamarin.Essentials.AppInfo.PackageName = Package;
            Directory.CreateDirectory(Path.Combine(DataDir, "cache"));
            Directory.CreateDirectory(Path.Combine(DataDir, "files"));
            Environment.SetEnvironmentVariable("TMPDIR", Path.Combine(DataDir, "cache") + "/");
            Environment.SetEnvironmentVariable("XDG_DOCUMENTS_DIR", Path.Combine(DataDir, "files"));

            // Xamarin's build writes the activity marked MainLauncher into the manifest with the MAIN/LAUNCHER filter.
            var app = typeof(SyvoLio.Droid.MainActivity).Assembly;
            var main = app.GetTypes().Single(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
            Android.App.Application.Context.StartActivity(new Intent(Android.App.Application.Context, main).AddFlags(ActivityFlags.NewTask));

            var until = DateTime.UtcNow + timeout;
            while (DateTime.UtcNow < until && !(Activity.Resumed is Xamarin.Forms.Platform.Android.FormsAppCompatActivity && ShownPage() != null))
                Thread.Sleep(50);
            Thread.Sleep(200);
            return Activity.Resumed;
        }

        /// <summary>The page in front: MainPage, and inside a master-detail, navigation or tabbed page the visible one;
        /// a modal page covers them.</summary>
        public static Page ShownPage() => PageChain().LastOrDefault();

        public static IEnumerable<Page> PageChain()
        {
            var main = XApplication.Current?.MainPage;
            return Chain(main).Concat(Chain(main?.Navigation.ModalStack.LastOrDefault()));
        }

        static IEnumerable<Page> Chain(Page root)
        {
            for (var page = root; page != null;)
            {
                yield return page;
                page = page is MasterDetailPage md ? md.Detail
                    : page is NavigationPage nav ? nav.CurrentPage
                    : page is TabbedPage tabs ? tabs.CurrentPage
                    : null;
            }
        }

        /// <summary>Presses the back button: the activity in front handles it as a user's input.</summary>
        public static void PressBack() => Device.UserInput(() => Activity.Resumed?.OnBackPressed());

        static string Describe() => string.Join(" > ", PageChain().Select(p => p.GetType().Name));

        /// <summary>Usage: AndroidLauncher [seconds]. Runs for that long, or until standard input closes; a line "back"
        /// presses the back button.</summary>
        public static int Main(string[] args)
        {
            var activity = Launch(TimeSpan.FromSeconds(60));
            Console.WriteLine($"Package: {Xamarin.Essentials.AppInfo.PackageName}");
            Console.WriteLine($"Activity: {activity?.GetType().FullName ?? "none"}");
            Console.WriteLine($"Pages: {Describe()}");
            Console.WriteLine($"Shown page: {ShownPage()?.GetType().FullName ?? "none"}");
            if (args.Length > 0 && int.TryParse(args[0], out var seconds))
                Thread.Sleep(TimeSpan.FromSeconds(seconds));
            else
                for (string line; (line = Console.ReadLine()) != null;)
                {
                    if (line.Trim() == "back") PressBack();
                    Thread.Sleep(200);
                    Console.WriteLine(Activity.Resumed == null ? "App closed" : $"Shown page: {ShownPage()?.GetType().FullName}");
                }
            return ShownPage() == null ? 1 : 0;
        }
    }
}
