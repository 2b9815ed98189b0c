/*
 * Drives a Prism dialog that shows one of four panels, chosen from the parameters it is opened
 * with. OnDialogOpened clears all four visibility flags. It then turns on confirmation, terms or
 * mileage when the matching parameter equals its resource text, checked in that order, and the
 * submit panel otherwise. OkCommand closes the dialog by raising RequestClose, the event Prism's
 * dialog service listens to.
 */
using SyvoLio.Resources;
using SyvoLio.Services;
using Acr.UserDialogs;
using Microsoft.AppCenter.Crashes;
using Prism.AppModel;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using Prism.Services.Dialogs;
using System;
using System.Threading.Tasks;

namespace SyvoLio.ViewModels
{
    public class DialoguePageViewModel : ViewModelBase, IDialogAware, IPageLifecycleAware
    {
          readonly INavigationService navigationService;
        #region Delegate Command
        private DelegateCommand okCommand;
        public DelegateCommand OkCommand => okCommand ??= new DelegateCommand(async () => await ExecuteOkCommand());
        #endregion
        #region Binding Properties
        private bool isConfirmationVisible;
        private bool isTermsVisible;
        private bool isSubmitPopup;
        private bool isMileageVisible;

        public bool IsConfirmationVisible
        {
            get { return isConfirmationVisible; }
            set
            {
                SetProperty(ref isConfirmationVisible, value);
            }
        }

        public bool IsTermsVisible
        {
            get { return isTermsVisible; }
            set
            {
                SetProperty(ref isTermsVisible, value);
            }
        }

        public bool IsSubmitPopup
        {
            get { return isSubmitPopup; }
            set
            {
                SetProperty(ref isSubmitPopup, value);
            }
        }   
        public bool IsMileageVisible
        {
            get { return isMileageVisible; }
            set
            {
                SetProperty(ref isMileageVisible, value);
            }
        }

        #endregion
        public DialoguePageViewModel(INavigationService navigationService, IRestService restService, IPageDialogService pageDialogService, IUserDialogs userDialogs) : base(navigationService, restService, pageDialogService, userDialogs)
        {
            this.navigationService = navigationService;
        }
        #region Execute Event
        async Task ExecuteOkCommand()
        {
            // Raising RequestClose with null parameters closes the dialog without handing any
            // result back to the opener.
            RequestClose(null);
        }
        #endregion
        #region DialogService            
        public event Action<IDialogParameters> RequestClose;
        public bool CanCloseDialog()
        {
            // Always true, so the dialog can be closed at any time.
            return true;
        }

        public void OnDialogClosed()
        {
        }

        public void OnDialogOpened(IDialogParameters parameters)
        {
            try
            {
                // Resetting first means only one panel is visible, even when the same view model
                // is opened again with other parameters.
                IsConfirmationVisible = false;
                IsTermsVisible = false;
                IsSubmitPopup = false;
                IsMileageVisible = false;
                // A missing key gives null, which each check below guards against.
                string confirm = parameters.GetValue<string>("confirm");
                string terms = parameters.GetValue<string>("terms");
                string mileage = parameters.GetValue<string>("mileage");
                // Equals is ordinal and case-sensitive against the current resource text, and the
                // first match wins: parameters with both "confirm" and "terms" set to their texts
                // show only the confirmation panel. An unknown or absent value falls through to
                // the submit popup.
                if (confirm != null && confirm.Equals(AppResources.Confirmation))
                {
                    IsConfirmationVisible = true;
                }
                else if (terms != null && terms.Equals(AppResources.Terms_Conditions))
                {
                    IsTermsVisible = true;
                }
                else if (mileage != null && mileage.Equals(AppResources.Medical_Mileage_Rates))
                {
                    IsMileageVisible = true;
                }
                else
                    IsSubmitPopup = true;
            }
            catch (Exception ex)
            {
                // Only logged; if a parameter read throws, all four flags stay false and no panel
                // shows.
                Console.WriteLine(ex.StackTrace);
                Crashes.TrackError(ex);
                Crashes.TrackError(ex.InnerException);
            }
        }
        #endregion
        #region Overrides
        public void OnAppearing()
        {
           
        }

        public void OnDisappearing()
        {

        }
        #endregion
    }
}
