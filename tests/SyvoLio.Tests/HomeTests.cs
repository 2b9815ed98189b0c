/*
 * Exercises the Home tab end to end by logging in through the harness, waiting for the tab view
 * model to finish loading, then checking the rendered controls rather than the view model alone.
 * Helpers walk the visual tree (the list's templated cells, nested layouts, content views and
 * scroll views) to collect labels, buttons and pickers, and fire tap recognizers or button clicks
 * directly. OpenHome clears two static selections in ExtensionUtility before each login, because
 * those statics live on between tests in the same process. Plan detail pages are reached by
 * tapping a plan cell, and Rows flattens their figures into one "name=value" string so a single
 * comparison checks every row and its order.
 */
using Plugin.Badge.Abstractions;
using Rg.Plugins.Popup.Services;
using SyvoLio.Utility;
using SyvoLio.ViewModels;
using SyvoLio.Views;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xunit;

namespace SyvoLio.Tests
{
    /// <summary>
    /// Each test starts its own login, so tests depend on no order among themselves, only on the
    /// static resets in OpenHome.
    /// </summary>
    public class HomeTests
    {
        // Logs in and waits until the Home tab has loaded its plans (and the tab model its transactions and claim data).
        static (MasterPage master, HomePage home, TabbarPageViewModel vm) OpenHome(string user = "jordan", string password = "Jordan#2026")
        {
            // Clearing these first keeps an employer or plan chosen by an earlier test from
            // carrying over into this login.
            ExtensionUtility.selectedEmployer = null;
            ExtensionUtility.planNametoSubmit = null;
            var master = Harness.LogIn(user, password);
            // The Home tab is a content page wrapping the HomePage view, so the shown page is
            // unwrapped once to reach it.
            var home = (HomePage)((ContentPage)Harness.Shown).Content;
            var vm = (TabbarPageViewModel)home.BindingContext;
            // Loading counts as done either when plans and transactions have both arrived or when
            // the empty message shows, and only once the loading dialog has closed; an employee
            // with no plans could never meet the first branch.
            Assert.True(Harness.WaitUntil(() => (vm.HomeItemsSource?.Count > 0 && vm.MainTransactionItemsSource != null || vm.EmptyMsgIsVisible) && !Acr.UserDialogs.UserDialogs.IsLoading), "not loaded");
            return (master, home, vm);
        }

        /// <summary>
        /// Each cell's view is cast to Grid, and the first child of that grid is the plan name
        /// label that OpenPlan matches on.
        /// </summary>
        static List<Grid> PlanCells(HomePage home) =>
            home.FindByName<ListView>("homeList").TemplatedItems.Select(c => (Grid)((ViewCell)c).View).ToList();

        /// <summary>
        /// Collects depth-first: the element itself first if it is a T, then the children of a
        /// layout, or the content of a ContentView or ScrollView, in order. Other containers are
        /// not entered. The order matters because tests index into the result, as cells[0][1] for
        /// the date label.
        /// </summary>
        static List<T> All<T>(Element e) where T : Element =>
            (e is T t ? new List<T> { t } : new List<T>()).Concat(e is Layout<View> layout ? layout.Children.SelectMany(All<T>)
                : e is ContentView v && v.Content != null ? All<T>(v.Content) : e is ScrollView s && s.Content != null ? All<T>(s.Content) : new List<T>()).ToList();

        /// <summary>
        /// Only the first gesture recognizer is used, and the cast throws if it is not a tap
        /// recognizer.
        /// </summary>
        static void Tap(View view) => ((TapGestureRecognizer)view.GestureRecognizers[0]).SendTapped(view);

        static AccountDetailPage OpenPlan(HomePage home, string planName)
        {
            // Single fails the test when no cell, or more than one, carries that plan name.
            Tap(PlanCells(home).Single(g => ((Label)g.Children[0]).Text == planName));
            Assert.True(Harness.WaitUntil(() => Harness.Shown is AccountDetailPage));
            return (AccountDetailPage)Harness.Shown;
        }

        // The rows of the account details as the page shows them: "name=value", blank rows as "=".
        static string Rows(AccountDetailPage page) => string.Join("|", page.FindByName<StackLayout>("accountDetailsStack").Children
            .Select(row => All<Label>(row)).Select(l => l[0].Text.Trim() + "=" + l[1].Text.Trim()));

        /// <summary>
        /// The menu's detail is a NavigationPage whose root is the tab container; its Title carries
        /// the greeting.
        /// </summary>
        static TabbedPage Tabs(MasterPage master) => (TabbedPage)((NavigationPage)master.Detail).RootPage;

