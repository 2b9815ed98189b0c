/*
 * Holds the transactions screen answer: TransactionVM pairs the transaction list with the choices
 * the filter page offers. Transaction covers every kind of transaction in one class, so almost all
 * its fields are nullable and each kind fills only those that apply to it. The lowercase fields at
 * the top of each class come from the API; the display fields below them are filled in by the app
 * before binding.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace SyvoLio.Models
{
    /// <summary>
    /// Transactions screen answer of the mobile API.
    /// </summary>
    public class TransactionVM
    {
        public List<Transaction> transactions { get; set; }
        public FilterMetadata filterMetadata { get; set; }
    }

    /// <summary>
    /// What the transaction filter page offers: date range, plans, types and statuses.
    /// </summary>
    public class FilterMetadata
    {
        /// <summary>
        /// Both ends are nullable, so the offered range may be open on either side.
        /// </summary>
        public DateTime? from { get; set; }
        public DateTime? to { get; set; }
        public List<FilterPlan> planName { get; set; }
        public List<string> type { get; set; }
        public List<string> status { get; set; }
    }

    public class FilterPlan
    {
        /// <summary>
        /// displayName is the text shown in the filter list; value is the plan value that goes with
        /// it.
        /// </summary>
        public string displayName { get; set; }
        public string value { get; set; }
    }

    /// <summary>
    /// A claim, benefits card swipe, deposit or payment; the display members are filled by the app.
    /// </summary>
    public class Transaction
    {
        public string planName { get; set; }
        public string transactionType { get; set; }
        public string status { get; set; }
        public string filterValue { get; set; }
        public DateTime? processedDate { get; set; }
        /// <summary>
        /// Nullable, so a missing amount stays distinct from zero.
        /// </summary>
        public decimal? amount { get; set; }
        /// <summary>
        /// Claim identifiers; which of these are set depends on the transaction kind.
        /// </summary>
        public string rawRequestId { get; set; }
        public string claimLineId { get; set; }
        public string claimFormId { get; set; }
        public DateTime? startDate { get; set; }
        public DateTime? endDate { get; set; }
        public decimal? amountRequested { get; set; }
        public decimal? amountApproved { get; set; }
        public decimal? amountPaid { get; set; }
        public string provider { get; set; }
        public string claimFor { get; set; }
        public string comment { get; set; }
        public string description { get; set; }
        public DateTime? depositDate { get; set; }
        public string paymentType { get; set; }
        public string paymentId { get; set; }
        public string paidTo { get; set; }
        public DateTime? paymentDate { get; set; }
        /// <summary>
        /// Payment lines of a payment transaction, each with its own plan and paid amount.
        /// </summary>
        public List<PaymentDetail> paymentDetail { get; set; }
        /// <summary>
        /// Nullable flags: null means the API sent no answer, which is not the same as false.
        /// </summary>
        public bool? allowDocumentationToBeSubmitted { get; set; }
        public bool? isRepaymentRequired { get; set; }
        /// <summary>
        /// Amount breakdown of a benefits card swipe; each part may be null independently.
        /// </summary>
        public decimal? eligibleAmount { get; set; }
        public decimal? ineligibleAmount { get; set; }
        public decimal? repaidAmount { get; set; }
        public decimal? documentationRequiredAmount { get; set; }
        public decimal? unresolvedAmount { get; set; }
        public decimal? onHoldAmount { get; set; }

        /// <summary>
        /// Display fields, not sent by the API: a status color, formatted date and amount strings,
        /// and a visibility flag.
        /// </summary>
        public Color statusTextColor { get; set; }
        public string dateOfTransaction { get; set; }
        public string amountDisplay { get; set; }
        public bool MoreTransactionVisible { get; set; }
        public string startDateDisplayString { get; set; }
        public string endDateDisplayString { get; set; }
        public string amountPaidDisplayString { get; set; }
        public string documentAmountDisplayString { get; set; }
    }

    /// <summary>
    /// One payment line of a payment transaction.
    /// </summary>
    public class PaymentDetail
    {
        public string claimLineId { get; set; }
        public string paymentPlanName { get; set; }
        public decimal? claimPaidAmount { get; set; }

        /// <summary>
        /// Formatted paid amount and row background, set by the app for display.
        /// </summary>
        public string claimPaidAmountDisplay { get; set; }
        public Color gridBackgroundColor { get; set; }
    }
}
