/*
 * Shows the details of one benefit plan received through navigation and handles the actions on its
 * detail page. OnNavigatedTo reads the plan, picks a header image and fills AccountDetails with
 * label-to-value rows chosen by plan type, then drops rows whose value is null. For HSA plans it
 * also masks the account number and turns on the question tooltips, whose answers come from
 * questionmarkTextList and open through QuestionCommand. The transaction and submit-claim commands
 * only act when the main page is a MasterPage whose detail is a NavigationPage rooted at a
 * TabbarPage; they switch its tab and then navigate back. AccountDetail wraps one label-to-value
 * row that can be left out when it is optional and empty.
 */
using SyvoLio.Interfaces;
using SyvoLio.Models;
using SyvoLio.Resources;
using SyvoLio.Services;
using SyvoLio.Utility;
using SyvoLio.Views;
using Prism.AppModel;
using Prism.Commands;
using Prism.Common;
using Prism.Logging;
using Prism.Navigation;
using Prism.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using static SyvoLio.Utility.ExtensionUtility;

namespace SyvoLio.ViewModels
{
    /// <summary>
    /// Most state is filled by OnNavigatedTo, so the commands that read PlanDetails assume a
    /// "details" parameter has already arrived.
    /// </summary>
    public class AccountDetailPageViewModel : ViewModelBase, IPageLifecycleAware
    {
        readonly INavigationService navigationService;
        readonly IRestService restService;
        readonly Acr.UserDialogs.IUserDialogs userDialogs;
        readonly ILogger logger;
        readonly IPageDialogService pageDialogService;
        readonly IApplicationStore applicationStore;

        /// <summary>
        /// Maps each HSA row label to its explanation text; the keys are the same resource strings
        /// used as HSA row labels in OnNavigatedTo, so a tapped label can be looked up directly. It
        /// is built once in the constructor from AppResources.
        /// </summary>
        readonly IDictionary<string, string> questionmarkTextList;

        private Plan _planDetails;
        public Plan PlanDetails
        {
            get { return _planDetails; }
            set
            {
                SetProperty(ref _planDetails, value);
            }
        }

        private HomePlanType _selectedPlanType;
        public HomePlanType SelectedPlanType
        {
            get { return _selectedPlanType; }
            set
            {
                SetProperty(ref _selectedPlanType, value);
            }
        }

        private Dictionary<string, object> _accountDetails;
        public Dictionary<string, object> AccountDetails
        {
            get { return _accountDetails; }
            set
            {
                SetProperty(ref _accountDetails, value);
            }
        }

        private bool _isToolTipVisible;
        public bool IsToolTipVisible
        {
            get { return _isToolTipVisible; }
            set
            {
                SetProperty(ref _isToolTipVisible, value);
            }
        }

        private string _headerImage;
        public string HeaderImage
        {
            get { return _headerImage; }
            set
            {
                SetProperty(ref _headerImage, value);
            }
        }

        private bool _isParkingAccount;
        public bool IsParkingAccount
        {
            get { return _isParkingAccount; }
            set
            {
                SetProperty(ref _isParkingAccount, value);
            }
        }

       

        private string _accountNumber;
        public string AccountNumber
        {
            get { return _accountNumber; }
            set
            {
                SetProperty(ref _accountNumber, value);
            }
        }

        /// <summary>
        /// Each command is created on first access and then cached, so bindings always get the same
        /// instance.
        /// </summary>
        DelegateCommand backCommand;
        public DelegateCommand BackCommand =>
            backCommand ?? (backCommand = new DelegateCommand(async () => await NavigationService.GoBackAsync()));

        DelegateCommand transactionCommand;
        public DelegateCommand TransactionCommand =>
            transactionCommand ?? (transactionCommand = new DelegateCommand(async () => await NavigateToTransactionPage()));

        DelegateCommand submitClaimCommand;
        public DelegateCommand SubmitClaimCommand =>
            submitClaimCommand ?? (submitClaimCommand = new DelegateCommand(async () => await NavigateToSubmitClaimPage()));

        DelegateCommand<string> questionCommand;
        public DelegateCommand<string> QuestionCommand =>
            questionCommand ?? (questionCommand = new DelegateCommand<string>(async (string obj) => await NavigateToQuestionCommand(obj)));

        DelegateCommand<string> accountNumberCommand;
        public DelegateCommand<string> AccountNumberCommand =>
            accountNumberCommand ?? (accountNumberCommand = new DelegateCommand<string>((string str) =>
            {
                // Acts as a show/hide toggle: a string containing "X" is treated as the masked
                // form and replaced by the full number, and anything else, including null or
                // empty, is masked again. Both branches read PlanDetails.planDetails, so they
                // throw if no plan has been loaded.
                if(!string.IsNullOrEmpty(str) && str.Contains("X"))
                {
                    AccountNumber = PlanDetails.planDetails.accountNumber;
                }
                else
                {
                    MaskAccountNumber(PlanDetails.planDetails.accountNumber);
                }
            }));

