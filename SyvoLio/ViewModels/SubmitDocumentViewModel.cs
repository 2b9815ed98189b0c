/*
 * Drives the page where a user attaches documents to a transaction before moving on to claim
 * review. OnNavigatedTo receives the transaction under "TransactionJson", fills in missing display
 * fields, and pushes repayment figures to the page through ShowUI. Attachments are added through
 * the shared base helper, previewed in-app, deleted from the list, and then handed to
 * ClaimReviewPage together with the transaction. Several methods walk MainPage, then Detail, then
 * CurrentPage to reach the live SubmitDocumentPage and call its methods directly. That step is
 * skipped whenever the page is not on top.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Threading.Tasks;
using Acr.UserDialogs;
using SyvoLio.Interfaces;
using SyvoLio.Models;
using SyvoLio.Resources;
using SyvoLio.Services;
using SyvoLio.Views;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Plugin.XamarinFormsSaveOpenPDFPackage;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace SyvoLio.ViewModels
{
    public class SubmitDocumentViewModel : ViewModelBase
    {
        #region Declaration
        /// <summary>
        /// These services are kept here in addition to being passed to the base constructor, and
        /// the methods below use these fields.
        /// </summary>
        private readonly INavigationService navigationService;
        private readonly IRestService restService;
        private readonly IPageDialogService pageDialogService;
        private readonly IDependencyService dependencyService;
        private readonly IOpenIDOperation openIDOperation;
        private readonly IUserDialogs userDialogs;
        private readonly IDocumentService documentService;

        /// <summary>
        /// Set only in OnNavigatedTo. Until then it is null, which ShowUI and ExecuteNextCommand
        /// tolerate.
        /// </summary>
        private Transaction _transactionDetail;
        /// <summary>
        /// Created empty in the constructor so Next, Add and Delete never see a null list.
        /// </summary>
        private ObservableCollection<Attachment> attachmentList;

        private DelegateCommand backCommand;
        private DelegateCommand nextCommand;
        private DelegateCommand addAttachmentCommand;
        private DelegateCommand<Attachment> attachmentCommand;
        private DelegateCommand<Attachment> attachmentDeleteCommand;
        #endregion

        #region Properties
        public Transaction TransactionDetail { get => _transactionDetail; set => SetProperty(ref _transactionDetail, value); }
        public ObservableCollection<Attachment> AttachmentList { get => attachmentList; set => SetProperty(ref attachmentList, value); }
        public DelegateCommand BackCommand => backCommand ?? (backCommand = new DelegateCommand(async () => await ExecuteBackCommand()));
        public DelegateCommand NextCommand => nextCommand ?? (nextCommand = new DelegateCommand(async () => await ExecuteNextCommand()));

        public DelegateCommand AddAttachmentCommand => addAttachmentCommand ?? (addAttachmentCommand = new DelegateCommand(async () => await ExecuteAddAttachmentCommand()));

        /// <summary>
        /// Preview is started without awaiting; its own catch shows the error alert.
        /// </summary>
        public DelegateCommand<Attachment> AttachmentCommand => attachmentCommand ?? (attachmentCommand = new DelegateCommand<Attachment>(async (obj) => await ExecuteAttachmentPreviewCommand(obj)));
        public DelegateCommand<Attachment> AttachmentDeleteCommand => attachmentDeleteCommand ?? (attachmentDeleteCommand = new DelegateCommand<Attachment>(obj => ExecuteDeleteAttachment(obj)));
        #endregion

        #region Constructors and Destructors
        public SubmitDocumentViewModel(INavigationService navigationService, IDependencyService dependencyService, IOpenIDOperation openIDOperation, IUserDialogs userDialogs, IRestService restService, IPageDialogService pageDialogService, IDocumentService documentService) : base(navigationService, restService, pageDialogService, userDialogs)
        {
            this.navigationService = navigationService;
            this.restService = restService;
            this.pageDialogService = pageDialogService;
            this.userDialogs = userDialogs;
            this.dependencyService = dependencyService;
            this.openIDOperation = openIDOperation;
            this.documentService = documentService;

            // Starting with an empty list lets the base helper append to it and lets the view bind
            // immediately.
            AttachmentList = new ObservableCollection<Attachment>();

        }
        #endregion

        #region Methods
        /// <summary>
        /// Back command to navigate back from the current page
        /// </summary>
        private async Task ExecuteBackCommand()
        {
            SubmitDocumentPage submitDocumentPage = null;
            try
            {
                // Closes the page's popup only if the submit page is the one currently showing.
                var x = Application.Current.MainPage;

                if (x is MasterPage masterpage)
                {
                    x = masterpage.Detail;
                    if (x is NavigationPage navigationPage)
                    {
                        x = navigationPage.CurrentPage;
                        if (x is SubmitDocumentPage)
                        {
                            submitDocumentPage = x as SubmitDocumentPage;
                            submitDocumentPage.ClosePopup();
                        }
                    }

                }
            }
            catch (Exception ex)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex.InnerException);
                Console.WriteLine(ex.StackTrace);
            }
            // Runs after the try block, so navigation back happens even when closing the popup
            // failed.
            await navigationService.GoBackAsync();
        }

        /// <summary>
        /// Command to navigate to the claim review page with all the entered details on the current page
        /// </summary>
        private async Task ExecuteNextCommand()
        {
            // Navigation happens only with at least one attachment; with zero, the command does
            // nothing.
            if (AttachmentList is object && AttachmentList?.Count > 0)
            {
                var navParams = new NavigationParameters();
                // The review page reads these three keys: a flag marking the source, the
                // attachment list, and the transaction.
                navParams.Add("FromSubmitDocument", true);
                navParams.Add("DocumentList", AttachmentList);
                navParams.Add("TransactionJson", TransactionDetail);
                await navigationService.NavigateAsync(nameof(ClaimReviewPage), navParams);
            }
        }

        /// <summary>
        /// Method to remove the attachment from the list
        /// </summary>
        private void ExecuteDeleteAttachment(Attachment attachment)
        {
            // Removes by reference; an attachment not in the list leaves it unchanged.
            AttachmentList.Remove(attachment);
        }

        /// <summary>
        /// Added method to add an attachment using File picker
        /// </summary>
        public async Task ExecuteAddAttachmentCommand()
        {
            SubmitDocumentPage submitDocumentPage = null;
            try
            {
                // The shared base helper adds picked files to AttachmentList; validation below
                // runs only once the list is non-empty.
                await CommonAddAttachmentAsync(documentService, AttachmentList);
                var x = Application.Current.MainPage;

                if (x is MasterPage masterpage)
                {
                    x = masterpage.Detail;
                    if (x is NavigationPage navigationPage)
                    {
                        x = navigationPage.CurrentPage;
                        if (x is SubmitDocumentPage && AttachmentList.Count > 0)
                        {
                            submitDocumentPage = x as SubmitDocumentPage;
                            // Lets the page re-check its attachment state after files were added.
                            submitDocumentPage.ValidateAttachment();
                        }
                    }

                }
            }
            catch (PermissionException ex)
            {
                // Permission failures show the exception message joined with a prompt asking the
                // user to grant access.
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex.InnerException);
                await pageDialogService.DisplayAlertAsync(AppResources.Access_Required, ex.Message + ", " + AppResources.Please_Provide_The_Permission, AppResources.Ok);
            }
            catch (Exception ex)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex.InnerException);
                // Any other failure gets a generic error alert.
                await pageDialogService.DisplayAlertAsync(AppResources.Error, AppResources.Something_Went_Wrong, AppResources.Ok);
            }
        }

        /// <summary>
        /// Method to open/save the attachment in android local storage
        /// </summary>
        private async Task ExecuteAttachmentPreviewCommand(Attachment attachment)
        {
            try
            {
                // The MIME type is derived from the file name's extension, and the stored bytes
                // are wrapped in a stream and opened inside the app.
                await CrossXamarinFormsSaveOpenPDFPackage.Current.SaveAndView(attachment.Name, MimeTypes.GetMimeType(attachment.Name), new MemoryStream(attachment.FileBytes), PDFOpenContext.InApp);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.StackTrace);
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex.InnerException);
                await pageDialogService.DisplayAlertAsync(AppResources.Error, AppResources.Something_Went_Wrong, AppResources.Ok);
            }
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            // Transaction setup happens only when the key is present. The base handler below runs
            // in both cases.
            if (parameters.ContainsKey("TransactionJson"))
            {
                Analytics.TrackEvent(ErrorLogResources.TransactionDetail_OnNavigatedTo + "," + ErrorLogResources.TransactionDetailPage_ViewModel);
                TransactionDetail = (Transaction)parameters["TransactionJson"];

                // Empty amount or provider text is replaced with "-" on the shared object, so the
                // page shows a dash instead of a blank.
                if (string.IsNullOrEmpty(TransactionDetail.documentAmountDisplayString))
                    TransactionDetail.documentAmountDisplayString = "-";
                if (string.IsNullOrEmpty(TransactionDetail.provider))
                    TransactionDetail.provider = "-";

                // ShowUI needs TransactionDetail set first, because it reads the amount fields
                // from it.
                ShowUI();
            }

            base.OnNavigatedTo(parameters);
        }

        private void ShowUI()
        {
            //Builds the repayment amounts of the transaction and displays them in the benefits slot
            SubmitDocumentPage submitDocumentPage = null;
            var benefitsListData = new List<BenefitsList>();

            // Each amount adds a row only when its field is not null. With neither field, an empty
            // list is still sent to the page.
            if (TransactionDetail?.ineligibleAmount is object)
            {
                BenefitsList ineligibleAmount = new BenefitsList();
                decimal ineligibleAmountValue = Convert.ToDecimal(TransactionDetail.ineligibleAmount);
                ineligibleAmount.Name = "Repayment Required Amount";
                ineligibleAmount.Amount = GetAmount(ineligibleAmountValue);
                benefitsListData.Add(ineligibleAmount);
            }

            if (TransactionDetail?.repaidAmount is object)
            {
                decimal repaidAmountValue = Convert.ToDecimal(TransactionDetail.repaidAmount);
                BenefitsList repaidAmount = new BenefitsList
                {
                    Name = AppResources.Repaid_Amount,
                    Amount = GetAmount(repaidAmountValue) ?? "0"
                };
                benefitsListData.Add(repaidAmount);
            }

            var x = Application.Current.MainPage;
            if (x is MasterPage masterpage)
            {
                x = masterpage.Detail;
                if (x is NavigationPage navPage)
                {
                    x = navPage.CurrentPage;
                    if (x is SubmitDocumentPage)
                    {
                        submitDocumentPage = x as SubmitDocumentPage;
                        // Rows reach the page only when SubmitDocumentPage is the current page of
                        // the master detail's navigation stack.
                        submitDocumentPage.BenefitsUIMethod(benefitsListData);
                    }
                }
            }
        }
        #endregion
    }
}
