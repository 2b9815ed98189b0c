/*
 * Code-behind for a feedback form: it caps the message editor at 1000 characters and shows how
 * many remain. On submit, it either marks an empty message in red or hands off to the bound view
 * model's SubmitMethod. The appearing and disappearing overrides set a shared static flag in
 * ExtensionUtility while the page is on screen.
 */
using SyvoLio.ViewModels;
using Prism.AppModel;
using Prism.Navigation;
using Microsoft.AppCenter.Crashes;
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SyvoLio.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FeedbackPage : ContentPage
    {
        public FeedbackPage()
        {
            InitializeComponent();

        }

        private void MsgEditorTextChanged(object sender, TextChangedEventArgs e)
        {
            Editor Editorview = (Editor)sender;

            if (!string.IsNullOrEmpty(Editorview.Text))
            {
                if (Editorview.Text.Length > 1000)
                {
                    // Remove(1000) keeps the first 1000 characters, and assigning Text raises
                    // TextChanged again, so the handler reruns on the trimmed text and takes the
                    // else branch: 1005 characters become 1000 and the counter shows "0 ".
                    msgEditor.Text = Editorview.Text.Remove(1000);
                }
                else
                {
                    // A non-empty entry clears the error label and red border set on submit; 640
                    // characters show "360 " remaining.
                    lblMsg.IsVisible = false;
                    frmMsg.BorderColor = Color.FromHex("#E2E2E2");
                    remainingCharSpan.Text = $"{(1000 - Editorview.Text.Length).ToString()} ";
                }
            }
            else
            {
                remainingCharSpan.Text = $"{1000.ToString()} ";
                msgEditor.Placeholder = SyvoLio.Resources.AppResources.Enter_your_questions_message;
            }
        }

        public async void FeedBackSubmitTapped(object sender, EventArgs e)
        {
            try
            {
                // Validation reads MsgBody from the view model bound as BindingContext, not the
                // editor text directly.
                FeedbackPageViewModel viewModel = this.BindingContext as FeedbackPageViewModel;
                bool isMsgValid = true;
                if (string.IsNullOrEmpty(viewModel.MsgBody) || msgEditor.Text.Length < 0)
                {
                    frmMsg.BorderColor = Color.Red;
                    lblMsg.IsVisible = true;
                    isMsgValid = false;
                }
                if(isMsgValid)
                    await viewModel.SubmitMethod();
                viewModel = null;
            }
            catch(Exception ex)
            {
                System.Console.WriteLine(ex.StackTrace);
                // Errors go to App Center instead of propagating, since an async void handler
                // cannot pass them to its caller.
                Crashes.TrackError(ex);
                Crashes.TrackError(ex.InnerException);
                return;
            }
        }
        protected override void OnAppearing()
        {
            Utility.ExtensionUtility.isMasterPageOpened = true;
            base.OnAppearing();
        }
        protected override void OnDisappearing()
        {
            Utility.ExtensionUtility.isMasterPageOpened = false;
            base.OnDisappearing();
        }
    }
}
