/*
 * Loads and shapes the data behind a four-tab page: home plans, the transaction list, the choices
 * for submitting a claim, and messages, all for the employee id kept in SecureStorage. Each server
 * result becomes bindable collections, visibility flags and badge counts. The constructor queues
 * the first load on the main thread, and ExecutePageChangedCommand refreshes data as the user
 * moves between tabs. State passes between pages through static ExtensionUtility fields (cached
 * transactions and messages, filter and return flags, the plan to preselect), through
 * ApplicationStore keys holding the transaction filter, and through
 * Application.Current.Properties, which keep the employee id and the read-message list. Badge
 * numbers are pushed straight to the TabbarPage under the MasterPage. NavigateToNext hands the
 * claim form built here to ClaimReviewPage.
 */
using Acr.UserDialogs;
using SyvoLio.Interfaces;
using SyvoLio.Models;
using SyvoLio.Resources;
using SyvoLio.Services;
using SyvoLio.Utility;
using SyvoLio.Views;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Plugin.XamarinFormsSaveOpenPDFPackage;
using Prism.AppModel;
using Prism.Commands;
using Prism.Logging;
using Prism.Navigation;
using Prism.Services;
using Prism.Services.Dialogs;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Category = Prism.Logging.Category;
using Priority = Prism.Logging.Priority;

namespace SyvoLio.ViewModels
{
    /// <summary>
    /// Tabbar, page model.
    /// </summary>
    public class TabbarPageViewModel : ViewModelBase
    {
        /// <summary>
        /// The navigation service.
        /// </summary>
        private readonly INavigationService navigationService;

        /// <summary>
        /// The user dialogs.
        /// </summary>
        private readonly IUserDialogs userDialogs;

        /// <summary>
        /// The rest service.
        /// </summary>
        private readonly IRestService restService;

        /// <summary>
        /// The page dialog service.
        /// </summary>
        private readonly IPageDialogService pageDialogService;

        /// <summary>
        /// Logger Instance.
        /// </summary>
        private readonly ILogger logger;

        /// <summary>
        /// Application state.
        /// </summary>
        private readonly IApplicationStore ApplicationStore;

        /// <summary>
        /// Document service.
        /// </summary>
        private readonly IDocumentService documentService;

        /// <summary>
        /// The count is held as text because it is passed unchanged to the tab badge.
        /// GetHomeDetails fills it from the server's badge count, and UpdateTransaction replaces it
        /// with the number of "Action Required" transactions in whatever list it is given.
        /// </summary>
        private string transcationBadgeCount;
        /// <summary>
        /// Gets or sets the transcation badge count.
        /// </summary>
        /// <value>The transcation badge count.</value>
        public string TranscationBadgeCount
        {
            get { return transcationBadgeCount; }
            set { SetProperty(ref transcationBadgeCount, value); }
        }

        /// <summary>
        /// GetHomeDetails sets this from the server's message badge count, and GetMessageList sets
        /// it from the count of messages still flagged new. The tab badge itself is updated through
        /// UpdateCount, not through this property.
        /// </summary>
        private string messageBadgeCount;
        /// <summary>
        /// Gets or sets the message badge count. 
        /// </summary>
        /// <value>The message badge count.</value>
        public string MessageBadgeCount
        {
            get { return messageBadgeCount; }
            set { SetProperty(ref messageBadgeCount, value); }
        }

        /// <summary>
        /// The list the transactions tab shows. After filtering it holds only the matches, while
        /// MainTransactionItemsSource keeps the full list. Right after a fetch both fields refer to
        /// one collection, which TransFilterCall has to allow for.
        /// </summary>
        ObservableCollection<Transaction> transactionItemsSource;
        /// <summary>
        /// Gets or sets the transaction items source.
        /// </summary>
        /// <value>The transaction items source.</value>
        public ObservableCollection<Transaction> TransactionItemsSource
        {
            get { return transactionItemsSource; }
            set { SetProperty(ref transactionItemsSource, value); }
        }

        /// <summary>
        /// True when the transactions tab has nothing to show, either because the server returned
        /// no transactions or because the saved filter matched none.
        /// </summary>
        private bool isEmptyMsgVisible;
        /// <summary>
        /// Gets or sets a value indicating whether this instance is empty message visible.
        /// </summary>
        /// <value><c>true</c> if this instance is empty message visible; otherwise, <c>false</c>.</value>
        public bool IsEmptyMsgVisible
        {
            get { return isEmptyMsgVisible; }
            set { SetProperty(ref isEmptyMsgVisible, value); }
        }

        /// <summary>
        /// Shown when any transaction in the last list checked has status "Action Required".
        /// GetTransactionList sets it last, from the unfiltered list.
        /// </summary>
        private bool isActionRequiredVisible;
        /// <summary>
        /// Gets or sets a value indicating whether this instance is action required visible.
        /// </summary>
        /// <value><c>true</c> if this instance is action required visible; otherwise, <c>false</c>.</value>
        public bool IsActionRequiredVisible
        {
            get { return isActionRequiredVisible; }
            set { SetProperty(ref isActionRequiredVisible, value); }
        }

        /// <summary>
        /// Employer names of the person, as the menu's company picker lists them.
        /// </summary>
        public ObservableCollection<string> Employers { get; } = new ObservableCollection<string>();

        /// <summary>
        /// True if HSA statements are shown for the user
        /// </summary>
        public bool ShowHSA;

        /// <summary>
        /// True if user navigated from menu
        /// </summary>
        public bool FromMenu = false;

        /// <summary>
        /// Background of the filter button. TransFilterCall and the tab-2 branch of
        /// ExecutePageChangedCommand set it to the ApproveColor resource while
        /// ExtensionUtility.IsFromFilter is true, and to white otherwise.
        /// </summary>
        private Color filterViewBackground;
        /// <summary>
        /// Filter background color
        /// </summary>
        public Color FilterViewBackground
        {
            get => filterViewBackground;
            set { SetProperty(ref filterViewBackground, value); }
        }

        /// <summary>
        /// Paired with FilterViewBackground: white text on the coloured background while a filter
        /// is active, the AppTextColor resource otherwise.
        /// </summary>
        private Color filterTextColor;
        /// <summary>
        /// Filter text color
        /// </summary>
        public Color FilterTextColor
        {
            get => filterTextColor;
            set { SetProperty(ref filterTextColor, value); }
        }

        /// <summary>
        /// Whenever read flags change, this is replaced with a new collection rather than edited in
        /// place, so bindings get a new list and show the isNew changes. It is also copied to
        /// ExtensionUtility.messages so it can be restored after returning to this page.
        /// </summary>
        private ObservableCollection<Message> messageItemsSource;
        /// <summary>
        /// Gets or sets the message items source.
        /// </summary>
        /// <value>The message items source.</value>
        public ObservableCollection<Message> MessageItemsSource
        {
            get { return messageItemsSource; }
            set { SetProperty(ref messageItemsSource, value); }
        }

        private bool isMessageEmptyMsgVisible;
        /// <summary>
        /// Gets or sets a value indicating whether this instance is message empty message visible.
        /// </summary>
        /// <value><c>true</c> if this instance is message empty message visible; otherwise, <c>false</c>.</value>
        public bool IsMessageEmptyMsgVisible
        {
            get { return isMessageEmptyMsgVisible; }
            set { SetProperty(ref isMessageEmptyMsgVisible, value); }
        }

        /// <summary>
        /// Plans from the home response. GetHomeDetails has already given each one its display
        /// title, date text, status colour and formatted balance.
        /// </summary>
        private ObservableCollection<Plan> homeItemsSource;
        /// <summary>
        /// Gets or sets the home items source.
        /// </summary>
        /// <value>The home items source.</value>
        public ObservableCollection<Plan> HomeItemsSource
        {
            get { return homeItemsSource; }
            set { SetProperty(ref homeItemsSource, value); }
        }

        private bool emptyMsgIsVisible;
        /// <summary>
        /// Gets or sets a value indicating whether this instance is empty message visible.
        /// </summary>
        /// <value><c>true</c> if this instance is empty message visible; otherwise, <c>false</c>.</value>
        public bool EmptyMsgIsVisible
        {
            get { return emptyMsgIsVisible; }
            set { SetProperty(ref emptyMsgIsVisible, value); }
        }

        /// <summary>
        /// Holds the whole greeting, not the bare name: the Hello resource, a comma, the person's
        /// first name and "!".
        /// </summary>
        private string firstName;
        /// <summary>
        /// Gets or sets the first name.
        /// </summary>
        /// <value>The first name.</value>
        public string FirstName
        {
            get { return firstName; }
            set { SetProperty(ref firstName, value); }
        }

        /// <summary>
        /// Set true only when GetHomeDetails finds no internet. GetHomeDetails and GetSubmitClaims
        /// set it false when they are online.
        /// </summary>
        private bool noNetworkMsgIsVisible;
        /// <summary>
        /// Gets or sets a value indicating whether this instance is no network message visible.
        /// </summary>
        /// <value><c>true</c> if this instance is no network message visible; otherwise, <c>false</c>.</value>
        public bool NoNetworkMsgIsVisible
        {
            get { return noNetworkMsgIsVisible; }
            set { SetProperty(ref noNetworkMsgIsVisible, value); }
        }

