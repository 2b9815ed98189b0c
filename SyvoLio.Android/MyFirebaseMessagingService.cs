/*
 * Firebase messaging service that saves a refreshed registration token to secure storage and turns
 * each incoming data message into a local notification. OnMessageReceived hands the message to
 * SendNotifications, which builds the title and text from the data payload, creates a notification
 * channel on API 26 and later, and posts the notification under a random id. Each step catches its
 * exceptions and reports them to App Center Crashes, so they do not escape the service.
 */
using Android;
using Android.App;
using Android.Content;
using Firebase.Messaging;
using Android.OS;
using AndroidX.Core.App;
using Android.Graphics;
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using AndroidX.Core.Content;
using static Android.Resource;
using static Android.Media.Ringtone;
using Android.Media;
using Microsoft.AppCenter.Crashes;
using Firebase.Iid;
using Xamarin.Essentials;
using Android.Util;
using Android.Gms.Extensions;

namespace SyvoLio.Droid
{
    [Service]
    [IntentFilter(new[] { "com.google.firebase.MESSAGING_EVENT" })]
    public class MyFirebaseMessagingService : FirebaseMessagingService
    {
        const string TAG = "MyFirebaseMsgService";
        public const string PRIMARY_CHANNEL = "default";
        // Because this is async void, exceptions after the first await reach only the catch block
        // below.
        public override async void OnNewToken(string p0)
        {
            base.OnNewToken(p0);

            try
            {
                // Fetches the token again through the instance-id API instead of using p0, then
                // stores it under the key FCMToken.
                var result = await FirebaseInstanceId.Instance.GetInstanceId().AsAsync<IInstanceIdResult>();
                string refreshedToken = result.Token;
                Log.Debug(TAG, "Refreshed token: " + refreshedToken);
                await SecureStorage.SetAsync("FCMToken", refreshedToken);
            }
            catch (Exception exception)
            {
                System.Console.WriteLine(exception.StackTrace);
                Crashes.TrackError(exception);
                Crashes.TrackError(exception.InnerException);
            }
        }


        public override void OnMessageReceived(RemoteMessage message)
        {
            try
            {
                Log.Debug(TAG, "From: " + message.From);
                Log.Debug(TAG, "Notification Message Body: " + message.Data?.ToString());
                SendNotifications(message);
            }
            catch(Exception exception)
            {
                System.Console.WriteLine(exception.StackTrace);
                Crashes.TrackError(exception);
                Crashes.TrackError(exception.InnerException);
            }
        }

        public void SendNotifications(RemoteMessage message)
        {
            try
            {
                IDictionary<string, string> data = message.Data;

                string title = "";
                string body = "";
                // Only the last pair in the data dictionary survives this loop: its key becomes
                // the title and its value the body. With an empty payload, both stay empty.
                foreach (KeyValuePair<string, string> keyValue in data)
                {
                    title= keyValue.Key;
                    body = keyValue.Value;
                    System.Console.WriteLine("Key = {0}, Value = {1}", keyValue.Key, keyValue.Value);
                }

                NotificationManager notificationManager = (NotificationManager)GetSystemService(Context.NotificationService);
                // Picks an id from 0 to 999999998, using a Random seeded from the first run of
                // digits in a new GUID string, so successive messages usually get separate
                // notifications.
                int notificationId = new Random(Convert.ToInt32(Regex.Match(Guid.NewGuid().ToString(), @"\d+").Value)).Next(0, 999999999);

                var intent = new Intent();
                // The empty intent becomes the tap action. CancelCurrent cancels any earlier
                // pending intent with request code 0 before this one is created.
                var pendingIntent = PendingIntent.GetActivity(this, 0, intent, PendingIntentFlags.CancelCurrent);
                NotificationCompat.Builder builder;

                if (Build.VERSION.SdkInt >= BuildVersionCodes.O) //26(API)
                {
                    var notificationChannel = new NotificationChannel(PRIMARY_CHANNEL, new Java.Lang.String("Primary"), NotificationImportance.High);
                    notificationChannel.LightColor = (int)Android.Graphics.Color.Green;
                    notificationManager.CreateNotificationChannel(notificationChannel);

                    // The channel id given to the builder must match the channel created just
                    // above.
                    builder = new NotificationCompat.Builder(this, PRIMARY_CHANNEL);
                }
                else
                {
                    // Channels do not exist before API 26, so no channel id is given here.
                    builder = new NotificationCompat.Builder(this, "");

                }
                builder.SetContentIntent(pendingIntent)
                .SetContentTitle(title)
                .SetContentText(body)
                .SetLargeIcon(BitmapFactory.DecodeResource(Resources, Resource.Drawable.nf_logo))
                .SetStyle(new NotificationCompat.BigTextStyle())
                .SetPriority(1)
                .SetAutoCancel(true);
                builder.SetSound(RingtoneManager.GetDefaultUri(RingtoneType.Notification));

                // Both branches set the same small icon; only the Lollipop branch also sets an
                // accent colour.
                if (Build.VERSION.SdkInt >= BuildVersionCodes.Lollipop)
                {
                    builder.SetSmallIcon(Resource.Drawable.nf_logo);
                    builder.SetColor(ContextCompat.GetColor(ApplicationContext, Android.Resource.Color.HoloBlueDarkViewActionModeBackground));
                }
                else
                {
                    builder.SetSmallIcon(Resource.Drawable.nf_logo);
                }
                notificationManager.Notify(notificationId, builder.Build());
            }
            catch (Exception exception)
            {
                System.Console.WriteLine(exception.StackTrace);
                Crashes.TrackError(exception);
                Crashes.TrackError(exception.InnerException);
            }
        }
    }
}
