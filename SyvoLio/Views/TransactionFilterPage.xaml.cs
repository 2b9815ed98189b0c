using SyvoLio.Utility;
using SyvoLio.ViewModels;
using System;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;

namespace SyvoLio.Views {

    /// <summary>
    /// This represents transaction filter page.
    /// </summary>
    public partial class TransactionFilterPage : ContentPage {

        public TransactionFilterPage() {
            InitializeComponent();
            On<iOS>().SetUseSafeArea(true);
        }

        #region Event Handlers

        /// <summary>
        /// Method to handle onAppearing event.
        /// </summary>
        protected override void OnAppearing() {
            // The BindingContext must be a TransactionFilterPageViewModel. Any other value makes
            // viewModel null, and the next line then throws.
            TransactionFilterPageViewModel viewModel = BindingContext as TransactionFilterPageViewModel;
            // The view model gets this page every time the page appears, before SetData runs.
            viewModel.filterPage = this;
            viewModel.SetData();
            // Only positive stored indexes are pushed to the pickers. A value of 0 or below leaves
            // whatever selection the picker already has.
            if (viewModel.SelectedStatusIndex > 0) {
                statusPicker.SelectedIndex = viewModel.SelectedStatusIndex;
            }
            if (viewModel.SelectedTypeIndex > 0) {
                typePicker.SelectedIndex = viewModel.SelectedTypeIndex;
            }
            if (viewModel.SelectedPlanIndex > 0) {
                planPicker.SelectedIndex = viewModel.SelectedPlanIndex;
            }
            base.OnAppearing();
        }

        /// <summary>
        /// Method to handle the event that to date has been selected.
        /// </summary>
        private void toDate_DateSelected(object sender, DateChangedEventArgs e) {
            TransactionFilterPageViewModel viewModel = BindingContext as TransactionFilterPageViewModel;
            // The date is recorded only when the picker has a date set or the end filter is
            // already applied. Otherwise the selection leaves SelectedToDate unchanged.
            if (toDate.IsDateSet || ExtensionUtility.IsEndFilterApplied) {
                // The parts are joined with a literal "/" so the separator never follows the
                // culture. For example, month 3 and day 5 give "03/05/" followed by the four-digit
                // year.
                viewModel.SelectedToDate = e.NewDate.ToString("MM") + "/" + e.NewDate.ToString("dd") + "/" + e.NewDate.ToString("yyyy");
            }
        }

        /// <summary>
        /// Method to handle the event that from date has been selected.
        /// </summary>
        private void fromDate_DateSelected(object sender, DateChangedEventArgs e) {
            TransactionFilterPageViewModel viewModel = BindingContext as TransactionFilterPageViewModel;
            if (fromDate.IsDateSet || ExtensionUtility.IsStartFilterApplied) {
                // Same rule and format as the to date, but gated by IsStartFilterApplied.
                viewModel.SelectedFromDate = e.NewDate.ToString("MM") + "/" + e.NewDate.ToString("dd") + "/" + e.NewDate.ToString("yyyy");
            }
        }

        /// <summary>
        /// Method to handle tap on entire to date area. 
        /// </summary>
        private void ToDateGridTapped(object sender, EventArgs args) {
            // Focusing the picker makes a tap anywhere in the area open it.
            toDate.Focus();
        }

        /// <summary>
        /// Method to handle tap on the entire from date area.
        /// </summary>
        private void FromDateGridTapped(object sender, EventArgs args) {
            fromDate.Focus();
        }

        /// <summary>
        /// Method to handle the event that control has been unfocused.
        /// </summary>
        private void toDate_Unfocused(object sender, FocusEventArgs e) {
            TransactionFilterPageViewModel viewModel = BindingContext as TransactionFilterPageViewModel;
            // Unlike DateSelected, this ignores IsEndFilterApplied and formats through the view
            // model's DateFormat.
            if (toDate.IsDateSet) viewModel.SelectedToDate = viewModel.DateFormat(toDate.Date);
        }

        /// <summary>
        /// Method to handle the event that control has been unfocused.
        /// </summary>
        private void fromDate_Unfocused(object sender, FocusEventArgs e) {
            TransactionFilterPageViewModel viewModel = BindingContext as TransactionFilterPageViewModel;
            if (fromDate.IsDateSet) viewModel.SelectedFromDate = viewModel.DateFormat(fromDate.Date);
        }

        #endregion Event Handlers
    }
}
