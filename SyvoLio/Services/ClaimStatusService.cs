namespace SyvoLio.Services
{
    /// <summary>
    /// The state of the claim being filed that decides which fields of the claim form are checked (SPF-1110).
    /// </summary>
    public static class ClaimStatusService
    {
        /// <summary>
        /// True when the chosen plan takes a claim without the mandatory fields.
        /// </summary>
        public static bool? IsNonMandatory { get; set; }

        /// <summary>
        /// True when only the expense type and attachments are asked for.
        /// </summary>
        public static bool? IsOnlyExpenseTypeRequired { get; set; }
    }
}
