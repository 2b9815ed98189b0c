/*
 * Fills a popup from the navigation parameters it is opened with: the first key found, checked in
 * a fixed order, picks the title and message, and the last branch is a fallback when none match.
 * Some keys are handed back to the opening page when the popup closes, so that page can tell which
 * popup was dismissed. For example, opening with feedback = x shows the feedback message, and
 * closing returns feedback = x.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using SyvoLio.Resources;
using SyvoLio.Services;

namespace SyvoLio.ViewModels.Popup
{
    /// <summary>
    /// Popup page model: the title, message and detail rows of the notice it was opened with.
    /// </summary>
    public class RGPopupPageViewModel : ViewModelBase
    {
        /// <summary>
        /// Parameters returned to the previous page on close; rebuilt empty on every navigation
        /// here so keys from an earlier use do not carry over.
        /// </summary>
        private INavigationParameters backParameters;

        private string message;
        public string Message
        {
            get { return message; }
            set { SetProperty(ref message, value); }
        }

        private List<PopupDetail> details;
        public List<PopupDetail> Details
        {
            get { return details; }
            set { SetProperty(ref details, value); }
        }

        private DelegateCommand closeCommand;
        public DelegateCommand CloseCommand => closeCommand ??= new DelegateCommand(async () => await ExecuteCloseCommand());

        public RGPopupPageViewModel(INavigationService navigationService, IRestService restService, IPageDialogService pageDialogService, IUserDialogs userDialogs) : base(navigationService, restService, pageDialogService, userDialogs)
        {
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            backParameters = new NavigationParameters();
            Details = new List<PopupDetail>();
            // When several keys are present, the earlier branch wins, so confirm takes precedence
            // over feedback.
            if (parameters.ContainsKey("confirm"))
                Show(AppResources.Confirmation, AppResources.Confirmation_msg, "confirm", parameters);
            else if (parameters.ContainsKey("feedback"))
                Show(AppResources.Confirmation, AppResources.Feedback_success_msg, "feedback", parameters);
            else if (parameters.ContainsKey("submitDocument"))
            {
                // The review page finishes on "confirm", for documentation as for a claim.
                Show(AppResources.Submit_Document_Confirm_Title, AppResources.Submit_Document_Confirm_Msg);
                backParameters.Add("confirm", parameters["submitDocument"]);
            }
            else if (parameters.ContainsKey("terms"))
                Show(AppResources.Terms_Conditions, AppResources.Submit_Terms_Condition);
            else if (parameters.ContainsKey("HowToRepay"))
                Show(AppResources.How_to_Repay, AppResources.Electronic_Debit_From_Account + "\n" + AppResources.Mail_a_check);
            else if (parameters.ContainsKey("uncovered_medical"))
                Show(AppResources.UncoveredMedicalCareDescription, parameters.GetValue<string>("uncovered_medical"));
            else if (parameters.ContainsKey("hsa"))
            {
                var question = parameters.GetValue<string>("hsa");
                Show(question, null);
                // The hsa branch uses the question as the title with no message, and puts the
                // question and answer into a single detail row.
                Details = new List<PopupDetail> { new PopupDetail { Header = question, Value = parameters.GetValue<string>("answer") } };
            }
            else if (parameters.ContainsKey("SUBMIT_CLAIM_DETAILS"))
                Show(parameters.GetValue<string>("SUBMIT_CLAIM_DETAILS"), null);
            else
                Show(AppResources.Submit_a_claim, AppResources.NoClaimsAvailable);
            base.OnNavigatedTo(parameters);
        }

        /// <summary>
        /// Sets the title and message. When passBackKey is given, parameters must be supplied too,
        /// because the value is read from it under the same key.
        /// </summary>
        private void Show(string title, string text, string passBackKey = null, INavigationParameters parameters = null)
        {
            Title = title;
            Message = text;
            if (passBackKey != null)
                backParameters.Add(passBackKey, parameters[passBackKey]);
        }

        private async Task ExecuteCloseCommand()
        {
            // Goes back with backParameters, which stay empty unless a branch added a key.
            await NavigationService.GoBackAsync(backParameters);
        }
    }

    /// <summary>
    /// A "header : value" row of the popup.
    /// </summary>
    public class PopupDetail
    {
        /// <summary>
        /// One header and value row in the popup's Details list.
        /// </summary>
        public string Header { get; set; }
        public string Value { get; set; }
    }
}
