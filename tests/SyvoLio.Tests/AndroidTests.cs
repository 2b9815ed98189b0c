/*
 * Runs the Android side of the app as a user would: each test starts the app afresh or logs in
 * through Harness, then calls into the messaging service, a renderer, the activity or the back
 * button. Results are read from what the app leaves behind, such as the notifications and date
 * dialogs it showed, SecureStorage, the server's /stub/state and the activity left in front. These
 * recorders and the MainActivity timeouts are static and shared, so the tests depend on Harness
 * turning off parallel runs.
 */
using System.Text.Json.Nodes;
using Acr.UserDialogs;
using Android.Content;
using Firebase.Messaging;
using Rg.Plugins.Popup.Services;
using SyvoLio.Droid;
using SyvoLio.Droid.CustomRenderers;
using SyvoLio.Utility.CustomControl;
using SyvoLio.Views;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xunit;
using Activity = Android.App.Activity;
using DatePickerDialog = Android.App.DatePickerDialog;
using NotificationManager = Android.App.NotificationManager;

namespace SyvoLio.Tests
{
    public class AndroidTests
    {
        /// <summary>
        /// Reaches through the menu page's Detail NavigationPage to the TabbarPage at its top; the
        /// casts throw if login left any other page there.
        /// </summary>
        static TabbarPage Tabs(MasterPage master) => (TabbarPage)((NavigationPage)master.Detail).CurrentPage;

        [Fact]
        public void NewTokenIsKeptAndRegisteredWithTheApiAfterLogIn()
        {
            Harness.Start();
            var token = "fcm-" + Guid.NewGuid().ToString("N");
            new MyFirebaseMessagingService().OnNewToken(token);
            // WaitUntil polls because the token reaches SecureStorage under "FCMToken" without the
            // call waiting for it.
            Assert.True(Harness.WaitUntil(() => SecureStorage.GetAsync("FCMToken").Result == token));

            // Logging in is what sends the stored token to the API.
            Harness.LogIn();

            using var http = new HttpClient();
            JsonNode registration = null;
            // The Guid makes the token unique, so matching on it finds only this run's entry among
            // registrations left by earlier tests; the assignment inside the lambda keeps that
            // entry for the asserts below.
            Assert.True(Harness.WaitUntil(() => (registration = JsonNode.Parse(http.GetStringAsync(Harness.ServerAddress + "/stub/state").Result)["deviceRegistrations"]
                .AsArray().LastOrDefault(r => (string)r["deviceToken"] == token)) != null));
            Assert.Equal("fcm", (string)registration["platform"]);
            Assert.StartsWith("REG-", (string)registration["registrationId"]);
        }

        [Fact]
        public void ReceivedMessageIsShownAsNotificationOnDefaultChannel()
        {
            Harness.Start();

            // The data dictionary holds one pair, and the expected tuple shows its key becomes the
            // title and its value the text.
            new MyFirebaseMessagingService().OnMessageReceived(new RemoteMessage(new Dictionary<string, string> { ["Claim approved"] = "Your claim of $25.00 was approved" }));

            var shown = NotificationManager.Shown.Last();
            Assert.Equal(("default", "Claim approved", "Your claim of $25.00 was approved"), (shown.ChannelId, shown.Title, shown.Text));
            Assert.True(NotificationManager.Channels.ContainsKey("default"));
        }