        /// <summary>
        /// Stores the services locally and also passes them to the base class, and starts with the
        /// tooltip and parking flags off until a plan is loaded.
        /// </summary>
        public AccountDetailPageViewModel(INavigationService navigationService, IRestService restService
            , Acr.UserDialogs.IUserDialogs userDialogs
            ,ILogger logger
            ,IPageDialogService pageDialogService
            ,IApplicationStore applicationStore)
            : base(navigationService, restService, pageDialogService, userDialogs)
        {
            this.navigationService = navigationService;
            this.restService = restService;
            this.userDialogs = userDialogs;
            this.logger = logger;
            this.pageDialogService = pageDialogService;
            this.applicationStore = applicationStore;

            IsToolTipVisible = false;
            IsParkingAccount = false;

            questionmarkTextList = new Dictionary<string, string>()
            {
                { AppResources.Your_Deposits, AppResources.Your_Deposits_Answer },
                { AppResources.Employer_Deposits, AppResources.Employer_Deposits_Answer },
                { AppResources.Total_Deposits, AppResources.Total_Deposits_Answer },
                { AppResources.Tax_Reportable_Deposits, AppResources.Tax_Reportable_Deposits_Answer },
                { AppResources.Rollover_Deposits, AppResources.Rollover_Deposits_Answer },
                { AppResources.Interest_Earned, AppResources.Interest_Earned_Answer },
                { AppResources.Spent_Amount, AppResources.Spent_Amount_Answer }
            };
        }

