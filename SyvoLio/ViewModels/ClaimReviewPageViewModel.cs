/*
 * Drives the review step of an expense claim or a documentation submission. OnNavigatedTo fills
 * the bound properties from navigation parameters and tells the page which submit UI to show.
 * SubmitClaimCommand first retries the upload of every attachment not yet marked Completed. It
 * then posts either a new claim or documentation for an existing transaction, choosing by whether
 * "FromSubmitDocument" arrived. Each successful upload stores a server id on its Attachment, and
 * only attachments with an id are sent in either request. Shared selections are handed back
 * through static ExtensionUtility fields when the user goes back.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using SyvoLio.Interfaces;
using SyvoLio.Models;
using SyvoLio.Resources;
using SyvoLio.Services;
using SyvoLio.Utility;
using SyvoLio.Views;
using Microsoft.AppCenter.Crashes;
using Plugin.XamarinFormsSaveOpenPDFPackage;
using Prism.AppModel;
using Prism.Common;
using Prism.Commands;
using Prism.Logging;
using Prism.Navigation;
using Prism.Services;
using Prism.Services.Dialogs;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace SyvoLio.ViewModels
{
    public class ClaimReviewPageViewModel : ViewModelBase
    {
        private readonly INavigationService navigationService;
        private readonly IRestService restService;
        private readonly IDialogService dialogService;
        private readonly IPageDialogService pageDialogService;
        /// <summary>
        /// Set to true only in OnNavigatedTo and never reset here, so once set it stays for this
        /// view model instance. It waives the terms check and routes submission to
        /// SubmitDocumentationAPICall.
        /// </summary>
        private bool isFromSubmitDocument;
        private OnlineClaim claimDetails;
        private readonly ILogger logger;
        private bool isTermsConditionRead;
        private string selectedAccount;
        private String expenseClaimLabel;
        private String selectedExpense;
        private string selectedPayment;
        private ObservableCollection<Attachment> attachmentList;
        private double attachmentListHeightRequest;
        private bool isPaymentVisible;
        private Transaction _transactionDetail;

        public OnlineClaim ClaimDetails
        {
            get { return claimDetails; }
            set { SetProperty(ref claimDetails, value); }
        }
        public bool IsTermsConditionRead
        {
            get { return isTermsConditionRead; }
            set { SetProperty(ref isTermsConditionRead, value); }
        }
        public string SelectedAccount
        {
            get { return selectedAccount; }
            set { SetProperty(ref selectedAccount, value); }
        }
        public String ExpenseClaimLabel
        {
            get { return expenseClaimLabel; }
            set { SetProperty(ref expenseClaimLabel, value); }
        }

        public String SelectedExpense
        {
            get { return selectedExpense; }
            set { SetProperty(ref selectedExpense, value); }
        }
        public String SelectedPayment
        {
            get { return selectedPayment; }
            set { SetProperty(ref selectedPayment, value); }
        }
        public ObservableCollection<Attachment> AttachmentList
        {
            get { return attachmentList; }
            set { SetProperty(ref attachmentList, value); }
        }
        /// <summary>
        /// Height in pixels for the attachment grid, computed in OnNavigatedTo as 150 per row of
        /// three items.
        /// </summary>
        public double AttachmentListHeightRequest
        {
            get { return attachmentListHeightRequest; }
            set { SetProperty(ref attachmentListHeightRequest, value); }
        }

        public bool IsPaymentVisible
        {
            get { return isPaymentVisible; }
            set { SetProperty(ref isPaymentVisible, value); }
        }

        /// <summary>
        /// Holds the transaction whose rawRequestId becomes the swipeId when documentation is
        /// submitted for an existing transaction.
        /// </summary>
        public Transaction TransactionDetail
        {
            get
            {
                return _transactionDetail;
            }
            set { SetProperty(ref _transactionDetail, value); }
        }

        private DelegateCommand backCommand;
        /// <summary>
        /// Each command is created lazily on first read and then cached, so the page binds to the
        /// same instance every time.
        /// </summary>
        public DelegateCommand BackCommand => backCommand ?? (backCommand = new DelegateCommand(async () => await ExecuteBackCommand()));

        private DelegateCommand termsandConditionsCommand;
        
        public DelegateCommand TermsandConditionsCommand => termsandConditionsCommand ?? (termsandConditionsCommand = new DelegateCommand(async () => await ExecuteTermsandConditionsCommand()));

        private DelegateCommand submitClaimCommand;
        public DelegateCommand SubmitClaimCommand => submitClaimCommand ?? (submitClaimCommand = new DelegateCommand(async () => await ExecuteSubmitClaimCommand()));

        private DelegateCommand<Attachment> attachmentCommand;
        /// <summary>
        /// Receives the tapped Attachment as its parameter and saves its in-memory bytes to a file
        /// that is then opened for viewing.
        /// </summary>
        public DelegateCommand<Attachment> AttachmentCommand => attachmentCommand ?? (attachmentCommand = new DelegateCommand<Attachment>(async (a) => await ExecuteAttachmentPreviewCommand(a)));

        private DelegateCommand<Attachment> attachmentReUploadCommand;
        /// <summary>
        /// Re-sends one attachment through UploadFiles and shows a success toast only when a
        /// document id comes back.
        /// </summary>
        public DelegateCommand<Attachment> AttachmentReUploadCommand => attachmentReUploadCommand ?? (attachmentReUploadCommand = new DelegateCommand<Attachment>(async (a) => await ExecuteReUploadAttachment(a)));

        public ClaimReviewPageViewModel(INavigationService navigationService, IRestService restService, IApplicationStore applicationStore, IUserDialogs userDialogs, IApplicationProvider applicationProvider, IPageDialogService pageDialogService, IDialogService dialogService, ILogger logger) : base(navigationService, restService, applicationStore, applicationProvider, pageDialogService, userDialogs, logger)
        {
            this.navigationService = navigationService;
            this.restService = restService;
            this.dialogService = dialogService;
            this.pageDialogService = pageDialogService;
            this.logger = logger;
            // Sets a static flag on the Attachment type, so the change reaches every Attachment,
            // not only those in this page.
            Attachment.IsCancelable = false;
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            // Cleared on every visit and set again below only when "SelectedPayment" is present,
            // so a stale payment row is not shown.
            IsPaymentVisible = false;
            // The loading overlay is hidden on both branches below.
            UserDialogs.ShowLoading();
            if (parameters.ContainsKey("FromSubmitDocument"))
            {
                isFromSubmitDocument = true;
            }
            // A "confirm" parameter skips loading claim data and returns to the home tab.
            // HomePageCommand is started but not awaited, so HideLoading runs straight away.
            if (parameters.ContainsKey("confirm"))
            {
                HomePageCommand();
                UserDialogs.HideLoading();
            }
            else
            {
                // TransactionDetail must be read before the page is told to show the
                // submit-documentation UI below, because that call receives it.
                if (parameters.ContainsKey("TransactionJson"))
                {
                    TransactionDetail = parameters.GetValue<Transaction>("TransactionJson");
                }
                if (parameters.ContainsKey("SelectedExpense"))
                {
                    SelectedExpense = parameters.GetValue<String>("SelectedExpense");
                }
                // Reaches the page only when the app shell is a MasterPage whose Detail is a
                // NavigationPage currently showing ClaimReviewPage; otherwise the UI call is
                // skipped.
                if(Application.Current.MainPage is MasterPage master && master.Detail is NavigationPage nav && nav.CurrentPage is ClaimReviewPage claim)
                {
                    claim.ShowSubmitDocumentationUI(TransactionDetail);
                }
                if (parameters.ContainsKey("SUBMIT_CLAIM_DETAILS"))
                {
                    var claimDetail = parameters.GetValue<OnlineClaim>("SUBMIT_CLAIM_DETAILS");
                    // Fills the display strings from the raw start and end dates through the base
                    // class DateFormat before the claim is bound.
                    claimDetail.incurStartDateString = DateFormat(claimDetail.incurStartDate);
                    claimDetail.incurEndDateString = DateFormat(claimDetail.incurEndDate);
                    ClaimDetails = claimDetail;
                }

                if (parameters.ContainsKey("SelectedAccount"))
                {
                    SelectedAccount = parameters.GetValue<string>("SelectedAccount");
                }
                // The label is taken only when SelectedExpense is non-null, so it depends on
                // "SelectedExpense" having been read earlier in this call or on a previous visit.
                if (parameters.ContainsKey("ExpenseClaimLabel"))
                {
                    if (SelectedExpense != null)
                    {
                        ExpenseClaimLabel = parameters.GetValue<String>("ExpenseClaimLabel");
                    }
                }
                if (parameters.ContainsKey("SelectedPayment"))
                {
                    IsPaymentVisible = true;
                    SelectedPayment = parameters.GetValue<String>("SelectedPayment");
                }
                if (parameters.ContainsKey("DocumentList"))
                {
                    AttachmentList = parameters.GetValue<ObservableCollection<Attachment>>("DocumentList");
                    // Rows are the ceiling of Count / 3. For example, 7 attachments give 7 / 3 = 2
                    // plus 1 for the remainder, so 3 rows and a height of 450. An empty list gives
                    // 0.
                    Int32 count = AttachmentList?.Count / 3 ?? 0;
                    if (AttachmentList?.Count % 3 != 0 ) count++;
                    AttachmentListHeightRequest = count * 150;
                }
                UserDialogs.HideLoading();
            }
        }
        private async Task ExecuteReUploadAttachment(Attachment attachment)
        {
            // The employee id is read from SecureStorage on each call rather than kept in a field.
            var empId = await SecureStorage.GetAsync("EmployeeId");
            var response = await UploadFiles(empId, attachment);
            if (response != null) ShowToast(AppResources.Document_upload_success);
        }
        private async Task ExecuteAttachmentPreviewCommand(Attachment attachment)
        {
            await CrossXamarinFormsSaveOpenPDFPackage.Current.SaveAndView(attachment.Name, MimeTypes.GetMimeType(attachment.Name), new MemoryStream(attachment.FileBytes));
        }
        /// <summary>
        /// Returns the server document id on success and null on any failure. It also moves
        /// attachment.Status through InProgress to Completed or Error, which
        /// ExecuteSubmitClaimCommand later checks.
        /// </summary>
        private async Task<string> UploadFiles(string empId, Attachment attachment)
        {
            try
            {
                var request = new FileUploadDTO
                {
                    FileName = attachment.Name,
                    FileExtension = attachment.Name.Substring(attachment.Name.LastIndexOf('.')),
                    FileMime = MimeTypes.GetMimeType(attachment.Name),
                    FileBytes = attachment.FileBytes,
                };
                attachment.Status = DocumentStatus.InProgress;
                var result = await RestService.UploadDocument(empId, request);
                // All three checks must pass: a response, a non-null id in Result, and a true
                // Status. Anything else marks the attachment Error without a toast.
                if (result != null && result.Result != null && result.Status)
                {
                    attachment.Status = DocumentStatus.Completed;
                    // The stored id is what the submit requests later collect through their
                    // non-empty Id filter.
                    attachment.Id = result.Result;
                    return result.Result;
                }
                else
                    attachment.Status = DocumentStatus.Error;
            }
            catch (Exception ex)
            {
                ShowToast(AppResources.Document_upload_failed + ", " + ex.Message);
                attachment.Status = DocumentStatus.Error;
                Console.WriteLine(ex.StackTrace);
                Crashes.TrackError(ex);
                Crashes.TrackError(ex.InnerException);
            }
            return null;
        }
        /// <summary>
        /// Runs in a fixed order: the terms check, retries of unfinished uploads, a final
        /// completeness check, then the claim or documentation call. Any exception shows a generic
        /// alert.
        /// </summary>
        private async Task ExecuteSubmitClaimCommand()
        {
            try
            {
                bool isYetToComplete = false;
                // Accepting terms is required only for a new claim; the documentation path skips
                // it.
                if (!IsTermsConditionRead && !isFromSubmitDocument)
                {
                    ShowAlert(AppResources.Accept_Terms_Conditions);
                    return;
                }
                var empId = await SecureStorage.GetAsync("EmployeeId");
                // Retries run one at a time in list order, and every attachment not already
                // Completed is retried, including ones that previously failed.
                var incompletedList = AttachmentList.Where(x => x.Status != DocumentStatus.Completed).ToList();
                foreach (var item in incompletedList)
                {
                    await UploadFiles(empId, item);
                }
                // Submission stops if even one attachment is still not Completed after the retry
                // pass.
                isYetToComplete = AttachmentList.Any(x => x.Status != DocumentStatus.Completed);
                if (isYetToComplete)
                {
                    await pageDialogService.DisplayAlertAsync(AppResources.Document_upload_failed, AppResources.Document_upload_failed_bigsize, AppResources.Ok);
                    return;
                }
                UserDialogs.ShowLoading();
                if (isFromSubmitDocument)
                {
                    // This branch returns before the final HideLoading, so
                    // SubmitDocumentationAPICall hides the overlay itself.
                    await SubmitDocumentationAPICall(empId);
                    return;
                }
                else
                {
                    await SubmitClaimAPICall(empId);
                }
             }
            catch(Exception ex)
            {
                Console.WriteLine(ex.StackTrace);
                logger.Log(ex, Category.Debug, Priority.None);
                Crashes.TrackError(ex);
                Crashes.TrackError(ex.InnerException);
                ShowAlert(AppResources.Something_Went_Wrong);
            }
            UserDialogs.HideLoading();
        }
        private async Task SubmitClaimAPICall(String empId)
        {
            // Sends the single ClaimDetails object with the current local time as the claim date
            // and a claimTotal of 0.
            var submitClaim = new SubmitClaimRequest
            {
                employeeID = empId, 
                onlineClaims = new List<OnlineClaim>() { ClaimDetails }, 
                claimDate = System.DateTime.Now, 
                claimTotal = 0, 
                userDocumentIDs = AttachmentList.Where(x => !String.IsNullOrEmpty(x.Id)).Select(x => x.Id).ToList()
            };
            var result = await RestService.PostSubmitClaim(empId, submitClaim);
            if (result != null && result.Result != null)
            {
                // A server-side error is shown using the server's own message, and no navigation
                // happens. The overlay is hidden here and again by the caller's final HideLoading.
                if (result.Result.hasError)
                {
                    ShowAlert(result.Result.errorMessage);
                    UserDialogs.HideLoading();
                    return;
                }
                // Clears the static plan name and transaction cache only after a successful claim,
                // before showing the confirmation popup.
                ExtensionUtility.planNametoSubmit = String.Empty;
                ExtensionUtility.transactions = null;
                NavigationParameters parameter = new NavigationParameters();
                // The popup receives the confirmation text under the same "confirm" key that
                // OnNavigatedTo treats as a signal to return home.
                parameter.Add("confirm", AppResources.Confirmation);
                await navigationService.NavigateAsync("RGPopupPage", parameter);
            }                   
            else
                ShowAlert(AppResources.Something_Went_Wrong);
        }
        private async Task SubmitDocumentationAPICall(String empId)
        {
            var request = new SubmitDocumentation
            {
                swipeId = TransactionDetail.rawRequestId,
                userDocumentIds = AttachmentList.Where(x => !String.IsNullOrEmpty(x.Id)).Select(x => x.Id).ToList()
            };
            // If no attachment has an id, nothing is sent and the user gets an attach-image toast
            // instead.
            if (request.userDocumentIds != null && request.userDocumentIds?.Count > 0)
            {
                var response = await RestService.SubmitDocumentation(empId, request);
                // On success only the cached transactions are cleared, unlike the claim path,
                // which also clears the plan name.
                if (response.Status)
                {
                    ExtensionUtility.transactions = null;
                    NavigationParameters parameter = new NavigationParameters();
                    parameter.Add("submitDocument", AppResources.Submit_Documentation);
                    await navigationService.NavigateAsync("RGPopupPage", parameter);
                }
                else
                {
                    ShowToast(ErrorLogResources.Error_Submit_Document);
                }
            }
            else
            {
                ShowToast(ErrorLogResources.Error_AttachImage_Submit_Document);
            }
            UserDialogs.HideLoading();
        }
        private async Task HomePageCommand()
        {
            try
            {
                // Pops to the root page first, then selects the first tab when the root is a
                // TabbarPage inside the MasterPage's NavigationPage. Failures are logged and
                // swallowed.
                await navigationService.GoBackToRootAsync();
                var mainPage = Application.Current.MainPage;
                if (mainPage is MasterPage masterpage && masterpage.Detail is NavigationPage page && page.CurrentPage is TabbarPage tabbarPage)
                {
                    tabbarPage.CurrentPage = tabbarPage.Children[0];
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                logger.Log(ex, Category.Debug, Priority.None);
                Crashes.TrackError(ex);
                Crashes.TrackError(ex.InnerException);
            }
        }
        /// <summary>
        /// Opens the shared popup page in terms mode by passing the "terms" key with the terms
        /// text.
        /// </summary>
        private async Task ExecuteTermsandConditionsCommand()
        {
            NavigationParameters parameter = new NavigationParameters();
            parameter.Add("terms", AppResources.Terms_Conditions);
            await navigationService.NavigateAsync("RGPopupPage", parameter);
        }
    
        private async Task ExecuteBackCommand()
        {
            // Current selections are copied into static ExtensionUtility fields before navigating
            // back, together with a flag marking the return as coming from this review page.
            ExtensionUtility.IsFromClaimReviewPage = true;
            ExtensionUtility.FromClaimDetail = SelectedAccount;
            ExtensionUtility.SelectedExpense = SelectedExpense;
            ExtensionUtility.SelectedPayment = selectedPayment;
            await navigationService.GoBackAsync();
        }
        
    }
}
