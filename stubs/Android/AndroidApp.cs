// Stand-in for Mono.Android's Android.App, Android.Content (+ .Res, .PM) and Android.Runtime: activities with the
// lifecycle the system drives (a task's back stack kept here), intents, services, notifications, pending intents and
// the date picker dialog. Nothing is drawn: what the system would show is kept in public static lists.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.Graphics;
using Android.OS;
using Android.Util;
using Android.Views;

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public string Icon { get; set; }
        public string Theme { get; set; }
        public bool MainLauncher { get; set; }
        public bool NoHistory { get; set; }
        public ConfigChanges ConfigurationChanges { get; set; }
        public ScreenOrientation ScreenOrientation { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ServiceAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class IntentFilterAttribute : Attribute
    {
        public IntentFilterAttribute(string[] actions) { Actions = actions; }

        public string[] Actions { get; }
    }

    /// <summary>The application object; its context is what code reaches through Application.Context.</summary>
    public class Application : Context
    {
        public static Context Context { get; } = new Application();
    }

    public class Service : Context
    {
    }

    public class Activity : Context
    {
        enum State { New, Created, Started, Resumed, Paused, Stopped, Destroyed }

        /// <summary>The task's activities, bottom first; the last one is in front (what the system's activity manager keeps).</summary>
        public static readonly List<Activity> BackStack = new List<Activity>();

        State state;

        public Intent Intent { get; set; }
        public Window Window { get; } = new Window();
        public bool IsFinishing { get; private set; }
        public bool IsDestroyed => state == State.Destroyed;

        /// <summary>The activity in front, resumed; null when the task is in the background or empty.</summary>
        public static Activity Resumed
        {
            get { lock (BackStack) return BackStack.LastOrDefault(a => a.state == State.Resumed); }
        }

        protected virtual void OnCreate(Bundle savedInstanceState) { }
        protected virtual void OnStart() { }
        protected virtual void OnRestart() { }
        protected virtual void OnResume() { }
        protected virtual void OnPause() { }
        protected virtual void OnStop() { }
        protected virtual void OnDestroy() { }
        public virtual void OnUserInteraction() { }
        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults) { }

        /// <summary>Android's default: the activity is finished and the one below comes back.</summary>
        public virtual void OnBackPressed() => Finish();

        public virtual void Finish()
        {
            if (IsFinishing) return;
            IsFinishing = true;
            Activity below;
            lock (BackStack)
            {
                bool inFront = BackStack.LastOrDefault() == this;
                BackStack.Remove(this);
                below = inFront ? BackStack.LastOrDefault() : null;
            }
            Stop();
            Destroy();
            below?.Show();
        }

        /// <summary>The home button: the task goes to the background (its front activity stops).</summary>
        public bool MoveTaskToBack(bool nonRoot)
        {
            // The nonRoot argument is ignored, so the task goes back whichever activity calls
            // this. On Android, with nonRoot false, only the task's root activity can do this;
            // from any other activity it returns false.
            Activity top;
            lock (BackStack) top = BackStack.LastOrDefault();
            top?.Stop();
            return top != null;
        }

        /// <summary>The user comes back to the task (its icon tapped again): the front activity restarts.</summary>
        public static void BringTaskToFront()
        {
            Activity top;
            lock (BackStack) top = BackStack.LastOrDefault();
            top?.Show();
        }

        /// <summary>What the system does for an explicit intent: create the activity and bring it in front of the one there.</summary>
        internal static Activity Launch(Intent intent)
        {
            var activity = (Activity)Activator.CreateInstance(intent.Component);
            activity.Intent = intent;
            Activity previous;
            lock (BackStack) previous = BackStack.LastOrDefault();
            previous?.Pause();
            lock (BackStack) BackStack.Add(activity);
            activity.state = State.Created;
            try
            {
                // The saved state is always null here. Android passes the saved Bundle when it
                // recreates an activity.
                activity.OnCreate(null);
                if (!activity.IsFinishing) activity.Show();
            }
            catch (Exception e)
            {
                // What would crash the app's process on a device: told as Android tells it.
                Console.Error.WriteLine($"E/AndroidRuntime: FATAL EXCEPTION in {intent.Component.FullName}: {e}");
                throw;
            }
            if (previous != null && !previous.IsFinishing && !activity.IsFinishing)
            {
                previous.Stop();
                if (previous.GetType().GetCustomAttribute<ActivityAttribute>()?.NoHistory == true) previous.Finish();
            }
            return activity;
        }

        void Show()
        {
            if (state == State.Stopped) OnRestart();
            if (state != State.Paused && state != State.Resumed) OnStart();
            state = State.Resumed;
            OnResume();
        }

        void Pause()
        {
            if (state != State.Resumed) return;
            state = State.Paused;
            OnPause();
        }

        void Stop()
        {
            Pause();
            if (state != State.Paused && state != State.Started && state != State.Created) return;
            state = State.Stopped;
            OnStop();
        }

        void Destroy()
        {
            if (state == State.Destroyed) return;
            state = State.Destroyed;
            OnDestroy();
        }
    }

    public class Notification : Java.Lang.Object
    {
        public int Id { get; internal set; }
        public string ChannelId { get; internal set; }
        public string Title { get; internal set; }
        public string Text { get; internal set; }
        public int SmallIcon { get; internal set; }
        public Bitmap LargeIcon { get; internal set; }
        public int Color { get; internal set; }
        public int Priority { get; internal set; }
        public bool AutoCancel { get; internal set; }
        public Android.Net.Uri Sound { get; internal set; }
        public PendingIntent ContentIntent { get; internal set; }
    }

    public enum NotificationImportance { None = 0, Min = 1, Low = 2, Default = 3, High = 4 }

    public class NotificationChannel : Java.Lang.Object
    {
        public NotificationChannel(string id, Java.Lang.ICharSequence name, NotificationImportance importance)
        {
            Id = id;
            Name = name?.ToString();
            Importance = importance;
        }

        public string Id { get; }
        public string Name { get; }
        public NotificationImportance Importance { get; }
        public int LightColor { get; set; }
    }

    /// <summary>The system's notification service: what it shows is kept in Shown, channels in Channels.</summary>
    public class NotificationManager : Java.Lang.Object
    {
        public static NotificationManager Instance { get; } = new NotificationManager();

        /// <summary>The user's setting for the app's notifications (a test turns it off).</summary>
        public static bool NotificationsEnabled { get; set; } = true;

        public static readonly List<Notification> Shown = new List<Notification>();
        public static readonly Dictionary<string, NotificationChannel> Channels = new Dictionary<string, NotificationChannel>();

        public bool AreNotificationsEnabled() => NotificationsEnabled;

        public void CreateNotificationChannel(NotificationChannel channel)
        {
            lock (Channels) Channels[channel.Id] = channel;
        }

        public void Notify(int id, Notification notification)
        {
            bool hasChannel;
            lock (Channels) hasChannel = notification.ChannelId != null && Channels.ContainsKey(notification.ChannelId);
            if (!NotificationsEnabled || (Build.VERSION.SdkInt >= BuildVersionCodes.O && !hasChannel))
            {
                Log.Warn("NotificationService", $"Notification {id} not shown (notifications off or no channel \"{notification.ChannelId}\")");
                return;
            }
            notification.Id = id;
            lock (Shown)
            {
                Shown.RemoveAll(n => n.Id == id);
                Shown.Add(notification);
            }
        }
    }

    [Flags]
    public enum PendingIntentFlags { UpdateCurrent = 0x8000000, CancelCurrent = 0x10000000, Immutable = 0x4000000 }

    public sealed class PendingIntent : Java.Lang.Object
    {
        public Intent Intent { get; private set; }
        public PendingIntentFlags Flags { get; private set; }

        /// <summary>
        /// The requestCode is ignored and each call makes a new object. On Android, an equal
        /// request code and intent give back the same PendingIntent, which the flags then update or
        /// cancel.
        /// </summary>
        public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, PendingIntentFlags flags)
            => new PendingIntent { Intent = intent, Flags = flags };
    }

    /// <summary>The date dialog: Show keeps it in Shown; a test "presses" a button with GetButton(which).PerformClick().</summary>
    public class DatePickerDialog : Java.Lang.Object
    {
        public static readonly List<DatePickerDialog> Shown = new List<DatePickerDialog>();

        readonly Dictionary<int, Android.Widget.Button> buttons = new Dictionary<int, Android.Widget.Button>();

        public DatePickerDialog(Context context, EventHandler<DateSetEventArgs> callBack, int year, int monthOfYear, int dayOfMonth)
        {
            Context = context;
            DatePicker = new Android.Widget.DatePicker(context);
            DatePicker.UpdateDate(year, monthOfYear, dayOfMonth);
            SetButton((int)DialogButtonType.Positive, "OK", (s, e) => callBack?.Invoke(this, new DateSetEventArgs(DatePicker.DateTime)));
            SetButton((int)DialogButtonType.Negative, "Cancel", null);
        }

        public Context Context { get; }
        public Android.Widget.DatePicker DatePicker { get; }
        public bool IsShowing { get; private set; }

        public void SetButton(int whichButton, string text, EventHandler<DialogClickEventArgs> handler)
        {
            var button = new Android.Widget.Button(Context) { Text = text };
            button.Click += (s, e) =>
            {
                handler?.Invoke(this, new DialogClickEventArgs(whichButton));
                Dismiss();
            };
            buttons[whichButton] = button;
        }

        /// <summary>
        /// Buttons exist from construction, so this works before Show. Android's AlertDialog
        /// returns null from getButton until the dialog has been shown.
        /// </summary>
        public Android.Widget.Button GetButton(int whichButton) => buttons.TryGetValue(whichButton, out var b) ? b : null;

        public void Show()
        {
            IsShowing = true;
            lock (Shown) Shown.Add(this);
        }

        public void Dismiss() => IsShowing = false;

        public class DateSetEventArgs : EventArgs
        {
            public DateSetEventArgs(DateTime date) { Date = date; }

            public DateTime Date { get; }
        }
    }
}