        /// <summary>
        /// Builds the page from the "details" parameter; without that key only the base handler
        /// runs and the earlier state is kept.
        /// </summary>
        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            try
            {
                if (parameters.ContainsKey("details"))
                {
                    PlanDetails = (Plan)parameters["details"];
                    AccountDetails = new Dictionary<string, object>();

                    HomePlanType plantype;

                    // The TryParse result is ignored, so an unknown or null planType leaves
                    // plantype at the enum's default value and the switches act on that value.
                    Enum.TryParse(PlanDetails.planType, out plantype);
                    SelectedPlanType = plantype;
                    // A plan type with no case here leaves HeaderImage at its earlier value.
                    switch(SelectedPlanType)
                    {
                        case HomePlanType.HCFSA:
                            HeaderImage = "standard_fsa";
                            break;
                        case HomePlanType.LHCFSA:
                            HeaderImage = "limited_fsa";
                            break;
                        case HomePlanType.DCFSA:
                            HeaderImage = "dependent_fsa";
                            break;
                        case HomePlanType.IND:
                            HeaderImage = "individual_premium";
                            break;
                        case HomePlanType.Transit:
                            HeaderImage = "Transit_Account";
                            break;
                        case HomePlanType.Parking:
                            HeaderImage = "Parking_Account";
                            break;
                        case HomePlanType.HRA:
                            HeaderImage = "health_hra";
                            break;
                        case HomePlanType.Perpetual:
                            HeaderImage = "perpetual_hra";
                            break;
                        case HomePlanType.PEB:
                            HeaderImage = "post_hra";
                            break;
                        case HomePlanType.HSA:
                            HeaderImage = "Health_Savings_Account";
                            break;
                    }

                    // Dictionary.Add throws on a repeated key, so the blank spacer rows use
                    // different keys (" ", "  ", "") and each is added at most once per plan type.
                    switch (SelectedPlanType)
                    {
                        case HomePlanType.HCFSA:
                        case HomePlanType.LHCFSA:
                        case HomePlanType.DCFSA:
                        case HomePlanType.IND:
                        case HomePlanType.Perpetual:
                        case HomePlanType.PEB:
                            // Trace for Perpetual: Annual_Benefit, spacer " ", Rollover_Amount,
                            // Amount_Paid, Pending_Payment, Available_Balance, spacer "  ",
                            // Deposits_Date. For HCFSA the first two rows are Annual_Contribution
                            // and Employer_Contribution instead, with no " " spacer.
                            if(SelectedPlanType == HomePlanType.Perpetual || SelectedPlanType == HomePlanType.PEB)
                            {
                                AccountDetails.Add(AppResources.Annual_Benefit, PlanDetails.planDetails.election);
                                AccountDetails.Add(" ", " ");
                                
                            }
                            else
                            {
                                AccountDetails.Add(AppResources.Annual_Contribution, PlanDetails.planDetails.election);
                                AccountDetails.Add(AppResources.Employer_Contribution, PlanDetails.planDetails.employerContribution);
                            }
                            // DCFSA and IND show deposits to date right after the contribution
                            // rows; the block below adds it at the end for the other types in this
                            // group.
                            if(SelectedPlanType == HomePlanType.DCFSA || SelectedPlanType == HomePlanType.IND)
                            {
                                AccountDetails.Add(" ", " ");
                                AccountDetails.Add(AppResources.Deposits_Date, PlanDetails.planDetails.depositsToDate);
                            }
                            AccountDetails.Add(AppResources.Rollover_Amount, PlanDetails.planDetails.rolloverAmount);
                            AccountDetails.Add(AppResources.Amount_Paid, PlanDetails.planDetails.amountPaid);
                            AccountDetails.Add(AppResources.Pending_Payment, PlanDetails.planDetails.pendingPayments);
                            AccountDetails.Add(AppResources.Available_Balance, PlanDetails.balance);
                            // This spacer uses two spaces, so it cannot clash with the
                            // single-space key that Perpetual and PEB added above.
                            if(SelectedPlanType != HomePlanType.DCFSA && SelectedPlanType != HomePlanType.IND)
                            {
                                AccountDetails.Add("  ", " ");
                                if (!AccountDetails.ContainsKey(AppResources.Deposits_Date))
                                    AccountDetails.Add(AppResources.Deposits_Date, PlanDetails.planDetails.depositsToDate);
                            }
                            
                            break;
                        // HRA plans get a fixed list of six rows with no spacers.
                        case HomePlanType.HRA:
                            AccountDetails.Add(AppResources.Benefit_Available, PlanDetails.planDetails.election);
                            AccountDetails.Add(AppResources.Rollover_Amount, PlanDetails.planDetails.rolloverAmount);
                            AccountDetails.Add(AppResources.Deposits_Date, PlanDetails.planDetails.depositsToDate);
                            AccountDetails.Add(AppResources.Amount_Paid, PlanDetails.planDetails.amountPaid);
                            AccountDetails.Add(AppResources.Pending_Payment, PlanDetails.planDetails.pendingPayments);
                            AccountDetails.Add(AppResources.Available_Balance, PlanDetails.balance);
                            break;
                        case HomePlanType.Transit:
                        case HomePlanType.Parking:
                            IsParkingAccount = true;
                            // When contribution is null, Transit and Parking plans get no rows at
                            // all, and AccountDetails ends up empty.
                            if(PlanDetails.planDetails.contribution != null)
                            {
                                AccountDetails.Add(AppResources.Next_Pre_Tax_Contribution, PlanDetails.planDetails.contribution.nextPretaxContribution);
                                AccountDetails.Add(AppResources.Next_Employer_Contribution, PlanDetails.planDetails.contribution.nextEmployerContribution);
                                AccountDetails.Add(AppResources.Next_Post_Tax_Contribution, PlanDetails.planDetails.contribution.nextPosttaxContribution);
                                AccountDetails.Add(AppResources.Total_Contribution, PlanDetails.planDetails.contribution.nextTotalContribution);
                                // The boolean is shown as text so that it survives the null filter
                                // and displays as a value.
                                AccountDetails.Add(AppResources.Recurring_Contribution, PlanDetails.planDetails.contribution.recurringContribution ? "Yes" : "No");
                            }
                            break;
                        case HomePlanType.HSA:
                            AccountDetails.Add(AppResources.Your_Deposits, PlanDetails.planDetails.depositsToDate);
                            AccountDetails.Add(AppResources.Employer_Deposits, PlanDetails.planDetails.employerContribution);
                            AccountDetails.Add(AppResources.Total_Deposits, PlanDetails.planDetails.totalDeposits);
                            // An empty-string key serves as the spacer here, since no other HSA
                            // row uses it.
                            AccountDetails.Add("", "");
                            AccountDetails.Add(AppResources.Tax_Reportable_Deposits, PlanDetails.planDetails.taxReportableDeposits);
                            AccountDetails.Add(AppResources.Rollover_Deposits, PlanDetails.planDetails.rolloverAmount);
                            AccountDetails.Add(AppResources.Interest_Earned, PlanDetails.planDetails.interestEarned);
                            // GetValueOrDefault turns a missing amount into zero, so Spent_Amount
                            // always stays in the HSA list instead of being removed by the null
                            // filter.
                            AccountDetails.Add(AppResources.Spent_Amount, PlanDetails.planDetails.amountPaid.GetValueOrDefault());
                            // HSA is the only type that sets AccountNumber and shows the question
                            // tooltips.
                            MaskAccountNumber(PlanDetails.planDetails.accountNumber);
                            IsToolTipVisible = true;
                            break;
                    }

                    // Removes rows whose value is null and assigns a new dictionary, so the view
                    // is notified again. Spacer rows hold " " or "", not null, so they stay.
                    // Because the keys are already unique, Distinct leaves every remaining pair in
                    // place.
                    AccountDetails = AccountDetails.Where(f => f.Value != null).Distinct().ToDictionary(x => x.Key, x => x.Value);

                }

                // Runs only when no step above threw; an exception skips the base handler and goes
                // to the catch.
                base.OnNavigatedTo(parameters);
            }
            catch(Exception ex)
            {
                // Errors are written to the console and reported to App Center, and then
                // swallowed, so the page can show a partly filled AccountDetails.
                Console.WriteLine(ex.StackTrace);
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex.InnerException);
                Console.WriteLine(ex.Message);
            }
        }

        

        /// <summary>
        /// Opens the popup with the tapped label under "hsa" and its explanation under "answer"; a
        /// label missing from questionmarkTextList sends a null answer, and a null label makes
        /// TryGetValue throw.
        /// </summary>
        private async Task NavigateToQuestionCommand(string obj)
        {
            NavigationParameters parameter = new NavigationParameters()
                                            {
                                                {"hsa", obj },
                                                {"answer", questionmarkTextList.TryGetValue(obj, out var answer) ? answer : null }
                                            };
            await NavigationService.NavigateAsync("RGPopupPage", parameter);
        }

        /// <summary>
        /// Replaces every character except the last four with "X". Example: "123456789" (9
        /// characters) becomes five X's plus "6789", giving "XXXXX6789". Null strings and strings
        /// of four or fewer characters are kept unchanged.
        /// </summary>
        private void MaskAccountNumber(string accountNumber)
        {
            if (accountNumber?.Length > 4)
            {
                AccountNumber = "".PadLeft(accountNumber.Length - 4, 'X') + accountNumber.Substring(accountNumber.Length - 4);
            }
            else
                AccountNumber = accountNumber;
        }

        /// <summary>
        /// Empty; present to satisfy IPageLifecycleAware.
        /// </summary>
        public void OnAppearing()
        {
            
        }

        public void OnDisappearing()
        {
           
        }

        /// <summary>
        /// Does nothing unless the app's page tree has the expected shape. Children[2] requires the
        /// tab bar to have at least three tabs.
        /// </summary>
        private async Task NavigateToTransactionPage()
        {
            if (Xamarin.Forms.Application.Current.MainPage is MasterPage masterpage  && masterpage.Detail is Xamarin.Forms.NavigationPage navigationPage && navigationPage.RootPage is TabbarPage tabbarPage)
            {
                tabbarPage.UpdateBadge(2);
                tabbarPage.CurrentPage = tabbarPage.Children[2];
                IsFromFilter = true;
                // Passes the plan type to other pages through the application property bag, using
                // an empty string when no plan is loaded.
                Xamarin.Forms.Application.Current.Properties["SelectedPlan"] = PlanDetails?.planType ?? string.Empty;
                // The tab switch happens before going back, so the user returns to the transaction
                // tab rather than to the tab they opened this page from.
                await NavigationService.GoBackAsync();
            }
        }

        /// <summary>
        /// Needs the same page structure as the transaction command, but reads PlanDetails without
        /// a null check, so it throws if no plan has been loaded.
        /// </summary>
        private async Task NavigateToSubmitClaimPage()
        {
            if (Xamarin.Forms.Application.Current.MainPage is MasterPage masterpage  && masterpage.Detail is Xamarin.Forms.NavigationPage navigationPage && navigationPage.RootPage is TabbarPage tabbarPage)
            {
                // Records the plan name in planNametoSubmit before switching to tab index 1.
                planNametoSubmit = PlanDetails.planName;
                tabbarPage.CurrentPage = tabbarPage.Children[1];
                await NavigationService.GoBackAsync();
            }
        }
    }

    /// <summary>
    /// Holds one detail row; IsOptional marks a row that may be dropped when it has no value.
    /// </summary>
    public class AccountDetail
    {
        public string Key { get; set; }
        public object Value { get; set; }
        public bool IsOptional { get; set; }
        /// <summary>
        /// Returns null for an optional row whose value is null, and otherwise a one-entry
        /// dictionary. Example: Key "Balance", Value null, IsOptional false gives a dictionary with
        /// "Balance" mapped to null. A null Key makes the dictionary initializer throw.
        /// </summary>
        public Dictionary<string, object> GetItem()
        {
            if (IsOptional && Value == null) return null;
            return new Dictionary<string, object>() { { Key, Value } };
        }
    }
}
