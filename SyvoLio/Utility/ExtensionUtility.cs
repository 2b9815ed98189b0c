using System.Collections.ObjectModel;
using SyvoLio.Models;

namespace SyvoLio.Utility
{
    /// <summary>
    /// State the pages and view models share while the app runs.
    /// </summary>
    public static class ExtensionUtility
    {
        #region Home

        /// <summary>
        /// Last home screen answer (plans, person, employers, badges).
        /// </summary>
        public static HomeDetails homeResults;

        /// <summary>
        /// Which "Using my account" links the home screen answer allows.
        /// </summary>
        public static UsingMyAccount usingMyAccount;

        /// <summary>
        /// The employer the user works with now (switch employer).
        /// </summary>
        public static Employer selectedEmployer;

        #endregion

        #region Tabs and pages

        /// <summary>
        /// Index of the tab shown when the user left the tabs for a menu page.
        /// </summary>
        public static int tabbarIndex;

        /// <summary>
        /// These static fields live for the whole process. Bools start false and references null,
        /// and nothing here resets them, so a value stays until some code overwrites it.
        /// </summary>
        public static bool firstTime;

        /// <summary>
        /// Name of the page the Android back button must close first (the using-account URL page).
        /// </summary>
        public static string currentPageName;

        public static bool isMasterPageOpened;

        public static bool isPopupOpen;

        public static bool isBrowserOpen;

        public static bool FromusingMyAccount;

        public static bool IsBackUsingAccount;

        public static bool FromMessageDetail;

        #endregion

        #region Transactions and messages

        /// <summary>
        /// Transactions and messages kept while moving between pages, so the tabs don't reload them.
        /// </summary>
        public static ObservableCollection<Transaction> transactions;

        /// <summary>
        /// Null until first assigned, like the transactions list, so readers must check before use.
        /// </summary>
        public static ObservableCollection<Message> messages;

        /// <summary>
        /// Filter choices the transactions answer offers.
        /// </summary>
        public static FilterMetadata filterMetadata;

        /// <summary>
        /// The account detail page sets IsFromFilter when it sends the user to the transactions tab
        /// for one plan.
        /// </summary>
        public static bool IsFromFilter;

        public static bool IsStartFilterApplied;

        public static bool IsEndFilterApplied;

        #endregion

        #region File a claim

        /// <summary>
        /// Plan a claim is to be filed for, chosen on the account detail page.
        /// </summary>
        public static string planNametoSubmit;

        /// <summary>
        /// Claim form choices kept when the user goes back from the claim review to edit.
        /// </summary>
        public static bool IsFromClaimReviewPage;

        public static string FromClaimDetail;

        public static string SelectedExpense;

        public static string SelectedPayment;

        #endregion
    }
}
