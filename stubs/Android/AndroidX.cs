// Stand-in for Xamarin.AndroidX.Core (AndroidX.Core.App.NotificationCompat / NotificationManagerCompat,
// AndroidX.Core.Content.ContextCompat): builds the Notification the system's NotificationManager keeps.
using Android.App;
using Android.Content;
using Android.Graphics;

namespace AndroidX.Core.App
{
    public class NotificationCompat
    {
        public class Style : Java.Lang.Object
        {
        }

        public class BigTextStyle : Style
        {
        }

        public class Builder : Java.Lang.Object
        {
            readonly Notification notification = new Notification();

            public Builder(Context context, string channelId) { notification.ChannelId = channelId; }

            public Style Style { get; private set; }

            public Builder SetContentIntent(PendingIntent intent) { notification.ContentIntent = intent; return this; }
            public Builder SetContentTitle(string title) { notification.Title = title; return this; }
            public Builder SetContentText(string text) { notification.Text = text; return this; }
            public Builder SetLargeIcon(Bitmap icon) { notification.LargeIcon = icon; return this; }
            public Builder SetStyle(Style style) { Style = style; return this; }
            public Builder SetPriority(int priority) { notification.Priority = priority; return this; }
            public Builder SetAutoCancel(bool autoCancel) { notification.AutoCancel = autoCancel; return this; }
            public Builder SetSound(Android.Net.Uri sound) { notification.Sound = sound; return this; }
            public Builder SetSmallIcon(int icon) { notification.SmallIcon = icon; return this; }
            public Builder SetColor(int argb) { notification.Color = argb; return this; }

            /// <summary>
            /// Every call returns the same Notification, so later setters change notifications
            /// already built. NotificationCompat builds a new one per call.
            /// </summary>
            public Notification Build() => notification;
        }
    }

    public class NotificationManagerCompat : Java.Lang.Object
    {
        public static NotificationManagerCompat From(Context context) => new NotificationManagerCompat();

        public bool AreNotificationsEnabled() => NotificationManager.Instance.AreNotificationsEnabled();
    }
}

namespace AndroidX.Core.Content
{
    public static class ContextCompat
    {
        public static int GetColor(Context context, int id) => context.Resources.GetColor(id);
    }
}
