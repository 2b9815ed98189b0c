/*
 * Drives the Messages tab through the test harness and checks the list's order and dates, the new
 * markers, the tab badge, the detail page, the empty-list label and the view model's date text.
 * Each list test first calls OpenMessages, which logs in, waits for the start's message load,
 * drops the cached "Messages_List" property, switches to the fourth tab and waits for the expected
 * row count. The static helpers then walk each row's fixed visual tree to read its labels and new
 * marker, read the badge attached to that tab, and raise row taps.
 */
using Plugin.Badge.Abstractions;
using SyvoLio.Models;
using SyvoLio.Utility;
using SyvoLio.ViewModels;
using SyvoLio.Views;
using Xamarin.Forms;
using Xunit;

namespace SyvoLio.Tests
{
    public class MessageTests
    {
        // Logs in (jordan, E10001: M-1001 and M-1002 new, five read) and opens the Messages tab; returns once its list shows.
        static (TabbarPage tabbar, TabbarPageViewModel vm, ListView list) OpenMessages(string user = "jordan", string password = "Jordan#2026", int count = 7)
        {
            // The master page's Detail is a NavigationPage, and its current page after login is
            // the tab bar.
            var master = Harness.LogIn(user, password);
            var tabbar = (TabbarPage)((NavigationPage)master.Detail).CurrentPage;
            var vm = (TabbarPageViewModel)tabbar.BindingContext;
            // Waits until the badge count is loaded and FromMessageDetail is false before the tab
            // is touched.
            Assert.True(Harness.WaitUntil(() => vm.MessageBadgeCount != null && !ExtensionUtility.FromMessageDetail, 30));
            // Starts the tab with no stored list; the leave-the-tab test later finds all seven
            // messages stored under this key.
            Application.Current.Properties.Remove("Messages_List");
            // The fourth child is the Messages tab; Harness.Shown is then a ContentPage whose
            // Content is the MessagePage view.
            tabbar.CurrentPage = tabbar.Children[3];
            var page = (MessagePage)((ContentPage)Harness.Shown).Content;
            var list = page.FindByName<ListView>("messagesList");
            // The default count of 7 fits jordan's messages, and riley's test passes 0.
            Assert.True(Harness.WaitUntil(() => vm.MessageItemsSource != null && list.TemplatedItems.Count == count, 30));
            return (tabbar, vm, list);
        }

        /// <summary>
        /// A row is ViewCell, then StackLayout, then Frame, then StackLayout, then the Grid that
        /// holds the new marker and the text column.
        /// </summary>
        static Grid Row(ListView list, int index) =>
            (Grid)((StackLayout)((Frame)((StackLayout)((ViewCell)list.TemplatedItems[index]).View).Children[0]).Content).Children[0];

        /// <summary>
        /// The text column's labels are, in order, the title, the list date and the raw HTML body.
        /// </summary>
        static string[] Texts(Grid row) => ((StackLayout)row.Children[1]).Children.Cast<Label>().Select(x => x.Text).ToArray();

        /// <summary>
        /// The Grid's first child is the new marker, and it is visible only for unread rows.
        /// </summary>
        static bool ShowsNew(Grid row) => row.Children[0].IsVisible;

        static string Badge(TabbarPage tabbar) => TabBadge.GetBadgeText(tabbar.Children[3]);

        /// <summary>
        /// Fires the Frame's first tap recognizer, as a finger tap on the row would.
        /// </summary>
        static void Tap(ListView list, int index)
        {
            var frame = (Frame)((StackLayout)((ViewCell)list.TemplatedItems[index]).View).Children[0];
            ((TapGestureRecognizer)frame.GestureRecognizers[0]).SendTapped(frame);
        }

        /// <summary>
        /// DateTime.Parse reads the trailing Z and gives a local-kind value; the trip through UTC
        /// keeps the same instant, so the expected text fits any time zone the test runs in.
        /// </summary>
        static string Local(string utc) => DateTime.Parse(utc).ToUniversalTime().ToLocalTime().ToString("MM'/'dd'/'yyyy h:mm tt");

        [Fact]
        public void MessagesTabListsMessagesNewestFirstWithDatesAndUnreadBadge()
        {
            var (tabbar, vm, list) = OpenMessages();

            Assert.Equal(new[] { "Action required: receipt needed for a card purchase", Local("2026-11-29T14:05:00Z"),
                "<p>Your card purchase of $185.00 at Lakeside Pharmacy on 11/27/2026 needs an itemized receipt.</p><p>Submit it from the transaction in the app.</p>" },
                Texts(Row(list, 0)));
            Assert.Equal(Local("2026-10-05T12:00:00Z"), Texts(Row(list, 3))[1]);
            // Only the two newest rows are unread, and the badge text "2" counts them.
            Assert.Equal(new[] { true, true, false, false, false, false, false }, Enumerable.Range(0, 7).Select(i => ShowsNew(Row(list, i))));
            Assert.Equal("2", Badge(tabbar));
            Assert.False(vm.IsMessageEmptyMsgVisible);
        }

