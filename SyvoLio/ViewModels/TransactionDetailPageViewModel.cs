/*
 * Shows the details of one transaction that arrives as a navigation parameter. OnNavigatedTo
 * copies the Transaction's fields into bindable display properties, using the base class's
 * DateFormat and GetAmount to format them. ShowViewBasedOnPlan then chooses which section is
 * visible from the transaction type. For benefits-card transactions, BenefitsMethod also sets the
 * repay and submit buttons and passes a list of labelled amounts to the current
 * TransactionDetailPage. Some formatted strings are written back onto the Transaction itself, so
 * SubmitDocumentCommand, which forwards that same object, passes them on to the next page.
 */
using SyvoLio.Interfaces;
using SyvoLio.Models;
using SyvoLio.Resources;
using SyvoLio.Services;
using SyvoLio.Views;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Newtonsoft.Json;
using Prism.Commands;
using Prism.Logging;
using Prism.Navigation;
using Prism.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Xamarin.Forms;
using PlanType = SyvoLio.ViewModels.ViewModelBase.PlanType;

namespace SyvoLio.ViewModels
{
    public class TransactionDetailPageViewModel : ViewModelBase
    {
        #region Global Declarations
        private readonly ILogger logger;
        /// <summary>
        /// The Transaction received in OnNavigatedTo, held as a field because BenefitsMethod writes
        /// a display string onto it and SubmitDocumentCommand forwards it. It stays null until a
        /// navigation carries the "TransactionJson" key.
        /// </summary>
        Transaction json;
        string amountPaid;
        string account;
        string claimLineId;
        string claimFormId;
        string startDateTransaction;
        string endDateTransaction;
        string amountRequested;
        string amountApproved;
        string comment;
        string claimFor;
        string provider;
        string status;
        string depositAmount;
        string description;
        string depositDate;
        string transactionId;
        string productType;
        Color statusColor;
        ObservableCollection<PaymentDetail> paymentListItemsSource;
        string paymentDate;
        string paymentType;
        string paymentId;
        string paidTo;
        string claimId_Account;
        string planName;
        /// <summary>
        /// Only ShowViewBasedOnPlan sets the four section flags, and at most one of them is true.
        /// Only BenefitsMethod sets the button and claim-line flags.
        /// </summary>
        bool isDepositVisible;
        bool isClaimVisible;
        bool isPaymentVisible;
        bool isBenifitVisible;
        bool isBothButtonVisible;
        bool isSubmitDocVisible;
        bool isRepayVisible;
        bool isClaimLineIDVisible;

        public string AmountPaid { get => amountPaid; set => SetProperty(ref amountPaid, value); }
        public string Account { get => account; set => SetProperty(ref account, value); }
        public string ClaimLineId { get => claimLineId; set => SetProperty(ref claimLineId, value); }
        public string ClaimFormId { get => claimFormId; set => SetProperty(ref claimFormId, value); }
        public string StartDateTransaction { get => startDateTransaction; set => SetProperty(ref startDateTransaction, value); }
        public string EndDateTransaction { get => endDateTransaction; set => SetProperty(ref endDateTransaction, value); }
        public string AmountRequested { get => amountRequested; set => SetProperty(ref amountRequested, value); }
        public string AmountApproved { get => amountApproved; set => SetProperty(ref amountApproved, value); }
        public string Comment { get => comment; set => SetProperty(ref comment, value); }
        public string ClaimFor { get => claimFor; set => SetProperty(ref claimFor, value); }
        public string Provider { get => provider; set => SetProperty(ref provider, value); }
        public string Status { get => status; set => SetProperty(ref status, value); }
        public string DepositAmount { get => depositAmount; set => SetProperty(ref depositAmount, value); }
        public string Description { get => description; set => SetProperty(ref description, value); }
        public string DepositDate { get => depositDate; set => SetProperty(ref depositDate, value); }
        public string TransactionId { get => transactionId; set => SetProperty(ref transactionId, value); }
        public string ProductType { get => productType; set => SetProperty(ref productType, value); }
        public Xamarin.Forms.Color StatusColor { get => statusColor; set => SetProperty(ref statusColor, value); }
        public ObservableCollection<PaymentDetail> PaymentListItemsSource { get => paymentListItemsSource; set => SetProperty(ref paymentListItemsSource, value); }
        public string PaymentDate { get => paymentDate; set => SetProperty(ref paymentDate, value); }
        public string PaymentType { get => paymentType; set => SetProperty(ref paymentType, value); }
        public string PaymentID { get => paymentId; set => SetProperty(ref paymentId, value); }
        public string PaidTo { get => paidTo; set => SetProperty(ref paidTo, value); }
        public string ClaimId_Account { get => claimId_Account; set => SetProperty(ref claimId_Account, value); }
        public string PlanName { get => planName; set => SetProperty(ref planName, value); }
        public bool IsDepositVisible { get => isDepositVisible; set => SetProperty(ref isDepositVisible, value); }
        public bool IsClaimVisible { get => isClaimVisible; set => SetProperty(ref isClaimVisible, value); }
        public bool IsPaymentVisible { get => isPaymentVisible; set => SetProperty(ref isPaymentVisible, value); }
        public bool IsBenifitVisible { get => isBenifitVisible; set => SetProperty(ref isBenifitVisible, value); }
        public bool IsBothButtonVisible { get => isBothButtonVisible; set => SetProperty(ref isBothButtonVisible, value); }
        public bool IsSubmitDocVisible { get => isSubmitDocVisible; set => SetProperty(ref isSubmitDocVisible, value); }
        public bool IsRepayVisible { get => isRepayVisible; set => SetProperty(ref isRepayVisible, value); }
        public bool IsClaimLineIDVisible { get => isClaimLineIDVisible; set => SetProperty(ref isClaimLineIDVisible, value); }

