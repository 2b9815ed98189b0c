/*
 * Declares the asynchronous calls to the mobile API, each returning an IOperationResult with the
 * typed answer, a status flag and a message. Most take the employee id and a forceToRefresh flag
 * that defaults to false. Writes return a string result.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using SyvoLio.Models;
using SyvoLio.Models.Base.ContactUS;

namespace SyvoLio.Services
{
    public interface IRestService
    {
        Task<IOperationResult<HomeDetails>> GetHomeDeatilsList(string empID, bool forceToRefresh = false);

        Task<IOperationResult<TransactionVM>> GetTransactionList(string employeeId, bool forceToRefresh = false);

        Task<IOperationResult<List<Message>>> GetMessageList(string employeeId, bool forceToRefresh = false);

        Task<IOperationResult<Profile>> GetProfileDetails(string empid, bool forceToRefresh = false);

        /// <summary>
        /// Takes isNonLoggedIn instead of forceToRefresh, so a message can be requested without a
        /// logged-in user.
        /// </summary>
        Task<IOperationResult<MessageDetail>> GetMessageDetail(string employeeId, string messageId, bool isNonLoggedIn = false);

        Task<IOperationResult<SubmitClaim>> GetSubmitClaim(string empid, bool forceToRefresh = false);

        /// <summary>
        /// Sends the employee, coverage and date range; the response carries hasError and
        /// errorMessage.
        /// </summary>
        Task<IOperationResult<CheckCoverageResponse>> CheckCoverage(CheckCoverageRequest checkCoverage, bool forceToRefresh = false);

        Task<IOperationResult<SubmitClaimResponse>> PostSubmitClaim(string empid, SubmitClaimRequest submitClaim, bool forceToRefresh = false);

        /// <summary>
        /// Returns a string for the uploaded file, so it completes before the claim or
        /// documentation request whose document id lists it fills.
        /// </summary>
        Task<IOperationResult<string>> UploadDocument(string empid, FileUploadDTO fileUploadDTO, bool forceToRefresh = false);

        Task<IOperationResult<string>> PushNotificationRegistration(DeviceRegistration deviceRegistration, bool forceToRefresh = false);

        /// <summary>
        /// Looks up a registration id by device id, alongside PushNotificationRegistration.
        /// </summary>
        Task<IOperationResult<string>> RegistrationIDByDevice(string deviceId, bool forceToRefresh = false);

        Task<IOperationResult<Contact>> GetContactTopicDetails(string empid, bool forceToRefresh = false);

        Task<IOperationResult<string>> SubmitContactUsMessage(string empid, SubmitContactUs submitContactUs, bool forceToRefresh = false);

        Task<IOperationResult<string>> SubmitDocumentation(string empid, SubmitDocumentation submitDocumentation, bool forceToRefresh = false);

        /// <summary>
        /// Uses the same SubmitContactUs request as SubmitContactUsMessage.
        /// </summary>
        Task<IOperationResult<string>> SubmitFeedbackMessage(string empid, SubmitContactUs submitContactUs, bool forceToRefresh = false);
    }
}
