using System;

namespace SyvoLio.Models
{
    /// <summary>
    /// A message of the messages screen.
    /// </summary>
    public class Message
    {
        public string messageId { get; set; }
        public string subject { get; set; }
        public string messageBody { get; set; }
        /// <summary>
        /// Not nullable, so a missing date reads as DateTime.MinValue.
        /// </summary>
        public DateTime dateSent { get; set; }
        public bool isNew { get; set; }

        /// <summary>
        /// Text for display only; sort and compare by dateSent instead.
        /// </summary>
        public string displayDate { get; set; }
        public bool MoreMessageVisible { get; set; }
    }

    /// <summary>
    /// One message read by its id.
    /// </summary>
    public class MessageDetail
    {
        public string messageId { get; set; }
        public string subject { get; set; }
        public string messageBody { get; set; }
        public DateTime dateSent { get; set; }
    }
}
