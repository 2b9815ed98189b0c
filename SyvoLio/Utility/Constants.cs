using System;

namespace SyvoLio.Utility
{
    /// <summary>
    /// The settings are read once, when the class is first used, and an unset variable leaves the
    /// default. Settings and biometric texts are plain static fields, so code can replace them at
    /// run time. MAX_IMAGE_SIZE works out to 2,097,152 bytes.
    /// </summary>
    public static class Constants
    {
        #region Settings

        /// <summary>
        /// Base address of the mobile API (setting SYVOLIO_API_BASE).
        /// </summary>
        public static string API_BASE_ADDRESS = Environment.GetEnvironmentVariable("SYVOLIO_API_BASE") ?? "https://mobile-api.example";

        /// <summary>
        /// The OpenID Connect sign-in authority (setting SYVOLIO_AUTHORITY).
        /// </summary>
        public static string AUTHORITY = Environment.GetEnvironmentVariable("SYVOLIO_AUTHORITY") ?? "https://auth.example/idp";

        #endregion

        #region Links

        /// <summary>
        /// "Using my account" pages, in the order of the menu: FSA, commuter account, HRA, HSA.
        /// </summary>
        public static readonly string[] USING_ACCOUNT_LINKS =
        {
            "https://www.benefitsportal.example/using-fsa-ma",
            "https://www.benefitsportal.example/using-commuter-account-ma",
            "https://www.benefitsportal.example/using-hra-ma",
            "https://www.benefitsportal.example/using-hsa-ma"
        };

        /// <summary>
        /// The page where a new user registers an account.
        /// </summary>
        public static readonly string REGISTER_ACCOUNT_LINK = "https://www.benefitsportal.example/register-ma";

        #endregion

        #region Limits

        /// <summary>
        /// Largest image attachment, in bytes; a bigger photo is scaled down before it is attached.
        /// </summary>
        public const int MAX_IMAGE_SIZE = 2 * 1024 * 1024;

        #endregion

        #region Biometric

        /// <summary>
        /// Title and message of the biometric prompt; App.SetBiometricText sets them for Face ID or Touch ID.
        /// </summary>
        public static string BIOMETRIC_TITLE_IOS = string.Empty;

        /// <summary>
        /// Stays empty until App.SetBiometricText runs.
        /// </summary>
        public static string BIOMETRIC_MSG_IOS = string.Empty;

        #endregion
    }
}
