// Stand-in for Mono.Android's Android.OS, Android.Util, Android.Net, Android.Media, Android.Webkit, Android.Views,
// Android.Widget, Android.Provider, Android.Telephony, the framework's Android.Resource ids and Java.Lang:
// a Handler whose delayed messages and callbacks really fire (timers), Build, Log, views without drawing.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;

namespace Android.OS
{
    public class Bundle : Java.Lang.Object
    {
    }

    public enum BuildVersionCodes { Lollipop = 21, M = 23, N = 24, O = 26, P = 28, Q = 29, R = 30 }

    public class Build
    {
        public class VERSION
        {
            /// <summary>The device's Android version: 30 (Android 11), settable for a test.</summary>
            public static BuildVersionCodes SdkInt { get; set; } = BuildVersionCodes.R;
        }
    }

    public class Message : Java.Lang.Object
    {
        public int What { get; set; }
    }

    /// <summary>Messages and callbacks posted with a delay run that much later, on a timer thread (there is no UI
    /// thread here); RemoveMessages/RemoveCallbacks cancel the ones still waiting.</summary>
    public class Handler : Java.Lang.Object
    {
        public interface ICallback
        {
            bool HandleMessage(Message msg);
        }

        sealed class Pending
        {
            public int What;
            public Action Action;
            public Timer Timer;
        }

        readonly ICallback callback;
        readonly List<Pending> pending = new List<Pending>();

        public Handler() { }

        public Handler(ICallback callback) { this.callback = callback; }

        public virtual void HandleMessage(Message msg) { }

        public bool SendEmptyMessageDelayed(int what, long delayMillis) => Schedule(new Pending { What = what }, delayMillis);

        public bool PostDelayed(Action action, long delayMillis) => Schedule(new Pending { Action = action }, delayMillis);

        public bool HasMessages(int what)
        {
            lock (pending) return pending.Any(p => p.Action == null && p.What == what);
        }

        public void RemoveMessages(int what) => Remove(p => p.Action == null && p.What == what);

        public void RemoveCallbacks(Action action) => Remove(p => p.Action != null && p.Action.Equals(action));

        bool Schedule(Pending item, long delayMillis)
        {
            lock (pending)
            {
                pending.Add(item);
                // Each item gets its own timer, so items that fall due together can run at the
                // same time on different pool threads. On Android, a Handler runs them one after
                // another on its looper.
                item.Timer = new Timer(_ => Dispatch(item), null, Math.Max(0, delayMillis), Timeout.Infinite);
            }
            return true;
        }

        void Remove(Predicate<Pending> match)
        {
            lock (pending)
            {
                foreach (var p in pending.Where(p => match(p))) p.Timer.Dispose();
                pending.RemoveAll(match);
            }
        }

        void Dispatch(Pending item)
        {
            lock (pending)
            {
                if (!pending.Remove(item)) return;
                item.Timer.Dispose();
            }
            if (item.Action != null)
            {
                item.Action();
                return;
            }
            var msg = new Message { What = item.What };
            if (callback == null || !callback.HandleMessage(msg)) HandleMessage(msg);
        }
    }
}

namespace Android.Util
{
    public class DisplayMetrics : Java.Lang.Object
    {
        public int WidthPixels { get; set; }
        public int HeightPixels { get; set; }
        public float Density { get; set; }
    }

    /// <summary>Logcat: lines go to standard error.</summary>
    public static class Log
    {
        public static int Debug(string tag, string msg) => Write("D", tag, msg);

        public static int Warn(string tag, string msg) => Write("W", tag, msg);

        static int Write(string level, string tag, string msg)
        {
            Console.Error.WriteLine($"{level}/{tag}: {msg}");
            // Android's Log returns the number of bytes written, while this returns only the
            // message's length.
            return msg?.Length ?? 0;
        }
    }
}

namespace Android.Net
{
    public sealed class Uri : Java.Lang.Object
    {
        readonly string value;

        Uri(string value) { this.value = value; }

        public static Uri Parse(string uriString) => new Uri(uriString);

