/*
 * Supplies the shared base for the app's page view models: Prism navigation and lifecycle hooks,
 * injected services, and helpers for alerts, toasts, status colors, date and money text,
 * HTML-to-text conversion, push registration, attachments and returning to the tab page. Four
 * constructors fill different subsets of the protected service properties, so a helper works only
 * in a subclass whose constructor set the service it uses; for example, ShowAlert needs
 * PageDialogService. Transaction filter state and tab state are shared with other code through
 * Application.Current.Properties and static ExtensionUtility fields. Failures in the navigation
 * and push helpers are caught, printed to the console and sent to App Center Crashes rather than
 * rethrown.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using SyvoLio.Interfaces;
using SyvoLio.Models;
using SyvoLio.Resources;
using SyvoLio.Services;
using SyvoLio.Utility;
using SyvoLio.Views;
using Microsoft.AppCenter.Crashes;
using Plugin.Toast;
using Plugin.Toast.Abstractions;
using Prism.AppModel;
using Prism.Common;
using Prism.Logging;
using Prism.Mvvm;
using Prism.Navigation;
using Prism.Services;
using Xamarin.Essentials;
using Xamarin.Forms;
using static SyvoLio.Utility.Constants;

namespace SyvoLio.ViewModels
{
    public class ViewModelBase : BindableBase, IInitialize, INavigationAware, IDestructible
    {

        public enum BenefitsAmount
        {
            eligibleAmount = 0,
            ineligibleAmount = 1,
            repaidAmount = 2,
            documentationRequiredAmount = 3,
            unresolvedAmount = 4,
            onHoldAmount = 5
        }

        /// <summary>
        /// GetStatusColor compares status text with these member names through ToString, so
        /// renaming a member changes which strings match.
        /// </summary>
        public enum Status
        {

            Authorized = 0,
            ActionRequired = 1,
            Approved = 2,
            Denied = 3,
            Pending = 4,
            Processed = 5
        }

        public enum PlanType
        {
            Claim = 0,
            BenefitsCard = 1,
            Deposit = 2,
            Payment = 3
        }


        /// <summary>
        /// Leaves every service property null, so only helpers that touch no service property can
        /// be used on an instance built this way.
        /// </summary>
        public ViewModelBase()
        {

        }
        /// <summary>
        /// Sets the navigation, REST, page dialog and user dialog services; ApplicationStore,
        /// ApplicationProvider and Logger stay null, and RegisterPushNotification allows for the
        /// null Logger through Logger?.
        /// </summary>
        public ViewModelBase(INavigationService navigationService, IRestService restService, IPageDialogService pageDialogService, Acr.UserDialogs.IUserDialogs userDialogs)

        {
            NavigationService = navigationService;
            RestService = restService;
            PageDialogService = pageDialogService;
            UserDialogs = userDialogs;
        }

        /// <summary>
        /// The only constructor that sets all seven service properties.
        /// </summary>
        public ViewModelBase(INavigationService navigationService, IRestService restService, IApplicationStore applicationStore, IApplicationProvider applicationProvider, IPageDialogService pageDialogService, Acr.UserDialogs.IUserDialogs userDialogs, ILogger logger)
        {
            NavigationService = navigationService;
            RestService = restService;
            ApplicationStore = applicationStore;
            ApplicationProvider = applicationProvider;
            PageDialogService = pageDialogService;
            UserDialogs = userDialogs;
            Logger = logger;
        }
        /// <summary>
        /// Sets only RestService and Logger, so the navigation, dialog and alert helpers cannot be
        /// used on a view model built this way.
        /// </summary>
        public ViewModelBase(IRestService restService, ILogger logger)
        {
            RestService = restService;
            Logger = logger;
        }

        protected INavigationService NavigationService { get; private set; }
        protected IRestService RestService { get; private set; }
        protected IApplicationStore ApplicationStore { get; private set; }
        protected IApplicationProvider ApplicationProvider { get; private set; }
        protected IPageDialogService PageDialogService { get; private set; }
        protected Acr.UserDialogs.IUserDialogs UserDialogs { get; private set; }
        protected ILogger Logger { get; private set; }

        /// <summary>
        /// Prism calls this before OnNavigatedTo when the page is created; the base does nothing.
        /// </summary>
        virtual public void Initialize(INavigationParameters parameters)
        {
        }

        private string _title;
        public string Title
        {
            get { return _title; }
            set { SetProperty(ref _title, value); }
        }


        /// <summary>
        /// Prism navigation hooks; subclasses override them, and the base versions do nothing.
        /// </summary>
        public virtual void OnNavigatedFrom(INavigationParameters parameters)
        {

        }

        public virtual void OnNavigatedTo(INavigationParameters parameters)
        {
        }


        /// <summary>
        /// Prism calls this when the page is being destroyed; the base does nothing.
        /// </summary>
        public virtual void Destroy()
        {

        }

        public async Task ShowAlert(string message)
        {
            // The title and button text come from AppResources, so only the message changes
            // between calls.
            await PageDialogService.DisplayAlertAsync(AppResources.Alert, message, AppResources.Ok);
        }

        public void ShowToast(string message)
        {
            CrossToastPopUp.Current.ShowToastMessage(message, ToastLength.Short);
        }

        public void ShowLongToast(string message)
        {
            CrossToastPopUp.Current.ShowToastMessage(message, ToastLength.Long);
        }

        /// <summary>
        /// Every comparison ignores case. Approved and Processed share ApproveColor, and
        /// ActionRequired is matched after spaces are removed, so both "Action Required" and
        /// "actionrequired" qualify. Any other text, including Pending, gets PendingTextColor.
        /// Colors are read from the application resource dictionary, and status must not be null
        /// because Equals is called on it.
        /// </summary>
        public Color GetStatusColor(string status)
        {
            if (status.Equals(Status.Approved.ToString(), StringComparison.InvariantCultureIgnoreCase))
                return ((Color)Application.Current.Resources["ApproveColor"]);
            else if (status.Equals(Status.Processed.ToString(), StringComparison.InvariantCultureIgnoreCase))
                return ((Color)Application.Current.Resources["ApproveColor"]);

            else if (status.Replace(" ", string.Empty).Equals(Status.ActionRequired.ToString(), StringComparison.InvariantCultureIgnoreCase))
                return ((Color)Application.Current.Resources["ActionRequireColor"]);

            else if (status.Equals(Status.Denied.ToString(), StringComparison.InvariantCultureIgnoreCase))
                return ((Color)Application.Current.Resources["DenyColor"]);

            else if (status.Equals(Status.Authorized.ToString(), StringComparison.InvariantCultureIgnoreCase))
                return ((Color)Application.Current.Resources["AuthoriseColor"]);

            else
                return ((Color)Application.Current.Resources["PendingTextColor"]);
        }
        public string DateFormat(DateTime? date)
        {
            // Each part is formatted separately with null-conditional access: a null date gives
            // only the two slashes, and 5 March 2020 gives 03/05/2020.
            return date?.ToString("MM") + "/" + date?.ToString("dd") + "/" + date?.ToString("yyyy");
        }

        public string PriceFormat(decimal value)
        {
            // Math.Round on a decimal uses banker's rounding by default, so 2.345 becomes 2.34 and
            // 2.355 becomes 2.36.
            value = Math.Round(value, 2);
            string stringValue = value.ToString();
            // Negatives are written in accounting style. For example, -1234.567 rounds to
            // -1234.57, the minus sign is stripped to leave 1234.57, and the result is an opening
            // parenthesis, Dollar_symbol, 1,234.57 in the N format of the current culture, and a
            // closing parenthesis. The value 5 gives Dollar_symbol followed by 5.00 under en-US.
            if (stringValue.Contains('-'))
            {
                stringValue = stringValue.Substring(1);

                return '(' + AppResources.Dollar_symbol + string.Format("{0:N}", Math.Round(Convert.ToDecimal(stringValue), 2)) + ')';
            }
            else
                return AppResources.Dollar_symbol + string.Format("{0:N}", value);
        }

        /// <summary>
        /// Converts to local time first, then counts the seconds between today's midnight and the
        /// value's midnight. The same date gives 0 and reads Today, the previous date gives 86400
        /// and reads Yesterday, and anything older uses DateFormat. A future date gives a negative
        /// difference and also reads Today. The time is appended as h:mm tt, for example 3:05 PM.
        /// </summary>
        public string ConvertDateFormat(DateTime value)
        {
            value = ConvertUTCtoLocal(value);

            TimeSpan ts = new TimeSpan(DateTime.Today.Ticks - value.Date.Ticks);
            double diff = ts.TotalSeconds;
            if (diff < 86400)
            {
                return "Today " + value.ToString("h:mm tt");
            }
            else if (diff < 172800)
            {
                return "Yesterday " + value.ToString("h:mm tt");
            }
            else
            {
                return DateFormat(value) + " " + value.ToString("h:mm tt");
            }
        }

        public DateTime ConvertUTCtoLocal(DateTime dateTime)
        {
            // ToLocalTime treats a value of Unspecified kind as UTC and leaves a Local value
            // unchanged.
            return dateTime.ToLocalTime();
        }

        /// <summary>
        ///  convert HTML str to plain text
        /// </summary>
        /// <param name="HTMLCode"></param>
        /// <returns></returns>
        public string HTMLToText(string HTMLCode)
        {
            // Remove new lines since they are not visible in HTML
            HTMLCode = HTMLCode.Replace("\n", " ");

            // Remove tab spaces
            HTMLCode = HTMLCode.Replace("\t", " ");

            // Remove multiple white spaces from HTML
            HTMLCode = Regex.Replace(HTMLCode, "\\s+", " ");

            // Remove HEAD tag
            HTMLCode = Regex.Replace(HTMLCode, "<head.*?</head>", ""
                                , RegexOptions.IgnoreCase | RegexOptions.Singleline);

            // Remove any JavaScript
            HTMLCode = Regex.Replace(HTMLCode, "<script.*?</script>", ""
              , RegexOptions.IgnoreCase | RegexOptions.Singleline);

            // Replace special characters like &, <, >, " etc.
            StringBuilder sbHTML = new StringBuilder(HTMLCode);
            // Note: There are many more special characters, these are just
            // most common. You can add new characters in this arrays if needed
            string[] OldWords = {"&nbsp;", "&amp;", "&quot;", "&lt;",
               "&gt;", "&reg;", "&copy;", "&bull;", "&trade;","&#39;"};
            // Paired with OldWords by index, so both arrays must keep the same length and order.
            string[] NewWords = { " ", "&", "\"", "<", ">", "®", "©", "•", "™", "'" };
            for (int i = 0; i < OldWords.Length; i++)
            {
                sbHTML.Replace(OldWords[i], NewWords[i]);
            }

            // Check if there are line breaks (<br>) or paragraph (<p>)
            sbHTML.Replace("<br>", "\n<br>");
            // Catches break tags with a space or attributes, such as <br />. The newline is
            // inserted before each break so it is still there after the final tag removal, which
            // runs after whitespace was collapsed.
            sbHTML.Replace("<br ", "\n<br ");
            // Only p tags followed by a space get a newline; a bare <p> is removed without one.
            sbHTML.Replace("<p ", "\n<p ");

            // Finally, remove all HTML tags and return plain text
            return Regex.Replace(
              sbHTML.ToString(), "<[^>]*>", "");
        }

        /// <summary>
        /// Filter choices are kept in two places, five keys in Application.Current.Properties and
        /// three ExtensionUtility flags, and this resets both together.
        /// </summary>
        public void ClearTransactionFilter()
        {
            if (Application.Current.Properties.ContainsKey("SelectedPlan"))
                Application.Current.Properties.Remove("SelectedPlan");
            if (Application.Current.Properties.ContainsKey("SelectedStatus"))
                Application.Current.Properties.Remove("SelectedStatus");
            if (Application.Current.Properties.ContainsKey("SelectedType"))
                Application.Current.Properties.Remove("SelectedType");
            if (Application.Current.Properties.ContainsKey("SelectedFromDate"))
                Application.Current.Properties.Remove("SelectedFromDate");
            if (Application.Current.Properties.ContainsKey("SelectedToDate"))
                Application.Current.Properties.Remove("SelectedToDate");
            ExtensionUtility.IsFromFilter = false;
            ExtensionUtility.IsStartFilterApplied = false;
            ExtensionUtility.IsEndFilterApplied = false;

        }

        /// <summary>
        /// Produces the same text as PriceFormat: -12.5 gives an opening parenthesis,
        /// Dollar_symbol, 12.50 and a closing parenthesis.
        /// </summary>
        public string GetAmount(decimal value)
        {
            value = Math.Round(value, 2);
            string stringValue = value.ToString();
            if (stringValue.Contains('-'))
            {
                stringValue = stringValue.Substring(1);

                return '(' + AppResources.Dollar_symbol + string.Format("{0:N}", Math.Round(Convert.ToDecimal(stringValue), 2)) + ')';
            }
            else
                return AppResources.Dollar_symbol + string.Format("{0:N}", value);
        }

        /// <summary>
        /// Runs only when an access token is stored. It reads the platform push token (APNSToken on
        /// iOS, FCMToken elsewhere), asks the server for a registration id, then passes both to
        /// RegisterPushNotification. A null server result skips registration. Exceptions, including
        /// those from secure storage, are caught and reported to Crashes.
        /// </summary>
        public async Task RegisterIDbyDevice()
        {
            try
            {
                string accessToken = await SecureStorage.GetAsync("access_token");
                if (accessToken != null)
                {
                    String deviceToken = await SecureStorage.GetAsync(Device.RuntimePlatform == Device.iOS ? "APNSToken" : "FCMToken");
                    IOperationResult<string> result = await RestService.RegistrationIDByDevice(deviceToken);
                    if (result != null)
                    {
                        DeviceRegistration deviceRegistration = new DeviceRegistration();
                        deviceRegistration.registrationId = result.Result;
                        deviceRegistration.deviceToken = deviceToken;
                        deviceRegistration.bundleId = AppInfo.PackageName;
                        // Matches the token key chosen above, apns with APNSToken on iOS and fcm
                        // with FCMToken elsewhere; deviceDetails is empty and tags starts as an
                        // empty list.
                        deviceRegistration.platform = Device.RuntimePlatform == Device.iOS ? "apns" : "fcm";
                        deviceRegistration.deviceDetails = "";
                        deviceRegistration.tags = new List<string>();
                        await RegisterPushNotification(deviceRegistration);
                    }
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
        /// Sends the registration to the server and prints the returned string. Errors are logged
        /// when a Logger was injected, then reported to Crashes. The method returns null on every
        /// path.
        /// </summary>
        public async Task<String> RegisterPushNotification(DeviceRegistration deviceRegistration = null)
        {
            try
            {
                IOperationResult<string> result = await RestService.PushNotificationRegistration(deviceRegistration);
                if (result != null)
                {
                    Console.WriteLine(result.Result);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.StackTrace);
                Logger?.Log(ex, Category.Debug, Priority.None);
                Crashes.TrackError(ex);
                Crashes.TrackError(ex.InnerException);
            }
            return null;
        }

        /// <summary>
        /// Replaces the master page's Detail with a fresh NavigationPage around a new TabbarPage,
        /// so pages stacked in the old Detail are dropped. It then selects the tab at
        /// ExtensionUtility.tabbarIndex and sets FromusingMyAccount and IsBackUsingAccount. If
        /// MainPage is not a MasterPage or the index is out of range, the exception is caught and
        /// reported.
        /// </summary>
        public void ExecuteCommonBackCommandForHamburgerMenus()
        {
            try
            {
                MasterPage masterPage = Application.Current.MainPage as MasterPage;
                masterPage.Detail = new NavigationPage(new TabbarPage());
                // Checks the page structure just built with pattern matching before the tabs are
                // touched.
                if (Application.Current.MainPage is MasterPage mp && mp.Detail is NavigationPage np && np.CurrentPage is TabbarPage tp)
                {
                    ExtensionUtility.FromusingMyAccount = true;
                    ExtensionUtility.IsBackUsingAccount = true;
                    tp.CurrentPage = (tp.Children[ExtensionUtility.tabbarIndex]);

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
        /// Shows an action sheet with three sources. Cancel, dismissal or any other text matches no
        /// branch and adds nothing. A photo or gallery pick adds one attachment when it is not
        /// null, and browsing files may add several in the order returned.
        /// </summary>
        public async Task CommonAddAttachmentAsync(IDocumentService documentService, ObservableCollection<Models.Attachment> AttachmentList)
        {
            var selection = await PageDialogService.DisplayActionSheetAsync(AppResources.Add_Attachment, AppResources.Cancel, null, AttachmentType.TakePhoto.GetDescription(), AttachmentType.PickFromGallery.GetDescription(), AttachmentType.BrowseFromFiles.GetDescription());
            // Set on the static Attachment before any branch runs, so it becomes true even when
            // nothing is chosen.
            Models.Attachment.IsCancelable = true;
            if (selection == AttachmentType.TakePhoto.GetDescription())
            {
                var file = await documentService.TakePhoto();
                if (file != null)
                    AttachmentList.Add(file);
            }
            else if (selection == AttachmentType.PickFromGallery.GetDescription())
            {
                var file = await documentService.PickFromGallery();
                if (file != null)
                    AttachmentList.Add(file);
            }
            else if (selection == AttachmentType.BrowseFromFiles.GetDescription())
            {
                (await documentService.BrowseFiles()).ToList().ForEach(AttachmentList.Add);
            }
        }

        /// <summary>
        /// Does the same reset as ExecuteCommonBackCommandForHamburgerMenus, except that when
        /// ExtensionUtility.currentPageName is UsingAccountURLPage it goes back one page and
        /// returns without rebuilding the tabs.
        /// </summary>
        public void ExecuteCloseMasterPageCommand()
        {
            try
            {
                MasterPage masterPage = Application.Current.MainPage as MasterPage;
                if (ExtensionUtility.currentPageName == "UsingAccountURLPage")
                {
                    NavigationService.GoBackAsync();
                    return;
                }
                masterPage.Detail = new NavigationPage(new TabbarPage());
                if (Application.Current.MainPage is MasterPage mp && mp.Detail is NavigationPage np && np.CurrentPage is TabbarPage tp)
                {
                    ExtensionUtility.FromusingMyAccount = true;
                    ExtensionUtility.IsBackUsingAccount = true;
                    tp.CurrentPage = (tp.Children[ExtensionUtility.tabbarIndex]);

                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.StackTrace);
                Crashes.TrackError(ex);
                Crashes.TrackError(ex.InnerException);
            }
        }
    }
}
