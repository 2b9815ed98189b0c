// Stand-in for Xamarin.Firebase (Firebase.FirebaseApp, Firebase.Messaging, Firebase.Iid), Android.Gms.Tasks and
// Android.Gms.Extensions. No Google service is reached: a message or a new token is handed to the app's service by
// whoever plays the push service (a test), and the instance id answers the token last handed on.
using System;
using System.Collections.Generic;
using Android.Content;

namespace Firebase
{
    public class FirebaseApp : Java.Lang.Object
    {
        public static FirebaseApp Instance { get; private set; }

        public static FirebaseApp InitializeApp(Context context) => Instance ??= new FirebaseApp();
    }
}

namespace Firebase.Messaging
{
    public class RemoteMessage : Java.Lang.Object
    {
        public RemoteMessage(IDictionary<string, string> data, string from = null)
        {
            Data = data;
            From = from;
        }

        public IDictionary<string, string> Data { get; }
        public string From { get; }
    }

    public class FirebaseMessagingService : Android.App.Service
    {
        /// <summary>The device's new registration token: the instance id keeps it from now on.</summary>
        public virtual void OnNewToken(string token) => Firebase.Iid.FirebaseInstanceId.Instance.Token = token;

        public virtual void OnMessageReceived(RemoteMessage message) { }
    }
}

namespace Firebase.Iid
{
    public interface IInstanceIdResult
    {
        string Id { get; }
        string Token { get; }
    }

    public class FirebaseInstanceId : Java.Lang.Object
    {
        sealed class Result : Java.Lang.Object, IInstanceIdResult
        {
            public string Id { get; set; }
            public string Token { get; set; }
        }

        public static FirebaseInstanceId Instance { get; } = new FirebaseInstanceId();

        public string Id { get; } = Guid.NewGuid().ToString("N").Substring(0, 11);
        public string Token { get; set; }

        public Android.Gms.Tasks.Task GetInstanceId() => new Android.Gms.Tasks.Task(new Result { Id = Id, Token = Token });
    }
}

namespace Android.Gms.Tasks
{
    public class Task : Java.Lang.Object
    {
        public Task(Java.Lang.Object result) { Result = result; }

        public Java.Lang.Object Result { get; }
    }
}

namespace Android.Gms.Extensions
{
    public static class TasksExtensions
    {
        public static System.Threading.Tasks.Task<TResult> AsAsync<TResult>(this Android.Gms.Tasks.Task task) where TResult : class
            => System.Threading.Tasks.Task.FromResult((TResult)(object)task.Result);
    }
}