        public static Uri FromParts(string scheme, string ssp, string fragment)
            => new Uri(scheme + ":" + ssp + (fragment == null ? "" : "#" + fragment));

        public override string ToString() => value;
    }
}

namespace Android.Media
{
    public enum RingtoneType { Ringtone = 1, Notification = 2, Alarm = 4, All = 7 }

    public class Ringtone : Java.Lang.Object
    {
    }

    public class RingtoneManager : Java.Lang.Object
    {
        public static Android.Net.Uri GetDefaultUri(RingtoneType type)
            => Android.Net.Uri.Parse("content://settings/system/" + (type == RingtoneType.Notification ? "notification_sound" : type == RingtoneType.Alarm ? "alarm_alert" : "ringtone"));
    }
}

namespace Android.Webkit
{
    /// <summary>The web view's cookie store: the calls made on it are kept in Calls.</summary>
    public class CookieManager : Java.Lang.Object
    {
        public static CookieManager Instance { get; } = new CookieManager();

        public readonly List<string> Calls = new List<string>();

        public void RemoveAllCookie() => Calls.Add(nameof(RemoveAllCookie));

        public void RemoveSessionCookie() => Calls.Add(nameof(RemoveSessionCookie));

        public void Flush() => Calls.Add(nameof(Flush));
    }
}

namespace Android.Views
{
    public class View : Java.Lang.Object
    {
        public View(Context context) { Context = context; }

        public Context Context { get; }
        public Color BackgroundColor { get; private set; }
        public Drawable Background { get; private set; }

        public event EventHandler Click;

        /// <summary>A tap on the view.</summary>
        public bool PerformClick()
        {
            Click?.Invoke(this, EventArgs.Empty);
            return Click != null;
        }

        public void SetBackgroundColor(Color color) => BackgroundColor = color;

        public void SetBackgroundDrawable(Drawable d) => Background = d;
    }

    public class Window : Java.Lang.Object
    {
        public Color StatusBarColor { get; private set; }

        public void SetStatusBarColor(Color color) => StatusBarColor = color;
    }
}

namespace Android.Widget
{
    public class TextView : Android.Views.View
    {
        public TextView(Context context) : base(context) { }

        public string Text { get; set; }
    }

    public class EditText : TextView
    {
        public EditText(Context context) : base(context) { }
    }

    public class Button : TextView
    {
        public Button(Context context) : base(context) { }
    }

    public class DatePicker : Android.Views.View
    {
        public DatePicker(Context context) : base(context) { }

        public int Year { get; private set; }
        /// <summary>0-11, as on Android.</summary>
        public int Month { get; private set; }
        public int DayOfMonth { get; private set; }

        public DateTime DateTime
        {
            get => new DateTime(Year, Month + 1, DayOfMonth);
            set => UpdateDate(value.Year, value.Month - 1, value.Day);
        }

        public void UpdateDate(int year, int month, int dayOfMonth)
        {
            Year = year;
            Month = month;
            DayOfMonth = dayOfMonth;
        }
    }
}

namespace Android.Provider
{
    public static class Settings
    {
        public const string ActionApplicationDetailsSettings = "android.settings.APPLICATION_DETAILS_SETTINGS";
    }
}

namespace Android.Telephony
{
    public class TelephonyManager : Java.Lang.Object
    {
    }
}

namespace Android
{
    /// <summary>The framework's resource ids (values as in framework-res).</summary>
    public static class Resource
    {
        public static class String
        {
            public const int Cancel = 0x01040000;
            public const int Ok = 0x0104000a;
        }

        public static class Color
        {
            public const int HoloBlueDarkViewActionModeBackground = 0x01060013;
        }
    }
}

namespace Java.Lang
{
    public interface ICharSequence
    {
    }

    public class Object : IDisposable
    {
        /// <summary>
        /// Does nothing here. Xamarin's Java.Lang.Object releases its reference to the Java peer on
        /// Dispose.
        /// </summary>
        public void Dispose() { }
    }

    public sealed class String : Object, ICharSequence
    {
        readonly string value;

        public String(string value) { this.value = value; }

        public override string ToString() => value;
    }
}