        [Fact]
        public void HomeTabShowsGreetingPlansBalancesDatesCardStatusAndBadges()
        {
            var (master, home, vm) = OpenHome();

            Assert.Equal("Hello, Jordan!", Tabs(master).Title);
            // Labels that are hidden, or whose parent is hidden, are dropped so each list holds
            // only what the user sees: index 0 is the plan name and index 1 the date range.
            var cells = PlanCells(home).Select(g => All<Label>(g).Where(l => l.IsVisible && ((View)l.Parent).IsVisible).ToList()).ToList();
            Assert.Equal(new[] { "Health Care FSA 2026", "Dependent Care FSA 2026", "Health Savings Account", "Transit Account" }, cells.Select(c => c[0].Text));
            Assert.Equal(new[] { "$1,234.56", "$2,100.00", "$8,421.17", "$86.50" }, cells.Select(c => c.Single(l => l.Text.StartsWith("$")).Text));
            // start-end dates, only a start date when there is no end; the last day for claims only when the plan has one
            Assert.Equal("01/01/2026-12/31/2026", cells[0][1].Text);
            // The third plan has no end date, so only its start date shows, with no dash.
            Assert.Equal("03/01/2024", cells[2][1].Text);
            Assert.Contains(cells[0], l => l.Text == "03/31/2027");
            Assert.DoesNotContain(cells[2], l => l.Text == "Last day to submit claims: ");
            // card status: active in green, anything else in orange, none hidden
            var status = cells.Select(c => c.SkipWhile(l => l.Text != "Card Status: ").Skip(1).FirstOrDefault()).ToList();
            Assert.Equal(("Active", Color.FromHex("#7DB430")), (status[0].Text, status[0].TextColor));
            Assert.Null(status[1]);
            Assert.Equal(("Action Required", Color.FromHex("#FF9D00")), (status[2].Text, status[2].TextColor));
            Assert.False(vm.EmptyMsgIsVisible || vm.NoNetworkMsgIsVisible);
            // badges: Action Required transactions and unread messages
            var tabs = Tabs(master).Children;
            var actionRequired = vm.MainTransactionItemsSource.Count(t => t.status == "Action Required");
            Assert.True(actionRequired > 0);
            // Tab 2 shows the count of Action Required transactions and tab 3 the unread messages,
            // of which the test data has two.
            Assert.Equal((actionRequired.ToString(), "2"), (TabBadge.GetBadgeText(tabs[2]), TabBadge.GetBadgeText(tabs[3])));
        }

        [Fact]
        public void EmployeeWithoutPlansSeesTheEmptyMessage()
        {
            var (master, home, _) = OpenHome("riley", "Riley#2026");

            Assert.Equal("Hello, Riley!", Tabs(master).Title);
            Assert.Empty(PlanCells(home));
            // Only visible labels placed directly in the page's grid are taken, so the empty
            // message must be the only one shown.
            Assert.Equal(new[] { "You have no active accounts." }, ((Grid)home.Content).Children.OfType<Label>().Where(l => l.IsVisible).Select(l => l.Text));
        }

        [Fact]
        public void ChoosingAnotherEmployerInTheMenuReloadsHomeTransactionsAndMessagesForIt()
        {
            var (master, home, vm) = OpenHome();
            var menu = (MasterPageViewModel)master.BindingContext;
            // The employer picker is only made visible once the menu knows of more than one
            // employer, so the test waits for it.
            Assert.True(Harness.WaitUntil(() => menu.SwitchEmployerIsVisible));
            Assert.Equal("Hello, Jordan!", menu.FirstName);
            master.IsPresented = true;
            var picker = All<Picker>(((ContentPage)master.Master).Content).Single();
            Assert.Equal(new[] { "Acme Manufacturing", "Brightside Health" }, picker.Items);

            // Changing SelectedIndex is what starts the reload for the second employer.
            picker.SelectedIndex = 1;

            // Two messages belong to the second employer's data, so reaching that count shows the
            // reload finished.
            Assert.True(Harness.WaitUntil(() => vm.MessageItemsSource?.Count == 2 && !Acr.UserDialogs.UserDialogs.IsLoading));
            Assert.False(master.IsPresented);
            // The stored employee id follows the chosen employer, so later requests go out for
            // that employer.
            Assert.Equal("E20002", SecureStorage.GetAsync("EmployeeId").Result);
            Assert.Equal(new[] { "Limited Purpose FSA 2026", "Health Reimbursement Arrangement 2026", "Parking Account" }, PlanCells(home).Select(g => ((Label)g.Children[0]).Text));
            // The filter values are sorted so the check does not depend on the order in which
            // transactions arrive.
            Assert.Equal(new[] { "HRA", "HRA", "LHCFSA", "LHCFSA" }, vm.TransactionItemsSource.Select(t => t.filterValue).OrderBy(x => x));
            Assert.All(vm.MessageItemsSource, m => Assert.StartsWith("M-2", m.messageId));
            var page = OpenPlan(home, "Health Reimbursement Arrangement 2026");
            Assert.Equal("Benefit Available=$2,000.00|Rollover Amount=$0.00|Deposits to Date=$2,000.00|Amount Paid=$500.00|Pending Payment=$0.00|Available Balance=$1,500.00", Rows(page));
            ((System.Windows.Input.ICommand)((AccountDetailPageViewModel)page.BindingContext).BackCommand).Execute(null);

            // switching back while offline: the no-network message shows
            try
            {
                // Network access is turned off before switching back so the reload finds no
                // connection and shows the no-network message instead of data.
                Connectivity.NetworkAccess = NetworkAccess.None;
                master.IsPresented = true;
                picker.SelectedIndex = 0;
                Assert.True(Harness.WaitUntil(() => vm.NoNetworkMsgIsVisible));
                Assert.Contains(((Grid)home.Content).Children.OfType<Label>(), l => l.IsVisible && l.Text.StartsWith("No network connection."));
            }
            finally
            {
                // Restored in finally so a failed assertion does not leave later tests offline or
                // with an employer still selected.
                Connectivity.NetworkAccess = NetworkAccess.Internet;
                ExtensionUtility.selectedEmployer = null;
            }
        }

