/*
 * Drives the Transactions tab, the third tab, and the pages and popups opened from it: the filter
 * page, the transaction detail, the documentation flow and the claim review. Each test first calls
 * OpenTransactions, which fills the shared fields (master page, tab bar, its view model, list and
 * empty label) that every instance helper reads, so it must run first. xUnit makes a new instance
 * for each test, so these fields never carry over between tests. Helpers walk each row's fixed
 * visual tree, push pages through commands and taps, and wait on the navigation page's current
 * page. The last test reads the stub server's state over HTTP to check the uploaded file.
 */
using System.Text.Json.Nodes;
using Plugin.Badge.Abstractions;
using Plugin.FilePicker;
using Rg.Plugins.Popup.Services;
using SyvoLio.Models;
using SyvoLio.Utility;
using SyvoLio.Utility.CustomControl;
using SyvoLio.ViewModels;
using SyvoLio.ViewModels.Popup;
using SyvoLio.Views;
using Xamarin.Forms;
using Xunit;

namespace SyvoLio.Tests
{
    public class TransactionTests
    {
        /// <summary>
        /// Set by OpenTransactions; null until it runs.
        /// </summary>
        MasterPage master;
        TabbarPage tabbar;
        TabbarPageViewModel vm;
        ListView list;
        Label empty;

        /// <summary>
        /// Hosts the tab bar and every page pushed over it, so Nav.CurrentPage is what each test
        /// waits on.
        /// </summary>
        NavigationPage Nav => (NavigationPage)master.Detail;

        // Logs in and opens the Transactions tab, with no filter left over from an earlier start.
        void OpenTransactions(string user = "jordan", string password = "Jordan#2026")
        {
            // A static field outlives each test in the process, so it is cleared before login to
            // keep one test's value out of the next.
            ExtensionUtility.transactions = null;
            master = Harness.LogIn(user, password);
            tabbar = (TabbarPage)Nav.CurrentPage;
            vm = (TabbarPageViewModel)tabbar.BindingContext;
            // The third child is a NavigationPage; its ContentPage wraps the TranscationPage view.
            var page = (TranscationPage)((ContentPage)((NavigationPage)tabbar.Children[2]).CurrentPage).Content;
            list = page.FindByName<ListView>("transactionList");
            empty = (Label)((Grid)page.Content).Children[2];
            // The start's loading ends with the claim form's data (providers) and the list set once more: wait till it stays.
            var steady = 0;
            Assert.True(Harness.WaitUntil(() => vm.ProviderItemSource != null && list.ItemsSource == vm.TransactionItemsSource
                && list.TemplatedItems.Count == vm.TransactionItemsSource.Count ? ++steady > 6 : (steady = 0) > 0, 20));
            // The filter is cleared and the tab selected again, so every test starts from the
            // unfiltered list on LastSelectedIndex 2.
            vm.ClearTransactionFilter();
            tabbar.CurrentPage = tabbar.Children[2];
            Assert.True(Harness.WaitUntil(() => vm.LastSelectedIndex == 2));
        }

        // Opens a popup through `open` and returns its view model.
        static RGPopupPageViewModel Popup(Action open)
        {
            var before = PopupNavigation.Instance.PopupStack.Count;
            open();
            // The Title check waits until the popup's view model is filled, not just until it is
            // pushed.
            Assert.True(Harness.WaitUntil(() => PopupNavigation.Instance.PopupStack.Count == before + 1
                && ((RGPopupPageViewModel)PopupNavigation.Instance.PopupStack.Last().BindingContext).Title != null));
            return (RGPopupPageViewModel)PopupNavigation.Instance.PopupStack.Last().BindingContext;
        }

        static void Close(RGPopupPageViewModel popup)
        {
            var before = PopupNavigation.Instance.PopupStack.Count;
            popup.CloseCommand.Execute();
            Assert.True(Harness.WaitUntil(() => PopupNavigation.Instance.PopupStack.Count == before - 1));
        }

        /// <summary>
        /// Fires every tap recognizer on the view, not only the first.
        /// </summary>
        static void Tap(View view) => view.GestureRecognizers.OfType<TapGestureRecognizer>().ToList().ForEach(g => g.SendTapped(view));

        /// <summary>
        /// In a row's Frame Grid, the first column's StackLayout holds the status label as its
        /// fourth child, and the amount is the Grid's third child.
        /// </summary>
        static Label StatusLabel(Cell cell) => (Label)((StackLayout)((Grid)Row(cell).Content).Children[0]).Children[3];
        static Label AmountLabel(Cell cell) => (Label)((Grid)Row(cell).Content).Children[2];
        static Frame Row(Cell cell) => (Frame)((StackLayout)((ViewCell)cell).View).Children[0];