        /// <summary>
        /// Set false right after the submit-claim popup is opened from tab 1.
        /// </summary>
        private bool provideIsVisible;
        /// <summary>
        /// Gets or sets a value indicating whether this instance is provide feedback.
        /// </summary>
        /// <value><c>true</c> if this instance is provide feedback; otherwise, <c>false</c>.</value>
        public bool ProvideIsVisible
        {
            get { return provideIsVisible; }
            set { SetProperty(ref provideIsVisible, value); }
        }

        /// <summary>
        /// An image name: filter_white while a filter is active, filter_gray otherwise.
        /// </summary>
        private string filterIcon;
        /// <summary>
        /// Filter active state
        /// </summary>
        public string FilterIcon
        {
            get { return filterIcon; }
            set { SetProperty(ref filterIcon, value); }
        }

        /// <summary>
        /// Filled by SubmitClaimProviderData. When the claim response has no providers it becomes
        /// an empty collection, not null.
        /// </summary>
        private ObservableCollection<Provider> providerItemSource;
        /// <summary> 
        /// Gets or sets the provider item source.
        /// </summary>
        /// <value>The provider item source.</value>
        public ObservableCollection<Provider> ProviderItemSource
        {
            get { return providerItemSource; }
            set { SetProperty(ref providerItemSource, value); }
        }

        /// <summary>
        /// Payment orders of the selected account. ChangeExpenseLabel refills it, and
        /// ClearFileClaimData empties it in place through this field.
        /// </summary>
        private ObservableCollection<PaymentOrder> paymentItemSource;
        /// <summary>
        /// Gets or sets the payment item source.
        /// </summary>
        /// <value>The payment item source.</value>
        public ObservableCollection<PaymentOrder> PaymentItemSource
        {
            get { return paymentItemSource; }
            set { SetProperty(ref paymentItemSource, value); }
        }

        /// <summary>
        /// True only when the selected account has at least one payment order. NavigateToNext reads
        /// selectedPayment.id only in that case.
        /// </summary>
        private bool isPaymentVisible;
        /// <summary>
        /// Gets or sets a value indicating whether this instance is payment visible.
        /// </summary>
        /// <value><c>true</c> if this instance is payment visible; otherwise, <c>false</c>.</value>
        public bool IsPaymentVisible
        {
            get { return isPaymentVisible; }
            set { SetProperty(ref isPaymentVisible, value); }
        }

        /// <summary>
        /// Set true on entering tab 1. For an HRAPC account, ChangeExpenseLabel sets it to whether
        /// a dependent is required.
        /// </summary>
        private bool isClaimLabelVisible;
        /// <summary>
        /// Gets or sets a value indicating whether this instance is claim label visible.
        /// </summary>
        /// <value><c>true</c> if this instance is claim label visible; otherwise, <c>false</c>.</value>
        public bool IsClaimLabelVisible
        {
            get { return isClaimLabelVisible; }
            set { SetProperty(ref isClaimLabelVisible, value); }
        }

        private PaymentOrder selectedPayment;
        /// <summary>
        /// Gets or sets the selected payment.
        /// </summary>
        /// <value>The selected payment.</value>
        public PaymentOrder SelectedPayment
        {
            get { return selectedPayment; }
            set { SetProperty(ref selectedPayment, value); }
        }

        /// <summary>
        /// Plan types from the submit-claim response. FillSubmitClaimData replaces it only when the
        /// response has at least one, so an empty response keeps the previous list.
        /// </summary>
        private ObservableCollection<Models.PlanType> accountItemSource;
        /// <summary>
        /// Gets or sets the account item source.
        /// </summary>
        /// <value>The account item source.</value>
        public ObservableCollection<Models.PlanType> AccountItemSource
        {
            get { return accountItemSource; }
            set { SetProperty(ref accountItemSource, value); }
        }

        /// <summary>
        /// The account the claim is made against. ChangeExpenseLabel rebuilds the expense and
        /// payment choices from it, and NavigateToNext does nothing while it is null.
        /// </summary>
        private Models.PlanType selectedAccount;
        /// <summary>
        /// Gets or sets the selected account.
        /// </summary>
        /// <value>The selected account.</value>
        public Models.PlanType SelectedAccount
        {
            get { return selectedAccount; }
            set { SetProperty(ref selectedAccount, value); }
        }

        /// <summary>
        /// ClearFileClaimData resets this to the current date and time. It is sent as the incurred
        /// start both in the coverage check and in the claim.
        /// </summary>
        private DateTime claimStartDate;
        /// <summary>
        /// Gets or sets the claim start date.
        /// </summary>
        /// <value>The claim start date.</value>
        public DateTime ClaimStartDate
        {
            get { return claimStartDate; }
            set { SetProperty(ref claimStartDate, value); }
        }

        private DateTime claimEndDate;
        /// <summary>
        /// Gets or sets the claim end date.
        /// </summary>
        /// <value>The claim end date.</value>
        public DateTime ClaimEndDate
        {
            get { return claimEndDate; }
            set { SetProperty(ref claimEndDate, value); }
        }

        /// <summary>
        /// Holds either the selected account's expense types or, when that account needs a
        /// dependent, the dependents mapped to ExpenseType by id and name. One picker therefore
        /// serves both cases.
        /// </summary>
        private ObservableCollection<ExpenseType> expensesItemSource;
        /// <summary>
        /// Gets or sets the expense item source.
        /// </summary>
        /// <value>The expense item source.</value>
        public ObservableCollection<ExpenseType> ExpensesItemSource
        {
            get { return expensesItemSource; }
            set { SetProperty(ref expensesItemSource, value); }
        }

        /// <summary>
        /// The constructor starts this as Expense_Type. ChangeExpenseLabel sets it to Claim_For and
        /// switches it back to Expense_Type for FSA plans.
        /// </summary>
        private string expenseClaimLabel;
        /// <summary>
        /// Gets or sets the expense claim label.
        /// </summary>
        /// <value>The expense claim label.</value>
        public string ExpenseClaimLabel
        {
            get { return expenseClaimLabel; }
            set { SetProperty(ref expenseClaimLabel, value); }
        }

        /// <summary>
        /// Kept as the text the user typed. NavigateToNext converts it to a double.
        /// </summary>
        private string submitClaimAmount;
        /// <summary>
        /// Gets or sets the submit claim amount.
        /// </summary>
        /// <value>The submit claim amount.</value>
        public string SubmitClaimAmount
        {
            get { return submitClaimAmount; }
            set { SetProperty(ref submitClaimAmount, value); }
        }

        /// <summary>
        /// A dependent or an expense type, depending on the account. NavigateToNext sends its id as
        /// dependentID or as fsaExpenseTypeID accordingly.
        /// </summary>
        private ExpenseType selectedExpense;
        /// <summary>
        /// Gets or sets the selected expense.
        /// </summary>
        /// <value>The selected expense.</value>
        public ExpenseType SelectedExpense
        {
            get { return selectedExpense; }
            set { SetProperty(ref selectedExpense, value); }
        }

        private string submitClaimProvider;
        /// <summary>
        /// Gets or sets the submit claim provider.
        /// </summary>
        /// <value>The submit claim provider.</value>
        public string SubmitClaimProvider
        {
            get { return submitClaimProvider; }
            set { SetProperty(ref submitClaimProvider, value); }
        }

        /// <summary>
        /// Height text for the provider list, as set by SubmitClaimProviderData: 35 per provider,
        /// at most 300.
        /// </summary>
        private string providerHR;
        /// <summary>
        /// Gets or sets the provider H.
        /// </summary>
        /// <value>The provider H.</value>
        public string ProviderHR
        {
            get { return providerHR; }
            set { SetProperty(ref providerHR, value); }
        }

        /// <summary>
        /// This class assigns it only in the constructor. The attachment commands add and remove
        /// items in place, ClearFileClaimData empties it, and the same instance is passed to
        /// ClaimReviewPage.
        /// </summary>
        private ObservableCollection<Models.Attachment> attachmentList;
        /// <summary>
        /// Gets or sets the attachment list.
        /// </summary>
        /// <value>The attachment list.</value>
        public ObservableCollection<Models.Attachment> AttachmentList
        {
            get { return attachmentList; }
            set { SetProperty(ref attachmentList, value); }
        }

        /// <summary>
        /// Response of home details.
        /// </summary>
        private IOperationResult<HomeDetails> responseofHomeDetails;

        /// <summary>
        /// Each command below is created on first read and cached in its field, so bindings always
        /// get the same instance. The command does not await the task returned by the async lambda.
        /// </summary>
        private DelegateCommand<TabbedPage> pageChangedCommand;
        /// <summary>
        /// Gets the page changed command.
        /// </summary>
        /// <value>The page changed command.</value>
        public DelegateCommand<TabbedPage> PageChangedCommand => pageChangedCommand ?? (pageChangedCommand = new DelegateCommand<TabbedPage>(async (TabbedPage tabbedPage) =>
        await ExecutePageChangedCommand(tabbedPage)));

        private DelegateCommand addAttachmentCommand;
        /// <summary>
        /// Gets the add attachment command.
        /// </summary>
        /// <value>The add attachment command.</value>
        public DelegateCommand AddAttachmentCommand => addAttachmentCommand ?? (addAttachmentCommand = new DelegateCommand(async () =>
        await ExecuteAddAttachmentCommand()));

        /// <summary>
        /// Opens a preview of the tapped attachment through ExecuteAttachmentPreviewCommand.
        /// </summary>
        private DelegateCommand<Models.Attachment> attachmentCommand;
        /// <summary>
        /// Gets the attachment command.
        /// </summary>
        /// <value>The attachment command.</value>
        public DelegateCommand<Models.Attachment> AttachmentCommand => attachmentCommand ?? (attachmentCommand = new DelegateCommand<Models.Attachment>(async (obj) =>
        await ExecuteAttachmentPreviewCommand(obj)));