        [Fact]
        public void DatePickerShowsTodayAndOkSetsDateWhileCancelClearsIsDateSet()
        {
            var activity = Harness.Start();
            var picker = new CustomDatePicker { Format = "MM/dd/yyyy" };
            var renderer = (CustomDatePickerRenderer)Xamarin.Forms.Platform.Android.Platform.CreateRendererWithContext(picker, activity);
            // Quoting the slashes keeps them literal, so the expected text does not follow the
            // culture's date separator.
            Assert.Equal(DateTime.Now.ToString("MM'/'dd'/'yyyy"), renderer.Control.Text);

            renderer.Control.PerformClick();
            var dialog = DatePickerDialog.Shown.Last();
            // Month 2 is zero-based as in Android's DatePicker, so the chosen date is 14 March
            // 2026, as the assert expects.
            dialog.DatePicker.UpdateDate(2026, 2, 14);
            dialog.GetButton((int)DialogButtonType.Positive).PerformClick();
            Assert.Equal((new DateTime(2026, 3, 14), true, "03/14/2026"), (picker.Date, picker.IsDateSet, renderer.Control.Text));

            renderer.Control.PerformClick();
            // Each click opens a new dialog rather than reusing the earlier one.
            Assert.NotSame(dialog, DatePickerDialog.Shown.Last());
            DatePickerDialog.Shown.Last().GetButton((int)DialogButtonType.Negative).PerformClick();
            Assert.False(picker.IsDateSet);
        }

        [Fact]
        public void InactivityWarningThenDisconnectLogsOutUnlessUserInteracts()
        {
            // The timeouts are static and shared by every test, so they are saved here and
            // restored in finally.
            var (warning, timeout) = (MainActivity.DISCONNECT_WARNING, MainActivity.DISCONNECT_TIMEOUT);
            try
            {
                Harness.LogIn();
                (MainActivity.DISCONNECT_WARNING, MainActivity.DISCONNECT_TIMEOUT) = (600, 400);
                var activity = (MainActivity)Activity.Resumed;
                // Eight interactions 200 ms apart keep resetting the shortened timers for about
                // 1.6 s; the user must still be logged in on the tab page afterwards.
                for (var i = 0; i < 8; i++)
                {
                    activity.OnUserInteraction();
                    Thread.Sleep(200);
                }
                Assert.True(App.IsUserLoggedIn);
                Assert.IsType<TabbarPage>(((NavigationPage)((MasterPage)Xamarin.Forms.Application.Current.MainPage).Detail).CurrentPage);

                // Once interaction stops, the warning and disconnect must run on their own and
                // return to LoginPage within 10 s.
                Assert.True(Harness.WaitUntil(() => Harness.Shown is LoginPage, 10));
                Assert.False(App.IsUserLoggedIn);
            }
            finally
            {
                (MainActivity.DISCONNECT_WARNING, MainActivity.DISCONNECT_TIMEOUT) = (warning, timeout);
            }
        }

        [Fact]
        public void BackFromTransactionsTabReturnsHome()
        {
            var tabs = Tabs(Harness.LogIn());
            // Waits for the tab's first load to end so the tab switch does not race it; the result
            // is not asserted.
            Harness.WaitUntil(() => !UserDialogs.IsLoading);
            tabs.CurrentPage = tabs.Children[2];

            // Back on a tab other than home switches to the home tab and keeps MainActivity in
            // front.
            AndroidLauncher.Launcher.PressBack();

            Assert.Same(tabs.Children[0], tabs.CurrentPage);
            Assert.IsType<MainActivity>(Activity.Resumed);
        }

        [Fact]
        public void BackClosesFileClaimPopupThenReturnsHome()
        {
            var tabs = Tabs(Harness.LogIn());
            Harness.WaitUntil(() => !UserDialogs.IsLoading);
            tabs.CurrentPage = tabs.Children[1];
            // Choosing the claim tab opens exactly one popup, its notice.
            Assert.True(Harness.WaitUntil(() => PopupNavigation.Instance.PopupStack.Count == 1));

            // The first Back closes only the popup; the tab stays selected.
            AndroidLauncher.Launcher.PressBack();
            Assert.True(Harness.WaitUntil(() => PopupNavigation.Instance.PopupStack.Count == 0));
            Assert.Same(tabs.Children[1], tabs.CurrentPage);

            AndroidLauncher.Launcher.PressBack();
            Assert.Same(tabs.Children[0], tabs.CurrentPage);
        }

        [Fact]
        public void BackOnHomeTabDoesAndroidsDefault()
        {
            Harness.LogIn();

            // On the home tab Back falls through to Android's default, which leaves no resumed
            // activity.
            AndroidLauncher.Launcher.PressBack();

            Assert.Null(Activity.Resumed);
        }
    }
}
