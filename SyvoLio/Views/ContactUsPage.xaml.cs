/*
 * Code-behind for a contact form that checks the account picker, the type picker and the message
 * body before asking its view model to submit. Each missing field turns its frame border red and
 * shows its error label, and submission runs only when all three checks pass. Exceptions are
 * written to the console and reported to App Center Crashes.
 */
using SyvoLio.Resources;
using SyvoLio.ViewModels;
using Microsoft.AppCenter.Crashes;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SyvoLio.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ContactUsPage : ContentPage
    {
        public ContactUsPage()
        {
            InitializeComponent();

            msgeditor.TextChanged += MsgEditorTextChanged;

        }

        async void SubmitButton_Clicked(object sender, EventArgs e)
        {
            try
            {
                // Starts true and is cleared by any failed check, so every check still runs and
                // all invalid fields are marked at once.
                bool Success = true;

                var viewModel = BindingContext as ContactUsPageViewModel;

                // SelectedIndex is -1 when nothing is picked.
                if (accountPicker.SelectedIndex < 0)
                {
                    //account type is null

                    frmAccount.BorderColor = Color.Red;
                    lblAccount.IsVisible = true;
                    Success = false;
                }

                if (typePicker.SelectedIndex < 0)
                {
                    //transaction type is null

                    frmType.BorderColor = Color.Red;
                    lblType.IsVisible = true;
                    Success = false;
                }

                // The message text is read from the view model's MsgBody, where null or empty
                // counts as missing.
                if (string.IsNullOrEmpty(viewModel.MsgBody) || msgeditor.Text.Length < 0)
                {
                    //message body is null

                    frmMsg.BorderColor = Color.Red;
                    lblMsg.IsVisible = true;
                    Success = false;
                }

                if (Success)
                {
                    if (BindingContext is ContactUsPageViewModel vm)
                        await vm.SubmitMethod();
                }

                
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.StackTrace);
                Crashes.TrackError(ex);
                Crashes.TrackError(ex.InnerException);
            }
        }

        /// <summary>
        /// Runs on the account picker's focus event and disables the type picker while no account
        /// is selected.
        /// </summary>
        async void OnAccountPickerTapped(object sender, FocusEventArgs e)
        {
            if (accountPicker.SelectedIndex < 0)
            {
                //account type is null

                typePicker.IsEnabled = false;
                frmAccount.BorderColor = Color.Red;
                lblAccount.Text = AppResources.Please_select_Account_type;

                await DisplayAlert(AppResources.Warning, AppResources.Please_select_Account_type, AppResources.Ok);
                // Because of the await, the label appears only after the alert is dismissed.
                lblAccount.IsVisible = true;
                
            }
        }
    }
}