        /// <summary>
        /// Runs synchronously and only removes the attachment from AttachmentList.
        /// </summary>
        private DelegateCommand<Models.Attachment> attachmentDeleteCommand;
        /// <summary>
        /// Gets the attachment delete command.
        /// </summary>
        /// <value>The attachment delete command.</value>
        public DelegateCommand<Models.Attachment> AttachmentDeleteCommand => attachmentDeleteCommand ?? (attachmentDeleteCommand = new DelegateCommand<Models.Attachment>(ExecuteDeleteAttachment));


        /// <summary>
        /// The dialog service instance.
        /// </summary>
        private readonly IDialogService dialogService;

        /// <summary>
        /// Opens TransactionFilterPage. The choices made there come back through
        /// ExtensionUtility.IsFromFilter and the ApplicationStore keys that TransFilterCall reads.
        /// </summary>
        private DelegateCommand filterClicked;
        /// <summary>
        /// Gets the filter clicked.
        /// </summary>
        /// <value>The filter clicked.</value>
        public DelegateCommand FilterClicked => filterClicked ?? (filterClicked = new DelegateCommand(async () =>
        await ExecuteTransactionFilterCommand()));

        /// <summary>
        /// Gets the main transaction items source.
        /// </summary>
        /// <value>The main transaction items source.</value>
        public ObservableCollection<Transaction> MainTransactionItemsSource;

        /// <summary>
        /// The last selected tab's index
        /// </summary>
        public int? LastSelectedIndex = null;

        /// <summary>
        /// The selected account index
        /// </summary>
        public int? SelectedAccountIndex = null;

        /// <summary>
        /// Indicates whether user has benefits card or not
        /// </summary>
        public bool hasBenefitsCard=false;

        /// <summary>
        /// Gets or sets the dependents.
        /// </summary>
        /// <value>The dependents.</value>
        private List<Dependent> dependents;

        /// <summary>
        /// Initializes a new instance of the <see cref="SyvoLio.ViewModels.TabbarPageViewModel"/> class.
        /// </summary>
        /// <param name="navigationService">Navigation service.</param>
        /// <param name="restService">Rest service.</param> 
        /// <param name="userDialogs">User dialogs.</param> 
        /// <param name="logger">Logger.</param>  
        /// <param name="dialogService">Dialog Service.</param>
        /// <param name="pageDialogService">Page Dialog Service.</param>
        public TabbarPageViewModel(INavigationService navigationService,
                                   IRestService restService,
                                   IUserDialogs userDialogs,
                                   ILogger logger,
                                   IDialogService dialogService,
                                   IPageDialogService pageDialogService,
                                   IApplicationStore applicationStore,
                                   IDocumentService documentService) : base(navigationService, restService, pageDialogService, userDialogs)
        {
            // Every dependency is kept in a field. Several of the same services are also passed to
            // ViewModelBase, and the methods below use both these fields and the base RestService
            // and NavigationService properties.
            this.navigationService = navigationService;
            this.userDialogs = userDialogs;
            this.restService = restService;
            this.pageDialogService = pageDialogService;
            this.logger = logger;
            this.dialogService = dialogService;
            ApplicationStore = applicationStore;
            this.documentService = documentService;
            try
            {
                this.userDialogs = userDialogs;
                this.pageDialogService = pageDialogService;
                ApplicationStore = applicationStore;

                // The first load is queued on the main thread, and its order matters.
                // GetHomeDetails stores responseofHomeDetails, which the tab-1 claim check and
                // CallAllApi read later. GetSubmitClaims sets hasBenefitsCard and the account
                // list. TransFilterCall then applies any saved filter to the transactions just
                // loaded.
                Device.BeginInvokeOnMainThread(async () =>
                {
                    // The id from SecureStorage is copied into Application.Current.Properties and
                    // saved before any fetch uses it.
                    string empId =await SecureStorage.GetAsync("EmployeeId");
                    Application.Current.Properties["EmployeeId"] = empId;
                    await Application.Current.SavePropertiesAsync();
                    userDialogs.ShowLoading(AppResources.Initializing);
                    await GetHomeDetails(empId);
                    await GetTransactionList(empId);
                    await GetSubmitClaims(empId);
                    // GetMessageList is called here only when one of these flags is set, but it
                    // fetches from the server only when both are clear. From the constructor it
                    // therefore never reaches the network. It restores ExtensionUtility.messages
                    // when IsBackUsingAccount was set, and it resets the flags.
                    if (ExtensionUtility.IsBackUsingAccount || ExtensionUtility.FromMessageDetail)
                        await GetMessageList(empId);
                    TransFilterCall();
                    userDialogs.HideLoading();
                });

            }
            catch (Exception error)
            {
                Console.WriteLine(error.StackTrace);
                logger.Log(error, Category.Debug, Priority.None);
                Crashes.TrackError(error);
                Crashes.TrackError(error.InnerException);
            }
            // These two assignments run in the constructor itself, separately from the queued
            // load.
            ExpenseClaimLabel = AppResources.Expense_Type;
            AttachmentList = new ObservableCollection<Models.Attachment>();
        }

        /// <summary>
        /// Navigates to the transaction detail page.
        /// </summary>
        /// <returns>The to transaction detail page.</returns>
        /// <param name="obj">Object.</param>
        public async Task NavigateToTransactionDetailPage(Models.Transaction obj)
        {

            // The tapped transaction object itself is passed under the TransactionJson key.
            var navigationParam = new NavigationParameters { { "TransactionJson", obj } };
            await NavigationService.NavigateAsync(nameof(TransactionDetailPage), navigationParam);

        }

        /// <summary>
        /// Navigates to the message detail page.
        /// </summary>
        /// <returns>The to message detail page.</returns>
        /// <param name="obj">Object.</param>
        public async Task NavigateToMessageDetailPage(Models.Message obj)
        {
            try
            {
                // The tapped message is marked read in a copy of the list, and the copy is wrapped
                // in a new collection so bindings refresh. Before navigating, the result is cached
                // in ExtensionUtility.messages, the badge is recounted and the read messages are
                // saved.
                if (MessageItemsSource.Count > 0)
                {
                    var list = MessageItemsSource.ToList();
                    list?.Where(w => w.messageId == obj.messageId).ToList().ForEach(w => w.isNew = false);
                    MessageItemsSource = new ObservableCollection<Message>(list);
                    ExtensionUtility.messages = MessageItemsSource;
                    // With no count given, UpdateCount counts the messages whose isNew is still
                    // true. For example, three new messages, with the tapped one now marked read,
                    // give a badge of "2".
                    UpdateCount(true);
                    StoreReadUnreadMessages(MessageItemsSource?.ToList());
                }

                // Only the message id is passed to MessageDetailPage.
                var navigationParam = new NavigationParameters { { "MessageId", obj.messageId } };
                await NavigationService.NavigateAsync(nameof(MessageDetailPage), navigationParam);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.StackTrace);
                logger.Log(ex, Category.Debug, Priority.None);
                Crashes.TrackError(ex);
                Crashes.TrackError(ex.InnerException);
            }
        }

        private async Task ExecuteTransactionFilterCommand()
        {
            await NavigationService.NavigateAsync(nameof(TransactionFilterPage));
        }

