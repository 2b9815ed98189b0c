/*
 * Tests the side menu's pages: profile, account-use links, contact form, feedback, settings, HSA
 * statements and the legal links. LogIn resets statics and open popups, waits for the home data
 * and selects the third tab, so each test can check that closing a menu page returns to that same
 * tab. Open taps a drawer entry and waits until the detail is no longer the NavigationPage holding
 * the tabs; Press finds the control bound to a named view model command and activates it as a user
 * would. Posted reads the harness server's recorded requests so tests can check exactly what the
 * app sent.
 */
using System.Text.Json.Nodes;
using System.Windows.Input;
using Android.App;
using Plugin.Fingerprint;
using Plugin.Fingerprint.Abstractions;
using Rg.Plugins.Popup.Services;
using SyvoLio.Utility;
using SyvoLio.ViewModels;
using SyvoLio.Views;
using Xamarin.Forms;
using Xunit;
using Application = Xamarin.Forms.Application;
using Page = Xamarin.Forms.Page;

namespace SyvoLio.Tests
{
    /// <summary>
    /// Every test opens its menu pages from the state LogIn leaves, with the third tab selected.
    /// </summary>
    public class MenuTests
    {
        // Logs in (app statics as a new process has them), waits for the home answer and shows the Transactions tab.
        static MasterPage LogIn(string user = "jordan", string password = "Jordan#2026")
        {
            (ExtensionUtility.selectedEmployer, ExtensionUtility.currentPageName) = (null, null);
            // Popups left by an earlier test would sit over the pages this test opens.
            if (PopupNavigation.Instance.PopupStack.Count > 0)
                PopupNavigation.Instance.PopAllAsync().Wait();
            var master = Harness.LogIn(user, password);
            var tabbar = (TabbarPage)((NavigationPage)master.Detail).CurrentPage;
            var vm = (TabbarPageViewModel)tabbar.BindingContext;
            Assert.True(Harness.WaitUntil(() => vm.HomeItemsSource?.Count > 0 && !Acr.UserDialogs.UserDialogs.IsLoading, 30), "no home answer");
            // Tab index 2 is chosen so AssertBackAtTab can prove the open tab is restored, not
            // reset to the first.
            tabbar.CurrentPage = tabbar.Children[2];
            return master;
        }

        /// <summary>
        /// The menu page must hold exactly one ListView, the drawer list.
        /// </summary>
        static ListView Drawer(MasterPage master) => All(master.Master).OfType<ListView>().Single();

        static List<string> Entries(MasterPage master) => ((IEnumerable<MasterPageList>)Drawer(master).ItemsSource).Select(e => e.Title).ToList();

        // Opens the drawer and taps the entry with that title; returns the page that took the place of the tabs.
        static Page Open(MasterPage master, string title)
        {
            master.IsPresented = true;
            // The cell is found at the title's index in the items source, assuming cells keep that
            // order; the tap recognizer sits on the first child of the cell's StackLayout.
            Tap(((StackLayout)((ViewCell)Drawer(master).TemplatedItems[Entries(master).IndexOf(title)]).View).Children[0]);
            // A menu page replaces the NavigationPage as Detail, so its absence shows the page has
            // opened.
            Assert.True(Harness.WaitUntil(() => !(master.Detail is NavigationPage)), title);
            return master.Detail;
        }

        /// <summary>
        /// Depth-first over logical children, the element itself first.
        /// </summary>
        static IEnumerable<Element> All(Element e) => new[] { e }.Concat(e.LogicalChildren.SelectMany(All));

        /// <summary>
        /// Fires the first tap recognizer found anywhere under the element, with the element as
        /// sender.
        /// </summary>
        static void Tap(Element view) => All(view).OfType<TapGestureRecognizer>().First().SendTapped(view);

        // Taps what on the page runs the view model's command of that name (tap recognizer, image button or button).
        static void Press(Page page, string name = "CloseCommand")
        {
            // The named command, by default CloseCommand, falls back to BackCommand when the view
            // model has no property of that name.
            var command = (ICommand)(page.BindingContext.GetType().GetProperty(name) ?? page.BindingContext.GetType().GetProperty("BackCommand")).GetValue(page.BindingContext);
            // Controls are matched by the command instance they are bound to, so the binding must
            // return the same object as the property.
            var element = All(page).First(e => (e as TapGestureRecognizer)?.Command == command || (e as ImageButton)?.Command == command || (e as Button)?.Command == command);
            if (element is TapGestureRecognizer tap)
                tap.SendTapped(tap.Parent);
            else if (element is ImageButton image)
                image.SendClicked();
            else
                ((Button)element).SendClicked();
        }