        /// <summary>
        /// Each command is created on its first read and then cached, so bindings always get the
        /// same instance.
        /// </summary>
        private DelegateCommand backCommand;
        public DelegateCommand BackCommand
        {
            get => backCommand ?? (backCommand = new DelegateCommand(async () => await ExecuteBackCommand()));
        }

        private DelegateCommand howToRepayCommand;
        public DelegateCommand HowToRepayCommand
        {
            get => howToRepayCommand ?? (howToRepayCommand = new DelegateCommand(async () => await ExecuteHowToRepayCommand()));
        }

        private DelegateCommand submitDocumentCommand;
        public DelegateCommand SubmitDocumentCommand
        {
            get => submitDocumentCommand ?? (submitDocumentCommand = new DelegateCommand(async () => await ExecuteSubmitDocumentCommand()));
        }

        #endregion

        #region Constructor
        /// <summary>
        /// All services except the logger go to the base class. The logger is kept here only for
        /// reporting exceptions in OnNavigatedTo.
        /// </summary>
        public TransactionDetailPageViewModel(INavigationService navigationService, IRestService restService, ILogger logger, IPageDialogService pageDialogService, Acr.UserDialogs.IUserDialogs userDialogs) : base(navigationService, restService, pageDialogService, userDialogs)
        {
            this.logger = logger;
        }
        #endregion