        /// <summary>
        /// Executes the page changed command.
        /// </summary>
        /// <returns>The page changed command.</returns>
        /// <param name="tabbedPage">Tabbed page.</param>
        private async Task ExecutePageChangedCommand(TabbedPage tabbedPage)
        {
            try
            {
                // The new tab's position is found from CurrentPage. The branches below treat index
                // 1 as the claim form (its content holds a FileClaimPage), index 2 as the
                // transaction list and index 3 as messages.
                var selected = tabbedPage.CurrentPage;
                var selectedIndex = tabbedPage.Children.IndexOf(selected);

                // Every tab change first discards the half-filled claim form, whichever tab is
                // chosen.
                ClearFileClaimData();

                // Recomputes the Action Required flag and the transaction badge from the cached
                // list on every tab change.
                if (ExtensionUtility.transactions != null)
                    UpdateTransaction(ExtensionUtility.transactions.ToList());

                // The badge is refreshed on whichever TabbarPage can be reached. That is the
                // current detail page itself, or the root of the navigation stack when
                // HomeDetailPage is on top, or (on iOS) when TransactionFilterPage is on top.
                if (Application.Current.MainPage is MasterPage masterPage && masterPage.Detail is NavigationPage navigationPage && navigationPage.CurrentPage is TabbarPage page)
                {
                    page.UpdateBadge(selectedIndex);
                }
                if (Application.Current.MainPage is MasterPage masterPage1 && masterPage1.Detail is NavigationPage navigationPage1 && navigationPage1.CurrentPage is HomeDetailPage && navigationPage1.RootPage is TabbarPage rootPage)
                {
                    rootPage.UpdateBadge(selectedIndex);
                }

                if (Device.RuntimePlatform == "iOS" && Application.Current.MainPage is MasterPage masterPage2 && masterPage2.Detail is NavigationPage navigationPage4 && navigationPage4.CurrentPage is TransactionFilterPage && navigationPage4.RootPage is TabbarPage detailRootPage)
                {
                    detailRootPage.UpdateBadge(selectedIndex);
                }
                try
                {
                    // When tab 1 is not the one selected, any popup FileClaimPage has open is
                    // closed. The nested pattern matches only the layout where that tab's content
                    // is a StackLayout whose first child is the FileClaimPage. This inner catch
                    // stops a layout error from halting the rest of the handler.
                    if (selectedIndex != 1 && tabbedPage.Children.Count > 2)
                    {
                        if (tabbedPage.Children[1] is NavigationPage navigationPage3 && navigationPage3.CurrentPage is ContentPage contentPage && contentPage.Content is StackLayout stackLayout && stackLayout != null && stackLayout.Children[0] is FileClaimPage fileClaimPage)
                            fileClaimPage.ClearPopup();
                    }
                }
                catch (Exception e)
                {
                    Console.WriteLine(e.StackTrace);
                    logger.Log(e, Category.Debug, Priority.None);
                    Crashes.TrackError(e, new Dictionary<string, string> { { "Where", "Inner" } }, ErrorAttachmentLog.AttachmentWithText(e.StackTrace, DateTime.Now.ToLongDateString()));
                    Crashes.TrackError(e.InnerException);
                }
                // LastSelectedIndex still holds the tab being left until it is updated below, so
                // these two checks act on departure. Leaving index 3 marks every message read, and
                // leaving index 2 calls ClearTransactionFilter.
                if (LastSelectedIndex == 3)
                    SetAllMessagesToRead();
                if (LastSelectedIndex == 2)
                    ClearTransactionFilter();
                // Only tab 1 keeps ExtensionUtility.planNametoSubmit. Moving to tab 0, 2 or 3
                // clears the plan chosen for preselection.
                if (selectedIndex == 0)
                    ExtensionUtility.planNametoSubmit = string.Empty;
                if (selectedIndex == 2)
                {
                    ExtensionUtility.planNametoSubmit = string.Empty;
                    // Applies the same filter styling as TransFilterCall, then reloads through
                    // GetTransactionList, which reuses the cached list when there is one.
                    FilterTextColor = (ExtensionUtility.IsFromFilter ? Color.White : (Color)(Application.Current.Resources["AppTextColor"]));
                    FilterViewBackground = (ExtensionUtility.IsFromFilter ? (Color)(Application.Current.Resources["ApproveColor"]) : Color.White);
                    FilterIcon = ExtensionUtility.IsFromFilter ? "filter_white" : "filter_gray";
                    var empId =await SecureStorage.GetAsync("EmployeeId");
                    await GetTransactionList(empId);
                }
                if (selectedIndex == 3)
                {

                    ExtensionUtility.planNametoSubmit = string.Empty;

                    var empId = await SecureStorage.GetAsync("EmployeeId");

                    // As on the constructor path, GetMessageList goes to the server only when
                    // FromMessageDetail and IsBackUsingAccount are both clear. UpdateCount(true)
                    // then pushes the number of messages still new.
                    await GetMessageList(empId);
                    UpdateCount(true);

                }

                // This is updated before the tab-1 branch, so the next change sees the current tab
                // as the one being left. Nothing in that branch reads it.
                LastSelectedIndex = selectedIndex;
                if (selectedIndex == 1)
                {
                    IsClaimLabelVisible = true;
                    var empId = await SecureStorage.GetAsync("EmployeeId");
                    // When planNametoSubmit names a plan and
                    // ExtensionUtility.IsFromClaimReviewPage is false, the claim data is reloaded
                    // so FillSubmitClaimData can preselect that plan. With a benefits card, the
                    // submit-claim popup also opens.
                    if (!string.IsNullOrEmpty(ExtensionUtility.planNametoSubmit) && !ExtensionUtility.IsFromClaimReviewPage)
                    {
                        userDialogs.ShowLoading(AppResources.Initializing);
                        await GetSubmitClaims(empId);
                        userDialogs.HideLoading();
                        if (hasBenefitsCard)
                        {
                            var navigationParam = new NavigationParameters { { "SUBMIT_CLAIM_DETAILS", AppResources.Submit_a_claim } };
                            await NavigationService.NavigateAsync(nameof(Views.Popup.RGPopupPage), navigationParam);
                            ProvideIsVisible = false;
                        }
                    }
                    // Validation messages left on the form are cleared each time this tab is
                    // entered.
                    if (tabbedPage.Children[1] is NavigationPage navigationPage7 && navigationPage7.CurrentPage is ContentPage contentPage2 && contentPage2.Content is StackLayout stackLayout1 && stackLayout1.Children[0] is FileClaimPage fileClaimPage1)
                        fileClaimPage1.ClearValidationFields();
                    // The tab is usable only if some home plan allows claims. For example, two
                    // plans that both have canSubmitClaims false give null here and false below,
                    // so the tab content is hidden and RGPopupPage opens with no parameters. The
                    // same happens while responseofHomeDetails is still null.
                    var claimPlan = responseofHomeDetails?.Result?.plans?.FirstOrDefault(x => x.canSubmitClaims);
                    var canSubmitClaims = claimPlan?.canSubmitClaims ?? false;
                    if (!canSubmitClaims)
                    {
                        tabbedPage.CurrentPage.IsVisible = false;
                        await NavigationService.NavigateAsync(nameof(Views.Popup.RGPopupPage));
                    }
                    else if (string.IsNullOrEmpty(ExtensionUtility.planNametoSubmit) && hasBenefitsCard)
                    {
                        // When claims are allowed, no plan is preselected and there is a benefits
                        // card, the form is shown and the popup opens with the submit-claim
                        // parameter.
                        tabbedPage.CurrentPage.IsVisible = true;
                        var navigationParam = new NavigationParameters { { "SUBMIT_CLAIM_DETAILS", AppResources.Submit_a_claim } };
                        await NavigationService.NavigateAsync(nameof(Views.Popup.RGPopupPage), navigationParam);
                        ProvideIsVisible = false;
                    }
                }
            }

            catch (Exception e)
            {
                // Errors are tagged "Outermost" here and "Inner" in the nested catch, so crash
                // reports show which block failed.
                Console.WriteLine(e.StackTrace);
                logger.Log(e, Category.Debug, Priority.None);
                Crashes.TrackError(e, new Dictionary<string, string> { { "Where", "Outermost" } }, ErrorAttachmentLog.AttachmentWithText(e.StackTrace, DateTime.Now.ToLongDateString()));
                Crashes.TrackError(e.InnerException);
            }
        }

        private void ClearFileClaimData()
        {
            try
            {
                // Resets every input of the claim form. The two dates become the current moment,
                // not midnight.
                SelectedExpense = null;
                SubmitClaimAmount = string.Empty;
                SubmitClaimProvider = string.Empty;
                ClaimStartDate = DateTime.Now;
                ClaimEndDate = DateTime.Now;
                SelectedAccount = null;
                // The lists are emptied in place, so a null list is skipped and each bound list
                // stays the same instance.
                ExpensesItemSource?.Clear();
                // This goes through the field, so no PropertyChanged is raised. The collection's
                // own change events update the view.
                paymentItemSource?.Clear();
                AttachmentList?.Clear();
            }
            catch (Exception error)
            {
                Console.WriteLine(error.StackTrace);

                logger.Log(error, Category.Debug, Priority.None);
                Crashes.TrackError(error);
                Crashes.TrackError(error.InnerException);
            }
        }

        /// <summary>
        /// method to display mileage popup dialogue
        /// </summary>
        public void MileagePopup()
        {
            // Opens DialoguePage through the dialog service, with the Medical_Mileage_Rates text
            // under the mileage key.
            var param = new DialogParameters { { "mileage", AppResources.Medical_Mileage_Rates } };
            dialogService.ShowDialog("DialoguePage", param);
        }

        /// <summary>
        /// Sets all messages to read.
        /// </summary>
        private void SetAllMessagesToRead()
        {
            // Every message is marked read and the list is wrapped in a new collection so bindings
            // refresh. The message badge is then recounted, which gives "0", and the read list is
            // saved. An empty or null list changes nothing.
            var list = MessageItemsSource?.ToList();
            if (list?.Count > 0)
            {
                list.ForEach(x => x.isNew = false);
                MessageItemsSource = new ObservableCollection<Message>(list);
                UpdateCount();
                StoreReadUnreadMessages(MessageItemsSource?.ToList());
            }
        }

        /// <summary>
        /// Sets the transaction view.
        /// </summary>
        /// <param name="transactions">Transactions.</param>
        private void SetTransactionView(List<Transaction> transactions)
        {


            // Only the last item gets MoreTransactionVisible, and only when there are more than
            // eight items. For example, 9 items leave the first eight false and set the ninth
            // true, while 8 items leave all of them false.
            if (transactions?.Count > 0)
            {
                bool isMoreTransaction = transactions?.Count > 8;
                transactions?.ForEach(x =>
                {
                    x.MoreTransactionVisible = (transactions[transactions.Count - 1] == x && isMoreTransaction);
                })

                    ;

                // The shared cache receives MainTransactionItemsSource, the full list, not the
                // possibly filtered list shown here. Later visits therefore reuse unfiltered data.
                TransactionItemsSource = new ObservableCollection<Transaction>(transactions);
                ExtensionUtility.transactions = MainTransactionItemsSource;
                IsEmptyMsgVisible = false;
            }
            else
            {
                // A null or empty list gives an empty collection and shows the empty message.
                TransactionItemsSource = new ObservableCollection<Transaction>();
                IsEmptyMsgVisible = true;
            }
        }

