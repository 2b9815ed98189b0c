// Stand-in for Plugin.Fingerprint (CrossFingerprint.Current): there is no sensor; it answers from the availability and
// outcome a caller set and records each authentication request.
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Plugin.Fingerprint.Abstractions;

namespace Plugin.Fingerprint.Abstractions
{
    public enum FingerprintAvailability
    {
        Available,
        NoImplementation,
        NoApi,
        NoPermission,
        NoSensor,
        NoFingerprint,
        Unknown,
        Denied
    }

    public enum FingerprintAuthenticationResultStatus
    {
        Unknown,
        Succeeded,
        FallbackRequested,
        Failed,
        Canceled,
        TooManyAttempts,
        UnknownError,
        NotAvailable,
        Denied
    }

    public class AuthenticationRequestConfiguration
    {
        public AuthenticationRequestConfiguration(string title, string reason)
        {
            Title = title;
            Reason = reason;
        }

        public string Title { get; }

        public string Reason { get; }

        public string CancelTitle { get; set; }

        public string FallbackTitle { get; set; }

        public bool AllowAlternativeAuthentication { get; set; }
    }

    public class FingerprintAuthenticationResult
    {
        public bool Authenticated => Status == FingerprintAuthenticationResultStatus.Succeeded;

        public FingerprintAuthenticationResultStatus Status { get; set; }

        public string ErrorMessage { get; set; }
    }

    public interface IFingerprint
    {
        Task<bool> IsAvailableAsync(bool allowAlternativeAuthentication = false);

        Task<FingerprintAvailability> GetAvailabilityAsync(bool allowAlternativeAuthentication = false);

        Task<FingerprintAuthenticationResult> AuthenticateAsync(AuthenticationRequestConfiguration authRequestConfig, CancellationToken cancellationToken = default);
    }
}

namespace Plugin.Fingerprint
{
    public class CrossFingerprint : IFingerprint
    {
        public static IFingerprint Current { get; set; } = new CrossFingerprint();

        // What the phone has: set by a caller (no fingerprint enrolled until then).
        public static FingerprintAvailability Availability { get; set; } = FingerprintAvailability.NoFingerprint;

        // What the user does at the prompt: set by a caller (cancels until then).
        public static FingerprintAuthenticationResultStatus Outcome { get; set; } = FingerprintAuthenticationResultStatus.Canceled;

        // Every prompt the app asked for, in order.
        public static List<AuthenticationRequestConfiguration> Requests { get; } = new List<AuthenticationRequestConfiguration>();

        public static Func<object> CurrentActivityResolver { get; private set; }

        /// <summary>
        /// The resolver is only stored and nothing here calls it, while the plugin on Android uses
        /// it to reach the activity that hosts the prompt.
        /// </summary>
        public static void SetCurrentActivityResolver(Func<object> resolver)
        {
            CurrentActivityResolver = resolver;
        }

        public async Task<bool> IsAvailableAsync(bool allowAlternativeAuthentication = false)
        {
            return await GetAvailabilityAsync(allowAlternativeAuthentication) == FingerprintAvailability.Available;
        }

        public Task<FingerprintAvailability> GetAvailabilityAsync(bool allowAlternativeAuthentication = false)
        {
            return Task.FromResult(Availability);
        }

        public async Task<FingerprintAuthenticationResult> AuthenticateAsync(AuthenticationRequestConfiguration authRequestConfig, CancellationToken cancellationToken = default)
        {
            lock (Requests)
            {
                Requests.Add(authRequestConfig);
            }
            if (!await IsAvailableAsync(authRequestConfig.AllowAlternativeAuthentication))
                return new FingerprintAuthenticationResult { Status = FingerprintAuthenticationResultStatus.NotAvailable, ErrorMessage = Availability.ToString() };
            // No prompt is shown, so the token is read once, here, and cancelling after the call
            // has returned changes nothing, whereas the plugin dismisses its open dialog.
            var status = cancellationToken.IsCancellationRequested ? FingerprintAuthenticationResultStatus.Canceled : Outcome;
            return new FingerprintAuthenticationResult { Status = status, ErrorMessage = status == FingerprintAuthenticationResultStatus.Succeeded ? null : status.ToString() };
        }
    }
}