        [Fact]
        public void TappingAMessageMarksItReadAndOpensItsDetailThenBackReturnsToTheList()
        {
            var (tabbar, vm, list) = OpenMessages();

            Tap(list, 0);

            Assert.True(Harness.WaitUntil(() => Harness.Shown is MessageDetailPage));
            var detail = (MessageDetailPage)Harness.Shown;
            var body = detail.FindByName<WebView>("webView");
            // The web view's HTML is set after the page shows, so the test waits for it.
            Assert.True(Harness.WaitUntil(() => !string.IsNullOrEmpty(((HtmlWebViewSource)body.Source).Html)));
            var frame = (StackLayout)((Frame)detail.FindByName<StackLayout>("mainstack").Children[1]).Content;
            Assert.Equal("Action required: receipt needed for a card purchase", ((Label)frame.Children[0]).Text);
            // The detail shows a long date with a day suffix, unlike the list's numeric date.
            Assert.Equal("November 29th 2026", ((Label)frame.Children[1]).Text);
            Assert.StartsWith("<p>Your card purchase of $185.00", ((HtmlWebViewSource)body.Source).Html);
            // Opening the detail already lowers the badge from 2 to 1.
            Assert.Equal("1", Badge(tabbar));

            ((MessageDetailPageViewModel)detail.BindingContext).BackCommand.Execute();

            Assert.True(Harness.WaitUntil(() => Harness.Shown == ((NavigationPage)tabbar.Children[3]).CurrentPage));
            // Back leaves only the tapped row read; row 1 keeps its marker.
            Assert.False(ShowsNew(Row(list, 0)));
            Assert.True(ShowsNew(Row(list, 1)));
            Assert.Equal("1", Badge(tabbar));
        }

        [Fact]
        public void LeavingTheTabMarksAllReadAndANewLoadKeepsThemRead()
        {
            var (tabbar, vm, list) = OpenMessages();

            // Switching to the first tab marks every message read and stores the full list.
            tabbar.CurrentPage = tabbar.Children[0];

            Assert.True(Harness.WaitUntil(() => Badge(tabbar) == "0"));
            Assert.Equal(7, ((List<Message>)Application.Current.Properties["Messages_List"]).Count);

            var before = vm.MessageItemsSource;
            tabbar.CurrentPage = tabbar.Children[3];

            // The list is read again from the server, which still calls M-1001 and M-1002 new.
            Assert.True(Harness.WaitUntil(() => vm.MessageItemsSource != before && list.TemplatedItems.Count == 7));
            // The server still flags two messages new, yet every row shows read and the badge
            // stays at 0.
            Assert.All(Enumerable.Range(0, 7), i => Assert.False(ShowsNew(Row(list, i))));
            Assert.Equal("0", Badge(tabbar));
        }

        [Fact]
        public void ListWithoutMessagesShowsItsEmptyMessage()
        {
            // riley (E40004) has no messages.
            var (tabbar, vm, list) = OpenMessages("riley", "Riley#2026", 0);
            // The empty-list label is the second child of the MessagePage's Grid.
            var empty = (Label)((Grid)((MessagePage)((ContentPage)Harness.Shown).Content).Content).Children[1];

            Assert.True(Harness.WaitUntil(() => empty.IsVisible));
            Assert.Empty(list.TemplatedItems);
        }

        /// <summary>
        /// The cases cover the st, nd, rd and th suffixes. Days below ten keep a leading zero, as
        /// in "March 01st".
        /// </summary>
        [Theory]
        [InlineData(6, "March 01st 2026")]
        [InlineData(4, "March 22nd 2026")]
        [InlineData(5, "March 03rd 2026")]
        [InlineData(3, "October 05th 2026")]
        public void DetailShowsTheDateWithItsDaySuffix(int index, string shown)
        {
            var (tabbar, vm, list) = OpenMessages();

            Tap(list, index);

            Assert.True(Harness.WaitUntil(() => Harness.Shown is MessageDetailPage));
            var frame = (StackLayout)((Frame)Harness.Shown.FindByName<StackLayout>("mainstack").Children[1]).Content;
            // If the text never matches, the label's current text is given as the failure message.
            Assert.True(Harness.WaitUntil(() => ((Label)frame.Children[1]).Text == shown), ((Label)frame.Children[1]).Text);
        }

        /// <summary>
        /// With 0 days ago the text is "Today " plus the time, with 1 it is "Yesterday " plus the
        /// time, and with 2 it is the full MM/dd/yyyy date and time.
        /// </summary>
        [Theory]
        [InlineData(0, "Today ")]
        [InlineData(1, "Yesterday ")]
        [InlineData(2, null)]
        public void ListDateShowsTodayYesterdayOrTheDate(int daysAgo, string prefix)
        {
            // No login is needed: the login page's binding context is a ViewModelBase, which has
            // ConvertDateFormat.
            Harness.Start();
            var vm = (ViewModelBase)Harness.Shown.BindingContext;
            // Noon keeps the value well inside the local day. Converting it to UTC then feeds the
            // method a UTC time, for example yesterday at 12:00 PM gives "Yesterday 12:00 PM".
            var sent = DateTime.Today.AddDays(-daysAgo).AddHours(12).ToUniversalTime();

            var shown = vm.ConvertDateFormat(sent);

            var local = sent.ToLocalTime();
            Assert.Equal(prefix == null ? local.ToString("MM'/'dd'/'yyyy h:mm tt") : prefix + local.ToString("h:mm tt"), shown);
        }
    }
}