        /// <summary>
        /// A label with formatted text shows its spans joined, so they are concatenated to match
        /// what is displayed.
        /// </summary>
        static string Text(Label label) => label.FormattedText == null ? label.Text : string.Concat(label.FormattedText.Spans.Select(s => s.Text));

        static string Texts(Element e) => string.Join("|", All(e).OfType<Label>().Select(Text));

        /// <summary>
        /// The span's parent is the formatted string, whose parent is the label.
        /// </summary>
        static string Remaining(Page page) => Text((Label)page.FindByName<Span>("remainingCharSpan").Parent.Parent);

        // The page is gone and the tabs show again at the tab that was open.
        static void AssertBackAtTab(MasterPage master)
        {
            Assert.True(Harness.WaitUntil(() => (master.Detail as NavigationPage)?.CurrentPage is TabbarPage), $"{Harness.Shown}");
            var tabbar = (TabbarPage)((NavigationPage)master.Detail).CurrentPage;
            // Index 2 is the tab LogIn selected.
            Assert.Equal(2, tabbar.Children.IndexOf(tabbar.CurrentPage));
        }

        static JsonArray Posted(string what)
        {
            using var http = new HttpClient();
            // The whole state is fetched and the array under the given key returned, e.g.
            // "contactUs" or "feedback".
            return JsonNode.Parse(http.GetStringAsync(Harness.ServerAddress + "/stub/state").Result)[what].AsArray();
        }

        /// <summary>
        /// The last value is the number of messages each user has.
        /// </summary>
        [Theory]
        [InlineData("jordan", "Jordan#2026", "1200 Harbor Street|Apt 4B|Portland, OR 97201-1234", "Email|jordan.rivera@example.com|Mobile Phone|(503) 555-0142",
            "Home|(503) 555-0199|Work Phone|(503) 555-0100, Ext 215", 7)]
        [InlineData("casey", "Casey#2026", "88 Elm Avenue|Columbus, OH 43004", "Email|casey.morgan@example.com|Mobile Phone|(614) 555-0177", "", 1)]
        public void MyProfileShowsAddressEmailAndFormattedPhonesAndCloseGoesBackToTheTab(string user, string password, string address, string emailMobile, string phones, int messages)
        {
            var master = LogIn(user, password);

            var page = Open(master, "My Profile");

            var card = page.FindByName<StackLayout>("sl_Card1");
            // Contact details load asynchronously, so the test waits; on failure the message shows
            // what the card held.
            Assert.True(Harness.WaitUntil(() => Texts(card.Children[0]) == emailMobile && Texts(card.Children[1]) == phones), Texts(card));
            // The address block is the StackLayout whose bindable items source is a list of
            // strings, one address line each.
            Assert.Equal(address, Texts(All(page).OfType<StackLayout>().First(s => BindableLayout.GetItemsSource(s) is IEnumerable<string>)));
            Press(page);
            AssertBackAtTab(master);

            // The tabs built anew load, then list the messages on the first visit to Messages.
            var tabbar = (TabbarPage)((NavigationPage)master.Detail).CurrentPage;
            // The tabs are rebuilt after the page closes, so the home data must load again before
            // Messages is opened.
            Assert.True(Harness.WaitUntil(() => ((TabbarPageViewModel)tabbar.BindingContext).HomeItemsSource?.Count > 0 && !Acr.UserDialogs.UserDialogs.IsLoading));
            tabbar.CurrentPage = tabbar.Children[3];
            var list = ((MessagePage)((ContentPage)Harness.Shown).Content).FindByName<ListView>("messagesList");
            // The failure message reports how many messages were listed.
            Assert.True(Harness.WaitUntil(() => list.TemplatedItems.Count == messages), $"{list.TemplatedItems.Count} messages");
        }