        #region Overrides
        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            try
            {
                // Navigations without this key change nothing, so the properties keep any values
                // from earlier.
                if (parameters.ContainsKey("TransactionJson"))
                {
                    Analytics.TrackEvent(ErrorLogResources.TransactionDetail_OnNavigatedTo + "," + ErrorLogResources.TransactionDetailPage_ViewModel);
                    json = (Transaction)parameters["TransactionJson"];
                    ClaimId_Account = AppResources.Claim_LineID + " & " + AppResources.Account;
                    // This call runs before the assignments below. For benefits cards, several
                    // values BenefitsMethod set are replaced again, such as a null claimLineId
                    // becoming "-" instead of "". IsClaimLineIDVisible keeps the result computed
                    // from the earlier empty value.
                    ShowViewBasedOnPlan(json.transactionType ?? string.Empty, json);

                    // PlanName is bound to the transaction type, and Account to the Transaction's
                    // planName.
                    PlanName = json.transactionType ?? "-";
                    Account = json.planName;                    
                    ClaimLineId = json.claimLineId ?? "-";
                    ClaimFormId = json.claimFormId ?? "-";

                    // A missing date shows today's date instead of a blank. The formatted text is
                    // also stored on the Transaction for pages that receive it later.
                    json.startDateDisplayString = StartDateTransaction = DateFormat(json.startDate == null ? DateTime.Now : json.startDate);
                    json.endDateDisplayString = EndDateTransaction = DateFormat(json.endDate == null ? DateTime.Now : json.endDate);
                    // Convert.ToDecimal turns null into 0, so a missing amount shows as a
                    // formatted zero. Input that cannot be parsed throws and lands in the catch
                    // below.
                    AmountApproved = GetAmount(Convert.ToDecimal(json.amountApproved));
                    AmountRequested = GetAmount(Convert.ToDecimal(json.amountRequested));
                    json.amountPaidDisplayString = AmountPaid = GetAmount(Convert.ToDecimal(json.amountPaid));
                    Provider = json.provider ?? "";
                    ClaimFor = json.claimFor ?? "-";
                    Comment = json.comment ?? "-";
                    Status = json.status;
                    StatusColor = json.statusTextColor;
                    Description = json.description ?? "-";
                    // GetValueOrDefault maps a null amount to 0, and the formatted result is
                    // wrapped in parentheses, e.g. "(" + GetAmount(0) + ")".
                    DepositAmount = "(" + GetAmount(json.amount.GetValueOrDefault()) + ")";
                    DepositDate = DateFormat(json.depositDate == null ? DateTime.Now : json.depositDate);
                    PaymentType = json.paymentType ?? "-";
                    PaymentID = json.paymentId ?? "-";
                    PaidTo = json.paidTo ?? "-";
                    PaymentDate = DateFormat(json.paymentDate == null ? DateTime.Now : json.paymentDate);
                    json.paymentDetail?.ForEach(x =>
                    {
                        decimal amount = Convert.ToDecimal(x.claimPaidAmount);
                        // Rows get alternating backgrounds from their list index: index 0 is
                        // white, index 1 is #f7f7f7, index 2 is white again.
                        x.gridBackgroundColor = ((json.paymentDetail?.IndexOf(x) % 2) == 0) ? Color.White : Color.FromHex("#f7f7f7");
                        x.claimPaidAmountDisplay = GetAmount(amount);
                    });
                    // With no payment details the source stays null, not an empty collection.
                    PaymentListItemsSource = json.paymentDetail != null ? new ObservableCollection<PaymentDetail>(json.paymentDetail) : null;                    
                }
            }
            catch (Exception ex)
            {
                // A failure is written to the console, to the Prism logger and to App Center. The
                // inner exception is reported as a separate error.
                Console.WriteLine(ex.StackTrace);
                logger.Log(ex, Prism.Logging.Category.Debug, Prism.Logging.Priority.None);
                Crashes.TrackError(ex);
                Crashes.TrackError(ex.InnerException);
            }
            // This sits outside the try, so the base class is notified even when the mapping above
            // threw part way through.
            base.OnNavigatedTo(parameters);
        }
        #endregion

        #region Implementation
        /// <summary>
        /// All four flags are cleared first, so an empty or unrecognised type leaves every section
        /// hidden. Spaces are removed only for the benefits-card check: "benefits card" becomes
        /// "benefitscard", which matches BenefitsCard ignoring case. The other types must match
        /// their enum name without extra spaces.
        /// </summary>
        private void ShowViewBasedOnPlan(string planName, Transaction details)
        {
            IsDepositVisible = false;
            IsPaymentVisible = false;
            IsClaimVisible = false;
            IsBenifitVisible = false;
            if (planName.Replace(" ", "").Equals(PlanType.BenefitsCard.ToString(), StringComparison.InvariantCultureIgnoreCase))
            {
                IsBenifitVisible = true;
                BenefitsMethod(details);
            }
            else if (planName.Equals(PlanType.Deposit.ToString(), StringComparison.InvariantCultureIgnoreCase))
            {
                IsDepositVisible = true;
            }
            else if (planName.Equals(PlanType.Payment.ToString(), StringComparison.InvariantCultureIgnoreCase))
            {
                IsPaymentVisible = true;
            }
            else if (planName.Equals(PlanType.Claim.ToString(), StringComparison.InvariantCultureIgnoreCase))
            {
                IsClaimVisible = true;
            }
        }

