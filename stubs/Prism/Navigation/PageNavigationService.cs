// Stand-in for Prism.Navigation.PageNavigationService (Prism.Forms): navigation by registered page name over the
// Xamarin.Forms pages, with view-model auto-wiring and the IInitialize / INavigationAware / IDestructible /
// IPageLifecycleAware calls.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Prism.AppModel;
using Prism.Ioc;
using Prism.Mvvm;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace Prism.Navigation
{
    public class PageNavigationService : INavigationService
    {
        // Names given to IContainerRegistry.RegisterForNavigation, with their page types.
        internal static readonly Dictionary<string, Type> Pages = new Dictionary<string, Type>();

        private readonly IContainerProvider _container;

        public PageNavigationService(IContainerProvider container)
        {
            _container = container;
        }

        // The page whose view model got this service; null: the application's main page.
        internal Page Page { get; set; }

        public Task<INavigationResult> NavigateAsync(string name) => NavigateAsync(name, null);

        // "A", "A?key=value", "A/NavigationPage/B" (relative to this service's page), "/A/B" (a new main page).
        public async Task<INavigationResult> NavigateAsync(string name, INavigationParameters parameters)
        {
            try
            {
                var segments = new Queue<string>(name.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries));
                await Device.MainThreadWork(() => Navigate(name.StartsWith("/") ? null : Page ?? Application.Current.MainPage, segments, parameters));
                return new NavigationResult { Success = true };
            }
            catch (Exception ex)
            {
                return Failed(ex is TargetInvocationException ? ex.InnerException : ex);
            }
        }

        public Task<INavigationResult> GoBackAsync() => GoBackAsync(null);

        // Pops this service's page off its NavigationPage, or else the top modal page.
        public async Task<INavigationResult> GoBackAsync(INavigationParameters parameters)
        {
            try
            {
                var page = Page ?? Application.Current.MainPage;
                var navigationPage = page as NavigationPage ?? page?.Parent as NavigationPage;
                var modal = Application.Current.MainPage.Navigation;
                Page popped, revealed;
                if (page is PopupPage popup)
                {
                    // A popup goes back to the page under it (as Prism.Plugin.Popups does).
                    await PopupNavigation.Instance.RemovePageAsync(popup);
                    popped = popup;
                    revealed = Application.Current.MainPage;
                }
                else if (navigationPage != null && navigationPage.CurrentPage != navigationPage.RootPage)
                {
                    popped = await navigationPage.PopAsync();
                    revealed = navigationPage.CurrentPage;
                }
                else if (modal.ModalStack.Count > 0)
                {
                    popped = await modal.PopModalAsync();
                    revealed = modal.ModalStack.Count > 0 ? modal.ModalStack[modal.ModalStack.Count - 1] : Application.Current.MainPage;
                }
                else
                    return Failed(new InvalidOperationException("There is no page to go back from."));

                var segmentParameters = SegmentParameters(null, parameters, NavigationMode.Back);
                Call<INavigationAware>(Targets(popped, true), a => a.OnNavigatedFrom(segmentParameters));
                Call<INavigationAware>(Targets(revealed, true), a => a.OnNavigatedTo(segmentParameters));
                Call<IDestructible>(Targets(popped, true, all: true), d => d.Destroy());
                return new NavigationResult { Success = true };
            }
            catch (Exception ex)
            {
                return Failed(ex);
            }
        }

        // Pops this service's NavigationPage down to its root page.
        public async Task<INavigationResult> GoBackToRootAsync(INavigationParameters parameters = null)
        {
            try
            {
                var page = Page ?? Application.Current.MainPage;
                var navigationPage = page as NavigationPage ?? (NavigationPage)page.Parent;
                var popped = navigationPage.Navigation.NavigationStack.Skip(1).Reverse().ToList();
                await navigationPage.PopToRootAsync();

                var segmentParameters = SegmentParameters(null, parameters, NavigationMode.Back);
                Call<INavigationAware>(Targets(popped.FirstOrDefault(), true), a => a.OnNavigatedFrom(segmentParameters));
                Call<INavigationAware>(Targets(navigationPage.RootPage, true), a => a.OnNavigatedTo(segmentParameters));
                popped.ForEach(p => Call<IDestructible>(Targets(p, true, all: true), d => d.Destroy()));
                return new NavigationResult { Success = true };
            }
            catch (Exception ex)
            {
                return Failed(ex);
            }
        }

        // The page a view stands on: the view itself when it is a page, else its nearest page ancestor (or null).
        internal static Page PageOf(Element element)
        {
            while (element != null && !(element is Page))
                element = element.Parent;
            return (Page)element;
        }

        private static INavigationResult Failed(Exception ex)
        {
            System.Diagnostics.Debug.WriteLine(ex);
            return new NavigationResult { Exception = ex };
        }

        // Takes the next segment from `segments` and places its page relative to `current`, as Prism does per kind of page.
        private async Task Navigate(Page current, Queue<string> segments, INavigationParameters parameters)
        {
            if (segments.Count == 0)
                return;
            var segment = segments.Dequeue();
            var type = PageType(segment);
            switch (current)
            {
                case null:
                    var oldMainPage = Application.Current.MainPage;
                    await Open(oldMainPage, segment, segments, parameters, page =>
                    {
                        Application.Current.MainPage = page;
                        return Task.CompletedTask;
                    }, oldMainPage);
                    break;

                case MasterDetailPage masterDetail:
                    var detail = masterDetail.Detail;
                    var detailNavigation = detail as NavigationPage;
                    var reuse = detailNavigation != null
                        ? typeof(NavigationPage).IsAssignableFrom(type) && segments.Count > 0 && IsRoot(detailNavigation, PageType(segments.Peek()))
                        : detail?.GetType() == type;
                    if (reuse)
                        await Reuse(detail, segment, segments, parameters, () => masterDetail.IsPresented = false);
                    else
                        await Open(detail, segment, segments, parameters, page =>
                        {
                            masterDetail.IsPresented = false;
                            masterDetail.Detail = page;
                            return Task.CompletedTask;
                        }, detail);
                    break;

                case TabbedPage tabbed:
                    var tab = tabbed.Children.FirstOrDefault(c => c.GetType() == type);
                    if (tab != null)
                        await Reuse(tab, segment, segments, parameters, () => tabbed.CurrentPage = tab);
                    else
                        await Open(tabbed, segment, segments, parameters, page => Push(tabbed, page));
                    break;

                case NavigationPage navigation:
                    if (IsRoot(navigation, type))
                        await Reuse(navigation.RootPage, segment, segments, parameters, () => { });
                    else
                        await Open(navigation.CurrentPage, segment, segments, parameters, page => navigation.PushAsync(page));
                    break;

                default:
                    await Open(current, segment, segments, parameters, page => Push(current, page));
                    break;
            }
        }

        // A new page for the segment: the rest of the path is built inside it first, then it is placed and told.
        private async Task Open(Page from, string segment, Queue<string> rest, INavigationParameters parameters, Func<Page, Task> place, Page replaced = null)
        {
            var last = rest.Count == 0;
            var page = CreatePage(segment);
            await Navigate(page, rest, parameters);
            // A popup goes onto the popup stack, over whatever is shown (as Prism.Plugin.Popups does).
            var popup = page as PopupPage;
            await Arrive(from, segment, page, parameters, last, () => popup != null ? PopupNavigation.Instance.PushAsync(popup) : place(page));
            if (replaced != null && popup == null)
                Call<IDestructible>(Targets(replaced, true, all: true), d => d.Destroy());
        }

        // A page already there for the segment (the current detail, a tab, a NavigationPage's root).
        private async Task Reuse(Page page, string segment, Queue<string> rest, INavigationParameters parameters, Action select)
        {
            var last = rest.Count == 0;
            await Navigate(page, rest, parameters);
            await Arrive(null, segment, page, parameters, last, () =>
            {
                select();
                return Task.CompletedTask;
            });
        }

        // Initialize on the new page (and, at the end of the path, on what it holds), the move itself, then
        // OnNavigatedFrom on the page left and OnNavigatedTo on the page reached.
        private static async Task Arrive(Page from, string segment, Page to, INavigationParameters parameters, bool last, Func<Task> move)
        {
            var segmentParameters = SegmentParameters(segment, parameters, NavigationMode.New);
            Call<IInitialize>(Targets(to, last, allTabs: true), a => a.Initialize(segmentParameters));
            await move();
            Call<INavigationAware>(Targets(from, true), a => a.OnNavigatedFrom(segmentParameters));
            Call<INavigationAware>(Targets(to, last), a => a.OnNavigatedTo(segmentParameters));
        }

        // Onto the NavigationPage holding `from`, else modally.
        private static Task Push(Page from, Page page)
        {
            if (from.Parent is NavigationPage navigationPage)
                return navigationPage.PushAsync(page);
            return Application.Current.MainPage.Navigation.PushModalAsync(page);
        }

        // The NavigationPage shows just its root page, of that type.
        private static bool IsRoot(NavigationPage navigationPage, Type type) =>
            navigationPage.RootPage?.GetType() == type && navigationPage.CurrentPage == navigationPage.RootPage;

        private static Type PageType(string segment)
        {
            var name = segment.Split('?')[0];
            if (!Pages.TryGetValue(name, out var type))
                throw new KeyNotFoundException($"No page is registered for navigation as '{name}'.");
            return type;
        }

        private Page CreatePage(string segment)
        {
            var type = PageType(segment);
            // Parameterless pages are made directly (the container would fill NavigationPage(Page root) with a blank page).
            var page = (Page)(type.GetConstructor(Type.EmptyTypes) != null ? Activator.CreateInstance(type) : _container.Resolve(type));
            if (page.BindingContext == null)
                ViewModelLocator.SetAutowireViewModel(page, true);
            page.Appearing += (s, e) => Call<IPageLifecycleAware>(Targets(page, false), a => a.OnAppearing());
            page.Disappearing += (s, e) => Call<IPageLifecycleAware>(Targets(page, false), a => a.OnDisappearing());
            return page;
        }

        // The segment's query ("Name?key=value") followed by the parameters given to NavigateAsync / GoBackAsync.
        private static NavigationParameters SegmentParameters(string segment, INavigationParameters parameters, NavigationMode mode)
        {
            var query = segment != null && segment.Contains("?") ? segment.Substring(segment.IndexOf('?') + 1) : null;
            var segmentParameters = new NavigationParameters(query) { Mode = mode };
            foreach (var parameter in parameters ?? Enumerable.Empty<KeyValuePair<string, object>>())
                segmentParameters.Add(parameter.Key, parameter.Value);
            return segmentParameters;
        }

        // A page and its own view model (not one it inherits from its parent); with `deep`, also what it shows:
        // a NavigationPage's current page, a MasterDetailPage's detail, a TabbedPage's current tab (`allTabs`: every tab;
        // `all`: every page it holds).
        private static List<object> Targets(Page page, bool deep, bool allTabs = false, bool all = false)
        {
            var targets = new List<object>();
            void Add(Page p)
            {
                if (p == null)
                    return;
                targets.Add(p);
                var viewModel = p.BindingContext;
                if (viewModel != null && !(p.Parent is BindableObject parent && parent.BindingContext == viewModel) && !targets.Contains(viewModel))
                    targets.Add(viewModel);
                if (!deep)
                    return;
                if (p is NavigationPage navigationPage)
                {
                    foreach (var child in all ? navigationPage.Navigation.NavigationStack.ToList() : new List<Page> { navigationPage.CurrentPage })
                        Add(child);
                }
                else if (p is MasterDetailPage masterDetail)
                {
                    if (all)
                        Add(masterDetail.Master);
                    Add(masterDetail.Detail);
                }
                else if (p is TabbedPage tabbed)
                {
                    foreach (var child in allTabs || all ? tabbed.Children.ToList() : new List<Page> { tabbed.CurrentPage })
                        Add(child);
                }
            }
            Add(page);
            return targets;
        }

        private static void Call<T>(IEnumerable<object> targets, Action<T> action)
        {
            foreach (var target in targets.OfType<T>())
                action(target);
        }
    }
}