        /// <summary>
        /// Gets the message list.
        /// </summary>
        /// <returns>The message list.</returns>
        /// <param name="empId">Emp identifier.</param>
        public async Task GetMessageList(string empId)
        {
            // The empty-message flag is cleared first and set again only when a fetch returns
            // nothing.
            IsMessageEmptyMsgVisible = false;
            try
            {
                userDialogs.ShowLoading();
                Analytics.TrackEvent(ErrorLogResources.GetTransactionList_Method_Level + "," + ErrorLogResources.TabbarPage_ViewModel);

                // A server fetch needs internet and both return flags clear. Otherwise the cached
                // messages stay in place. Offline with both flags clear, nothing changes at all.
                if (Connectivity.NetworkAccess == NetworkAccess.Internet && !ExtensionUtility.FromMessageDetail && !ExtensionUtility.IsBackUsingAccount)
                {
                    var response = await RestService.GetMessageList(empId,false);

                    // The collection is replaced before the result is checked, so a failed or
                    // empty response leaves an empty list.
                    MessageItemsSource = new ObservableCollection<Message>();
                    if (response != null && response.Result?.Count > 0)
                    {
                        // As with transactions, only the last message gets the "more" flag, and
                        // only when there are more than eight. Each message also gets its
                        // displayDate from dateSent.
                        var isMoreMessages = response.Result?.Count > 8;
                        IsMessageEmptyMsgVisible = false;
                        response.Result?.ForEach(x =>
                        {
                            x.displayDate = ConvertDateFormat(x.dateSent);
                            x.MoreMessageVisible = (response.Result[response.Result.Count - 1] == x && isMoreMessages);
                        });
                        // Merges in the read state saved on the device. A message stays new only
                        // if the server marks it new and its id is not in the saved read list. For
                        // example, server A new, B new, C not new, with A saved as read, gives A
                        // false, B true and C false, so the badge reads "1".
                        if (Application.Current.Properties.ContainsKey("Messages_List"))
                        {
                            
                            // The stored value is cast straight to List<Message>, which is the
                            // shape StoreReadUnreadMessages writes.
                            var list = (List<Message>)Application.Current.Properties["Messages_List"];
                            if (list?.Count > 0)
                                response.Result?.ForEach(x => x.isNew = (!list.Any(y => y.messageId == x.messageId) && x.isNew));
                           
                        }
                        // The badge text counts the messages still new after the merge.
                        MessageBadgeCount = response.Result.Count(x => x.isNew).ToString();
                        MessageItemsSource = new ObservableCollection<Message>(response.Result);
                         
                        ExtensionUtility.messages = MessageItemsSource;
                    }
                    else
                    {
                        MessageItemsSource.Clear();
                        IsMessageEmptyMsgVisible = true;
                    }

                }
                
                else
                {
                    // When IsBackUsingAccount is set, the cached messages are restored and both
                    // flags are cleared. FromMessageDetail alone only clears its own flag and
                    // keeps the current list.
                    if (ExtensionUtility.IsBackUsingAccount)
                    {
                        MessageItemsSource = ExtensionUtility.messages;
                        ExtensionUtility.FromMessageDetail = false;
                        ExtensionUtility.IsBackUsingAccount = false;
                    }
                    else if (ExtensionUtility.FromMessageDetail)
                    {
                        ExtensionUtility.FromMessageDetail = false;
                    }
                }
                

                // The dialog is hidden here and in the catch, so it closes whether the fetch
                // succeeds or throws.
                userDialogs.HideLoading();
            }
            catch (Exception e)
            {
                Console.Write(e.StackTrace);
                logger.Log(e, Category.Debug, Priority.None);
                Crashes.TrackError(e);
                userDialogs.HideLoading();
            }
        }

        /// <summary>
        /// Stores the read unread messages.
        /// </summary>
        /// <param name="messages">Messages.</param>
        private void StoreReadUnreadMessages(List<Message> messages)
        {
            // Only messages no longer new are saved, replacing whatever list was stored, and the
            // next GetMessageList uses them to keep those messages read. SavePropertiesAsync is
            // not awaited, so this method returns before the save finishes. An empty or null list
            // leaves the stored list unchanged.
            if (messages?.Count > 0)
            {
                var read = messages?.Where(x => !x.isNew).ToList();
                Application.Current.Properties["Messages_List"] = read;
                Application.Current.SavePropertiesAsync();
            }
        }

        /// <summary>
        /// Updates the transaction.
        /// </summary>
        /// <param name="transactionsList">Transactions list.</param>
        private void UpdateTransaction(List<Transaction> transactionsList)
        {
            try
            {
                // Both values count status equal to "Action Required", matched exactly and
                // case-sensitively. For example, the statuses Pending, Action Required, Action
                // Required give true and "2", and that text is pushed straight to the transaction
                // badge.
                IsActionRequiredVisible = transactionsList.Any(x => x.status == "Action Required");
                TranscationBadgeCount = transactionsList.Count(x => x.status == "Action Required").ToString();
                UpdateCount(false, TranscationBadgeCount, true);
            }
            catch (Exception e)
            {
                Console.Write(e.StackTrace);
                logger.Log(e, Category.Debug, Priority.None);
                Crashes.TrackError(e);
            }
        }

        /// <summary>
        /// Updates the count.
        /// </summary>
        /// <param name="isMessagesTabActive">if set to <c>true</c> is messages tab active.</param>
        /// <param name="_count">Count.</param>
        /// <param name="isTransactionCount">if set to <c>true</c> is transaction count.</param>
        private void UpdateCount(bool isMessagesTabActive = false, string _count = null, bool isTransactionCount = false)
        {
            // Badges go to the TabbarPage only when it is the current detail page. A transaction
            // count is used as given. For messages, isMessagesTabActive is passed with the count,
            // and the count defaults to the number of still-new messages when _count is null.
            if (Application.Current.MainPage is MasterPage masterPage && masterPage.Detail is NavigationPage navigationPage && navigationPage.CurrentPage is TabbarPage page)
            {
                if (isTransactionCount)
                {
                    page.UpdateTransactionBadge(_count);
                }
                else
                {
                    // For example, with _count null and messages that are new, read and new, the
                    // count is "2".
                    var count = _count ?? MessageItemsSource.Count(x => x.isNew).ToString();
                    page.UpdateMessagesBadge(isMessagesTabActive, count);
                }
            }
            // When another page is pushed over the tabs, the TabbarPage is found in the navigation
            // stack by exact type. Only transaction counts are sent to it there; message counts
            // are not.
            if (Application.Current.MainPage is MasterPage masterPage1 && masterPage1.Detail is NavigationPage navigationPage1)
            {
                var rootPage = (TabbarPage)navigationPage1.Navigation.NavigationStack.FirstOrDefault(x => x.GetType() == typeof(TabbarPage));
                if (rootPage != null && isTransactionCount)
                {
                    rootPage.UpdateTransactionBadge(_count);
                }
            }
        }

        /// <summary>
        /// Gets the transaction list.
        /// </summary>
        /// <returns>The transaction list.</returns>
        /// <param name="empId">Emp identifier.</param>
        public async Task GetTransactionList(string empId)
        {
            try
            {
                Analytics.TrackEvent(ErrorLogResources.GetTransactionList_Method_Level + "," + ErrorLogResources.TabbarPage_ViewModel);

                // A non-null shared cache takes priority over the network: the stored list is
                // reused and no request is made. A fetch happens only while
                // ExtensionUtility.transactions is null.
                if (ExtensionUtility.transactions != null)
                {
                    MainTransactionItemsSource = ExtensionUtility.transactions;
                }
                else if (Connectivity.NetworkAccess == NetworkAccess.Internet)
                {

                    var response = await RestService.GetTransactionList(empId, false);

                    // The shown collection is replaced first, so an empty response leaves it
                    // empty.
                    TransactionItemsSource = new ObservableCollection<Transaction>();
                    if (response != null && response.Result?.transactions?.Count > 0)
                    {
                        // This first pass sets MoreTransactionVisible on the last item when there
                        // are seven or more. SetTransactionView later recomputes the flag for
                        // every item with its own rule of more than eight.
                        var isMoreTransaction = response.Result?.transactions?.Count >= 7;
                        IsEmptyMsgVisible = false;

                        response.Result?.transactions.ForEach(x =>
                        {
                            // Each item gets a status colour (ActiveTextColor when the status is
                            // empty), a formatted date and an amount text. A null amount counts as
                            // zero, and deposits are wrapped in parentheses, so a deposit whose
                            // GetAmount text is X shows as "(X)".
                            x.statusTextColor = !string.IsNullOrEmpty(x.status) ? GetStatusColor(x.status) : (Color)(Application.Current.Resources["ActiveTextColor"]);
                            x.dateOfTransaction = DateFormat(x.processedDate);
                            x.MoreTransactionVisible = (response.Result?.transactions[response.Result.transactions.Count - 1] == x && isMoreTransaction);
                            x.amountDisplay = x.transactionType == "Deposit" ? $"({GetAmount(x.amount.GetValueOrDefault())})" : GetAmount(x.amount.GetValueOrDefault());
                        });
                        // The badge and action flag are computed from the full response before it
                        // becomes both the shown list and the main list. The response's filter
                        // metadata is kept in ExtensionUtility.filterMetadata.
                        UpdateTransaction(response.Result.transactions);
                        TransactionItemsSource = new ObservableCollection<Transaction>(response?.Result?.transactions);
                        MainTransactionItemsSource = TransactionItemsSource;
                        ExtensionUtility.filterMetadata = response.Result?.filterMetadata;
                    }
                    else
                    {
                        TransactionItemsSource?.Clear();
                        IsEmptyMsgVisible = true;
                    }
                }

                // With a saved filter, FromMenu tells TransFilterCall not to clear
                // transactionItemsSource. At this point that field may hold the very collection in
                // MainTransactionItemsSource, and clearing it would empty the list about to be
                // filtered.
                if (ExtensionUtility.IsFromFilter)
                {
                    FromMenu = true;
                    TransFilterCall();

                }
                else
                {
                    SetTransactionView(MainTransactionItemsSource?.ToList());
                }

                // Set last and from the full list, so it overrides the value UpdateTransaction
                // gave from a filtered list.
                IsActionRequiredVisible = MainTransactionItemsSource?.Any(x => x.status == "Action Required") ?? false;

            }
            catch (Exception e)
            {
                // Closes any loading dialog a caller showed before this fetch.
                userDialogs.HideLoading();
                Console.Write(e.StackTrace);

                logger.Log(e, Category.Debug, Priority.None);
                Crashes.TrackError(e);
            }
        }

