using System;
using System.Collections.Generic;

namespace SyvoLio.Models
{
    /// <summary>
    /// Submit claim screen answer of the mobile API: the plans a claim can be filed against, providers and dependents.
    /// </summary>
    public class SubmitClaim
    {
        public bool hasBenefitsCard { get; set; }
        public List<PlanType> planTypes { get; set; }
        public List<Provider> providers { get; set; }
        public List<Dependent> dependents { get; set; }
    }

    /// <summary>
    /// A plan (coverage) a claim can be filed against.
    /// </summary>
    public class PlanType
    {
        public string id { get; set; }
        public string name { get; set; }
        public string productType { get; set; }
        /// <summary>
        /// Null when the answer omits it, so treat null apart from false wherever the form depends
        /// on it.
        /// </summary>
        public bool? isDependentRequired { get; set; }
        public bool? isExpenseTypeRequired { get; set; }
        public bool hasUncoveredMedicalCare { get; set; }
        public string uncoveredMedicalCareDescription { get; set; }
        public List<ExpenseType> expenseTypes { get; set; }
        public List<PaymentOrder> paymentOrders { get; set; }
    }

    public class ExpenseType
    {
        public string id { get; set; }
        public string name { get; set; }
    }

    public class PaymentOrder
    {
        public string id { get; set; }
        public string name { get; set; }
    }

    public class Provider
    {
        public string id { get; set; }
        public string name { get; set; }
    }

    public class Dependent
    {
        public string id { get; set; }
        public string name { get; set; }
    }

    /// <summary>
    /// Asks whether the plan covers the expense dates.
    /// </summary>
    public class CheckCoverageRequest
    {
        public string employeeId { get; set; }
        public string coverageId { get; set; }
        /// <summary>
        /// Not nullable, so an unset date stays DateTime.MinValue.
        /// </summary>
        public DateTime startDate { get; set; }
        public DateTime endDate { get; set; }
    }

    public class CheckCoverageResponse
    {
        public bool hasError { get; set; }
        public string errorMessage { get; set; }
    }

    /// <summary>
    /// One claim line as the user filled it in; the date strings are for the review page.
    /// </summary>
    public class OnlineClaim
    {
        public DateTime incurStartDate { get; set; }
        public DateTime incurEndDate { get; set; }
        /// <summary>
        /// Held as a double, so decimal cents are not exact in binary.
        /// </summary>
        public double amount { get; set; }
        public string provider { get; set; }
        public string paymentOrderID { get; set; }
        public string coverageGroupID { get; set; }
        public bool? isDependentClaim { get; set; }
        public string dependentID { get; set; }
        public string fsaExpenseTypeID { get; set; }

        /// <summary>
        /// Text for the review page; the DateTime fields above hold the actual values.
        /// </summary>
        public string incurStartDateString { get; set; }
        public string incurEndDateString { get; set; }
    }

    public class SubmitClaimRequest
    {
        /// <summary>
        /// Cased ID here but Id in CheckCoverageRequest.employeeId, and a case-sensitive serializer
        /// writes each exactly as spelled.
        /// </summary>
        public string employeeID { get; set; }
        public DateTime claimDate { get; set; }
        /// <summary>
        /// A double, like each line's amount: 0.1 + 0.2 gives 0.30000000000000004, so round before
        /// comparing totals.
        /// </summary>
        public double claimTotal { get; set; }
        public List<OnlineClaim> onlineClaims { get; set; }
        /// <summary>
        /// Ids the API gave uploaded files (see Attachment.Id), so each file must be uploaded
        /// before the claim that names it.
        /// </summary>
        public List<string> userDocumentIDs { get; set; }
    }

    public class SubmitClaimResponse
    {
        public bool hasError { get; set; }
        public string errorMessage { get; set; }
    }

    /// <summary>
    /// A receipt uploaded before the claim or documentation that names it.
    /// </summary>
    public class FileUploadDTO
    {
        public string FileName { get; set; }
        public string FileExtension { get; set; }
        /// <summary>
        /// Extension and MIME type are given separately, so keep the two consistent with each
        /// other.
        /// </summary>
        public string FileMime { get; set; }
        public byte[] FileBytes { get; set; }
    }

    /// <summary>
    /// Documents sent for a benefits card swipe that asks for them.
    /// </summary>
    public class SubmitDocumentation
    {
        public string swipeId { get; set; }
        public List<string> userDocumentIds { get; set; }
    }
}
