/*
 * Groups the texts used when logging: labels for each mobile API call and its crash, labels naming
 * the method or view model where an error was caught, and error messages. The fields are public
 * static but not readonly, so any code can reassign them at runtime.
 */
namespace SyvoLio.Resources
{
    /// <summary>
    /// Texts of the analytics events and error messages the app logs.
    /// </summary>
    public static class ErrorLogResources
    {
        #region API calls

        /// <summary>
        /// Every crash label ends with ": " so the failure detail can be appended after it, for
        /// example "GetMessagesList API crash: " followed by the message; the home details and
        /// submit claim call labels end the same way.
        /// </summary>
        public static string GetHomeDeatilsList_API_Call = "GetHomeDeatilsList API call: ";
        public static string GetHomeDeatilsList_API_Crash = "GetHomeDeatilsList API crash: ";
        public static string GetTransactionList_API_Call = "GetTransactionList API call";
        public static string GetTransactionList_API_crash = "GetTransactionList API crash: ";
        public static string GetMessagesList_API_Call = "GetMessagesList API call";
        public static string GetMessagesList_API_crash = "GetMessagesList API crash: ";
        public static string GetMessageDetail_API_Call = "GetMessageDetail API call";
        public static string GetMessageDetail_API_crash = "GetMessageDetail API crash: ";
        public static string GetProfileDetails_API_Call = "GetProfileDetails API call";
        public static string GetProfileDetails_API_crash = "GetProfileDetails API crash: ";
        public static string GetSubmitClaim_API_Call = "GetSubmitClaim API call: ";
        public static string GetSubmitClaim_API_Crash = "GetSubmitClaim API crash: ";
        public static string PostSubmitClaim_API_Call = "PostSubmitClaim API call";
        public static string PostSubmitClaim_API_Crash = "PostSubmitClaim API crash: ";
        public static string PostUploadDocument_API_Call = "PostUploadDocument API call";
        public static string PostUploadDocument_API_Crash = "PostUploadDocument API crash: ";
        public static string PostPushNotificationRegistration_API_Call = "PostPushNotificationRegistration API call";
        public static string PostPushNotificationRegistration_API_Crash = "PostPushNotificationRegistration API crash: ";
        /// <summary>
        /// Crash label for the OpenID Connect login.
        /// </summary>
        public static string GetLogin_OIDC = "Login OIDC crash: ";

        #endregion

        #region Method level

        /// <summary>
        /// These name the place an error was caught rather than an API call, and carry no
        /// separator.
        /// </summary>
        public static string GetHomeDetails_Method_Level = "GetHomeDetails method";
        public static string GetTransactionList_Method_Level = "GetTransactionList method";
        public static string GetSubmitClaim_Method_Level = "GetSubmitClaim method";
        public static string TransactionDetail_OnNavigatedTo = "TransactionDetail OnNavigatedTo";
        public static string TabbarPage_ViewModel = "TabbarPageViewModel";
        public static string TransactionDetailPage_ViewModel = "TransactionDetailPageViewModel";

        #endregion

        #region Errors

        /// <summary>
        /// Error messages for a rejected access token, a failed documentation submission, a
        /// submission with no uploaded document, and an empty required claim field.
        /// </summary>
        public static string Error_Invalid_AccessToken = "Invalid access token.";
        public static string Error_Submit_Document = "Documentation could not be submitted. Please try again.";
        public static string Error_AttachImage_Submit_Document = "Please attach at least one uploaded document.";
        public static string SubmitClaim_Required_Field_Validation = "This field is required.";

        #endregion
    }
}