        /// <summary>
        /// Joins the shown rows' amount texts with commas. An empty list gives "", which the filter
        /// cases use for no match.
        /// </summary>
        string Shown => string.Join(",", vm.TransactionItemsSource.Select(t => t.amountDisplay));

        T OpenDetail<T>(Func<Transaction, bool> which) where T : Page
        {
            // The index in the items source is used as the row index, so rows must follow item
            // order.
            var index = vm.TransactionItemsSource.ToList().FindIndex(t => which(t));
            Tap(Row(list.TemplatedItems[index]));
            Assert.True(Harness.WaitUntil(() => Nav.CurrentPage is T));
            return (T)Nav.CurrentPage;
        }

        TransactionFilterPage OpenFilter()
        {
            vm.FilterClicked.Execute();
            Assert.True(Harness.WaitUntil(() => Nav.CurrentPage is TransactionFilterPage));
            return (TransactionFilterPage)Nav.CurrentPage;
        }

        // What the date picker's OK does: the date is set and marked as chosen.
        static void PickDate(TransactionFilterPage page, string name, string date)
        {
            var picker = page.FindByName<CustomDatePicker>(name);
            // Dates are read as MM/dd/yyyy with the current culture, as the null provider gives.
            picker.IsDateSet = true;
            picker.Date = DateTime.ParseExact(date, "MM/dd/yyyy", null);
        }

        void Leave(Action<TransactionFilterPageViewModel> button, TransactionFilterPage page)
        {
            // Runs one of the filter page's commands, then waits for navigation to return to the
            // tab bar.
            button((TransactionFilterPageViewModel)page.BindingContext);
            Assert.True(Harness.WaitUntil(() => Nav.CurrentPage is TabbarPage));
        }

        [Fact]
        public void TransactionsTabShowsStatusColoursAmountsBadgeAndMoreMarker()
        {
            OpenTransactions();

            var items = vm.TransactionItemsSource.ToList();
            var cells = list.TemplatedItems.ToList();
            Assert.Equal(items.Count, cells.Count);
            Color Resource(string key) => (Color)Application.Current.Resources[key];
            Assert.Equal(Resource("DenyColor"), StatusLabel(cells[items.FindIndex(t => t.status == "Denied")]).TextColor);
            Assert.Equal(Resource("ActionRequireColor"), StatusLabel(cells[items.FindIndex(t => t.status == "Action Required")]).TextColor);
            // Deposits show in parentheses, so 250 becomes "($250.00)".
            Assert.Equal("($250.00)", AmountLabel(cells[items.FindIndex(t => t.transactionType == "Deposit" && t.amount == 250m)]).Text);
            Assert.Equal("$42.10", AmountLabel(cells[items.FindIndex(t => t.rawRequestId == "SW-10001-3")]).Text);

            // Each cell's second child is a "more" marker. Only the last row shows it.
            var more = cells.Select(c => ((StackLayout)((ViewCell)c).View).Children[1].IsVisible).ToList();
            Assert.True(more.Last());
            Assert.DoesNotContain(true, more.Take(more.Count - 1));

            // The badge equals the number of Action Required rows, which jordan's data must have.
            var actionRequired = items.Count(t => t.status == "Action Required");
            Assert.True(actionRequired > 0);
            Assert.Equal(actionRequired.ToString(), TabBadge.GetBadgeText(tabbar.Children[2]));
            Assert.True(vm.IsActionRequiredVisible);
            Assert.False(empty.IsVisible);
        }

        [Fact]
        public void ListWithoutTransactionsShowsItsEmptyMessage()
        {
            OpenTransactions("riley", "Riley#2026");

            Assert.Empty(list.TemplatedItems);
            Assert.True(empty.IsVisible);
            Assert.False(vm.IsActionRequiredVisible);
            Assert.Equal("0", TabBadge.GetBadgeText(tabbar.Children[2]));
        }

