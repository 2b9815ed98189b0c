/*
 * Backs a contact form where the user picks one of their plans, picks a topic valid for that plan
 * and writes a message. The constructor queues GetDetailsMethod on the main thread. That method
 * turns the cached home plans into AccountItemSource and, when online, fetches the contact topics
 * for the employee id in secure storage into the result field. LoadTypeLabel later reads that
 * field to fill TypeItemSource for SelectedAccount, so it yields nothing until the fetch has
 * succeeded. SubmitMethod sends plan type, topic and message and clears the form on success;
 * failures are written to the console and reported to App Center Crashes.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using SyvoLio.Models.Base.ContactUS;
using SyvoLio.Resources;
using SyvoLio.Services;
using SyvoLio.Utility;
using Acr.UserDialogs;
using Microsoft.AppCenter.Crashes;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using Xamarin.Essentials;

namespace SyvoLio.ViewModels
{
    public class ContactUsPageViewModel : ViewModelBase
    {
        private readonly IUserDialogs userDialogs;
        /// <summary>
        /// Topic response shared between GetDetailsMethod, which writes it, and LoadTypeLabel,
        /// which reads it; it stays null when the device was offline or the fetch threw.
        /// </summary>
        private IOperationResult<Contact> result;

        #region ObservableCollection 
        private ObservableCollection<AccountType> accountItemSource;
        public ObservableCollection<AccountType> AccountItemSource
        {
            get { return accountItemSource; }
            set { SetProperty(ref accountItemSource, value); }
        }
        private AccountType selectedAccount;
        public AccountType SelectedAccount
        {
            get { return selectedAccount; }
            set { SetProperty(ref selectedAccount, value); }
        }
        private ObservableCollection<string> typeItemSource;
        public ObservableCollection<string> TypeItemSource
        {
            get { return typeItemSource; }
            set { SetProperty(ref typeItemSource, value); }
        }
        private string selectedType;
        public string SelectedType
        {
            get { return selectedType; }
            set { SetProperty(ref selectedType, value); }
        }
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
        private DelegateCommand submitCommand;
        /// <summary>
        /// The command reports it can execute only when an account is chosen and both topic and
        /// message are non-empty; SubmitMethod reads SelectedAccount.planType, so it depends on an
        /// account being set.
        /// </summary>
        public DelegateCommand SubmitCommand => submitCommand ??= new DelegateCommand(async () => await SubmitMethod(),
            () => SelectedAccount != null && !string.IsNullOrEmpty(SelectedType) && !string.IsNullOrEmpty(MsgBody));
        #endregion
        public ContactUsPageViewModel(
            INavigationService navigationService,
            IRestService restService,
            IUserDialogs userDialogs,
            IPageDialogService pageDialogService) : base(navigationService, restService, pageDialogService, userDialogs)
        {
            this.userDialogs = userDialogs;
            // BeginInvokeOnMainThread only queues the load, so the constructor returns before the
            // lists are filled, and the loading dialog is shown from the UI thread.
            Xamarin.Forms.Device.BeginInvokeOnMainThread(async () => { await GetDetailsMethod(); });
        }
        /// <summary>
        /// The two try blocks are independent: a failure while building the account list is logged
        /// and the topic fetch still runs. HideLoading can therefore be called more than once on
        /// one pass.
        /// </summary>
        public async Task GetDetailsMethod()
        {
            userDialogs.ShowLoading();

            try 
            {
                // Without cached home results or plans, the account list is left as it was, which
                // is null on first load.
                if (ExtensionUtility.homeResults?.plans != null)
                {
                    ObservableCollection<AccountType> accountTypes = new ObservableCollection<AccountType>();
                    foreach (var item in ExtensionUtility.homeResults?.plans)
                    {
                        AccountType account_Type = new AccountType();
                        account_Type.planName = item?.planName;
                        account_Type.planType = item?.planType;
                        // A null card status becomes "" so LoadTypeLabel's empty checks treat
                        // missing and empty the same.
                        account_Type.cardStatus = string.IsNullOrEmpty(item?.cardStatus) ? "" : item.cardStatus;
                        accountTypes.Add(account_Type);
                    }

                    // Assigned once after the loop, so the picker gets a single change with the
                    // complete list.
                    AccountItemSource = accountTypes;
                }
            }
            catch (Exception ex)
            {
                userDialogs.HideLoading();
                Console.WriteLine(ex.StackTrace);
                Crashes.TrackError(ex);
                Crashes.TrackError(ex.InnerException);
            }

            try
            {
                // Offline, no request is made and no alert appears; result keeps its previous
                // value.
                if (Connectivity.NetworkAccess == NetworkAccess.Internet)
                {
                    string empId = await SecureStorage.GetAsync("EmployeeId");
                    result = await RestService.GetContactTopicDetails(empId, false);
                }
            }
            catch (Exception ex)
            {
                userDialogs.HideLoading();
                Console.WriteLine(ex.StackTrace);
                Crashes.TrackError(ex);
                Crashes.TrackError(ex.InnerException);
                // Only the topic fetch tells the user about a failure; the account-list block
                // above only logs.
                await PageDialogService.DisplayAlertAsync(AppResources.Error, AppResources.Something_Went_Wrong, AppResources.Ok);
            }

            userDialogs.HideLoading();
        }
        /// <summary>
        /// Does nothing when offline, not even show the loading dialog. A missing SelectedAccount
        /// throws at planType and ends in the catch, which only logs.
        /// </summary>
        public async Task SubmitMethod()
        {
            try
            {
                if (Connectivity.NetworkAccess == NetworkAccess.Internet)
                {
                    userDialogs.ShowLoading();
                    string empId = await SecureStorage.GetAsync("EmployeeId");

                    SubmitContactUs submitContact = new SubmitContactUs()
                    {
                        planType = selectedAccount.planType,
                        topic = selectedType,
                        messageBody = MsgBody
                    };

                    IOperationResult<string> resultSubmitContactUs = await RestService.SubmitContactUsMessage(empId, submitContact, false);
                    // Loading is hidden before either alert so the two dialogs do not overlap.
                    userDialogs.HideLoading();

                    if (resultSubmitContactUs.Status)
                    {
                        await PageDialogService.DisplayAlertAsync("", AppResources.Your_message_hasbeen_sent, AppResources.Ok);
                        // Clearing all three inputs also makes the submit condition false again.
                        SelectedAccount = null;
                        SelectedType = string.Empty;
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
                userDialogs.HideLoading();
                Console.WriteLine(ex.StackTrace);
                Crashes.TrackError(ex);
                Crashes.TrackError(ex.InnerException);
            }
        }

        /// <summary>
        /// Fills TypeItemSource with the topic names valid for the selected plan. With a card
        /// status, every topic whose validPlanTypes contain the plan type is listed; without one,
        /// only topics with requiresBenefitsCard false are listed. Example: topic A is valid for
        /// HSA and needs a card, and topic B is valid for HSA and needs none. For plan type HSA
        /// with cardStatus "Active" the list is [A, B]; with "" it is [B]. Offline, with no result
        /// or with no account, the list is left unchanged.
        /// </summary>
        public void LoadTypeLabel()
        {
            try
            {
                if (Connectivity.NetworkAccess == NetworkAccess.Internet)
                {
                    if (result?.Status == true && result.Result != null)
                    {
                        if (result.Result.topics?.Count > 0 && selectedAccount != null)
                        {
                            if (!string.IsNullOrEmpty(selectedAccount.cardStatus))
                            {
                                List<string> typeLabel = result.Result.topics
                                    .Where(x => x.validPlanTypes.Contains(selectedAccount.planType))
                                    .Select(x => x.topicName).ToList();

                                TypeItemSource = new ObservableCollection<string>(typeLabel);
                            }

                            // The two checks are complementary, so exactly one branch replaces the
                            // list.
                            if (string.IsNullOrEmpty(selectedAccount.cardStatus))
                            {
                                List<string> localDataList = new List<string>();
                                List<Topic> topicsWithoutCard = result.Result.topics.Where(x => x.requiresBenefitsCard == false).ToList();

                                foreach (var item in topicsWithoutCard)
                                {
                                    // A topic is added once per matching entry, so a plan type
                                    // listed twice in validPlanTypes gives two copies.
                                    foreach (var valid in item.validPlanTypes)
                                    {
                                        if (valid == selectedAccount.planType)
                                            localDataList.Add(item.topicName);
                                    }
                                }

                                TypeItemSource = new ObservableCollection<string>(localDataList);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // No HideLoading here because this method never shows the loading dialog.
                Console.WriteLine(ex.StackTrace);
                Crashes.TrackError(ex);
                Crashes.TrackError(ex.InnerException);
            }
        }
    }
}
