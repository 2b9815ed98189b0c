// Stand-in for Prism.PrismApplicationBase and Prism.IPlatformInitializer (Prism.Forms): the application that sets up the
// container, Prism's own services and the view-model factory, then lets the app register its types and navigate.
using Prism.AppModel;
using Prism.Ioc;
using Prism.Mvvm;
using Prism.Navigation;
using Prism.Services;
using Prism.Services.Dialogs;
using Xamarin.Forms;

namespace Prism
{
    public interface IPlatformInitializer
    {
        void RegisterTypes(IContainerRegistry containerRegistry);
    }

    public abstract class PrismApplicationBase : Application
    {
        private readonly IContainerExtension _containerExtension;

        protected PrismApplicationBase(IPlatformInitializer platformInitializer)
        {
            _containerExtension = CreateContainerExtension();
            // A view model gets the navigation service of its own page (a view's: of the page holding it, if any yet).
            ViewModelLocationProvider.SetDefaultViewModelFactory((view, type) =>
                _containerExtension.Resolve(type, (typeof(INavigationService), CreateNavigationService(PageNavigationService.PageOf(view as Element)))));
            RegisterRequiredTypes(_containerExtension);
            platformInitializer?.RegisterTypes(_containerExtension);
            RegisterTypes(_containerExtension);
            NavigationService = CreateNavigationService(null);
            OnInitialized();
        }

        public IContainerProvider Container => _containerExtension;

        protected INavigationService NavigationService { get; set; }

        protected abstract IContainerExtension CreateContainerExtension();

        protected abstract void RegisterTypes(IContainerRegistry containerRegistry);

        protected abstract void OnInitialized();

        /// <summary>
        /// Prism's version also registers an IEventAggregator singleton, which this stub leaves
        /// out.
        /// </summary>
        protected virtual void RegisterRequiredTypes(IContainerRegistry containerRegistry)
        {
            containerRegistry.RegisterInstance<IContainerProvider>(_containerExtension);
            containerRegistry.RegisterInstance<IContainerExtension>(_containerExtension);
            containerRegistry.RegisterSingleton<IApplicationProvider, ApplicationProvider>();
            containerRegistry.RegisterSingleton<IApplicationStore, ApplicationStore>();
            containerRegistry.Register<INavigationService, PageNavigationService>();
            containerRegistry.RegisterSingleton<IPageDialogService, PageDialogService>();
            containerRegistry.RegisterSingleton<IDialogService, DialogService>();
            containerRegistry.RegisterSingleton<IDependencyService, Services.DependencyService>();
            containerRegistry.RegisterForNavigation<NavigationPage>();
        }

        private INavigationService CreateNavigationService(Page page)
        {
            var navigationService = Container.Resolve<INavigationService>();
            if (navigationService is PageNavigationService pageNavigationService)
                pageNavigationService.Page = page;
            return navigationService;
        }
    }
}
