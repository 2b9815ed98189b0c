/*
 * Sends free-text feedback for the employee id kept in secure storage. SubmitMethod runs only when
 * online and wraps MsgBody in a SubmitContactUs with only messageBody set. On success it opens
 * "RGPopupPage" with the confirmation text under "feedback" and then clears the message. A failed
 * status or an exception shows the generic error alert.
 */
using System;
using SyvoLio.Models.Base.ContactUS;
using SyvoLio.Resources;
using SyvoLio.Services;
using Acr.UserDialogs;
using Microsoft.AppCenter.Crashes;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using Xamarin.Essentials;
using System.Threading.Tasks;

namespace SyvoLio.ViewModels
{
    public class FeedbackPageViewModel : ViewModelBase
    {
        private readonly IUserDialogs userDialogs;

        #region Binding Properties
        private string msgBody;
        public string MsgBody
        {
            get { return msgBody; }
            set { SetProperty(ref msgBody, value); }
        }
        #endregion

        #region Delegate Command
        private DelegateCommand backCommand;
        public DelegateCommand BackCommand => backCommand ??= new DelegateCommand(ExecuteCommonBackCommandForHamburgerMenus);
        #endregion

        public FeedbackPageViewModel(
            INavigationService navigationService,
            IRestService restService,
            IUserDialogs userDialogs,
            IPageDialogService pageDialogService) : base(navigationService, restService, pageDialogService, userDialogs)
        {
            this.userDialogs = userDialogs;
        }

        public async Task SubmitMethod()
        {
            try
            {
                // Offline, the method returns without showing anything.
                if (Connectivity.NetworkAccess == NetworkAccess.Internet)
                {
                    userDialogs.ShowLoading();
                    string empId = await SecureStorage.GetAsync("EmployeeId");

                    // Plan type and topic stay unset; feedback carries just the message.
                    SubmitContactUs submitContact = new SubmitContactUs()
                    {
                        messageBody = MsgBody
                    };

                    IOperationResult<string> result = await RestService.SubmitFeedbackMessage(empId, submitContact, false);
                    // Hidden before the status check so the loading dialog is gone before the
                    // popup or alert opens.
                    userDialogs.HideLoading();

                    if (result.Status)
                    {
                        NavigationParameters parameter = new NavigationParameters();
                        parameter.Add("feedback", AppResources.Confirmation);
                        await NavigationService.NavigateAsync("RGPopupPage", parameter);
                        // Cleared only after the popup navigation has completed.
                        MsgBody = string.Empty;
                    }
                    else
                    {
                        await PageDialogService.DisplayAlertAsync(AppResources.Error, AppResources.Something_Went_Wrong, AppResources.Ok);
                    }
                }
            }
            catch (Exception ex)
            {
                // Hides loading in case the failure came after ShowLoading, then logs and alerts.
                userDialogs.HideLoading();
                Console.WriteLine(ex.StackTrace);
                Crashes.TrackError(ex);
                Crashes.TrackError(ex.InnerException);
                await PageDialogService.DisplayAlertAsync(AppResources.Error, AppResources.Something_Went_Wrong, AppResources.Ok);
            }
        }
    }
}
