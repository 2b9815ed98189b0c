// Stand-in for Xamarin.Forms pages and navigation: Page (lifecycle, back button, recorded dialogs), ContentPage, NavigationPage stack, TabbedPage, MasterDetailPage, modal stack.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms.PlatformConfiguration;

namespace Xamarin.Forms
{
    public interface INavigation
    {
        IReadOnlyList<Page> ModalStack { get; }
        IReadOnlyList<Page> NavigationStack { get; }
        void InsertPageBefore(Page page, Page before);
        Task<Page> PopAsync();
        Task<Page> PopAsync(bool animated);
        Task<Page> PopModalAsync();
        Task<Page> PopModalAsync(bool animated);
        Task PopToRootAsync();
        Task PopToRootAsync(bool animated);
        Task PushAsync(Page page);
        Task PushAsync(Page page, bool animated);
        Task PushModalAsync(Page page);
        Task PushModalAsync(Page page, bool animated);
        void RemovePage(Page page);
    }

    public interface IPageContainer<out T> where T : Page
    {
        T CurrentPage { get; }
    }

    public class NavigationEventArgs : EventArgs
    {
        public NavigationEventArgs(Page page)
        {
            Page = page ?? throw new ArgumentNullException(nameof(page));
        }

        public Page Page { get; }
    }

    // The INavigation an element sees: the stack of its nearest NavigationPage, and the application's modal stack.
    internal sealed class NavigationProxy : INavigation
    {
        readonly Element _element;

        NavigationProxy(Element element)
        {
            _element = element;
        }

        public static INavigation For(Element element) => new NavigationProxy(element);

        NavigationPage NavigationPage
        {
            get
            {
                for (var e = _element; e != null; e = e.Parent)
                {
                    if (e is NavigationPage navigationPage)
                        return navigationPage;
                }
                return null;
            }
        }

        NavigationPage Require() => NavigationPage ?? throw new InvalidOperationException("PushAsync is not supported globally on Android, please use a NavigationPage.");

        Application FindApp()
        {
            var e = _element;
            while (e?.Parent != null)
                e = e.Parent;
            return e as Application ?? Application.Current;
        }

        Application App => FindApp() ?? throw new InvalidOperationException("There is no Application to show modal pages.");

        public IReadOnlyList<Page> ModalStack => FindApp()?.ModalPages ?? new List<Page>();

        public IReadOnlyList<Page> NavigationStack => NavigationPage?.Stack ?? (_element is Page page ? new List<Page> { page } : new List<Page>());

        public void InsertPageBefore(Page page, Page before) => Require().InsertPageBefore(page, before);
        public Task<Page> PopAsync() => PopAsync(true);
        public Task<Page> PopAsync(bool animated) => Require().PopAsync(animated);
        public Task<Page> PopModalAsync() => PopModalAsync(true);
        public Task<Page> PopModalAsync(bool animated) => App.PopModal();
        public Task PopToRootAsync() => PopToRootAsync(true);
        public Task PopToRootAsync(bool animated) => Require().PopToRootAsync(animated);
        public Task PushAsync(Page page) => PushAsync(page, true);
        public Task PushAsync(Page page, bool animated) => Require().PushAsync(page, animated);
        public Task PushModalAsync(Page page) => PushModalAsync(page, true);
        /// <summary>
        /// The animated flag is ignored here and in the other pop and push members, so no
        /// transition exists to wait for and each returned task finishes before the call returns.
        /// </summary>
        public Task PushModalAsync(Page page, bool animated) => App.PushModal(page);
        public void RemovePage(Page page) => Require().RemovePage(page);
    }

    public class Page : VisualElement
    {
        public static readonly BindableProperty TitleProperty = BindableProperty.Create(nameof(Title), typeof(string), typeof(Page), null);
        public static readonly BindableProperty IconImageSourceProperty = BindableProperty.Create(nameof(IconImageSource), typeof(ImageSource), typeof(Page), null);
        public static readonly BindableProperty PaddingProperty = BindableProperty.Create(nameof(Padding), typeof(Thickness), typeof(Page), default(Thickness));
        public static readonly BindableProperty IsBusyProperty = BindableProperty.Create(nameof(IsBusy), typeof(bool), typeof(Page), false);

