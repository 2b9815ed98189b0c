/*
 * Shows the balances and dates of one benefit plan received under the "details" navigation key.
 * OnNavigatedTo stores the plan and calls DetailsMethod, which matches planType case-insensitively
 * against HomePlanType names. That match picks one of three sections (health FSA, dependent or
 * individual, HRA-like) and an image, and for the last two pushes plan messages to the page
 * through MessageCall. CommonData then turns the plan's nullable amounts into formatted strings
 * plus visibility flags. NavigateToTransaction records a filter flag and the plan type in shared
 * application state before going back.
 */
using System;
using System.Collections.Generic;
using SyvoLio.Models;
using SyvoLio.Resources;
using SyvoLio.Services;
using SyvoLio.Utility;
using Acr.UserDialogs;
using Microsoft.AppCenter.Crashes;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using Xamarin.Forms;
using System.Threading.Tasks;
using SyvoLio.Views;

namespace SyvoLio.ViewModels
{
    public class HomeDetailPageViewModel : ViewModelBase
    {
        /// <summary>
        /// The plan last received through navigation; NavigateToTransaction reads its type, and it
        /// is null until a "details" parameter arrives.
        /// </summary>
        private Plan details;
        #region String Properties

        private string planName;
        public string PlanName
        {
            get { return planName; }
            set
            {
                SetProperty(ref planName, value);
            }
        }

        private string cardStatus;
        public string CardStatus
        {
            get { return cardStatus; }
            set
            {
                SetProperty(ref cardStatus, value);
            }
        }

        private bool viewbtnIsVisible;
        public bool ViewbtnIsVisible
        {
            get { return viewbtnIsVisible; }
            set 
            { 
                SetProperty(ref viewbtnIsVisible, value); 
            } 
        }

        private bool isHCFSAVisible;
        public bool IsHCFSAVisible
        { 
            get { return isHCFSAVisible; } 
            set 
            { 
                SetProperty(ref isHCFSAVisible, value); 
            } 
        }

        private ImageSource homeDetailImg;
        public ImageSource HomeDetailImg
        {
            get { return homeDetailImg; }
            set 
            { 
                SetProperty(ref homeDetailImg, value); 
            } 
        }

        private string availableBalance;
        public string AvailableBalance
        {
            get { return availableBalance; }
            set 
            { 
                SetProperty(ref availableBalance, value); 
            } 
        }

        private string amountPaidText;
        public string AmountPaidText
        {
            get { return amountPaidText; }
            set 
            { 
                SetProperty(ref amountPaidText, value); 
            } 
        }

        private string date;
        public string Date
        {
            get { return date; }
            set { SetProperty(ref date, value); }
        }

        private string endDate;
        public string EndDate
        {
            get { return endDate; }
            set { SetProperty(ref endDate, value); }
        }

        private bool isbothBtnVisible;
        public bool IsbothBtnVisible
        {
            get { return isbothBtnVisible; }
            set 
            { 
                SetProperty(ref isbothBtnVisible, value); 
            } 
        }

        private Color statusColor;
        public Color StatusColor
        {
            get { return statusColor; }
            set { SetProperty(ref statusColor, value); }
        }

        bool isStatusVisible;
        public bool IsStatusVisible
        {
            get { return isStatusVisible; }
            set { SetProperty(ref isStatusVisible, value); }
        }

        private bool isEmployerContribution;
        public bool IsEmployerContribution
        { get { return isEmployerContribution; } 
            set { 
                SetProperty(ref isEmployerContribution, value); 
            } 
        }

        private bool isRolloverAmount;
        public bool IsRolloverAmount
        { 
            get { return isRolloverAmount; } 
            set { 
                SetProperty(ref isRolloverAmount, value); 
            } 
        }

        private bool isPendingPayment;
        public bool IsPendingPayment
        { 
            get { return isPendingPayment; } 
            set { 
                SetProperty(ref isPendingPayment, value); 
            } 
        }

        private string annualContribution;
        public string AnnualContribution
        { 
            get { return annualContribution; } 
            set { 
                SetProperty(ref annualContribution, value); 
            } 
        }

        private string employerContribution;
        public string EmployerContribution
        { 
            get { return employerContribution; }
            set { 
                SetProperty(ref employerContribution, value);
            } 
        }

        private string rolloverAmt;
        public string RolloverAmt
        { 
            get { return rolloverAmt; } 
            set { 
                SetProperty(ref rolloverAmt, value);
            } 
        }

        private string amountPaid;
        public string AmountPaid
        { 
            get { return amountPaid; } 
            set { 
                SetProperty(ref amountPaid, value);
            } 
        }

        private string pendingPayment;
        public string PendingPayment
        { 
            get { return pendingPayment; } 
            set { 
                SetProperty(ref pendingPayment, value);
            }
        }

        private string remainingBalance;
        public string RemainingBalance
        { 
            get { return remainingBalance; } set {
                SetProperty(ref remainingBalance, value);
            } 
        }

