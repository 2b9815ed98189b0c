// Stand-in for Xamarin.Forms services: Command, MessagingCenter, Device (Android, inline main thread, real timers, recorded OpenUri), DependencyService, OnPlatform, attributes.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;

[assembly: Xamarin.Forms.XmlnsDefinition("http://xamarin.com/schemas/2014/forms", "Xamarin.Forms")]

namespace Xamarin.Forms
{
    /// <summary>
    /// Imitates Xamarin.Forms services so an app can run without a device; the Device members stand
    /// in for the platform, and their departures from Xamarin.Forms are noted at each one.
    /// </summary>
    public class Command : ICommand
    {
        readonly Action<object> _execute;
        readonly Func<object, bool> _canExecute;

        public Command(Action<object> execute)
        {
            _execute = execute ?? throw new ArgumentNullException(nameof(execute));
        }

        public Command(Action execute) : this(o => execute())
        {
            if (execute == null)
                throw new ArgumentNullException(nameof(execute));
        }

        public Command(Action<object> execute, Func<object, bool> canExecute) : this(execute)
        {
            _canExecute = canExecute ?? throw new ArgumentNullException(nameof(canExecute));
        }

        public Command(Action execute, Func<bool> canExecute) : this(o => execute(), o => canExecute())
        {
            if (execute == null)
                throw new ArgumentNullException(nameof(execute));
            if (canExecute == null)
                throw new ArgumentNullException(nameof(canExecute));
        }

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter) => _canExecute == null || _canExecute(parameter);

        public void Execute(object parameter) => _execute(parameter);

