using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace SyvoLio.Models
{
    /// <summary>
    /// Home screen answer of the mobile API: the person, the employers, the plans and the badge counts.
    /// </summary>
    public class HomeDetails
    {
        public Person person { get; set; }
        /// <summary>
        /// Stays null when the answer lacks this field, so check it before iterating.
        /// </summary>
        public List<Employer> employers { get; set; }
        public List<Plan> plans { get; set; }
        /// <summary>
        /// This is a plain int, so a missing count reads as 0.
        /// </summary>
        public int transactionsBadgeCount { get; set; }
        public int messagesBadgeCount { get; set; }
        public bool showHsaStatements { get; set; }
        public UsingMyAccount usingMyAccount { get; set; }
    }

    public class Person
    {
        public string firstName { get; set; }
    }

    /// <summary>
    /// One employer of the person, with the employee id the API knows the person by there.
    /// </summary>
    public class Employer
    {
        public string employerName { get; set; }
        public string employeeId { get; set; }
    }

    /// <summary>
    /// Which "Using my account" guides are shown.
    /// </summary>
    public class UsingMyAccount
    {
        public bool showFsa { get; set; }
        public bool showCommuteEase { get; set; }
        public bool showHra { get; set; }
        public bool showHsa { get; set; }
    }

    /// <summary>
    /// A benefit plan of the home screen; the capitalised members are filled by the app for display.
    /// </summary>
    public class Plan
    {
        public string planName { get; set; }
        public string planType { get; set; }
        /// <summary>
        /// Null when the answer has no date, so check HasValue before formatting.
        /// </summary>
        public DateTime? startDate { get; set; }
        public DateTime? endDate { get; set; }
        public DateTime? claimsEndDate { get; set; }
        /// <summary>
        /// Not nullable, so a missing balance reads as 0, the same as a real zero balance.
        /// </summary>
        public decimal balance { get; set; }
        public string cardStatus { get; set; }
        public bool canSubmitClaims { get; set; }
        public PlanDetails planDetails { get; set; }

        public string Title { get; set; }
        public string Date { get; set; }
        public bool DateIsVisible { get; set; }
        public string EndDateOfClaimStatus { get; set; }
        public bool EndDateOfClaimIsVisible { get; set; }
        public bool StatusIsVisible { get; set; }
        public Color StatusColor { get; set; }
        /// <summary>
        /// Formatted text; use balance for any arithmetic.
        /// </summary>
        public string Amount { get; set; }
    }

    public class PlanDetails
    {
        /// <summary>
        /// Null when omitted, so totals must handle null separately from 0.
        /// </summary>
        public decimal? election { get; set; }
        public decimal? employerContribution { get; set; }
        public decimal? depositsToDate { get; set; }
        public decimal? rolloverAmount { get; set; }
        public decimal? amountPaid { get; set; }
        public decimal? pendingPayments { get; set; }
        public decimal? totalDeposits { get; set; }
        public decimal? taxReportableDeposits { get; set; }
        public decimal? interestEarned { get; set; }
        public string accountNumber { get; set; }
        public List<string> messages { get; set; }
        public Contribution contribution { get; set; }
    }

    /// <summary>
    /// Next contributions of a transit or parking plan.
    /// </summary>
    public class Contribution
    {
        public decimal? nextPretaxContribution { get; set; }
        public decimal? nextEmployerContribution { get; set; }
        public decimal? nextPosttaxContribution { get; set; }
        public decimal? nextTotalContribution { get; set; }
        /// <summary>
        /// Not nullable, so it is false when the answer lacks it.
        /// </summary>
        public bool recurringContribution { get; set; }
    }

    /// <summary>
    /// Plan kinds, as the API names them in planType and productType.
    /// </summary>
    public enum HomePlanType
    {
        /// <summary>
        /// Names must stay as the API spells them. Underlying values follow declaration order, so
        /// inserting a member renumbers every member after it.
        /// </summary>
        HCFSA,
        LHCFSA,
        DCFSA,
        IND,
        FSA,
        HRA,
        HRAPC,
        Perpetual,
        PEB,
        HSA,
        Transit,
        Parking
    }
}
