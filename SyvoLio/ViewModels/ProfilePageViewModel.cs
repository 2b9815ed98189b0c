/*
 * Loads the signed-in employee's profile and reshapes it into three bound lists: address lines,
 * email and mobile entries, and home and work phone entries. The constructor starts
 * GetUserProfileDetail without awaiting it, so the lists stay null until the call finishes. They
 * are replaced with new collections only when a result arrives. The employee id comes from secure
 * storage and is sent to the REST service while a loading dialog is shown. Phone numbers pass
 * through GetFormattedMobileNumber, and phone extensions get their label from GetExtentionLabel.
 */
using System;
using System.Collections.ObjectModel;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Acr.UserDialogs;
using SyvoLio.Models;
using SyvoLio.Resources;
using SyvoLio.Services;
using Microsoft.AppCenter.Crashes;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using Xamarin.Essentials;

namespace SyvoLio.ViewModels
{
    /// <summary>
    /// This is ProfilePage's Viewmodel Class
    /// </summary>
    public class ProfilePageViewModel:ViewModelBase
    {
        #region Declaration
        private readonly IUserDialogs userDialogs;
        /// <summary>
        /// Holds the raw result object as returned, while the three collections below hold the
        /// display-ready pieces built from it.
        /// </summary>
        private Profile profileDetail;
        private ObservableCollection<string> address;
        /// <summary>
        /// Holds at most two entries, email first and then mobile, each carrying its position in
        /// Index.
        /// </summary>
        private ObservableCollection<ProfileUI> emailMobile;
        /// <summary>
        /// Holds at most two entries, home first and then work, each with an optional extension and
        /// extension label.
        /// </summary>
        private ObservableCollection<ProfileUI> homeWorkPhn;
        private DelegateCommand closeCommand;

        #endregion

        #region Properties
        /// <summary>
        /// Property contains all information about profile
        /// </summary>
        public Profile ProfileDetail 
        { 
            get => profileDetail;
            set => SetProperty(ref profileDetail, value);
        }

        /// <summary>
        /// Property contains address infrmation to display in profile page
        /// </summary>
        public ObservableCollection<string> Address 
        { 
            get => address; 
            set => SetProperty(ref address, value);
        }
        public ObservableCollection<ProfileUI> EmailMobile 
        { 
            get => emailMobile;
            set => SetProperty(ref emailMobile, value);
        }
        public ObservableCollection<ProfileUI> HomeWorkPhn 
        { 
            get => homeWorkPhn;
            set => SetProperty(ref homeWorkPhn, value);
        }

        //Command to navigate back to home page
        public DelegateCommand CloseCommand => closeCommand ?? (closeCommand = new DelegateCommand(ExecuteCommonBackCommandForHamburgerMenus));
        #endregion

        #region Constructors and Destructors
        /// <summary>
        /// The profile load starts here and runs on its own; construction returns before any data
        /// is set.
        /// </summary>
        public ProfilePageViewModel(INavigationService navigationService, IRestService restService, IUserDialogs userDialogs, IPageDialogService pageDialogService) :base(navigationService, restService, pageDialogService, userDialogs)
        {
            this.userDialogs = userDialogs;
            GetUserProfileDetail();
        }
        #endregion