        public void ChangeCanExecute() => CanExecuteChanged?.Invoke(this, EventArgs.Empty);
    }

    public sealed class Command<T> : Command
    {
        public Command(Action<T> execute) : base(o => execute(Cast(o)))
        {
            if (execute == null)
                throw new ArgumentNullException(nameof(execute));
        }

        public Command(Action<T> execute, Func<T, bool> canExecute) : base(o => execute(Cast(o)), o => IsValid(o) && canExecute(Cast(o)))
        {
            if (execute == null)
                throw new ArgumentNullException(nameof(execute));
            if (canExecute == null)
                throw new ArgumentNullException(nameof(canExecute));
        }

        static bool IsValid(object o) => o is T || (o == null && (!typeof(T).IsValueType || Nullable.GetUnderlyingType(typeof(T)) != null));

        static T Cast(object o) => o == null ? default(T) : (T)o;
    }

    // Messages are matched by message name, sender type and argument type; subscribers are held weakly.
    public static class MessagingCenter
    {
        sealed class Subscription
        {
            public WeakReference Subscriber;
            public string Message;
            public Type SenderType;
            public Type ArgsType;
            public object Source;
            public Action<object, object> Callback;
        }

        static readonly List<Subscription> s_subscriptions = new List<Subscription>();

        public static void Send<TSender, TArgs>(TSender sender, string message, TArgs args) where TSender : class
        {
            if (sender == null)
                throw new ArgumentNullException(nameof(sender));
            Deliver(sender, message, typeof(TSender), typeof(TArgs), args);
        }

        public static void Send<TSender>(TSender sender, string message) where TSender : class
        {
            if (sender == null)
                throw new ArgumentNullException(nameof(sender));
            Deliver(sender, message, typeof(TSender), null, null);
        }

        static void Deliver(object sender, string message, Type senderType, Type argsType, object args)
        {
            if (message == null)
                throw new ArgumentNullException(nameof(message));
            List<Subscription> targets;
            lock (s_subscriptions)
            {
                s_subscriptions.RemoveAll(s => !s.Subscriber.IsAlive);
                targets = s_subscriptions.Where(s => s.Message == message && s.SenderType == senderType && s.ArgsType == argsType
                    && (s.Source == null || ReferenceEquals(s.Source, sender))).ToList();
            }
            foreach (var subscription in targets)
            {
                bool stillSubscribed;
                lock (s_subscriptions)
                    stillSubscribed = s_subscriptions.Contains(subscription);
                if (stillSubscribed && subscription.Subscriber.IsAlive)
                    subscription.Callback(sender, args);
            }
        }

        public static void Subscribe<TSender, TArgs>(object subscriber, string message, Action<TSender, TArgs> callback, TSender source = null) where TSender : class
        {
            Add(subscriber, message, callback, typeof(TSender), typeof(TArgs), source, (s, a) => callback((TSender)s, (TArgs)a));
        }

        public static void Subscribe<TSender>(object subscriber, string message, Action<TSender> callback, TSender source = null) where TSender : class
        {
            Add(subscriber, message, callback, typeof(TSender), null, source, (s, a) => callback((TSender)s));
        }

        static void Add(object subscriber, string message, Delegate callback, Type senderType, Type argsType, object source, Action<object, object> invoke)
        {
            if (subscriber == null)
                throw new ArgumentNullException(nameof(subscriber));
            if (callback == null)
                throw new ArgumentNullException(nameof(callback));
            lock (s_subscriptions)
            {
                s_subscriptions.Add(new Subscription
                {
                    Subscriber = new WeakReference(subscriber),
                    Message = message,
                    SenderType = senderType,
                    ArgsType = argsType,
                    Source = source,
                    Callback = invoke
                });
            }
        }

        public static void Unsubscribe<TSender, TArgs>(object subscriber, string message) where TSender : class => Remove(subscriber, message, typeof(TSender), typeof(TArgs));

        public static void Unsubscribe<TSender>(object subscriber, string message) where TSender : class => Remove(subscriber, message, typeof(TSender), null);

        // What a new process starts with: no subscribers (the launcher stand-in starts the app afresh in one process).
        public static void ClearSubscribers()
        {
            lock (s_subscriptions)
                s_subscriptions.Clear();
        }

        static void Remove(object subscriber, string message, Type senderType, Type argsType)
        {
            lock (s_subscriptions)
            {
                s_subscriptions.RemoveAll(s => ReferenceEquals(s.Subscriber.Target, subscriber) && s.Message == message && s.SenderType == senderType && s.ArgsType == argsType);
            }
        }
    }

    public enum TargetIdiom { Unsupported, Phone, Tablet, Desktop, TV, Watch }

    public static class Device
    {
        public const string iOS = "iOS";
        public const string Android = "Android";

        static readonly List<Timer> s_timers = new List<Timer>();

        // Every address the app asked the platform to open (the browser), in order.
        public static readonly List<Uri> OpenedUris = new List<Uri>();

        /// <summary>
        /// Fixed to Android here. Xamarin.Forms reports the platform the app actually runs on. As a
        /// result, OnPlatform here and in the XAML loader always picks the Android value.
        /// </summary>
        public static string RuntimePlatform => Android;
        public static TargetIdiom Idiom { get; set; } = TargetIdiom.Phone;

        // No main thread here: what is posted runs at once, unless the platform is busy with main-thread work (MainThreadWork)
        // or dispatching a user's input (UserInput), in which case it runs once that is done, as a device's message queue would run it.
        static readonly AsyncLocal<List<Action>> s_posted = new AsyncLocal<List<Action>>();
        [ThreadStatic] static List<Action> t_input;

        /// <summary>
        /// Xamarin.Forms always returns before the action runs on the UI thread. Here the action
        /// may run on the caller's thread before this call returns.
        /// </summary>
        public static void BeginInvokeOnMainThread(Action action)
        {
            var posted = s_posted.Value ?? t_input;
            if (posted == null)
                action();
            else
                lock (posted)
                    posted.Add(action);
        }

        // Runs work the platform does on the main thread (a navigation, a page being built) and then what it posted.
        public static async Task MainThreadWork(Func<Task> work)
        {
            if (s_posted.Value != null)
            {
                await work();
                return;
            }
            var posted = new List<Action>();
            s_posted.Value = posted;
            try
            {
                await work();
            }
            finally
            {
                s_posted.Value = null;
                for (var i = 0; i < posted.Count; i++)
                    posted[i]();
            }
        }

        // Dispatches a user's input (a tap, a click, a tab or picker change, the back button) to its handler, then runs what
        // the handler posted once it has returned (an async handler returns at its first wait).
        public static void UserInput(Action handler)
        {
            if (t_input != null || s_posted.Value != null)
            {
                handler();
                return;
            }
            var posted = t_input = new List<Action>();
            try
            {
                handler();
            }
            finally
            {
                t_input = null;
                for (var i = 0; i < posted.Count; i++)
                    posted[i]();
            }
        }

        /// <summary>
        /// Runs the action at once on the calling thread and returns an already completed task.
        /// Xamarin.Forms runs it on the UI thread and completes the task when it has run there.
        /// Here an exception leaves this call directly instead of faulting the returned task.
        /// </summary>
        public static Task InvokeOnMainThreadAsync(Action action)
        {
            action();
            return Task.CompletedTask;
        }

        public static Task<T> InvokeOnMainThreadAsync<T>(Func<T> func) => Task.FromResult(func());

        public static Task InvokeOnMainThreadAsync(Func<Task> funcTask) => funcTask();

        public static Task<T> InvokeOnMainThreadAsync<T>(Func<Task<T>> funcTask) => funcTask();

        /// <summary>
        /// Only records the address and opens nothing. Xamarin.Forms hands the address to the
        /// platform to open.
        /// </summary>
        public static void OpenUri(Uri uri)
        {
            lock (OpenedUris)
                OpenedUris.Add(uri);
        }

        // Calls callback every interval on a pool thread until it returns false.
        public static void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer timer = null;
            var running = 0;
            timer = new Timer(_ =>
            {
                if (Interlocked.Exchange(ref running, 1) == 1)
                    return;
                bool again;
                try
                {
                    again = callback();
                }
                catch (Exception)
                {
                    again = false;
                }
                if (!again)
                {
                    lock (s_timers)
                        s_timers.Remove(timer);
                    timer.Dispose();
                    return;
                }
                Interlocked.Exchange(ref running, 0);
            });
            lock (s_timers)
                s_timers.Add(timer);
            timer.Change(interval, interval);
        }

        public static double GetNamedSize(NamedSize size, Type targetElementType) => GetNamedSize(size, targetElementType, false);

        /// <summary>
        /// Gives a fixed number for each NamedSize and ignores useOldSizes. Xamarin.Forms asks the
        /// platform, so its sizes vary with the device and the element. For Default, a Button or
        /// Label type gets 14 and any other type gets 18.
        /// </summary>
        public static double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Micro:
                    return 10;
                case NamedSize.Small:
                    return 14;
                case NamedSize.Medium:
                    return 17;
                case NamedSize.Large:
                    return 22;
                case NamedSize.Body:
                    return 16;
                case NamedSize.Header:
                    return 96;
                case NamedSize.Title:
                    return 24;
                case NamedSize.Subtitle:
                    return 16;
                case NamedSize.Caption:
                    return 12;
                default:
                    return typeof(Button).IsAssignableFrom(targetElementType) ? 14 : typeof(Label).IsAssignableFrom(targetElementType) ? 14 : 18;
            }
        }
    }

    public enum DependencyFetchTarget { GlobalInstance, NewInstance }

    // Implementations registered by type; Get<T> answers the first one that is a T, one shared instance each unless NewInstance is asked.
    public static class DependencyService
    {
        static readonly List<KeyValuePair<Type, Type>> s_registrations = new List<KeyValuePair<Type, Type>>();
        static readonly Dictionary<Type, object> s_instances = new Dictionary<Type, object>();

        public static void Register<T>() where T : class => Register(typeof(T), typeof(T));

        public static void Register<T, TImpl>() where T : class where TImpl : class, T => Register(typeof(T), typeof(TImpl));

        static void Register(Type service, Type implementation)
        {
            lock (s_registrations)
                s_registrations.Insert(0, new KeyValuePair<Type, Type>(service, implementation));
        }

        /// <summary>
        /// Only types added through Register are found here; Xamarin.Forms also finds
        /// implementations marked with its Dependency assembly attribute. Register inserts at the
        /// front, so the newest registration for a type wins.
        /// </summary>
        public static T Get<T>(DependencyFetchTarget fetchTarget = DependencyFetchTarget.GlobalInstance) where T : class
        {
            Type implementation;
            lock (s_registrations)
            {
                implementation = s_registrations.Where(r => r.Key == typeof(T)).Select(r => r.Value).FirstOrDefault()
                    ?? s_registrations.Select(r => r.Value).FirstOrDefault(t => typeof(T).IsAssignableFrom(t));
                if (implementation == null)
                    return null;
                if (fetchTarget == DependencyFetchTarget.GlobalInstance)
                {
                    if (!s_instances.TryGetValue(implementation, out var instance))
                    {
                        instance = Activator.CreateInstance(implementation);
                        s_instances[implementation] = instance;
                    }
                    return (T)instance;
                }
            }
            return (T)Activator.CreateInstance(implementation);
        }
    }

    [ContentProperty("Platforms")]
    public class OnPlatform<T>
    {
        public T Default { get; set; }
        public IList<On> Platforms { get; } = new List<On>();

        public static implicit operator T(OnPlatform<T> onPlatform)
        {
            foreach (var on in onPlatform.Platforms)
            {
                if (on.Platform != null && on.Platform.Contains(Device.RuntimePlatform))
                    return TypeConversion.Convert(on.Value, typeof(T), out var value) ? (T)value : onPlatform.Default;
            }
            return onPlatform.Default;
        }
    }

    [ContentProperty("Value")]
    public class On
    {
        [TypeConverter(typeof(ListStringTypeConverter))]
        public IList<string> Platform { get; set; }
        public object Value { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, Inherited = true)]
    public sealed class ContentPropertyAttribute : Attribute
    {
        public ContentPropertyAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }

    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class XmlnsDefinitionAttribute : Attribute
    {
        public XmlnsDefinitionAttribute(string xmlNamespace, string clrNamespace)
        {
            XmlNamespace = xmlNamespace;
            ClrNamespace = clrNamespace;
        }

        public string XmlNamespace { get; }
        public string ClrNamespace { get; }
        public string AssemblyName { get; set; }
    }

    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class ExportRendererAttribute : Attribute
    {
        public ExportRendererAttribute(Type handler, Type target)
        {
            HandlerType = handler;
            TargetType = target;
        }

        public Type HandlerType { get; }
        public Type TargetType { get; }
    }
}
