/*
 * Code-behind for a claim-entry form view. It formats and checks a dollar amount as the user
 * types, filters a provider suggestion list against the view model's providers, and clears each
 * field's error as its picker or entry changes. Next_Clicked validates the form and calls
 * ChangeExpenseLabel and CheckAttachments on the bound TabbarPageViewModel only when every frame
 * it checks still has the FrameBorderColor resource as its border. Frame border colours therefore
 * act as the form's validity state: a red border set by any handler blocks that call until another
 * handler resets it. Two nullable ClaimStatusService flags decide whether validation runs and how
 * many fields it covers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using SyvoLio.ViewModels;
using Xamarin.Forms.Xaml;
using SyvoLio.Services;
using Plugin.Toast.Abstractions;
using Plugin.FilePicker;
using Plugin.FilePicker.Abstractions;
using Xamarin.Essentials;
using SyvoLio.Models;
using SyvoLio.Resources;
using SyvoLio.Controls;

namespace SyvoLio.Views
{
    //SPF-954
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FileClaimPage : ContentView
    {
        /// <summary>
        /// Amount text without its leading dollar sign. It is set only in Amount_Unfocused and read
        /// by Next_Clicked, so it stays empty until the amount entry has lost focus once.
        /// </summary>
        string amount = string.Empty;
        public FileClaimPage()
        {
            // The item templates are built in code rather than in XAML. The provider list starts
            // hidden and opens only from the provider entry's focus, tap or text handlers.
            InitializeComponent();
            attachmentCollectionView.ItemTemplate = new DataTemplate(CreateAttachmentItem);
            providerListView.ItemTemplate = CreateProviderItemTemplate();
            frm_Provider.WidthRequest = App.screenWidth;
            providerListView.WidthRequest = App.screenWidth;
            providerListView.IsVisible = false;
            // Both date pickers are capped at the current moment, so a future day cannot be
            // picked. The from-date starts at today.
            fromDate.Date = DateTime.Today;

            fromDate.MaximumDate = DateTime.Now;
            toDate.MaximumDate = DateTime.Now;
        }
        private void Amount_Unfocused(object sender, FocusEventArgs e)
        {
            // Resetting the field first means a cleared or invalid entry leaves amount empty
            // rather than keeping an older value.
            amount = string.Empty;
            // Text with a decimal point is kept as typed, minus a leading '$'. For example,
            // "$12.5" gives amount "12.5", which Next_Clicked later rejects for having one decimal
            // digit.
            if (!string.IsNullOrEmpty(amountEntry.Text)
                && !string.IsNullOrWhiteSpace(amountEntry.Text)
                && amountEntry.Text.Contains('.'))
            {
                if (amountEntry.Text.Contains('$'))
                    amount = amountEntry.Text.Substring(1);
                else
                    amount = amountEntry.Text;
            }

            // A whole-dollar entry such as "$12" sets amount to "12". The entry is then rewritten
            // with two decimals and group separators ("{0:N}"), giving for example "$1,234.00"
            // under an en-US culture. The amount field itself keeps "12".
            if (!string.IsNullOrEmpty(amountEntry.Text)
                && !string.IsNullOrWhiteSpace(amountEntry.Text)
                && !amountEntry.Text.Contains('.')
                && (amountEntry.Text.Contains('$') && amountEntry.Text.Length > 1))
            {
                amount = amountEntry.Text.Substring(1);
                // To solve the rounding issue
                decimal value = Math.Round(Convert.ToDecimal(amount), 2);
                amountEntry.Text = AppResources.Dollar_symbol + string.Format("{0:N}", value);
            }
        }

        private void Amount_TextChanged(object sender, TextChangedEventArgs e)
        {
            // The first character typed into an empty entry gets a '$' prefix. Setting Text raises
            // this handler again with a non-empty old value, so the prefix is added only once.
            if ((e.OldTextValue == null || e.OldTextValue.Length == 0) && !string.IsNullOrEmpty(e.NewTextValue))
            {
                amountEntry.Text = "$" + e.NewTextValue;
            }
            // Any text longer than the lone '$' clears the amount error shown by Next_Clicked.
            if (amountEntry.Text?.Length > 1)
            {
                frm_Amount.BorderColor = (Color)Application.Current.Resources["FrameBorderColor"];
                lbl_AmountValidation.IsVisible = false;
            }
            if (e.NewTextValue != null && e.NewTextValue.Contains('.'))
            {
                // Removing the $ symbol from calculation
                var numberLength = e.NewTextValue.Substring(e.NewTextValue.IndexOf(".")).Length;
                if (numberLength > 3)
                {
                    amountEntry.Text = amountEntry.Text.Remove(e.NewTextValue.Length - 1, 1);
                }
            }
        }

        private void planPicker_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Choosing a plan clears the plan error and hides the provider list. It then asks the
            // view model to refresh its expense label.
            if (BindingContext is TabbarPageViewModel viewModel)
            {
                frm_Plans.BorderColor = (Color)Application.Current.Resources["FrameBorderColor"];
                lbl_AccountValidation.IsVisible = false;
                providerListView.IsVisible = false;
                viewModel.ChangeExpenseLabel();
            }
        }

        //SPF-1199
        private async void Next_Clicked(object sender, EventArgs e)
        {
            //SPF-1110
            if (ClaimStatusService.IsNonMandatory.HasValue
               && ClaimStatusService.IsNonMandatory.Value == true)
            {
                if (BindingContext is TabbarPageViewModel viewModel)
                {
                    viewModel.ChangeExpenseLabel();
                    await viewModel.CheckAttachments();
                }
            }
            else
            {
                // Index 0 counts as no choice here and for the payment and expense pickers. The
                // plan check is skipped when only the expense type is required.
                if (
                  (planPicker.SelectedItem == null
                  || planPicker.SelectedIndex == 0) &&
                   !(ClaimStatusService.IsOnlyExpenseTypeRequired.HasValue
                 && ClaimStatusService.IsOnlyExpenseTypeRequired.Value == true)
                 )
                {
                    frm_Plans.BorderColor = Color.Red;
                    lbl_AccountValidation.IsVisible = true;
                }
                // An amount containing a '.' must have exactly two digits after its last '.'.
                // "12.5" and "12.505" fail, while "12.50" passes. In expense-type-only mode the
                // frame still turns red, but no message is shown.
                if (
                      amount.Length > 0
                       && amount.LastIndexOf('.') >= 0
                      && amount.Substring(amount.LastIndexOf('.') + 1).Length != 2
                   )
                {
                    frm_Amount.BorderColor = Color.Red;
                    if (!(ClaimStatusService.IsOnlyExpenseTypeRequired.HasValue
                 && ClaimStatusService.IsOnlyExpenseTypeRequired.Value == true))
                    {
                        lbl_AmountValidation.Text = AppResources.Please_enter_valid_amount;
                        lbl_AmountValidation.IsVisible = true;
                    }
                }
                else if (amountEntry.Text == null || amountEntry.Text == AppResources.Dollar_symbol || amount == "0.00" || amount == "0")
                {
                    frm_Amount.BorderColor = Color.Red;
                    if (!(ClaimStatusService.IsOnlyExpenseTypeRequired.HasValue
                  && ClaimStatusService.IsOnlyExpenseTypeRequired.Value == true))
                    {
                        lbl_AmountValidation.Text = AppResources.Amount_validation;
                        lbl_AmountValidation.IsVisible = true;
                    }
                }
                if (!(ClaimStatusService.IsOnlyExpenseTypeRequired.HasValue
                 && ClaimStatusService.IsOnlyExpenseTypeRequired.Value == true))
                {
                    // The date frames are reset before being rechecked, so an earlier date error
                    // does not persist once the dates are corrected.
                    frm_fromDate.BorderColor = frm_toDate.BorderColor = (Color)Application.Current.Resources["FrameBorderColor"];
                    lbl_DateValidation.IsVisible = false;
                    if (string.IsNullOrWhiteSpace(fromDate.Date.ToString()) || fromDate.Date.Date == DateTime.MinValue)
                    {
                        frm_fromDate.BorderColor = (Color)Application.Current.Resources["FrameBorderColor"];
                    }
                    else if (fromDate.Date.Date > DateTime.Now.Date)
                    {
                        frm_fromDate.BorderColor = Color.Red;
                        lbl_DateValidation.Text = AppResources.Invalid_expense_date;
                        lbl_DateValidation.IsVisible = true;
                    }
                    if (string.IsNullOrWhiteSpace(toDate.Date.ToString()) || toDate.Date.Date == DateTime.MinValue)
                    {
                        frm_toDate.BorderColor = (Color)Application.Current.Resources["FrameBorderColor"];
                    }
                    else if (toDate.Date.Date > DateTime.Now.Date)
                    {
                        frm_toDate.BorderColor = Color.Red;
                        lbl_DateValidation.Text = AppResources.Invalid_expense_date;
                        lbl_DateValidation.IsVisible = true;
                    }
                    // A from-date later than the to-date marks both frames and replaces any
                    // earlier date message with the range message.
                    if (fromDate.Date.Date > toDate.Date.Date)
                    {
                        frm_fromDate.BorderColor = Color.Red;
                        frm_toDate.BorderColor = Color.Red;
                        lbl_DateValidation.Text = AppResources.Invalid_date_message;
                        lbl_DateValidation.IsVisible = true;
                    }
                }


                // Dependet text validation
                if (!(ClaimStatusService.IsOnlyExpenseTypeRequired.HasValue
                  && ClaimStatusService.IsOnlyExpenseTypeRequired.Value == true)
                    )
                {
                    // Whitespace-only or empty provider text marks the provider frame red and
                    // closes the suggestion list.
                    if (string.IsNullOrWhiteSpace(providerEntry.Text))
                    {
                        frm_Provider.BorderColor = Color.Red;
                        lbl_ProviderValidation.Text = AppResources.Provider_validation;
                        lbl_ProviderValidation.IsVisible = true;
                        providerListView.IsVisible = false;
                    }
                    else if (string.IsNullOrEmpty(providerEntry.Text))
                    {
                        frm_Provider.BorderColor = Color.Red;
                        lbl_ProviderValidation.Text = AppResources.Provider_validation;
                        lbl_ProviderValidation.IsVisible = true;
                        providerListView.IsVisible = false;
                    }
                }
                if (!(ClaimStatusService.IsOnlyExpenseTypeRequired.HasValue
                  && ClaimStatusService.IsOnlyExpenseTypeRequired.Value == true)
                    )
                {
                    // The payment picker is required only when more than the expense type is
                    // required.
                    if (paymentPicker.SelectedItem == null
                      || paymentPicker.SelectedIndex == 0)
                    {
                        frm_payment.BorderColor = Color.Red;
                        lbl_PaymentValidation.Text = AppResources.Payment_validation;
                        lbl_PaymentValidation.IsVisible = true;
                    }
                }
                //Expense Validation
                if (expensePicker.SelectedItem == null
                  || expensePicker.SelectedIndex == 0)
                {
                    frm_claim.BorderColor = Color.Red;
                    lbl_ClaimValidation.Text = AppResources.Expense_validation;
                    lbl_ClaimValidation.IsVisible = true;
                }

                if (BindingContext is TabbarPageViewModel viewModel)
                {
                    if (ClaimStatusService.IsOnlyExpenseTypeRequired.HasValue
                        && ClaimStatusService.IsOnlyExpenseTypeRequired.Value == true)
                    {
                        // In expense-type-only mode the gate ignores the amount and date frames.
                        // The plan frame can still block it if the expense or payment picker focus
                        // handlers turned it red.
                        if (frm_claim.BorderColor == (Color)Application.Current.Resources["FrameBorderColor"]
                        && frm_payment.BorderColor == (Color)Application.Current.Resources["FrameBorderColor"]
                        && frm_Provider.BorderColor == (Color)Application.Current.Resources["FrameBorderColor"]
                        && frm_Plans.BorderColor == (Color)Application.Current.Resources["FrameBorderColor"]
                       )
                        {
                            viewModel.ChangeExpenseLabel();
                            await viewModel.CheckAttachments();
                        }
                    }
                    else
                    {
                        // Full mode proceeds only if none of the seven frames has been marked red
                        // by this method or left red by an earlier check.
                        if (frm_fromDate.BorderColor == (Color)Application.Current.Resources["FrameBorderColor"]
                        && frm_toDate.BorderColor == (Color)Application.Current.Resources["FrameBorderColor"]
                        && frm_claim.BorderColor == (Color)Application.Current.Resources["FrameBorderColor"]
                        && frm_Amount.BorderColor == (Color)Application.Current.Resources["FrameBorderColor"]
                        && frm_Provider.BorderColor == (Color)Application.Current.Resources["FrameBorderColor"]
                        && frm_payment.BorderColor == (Color)Application.Current.Resources["FrameBorderColor"]
                        && frm_Plans.BorderColor == (Color)Application.Current.Resources["FrameBorderColor"]
                       )
                        {
                            viewModel.ChangeExpenseLabel();
                            await viewModel.CheckAttachments();
                        }
                    }
                }
            }
        }

        public void ClearValidationFields()
        {
            // Puts every frame back to its normal border and hides every validation label, the
            // plan-year frame and the provider list. The attachment border returns to its grey
            // colour.
            frm_Plans.BorderColor = (Color)Application.Current.Resources["FrameBorderColor"];
            frm_claim.BorderColor = (Color)Application.Current.Resources["FrameBorderColor"];
            frm_Amount.BorderColor = (Color)Application.Current.Resources["FrameBorderColor"];
            frm_Provider.BorderColor = (Color)Application.Current.Resources["FrameBorderColor"];
            frm_fromDate.BorderColor = (Color)Application.Current.Resources["FrameBorderColor"];
            frm_toDate.BorderColor = (Color)Application.Current.Resources["FrameBorderColor"];
            frm_payment.BorderColor = (Color)Application.Current.Resources["FrameBorderColor"];
            pancake_Attachment.Border.Color = Color.FromHex("cccccc");

            lbl_AccountValidation.IsVisible = false;
            lbl_AmountValidation.IsVisible = false;
            lbl_ClaimValidation.IsVisible = false;
            lbl_ProviderValidation.IsVisible = false;
            lbl_PaymentValidation.IsVisible = false;
            lbl_DateValidation.IsVisible = false;
            frm_planYear.IsVisible = false;
            providerListView.IsVisible = false;
            lbl_AttachmentValidation.IsVisible = false;
        }
        private void SearchBar_OnTextChanged(object sender, TextChangedEventArgs e)
        {
            // Any edit opens the list at 100 units tall inside BeginRefresh and EndRefresh. It
            // grows to 150 when the full provider source has more than five entries, whatever the
            // filter matches.
            frm_Provider.WidthRequest = App.screenWidth;
            providerListView.WidthRequest = App.screenWidth;
            providerListView.IsVisible = true;
            providerListView.BeginRefresh();
            providerListView.HeightRequest = 100;

            var viewModel = BindingContext as TabbarPageViewModel;
            if (viewModel != null && e.NewTextValue != null)
            {
                var dataFountData = viewModel.ProviderItemSource;
                if (dataFountData != null && dataFountData.Count > 0)
                {
                    // Any typed text clears the provider error set by Next_Clicked.
                    if (e.NewTextValue.Count() > 0)
                    {
                        frm_Provider.BorderColor = (Color)Application.Current.Resources["FrameBorderColor"];
                        lbl_ProviderValidation.IsVisible = false;
                    }

                    try
                    {
                        // Matching is a case-insensitive substring test on the provider name. For
                        // example, "clin" matches a provider named "City Clinic".
                        var providerResult = dataFountData.Where(i => i.name.ToLower().Contains(e.NewTextValue.ToLower())).ToList();

                        // Blank or whitespace text shows the whole provider list instead of a
                        // filtered one.
                        if (string.IsNullOrWhiteSpace(e.NewTextValue))
                        {
                            providerListView.IsVisible = true;
                            providerListView.ItemsSource = dataFountData;
                        }
                        else
                        {
                            // No match, or a first match with an empty name, hides the list rather
                            // than showing an empty one.
                            if ((providerResult?.FirstOrDefault()?.name.Length ?? 0) == 0)
                            {
                                providerListView.IsVisible = false;
                            }
                            else
                            {
                                providerListView.ItemsSource = dataFountData.Where(i => i.name.ToLower().Contains(e.NewTextValue.ToLower()));
                            }
                        }
                    }
                    catch (Exception exe)
                    {
                        // A failure during filtering hides the list and reports both the exception
                        // and its inner exception to App Center Crashes.
                        providerListView.IsVisible = false;
                        Microsoft.AppCenter.Crashes.Crashes.TrackError(exe);
                        Microsoft.AppCenter.Crashes.Crashes.TrackError(exe.InnerException);
                    }
                }
                else
                {
                    // With no providers loaded there is nothing to suggest, so the list stays
                    // hidden.
                    providerListView.IsVisible = false;
                }
                if (dataFountData != null && dataFountData.Count > 5)
                    providerListView.HeightRequest = 150;
            }

            providerListView.EndRefresh();
        }

        private void ListView_OnItemTapped(object sender, ItemTappedEventArgs e)
        {
            frm_Provider.WidthRequest = App.screenWidth;

            // The tapped row's name becomes the provider text, which satisfies the provider check
            // in Next_Clicked.
            var selectedProvider = (Provider)e.Item;
            var name = selectedProvider.name;
            providerEntry.Text = name;
            providerListView.IsVisible = false;
            frm_Provider.BorderColor = (Color)Application.Current.Resources["FrameBorderColor"];
            lbl_ProviderValidation.IsVisible = false;

            ((ListView)sender).SelectedItem = null;
        }

        // SPF-1218 showing mileage popup per SPO-97
        private void expensePicker_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Index 0 is skipped as no choice. The mileage popup opens only for an expense type
            // whose name is exactly "Medical Mileage", compared case-sensitively.
            if (expensePicker.SelectedIndex > 0)
            {
                var selectedExpenese = (sender as Picker).SelectedItem as ExpenseType;
                if (!string.IsNullOrEmpty(selectedExpenese.name) && selectedExpenese.name.Equals("Medical Mileage")
                    && BindingContext is TabbarPageViewModel viewModel)
                {
                    viewModel.MileagePopup();
                }
            }
            if (BindingContext is TabbarPageViewModel tViewModel)
            {
                // Any change of expense type clears the expense error, including a change back to
                // index 0.
                frm_claim.BorderColor = (Color)Application.Current.Resources["FrameBorderColor"];
                lbl_ClaimValidation.IsVisible = false;
            }
        }

        private void ExpensePicker_Tapped(object sender, EventArgs e)
        {
            // Tapping the expense picker with no expense types loaded shows an alert instead of an
            // empty picker.
            if (BindingContext is TabbarPageViewModel viewModel && 
                (viewModel?.ExpensesItemSource == null || viewModel?.ExpensesItemSource?.Count == 0))
            {
                viewModel.ShowAlert("No data found");
            }
        }
        private void Handle_Tapped(object sender, EventArgs e)
        {
            ClearPopup();
        }

        public void ClearPopup()
        {
            // The tooltip effect on the info icon is switched off and back on, only when it is
            // attached, and it stays enabled afterward.
            if (TooltipEffect.GetHasTooltip(attachmentInfoIcon))
            {
                TooltipEffect.SetHasTooltip(attachmentInfoIcon, false);
                TooltipEffect.SetHasTooltip(attachmentInfoIcon, true);
            }
        }
        private void AddAttachment_Tapped(object sender, EventArgs e)
        {
            // The attachment border goes back to its normal grey and its error is hidden. The
            // scroll that centres the attachment area is not awaited, so this handler returns
            // while the scroll runs.
            pancake_Attachment.Border.Color = Color.FromHex("cccccc");
            sclvw_Main.ScrollToAsync(pancake_Attachment, ScrollToPosition.Center, true);
            lbl_AttachmentValidation.IsVisible = false;
        }

        private void providerEntry_Focused(object sender, FocusEventArgs e)
        {
            // Focusing the provider entry shows the full unfiltered provider list. Filtering
            // starts once text changes.
            if (BindingContext is TabbarPageViewModel viewModel)
            {
                providerListView.ItemsSource = viewModel.ProviderItemSource;
            }
            providerListView.WidthRequest = App.screenWidth;
            providerListView.IsVisible = true;

        }

        private void providerEntry_Unfocused(object sender, FocusEventArgs e)
        {
            // Leaving the entry hides the suggestions. ListView_OnItemTapped also hides them after
            // a pick.
            providerListView.IsVisible = false;
        }

        private void expensePicker_Focused(object sender, FocusEventArgs e)
        {
            // Opening the expense picker before any plan is chosen (index -1) flags the plan field
            // at once. Only a later plan selection clears that flag.
            if (planPicker.SelectedIndex < 0)
            {
                frm_Plans.BorderColor = Color.Red;
                lbl_AccountValidation.IsVisible = true;
            }
        }

        private void paymentPicker_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (BindingContext is TabbarPageViewModel viewModel)
            {
                // Choosing a payment clears the payment error set by Next_Clicked.
                frm_payment.BorderColor = (Color)Application.Current.Resources["FrameBorderColor"];
                lbl_PaymentValidation.IsVisible = false;
            }
        }

        private void paymentPicker_Focused(object sender, FocusEventArgs e)
        {
            // This applies the same plan-first check as expensePicker_Focused, when the payment
            // picker opens.
            if (planPicker.SelectedIndex < 0)
            {
                frm_Plans.BorderColor = Color.Red;
                lbl_AccountValidation.IsVisible = true;
            }
        }

        private void providerEntry_Tapped(object sender, EventArgs e)
        {
            if (BindingContext is TabbarPageViewModel viewModel)
            {
                // Tapping the provider entry reopens the full list, as when the entry gains focus.
                providerListView.ItemsSource = viewModel.ProviderItemSource;
            }
            providerListView.WidthRequest = App.screenWidth;
            providerListView.IsVisible = true;
        }

        ~FileClaimPage()
        {
            // Runs at finalization and detaches providerEntry_Unfocused from this view's own
            // Focused event.
            Focused -= providerEntry_Unfocused;
        }
    }
}
