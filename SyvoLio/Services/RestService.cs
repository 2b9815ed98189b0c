/*
 * Wraps the app's calls to the backend HTTP API, one public method per screen or action, each
 * returning an operation result that the caller checks for Status and Result. Most methods take
 * the same path: read the access and refresh tokens from SecureStorage, refresh first if the
 * access token is missing, rebuild the shared client's headers, send the request and deserialize
 * the JSON body on success. A 401 leads to one refresh and one recursive retry, limited by the
 * forceToRefresh flag. Exceptions are caught, logged and sent to App Center Crashes, and most
 * methods also record Analytics events.
 */
using SyvoLio.Interfaces;
using SyvoLio.Loggers;
using SyvoLio.Models;
using SyvoLio.Models.Base.ContactUS;
using SyvoLio.Resources;
using SyvoLio.Utility;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Newtonsoft.Json;
using Prism.AppModel;
using Prism.Logging;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace SyvoLio.Services
{
    /// <summary>
    /// Holds one HttpClient per instance, so all requests made through the same instance share its
    /// default headers, and each method rewrites those headers before it sends.
    /// </summary>
    public class RestService : IRestService
    {
        /// <summary>
        /// Reused for every request. Headers live on DefaultRequestHeaders rather than on each
        /// message, so the values in effect are whatever the last AddHeaders call, or the upload
        /// method's own header block, left there.
        /// </summary>
        private readonly HttpClient client;
        private readonly ILogger logger;
        /// <summary>
        /// Exchanges the stored refresh token for a new access token. Both the up-front refresh and
        /// the 401 retry paths call it.
        /// </summary>
        private readonly IOpenIDOperation openIDOperation;

        /// <summary>
        /// Creates its own client and an App Center logger but never assigns openIDOperation. Any
        /// call that reaches a token refresh therefore needs an instance built with the
        /// three-argument constructor.
        /// </summary>
        public RestService()
        {
            client = new HttpClient();

            logger = new AppCenterLogger();
        }

        /// <summary>
        /// The logger and the token-refresh operation come from the caller. The HttpClient is still
        /// created here and belongs to this instance.
        /// </summary>
        public RestService(IApplicationStore applicationStore, ILogger logger, IOpenIDOperation _openIDOperation)
        {
            client = new HttpClient();
            this.openIDOperation = _openIDOperation;
            this.logger = logger;
        }

        /// <summary>
        /// Resets the shared client's default headers to a JSON Accept header, plus a Bearer
        /// Authorization header when a token is given. Clearing first stops values from an earlier
        /// request, such as the multipart Accept set during uploads or an older token, from
        /// carrying over. A null or empty token sends the request with no Authorization header at
        /// all.
        /// </summary>
        void AddHeaders(string token = null)
        {
            client.DefaultRequestHeaders.Accept.Clear();
            client.DefaultRequestHeaders.Clear();
            client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
            if (!string.IsNullOrEmpty(token))
                client.DefaultRequestHeaders.Add("Authorization", $"Bearer {token}");
        }

        /// <summary>
        /// Reads the access token from SecureStorage on every call instead of caching it. A token
        /// saved by a refresh is therefore seen by the next read, both the re-read right after a
        /// refresh and the one inside a recursive retry.
        /// </summary>
        async Task<string> GetAuthToken()
        {
            return await SecureStorage.GetAsync("access_token");
        }

        #region Home Screen

        /// <summary>
        /// Fetches the home screen data for an employee and also caches it in
        /// ExtensionUtility.homeResults. An empty or null empID falls back to the EmployeeId saved
        /// in SecureStorage. Returns Status true with the parsed HomeDetails on success and a
        /// message on a 500. Any other outcome returns the result as first created, and exceptions
        /// are reported rather than rethrown.
        /// </summary>
        public async Task<IOperationResult<HomeDetails>> GetHomeDeatilsList(string empID, bool forceToRefresh = false)
        {
            // The event name is the resource string with the employee id appended, so each id
            // yields its own event name.
            Analytics.TrackEvent(ErrorLogResources.GetHomeDeatilsList_API_Call + empID);
            // Created before the try block so the catch path and every early exit can still return
            // it.
            IOperationResult<HomeDetails> operationResult = new OperationResult<HomeDetails>();
            try
            {

                var authToken = await GetAuthToken();
                var empId = await SecureStorage.GetAsync("EmployeeId");
                // The refresh token is read once here and reused both for the up-front refresh and
                // for the 401 retry below.
                var refreshToken = await SecureStorage.GetAsync("refresh_token");
                // Up-front refresh when no access token is stored. Unlike the 401 branch, this
                // path checks neither connectivity nor whether a refresh token exists. If the
                // token is still empty afterwards, the request goes out without Authorization.
                if (string.IsNullOrEmpty(authToken))
                {
                    await openIDOperation.GetRefreshToken(refreshToken);
                    authToken = await GetAuthToken();
                }

                // Must run after the token is final, because it clears the shared headers and
                // rebuilds them with that value.
                AddHeaders(authToken);

                // Prefers the caller's id. With empID empty and a stored EmployeeId of 42, the
                // path ends in /HomeScreen/42. With empID 7, it ends in /HomeScreen/7 whatever is
                // in storage.
                var url = $"{Constants.API_BASE_ADDRESS}/api/Screens/HomeScreen/{(string.IsNullOrEmpty(empID) ? empId : empID)}";

                var response = await client.GetAsync(url);
                if (response.IsSuccessStatusCode)
                {
                    var responseContent = await response.Content.ReadAsStringAsync();

                    operationResult.Result = JsonConvert.DeserializeObject<HomeDetails>(responseContent);
                    // Set only after deserialization succeeds. A body that fails to parse throws
                    // before this line, leaving both the cache and Status untouched, and control
                    // goes to the catch block.
                    ExtensionUtility.homeResults = operationResult.Result;
                    operationResult.Status = true;
                }
                else if (response.StatusCode == System.Net.HttpStatusCode.Unauthorized && !forceToRefresh)
                { 
                    // forceToRefresh limits this to one retry. The recursive call passes true, so
                    // a second 401 falls through and returns without Status set to true. If the
                    // device is offline or no refresh token is stored, no retry happens at all.
                    if ((Connectivity.NetworkAccess == NetworkAccess.Internet) && refreshToken != null)
                    {
                        await openIDOperation.GetRefreshToken(refreshToken);
                        // The retry's result replaces this one whole. The retry reads the access
                        // token from storage again, so it only gains something if GetRefreshToken
                        // saved the new token under access_token.
                        operationResult = await GetHomeDeatilsList(empID, true);
                    }
                }
                else if (response.StatusCode == System.Net.HttpStatusCode.InternalServerError)
                {
                    // Only this method treats a 500 separately. Other non-success codes apart from
                    // 401 leave Message unset here.
                    operationResult.Status = false;
                    operationResult.Message = "Internal Server Error.";
                }
            }
            catch (Exception ex)
            {
                // Errors from storage, the network, deserialization or the refresh call all end up
                // here. The method still returns the result built so far, so callers get a result
                // object instead of an exception.
                logger.Log(ex, Category.Debug, Priority.None);
                Crashes.TrackError(ex.InnerException);
                Crashes.TrackError(ex);
                Analytics.TrackEvent(ErrorLogResources.GetHomeDeatilsList_API_Crash + empID);
            }

            return operationResult;
        } 
        #endregion

        #region Transaction Screen

        /// <summary>
        /// Fetches the transactions screen data with the same token, fallback-id and single-retry
        /// flow as the home call, but with no caching and no special case for a 500.
        /// </summary>
        public async Task<IOperationResult<TransactionVM>> GetTransactionList(string employeeId,bool forceToRefresh = false)
        {
            Analytics.TrackEvent(ErrorLogResources.GetTransactionList_API_Call);
            IOperationResult<TransactionVM> operationResult = new OperationResult<TransactionVM>();
            try
            {

                // Read up front even when employeeId is supplied, because the URL choice below may
                // need it.
                var empId = await SecureStorage.GetAsync("EmployeeId");

                var refreshToken = await SecureStorage.GetAsync("refresh_token");

                var authToken = await GetAuthToken();

                if (string.IsNullOrEmpty(authToken))
                {
                    await openIDOperation.GetRefreshToken(refreshToken);
                    authToken = await GetAuthToken();
                }

                AddHeaders(authToken);

                // An empty employeeId selects the stored EmployeeId for the last path segment.
                var url = $"{Constants.API_BASE_ADDRESS}/api/Screens/TransactionsScreen/{(string.IsNullOrEmpty(employeeId) ? empId : employeeId)}";

                var response = await client.GetAsync(url);
                if (response.IsSuccessStatusCode)
                {
                    var responseContent = await response.Content.ReadAsStringAsync();

                    operationResult.Result = JsonConvert.DeserializeObject<TransactionVM>(responseContent);
                    operationResult.Status = true;
                }
                else if (response.StatusCode == System.Net.HttpStatusCode.Unauthorized && !forceToRefresh)
                {
                    // The retry passes forceToRefresh as true, so a repeated 401 ends the chain
                    // instead of recursing again.
                    if ((Connectivity.NetworkAccess == NetworkAccess.Internet) && refreshToken != null)
                    {
                        await openIDOperation.GetRefreshToken(refreshToken);
                        operationResult = await GetTransactionList(employeeId, true);
                    }
                }
            }
            catch (Exception ex)
            {
                logger.Log(ex, Category.Debug, Priority.None);
                Crashes.TrackError(ex.InnerException);
                Crashes.TrackError(ex);
                // The crash event uses employeeId as it was passed, which may be empty even though
                // the URL used the stored id.
                Analytics.TrackEvent(ErrorLogResources.GetTransactionList_API_crash + employeeId);
            }

            return operationResult;
        } 
        #endregion

        #region Message Screen

        /// <summary>
        /// Fetches the message list for the messages screen. The body is deserialized straight into
        /// a List&lt;Message&gt;, so the endpoint has to return a JSON array.
        /// </summary>
        public async Task<IOperationResult<List<Message>>> GetMessageList(string employeeId, bool forceToRefresh = false)
        {
            Analytics.TrackEvent(ErrorLogResources.GetMessagesList_API_Call);
            IOperationResult<List<Message>> operationResult = new OperationResult<List<Message>>();
            try
            {

                var refreshToken = await SecureStorage.GetAsync("refresh_token");

                var authToken = await GetAuthToken();

                if (string.IsNullOrEmpty(authToken))
                {
                    await openIDOperation.GetRefreshToken(refreshToken);
                    authToken = await GetAuthToken();
                }
                AddHeaders(authToken);
                var empId = await SecureStorage.GetAsync("EmployeeId");
                // The same route prefix, MessagesScreen/{id}, is extended with
                // /messages/{messageId} by GetMessageDetail.
                var url = $"{Constants.API_BASE_ADDRESS}/api/Screens/MessagesScreen/{(string.IsNullOrEmpty(employeeId) ? empId : employeeId)}";

                var response = await client.GetAsync(url);
                if (response.IsSuccessStatusCode)
                {
                    var responseContent = await response.Content.ReadAsStringAsync();

                    // A JSON array of zero items yields an empty list, while a body of null leaves
                    // Result null with Status still set to true.
                    operationResult.Result = JsonConvert.DeserializeObject<List<Message>>(responseContent);
                    operationResult.Status = true;
                }
                else if (response.StatusCode == System.Net.HttpStatusCode.Unauthorized && !forceToRefresh)
                {
                    if ((Connectivity.NetworkAccess == NetworkAccess.Internet) && refreshToken != null)
                    {
                        await openIDOperation.GetRefreshToken(refreshToken);
                        // Forwards the original employeeId rather than the resolved one, so the
                        // retry resolves the fallback id from storage again.
                        operationResult = await GetMessageList(employeeId, true);
                    }
                }

            }
            catch (Exception ex)
            {
                logger.Log(ex, Category.Debug, Priority.None);
                Crashes.TrackError(ex.InnerException);
                Crashes.TrackError(ex);
                Analytics.TrackEvent(ErrorLogResources.GetMessagesList_API_crash + employeeId);
            }

            return operationResult;
        } 
        #endregion

        #region Profile Screen

        /// <summary>
        /// Fetches the profile screen data. Here the parameter is empid and the stored value is the
        /// local employeeId, the reverse of the naming in the methods above, so the ternary uses
        /// empid whenever it is non-empty.
        /// </summary>
        public async Task<IOperationResult<Profile>> GetProfileDetails(string empid, bool forceToRefresh = false)
        {
            Analytics.TrackEvent(ErrorLogResources.GetProfileDetails_API_Call);
            IOperationResult<Profile> operationResult = new OperationResult<Profile>();
            try
            {

                var authToken = await GetAuthToken();

                var refreshToken = await SecureStorage.GetAsync("refresh_token");

                if (string.IsNullOrEmpty(authToken))
                { 
                    await openIDOperation.GetRefreshToken(refreshToken);
                    authToken = await GetAuthToken();
                }

                AddHeaders(authToken);

                var employeeId = await SecureStorage.GetAsync("EmployeeId");

                var url = $"{Constants.API_BASE_ADDRESS}/api/Screens/MyProfileScreen/{(string.IsNullOrEmpty(empid) ? employeeId : empid)}";

                var response = await client.GetAsync(url);
                if (response.IsSuccessStatusCode)
                {
                    var responseContent = await response.Content.ReadAsStringAsync();

                    // A body that is not valid JSON throws inside DeserializeObject and is handled
                    // by the catch block, with Status left as created.
                    operationResult.Result = JsonConvert.DeserializeObject<Profile>(responseContent);
                    operationResult.Status = true;

                }
                else if (response.StatusCode == System.Net.HttpStatusCode.Unauthorized && !forceToRefresh)
                {
                    if ((Connectivity.NetworkAccess == NetworkAccess.Internet) && refreshToken != null)
                    {
                        await openIDOperation.GetRefreshToken(refreshToken);
                        // Forwards the original empid, so the retry goes through the same fallback
                        // again.
                        operationResult = await GetProfileDetails(empid, true);
                    }
                }


            }
            catch (Exception ex)
            {
                // Reported three ways: the Prism logger at Debug level, Crashes for the inner and
                // outer exceptions, and an Analytics event tagged with empid.
                logger.Log(ex, Category.Debug, Priority.None);
                Crashes.TrackError(ex.InnerException);
                Crashes.TrackError(ex);
                Analytics.TrackEvent(ErrorLogResources.GetProfileDetails_API_crash + empid);
            }

            return operationResult;
        }

        /// <summary>
        /// Fetches a single message's detail by reusing the messages-screen route with
        /// /messages/{messageId} appended.
        /// </summary>
        public async Task<IOperationResult<MessageDetail>> GetMessageDetail(string employeeId, string messageId, bool forceToRefresh = false)
        {
            Analytics.TrackEvent(ErrorLogResources.GetMessageDetail_API_Call);
            IOperationResult<MessageDetail> operationResult = new OperationResult<MessageDetail>();
            try
            {
                var authToken = await GetAuthToken();


                var refreshToken = await SecureStorage.GetAsync("refresh_token");

                if (string.IsNullOrEmpty(authToken))
                {
                    await openIDOperation.GetRefreshToken(refreshToken);
                    authToken = await GetAuthToken();
                }
                AddHeaders(authToken);
                var empId = await SecureStorage.GetAsync("EmployeeId");
                // messageId is appended as given. With employee 42 and message 9, the path ends in
                // /MessagesScreen/42/messages/9. A null messageId concatenates as nothing, leaving
                // the path ending in /messages/.
                var url = $"{Constants.API_BASE_ADDRESS}/api/Screens/MessagesScreen/{(string.IsNullOrEmpty(employeeId) ? empId : employeeId)}" + "/messages/" + messageId;

                var response = await client.GetAsync(url);
                if (response.IsSuccessStatusCode)
                {
                    var responseContent = await response.Content.ReadAsStringAsync();

                    operationResult.Result = JsonConvert.DeserializeObject<MessageDetail>(responseContent);
                    operationResult.Status = true;
                }
                else if (response.StatusCode == System.Net.HttpStatusCode.Unauthorized && !forceToRefresh)
                {
                    if ((Connectivity.NetworkAccess == NetworkAccess.Internet) && refreshToken != null)
                    {
                        await openIDOperation.GetRefreshToken(refreshToken);
                        // Both ids are forwarded unchanged, so the retry rebuilds the same URL.
                        operationResult = await GetMessageDetail(employeeId, messageId, true);
                    }
                }
            }
            catch (Exception ex)
            {
                logger.Log(ex, Category.Debug, Priority.None);
                Crashes.TrackError(ex.InnerException);
                Crashes.TrackError(ex);
                Analytics.TrackEvent(ErrorLogResources.GetMessageDetail_API_crash + employeeId);
            }

            return operationResult;
        }

        #endregion

        #region Claim Screen

        /// <summary>
        /// Fetches the data the submit-claim screen needs before a claim is sent, using the shared
        /// token, fallback-id and single-retry flow.
        /// </summary>
        public async Task<IOperationResult<SubmitClaim>> GetSubmitClaim(string empid, bool forceToRefresh = false)
        {
            Analytics.TrackEvent(ErrorLogResources.GetSubmitClaim_API_Call);
            IOperationResult<SubmitClaim> operationResult = new OperationResult<SubmitClaim>();
            try
            {
                var authToken = await GetAuthToken();

                var refreshToken = await SecureStorage.GetAsync("refresh_token");

                if (string.IsNullOrEmpty(authToken))
                {
                    await openIDOperation.GetRefreshToken(refreshToken);
                    authToken = await GetAuthToken();
                }
                AddHeaders(authToken);
                var employeeId = await SecureStorage.GetAsync("EmployeeId");
                // An empty empid selects the stored EmployeeId.
                var url = $"{Constants.API_BASE_ADDRESS}/api/Screens/SubmitClaimScreen/{(string.IsNullOrEmpty(empid) ? employeeId : empid)}";

                var response = await client.GetAsync(url);
                if (response.IsSuccessStatusCode)
                {
                    var responseContent = await response.Content.ReadAsStringAsync();

                    operationResult.Result = JsonConvert.DeserializeObject<SubmitClaim>(responseContent);
                    operationResult.Status = true;
                }
                else if (response.StatusCode == System.Net.HttpStatusCode.Unauthorized && !forceToRefresh)
                {
                    if ((Connectivity.NetworkAccess == NetworkAccess.Internet) && refreshToken != null)
                    {
                        await openIDOperation.GetRefreshToken(refreshToken);
                        // A second 401 on this retry returns the result without Status set to
                        // true.
                        operationResult = await GetSubmitClaim(empid, true);
                    }
                }

            }
            catch (Exception ex)
            {
                logger.Log(ex, Category.Debug, Priority.None);
                Crashes.TrackError(ex.InnerException);
                Crashes.TrackError(ex);
                Analytics.TrackEvent(ErrorLogResources.GetSubmitClaim_API_Crash + empid);
            }

            return operationResult;
        }
        /// <summary>
        /// Asks the claims API whether a coverage applies over a date range. The employee id comes
        /// from the request object and falls back to storage when that field is empty. No Analytics
        /// events are sent; only the logger and Crashes record exceptions.
        /// </summary>
        public async Task<IOperationResult<CheckCoverageResponse>> CheckCoverage(CheckCoverageRequest checkCoverage, bool forceToRefresh = false)
        {
            IOperationResult<CheckCoverageResponse> operationResult = new OperationResult<CheckCoverageResponse>();
            try
            {
                var authToken = await GetAuthToken();


                var refreshToken = await SecureStorage.GetAsync("refresh_token");

                if (string.IsNullOrEmpty(authToken))
                {
                    await openIDOperation.GetRefreshToken(refreshToken);
                    authToken = await GetAuthToken();
                }
                AddHeaders(authToken);
                var employeeId = await SecureStorage.GetAsync("EmployeeId");
                // The request object is read here, so a null checkCoverage throws, is caught
                // below, and the method returns the result as first created.
                var url = $"{Constants.API_BASE_ADDRESS}/api/Claims/CheckCoverage/{(string.IsNullOrEmpty(checkCoverage.employeeId) ? employeeId : checkCoverage.employeeId)}";
                // Dates are formatted with the invariant culture, so the query always has a
                // two-digit month, a two-digit day and a four-digit year separated by slashes,
                // whatever the device's regional settings. Under the current culture the separator
                // could differ. coverageId goes in using its default string form.
                url += $"?coverageId={checkCoverage.coverageId}&startDate={checkCoverage.startDate.ToString("MM/dd/yyyy", CultureInfo.InvariantCulture)}&endDate={checkCoverage.endDate.ToString("MM/dd/yyyy", CultureInfo.InvariantCulture)}";


                // Sent as a GET, with every input carried in the path and the query string.
                var response = await client.GetAsync(url);
                if (response.IsSuccessStatusCode)
                {
                    var responseContent = await response.Content.ReadAsStringAsync();
                    operationResult.Result = JsonConvert.DeserializeObject<CheckCoverageResponse>(responseContent);
                    operationResult.Status = true;
                }
                else if (response.StatusCode == System.Net.HttpStatusCode.Unauthorized && !forceToRefresh)
                {
                    if ((Connectivity.NetworkAccess == NetworkAccess.Internet) && refreshToken != null)
                    {
                        await openIDOperation.GetRefreshToken(refreshToken);
                        // Passes the same request object back, so the retry rebuilds the identical
                        // URL and query.
                        operationResult = await CheckCoverage(checkCoverage, true);
                    }
                }
            }
            catch (Exception ex)
            {
                logger.Log(ex, Category.Debug, Priority.None);
                Crashes.TrackError(ex.InnerException);
                Crashes.TrackError(ex);
            }

            return operationResult;
        }

        /// <summary>
        /// Sends a claim as a JSON POST body to the submit-claim endpoint for the given or stored
        /// employee, and parses the reply into a SubmitClaimResponse.
        /// </summary>
        public async Task<IOperationResult<SubmitClaimResponse>> PostSubmitClaim(string empid, SubmitClaimRequest submitClaim, bool forceToRefresh = false)
        {
            Analytics.TrackEvent(ErrorLogResources.PostSubmitClaim_API_Call);
            IOperationResult<SubmitClaimResponse> operationResult = new OperationResult<SubmitClaimResponse>();
            try
            {
                var authToken = await GetAuthToken();


                var refreshToken = await SecureStorage.GetAsync("refresh_token");

                if (string.IsNullOrEmpty(authToken))
                {
                    await openIDOperation.GetRefreshToken(refreshToken);
                    authToken = await GetAuthToken();
                }
                AddHeaders(authToken);
                var employeeId = await SecureStorage.GetAsync("EmployeeId");
                var url = $"{Constants.API_BASE_ADDRESS}/api/Claims/SubmitClaim/{(string.IsNullOrEmpty(empid) ? employeeId : empid)}";
                // Serialized with Newtonsoft's default settings, then wrapped in a UTF-8 body
                // labelled application/json.
                var request = JsonConvert.SerializeObject(submitClaim);
                var strContent = new StringContent(request, Encoding.UTF8, "application/json");
                var response = await client.PostAsync(url, strContent);

                if (response.IsSuccessStatusCode)
                {
                    var responseContent = await response.Content.ReadAsStringAsync();

                    operationResult.Result = JsonConvert.DeserializeObject<SubmitClaimResponse>(responseContent);
                    operationResult.Status = true;
                }
                else if (response.StatusCode == System.Net.HttpStatusCode.Unauthorized && !forceToRefresh)
                {

                    if ((Connectivity.NetworkAccess == NetworkAccess.Internet) && refreshToken != null)
                    {
                        await openIDOperation.GetRefreshToken(refreshToken);
                        // The retry posts the whole claim again. The server sees a second
                        // submission only after the first was rejected with 401.
                        operationResult = await PostSubmitClaim(empid, submitClaim, true);
                    }
                }
            }
            catch (Exception ex)
            {
                logger.Log(ex, Category.Debug, Priority.None);
                Crashes.TrackError(ex.InnerException);
                Crashes.TrackError(ex);
                Analytics.TrackEvent(ErrorLogResources.PostSubmitClaim_API_Crash + empid);
            }

            return operationResult;
        }

        /// <summary>
        /// Uploads a document described by FileUploadDTO for the given or stored employee. Unlike
        /// the other methods, it sets Status to false explicitly on failures other than a first
        /// 401.
        /// </summary>
        public async Task<IOperationResult<string>> UploadDocument(string empid, FileUploadDTO fileUploadDTO, bool forceToRefresh = false)
        {
            Analytics.TrackEvent(ErrorLogResources.PostUploadDocument_API_Call);
            IOperationResult<string> operationResult = new OperationResult<string>();
            try
            {
                var authToken = await GetAuthToken();


                var refreshToken = await SecureStorage.GetAsync("refresh_token");

                if (string.IsNullOrEmpty(authToken))
                {
                    await openIDOperation.GetRefreshToken(refreshToken);
                    authToken = await GetAuthToken();

                }
                AddHeaders(authToken);
                var employeeId = await SecureStorage.GetAsync("EmployeeId");
                var url = $"{Constants.API_BASE_ADDRESS}/api/Claims/UploadDocument/{(string.IsNullOrEmpty(empid) ? employeeId : empid)}";

                // Rebuilds the headers after AddHeaders, replacing the JSON Accept value with
                // multipart/form-data. Clear also removes Authorization, so the token has to be
                // added again below. The body that follows is still sent as JSON.
                client.DefaultRequestHeaders.Accept.Clear();
                client.DefaultRequestHeaders.Clear();
                client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("multipart/form-data"));
                if (!string.IsNullOrEmpty(authToken))
                    client.DefaultRequestHeaders.Add("Authorization", $"Bearer {authToken}");

                // The DTO is serialized to JSON and posted as a UTF-8 string body, the same way as
                // the claim submission.
                var request = JsonConvert.SerializeObject(fileUploadDTO);
                var strContent = new StringContent(request, Encoding.UTF8, "application/json");
                var response = await client.PostAsync(url, strContent);
                if (response.IsSuccessStatusCode)
                {
                    var responseContent = await response.Content.ReadAsStringAsync();

                    // The success body is parsed as a JSON string, so it must be valid JSON such
                    // as a quoted string. Plain text that is not JSON throws and ends in the catch
                    // block.
                    operationResult.Result = JsonConvert.DeserializeObject<string>(responseContent);
                    operationResult.Status = true;
                }
                else if (response.StatusCode == System.Net.HttpStatusCode.Unauthorized && !forceToRefresh)
                {

                    if ((Connectivity.NetworkAccess == NetworkAccess.Internet) && refreshToken != null)
                    {
                        await openIDOperation.GetRefreshToken(refreshToken);
                        operationResult = await UploadDocument(empid, fileUploadDTO, true);
                    }
                }
                else
                {
                    // Reached for any other status code, and also for a 401 on the retry, since
                    // forceToRefresh is then true. A first 401 while offline or without a refresh
                    // token does not reach here and leaves Status as created.
                    operationResult.Status = false;
                }
            }
            catch (Exception ex)
            {
                logger.Log(ex, Category.Debug, Priority.None);
                Crashes.TrackError(ex.InnerException);
                Crashes.TrackError(ex);
                Analytics.TrackEvent(ErrorLogResources.PostUploadDocument_API_Crash + empid);
            }

            return operationResult;
        }

        #endregion

        /// <summary>
        /// Registers or updates this device for push notifications by posting the
        /// DeviceRegistration as JSON. The endpoint takes no employee id in its path.
        /// </summary>
        public async Task<IOperationResult<string>> PushNotificationRegistration(DeviceRegistration deviceRegistration, bool forceToRefresh = false)
        {
            Analytics.TrackEvent(ErrorLogResources.PostPushNotificationRegistration_API_Call);
            IOperationResult<string> operationResult = new OperationResult<string>();
            try
            {
                var authToken = await GetAuthToken();


                var refreshToken = await SecureStorage.GetAsync("refresh_token");

                if (string.IsNullOrEmpty(authToken))
                {
                    await openIDOperation.GetRefreshToken(refreshToken);
                    authToken = await GetAuthToken();
                }
                AddHeaders(authToken);
                var url = $"{Constants.API_BASE_ADDRESS}/api/PushNotification/CreateOrUpdateRegistration";
                var request = JsonConvert.SerializeObject(deviceRegistration);
                var strContent = new StringContent(request, Encoding.UTF8, "application/json");
                // The reply is read as a JSON string into Result, as in the other string-returning
                // posts.
                var response = await client.PostAsync(url, strContent);
                if (response.IsSuccessStatusCode)
                {
                    var responseContent = await response.Content.ReadAsStringAsync();

                    operationResult.Result = JsonConvert.DeserializeObject<string>(responseContent);
                    operationResult.Status = true;
                }
                else if (response.StatusCode == System.Net.HttpStatusCode.Unauthorized && !forceToRefresh)
                {

                    if ((Connectivity.NetworkAccess == NetworkAccess.Internet) && refreshToken != null)
                    {
                        await openIDOperation.GetRefreshToken(refreshToken);
                        // Retries once with forceToRefresh set, posting the same registration
                        // object.
                        operationResult = await PushNotificationRegistration(deviceRegistration,true);
                    }
                }
            }
            catch (Exception ex)
            {
                logger.Log(ex, Category.Debug, Priority.None);
                Crashes.TrackError(ex.InnerException);
                Crashes.TrackError(ex);
                // The employee id for the crash event comes from storage, because this method has
                // no id parameter.
                var employeeId = await SecureStorage.GetAsync("EmployeeId");
                Analytics.TrackEvent(ErrorLogResources.PostPushNotificationRegistration_API_Crash + employeeId);
            }

            return operationResult;
        }

        /// <summary>
        /// Looks up a registration id for a device token by POSTing an empty body, with deviceId as
        /// the last path segment. It reuses the push-registration Analytics event names, so
        /// Analytics cannot tell these calls apart from PushNotificationRegistration.
        /// </summary>
        public async Task<IOperationResult<string>> RegistrationIDByDevice(string deviceId, bool forceToRefresh = false)
        {
            Analytics.TrackEvent(ErrorLogResources.PostPushNotificationRegistration_API_Call);
            IOperationResult<string> operationResult = new OperationResult<string>();
            try
            {
                var authToken = await GetAuthToken();

                var refreshToken = await SecureStorage.GetAsync("refresh_token");

                if (string.IsNullOrEmpty(authToken))
                {
                    await openIDOperation.GetRefreshToken(refreshToken);
                    authToken = await GetAuthToken();
                }
                AddHeaders(authToken);
                var url = $"{Constants.API_BASE_ADDRESS}/api/PushNotification/RegistrationIdByDeviceToken/" + deviceId;                
                // An empty string is sent because PostAsync takes a content object. The server
                // receives zero bytes labelled application/json.
                var strContent = new StringContent("", Encoding.UTF8, "application/json");
                var response = await client.PostAsync(url, strContent);
                if (response.IsSuccessStatusCode)
                {
                    var responseContent = await response.Content.ReadAsStringAsync();

                    operationResult.Result = JsonConvert.DeserializeObject<string>(responseContent);
                    operationResult.Status = true;
                }
                else if (response.StatusCode == System.Net.HttpStatusCode.Unauthorized && !forceToRefresh)
                {

                    if ((Connectivity.NetworkAccess == NetworkAccess.Internet) && refreshToken != null)
                    {
                        await openIDOperation.GetRefreshToken(refreshToken);
                        // deviceId is forwarded unchanged, so the retry posts to the same URL.
                        operationResult = await RegistrationIDByDevice(deviceId, true);
                    }
                }
            }
            catch (Exception ex)
            {
                logger.Log(ex, Category.Debug, Priority.None);
                Crashes.TrackError(ex.InnerException);
                Crashes.TrackError(ex);
                var employeeId = await SecureStorage.GetAsync("EmployeeId");
                Analytics.TrackEvent(ErrorLogResources.PostPushNotificationRegistration_API_Crash + employeeId);
            }

            return operationResult;
        }


        /// <summary>
        /// Fetches the contact-us topics for the given or stored employee. Like CheckCoverage, it
        /// sends no Analytics events.
        /// </summary>
        public async Task<IOperationResult<Contact>> GetContactTopicDetails(string empid, bool forceToRefresh = false)
        {
            IOperationResult<Contact> operationResult = new OperationResult<Contact>();
            try
            {
                var authToken = await GetAuthToken();


                var refreshToken = await SecureStorage.GetAsync("refresh_token");

                if (string.IsNullOrEmpty(authToken))
                {
                    await openIDOperation.GetRefreshToken(refreshToken);
                    authToken = await GetAuthToken();
                }
                AddHeaders(authToken);
                var employeeId = await SecureStorage.GetAsync("EmployeeId");
                var url = $"{Constants.API_BASE_ADDRESS}/api/Messaging/GetContactUsTopics/{(string.IsNullOrEmpty(empid) ? employeeId : empid)}";

                var response = await client.GetAsync(url);
                if (response.IsSuccessStatusCode)
                {
                    var responseContent = await response.Content.ReadAsStringAsync();

                    // The body is parsed into a single Contact object.
                    operationResult.Result = JsonConvert.DeserializeObject<Contact>(responseContent);
                    operationResult.Status = true;
                }
                else if (response.StatusCode == System.Net.HttpStatusCode.Unauthorized && !forceToRefresh)
                {

                    if ((Connectivity.NetworkAccess == NetworkAccess.Internet) && refreshToken != null)
                    {
                        await openIDOperation.GetRefreshToken(refreshToken);
                        operationResult = await GetContactTopicDetails(empid, true);
                    }
                }
            }
            catch (Exception ex)
            {
                logger.Log(ex, Category.Debug, Priority.None);
                Crashes.TrackError(ex.InnerException);
                Crashes.TrackError(ex);
            }

            return operationResult;
        }

        /// <summary>
        /// Posts a contact-us message. empid is appended directly with no fallback to the stored
        /// EmployeeId, so a null or empty empid produces a URL ending in /SubmitContactUsMessage/.
        /// </summary>
        public async Task<IOperationResult<string>> SubmitContactUsMessage(string empid, SubmitContactUs submitContactUs, bool forceToRefresh = false)
        {
            IOperationResult<string> operationResult = new OperationResult<string>();
            try
            {
                var authToken = await GetAuthToken();


                var refreshToken = await SecureStorage.GetAsync("refresh_token");

                if (string.IsNullOrEmpty(authToken))
                {
                    await openIDOperation.GetRefreshToken(refreshToken);
                    authToken = await GetAuthToken();
                }
                AddHeaders(authToken);
                var url = $"{Constants.API_BASE_ADDRESS}/api/Messaging/SubmitContactUsMessage/" + empid;
                // The message object is serialized as JSON with default settings.
                var request = JsonConvert.SerializeObject(submitContactUs);
                var strContent = new StringContent(request, Encoding.UTF8, "application/json");
                var response = await client.PostAsync(url, strContent);
                if (response.IsSuccessStatusCode)
                {
                    var responseContent = await response.Content.ReadAsStringAsync();

                    operationResult.Result = JsonConvert.DeserializeObject<string>(responseContent);
                    operationResult.Status = true;
                }
                else if (response.StatusCode == System.Net.HttpStatusCode.Unauthorized && !forceToRefresh)
                {

                    if ((Connectivity.NetworkAccess == NetworkAccess.Internet) && refreshToken != null)
                    {
                        await openIDOperation.GetRefreshToken(refreshToken);
                        // Retries once after a refresh, sending the same message again.
                        operationResult = await SubmitContactUsMessage(empid, submitContactUs, true);
                    }
                }
            }
            catch (Exception ex)
            {
                logger.Log(ex, Category.Debug, Priority.None);
                Crashes.TrackError(ex.InnerException);
                Crashes.TrackError(ex);
                var employeeId = await SecureStorage.GetAsync("EmployeeId");
            }

            return operationResult;
        }

        /// <summary>
        /// Posts benefits-card documentation for empid. Unlike the other methods, a missing access
        /// token is not refreshed up front: the method returns at once with Status false and the
        /// invalid-token message. Only a 401 from the server leads to a refresh and retry.
        /// </summary>
        public async Task<IOperationResult<string>> SubmitDocumentation(string empid, SubmitDocumentation submitDocumentation, bool forceToRefresh = false)
        {
            IOperationResult<string> operationResult = new OperationResult<string>();
            try
            {
                string authToken = await GetAuthToken();

                var refreshToken = await SecureStorage.GetAsync("refresh_token");

                if (string.IsNullOrEmpty(authToken))
                {
                    operationResult.Message = ErrorLogResources.Error_Invalid_AccessToken;
                    operationResult.Status = false;
                    return operationResult;
                }
                AddHeaders(authToken);
                // empid is concatenated as given, with no fallback to the stored id.
                var url = $"{Constants.API_BASE_ADDRESS}/api/BenefitsCard/SubmitDocumentation/" + empid;
                var request = JsonConvert.SerializeObject(submitDocumentation);
                var strContent = new StringContent(request, Encoding.UTF8, "application/json");
                var response = await client.PostAsync(url, strContent);
                if (response.IsSuccessStatusCode)
                {
                    var responseContent = await response.Content.ReadAsStringAsync();

                    operationResult.Result = JsonConvert.DeserializeObject<string>(responseContent);
                    operationResult.Status = true;
                }
                else if (response.StatusCode == System.Net.HttpStatusCode.Unauthorized && !forceToRefresh)
                {

                    if ((Connectivity.NetworkAccess == NetworkAccess.Internet) && refreshToken != null)
                    {
                        await openIDOperation.GetRefreshToken(refreshToken);
                        // The retry passes true, so a second 401 returns without Status set and
                        // without another refresh.
                        operationResult = await SubmitDocumentation(empid, submitDocumentation, true);
                    }
                }
            }
            catch (Exception ex)
            {
                logger.Log(ex, Category.Debug, Priority.None);
                Crashes.TrackError(ex.InnerException);
                Crashes.TrackError(ex);
                var employeeId = await SecureStorage.GetAsync("EmployeeId");
            }

            return operationResult;
        }

        /// <summary>
        /// Posts a feedback message using the same SubmitContactUs body as SubmitContactUsMessage
        /// but a different endpoint, again using empid exactly as given.
        /// </summary>
        public async Task<IOperationResult<string>> SubmitFeedbackMessage(string empid, SubmitContactUs submitContactUs, bool forceToRefresh = false)
        {
            IOperationResult<string> operationResult = new OperationResult<string>();
            try
            {
                var refreshToken = await SecureStorage.GetAsync("refresh_token");

                var authToken = await GetAuthToken();


                if (string.IsNullOrEmpty(authToken))
                {
                    await openIDOperation.GetRefreshToken(refreshToken);
                    authToken = await GetAuthToken();
                }
                AddHeaders(authToken);
                // A null empid concatenates as nothing, leaving the URL ending in
                // /SubmitFeedbackMessage/.
                var url = $"{Constants.API_BASE_ADDRESS}/api/Messaging/SubmitFeedbackMessage/" + empid;
                var request = JsonConvert.SerializeObject(submitContactUs);
                var strContent = new StringContent(request, Encoding.UTF8, "application/json");
                var response = await client.PostAsync(url, strContent);
                if (response.IsSuccessStatusCode)
                {
                    var responseContent = await response.Content.ReadAsStringAsync();

                    operationResult.Result = JsonConvert.DeserializeObject<string>(responseContent);
                    operationResult.Status = true;
                }
                else if (response.StatusCode == System.Net.HttpStatusCode.Unauthorized && !forceToRefresh)
                {

                    if ((Connectivity.NetworkAccess == NetworkAccess.Internet) && refreshToken != null)
                    {
                        await openIDOperation.GetRefreshToken(refreshToken);
                        // The retry posts the same feedback again after a refresh. Its result,
                        // successful or not, is what the caller receives.
                        operationResult = await SubmitFeedbackMessage(empid, submitContactUs, true);
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged and sent to Crashes only. No Analytics event is recorded
                // for this method.
                logger.Log(ex, Category.Debug, Priority.None);
                Crashes.TrackError(ex.InnerException);
                Crashes.TrackError(ex);
                var employeeId = await SecureStorage.GetAsync("EmployeeId");
            }

            return operationResult;
        }
        
    }

}
