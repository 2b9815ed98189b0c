/*
 * Shows one message. On navigation it reads a message id from the parameters and the employee id
 * from secure storage, then fetches the message through the REST service. It formats the sent date
 * with an English ordinal suffix. On iOS it prefixes the HTML body with a viewport header.
 * Failures produce a toast or a fixed fallback text instead of an exception.
 */
using SyvoLio.Interfaces;
using Prism.Commands;
using Prism.Logging;
using Prism.Navigation;
using Prism.Services;
using System;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Prism.AppModel;
using Acr.UserDialogs;
using SyvoLio.Services;
using SyvoLio.Utility;
using SyvoLio.Resources;
using Microsoft.AppCenter.Crashes;
using Xamarin.Forms;

namespace SyvoLio.ViewModels
{
    public class MessageDetailPageViewModel : ViewModelBase
    {
        private readonly ILogger logger;
        private readonly IUserDialogs userDialogs;
        private string msgId;

        private string planName;
        public string PlanName
        {
            get { return planName; }
            set { SetProperty(ref planName, value); }
        }

        private string messageDate;
        public string MessageDate
        {
            get { return messageDate; }
            set { SetProperty(ref messageDate, value); }
        }

        private string messageDetail;
        public string MessageDetail
        {
            get { return messageDetail; }
            set { SetProperty(ref messageDetail, value); }
        }

        private DelegateCommand backCommand;
        public DelegateCommand BackCommand => backCommand ?? (backCommand = new DelegateCommand(async () => await ExecuteBackCommand()));

        public MessageDetailPageViewModel(INavigationService navigationService, IRestService restService, IUserDialogs userDialogs
            , ILogger logger, IPageDialogService pageDialogService, IApplicationStore applicationStore)
            : base(navigationService, restService, pageDialogService, userDialogs)
        {
            this.logger = logger;
            this.userDialogs = userDialogs;
            // Sets a shared flag that the message-detail page has been opened. Other code reads it
            // through ExtensionUtility.
            ExtensionUtility.FromMessageDetail = true;
        }

        /// <summary>
        /// The fetch only happens when "MessageId" is present. Otherwise the page keeps empty
        /// fields. The base handler runs after the awaited load.
        /// </summary>
        public override async void OnNavigatedTo(INavigationParameters parameters)
        {
            if (parameters.ContainsKey("MessageId"))
            {
                msgId =(string) parameters["MessageId"];
                string empId = await SecureStorage.GetAsync("EmployeeId");
                await GetMessageDetailApi(msgId, empId);
            }
            base.OnNavigatedTo(parameters);
        }

        /// <summary>
        /// The loading dialog is hidden on both the success and the exception paths. A null
        /// response or null Result counts as a network problem and is shown as a toast.
        /// </summary>
        private async Task GetMessageDetailApi(string msgId, string empId)
        {
            try
            {
                userDialogs.ShowLoading();
                var resdata = await RestService.GetMessageDetail(empId, msgId, isNonLoggedIn: false);
                userDialogs.HideLoading();
                if (resdata != null && resdata.Result != null)
                {
                    // Characters such as braces and the 0 that are not date format specifiers are
                    // copied literally. A date of 22 March 2021 gives "March 22{0} 2021", and
                    // String.Format then turns it into "March 22nd 2021".
                    var date = $"{resdata.Result?.dateSent.ToString("MMMM dd{0} yyyy")}";
                    var suffix = GetDaySuffix(resdata.Result.dateSent.Day);
                    var dateTime = String.Format(date, suffix);
                    PlanName = resdata.Result?.subject ?? string.Empty;
                    MessageDate = dateTime ?? string.Empty;
                    if(Device.RuntimePlatform == Device.iOS)
                    {
                        // Fixes the web view's width to the device and turns off zoom, so the
                        // message HTML is not rendered at desktop width.
                        var viewPort = "<head><meta name = 'viewport' content = 'width=device-width, initial-scale=1.0, maximum-scale=1.0, minimum-scale=1.0, user-scalable=no'></head>";
                        MessageDetail = viewPort + resdata.Result?.messageBody;
                    }
                    else
                    {
                        MessageDetail = resdata.Result?.messageBody ?? string.Empty;
                    }
                   
                }
                else
                {
                    ShowLongToast($"{AppResources.No_Network_Connection}, Please check your internet!");
                }
            }
            catch (Exception ex)
            {
                userDialogs.HideLoading();
                Console.WriteLine(ex.StackTrace);
                logger.Log(ex, Prism.Logging.Category.Debug, Prism.Logging.Priority.None);
                Crashes.TrackError(ex);
                Crashes.TrackError(ex.InnerException);
                // Replaces the body with fallback text. The subject and date keep whatever values
                // they already had.
                MessageDetail = "No Content available!";
            }
        }

        /// <summary>
        /// Only the listed days get st, nd or rd. Days 11, 12 and 13 fall through to "th", as do
        /// all other days.
        /// </summary>
        private string GetDaySuffix(int day)
        {
            switch (day)
            {
                case 1:
                case 21:
                case 31:
                    return "st";
                case 2:
                case 22:
                    return "nd";
                case 3:
                case 23:
                    return "rd";
                default:
                    return "th";
            }
        }

        private async Task ExecuteBackCommand()
        {
            await NavigationService.GoBackAsync();
        }

    }
}
