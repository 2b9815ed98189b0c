using System.Collections.Generic;

namespace SyvoLio.Models.Base.ContactUS
{
    /// <summary>
    /// Contact us topics answer of the mobile API.
    /// </summary>
    public class Contact
    {
        public List<Topic> topics { get; set; }
    }

    public class Topic
    {
        public string topicName { get; set; }
        /// <summary>
        /// Holds planType strings, the same kind that AccountType.planType carries.
        /// </summary>
        public List<string> validPlanTypes { get; set; }
        public bool requiresBenefitsCard { get; set; }
    }

    /// <summary>
    /// A plan the user can write about.
    /// </summary>
    public class AccountType
    {
        public string planName { get; set; }
        public string planType { get; set; }
        public string cardStatus { get; set; }
    }

    /// <summary>
    /// A contact us message (planType and topic) or an app feedback message.
    /// </summary>
    public class SubmitContactUs
    {
        /// <summary>
        /// Set only for contact us messages; app feedback sends messageBody alone.
        /// </summary>
        public string planType { get; set; }
        public string topic { get; set; }
        public string messageBody { get; set; }
    }
}