namespace Android.Content
{
    public abstract class Context : Java.Lang.Object
    {
        public const string NotificationService = "notification";

        /// <summary>Every intent started, in order; those naming an activity of the app are launched, the others (settings, browser) only kept here.</summary>
        public static readonly List<Intent> StartedIntents = new List<Intent>();

        public virtual Resources Resources { get; } = new Resources();
        public Context ApplicationContext => Android.App.Application.Context;

        public virtual Java.Lang.Object GetSystemService(string name)
            => name == NotificationService ? Android.App.NotificationManager.Instance : null;

        public virtual void StartActivity(Intent intent)
        {
            lock (StartedIntents) StartedIntents.Add(intent);
            // Intent flags are not looked at, and a new instance is always pushed. The activity is
            // created, started and resumed before StartActivity returns. On Android, startActivity
            // returns at once, the launch happens later on the main thread, and flags such as
            // ClearTop or SingleTop can reuse an existing activity.
            if (intent.Component != null) Android.App.Activity.Launch(intent);
        }

        public void StartActivity(Type type) => StartActivity(new Intent(this, type));
    }

    [Flags]
    public enum ActivityFlags { ClearTop = 0x4000000, NewTask = 0x10000000, BroughtToFront = 0x400000, SingleTop = 0x20000000 }

