/*
 * Handles the side menu page's events. When the menu opens, it clears a popup on the claim tab and
 * moves the employer picker to the currently selected employer. When the user changes the picker,
 * dashboard data reloads for that choice. Other handlers open the terms and privacy pages, return
 * the tab bar to its first tab, open or close the picker, and tie a "CloseMasterPage" message
 * subscription to appearing and disappearing. MasterPageChanged sets isPickerChangedByApp before
 * it moves the picker, and EmployeePickerChanged uses that flag to skip the reload.
 */
using System;
using System.Net.Http;
using SyvoLio.Interfaces;
using SyvoLio.Utility;
using SyvoLio.ViewModels;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Newtonsoft.Json;
using Prism.Common;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Device = Xamarin.Forms.Device;

namespace SyvoLio.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MasterPage : MasterDetailPage, IViewEvent
    {
        /// <summary>
        /// Set to true just before code assigns companyPicker.SelectedIndex, so the change event
        /// that follows is treated as the app's own and is not reloaded.
        /// </summary>
        private bool isPickerChangedByApp = false;

        void MasterPageChanged(object sender, EventArgs e)
        {
             try
             {
            var masterPage = sender as MasterPage;
            // The chain matches only when the second tab's current page is a ContentPage whose
            // StackLayout has a FileClaimPage as its first child; Children[1] and Children[0] are
            // indexed directly, so missing children throw into the catch below.
            if (masterPage.IsPresented
                && (Detail as NavigationPage)?.CurrentPage is TabbarPage tabbedPage
                && (tabbedPage.Children[1] as NavigationPage)?.CurrentPage is ContentPage contentPage
                && (contentPage.Content as StackLayout)?.Children[0] is FileClaimPage fileClaimPage)
            {
                fileClaimPage.ClearPopup();
            }

            if (BindingContext is MasterPageViewModel viewmodel && viewmodel.SwitchEmployerIsVisible)
            {
                Console.Write(companyPicker.SelectedIndex);

                // If the employer name is not in the list, IndexOf gives -1 and index 0 is used
                // instead; for example, with list [A, B, C] and employer "B", the target index is
                // 1.
                var selectedEmployerindex = viewmodel.ChangeCompanyList.IndexOf(ExtensionUtility.selectedEmployer.employerName);

                // The picker moves only when it has no selection or shows a different index, so
                // the app does not raise needless change events.
                if (companyPicker.SelectedIndex == -1 || companyPicker.SelectedIndex != (selectedEmployerindex >= 0 ? selectedEmployerindex : 0))
                {
                    isPickerChangedByApp = true;
                    companyPicker.SelectedIndex = selectedEmployerindex >= 0 ? selectedEmployerindex : 0;
                }
            }
                }
                catch (Exception ex)
                {
                    // Errors are reported to App Center with the stack trace attached as text, and
                    // are not rethrown.
                    Crashes.TrackError(ex, null, ErrorAttachmentLog.AttachmentWithText(ex.StackTrace, DateTime.Now.ToLongDateString()));
                }
        }

        async void EmployeePickerChanged(object sender, EventArgs e)
        {
            // A change made by the app only clears the flag in the else branch; only user changes
            // reach the reload.
            if (isPickerChangedByApp == false)
            {
            try
            { 
                var picker = sender as Picker;
                // A reload needs a real selection and more than one employer in the list.
                if(picker.SelectedIndex >= 0 && picker.SelectedItem != null && picker.ItemsSource.Count >1)
                {
                    // The selected picker string is passed on as the id for CallAllApi.
                    string selectedId = (string)picker.SelectedItem;

                    // Ensure we are on the expected dashboard page
                    if (Application.Current.MainPage is MasterPage masterpage
                    && masterpage.Detail is Xamarin.Forms.NavigationPage navigationPage
                    && navigationPage.CurrentPage is TabbarPage tabbarPage)
                    {
                        //Refresh transaction data when user goes back to dashboard
                          ExtensionUtility.transactions = null;

                        MasterDetailPage mdp = (Xamarin.Forms.Application.Current.MainPage as MasterDetailPage);
                        // Closes the menu before the reload is awaited.
                        mdp.IsPresented = false;

                        TabbarPageViewModel viewmodel = tabbarPage.BindingContext as TabbarPageViewModel;

                        // Because this is an async void handler, a failure here is caught only by
                        // the catch below.
                        await viewmodel.CallAllApi(selectedId);
                    }
                }
               }   catch (Exception ex) {
                     Console.WriteLine(ex.StackTrace);
                     Microsoft.AppCenter.Crashes.ErrorAttachmentLog[] attachmentList = { Microsoft.AppCenter.Crashes.ErrorAttachmentLog.AttachmentWithText(ex.StackTrace, DateTime.Now.ToLongDateString()) };


                     Crashes.TrackError(ex, null, attachmentList);
                 }

            } else
            {
                isPickerChangedByApp = false;
            }
            
        }

        public void TermsofuseTapped(object sender, EventArgs e)
        {
            Device.OpenUri(new Uri("https://www.benefitsportal.example/termsofuse-ma"));
        }

        public void PrivacyStatement_Tapped(object sender, EventArgs e)
        {
            Device.OpenUri(new Uri("https://www.benefitsportal.example/privacystatement-ma"));
        }

        private void HomeImageTapped(object sender, EventArgs e)
        {
            // The menu closes before the tab bar is checked.
            IsPresented = false;

            //normal scenario
            if ((Xamarin.Forms.Application.Current.MainPage as MasterPage)?.Detail is NavigationPage naviPage && naviPage.CurrentPage is TabbarPage tabarPage)
            {
                var currentpage = tabarPage.CurrentPage;
                var index = tabarPage.Children.IndexOf(currentpage);
                if(index != 0)
                {
                    tabarPage.CurrentPage = tabarPage.Children[0];
                }

            }
            else
            {
                // On iOS, when the transaction filter page sits above the tab bar, the root tab
                // bar is switched to its first tab; the filter page itself stays on the stack.
                if (Device.RuntimePlatform == Device.iOS)
                {
                    //show filter page
                    if (Xamarin.Forms.Application.Current.MainPage is MasterPage rootMasterPage
                        && rootMasterPage.Detail is NavigationPage naviPage2
                        && naviPage2.CurrentPage is TransactionFilterPage
                        && naviPage2.RootPage is TabbarPage rootTabarPage) {
                        var currentpage = rootTabarPage.CurrentPage;
                        var index = rootTabarPage.Children.IndexOf(currentpage);
                        if (index != 0)
                        {
                            rootTabarPage.CurrentPage = rootTabarPage.Children[0];
                        }
                    }
                }
            }
        }

        protected override void OnDisappearing()
        {
            if (BindingContext is MasterPageViewModel viewModel)
            {
                viewModel.OnDisappearing();
                // Removing the subscription here, and adding it in OnAppearing, keeps repeated
                // appearances from stacking handlers; both steps run only with a
                // MasterPageViewModel binding context.
                MessagingCenter.Unsubscribe<string>(this, "CloseMasterPage");
            }
            base.OnDisappearing();
        }

        protected override void OnAppearing()
        {
            if (BindingContext is MasterPageViewModel vm)
            {
                MessagingCenter.Subscribe<string>(this, "CloseMasterPage", sender =>
                {
                    vm.ExecuteCloseMasterPageCommand();
                });
            }

            base.OnAppearing();
        }

        private void DropdownArrowTapped(object sender, EventArgs e)
        {
            // Toggling focus opens or closes the picker from the arrow tap.
            if (companyPicker.IsFocused)
            {
                companyPicker.Unfocus();
            }
            else
            {
                companyPicker.Focus();
            }
        }
    }
}