        [Theory]
        [InlineData("jordan", "Health Care FSA 2026", "standard_fsa", "Annual Contribution=$2,850.00|Employer Contribution=$500.00|Rollover Amount=$120.00|Amount Paid=$1,615.44|Pending Payment=$0.00|Available Balance=$1,234.56|=|Deposits to Date=$2,612.50")]
        [InlineData("jordan", "Dependent Care FSA 2026", "dependent_fsa", "Annual Contribution=$5,000.00|=|Deposits to Date=$4,583.33|Amount Paid=$2,483.33|Pending Payment=$150.00|Available Balance=$2,100.00")]
        [InlineData("jordan", "Transit Account", "Transit_Account", "Next Pre-Tax Contribution=$150.00|Next Employer Contribution=$50.00|Next Post-Tax Contribution=$0.00|Total Contribution=$200.00|Recurring Contribution=Yes")]
        [InlineData("casey", "Perpetual HRA", "perpetual_hra", "Annual Benefit=$1,000.00|=|Rollover Amount=$2,250.00|Amount Paid=$500.00|Pending Payment=$0.00|Available Balance=$2,750.00|=")]
        public void AccountDetailShowsTheFiguresOfEachPlanType(string user, string planName, string image, string rows)
        {
            // Only the user owning the perpetual plan has a different password; every other case
            // logs in as the default user.
            var (_, home, _) = OpenHome(user, user == "casey" ? "Casey#2026" : "Jordan#2026");

            var page = OpenPlan(home, planName);

            var vm = (AccountDetailPageViewModel)page.BindingContext;
            // HeaderImage is the image name the view model picks by plan type, paired with each
            // plan in the inline data.
            Assert.Equal(image, vm.HeaderImage);
            Assert.Equal(rows, Rows(page));
            Assert.False(vm.IsToolTipVisible);
        }

        [Fact]
        public void AccountDetailShortcutsOpenTheTransactionsOfThePlanAndTheClaimForm()
        {
            var (master, home, vm) = OpenHome();
            var tabs = Tabs(master);

            // The Transactions shortcut is expected to switch to the third tab and filter it by
            // this plan.
            All<Button>(OpenPlan(home, "Dependent Care FSA 2026").Content).Single(b => b.Text == "Transactions").SendClicked();

            Assert.True(Harness.WaitUntil(() => Harness.Shown is ContentPage c && c.Content is TranscationPage));
            Assert.Same(tabs.Children[2], tabs.CurrentPage);
            // Count > 0 matters because All is true on an empty list; every listed transaction
            // must carry the plan's filter value.
            Assert.True(Harness.WaitUntil(() => vm.TransactionItemsSource.Count > 0 && vm.TransactionItemsSource.All(t => t.filterValue == "DCFSA")));

            // The Home tab is made current again because OpenPlan searches the Home list.
            tabs.CurrentPage = tabs.Children[0];
            var page = OpenPlan(home, "Health Care FSA 2026");
            // The rollover message must be the single label inside messagesStack.
            Assert.Equal("Your rollover of $120.00 from 2025 is included in your balance.", All<Label>(page.FindByName<StackLayout>("messagesStack")).Single().Text);
            All<Button>(page.Content).Single(b => b.Text == "Submit a Claim").SendClicked();

            // The claim tab's content is a StackLayout whose first child is the FileClaimPage.
            Assert.True(Harness.WaitUntil(() => Harness.Shown is ContentPage c && c.Content is StackLayout s && s.Children[0] is FileClaimPage));
            Assert.Same(tabs.Children[1], tabs.CurrentPage);
            // The claim form is expected to preselect the plan the shortcut was pressed on.
            Assert.True(Harness.WaitUntil(() => vm.SelectedAccount?.name == "Health Care FSA 2026"));
        }