        /// <summary>
        /// Gets the home details.
        /// </summary>
        /// <returns>The home details.</returns>
        /// <param name="empID">Employee id</param>
        /// <param name="isEmployeeChanged">If set to <c>true</c> is employee changed.</param>
        public async Task GetHomeDetails(string empID, bool isEmployeeChanged = false)
        {
            try
            {
                Analytics.TrackEvent(ErrorLogResources.GetHomeDetails_Method_Level + "," + ErrorLogResources.TabbarPage_ViewModel);

                // Without internet only the no-network message is shown, and the previous home
                // data stays.
                if (Connectivity.NetworkAccess == NetworkAccess.Internet)
                {
                    NoNetworkMsgIsVisible = false;
                    // The response is kept in a field because the tab-1 claim check and CallAllApi
                    // read its plans and employers later.
                    responseofHomeDetails = await RestService.GetHomeDeatilsList(empID, false);
                    if (responseofHomeDetails.Status && responseofHomeDetails.Result != null)
                    {
                        ExtensionUtility.usingMyAccount = responseofHomeDetails?.Result?.usingMyAccount;
                        // On an employer switch (isEmployeeChanged true) the employer lists are
                        // left as they are, so the new employer's response does not rebuild the
                        // picker.
                        if (!isEmployeeChanged)
                        {
                            Employers.Clear();
                            responseofHomeDetails.Result.employers?.ForEach(x => Employers.Add(x.employerName));
                        }
                        FirstName = AppResources.Hello + ", " + responseofHomeDetails.Result.person?.firstName + "!";
                        ShowHSA = responseofHomeDetails.Result.showHsaStatements;
                        // The transaction badge is pushed to the page here only when the count is
                        // 0. Other counts reach the badge when UpdateTransaction runs on the
                        // transaction list.
                        TranscationBadgeCount = responseofHomeDetails.Result.transactionsBadgeCount.ToString();
                        if (TranscationBadgeCount == "0")
                            UpdateCount(false, TranscationBadgeCount, true);
                        // The server's message count is used only when
                        // ExtensionUtility.FromusingMyAccount is false or MessageItemsSource is
                        // still null. Otherwise the count from the loaded list stays. As with
                        // transactions, only a zero is pushed to the page here.
                        if (!ExtensionUtility.FromusingMyAccount || MessageItemsSource == null)
                            MessageBadgeCount = responseofHomeDetails.Result.messagesBadgeCount.ToString();
                        if (MessageBadgeCount == "0")
                            UpdateCount(false, "0", false);

                        if (responseofHomeDetails?.Result?.plans != null)
                        {
                            var homeDetails = responseofHomeDetails.Result.plans;

                            // Prepares each plan for display. A start date alone gives one
                            // formatted date, and a start plus an end gives "start-end". With no
                            // start date the date is hidden, even when an end date exists.
                            homeDetails.ForEach(x =>
                            {
                                x.Title = string.IsNullOrEmpty(x.planName) ? string.Empty : x.planName;
                                if (x.startDate != null && (x.endDate == null))
                                {
                                    x.Date = DateFormat(x.startDate);
                                    x.DateIsVisible = true;
                                }
                                else if (x.startDate == null)
                                {
                                    x.Date = "";
                                    x.DateIsVisible = false;
                                }
                                else
                                {
                                    x.DateIsVisible = true;
                                    x.Date = DateFormat(x.startDate) + "-" + DateFormat(x.endDate);
                                }
                                x.EndDateOfClaimStatus = x.claimsEndDate == null ? "" : DateFormat(x.claimsEndDate);
                                x.EndDateOfClaimIsVisible = x.claimsEndDate != null;
                                // An "Action Required" card status, in any letter case, is
                                // replaced with the CardStatus resource text. The colour then
                                // follows the displayed text: black when it is empty, #7DB430 when
                                // it equals CardStatusactive ignoring case, and #FF9D00 for
                                // anything else.
                                x.cardStatus = string.IsNullOrEmpty(x.cardStatus) ? string.Empty : x.cardStatus.Equals("Action Required", System.StringComparison.OrdinalIgnoreCase) ? AppResources.CardStatus : x.cardStatus;
                                x.StatusIsVisible = !string.IsNullOrEmpty(x.cardStatus);
                                x.StatusColor = string.IsNullOrEmpty(x.cardStatus) ? Color.Black : x.cardStatus.Equals(AppResources.CardStatusactive, System.StringComparison.OrdinalIgnoreCase) ? Color.FromHex("#7DB430") : Color.FromHex("#FF9D00");

                                // The balance is rounded to two places and formatted with N, which
                                // uses the current culture's group separator. For example,
                                // 1234.567 becomes 1234.57 and shows as the dollar resource
                                // followed by 1,234.57 under en-US.
                                var amount = Math.Round((x.balance), 2);
                                x.Amount = AppResources.Dollar_symbol + $"{amount:N}";
                                // Blank or null plan messages are removed; a null message list
                                // stays null.
                                if (x.planDetails != null)
                                    x.planDetails.messages = x.planDetails.messages?.Where(e => !string.IsNullOrEmpty(e))?.ToList();
                            });

                            // An empty plans list clears the existing items and shows the empty
                            // message. A null plans list skips this whole block and keeps the old
                            // items.
                            if (homeDetails.Count > 0)
                            {
                                HomeItemsSource = new ObservableCollection<Plan>(homeDetails);
                                EmptyMsgIsVisible = false;
                            }
                            else
                            {
                                HomeItemsSource?.Clear();
                                EmptyMsgIsVisible = true;
                            }

                            // The side menu's view model, reached through the MasterPage's
                            // BindingContext, gets the same greeting and employer data. This runs
                            // only when the employee id is not empty.
                            if (!string.IsNullOrEmpty(empID) && Application.Current.MainPage is MasterPage masterpage)
                            {
                                var viewmodel = masterpage.BindingContext as MasterPageViewModel;
                                if (viewmodel != null)
                                {
                                    viewmodel.FirstName = AppResources.Hello + ", " + responseofHomeDetails?.Result?.person?.firstName + "!";
                                    if (responseofHomeDetails?.Result?.employers != null)
                                    {
                                        // Without HSA statements, the entry titled View_HSA is
                                        // removed from the menu by exact title match, and
                                        // ListHeight is set to "260".
                                        if (!ShowHSA)
                                        {
                                            viewmodel.ListHeight = "260";
                                            viewmodel.MenuItemsSource = viewmodel.MenuItemsSource.Where(x => !x.Title.Equals(AppResources.View_HSA)).ToList();
                                        }

                                        if (!isEmployeeChanged)
                                        {
                                            // The company picker lists every employer name, and
                                            // the switch option is visible only when there is more
                                            // than one. The first employer becomes the selected
                                            // one only if none is selected yet.
                                            var employers = responseofHomeDetails.Result.employers?.Select(x => x.employerName).ToList();
                                            viewmodel.ChangeCompanyList = new ObservableCollection<string>(employers);
                                            viewmodel.SwitchEmployerIsVisible = viewmodel.ChangeCompanyList.Count > 1;
                                            if (ExtensionUtility.selectedEmployer == null)
                                                ExtensionUtility.selectedEmployer = responseofHomeDetails.Result.employers?.FirstOrDefault();
                                        }
                                    }
                                    else
                                        viewmodel.SwitchEmployerIsVisible = false;
                                }
                            }
                        }
                    }
                    else
                    {
                        // A response with Status false or no Result shows its message as a toast
                        // and changes nothing else.
                        ShowToast(responseofHomeDetails.Message);
                    }
                }
                else
                {
                    NoNetworkMsgIsVisible = true;
                }
            }
            catch (Exception ex)
            {
                userDialogs.HideLoading();
                Console.WriteLine(ex.StackTrace);
                logger.Log(ex, Category.Debug, Priority.None);
                Crashes.TrackError(ex);
                Crashes.TrackError(ex.InnerException);
            }
        }

        /// <summary>
        /// Gets the list in tab.
        /// </summary>
        /// <returns>The list in tab.</returns>
        public List<MasterPageList> GetListInTab()
        {
            // Each call returns a new list of five entries, with titles from resources and icons
            // given by file name.
            return new List<MasterPageList>
            {
                new MasterPageList
                {
                    Title = AppResources.My_profile, Icon = "myprofile.png"
                },
                new MasterPageList
                {
                    Title = AppResources.Using_My_Account, Icon = "usingaccount.png"
                },
                new MasterPageList
                {
                    Title = AppResources.Contact_Us, Icon = "contactus.png"
                },
                new MasterPageList
                {
                    Title = AppResources.Provide_App_Feedback, Icon = "feedback.png"
                },
                new MasterPageList
                {
                    Title = AppResources.Settings, Icon = "settings.png"
                }
            };
        }