        /// <summary>
        /// A null leaves that picker or date unset, and the set choices must all match. So Transit
        /// Account together with Deposit gives no rows, while August alone gives two $320.00 rows.
        /// </summary>
        [Theory]
        [InlineData("Transit Account", null, null, null, null, "$100.00")]
        [InlineData(null, "Denied", null, null, null, "$95.00")]
        [InlineData(null, null, "Deposit", null, null, "($250.00),($208.33)")]
        [InlineData(null, null, null, "08/01/2026", "08/31/2026", "$320.00,$320.00")]
        [InlineData("Health Care FSA 2026", "Approved", "Benefits Card", "09/01/2026", null, "$42.10")]
        [InlineData("Transit Account", null, "Deposit", null, null, "")]
        public void FilterShowsOnlyMatchingTransactions(string plan, string status, string type, string from, string to, string expected)
        {
            OpenTransactions();
            var page = OpenFilter();
            page.FindByName<Picker>("planPicker").SelectedItem = plan;
            page.FindByName<Picker>("statusPicker").SelectedItem = status;
            page.FindByName<Picker>("typePicker").SelectedItem = type;
            if (from != null)
                PickDate(page, "fromDate", from);
            if (to != null)
                PickDate(page, "toDate", to);
            Leave(f => f.ApplyFilterCommand.Execute(), page);

            Assert.Equal(expected, Shown);
            Assert.Equal(expected == "", empty.IsVisible);
            // An active filter shows the white icon on the ApproveColor background.
            Assert.Equal("filter_white", vm.FilterIcon);
            Assert.Equal((Color)Application.Current.Resources["ApproveColor"], vm.FilterViewBackground);
        }

        [Fact]
        public void FilterCancelKeepsTheListAndClearEmptiesTheChoices()
        {
            OpenTransactions();
            var all = Shown;
            var page = OpenFilter();
            page.FindByName<Picker>("statusPicker").SelectedItem = "Denied";
            Leave(f => f.ApplyFilterCommand.Execute(), page);
            Assert.Equal("$95.00", Shown);

            page = OpenFilter();
            // Reopening the filter shows the last applied choice.
            Assert.Equal("Denied", page.FindByName<Picker>("statusPicker").SelectedItem);
            page.FindByName<Picker>("typePicker").SelectedItem = "Deposit";
            // Cancel drops the new Deposit choice, and the Denied filter stays.
            Leave(f => f.CancelFilterCommand.Execute(), page);
            Assert.Equal("$95.00", Shown);

            page = OpenFilter();
            var filter = (TransactionFilterPageViewModel)page.BindingContext;
            // Clear sets the pickers to no selection and the From date back to its "mm/dd/yyyy"
            // placeholder. Applying that shows the full list and the gray icon.
            filter.ClearFilterCommand.Execute();
            Assert.Equal(-1, page.FindByName<Picker>("statusPicker").SelectedIndex);
            Assert.Equal("mm/dd/yyyy", filter.SelectedFromDate);
            Leave(f => f.ApplyFilterCommand.Execute(), page);
            Assert.Equal(all, Shown);
            Assert.Equal("filter_gray", vm.FilterIcon);
        }

        [Fact]
        public void FilterRefusesAnEndDateBeforeTheStartDate()
        {
            OpenTransactions();
            var all = Shown;
            var page = OpenFilter();
            PickDate(page, "fromDate", "11/01/2026");
            PickDate(page, "toDate", "10/01/2026");
            ((TransactionFilterPageViewModel)page.BindingContext).ApplyFilterCommand.Execute();

            // The date check shows an alert and keeps the filter page open.
            Assert.True(Harness.WaitUntil(() => Page.Dialogs.LastOrDefault()?.Message == "The From date must be on or before the To date."));
            Assert.Same(page, Nav.CurrentPage);
            // Back leaves without applying, so the list and icon stay unfiltered.
            Leave(f => f.BackClicked.Execute(), page);
            Assert.Equal(all, Shown);
            Assert.Equal("filter_gray", vm.FilterIcon);
        }

        [Fact]
        public void PaymentDetailShowsItsPaymentLines()
        {
            OpenTransactions();
            var page = OpenDetail<TransactionDetailPage>(t => t.paymentId == "PAY-3301");

            var lines = page.FindByName<ListView>("paymentList").TemplatedItems;
            // The single payment line shows the claim id, the plan and the amount.
            Assert.Equal(new[] { "CL-6802-1", "Health Care FSA 2026", "$320.00" },
                ((Grid)((ViewCell)Assert.Single(lines)).View).Children.OfType<Label>().Select(l => l.Text));
            var detail = (TransactionDetailPageViewModel)page.BindingContext;
            Assert.True(detail.IsPaymentVisible);
            Assert.Equal("$320.00", detail.AmountPaid);
        }

