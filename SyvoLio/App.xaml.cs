/*
 * Boots the Prism application and manages session and cleanup work around the app lifecycle.
 * RegisterTypes fills the container with pages, a dialog and services. OnInitialized then
 * navigates to LoginPage and, after that finishes, deletes image and PDF files under the temp and
 * documents folders. OnSleep stores a timestamp that OnResume compares against a 600-second limit
 * to decide whether to call LogOutUser. LogOutUser and OnResume talk to the rest of the app only
 * through MessagingCenter messages, and logout messages go out only while the static
 * IsUserLoggedIn flag is true.
 */
using SyvoLio.Models;
using SyvoLio.Services;
using SyvoLio.Utility;
using Prism;
using Prism.Ioc;
using Prism.Unity;
using System;
using System.IO;
using Microsoft.AppCenter.Crashes;
using Xamarin.Forms;
using Plugin.DeviceInfo;
using SyvoLio.Resources;
using Xamarin.Essentials;
using Xamarin.Forms.Xaml;
using Acr.UserDialogs;
using Prism.Logging;
using SyvoLio.Interfaces;
using SyvoLio.Loggers;
using SyvoLio.ViewModels;
using SyvoLio.Views;

namespace SyvoLio
{
    public partial class App : PrismApplication
    {
        public static int screenWidth;
        /// <summary>
        /// LogOutUser sends its Timeout message only while this is true, and it starts false.
        /// </summary>
        public static bool IsUserLoggedIn = false;
        /// <summary>
        /// Chains to the initializer overload with null, so no platform-specific registrations are
        /// added.
        /// </summary>
        public App() : this(null) { }
        /// <summary>
        /// Stays null until the first OnSleep, so a resume with no earlier sleep never triggers a
        /// logout.
        /// </summary>
        private DateTime? SleepTime;
        public App(IPlatformInitializer initializer) : base(initializer) { }

        /// <summary>
        /// InitializeComponent loads the XAML resources before any page is shown, and
        /// VersionTracking.Track records this launch so Xamarin.Essentials version-history queries
        /// have data.
        /// </summary>
        protected override async void OnInitialized()
        {
            InitializeComponent();
            VersionTracking.Track();
            await NavigationService.NavigateAsync("LoginPage");
            // Runs only after the navigation await completes, so the cleanup starts once the login
            // page is up.
            RemovePhiFiles();

        }

        protected override void RegisterTypes(IContainerRegistry containerRegistry)
        {
            containerRegistry.RegisterForNavigation<NavigationPage>();
            containerRegistry.RegisterForNavigation<LoginPage>();
            containerRegistry.RegisterForNavigation<MasterPage>();
            containerRegistry.RegisterForNavigation<TabbarPage>();
            containerRegistry.RegisterForNavigation<HomeDetailPage>();
            containerRegistry.RegisterForNavigation<AccountDetailPage>();
            containerRegistry.RegisterForNavigation<TransactionDetailPage>();
            containerRegistry.RegisterForNavigation<TransactionFilterPage>();
            // Only this page names its view model explicitly; the other pages rely on Prism's
            // naming convention to find theirs.
            containerRegistry.RegisterForNavigation<SubmitDocumentPage, SubmitDocumentViewModel>();
            containerRegistry.RegisterForNavigation<ClaimReviewPage>();
            containerRegistry.RegisterForNavigation<MessageDetailPage>();
            containerRegistry.RegisterForNavigation<ProfilePage>();
            containerRegistry.RegisterForNavigation<UsingMyAccountPage>();
            containerRegistry.RegisterForNavigation<UsingAccountURLPage>();
            containerRegistry.RegisterForNavigation<ContactUsPage>();
            containerRegistry.RegisterForNavigation<FeedbackPage>();
            containerRegistry.RegisterForNavigation<SettingsPage>();
            containerRegistry.RegisterForNavigation<ViewStatementPage>();
            containerRegistry.RegisterForNavigation<Views.Popup.RGPopupPage>();
            containerRegistry.RegisterDialog<DialoguePage, DialoguePageViewModel>();

            // Every resolve of IUserDialogs returns this one shared instance.
            containerRegistry.RegisterInstance<IUserDialogs>(UserDialogs.Instance);
            containerRegistry.RegisterSingleton<ILogger, AppCenterLogger>();
            // Registered without Singleton, so each resolve creates a new DocumentService.
            containerRegistry.Register<IDocumentService, DocumentService>();
            containerRegistry.RegisterSingleton<IRestService, RestService>();
            // RestService asks for IOpenIDOperation and OpenIDOperation for IRestService: the sign-in operation gets a
            // RestService of its own, made without one, and the app's RestService gets that sign-in operation.
            containerRegistry.RegisterInstance<IOpenIDOperation>((OpenIDOperation)Container.Resolve(typeof(OpenIDOperation), (typeof(IRestService), new RestService())));
        }

