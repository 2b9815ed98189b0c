/*
 * Holds the profile answer as plain string fields and ProfileUI, one titled row of the profile
 * page with an optional extension label and value. Field names are lowercase as the API names
 * them.
 */
namespace SyvoLio.Models
{
    /// <summary>
    /// My profile answer of the mobile API.
    /// </summary>
    public class Profile
    {
        public string firstName { get; set; }
        public string lastName { get; set; }
        public string suffix { get; set; }
        public string addressLine1 { get; set; }
        public string addressLine2 { get; set; }
        public string city { get; set; }
        public string state { get; set; }
        public string zipCode { get; set; }
        /// <summary>
        /// The four-digit ZIP suffix is kept apart from zipCode.
        /// </summary>
        public string zipCodeLast4 { get; set; }
        public string email { get; set; }
        public string mobilePhone { get; set; }
        public string homePhone { get; set; }
        /// <summary>
        /// Extensions are separate from the numbers, so home and work phones each come as a number
        /// and an extension.
        /// </summary>
        public string homePhoneExtension { get; set; }
        public string workPhone { get; set; }
        public string workPhoneExtension { get; set; }
    }

    /// <summary>
    /// One titled value (e-mail, phone) shown on the profile page.
    /// </summary>
    public class ProfileUI
    {
        public string headerTitle { get; set; }
        public string value { get; set; }
        /// <summary>
        /// Filled only for rows that carry an extension, such as home or work phone.
        /// </summary>
        public string extLabel { get; set; }
        public string extvalue { get; set; }
        public int Index { get; set; }
    }
}