        /// <summary>
        /// Fills the benefit-card fields from details and sets the repay and submit buttons. It
        /// then builds the amount rows and hands them to the page. Because it also writes to the
        /// json field, it expects OnNavigatedTo to have set that field first.
        /// </summary>
        public void BenefitsMethod(Transaction details)
        {
            Account = details.planName;
            ClaimLineId = details.claimLineId ?? "";
            // The claim line row shows only when the claim line id is neither null nor empty.
            IsClaimLineIDVisible = String.IsNullOrEmpty(ClaimLineId) ? false : true;
            StartDateTransaction = DateFormat(details.startDate == null ? DateTime.Now : details.startDate);
            EndDateTransaction = DateFormat(details.endDate == null ? DateTime.Now : details.endDate);
            AmountRequested = GetAmount(Convert.ToDecimal(details.amountRequested));
            AmountPaid = GetAmount(Convert.ToDecimal(details.amountPaid));

            Provider = details.provider ?? "";
            Status = details.status;
            StatusColor = details.statusTextColor;
            Description = details.description ?? "";

            // Null flags are set to false on the Transaction itself. That object is shared, so
            // SubmitDocumentPage also receives false instead of null.
            if (details.allowDocumentationToBeSubmitted == null)
                details.allowDocumentationToBeSubmitted = false;

            if (details.isRepaymentRequired == null)
                details.isRepaymentRequired = false;

            // These three flags come from two inputs. Both true shows both buttons. Only
            // documentation true shows Submit. Only repayment true shows Repay. Neither true hides
            // all three. At most one of the three flags is ever true.
            IsBothButtonVisible = Convert.ToBoolean(details.allowDocumentationToBeSubmitted) && Convert.ToBoolean(details.isRepaymentRequired) ? true : false;
            IsSubmitDocVisible = Convert.ToBoolean(details.allowDocumentationToBeSubmitted) && !Convert.ToBoolean(details.isRepaymentRequired) ? true : false;
            IsRepayVisible = !Convert.ToBoolean(details.allowDocumentationToBeSubmitted) && Convert.ToBoolean(details.isRepaymentRequired) ? true : false;

            // Rows are added in a fixed order, and only for amounts that are not null. A zero
            // amount still gets a row.
            List<BenefitsList> benefitsList = new List<BenefitsList>();

            if (details.eligibleAmount != null)
            {
                BenefitsList item = new BenefitsList();
                decimal amount = Convert.ToDecimal(details.eligibleAmount);
                item.Name = "Eligible Amount";
                item.Amount = GetAmount(amount);
                benefitsList.Add(item);
            }

            if (details.documentationRequiredAmount != null)
            {
                BenefitsList item = new BenefitsList();
                decimal amount = Convert.ToDecimal(details.documentationRequiredAmount);
                item.Name = "Documentation Required Amount";
                // The formatted documentation amount is also stored on the json field, not on
                // details. When called from OnNavigatedTo, the two are the same object.
                item.Amount = json.documentAmountDisplayString = GetAmount(amount);
                benefitsList.Add(item);
            }

            if (details.ineligibleAmount != null)
            {
                BenefitsList item = new BenefitsList();
                decimal amount = Convert.ToDecimal(details.ineligibleAmount);
                // The ineligible amount is listed under the label "Repayment Required Amount".
                item.Name = "Repayment Required Amount";
                item.Amount = GetAmount(amount);
                benefitsList.Add(item);
            }

            if (details.repaidAmount != null)
            {
                BenefitsList item = new BenefitsList();
                decimal amount = Convert.ToDecimal(details.repaidAmount);
                item.Name = "Repaid Amount";
                item.Amount = GetAmount(amount);
                benefitsList.Add(item);
            }

            if (details.onHoldAmount != null)
            {
                BenefitsList item = new BenefitsList();
                decimal amount = Convert.ToDecimal(details.onHoldAmount);
                item.Name = "On Hold Amount";
                item.Amount = GetAmount(amount);
                benefitsList.Add(item);
            }

            if (details.unresolvedAmount != null)
            {
                BenefitsList item = new BenefitsList();
                decimal amount = Convert.ToDecimal(details.unresolvedAmount);
                item.Name = "Unresolved Amount";
                item.Amount = GetAmount(amount);
                benefitsList.Add(item);
            }

            // The list reaches the page only when the app's main page is a MasterPage whose detail
            // is a NavigationPage currently showing a TransactionDetailPage. Otherwise the list is
            // dropped without any error.
            if (Xamarin.Forms.Application.Current.MainPage is MasterPage masterPage &&
                masterPage.Detail is NavigationPage navigationPage &&
                navigationPage.CurrentPage is TransactionDetailPage transactionDetailPage)
            {
                transactionDetailPage.BenefitsUIMethod(benefitsList);
            }
        }

        private async Task ExecuteBackCommand()
        {
            // Returns to the page this one was opened from.
            await NavigationService.GoBackAsync();
        }

        private async Task ExecuteHowToRepayCommand()
        {
            // The popup receives the localised How_to_Repay text under the "HowToRepay" key.
            var parameter = new NavigationParameters
            {
                { "HowToRepay", AppResources.How_to_Repay }
            };
            await NavigationService.NavigateAsync("RGPopupPage", parameter);
        }

        private async Task ExecuteSubmitDocumentCommand()
        {
            NavigationParameters navigationParam = new NavigationParameters();
            // The same Transaction object is forwarded under the "TransactionJson" key, which is
            // the key OnNavigatedTo reads. It carries the display strings and normalised flags
            // added on this page.
            navigationParam.Add("TransactionJson", json);
            await NavigationService.NavigateAsync("SubmitDocumentPage", navigationParam);
        }
        #endregion
    }
}
