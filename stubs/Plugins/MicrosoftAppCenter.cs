// Stand-in for Microsoft.AppCenter.Analytics and Microsoft.AppCenter.Crashes: nothing is sent anywhere; events and
// errors are recorded in public static lists so a run can read them.
using System;
using System.Collections.Generic;

namespace Microsoft.AppCenter.Analytics
{
    public static class Analytics
    {
        public static List<(string Name, IDictionary<string, string> Properties)> TrackedEvents { get; } = new List<(string, IDictionary<string, string>)>();

        public static void TrackEvent(string name, IDictionary<string, string> properties = null)
        {
            lock (TrackedEvents)
            {
                TrackedEvents.Add((name, properties));
            }
        }
    }
}

namespace Microsoft.AppCenter.Crashes
{
    public static class Crashes
    {
        // The app also passes null (TrackError(ex.InnerException)); that is recorded as given.
        public static List<(Exception Exception, IDictionary<string, string> Properties, ErrorAttachmentLog[] Attachments)> TrackedErrors { get; }
            = new List<(Exception, IDictionary<string, string>, ErrorAttachmentLog[])>();

        /// <summary>
        /// This records the call even when App Center was never started; the real Crashes ignores
        /// calls until it is started.
        /// </summary>
        public static void TrackError(Exception exception, IDictionary<string, string> properties = null, params ErrorAttachmentLog[] attachments)
        {
            lock (TrackedErrors)
            {
                TrackedErrors.Add((exception, properties, attachments));
            }
        }
    }

    public class ErrorAttachmentLog
    {
        public string FileName { get; set; }

        public string ContentType { get; set; }

        public string Text { get; set; }

        public static ErrorAttachmentLog AttachmentWithText(string text, string fileName)
        {
            return new ErrorAttachmentLog { Text = text, FileName = fileName, ContentType = "text/plain" };
        }
    }
}
