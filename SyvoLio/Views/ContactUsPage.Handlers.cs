/*
 * Handles the contact page's input events. The message is capped at 1000 characters with a
 * remaining-count display, and each field's error label and red border clear once it gets a value.
 * Choosing an account enables the type picker and asks the bound view model to load type labels.
 * Submitting flags every empty field in red, then passes the editor text to the view model's
 * submit command. The shared ExtensionUtility flag is set while the page is shown.
 */
using System;
using SyvoLio.Resources;
using SyvoLio.Utility;
using SyvoLio.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SyvoLio.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ContactUsPage : ContentPage
    {
        private void MsgEditorTextChanged(object sender, TextChangedEventArgs e)
        {
            var editor = (Editor)sender;
            if (!string.IsNullOrEmpty(editor.Text))
            {
                // Writing the trimmed text back to msgeditor raises this handler again, and that
                // second pass updates the counter; for example, 1003 characters are cut to 1000
                // and the counter shows "0 ".
                if (editor.Text.Length > 1000)
                    msgeditor.Text = editor.Text.Remove(1000);
                else
                {
                    lblMsg.IsVisible = false;
                    frmMsg.BorderColor = Color.FromHex("#E2E2E2");
                    remainingCharSpan.Text = $"{(1000 - editor.Text.Length).ToString()} ";
                }
            }
            else
            {
                // Empty or null text resets the counter to the full 1000 and restores the
                // placeholder.
                remainingCharSpan.Text = $"{(1000).ToString()} ";
                msgeditor.Placeholder = AppResources.Enter_your_questions_message;
            }
        }

        private void AccountPickerSelectedIndexChanged(object sender, EventArgs e)
        {
            var viewModel = this.BindingContext as ContactUsPageViewModel;
            if (viewModel != null && accountPicker.SelectedIndex > -1)
            {
                typePicker.IsEnabled = true;
                lblAccount.IsVisible = false;
                frmAccount.BorderColor = Color.FromHex("#E2E2E2");
                viewModel.LoadTypeLabel();
            }
        }

        private void TypePickerSelectedIndexChanged(object sender, EventArgs e)
        {
            if (typePicker.SelectedIndex > -1)
            {
                lblType.IsVisible = false;
                frmType.BorderColor = Color.FromHex("#E2E2E2");
            }
        }

        public async void SubmitTapped(object sender, EventArgs e)
        {
            // These checks are independent, so all missing fields are flagged in one tap; whether
            // anything is sent is left to the command's CanExecute.
            if (accountPicker.SelectedItem == null)
            {
                lblAccount.IsVisible = true;
                frmAccount.BorderColor = Color.Red;
            }

            if (typePicker.SelectedItem == null)
            {
                lblType.IsVisible = true;
                frmType.BorderColor = Color.Red;
            }

            if (string.IsNullOrEmpty(msgeditor.Text))
            {
                lblMsg.IsVisible = true;
                frmMsg.BorderColor = Color.Red;
            }

            var viewModel = this.BindingContext as ContactUsPageViewModel;
            if (viewModel.SubmitCommand.CanExecute(null))
            {
                // MsgBody is set just before Execute so the command uses the editor's current
                // text.
                viewModel.MsgBody = msgeditor.Text;
                viewModel.SubmitCommand.Execute(null);
            }
        }

        private async void TypePickerFocused(object sender, FocusEventArgs e)
        {
            var viewModel = this.BindingContext as ContactUsPageViewModel;
            viewModel.LoadTypeLabel();
        }

        protected override void OnAppearing()
        {
            ExtensionUtility.isMasterPageOpened = true;
            base.OnAppearing();
        }

        protected override void OnDisappearing()
        {
            // Cleared here so the flag is true only between this page's appearing and
            // disappearing.
            ExtensionUtility.isMasterPageOpened = false;
            base.OnDisappearing();
        }
    }
}