        /// <summary>
        /// Method to navigate to Home Details page.
        /// </summary>
        /// <returns>The to home details page.</returns>
        /// <param name="obj">Plan object</param>
        public async Task NavigateToHomeDetailsPage(Plan obj)
        {
            // Passes the plan object itself under the "details" key.
            var navigationParam = new NavigationParameters { { "details", obj } };
            await NavigationService.NavigateAsync(nameof(AccountDetailPage), navigationParam);
        }

        /// <summary>
        /// Runs methods on page appearing.
        /// </summary>
        public void OnAppearing()
        {
            // When the page appears again, the cached transactions are run through
            // TransFilterCall, so a filter set on TransactionFilterPage takes effect without a
            // fetch.
            if (ExtensionUtility.transactions != null)
            {
                MainTransactionItemsSource = ExtensionUtility.transactions;
                TransFilterCall();
            }
            // A plan name left in FromClaimDetail reselects that account by name, and no match
            // sets SelectedAccount to null. The value is not cleared here.
            if (ExtensionUtility.FromClaimDetail != null)
            {
                SelectedAccount = AccountItemSource?.FirstOrDefault(x => x.name == ExtensionUtility.FromClaimDetail);
            }

            // The expense and payment are restored only when both names were saved, and both are
            // cleared after this single use. A name missing from the current lists gives null.
            if (ExtensionUtility.SelectedExpense != null && ExtensionUtility.SelectedPayment != null)
            {
                SelectedExpense = ExpensesItemSource?.Where(x => x.name == ExtensionUtility.SelectedExpense)?.FirstOrDefault();
                SelectedPayment = paymentItemSource?.Where(x => x.name == ExtensionUtility.SelectedPayment)?.FirstOrDefault();
                ExtensionUtility.SelectedExpense = null;
                ExtensionUtility.SelectedPayment = null;
            }
        }

        /// <summary>
        /// Gets the submit claims.
        /// </summary>
        /// <returns>The submit claims.</returns>
        /// <param name="empId">Emp identifier.</param>
        private async Task GetSubmitClaims(string empId)
        {
            try
            {
                Analytics.TrackEvent(ErrorLogResources.GetSubmitClaim_Method_Level + "," + ErrorLogResources.TabbarPage_ViewModel);

                // Offline, nothing changes here, not even the no-network flag.
                if (Connectivity.NetworkAccess == NetworkAccess.Internet)
                {
                    NoNetworkMsgIsVisible = false;

                    var responseSubmitClaim = await RestService.GetSubmitClaim(empId, false);
                    // A null Result keeps the previous claim data. Otherwise the benefits-card
                    // flag and the dependents are replaced, and the account and provider lists are
                    // rebuilt.
                    if (responseSubmitClaim.Result!=null)
                    {
                        hasBenefitsCard = responseSubmitClaim.Result.hasBenefitsCard;
                        dependents = responseSubmitClaim.Result.dependents;
                
                        FillSubmitClaimData(responseSubmitClaim.Result.planTypes);
                        SubmitClaimProviderData(responseSubmitClaim.Result.providers);
                    }
                }
            }
            catch (Exception ex)
            {
                userDialogs.HideLoading();
                Console.WriteLine(ex.StackTrace);
                logger.Log(ex, Category.Debug, Priority.None);
                Crashes.TrackError(ex);
                Crashes.TrackError(ex.InnerException);
            }
        }

        /// <summary>
        /// Method to Submit claim provider data.
        /// </summary>
        /// <param name="provider"> Provider</param>
        private void SubmitClaimProviderData(List<Provider> provider)
        {
            if (provider != null && provider.Count > 0)
            {
                // For example, 4 providers give "140", and 9 give 315, which is capped to "300".
                // With no providers the list becomes empty and ProviderHR keeps its last value.
                ProviderHR = (provider.Count * 35).ToString();
                if (provider.Count * 35 > 300)
                    ProviderHR = "300";
                ProviderItemSource = new ObservableCollection<Provider>(provider);
            }
            else
            {
                ProviderItemSource = new ObservableCollection<Provider>();

            }
        }

        /// <summary>
        /// Method to fill Submit claim data.
        /// </summary>
        /// <param name="plans"> Pland list</param>
        private void FillSubmitClaimData(List<Models.PlanType> plans)
        {
            // Payment choices stay hidden until ChangeExpenseLabel finds payment orders on a
            // chosen account.
            IsPaymentVisible = false;
            if (plans != null && plans.Count > 0)
            {
                AccountItemSource = new ObservableCollection<Models.PlanType>(plans);
                // When planNametoSubmit names a plan, that plan is preselected by exact name
                // match. No match leaves SelectedAccount null.
                if (!string.IsNullOrEmpty(ExtensionUtility.planNametoSubmit))
                {
                    SelectedAccount = AccountItemSource?.FirstOrDefault(x => x.name == ExtensionUtility.planNametoSubmit);
                }
            }
        }

