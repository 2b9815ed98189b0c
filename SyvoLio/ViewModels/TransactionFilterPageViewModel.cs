/*
 * Drives a transaction filter page whose pickers for plan, status, type and a from/to date range
 * are seeded from ExtensionUtility.filterMetadata. SetData fills the bound properties and, when
 * ExtensionUtility.IsFromFilter is set, restores the last applied choices from
 * ApplicationStore.Properties under the keys "SelectedStatus", "SelectedType", "SelectedPlan",
 * "SelectedFromDate" and "SelectedToDate". Applying checks the date order, writes non-empty
 * choices back to those keys, saves them and navigates back. Dates travel as "MM/dd/yyyy" strings,
 * and the literal "mm/dd/yyyy" marks a date the user has not picked.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Microsoft.AppCenter.Crashes;
using Prism.AppModel;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using SyvoLio.Models;
using SyvoLio.Resources;
using SyvoLio.Services;
using SyvoLio.Utility;
using SyvoLio.Views;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace SyvoLio.ViewModels
{
    public class TransactionFilterPageViewModel : ViewModelBase
    {
        private readonly IApplicationStore ApplicationStore;
        private readonly IUserDialogs userDialogs;
        public TransactionFilterPage filterPage;


        /// <summary>
        /// The from and to pickers get the same bounds from SetData, the metadata's from and to
        /// dates, so neither can select outside the range the metadata covers.
        /// </summary>
        DateTime setFromMinimumDate;
        public DateTime SetFromMinimumDate
        {
            get { return setFromMinimumDate; }
            set { SetProperty(ref setFromMinimumDate, value); }
        }

        DateTime setToMinimumDate;
        public DateTime SetToMinimumDate
        {
            get { return setToMinimumDate; }
            set { SetProperty(ref setToMinimumDate, value); }
        }

        DateTime setFromMaximumDate;
        public DateTime SetFromMaximumDate
        {
            get { return setFromMaximumDate; }
            set { SetProperty(ref setFromMaximumDate, value); }
        }

        DateTime setToMaximumDate;
        public DateTime SetToMaximumDate
        {
            get { return setToMaximumDate; }
            set { SetProperty(ref setToMaximumDate, value); }
        }


        /// <summary>
        /// Holds plan display names, not plan values; SetData and the apply command translate
        /// between the two through filterMetadata.planName.
        /// </summary>
        List<string> planItemSource;
        public List<string> PlanItemSource
        {
            get { return planItemSource; }
            set { SetProperty(ref planItemSource, value); }
        }

        List<string> statusItemSource;
        public List<string> StatusItemSource
        {
            get { return statusItemSource; }
            set { SetProperty(ref statusItemSource, value); }
        }

        List<string> typeItemSource;
        public List<string> TypeItemSource
        {
            get { return typeItemSource; }
            set { SetProperty(ref typeItemSource, value); }
        }

        string selectedStatus;
        public string SelectedStatus
        {
            get { return selectedStatus; }
            set { SetProperty(ref selectedStatus, value); }
        }

        string selectedPlan;
        public string SelectedPlan
        {
            get { return selectedPlan; }
            set { SetProperty(ref selectedPlan, value); }
        }

        string selectedType;
        public string SelectedType
        {
            get { return selectedType; }
            set { SetProperty(ref selectedType, value); }
        }

        /// <summary>
        /// Either the "mm/dd/yyyy" placeholder or a date string that must match "MM/dd/yyyy"
        /// exactly, because SetData and the apply command read it with ParseExact and a mismatch
        /// throws a FormatException into their catch blocks.
        /// </summary>
        string selectedFromDate;
        public string SelectedFromDate
        {
            get { return selectedFromDate; }
            set { SetProperty(ref selectedFromDate, value); }
        }

        string selectedToDate;
        public string SelectedToDate
        {
            get { return selectedToDate; }
            set { SetProperty(ref selectedToDate, value); }
        }

        /// <summary>
        /// Picker value, kept apart from the string so an untouched picker still has a date to show
        /// while SelectedFromDate stays on the placeholder.
        /// </summary>
        DateTime fromDate;
        public DateTime FromDate
        {
            get { return fromDate; }
            set { SetProperty(ref fromDate, value); }
        }

        DateTime toDate;
        public DateTime ToDate
        {
            get { return toDate; }
            set { SetProperty(ref toDate, value); }
        }

        private DelegateCommand closeCommand;
        /// <summary>
        /// Back and Cancel share ExecuteCloseCommand, so both leave without writing anything to the
        /// store.
        /// </summary>
        public DelegateCommand BackClicked => closeCommand ?? (closeCommand = new DelegateCommand(async () => await ExecuteCloseCommand()));

        private DelegateCommand applyFilterCommand;
        public DelegateCommand ApplyFilterCommand => applyFilterCommand ?? (applyFilterCommand = new DelegateCommand(async () => await ExecuteApplyFilterCommand()));

        private DelegateCommand cancelFilterCommand;
        public DelegateCommand CancelFilterCommand => cancelFilterCommand ?? (cancelFilterCommand = new DelegateCommand(async () => await ExecuteCloseCommand()));

        private DelegateCommand clearFilterCommand;
        public DelegateCommand ClearFilterCommand => clearFilterCommand ?? (clearFilterCommand = new DelegateCommand(ExecuteClearCommand));

        /// <summary>
        /// -1 means no preselection; SetData sets these only while restoring, and IndexOf also
        /// yields -1 when the stored value is absent from the current list.
        /// </summary>
        public int SelectedStatusIndex = -1;
        public int SelectedPlanIndex = -1;
        public int SelectedTypeIndex = -1;
        public TransactionFilterPageViewModel(INavigationService navigationService, IRestService restService, IUserDialogs userDialogs, IPageDialogService pageDialogService, IApplicationStore applicationStore) :
                                            base(navigationService, restService, pageDialogService, userDialogs)
        {
            ApplicationStore = applicationStore;
            this.userDialogs = userDialogs;
        }

        public void SetData()
        {
            try
            {
                // Without metadata the range falls back to the last two years up to today, and
                // both picker values start at the range's upper end.
                SetFromMaximumDate = ExtensionUtility.filterMetadata?.to?.Date ?? DateTime.Now;
                SetFromMinimumDate = ExtensionUtility.filterMetadata?.from?.Date ?? DateTime.Now.AddYears(-2).Date;
                FromDate = ExtensionUtility.filterMetadata?.to?.Date ?? DateTime.Now;

                SetToMaximumDate = ExtensionUtility.filterMetadata?.to?.Date ?? DateTime.Now.Date;
                SetToMinimumDate = ExtensionUtility.filterMetadata?.from?.Date ?? DateTime.Now.AddYears(-2).Date;
                ToDate = ExtensionUtility.filterMetadata?.to?.Date ?? DateTime.Now;

                PlanItemSource = ExtensionUtility.filterMetadata?.planName?.Select(x => x.displayName)?.ToList();
                TypeItemSource = ExtensionUtility.filterMetadata?.type;
                StatusItemSource = ExtensionUtility.filterMetadata?.status;

                // The placeholders are set before the restore block so that a missing stored date
                // leaves the field marked as not chosen.
                SelectedToDate = "mm/dd/yyyy";
                SelectedFromDate = "mm/dd/yyyy";
                // Restoring happens only after an apply left IsFromFilter true; an apply with
                // nothing selected resets it, so this block is skipped.
                if (ExtensionUtility.IsFromFilter)
                {
                    if (ApplicationStore.Properties.ContainsKey("SelectedStatus"))
                    {
                        SelectedStatus = (string)ApplicationStore.Properties["SelectedStatus"];
                        SelectedStatusIndex = StatusItemSource?.IndexOf(SelectedStatus) ?? -1;
                    }
                    if (ApplicationStore.Properties.ContainsKey("SelectedType"))
                    {
                        SelectedType = (string)ApplicationStore.Properties["SelectedType"];
                        SelectedTypeIndex = TypeItemSource?.IndexOf(SelectedType) ?? -1;
                    }
                    if (ApplicationStore.Properties.ContainsKey("SelectedPlan"))
                    {
                        string plan = (string)ApplicationStore.Properties["SelectedPlan"];
                        // The store holds the plan's value, so it is mapped back to its display
                        // name; with no match SelectedPlan becomes null and its index stays -1.
                        SelectedPlan = ExtensionUtility.filterMetadata?.planName?.Where(x => x.value == plan)?.FirstOrDefault()?.displayName;
                        SelectedPlanIndex = PlanItemSource?.IndexOf(SelectedPlan) ?? -1;
                    }
                    if (ApplicationStore.Properties.ContainsKey("SelectedFromDate"))
                    {
                        SelectedFromDate = (string)ApplicationStore.Properties["SelectedFromDate"];
                        // A malformed stored date throws here, and the catch then skips the rest
                        // of the restore, including the to date.
                        FromDate = DateTime.ParseExact(SelectedFromDate, "MM/dd/yyyy", CultureInfo.InvariantCulture);
                        ExtensionUtility.IsStartFilterApplied = true;
                    }
                    if (ApplicationStore.Properties.ContainsKey("SelectedToDate"))
                    {
                        SelectedToDate = (string)ApplicationStore.Properties["SelectedToDate"];
                        ToDate = DateTime.ParseExact(SelectedToDate, "MM/dd/yyyy", CultureInfo.InvariantCulture);
                        ExtensionUtility.IsEndFilterApplied = true;
                    }

                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                Crashes.TrackError(ex.InnerException);
                Console.WriteLine(ex.StackTrace);
            }
        }
        /// <summary>
        /// On iOS a loading indicator covers the back navigation and is hidden once GoBackAsync
        /// completes.
        /// </summary>
        private async Task ExecuteCloseCommand()
        {
            if (Device.RuntimePlatform == "iOS")
            {
                userDialogs.ShowLoading();
            }
            await NavigationService.GoBackAsync();
            if (Device.RuntimePlatform == "iOS")
            {
                userDialogs.HideLoading();
            }
        }

        private void ExecuteClearCommand()
        {
            ClearTransactionFilter();
            // Resets the picker values to the same defaults SetData uses and puts both date
            // strings back on the placeholder.
            FromDate = ExtensionUtility.filterMetadata?.to?.Date ?? DateTime.Now;
            ToDate = ExtensionUtility.filterMetadata?.to?.Date ?? DateTime.Now;
            SelectedPlan = SelectedStatus = SelectedType = null;
            SelectedToDate = SelectedFromDate = "mm/dd/yyyy";
        }

        private async Task ExecuteApplyFilterCommand()
        {
            try
            {
                // The order check runs only when both dates are picked; for example from
                // 03/10/2023 and to 03/01/2023 shows the alert and returns before anything is
                // stored, leaving the page open.
                if (SelectedFromDate != "mm/dd/yyyy" && SelectedToDate != "mm/dd/yyyy")
                {
                    var fromdate = DateTime.ParseExact(SelectedFromDate, "MM/dd/yyyy", CultureInfo.InvariantCulture);
                    var todate = DateTime.ParseExact(SelectedToDate, "MM/dd/yyyy", CultureInfo.InvariantCulture);
                    if (fromdate > todate)
                    {
                        await PageDialogService.DisplayAlertAsync(AppResources.Alert, AppResources.Date_Compare_Msg, AppResources.Ok);
                        return;
                    }
                }
                // Set first and cleared below only if every field is empty, so any single choice
                // keeps the restore path in SetData active.
                ExtensionUtility.IsFromFilter = true;

                if (!string.IsNullOrEmpty(SelectedPlan))
                {
                    // Translates the chosen display name back to the plan value that SetData
                    // expects to find in the store.
                    string plan = ExtensionUtility.filterMetadata?.planName?.Where(x => x.displayName == SelectedPlan)?.FirstOrDefault()?.value;
                    ApplicationStore.Properties["SelectedPlan"] = plan;
                    plan = null;
                }

                // Keys for empty selections are neither written nor removed in this method.
                if (!string.IsNullOrEmpty(SelectedStatus))
                    ApplicationStore.Properties["SelectedStatus"] = SelectedStatus;
                if (!string.IsNullOrEmpty(SelectedType))
                    ApplicationStore.Properties["SelectedType"] = SelectedType;

                if (SelectedFromDate != "mm/dd/yyyy")
                    ApplicationStore.Properties["SelectedFromDate"] = SelectedFromDate;
                if (SelectedToDate != "mm/dd/yyyy")
                    ApplicationStore.Properties["SelectedToDate"] = SelectedToDate;

                if (string.IsNullOrEmpty(SelectedPlan) && string.IsNullOrEmpty(SelectedStatus) && string.IsNullOrEmpty(SelectedType) &&
                    SelectedFromDate == "mm/dd/yyyy" && SelectedToDate == "mm/dd/yyyy")
                {
                    ExtensionUtility.IsFromFilter = false;
                }

                // Properties are saved before navigating back, so the stored choices are persisted
                // when the page closes.
                await ApplicationStore.SavePropertiesAsync();

                if (Device.RuntimePlatform == "iOS")
                {
                    userDialogs.ShowLoading();
                }
                await NavigationService.GoBackAsync();
                if (Device.RuntimePlatform == "iOS")
                {
                    userDialogs.HideLoading();
                }

            }

            catch (Exception ex)
            {
                // Any failure, including a date parse error, is reported to App Center and logged,
                // and the page stays open.
                Crashes.TrackError(ex);
                Crashes.TrackError(ex.InnerException);
                Console.WriteLine(ex.StackTrace);
            }
        }

    }
}