        private string depositstoDate;
        public string DepositstoDate
        { 
            get { return depositstoDate; } 
            set { 
                SetProperty(ref depositstoDate, value);
            } 
        }

        private string lastDaysubmitClaims;
        public string LastDaysubmitClaims
        { 
            get { return lastDaysubmitClaims; }
            set { 
                SetProperty(ref lastDaysubmitClaims, value);
            } 
        }

        private bool isDCFSAVisible;
        public bool IsDCFSAVisible { 
            get { return isDCFSAVisible; }
            set { 
                SetProperty(ref isDCFSAVisible, value);
            } 
        }

        private List<string> messageItemsSource;
        public List<string> MessageItemsSource
        {
            get { return messageItemsSource; }
            set { SetProperty(ref messageItemsSource, value); }
        }

        private bool isMessageVisible;
        public bool IsMessageVisible
        {
            get { return isMessageVisible; }
            set { SetProperty(ref isMessageVisible, value); }
        }

        private bool isHRAVisible;
        public bool IsHRAVisible
        { 
            get { return isHRAVisible; } 
            set {
                SetProperty(ref isHRAVisible, value);
            } 
        }

        private string benefitAvailable;

        public string BenefitAvailable
        {
            get { return benefitAvailable; }
            set
            {
                SetProperty(ref benefitAvailable, value);
            }
        }
        #endregion
        #region Delegate Command
        private DelegateCommand backCommand;
        /// <summary>
        /// Goes back one page through Prism navigation.
        /// </summary>
        public DelegateCommand BackCommand => backCommand ??= new DelegateCommand(async () => await ExecuteBackCommand());
        #endregion

        public HomeDetailPageViewModel(
            INavigationService navigationService,
            IRestService restService,
            IPageDialogService pageDialogService,
            IUserDialogs userDialogs) : base(navigationService, restService, pageDialogService, userDialogs)
        {

        }
        public async Task ExecuteBackCommand()
        {
            await NavigationService.GoBackAsync();
        }
        /// <summary>
        /// ExtensionUtility.IsFromFilter and the "SelectedPlan" property are set before
        /// GoBackAsync, so both are in place when the previous page reappears; without a plan, the
        /// stored type is an empty string.
        /// </summary>
        public async Task NavigateToTransaction()
        {
            ExtensionUtility.IsFromFilter = true;
            // Application.Current.Properties is an app-wide dictionary, so the value outlives this
            // page.
            Application.Current.Properties["SelectedPlan"] = details?.planType ?? string.Empty;
            await ExecuteBackCommand();
        }
        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            // Without "details", the fields keep what the last plan set.
            if (parameters.ContainsKey("details"))
            {
                // The value must be a Plan for the cast to succeed.
                details = (Plan)parameters["details"];
                DetailsMethod(details);
            }
            base.OnNavigatedTo(parameters);
        }
        /// <summary>
        /// All three section flags are cleared first so only one section shows. A plan type outside
        /// the three groups leaves them all false and skips CommonData, so the amount fields keep
        /// their earlier values; only ViewbtnIsVisible is still updated.
        /// </summary>
        public void DetailsMethod(Plan details)
        {
            try
            {
                IsHCFSAVisible = false;
                IsDCFSAVisible = false;
                IsHRAVisible = false;

                // Enum names are compared with OrdinalIgnoreCase, so a planType of "hcfsa" or
                // "LHCFSA" lands here.
                if (details.planType.Equals(HomePlanType.HCFSA.ToString(), StringComparison.OrdinalIgnoreCase) || details.planType.Equals(HomePlanType.LHCFSA.ToString(), StringComparison.OrdinalIgnoreCase)) 
                { 
                    IsHCFSAVisible = true; 
                    // The string becomes a file image through ImageSource's implicit conversion:
                    // "HCFSA" gives "standard_fsa", "LHCFSA" gives "limited_fsa".
                    HomeDetailImg = details.planType.Equals(HomePlanType.HCFSA.ToString(), StringComparison.OrdinalIgnoreCase) ? "standard_fsa" : "limited_fsa"; 
                    CommonData(details);
                }
                else if (details.planType.Equals(HomePlanType.DCFSA.ToString(), StringComparison.OrdinalIgnoreCase) || details.planType.Equals(HomePlanType.IND.ToString(), StringComparison.OrdinalIgnoreCase)) 
                {
                    IsDCFSAVisible = true;
                    // "DCFSA" gives "dependent_fsa"; "IND", the only other case here, gives
                    // "individual_premium".
                    HomeDetailImg = details.planType.Equals(HomePlanType.DCFSA.ToString(), StringComparison.OrdinalIgnoreCase) ? "dependent_fsa" : "individual_premium";
                    // Messages show only for a non-null, non-empty list; planDetails itself must
                    // not be null, or the exception lands in the catch below.
                    IsMessageVisible = (details.planDetails.messages != null && details.planDetails.messages.Count != 0) ? true : false; 
                    if (IsMessageVisible) MessageCall(details);
                    CommonData(details);
                }
                else if (details.planType.Equals(HomePlanType.HRA.ToString(), StringComparison.OrdinalIgnoreCase) || details.planType.Equals(HomePlanType.Perpetual.ToString(), StringComparison.OrdinalIgnoreCase) || details.planType.Equals(HomePlanType.PEB.ToString(), StringComparison.OrdinalIgnoreCase))
                {
                    IsHRAVisible = true;
                    // Nested choice: "HRA" gives "health_hra", "Perpetual" gives "perpetual_hra",
                    // and "PEB", the only remaining case here, gives "post_hra".
                    HomeDetailImg = details.planType.Equals(HomePlanType.HRA.ToString(), StringComparison.OrdinalIgnoreCase) ? "health_hra" : details.planType.Equals(HomePlanType.Perpetual.ToString(), StringComparison.OrdinalIgnoreCase) ? "perpetual_hra" : "post_hra";
                    IsMessageVisible = (details.planDetails.messages != null && details.planDetails.messages.Count != 0) ? true : false;
                    if (IsMessageVisible) MessageCall(details);
                    CommonData(details);
                }
                // Compared with the resource text AppResources.HSA rather than an enum name, and
                // set for every plan type, including those outside the three groups above.
                ViewbtnIsVisible = (details.planType.Equals(AppResources.HSA, StringComparison.OrdinalIgnoreCase)) ? true : false;
            }
            catch (Exception ex)
            {
                // Only logged; properties set before the failure keep their new values and the
                // rest keep the old ones.
                Console.WriteLine(ex.StackTrace);
                Crashes.TrackError(ex);
                Crashes.TrackError(ex.InnerException);
            }
        }

