/*
 * Android implementation of the app-settings helper: reports whether the user allows notifications
 * for this app, and opens the system screen showing this app's details, where such settings can be
 * changed.
 */
using System;
using Android.Content;
using Android.Net;
using Android.Provider;
using Android.Runtime;
using Android.Telephony;
using Android.Views;
using Android.Widget;
using AndroidX.Core.App;
using SyvoLio.Interfaces;
using Xamarin.Essentials;

namespace SyvoLio.Droid
{
    public class AppSettingsInterface : IAppSettingsHelper
    {
        public bool GettNotificationStatus()
        {
            return NotificationManagerCompat.From(global::Android.App.Application.Context).AreNotificationsEnabled();
        }

        public void OpenAppSettings()
        {
            var intent = new Intent("android.settings.APPLICATION_DETAILS_SETTINGS");
            // NewTask is needed because the activity is started from the application context
            // rather than from an activity.
            intent.AddFlags(ActivityFlags.NewTask);
            var packageName = AppInfo.PackageName;
            global::Android.Net.Uri uri = global::Android.Net.Uri.FromParts("package", packageName, null);
            intent.SetData(uri);
            global::Android.App.Application.Context.StartActivity(intent);
        }
    }
}