        [Fact]
        public void HomeDetailPageOpensByItsNameWithThePlanAndGoesToItsTransactions()
        {
            var (_, _, vm) = OpenHome();
            var plan = vm.HomeItemsSource.Single(p => p.planType == "DCFSA");
            // NavigationService is non-public on ViewModelBase, so it is read by reflection to
            // navigate as the app does, passing the plan under the "details" key.
            var navigation = (Prism.Navigation.INavigationService)typeof(ViewModelBase).GetProperty("NavigationService", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(vm);

            // Wait blocks until navigation has completed so the shown page can be read straight
            // after.
            navigation.NavigateAsync("HomeDetailPage", new Prism.Navigation.NavigationParameters { { "details", plan } }).Wait();

            var page = Assert.IsType<HomeDetailPage>(Harness.Shown);
            var shown = All<Label>(page.Content).Where(l => l.IsVisible && ((View)l.Parent).IsVisible).Select(l => l.Text).ToList();
            // Expected visible labels in tree order: plan name, dates, caption and value pairs,
            // the last claim day and a closing note.
            Assert.Equal(new[] { "Dependent Care FSA 2026", "01/01/2026-12/31/2026", "Available Balance", "$2,100.00",
                "Deposits to Date", "$4,583.33", "Amount Paid", "$2,483.33", "Pending Payment", "$150.00", "Last day to submit claims", "03/31/2027",
                "Claims are paid up to the amount deposited so far." }, shown);

            // The page holds exactly one button, which opens the plan's transactions.
            All<Button>(page.Content).Single().SendClicked();

            Assert.True(Harness.WaitUntil(() => Harness.Shown is ContentPage c && c.Content is TranscationPage));
            Assert.True(Harness.WaitUntil(() => vm.TransactionItemsSource.Count > 0 && vm.TransactionItemsSource.All(t => t.filterValue == "DCFSA")));
        }

        [Fact]
        public void HsaAccountDetailMasksTheAccountNumberAndAnswersQuestionMarks()
        {
            var (_, home, _) = OpenHome();
            var page = OpenPlan(home, "Health Savings Account");
            var vm = (AccountDetailPageViewModel)page.BindingContext;

            Assert.Equal("Your Deposits=$3,100.00|Employer Deposits=$750.00|Total Deposits=$3,850.00|=|Tax Reportable Deposits=$3,850.00|Rollover Deposits=$4,500.00|Interest Earned=$71.17|Spent Amount=$429.83", Rows(page));
            // the account number shows masked; a tap unmasks it, another masks it again
            var number = All<Label>(page.Content).Single(l => l.Text == "XXXXXXXXX6789");
            Tap(number);
            Assert.Equal("4400123456789", number.Text);
            Tap(number);
            Assert.Equal("XXXXXXXXX6789", number.Text);
            // a question mark by each named row, none by the blank one; a tap opens the popup with that row's answer
            var marks = page.FindByName<StackLayout>("accountDetailsStack").Children.Select(r => ((StackLayout)((Grid)r).Children[0]).Children[1]).ToList();
            // The fourth row is the blank one that Rows shows as "=", so its mark is hidden.
            Assert.Equal(new[] { true, true, true, false, true, true, true, true }, marks.Select(m => m.IsVisible));
            Tap(marks[0]);
            Assert.True(Harness.WaitUntil(() => PopupNavigation.Instance.PopupStack.Count == 1));
            var popup = PopupNavigation.Instance.PopupStack[0];
            // The answer label is the only one with formatted text; its spans are the caption, a
            // separator and the explanation.
            var answer = All<Label>(popup.Content).Single(l => l.FormattedText != null).FormattedText.Spans.Select(x => x.Text);
            Assert.Equal(new[] { "Your Deposits", " : ", "The total of the contributions you made to your HSA this year." }, answer);
            All<Button>(popup.Content).Single().SendClicked();
            Assert.True(Harness.WaitUntil(() => PopupNavigation.Instance.PopupStack.Count == 0));
            // Closing the popup must land on the same detail page instance, not a new one.
            Assert.Same(page, Harness.Shown);
        }
    }
}