        // A dialog the app asked the platform to show, with the answer it got.
        public sealed class Dialog
        {
            public string Kind { get; internal set; }
            public string Title { get; internal set; }
            public string Message { get; internal set; }
            public string Accept { get; internal set; }
            public string Cancel { get; internal set; }
            public string Destruction { get; internal set; }
            public IReadOnlyList<string> Buttons { get; internal set; }
            public object Answer { get; internal set; }
        }

        // Every DisplayAlert/DisplayActionSheet/DisplayPromptAsync, in order.
        public static readonly List<Dialog> Dialogs = new List<Dialog>();

        // What "the user" answers, taken in order; when empty an alert answers false (cancel), an action sheet its cancel button, a prompt null.
        public static readonly Queue<bool> AlertAnswers = new Queue<bool>();
        public static readonly Queue<string> ActionSheetAnswers = new Queue<string>();
        public static readonly Queue<string> PromptAnswers = new Queue<string>();

        bool _hasAppeared;
        readonly Dictionary<Type, object> _platformConfigurations = new Dictionary<Type, object>();

        public string Title { get => (string)GetValue(TitleProperty); set => SetValue(TitleProperty, value); }
        public ImageSource IconImageSource { get => (ImageSource)GetValue(IconImageSourceProperty); set => SetValue(IconImageSourceProperty, value); }
        public Thickness Padding { get => (Thickness)GetValue(PaddingProperty); set => SetValue(PaddingProperty, value); }
        public bool IsBusy { get => (bool)GetValue(IsBusyProperty); set => SetValue(IsBusyProperty, value); }

        public event EventHandler Appearing;
        public event EventHandler Disappearing;

        internal bool HasAppeared => _hasAppeared;

        internal virtual IEnumerable<Page> VisibleChildren => Enumerable.Empty<Page>();

        protected virtual void OnAppearing()
        {
        }

        protected virtual void OnDisappearing()
        {
        }

        // Sent when the page becomes the one shown (and to the shown pages inside it).
        public void SendAppearing()
        {
            if (_hasAppeared)
                return;
            _hasAppeared = true;
            OnAppearing();
            Appearing?.Invoke(this, EventArgs.Empty);
            foreach (var child in VisibleChildren.ToList())
                child?.SendAppearing();
        }

        public void SendDisappearing()
        {
            if (!_hasAppeared)
                return;
            foreach (var child in VisibleChildren.ToList())
                child?.SendDisappearing();
            _hasAppeared = false;
            OnDisappearing();
            Disappearing?.Invoke(this, EventArgs.Empty);
        }

        internal void Shown(Page oldPage, Page newPage)
        {
            if (!_hasAppeared)
                return;
            oldPage?.SendDisappearing();
            newPage?.SendAppearing();
        }

        protected virtual bool OnBackButtonPressed()
        {
            if (Parent is Application app && app.MainPage != this && app.ModalPages.Contains(this))
            {
                app.PopModal();
                return true;
            }
            return false;
        }

        // What the platform does when the user presses the hardware back button.
        public bool SendBackButtonPressed() => OnBackButtonPressed();

        public IPlatformElementConfiguration<T, Page> On<T>() where T : IConfigPlatform => PlatformConfiguration<T, Page>();

        internal IPlatformElementConfiguration<T, TElement> PlatformConfiguration<T, TElement>() where T : IConfigPlatform where TElement : Element
        {
            var key = typeof(IPlatformElementConfiguration<T, TElement>);
            if (!_platformConfigurations.TryGetValue(key, out var configuration))
            {
                configuration = new PlatformElementConfiguration<T, TElement>((TElement)(Element)this);
                _platformConfigurations[key] = configuration;
            }
            return (IPlatformElementConfiguration<T, TElement>)configuration;
        }

        static Dialog Record(Dialog dialog)
        {
            lock (Dialogs)
                Dialogs.Add(dialog);
            return dialog;
        }

        static T Next<T>(Queue<T> answers, T fallback)
        {
            lock (answers)
                return answers.Count > 0 ? answers.Dequeue() : fallback;
        }

        /// <summary>
        /// Xamarin.Forms shows a platform alert and completes the task only when the user dismisses
        /// it; this stub completes at once and only appends the request to Dialogs.
        /// </summary>
        public Task DisplayAlert(string title, string message, string cancel)
        {
            Record(new Dialog { Kind = "Alert", Title = title, Message = message, Cancel = cancel, Buttons = new List<string>() });
            return Task.CompletedTask;
        }