    public class Intent : Java.Lang.Object
    {
        public Intent() { }

        public Intent(string action) { Action = action; }

        public Intent(Context packageContext, Type type) { Component = type; }

        public string Action { get; set; }
        public Type Component { get; set; }
        public ActivityFlags Flags { get; set; }
        public Android.Net.Uri Data { get; set; }

        public Intent AddFlags(ActivityFlags flags)
        {
            Flags |= flags;
            return this;
        }

        public Intent SetData(Android.Net.Uri data)
        {
            Data = data;
            return this;
        }
    }

    public enum DialogButtonType { Positive = -1, Negative = -2, Neutral = -3 }

    public class DialogClickEventArgs : EventArgs
    {
        public DialogClickEventArgs(int which) { Which = which; }

        public int Which { get; }
    }
}

namespace Android.Content.Res
{
    public class Resources
    {
        // The framework's own values the app asks for, under their framework-res ids.
        static readonly Dictionary<int, object> framework = new Dictionary<int, object>
        {
            [Android.Resource.String.Cancel] = "Cancel",
            [Android.Resource.String.Ok] = "OK",
            [Android.Resource.Color.HoloBlueDarkViewActionModeBackground] = unchecked((int)0xff0099cc),
        };

        /// <summary>A common phone: 1080 x 2280 pixels at 440 dpi.</summary>
        public DisplayMetrics DisplayMetrics { get; } = new DisplayMetrics { WidthPixels = 1080, HeightPixels = 2280, Density = 2.75f };

        /// <summary>
        /// Only the framework ids in the table are known; any other id throws KeyNotFoundException.
        /// Android looks up every string resource and throws Resources.NotFoundException for a
        /// missing one.
        /// </summary>
        public string GetString(int id) => (string)framework[id];

        public int GetColor(int id) => (int)framework[id];

        /// <summary>The file of one of the app's resources: its id is looked up in the app's generated Resource class
        /// (nested class = folder kind, field = file name), the file in Resources/ beside the app.</summary>
        internal string GetFile(int id)
        {
            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic))
            {
                Type[] types;
                try { types = assembly.GetTypes(); } catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
                foreach (var kind in types.Where(t => t.DeclaringType?.Name == "Resource" && t.DeclaringType.Namespace != "Android"))
                {
                    var field = kind.GetFields().FirstOrDefault(f => f.IsLiteral && f.FieldType == typeof(int) && (int)f.GetRawConstantValue() == id);
                    var root = System.IO.Path.Combine(AppContext.BaseDirectory, "Resources");
                    if (field == null || !Directory.Exists(root)) continue;
                    var file = Directory.GetDirectories(root, kind.Name.ToLowerInvariant() + "*")
                        .SelectMany(d => Directory.GetFiles(d, field.Name + ".*")).FirstOrDefault();
                    if (file != null) return file;
                }
            }
            throw new FileNotFoundException($"Resource ID #0x{id:x}");
        }
    }
}

namespace Android.Content.PM
{
    [Flags]
    public enum ConfigChanges { Orientation = 0x80, ScreenLayout = 0x100, UiMode = 0x200, ScreenSize = 0x400, SmallestScreenSize = 0x800 }

    public enum ScreenOrientation { Unspecified = -1, Landscape = 0, Portrait = 1 }

    public enum Permission { Denied = -1, Granted = 0 }
}

namespace Android.Runtime
{
    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
    public sealed class GeneratedEnumAttribute : Attribute
    {
    }
}