        /// <summary>
        /// Copies plan fields into the bound properties. Each optional amount follows the same
        /// pattern: a flag from HasValue, then either PriceFormat of the amount or an empty string.
        /// Convert.ToDecimal receives the nullable as a boxed object and turns a missing value into
        /// 0.
        /// </summary>
        public void CommonData(Plan details)
        {
            PlanName = details.planName;
            Date = string.IsNullOrEmpty(details.Date) ? "" : details.Date;
            CardStatus = string.IsNullOrEmpty(details.cardStatus) ? string.Empty : details.cardStatus;
            IsbothBtnVisible = details.canSubmitClaims ? true : false;
            IsStatusVisible = details.StatusIsVisible;
            StatusColor = details.StatusColor;
            // This has no HasValue check, unlike AmountPaid below: a missing amountPaid becomes 0
            // and is still formatted here, while AmountPaid stays empty.
            AmountPaidText = PriceFormat(Convert.ToDecimal(details.planDetails.amountPaid));
            // balance is formatted directly, with no empty-string case.
            AvailableBalance = PriceFormat(details.balance);
            // Annual contribution has no flag of its own; an empty string stands for no election.
            AnnualContribution = details.planDetails.election.HasValue ? PriceFormat(Convert.ToDecimal(details.planDetails.election)) : string.Empty;
            IsEmployerContribution = details.planDetails.employerContribution.HasValue ? true : false;
            EmployerContribution = IsEmployerContribution ? PriceFormat(Convert.ToDecimal(details.planDetails.employerContribution)) : string.Empty;
            IsRolloverAmount = details.planDetails.rolloverAmount.HasValue ? true : false;
            RolloverAmt = IsRolloverAmount ? PriceFormat(Convert.ToDecimal(details.planDetails.rolloverAmount)) : string.Empty;
            AmountPaid = details.planDetails.amountPaid.HasValue ? PriceFormat(Convert.ToDecimal(details.planDetails.amountPaid)) : string.Empty;
            IsPendingPayment = details.planDetails.pendingPayments.HasValue ? true : false;
            PendingPayment = IsPendingPayment ? PriceFormat(Convert.ToDecimal(details.planDetails.pendingPayments)) : string.Empty;
            // & evaluates both operands, and the ?. operators keep the right one from throwing;
            // details is already non-null here, since the lines above dereference it.
            DepositstoDate = (details != null & details?.planDetails?.depositsToDate != null) ? PriceFormat(Convert.ToDecimal(details.planDetails.depositsToDate)) : string.Empty;
            LastDaysubmitClaims = (details.EndDateOfClaimStatus != null) ? details.EndDateOfClaimStatus : string.Empty;
        }

        /// <summary>
        /// Delivers the messages only when the main page is a MasterPage whose Detail is a
        /// NavigationPage currently showing a HomeDetailPage; otherwise nothing happens. Because it
        /// runs from OnNavigatedTo, the messages are not passed if this page is not yet the current
        /// page at that moment.
        /// </summary>
        public void MessageCall(Plan details)
        {
            var rootPage =  Application.Current.MainPage as MasterPage; 
            if (rootPage != null && rootPage.Detail is NavigationPage currentPage && currentPage.CurrentPage is HomeDetailPage homeDetailPage)
            {
                homeDetailPage.MessageViewMethod(details.planDetails.messages);
            }
        }
    }
}