        [Fact]
        public void BenefitsCardDetailShowsItsAmountsAndHowToRepay()
        {
            OpenTransactions();
            var page = OpenDetail<TransactionDetailPage>(t => t.rawRequestId == "SW-10001-2");

            var amounts = page.FindByName<StackLayout>("amountstack").Children.OfType<Grid>()
                .SelectMany(g => g.Children.OfType<StackLayout>()).SelectMany(s => s.Children.OfType<Label>()).Select(l => l.Text);
            // Labels come in pairs, a caption then its value, in this order.
            Assert.Equal(new[] { "Documentation Required Amount", "$60.00", "Repayment Required Amount", "$60.00", "Repaid Amount", "$0.00" }, amounts);
            Assert.Contains(page.FindByName<StackLayout>("benefitsStack"), page.FindByName<StackLayout>("mainstack").Children);
            var detail = (TransactionDetailPageViewModel)page.BindingContext;
            Assert.True(detail.IsBothButtonVisible);

            var popup = Popup(() => detail.HowToRepayCommand.Execute());
            Assert.Equal("How to Repay", popup.Title);
            Assert.Contains("Mail a check", popup.Message);
            Close(popup);
        }

        [Fact]
        public void SubmitDocumentationForAnActionRequiredTransaction()
        {
            OpenTransactions();
            // The row is kept so its id can be looked up after the list reloads.
            var swipe = vm.TransactionItemsSource.First(t => t.allowDocumentationToBeSubmitted == true);
            var detail = OpenDetail<TransactionDetailPage>(t => t == swipe);
            ((TransactionDetailPageViewModel)detail.BindingContext).SubmitDocumentCommand.Execute();
            Assert.True(Harness.WaitUntil(() => Nav.CurrentPage is SubmitDocumentPage));
            var page = (SubmitDocumentPage)Nav.CurrentPage;
            // The last Frame in the page's Grid serves as the next button.
            var next = ((Grid)page.Content).Children.OfType<Frame>().Last();

            // With no attachment, next shows the validation message and stays on the page.
            Tap(next);
            Assert.True(page.FindByName<Frame>("validate_msg").IsVisible);
            Assert.Same(page, Nav.CurrentPage);

            var file = Path.Combine(Harness.Folder, "receipt.pdf");
            File.WriteAllBytes(file, "%PDF-1.4"u8.ToArray());
            try
            {
                // The file picker returns this file. It is reset in finally so later tests pick
                // nothing.
                CrossFilePicker.FileToPick = file;
                lock (Page.ActionSheetAnswers)
                    Page.ActionSheetAnswers.Enqueue(AttachmentType.BrowseFromFiles.GetDescription());
                Tap(page.FindByName<View>("pancake_Attachment"));
                Assert.True(Harness.WaitUntil(() => page.FindByName<FlexLayout>("attachmentCollectionView").Children.Count == 1));
            }
            finally
            {
                CrossFilePicker.FileToPick = null;
            }
            Tap(next);
            Assert.True(Harness.WaitUntil(() => Nav.CurrentPage is ClaimReviewPage));
            var review = (ClaimReviewPageViewModel)Nav.CurrentPage.BindingContext;

            var popup = Popup(() => review.SubmitClaimCommand.Execute());
            Assert.Equal("Submit Documentation", popup.Title);
            Close(popup);
            // After the popup closes, the stack is back to the tab bar alone, showing its first
            // tab.
            Assert.True(Harness.WaitUntil(() => Nav.CurrentPage == tabbar && tabbar.CurrentPage == tabbar.Children[0]), $"{Nav.CurrentPage}");
            Assert.Single(Nav.Navigation.NavigationStack);

            // The next visit to Transactions reads the list again: the row waits for review and the badge counts one less.
            var badge = int.Parse(TabBadge.GetBadgeText(tabbar.Children[2]));
            tabbar.CurrentPage = tabbar.Children[2];
            // The submitted row is now Pending and the badge drops by one.
            Assert.True(Harness.WaitUntil(() => vm.TransactionItemsSource.Single(t => t.rawRequestId == swipe.rawRequestId).status == "Pending"
                && TabBadge.GetBadgeText(tabbar.Children[2]) == (badge - 1).ToString()), TabBadge.GetBadgeText(tabbar.Children[2]));

            using var http = new HttpClient();
            // The stub's state holds the sent documentation by swipe id. Its first user document
            // id leads to the upload record that carries the file name.
            var state = JsonNode.Parse(http.GetStringAsync(Harness.ServerAddress + "/stub/state").Result);
            var sent = state["documentation"].AsArray().Single(d => (string)d["swipeId"] == swipe.rawRequestId);
            var upload = state["uploads"].AsArray().Single(u => (string)u["documentId"] == (string)sent["userDocumentIds"][0]);
            Assert.Equal("receipt.pdf", (string)upload["fileName"]);
        }
    }
}