        /// <summary>
        /// Change the expense label, based on benefit type HR/ FSA  etc.,
        /// </summary>
        public void ChangeExpenseLabel()
        {
            // The label is reset to Claim_For on each call, so an account whose type is neither
            // FSA nor HRAPC keeps Claim_For.
            ExpenseClaimLabel = AppResources.Claim_For;
            if (SelectedAccount != null)
            {
                // productType is parsed into HomePlanType by member name. If it does not parse,
                // homeplanType holds default(HomePlanType), and the switch below uses that value.
                _ = Enum.TryParse(SelectedAccount.productType, out HomePlanType homeplanType);
                if (SelectedAccount?.hasUncoveredMedicalCare ?? false)
                {
                    // For accounts with uncovered medical care, the popup receives the
                    // description. NavigateAsync is not awaited, so the rest of this method runs
                    // while the popup opens.
                    NavigationParameters para = new NavigationParameters { { "uncovered_medical", SelectedAccount.uncoveredMedicalCareDescription } };
                    NavigationService.NavigateAsync("RGPopupPage", para);
                }

                // For dependent-required accounts, the expense picker lists the dependents from
                // the last claim response, each mapped by its id and name.
                if (SelectedAccount.isDependentRequired == true)
                {
                    var expenseItems = dependents?.Select(x => new ExpenseType { id = x.id, name = x.name }).ToList();
                    ExpensesItemSource = new ObservableCollection<ExpenseType>(expenseItems);
                }
                else
                    ExpensesItemSource = new ObservableCollection<ExpenseType>(SelectedAccount.expenseTypes);

                // Payment choices appear only when the account has payment orders. Otherwise
                // IsPaymentVisible goes false and PaymentItemSource keeps its old items.
                if (SelectedAccount.paymentOrders != null && SelectedAccount.paymentOrders.Count > 0)
                {
                    IsPaymentVisible = true;
                    PaymentItemSource = new ObservableCollection<PaymentOrder>(SelectedAccount.paymentOrders);
                }
                else
                    IsPaymentVisible = false;
                // FSA sets the label back to Expense_Type, and HRAPC shows the claim label only
                // when a dependent is required.
                switch (homeplanType)
                {
                    case HomePlanType.FSA:
                        {
                            ExpenseClaimLabel = AppResources.Expense_Type;
                            break;
                        }
                    case HomePlanType.HRAPC:
                        {
                            IsClaimLabelVisible = SelectedAccount.isDependentRequired == true;
                            ExpenseClaimLabel = AppResources.Claim_For;
                            break;
                        }
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Method to navigate to display transactions filtered using Filter Page
        /// </summary>
        public void TransFilterCall()
        {
            try
            {
                // Changing the Filter button appearance - color and icon - as per its status.
                FilterTextColor = (ExtensionUtility.IsFromFilter ? Color.White : (Color)(Application.Current.Resources["AppTextColor"]));
                FilterViewBackground = (ExtensionUtility.IsFromFilter ? (Color)(Application.Current.Resources["ApproveColor"]) : Color.White);
                FilterIcon = ExtensionUtility.IsFromFilter ? "filter_white" : "filter_gray";

                //Filtering of Transactions as per the criteria set and saved using Filter Page.
                if (ExtensionUtility.IsFromFilter && MainTransactionItemsSource?.Count > 0)
                {
                    // The clear just below is skipped once, when GetTransactionList has set
                    // FromMenu, and the flag is then reset. In that case the shown and main lists
                    // may be the same collection.
                    string typeWithoutSpace = null;

                    // Clear the previous transactions list
                    if (!FromMenu)
                        transactionItemsSource?.Clear();
                    else
                        FromMenu = false;

                    // Get the main transactions list
                    var transactionList = MainTransactionItemsSource.ToList();

                    // Filter keys that are not set leave these values null, and a null criterion
                    // matches every transaction.
                    string status = null;
                    string plan = null;
                    string type = null;
                    DateTime? fromDate = null;
                    DateTime? toDate = null;

                    // Get all the filter options' values - status
                    if (ApplicationStore.Properties.ContainsKey("SelectedStatus"))
                    {
                        status = (string)ApplicationStore.Properties["SelectedStatus"];
                    }

                    // Get all the filter options' values - type
                    if (ApplicationStore.Properties.ContainsKey("SelectedType"))
                    {
                        type = (string)ApplicationStore.Properties["SelectedType"];
                        // The type without spaces lets a type containing spaces also match a
                        // transactionType written without them. For example, "Claim Payment"
                        // matches either "Claim Payment" or "ClaimPayment".
                        typeWithoutSpace = type.Replace(" ", "");
                    }

                    // Get all the filter options' values - plan
                    if (ApplicationStore.Properties.ContainsKey("SelectedPlan"))
                    {
                        plan = (string)ApplicationStore.Properties["SelectedPlan"];
                    }

                    // Get all the filter options' values - dates
                    if (ApplicationStore.Properties.ContainsKey("SelectedFromDate"))
                    {
                        var fd = (string)ApplicationStore.Properties["SelectedFromDate"];
                        // Dates are stored as MM/dd/yyyy text and parsed with the invariant
                        // culture. Text in any other form throws FormatException, which the catch
                        // below logs, and no filtered list is shown.
                        fromDate = DateTime.ParseExact(fd, "MM/dd/yyyy", CultureInfo.InvariantCulture);
                    }
                    if (ApplicationStore.Properties.ContainsKey("SelectedToDate"))
                    {
                        var td = (string)ApplicationStore.Properties["SelectedToDate"];


                        // The to date parses to midnight at the start of that day. Both bounds
                        // compare inclusively against processedDate.
                        toDate = DateTime.ParseExact(td, "MM/dd/yyyy", CultureInfo.InvariantCulture);
                    }

                    // Do the filtering based on the criteria
                    transactionList = transactionList
                        .Where(x => (string.IsNullOrEmpty(status) || x.status?.Contains(status) == true)
                        && (string.IsNullOrEmpty(plan) || x.filterValue?.ToUpper().Contains(plan?.ToUpper()) == true)
                        && (string.IsNullOrEmpty(type) || (x.transactionType?.Contains(type) == true || x.transactionType?.Contains(typeWithoutSpace) == true))
                        && ((!fromDate.HasValue || x.processedDate >= fromDate) && (!toDate.HasValue || x.processedDate <= toDate)))
                        .ToList();

                    // Bind if the filtered list (transactions) has records. Else, display proper message.
                    if (transactionList != null && transactionList.Any())
                    {
                        // Every set criterion must hold: status is a case-sensitive substring
                        // match, plan is a case-insensitive substring of filterValue, and dates
                        // fall inside the range. The matches become the shown list and drive the
                        // badge and the action flag.
                        SetTransactionView(transactionList);
                        UpdateTransaction(transactionList);
                    }
                    else
                    {
                        // With no match, an empty list and the empty message are shown, and the
                        // badge keeps its last value.
                        TransactionItemsSource = new ObservableCollection<Transaction>();
                        IsEmptyMsgVisible = true;
                    }

                }
                else if (MainTransactionItemsSource?.Count > 0)
                {
                    // Without a filter, the full list is shown and counted again. With an empty
                    // main list nothing changes.
                    SetTransactionView(MainTransactionItemsSource?.ToList());
                    UpdateTransaction(MainTransactionItemsSource?.ToList());
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e.StackTrace);
                logger.Log(e, Category.Debug, Priority.None);
                Crashes.TrackError(e);
                Crashes.TrackError(e.InnerException);
            }
        }

        /// <summary>
        /// Executes the next command.
        /// </summary>
        /// <returns>The next command.</returns>
        public async Task<CheckCoverageResponse> ExecuteNextCommand()
        {
            // Asks for coverage of the selected account over the claim dates, under the stored
            // employee id. The result's payload is returned unchanged, including null when the
            // response carries none.
            string empId = await SecureStorage.GetAsync("EmployeeId");
            CheckCoverageRequest checkCoverage = new CheckCoverageRequest { employeeId = empId, coverageId = SelectedAccount?.id, startDate = ClaimStartDate, endDate = ClaimEndDate };
            var operationResult = await restService.CheckCoverage(checkCoverage, false);
            return operationResult.Result;
        }

        /// <summary>
        /// Executes the add attachment command.
        /// </summary>
        /// <returns>The add attachment command.</returns>
        public async Task ExecuteAddAttachmentCommand()
        {
            try
            {
                // The base class helper adds the chosen documents to AttachmentList. A
                // PermissionException shows an alert with its message and a request for the
                // permission; any other error is only reported.
                await CommonAddAttachmentAsync(documentService, AttachmentList);
            }
            catch (PermissionException ex)
            {
                Crashes.TrackError(ex);
                Crashes.TrackError(ex.InnerException);
                await pageDialogService.DisplayAlertAsync(AppResources.Access_Required, ex.Message + ", " + AppResources.Please_Provide_The_Permission, AppResources.Ok);
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                Crashes.TrackError(ex.InnerException);
            }
        }
        
        /// <summary>
        /// Executes the attachment preview command.
        /// </summary>
        /// <returns>The attachment preview command.</returns>
        /// <param name="attachment">Attachment.</param>
        private async Task ExecuteAttachmentPreviewCommand(Models.Attachment attachment)
        {
            try
            {
                // The attachment's bytes are written out and opened with a viewer chosen by the
                // MIME type of its file name. For example, a name ending in .pdf gives
                // application/pdf.
                await CrossXamarinFormsSaveOpenPDFPackage.Current.SaveAndView(attachment.Name, MimeTypes.GetMimeType(attachment.Name), new MemoryStream(attachment.FileBytes));
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                Crashes.TrackError(ex.InnerException);
            }
        }

        /// <summary>
        /// Executes the delete attachment.
        /// </summary>
        /// <param name="attachment"> Attachment</param>
        private void ExecuteDeleteAttachment(Models.Attachment attachment)
        {
            // Removes the item by equality; an item that is not in the list is ignored.
            AttachmentList.Remove(attachment);
        }

        /// <summary>
        /// Method to call All API
        /// </summary>
        /// <param name="empName">Employer name</param>
        public async Task CallAllApi(string empName)
        {
            // Switches employer. The chosen employer is looked up by exact name in the last home
            // response and stored in ExtensionUtility.selectedEmployer, even when no match is
            // found. With a match, its employee id replaces the stored one before the reloads.
            var selectedEmployer = responseofHomeDetails.Result.employers?.Where(x => x.employerName == empName).FirstOrDefault();
            ExtensionUtility.selectedEmployer = selectedEmployer;

            if (selectedEmployer != null)
            {
                // The new id is stored first because later tab changes read it from SecureStorage.
                // Home details then run with isEmployeeChanged true, so the employer lists stay as
                // they are. Transactions come from the cache while ExtensionUtility.transactions
                // is set, and messages load only when both return flags are clear.
                await SecureStorage.SetAsync("EmployeeId", selectedEmployer.employeeId);
                await GetTransactionList(selectedEmployer.employeeId);
                await GetHomeDetails(selectedEmployer.employeeId, true);
                await GetMessageList(selectedEmployer.employeeId);
            }
        }

        /// <summary>
        /// Goes on to the claim review when the claim has its receipts; else asks for them.
        /// </summary>
        public async Task CheckAttachments()
        {
            // Continuing requires at least one attachment. With none, the Attachment_Chk_Msg alert
            // is shown instead.
            if (AttachmentList?.Count > 0)
                await NavigateToNext();
            else
                await ShowAlert(AppResources.Attachment_Chk_Msg);
        }

        /// <summary>
        /// Method to navigate to next page
        /// </summary>
        public async Task NavigateToNext()
        {
            // Nothing happens while no account is selected.
            if (SelectedAccount != null)
            {
                // A dollar sign in the amount text becomes the digit 0 before conversion:
                // "$125.50" becomes "0125.50", which gives 125.5 under a culture whose decimal
                // separator is a period, and null text gives 0. The payment order id is taken only
                // while payment choices are shown, and is empty otherwise.
                OnlineClaim onlineClaim = new OnlineClaim
                {
                    incurStartDate = ClaimStartDate,
                    incurEndDate = ClaimEndDate,
                    amount = Convert.ToDouble(SubmitClaimAmount?.Replace('$', '0')),
                    provider = SubmitClaimProvider,
                    paymentOrderID = isPaymentVisible ? selectedPayment.id : "",
                    coverageGroupID = SelectedAccount?.id,
                    isDependentClaim = SelectedAccount.isDependentRequired
                };
                // The selected expense id goes to dependentID for dependent claims, or to
                // fsaExpenseTypeID when an expense type is required. When neither flag is set, the
                // id is not sent.
                if (SelectedAccount.isDependentRequired == true)
                    onlineClaim.dependentID = SelectedExpense?.id;
                else if (SelectedAccount.isExpenseTypeRequired == true)
                    onlineClaim.fsaExpenseTypeID = SelectedExpense?.id;
                // ClaimReviewPage receives the claim, the display names of the account, label,
                // expense and payment, and the same AttachmentList instance.
                INavigationParameters parameters = new NavigationParameters();
                parameters.Add("SUBMIT_CLAIM_DETAILS", onlineClaim);
                parameters.Add("SelectedAccount", SelectedAccount?.name);
                parameters.Add("ExpenseClaimLabel", ExpenseClaimLabel);
                parameters.Add("SelectedExpense", selectedExpense?.name);
                parameters.Add("DocumentList", AttachmentList);
                if (IsPaymentVisible)
                    parameters.Add("SelectedPayment", selectedPayment?.name);
                await navigationService.NavigateAsync(nameof(ClaimReviewPage), parameters);
            }
        }
    }
}
