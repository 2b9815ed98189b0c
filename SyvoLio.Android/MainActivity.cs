/*
 * Hosts the Xamarin.Forms app on Android. It initializes platform plugins before loading App with
 * a Prism platform initializer, and it routes the hardware back button using shared page-state
 * flags. It also runs an inactivity logout on one Handler: a warning message is scheduled 9
 * minutes after each resume or user interaction, and when it fires it posts LogoutAction to run 1
 * minute later. Each interaction removes any pending logout and restarts the warning, and OnStop
 * clears both timers. AndroidInitializer registers the same three services with both Prism's
 * container and DependencyService.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Plugin.Fingerprint;
using System;
using SyvoLio.ViewModels;
using SyvoLio.Utility;
using Microsoft.AppCenter.Crashes;
using Prism;
using Prism.Ioc;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Acr.UserDialogs;
using SyvoLio.Views;
using FFImageLoading.Forms.Platform;
using Firebase;
using Android.Content;
using SyvoLio.Interfaces;
using SyvoLio.Droid.PlatformServices;

namespace SyvoLio.Droid
{
    [Activity(Label = "SOLVETRO Mobile", Icon = "@mipmap/appicon", Theme = "@style/MainTheme", MainLauncher = false, ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation | ConfigChanges.UiMode | ConfigChanges.ScreenLayout | ConfigChanges.SmallestScreenSize, ScreenOrientation = ScreenOrientation.Portrait)]
    public class MainActivity : global::Xamarin.Forms.Platform.Android.FormsAppCompatActivity
    {
        /// <summary>
        /// Carries both timers: message code 1 is the warning, and posts of LogoutAction are the
        /// logout. It is created in OnCreate, which runs before OnResume first uses it.
        /// </summary>
        public Handler DisconnectWarningHandler;
        /// <summary>
        /// Milliseconds: 1000 * 9 * 60 = 540,000 ms.
        /// </summary>
        public static long DISCONNECT_WARNING = 1000 * 9 * 60;// 9 mins
        /// <summary>
        /// 60,000 ms, so an idle foreground user is logged out about 10 minutes after the last
        /// interaction.
        /// </summary>
        public static long DISCONNECT_TIMEOUT = 1000 * 60;// 1 mins
        protected override void OnCreate(Bundle savedInstanceState)
        {
            // These layout resources are set before base.OnCreate, which inflates them.
            TabLayoutResource = Resource.Layout.Tabbar;
            ToolbarResource = Resource.Layout.toolbar;
            base.OnCreate(savedInstanceState);

            FirebaseApp.InitializeApp(this);
            CrossFingerprint.SetCurrentActivityResolver(() => this);
            Rg.Plugins.Popup.Popup.Init(this, savedInstanceState);
            CachedImageRenderer.Init(true);
            CachedImageRenderer.InitImageViewHandler();
            // Created without an explicit Looper, so it binds to the UI thread that OnCreate runs
            // on, and LogoutAction also runs there.
            DisconnectWarningHandler = new Handler(new WarningHandlerICallback(this));
            Xamarin.Essentials.Platform.Init(this, savedInstanceState);

            // Forms.Init must precede LoadApplication below.
            Xamarin.Forms.Forms.Init(this, savedInstanceState);
            UserDialogs.Init(this);
            var width = Resources.DisplayMetrics.WidthPixels;
            var density = Resources.DisplayMetrics.Density;
            // Converts the pixel width to density-independent units, e.g. 1080 px at density 2.625
            // gives 1079.5 / 2.625 ≈ 411.24, which the cast truncates to 411.
            var widthdp = ((width) - 0.5f) / density;
            App.screenWidth = (int)widthdp;

            LoadApplication(new App(new AndroidInitializer()));

            // SetStatusBarColor exists only from API level 21.
            if ((int)Android.OS.Build.VERSION.SdkInt >= 21)
            {
                Window.SetStatusBarColor(Android.Graphics.Color.ParseColor("#8DC53E"));
            }
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Android.Content.PM.Permission[] grantResults)
        {
            // Errors while forwarding the permission result are written to the console and
            // reported to App Center instead of being rethrown.
            try
            {
                Xamarin.Essentials.Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);
                base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
                if ((int)Android.OS.Build.VERSION.SdkInt >= 21)
                {
                    Window.SetStatusBarColor(Android.Graphics.Color.ParseColor("#8DC53E"));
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
        /// The checks run in priority order and only the first match acts: an open account page
        /// (whose flag is cleared here), the open master menu, an open popup, and then the
        /// tab-specific rule. Any other case falls back to the default back behaviour.
        /// </summary>
        public override async void OnBackPressed()
        {
            if (!string.IsNullOrEmpty(ExtensionUtility.currentPageName))
            {
                MessagingCenter.Send("true", "CloseUsingAccountPage");
                ExtensionUtility.currentPageName = null;
            }
            else if (ExtensionUtility.isMasterPageOpened)
            {
                MessagingCenter.Send("true", "CloseMasterPage");
            }
            else if (ExtensionUtility.isPopupOpen)
            {
                await PopupNavigation.Instance.PopAsync(true);
            }
            else if (Xamarin.Forms.Application.Current.MainPage is MasterPage)
            {
                var masterPage = (MasterPage)Xamarin.Forms.Application.Current.MainPage;
                if (masterPage.Detail is NavigationPage)
                {
                    var nav_Page = (NavigationPage)masterPage.Detail;
                    if (nav_Page.CurrentPage is TabbarPage)
                    {
                        var page = nav_Page.CurrentPage as TabbarPage;
                        if ((page.CurrentPage as NavigationPage) != null)
                        {
                            var contentPage = (page.CurrentPage as NavigationPage).CurrentPage as ContentPage;
                            // When the selected tab's current page is a transaction, claim or
                            // message page, or a StackLayout whose first child is a claim page,
                            // back returns to the first tab instead of leaving.
                            if (contentPage != null && (((contentPage.Content as StackLayout) != null && (contentPage.Content as StackLayout).Children[0] is FileClaimPage) || (contentPage.Content is TranscationPage || contentPage.Content is FileClaimPage || contentPage.Content is MessagePage)))
                            {
                                page.CurrentPage = page.Children[0];

                            }
                            else
                            {
                                base.OnBackPressed();
                            }
                        }
                        else
                        {
                            base.OnBackPressed();
                        }
                    }
                    else
                    {
                        base.OnBackPressed();
                    }

                }
                else
                {
                    base.OnBackPressed();
                }

            }
            else
            {
                base.OnBackPressed();
            }
        }
        /// <summary>
        /// Kept as one delegate field so that RemoveCallbacks matches the exact instance posted by
        /// PostDelayed.
        /// </summary>
        System.Action LogoutAction = () =>
        {
            // Time to logout!
            App.LogOutUser(false);
        };

        /// <summary>
        /// Receives message 1 once the warning delay passes and starts the one-minute logout
        /// countdown. Returning true marks the message as handled.
        /// </summary>
        public class WarningHandlerICallback : Java.Lang.Object, Handler.ICallback
        {
            private MainActivity mainActivity;

            public WarningHandlerICallback(MainActivity mainActivity)
            {
                this.mainActivity = mainActivity;
            }

            public bool HandleMessage(Message msg)
            {
                mainActivity.resetDisconnectTimer();
                return true;
            }
        }

        public void resetWarningTimer()
        {
            // Removing first leaves at most one pending warning message.
            DisconnectWarningHandler.RemoveMessages(1);
            DisconnectWarningHandler.SendEmptyMessageDelayed(1, DISCONNECT_WARNING);
        }

        public void stopWarningTimer()
        {
            DisconnectWarningHandler.RemoveMessages(1);
        }

        public void resetDisconnectTimer()
        {
            // Removing first leaves at most one pending logout, restarting its full minute.
            DisconnectWarningHandler.RemoveCallbacks(LogoutAction);
            DisconnectWarningHandler.PostDelayed(LogoutAction, DISCONNECT_TIMEOUT);
        }

        public void stopDisconnectTimer()
        {
            DisconnectWarningHandler.RemoveCallbacks(LogoutAction);
        }

        protected override void OnStop()
        {
            base.OnStop();
            // stop the timers while the app is in the background
            stopWarningTimer();
            stopDisconnectTimer();
        }

        /// <summary>
        /// Returning to the foreground restarts the warning countdown and cancels any pending
        /// logout.
        /// </summary>
        protected override void OnResume()
        {
            base.OnResume();
            resetWarningTimer();
            stopDisconnectTimer();
        }

        /// <summary>
        /// Every touch or key event restarts the idle countdown from zero.
        /// </summary>
        public override void OnUserInteraction()
        {
            resetWarningTimer();
            stopDisconnectTimer();
        }
    }

    /// <summary>
    /// Each service is registered twice: with Prism's container for constructor injection, and with
    /// DependencyService for code that resolves through DependencyService.Get.
    /// </summary>
    public class AndroidInitializer : IPlatformInitializer
    {
        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
            // UserDialogs.Init runs in OnCreate before LoadApplication, so this instance is
            // already set up when registered.
            containerRegistry.RegisterInstance(UserDialogs.Instance);
            containerRegistry.Register<IAppSettingsHelper, AppSettingsInterface>();
            containerRegistry.Register<IClearCookies, IClearCookiesImplementation>();
            containerRegistry.Register<IResizer, ImageResizer>();
            DependencyService.Register<IAppSettingsHelper, AppSettingsInterface>();
            DependencyService.Register<IClearCookies, IClearCookiesImplementation>();
            DependencyService.Register<IResizer, ImageResizer>();
        }
    }
}