        /// <summary>
        /// Unlike Xamarin.Forms, nothing is shown and no user is awaited: the answer is dequeued
        /// from AlertAnswers, or false when the queue is empty, and the task is already complete
        /// when returned.
        /// </summary>
        public Task<bool> DisplayAlert(string title, string message, string accept, string cancel)
        {
            var answer = Next(AlertAnswers, false);
            Record(new Dialog { Kind = "Alert", Title = title, Message = message, Accept = accept, Cancel = cancel, Buttons = new List<string>(), Answer = answer });
            return Task.FromResult(answer);
        }

        /// <summary>
        /// The result comes from ActionSheetAnswers, or the cancel text when that queue is empty,
        /// and is not checked against the buttons. Xamarin.Forms instead returns the label of the
        /// button the user tapped.
        /// </summary>
        public Task<string> DisplayActionSheet(string title, string cancel, string destruction, params string[] buttons)
        {
            var answer = Next(ActionSheetAnswers, cancel);
            Record(new Dialog { Kind = "ActionSheet", Title = title, Cancel = cancel, Destruction = destruction, Buttons = (buttons ?? new string[0]).ToList(), Answer = answer });
            return Task.FromResult(answer);
        }

        /// <summary>
        /// The placeholder, maxLength, keyboard and initialValue arguments are ignored here and are
        /// not recorded in the Dialog, whereas Xamarin.Forms applies them to the prompt it shows.
        /// The answer comes from PromptAnswers, or null when that queue is empty.
        /// </summary>
        public Task<string> DisplayPromptAsync(string title, string message, string accept = "OK", string cancel = "Cancel", string placeholder = null,
            int maxLength = -1, Keyboard keyboard = null, string initialValue = "")
        {
            var answer = Next(PromptAnswers, null);
            Record(new Dialog { Kind = "Prompt", Title = title, Message = message, Accept = accept, Cancel = cancel, Buttons = new List<string>(), Answer = answer });
            return Task.FromResult(answer);
        }
    }

    [ContentProperty("Content")]
    public class ContentPage : Page
    {
        public static readonly BindableProperty ContentProperty = BindableProperty.Create(nameof(Content), typeof(View), typeof(ContentPage), null,
            propertyChanged: (b, o, n) =>
            {
                var page = (Element)b;
                page.RemoveLogicalChild(o as Element);
                page.AddLogicalChild(n as Element);
            });

        public View Content { get => (View)GetValue(ContentProperty); set => SetValue(ContentProperty, value); }
    }

    public class NavigationPage : Page, IPageContainer<Page>
    {
        public static readonly BindableProperty HasNavigationBarProperty = BindableProperty.CreateAttached("HasNavigationBar", typeof(bool), typeof(NavigationPage), true);
        public static readonly BindableProperty HasBackButtonProperty = BindableProperty.CreateAttached("HasBackButton", typeof(bool), typeof(NavigationPage), true);
        public static readonly BindableProperty TitleViewProperty = BindableProperty.CreateAttached("TitleView", typeof(View), typeof(NavigationPage), null);
        public static readonly BindableProperty BarBackgroundColorProperty = BindableProperty.Create(nameof(BarBackgroundColor), typeof(Color), typeof(NavigationPage), Color.Default);
        public static readonly BindableProperty BarTextColorProperty = BindableProperty.Create(nameof(BarTextColor), typeof(Color), typeof(NavigationPage), Color.Default);

        readonly List<Page> _stack = new List<Page>();

        public NavigationPage()
        {
        }

        public NavigationPage(Page root)
        {
            PushPage(root);
        }

        public event EventHandler<NavigationEventArgs> Pushed;
        public event EventHandler<NavigationEventArgs> Popped;

        internal IReadOnlyList<Page> Stack => _stack.ToList();

        public Page CurrentPage => _stack.LastOrDefault();
        public Page RootPage => _stack.FirstOrDefault();

        public Color BarBackgroundColor { get => (Color)GetValue(BarBackgroundColorProperty); set => SetValue(BarBackgroundColorProperty, value); }
        public Color BarTextColor { get => (Color)GetValue(BarTextColorProperty); set => SetValue(BarTextColorProperty, value); }