        /// <summary>
        /// The inner method catches its own errors, so this catch handles failures such as
        /// resolving the folder paths.
        /// </summary>
        private static void RemovePhiFiles()
        {
            try
            {
                RemoveFilesFromDirectory(Path.GetTempPath(), true);
                RemoveFilesFromDirectory(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), true);
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

        /// <summary>
        /// Deletes matching files, then recurses into subfolders when asked. Because each call
        /// catches its own exception, an error stops only the remaining files and subfolders of
        /// that one folder, and the parent goes on with its other subfolders.
        /// </summary>
        private static void RemoveFilesFromDirectory(string folderPath, bool includeSubdirectories = false)
        {
            try
            {
                var files = Directory.GetFiles(folderPath);
                foreach (var file in files)
                {
                    // Matching ignores case, so "scan.JPG" is deleted. ".tif" and ".tiff" are both
                    // listed because "a.tiff" does not end with ".tif".
                    if (file.EndsWith(".jpeg", StringComparison.CurrentCultureIgnoreCase) ||
                        file.EndsWith(".jpg", StringComparison.CurrentCultureIgnoreCase) ||
                        file.EndsWith(".png", StringComparison.CurrentCultureIgnoreCase) ||
                        file.EndsWith(".tif", StringComparison.CurrentCultureIgnoreCase) ||
                        file.EndsWith(".tiff", StringComparison.CurrentCultureIgnoreCase) ||
                        file.EndsWith(".gif", StringComparison.CurrentCultureIgnoreCase) ||
                        file.EndsWith(".pdf", StringComparison.CurrentCultureIgnoreCase))
                    {
                        File.Delete(file);
                    }
                }
                // The default is false, which limits the work to the given folder's own files.
                if (includeSubdirectories)
                {
                    var subFolders = Directory.GetDirectories(folderPath);
                    foreach (var subFolder in subFolders)
                    {
                        RemoveFilesFromDirectory(subFolder, includeSubdirectories);
                    }
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

        protected override void OnSleep()
        {
            base.OnSleep();
            // Stores local wall-clock time, which OnResume measures the time away against.
            SleepTime = DateTime.Now;
        }

        protected override void OnStart()
        {
            base.OnStart();
        }

        protected override void OnResume()
        {
            base.OnResume();
            // For example, sleeping at 10:00:00 and resuming at 10:10:01 gives 601 s, which is
            // over 600 and logs out; exactly 600 s does not.
            if (SleepTime != null && DateTime.Now.Subtract((DateTime)SleepTime) > TimeSpan.FromSeconds(600))
            {
                LogOutUser();
            }
            // Sent on every resume, including one that just requested a logout.
            MessagingCenter.Send<string>("true", "UpdatePage");

        }

        /// <summary>
        /// The Timeout payload is "force_close" when isForceClose is true and "true" otherwise.
        /// Nothing is sent while IsUserLoggedIn is false.
        /// </summary>
        public static void LogOutUser(bool isForceClose = false)
        {
            try
            {
                if (IsUserLoggedIn)
                {
                    if (isForceClose)
                        MessagingCenter.Send<string>("force_close", "Timeout");
                    else
                        MessagingCenter.Send<string>("true", "Timeout");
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
        /// Overwrites the shared Constants strings with either the Face ID or the Touch ID title
        /// and message from AppResources, so later prompts use the chosen wording.
        /// </summary>
        public static void SetBiometricText(bool isFaceId)
        {
            Constants.BIOMETRIC_TITLE_IOS = isFaceId ? AppResources.Face_Title : AppResources.Touch_Title;
            Constants.BIOMETRIC_MSG_IOS = isFaceId ? AppResources.Face_Msg : AppResources.Touch_Msg;            
        }

    }
}