        #region Methods
        /// <summary>
        /// Method to call profile detail of login user from backend and it will iterate to display in profilepage UI
        /// </summary>
        private async Task GetUserProfileDetail()
        {
            try
            {
                // Without internet access nothing is loaded, no dialog is shown, and the bound
                // collections stay null.
                if (Connectivity.NetworkAccess == NetworkAccess.Internet)
                {
                    userDialogs.ShowLoading();
                    var empId = await SecureStorage.GetAsync("EmployeeId");
                    var result = await RestService.GetProfileDetails(empId);

                    // The loading dialog is hidden after this block whether or not a result came
                    // back.
                    if (result != null)
                    {
                        ProfileDetail = result.Result;
                        // Fresh collections are created on each load, so a repeat call never
                        // appends to entries from an earlier one.
                        Address = new ObservableCollection<string>();
                        EmailMobile = new ObservableCollection<ProfileUI>();
                        HomeWorkPhn = new ObservableCollection<ProfileUI>();

                        if (!string.IsNullOrEmpty(result.Result.addressLine1))
                            Address.Add(result?.Result?.addressLine1);

                        if (!string.IsNullOrEmpty(result.Result.addressLine2))
                            Address.Add(result?.Result?.addressLine2);

                        if (!string.IsNullOrEmpty(result.Result.city))
                        {
                            // For example, city "Springfield", state "IL", zip "62704" and
                            // zipCodeLast4 "1234" give "Springfield, IL 62704-1234". The city line
                            // is skipped entirely when city is empty, even if state or zip are
                            // set.
                            var cityStateZip = result.Result.city + ", " + result.Result.state + " " + result.Result.zipCode;
                            if (!string.IsNullOrEmpty(result.Result.zipCodeLast4))
                                cityStateZip = cityStateZip + "-" + result.Result.zipCodeLast4;
                            Address.Add(cityStateZip);
                        }



                        if (!string.IsNullOrEmpty(result.Result.email))
                        {
                            // Index is the count before adding, so it is 0 for the first entry. If
                            // email is empty, the mobile entry gets 0.
                            EmailMobile.Add(new ProfileUI()
                            {
                                headerTitle = AppResources.Email,
                                value = result.Result.email,
                                Index = EmailMobile.Count
                            });
                        }

                        if (!string.IsNullOrEmpty(result.Result.mobilePhone))
                        {
                            EmailMobile.Add(new ProfileUI()
                            {
                                headerTitle = AppResources.Mobile_Phone,
                                value = GetFormattedMobileNumber(result.Result.mobilePhone),
                                Index = EmailMobile.Count
                            });
                        }

                        if (!string.IsNullOrEmpty(result.Result.homePhone))
                        {
                            // The label is ", Ext " only when an extension exists, so the view can
                            // join value, label and extension without a stray separator.
                            HomeWorkPhn.Add(new ProfileUI()
                            {
                                headerTitle = AppResources.Home,
                                value = GetFormattedMobileNumber(result.Result.homePhone),
                                extvalue = result.Result.homePhoneExtension,
                                extLabel = GetExtentionLabel(result.Result.homePhoneExtension),
                                Index = HomeWorkPhn.Count
                            });
                        }

                        if (!string.IsNullOrEmpty(result.Result.workPhone))
                        {
                            HomeWorkPhn.Add(new ProfileUI()
                            {
                                headerTitle = AppResources.Work_Phone,
                                value = GetFormattedMobileNumber(result.Result.workPhone),
                                extvalue = result.Result.workPhoneExtension,
                                extLabel = GetExtentionLabel(result.Result.workPhoneExtension),
                                Index = HomeWorkPhn.Count
                            });
                        }
                    }
                    userDialogs.HideLoading();
                }
            }
            catch (Exception ex)
            {
                // Every failure, including a number too long for Int64 in the formatter, ends
                // here. The dialog is hidden and the error is reported to App Center.
                userDialogs.HideLoading();
                Console.WriteLine(ex.StackTrace);
                Crashes.TrackError(ex);
                Crashes.TrackError(ex.InnerException);
            }
        }

        /// <summary>
        /// Method to return extention values
        /// </summary>
        private string GetExtentionLabel(string phoneExtension)
        {
                // Returns ", Ext " for a non-empty extension and an empty string for null or empty
                // input.
                if (!string.IsNullOrEmpty(phoneExtension))
                    return ", Ext ";
            return "";
        }

        /// <summary>
        /// Place of '-' symbol as per phone number right account
        /// Get the phoone number from server and display on profile page
        /// </summary>
        private string GetFormattedMobileNumber(string phoneNum)
        {
            // Strips every non-digit first, so "555.123.4567" and "(555) 123 4567" both become
            // "5551234567".
            var reg = new Regex("[^\\d]");
            phoneNum = reg.Replace(phoneNum, "");
            if (phoneNum.Length > 0)
            {
                // The custom format fills # slots from the right. "5551234567" gives "(555)
                // 123-4567", an 11-digit "15551234567" gives "(1555) 123-4567", and a 7-digit
                // "1234567" gives "() 123-4567". Leading zeros are lost in the Int64 conversion,
                // and more than 19 digits throw OverflowException.
                phoneNum = Convert.ToInt64(phoneNum).ToString("(###) ###-####");
            }
            return phoneNum;
        }
        #endregion
    }
}