        public static bool GetHasNavigationBar(BindableObject page) => (bool)page.GetValue(HasNavigationBarProperty);
        public static void SetHasNavigationBar(BindableObject page, bool value) => page.SetValue(HasNavigationBarProperty, value);
        public static bool GetHasBackButton(Page page) => (bool)page.GetValue(HasBackButtonProperty);
        public static void SetHasBackButton(Page page, bool value) => page.SetValue(HasBackButtonProperty, value);
        public static View GetTitleView(BindableObject bindable) => (View)bindable.GetValue(TitleViewProperty);
        public static void SetTitleView(BindableObject bindable, View value) => bindable.SetValue(TitleViewProperty, value);

        internal override IEnumerable<Page> VisibleChildren => _stack.Count > 0 ? new[] { CurrentPage } : Enumerable.Empty<Page>();

        void PushPage(Page page)
        {
            if (page == null)
                throw new ArgumentNullException(nameof(page));
            if (_stack.Contains(page))
                throw new InvalidOperationException("Page must not already have a parent.");
            var old = CurrentPage;
            _stack.Add(page);
            AddLogicalChild(page);
            OnPropertyChanged(nameof(CurrentPage));
            Shown(old, page);
        }

        public Task PushAsync(Page page) => PushAsync(page, true);

        public Task PushAsync(Page page, bool animated)
        {
            PushPage(page);
            Pushed?.Invoke(this, new NavigationEventArgs(page));
            return Task.CompletedTask;
        }

        public Task<Page> PopAsync() => PopAsync(true);

        public Task<Page> PopAsync(bool animated)
        {
            if (_stack.Count <= 1)
                return Task.FromResult<Page>(null);
            var old = CurrentPage;
            _stack.Remove(old);
            OnPropertyChanged(nameof(CurrentPage));
            Shown(old, CurrentPage);
            RemoveLogicalChild(old);
            Popped?.Invoke(this, new NavigationEventArgs(old));
            return Task.FromResult(old);
        }

        public Task PopToRootAsync() => PopToRootAsync(true);

        public Task PopToRootAsync(bool animated)
        {
            if (_stack.Count <= 1)
                return Task.CompletedTask;
            var old = CurrentPage;
            var removed = _stack.Skip(1).ToList();
            _stack.RemoveRange(1, _stack.Count - 1);
            OnPropertyChanged(nameof(CurrentPage));
            Shown(old, CurrentPage);
            foreach (var page in removed)
                RemoveLogicalChild(page);
            return Task.CompletedTask;
        }

        /// <summary>
        /// Unlike Xamarin.Forms, which throws ArgumentException when the page is already in the
        /// navigation stack, this stub inserts it again without checking.
        /// </summary>
        internal void InsertPageBefore(Page page, Page before)
        {
            var index = _stack.IndexOf(before);
            if (index < 0)
                throw new ArgumentException("before must be a child of the NavigationPage", nameof(before));
            _stack.Insert(index, page);
            AddLogicalChild(page);
        }

        internal void RemovePage(Page page)
        {
            if (page == CurrentPage)
            {
                PopAsync(false);
                return;
            }
            if (!_stack.Remove(page))
                throw new ArgumentException("Page to remove must be contained on this Navigation Page", nameof(page));
            RemoveLogicalChild(page);
        }

        protected override bool OnBackButtonPressed()
        {
            if (CurrentPage != null && CurrentPage.SendBackButtonPressed())
                return true;
            if (_stack.Count > 1)
            {
                PopAsync();
                return true;
            }
            return base.OnBackButtonPressed();
        }
    }

    [ContentProperty("Children")]
    public abstract class MultiPage<T> : Page, IPageContainer<T> where T : Page
    {
        public static readonly BindableProperty SelectedItemProperty = BindableProperty.Create(nameof(SelectedItem), typeof(object), typeof(MultiPage<>), null, BindingMode.TwoWay,
            propertyChanged: (b, o, n) =>
            {
                var multiPage = (MultiPage<T>)b;
                if (n is T page && multiPage.Children.Contains(page))
                    multiPage.CurrentPage = page;
            });

        readonly ElementCollection<T> _children;
        T _currentPage;

        protected MultiPage()
        {
            _children = new ElementCollection<T>(this);
            _children.CollectionChanged += (s, e) =>
            {
                if (_currentPage == null && _children.Count > 0)
                    CurrentPage = _children[0];
                else if (_currentPage != null && !_children.Contains(_currentPage))
                    CurrentPage = _children.FirstOrDefault();
            };
        }

        public event EventHandler CurrentPageChanged;

        public IList<T> Children => _children;