        [Fact]
        public void MyProfileWhileTheServerCannotBeReachedHidesTheLoading()
        {
            var master = LogIn();
            var address = Constants.API_BASE_ADDRESS;
            // Port 0 makes the listener take a free port; stopping it straight after leaves an
            // address nobody listens on, so profile requests fail to connect.
            var closed = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            closed.Start();
            Constants.API_BASE_ADDRESS = "http://127.0.0.1:" + ((System.Net.IPEndPoint)closed.LocalEndpoint).Port;
            closed.Stop();
            try
            {
                var page = Open(master, "My Profile");

                Assert.True(Harness.WaitUntil(() => !Acr.UserDialogs.UserDialogs.IsLoading));
                // With the request failed, the card holds no labels at all.
                Assert.Equal("", Texts(page.FindByName<StackLayout>("sl_Card1")));
            }
            finally
            {
                // Restored in finally so later tests reach the server again.
                Constants.API_BASE_ADDRESS = address;
            }
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void UsingMyAccountShowsThePlansEntriesAndOpensTheirAddressInTheBrowserThenBackClosesIt(bool androidBack)
        {
            var master = LogIn();
            var page = Open(master, "Using My Account");
            // Hidden frames are skipped, so the string lists only the entries shown.
            Assert.Equal("Using your FSA|Using your Commuter Account|Using your HSA", string.Join("|", All(page).OfType<Frame>().Where(f => f.IsVisible).Select(Texts)));

            Tap(All(page).OfType<Frame>().Single(f => Texts(f) == "Using your Commuter Account"));
            Assert.True(Harness.WaitUntil(() => master.Navigation.ModalStack.LastOrDefault() is UsingAccountURLPage));
            var url = master.Navigation.ModalStack.Last();
            // Index 1 of USING_ACCOUNT_LINKS is the address for the commuter entry tapped above.
            Assert.Equal(Constants.USING_ACCOUNT_LINKS[1], ((UrlWebViewSource)All(url).OfType<WebView>().Single().Source).Url);
            Press(url, "OpenBrowserCommand");
            // OpenedUris records every address handed to the browser.
            Assert.Equal(Constants.USING_ACCOUNT_LINKS[1], Xamarin.Essentials.Browser.OpenedUris.Last());

            // Each case goes back either with the system back button or with the page's own close
            // control.
            void Back(Page shown)
            {
                if (androidBack)
                    AndroidLauncher.Launcher.PressBack();
                else
                    Press(shown);
            }
            Back(url);
            // An empty modal stack shows the address page closed.
            Assert.True(Harness.WaitUntil(() => master.Navigation.ModalStack.Count == 0));
            Assert.Same(page, Harness.Shown);
            Back(page);
            AssertBackAtTab(master);

            // the menu page showed again after the address page: the session time-out still logs out
            App.LogOutUser();
            // The logout must still reach the login page after the modal was shown and closed.
            Assert.True(Harness.WaitUntil(() => Harness.Shown is LoginPage, 30));
        }

        // Sends a message about the chosen plan and topic: only the topics valid for the plan's type are offered, and those
        // needing a benefits card only for a plan with a card.
        [Theory]
        [InlineData(null, 0, "Claims and reimbursements|Benefits card|Contributions and deposits|Something else")]
        [InlineData("Brightside Health", 0, "Claims and reimbursements|Contributions and deposits|Something else")]
        public void ContactUsSendsAMessageAboutAPlanAndOneOfItsTopicsThenClearsTheForm(string employer, int plan, string topics)
        {
            var master = LogIn();
            if (employer != null)
                ((TabbarPageViewModel)((NavigationPage)master.Detail).CurrentPage.BindingContext).CallAllApi(employer).Wait();
            var page = Open(master, "Contact Us");
            var (account, topic, message) = (page.FindByName<Picker>("accountPicker"), page.FindByName<Picker>("typePicker"), page.FindByName<Editor>("msgeditor"));
            Assert.True(Harness.WaitUntil(() => account.Items.Count > 0 && !Acr.UserDialogs.UserDialogs.IsLoading));
            // The account picker lists the plans of the loaded home results, in the same order.
            Assert.Equal(ExtensionUtility.homeResults.plans.Select(p => p.planName), account.Items);

            account.SelectedIndex = plan;
            // The offered topics follow the chosen plan; only the first case's plan adds the
            // benefits card topic.
            Assert.Equal(topics, string.Join("|", topic.Items));
            topic.SelectedIndex = 0;
            message.Text = "Please call me.";
            // The limit is 1000 characters and "Please call me." has 15, leaving 985.
            Assert.Equal("985 characters remaining", Remaining(page));
            // Counted before submitting so the wait can detect the new dialog.
            var dialogs = Page.Dialogs.Count;
            Tap(page.FindByName<Label>("lblSubmit").Parent);

            Assert.True(Harness.WaitUntil(() => Page.Dialogs.Count > dialogs));
            Assert.Equal("Your message has been sent.", Page.Dialogs.Last().Message);
            var sent = Posted("contactUs").Last();
            // After sending, the picker is reset to -1 and the editor cleared, and the posted
            // planType, topic and body match the form.
            Assert.Equal((ExtensionUtility.homeResults.plans[plan].planType, topics.Split('|')[0], "Please call me.", -1, ""),
                ((string)sent["planType"], (string)sent["topic"], (string)sent["messageBody"], account.SelectedIndex, message.Text));
        }

        [Theory]
        [InlineData("Contact Us", "msgeditor", "contactUs", "lblAccount|lblType|lblMsg")]
        [InlineData("Provide App Feedback", "msgEditor", "feedback", "lblMsg")]
        public void ContactUsAndFeedbackRefuseEmptyFieldsKeepTheMessageTo1000CharactersAndShowARefusedSubmit(string entry, string editor, string posted, string refusals)
        {
            var page = Open(LogIn(), entry);
            var (message, account) = (page.FindByName<Editor>(editor), page.FindByName<Picker>("accountPicker"));
            // The feedback page has no account picker, so ?? 1 lets the null case count as loaded.
            Assert.True(Harness.WaitUntil(() => (account?.Items.Count ?? 1) > 0 && !Acr.UserDialogs.UserDialogs.IsLoading));
            // Baseline counts let the end of the test show no new request was posted.
            var (dialogs, sent) = (Page.Dialogs.Count, Posted(posted).Count);
            var submit = page.FindByName<Label>("lblSubmit").Parent;

            Tap(submit);

            // Submitting an empty form must show every refusal label.
            Assert.All(refusals.Split('|'), name => Assert.True(page.FindByName<Label>(name).IsVisible, name));
            if (account != null)
                (account.SelectedIndex, page.FindByName<Picker>("typePicker").SelectedIndex) = (0, 0);
            // a long paste is cut to 1000 characters at once, not one character per change
            var changes = 0;
            message.TextChanged += (s, e) => changes++;
            // 5000 characters arrive in one assignment, as a paste would.
            message.Text = new string('x', 5000);
            // Exactly two changes: one for the 5000-character text and one for its cut to 1000,
            // which leaves 1000 - 1000 = 0 remaining and no dialog yet.
            Assert.Equal((1000, "0 characters remaining", dialogs, 2), (message.Text.Length, Remaining(page), Page.Dialogs.Count, changes));

            // A message of only spaces counts as empty: the submit shows the error dialog and
            // posts nothing, so the request count stays at the baseline.
            message.Text = "   ";
            Tap(submit);

            Assert.True(Harness.WaitUntil(() => Page.Dialogs.Count > dialogs));
            Assert.Equal(("Error", "Something went wrong. Please try again.", sent), (Page.Dialogs.Last().Title, Page.Dialogs.Last().Message, Posted(posted).Count));
        }

        [Fact]
        public void FeedbackSendsTheMessageAndShowsTheConfirmation()
        {
            var master = LogIn();
            var page = Open(master, "Provide App Feedback");
            var editor = page.FindByName<Editor>("msgEditor");

            editor.Text = "Works well.";
            Tap(page.FindByName<Label>("lblSubmit").Parent);

            Assert.True(Harness.WaitUntil(() => PopupNavigation.Instance.PopupStack.Count == 1));
            // The confirmation popup's labels, joined in tree order.
            Assert.Equal("Confirmation|Thank you for your feedback.", Texts(PopupNavigation.Instance.PopupStack[0]));
            // The editor is cleared once the message has been sent.
            Assert.Equal(("Works well.", ""), ((string)Posted("feedback").Last()["messageBody"], editor.Text));
            // The popup is closed first so it does not cover the page's close control.
            PopupNavigation.Instance.PopAllAsync().Wait();
            Press(page);
            AssertBackAtTab(master);
        }

        [Theory]
        [InlineData(true, true)]
        [InlineData(false, false)]
        public void SettingsShowTheNotificationStateOpenTheAppSettingsAndTurnBiometricLogInOnWhereAvailable(bool notifications, bool biometrics)
        {
            var master = LogIn();
            // Both are set before Settings opens, so the page reads them as it loads.
            NotificationManager.NotificationsEnabled = notifications;
            CrossFingerprint.Availability = biometrics ? FingerprintAvailability.Available : FingerprintAvailability.NoFingerprint;
            try
            {
                var page = Open(master, "Settings");
                var biometricSwitch = page.FindByName<Switch>("biomeric_switch");

                // Only the text before the first comma of the span is compared.
                Assert.Equal(notifications ? "App notifications are on|To turn off notifications" : "App notifications are off|To turn on notifications",
                    page.FindByName<Label>("notificationTxtMsg").Text + "|" + page.FindByName<Span>("notificationTxtLbl").Text.Split(',')[0]);
                Assert.True(Harness.WaitUntil(() => biometricSwitch.IsEnabled == biometrics));
                Press(page, "SettingsCommand");
                // The settings command must start the intent that opens this app's details in the
                // system settings.
                Assert.Equal("android.settings.APPLICATION_DETAILS_SETTINGS", Android.Content.Context.StartedIntents.Last().Action);

                // Tapping the switch's parent shows a toast when no fingerprint is available.
                Tap(biometricSwitch.Parent);
                if (biometrics)
                {
                    biometricSwitch.IsToggled = true;
                    Assert.True((bool)Application.Current.Properties["Is_Biometric_On"]);
                    biometricSwitch.IsToggled = false;
                }
                else
                    Assert.Equal("Please configure the notification settings of your device.", Plugin.Toast.CrossToastPopUp.Shown.Last().Message);
                // Turning the switch off removes the property rather than storing false.
                Assert.False(Application.Current.Properties.ContainsKey("Is_Biometric_On"));

                // The system back button closes Settings and returns to the tab.
                AndroidLauncher.Launcher.PressBack();
                AssertBackAtTab(master);
            }
            finally
            {
                // Restored in finally so later tests start with notifications on and no
                // fingerprint.
                NotificationManager.NotificationsEnabled = true;
                CrossFingerprint.Availability = FingerprintAvailability.NoFingerprint;
            }
        }

        [Theory]
        [InlineData("jordan", "Jordan#2026", true, false)]
        [InlineData("jordan", "Jordan#2026", true, true)]
        [InlineData("casey", "Casey#2026", false, false)]
        public void ViewHsaStatementsIsInTheMenuOnlyForHsaPlansAndGoesBackToTheTab(string user, string password, bool shown, bool androidBack)
        {
            var master = LogIn(user, password);
            // The menu takes the home answer that comes while it is the main page: the tabs load again when a menu page closes.
            var menu = (MasterPageViewModel)master.BindingContext;
            // Set to null so its return to non-null proves the menu took a home answer that
            // arrived after the tabs reloaded.
            menu.ChangeCompanyList = null;
            // Opening and closing My Profile rebuilds the tabs, which loads the home data again.
            Press(Open(master, "My Profile"));
            Assert.True(Harness.WaitUntil(() => menu.ChangeCompanyList != null));

            // The entry shows only when the user has an HSA plan, which the second user lacks.
            Assert.Equal(shown, Entries(master).Contains("View HSA Statements"));
            if (shown)
            {
                var page = Open(master, "View HSA Statements");
                // The test data holds five statements.
                Assert.Equal(5, page.FindByName<ListView>("statementList").TemplatedItems.Count);
                if (androidBack)
                    AndroidLauncher.Launcher.PressBack();
                else
                    Press(page);
                AssertBackAtTab(master);
            }
        }

        [Fact]
        public void TermsOfUseAndPrivacyStatementOpenTheirAddresses()
        {
            var links = All(LogIn().Master).OfType<Label>().ToList();

            Tap(links.Single(l => l.Text == "Terms of Use"));
            Tap(links.Single(l => l.Text == "Privacy Statement"));

            // TakeLast(2) keeps the two addresses opened by the taps, in tap order.
            Assert.Equal(new[] { "https://www.benefitsportal.example/termsofuse-ma", "https://www.benefitsportal.example/privacystatement-ma" },
                Device.OpenedUris.TakeLast(2).Select(u => u.ToString()));
        }
    }
}
