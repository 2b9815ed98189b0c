using System.Collections.Generic;

namespace SyvoLio.Models
{
    /// <summary>
    /// Registers the device's push token with the mobile API.
    /// </summary>
    public class DeviceRegistration
    {
        /// <summary>
        /// This is separate from deviceToken, and both go in one registration.
        /// </summary>
        public string registrationId { get; set; }
        public string deviceToken { get; set; }
        public string bundleId { get; set; }
        public string platform { get; set; }
        public string deviceDetails { get; set; }
        public List<string> tags { get; set; }
    }
}