        public T CurrentPage
        {
            get => _currentPage;
            set
            {
                if (_currentPage == value)
                    return;
                var old = _currentPage;
                OnPropertyChanging();
                _currentPage = value;
                Device.UserInput(() =>
                {
                    OnPropertyChanged(nameof(CurrentPage));
                    SelectedItem = value;
                    Shown(old, value);
                    OnCurrentPageChanged();
                });
            }
        }

        public object SelectedItem { get => GetValue(SelectedItemProperty); set => SetValue(SelectedItemProperty, value); }

        internal override IEnumerable<Page> VisibleChildren => _currentPage != null ? new Page[] { _currentPage } : Enumerable.Empty<Page>();

        protected virtual void OnCurrentPageChanged() => CurrentPageChanged?.Invoke(this, EventArgs.Empty);

        protected override bool OnBackButtonPressed()
        {
            if (CurrentPage != null && CurrentPage.SendBackButtonPressed())
                return true;
            return base.OnBackButtonPressed();
        }
    }

    public class TabbedPage : MultiPage<Page>
    {
        public static readonly BindableProperty BarBackgroundColorProperty = BindableProperty.Create(nameof(BarBackgroundColor), typeof(Color), typeof(TabbedPage), Color.Default);
        public static readonly BindableProperty BarTextColorProperty = BindableProperty.Create(nameof(BarTextColor), typeof(Color), typeof(TabbedPage), Color.Default);
        public static readonly BindableProperty SelectedTabColorProperty = BindableProperty.Create(nameof(SelectedTabColor), typeof(Color), typeof(TabbedPage), Color.Default);
        public static readonly BindableProperty UnselectedTabColorProperty = BindableProperty.Create(nameof(UnselectedTabColor), typeof(Color), typeof(TabbedPage), Color.Default);

        public Color BarBackgroundColor { get => (Color)GetValue(BarBackgroundColorProperty); set => SetValue(BarBackgroundColorProperty, value); }
        public Color BarTextColor { get => (Color)GetValue(BarTextColorProperty); set => SetValue(BarTextColorProperty, value); }
        public Color SelectedTabColor { get => (Color)GetValue(SelectedTabColorProperty); set => SetValue(SelectedTabColorProperty, value); }
        public Color UnselectedTabColor { get => (Color)GetValue(UnselectedTabColorProperty); set => SetValue(UnselectedTabColorProperty, value); }

        public new IPlatformElementConfiguration<T, TabbedPage> On<T>() where T : IConfigPlatform => PlatformConfiguration<T, TabbedPage>();
    }

    public class MasterDetailPage : Page
    {
        public static readonly BindableProperty IsPresentedProperty = BindableProperty.Create(nameof(IsPresented), typeof(bool), typeof(MasterDetailPage), false, BindingMode.TwoWay,
            propertyChanged: (b, o, n) => ((MasterDetailPage)b).IsPresentedChanged?.Invoke(b, EventArgs.Empty));

        Page _master;
        Page _detail;

        public event EventHandler IsPresentedChanged;

        public Page Master
        {
            get => _master;
            set
            {
                if (_master == value)
                    return;
                if (value == null)
                    throw new ArgumentNullException(nameof(value), "Master cannot be set to null");
                if (value.Title == null)
                    throw new InvalidOperationException("Title property must be set on Master page");
                var old = _master;
                OnPropertyChanging();
                RemoveLogicalChild(old);
                _master = value;
                AddLogicalChild(value);
                OnPropertyChanged();
                Shown(old, value);
            }
        }

        public Page Detail
        {
            get => _detail;
            set
            {
                if (_detail == value)
                    return;
                if (value == null)
                    throw new ArgumentNullException(nameof(value), "Detail cannot be set to null");
                var old = _detail;
                OnPropertyChanging();
                _detail = value;
                AddLogicalChild(value);
                OnPropertyChanged();
                Shown(old, value);
                RemoveLogicalChild(old);
            }
        }

        public bool IsPresented { get => (bool)GetValue(IsPresentedProperty); set => SetValue(IsPresentedProperty, value); }

        internal override IEnumerable<Page> VisibleChildren => new[] { _master, _detail }.Where(p => p != null);

        protected override bool OnBackButtonPressed()
        {
            if (IsPresented && Master != null && Master.SendBackButtonPressed())
                return true;
            if (Detail != null && Detail.SendBackButtonPressed())
                return true;
            return base.OnBackButtonPressed();
        }
    }
}
